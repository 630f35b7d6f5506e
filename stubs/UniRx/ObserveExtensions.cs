// Replacement of UniRx's ObserveEveryValueChanged: polls a value once a frame and reports its changes.
using System;
using System.Collections.Generic;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class ObserveExtensions
    {
        /// <summary>Emits the selected value at once on subscription, then polls it after each frame's Update pass and emits
        /// it whenever it differs from the last one. Completes when the source is a Unity object that has been destroyed.</summary>
        public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source,
            Func<TSource, TProperty> propertySelector) where TSource : class
        {
            var comparer = EqualityComparer<TProperty>.Default;
            return Rx.Create<TProperty>(observer =>
            {
                TProperty last = propertySelector(source);
                observer.OnNext(last);
                return FrameHooks.AfterUpdate(() =>
                {
                    if (source is UnityEngine.Object unityObject && unityObject == null)
                    {
                        observer.OnCompleted();
                        return;
                    }
                    TProperty current = propertySelector(source);
                    if (comparer.Equals(current, last)) return;
                    last = current;
                    observer.OnNext(current);
                });
            });
        }
    }
}

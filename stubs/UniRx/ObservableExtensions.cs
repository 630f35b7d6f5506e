// Replacement of UniRx's subscribe and operator extensions on any System.IObservable<T>, handing on to System.Reactive.
using System;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class ObservableExtensions
    {
        /// <summary>Subscribes for the side effects of the chain only (values are dropped; an error is thrown).</summary>
        public static IDisposable Subscribe<T>(this IObservable<T> source) =>
            System.ObservableExtensions.Subscribe(source);

        /// <summary>Subscribes with a value handler; an error reaching it is thrown.</summary>
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) =>
            System.ObservableExtensions.Subscribe(source, onNext);

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) =>
            Rx.Where(source, predicate);

        /// <summary>Passes values on while the predicate holds, then completes.</summary>
        public static IObservable<T> TakeWhile<T>(this IObservable<T> source, Func<T, bool> predicate) =>
            Rx.TakeWhile(source, predicate);

        /// <summary>Runs an action when the source completes, before the completion is passed on.</summary>
        public static IObservable<T> DoOnCompleted<T>(this IObservable<T> source, Action onCompleted) =>
            Rx.Do(source, _ => { }, onCompleted);

        /// <summary>Hides the source's identity (a Subject cannot be cast back and pushed into).</summary>
        public static IObservable<T> AsObservable<T>(this IObservable<T> source) =>
            Rx.AsObservable(source);
    }
}

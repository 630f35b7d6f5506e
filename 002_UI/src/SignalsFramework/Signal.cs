using System;
using UniRx;

namespace SignalsFramework
{
    /// <summary>
    /// Event without a payload. Fire reaches every subscriber synchronously, in subscription
    /// order; there is no replay, so only current subscribers hear it.
    /// </summary>
    public class Signal : IObservable<Unit>
    {
        private readonly SubscriberList<Unit> _subscribers = new SubscriberList<Unit>();

        public void Fire() => _subscribers.Send(Unit.Default);

        public IDisposable Subscribe(IObserver<Unit> observer) => _subscribers.Add(observer);
    }

    /// <summary>
    /// Event carrying one value; see <see cref="Signal"/>.
    /// </summary>
    public class Signal<T> : IObservable<T>
    {
        private readonly SubscriberList<T> _subscribers = new SubscriberList<T>();

        public void Fire(T value) => _subscribers.Send(value);

        public IDisposable Subscribe(IObserver<T> observer) => _subscribers.Add(observer);
    }

    /// <summary>
    /// Event carrying two values, delivered together as one <see cref="NonAllocTuple{T1,T2}"/>.
    /// </summary>
    public class Signal<T1, T2> : IObservable<NonAllocTuple<T1, T2>>
    {
        private readonly SubscriberList<NonAllocTuple<T1, T2>> _subscribers =
            new SubscriberList<NonAllocTuple<T1, T2>>();

        public void Fire(T1 x1, T2 x2) =>
            _subscribers.Send(new NonAllocTuple<T1, T2> { X1 = x1, X2 = x2 });

        public IDisposable Subscribe(IObserver<NonAllocTuple<T1, T2>> observer) => _subscribers.Add(observer);
    }
}

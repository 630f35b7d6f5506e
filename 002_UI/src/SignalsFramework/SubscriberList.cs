using System;
using UnityEngine;

namespace SignalsFramework
{
    /// <summary>
    /// The observers of one signal, in subscription order. The array is replaced on every
    /// subscribe and dispose, so a Fire walks the array it started with and is not disturbed by
    /// subscriptions added or removed meanwhile.
    /// </summary>
    internal sealed class SubscriberList<T>
    {
        private Subscription[] _subscriptions = Array.Empty<Subscription>();

        public IDisposable Add(IObserver<T> observer)
        {
            if (observer == null) throw new ArgumentNullException(nameof(observer));

            var subscription = new Subscription(this, observer);
            var grown = new Subscription[_subscriptions.Length + 1];
            Array.Copy(_subscriptions, grown, _subscriptions.Length);
            grown[grown.Length - 1] = subscription;
            _subscriptions = grown;
            return subscription;
        }

        /// <summary>
        /// Reaches every observer before it returns. An observer disposed by an earlier one in the
        /// same Fire is skipped; an exception is logged and the remaining observers still run.
        /// </summary>
        public void Send(T value)
        {
            var subscriptions = _subscriptions;
            for (int i = 0; i < subscriptions.Length; i++)
            {
                var subscription = subscriptions[i];
                if (subscription.IsDisposed) continue;

                try
                {
                    subscription.Observer.OnNext(value);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private void Remove(Subscription subscription)
        {
            int index = Array.IndexOf(_subscriptions, subscription);
            if (index < 0) return;

            var shrunk = new Subscription[_subscriptions.Length - 1];
            Array.Copy(_subscriptions, 0, shrunk, 0, index);
            Array.Copy(_subscriptions, index + 1, shrunk, index, shrunk.Length - index);
            _subscriptions = shrunk;
        }

        private sealed class Subscription : IDisposable
        {
            private readonly SubscriberList<T> _owner;

            public Subscription(SubscriberList<T> owner, IObserver<T> observer)
            {
                _owner = owner;
                Observer = observer;
            }

            public IObserver<T> Observer { get; }
            public bool IsDisposed { get; private set; }

            public void Dispose()
            {
                if (IsDisposed) return;
                IsDisposed = true;
                _owner.Remove(this);
            }
        }
    }
}

// Replacement of UniRx's Subject<T>: a hot observable the owner pushes values into, handing on to System.Reactive's Subject.
using System;

namespace UniRx
{
    public sealed class Subject<T> : IObserver<T>, IObservable<T>, IDisposable
    {
        private readonly System.Reactive.Subjects.Subject<T> m_Inner = new System.Reactive.Subjects.Subject<T>();

        public void OnNext(T value) => m_Inner.OnNext(value);
        public void OnError(Exception error) => m_Inner.OnError(error);
        public void OnCompleted() => m_Inner.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => m_Inner.Subscribe(observer);
        public void Dispose() => m_Inner.Dispose();
    }
}

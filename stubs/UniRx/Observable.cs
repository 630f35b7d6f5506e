// Replacement of UniRx's Observable factories driven by the Unity player loop (frame ticks, timers, focus/pause messages),
// built with System.Reactive's Observable.Create on the stand-in EngineLoop's hooks.
using System;
using System.Reactive.Disposables;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class Observable
    {
        /// <summary>Ticks once a frame, after the Update pass, with the frame count.</summary>
        public static IObservable<long> EveryUpdate() =>
            Rx.Create<long>(observer => FrameHooks.AfterUpdate(() => observer.OnNext(Time.frameCount)));

        /// <summary>The application's focus messages (true on gaining focus).</summary>
        public static IObservable<bool> EveryApplicationFocus() =>
            Rx.Create<bool>(observer => FrameHooks.Focus(observer.OnNext));

        /// <summary>The application's pause messages (true when paused).</summary>
        public static IObservable<bool> EveryApplicationPause() =>
            Rx.Create<bool>(observer => FrameHooks.Pause(observer.OnNext));

        /// <summary>One value (0) and completion, on the first frame where the scaled clock has moved on by dueTime since the
        /// subscription; it stands still while Time.timeScale is 0.</summary>
        public static IObservable<long> Timer(TimeSpan dueTime) =>
            Rx.Create<long>(observer =>
            {
                int subscribedFrame = Time.frameCount;
                double elapsed = 0, due = dueTime.TotalSeconds;
                return FrameHooks.AfterUpdate(() =>
                {
                    // The frame in progress when subscribing had already advanced the clock.
                    if (Time.frameCount == subscribedFrame) return;
                    elapsed += Time.deltaTime;
                    if (elapsed < due - FrameHooks.Epsilon) return;
                    observer.OnNext(0L);
                    observer.OnCompleted();
                });
            });
    }

    /// <summary>Per-subscription handlers on the stand-in player loop's events, removed when the subscription ends.</summary>
    internal static class FrameHooks
    {
        /// <summary>Tolerance for the float frame clock when comparing elapsed time with a due time.</summary>
        internal const double Epsilon = 1e-5;

        internal static IDisposable AfterUpdate(Action tick)
        {
            bool live = true;
            Action handler = () =>
            {
                // A handler removed during this frame's dispatch is still in the dispatched list: skip it.
                if (!live) return;
                try { tick(); }
                catch (Exception e) { EngineLoop.Report(e); }
            };
            EngineLoop.AfterUpdate += handler;
            return Disposable.Create(() => { live = false; EngineLoop.AfterUpdate -= handler; });
        }

        internal static IDisposable Focus(Action<bool> onMessage)
        {
            Action<bool> handler = Guard(onMessage, out var stop);
            EngineLoop.ApplicationFocus += handler;
            return Disposable.Create(() => { stop(); EngineLoop.ApplicationFocus -= handler; });
        }

        internal static IDisposable Pause(Action<bool> onMessage)
        {
            Action<bool> handler = Guard(onMessage, out var stop);
            EngineLoop.ApplicationPause += handler;
            return Disposable.Create(() => { stop(); EngineLoop.ApplicationPause -= handler; });
        }

        private static Action<bool> Guard(Action<bool> onMessage, out Action stop)
        {
            bool live = true;
            stop = () => live = false;
            return value =>
            {
                if (!live) return;
                try { onMessage(value); }
                catch (Exception e) { EngineLoop.Report(e); }
            };
        }
    }
}

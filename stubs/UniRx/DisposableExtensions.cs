// Replacement of UniRx's AddTo: ties a subscription's lifetime to a GameObject (disposed when it is destroyed, not on disable).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace UniRx
{
    public static class DisposableExtensions
    {
        /// <summary>Disposes the disposable when the component's GameObject is destroyed (at once if it already is).</summary>
        public static T AddTo<T>(this T disposable, Component gameObjectComponent) where T : IDisposable
        {
            if (ReferenceEquals(gameObjectComponent, null)) throw new ArgumentNullException(nameof(gameObjectComponent));
            if (gameObjectComponent == null)
            {
                disposable.Dispose();
                return disposable;
            }
            return AddTo(disposable, gameObjectComponent.gameObject);
        }

        /// <summary>Disposes the disposable when the GameObject is destroyed (at once if it already is).</summary>
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (ReferenceEquals(gameObject, null)) throw new ArgumentNullException(nameof(gameObject));
            if (disposable == null) throw new ArgumentNullException(nameof(disposable));
            if (gameObject == null)
            {
                disposable.Dispose();
                return disposable;
            }
            DestroyTrigger.Of(gameObject).Add(disposable);
            return disposable;
        }

        /// <summary>The disposables tied to one live GameObject, with one handler on EngineLoop.Destroyed while it lives.</summary>
        private sealed class DestroyTrigger
        {
            private static readonly ConditionalWeakTable<GameObject, DestroyTrigger> s_Triggers =
                new ConditionalWeakTable<GameObject, DestroyTrigger>();

            private readonly GameObject m_GameObject;
            private readonly List<IDisposable> m_Disposables = new List<IDisposable>();
            private readonly Action<GameObject> m_Handler;

            private DestroyTrigger(GameObject gameObject)
            {
                m_GameObject = gameObject;
                m_Handler = OnDestroyed;
                EngineLoop.Destroyed += m_Handler;
            }

            // A fresh start of the player (EngineLoop.Reset) drops the handlers, but it also marks every object destroyed,
            // so a trigger found here always belongs to a live object whose handler is in place.
            public static DestroyTrigger Of(GameObject gameObject) =>
                s_Triggers.GetValue(gameObject, go => new DestroyTrigger(go));

            public void Add(IDisposable disposable) => m_Disposables.Add(disposable);

            private void OnDestroyed(GameObject destroyed)
            {
                if (!ReferenceEquals(destroyed, m_GameObject)) return;
                EngineLoop.Destroyed -= m_Handler;
                s_Triggers.Remove(m_GameObject);
                foreach (var disposable in m_Disposables.ToArray())
                {
                    try { disposable.Dispose(); }
                    catch (Exception e) { EngineLoop.Report(e); }
                }
                m_Disposables.Clear();
            }
        }
    }
}

using System;
using System.Collections.Generic;
using UnityEngine;

namespace UpdateSys
{
    /// <summary>
    /// Ticks registered objects from a single hidden runner instead of one Update per component.
    /// Start and Stop may be called from inside a tick: an object started during a tick is first
    /// ticked on the next frame, and one stopped is not ticked again.
    /// </summary>
    public static class UpdateSystem
    {
        private static readonly Registry<IUpdatable> Updatables = new Registry<IUpdatable>();
        private static readonly Registry<ILateUpdatable> LateUpdatables = new Registry<ILateUpdatable>();

        private static UpdateSystemRunner _runner;

        /// <summary>
        /// Registers the object for OnSystemUpdate; starting it twice registers it once.
        /// </summary>
        public static void StartUpdate(IUpdatable updatable) => Updatables.Add(updatable);

        /// <summary>
        /// Unregisters the object; does nothing for an object that is not registered.
        /// </summary>
        public static void StopUpdate(IUpdatable updatable) => Updatables.Remove(updatable);

        public static void StartLateUpdate(ILateUpdatable updatable) => LateUpdatables.Add(updatable);

        public static void StopLateUpdate(ILateUpdatable updatable) => LateUpdatables.Remove(updatable);

        /// <summary>
        /// No scene object drives the system, so it makes its own runner before the first scene
        /// loads, forgetting whatever an earlier run registered.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void CreateRunner()
        {
            Updatables.Clear();
            LateUpdatables.Clear();

            if (_runner != null)
            {
                UnityEngine.Object.Destroy(_runner.gameObject);
            }

            var runnerGO = new GameObject(nameof(UpdateSystem));
            runnerGO.hideFlags = HideFlags.HideAndDontSave;
            UnityEngine.Object.DontDestroyOnLoad(runnerGO);
            _runner = runnerGO.AddComponent<UpdateSystemRunner>();
        }

        internal static void Tick(UpdateSystemRunner runner, float deltaTime)
        {
            if (runner != _runner) return;

            Updatables.ForEach(deltaTime, (updatable, dt) => updatable.OnSystemUpdate(dt));
        }

        internal static void LateTick(UpdateSystemRunner runner, float deltaTime)
        {
            if (runner != _runner) return;

            LateUpdatables.ForEach(deltaTime, (updatable, dt) => updatable.OnSystemLateUpdate(dt));
        }

        /// <summary>
        /// Registered objects in registration order. A tick walks a copy taken when it begins and
        /// skips entries removed since.
        /// </summary>
        private sealed class Registry<T> where T : class
        {
            private readonly List<T> _items = new List<T>();
            private readonly HashSet<T> _registered = new HashSet<T>();
            private T[] _frameBuffer = Array.Empty<T>();

            public void Add(T item)
            {
                if (item == null || !_registered.Add(item)) return;
                _items.Add(item);
            }

            public void Remove(T item)
            {
                if (item == null || !_registered.Remove(item)) return;
                _items.Remove(item);
            }

            public void Clear()
            {
                _items.Clear();
                _registered.Clear();
            }

            public void ForEach(float deltaTime, Action<T, float> tick)
            {
                int count = _items.Count;
                if (_frameBuffer.Length < count)
                {
                    _frameBuffer = new T[Math.Max(count, _frameBuffer.Length * 2)];
                }
                _items.CopyTo(_frameBuffer);

                for (int i = 0; i < count; i++)
                {
                    var item = _frameBuffer[i];
                    _frameBuffer[i] = null;

                    if (!_registered.Contains(item)) continue;

                    // A destroyed component is dropped instead of being ticked.
                    if (item is UnityEngine.Object unityObject && unityObject == null)
                    {
                        Remove(item);
                        continue;
                    }

                    try
                    {
                        tick(item, deltaTime);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }
    }
}

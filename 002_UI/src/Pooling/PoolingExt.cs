using System.Collections.Generic;
using UnityEngine;

namespace Pooling
{
    /// <summary>
    /// One pool per prefab. Pool hands out a returned instance of the prefab, or a new one;
    /// ReturnToPool makes an instance free again; RemoveFromPool forgets a destroyed one.
    /// </summary>
    public static class PoolingExt
    {
        private sealed class PrefabPool
        {
            public readonly HashSet<IGenericPoolElement> Instances = new HashSet<IGenericPoolElement>();
            public readonly HashSet<IGenericPoolElement> Free = new HashSet<IGenericPoolElement>();
        }

        /// <summary>
        /// Pools by PoolRef, the instance id of the prefab they were made from.
        /// </summary>
        private static readonly Dictionary<int, PrefabPool> Pools = new Dictionary<int, PrefabPool>();

        /// <summary>
        /// Takes a free instance of the prefab or instantiates one, marks it commissioned and
        /// calls its Commission.
        /// </summary>
        public static T Pool<T>(this GameObject prefab) where T : Component, IGenericPoolElement
        {
            int poolRef = prefab.GetInstanceID();
            var pool = GetPool(poolRef);

            T element = TakeFree<T>(pool) ?? Create<T>(prefab, pool);
            element.UsesAutoPool = false;
            return Commission(element, poolRef);
        }

        /// <summary>
        /// Hands out an instance of the prefab that reports IsAvailable, or a new one. Such
        /// instances stay in the pool while in use and are never returned by hand.
        /// </summary>
        internal static T AutoPool<T>(this GameObject prefab) where T : Component, IGenericPoolElement
        {
            int poolRef = prefab.GetInstanceID();
            var pool = GetPool(poolRef);

            T element = null;
            foreach (var instance in pool.Instances)
            {
                if (instance.UsesAutoPool && instance.IsAvailable && IsAlive(instance))
                {
                    element = (T)instance;
                    break;
                }
            }

            if (element == null)
            {
                element = Create<T>(prefab, pool);
                element.UsesAutoPool = true;
            }

            return Commission(element, poolRef);
        }

        /// <summary>
        /// Makes the instance free for its prefab and clears IsCommissioned. Does not call
        /// Decommission: that is the element's own method, which calls this.
        /// </summary>
        public static void ReturnToPool(this IGenericPoolElement element)
        {
            element.IsCommissioned = false;

            if (element.UsesAutoPool || !IsAlive(element))
            {
                return;
            }

            if (Pools.TryGetValue(element.PoolRef, out var pool) && pool.Instances.Contains(element))
            {
                pool.Free.Add(element);
            }
        }

        /// <summary>
        /// Forgets an instance that is being destroyed.
        /// </summary>
        public static void RemoveFromPool(this IGenericPoolElement element)
        {
            if (!Pools.TryGetValue(element.PoolRef, out var pool))
            {
                return;
            }

            pool.Instances.Remove(element);
            pool.Free.Remove(element);
        }

        /// <summary>
        /// Destroys every instance that is waiting in a pool, so the assets only they use can be
        /// unloaded. Instances in use are kept.
        /// </summary>
        public static void DestroyUnused()
        {
            var unused = new List<IGenericPoolElement>();

            foreach (var pool in Pools.Values)
            {
                foreach (var instance in pool.Instances)
                {
                    bool idle = instance.UsesAutoPool ? instance.IsAvailable : pool.Free.Contains(instance);
                    if (idle || !IsAlive(instance))
                    {
                        unused.Add(instance);
                    }
                }
            }

            foreach (var instance in unused)
            {
                instance.RemoveFromPool();
                if (IsAlive(instance))
                {
                    UnityEngine.Object.Destroy(instance.gameObject);
                }
            }
        }

        /// <summary>
        /// A new run starts with no pools; instances of an earlier run are gone with its scene.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void ClearPools()
        {
            Pools.Clear();
        }

        private static PrefabPool GetPool(int poolRef)
        {
            if (!Pools.TryGetValue(poolRef, out var pool))
            {
                pool = new PrefabPool();
                Pools.Add(poolRef, pool);
            }

            return pool;
        }

        private static T TakeFree<T>(PrefabPool pool) where T : Component, IGenericPoolElement
        {
            while (pool.Free.Count > 0)
            {
                IGenericPoolElement taken = null;
                foreach (var instance in pool.Free)
                {
                    taken = instance;
                    break;
                }

                pool.Free.Remove(taken);
                if (IsAlive(taken))
                {
                    return (T)taken;
                }

                pool.Instances.Remove(taken);
            }

            return null;
        }

        private static T Create<T>(GameObject prefab, PrefabPool pool) where T : Component, IGenericPoolElement
        {
            var instance = UnityEngine.Object.Instantiate(prefab);
            var element = instance.GetComponent<T>();
            if (element == null)
            {
                UnityEngine.Object.Destroy(instance);
                throw new System.InvalidOperationException(
                    $"Prefab '{prefab.name}' has no {typeof(T).Name} on its root, so it cannot be pooled as one.");
            }

            pool.Instances.Add(element);
            return element;
        }

        private static T Commission<T>(T element, int poolRef) where T : Component, IGenericPoolElement
        {
            element.PoolRef = poolRef;
            element.IsCommissioned = true;
            element.Commission();
            return element;
        }

        private static bool IsAlive(IGenericPoolElement element) =>
            !(element is UnityEngine.Object unityObject) || unityObject != null;
    }
}

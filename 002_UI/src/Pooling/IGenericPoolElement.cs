using UnityEngine;

namespace Pooling
{
    /// <summary>
    /// A component handed out by <see cref="PoolingExt"/>. Commission readies it for use;
    /// Decommission is its own way back: it hides itself and calls ReturnToPool.
    /// </summary>
    public interface IGenericPoolElement
    {
        /// <summary>
        /// Which pool the instance belongs to; set by the pool.
        /// </summary>
        int PoolRef { get; set; }

        /// <summary>
        /// Whether an auto-pooled instance is free to be handed out again (an audio object that
        /// has finished playing). Instances returned by hand do not use it.
        /// </summary>
        bool IsAvailable { get; }

        /// <summary>
        /// True from the moment the pool hands the instance out until it is returned.
        /// </summary>
        bool IsCommissioned { get; set; }

        /// <summary>
        /// Auto-pooled instances are never returned by hand; the pool reuses them once
        /// IsAvailable.
        /// </summary>
        bool UsesAutoPool { get; set; }

        GameObject gameObject { get; }
        Transform transform { get; }

        void Commission();
        void Decommission();
    }
}

/*
 * A pooled prop that attaches to a transform and can switch its renderers to transparent
 * materials. The serialized initial render data decides which transparent material each renderer
 * gets and is also used to restore them. Decommission restores the renderers, deactivates the
 * object and returns it to the pool.
 */
using System.Collections.Generic;
using Utility;
using Pooling;
using UnityEngine;

namespace Core
{
    public class Prop : MonoBehaviour, IGenericPoolElement
    {
        [SerializeField] private GameObject _gameObject;
        [SerializeField] private Transform _transform;
        [SerializeField] private List<Renderer> _renderers = new List<Renderer>();
        [SerializeField] private List<RenderData> _initialRenderData = new List<RenderData>();

        public void AttachTo(Transform trm)
        {
            // Resets the local pose, so the prop sits at the new parent's origin with the parent's
            // orientation and unit scale.
            _transform.SetParent(trm, false);
            _transform.localPosition = Vector3.zero;
            _transform.localRotation = Quaternion.identity;
            _transform.localScale = Vector3.one;
        }

        public void SetMatPropBlock(MaterialPropertyBlock block)
        {
            RenderUtils.MaterialBlockLookup.SetMatPropBlock(_renderers, block);
        }

        public void RestoreRenderers()
        {
            foreach (var rData in _initialRenderData)
            {
                var ren = rData.Renderer;
                // Renderers flagged HasColor keep their property block; the others lose any block
                // set through SetMatPropBlock.
                if (!rData.HasColor)
                {
                    ren.SetPropertyBlock(null);
                }

                ren.sharedMaterial = rData.Material;
            }
        }

        public void SetRenderersToTransparent(Material transparentColorMat, Material transparentMat)
        {
            foreach (var rData in _initialRenderData)
            {
                // Uses sharedMaterial, so no per-renderer material instance is created.
                rData.Renderer.sharedMaterial = rData.HasColor ? transparentColorMat : transparentMat;
            }
        }

        #region IPoolElement

        public int PoolRef { get; set; }
        public bool IsAvailable { get; }
        public bool IsCommissioned { get; set; }
        public bool UsesAutoPool { get; set; }
        GameObject IGenericPoolElement.gameObject => gameObject;
        Transform IGenericPoolElement.transform => transform;

        public void Commission()
        {
            _gameObject.SetActive(true);
        }

        public void Decommission()
        {
            // Restoring first means a prop taken from the pool later starts with its original
            // materials.
            RestoreRenderers();
            _gameObject.SetActive(false);
            this.ReturnToPool();
        }

        public void OnDestroy()
        {
            this.RemoveFromPool();
        }

        #endregion
    }
}

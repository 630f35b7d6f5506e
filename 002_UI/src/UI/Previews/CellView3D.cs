/*
 * Base for pooled 3D cells in a scrolling preview: subclasses attach a model and set OffsetX, the
 * NodesRoot local x that ScrollablePreview moves to when it settles on this cell. Commission
 * activates the object. Decommission first returns any attached preview model, then deactivates
 * the cell and returns it to the pool. OnDestroy removes the cell from the pool.
 */
using EditorExtensions.Attributes;
using Data.Contracts;
using Pooling;
using UnityEngine;

namespace UI.Previews
{
    public abstract class CellView3D : MonoBehaviour, IGenericPoolElement
    {
        [SerializeField]
        protected Transform _modelRoot;

        [SerializeField]
        [RootOnly]
        protected Transform _transform;

        protected IPreviewModel PreviewModel;

        public Vector3 Position => _transform.position;
        /// <summary>
        /// Set by subclasses and read by ScrollablePreview when it snaps or transitions to this
        /// cell.
        /// </summary>
        public float OffsetX { get; protected set; }

        public void ResetPosition()
        {
            _transform.localPosition = Vector3.zero;
        }

        public void SetPosition(Vector3 position)
        {
            _transform.localPosition = position;
        }

        public abstract void Select();
        public abstract void Deselect();

        public int PoolRef { get; set; }
        public bool IsAvailable { get; }
        public bool IsCommissioned { get; set; }
        public bool UsesAutoPool { get; set; }

        public void Commission()
        {
            gameObject.SetActive(true);
        }

        public void Decommission()
        {
            // Clearing the reference keeps a later Decommission from returning the same model
            // twice.
            if (PreviewModel != null)
            {
                PreviewModel.Decommission();
                PreviewModel = null;
            }

            gameObject.SetActive(false);
            this.ReturnToPool();
        }

        public void OnDestroy()
        {
            this.RemoveFromPool();
        }

        public abstract void AttachModel(GameObject modelPrefab);

        GameObject IGenericPoolElement.gameObject => gameObject;
        Transform IGenericPoolElement.transform => transform;
    }
}

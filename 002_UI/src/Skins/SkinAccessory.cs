/*
 * Pooled attachment whose renderers follow its owner's material swaps and property blocks. The
 * owner places it under an anchor with AttachTo. Commission shows it, Decommission hides it and
 * hands it back to its pool, and OnDestroy removes it from the pool entirely.
 */
using System.Collections.Generic;
using EditorExtensions.Attributes;
using Pooling;
using Utility;
using UnityEngine;

namespace Skins
{
	public class SkinAccessory : MonoBehaviour, IGenericPoolElement 
	{
		[SerializeField] private List<Renderer> _renderers = new List<Renderer>();

		[SerializeField] [RootOnly] private GameObject _gameObject;
		[SerializeField] [RootOnly] private Transform _transform;

		public void AttachTo(Transform parent)
        {
	        // SetParent keeps the world pose, so the three local resets below are what snap it to
	        // the parent's origin with unit scale.
	        _transform.SetParent(parent);
	        _transform.localPosition = Vector3.zero;
	        _transform.localRotation = Quaternion.identity;
	        _transform.localScale = Vector3.one;
        }
		
		public void SetRenderersTo(Material mat)
        {
	        foreach (Renderer rend in _renderers)
	        {
		        // sharedMaterials returns an array copy, so each slot is overwritten and the array
		        // is assigned back for the change to apply.
		        var sharedMats = rend.sharedMaterials;
		        for (int i = 0; i < sharedMats.Length; i++)
		        {
			        sharedMats[i] = mat;
		        }
		        rend.sharedMaterials = sharedMats;
	        }
        }
		
		public void SetMatPropBlock(MaterialPropertyBlock matBlock) => 
			RenderUtils.MaterialBlockLookup.SetMatPropBlock(_renderers, matBlock);
		
		//IGenericPoolElement

        public int PoolRef { get; set; }

        public bool IsAvailable => false;

        public bool IsCommissioned
        {
	        get; 
	        set;
        }

        public bool UsesAutoPool
        {
	        get;
	        set;
        }

        public void Commission()
        {
	        _gameObject.SetActive(true);
        }

        public void Decommission()
        {
	        _gameObject.SetActive(false);
	        this.ReturnToPool();
        }

        GameObject IGenericPoolElement.gameObject => gameObject;

        Transform IGenericPoolElement.transform => transform;

        public void OnDestroy()
        {
	        this.RemoveFromPool();
        }
    }
}

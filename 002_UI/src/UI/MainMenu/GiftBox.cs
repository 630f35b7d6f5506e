/*
 * A pool-managed holder for a gift model. Commissioning activates its object; decommissioning
 * deactivates it and hands it back to the pool, and destroying it removes it from the pool.
 * AttachTo reparents it and resets its local transform, so it sits exactly at the new parent's
 * origin with unit scale.
 */
using EditorExtensions.Attributes;
using Pooling;
using UnityEngine;

namespace UI.MainMenu
{
	public class GiftBox : MonoBehaviour, IGenericPoolElement
	{
		#region Variables Inspector

		[SerializeField, RootOnly] private GameObject _gameObject;
		[SerializeField, RootOnly] private Transform _transform;

		#endregion

		#region Methods

		public void AttachTo(Transform parent)
		{
			// worldPositionStays is true, but the local values are overwritten right after, so
			// only the new parent decides the final placement.
			_transform.SetParent(parent, true);
			_transform.localPosition = Vector3.zero;
			_transform.localRotation = Quaternion.identity;
			_transform.localScale = Vector3.one;
		}

		public int PoolRef { get; set; }

		/// <summary>
		/// Always reports false, whatever its commission state.
		/// </summary>
		public bool IsAvailable { get { return false; } }

		public bool IsCommissioned { get; set; }

		public bool UsesAutoPool { get; set; }

		public void Commission()
		{
			_gameObject.SetActive(true);
		}

		public void Decommission()
		{
			_gameObject.SetActive(false);
			this.ReturnToPool();
		}

		public void OnDestroy()
		{
			this.RemoveFromPool();
		}

		#endregion

		GameObject IGenericPoolElement.gameObject { get { return this.gameObject; } }

		Transform IGenericPoolElement.transform { get { return this.transform; } }
	}
}

/*
 * A pooled physics drop. Initialize places it, turns on gravity and collision, and registers it
 * for updates. Each update lowers its lifetime, and once it has settled and the lifetime is spent,
 * it becomes a kinematic trigger and unregisters. Commission reactivates it with a zero value;
 * Decommission hides it and returns it to the pool.
 */
using EditorExtensions.Attributes;
using Pooling;
using UnityEngine;
using UpdateSys;

namespace HarvestResources
{
	public class Sheaf : MonoBehaviour, IGenericPoolElement, IUpdatable
	{
		[FoldOutStart("Components")]
		[SerializeField]
		[RootOnly]
		private GameObject _gameObject;
		[SerializeField]
		[RootOnly]
		private Transform _transform;
		[SerializeField]
		[RootOnly]
		private Rigidbody _rigidbody;
		[FoldOutEnd]
		[SerializeField]
		[RootOnly]
		private Collider _collider;
		
		private float _lifeTime;
		public float LifeTime
		{
			get => _lifeTime;
			set => _lifeTime = value;
		}

		/// <summary>
		/// Keeps the sheaf active on the first update after Initialize, when its velocity may still
		/// be zero.
		/// </summary>
		private bool _firstSkip = false;

		public Vector3 Position
		{
			get => _transform.position;
			set => _transform.position = value;
		}

		public long DropValue { get; set; }


		public void Initialize(Vector3 pos, Quaternion rot, long dropValue)
		{
			_firstSkip = true;

			_transform.SetPositionAndRotation(pos, rot);
			_transform.localScale = Vector3.one;
			DropValue = dropValue;

			EnableRigidbody();

			UpdateSystem.StartUpdate(this);
		}

		private void EnableRigidbody()
		{
			_collider.isTrigger = false;
			_rigidbody.isKinematic = false;
			_rigidbody.useGravity = true;
		}

		private void DisableRigidbody()
		{
			_collider.isTrigger = true;
			_rigidbody.isKinematic = true;
			_rigidbody.useGravity = false;
		}

		/// <summary>
		/// Deactivating the object also unregisters it, so a hidden sheaf never keeps updating.
		/// </summary>
		protected void OnDisable()
		{
			UpdateSystem.StopUpdate(this);
		}


		public void OnSystemUpdate(float dt)
		{
			// The result is never below zero and never above its current value: 0.3 minus a 0.5
			// step becomes 0.
			_lifeTime = Mathf.Clamp(_lifeTime - dt, 0, _lifeTime);

			if (!IsActive())
			{
				DisableRigidbody();
				UpdateSystem.StopUpdate(this);
			}

			_firstSkip = false;
		}

		public bool IsActive()
		{
			// A squared speed of 0.01 means a speed of 0.1 units per second.
			return _rigidbody.velocity.sqrMagnitude > 0.01f || _firstSkip || _lifeTime > 0;
		}

		#region IGenericPoolElement implementation

		public int PoolRef { get; set; }
		public bool IsAvailable { get; }
		public bool IsCommissioned { get; set; }
		public bool UsesAutoPool { get; set; }

		public void Commission()
		{
			DropValue = 0;
			_gameObject.SetActive(true);
		}

		public void Decommission()
		{
			// Does nothing unless IsCommissioned is set.
			if (!IsCommissioned)
				return;

			_gameObject.SetActive(false);
			this.ReturnToPool();
		}

		public void OnDestroy()
		{
			this.RemoveFromPool();
		}

		
		GameObject IGenericPoolElement.gameObject => gameObject;
		Transform IGenericPoolElement.transform => transform;
		#endregion
	}
}

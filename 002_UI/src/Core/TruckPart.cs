/*
 * A pooled part that has an end connection and an optional parent connection, and whose renderers
 * can switch to transparent materials and back using recorded render data. Commission registers it
 * with HarvesterObjSystem, which the collision scan searches, and activates it. Decommission
 * reverses both steps and returns it to its pool, and OnDestroy unregisters it and removes it from
 * the pool. Subclasses hook in through the virtual Explode, PostExplode, SetActive, Awake, Start
 * and OnCanMoveChanged members.
 */
using System.Collections.Generic;
using EditorExtensions.Attributes;
using Harvesters;
using Pooling;
using UnityEngine;

namespace Core
{
	public class TruckPart : MonoBehaviour, IGenericPoolElement
	{
		[SerializeField] private Transform endConnection;

		[FoldOutStart( "Materials", 5 )]
		[SerializeField] protected Material _transparentMat;
		[FoldOutEnd]
		[SerializeField] protected Material _transparentColorMat;
		
		[Space]
		[SerializeField] protected List<Renderer> _renderers = new List<Renderer>();
		[SerializeField] protected List<RenderData> _initialRenderData = new List<RenderData>();
		
		[FoldOutStart( "Truck part -- Components", 5 )]
		[SerializeField, RootOnly] protected GameObject _gameObject;
		[SerializeField, RootOnly] protected Transform _transform;

		[FoldOutEnd]
		[SerializeField] private List<Renderer> _ignoreRenderers = new List<Renderer>();
		private Transform _parentConnection;

		/// <summary>
		/// The ParentConnection setter keeps this in step as a plain cached bool.
		/// </summary>
		protected bool HasParentConnection;

		public Transform ParentConnection
		{
			get => _parentConnection;
			set
			{
				_parentConnection = value;
				HasParentConnection = value != null;
			}
		}

		private bool _canMove = true;

		public bool CanMove
		{
			get => _canMove;
			set => SetCanMove( value );
		}
		public Transform EndConnection => endConnection;

		public Transform Transform => _transform;
		public Vector3 Position
		{
			get => _transform.position;
			set => _transform.position = value;
		}

		#region Truck part func

		public virtual void Explode( float minForce, float maxForce, long dropValue = 0 )
		{}

		public virtual void PostExplode()
		{}

		public virtual void SetActive( bool bActive ) => _gameObject.SetActive( bActive );
		#endregion
		protected virtual void Start()
		{ }

		protected virtual void Awake()
		{ }

		protected virtual void OnCanMoveChanged( bool bCan )
		{ }


		/// <summary>
		/// OnCanMoveChanged runs only on a real change, so setting the same value twice notifies
		/// once.
		/// </summary>
		protected void SetCanMove( bool bCan )
		{
			if( bCan != _canMove )
			{
				_canMove = bCan;
				OnCanMoveChanged( bCan );
			}
		}
		
		protected void RestoreRenderers()
		{
			// Entries without color drop their property block; colored entries keep theirs. Each
			// entry then gets its recorded material back.
			foreach( var data in _initialRenderData )
			{
				var rend = data.Renderer;
				if( !data.HasColor )
					rend.SetPropertyBlock( null );
				rend.sharedMaterial = data.Material;
			}
		}
		
		protected void SetRenderersToTransparent()
		{
			foreach( var data in _initialRenderData )
			{
				// Colored entries take the color-capable transparent material, so their property
				// block still applies.
				data.Renderer.sharedMaterial = data.HasColor ? _transparentColorMat : _transparentMat;
			}
		}
		#region Pooling
		public int PoolRef { get; set; }
		public bool IsAvailable { get; }
		public bool IsCommissioned { get; set; }
		public bool UsesAutoPool { get; set; }
		public virtual void Commission()
		{
			HarvesterObjSystem.AddObject( this );
			_gameObject.SetActive( true );
		}
		public virtual void Decommission()
		{
			// The part is unregistered and deactivated before it goes back to the pool.
			HarvesterObjSystem.RemoveObject( this );
			_gameObject.SetActive( false );
			this.ReturnToPool();
		}

		public void OnDestroy()
		{
			HarvesterObjSystem.RemoveObject( this );
			this.RemoveFromPool();
		}
		#endregion
	}
}

/*
 * Behavior Designer action that picks the dropped sheaf nearest the harvester when it starts, then
 * steers toward it on each update. It succeeds only once the harvester is within 5 units of a
 * commissioned sheaf. While steering it returns Failure every tick. If the sheaf is gone or
 * decommissioned, it logs, clears the selection and keeps failing.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using HarvestIO.AILogic;
using Referencing;
using UnityEngine;

namespace Behaviours
{
	public class SelectDroppedSheaf : Action
	{
		public SharedGameObject m_SharedGO = null;
		public float Priority = 1;

		private Harvesters.HarvesterMachine _harvester;
		private Transform _selectedSheaf;
		private readonly List<Transform> _buffer = new List<Transform>();
		public override float GetPriority() => Priority;

		public override void OnStart()
		{
			base.OnStart();

			m_SharedGO.Value.TryGetComponent( out _harvester );
			
			if( Core.SheafManager.Instance != null )
			{
				// The nearest dropped sheaf, or none when there is no sheaf on the field.
				_selectedSheaf = null;
				_buffer.Clear();
				// The search radius has no limit, and the loop below picks the closest entry
				// itself, so the order in which the buffer is filled does not matter.
				Core.SheafManager.Instance.GetNearestSheaf( _buffer, _harvester.Position, float.MaxValue );
				foreach( var sheaf in _buffer )
				{
					if( _selectedSheaf == null || Vector3.Distance( sheaf.position, _harvester.Position ) <
						Vector3.Distance( _selectedSheaf.position, _harvester.Position ) )
						_selectedSheaf = sheaf;
				}
			}
		}

		public override TaskStatus OnUpdate()
		{
			if( Core.SheafManager.Instance == null )
				return TaskStatus.Failure;
			
			if( _selectedSheaf == null )
			{
				return TaskStatus.Failure;
			}
			// A null result is handled like a despawned sheaf in the else branch.
			var sheaf = _selectedSheaf.GetRef<HarvestResources.Sheaf>();
			
			if( sheaf != null && sheaf.IsCommissioned )
			{
				if( Vector3.Distance( _selectedSheaf.position, _harvester.Position ) < 5.0f )
				{
					return TaskStatus.Success;
				}

				if( !_harvester.IfHitBounds() )
				{
					// The signed angle is taken around world up, so a sheaf 30 degrees to the
					// right gives +30; with CurrentDirection 90 the harvester turns to 120.
					float angle = Vector3.SignedAngle( _harvester.transform.forward, _selectedSheaf.position - _harvester.Position,
							Vector3.up );
					
					_harvester.TurnTo( _harvester.CurrentDirection + angle );
				}
			}
			else
			{
				if( _selectedSheaf != null )
				{
					Debug.LogFormat( "{0}. selected {1} was despawned",
						Spawners.HarvesterSpawner.GetPlayerName( _harvester ), _selectedSheaf.tag );
				}

				_selectedSheaf = null;
			}

			return TaskStatus.Failure;
		}
	}
}

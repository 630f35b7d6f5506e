using Core;
using Harvesters;
using Pooling;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using HarvestIO.AILogic;
using UnityEngine;

namespace Behaviours
{
	/// <summary>
	/// Succeeds when another machine near the detector is within the scan sector and either very
	/// close or heading across our path; clears the selected sheaf on success.
	/// </summary>
	public class MayCollide : AIConditional
	{
		public SharedCollisionData Collisions;
		public SharedFloat Priority = 0;
		public SharedTransform SelectedSheaf;
		
		public SharedFloat HarmlessDistance = 1f;
		public SharedFloat UnconditionalDistance = 1f;
		public SharedFloat HarmlessAngle = 1f;
		public SharedFloat ScanDistance = 1f;
		public SharedFloat ScanSector = 210f;

		public SharedVector3 DetectorSize = Vector3.one;
		public SharedVector3 DetectorOffset = Vector3.zero;
		
		public LayerMask CollisionMask;
		public bool EnableDebug = false;
		
		private HarvesterMachine _harvester;
		private Transform _transform;
		private Vector3 DetectorCenter => _transform.position+_transform.rotation*DetectorOffset.Value;

		public override EActiveAILogic NodeType => EActiveAILogic.CollisionAvoidance;

		private Vector3 _up;
		private float _signedAngle;
		private float _halfSector;

		private float _courseAngle;
		private bool _fromLeft;
		
		public override void OnAwake()
		{
			base.OnAwake();
			
			_harvester = GetComponent<HarvesterMachine>();
			_transform = transform;
		}

		public override void OnStart()
		{
			base.OnStart();

			_up = _transform.up;
			
			_halfSector = Mathf.Abs( ScanSector.Value / 2f );
		}

		public override TaskStatus OnUpdate()
		{
			if( !_harvester.IsRunning )
				return TaskStatus.Failure;		
			
			Vector3 myPosition = _harvester.Position;
			Vector3 forward = _harvester.Forward;
			
			CollisionData collisionData = Collisions.Value;
			var allCollisions = collisionData.AllCollisions;
			// The shared list is reused each tick, so it must be cleared before refilling.
			allCollisions.Clear();

			HarvesterObjSystem.FindClosestNear( DetectorCenter, ScanDistance.Value, allCollisions );
			
			collisionData.AllCollisionCount = allCollisions.Count;
			collisionData.DangerCollisionCount = 0;

			if( collisionData.AllCollisionCount <= 0 )// No colliders detected.
				return TaskStatus.Failure;

			// Distances are compared squared, so both thresholds are squared once here, e.g. 3
			// becomes 9.
			float harmlessDistance = HarmlessDistance.Value;
			harmlessDistance *= harmlessDistance;
			float uncondDistance = UnconditionalDistance.Value;
			uncondDistance *= uncondDistance;
			float harmlessAngle = HarmlessAngle.Value;
			
			for( int i = 0 ; i < collisionData.AllCollisionCount; i++ )
			{
				var potentialCollider = allCollisions[ i ];
				Transform otherTransform = potentialCollider.transform;
				var diffPos = otherTransform.position - myPosition;
				float distance = diffPos.sqrMagnitude;
				
				// We have intersected with ourselves, skip this one 
				if( potentialCollider.Transform == _transform )
					continue;

				if( distance > harmlessDistance ) // This collider is too far away.
				{	// Skip to next potential collider. Don't treat a far object as as possible collider
					continue;
				}

				if( !WithinScanSector( otherTransform, myPosition, forward ) )
				{
					continue;
				}
				
				// Use forward direction of other colliders to determine if there is a possibility of a collision
				Vector3 otherForward = otherTransform.forward;

				// Determine if we are on the left or right of the other forward direction
				_fromLeft = Vector3.SignedAngle( forward, diffPos, _up ) <0;

				//if collider is closer than the unconditional distance, it's absolute danger, skip next checks
				_courseAngle = Vector3.SignedAngle( forward, otherForward, _up );
				// Inside the unconditional distance is always danger. Otherwise, the course
				// difference must exceed harmlessAngle and turn toward our side: positive when the
				// other is on our left, negative when on our right.
				if( distance <= uncondDistance ||
					(Mathf.Abs(_courseAngle ) > harmlessAngle &&
					 ( _fromLeft && _courseAngle > 0 || !_fromLeft && _courseAngle < 0 ) ) )
				{
					collisionData.DangerCollisionCount++;
					// The count keeps growing past the array size while storage stops once every
					// slot is written.
					if( collisionData.DangerCollisionCount <= collisionData.DangerCollisions.Length )
						collisionData.DangerCollisions[ collisionData.DangerCollisionCount - 1 ] = otherTransform;
				}
			}

			if( collisionData.DangerCollisionCount > 0 )
			{
				SelectedSheaf.Value = null;
				return TaskStatus.Success;
			}
				
			return TaskStatus.Failure;
		}

		/// <summary>
		/// Sector is symmetric around forward: with 210 degrees, angles from -105 to 105 pass.
		/// </summary>
		private bool WithinScanSector( Transform other, Vector3 myPosition, Vector3 forward )
		{
			_signedAngle = Vector3.SignedAngle( forward, other.position - myPosition, _up );

			return ( _signedAngle < 0 && _signedAngle >= -_halfSector ) ||
				( _signedAngle >= 0 && _signedAngle <= _halfSector );
		}
	}
}

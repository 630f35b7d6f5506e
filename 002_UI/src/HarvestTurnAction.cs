/*
 * Turns the harvester away from the dangers in Collisions, at most once per DelayBetweenTurning
 * seconds. It averages the directions from each danger to the harvester, then casts ten rays
 * around the up axis, starting from that average. Each ray direction goes into one of three
 * buckets: free, wall hit or truck-part hit. The harvester turns to the direction in the best
 * non-empty bucket that lies closest to the average. The action returns Running after a turn and
 * Success while waiting out the delay. It fails when the harvester is stopped or no dangers are
 * reported.
 */
using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Core;
using Harvesters;
using HarvestIO.AILogic;
using Referencing;
using UnityEngine;

public class HarvestTurnAction : BehaviorDesigner.Runtime.Tasks.Action
{
	[Space]
	public SharedFloat ReflectDistanceCheck = 30f;
	[Space]
	public SharedFloat DelayBetweenTurning = 0.5f;
	
	public SharedCollisionData Collisions;
	public Transform Danger;
	public LayerMask ReflectMask;
	
	private HarvesterMachine m_Harvester;
	private readonly List<Transform> _dangerTrms = new List<Transform>();
	private Vector3 _up;
	private readonly List<DotToDir> _nonHitBuffer = new List<DotToDir>();
	private readonly List<DotToDir> _wallHitBuffer = new List<DotToDir>();
	private readonly List<DotToDir> _truckHitBuffer = new List<DotToDir>();
	private Comparison<DotToDir> _byDotSort;
	private Vector3 _tmpPos;

	private float _lastTurnActionTime;

	public override void OnAwake()
	{
		base.OnAwake();
		// Sorts by Dot in descending order, so the first entry is the direction most aligned with
		// the average away direction.
		_byDotSort = (a, b) => b.Dot.CompareTo(a.Dot);
		m_Harvester = GetComponent<HarvesterMachine>();
		// The up axis is captured once here and used as the rotation axis for every probe ray.
		_up = m_Harvester.Transform.up;
	}

	public override TaskStatus OnUpdate()
	{
		if (!m_Harvester.IsRunning) return TaskStatus.Failure;

		float time = Time.time;
		// _lastTurnActionTime starts at 0, so the first turn waits until Time.time passes the
		// delay.
		if (time - _lastTurnActionTime > DelayBetweenTurning.Value)
		{
			CollisionData dangers = Collisions.Value;
			if (dangers is null || dangers.DangerCollisionCount <= 0) return TaskStatus.Failure;

			// Rays start half a unit above the harvester position.
			Vector3 origin = m_Harvester.Position + new Vector3(0, 0.5f, 0f);
			_dangerTrms.Clear();
			for (int i = 0; i < dangers.DangerCollisionCount; i++)
			{
				_dangerTrms.Add(dangers.DangerCollisions[i]);
			}
			
			// get basic collision normal 
			Vector3 avgCollisionsDir = Vector3.zero;
			foreach (var trm in _dangerTrms)
			{
				// Adds the vector from each danger to the origin; once normalized, the sum points
				// away from the dangers on average.
				avgCollisionsDir += origin - trm.position;
			}
			avgCollisionsDir.Normalize();
			
			// aggressive way 
			Vector3 dir = avgCollisionsDir;
			_nonHitBuffer.Clear();
			_truckHitBuffer.Clear();
			_wallHitBuffer.Clear();
			// Ten steps of 36 degrees sweep a full circle, beginning at the away direction.
			const float step_degree = 36f;
			const int iter = 10;
			for (int i = 0; i < iter; i++)
			{
				if (Physics.Raycast(origin, dir, out RaycastHit hit, ReflectDistanceCheck.Value, ReflectMask))
				{
					var dataPack = new DotToDir {Direction = dir, Dot = Vector3.Dot(avgCollisionsDir, dir)};
					// A hit for which GetPhysRef<TruckPart> yields a result goes to the truck
					// bucket; any other hit counts as a wall.
					if (hit.GetPhysRef<TruckPart>())
					{
						_truckHitBuffer.Add(dataPack);
					}
					else
					{
						_wallHitBuffer.Add(dataPack);	
					}
				}
				else
				{
					_nonHitBuffer.Add(new DotToDir{Direction = dir, Dot = Vector3.Dot(avgCollisionsDir, dir)});
				}
				dir = Quaternion.AngleAxis(step_degree, _up) * dir;
			}

			// Free directions win over wall hits, and wall hits win over truck hits. Every probe
			// lands in exactly one bucket, so the chosen list holds at least one entry.
			List<DotToDir> selector;
			if (_nonHitBuffer.Count > 0) selector = _nonHitBuffer;
			else if (_wallHitBuffer.Count > 0) selector = _wallHitBuffer;
			else selector = _truckHitBuffer;
			selector.Sort(_byDotSort);
			
			dir = selector[0].Direction;

			m_Harvester.TurnTo(dir);
			_lastTurnActionTime = time;
			
			return TaskStatus.Running;
		}
		
		return TaskStatus.Success;
	}

	public struct DotToDir
	{
		public float Dot;
		public Vector3 Direction;
	}
}

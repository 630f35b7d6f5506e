/*
 * Picks a sheaf for the harvester to go after and stores it in SelectedSheaf. It asks SheafManager
 * for sheaves within the larger of the two ranges around the harvester. Each sheaf is sorted into
 * a narrow high-priority sector or a wide low-priority sector in front of the harvester. The
 * nearest high-priority sheaf is chosen, and the nearest low-priority sheaf only when there is no
 * high-priority one. The task succeeds while a selection exists and fails when the harvester is
 * stopped, there is no manager, or no sheaf qualifies.
 */
using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Core;
using HarvestIO.AILogic;
using UnityEngine;

public class CanSeeSheaf : AIConditional
{
	public SharedFloat TaskPriority = 0f;

	public SharedFloat HighPriorityFOV = 45f;

	public SharedFloat LowProprityFOV = 360f;

	public SharedFloat HighPriorityRange = 1f;
	
	public SharedFloat LowPriorityRange = 1f;

	public SharedTransform SelectedSheaf;

	private readonly List<Transform> _buffer = new List<Transform>();
	private readonly List<Transform> _highPriorityTargets = new List<Transform>();
	private readonly List<Transform> _lowPriorityTargets = new List<Transform>();

	private Vector3 _tmpDistPos;
	private Vector3 m_DirectionToTarget = Vector3.zero;
	private Comparison<Transform> _byDistance;
	private Harvesters.HarvesterMachine _harvester;
	private Transform _hvTrm;

	private Vector3 m_HPL;
	private Vector3 m_HPR;
	private Vector3 m_LPL;
	private Vector3 m_LPR;
	
	/// <summary>
	/// This is the query radius for SheafManager, so a single lookup covers both priority tiers.
	/// </summary>
	private float MaxDistance => Mathf.Max(HighPriorityRange.Value, LowPriorityRange.Value);
	public override EActiveAILogic NodeType => EActiveAILogic.SheafCollect;

	public override float GetPriority() { return TaskPriority.Value; }

	public override void OnAwake()
	{
		base.OnAwake();
		// The comparer orders by squared distance to _tmpDistPos, so _tmpDistPos must be set
		// before each sort; SelectTarget does that.
		_byDistance = (a, b) =>
		{
			var distA = (_tmpDistPos - a.position).sqrMagnitude;
			var distB = (_tmpDistPos - b.position).sqrMagnitude;
			return distA.CompareTo(distB);
		};
		_harvester = GetComponent<Harvesters.HarvesterMachine>();
		_hvTrm = transform;
	}

	public override TaskStatus OnUpdate()
	{
		var sheafManager = SheafManager.Instance;
		if (!_harvester.IsRunning || sheafManager == null) return TaskStatus.Failure;

		// An existing selection skips the search and stays in place until something else, such as
		// ChaseSheaf, clears it.
		if (SelectedSheaf.Value != null) return TaskStatus.Success;

		_buffer.Clear();
		Vector3 pos = _harvester.Position;
		sheafManager.GetNearestSheaf(_buffer, pos, MaxDistance);
		if (_buffer.Count > 0)
		{
			var highPriorityRange = HighPriorityRange.Value;
			var lowPriorityRange = LowPriorityRange.Value;
			
			_highPriorityTargets.Clear();
			_lowPriorityTargets.Clear();
			var fwd = _hvTrm.forward;
			var up = _hvTrm.up;
			UpdateHighPriorityBorders(HighPriorityFOV.Value, fwd);
			UpdateLowPriorityBorders(LowProprityFOV.Value, fwd);
			foreach (var sheaf in _buffer)
			{
				// Each sector is tested as two halves, left border to forward and forward to right
				// border, so each SignedAngle check spans at most 180 degrees and a 360 degree FOV
				// still works. A sheaf that falls in the high sector is not also added to the low
				// list.
				if (InSector(sheaf, m_HPL, fwd, up, highPriorityRange, pos) || InSector(sheaf, fwd, m_HPR, up, highPriorityRange, pos))
				{
					_highPriorityTargets.Add(sheaf);
				}
				else if (InSector(sheaf, m_LPL, fwd, up, lowPriorityRange, pos) || InSector(sheaf, fwd, m_LPR, up, lowPriorityRange, pos))
				{
					_lowPriorityTargets.Add(sheaf);
				}
			}

			var target = SelectTarget(pos, _highPriorityTargets);
			if (target == null)
			{
				target = SelectTarget(pos, _lowPriorityTargets);
			}
			// This also runs when target is null, which clears SelectedSheaf before the task
			// returns Failure.
			SetTarget( target);
			if (target != null)
			{
				return TaskStatus.Success;
			}
		}
		
		return TaskStatus.Failure;
	}

	public void SetTarget(Transform target)
	{
		SelectedSheaf.Value = target;
	}

	/// <summary>
	/// True when the target lies within radius of hvPos and, measured about up, clockwise of
	/// leftBorder and counterclockwise of rightBorder. Example with an FOV of 45: the borders sit
	/// at -22.5 and +22.5 degrees. A sheaf 10 degrees to the right fails the left half, because its
	/// angle from forward is +10. It passes the right half, at +10 from forward and -12.5 from the
	/// right border. A radius of zero or less disables that tier.
	/// </summary>
	public bool InSector(Transform target, Vector3 leftBorder, Vector3 rightBorder, Vector3 up, float radius, Vector3 hvPos)
	{
		if (radius <= 0f) return false;
		
		var trmPos = target.position;
		m_DirectionToTarget = trmPos - hvPos;
		float dist = Vector3.Distance(hvPos, trmPos);
		float angleLeft = Vector3.SignedAngle(leftBorder, m_DirectionToTarget, up);
		float angleRight = Vector3.SignedAngle(rightBorder, m_DirectionToTarget, up);
		return dist <= radius && angleLeft >= 0 && angleRight <= 0;
	}
	
	private void UpdateHighPriorityBorders(float fov, Vector3 fwd)
	{
		// Each border is forward yawed by half the FOV, one to each side, about world Y.
		m_HPL = Quaternion.Euler(0, -fov * 0.5f, 0) * fwd;
		m_HPR = Quaternion.Euler(0, fov * 0.5f, 0) * fwd;
	}

	private void UpdateLowPriorityBorders(float fov, Vector3 fwd)
	{
		m_LPL = Quaternion.Euler(0, -fov * 0.5f, 0) * fwd;
		m_LPR = Quaternion.Euler(0, fov * 0.5f, 0) * fwd;
	}

	private Transform SelectTarget(Vector3 pos, List<Transform> list)
	{
		if (list is null || list.Count <= 0) return null;
		
		_tmpDistPos = pos;
		// Sorts the list in place with the nearest sheaf first, so list[0] is returned.
		list.Sort(_byDistance);
		return list[0];
	}
}

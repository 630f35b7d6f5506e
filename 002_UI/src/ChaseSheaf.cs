/*
 * Steers the harvester toward the sheaf in SelectedSheaf and clears that selection once the sheaf
 * is within MinChaseDistance or inactive, or once a ResourceGathered event reports that exact
 * transform. The event arrives through Data.Hub and only sets a flag, which OnUpdate reads. While
 * the harvester runs, the action always returns Running. When the harvester stops, it clears the
 * selection and fails.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Core;
using HarvestIO.AILogic;
using UniRx;
using UnityEngine;

public class ChaseSheaf : Action
{
	public SharedFloat SteerDampTime = 0f;
	public SharedFloat MinChaseDistance = 0.1f;
	public SharedFloat TargetCourse = 0f;
	
	public SharedTransform SelectedSheaf;

	private Harvesters.HarvesterMachine m_Harvester;
	private float m_DampSpeed;
	private bool m_TargetGathered;

	private bool TargetActive => (SelectedSheaf.Value != null &&
	                              SelectedSheaf.Value.gameObject.activeSelf == true);
	
	public override void OnAwake()
	{
		base.OnAwake();
		m_Harvester = GetComponent<Harvesters.HarvesterMachine>();
		// AddTo ties the subscription to the game object's lifetime. Only an event for the
		// currently selected sheaf sets m_TargetGathered.
		Data.Hub.ResourceGathered.Subscribe(x =>
		{
			OnResourceGathered(x.X2);
		}).AddTo(gameObject);
	}

	private void OnResourceGathered(HarvestResources.HarvestResource resource)
	{
		if (resource.Transform == SelectedSheaf.Value) {
			m_TargetGathered = true;
		}
	}

	public override TaskStatus OnUpdate()
	{
		if (m_Harvester.IsRunning)
		{
			var target = SelectedSheaf.Value;
			// With no selection, the action keeps running without steering.
			if (target == null) return TaskStatus.Running;
			
			// A target reached within the minimum chase distance is no longer chased.
			if (TargetActive && Vector3.Distance(m_Harvester.Position, target.position) > MinChaseDistance.Value)
			{
				// The course is the current heading plus the signed angle from forward to the
				// target. For example, a heading of 90 with the target 30 degrees clockwise gives
				// 120.
				TargetCourse.Value = m_Harvester.CurrentDirection +
					Vector3.SignedAngle(m_Harvester.Forward, target.position - m_Harvester.Position, Vector3.up);
				SteerTowardsTarget(TargetCourse.Value);
				return TaskStatus.Running;
			}

			// A target reached, or no longer active because it was collected (back in the pool), is
			// dropped.
			if (!TargetActive || Vector3.Distance(m_Harvester.Position, target.position) <= MinChaseDistance.Value || m_TargetGathered)
			{
				SelectedSheaf.Value = null;
			}
			return TaskStatus.Running;
		}
		
		// A stopped harvester drops its selection and fails.
		SelectedSheaf.Value = null;
		return TaskStatus.Failure;
	}

	private void SteerTowardsTarget(float newCourse)
	{
		if (SteerDampTime.Value > 0f)
		{
			// m_DampSpeed carries the smoothing velocity from frame to frame. A damp time of zero
			// or less turns straight to the course.
			m_Harvester.TurnTo(
				Mathf.SmoothDampAngle(m_Harvester.CurrentDirection, newCourse, ref m_DampSpeed, SteerDampTime.Value));
		}
		else
		{
			m_Harvester.TurnTo(newCourse);
		}
	}
}

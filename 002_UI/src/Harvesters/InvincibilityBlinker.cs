/*
 * Fades the harvester's alpha between a minimum and a maximum while invincible. On
 * InvincibilityStarted it splits the duration into equal cycles and registers for updates. Each
 * update sets alpha from the elapsed fraction of the current cycle, flips direction at the end of
 * each cycle and stops after the last one.
 */
using EditorExtensions.Attributes;
using UniRx;
using UnityEngine;
using UpdateSys;

namespace Harvesters
{
	[AddButton("Test blinking", "TestBlinking")]
	[RequireComponent(typeof(HarvesterMachine))]
	public class InvincibilityBlinker : MonoBehaviour, IUpdatable
	{
		[FoldOutStart("Components")]
		[SerializeField]
		[RootOnly]
		[FoldOutEnd]
		private HarvesterMachine _harvester;
		[SerializeField] private int _invincibilityCycles = 3;
		[SerializeField] private float _invMinAlpha = 0.3f;
		[SerializeField] private float _invMaxAlpha = 1f;

		private int _currentInvincibilityCycle;
		private float _invCycleStartTime;
		private float _invCycleDuration;
		private bool _direction;

		void Awake()
		{
			_harvester.InvincibilityStarted.Subscribe(x => OnInvincibilityStarted()).AddTo(this);
		}

		private void OnDisable()
		{
			UpdateSystem.StopUpdate(this);
		}


		public void OnSystemUpdate(float deltaTime)
		{
			DoBlinking();
		}

		private void DoBlinking()
		{
			// With a 3 s duration and 3 cycles, each cycle lasts 1 s. Halfway through the first,
			// upward cycle, alpha is Lerp(0.3, 1, 0.5) = 0.65. Lerp clamps the fraction, so an
			// overshoot past 1 gives the end value.
			var elapsed = (Time.time - _invCycleStartTime) / _invCycleDuration;
			var alpha = _direction ? Mathf.Lerp(_invMinAlpha, _invMaxAlpha, elapsed) : Mathf.Lerp(_invMaxAlpha, _invMinAlpha, elapsed);
			_harvester.SetAlpha(alpha);

			if (elapsed < 1.0f) return;
			
			_currentInvincibilityCycle++;
			_direction = !_direction;

			// Each completed fade flips direction; with 3 cycles the third fade, back up to the
			// maximum alpha, ends it.
			if (_currentInvincibilityCycle >= _invincibilityCycles)
			{
				UpdateSystem.StopUpdate(this);
				return;
			}

			// The next cycle's clock restarts from now, so the time overshot past the previous
			// cycle is dropped.
			_invCycleStartTime = Time.time;
		}

		private void OnInvincibilityStarted()
		{
			_invCycleDuration = _harvester.InvincibilityDuration / _invincibilityCycles;
			_invCycleStartTime = Time.time;
			_currentInvincibilityCycle = 0;
			// The first fade runs upward, from minimum to maximum alpha.
			_direction = true;

			UpdateSystem.StartUpdate(this);
		}
	}
}

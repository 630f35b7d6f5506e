/*
 * Ticks the attached Behavior tree from the update system on its own jittered timer instead of
 * every frame, and only while the component is enabled.
 */
using BehaviorDesigner.Runtime;
using EditorExtensions.Attributes;
using UnityEngine;
using UpdateSys;
using Random = UnityEngine.Random;

namespace Behaviours
{
	[RequireComponent( typeof( Behavior ) )]
	public class TreeTicker : MonoBehaviour, IUpdatable
	{
		[SerializeField] private float _tickEach = 0.1f;
		[SerializeField] private float _extraRndValue = 0.02f;
		[SerializeField, RootOnly] private Behavior _behavior;

		private BehaviorManager _behaviorManager;
		/// <summary>
		/// Starts at 0, so the first update ticks at once.
		/// </summary>
		private float _tickTimer;
		private void Start()
		{
			_behaviorManager = BehaviorManager.instance;
		}

		private void OnEnable()
		{
			UpdateSystem.StartUpdate( this );
		}

		private void OnDisable()
		{
			UpdateSystem.StopUpdate( this );
		}
		
		public void OnSystemUpdate( float deltaTime )
		{
			_tickTimer -= deltaTime;
			if( _tickTimer <= 0 )
			{
				_behaviorManager.Tick( _behavior );
				// With the defaults the next tick comes 0.1 ± 0.02 seconds later, anywhere between
				// 0.08 and 0.12.
				_tickTimer = _tickEach + Random.Range( -_extraRndValue, _extraRndValue );
			}
		}
	}
}

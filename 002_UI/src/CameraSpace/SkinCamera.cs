/*
 * Interpolates the camera's field of view over _duration seconds, from the menu value to the skin
 * value when the hub reports the skin screen opening, and back again when it closes.
 */
using Data;
using UniRx;
using UnityEngine;
using UpdateSys;

namespace CameraSpace
{
	public class SkinCamera : MonoBehaviour, IUpdatable
	{
		[SerializeField] private Camera _camera;
		
		[SerializeField] private float _skinFOV = 24f;
		[SerializeField] private float _mainMenuFOV = 60f;

		[SerializeField] private float _duration = 1f;

		private float _targetFOV;
		private float _startFOV;

		private float _startTime;
		
		private void Awake()
		{
			Hub.SkinScreenOpened
				.Subscribe( x => { InterpolateFOVTo( _mainMenuFOV, _skinFOV ); } )
				.AddTo( this );
			Hub.SkinScreenClosed
				.Subscribe( x => { InterpolateFOVTo( _skinFOV, _mainMenuFOV ); } )
				.AddTo( this );
		}

		private void OnDisable()
		{ UpdateSystem.StopUpdate( this ); }

		public void OnSystemUpdate( float deltaTime )
		{
			// Progress comes from Time.time since the start rather than from summed deltaTime.
			// With a duration of 1, after 0.5 s the view is 42, halfway between 60 and 24. Lerp
			// clamps, and once delta reaches 1 the update unregisters itself.
			var delta = (Time.time - _startTime) / _duration;
			_camera.fieldOfView = Mathf.Lerp( _startFOV, _targetFOV, delta );

			if( delta >= 1f )
				UpdateSystem.StopUpdate( this );
		}

		private void InterpolateFOVTo( float startFOV, float targetFOV )
		{
			_startFOV = startFOV;
			_targetFOV = targetFOV;
			_startTime = Time.time;
			
			UpdateSystem.StartUpdate( this );
		}

		/// <summary>
		/// Leaves the field of view wherever it was; CameraController calls this before setting the
		/// game value.
		/// </summary>
		public void StopInterpolation() => UpdateSystem.StopUpdate( this );
	}
}

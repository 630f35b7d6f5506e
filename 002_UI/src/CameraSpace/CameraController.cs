/*
 * Each late update, places a camera relative to a tracked object and aims it at that object; the
 * distance and height come from two curves sampled at a zoom value. The zoom changes at once
 * through ZoomNorm, UpdateZoom or a small SetZoomSmoothly request. It changes gradually through
 * OnSystemUpdate, which SetZoomSmoothly registers and which unregisters itself when it reaches the
 * target. Hub events switch the field of view between game and menu values, reset the zoom on game
 * start and pause following while the skin screen is open. Gathered resources can raise the zoom
 * step by step.
 */
using Data;
using EditorExtensions.Attributes;
using HarvestResources;
using Harvesters;
using UniRx;
using UnityEngine;
using UnityEngine.Serialization;
using UpdateSys;

namespace CameraSpace
{
	public class CameraController : MonoBehaviour, IUpdatable, ILateUpdatable
	{
		[SerializeField] private int sheafLimitForZoom = 20;

		[SerializeField] private Harvesters.HarvesterMachine machine;
		[SerializeField] private Transform trackedObject;

		//Zoom variables
		[SerializeField] private float zoomSpeed = 0.5f;
		[SerializeField] private float zoomNorm = 0.3f;
		[SerializeField] private float minZoom = 0.3f;
		[SerializeField] private float maxZoom = 0.8f;

		[SerializeField] private AnimationCurve distanceCurve;
		[SerializeField] private AnimationCurve heightCurve;

		[SerializeField] private Vector3 behindDirectionVector = new Vector3( 0f, 0f, -1f );

		[FoldOutStart( "Components", 5 )]
		[SerializeField, RootOnly] private Transform _transform;
		[SerializeField] private Camera _camera;
		
		[FoldOutStart( "Camera settings", 5 )]
		[SerializeField] private float _inGameFOV = 36f;
		[FoldOutEnd]
		[SerializeField] private float _inMenuFOV = 60f;

		[FoldOutEnd]
		[SerializeField, Auto] private SkinCamera _skinCamera;

		private float _distance = 1f;
		private float _height = 1f;
		
		private float _zoomDiff = 0f;
		private float _curZoomSpeed;
		private float _newZoomNorm;

		public float ZoomNorm
		{
			get => zoomNorm;
			set
			{
				// Stops any smooth zoom in progress; otherwise OnSystemUpdate would later
				// overwrite this value with its own target.
				UpdateSystem.StopUpdate( this );
				zoomNorm = value;
				_distance = distanceCurve.Evaluate( zoomNorm );
				_height = heightCurve.Evaluate( zoomNorm );
			}
		}

#region Unity funcs

		private void Awake()
		{
			_distance = distanceCurve.Evaluate( zoomNorm );
			_height = heightCurve.Evaluate( zoomNorm );

			Hub.SkinScreenOpened.Subscribe( x => { SetupAsSkinScreen(); } )
				.AddTo( this );
			Hub.SkinScreenClosed.Subscribe( x => { SetupAsMainMenu(); } )
				.AddTo( this );
			Hub.MainMenuEntered.Subscribe( x => { SetMainMenuFOV(); } )
				.AddTo( this );
			Hub.GameStarted.Subscribe( x =>
			{
				SetGameFOV();

				ResetZoom();
			} )
				.AddTo( this );
			
			machine.ResourceGathered.Subscribe( x => { OnResourceGathered(); } )
				.AddTo( this );
			
			// A zero step only clamps zoomNorm to 0..1 and re-samples both curves.
			UpdateZoom( 0 );
		}

		private void OnEnable()
		{ UpdateSystem.StartLateUpdate( this ); }

		private void OnDisable()
		{
			UpdateSystem.StopUpdate( this );
			UpdateSystem.StopLateUpdate( this );
		}
#endregion

		private void SetupAsSkinScreen()
		{
			UpdateSystem.StopLateUpdate( this );
		}
		private void SetupAsMainMenu()
		{
			UpdateSystem.StartLateUpdate( this );

			SetMainMenuFOV();
		}

		public void OnSystemLateUpdate( float dt )
		{
			// The height follows the tracked object's up axis, but the behind offset is a fixed
			// world vector. With the default (0,0,-1), distance 2 and height 1, the camera sits 1
			// unit along the object's up and 2 units toward world -Z.
			_transform.position = trackedObject.position + trackedObject.up * _height +
				behindDirectionVector * _distance;

			_transform.LookAt( trackedObject );
			Hub.CameraFwdChanged.Fire( _transform.forward );
		}

		public void ResetZoom() =>
			ZoomNorm = minZoom;

		private void SetGameFOV()
		{
			_camera.fieldOfView = _inGameFOV;
			_skinCamera.StopInterpolation();
		}

		private void SetMainMenuFOV() => _camera.fieldOfView = _inMenuFOV;

		public void SetZoomSmoothly( float newZoomNorm )
		{
			newZoomNorm = Mathf.Clamp( newZoomNorm, minZoom, maxZoom );
			// This is the absolute gap. A request from 0.30 to 0.31 gives exactly 0.01, which is
			// not above the threshold, so the zoom is set at once. A request to 0.5 moves at +0.5
			// per second with a gap of 0.2, taking about 0.4 s.
			var difference = zoomNorm > newZoomNorm ? zoomNorm - newZoomNorm : newZoomNorm - zoomNorm;
			if( difference > 0.01f )
			{
				_curZoomSpeed = zoomSpeed;
				if( zoomNorm > newZoomNorm )
					_curZoomSpeed = -zoomSpeed;

				if( _curZoomSpeed < 0f )
					_zoomDiff = zoomNorm - newZoomNorm;
				else
					_zoomDiff = newZoomNorm - zoomNorm;

				_newZoomNorm = newZoomNorm;
				
				UpdateSystem.StartUpdate( this );
			}
			else
			{
				zoomNorm = newZoomNorm;
				_distance = distanceCurve.Evaluate( zoomNorm );
				_height = heightCurve.Evaluate( zoomNorm );
			}
		}
		public void UpdateZoom( float diffValue )
		{
			// With diffValue 10 and zoomSpeed 0.5 the step is 0.05. The result is clamped to 0..1,
			// not to minZoom..maxZoom.
			var zoomStep = diffValue / 100f * zoomSpeed;
			zoomNorm = Mathf.Clamp( zoomNorm + zoomStep, 0f, 1f );
			_distance = distanceCurve.Evaluate( zoomNorm );
			_height = heightCurve.Evaluate( zoomNorm );
		}

		public void OnSystemUpdate( float deltaTime )
		{
			if( _zoomDiff > 0.01f )
			{
				// The curves are sampled before the step, so the pose lags one frame behind
				// zoomNorm. An overshoot makes the gap negative, which falls into the else branch
				// and snaps zoomNorm to the target.
				_distance = distanceCurve.Evaluate( zoomNorm );
				_height = heightCurve.Evaluate( zoomNorm );
				zoomNorm += deltaTime * _curZoomSpeed;
				if( _curZoomSpeed < 0f )
					_zoomDiff = zoomNorm - _newZoomNorm;
				else
					_zoomDiff = _newZoomNorm - zoomNorm;
			}
			else
			{
				zoomNorm = _newZoomNorm;
				_distance = distanceCurve.Evaluate( zoomNorm );
				_height = heightCurve.Evaluate( zoomNorm );
				UpdateSystem.StopUpdate( this );
			}
		}

		private void OnResourceGathered()
		{//we want to zoom camera a bit after each value gathering if we reached a given level
			// With the default limit of 20, each gather past a trail length of 20 asks for +0.02;
			// SetZoomSmoothly clamps the result to maxZoom.
			if( sheafLimitForZoom < machine.TrailLength && zoomNorm < maxZoom )
				SetZoomSmoothly( zoomNorm + 0.02f );
		}
	}
}

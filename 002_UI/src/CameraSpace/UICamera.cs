/*
 * Publishes its camera and transform through static properties in Awake, and sets the field of
 * view to the game value when the hub reports a game start and to the menu value on game over.
 */
using Data;
using EditorExtensions.Attributes;
using UniRx;
using UnityEngine;

namespace CameraSpace
{
	[RequireComponent( typeof( Camera ) )]
	public class UICamera : MonoBehaviour
	{
		[SerializeField] private Camera _camera;
		[SerializeField, Auto] private Transform _cameraTrm;
		
		[SerializeField] private float _inGameFov = 36f;
		[SerializeField] private float _mainMenuFov = 60f;

		/// <summary>
		/// Static and assigned in Awake, so each UICamera that wakes replaces the values set by an
		/// earlier one.
		/// </summary>
		public static Camera Camera { get; protected set; }
		public static Transform CameraTrm{ get; protected set; }

		private void Awake()
		{
			Camera = _camera;
			CameraTrm = _cameraTrm;
			
			Hub.GameStarted.Subscribe( x =>
				{
					SetGameFOV();
				} )
				.AddTo( this );

			Hub.GameOver.Subscribe( x =>
				{
					SetMainMenuFOV();
				} )
				.AddTo( this );
		}

		private void SetGameFOV()
		{ _camera.fieldOfView = _inGameFov; }

		private void SetMainMenuFOV()
		{ _camera.fieldOfView = _mainMenuFov; }
	}
}

/*
 * Shows a pooled harvester skin model in the main menu and plays its drop-in animation. It can
 * swap the model for a gift box and then back, with an unpack effect. SetSkin must run before
 * Show, Hide or SetupReel, because they all use the skin object it takes from the pool. Hub events
 * for the skin screen hide the model and block the gift reveal while that screen is open. A
 * DOTween sequence drives the timing and fires hub events for transition completion and gift
 * opening.
 */
using DG.Tweening;
using EditorExtensions.Attributes;
using Pooling;
using Skins;
using System;
using UniRx;
using UnityEngine;

namespace UI.MainMenu
{
	public class HarvesterUI : MonoBehaviour
	{
		#region Variables Inspector

		[SerializeField] private float _yRotation = 150f;
		[SerializeField] private Vector3 _scale = new Vector3(10f, 10f, 10f);

		[SerializeField, RequireInput, Space]
		private GameObject _giftGO = null;
		[SerializeField, RequireInput]
		private GameObject _unpackVFX = null;

		#endregion

		#region Variables

		SkinObject _skinObject = null;

		// Animation
		TweenCallback _sendTransitionComplete = null;
		TweenCallback _swapToGiftBoxOnStart = null;
		TweenCallback _swapToHarvesterAndFX = null;
		Sequence _animSeq = null;

		// Skin
		SkinGroup _skinGroup;
		SkinData _skinData;
		bool _skinsOpened = false;

		#endregion
		#region Queries

		/// <summary>
		/// Each callback is created once and cached, so repeated Show calls reuse the same delegate
		/// instances instead of allocating new ones.
		/// </summary>
		TweenCallback SendComplete { get { return _sendTransitionComplete ?? (_sendTransitionComplete = OnSendComplete); } }
		TweenCallback SwapToGiftBoxOnStart { get { return _swapToGiftBoxOnStart ?? (_swapToGiftBoxOnStart = OnSwapToGift); } }
		TweenCallback SwapToHarvesterAndFX { get { return _swapToHarvesterAndFX ?? (_swapToHarvesterAndFX = OnSwapToHarvesterSkinAndFX); } }

		#endregion

		#region Unity Event Functions

		void Awake()
		{
			// Setting _skinsOpened here makes a pending unpack callback return early, so the model
			// does not reappear over the skin screen.
			Data.Hub.SkinScreenOpened.Subscribe(x => { _skinsOpened = true; _giftGO.SetActive(false); Hide(); }).AddTo(this);
			Data.Hub.SkinScreenClosed.Subscribe(x => { _skinsOpened = false; Show(); }).AddTo(this);

			_giftGO.SetActive(false);
			_unpackVFX.SetActive(false);
		}

		#endregion

		public void SetSkin(SkinGroup skinGroup, SkinData skinData, bool state = true)
		{
			_skinGroup = skinGroup;
			_skinData = skinData;

			if (_skinObject != null)
			{
				// The previous skin is decommissioned before a new one is pooled, so only one
				// model stays attached under this transform.
				_skinObject.Decommission();
			}

			_skinObject = skinData.Prefab.Pool<SkinObject>();
			_skinObject.AttachTo(this.transform);
			_skinObject.SetActive(state);

			Transform skinTrans = _skinObject.Transform;
			skinTrans.localScale = _scale;
			// The fixed scale and yaw override the pooled object's transform, so each skin faces
			// the camera the same way.
			skinTrans.localRotation = Quaternion.AngleAxis(_yRotation, Vector3.up);

			SetupReel();
		}

		public void Show(bool anim = false, bool playUnlockAnim = false)
		{
			_skinObject.SetActive(true);
			_giftGO.SetActive(false);
			_unpackVFX.SetActive(false);

			// Killing any running sequence first stops an older animation's callbacks from firing
			// after a new Show.
			_animSeq?.Kill();
			if (anim)
			{
				_animSeq = DOTween.Sequence();

				if (playUnlockAnim)
				{
					_animSeq.OnStart(SwapToGiftBoxOnStart);
				}

				// With the unlock animation on, the gift appears when the sequence starts.
				// Completion fires at 0.1s while the 0.4s bounce is still running, and the
				// harvester swap with its effect fires at 0.85s, which lengthens the sequence past
				// the move.
				_animSeq.Append(transform.DOLocalMoveY(0, 0.4f).SetEase(Ease.OutBounce).SetAutoKill());
				_animSeq.InsertCallback(0.1f, SendComplete);

				if (playUnlockAnim)
				{
					_animSeq.InsertCallback(0.85f, SwapToHarvesterAndFX);
				}
			}
			else
			{
				transform.localPosition = Vector3.zero;
			}

			// This runs on both branches, so the displayed model never shows spinning wheels or a
			// running engine.
			_skinObject.StopWheelRotators();
			_skinObject.StopEngine();
		}

		public void Hide()
		{
			_skinObject.SetActive(false);
		}

		public void SetupReel()
		{
			_skinObject.HideAllReels();
			_skinObject.SetReel(1, true);
			_skinObject.StopCurrentReel(false);
		}

		void OnSendComplete()
		{
			Data.Hub.HarvesterTransitionComplete.Fire();
		}

		void OnSwapToGift()
		{
			_giftGO.SetActive(true);
			_skinObject.SetActive(false);
		}

		void OnSwapToHarvesterSkinAndFX()
		{
			// If the skin screen opened mid-animation, GiftOpen is not fired and the model stays
			// hidden.
			if (_skinsOpened) { return; }

			_giftGO.SetActive(false);
			_skinObject.SetActive(true);
			_skinObject.StopWheelRotators();
			_unpackVFX.SetActive(true);

			Data.Hub.GiftOpen.Fire(_skinGroup, _skinData);
		}
	}
}

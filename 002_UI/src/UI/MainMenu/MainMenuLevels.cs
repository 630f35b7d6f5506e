/*
 * Scrolls a vertical column of level entries by moving worldRoot along y. Level index i sits at y
 * = -i * dragLevelDeltaPos. Drags from DragEventController move the root directly within clamped
 * bounds. Ending a drag picks a neighbouring level and registers with UpdateSystem, and its
 * per-frame OnSystemUpdate glides the root to the target, then unregisters and raises
 * OnLevelSelected. Public level numbers are 1-based and internal indices are 0-based. Init decides
 * which entries show plants or gifts.
 */
using System.Collections.Generic;
using EditorExtensions.Attributes;
using UnityEngine;
using UpdateSys;

namespace UI.MainMenu
{
	public class MainMenuLevels : MonoBehaviour, IUpdatable
	{
		#region Variables Inspector

		[SerializeField] private float maxDeltaBorder = 200f;
		[SerializeField] private float dragSpeed = 1f;
		[SerializeField] private float moveSpeed = 1f;
		[SerializeField] private float dragLevelDeltaPos = 1326f;
		[SerializeField] private RectTransform worldRoot;
		[SerializeField] private DragEventController dragEventController;
		[SerializeField, Auto]
		private List<MenuLevel> menuLevels = new List<MenuLevel>();

		[SerializeField, Space]
		private GameObject _giftPrefab = null;

		#endregion

		#region Variables

		/// <summary>
		/// Set by GotoLevel and scaled to distance. Glides of 1200 units or more all take 1200 /
		/// moveSpeed seconds; shorter ones run at moveSpeed.
		/// </summary>
		private float _curMoveSpeed = 1f;

		#endregion

		#region Variables For Events
		public System.Action OnLevelSelected;
		#endregion

		#region Queries


		public int SelectedLevel
		{
			get { return _selectedLevelIndex + 1; }
		}

		public int TotalLevelCount
		{
			get { return menuLevels.Count; }
		}

		private int _selectedLevelIndex;

		private bool _isMoving;
		public bool IsMoving { get => _isMoving; }

		/// <summary>
		/// Holds the last drag delta. Only the sign of its y decides which neighbour OnEndDrag
		/// snaps to.
		/// </summary>
		private Vector2 _dragDirection;
		#endregion
		#region Unity Event Functions

		private void Start()
		{
			// Plain assignment replaces any earlier handlers, so this component is the
			// controller's only listener.
			dragEventController.OnDragEvent = OnDrag;
			dragEventController.OnEndDragEvent = OnEndDrag;
			dragEventController.OnStartDragEvent = StartDrag;
		}

		public void OnSystemUpdate(float deltaTime)
		{
			DoDragMovement();
		}

		private void DoDragMovement()
		{
			// Example: index 2 with spacing 1326 gives a target y of -2652. The root steps by
			// deltaTime * _curMoveSpeed each frame and snaps once it is within one step.
			var targetPos = -(_selectedLevelIndex * dragLevelDeltaPos);
			var moveDelta = Time.deltaTime * _curMoveSpeed;
			var curWorldRootPos = worldRoot.localPosition;
			var dif_a_b = targetPos - curWorldRootPos.y;
			if (Mathf.Abs(dif_a_b) < moveDelta)
			{
				curWorldRootPos.y = targetPos;
				// Updates stop before OnLevelSelected is raised, so the event fires once per
				// glide.
				StopMovement();
				OnLevelSelected?.Invoke();
			}
			else
				curWorldRootPos.y += dif_a_b < 0 ? -moveDelta : moveDelta;
			worldRoot.localPosition = curWorldRootPos;
		}
		#endregion

		#region Drag Handlers

		void StartDrag()
		{
			_isMoving = true;
			UpdateSystem.StartUpdate(this);
		}

		void OnDrag(Vector2 delta)
		{
			_dragDirection = delta;

			Vector3 currentPos = worldRoot.localPosition;
			currentPos.y += delta.y * dragSpeed;

			if (currentPos.y > maxDeltaBorder)
			{
				currentPos.y = maxDeltaBorder;
			}

			// The root may overshoot by maxDeltaBorder at both ends. Example: 5 levels, 1326
			// spacing and a border of 200 give a y range of -5504 to 200.
			float targetLastLevelPos = dragLevelDeltaPos * (TotalLevelCount - 1) * -1 - maxDeltaBorder;
			if (currentPos.y < targetLastLevelPos)
			{
				currentPos.y = targetLastLevelPos;
			}

			worldRoot.localPosition = currentPos;
		}

		void OnEndDrag()
		{
			int nextLevelIndex = _selectedLevelIndex;
			int maxLevelIndex = TotalLevelCount - 1;
			int minLevelIndex = 0;

			// A negative y delta lowers the root toward later levels and advances the index. Any
			// other direction, including zero, goes back one.
			if (_dragDirection.y < 0)
			{
				nextLevelIndex++;
			}
			else
			{
				nextLevelIndex--;
			}

			nextLevelIndex = nextLevelIndex < minLevelIndex ? minLevelIndex : nextLevelIndex;
			nextLevelIndex = nextLevelIndex > maxLevelIndex ? maxLevelIndex : nextLevelIndex;

			Vector2 currentWorldRootPos = worldRoot.localPosition;

			// When the drag ends in overscroll beyond the first or last level, the selection stays
			// at that end, whatever the drag direction.
			if (_selectedLevelIndex == minLevelIndex
			    && currentWorldRootPos.y > 0)
			{
				nextLevelIndex = minLevelIndex;
			}
			else if (_selectedLevelIndex == maxLevelIndex
			         && -currentWorldRootPos.y > maxLevelIndex * dragLevelDeltaPos)
			{
				nextLevelIndex = maxLevelIndex;
			}

			GotoLevel(nextLevelIndex);
		}

		void StopMovement()
		{
			_isMoving = false;
			UpdateSystem.StopUpdate(this);
		}
		#endregion

		#region Public
		public void Init(LevelsSettings levelsSettings, int levelPos)
		{
			// The result is used as a count of open levels, capped at the entry count. Earlier
			// entries show plants; later ones show a gift only if their 1-based level data has a
			// skin group to unlock.
			int lastOpenLevel = levelsSettings.GetLevelNumber(GameData.LastOpenLevel);
			lastOpenLevel = lastOpenLevel > menuLevels.Count ? menuLevels.Count : lastOpenLevel;

			// levelPos is 1-based, and the root jumps straight there with no glide.
			ForceGotoLevel(levelPos - 1);

			for (int i = 0; i < menuLevels.Count; i++)
			{
				MenuLevel item = menuLevels[i];
				if (i < lastOpenLevel)
				{
					item.ShowPlant();
					item.HideGift();
				}
				else
				{
					item.HidePlant();

					if (levelsSettings.GetLevelDataAt(i + 1).HasSkinGroupToUnlock)
					{
						item.ShowGift(_giftPrefab);
					}
					else
					{
						item.HideGift();
					}
				}
			}
		}

		public void SetBarToLevel(int level, RectTransform barTransform)
		{
			level = level > menuLevels.Count ? menuLevels.Count : level;
			// Levels above the entry count land on the last entry. The bar starts at zero scale
			// under that entry's BarRoot.
			barTransform.SetParent(menuLevels[level - 1].BarRoot);
			barTransform.localScale = Vector3.zero;
			barTransform.localPosition = Vector3.zero;
		}

		public void SetHarvesterToLevel(int level, Transform harvTransform)
		{
			level = level > menuLevels.Count ? menuLevels.Count : level;
			harvTransform.SetParent(menuLevels[level - 1].transform);
			harvTransform.localScale = Vector3.one;
			// Places the harvester 400 units above the entry's origin, in the entry's local space.
			harvTransform.localPosition = new Vector3(0, 400, 0);
		}

		public void ForceGotoLevel(int levelIndex)
		{
			var diff = levelIndex * dragLevelDeltaPos;
			Vector3 currentPos = worldRoot.localPosition;
			currentPos.y = -diff;
			worldRoot.localPosition = currentPos;
			_selectedLevelIndex = levelIndex;
		}

		public void GotoLevel(int levelIndex)
		{
			// This is the distance from the current root y to the target. Example: from y = 0 to
			// index 3 with spacing 1326 it is 3978, giving a speed of moveSpeed * 3.315.
			var curMoveDif = Mathf.Abs((levelIndex * dragLevelDeltaPos) - (worldRoot.localPosition.y * -1f));
			_curMoveSpeed = moveSpeed * (curMoveDif / 1200f);
			if (_curMoveSpeed < moveSpeed)
				_curMoveSpeed = moveSpeed;
			_selectedLevelIndex = levelIndex;
			// StartDrag is reused to set _isMoving and register for updates, which starts the
			// glide.
			StartDrag();

			Data.Hub.ScrollingToLevel.Fire(levelIndex);
		}
		#endregion

		public void GrowPlant(int level)
		{
			menuLevels[level - 1].GrowPlant();
		}

		public void HideGiftAt(int level)
		{
			var index = level - 1;
			// Levels outside 1 to the entry count return without effect.
			if (index < 0 || index >= menuLevels.Count)
				return;

			menuLevels[index].HideGift();
		}
	}
}

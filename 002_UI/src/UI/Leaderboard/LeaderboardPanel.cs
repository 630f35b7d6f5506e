using Data;
using Data.Persistent;
using Data.Players;
using EditorExtensions.Attributes;
using EnhancedUI.EnhancedScroller;
using System;
using System.Collections.Generic;
using UI.EnhancedScrollerUI;
using UI.GameOver;
using UniRx;
using UnityEngine;
using UpdateSys;
using Utility;

namespace UI.Leaderboard
{
    [AddButton("Test -50 Position", "TestMinusFifty", int.MaxValue - 6, true)]
    [AddButton("Test -1000 Position", "TestMinusThousand", int.MaxValue - 5, true)]
    [AddButton("Test -10000 Position", "TestMinusTenThousand", int.MaxValue - 4, true)]
    [AddButton("Test First Position", "TestFirst", int.MaxValue - 3, true)]
    [AddButton("Test Third Position", "TestThird", int.MaxValue - 2, true)]
    [AddButton("Test Fifth Position", "TestFifth", int.MaxValue - 1, true)]
    [AddButton("Test Eighth Position", "TestEighth", int.MaxValue, true)]
    public class LeaderboardPanel : MonoBehaviour, IEnhancedScrollerDelegate, IUpdatable, ILateUpdatable
    {
        [Space]
        [SerializeField]
        private float _cellSize = 100;
        [SerializeField]
        private int _minCellCount = 5;

        [Header("Animation Settings")]
        [SerializeField]
        private float _delayBeforeTransition = 0.5f;
        [SerializeField]
        private float _transitionMin = 2;
        [SerializeField]
        private float _transitionMax = 5;
        [SerializeField]
        private int _positionTransitionMin = 50;
        [SerializeField]
        private int _positionTransitionMax = 1000;
        [SerializeField, RequireInput]
		private LeaderboardItem _leaderboardItemPrefab = default;
        [SerializeField, RequireInput]
		private LeaderboardItem _fakeLeaderboardItem = default;
        [SerializeField, RequireInput]
        private LeaderboardAnimation _fakeItemAnimation = default;
        [SerializeField, RequireInput]
        private EnhancedScroller _scroller = default;
        [SerializeField, RequireInput]
        private GameOverBaseUI _gameOverUI = default;

        [Space]
		[SerializeField, RequireInput]
		private PlayerNames _playerNames = default;

		[SerializeField]
		private float _extraCellJumpOffset = 0;

		private readonly List<LeaderboardDisplayData> _generatedData = new List<LeaderboardDisplayData>();

		private LeaderboardData _previousData = default;
		private LeaderboardData _currentData = default;

		private int _playerDataIndex;
		private int _newPosIndex;

		private float _transitionDelay;
		private bool _instantTransition;
		private bool _waitExtraFrame;

		private float TotalAnimationDuration
        {
			get
            {
				float normalizedDiff = Mathf.InverseLerp(_positionTransitionMin, _positionTransitionMax, _positionDiff);
				return Mathf.Lerp(_transitionMin, _transitionMax, normalizedDiff);
            }
        }
		private float JumpCellOffset { get { return -(_minCellCount / 2f) + _extraCellJumpOffset; } }

		private Action _onTransitionComplete;
		private int _positionDiff;

        private void Awake()
        {
            Data.Hub.WorldLeaderboardDataChanged.Subscribe(x =>
            {
                _previousData = _currentData;
                _currentData = x;
            }).AddTo(this);

            _previousData = GameData.LeaderboardData;
            _currentData = _previousData;

            _scroller.Delegate = this;
            _scroller.RunAwake();

            _onTransitionComplete = FinalizeTransition;
            _gameOverUI.Shown.Subscribe(x =>
            {
                SetupState();
            }).AddTo(this);
        }

        private void OnDisable()
        {
            _generatedData.Clear();
            UpdateSystem.StopUpdate(this);
            UpdateSystem.StopLateUpdate(this);
        }

        private void SetupState()
        {
            int previousPosition = _previousData.Position;
            int currentPosition = _currentData.Position;
            _instantTransition = _currentData.Position == _previousData.Position;
            _generatedData.Clear();
            _positionDiff = Math.Abs(previousPosition - currentPosition);

            int firstVisiblePosition = currentPosition - _minCellCount;
            if (firstVisiblePosition <= 0)
            {
                firstVisiblePosition = currentPosition - 1;
                firstVisiblePosition = firstVisiblePosition < 0 ? 0 : firstVisiblePosition;
            }

            firstVisiblePosition = firstVisiblePosition > _minCellCount ? _minCellCount : firstVisiblePosition;
            int firstPosIterable = currentPosition - firstVisiblePosition;
            for (int i = 0; i < firstVisiblePosition; i++)
            {
                _generatedData.Add(GenerateRandomLeaderboardData(firstPosIterable));
                firstPosIterable++;
            }

            _newPosIndex = _generatedData.Count;
            if (!_instantTransition)
            {
                _generatedData.Add(GenerateEmptyData());
            }
            for (int i = 0; i < _positionDiff; i++)
            {
                _generatedData.Add(GenerateRandomLeaderboardData(firstPosIterable));
                firstPosIterable++;
            }
            _playerDataIndex = _generatedData.Count;
            LeaderboardDisplayData playerData = GeneratePlayerLeaderboardData(firstPosIterable);
            _fakeLeaderboardItem.SetData(playerData);
            _fakeLeaderboardItem.SetAlpha(1);
            playerData.CanvasAlpha = 0;
            _generatedData.Add(playerData);
            firstPosIterable++;
            for (int i = 0; i < _minCellCount; i++)
            {
                _generatedData.Add(GenerateRandomLeaderboardData(firstPosIterable));
                firstPosIterable++;
            }

            _scroller.ReloadData();

            if (!_instantTransition)
            {
                DoDelayedAnimation();
            }
            _waitExtraFrame = true;
            JumpToPlayerPos();
        }

        private void DoDelayedAnimation()
        {
            _transitionDelay = _delayBeforeTransition;
            UpdateSystem.StartUpdate(this);
        }

        private void JumpToPlayerPos()
        {
            UpdateSystem.StartLateUpdate(this);
        }

        public void OnSystemUpdate(float deltaTime)
        {
            _transitionDelay -= deltaTime;
            if (_transitionDelay > 0)
            {
                return;
            }

            SetupTransitionAnimation();
            UpdateSystem.StopUpdate(this);
        }

        public void OnSystemLateUpdate(float deltaTime)
        {
            _scroller.JumpToDataIndex(_playerDataIndex, 0, JumpCellOffset);
            if (_waitExtraFrame)
            {
                _waitExtraFrame = false;
                return;
            }

            if (_instantTransition)
            {
                PerformInstantTransition();
            }
            else
            {
                SnapFakeItemToIndex(_playerDataIndex);
            }

            UpdateSystem.StopLateUpdate(this);
        }

        private void SnapFakeItemToIndex(int index)
        {
            LeaderboardItem currentItem = _scroller.GetCellViewAtDataIndex(index) as LeaderboardItem;
            _fakeLeaderboardItem.ForceSetRTPos(currentItem.Position);
        }

        private void SetupTransitionAnimation()
        {
            float totalDuration = TotalAnimationDuration;
            _scroller.JumpToDataIndex(_newPosIndex, 0, JumpCellOffset, true, EnhancedScroller.TweenType.linear, TotalAnimationDuration, _onTransitionComplete);
            _fakeItemAnimation.AnimateToPosition(_previousData.Position, _currentData.Position, totalDuration);
            if (!_instantTransition)
            {
                ShiftDataUpFrom(_playerDataIndex);
            }
        }

        private void ShiftDataUpFrom(int index)
        {
            for (int i = index; i < _generatedData.Count - 1; i++)
            {
                LeaderboardDisplayData nextData = _generatedData[i + 1];
                nextData.Position--;
                _generatedData[i] = nextData;
            }

            _generatedData.RemoveAt(_generatedData.Count - 1);

            for (int i = index; i < _generatedData.Count; i++)
            {
                LeaderboardItem currentItem = _scroller.GetCellViewAtDataIndex(i) as LeaderboardItem;
                if (currentItem == null)
                {
                    break;
                }
                currentItem.SetData(_generatedData[i]);
            }
        }

        private void FinalizeTransition()
        {
            if (_instantTransition)
            {
                return;
            }

            IncrementFollowingPositions(_newPosIndex);
            LeaderboardItem currentItemOnNewPosition = _scroller.GetCellViewAtDataIndex(_newPosIndex) as LeaderboardItem;
            _fakeItemAnimation.CompleteTransition(currentItemOnNewPosition.Transform);
        }

        private void PerformInstantTransition()
        {
            SetupTransitionAnimation();
            SnapFakeItemToIndex(_newPosIndex);
        }

        private void IncrementFollowingPositions(int indexToStart)
        {
            for (int i = indexToStart; i < _generatedData.Count; i++)
            {
                LeaderboardItem currentItem = _scroller.GetCellViewAtDataIndex(i) as LeaderboardItem;
                if (currentItem == null)
                {
                    return;
                }
                LeaderboardDisplayData nextData = _generatedData[i];
                nextData.Position++;
                currentItem.SetData(nextData);
            }
        }

        private LeaderboardDisplayData GenerateRandomLeaderboardData(int position)
        {
            return new LeaderboardDisplayData()
            {
                Position = position,
                Name = _playerNames.Roll,
                CanvasAlpha = 1,
            };
        }

        private LeaderboardDisplayData GeneratePlayerLeaderboardData(int position)
        {
            return new LeaderboardDisplayData()
            {
                Position = position,
                Name = GameData.PlayerName,
                Score = _currentData.Score,
                ShowScore = true,
                CanvasAlpha = 1,
            };
        }

        private LeaderboardDisplayData GenerateEmptyData()
        {
            return new LeaderboardDisplayData()
            {
                CanvasAlpha = 0
            };
        }

#if UNITY_EDITOR
#pragma warning disable IDE1006
        private void TestFirst() => _currentData.SetNewPosition(1, out bool isNewRecord);
        private void TestThird() => _currentData.SetNewPosition(3, out bool isNewRecord);
        private void TestFifth() => _currentData.SetNewPosition(5, out bool isNewRecord);
        private void TestEighth() => _currentData.SetNewPosition(8, out bool isNewRecord);
        private void TestMinusFifty() => _currentData.TestSetPosition(_previousData.Position + 50);
        private void TestMinusThousand() => _currentData.TestSetPosition(_previousData.Position + 1000);
        private void TestMinusTenThousand() => _currentData.TestSetPosition(_previousData.Position + 10000);

#pragma warning restore IDE1006

#endif

        #region EnhancedScroller Handlers

        public int GetNumberOfCells(EnhancedScroller scroller)
		{
			return _generatedData.Count;
		}

		public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
		{
			return _cellSize;
		}

		public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
		{
			LeaderboardItem cellView = scroller.GetCellView(_leaderboardItemPrefab) as LeaderboardItem;

			LeaderboardDisplayData itemData = _generatedData[dataIndex];
			cellView.SetData(itemData);

			return cellView;
		}

		#endregion
	}
}

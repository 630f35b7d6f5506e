/*
 * Lays out rank plates as a stacked list and re-sorts them on each leaderboard update. Each
 * PlayerData claims a plate from the available pool the first time it appears and keeps it through
 * _plateLookup. Living players are shown in the order the update lists them and slide into their
 * slots; dead ones are hidden. All child plates return to the pool when gameplay data is reset.
 */
using System.Collections.Generic;
using Data;
using Data.Players;
using EditorExtensions.Attributes;
using Harvesters;
using UniRx;
using UnityEngine;

namespace UI.InGame
{
    public class RankerManager : MonoBehaviour
    {
        #region Editor Interface
        [SerializeField] private Vector2 m_PlateOffset = Vector2.zero;
        [SerializeField] private Vector2 _initialOffset;
        [SerializeField] private float m_PlateSpacing = 2f;
        [SerializeField] private float _sortDuration = 0.5f;
        [SerializeField, RootChild] private List<RankPlateUI> _plates = new List<RankPlateUI>();
        #endregion

        private readonly List<PlayerData> _players;
        /// <summary>
        /// Pairs persist across updates, so a player keeps the same plate while its slot changes.
        /// </summary>
        private readonly Dictionary<PlayerData, RankPlateUI> _plateLookup = new Dictionary<PlayerData, RankPlateUI>();
        private readonly List<RankPlateUI> _availablePlates = new List<RankPlateUI>();
        private readonly List<RankPlateUI> _sortedPlates = new List<RankPlateUI>();

        #region Unity Events
        private void Awake()
        {
            // Snaps every plate to its resting slot, then hides them all until a leaderboard
            // update arrives.
            UpdatePositions(_plates, m_PlateOffset);
            foreach (RankPlateUI plate in _plates)
            {
                plate.SetActive(false);
            }
            Hub.ResetGameplayData.Subscribe(x =>
            {
                // Refills the pool with every child plate.
                _availablePlates.Clear();
                _availablePlates.AddRange(_plates);
            }).AddTo(this);
            Hub.LeaderboardUpdated.Subscribe(SetupPlates).AddTo(this);
        }

        private void SetupPlates(List<PlayerData> playerBuffer)
        {
            _sortedPlates.Clear();
            foreach (PlayerData data in playerBuffer)
            {
                HarvesterMachine player = data.Machine;
                if (!_plateLookup.TryGetValue(data, out RankPlateUI plate))
                {
                    // Takes plates from the end of the pool. It needs at least as many available
                    // plates as newly seen players, and the pool is only refilled on
                    // ResetGameplayData.
                    int i = _availablePlates.Count - 1;
                    plate = _availablePlates[i];
                    _availablePlates.RemoveAt(i);
                    _plateLookup[data] = plate;
                }

                // A dead player keeps its plate, but the plate is hidden and left out of the sort,
                // so the survivors close the gap.
                bool alive = !player.IsDead;
                plate.SetActive(alive);
                if (alive)
                {
                    plate.SetName( data.Name);
                    plate.SetColor(player.Color);
                    plate.UpdateScore(data.Score);
                    _sortedPlates.Add(plate);
                }
            }
            
            UpdatePositions(_sortedPlates, m_PlateOffset, true);
        }

        #endregion

        #region Private Methods
        protected void UpdatePositions(List<RankPlateUI> plates, Vector2 offset, bool bAnimated = false)
        {
            // Slots start at _initialOffset, with offset.y added once. Each later slot steps by
            // the previous plate's height plus spacing, in the direction of offset.y's sign.
            // Example: offset (0,-10), initial (0,0), height 40 and spacing 2 give y values of
            // -10, -52 and -94.
            float xPos = _initialOffset.x;
            float yPos = offset.y + _initialOffset.y;
            // Mathf.Sign returns 1 for zero, so a zero offset.y stacks the plates upward.
            float signMultiplier = Mathf.Sign(offset.y);
            foreach (RankPlateUI plate in plates)
            {
                Vector2 p = new Vector2(xPos, yPos);
                if(bAnimated)
                    plate.MoveTo(p,_sortDuration);
                else
                    plate.Position = p;
                // Each plate shifts offset.x further along x than the one before it.
                xPos += offset.x;
                yPos += signMultiplier * (plate.Size.y + m_PlateSpacing);
            }
        }


        #endregion
    }
}

/*
 * Keeps the player's current skin group, skin and skin index in static fields that other code
 * reads without a reference, such as the spawner when it picks bot skins. Awake subscribes to
 * level settings so it can unlock the groups of levels already reached. Start stores the group
 * list statically, unlocks the default group, restores the saved group and fires SkinSystemReady.
 * Entering the main menu clears the no-repeat history and reapplies the saved group, an unlocked
 * level switches to its group, and ChangeSkinTo sets a group while keeping the current index.
 */
using System.Collections.Generic;
using Data;
using Data.Levels;
using EditorExtensions.Attributes;
using SignalsFramework;
using UI.Generic;
using UI.MainMenu;
using UniRx;
using UnityEngine;

namespace Skins
{
    public class SkinSystem : MonoBehaviour
    {
        /// <summary>
        /// Shared by every caller of GetRandomSkinNoRepeat; UsedIndexes stores plain indexes, so
        /// the history carries across different groups.
        /// </summary>
        private static readonly List<int> SkinIndexBuffer = new List<int>();

        private static readonly HashSet<int> UsedIndexes = new HashSet<int>();

        [SerializeField] [RequireInput] private SkinGroupList _skinGroups;

        [Space]
        [SerializeField] [RequireInput] private HarvesterUI _playerHarvesterUI;

        private static SkinGroupList _lookup;
        
        private static SkinGroup _skinGroup;
        
        private static SkinData _skinData;
        
        private static int _skinIndex;

        /// <summary>
        /// Picks a random group and then a skin index not used since the last reset. The current
        /// player index is excluded. The buffer is built from the group just picked, so every
        /// index is in its range; once all of them are used, the history starts over.
        /// </summary>
        public static SkinData GetRandomSkinNoRepeat
        {
            get
            {
                // Needs _lookup, which is set only in Initialize during Start.
                SkinGroup skinGroup = _lookup.PickRandom;

                SkinIndexBuffer.Clear();
                // The first pass keeps the history, and the second runs only if the first found
                // nothing. Example: three skins, player index 0 and history {0, 1, 2} give an
                // empty first pass; the cleared history {0} then yields 1 and 2.
                for (int pass = 0; pass < 2 && SkinIndexBuffer.Count == 0; pass++)
                {
                    if (pass > 0)
                        UsedIndexes.Clear();
                    UsedIndexes.Add(_skinIndex);
                    int totalCount = skinGroup.TotalCount;
                    for (int i = 0; i < totalCount; i++)
                    {
                        if (!UsedIndexes.Contains(i))
                        {
                            SkinIndexBuffer.Add(i);
                        }
                    }
                }

                int randomSel = Random.Range(0, SkinIndexBuffer.Count);
                int nextIndex = SkinIndexBuffer[randomSel];
                SkinIndexBuffer.RemoveAt(randomSel);
                UsedIndexes.Add(nextIndex);

                return skinGroup.GetSkinAt(nextIndex);
            }
        }

        public static SkinData CurrentSkin => _skinData;

        public static int CurrentSkinIndex => _skinIndex;
        
        public static SkinGroup CurrentSkinGroup => _skinGroup;

        public static Color PlayerColor => _skinData.Color;

        private void Awake()
        {
            Hub.SetupLevelSettings.Subscribe(UnlockPreviousSkins)
                .AddTo(this);
        }

        private void Start()
        {
            Initialize();
            SubscribeToEvents();
        }

        private void SubscribeToEvents()
        {
            Hub.MainMenuEntered.Subscribe(_ =>
                {
                    ResetToInitialState();
                    SetupSkin();
                })
                .AddTo(this);
            
            Hub.LevelUnlocked.Subscribe(x =>
                {
                    ResetToInitialState();
                    UnlockNewSkin(x);
                })
                .AddTo(this);
            
            // X2 fills updateUI and the literal false turns off the random index, so the new group
            // shows the skin at the current index.
            Hub.ChangeSkinTo.Subscribe(x => SetSkinGroupTo(x.X1, x.X2, false))
                .AddTo(this);
        }

        private void Initialize()
        {
            _lookup = _skinGroups;
            UnlockDefaultSkin();
            SetupSkin();
            Hub.SkinSystemReady.Fire();
        }

        private void ResetToInitialState()
        {
            SkinIndexBuffer.Clear();
            UsedIndexes.Clear();
        }

        private void UnlockDefaultSkin()
        {
            GameData.UnlockSkinGroup(_skinGroups.DefaultSkinGroup.Id);
        }

        private void SetupSkin()
        {
            string skinId = GameData.CurrentSkinGroup;
            // Falls back to the default group when nothing is saved or the saved Id no longer
            // matches a group in the list.
            if (string.IsNullOrEmpty(skinId))
            {
                skinId = _skinGroups.DefaultSkinGroup.Id;
            }

            SkinGroup skinGroup = _skinGroups.GetGroupById(skinId);
            if (skinGroup == null)
            {
                skinId = _skinGroups.DefaultSkinGroup.Id;
                skinGroup = _skinGroups.GetGroupById(skinId);
            }
            SetSkinGroupTo(skinGroup);
        }

        private void UnlockNewSkin(LevelData levelData)
        {
            if (levelData == null)
            {
                return;
            }

            if (!levelData.HasSkinGroupToUnlock)
            {
                return;
            }

            SkinGroup skinGroup = levelData.SkinGroupToUnlock;
            GameData.UnlockSkinGroup(skinGroup.Id);
            SetSkinGroupTo(skinGroup);
        }

        private void SetSkinGroupTo(SkinGroup group, bool updateUI = true, bool rndIndex = true)
        {
            _skinGroup = group;
            // With rndIndex the index moves to a different skin of the new group; without it the
            // current index is reused and must be valid in that group.
            _skinData =  rndIndex ? _skinGroup.PickRandomNoRepeat(ref _skinIndex) : _skinGroup.GetSkinAt(_skinIndex);
            _playerHarvesterUI.SetSkin(_skinGroup, _skinData, updateUI);
            
            // Only the group Id is saved; the skin index is picked again on the next setup.
            GameData.CurrentSkinGroup = _skinGroup.Id;
        }
        
        private void UnlockPreviousSkins(LevelsSettings settings)
        {
            List<LevelData> levels = settings.Levels;
            string currentLevelId = GameData.LastOpenLevel;
            int totalLevel = settings.GetLevelNumber(currentLevelId);
            
            // Unlocks the groups of the first totalLevel levels. Example: if GetLevelNumber
            // returns 3, positions 0, 1 and 2 are checked.
            for (int i = 0; i < levels.Count && i < totalLevel; i++)
            {
                LevelData level = levels[i];
                if (level.HasSkinGroupToUnlock)
                {
                    GameData.UnlockSkinGroup(level.SkinGroupToUnlock.Id);
                }
            }
        }
    }
}

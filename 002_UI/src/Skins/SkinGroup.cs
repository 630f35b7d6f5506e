/*
 * Asset grouping skin variants under one localized name and an optional boost; its unlock state is
 * read from GameData by the group's Id.
 */
using System.Collections.Generic;
using Data;
using Data.Boosts;
using Data.Contracts;
using Localization;
using UnityEngine;

namespace Skins
{
    [CreateAssetMenu(menuName = "Skins/Skin Group", fileName = "skinGrp_")]
    public class SkinGroup : IdentifiedObject, IUnlockable
    {
        [SerializeField] private List<SkinData> _skins = new List<SkinData>();

        [SerializeField] [LocaleKey] private string _skinName;

        [SerializeField] private BoostData _boost;

        [SerializeField] [HideInInspector] private bool _hasBoost;

        [System.NonSerialized] private readonly List<int> _buffer = new List<int>();

        public string SkinNameKey => _skinName;

        public BoostData Boost => _boost;

        public bool HasBoost => _hasBoost;

        public bool IsUnlocked => GameData.IsSkinUnlocked(Id);

        public int TotalCount => _skins.Count;
        
        /// <summary>
        /// Gathers every index except the one passed in, picks one uniformly and writes it back
        /// through index. Example: with four skins and index 2 the candidates are 0, 1 and 3; an
        /// index outside the list leaves all four as candidates.
        /// </summary>
        public SkinData PickRandomNoRepeat(ref int index)
        {
            _buffer.Clear();
            for (var i = 0; i < _skins.Count; i++)
            {
                if (i != index)
                {
                    _buffer.Add(i);
                }
            }
            
            index = _buffer[Random.Range(0, _buffer.Count)];
            return _skins[index];
        }

        public SkinData GetSkinAt(int index) => _skins[index];

    }
}

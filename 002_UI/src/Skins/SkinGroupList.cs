/*
 * Asset listing every skin group plus a default one, offering a random group pick and an Id lookup
 * that is filled on the first GetGroupById call.
 */
using System;
using System.Collections.Generic;
using EditorExtensions.Attributes;
using UnityEngine;

namespace Skins
{
    [CreateAssetMenu(menuName = "Skins/Skin Group List", fileName = "skinGroupLst_")]
    public class SkinGroupList : ScriptableObject
    {
        [SerializeField] private List<SkinGroup> _skinGroups = new List<SkinGroup>();
        
        [SerializeField] [RequireInput] private SkinGroup _defaultSkinGroup;

        [System.NonSerialized] private readonly Dictionary<string, SkinGroup> _lookup =
            new Dictionary<string, SkinGroup>();

        [System.NonSerialized] private bool _isInitialized;

        public SkinGroup DefaultSkinGroup => _defaultSkinGroup;
        
        public List<SkinGroup> AllGroups => _skinGroups;

        /// <summary>
        /// Uniform over all listed groups, whether or not they are unlocked.
        /// </summary>
        public SkinGroup PickRandom => _skinGroups[UnityEngine.Random.Range(0, _skinGroups.Count)];

        private void Initialize()
        {
            foreach (SkinGroup skinGroup in _skinGroups)
            {
                // A duplicated Id keeps the later group.
                _lookup[skinGroup.Id] = skinGroup;
            }
            
            _isInitialized = true;
        }

        public SkinGroup GetGroupById(string id)
        {
            if (!_isInitialized)
            {
                Initialize();
            }

            // An unknown Id leaves group as null, so callers need their own fallback, such as the
            // default group.
            _lookup.TryGetValue(id, out SkinGroup group);
            return group;
        }
    }
}

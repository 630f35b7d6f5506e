/*
 * Asset holding a flat list of skins; RandomSkin returns a uniformly random entry.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Skins
{
    [CreateAssetMenu(menuName = "Skins/Skin List", fileName = "skinDat_")]
    public class SkinList : ScriptableObject
    {
        [SerializeField] private List<SkinData> _allSkins = new List<SkinData>();

        public SkinData RandomSkin => _allSkins[UnityEngine.Random.Range(0, _allSkins.Count)];
    }
}

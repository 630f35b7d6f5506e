/*
 * Asset holding From-to-To pairs and serving them as an int-to-string dictionary, built lazily on
 * first access through AdjustLookup or Initialize.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SaveAdjustment
{
    [CreateAssetMenu(fileName = "lat_", menuName = "Persistence/Level Adjustment Table")]
    public class LevelAdjustmentTable : ScriptableObject
    {
        [SerializeField] private List<AdjustData> _data = new List<AdjustData>();

        private readonly Dictionary<int, string> _lookup = new Dictionary<int, string>();

        /// <summary>
        /// Not serialized, so the flag starts false whenever the asset is loaded; changes to _data
        /// after the first build are not picked up.
        /// </summary>
        [System.NonSerialized] private bool _isInitialized;

        public List<AdjustData> AdjustData => _data;

        public Dictionary<int, string> AdjustLookup
        {
            get
            {
                Initialize();
                return _lookup;
            }
        }

        public void Initialize()
        {
            if (_isInitialized)
            {
                return;
            }

            foreach (AdjustData adjustData in _data)
            {
                // Indexer assignment, so a duplicated From keeps the last To in list order instead
                // of throwing.
                _lookup[adjustData.From] = adjustData.To;
            }
            
            _isInitialized = true;
        }
    }
}

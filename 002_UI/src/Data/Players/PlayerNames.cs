/*
 * Asset holding a list of names and handing them out at random, with no repeats until every entry
 * has been drawn. Roll takes a random entry from a working copy and removes it. When the copy runs
 * out, it is refilled from the full list and a new cycle starts.
 */
using System;
using System.Collections.Generic;
using EditorExtensions.Attributes;
using UnityEngine;

namespace Data.Players
{
        [CreateAssetMenu(fileName = "plNames_", menuName = "Player Names/Player Names List")]
        [AddButton("Output Names To Console", "OutputNames", int.MaxValue, true)]
        public class PlayerNames : ScriptableObject
        {
                [SerializeField] private int _maxLength = 20;
                [SerializeField] private List<string> _names = new List<string>();

                /// <summary>
                /// Excluded from Unity serialization, so the working copy is never written into the
                /// asset. It starts empty and fills on the first Roll.
                /// </summary>
                [NonSerialized]
                private readonly List<string> _rndList = new List<string>();

                public List<string> Names => _names;
                
                public string Roll
                {
                        get
                        {
                                if (_rndList.Count == 0)
                                        ConstructRndList();

                                // With an empty names list the refill leaves the copy empty, and
                                // the indexing below throws. Duplicate names in the list can be
                                // drawn more than once per cycle.
                                int rndIndex = UnityEngine.Random.Range(0, _rndList.Count);

                                string roll = _rndList[rndIndex];
                                
                                _rndList.RemoveAt(rndIndex);
                                
                                return roll;
                        }
                }

                private void ConstructRndList()
                {
                        _rndList.Clear();
                        
                        _rndList.AddRange(_names);
                }
        }
}

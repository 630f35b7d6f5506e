/*
 * Holds settings entries edited in the inspector and answers typed lookups by id.
 * PushLocalDefaults must run first: it rebuilds a dictionary from the list. Until then, every
 * getter finds nothing and returns its type's default (0, false or an empty string). Each getter
 * reads only the field matching its own type from the found entry, whatever the entry's
 * SettingType is.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using UnityEngine;
using Utility;
using Debug = UnityEngine.Debug;

namespace RuntimeSettings.RemoteAdapter
{
    /// <summary>
    /// One entry holds an id, a declared type, and a slot for each supported value type; each
    /// getter reads the slot matching the method called.
    /// </summary>
    [Serializable]
    public class LocalSettingsData
    {
        public string Id;
        
        [Space]
        [Tooltip("Only one type can be used with remote, so check your desired type here")]
        public SettingType SettingType;
        
        [Header("Local / Default values")]
        public float FloatValue;
        public int IntValue;
        public long LongValue;
        public bool BoolValue;
        public string StringValue;

        public bool UseRemoteSettings = true;
    }
    
    public class SettingsRemoteAdapter : ScriptableObject
    {
        [SerializeField] private List<LocalSettingsData> _localProperties = new List<LocalSettingsData>();
    
        private NumberFormatInfo _floatFormat;
        /// <summary>
        /// Built lazily on first access from a clone of the current culture's number format with
        /// "." as the decimal separator, so the shared culture object stays unchanged; the clone is
        /// cached after that.
        /// </summary>
        public NumberFormatInfo FloatFormat
        {
            get
            {
                if (_floatFormat == null)
                {
                    _floatFormat = (NumberFormatInfo) CultureInfo.CurrentCulture.NumberFormat.Clone();
                    _floatFormat.NumberDecimalSeparator = ".";
                }
                return _floatFormat;
            }
        }
        
        /// <summary>
        /// Keyed by Id and filled only by PushLocalDefaults, so edits to the list made after that
        /// call go unseen until it runs again.
        /// </summary>
        protected readonly Dictionary<string, LocalSettingsData> LocalLookup = new Dictionary<string, LocalSettingsData>();
        public List<LocalSettingsData> LocalProperties => _localProperties;

        public virtual void PushLocalDefaults()
        {
            // Clearing first lets repeated calls rebuild from the current list instead of hitting
            // duplicate keys left from the last run.
            LocalLookup.Clear();
            foreach (var data in _localProperties)
            {
                string id = data.Id;
                // The first entry with a given id wins; later ones are logged and skipped. A null
                // Id makes the dictionary throw ArgumentNullException.
                if (LocalLookup.ContainsKey(id))
                {
                    Debug.LogWarning($"{this.ScriptableObjectName()}Contains duplicate of local settings. Id - {id} Ignoring.");
                    continue;
                }
                LocalLookup.Add(data.Id, data);
            }
        }
    
        public float GetFloat(string parameterName)
        {
            LocalSettingsData data = FetchLocalData(parameterName);
            if (data == null)
            {
                return 0f;
            }
        
            float output = data.FloatValue;
        
            // Disable any remote calls and feed data via inspector
            if (!data.UseRemoteSettings)
            {
                return output;
            }

            return output;
        }

        public bool GetBool(string parameterName)
        {
            LocalSettingsData data = FetchLocalData(parameterName);
            if (data == null)
            {
                return false;
            }
        
            return data.BoolValue;
        }

        public int GetInt(string parameterName)
        {
            LocalSettingsData data = FetchLocalData(parameterName);
            if (data == null)
            {
                return 0;
            }
        
            int output = data.IntValue;
        
            // Disable any remote calls and feed data via inspector
            if (!data.UseRemoteSettings)
            {
                return output;
            }
            return output;
        }

        public long GetLong(string parameterName)
        {
            LocalSettingsData data = FetchLocalData(parameterName);
            if (data == null)
            {
                return 0L;
            }
        
            long output = data.LongValue;
        
            // Disable any remote calls and feed data via inspector
            if (!data.UseRemoteSettings)
            {
                return output;
            }
            return output;
        }
    
        public string GetString(string parameterName)
        {
            LocalSettingsData data = FetchLocalData(parameterName);
            if (data == null)
            {
                return string.Empty;
            }
        
            string output = data.StringValue;
        
            // Disable any remote calls and feed data via inspector
            if (!data.UseRemoteSettings)
            {
                return output;
            }
            return output;
        }
    
        /// <summary>
        /// TryGetValue leaves data null on a miss, and each getter turns that into its default; a
        /// null name throws ArgumentNullException.
        /// </summary>
        private LocalSettingsData FetchLocalData(string paramName)
        {
            LocalLookup.TryGetValue(paramName, out var data);
            
            return data;
        }

        /// <summary>
        /// Compiled only into builds that define DEBUG, where calls to it are kept; it only logs on
        /// a type mismatch.
        /// </summary>
        [Conditional("DEBUG")]
        private void ValidateDataType(LocalSettingsData data, SettingType type)
        {
            if (data.SettingType != type)
            {
                Debug.LogError($"{this.ScriptableObjectName()}Data type mismatch. Expected type {type} where's data with id - {data.Id} has {data.SettingType}");
            }
        }
    }
}

/*
 * Runs once at Start to prepare the serialized level settings and expose them through
 * CurrentSettings. It then migrates old position-based save fields to level ids through the
 * adjustment table. Only after that does it fire SetupLevelSettings, which GameManager stores,
 * followed by SettingsReady.
 */
using Core;
using Data;
using UnityEngine;


namespace GM
{
	public class LevelSettingsUpdater : MonoBehaviour
	{
		[SerializeField]
		private LevelsSettings _currentSettings;
		public static LevelsSettings CurrentSettings { get; private set; }

		[SerializeField] private SaveAdjustment.LevelAdjustmentTable _table;
		
		private void Start()
		{
			_currentSettings.Init();
			CurrentSettings = _currentSettings;

			var dataObj = GameData.data;
			UpdateLastUnlockedToId(dataObj);
			UpdateLevelToBestData(dataObj);
			
			Hub.SetupLevelSettings.Fire(_currentSettings);
			Hub.SettingsReady.Fire();
		}

		private void UpdateLastUnlockedToId(GameDataSaveObject data)
		{
			var value = data.lastOpenLevel;

			// Values of 1 or less are left alone; after a migration, -1 keeps it from running
			// again.
			if (value <= 1)
				return;
			
			data.LastOpenLevelId = _table.AdjustLookup[value];
			data.lastOpenLevel = -1;
		}

		private void UpdateLevelToBestData(GameDataSaveObject data)
		{
			var old = data.bestPercentLevels;

			if (old == null || old.Count == 0)
				return;
			
			
			var lookup = _table.AdjustLookup;
			var targetLookup = data.BestLookup;
			// Entry i of the old list belongs to level number i+1, so old[0] is stored under the
			// id found for 1. Levels missing from the table are dropped, and nulling the list
			// makes the migration run once.
			for (var i = 0; i < old.Count; i++)
			{
				if (lookup.TryGetValue(i+1, out var key))
				{
					var value = old[i];
					targetLookup[key] = value;
				}
			}

			data.bestPercentLevels = null;
		}
	}
}

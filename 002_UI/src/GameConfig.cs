/*
 * A serializable tree of game settings: round time, haptic type, harvest, controls, death effects
 * and revive timeout, each group in its own nested serializable class. Constructing a GameConfig
 * stores it in the static Instance, so the most recently constructed config is the one everyone
 * reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public class GameConfig
{
	
	public float RoundTime = 2 * 60;  //120
	
	public VibroTypes HapticResponse;
	
	[Space]
	public HarvestConfig Harvest = new HarvestConfig();
	[Serializable]
	public class HarvestConfig
	{
		public float MaxInclinationAngle;

		[Range(0,1)] public float InclinationBias;
		
		
		/// <summary>
		/// The default set in the constructor is 750.
		/// </summary>
		public long AmountPerTruck;
		
		/// <summary>
		/// Defaults are 5%, 10% and 25%, in percent as HarvestedAmount is.
		/// </summary>
		public List<float> LevelThresholds;

		/// <summary>
		/// The thresholds list is built here, so each HarvestConfig gets its own list.
		/// </summary>
		public HarvestConfig() {
			this.MaxInclinationAngle = 10f;
			this.AmountPerTruck      = 750L;

			var thresholds = new List<float>();
			thresholds.Add(5f);
			thresholds.Add(10f);
			thresholds.Add(25f);
			this.LevelThresholds = thresholds;
		}
	}

	[Space]
	public ControlSettings Controls = new ControlSettings();
	[Serializable]
	public class ControlSettings
	{
		public float MinSpeed = 40;
		public float MaxSpeed = 40;
		
		public float MinTurnRadius = 20;
		public float MaxTurnRadius = 20;

		public float ShortSwipeDuration = 0.2f;
		public float ShortAngle = 5;
	}

	[Space]
	public HarvesterDeathSettings DeathSettings = new HarvesterDeathSettings();
	
	[Serializable]
	public class HarvesterDeathSettings {

		public float ShowReviveScreenAfter = 1f;

		public float ExplosionTime = 1.5f;
		public float WreckageHideTime = 1f;

		/// <summary>
		/// Each Min/Max pair starts equal, so the random getters below return a fixed value, such
		/// as 20, until the pair is edited.
		/// </summary>
		public float MinExplosionForce = 20f;
		public float MaxExplosionForce = 20f;
		
		public float MinCartExplosionForce = 20f;
		public float MaxCartExplosionForce = 20f;

		public float MinExplosionRadius = 1f;
		public float MaxExplosionRadius = 1f;


		/// <summary>
		/// This is derived rather than stored. With the defaults it is 1.5 + 1 = 2.5.
		/// </summary>
		public float DeathTime => ExplosionTime + WreckageHideTime;

		/// <summary>
		/// Every call draws a fresh value between min and max.
		/// </summary>
		public float GetHarvesterExplosionForce() => Random.Range(MinExplosionForce, MaxExplosionForce);
		public float GetExplosionRadius() => Random.Range(MinExplosionRadius, MaxExplosionRadius);
		public float GetCartExplosionForce() => Random.Range(MinCartExplosionForce, MaxCartExplosionForce);
	}
	

	[Space]
	public GlobalVariables Global = new GlobalVariables();
	[Serializable]
	public class GlobalVariables
	{
		public float ReviveTimeout = 5;

	}

	private static GameConfig _instance;

	/// <summary>
	/// Each construction overwrites _instance, so a later config replaces an earlier one.
	/// </summary>
	protected GameConfig()
	{
		_instance = this;
	}

	public static GameConfig Instance
	{
		// This stays null until some GameConfig has been constructed.
		get { return _instance; }
	}

	public void SetVibroType(VibroTypes newType)
	{
		HapticResponse = newType;
	}
}

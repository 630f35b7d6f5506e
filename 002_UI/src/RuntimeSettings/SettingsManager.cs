/*
 * On Awake, hands the five inspector-assigned settings assets to the static Settings holder,
 * pushes local defaults for the game, UI and monetization settings only, and then raises the
 * static IsReady flag.
 */
using RuntimeSettings.SettingsTypes;
using UnityEngine;

namespace RuntimeSettings
{
	public class SettingsManager : MonoBehaviour 
	{
		public static bool IsReady
		{
			get; 
			private set;
		}
		
		public GameSettings GameSettings;
		public UISettings UISettings;
		public MonetizationSettings MonetizationSettings;
		public FXSettings FXSettings;
		public SFXSettings SFXSettings;
		
		private void Awake()
		{
			StartInitialization_Internal();
		}

		private void StartInitialization_Internal()
		{
			Settings.GameSettings = GameSettings;
			Settings.UISettings = UISettings;
			Settings.MonetizationSettings = MonetizationSettings;
			Settings.FXSettings = FXSettings;
			Settings.SFXSettings = SFXSettings;
			
			GameSettings.PushLocalDefaults();
			UISettings.PushLocalDefaults();
			MonetizationSettings.PushLocalDefaults();
			
			// Set last, so a true IsReady means every assignment and default push above has
			// finished.
			IsReady = true;
		}
	}
}

using RuntimeSettings.SettingsTypes;

namespace RuntimeSettings
{
	/// <summary>
	/// Static access to the settings assets; SettingsManager fills it in Awake.
	/// </summary>
	public static class Settings
	{
		public static GameSettings GameSettings { get; set; }
		public static UISettings UISettings { get; set; }
		public static MonetizationSettings MonetizationSettings { get; set; }
		public static FXSettings FXSettings { get; set; }
		public static SFXSettings SFXSettings { get; set; }
	}
}

namespace RuntimeSettings.RemoteAdapter
{
    /// <summary>
    /// Which value field of a LocalSettingsData entry is in use.
    /// </summary>
    public enum SettingType
    {
        Float,
        Int,
        Long,
        Bool,
        String
    }
}

/*
 * UI settings asset that adds nothing to the inherited id-based settings lookup.
 */
using RuntimeSettings.RemoteAdapter;
using UnityEngine;

namespace RuntimeSettings.SettingsTypes
{
    [CreateAssetMenu(fileName = "uiSettings_", menuName = "Runtime Settings/UI Settings")]
    public class UISettings : SettingsRemoteAdapter
    {
        
    }
}

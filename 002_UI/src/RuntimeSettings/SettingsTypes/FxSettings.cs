/*
 * Empty asset type, creatable from the Runtime Settings menu, that holds no values.
 */
using UnityEngine;

namespace RuntimeSettings.SettingsTypes
{
    [CreateAssetMenu(fileName = "fxSettings_", menuName = "Runtime Settings/FX Settings")]
    public class FXSettings : ScriptableObject
    {
        
    }
}

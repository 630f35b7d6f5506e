/*
 * Monetization settings asset with id-based lookups plus an inspector-editable array of bonus
 * plant percentages, which defaults to 0.15, 0.20 and 0.25.
 */
using RuntimeSettings.RemoteAdapter;
using UnityEngine;

namespace RuntimeSettings.SettingsTypes
{
    [CreateAssetMenu(fileName = "monetizationSettings_", menuName = "Runtime Settings/Monetization Settings")]
    public class MonetizationSettings : SettingsRemoteAdapter
    {
        [SerializeField] private float[] _bonusPlantPercentages = {0.15f, 0.20f, 0.25f};
        public float[] BonusPlantPercentages => _bonusPlantPercentages;
    }
}

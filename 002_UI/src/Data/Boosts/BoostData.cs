/*
 * Asset holding one boost: a fraction between 0 and 1 that defaults to 0.03 (three percent), plus
 * a localization key for its description.
 */
using System;
using Localization;
using UnityEngine;

namespace Data.Boosts
{
    [CreateAssetMenu(menuName = "Boosts/Boost Data", fileName = "boostDat_")]
    public class BoostData : ScriptableObject
    {
        [SerializeField, Range(0f, 1f)] private float _percentage = 3.0f / 100f;
        [SerializeField, LocaleKey] private string _description;

        public string DescriptionKey => _description;
        public float Percentage => _percentage;
    }
}

/*
 * Plate describing one boost: its percentage as whole-number text, its localized description, and
 * a tint applied to a list of graphics. Visibility is read and set through a separately referenced
 * GameObject, not through this component's own object.
 */
using System.Collections.Generic;
using Data.Boosts;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utility;

namespace UI.Skins
{
    public class BoostDescriptionPlate : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text         _percentageText;
        [SerializeField]
        private TMP_Text         _descriptionText;

        [SerializeField]
        private List<Graphic> _setColorTo = new List<Graphic>();

        [SerializeField]
        [EditorExtensions.Attributes.RootOnly]
        private GameObject     _gameObject;
        
        public bool IsActive => _gameObject.activeSelf;

        public void SetActive(bool state) { _gameObject.SetActive(state); }
        
        public void SetToBoostData(BoostData boostData, Color color)
        {
            // Percentage is a fraction, and the cast truncates: 0.255 gives 25, shown as "25%".
            var percentage = (int)(boostData.Percentage * 100);
            _percentageText.text = StringCache.CachedString(percentage) + "%";
            _descriptionText.text = Localization.Locale.GetLocal(boostData.DescriptionKey, true);
            
            for(var i = 0; i < _setColorTo.Count; ++i)
            {
                _setColorTo[i].color = color;
            }
        }
    }
}

/*
 * Shows a percentage as a filled bar plus text and a localized "best" line, and can tint its
 * outlined texts and images with one colour. Init expects values on a 0–100 scale, and Colorize
 * applies the colour.
 */
using System.Collections.Generic;
using EditorExtensions.Attributes;
using Localization;
using TMPro;
using UI.Interface;
using UnityEngine;
using UnityEngine.UI;
using Utility;

namespace UI.GameOver
{
    public class PercentBar : MonoBehaviour
    {
        [SerializeField, RequireInput]
        private Image valueImage;

        [SerializeField, LocaleKey]
        private string _bestKey = "best";
        
        [SerializeField, RequireInput]
        private TMP_Text _bestText;

        [SerializeField, RequireInput]
        private TextMeshProUGUI valueText;

        [SerializeField]
        private List<TextMeshProUGUI> outlineTextForColorize;

        [SerializeField]
        private List<Image> imagesForColorize;

        public void Init(float percent, float bestPercent)
        {
            // Maps the 0–100 scale to a 0–1 fill; 75 gives 0.75.
            valueImage.fillAmount = percent / 100f;
            valueText.text = StringCache.GetPercentageString(percent);
            // The localized text for _bestKey, a space, then the formatted best percent.
            _bestText.text = Locale.GetLocal(_bestKey) + " " + StringCache.GetPercentageString(bestPercent);
        }

        public void Colorize(Color color)
        {
            foreach (var text in outlineTextForColorize)
            {
                // Texts take the colour as underlay, while images below take it as their main
                // colour.
                text.SetUnderlayColor(color);
            }

            foreach (var img in imagesForColorize)
            {
                img.color= color;
            }
        }
    }
}

/*
 * Fills one game-over row with a plant's icon and an "x" count, for example "x5" for a count of 5.
 * Colorize sets the underlay colour on each text in outlineTextForColorize.
 */
using System.Collections.Generic;
using Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utility;

namespace UI.GameOver
{
    public class GOPlantItemUI : MonoBehaviour
    {
        [SerializeField]
        private Image plantIcon;

        [SerializeField]
        private TextMeshProUGUI earnedCountText;

        [SerializeField]
        private List<TextMeshProUGUI> outlineTextForColorize;
     
        public void Init(PlantData plantType, int curCount)
        {
            plantIcon.sprite = plantType.UIIcon;
            earnedCountText.text = "x" + curCount;
        }

        public void Colorize(Color color)
        {
            for (int i = 0; i < outlineTextForColorize.Count; i++)
            {
                outlineTextForColorize[i].SetUnderlayColor(color);
            }
        }
    }
}

/*
 * Fills a row of plant panels with the plants that unlock a level, then updates their counts and
 * colors. Init must run first because it stores the levels settings that SetupPlantCount reads. It
 * shows one panel per unlock entry in list order and hides the rest. SetupPlantCount and
 * GetPlantPanelTransform look up a panel by plant type among active panels only, so plants hidden
 * by Init are skipped.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utility;

namespace UI.MainMenu
{
    public class UnlockNextFieldUI : MonoBehaviour
    {
        [SerializeField]
        private List<PlantItemUI> plantItems = null;
        [SerializeField]
        private List<Image> imagesForColorize;
        [SerializeField]
        private List<TextMeshProUGUI> outlineTextForColorize;

        private LevelsSettings _levelsSettings;

        public void Init(int level, LevelsSettings levelsSettings)
        {
            _levelsSettings         = levelsSettings;
            List<UnlockPlantInfo> currentPlants = _levelsSettings.GetLevelUnlockPlants(level);
            // Extra panels are hidden, and unlock entries past the panel count get no panel. With
            // 3 panels and 2 plants, panels 0 and 1 show and panel 2 is hidden.
            for (int i = 0; i < plantItems.Count; i++)
            {
                if (i < currentPlants.Count)
                {
                    plantItems[i].gameObject.SetActive(true);
                    Data.PlantData plantData = currentPlants[i].PlantData;
                    // Each panel gets the plant, its harvested count so far from GameData and the
                    // count the level requires.
                    plantItems[i].Init(plantData, GameData.Instance.GetHarvestedPlantCount(plantData), currentPlants[i].count);
                }
                else
                {
                    plantItems[i].gameObject.SetActive(false);
                }
                
            }
        } 

        public void SetupPlantCount(int level, Data.PlantData plantType, int amount, float collectTime, float delayTime)
        {
            // The required count comes from this level's unlock entry. A plant the level does not
            // list returns early with no change.
            UnlockPlantInfo targetPlant = _levelsSettings.GetLevelUnlockPlants(level).Find(x => x.PlantData == plantType);
            if (targetPlant == null)
            {
                return;
            }
            PlantItemUI targetPlantItemUI = plantItems.Find(x => x.PlantType == plantType && x.gameObject.activeSelf);
            if (targetPlantItemUI != null)
            {
                targetPlantItemUI.SetupPlantCount(amount, targetPlant.count, collectTime, delayTime);
            }
        }

        public Transform GetPlantPanelTransform(Data.PlantData plantType)
        {
            PlantItemUI targetPlantItemUI = plantItems.Find(x => x.PlantType == plantType && x.gameObject.activeSelf);
            if (targetPlantItemUI != null)
            {
                return targetPlantItemUI.transform;
            }

            // Null when no active panel shows this plant type.
            return null;
        }

        public void Colorize(Color color)
        {
            foreach (var item in plantItems)
            {
                item.Colorize(color);
            }

            for (int i = 0; i < outlineTextForColorize.Count; i++)
            {
                MaterialColorCache.SetUnderlayColor(outlineTextForColorize[i], color);
            }

            for (int i = 0; i < imagesForColorize.Count; i++)
            {
                imagesForColorize[i].color = color;
            }
        }
    }
}

/*
 * Fills a fixed pool of plant item widgets from IngameManager's EarnedPlants. It first hides every
 * widget, then shows and initializes one widget per entry, in enumeration order.
 */
using System.Collections.Generic;
using UnityEngine;

public class GOHarvestPanelUI : MonoBehaviour
{

    [SerializeField] private List<UI.GameOver.GOPlantItemUI> plantItems;

    /// <summary>
    /// Hiding everything first means a repeated Init leaves no stale items visible.
    /// </summary>
    public void Init() {
        for (int i = 0; i < plantItems.Count; i++) {
            plantItems[i].gameObject.SetActive(false);
        }

        var plantDatas = Core.IngameManager.Instance.EarnedPlants;
        if (plantDatas == null || plantDatas.Count == 0)
            return;

        int currCounter = 0;
        foreach (var pair in plantDatas) {
            // Entries beyond the pool's size are dropped without notice.
            if (currCounter >= plantItems.Count)
                break;

            plantItems[currCounter].gameObject.SetActive(true);
            plantItems[currCounter].Init(pair.Key, pair.Value);
            currCounter += 1;
        }
        
    }

}

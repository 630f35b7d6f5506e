/*
 * Shows one plant requirement row of the unlock panel: an icon plus current and needed counts. The
 * current number can then count up to a new total. Init sets the starting state and stops any
 * count in progress. SetupPlantCount computes the clamped target and starts IncreaseCounter, which
 * waits a delay and steps the text up over the given time, then snaps to the target.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Data;
using UnityEngine;
using UnityEngine.UI;
using Outline = UnityEngine.UI.Outline;
using Utility;

namespace UI.MainMenu
{
    public class PlantItemUI : MonoBehaviour
    {
        [SerializeField] private Image plantIcon;
        [SerializeField] private TextMeshProUGUI curCountText;
        [SerializeField] private TextMeshProUGUI needCountText;
        [SerializeField] private List<TextMeshProUGUI> outlineTextForColorize;

        private PlantData _plantType;
        private int _currentCount;
        /// <summary>
        /// Target count of the latest SetupPlantCount, already clamped to the maximum.
        /// </summary>
        private int _finalScore;

        public PlantData PlantType => _plantType;

        public void Init(PlantData plantType, int curCount, int needCount)
        {
            // Stops a count-up left running from an earlier setup, so it cannot overwrite the new
            // values.
            StopAllCoroutines();

            _plantType = plantType;
            plantIcon.sprite = plantType.UIIcon;
            // Current count is clamped to 0..needCount; for example, 12 of 10 shows 10.
            curCount = Mathf.Clamp(curCount, 0, needCount);
            _currentCount = curCount;
            curCountText.text = curCount.ToString();
            needCountText.text = "/" + needCount;
        }

        public void SetupPlantCount(int amount, int maxCount, float collectTime, float delayTime)
        {
            // For example, current 4, amount 10, max 10 gives a target of 10.
            _finalScore = Mathf.Clamp(_currentCount + amount, 0, maxCount);

            // No animation when the row is already full or the target does not exceed the current
            // count.
            if (_currentCount >= maxCount || _finalScore <= _currentCount)
            {
                return;
            }

            StartCoroutine(IncreaseCounter(_finalScore, delayTime, collectTime));
        }

        private IEnumerator IncreaseCounter(int toCount, float startDelay, float collectTime)
        {
            float timer = startDelay;
            while (timer > 0f)
            {
                timer -= Time.deltaTime;
                yield return null;
            }

            // SetupPlantCount guarantees the target is above the current count, so dif is
            // positive.
            int dif = toCount - _currentCount;
            // Time per step; for example, 0.95 s over 6 steps is about 0.158 s. A zero collectTime
            // makes it 0 and the count jumps straight to the target.
            float periodTime = collectTime / dif;
            if (periodTime <= 0f)
            {
                _currentCount = _finalScore;
                curCountText.text = StringCache.CachedString(_currentCount);
                yield break;
            }

            // Under 0.04 s per step counts in threes instead; e.g. 30 steps become 10, and the
            // last step stops at the target.
            if (periodTime < 0.04f)
            {
                dif = Mathf.CeilToInt(dif / 3f);
                periodTime = collectTime / dif;
                for (int i = _currentCount; i < toCount; i += 3)
                {
                    _currentCount = Mathf.Min(_currentCount + 3, toCount);
                    curCountText.text = StringCache.CachedString(_currentCount);

                    timer = periodTime;
                    while (timer > 0f)
                    {
                        timer -= Time.deltaTime;
                        yield return null;
                    }
                }
            }
            else
            {
                // One unit per step, with the text updated before each wait.
                for (int i = _currentCount; i < toCount; i++)
                {
                    _currentCount += 1;
                    curCountText.text = StringCache.CachedString(_currentCount);

                    timer = periodTime;
                    while (timer > 0f)
                    {
                        timer -= Time.deltaTime;
                        yield return null;
                    }
                }
            }

            // Final snap, so the text always ends exactly on the target.
            _currentCount = _finalScore;
            curCountText.text = StringCache.CachedString(_currentCount);
        }

        public void Colorize(Color color)
        {
            for (int i = 0; i < outlineTextForColorize.Count; ++i)
            {
                var currentText = outlineTextForColorize[i];
                // Each text gets a cached underlay material for this color; its underlay color is
                // set, and it becomes the text's shared material.
                var material = MaterialColorCache.GetUnderlayOutlineInstance(color, currentText);
                material.SetColor(RuntimeConsts.ShaderConst.UnderlayColor, color);
                currentText.fontSharedMaterial = material;
            }
        }
    }
}

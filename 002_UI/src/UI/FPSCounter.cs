/*
 * Shows a frames-per-second value in a text field while enabled, refreshed every _refreshPeriod
 * seconds. The value comes from the single frame on which the refresh falls, not from an average.
 */
using TMPro;
using UnityEngine;
using UpdateSys;
using Utility;

namespace UI
{
    public class FPSCounter : MonoBehaviour, IUpdatable
    {
        [SerializeField]
        private float          _refreshPeriod = 0.5f;
        
        [EditorExtensions.Attributes.ChildOnly(false)]
        public TMP_Text        Text;

        private float          _previousTime;
        private float          _refreshDelay;

        private void OnEnable()
        {
            UpdateSystem.StartUpdate(this);
        }

        private void OnDisable()
        {
            UpdateSystem.StopUpdate(this);
        }

        public void OnSystemUpdate(float deltaTime)
        {
            // The delay starts at zero, so the first update after the component is created writes
            // a value at once. Any leftover delay is kept across disable and enable.
            _refreshDelay -= deltaTime;

            if (_refreshDelay > 0f)
            {
                return;
            }
            
            // The cast truncates rather than rounds: a deltaTime of 0.016 gives 1 / 0.016 = 62.5,
            // shown as 62.
            Text.text      = StringCache.CachedString((int)(1f / deltaTime));
            _refreshDelay = _refreshPeriod;
        }
    }
}

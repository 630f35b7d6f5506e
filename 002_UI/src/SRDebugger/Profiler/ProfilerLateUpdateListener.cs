/*
 * Forwards Unity's LateUpdate to the OnLateUpdate action each frame, doing nothing while it is
 * unset.
 */
using System;
using UnityEngine;

namespace SRDebugger.Profiler
{
    public class ProfilerLateUpdateListener : MonoBehaviour
    {
        public Action OnLateUpdate;

        private void LateUpdate()
        {
            if (OnLateUpdate != null)
            {
                OnLateUpdate();
            }
        }
    }
}

/*
 * Times each render of the camera on the same GameObject, from the start of culling to the end of
 * rendering, and passes the seconds to RenderDurationCallback. Unity calls OnPreCull and then
 * OnPostRender for that camera, so both share one stopwatch: it is started in the first and read,
 * stopped and reset in the second.
 */
using System;
using System.Diagnostics;
using UnityEngine;

namespace SRDebugger.Profiler
{
    [RequireComponent(typeof (Camera))]
    public class ProfilerCameraListener : MonoBehaviour
    {
        private Camera _camera;
        private Stopwatch _stopwatch;

        public Action<ProfilerCameraListener, double> RenderDurationCallback;

        protected Stopwatch Stopwatch
        {
            get
            {
                if (_stopwatch == null)
                {
                    _stopwatch = new Stopwatch();
                }

                return _stopwatch;
            }
        }

        public Camera Camera
        {
            get
            {
                if (_camera == null)
                {
                    _camera = GetComponent<Camera>();
                }

                return _camera;
            }
        }

        private void OnPreCull()
        {
            if (!isActiveAndEnabled)
            {
                return;
            }
            
            Stopwatch.Start();
        }

        private void OnPostRender()
        {
            if (!isActiveAndEnabled)
            {
                return;
            }
            
            double renderTime = _stopwatch.Elapsed.TotalSeconds;
            Stopwatch.Stop();
            // Resetting zeroes the elapsed time, so the next Start times only the next frame and
            // does not add to this one.
            Stopwatch.Reset();

            if (RenderDurationCallback == null)
            {
                Destroy(this);
                return;
            }

            RenderDurationCallback(this, renderTime);
        }
    }
}

using UnityEngine;

namespace Tweening
{
    public class Rotator : MonoBehaviour
    {
        [SerializeField] Vector3 m_Axis = Vector3.up;
        [SerializeField] float m_RPM = 1;
        [SerializeField] Transform m_Root;

        float m_Angle;
        bool m_Stopped;

        void OnEnable()
        {
            // A stop holds until the object is shown again, e.g. a pooled skin reused in play.
            m_Stopped = false;
        }

        void Update()
        {
            if (m_Stopped)
                return;

            // One revolution per minute is 360° / 60 s = 6° per second.
            m_Angle += m_RPM * 6 * Time.deltaTime;
            m_Root.transform.localRotation = Quaternion.Euler(Vector3.Scale(Vector3.one * m_Angle,m_Axis));
        }

        /// <summary>
        /// Holds the current angle until the object is next enabled.
        /// </summary>
        public void Stop()
        {
            m_Stopped = true;
        }
    }
}

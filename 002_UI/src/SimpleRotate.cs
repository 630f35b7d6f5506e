using UnityEngine;

public class SimpleRotate : MonoBehaviour
{
    [SerializeField] Vector3 m_Axis = Vector3.up;
    [SerializeField] float m_RPM = 1;
    [SerializeField] Transform m_Root;

    float m_Angle;

    void Update()
    {
        // One revolution per minute is 360° / 60 s = 6° per second.
        m_Angle += m_RPM * 6 * Time.deltaTime;
        m_Root.transform.localRotation = Quaternion.Euler(Vector3.Scale(Vector3.one * m_Angle,m_Axis));
    }
}

/*
 * Moves a debug compass and turns three of its parts about the vertical axis, with angles in
 * degrees. The gauge is set in world rotation, so its zero follows the offset whatever the
 * parent's rotation; the course and target marks are set relative to their parents.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;
using DG.Tweening;

public class DebugCompas : MonoBehaviour
{
    [SerializeField] private Transform m_GaugeTransform;
    [SerializeField] private Transform m_CourseTransform;
    [SerializeField] private Transform m_TargetTransform;
    
    public void Place(Vector3 pos)
    {
        transform.position = pos;
    }

    public void SetGlobalZero(float offset)
    {
        m_GaugeTransform.rotation = Quaternion.Euler(0f, offset, 0f);
    }

    public void SetCourse(float course)
    {
        m_CourseTransform.localRotation = Quaternion.Euler(0f, course, 0f);
    }

    public void SetTargetCourse(float course)
    {
        m_TargetTransform.localRotation = Quaternion.Euler(0f, course, 0f);
    }
}

// Stand-in for UnityEngine.UI's interactive controls (Selectable, Button, Slider): no pointer handling; the
// host presses a button by invoking its onClick event.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable
        {
            get => m_Interactable;
            set => m_Interactable = value;
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick => m_OnClick;
    }

    public class Slider : Selectable
    {
        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private float m_Value;

        public float minValue
        {
            get => m_MinValue;
            set { m_MinValue = value; m_Value = Clamp(m_Value); }
        }

        public float maxValue
        {
            get => m_MaxValue;
            set { m_MaxValue = value; m_Value = Clamp(m_Value); }
        }

        /// <summary>Kept between minValue and maxValue (re-clamped when either limit changes).</summary>
        public float value
        {
            get => m_Value;
            set => m_Value = Clamp(value);
        }

        private float Clamp(float v) => Mathf.Clamp(v, m_MinValue, m_MaxValue);
    }
}

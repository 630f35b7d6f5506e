/*
 * Adds a listener in Awake so that each click of the serialized button fires the hub's
 * button-click event.
 */
using Data;
using UnityEngine;
using EditorExtensions.Attributes;
using UnityEngine.UI;
using UniRx;

namespace Audio
{
    public class ButtonClickSFX : MonoBehaviour
    {
        [SerializeField, RequireInput] private Button _button;

        private void Awake()
        {
            _button.onClick.AddListener( PlaySFX );
        }

        private void PlaySFX()
        {
            Hub.PlayBtnClick.Fire();
        }
    }
}

using EditorExtensions.Attributes;
using UnityEngine;

namespace UI.MainMenu
{
    /// <summary>
    /// Main menu settings panel; the settings button opens and closes it.
    /// </summary>
    public class SettingsPanel : MonoBehaviour
    {
        [SerializeField, RequireInput] private GameObject _root;

        public void ChangeState()
        {
            _root.SetActive(!_root.activeSelf);
        }

        public void ForceHide()
        {
            _root.SetActive(false);
        }
    }
}

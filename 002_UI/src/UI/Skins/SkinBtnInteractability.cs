/*
 * In every update while enabled, this makes a button interactable only when the main-menu levels
 * are not moving and the main menu is not allocating plants.
 */
using UI.MainMenu;
using UnityEngine;
using UnityEngine.UI;
using UpdateSys;

namespace UI.Skins
{
    public class SkinBtnInteractability : MonoBehaviour, IUpdatable
    {
        [SerializeField]
        [EditorExtensions.Attributes.RequireInput]
        private MainMenuLevels _levels;
        [SerializeField]
        [EditorExtensions.Attributes.RequireInput]
        private MainMenuUI     _mainMenuUI;
        [SerializeField]
        [EditorExtensions.Attributes.RequireInput]
        private Button         _btn;

        private void OnEnable() { UpdateSystem.StartUpdate(this); }

        private void OnDisable() { UpdateSystem.StopUpdate(this); }

        public void OnSystemUpdate(float deltaTime)
        {
            CheckState();
        }

        private void CheckState()
        {
            // Both conditions are polled rather than observed, so the button catches up within one
            // frame. While disabled, it keeps its last state.
            _btn.interactable = !_levels.IsMoving && !_mainMenuUI.AllocatingPlants;
        }
    }
}

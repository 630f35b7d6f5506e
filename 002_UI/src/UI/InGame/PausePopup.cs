/*
 * Shows or hides the pause popup's root to follow the hub's pause state, starting hidden. The
 * continue button does not close the popup directly; it fires an unpause on the same pause stream,
 * and the popup hides in response like every other listener.
 */
using Data;
using EditorExtensions.Attributes;
using UI.MainMenu;
using UI.MainMenu.CharacterSelection;
using UI.MainMenu.LevelSelection;
using UI.MainMenu.MatchInstancing;
using UI.MainMenu.MatchMaking;
using UI.MainMenu.PartyRoom.Clients;
using UI.MainMenu.PartyRoom.Profiles;
using UI.MainMenu.Refreshables;
using UI.MainMenu.Roaming;
using UI.MainMenu.Rooms;
using UI.MainMenu.Scoreboard;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace UI.InGame
{
    public class PausePopup : MonoBehaviour
    {
        #region Editor Interface
        [SerializeField, RequireInput] private Button _continueBtn;
        [SerializeField, RequireInput] private GameObject _root;
        #endregion

        private void Awake()
        {
            _continueBtn.onClick.AddListener(UnPause);
            // Hidden before subscribing, so the popup starts closed whatever its state in the
            // scene.
            Toggle(false);
            Hub.PauseStateChanged.Subscribe(Toggle).AddTo(this);
        }

        private void Toggle(bool state)
        {
            _root.SetActive(state);
        }

        private void UnPause()
        {
            Hub.PauseStateChanged.Fire(false);
        }
    }
}

/*
 * Shows a quit confirmation panel whenever the hub's exit request fires, and Update can fire that
 * request too. Confirming saves the game data and then quits, while cancelling hides the panel
 * again.
 */
using EditorExtensions.Attributes;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace UI.MainMenu
{
	public class ExitPopup : MonoBehaviour
	{
		[SerializeField, RequireInput]
		private Button _exitBtn = null;
		[SerializeField, RequireInput]
		private Button _cancelBtn = null;

		[SerializeField, RequireInput, Space]
		private GameObject _root = null;

		void Awake()
		{
			// The panel starts hidden, so it appears only after an exit request.
			Toggle(false);
			_exitBtn.onClick.AddListener(DoQuit);
			_cancelBtn.onClick.AddListener(() => Toggle(false));
			Data.Hub.RequestExitPopup.Subscribe((x) => Toggle(true)).AddTo(this);
		}

		// The phone's back key asks for the popup.
		void Update()
		{
			if (Input.GetKeyDown(KeyCode.Escape)) Data.Hub.RequestExitPopup.Fire();
		}

		void Toggle(bool state)
		{
			_root.SetActive(state);
		}

		void DoQuit()
		{
			// Saving comes before Quit so the data is written before the application closes.
			GameData.Instance.Save();
			Application.Quit();
		}
	}
}

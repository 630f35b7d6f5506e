/*
 * Sets Time.timeScale from PauseStateChanged. It fires a pause itself only while gameplay runs and
 * the app loses focus or is paused; nothing here ever fires an unpause.
 */
using System;
using Data;
using UniRx;
using UnityEngine;

namespace GM
{
	public class PauseSystem : MonoBehaviour
	{
		private bool _gameplayRunning;
		void Awake()
		{
			Hub.PauseStateChanged.Subscribe(ChangePausedState).AddTo(this);
			Hub.GameplayEntered.Subscribe(x => _gameplayRunning = true).AddTo(this);
			Hub.GameplayExited.Subscribe(x => _gameplayRunning = false).AddTo(this);
		}

		private void ChangePausedState(bool state)
		{
			// A scale of 0 halts time-based updates, and 1 restores normal speed.
			Time.timeScale = state ? 0f : 1f;
		}

		void OnApplicationFocus(bool hasFocus)
		{
			if (!_gameplayRunning)
				return;
			
			if (hasFocus)
				return;
			
			Hub.PauseStateChanged.Fire(true);
		}

		void OnApplicationPause(bool pauseStatus)
		{
			if (!_gameplayRunning)
				return;

			if (!pauseStatus)
				return;
			
			Hub.PauseStateChanged.Fire(true);
		}
	}
}

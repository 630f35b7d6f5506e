/*
 * Keeps a ranked leaderboard while gameplay runs. Between GameplayEntered and GameplayExited it
 * registers for updates and each tick sorts the latest PlayersAvailable set by score. It fires
 * LeaderboardUpdated with the result and publishes one final ranking when play stops.
 */
using System;
using System.Collections.Generic;
using Data;
using Data.Players;
using UniRx;
using UnityEngine;
using UpdateSys;

namespace GM
{
	public class Matchmaker: MonoBehaviour, IUpdatable
	{
		private HashSet<PlayerData> _players;
		private Comparison<PlayerData> _byHarvestedAmount;
		private readonly List<PlayerData> _buffer = new List<PlayerData>(4);
	
		void Awake()
		{
			// Compares in reverse for descending order; scores 5 and 9 rank 9 first.
			_byHarvestedAmount = (x1, x2) => x2.Score.CompareTo(x1.Score);

			
			Hub.PlayersAvailable.Subscribe(x => _players = x).AddTo(this);
			
			Hub.GameplayEntered.Subscribe(x => StartMatch()).AddTo(this);
			Hub.GameplayExited.Subscribe(x => StopMatch()).AddTo(this);
		}

		private void OnDisable()
		{
			StopMatch();
		}

		private void StartMatch()
		{
			UpdateSystem.StartUpdate(this);
		}
		
		private void StopMatch()
		{
			UpdateSystem.StopUpdate(this);
			
			UpdateLeaderboard();
		}

		public void OnSystemUpdate(float deltaTime)
		{
			UpdateLeaderboard();
		}

		private void UpdateLeaderboard()
		{
			_buffer.Clear();
			// Nothing to rank before PlayersAvailable has fired.
			if (_players == null) return;
			_buffer.AddRange(_players);
			
			_buffer.Sort(_byHarvestedAmount);
			
			// The same buffer instance is fired each time and refilled on the next update.
			Hub.LeaderboardUpdated.Fire(_buffer);
		}
	}
}

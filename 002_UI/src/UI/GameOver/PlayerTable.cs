/*
 * Fills leaderboard rows from the player list, hiding rows for dead players. Places are counted
 * only among living players, so [alive, dead, alive] gets places 0 and 1. Confetti shows when the
 * first player in the list is the local player.
 */
using System.Collections.Generic;
using Data.Players;
using EditorExtensions.Attributes;
using UI.Interface;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Utility;

namespace UI.GameOver
{
	public class PlayerTable : MonoBehaviour
	{
		[SerializeField]
		private List<PlayerTableItem> _items = new List<PlayerTableItem>();
		
		[SerializeField, RequireInput]
		private GameObject _confettiVFX;

		public void PopulateItems(List<PlayerData> players)
		{
			var place = 0;
			
			for (int i = 0; i < players.Count; i++)
			{
				var player = players[i];

				var machine = player.Machine;
				var name = player.Name;
				// Rows are matched to players by index, so _items needs at least as many entries
				// as players.
				var ui = _items[i];

				if (machine.IsDead)
				{
					ui.SetActive(false);
					continue;
				}
				
				ui.SetActive(true);
				ui.SetData(place, name, machine.HarvestedAmount, machine.IsPlayer);
				
				place++;
			}

			_confettiVFX.SetActive(players.Count > 0 && players[0].IsPlayer);
		}
	}
}

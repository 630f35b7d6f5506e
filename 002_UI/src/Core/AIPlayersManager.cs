/*
 * Tracks harvester machines created from one prefab alongside a fixed, inspector-assigned list of
 * persistent bots, and stops and resets them on request. SpawnMachine gets a machine through the
 * pooling extension and records it in a set. DespawnPlayer and DespawnAll then stop and reset
 * machines. Only DespawnPlayer also removes a machine from the set and decommissions it.
 * Persistent bots are never removed from their list: despawning one only resets it, and
 * RestartPersistentBots sets them all running again.
 */
using System.Collections.Generic;
using Harvesters;
using UnityEngine;
using Pooling;

namespace Core
{
    public class AIPlayersManager : MonoBehaviour
    {
        [SerializeField] private GameObject _prefab;
        [SerializeField] private List<HarvesterMachine> m_PersistentBots = new List<HarvesterMachine>();

        /// <summary>
        /// A set rather than a list, so adding the same machine twice keeps one entry and the
        /// membership check in IsSpawned stays constant-time.
        /// </summary>
        private readonly HashSet<HarvesterMachine> _spawned = new HashSet<HarvesterMachine>();

        public int Spawned => _spawned.Count;

        private void Awake()
        {
            if (m_PersistentBots.Count > 0)
            {
                foreach (var item in _spawned)
                    m_PersistentBots.Add(item);
            }
        }

        public HarvesterMachine SpawnMachine()
        {
            var machine = _prefab.Pool<HarvesterMachine>();
            _spawned.Add(machine);

            return machine;
        }

        /// <summary>
        /// Resets every tracked machine and forgets them all, but unlike DespawnPlayer it does not
        /// call Decommission on them.
        /// </summary>
        public void DespawnAll()
        {
            foreach (var item in _spawned)
                ResetPlayer(item);

            // Clearing after the loop, not inside it, avoids changing the set while it is being
            // enumerated, which would throw.
            _spawned.Clear();
        }

        public void DespawnPlayer(HarvesterMachine player)
        {
            // Persistent bots are checked first: they are reset in place and kept, even if the
            // same machine was also recorded as spawned.
            if (IsPersistentBot(player))
            {
                ResetPlayer(player);
                return;
            }

            // Unknown or null machines fail both checks, so nothing happens to them.
            if (IsSpawned(player))
            {
                ResetPlayer(player);
                _spawned.Remove(player);
                player.Decommission();
            }
        }

        public bool IsSpawned(HarvesterMachine player)
        {
            return player != null && _spawned != null && _spawned.Count > 0 && _spawned.Contains(player);
        }

        public bool IsPersistentBot(HarvesterMachine bot)
        {
            return m_PersistentBots.Count > 0 && m_PersistentBots.Contains(bot);
        }

        public void RestartPersistentBots()
        {
            // Each bot is stopped and reset first, then given its own current transform as its
            // spawn point before Run starts it again.
            foreach (var bot in m_PersistentBots)
            {
                bot.Stop();
                bot.Reset();

                bot.SetSpawnPoint(bot.transform);
                bot.Run();
            }
        }

        private void ResetPlayer(HarvesterMachine player)
        {
            player.Stop();
            player.Reset();
        }
    }
}

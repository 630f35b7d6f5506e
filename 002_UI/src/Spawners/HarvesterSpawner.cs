/*
 * Spawns the player's harvester and the AI bots when gameplay starts, gives each one a PlayerData
 * with a fresh index kept in static lookups, and respawns bots after they explode.
 * ResetGameplayData stops and despawns everything and allows one new spawn. GameplayEntered spawns
 * once per reset and always fires HarvestersInitialized, a revive restarts the living machines and
 * tops up the bots, and StopAllMachines halts them. Bots take the free spot farthest from the
 * player. Names are looked up statically by player index.
 */
using System;
using System.Collections.Generic;
using Core;
using Data;
using Data.Players;
using EditorExtensions.Attributes;
using GM;
using Harvesters;
using Skins;
using UniRx;
using UnityEngine;
using Utility;

namespace Spawners
{
    public class HarvesterSpawner : MonoBehaviour
    {
        [SerializeField] private HarvesterMachine _playerMachine;

        [SerializeField] private AIPlayersManager _aiManager;

        [SerializeField] [RequireInput] private PlayerNames _playerNames;

        [SerializeField] private float m_SafeSpawnRadius = 1f;

        /// <summary>
        /// Compared directly with squared distances, so it holds a squared radius.
        /// </summary>
        [Auto] [SerializeField] private float _sqrSafeSpawnRadius = 1f;

        private Comparison<Transform> _sortByDistFromPlayer;

        private readonly HashSet<HarvesterMachine> _spawnedHarvesters = new HashSet<HarvesterMachine>();

        private readonly List<Transform> _buffer = new List<Transform>();

        /// <summary>
        /// Machines whose OnPostExploded is already subscribed; a respawned bot reuses its machine
        /// and would otherwise get a second handler, respawning twice.
        /// </summary>
        private readonly HashSet<HarvesterMachine> _playerSubs = new HashSet<HarvesterMachine>();

        /// <summary>
        /// Static and keyed by entity index, so GetPlayerName works without an instance; it is
        /// cleared on reset, while the index counter is not.
        /// </summary>
        private static readonly Dictionary<int, PlayerData> PlayerIndexLookup =
            new Dictionary<int, PlayerData>();

        public int NextEntityIndex
        {
            get
            {
                // Pre-increments, so the first index handed out is 1, and indexes keep growing
                // across resets.
                _lastIndex++;
                return _lastIndex;
            }
        }

        private int _lastIndex;

        private bool _initialSpawnDone;

        private static readonly HashSet<PlayerData> AllPlayers = new HashSet<PlayerData>();

        private void Awake()
        {
            // Compares b against a, which sorts in descending order with the spot farthest from
            // the player first. Example: squared distances 4, 25 and 9 sort as 25, 9, 4.
            _sortByDistFromPlayer = (a, b) =>
            {
                Vector3 playerPos = _playerMachine.Position;
                float sqrB = (b.position - playerPos).sqrMagnitude;
                float sqrA = (a.position - playerPos).sqrMagnitude;
                
                return sqrB.CompareTo(sqrA);
            };

            Hub.GameplayEntered.Subscribe(_ => OnGameplayEntered())
                .AddTo(this);

            Hub.StopAllMachines.Subscribe(_ => StopAllMachines())
                .AddTo(this);

            Hub.ResetGameplayData.Subscribe(_ => ResetToInitialState())
                .AddTo(this);

            Hub.PlayerRevived.Subscribe(_ => OnPlayerRevive())
                .AddTo(this);
        }

        private void Start()
        {
            Hub.PlayersAvailable.Fire(AllPlayers);
        }

        private void ResetToInitialState()
        {
            // The player's machine is in this set too, so it is also stopped and passed to the AI
            // manager's despawn.
            foreach (HarvesterMachine spawnedHarvester in _spawnedHarvesters)
            {
                spawnedHarvester.Stop();
                _aiManager.DespawnPlayer(spawnedHarvester);
            }

            PlayerIndexLookup.Clear();
            AllPlayers.Clear();
            
            _spawnedHarvesters.Clear();
            // The player stays in the set so its position still blocks nearby spawn spots.
            _spawnedHarvesters.Add(_playerMachine);

            _initialSpawnDone = false;
        }

        private void OnGameplayEntered()
        {
            // Later entries before a reset reuse the existing machines and only signal readiness.
            if (_initialSpawnDone)
            {
                Hub.HarvestersInitialized.Fire();
                return;
            }
            
            List<Transform> spawnSpots = IngameManager.Instance.PlayField.HarvesterSpawnDots;
            PlayerData playerData = GenerateUserPlayerData();
            // The player takes a random spot without the occupancy check that bots go through.
            SetupMachine(playerData, spawnSpots[UnityEngine.Random.Range(0, spawnSpots.Count)]);

            RespawnAllBots();
            
            _initialSpawnDone = true;
            Hub.HarvestersInitialized.Fire();
        }

        private void OnPlayerRevive()
        {
            foreach (HarvesterMachine spawnedHarvester in _spawnedHarvesters)
            {
                if (!spawnedHarvester.IsDead)
                {
                    spawnedHarvester.Run();
                }
            }
            
            RespawnAllBots();
        }

        private void RespawnAllBots()
        {
            PlayField playField = IngameManager.Instance.PlayField;
            List<Transform> spawnSpots = playField.HarvesterSpawnDots;
            int requiredCount = playField.AICount;

            // Depends on SpawnMachine raising the manager's Spawned count; the loop runs until
            // that count reaches the play field's AICount.
            while (_aiManager.Spawned < requiredCount)
            {
                HarvesterMachine newAIPlayer = _aiManager.SpawnMachine();
                PlayerData playerData = GenerateBotData(newAIPlayer);
                playerData.Name = _playerNames.Roll;

                SetupMachine(playerData, SpawnSpotSelector(spawnSpots));
            }
        }

        private PlayerData GenerateUserPlayerData()
        {
            PlayerData playerData = GenerateGenericPlayer(_playerMachine);
            playerData.Name = GameData.PlayerName;
            // The player's skin is SkinSystem's current selection, while bots take a no-repeat
            // random skin.
            playerData.Skin = SkinSystem.CurrentSkin;

            return playerData;
        }

        private PlayerData GenerateBotData(HarvesterMachine machine)
        {
            PlayerData playerData = GenerateGenericPlayer(machine);
            playerData.Name = _playerNames.Roll;
            playerData.Skin = SkinSystem.GetRandomSkinNoRepeat;

            return playerData;
        }

        private PlayerData GenerateGenericPlayer(HarvesterMachine machine)
        {
            int entityIndex = NextEntityIndex;
            machine.PlayerIndex = entityIndex;

            var playerData = new PlayerData() 
            {
                Machine = machine
            };

            // Registers the data under its index and in AllPlayers, which GetPlayerName and
            // GetDataByIndex read.
            PlayerIndexLookup[entityIndex] = playerData;
            AllPlayers.Add(playerData);

            return playerData;
        }

        private PlayerData GetDataByIndex(int playerIndex)
        {
            // The indexer throws for an index not registered since the last reset.
            return PlayerIndexLookup[playerIndex];
        }

        private void SetupMachine(PlayerData data, Transform spawnSpot = null, bool reset = true)
        {
            HarvesterMachine machine = data.Machine;
            // The skin is applied before Reset, then the machine is placed and run; a respawned
            // bot keeps the skin it already had.
            machine.SetSkin(data.Skin);

            if (reset)
            {
                machine.Reset();
            }

            if (!_playerSubs.Contains(machine))
            {
                machine.OnPostExploded
                    .Subscribe(OnHarvesterPostExploded)
                    .AddTo(this);
                _playerSubs.Add(machine);
            }

            // spawnSpot may be null when every spot is occupied or the list is null.
            machine.SetSpawnPoint(spawnSpot);
            machine.Run();
            
            if (!_spawnedHarvesters.Contains(machine))
            {
                _spawnedHarvesters.Add(machine);
            }
            
            // Registered with the game manager on every setup, respawns included.
            GameManager.Instance.RegisterHarvester(machine);
        }

        private void OnHarvesterPostExploded(HarvesterMachine harvester)
        {
            // The player is not respawned here; revival goes through OnPlayerRevive.
            if (harvester.IsPlayer)
            {
                return;
            }

            RespawnAIPlayer(harvester);
        }

        private void StopAllMachines()
        {
            foreach (HarvesterMachine spawnedHarvester in _spawnedHarvesters)
            {
                spawnedHarvester.Stop();
            }
        }

        private void RespawnAIPlayer(HarvesterMachine aiPlayer)
        {
            PlayField playField = IngameManager.Instance.PlayField;
            // The bot keeps its PlayerData and index; only its name is rolled again.
            PlayerData playerData = GetDataByIndex(aiPlayer.PlayerIndex);
            playerData.Name = _playerNames.Roll;

            List<Transform> points = playField.HarvesterSpawnDots;

            SetupMachine(playerData, SpawnSpotSelector(points));
        }

        private Transform SpawnSpotSelector(List<Transform> points)
        {
            if (points == null)
            {
                return null;
            }

            _buffer.Clear();
            foreach (Transform pointTransform in points)
            {
                if (!CheckSpotOccupied(pointTransform))
                {
                    _buffer.Add(pointTransform);
                }
            }
            
            if (_buffer.Count <= 0)
            {
                return null;
            }
            
            _buffer.Sort(_sortByDistFromPlayer);
            return _buffer[0];
        }

        private bool CheckSpotOccupied(Transform spot)
        {
            foreach (HarvesterMachine machine in _spawnedHarvesters)
            {
                float sqrDist = (machine.Position - spot.position).sqrMagnitude;
                // Inclusive bound: a harvester exactly at the safe radius still occupies the spot.
                bool tooClose = sqrDist <= _sqrSafeSpawnRadius;

                if (tooClose)
                {
                    return true;
                }
            }

            return false;
        }
        
        public static string GetPlayerName(int playerIndex)
        {
            if (PlayerIndexLookup.TryGetValue(playerIndex, out PlayerData playerData))
            {
                return playerData.Name;
            }
            
            // A missing index logs an error and yields an empty name instead of throwing.
            Debug.LogError($"{nameof(HarvesterSpawner)}:: Player name for {playerIndex} is missing");
            return string.Empty;
        }
        
        public static string GetPlayerName(HarvesterMachine harvester) => GetPlayerName(harvester.PlayerIndex);
    }
}

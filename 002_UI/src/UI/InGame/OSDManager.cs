/*
 * Keeps one pooled on-screen plate per registered player and repositions every active plate in
 * each LateUpdate while a match runs. Players registered before any manager exists wait in a
 * static list that Init consumes. Players added while no match runs wait in a buffer that
 * LateUpdate flushes on the first running frame. Both paths end in AddPlayer. Plates come from a
 * queue prewarmed to m_TemplatesCount, are keyed by PlayerIndex while active, and go back to the
 * queue on removal. The static entry points forward to the single Instance.
 */
using System.Collections.Generic;
using Data;
using EditorExtensions.Attributes;
using GM;
using Harvesters;
using Pooling;
using UniRx;
using UnityEngine;

namespace UI.InGame
{
    /// <summary>
    /// Root class that handles on screen data.
    /// Keeps track of player position and progress
    /// </summary>
    public class OSDManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake and cleared in OnDestroy only by the object that holds it, so the static
        /// methods reach the most recently awakened manager.
        /// </summary>
        public static OSDManager Instance { get; private set; }
        #region Editor Interface
        [SerializeField] private int m_TemplatesCount = 5;
        [SerializeField] private PlayerOSDUI m_Prefab;
        [SerializeField] private RectTransform m_Root;
        [FoldOutStart("Components", 5)]
        [SerializeField] private Canvas _canvas;
        [SerializeField, Auto] private RectTransform _canvasTrm;
        [FoldOutEnd]
        [SerializeField] private Camera _camera;
        #endregion

        /// <summary>
        /// Keyed by PlayerIndex, so a second machine with the same index gets no plate and is
        /// logged as already registered.
        /// </summary>
        private readonly Dictionary<int, PlayerOSDUI> _activePlayers = new Dictionary<int,PlayerOSDUI>();
        private readonly Queue<PlayerOSDUI> _inactivePlayers = new Queue<PlayerOSDUI>();
        /// <summary>
        /// A set, so a player registered several times before the match starts is added only once.
        /// </summary>
        private readonly HashSet<HarvesterMachine> _nonRunningBuffer = new HashSet<HarvesterMachine>();
        /// <summary>
        /// Static, so registrations made before any manager has awoken survive until Init adds
        /// them.
        /// </summary>
        private static readonly List<HarvesterMachine> RegisteredPlayers = new List<HarvesterMachine>();
        private bool _initialized;
        private bool _matchRunning;

        #region Unity Events
        private void Awake()
        {
            Instance = this;
            // These match flags gate both plate creation and the per-frame updates.
            Hub.GameplayEntered.Subscribe(x =>
            {
                _matchRunning = true;
            }).AddTo(this);
            Hub.GameplayExited.Subscribe(x =>
            {
                _matchRunning = false;
            }).AddTo(this);
        }

        private void Start()
        {
            Init();
        }

        private void LateUpdate()
        {
            if (!_matchRunning)
            {
                return;
            }
            // Buffered players get their plates here, on the first LateUpdate after gameplay is
            // entered.
            PushPausedPlayers();
            foreach (KeyValuePair<int, PlayerOSDUI> kvp in _activePlayers)
            {
                kvp.Value.UpdateOSD(_camera,_canvasTrm);
            }
        }

        private void PushPausedPlayers()
        {
            if (_nonRunningBuffer.Count > 0)
            {
                foreach (HarvesterMachine harvesterMachine in _nonRunningBuffer)
                {
                    AddPlayer(harvesterMachine);
                }
                _nonRunningBuffer.Clear();
            }
        }

        private void OnDestroy()
        {
            // Keeps a destroyed manager that is no longer the Instance from clearing the current
            // manager's static state.
            if (Instance != this)
            {
                return;
            }
            Instance = null;
            // Pending registrations are dropped along with the manager.
            RegisteredPlayers.Clear();
        }

        #endregion

        #region Public Methods

        public void Init()
        {
            // Init is public and also runs from Start; the flag makes later calls do nothing.
            if (_initialized)
            {
                return;
            }
            _initialized = true;
            PrewarmTemplates();

            // Pending players go through AddPlayer, so if no match is running yet they move into
            // the non-running buffer.
            foreach (HarvesterMachine playerMachine in RegisteredPlayers)
            {
                AddPlayer(playerMachine);
            }
            RegisteredPlayers.Clear();
        }

        public static void PlayerLevelUp(HarvesterMachine player)
        {
            if (Instance != null)
            {
                // With no manager present, the level-up is dropped rather than fired.
                Hub.PlayerLevelUp.Fire(player);
            }
        }

        public static void RegisterPlayer(HarvesterMachine player)
        {
            if (player != null)
            {
                if (Instance != null)
                {
                    Instance.AddPlayer(player);
                }
                else if(!RegisteredPlayers.Contains(player))
                {
                    RegisteredPlayers.Add(player);
                }
            }
        }

        public static void UnregisterPlayer(HarvesterMachine player)
        {
            if (Instance != null)
            {
                Instance.RemovePlayer(player);
            }
            else
            {
                // Without a manager, this only removes a pending registration.
                RegisteredPlayers.Remove(player);
            }
        }

        public static void Clear()
        {
            if (Instance != null)
            {
                Instance.RemoveAll();
            }
        }

        #endregion
        
        #region Private Methods
        protected void PrewarmTemplates()
        {
            // Tops the queue up to m_TemplatesCount. When SpawnPlate calls it on an empty queue, a
            // whole new batch is created; with a count of 5, a sixth player causes five more
            // plates to be instantiated.
            while (_inactivePlayers.Count < m_TemplatesCount)
            {
                PlayerOSDUI panel = Instantiate(m_Prefab, m_Root);
                panel.SetActive(false);
                _inactivePlayers.Enqueue(panel);
            }
        }
        protected void AddPlayer(HarvesterMachine player)
        {
            // Outside a match the player is only buffered and gets no plate until LateUpdate
            // flushes the buffer.
            if (!_matchRunning)
            {
                _nonRunningBuffer.Add(player);
                return;
            }
            if (player != null && !_activePlayers.ContainsKey(player.PlayerIndex))
            {
                PlayerOSDUI ui = SpawnPlate();
                ui.SetActive(true);
                ui.SetData(player);
                ui.UpdateOSD(_camera,_canvasTrm);
                _activePlayers.Add(player.PlayerIndex, ui);
            }
            else
            {
                // Reached for a null player or a duplicate PlayerIndex; a null player logs
                // "Unknown player" with an empty second argument.
                Debug.LogErrorFormat("{0} player {1}",
                    player != null ? Spawners.HarvesterSpawner.GetPlayerName(player.PlayerIndex) : "Unknown",
                    player != null ? "already registered" : null);
            }
        }

        protected void RemovePlayer(HarvesterMachine player)
        {
            if (player == null)
            {
                return;
            }
            // Also drops any buffered entry, so a player removed before the match starts never
            // gets a plate later.
            _nonRunningBuffer.Remove(player);
            int id = player.PlayerIndex; 
            if (_activePlayers.ContainsKey(id))
            {
                PlayerOSDUI plate = _activePlayers[id];
                _activePlayers.Remove(id);
                DespawnPlate(plate);
            }
        }

        protected PlayerOSDUI SpawnPlate()
        {
            if (_inactivePlayers.Count <= 0)
            {
                PrewarmTemplates();
            }
            // Relies on m_TemplatesCount being positive; otherwise prewarming adds nothing and
            // Dequeue throws on the empty queue.
            return _inactivePlayers.Dequeue();
        }
        protected bool DespawnPlate(PlayerOSDUI plate)
        {
            _inactivePlayers.Enqueue(plate);
            plate.SetActive(false);
            // SetData(null) calls Reset on the plate, clearing its name, limits and progress
            // before reuse.
            plate.SetData(null);
            return true;
        }

        protected void RemoveAll()
        {
            foreach (KeyValuePair<int, PlayerOSDUI> kvp in _activePlayers)
            {
                DespawnPlate(kvp.Value);
            }
            _activePlayers.Clear();
            // Also empties the buffer, so players queued before the match get no plate afterwards.
            _nonRunningBuffer.Clear();
        }
        #endregion
    }
}

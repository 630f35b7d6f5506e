/*
 * Drives a harvester forward each frame, steers it away from obstacles and play-field bounds, and
 * tows a chain of truck trails that grows by one trail per full load of a gathered crop. Update
 * moves the body and records trail-anchor positions into a TruckChain; UpdateTrucks samples that
 * history to place the trails, and LateUpdate rewrites the steering course when a forward cast
 * hits something. OnTriggerEnter routes contacts to gathering, head-to-head resolution or trail
 * hits, and a death goes through SetDead, Explode and a countdown in OnSystemUpdate that ends in
 * PostExplode. Reset and Run reload the level thresholds and amount per truck from GameConfig, and
 * Revive moves the machine clear, rebuilds the chain and disables its collider for a timed window.
 */
using System;
using System.Collections.Generic;
using Audio;
using static BoundsManager;
using Core;
using Data;
using Data.Contracts;
using EditorExtensions.Attributes;
using GM;
using HarvestResources;
using Pooling;
using RuntimeConsts;
using SignalsFramework;
using Skins;
using Trucks;
using UI.InGame;
using UniRx;
using UnityEngine;
using UpdateSys;
using Visibility;
using Random = UnityEngine.Random;

namespace Harvesters
{
    [SelectionBase]
    public class HarvesterMachine : TruckPart, IVisibilityItem, IUpdatable
    {
        #region Serialized Data

        /// <summary>
        /// Units per second along forward; Run overwrites it with a random value between the config
        /// MinSpeed and MaxSpeed.
        /// </summary>
        [SerializeField] private float speed = 5f;
        /// <summary>
        /// SetHarvesterLevel clamps any new level to MaxLevel (4), even though the inspector range
        /// goes up to 10.
        /// </summary>
        [SerializeField, Range(1, 10)] private int harvLevel = 1;

        [SerializeField] private HarvesterExplosion m_ExplosionModel;

        [SerializeField] private GameObject truckTrailPrefab = null;

        [SerializeField] private HarvestParticles m_HarvestParticles;

        [SerializeField] private Collider m_Collider = null;
        [SerializeField] private LayerMask m_ObstacleMask;

        [SerializeField] private Steerer m_Steerer = null;

        /// <summary>
        /// Init is called in Start, so MinScanAngle is only meaningful from then on.
        /// </summary>
        [SerializeField] private ScanData m_ScanData = new ScanData();
        [SerializeField] private bool m_DrawGizmos = true;
        /// <summary>
        /// Written by CheckBounds on every SetPosition while running, and read back through
        /// IfHitBounds.
        /// </summary>
        [SerializeField] private bool m_HitBounds = false;
        

        /// <summary>
        /// Enabled by SetSpawnPoint and switched off again when Run starts the machine.
        /// </summary>
        [SerializeField] private GameObject m_SpawnCollider = null;
        /// <summary>
        /// Lets Revive succeed once; Reset clears it for the next match.
        /// </summary>
        [SerializeField] private bool m_WasRevived = false;
        [SerializeField] private bool m_IsPlayer = false;
        /// <summary>
        /// Only read in SetupHarvesterLevel, where it makes a revived player start at MaxLevel;
        /// Reset sets it back to false.
        /// </summary>
        [SerializeField] private bool m_StartBigger = false;

        /// <summary>
        /// Upper bound on the horizontal offset of leftover sheaves, since the random unit vector
        /// has its y part zeroed.
        /// </summary>
        [SerializeField] private float _leftOverSheafSpreadDistance = 5.55f;

        [SerializeField, FoldOutStart("Sounds"), RequireInput] private AudioEvent _engineSound;

        [SerializeField, RequireInput] private AudioObject _engineAO;
        [SerializeField, FoldOutEnd, RequireInput] private AudioObject _gatheringAO;

        [SerializeField, FoldOutStart("Truck Trail")]
        private float _firstTrailOffset;
        /// <summary>
        /// Subtracted from the length the truck chain is trimmed to in UpdateTrucks.
        /// </summary>
        [SerializeField] private float _extraTrailDiscardDistance;
        [SerializeField, FoldOutEnd]
        private LayerMask _wallMask;

        [SerializeField, FoldOutStart("Components"), FoldOutEnd, RootOnly]
        protected Rigidbody m_Rigidbody = null;

        #endregion

        #region Private Data properties

        private const string DeathReason_Enemy = "enemy";
        private const string DeathReason_Suicide = "suicide";

        /// <summary>
        /// Set once per death by SetDead, to one of the two reason constants above.
        /// </summary>
        private string _deathReason = string.Empty;

        //states
        private long _totalHarvested = 0;
        private Transform _lastEndConnection;
        private Vector3 _lastPosition;
        private bool _isDead = false;
        private Transform _spawnPoint;

        private PlantData _gatherType;
        private CloseWalls _wallsInfo;

        /// <summary>
        /// Built once in Awake and handed to the timer in Revive, so the collider comes back when
        /// invincibility ends.
        /// </summary>
        private Action<long> _onInvincibilityRanOut;

        /// <summary>
        /// New trails are appended, but SpawnTrail shifts crop types so index 0 always shows the
        /// newest crop; index 0 is also the trail placed nearest the machine.
        /// </summary>
        private readonly List<TruckTrail> _trails = new List<TruckTrail>();
        /// <summary>
        /// Per-crop remainder that has not yet filled a truck; Gather keeps each value below
        /// _amountPerTruck.
        /// </summary>
        private readonly Dictionary<PlantData, long> _gatheredCrops = new Dictionary<PlantData, long>();
        private MaterialPropertyBlock _colorBlock = null;
        /// <summary>
        /// Seconds left before PostExplode, counted down by OnSystemUpdate.
        /// </summary>
        private float _postExplodeDelay = 0;

        /// <summary>
        /// One-shot flag: Explode(bool) sets it, the Explode override reads it and then sets it
        /// back to true.
        /// </summary>
        private bool _explodeCarts = true;

        #endregion
        #region Properties

        public int PlayerIndex { get; set; }

        /// <summary>
        /// C# remainder keeps the sign, so a negative course yields a value between -360 and 0.
        /// </summary>
        public float CurrentDirection => m_Steerer.Course % 360;

        /// <summary>
        /// Takes the larger of the scan distance and the steerer's MaxTurnSpeed as the cast length
        /// in CheckBoundCollision.
        /// </summary>
        public float MaxScanDistance => Mathf.Max(m_ScanData.MaxScanDistance, m_Steerer.MaxTurnSpeed);

        public Color Color { get; private set; }
        public bool IsPlayer => m_IsPlayer;

        /// <summary>
        /// Always true for non-players; SetDead passes it as the explode-carts flag, so bots always
        /// lose their carts while a player keeps them on a first death.
        /// </summary>
        public bool WasRevivedPreviously => !IsPlayer || m_WasRevived;
        public int TrailLength => _trails?.Count ?? 0;

        /// <summary>
        /// Distance from the machine's pivot to the skin's trail anchor, used with TruckLength to
        /// size the revive move.
        /// </summary>
        public float HarvesterLength =>
            Vector3.Distance(_skinObject.TrailAnchor.position, _transform.position);

        private GameConfig Config => GameConfig.Instance;
        public Vector3 Forward => _transform.forward;


        public CloseWalls NearWalls => _wallsInfo;

        /// <summary>
        /// Config cost converted to a gathered percentage and rounded to one decimal place before
        /// it is compared with level thresholds.
        /// </summary>
        public double HarvestedAmount =>
            Math.Round(ResourcesSystem.CostToGatheredPercentage(_totalHarvested), 1);

        public float NextGoal { get; private set; }
        public float PrevGoal { get; private set; }
        public int HarvesterLevel => harvLevel;

        /// <summary>
        /// Is MatchRunning
        /// </summary>
        bool _isRunning = false;
        /// <summary>
        /// False once dead even while the match flag is still set, which stops turning and bounds
        /// clamping.
        /// </summary>
        public bool IsRunning => _isRunning && !_isDead;
        public float Speed => speed;
        public int MaxLevel { get => 4; }

        #endregion

        public float TruckLength
        {
            get
            {
                // Length of the first trail only, or 0 with no trails.
                return _trails.Count > 0 ? _trails[0].TruckLength : 0;
            }
        }

        public float InvincibilityDuration => _reviveInvincibilityDuration;

        public string DeathReason => _deathReason;

        public readonly Signal<HarvesterMachine> OnDeath = new Signal<HarvesterMachine>();
        public readonly Signal<HarvesterMachine> OnPostExploded = new Signal<HarvesterMachine>();

        public readonly Signal<HarvestResource> ResourceGathered = new Signal<HarvestResource>();
        public readonly Signal InvincibilityStarted = new Signal();

        public int TotalKills { get; set; }
        public bool IsDead => _isDead;

        #region Unity Events

        protected override void Awake()
        {
            base.Awake();

            // Any machine still running stops on game over; the subscription is disposed with this
            // component.
            Hub.GameOver.Subscribe(x =>
            {
                Stop();
            }
            ).AddTo(this);

            _colorBlock = new MaterialPropertyBlock();
            // Reused by every Revive timer; it only re-enables the body collider.
            _onInvincibilityRanOut = x =>
            {
                m_Collider.enabled = true;
            };

            _trails.Clear();
            _isRunning = false;
            // CanMove is a base-class property; OnCanMoveChanged forwards it to every trail.
            CanMove = true;
        }

        protected void OnEnable()
        {
            this.AddToVisibilitySystem();
        }

        protected void OnDisable()
        {
            this.RemoveFromVisibilitySystem();
            // Also cancels a pending post-explode countdown, so PostExplode never fires for a
            // machine disabled mid-death.
            UpdateSystem.StopUpdate(this);
        }

        // Start is called before the first frame update
        protected override void Start()
        {
            base.Start();

            m_ExplosionModel.InitState();

            // Starts the MinScanAngle calculation and its change watchers.
            m_ScanData.Init(this);
        }

        private void Update()
        {
            // Needs both the global match flag and this machine being running and alive.
            if (!GameManager.MatchRunning)
                return;

            if (!_isRunning || _isDead)
                return;

            // Only the player's machine plays engine audio, and only when the audio object reports
            // itself available.
            if (IsPlayer && _engineAO.IsAvailable)
            {
                _engineAO.SetupAndPlay(_engineSound);
            }

            var deltaTime = Time.deltaTime;
            // For example, speed 5 and a 0.02 s frame move the target 0.1 units along forward.
            Vector3 targetPos = Position + speed * deltaTime * _transform.forward;

            // SetPosition refreshes the near-wall info and may clamp the target back inside the
            // play field.
            SetPosition(targetPos);

            UpdateTrucks();

            // The course is updated after moving, and the scan root is then rotated by the negated
            // course.
            m_Steerer.UpdateCourse();
            m_ScanData.SetRotation(-m_Steerer.Course);

            this.UpdateVisibilityPosition();
        }

        /// <summary>
        /// Records the anchor every frame even with no trails, so a history already exists when the
        /// first truck spawns.
        /// </summary>
        private void UpdateTrucks()
        {
            _truckChain.AddNextPoint(_skinObject.TrailAnchor.position);
            if (_trails.Count <= 0)
                return;

            TruckTrail firstTrail = _trails[0];

            //calculate the truck lengths
            _truckLengths.Clear();
            // With offset 1 and three trails of length 2, the list becomes [1, 2, 2, 2, 2, 2]; the
            // same list also sets the trim length below.
            _truckLengths.Add(_firstTrailOffset);
            foreach (var chain in _trails)
            {
                _truckLengths.Add(chain.TruckLength);
            }

            float lastTrailLength = _trails[0].TruckLength;
            _truckLengths.Add(lastTrailLength);
            _truckLengths.Add(lastTrailLength);

            _truckChain.GetTruckPositions(_truckLengths, _chainPoints);
            if (_chainPoints.Count <= 0)
                return;

            //move the first trail
            Vector3 nextPos = _chainPoints[0];

            // Uses chain point 2, or the last point when fewer exist, and aims the first trail
            // from there toward the machine.
            int posIndex = Mathf.Min(2, _chainPoints.Count - 1);
            Vector3 chainForward = _chainPoints[posIndex];

            Vector3 dir = Position - chainForward;

            firstTrail.SetPos(nextPos);
            firstTrail.SetForward(dir);
            TruckTrail lastTrail = firstTrail;

            int lastIndex = 1;
            // Each middle trail sits on point i and faces from point i+1 toward it; the loop stops
            // early when there are no more point pairs, and lastIndex counts trails placed so far.
            for (int i = 1; i < _trails.Count && i < _chainPoints.Count - 1; i++)
            {
                nextPos = _chainPoints[i];
                Vector3 prevPos = _chainPoints[i + 1];

                dir = nextPos - prevPos;
                TruckTrail trail = _trails[i];
                lastTrail = trail;

                trail.SetPos(nextPos);
                trail.SetForward(dir);
                lastIndex++;
            }

            //set rotation for last trail coming in
            if (lastIndex < _trails.Count && lastIndex < _chainPoints.Count)
            {
                TruckTrail trail = _trails[lastIndex];
                lastTrail = trail;

                Vector3 exitPos = _chainPoints[lastIndex];
                Vector3 prevPos = _chainPoints[lastIndex - 1];

                Vector3 entryDir = (exitPos - prevPos).normalized;
                Vector3 rotateTarget = exitPos + entryDir * _trailEndPredictionDist;

                dir = _useReviveForwardForChain ? _lastReviveDirection : (exitPos - rotateTarget);

                trail.SetPos(exitPos);
                trail.SetForward(dir);

                lastIndex++;
            }

            //set rotation for last trail going out
            Vector3 lastStartPos = _truckChain.Points[0];
            Vector3 lastEndPos = lastTrail.Position;
            Vector3 lastTrailResetDir = _useReviveForwardForChain ? _lastReviveDirection : lastEndPos - lastStartPos;

            for (int i = lastIndex; i < _trails.Count; i++)
            {
                TruckTrail trail = _trails[i];

                trail.SetPos(lastStartPos);
                trail.SetForward(lastTrailResetDir);
            }

            // The revive heading override stays on until every trail has received its own chain
            // point.
            if (lastIndex >= _trails.Count)
            {
                _useReviveForwardForChain = false;
            }

            // With extra 3.5, discard 0 and the list above, the chain is trimmed to 3.5 + 11 =
            // 14.5 units.
            float length = _extraTrailLength - _extraTrailDiscardDistance;
            foreach (float l in _truckLengths)
            {
                length += l;
            }
            _truckChain.TrimToLength(length);
        }

        private void LateUpdate()
        {
            // Runs after movement; the return value is ignored, and only the course rewrite
            // matters here.
            WillHitBounds();
        }

        #endregion
		
		/// <summary>
        /// Runs the harvester
        /// </summary>
        public void Run()
        {
            // A second call while running does nothing, so Revive must set _isDead back to false
            // before calling Run.
            if (_isRunning)
                return;

            // Stops any post-explode countdown and restores the explosion model before the machine
            // is shown.
            ResetToInitialState();
            
            _isRunning = true;
            OSDManager.RegisterPlayer(this);
            
            SetupHarvesterLevel();
            
            SetActive(true);

            var controlSettings = GameConfig.Instance.Controls;
            // A new random speed is picked on every Run, revives included.
            speed = Random.Range(controlSettings.MinSpeed, controlSettings.MaxSpeed);
            
            m_Steerer.Run();

            _trails.ForEach(x => x.CanMove = true);
            // The spawn collider is turned off and the body collider on; Revive turns the body
            // collider off again right after.
            m_SpawnCollider.SetActive(false);
            m_Collider.enabled = true;
            Hub.HarvesterSpawned.Fire(this);
            
            //add the object to bot system
            HarvesterObjSystem.AddObject(this);
        }

        /// <summary>
        /// Reloads the level thresholds and amount per truck from the config, which Gather and
        /// level checks rely on.
        /// </summary>
        private void ResetToInitialState()
        {
            UpdateSystem.StopUpdate(this);
            _levelThresholds = Config.Harvest.LevelThresholds;
            _amountPerTruck = Config.Harvest.AmountPerTruck;
            
            m_ExplosionModel.Hide();
            m_ExplosionModel.Restore();
        }

        public void Stop()
        {
            if (!_isRunning)
                return;
            
            // Trails are frozen here but not removed; DropTrail or ExplodeCarts do that.
            _isRunning = false;
            _trails.ForEach(x => x.CanMove = false);
            OSDManager.UnregisterPlayer(this);
            
            StopCurrentReel();
            _engineAO.Stop();
            _gatheringAO.Stop();
            
            //remove the object from bot system
            HarvesterObjSystem.RemoveObject(this);
        }

        public bool IfHitBounds()
        {
            return m_HitBounds;
        }

        /// <summary>
        /// Works on a copy of the course and writes it back to the steerer only when the forward
        /// cast hits an obstacle.
        /// </summary>
        public bool WillHitBounds()
        {
            float curDir = m_Steerer.Course;
            if (CheckBoundCollision(ref curDir))
            {
                m_Steerer.SetCourse(curDir);
                return true;
            }

            return false;
        }

        public void SetSkin(SkinData skinData)
        {
            // The old skin is decommissioned before a pooled one is attached, so only one skin is
            // ever parented here.
            if (_skinObject != null)
            {
                _skinObject.Decommission();
            }

            _skinObject = skinData.Prefab.Pool<SkinObject>();
            _skinObject.AttachTo(_transform);
            _skinObject.StartEngine();
            SetColor(skinData);
            SetWheels(skinData.HasWheels);
        }

        
        /// <summary>
        /// Sets the harvester machine color
        /// </summary>
        protected void SetColor(SkinData skinData)
        {
            Color = skinData.Color;
            // The same property block is later handed to every new trail, so trails share the skin
            // colour.
            _colorBlock.SetColor(ShaderConst.Color, Color);

            m_ExplosionModel.SetParticleGradient(skinData.DestructionParticlesGradient);
        }

        private void SetWheels(bool hasWheels)
        {
            m_ExplosionModel.SetParticleWheels(hasWheels);
        }

        /// <summary>
        /// Alpha goes into the shared block and is applied to the skin and each current trail.
        /// </summary>
        public void SetAlpha(float alpha)
        {
            _colorBlock.SetFloat(ShaderConst.Alpha, alpha);
            _skinObject.SetAlpha(_colorBlock, alpha);
            foreach (TruckTrail trail in _trails)
            {
                trail.SetAlpha(_colorBlock, alpha);
            }
        }

        /// <summary>
        /// Turns to the direction in a set rotation speed
        /// </summary>
        public void TurnTo(float newDirection)
        {
            // Turn requests are ignored unless running and alive.
            if (!IsRunning)
                return;

            m_Steerer.SetCourse(newDirection);
        }

        public void TurnTo(Vector3 direction)
        {
            if (!IsRunning)
                return;

            m_Steerer.SetTargetDirection(direction);
        }

        /// <summary>
        /// Restores fresh match state: config values, trails, level, crop tallies, revive flags,
        /// kills and the truck chain.
        /// </summary>
        public void Reset()
        {
            var harvestConfig = Config.Harvest;
            _levelThresholds = harvestConfig.LevelThresholds;
            _amountPerTruck = harvestConfig.AmountPerTruck;
                
            SetActive(true);
            // Must be cleared before SetHarvesterLevel, which does nothing while dead.
            _isDead = false;

            m_Rigidbody.useGravity = false;
            m_Rigidbody.velocity = Vector3.zero;

            DropTrail();

            // Reset progress
            SetHarvesterLevel(1, true);
            _spawnPoint = null;

            ClearGatheredCrops();

            m_WasRevived = false;
            m_StartBigger = false;

            TotalKills = 0;

            _truckChain.Clear();
        }

        public void SetSpawnPoint(Transform newSpot)
        {
            // The spawn collider stays on until Run, and the machine is moved onto the new point
            // right away.
            m_SpawnCollider.SetActive(true);
            _spawnPoint = newSpot;
            PlaceOnSpawnPoint();
        }

        /// <summary>
        /// Sets the level of the harvester machine
        /// </summary>
        public void SetHarvesterLevel(int newLevel, bool bForce = false)
        {
            // Level changes are ignored while dead.
            if (_isDead)
                return;

            // For example, a request for level 6 becomes 4.
            newLevel = newLevel < MaxLevel ? newLevel : MaxLevel;

            // Levels only go up unless forced; a forced call may lower them and skips the OSD
            // level-up event.
            if (newLevel > harvLevel || bForce)
            {
                //increase the harvester level
                harvLevel = newLevel;
                NextGoal = GetNextGoal();
                PrevGoal = GetPrevGoal();

                //Look
                SetReel(harvLevel, bForce);

                if (!bForce)
                {
                    OSDManager.PlayerLevelUp(this);
                }
            }
        }

        public void Explode(bool withCarts = true)
        {
            // Stores the carts choice for the override below, which then uses the config's force
            // range.
            _explodeCarts = withCarts;
            var settings = GameConfig.Instance.DeathSettings;
            Explode(settings.MinCartExplosionForce, settings.MaxCartExplosionForce);
        }

        public override void Explode(float minForce, float maxForce, long dropValue = 0)
        {
            base.Explode(minForce, maxForce, dropValue);
            SetActive(false);

            m_ExplosionModel.Show();

            //explode the model
            m_ExplosionModel.Explode();

            // Hides the reel as well as stopping it.
            StopCurrentReel(true);

            if (_explodeCarts)
                ExplodeCarts();

            // Puts the flag back so a direct Explode(min, max) call explodes carts by default.
            _explodeCarts = true;

            Hub.HarvesterExploded.Fire(this);
            // Registers with the update system so OnSystemUpdate counts DeathTime down to
            // PostExplode.
            _postExplodeDelay = GameConfig.Instance.DeathSettings.DeathTime;
            UpdateSystem.StartUpdate(this);
        }

        public void OnSystemUpdate(float deltaTime)
        {
            // With DeathTime 2 and 0.5 s ticks, PostExplode runs on the fourth tick, and updates
            // stop right after.
            _postExplodeDelay -= deltaTime;
            if (_postExplodeDelay <= 0)
            {
                PostExplode();
                UpdateSystem.StopUpdate(this);
            }
        }

        public void ExplodeCarts()
        {
            // Partial loads become sheaves even when there are no trails to explode.
            SpawnLeftOverResources();

            if (_trails.Count <= 0)
                return;

            var explosionSettings = GameConfig.Instance.DeathSettings;
            foreach (TruckTrail chain in _trails)
            {
                // Each trail explodes with a drop value of one full truck load, then all are
                // decommissioned and the list cleared.
                chain.Explode(explosionSettings.MinCartExplosionForce, explosionSettings.MaxCartExplosionForce, _amountPerTruck);
            }

            DropTrail();
        }

        private void SpawnLeftOverResources()
        {
            // Handle as leftOver a truck for each gathered crop (so crops that did not complete a full truck)
            Vector3 center = _transform.position;
            Quaternion centerRot = _transform.rotation;
            foreach (var tuple in _gatheredCrops)
            {
                PlantData crop = tuple.Key;
                long cost = tuple.Value;

                // Make sure this crop did not complete a truck
                while (cost >= _amountPerTruck)
                {
                    cost -= _amountPerTruck;
                }
                
                // Check for leftOver
                if (cost <= 0)
                {
                    continue;
                }

                // Spawn sheaf for this crop
                Sheaf spawnedSheaf = SheafManager.Instance.SpawnSheaf(crop);
                // The y part of the random unit vector is zeroed, so the sheaf lands on the ground
                // plane within the spread distance.
                Vector3 randOffset = Random.onUnitSphere * _leftOverSheafSpreadDistance;
                randOffset.y = 0;
                Vector3 pos = center + randOffset;
                // Random yaw between -360 and 360 degrees on top of the machine's own rotation.
                Quaternion rot = centerRot * Quaternion.Euler(0, Random.Range(-360f, 360f), 0);
                spawnedSheaf.Initialize(pos, rot, cost);
            }
        }

        public override void PostExplode()
        {
            base.PostExplode();
            // Only the skin is hidden; the trails are left to ExplodeCarts or Revive.
            SetActive(false);
            HideExplosionModel();
            OnPostExploded.Fire(this);
        }

        public override void SetActive(bool bActive)
        {
            // Toggles only the skin, not the trails or this GameObject.
            _skinObject.SetActive(bActive);
        }

        private void SpawnTrail(PlantData type)
        {
            if (_isDead)
                return;

            TruckTrail chain = truckTrailPrefab.Pool<TruckTrail>();

            chain.SetHarvestType(type);

            chain.SetColor(_colorBlock);
            chain.SetAlpha(_colorBlock, 1);

            chain.CanMove = true;
            chain.SetHarvester(this);

            _trails.Add(chain);

            // Shifts crop types one slot back so the new crop is shown at index 0; types [A, B]
            // plus a new C end up as [C, A, B].
            for (int i = _trails.Count - 1; i >= 1; i--)
            {
                _trails[i].SetHarvestType(_trails[i - 1].CropType);
            }

            _trails[0].SetHarvestType(type);
            OnTrailSpawned();
        }

        protected virtual void OnTrailSpawned()
        {
            // Punches at most the first five trails, leaving out the newest, with delays of 0,
            // 0.1, 0.2 and so on; with one trail only the scale animation runs.
            float delay = 0f;
            float delayPerTrail = 0.1f;
            int maxTrails = 5;

            for (int i = 0; i < maxTrails && i < _trails.Count - 1; i++)
            {
                _trails[i].DoPunchAnimation(delay);
                delay += delayPerTrail;
            }

            _trails[_trails.Count - 1].DoScaleAnim();
        }

        private void OnTriggerEnter(Collider other)
        {
            if (_isDead)
                return;

            // Checked in this order, so an object carrying a resource is always gathered, even if
            // it also has another of these components.
            if (other.TryGetComponent(out HarvestResource harvest))
            {
                Gather(harvest);
            }
            else if (other.TryGetComponent(out HarvesterMachine harvester))
            {
                CheckWhoWillDie(harvester);
            }
            else if (other.TryGetComponent(out TruckTrail trail))
            {
                PerformTrailCollision(trail);
            }
        }

        private void PerformTrailCollision(TruckTrail trail)
        {
            // Contacts with this machine's own first two trails are ignored, since they sit right
            // behind the body.
            if (TestIfCollidedWithSelf(trail.Transform))
                return;

            // Deeper own trails count as suicide, while another machine's trail kills and credits
            // its owner.
            bool isSelfCollision = _trails.Contains(trail);
            SetDead(isSelfCollision ? DeathReason_Suicide : DeathReason_Enemy);

            if (!isSelfCollision)
            {
                var harvester = trail.Harvester;
                if (harvester != null)
                    harvester.TotalKills++;
            }
        }

        private void CheckWhoWillDie(HarvesterMachine other)
        {
            if (other._isDead)
                return;

            Vector3 fwd1 = Forward;
            Vector3 fwd2 = other.Forward;
            float angle = Vector3.Angle(fwd1, fwd2);

            //If the harvesters are heading in opposite directions
            if (angle > 135 && angle <= 180)
            {
                //PLayer always wins
                if (IsPlayer)
                {
                    return;
                }
                
                SetDead(DeathReason_Enemy);
                other.TotalKills++;
                return;
            }

            // A player kills the other when the headings are nearly perpendicular (|dot| at most
            // 0.35, about 70 to 110 degrees) or nearly parallel (|dot| at least 0.9, within about
            // 26 degrees).
            if (IsPlayer)
            {
                float dot = Vector3.Dot(fwd1, fwd2);
                dot = Mathf.Abs(dot);

                if (dot <= 0.35f || dot >= 0.9f)
                {
                    other.SetDead(DeathReason_Enemy);
                    TotalKills++;
                    return;
                }
            }

            // Otherwise this machine dies when the other lies ahead of it, meaning it drove into
            // the other.
            Vector3 dir2 = other.Position - Position;

            if (Vector3.Dot(fwd1, dir2) > 0)
            {
                SetDead(DeathReason_Enemy);
                other.TotalKills++;
            }

        }

        protected bool TestIfCollidedWithSelf(Transform colliderTrm)
        {
            // Checks only trails 0 and 1.
            for (int i = 0; i < 2 && i < _trails.Count; i++)
            {
                if (_trails[i].Transform == colliderTrm)
                {
                    return true;
                }
            }

            return false;
        }

        protected override void OnCanMoveChanged(bool bCan)
        {
            base.OnCanMoveChanged(bCan);
            foreach (TruckTrail chain in _trails)
            {
                chain.CanMove = bCan;
            }
        }

        protected void SetReel(int forLevel, bool force)
        {
            _skinObject.SetReel(forLevel, force);
        }

        protected void StopCurrentReel(bool bHide = false)
        {
            _skinObject.StopCurrentReel(bHide);
        }

        public void CheatDeath()
        {
            SetDead(DeathReason_Enemy);
        }

        #region Death Related

        protected void SetDead(string deathReason)
        {
            // Guards against a second death, which would explode twice and award extra kills.
            if (_isDead)
                return;

            _deathReason = deathReason;
            _isDead = true;
            // The collider goes off before exploding so no more triggers arrive during death.
            m_Collider.enabled = false;

            // Carts explode unless this is a player's first death, so the trails survive for a
            // possible revive.
            Explode(WasRevivedPreviously);

            Stop();
        }

        public void Revive()
        {
            // Works only once per Reset and only while dead.
            if (!_isDead || m_WasRevived)
                return;

            _truckChain.Clear();
            // Cancels the post-explode countdown so PostExplode cannot hide the revived machine.
            UpdateSystem.StopUpdate(this);

            HideExplosionModel();
            HideTrail();

            // The order matters: move first, seed the chain with the new anchor, then place trails
            // while the machine is still marked dead.
            RepositionAfterRevive();
            InsertReviveChainPoints();
            UpdateTrucks();

            _isDead = false;
            m_WasRevived = true;

            SetActive(true);
            EnableTrail();

            Run();
            // Run turned the collider on, so it is switched off here until the invincibility timer
            // fires.
            m_Collider.enabled = false;
            Observable.Timer(System.TimeSpan.FromSeconds(_reviveInvincibilityDuration)).Subscribe(_onInvincibilityRanOut).AddTo(this);

            InvincibilityStarted.Fire();

            // Pushes the moved transforms to the physics scene before the next simulation step.
            Physics.SyncTransforms();
        }

        private void RepositionAfterRevive()
        {
            // Casts backward from one unit above the body; if a wall is within range, the machine
            // moves forward instead.
            Vector3 dir = -transform.forward;
            bool rayTest = Physics.Raycast(Position + Vector3.up, dir, out _, _reviveRayTestDist, _wallMask);
            if (rayTest)
                dir = -dir;

            // For example, a body of 2 and a first truck of 3 move the machine 5 units.
            float fullLength = HarvesterLength + TruckLength;
            Position += dir * fullLength;

            // Turns 180 degrees when moving backward, so it faces its travel direction; after a
            // forward move the course is kept.
            m_Steerer.SetCourse(CurrentDirection + (rayTest ? 0 : 180), bForce: true);

            _useReviveForwardForChain = true;
            _lastReviveDirection = dir;
        }

        private void InsertReviveChainPoints()
        {
            Vector3 anchorPos = _skinObject.TrailAnchor.position;
            _truckChain.AddNextPoint(anchorPos);
            // Two points 0.1 apart give the chain a direction matching the revive move.
            _truckChain.AddNextPoint(anchorPos - _lastReviveDirection * 0.1f);
        }

        protected void DropTrail()
        {
            // Each trail is decommissioned before the list is cleared, so none stays attached.
            if (_trails == null)
                return;

            foreach (TruckTrail trail in _trails)
            {
                trail.Decommission();
            }

            _trails.Clear();
        }

        protected void HideTrail()
        {
            // Trails are only deactivated, so EnableTrail can show them again after a revive.
            _trails.ForEach(x => x.SetActive(false));
        }

        protected void HideExplosionModel()
        {
            m_ExplosionModel.Hide();
            m_ExplosionModel.Restore();
        }

        protected void EnableTrail()
        {
            foreach (TruckTrail trail in _trails)
            {
                trail.SetActive(true);
            }
        }

        #endregion

        #region Position and Movement

        protected void PlaceOnSpawnPoint()
        {
            if (_spawnPoint != null)
            {
                Vector3 pos = _spawnPoint.position;
                var rot = _spawnPoint.rotation;
                SetPosition(pos);
                _transform.rotation = rot;
                // The steerer is forced onto the spawn yaw so it does not turn toward an old
                // course.
                m_Steerer.SetCourse(rot.eulerAngles.y, bForce: true);
            }
            else
            {
                // Without a spawn point the machine goes to the world origin with no rotation.
                SetPosition(Vector3.zero);
                _transform.rotation = Quaternion.identity;
            }
        }

        protected void SetPosition(Vector3 newPos)
        {
            // Wall info is refreshed at the unclamped target, before CheckBounds adjusts it.
            IngameManager.Instance.PlayField.CheckWalls(ref _wallsInfo, newPos, _transform.forward, m_ScanData.WallsScanRadius);
            CheckBounds(ref newPos);
            Position = newPos;
        }

        protected void CheckBounds(ref Vector3 targetPos)
        {
            // When not running, no clamping happens and m_HitBounds keeps its last value.
            if (!IsRunning)
                return;

            // Outside the play field with the body radius taken into account, the target is
            // replaced by the point the play field returns.
            if (!IngameManager.Instance.PlayField.CheckPointInBounds(targetPos, m_ScanData.BodyRadius, out Vector3 nextPos))
            {
                m_HitBounds = true;
                targetPos = nextPos;
                return;
            }

            m_HitBounds = false;
        }

        #endregion

        #region Gather

        /// <summary>
        /// Gathers a resource and spawns a truck for each full load of its crop
        /// </summary>
        /// <param name="resource"></param>
        protected void Gather(HarvestResource resource)
        {
            PlantData crop = resource.PlantData;
            Vector3 pos = resource.Position;

            // A crop not seen before starts from 0.
            _gatheredCrops.TryGetValue(crop, out long currentCost);
            long newCost = currentCost;
            bool fromSheaf = resource.IsSheaf;
            long resValue = resource.PlantCost;
            m_HarvestParticles.OnHarvest(crop, pos, fromSheaf);
            newCost += resValue;
            _totalHarvested += resValue;

            // With 100 per truck, a stored 80 plus a value of 150 gives 230: two trucks spawn, 30
            // is kept, and both gather signals fire once per truck.
            while (newCost >= _amountPerTruck)
            {
                newCost -= _amountPerTruck;
                SpawnTrail(crop);
                Hub.ResourceGathered.Fire(this, resource);
                ResourceGathered.Fire(resource);
            }

            _gatheredCrops[crop] = newCost;
            // Runs after the tally update, so the level check sees the new total.
            CheckLevelUp();

            // Player gather audio is for field crops only, while sheaves fire a pickup event
            // instead.
            if (!fromSheaf)
            {
                if (IsPlayer && _gatheringAO.IsAvailable)
                {
                    _gatheringAO.SetupAndPlay(crop.GatherSound);
                    _gatheringAO.AddPitchModifier(SoundSystem.GetPitchAdjustmentFor(crop));
                }
            }
            else
            {
                Hub.SheafCollected.Fire(this, resource.Position);
            }
            // The resource is decommissioned last, after every signal has read it.
            resource.Decommission();
        }

        protected void ClearGatheredCrops()
        {
            _gatheredCrops?.Clear();
            _totalHarvested = 0;
        }

        /// <summary>
        /// Checks if we can level up
        /// </summary>
        protected void CheckLevelUp()
        {
            // Levels come from the count of thresholds reached; with [10, 30, 60] and 35 gathered
            // this gives level 2.
            double totalGathered = HarvestedAmount;
            if (totalGathered <= 0)
            {
                return;
            }

            int startLevel = 0;
            foreach (float threshold in _levelThresholds)
            {
                if (totalGathered >= threshold)
                    startLevel++;
            }

            // A count below the current level has no effect, since SetHarvesterLevel only raises
            // unless forced.
            SetHarvesterLevel(startLevel);
        }

        protected float GetNextGoal()
        {
            // Uses the current level as an index into the thresholds, clamped to the list: level 1
            // returns the second threshold.
            int level = Mathf.Clamp(HarvesterLevel, 0, _levelThresholds.Count - 1);
            return _levelThresholds[level];
        }

        protected float GetPrevGoal()
        {
            // Returns the threshold one index below the next goal, clamped at 0.
            int level = Mathf.Clamp(HarvesterLevel - 1, 0, _levelThresholds.Count - 1);
            return _levelThresholds[level];
        }
        #endregion

        #region Boundaries

        private bool CheckBoundCollision(ref float direction)
        {
            if (!IsRunning)
                return false;

            // Normalizes the course into [0, 360), e.g. -30 becomes 330.
            while (direction < 0.0f)
                direction += 360.0f;
            direction %= 360.0f;
            float prevDirection = direction;

            // Only a forward hit triggers a turn; the side casts just pick which way.
            var testResult = CastLine(Position, _transform.forward, MaxScanDistance);
            if (testResult.HasValue)
            {
                Vector3 right = _transform.right;
                // Signed angle of the hit normal around the up axis, used to pick the turn side
                // and the snap direction.
                float normalAngle = Vector3.SignedAngle(_transform.forward, testResult.Value.normal, _transform.up);

                var leftResult = CastLine(Position, -right, MaxScanDistance);
                var rightResult = CastLine(Position, right, MaxScanDistance);

                //Look for free space
                direction += (rightResult.HasValue || (normalAngle < 0 && !leftResult.HasValue) ? -90 : 90); //adjust the direction if the normal doesn't look for free space

                while (direction < 0.0f)
                    direction += 360.0f;

                //Pick the shortest way round
                int rounded = Mathf.RoundToInt(direction % 360);
                // Snaps to a multiple of 90 degrees, rounding up when the normal is negative and
                // down otherwise: 200 becomes 270 or 180.
                int snapped = rounded % 90 == 0 ? rounded : (normalAngle < 0
                    ? 90 - (rounded % 90) + rounded
                    : rounded - (rounded % 90));
                // A snap within MinScanAngle of the old course is pushed 90 degrees further: old
                // 178 and snapped 180 become 90.
                if (Mathf.Abs(snapped - prevDirection) < m_ScanData.MinScanAngle)
                    snapped += -90 * Mathf.RoundToInt(Mathf.Sign(snapped - prevDirection));

                direction = snapped;
            }

            // Returns true whenever the forward cast hit something, whether or not the final
            // course differs.
            return testResult.HasValue;
        }

        protected RaycastHit? CastLine(Vector3 origin, Vector3 direction, float distance = -1f)
        {
            RaycastHit? result = default;
            // A positive distance casts a finite segment; zero or negative casts an unbounded ray.
            if (distance > 0)
            {
                if (Physics.Linecast(origin, origin + direction * distance, out RaycastHit info, m_ObstacleMask))
                {
                    result = info;
                }
            }
            else
            {
                if (Physics.Raycast(origin, direction, out RaycastHit info, Mathf.Infinity, m_ObstacleMask))
                {
                    result = info;
                }
            }

            return result;
        }
        #endregion

        #region Harvester Level

        protected void SetupHarvesterLevel()
        {
            // Only a player that was already revived keeps its level, or jumps to MaxLevel when
            // m_StartBigger is set; every other case starts at level 1.
            if (IsPlayer && WasRevivedPreviously)
            {
                SetHarvesterLevel(m_StartBigger ? MaxLevel : harvLevel, true);
            }
            else
            {
                SetHarvesterLevel(1, true);
            }
        }

        #endregion

        public void Toggle(bool state)
        {
            // Toggles the whole GameObject, which fires OnEnable or OnDisable and their visibility
            // registration.
            _gameObject.SetActive(state);
        }

        [SerializeField, FoldOutStart("Invincibility"),FoldOutEnd, Tooltip("In seconds")]
        private float _reviveInvincibilityDuration = 2;
        /// <summary>
        /// Scales the heading vector of the trail placed past the middle run in UpdateTrucks.
        /// </summary>
        [SerializeField] private float _trailEndPredictionDist = 4.5f;
        [SerializeField] private float _extraTrailLength = 3.5f;
        /// <summary>
        /// Length of the backward wall check in RepositionAfterRevive.
        /// </summary>
        [SerializeField] private float _reviveRayTestDist = 5f;

        /// <summary>
        /// History of trail-anchor positions that UpdateTrucks samples and trims each frame.
        /// </summary>
        private readonly Trucks.TruckChain _truckChain = new Trucks.TruckChain();
        private readonly List<float> _truckLengths = new List<float>();
        /// <summary>
        /// Loaded from GameConfig in Reset and Run, and indexed by level in the goal getters.
        /// </summary>
        private List<float> _levelThresholds;
        private readonly List<Vector3> _chainPoints = new List<Vector3>();
        /// <summary>
        /// Cost per truck load, loaded with the thresholds; Gather and leftover spawning both
        /// divide tallies by it.
        /// </summary>
        private long _amountPerTruck;
        private SkinObject _skinObject;
        private bool _useReviveForwardForChain;
        private Vector3 _lastReviveDirection;

        public float VisibilityRadius => 3f;
        public int VisibilityIndex { get; set; }

        /// <summary>
        /// Holds the scan transforms and radii; MinScanAngle is atan(BodyRadius / MaxScanDistance)
        /// in degrees, e.g. 1 / 5 gives about 11.3.
        /// </summary>
        [Serializable]
        private class ScanData
        {
            public Transform Root;
            public Transform LftScanPoint;
            public Transform FwdScanPoint;
            public Transform RhtScanPoint;
            public Transform BckScanPoint;

            public float BodyRadius = 1f;
            public float WallsScanRadius = 1f;
            public float MaxScanDistance = 5f;

            /// <summary>
            /// NaN until Init, so the MinScanAngle comparison in CheckBoundCollision is false
            /// before Start.
            /// </summary>
            private float _minScanAngle = float.NaN;

            public float MinScanAngle => _minScanAngle;

            public void Init(HarvesterMachine harvesterMachine)
            {
                _minScanAngle = GetDetectAngle();

                // Recomputes the angle whenever the scan distance or body radius changes, and the
                // watchers are disposed with the harvester.
                this.ObserveEveryValueChanged(x => x.MaxScanDistance)
                    .Subscribe(x => _minScanAngle = GetDetectAngle())
                    .AddTo(harvesterMachine);

                this.ObserveEveryValueChanged(x => x.BodyRadius)
                    .Subscribe(x => _minScanAngle = GetDetectAngle())
                    .AddTo(harvesterMachine);
            }

            /// <summary>
            /// Requires a positive scan distance and all four scan points assigned.
            /// </summary>
            public bool IsValid()
            {
                return MaxScanDistance > 0f
                       && LftScanPoint != null
                       && FwdScanPoint != null
                       && RhtScanPoint != null
                       && BckScanPoint != null;
            }

            public void SetRotation(Vector3 angles)
            {
                Root.localRotation = Quaternion.Euler(angles);
            }

            public void SetRotation(float y)
            {
                SetRotation(new Vector3(0f, y, 0f));
            }

            protected float GetDetectAngle()
            {
                return Mathf.Rad2Deg * Mathf.Atan(BodyRadius / MaxScanDistance);
            }
        }
    }
}

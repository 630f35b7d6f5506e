/*
 * A global event hub in which each static field is a signal that any script can raise or subscribe
 * to, so input, camera, gameplay and UI code communicate without direct references. The fields are
 * created once, when the class is first used, and live as long as the app domain. GamePlayControl
 * ties its subscriptions to its own lifetime with AddTo(this). Generic signals carry a payload of
 * their type parameters, and the non-generic ones are plain notifications.
 */
using Data.Persistent;
using Data.Players;
using Harvesters;
using HarvestResources;
using SignalsFramework;
using System.Collections.Generic;
using Skins;
using UI.Previews;
using UnityEngine;

namespace Data
{
    public static class Hub
    {
        /// <summary>
        /// Pointer signals: the down and held variants carry a Vector2, and the release signal
        /// carries none.
        /// </summary>
        public static readonly Signal<Vector2> TapDown = new Signal<Vector2>();
        public static readonly Signal<Vector2> TapHeld = new Signal<Vector2>();
        public static readonly Signal TapUp = new Signal();

        /// <summary>
        /// GamePlayControl stores this as the camera forward vector and derives the steering offset
        /// from its horizontal part.
        /// </summary>
        public static readonly Signal<Vector3> CameraFwdChanged = new Signal<Vector3>();

        /// <summary>
        /// A level-settings payload, followed by a separate readiness notice with no payload.
        /// </summary>
        public static readonly Signal<LevelsSettings> SetupLevelSettings = new Signal<LevelsSettings>();
        public static readonly Signal SettingsReady = new Signal();

        /// <summary>
        /// Per-machine events carrying the machine that spawned, gathered (together with the
        /// resource it took) or exploded.
        /// </summary>
        public static readonly Signal<HarvesterMachine> HarvesterSpawned = new Signal<HarvesterMachine>();
        public static readonly Signal<HarvesterMachine, HarvestResource> ResourceGathered = new Signal<HarvesterMachine, HarvestResource>();
        public static readonly Signal<HarvesterMachine> HarvesterExploded = new Signal<HarvesterMachine>();

        /// <summary>
        /// Game-flow notifications. GamePlayControl enables the player harvester on GameStarted and
        /// disables it on MainMenuEntered.
        /// </summary>
        public static readonly Signal GameStarted = new Signal();
        public static readonly Signal<GameOverData> GameOver = new Signal<GameOverData>();
        public static readonly Signal GamePrepareEntered = new Signal();
        public static readonly Signal<GM.GameState> GameplayEntered = new Signal<GM.GameState>();
        public static readonly Signal HarvestersInitialized = new Signal();
        public static readonly Signal GameplayExited = new Signal();
        public static readonly Signal ReviveEntered = new Signal();
        public static readonly Signal ReviveCancelled = new Signal();
        public static readonly Signal<HarvesterMachine> PlayerLevelUp = new Signal<HarvesterMachine>();

        /// <summary>
        /// Pairs the collecting machine with a Vector3.
        /// </summary>
        public static readonly Signal<HarvesterMachine, Vector3> SheafCollected =
            new Signal<HarvesterMachine, Vector3>();


        /// <summary>
        /// Payload-less notifications, raised without arguments.
        /// </summary>
        public static readonly Signal Cleanup = new Signal();
        public static readonly Signal StopAllMachines = new Signal();
        public static readonly Signal ResetGameplayData = new Signal();

        /// <summary>
        /// The HashSet payload holds each PlayerData instance at most once.
        /// </summary>
        public static readonly Signal<HashSet<PlayerData>> PlayersAvailable = new Signal<HashSet<PlayerData>>();

        public static readonly Signal PlayerRevived = new Signal();

        public static readonly Signal<Levels.LevelData> LevelUnlocked = new Signal<Levels.LevelData>();
        public static readonly Signal<SkinGroup, SkinData> GiftOpen = new Signal<SkinGroup, SkinData>();
        public static readonly Signal<bool> PauseStateChanged = new Signal<bool>();
        /// <summary>
        /// Maps each plant type to an int count.
        /// </summary>
        public static readonly Signal<Dictionary<PlantData, int>> CollectedPlantsFinalized = new Signal<Dictionary<PlantData, int>>();
        public static readonly Signal<bool> SFXMuteStateChanged = new Signal<bool>();
        public static readonly Signal PlayBtnClick = new Signal();
        public static readonly Signal PlantFlied = new Signal();
        public static readonly Signal<HashSet<PlantData>> SpawnedPlants = new Signal<HashSet<PlantData>>();
        public static readonly Signal HarvesterTransitionComplete = new Signal();
        public static readonly Signal GameOverPopupShown = new Signal();

        public static readonly Signal HideAllScreens = new Signal();
        public static readonly Signal MainMenuEntered = new Signal();

        public static readonly Signal SkinScreenOpened = new Signal();
        public static readonly Signal SkinScreenClosed = new Signal();
        /// <summary>
        /// Carries an int.
        /// </summary>
        public static readonly Signal<int> ScrollingToLevel = new Signal<int>();

        /// <summary>
        /// The local leaderboard arrives as a List of players, and the world variant carries a
        /// LeaderboardData.
        /// </summary>
        public static readonly Signal<List<PlayerData>> LeaderboardUpdated = new Signal<List<PlayerData>>();
        public static readonly Signal<LeaderboardData> WorldLeaderboardDataChanged = new Signal<LeaderboardData>();
        public static readonly Signal RequestExitPopup = new Signal();

        /// <summary>
        /// Skin selection and preview signals. ChangeSkinTo pairs a skin group with a bool flag.
        /// </summary>
        public static readonly Signal<SkinGroup, bool> ChangeSkinTo = new Signal<SkinGroup, bool>();
        public static readonly Signal SkinSystemReady = new Signal();
        public static readonly Signal<CellData> PreviewSkinSwitched = new Signal<CellData>();
        public static readonly Signal ShowSkinPreview = new Signal();
        public static readonly Signal HideSkinPreview = new Signal();
        public static readonly Signal ScrollSkinPreviewPrev = new Signal();
        public static readonly Signal ScrollSkinPreviewNext = new Signal();
    }
}

using Core;
using GM;
using UnityEngine;

namespace Host.Scene
{
    /// <summary>
    /// The debug scene AIDebugManager was made for: the level settings, the field manager, the bots' manager and
    /// the sheaves, the debug manager with its values (it loads level 1 at start), a camera looking down on the field,
    /// and its SpawnAI offered as a button, as the inspector would.
    /// </summary>
    public partial class MainScene
    {
        public bool AiTest;

        private void BuildAiTest()
        {
            BuildAssets();
            BuildGameplayPrefabs();
            BotPrefab = BuildHarvester("Bot", Prefabs, isPlayer: false).gameObject;
            Systems = Obj("Systems");
            Add<GameConfigManage>(Systems);
            ApplyConfig(GameConfig.Instance);
            Add<LevelSettingsUpdater>(Systems, ("_currentSettings", Levels), ("_table", AdjustTable));
            var ingame = Add<IngameManager>(Systems, ("playFieldRoot", Obj("PlayFieldRoot").transform));
            var bots = Add<AIPlayersManager>(Systems, ("_prefab", BotPrefab));
            var sheaves = Add<SheafManager>(Systems);
            var debug = Add<AIDebugManager>(Systems,
                ("m_AIManager", bots), ("m_IngameManager", ingame), ("m_SheafManager", sheaves), ("m_SheafType", Plants[0]), ("m_SkinData", _skins[0]),
                ("m_MinSheafSpawnRadius", 2f), ("m_MaxSheafSpawnRadius", 6f), ("m_SpawnRadius", 3f), ("m_SpawnCount", 3));
            var cam = Obj("Main Camera", null, new Vector3(0f, 100f, 0f));
            cam.tag = "MainCamera";
            cam.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
            MainCamera = Add<Camera>(cam);
            // Orthographic, so a screen point (at the camera's depth 0) maps to the field's x and z under it.
            MainCamera.orthographic = true;
            MainCamera.orthographicSize = 60f;
            // The machines register with it when enabled, as in the main scene.
            Add<Visibility.VisibilitySystem>(Systems, ("_visibilityTestCamera", MainCamera));
            var canvas = UiObj("Canvas");
            Add<Canvas>(canvas);
            Btn("SpawnAIButton", canvas.transform, debug.SpawnAI);
            EditorExtensions.Attributes.AutoFill.Fill(Prefabs.gameObject);
        }
    }
}

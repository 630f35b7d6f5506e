/*
 * Turns the assets made by BuildAssets into gameplay prefabs, then assembles harvesters on top of
 * them. BuildGameplayPrefabs must run after BuildAssets and before BuildHarvester. It fills each
 * plant's crop, tile, sheaf and cart slots, makes the single truck prefab every harvester points
 * at, gives all levels one world, and gives each skin a model. Small helpers add colliders,
 * kinematic bodies and renderers. Walls and machines sit on their own layers, and the two masks
 * built from those layers give harvesters a walls-only obstacle check while the bots' tree checks
 * walls and machines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Animations;
using Audio;
using Behaviours;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Core;
using Data;
using Harvesters;
using HarvestIO.AILogic;
using HarvestResources;
using Skins;
using Trucks;
using Tweening;
using UI;
using UnityEngine;

namespace Host.Scene
{
    /// <summary>
    /// The gameplay prefabs (world, plant tiles, sheaves, carts, truck, skin models) and the harvesters built on them.
    /// Sizes: a 120 x 120 field centred at the origin, 16 tiles of 5 x 5 crops, harvesters about 2.4 x 4 with a
    /// front reel 4.5 to 9 wide (harvester levels 1 to 4), trucks 3 long.
    /// </summary>
    public partial class MainScene
    {
        /// <summary>
        /// The masks below are built from these numbers, so changing a layer also changes what the
        /// harvesters' wall checks and the bots' tree detect.
        /// </summary>
        private const int WallLayer = 8, MachineLayer = 9;
        /// <summary>
        /// FieldHalf puts the walls' inner faces at ±60. Tiles are 16 units square.
        /// </summary>
        private const float FieldHalf = 60f, TileSize = 16f;
        /// <summary>
        /// Shifting 1 left by the layer gives the mask bit: layer 8 is 256.
        /// </summary>
        private static readonly LayerMask WallMask = 1 << WallLayer;
        /// <summary>
        /// Layers 8 and 9 together make 256 + 512 = 768. The bots' avoidance tasks use it, so both
        /// walls and machine-layer objects count.
        /// </summary>
        private static readonly LayerMask WallAndMachineMask = (1 << WallLayer) | (1 << MachineLayer);

        /// <summary>
        /// BuildHarvester reads this field, so a harvester built before BuildGameplayPrefabs runs
        /// would get null here.
        /// </summary>
        private GameObject _truckPrefab;
        /// <summary>
        /// Shared by the truck prefab and every skin model.
        /// </summary>
        private Material _transparentMat, _transparentColorMat;

        private void BuildGameplayPrefabs()
        {
            _transparentMat = Mat("mat_transparent");
            _transparentColorMat = Mat("mat_transparent_color");
            foreach (var plant in Plants)
            {
                // The crop is the plant's only prefab, so chance 100 covers every pick.
                Set(plant, "_plantPrefabs", new[] { new PlantPrefab { plantPrefab = CropPrefab(plant), chance = 100 } });
                Set(plant, "_plantTilePrefab", TilePrefab(plant));
                Set(plant, "_sheafPrefab", SheafPrefab(plant));
                Set(plant, "_cartProp", CartPrefab(plant));
            }
            _truckPrefab = TruckPrefab();
            var world = WorldPrefab();
            // Every level points at this one world prefab, so editing it affects all three levels.
            foreach (var level in Levels.Levels) level.levelWorldPrefab = world;
            // Relies on _skins having been filled by Skin in BuildAssets; an empty list leaves no
            // skin with a model.
            foreach (var skin in _skins) Set(skin, "_prefab", SkinObjectPrefab(skin));
        }

        // ----- small shapes -----

        private static GameObject Child(string name, Transform parent, Vector3 position, int layer = 0)
        {
            // Same as Obj, but also sets the layer, which the walls need for WallMask to match
            // them.
            var go = Obj(name, parent, position);
            go.layer = layer;
            return go;
        }

        private static T Shape<T>(GameObject go, bool trigger, Action<T> shape) where T : Collider
        {
            // isTrigger is set before the callback runs, so each callback only supplies geometry.
            var c = Add<T>(go);
            c.isTrigger = trigger;
            shape(c);
            return c;
        }

        private static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger) =>
            Shape<BoxCollider>(go, trigger, b => { b.center = center; b.size = size; });

        private static Rigidbody KinematicBody(GameObject go)
        {
            // Kinematic with no gravity, so code moves the object while its colliders still take
            // part in trigger contacts.
            var rb = Add<Rigidbody>(go);
            rb.isKinematic = true;
            rb.useGravity = false;
            return rb;
        }

        private static MeshRenderer Model(string name, Transform parent, Material material, Vector3 position = default)
        {
            // sharedMaterial assigns the material asset itself rather than a per-renderer copy, so
            // renderers given the same Mat share it.
            var r = Add<MeshRenderer>(Obj(name, parent, position));
            r.sharedMaterial = material;
            return r;
        }

        // ----- plants, sheaves, carts -----

        private GameObject CropPrefab(PlantData plant)
        {
            var go = PrefabObj("Crop_" + plant.Id);
            // A crop is a non-sheaf HarvestResource detected through a trigger sphere of radius
            // 0.6, raised 0.8 above its base.
            Add<HarvestResource>(go, ("_plantData", plant), ("_isSheaf", false));
            Shape<SphereCollider>(go, true, s => { s.center = new Vector3(0f, 0.8f, 0f); s.radius = 0.6f; });
            return go;
        }

        /// <summary>The tile with its crops already inside, as the editor's GenerateTile leaves it.</summary>
        private GameObject TilePrefab(PlantData plant)
        {
            var go = PrefabObj("Tile_" + plant.Id);
            var tile = Add<PlantsTile>(go, ("PlantData", plant));
            tile.sizeX = tile.sizeZ = TileSize;
            tile.plantsCountX = tile.plantsCountZ = 5;
            tile.delta = 1f;
            // GenerateTile must run before the next line, because the cost sum only sees the crops
            // it has just created. Passing true also counts inactive children.
            tile.GenerateTile();
            Set(tile, "_totalPlantCost", go.GetComponentsInChildren<HarvestResource>(true).Sum(r => r.PlantCost));
            return go;
        }

        private GameObject SheafPrefab(PlantData plant)
        {
            var go = PrefabObj("Sheaf_" + plant.Id);
            KinematicBody(go);
            // A 1-high box centred at 0.5 sits with its bottom on the ground. It is 1.6 long and a
            // trigger, on a kinematic body.
            Box(go, new Vector3(0f, 0.5f, 0f), new Vector3(1f, 1f, 1.6f), true);
            Add<Sheaf>(go);
            Add<HarvestResource>(go, ("_plantData", plant), ("_isSheaf", true));
            return go;
        }

        private GameObject CartPrefab(PlantData plant)
        {
            var go = PrefabObj("Cart_" + plant.Id);
            var cargo = Model("Cargo", go.transform, Mat("mat_cargo_" + plant.Id), new Vector3(0f, 0.6f, 0f));
            // The cargo renderer is recorded with HasColor false, while the truck body is recorded
            // with HasColor true.
            Add<Prop>(go, ("_gameObject", go), ("_transform", go.transform), ("_renderers", new[] { (Renderer)cargo }),
                ("_initialRenderData", new[] { new RenderData { Renderer = cargo, HasColor = false, Material = cargo.sharedMaterial } }));
            return go;
        }

        // ----- truck -----

        private GameObject TruckPrefab()
        {
            var go = PrefabObj("Truck");
            // Trucks share the machine layer, so WallAndMachineMask in the bots' tree matches them
            // as well as harvesters.
            go.layer = MachineLayer;
            var model = Obj("Model", go.transform);
            var body = Model("Body", model.transform, Mat("mat_truck"), new Vector3(0f, 0.5f, 0f));
            // Builds one cargo slot per plant, in Plants order, from TruckTrail's nested
            // HarvestData type. Each slot is a child of the model at height 1.
            var crops = Plants.Select(p => Make(Nested(typeof(TruckTrail), "HarvestData"),
                ("HarvestType", p), ("HarvestTransform", Obj("Cargo_" + p.Id, model.transform, new Vector3(0f, 1f, 0f)).transform)));
            // EndConnection sits 1.5 behind the origin, half of the 3-unit _truckLength. The
            // trigger box is 2.6 long.
            Add<TruckTrail>(go,
                ("m_CropsData", crops), ("m_TruckCollider", Box(go, new Vector3(0f, 1f, 0f), new Vector3(2.2f, 2f, 2.6f), true)),
                ("m_Colorables", new[] { (Renderer)body }), ("_truckLength", 3f), ("m_TruckModel", model.transform),
                ("_sheafSpawnPoint", Obj("SheafSpawnPoint", go.transform, new Vector3(0f, 0.5f, 0f)).transform),
                ("endConnection", Obj("EndConnection", go.transform, new Vector3(0f, 0f, -1.5f)).transform),
                ("_transparentMat", _transparentMat), ("_transparentColorMat", _transparentColorMat),
                ("_renderers", new[] { (Renderer)body }),
                ("_initialRenderData", new[] { new RenderData { Renderer = body, HasColor = true, Material = body.sharedMaterial } }));
            return go;
        }

        // ----- world -----

        private GameObject WorldPrefab()
        {
            var go = PrefabObj("World");
            var bounds = Obj("Bounds", go.transform);
            // Each wall is a solid box on the wall layer, 4 tall and centred at y = 1, so it spans
            // y = -1 to 3.
            BoxCollider Wall(string name, float x, float z, float sx, float sz) =>
                Box(Child(name, bounds.transform, new Vector3(x, 0f, z), WallLayer), new Vector3(0f, 1f, 0f), new Vector3(sx, 4f, sz), false);
            // o = 61 centres a 2-thick wall so its inner face is at 60 and its outer face at 62. l
            // = 124 makes each wall span -62 to 62, which closes the corners where walls meet.
            const float o = FieldHalf + 1f, l = 2f * FieldHalf + 4f;
            BoxCollider top = Wall("WallTop", 0f, o, l, 2f), right = Wall("WallRight", o, 0f, 2f, l),
                bottom = Wall("WallBottom", 0f, -o, l, 2f), left = Wall("WallLeft", -o, 0f, 2f, l);
            // A single zone named Field using all four walls. Its type is set from value 1 of
            // BoundsManager's nested EZoneType.
            var zone = Make(Nested(typeof(BoundsManager), "ZoneInfo"), ("m_ZoneName", "Field"),
                ("m_ZoneType", Enum.ToObject(Nested(typeof(BoundsManager), "EZoneType"), 1)), ("m_OuterWalls", true),
                ("m_TopWall", top), ("m_RightWall", right), ("m_BottomWall", bottom), ("m_LeftWall", left));
            var boundsManager = Add<BoundsManager>(bounds, ("m_BoundZones", new[] { zone }), ("_allColliders", new Collider[] { top, right, bottom, left }));

            var spawns = Obj("HarvesterSpawnDots", go.transform);
            Transform Spawn(float x, float z)
            {
                // The facing (z, 0, -x) is the position turned a quarter turn, at right angles to
                // the line from the centre. The dot at (0, 52) faces +x, and the one at (26, 26)
                // faces (26, 0, -26).
                var dot = Obj("Spawn", spawns.transform, new Vector3(x, 0f, z)).transform;
                // Facing clockwise around the centre, so the machines do not all meet in the middle.
                dot.rotation = Quaternion.LookRotation(new Vector3(z, 0f, -x));
                return dot;
            }

            // Four quadrant groups of 2 x 2 tile spots; tiles sit at ±13 and ±39 with 10-unit lanes between them.
            var plants = Obj("PlantSpawnDots", go.transform);
            var groups = new List<PlayField.GroupPlantsSpawnDots>();
            // Quadrants are visited in the order +x+z, -x+z, -x-z, +x-z.
            foreach (var (sx, sz) in new[] { (1, 1), (-1, 1), (-1, -1), (1, -1) })
            {
                // groups.Count is read before this group is added, so holders are named Group1 to
                // Group4.
                var holder = Obj($"Group{groups.Count + 1}", plants.transform);
                var group = (PlayField.GroupPlantsSpawnDots)Make(typeof(PlayField.GroupPlantsSpawnDots), ("_autoAssignFrom", holder.transform));
                // With 16-unit tiles, centres at 13 and 39 cover 5 to 21 and 31 to 47 on each
                // axis. That leaves 10 units between tiles, a 10-unit centre lane from -5 to 5,
                // and 13 units to the wall at 60. Each angle reads Count before its dot is added,
                // giving 0, 90, 180 and 270.
                foreach (var (x, z) in new[] { (13f, 13f), (39f, 13f), (13f, 39f), (39f, 39f) })
                    group.spawnDots.Add(new PlayField.PlantsSpawnDot
                    {
                        spawnDot = Obj("Dot", holder.transform, new Vector3(sx * x, 0f, sz * z)).transform, angle = 90f * group.spawnDots.Count,
                    });
                groups.Add(group);
            }

            // Six harvester spawn dots: four at (±26, ±26) and two at (0, ±52).
            Add<PlayField>(go,
                ("harvesterSpawnDots", new[] { Spawn(26f, 26f), Spawn(-26f, 26f), Spawn(-26f, -26f), Spawn(26f, -26f), Spawn(0f, -52f), Spawn(0f, 52f) }),
                ("groupsPlantsSpawnDots", groups), ("m_Bounds", boundsManager));
            return go;
        }

        // ----- skin models -----

        private GameObject SkinObjectPrefab(SkinData skin)
        {
            var go = PrefabObj("Skin_" + skin.Id);
            // One material per skin, shared by the chassis, cabin, tyres and reels, and given to
            // SkinObject as its default.
            var defaultMat = Mat("mat_skin_" + skin.Id);
            var body = Obj("Body", go.transform);
            Model("Chassis", body.transform, defaultMat, new Vector3(0f, 1f, 0f));
            Model("Cabin", body.transform, defaultMat, new Vector3(0f, 2.2f, -0.5f));
            foreach (var (x, z) in new[] { (-1.2f, 1.2f), (1.2f, 1.2f), (-1.2f, -1.2f), (1.2f, -1.2f) })
            {
                var wheel = Obj("Wheel", go.transform, new Vector3(x, 0.5f, z));
                // Each wheel spins about its local x axis at 120 RPM.
                Add<Rotator>(wheel, ("m_Axis", Vector3.right), ("m_RPM", 120f), ("m_Root", wheel.transform));
                Model("Tyre", wheel.transform, defaultMat);
            }
            var reels = new List<HarvesterReel>();
            // Each reel holder sits 0.25 further forward than the last, at z 2.2, 2.45, 2.7 and
            // 2.95. The reels enter _reels in width order.
            foreach (var width in new[] { 4.5f, 6f, 7.5f, 9f })
            {
                var holder = Obj("Reel" + (reels.Count + 1), go.transform, new Vector3(0f, 1f, 2.2f + 0.25f * reels.Count));
                var root = Obj("Root", holder.transform);
                var spinner = Obj("Spinner", root.transform);
                Model("ReelModel", spinner.transform, defaultMat);
                // The reel is a capsule across the machine (along x), so it keeps its shape while it spins.
                var reelCollider = Shape<CapsuleCollider>(root, true, c => { c.direction = 0; c.radius = 1f; c.height = width; });
                // The scaler sits on the same root as the capsule, so tweening between 0.3 and
                // full scale resizes the collider too.
                var scaler = Add<ABScaler>(root, ("_scaleA", new Vector3(0.3f, 0.3f, 0.3f)), ("_scaleB", Vector3.one));
                reels.Add(Add<HarvesterReel>(holder, ("_root", root), ("_reelTransform", spinner.transform), ("_reelCollider", reelCollider),
                    ("_scaleTweener", scaler), ("_hasTweener", true), ("reelRPM", 40f)));
            }
            // The body bobs along a curve that rises from 0 to 1 and back over each 0.4 period,
            // scaled by _power.
            Add<EngineAnimation>(go, ("_target", body.transform), ("_initialLocalPos", Vector3.zero), ("_power", 0.08f), ("_period", 0.4f),
                ("_yPos", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f))));
            Add<SkinObject>(go, ("_reels", reels), ("_trailAnchor", Obj("TrailAnchor", go.transform, new Vector3(0f, 0f, -2f)).transform),
                ("_defaultMat", defaultMat), ("_transparentMat", _transparentMat), ("_canAttachAccessory", false));
            return go;
        }

        // ----- harvesters -----

        private HarvesterMachine BuildHarvester(string name, Transform parent, bool isPlayer)
        {
            var go = parent == null ? Obj(name) : Obj(name, parent);
            go.layer = MachineLayer;
            var t = go.transform;
            // Kinematic and gravity-free: code moves the machine, and the body lets its trigger
            // box get contact messages.
            KinematicBody(go);
            // A trigger, so two machines (kinematic bodies) meet with a trigger message on both sides.
            var body = Box(go, new Vector3(0f, 1f, 0f), new Vector3(2.4f, 2f, 4f), true);

            var explosionGo = Obj("Explosion", t);
            var wreck = Obj("Wreck", explosionGo.transform);
            // Four kinematic parts at the corners of a 1 x 1 square under Wreck, handed to
            // HarvesterExplosion as its part list.
            var parts = new[] { (-0.5f, 0.5f), (0.5f, 0.5f), (-0.5f, -0.5f), (0.5f, -0.5f) }
                .Select(p => KinematicBody(Obj("Part", wreck.transform, new Vector3(p.Item1, 0.8f, p.Item2))))
                .ToList();
            var explosion = Add<HarvesterExplosion>(explosionGo, ("m_Root", wreck.transform),
                ("m_Epicenter", Obj("Epicenter", wreck.transform, new Vector3(0f, 0.5f, 0f)).transform),
                ("m_ExplosionForce", 20f), ("m_ExplosionRaduis", 1f), ("m_PartList", parts),
                ("_applyColorsToParticles", new[] { Add<ParticleSystem>(Obj("Debris", wreck.transform)) }),
                ("_wheelsParticles", new[] { Obj("WheelDebris", wreck.transform) }));

            var particlesGo = Obj("HarvestParticles", t, new Vector3(0f, 1f, 2.5f));
            // Emitters are made per plant, in Plants order, each paired with its PlantData, 2.5
            // ahead of the machine at height 1.
            var particles = Add<HarvestParticles>(particlesGo, ("m_Root", particlesGo.transform), ("m_PlantEmitters",
                Plants.Select(p => new PlantSettings { PlantData = p, Emitter = Add<ParticleSystem>(Obj("Emitter_" + p.Id, particlesGo.transform)) })));

            var scanRoot = Obj("ScanRoot", t).transform;
            // The side points sit 1.5 out, past the body box's 1.2 half-width. The front and back
            // points sit 2.5 out, past its 2 half-length.
            var scan = Make(Nested(typeof(HarvesterMachine), "ScanData"), ("Root", scanRoot),
                ("LftScanPoint", Obj("LftScanPoint", scanRoot, new Vector3(-1.5f, 0f, 0f)).transform),
                ("FwdScanPoint", Obj("FwdScanPoint", scanRoot, new Vector3(0f, 0f, 2.5f)).transform),
                ("RhtScanPoint", Obj("RhtScanPoint", scanRoot, new Vector3(1.5f, 0f, 0f)).transform),
                ("BckScanPoint", Obj("BckScanPoint", scanRoot, new Vector3(0f, 0f, -2.5f)).transform),
                ("BodyRadius", 1.5f), ("WallsScanRadius", 4f), ("MaxScanDistance", 6f));

            var spawnCollider = Obj("SpawnCollider", t, false);
            Shape<SphereCollider>(spawnCollider, true, s => s.radius = 5f);

            // Both masks here are WallMask alone, whereas the bots' tree uses WallAndMachineMask.
            var machine = Add<HarvesterMachine>(go,
                ("m_IsPlayer", isPlayer), ("m_ExplosionModel", explosion), ("truckTrailPrefab", _truckPrefab),
                ("m_HarvestParticles", particles), ("m_Collider", body), ("m_ObstacleMask", WallMask),
                ("m_ScanData", scan), ("m_SpawnCollider", spawnCollider), ("_engineSound", _engineSound),
                ("_engineAO", AudioChild("EngineAO", t)), ("_gatheringAO", AudioChild("GatheringAO", t)),
                ("_firstTrailOffset", 2f), ("_extraTrailDiscardDistance", 0f), ("_wallMask", WallMask));
            // Steerer and InvincibilityBlinker require a HarvesterMachine, so they come after it.
            var steerer = Add<Steerer>(go, ("_controlledByPlayer", isPlayer), ("_extraTurningSpeed", isPlayer ? 55f : 150f));
            // The machine's reference to its steerer can only be set once the steerer exists, so
            // it is assigned after the Add.
            Set(machine, "m_Steerer", steerer);
            Add<InvincibilityBlinker>(go);

            // Players get a direction arrow whose renderer sits 4 ahead; bots get a behaviour tree
            // instead.
            if (isPlayer)
            {
                var arrowGo = Obj("DirectionArrow", t, new Vector3(0f, 0.1f, 0f));
                var arrow = Obj("Arrow", arrowGo.transform);
                Add<MovementDirectionArrow>(arrowGo, ("_harvester", machine), ("_steerer", steerer), ("_arrowTrm", arrow.transform),
                    ("_rendererGO", Model("Renderer", arrow.transform, Mat("mat_arrow"), new Vector3(0f, 0f, 4f)).gameObject));
            }
            else
            {
                var behavior = Add<Behavior>(go);
                SetBotTree(behavior);
                // TreeTicker sets the tick interval, 0.1 s, that the idle periods in SetBotTree
                // count against.
                Add<TreeTicker>(go, ("_tickEach", 0.1f), ("_extraRndValue", 0.02f));
            }
            return machine;
        }

        private static AudioObject AudioChild(string name, Transform parent)
        {
            var go = Obj(name, parent);
            // The source stays silent until it is played through its AudioObject.
            Add<AudioSource>(go).playOnAwake = false;
            return Add<AudioObject>(go);
        }

        /// <summary>
        /// The bots' tree: avoid machines first, then chase a seen sheaf, else wander. The avoidance pair shares one
        /// CollisionData, and the sheaf tasks share the selected sheaf (MayCollide clears it when it fires).
        /// </summary>
        private static void SetBotTree(Behavior behavior)
        {
            // The value is filled here, before either task runs, so MayCollide and
            // HarvestTurnAction both start from the same CollisionData object.
            var collisions = new SharedCollisionData { Value = new CollisionData() };
            var selectedSheaf = new SharedTransform();
            // A Sequence runs its children in order and stops at the first failure, so
            // HarvestTurnAction runs only when MayCollide succeeds.
            var avoid = new Sequence();
            // The detector box is 4 x 2 x 8, offset 3 forward, and the scan covers 15 units over a
            // 210-degree sector. Both use the wall-and-machine mask.
            avoid.Children.Add(new MayCollide
            {
                Collisions = collisions, SelectedSheaf = selectedSheaf, HarmlessDistance = 15f, UnconditionalDistance = 6f,
                HarmlessAngle = 20f, ScanDistance = 15f, ScanSector = 210f, DetectorOffset = new Vector3(0f, 0f, 3f),
                DetectorSize = new Vector3(4f, 2f, 8f), CollisionMask = WallAndMachineMask,
            });
            // Its reflect checks use the same wall-and-machine mask as the detector.
            avoid.Children.Add(new HarvestTurnAction { Collisions = collisions, ReflectDistanceCheck = 20f, DelayBetweenTurning = 0.5f, ReflectMask = WallAndMachineMask });
            // The same pattern: ChaseSheaf runs only when CanSeeSheaf succeeds.
            var chase = new Sequence();
            chase.Children.Add(new CanSeeSheaf
            {
                SelectedSheaf = selectedSheaf, TaskPriority = 1f, HighPriorityFOV = 60f, LowProprityFOV = 180f,
                HighPriorityRange = 30f, LowPriorityRange = 15f,
            });
            chase.Children.Add(new ChaseSheaf { SelectedSheaf = selectedSheaf, MinChaseDistance = 1.5f });
            // A Selector tries its children in order until one succeeds. Avoidance therefore comes
            // before chasing, and HarvesterIdle runs only when both fail.
            var root = new Selector();
            root.Children.AddRange(new Task[]
            {
                avoid, chase,
                // The periods count down by one frame's deltaTime per tick (every 0.1 s): 0.25 to 0.5 is 1.5 to 3 s.
                new HarvesterIdle { MinTurnAngle = -60f, MaxTurnAngle = 60f, MinCourseChangePeriod = 0.25f, MaxCourseChangePeriod = 0.5f },
            });
            behavior.RootTask = root;
        }
    }
}

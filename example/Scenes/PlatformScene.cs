// Scene "p_platform_demo", built as the engine would load it.
//
// Layout (world units; shared with PlatformSinging.cs):
// - Player ("Player", src/Prefabs/Player.prefab) starts at (0, 1); find it with FindObjectOfType<PlatformerPlayer>().
// - Ground top at y = 0 from x = -60 to 200 (Ground layer; tags Dirt x < 14, Log 14..20, Wood 20..200),
//   walls at x = -60 and x = 200. Main Camera, EventSystem, EffectPool and PlatformerInitializer are made here.
// - x = 60..200 is left free for the singing part (PlatformSinging.cs); 0..60 holds only objects that do
//   not block the way (hint 3, expander 5, butterfly 8, lizard 11, beehive 24, camera focus zone 28..34).
// - Left of the start (walk left): jump pad -4, fan -9, pond -17..-11, moving platform -26..-20 at y = 1.5,
//   "LockedPlatform" (MoveToAndFro, locked: CannotActivateYet, for the singing part's activation zone)
//   from -34 to -28 at y = 2.5, rope bridge -46..-38, exit door -53, tile map parts and parallax background.
using Tiled2Unity;
using TMPro;
using UnityEngine;
using static Example.SceneParts;

namespace Example
{
    public static partial class PlatformScene
    {
        public static void Build()
        {
            BuildGround();
            BuildCamera();
            Spawn("Player", new Vector3(0f, 1f, 0f));
            Add<PlatformerInitializer>("PlatformerInitializer");
            EventSystem();
            Spawn("EffectPool", Vector3.zero);
            BuildNearObjects();
            BuildFarObjects();
            BuildBackground();
            BuildSinging();
        }

        static GameObject Solid(string name, float xMin, float xMax, float yMin, float yMax, string tag)
        {
            var go = Obj(name);
            go.transform.position = new Vector3((xMin + xMax) * 0.5f, (yMin + yMax) * 0.5f, 0f);
            go.AddComponent<BoxCollider2D>().size = new Vector2(xMax - xMin, yMax - yMin);
            go.layer = LayerMask.NameToLayer(Layers.Ground);
            go.tag = tag;
            return go;
        }

        static BoxCollider2D Trigger(GameObject go, Vector2 size)
        {
            var box = go.AddComponent<BoxCollider2D>();
            box.size = size;
            box.isTrigger = true;
            return box;
        }

        static GameObject At(string name, float x, float y, Transform parent = null)
        {
            var go = Obj(name, parent);
            go.transform.position = new Vector3(x, y, 0f);
            return go;
        }

        static void BuildGround()
        {
            Solid("GroundDirtWest", -60f, -46f, -5f, 0f, GroundTags.Dirt);
            Solid("BridgeGapFloor", -46f, -38f, -5f, -3f, GroundTags.Dirt);
            Solid("GroundDirtMid", -38f, -17f, -5f, 0f, GroundTags.Dirt);
            Solid("PondFloor", -17f, -11f, -5f, -1f, GroundTags.Dirt);
            Solid("GroundDirt", -11f, 14f, -5f, 0f, GroundTags.Dirt);
            Solid("GroundLog", 14f, 20f, -5f, 0f, GroundTags.Log);
            Solid("GroundWood", 20f, 200f, -5f, 0f, GroundTags.Wood);
            Solid("LeftWall", -61f, -60f, -5f, 15f, GroundTags.Wood);
            Solid("RightWall", 200f, 201f, -5f, 15f, GroundTags.Wood);
        }

        static void BuildCamera()
        {
            MainCamera(new Vector3(0f, 3f, -10f), 5f);
            // PlayerCamera's bound markers.
            At("LeftCamPoint", -60f, 0f);
            At("RightCamPoint", 200f, 0f);
            At("BottomCamPoint", 0f, -3f);
            At("TopCamPoint", 0f, 20f);

            var zone = At("CameraFocusZone", 31f, 3f);
            Trigger(zone, new Vector2(6f, 6f));
            var focus = zone.AddComponent<CameraFocusZone>();
            Set(focus, "_cameraLocation", At("FocusPoint", 31f, 4f).transform);
            Set(focus, "_cameraOrthoSize", 7f);
        }

        // Between the start and the singing part: nothing here blocks the way.
        static void BuildNearObjects()
        {
            // Cricket hint: a speech canvas, hidden until the first entry.
            var cricket = At("CricketHint", 3f, 1f);
            Trigger(cricket, new Vector2(1f, 2f));
            var speechCanvas = Obj("CricketSpeech", cricket.transform).AddComponent<Canvas>();
            speechCanvas.enabled = false;
            var speechText = Add<TextMeshProUGUI>("Text", speechCanvas.transform);
            var hint = cricket.AddComponent<CricketSpeechTrigger>();
            Set(hint, "_canvas", speechCanvas);
            Set(hint, "_speechText", speechText);

            // Expander: a sign that grows while the player stands in its zone.
            var expanderZone = At("ExpanderZone", 5f, 1f);
            Trigger(expanderZone, new Vector2(2f, 2f));
            var sign = At("ExpanderSign", 5f, 3f);
            sign.AddComponent<SpriteRenderer>();
            var expander = expanderZone.AddComponent<ExpanderTrigger>();
            Set(expander, "_target", sign.transform);
            Set(expander, "_easeType", DG.Tweening.Ease.OutBack);

            // Butterfly resting in area A; areas B and C are where it may fly to.
            var restA = RestArea("RestAreaA", 8f, 1f);
            RestArea("RestAreaB", -8f, 4f);
            RestArea("RestAreaC", 40f, 4f);
            var butterfly = At("Butterfly", 8f, 1f);
            butterfly.AddComponent<SpriteRenderer>();
            var butterflyAnimator = butterfly.AddComponent<Animator>();
            Trigger(butterfly, new Vector2(0.5f, 0.5f));
            var movement = butterfly.AddComponent<ButterflyMovement>();
            Set(movement, "_animator", butterflyAnimator);
            Set(movement, "_currentRestArea", restA);

            // Lizard: crawls to its mid point, looks around, walks to its end.
            var lizard = At("Lizard", 11f, 0.25f);
            lizard.AddComponent<SpriteRenderer>();
            var lizardAnimator = lizard.AddComponent<Animator>();
            Trigger(lizard, new Vector2(1f, 0.5f));
            var lizardTrigger = lizard.AddComponent<LizardTrigger>();
            Set(lizardTrigger, "_midLocation", At("LizardMid", 13f, 0.25f, lizard.transform).transform);
            Set(lizardTrigger, "_endLocation", At("LizardEnd", 17f, 0.25f, lizard.transform).transform);
            Set(lizardTrigger, "_toMidTime", 1f);
            Set(lizardTrigger, "_toEndTime", 2f);
            Set(lizardTrigger, "_animator", lizardAnimator);

            // Beehive: its zone reaches the ground, the swarm follows the player for a while.
            var hive = At("Beehive", 24f, 3f);
            hive.AddComponent<SpriteRenderer>();
            Trigger(hive, new Vector2(3f, 6f));
            var beehive = hive.AddComponent<Beehive>();
            Set(beehive, "_beePrefab", Prefab("Bee"));
            Set(beehive, "_beeSound", Obj("BeeSound", hive.transform).AddComponent<AudioSource>());
            Set(beehive, "_beeCount", 5);
            Set(beehive, "_followDuration", 4f);
        }

        static RestArea RestArea(string name, float x, float y)
        {
            var area = At(name, x, y);
            var shape = area.AddComponent<PolygonCollider2D>();
            shape.isTrigger = true;
            At("Point1", x, y, area.transform);
            At("Point2", x + 0.5f, y + 0.3f, area.transform);
            return area.AddComponent<RestArea>();
        }

        // Left of the start.
        static void BuildFarObjects()
        {
            // Jump pad: throws the player up and to the left.
            var pad = At("JumpPad", -4f, 0.15f);
            Trigger(pad, new Vector2(1f, 0.3f));
            var jumpPad = pad.AddComponent<JumpPad>();
            Set(jumpPad, "_jumpTarget", At("JumpTarget", -6f, 5f).transform);
            Set(jumpPad, "_force", 12f);
            Set(jumpPad, "_animator", pad.AddComponent<Animator>());

            // Fan: blows upward through a column 2 wide and 6 high.
            var fan = At("FanZone", -9f, 0.3f);
            Trigger(fan, new Vector2(2f, 6f)).offset = new Vector2(0f, 3f);
            var fanZone = fan.AddComponent<FanZone>();
            Set(fanZone, "_fanDirection", At("FanDirection", -9f, 4.3f).transform);
            Set(fanZone, "_force", 20f);

            // Pond: water from x -17 to -11, surface at -0.6 over a floor at -1; a crate floats in it.
            var water = At("WaterArea", -14f, 0f);
            var waterArea = water.AddComponent<WaterArea>();
            Set(waterArea, "_leftPoint", At("WaterLeft", -17f, -0.6f, water.transform).transform);
            Set(waterArea, "_rightPoint", At("WaterRight", -11f, -0.6f, water.transform).transform);
            Set(waterArea, "_topPoint", At("WaterTop", -14f, -0.6f, water.transform).transform);
            Set(waterArea, "_bottomPoint", At("WaterBottom", -14f, -1f, water.transform).transform);
            Set(waterArea, "_waterMeshPrefab", Prefab("WaterMesh"));
            Set(waterArea, "_material", new Material { name = "Water" });
            Set(waterArea, "_edgeCountMultiplier", 2);
            Set(waterArea, "_waterLineWidth", 0.05f);
            var crate = At("FloatingCrate", -12.5f, -0.7f);
            crate.AddComponent<SpriteRenderer>();
            crate.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
            crate.AddComponent<Rigidbody2D>().mass = 2f;
            crate.AddComponent<Floatable>();

            // Moving platform: carried to and fro by its mover (activated in the inspector), it carries
            // what stands on it.
            var mover = At("MovingPlatformMover", -23f, 1.5f);
            var toAndFro = mover.AddComponent<MoveToAndFro>();
            Set(toAndFro, "_startLocation", At("MoverStart", -26f, 1.5f).transform);
            Set(toAndFro, "_endLocation", At("MoverEnd", -20f, 1.5f).transform);
            Set(toAndFro, "_speed", 1.5f);
            Set(toAndFro, "_activationCount", 1);
            var platform = Solid("MovingPlatform", -24f, -22f, 1.35f, 1.65f, GroundTags.Wood);
            platform.transform.SetParent(mover.transform, true);
            platform.AddComponent<MovingPlatform>();

            // Locked platform: a MoveToAndFro that waits for the singing part's activation zone.
            var locked = Solid("LockedPlatform", -35f, -33f, 2.35f, 2.65f, GroundTags.Wood);
            var lockedMove = locked.AddComponent<MoveToAndFro>();
            Set(lockedMove, "_startLocation", At("LockedStart", -34f, 2.5f).transform);
            Set(lockedMove, "_endLocation", At("LockedEnd", -28f, 2.5f).transform);
            Set(lockedMove, "_speed", 1.5f);
            Set(lockedMove, "_cannotActivateYet", true);

            // Rope bridge over the gap from -46 to -38; the posts put its ends' plank tops level with the ground.
            var left = At("BridgeLeft", -46.5f, 0.425f);
            left.AddComponent<SpriteRenderer>();
            var right = At("BridgeRight", -37.5f, 0.425f);
            right.AddComponent<SpriteRenderer>();
            var bridge = Obj("RopeBridge").AddComponent<BridgeMaker>();
            Set(bridge, "_left", left.transform);
            Set(bridge, "_right", right.transform);
            Set(bridge, "_segments", 10);
            Set(bridge, "_segmentPrefab", Prefab("BridgeSegment"));
            Set(bridge, "_linearDrag", 1f);
        }

        // Far left: exit door, tile map parts; the parallax background.
        static void BuildBackground()
        {
            var door = At("ExitDoor", -53f, 1f);
            Trigger(door, new Vector2(1f, 2f));
            door.AddComponent<ExitDoor>();

            var background = At("ParallaxBackground", 0f, 4f);
            background.transform.position = new Vector3(0f, 4f, 5f);
            background.AddComponent<SpriteRenderer>();
            background.AddComponent<ParallaxBackground>();

            // Tiled map parts: an animated tile shown from 0.25 to 0.75 of each second, and a tile at
            // half opacity.
            var map = At("TileMap", -50f, 6f);
            var animated = At("AnimatedTile", -50f, 6f, map.transform);
            animated.AddComponent<MeshRenderer>();
            var tileAnimator = animated.AddComponent<TileAnimator>();
            tileAnimator.StartTime = 0.25f;
            tileAnimator.Duration = 0.5f;
            tileAnimator.TotalAnimationTime = 1f;
            var faded = At("FadedTile", -49f, 6f, map.transform);
            faded.SetActive(false);
            faded.AddComponent<MeshRenderer>();
            faded.AddComponent<GPUInstancing>().Opacity = 0.5f;
            faded.SetActive(true);
        }
    }
}

// Scene "p_platform_demo": the singing reactors, switch triggers and battle entry, on the ground
// from x 60 to 120 (left to right: the hollow back to the nest, the vines that part when sung to,
// the activation zone, the speech bubble that starts the locked platform, the battle gate). Nothing
// here blocks the path: both ways out are up in the trees, entered with a jump.
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using static Example.SceneParts;

namespace Example
{
    public static partial class PlatformScene
    {
        // The ground's top, as the ground is laid in Build().
        const float SingingGround = 0f;

        static void BuildSinging()
        {
            float g = SingingGround;
            var root = Obj("Singing").transform;
            var noteOff = new Sprite { name = "NoteOff" };
            var noteOn = new Sprite { name = "NoteOn" };

            // A hollow up in the tree, reached by a jump: the way back to the nest (return id 1, as
            // the nest's way out here).
            var toNest = Obj("NestHollow", root, typeof(BoxCollider2D), typeof(SwitchSceneOnTrigger));
            toNest.transform.position = new Vector3(62f, g + 2.6f);
            Trigger(toNest, 1.5f, 1.2f);
            var nestReturn = Obj("NestHollowReturn", root);
            nestReturn.transform.position = new Vector3(64f, g + 0.5f);
            Switch(toNest, Scenes.DemoNest, 1, nestReturn);

            // Hanging vines that part for a while when their pattern is sung on its beat.
            var vines = Obj("Vines", root, typeof(SpriteRenderer));
            vines.SetActive(false);
            vines.transform.position = new Vector3(75f, g + 2.5f);
            var vinesZone = Obj("SingZone", vines.transform, typeof(BoxCollider2D));
            vinesZone.transform.position = new Vector3(70f, g + 1.5f);
            var vinesZoneBox = Trigger(vinesZone, 8f, 3f);
            var vinesBeat = vines.AddComponent<PatternPlayer>();
            Set(vinesBeat, "_pattern", "ADS");
            Set(vinesBeat, "_beatInterval", 1f);
            Set(vinesBeat, "_hitWindow", 0.25f);
            var vinesReactor = vines.AddComponent<PlayerNoteReactor>();
            Set(vinesReactor, "_reactorZone", vinesZoneBox);
            Set(vinesReactor, "_patternPlayer", vinesBeat);
            Set(vinesReactor, "_mustPlayWholePattern", true);
            Set(vinesReactor, "_patternLength", -1);
            var part = vines.AddComponent<AppearOnActivate>();
            Set(part, "_appear", false);
            Set(part, "_revert", true);
            Set(part, "_revertTime", 5f);
            Set(part, "_activationKey", "*");
            Set(part, "_maxActivationCount", -1);
            vines.SetActive(true);

            // The vines' note markers, blinking on the beat; standing under them lends their sprites
            // to the player's notes.
            var markers = Obj("VinesMarkers", root);
            markers.SetActive(false);
            markers.transform.position = new Vector3(70f, g + 3.5f);
            foreach (var key in Constants.KeyIdMap.Keys)
            {
                var marker = Obj(key.ToString(), markers.transform, typeof(SpriteRenderer));
                marker.transform.localPosition = new Vector3(Constants.KeyIdMap[key] * 0.6f - 1.5f, 0f);
                Obj("Outline", marker.transform, typeof(SpriteRenderer));
            }
            var blink = markers.AddComponent<BlinkOnNote>();
            Set(blink, "_patternPlayer", vinesBeat);
            Set(blink, "_reactor", vinesReactor);
            Set(blink, "_offSprite", noteOff);
            Set(blink, "_onSprite", noteOn);
            markers.SetActive(true);
            var hint = Obj("VinesHint", root, typeof(BoxCollider2D), typeof(NoteHintTrigger));
            hint.transform.position = new Vector3(70f, g + 1.5f);
            Trigger(hint, 8f, 3f);
            Set(hint.GetComponent<NoteHintTrigger>(), "_blinkHelper", blink);

            // The speech bubble asks for its notes in order, no beat; it stays locked until the player
            // passes the activation zone, then starts the locked platform and the beat flowers.
            var bubble = Obj("SpeechBubble", root);
            bubble.SetActive(false);
            bubble.transform.position = new Vector3(88f, g + 3f);
            var bubbleZone = Obj("SingZone", bubble.transform, typeof(BoxCollider2D));
            bubbleZone.transform.position = new Vector3(88f, g + 1.5f);
            var bubbleZoneBox = Trigger(bubbleZone, 8f, 3f);
            var canvas = Obj("Canvas", bubble.transform, typeof(RectTransform), typeof(Canvas));
            canvas.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;
            var message = Obj("Message", canvas.transform, typeof(RectTransform), typeof(TextMeshProUGUI));
            message.transform.localPosition = new Vector3(0f, 0.5f);
            var holder = Obj("Notes", canvas.transform, typeof(RectTransform));
            var bubbleNotes = bubble.AddComponent<PatternPlayer>();
            var bubbleReactor = bubble.AddComponent<PlayerNoteReactor>();
            Set(bubbleReactor, "_reactorZone", bubbleZoneBox);
            Set(bubbleReactor, "_patternPlayer", bubbleNotes);
            Set(bubbleReactor, "_mustPlayWholePattern", true);
            Set(bubbleReactor, "_patternLength", -1);
            var speech = bubble.AddComponent<IngameSpeechListener>();
            Set(speech, "_messageBox", message.GetComponent<TextMeshProUGUI>());
            Set(speech, "_noteHolder", holder.GetComponent<RectTransform>());
            Set(speech, "_notePrefab", Prefab("SpeechNote"));
            Set(speech, "_message", "Sing me Z X C and the branch will carry you!");
            Set(speech, "_notes", "ZXC");
            Set(speech, "_activationKey", "*");
            Set(speech, "_cannotActivateYet", true);
            var activated = new EventTrigger.TriggerEvent();
            Set(speech, "_activatedCallback", activated);

            var beat = Add<BeatPlayer>("BeatFlowers", root);
            Set(beat, "_interval", 1f);
            Set(beat, "_startOffset", 0.5f);
            var beatCallback = new EventTrigger.TriggerEvent();
            Set(beat, "_callback", beatCallback);
            activated.AddListener(_ => beat.Begin());
            for (var i = 0; i < 3; i++)
            {
                var flower = Obj("Flower" + i, beat.transform, typeof(SpriteRenderer));
                flower.SetActive(false);
                flower.transform.position = new Vector3(84f + i * 4f, g + 0.3f);
                var pop = flower.AddComponent<AppearOnActivate>();
                Set(pop, "_appear", true);
                Set(pop, "_revert", true);
                Set(pop, "_revertTime", 0.5f);
                beatCallback.AddListener(_ => pop.Activate());
            }
            bubble.SetActive(true);

            // Passing here unlocks the bubble and the locked platform (Build() makes it, further on).
            var mover = GameObject.Find("LockedPlatform").GetComponent<MoveToAndFro>();
            activated.AddListener(_ => mover.Activate());
            var unlock = Obj("ActivationZone", root, typeof(BoxCollider2D), typeof(ActivationZone));
            unlock.transform.position = new Vector3(89.5f, g + 1.5f);
            Trigger(unlock, 1f, 3f);
            Set(unlock.GetComponent<ActivationZone>(), "_activateables", new Activateable[] { speech, mover });

            // The battle gate up in the last tree; its switch trigger waits, disabled, for the gate
            // to call it (return id 0, as the end-of-demo screen's way back here).
            var gate = Obj("BattleGate", root, typeof(BoxCollider2D), typeof(SwitchSceneOnTrigger), typeof(DemoEnterBattleTrigger));
            gate.transform.position = new Vector3(117f, g + 2.6f);
            Trigger(gate, 1.5f, 1.2f);
            var gateReturn = Obj("BattleGateReturn", root);
            gateReturn.transform.position = new Vector3(114f, g + 0.5f);
            var toBattle = Switch(gate, Scenes.SongBattle, 0, gateReturn);
            toBattle.enabled = false;
            Set(gate.GetComponent<DemoEnterBattleTrigger>(), "_switchSceneTrigger", toBattle);
        }

        static BoxCollider2D Trigger(GameObject go, float width, float height)
        {
            var box = go.GetComponent<BoxCollider2D>();
            box.size = new Vector2(width, height);
            box.isTrigger = true;
            return box;
        }

        static SwitchSceneOnTrigger Switch(GameObject go, string target, int returnId, GameObject returnPoint)
        {
            var trigger = go.GetComponent<SwitchSceneOnTrigger>();
            Set(trigger, "_targetSceneName", target);
            Set(trigger, "_returnId", returnId);
            Set(trigger, "_returnPoint", returnPoint);
            return trigger;
        }
    }
}

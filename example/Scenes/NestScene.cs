// Scene "p_platform_demo_nest", built as the engine would load it.
using TMPro;
using UnityEngine;
using UnityEngine.Video;
using static Example.SceneParts;

namespace Example
{
    public static class NestScene
    {
        public static void Build()
        {
            // The camera is kept so the intro video can render onto it.
            var camera = MainCamera(new Vector3(0, 0, -10));
            Spawn("EffectPool", Vector3.zero);

            var ground = Obj("Ground", null, typeof(BoxCollider2D));
            ground.transform.position = new Vector3(0, -3, 0);
            // The box is 30 wide and 1 high, centred at y -3, so its top is at y -2.5.
            ground.GetComponent<BoxCollider2D>().size = new Vector2(30, 1);
            ground.layer = LayerMask.NameToLayer(Layers.Ground);
            ground.tag = GroundTags.Dirt;

            // The bird sits in the nest, switched off until the intro lets it out. Its nest
            // animation is the walk-out, whose last frame hands control back.
            var player = Spawn("Player", new Vector3(-4, -2, 0));
            var walkOut = new AnimationClip { name = "NestWalkOut", length = 2f };
            walkOut.AddEvent(new AnimationEvent { time = 2f, functionName = "StopExitAnimation" });
            // Both events fire at t = 2, the clip's last moment. They are added in this order:
            // StopExitAnimation, then EnableMovement.
            walkOut.AddEvent(new AnimationEvent { time = 2f, functionName = "EnableMovement" });
            // As the default clip, the walk-out plays as soon as the animator runs.
            player.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController(walkOut) { defaultClip = walkOut };
            player.SetActive(false);

            // The way out to the jungle; coming back through it (return id 1) lands at its point.
            var exit = Obj("ExitToJungle", null, typeof(BoxCollider2D));
            exit.transform.position = new Vector3(9, -2, 0);
            exit.GetComponent<BoxCollider2D>().isTrigger = true;
            var returnPoint = Obj("ReturnPoint", exit.transform);
            // The return point at x 7 lies outside the trigger's default one-unit box, which spans
            // x 8.5 to 9.5.
            returnPoint.transform.position = new Vector3(7, -2, 0);
            var exitSwitch = exit.AddComponent<SwitchSceneOnTrigger>();
            Set(exitSwitch, "_targetSceneName", Scenes.DemoMainScene);
            Set(exitSwitch, "_returnPoint", returnPoint);
            Set(exitSwitch, "_returnId", 1);

            // The teaser plays on the camera, its sound through its own source.
            var video = Obj("IntroVideo", null, typeof(AudioSource), typeof(VideoPlayer));
            var videoSound = video.GetComponent<AudioSource>();
            videoSound.playOnAwake = false;
            var videoPlayer = video.GetComponent<VideoPlayer>();
            videoPlayer.clip = new VideoClip { name = "ingame_teaser", length = 20.0 };
            videoPlayer.targetCamera = camera;
            // The video's audio track 0 goes to the AudioSource on the same object.
            videoPlayer.SetTargetAudioSource(0, videoSound);

            var logo = Obj("GameLogo", null, typeof(SpriteRenderer));
            logo.transform.position = new Vector3(0, 1.5f, 0);
            var prompt = Obj("PressAnyKey", null, typeof(TextMeshPro));
            prompt.transform.position = new Vector3(0, -1, 0);
            prompt.GetComponent<TextMeshPro>().text = "Press any key";

            var initializer = Add<PlatformerInitializer>("PlatformerInitializer");

            var level = Obj("NestLevel");
            // The level object is inactive while its fields are set and is activated at the end,
            // so NestLevelScript wakes with every reference already filled.
            level.SetActive(false);
            var script = level.AddComponent<NestLevelScript>();
            Set(script, "_exitNestDialogue", "dialog/dialog_exit_nest");
            Set(script, "_playerBirb", player.GetComponent<PlatformerPlayer>());
            Set(script, "_videoSoundSource", videoSound);
            Set(script, "_videoPlayer", videoPlayer);
            Set(script, "_gameLogo", logo.GetComponent<SpriteRenderer>());
            Set(script, "_pressAnyKeyText", prompt.GetComponent<TextMeshPro>());
            Set(script, "_platformInitializer", initializer);
            // The trailer audio is 30 s long (44100 × 30 samples, stereo), while the video clip
            // runs 20 s.
            Set(script, "_trailerAudioClip", AudioClip.Create("ingame_teaser_audio", 44100 * 30, 2, 44100, false));
            level.SetActive(true);
        }
    }
}

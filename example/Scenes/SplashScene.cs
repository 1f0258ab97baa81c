// Scene "splash", built as the engine would load it.
using UnityEngine;
using static Example.SceneParts;

namespace Example
{
    public static class SplashScene
    {
        public static void Build()
        {
            MainCamera(new Vector3(0, 0, -10));

            // The logo object: its animation plays the jingle, then asks for the menu.
            var splash = Obj("Splash", null, typeof(SpriteRenderer));
            var sfx = splash.AddComponent<AudioSource>();
            sfx.playOnAwake = false;
            sfx.clip = AudioClip.Create("splash_jingle", 44100 * 2, 1, 44100, false);
            splash.AddComponent<SplashScreenScript>()._sfxPlayer = sfx;

            var clip = new AnimationClip { name = "SplashLogo", length = 3f };
            clip.AddEvent(new AnimationEvent { time = 0.5f, functionName = "PlaySound" });
            clip.AddEvent(new AnimationEvent { time = 2.5f, functionName = "LoadMainMenu" });
            var controller = new RuntimeAnimatorController(clip) { defaultClip = clip };
            splash.AddComponent<Animator>().runtimeAnimatorController = controller;
        }
    }
}

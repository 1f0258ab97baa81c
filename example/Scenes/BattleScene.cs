// Scene "p_battlesequence", built as the engine would load it.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using static Example.SceneParts;

namespace Example
{
    public static class BattleScene
    {
        // Music made to the songs' lengths (their files' comments): the battle ends at 25 s, the
        // karaoke tutorial at 29 s, the challenge tutorial at 22 s.
        const int Frequency = 44100;
        /// <summary>
        /// Creates a silent stereo clip of the given length at 44100 samples per second. For
        /// example, 25 s gives 25 × 44100 = 1,102,500 samples per channel, and 0.4 s gives 17,640.
        /// </summary>
        static AudioClip Music(string name, float seconds) => AudioClip.Create(name, (int)(seconds * Frequency), 2, Frequency, false);

        /// <summary>
        /// The camera, event system and effect pool are created active. Every other root is created
        /// inactive through Off, has its fields set, and is activated at the end. This means no
        /// script wakes before its references are in place.
        /// </summary>
        public static void Build()
        {
            // Objects are filled in while inactive, as a scene file's are, and woken in order at the end.
            var objects = new List<GameObject>();
            // Only parentless objects are recorded, because children wake with their root. An
            // object passed a parent here stays inactive unless its parent is activated.
            GameObject Off(string name, Transform parent = null)
            {
                var go = Obj(name, parent);
                go.SetActive(false);
                if (parent == null) objects.Add(go);
                return go;
            }

            MainCamera(new Vector3(0, 0, -10));
            EventSystem();
            Spawn("EffectPool", Vector3.zero);

            // Song controller: background and leader music sources, instrument, scorer, input.
            var controllerObject = Off("KaraokeController");
            // The controller is added while its object is inactive, so the Set calls below land
            // before it wakes.
            var controller = controllerObject.AddComponent<KaraokeController>();
            var background = Obj("BackgroundMusic", controllerObject.transform).AddComponent<AudioSource>();
            var leader = Obj("LeaderMusic", controllerObject.transform).AddComponent<AudioSource>();
            // Nothing plays by itself on activation; the playOnAwake flag is turned off on the
            // background, leader and instrument sources.
            background.playOnAwake = leader.playOnAwake = false;
            var instrumentSource = Obj("Instrument", controllerObject.transform).AddComponent<AudioSource>();
            instrumentSource.playOnAwake = false;
            var instrument = controllerObject.AddComponent<InstrumentPlayer>();
            var keySounds = new List<InstrumentPlayer.KeySoundPair>();
            // Each of the six keys and the wrong-note sound gets a 0.4 s clip named "note_" plus
            // the key.
            foreach (var key in new[] { "A", "S", "D", "Z", "X", "C", Constants.WrongSound })
            {
                keySounds.Add(new InstrumentPlayer.KeySoundPair { Key = key, Sound = Music("note_" + key, 0.4f) });
            }
            Set(instrument, "_audioSource", instrumentSource);
            Set(instrument, "_keySounds", keySounds.ToArray());
            var scorer = controllerObject.AddComponent<KaraokeScorer>();
            Set(controller, "_doNotLoadSongs", true);
            Set(controller, "_audioSource", background);
            Set(controller, "_leaderSource", leader);
            Set(controller, "_instrumentPlayer", instrument);
            Set(controller, "_kScorer", scorer);
            var input = controllerObject.AddComponent<KaraokeInput>();
            Set(input, "_kController", controller);

            // Challenge (dotty) mode root: dots laid out in the world by the three point layouts,
            // joined by curves, with the traveller riding them. Both mode roots are active from the start (the
            // tutorials take their display from them in Start); the challenge root wakes first, so each
            // display opens its own reaction canvas (the challenge one hides the profile).
            var dottyMode = Off("DottyMode");
            var randotsObject = Obj("RandotsDisplay", dottyMode.transform);
            // The display shares its object with the three point-layout components.
            var randots = randotsObject.AddComponent<RandotsDisplay>();
            randotsObject.AddComponent<PointCircular>();
            randotsObject.AddComponent<PointZigZag>();
            randotsObject.AddComponent<PointRandomPos>();
            var dottyUi = Obj("DottyUI", dottyMode.transform);
            dottyUi.AddComponent<RectTransform>().sizeDelta = new Vector2(1920, 1080);
            dottyUi.AddComponent<Canvas>();
            // Image is added before Button, so the button has a graphic. UiObject then adds the
            // Button, because none exists yet.
            Set(randots, "_startButton", UiObject<Button>("StartButton", dottyUi.transform, new Vector2(0, -400), typeof(Image)));
            Set(randots, "_countdownProgress", UiObject<Image>("Countdown", dottyUi.transform, new Vector2(0, 420)));
            // The challenge display's elapsed counter is a legacy Text, whereas the karaoke canvas
            // uses TextMeshProUGUI for the same field.
            Set(randots, "_elapsedTimeCounter", UiObject<Text>("ElapsedTime", dottyUi.transform, new Vector2(800, 480)));
            Set(randots, "_failText", UiObject<TextMeshProUGUI>("FailText", dottyUi.transform, new Vector2(0, -200)));
            Set(randots, "_closenessText", UiObject<TextMeshProUGUI>("ClosenessText", dottyUi.transform, new Vector2(0, -260)));
            // The challenge notes are held under a plain transform beneath the mode root, not
            // under its canvas.
            Set(randots, "_leaderNoteHolder", Obj("NoteHolder", dottyMode.transform).transform);
            Set(randots, "_displayNotePrefab", Prefab("RandotNote"));
            Set(randots, "_lineMaterial", new Material { name = "CurveLine" });
            var traveller = Obj("Traveller", dottyMode.transform);
            traveller.AddComponent<SpriteRenderer>();
            Set(randots, "_traveller", traveller);

            // Karaoke mode root: the screen-space note display.
            var karaokeMode = Off("KaraokeMode");
            var karaokeCanvasObject = Obj("KaraokeCanvas", karaokeMode.transform);
            karaokeCanvasObject.AddComponent<RectTransform>().sizeDelta = new Vector2(1920, 1080);
            karaokeCanvasObject.AddComponent<Canvas>();
            var karaokeCanvas = karaokeCanvasObject.AddComponent<KaraokeCanvas>();
            Set(karaokeCanvas, "_startButton", UiObject<Button>("StartButton", karaokeCanvasObject.transform, new Vector2(0, -400), typeof(Image)));
            Set(karaokeCanvas, "_countdownProgress", UiObject<Image>("Countdown", karaokeCanvasObject.transform, new Vector2(0, 420)));
            Set(karaokeCanvas, "_elapsedTimeCounter", UiObject<TextMeshProUGUI>("ElapsedTime", karaokeCanvasObject.transform, new Vector2(800, 480)));
            // The leader holder is at y 200 and the player holder at y 20. Each indicator below
            // sits 70 canvas units above its holder (270 and 90).
            Set(karaokeCanvas, "_leaderNoteHolder", UiObject<RectTransform>("LeaderNoteHolder", karaokeCanvasObject.transform, new Vector2(-400, 200)));
            Set(karaokeCanvas, "_playerNoteHolder", UiObject<RectTransform>("PlayerNoteHolder", karaokeCanvasObject.transform, new Vector2(-60, 20)));
            Set(karaokeCanvas, "_leaderNoteIndicator", UiObject<RectTransform>("LeaderIndicator", karaokeCanvasObject.transform, new Vector2(-400, 270), typeof(Image)));
            Set(karaokeCanvas, "_playerNoteIndicator", UiObject<RectTransform>("PlayerIndicator", karaokeCanvasObject.transform, new Vector2(-60, 90), typeof(Image)));
            Set(karaokeCanvas, "_failText", UiObject<TextMeshProUGUI>("FailText", karaokeCanvasObject.transform, new Vector2(0, -200)));
            Set(karaokeCanvas, "_closenessText", UiObject<TextMeshProUGUI>("ClosenessText", karaokeCanvasObject.transform, new Vector2(0, -260)));
            Set(karaokeCanvas, "_displayNotePrefab", Prefab("KaraokeDisplayNote"));
            Set(karaokeCanvas, "_indicatorPrefab", Prefab("KaraokeIndicator"));
            Set(karaokeCanvas, "_indicatorJumpRunupTime", 0.3f);
            Set(karaokeCanvas, "_maximumHolderWidth", 800f);
            Set(karaokeCanvas, "_noteSeparationDistance", 300f);

            // Tutorials: DemoPeaBattleSequence finds them; each runs on its own mode root.
            var karaokeTutorial = Off("KaraokeTutorial").AddComponent<KaraokeTutorial>();
            Set(karaokeTutorial, "_karaokeMode", karaokeMode);
            Set(karaokeTutorial, "_tutorialBgm", Music("bgm_tutorial_karaoke", 29f));
            var dottyTutorial = Off("DottyModeTutorial").AddComponent<DottyModeTutorial>();
            // The tutorial's field named _karaokeMode receives the challenge root here.
            Set(dottyTutorial, "_karaokeMode", dottyMode);
            Set(dottyTutorial, "_tutorialBgm", Music("bgm_tutorial_dotty", 22f));

            // Lyrics line over the stage.
            var lyricsCanvas = Off("LyricsCanvas");
            lyricsCanvas.AddComponent<RectTransform>().sizeDelta = new Vector2(1920, 1080);
            lyricsCanvas.AddComponent<Canvas>();
            var lyrics = lyricsCanvas.AddComponent<LyricsDisplay>();
            // At y -440 the lyrics sit 100 units above the bottom edge of the 1080-high canvas,
            // since half the height is 540.
            Set(lyrics, "_lyricsText", UiObject<TextMeshProUGUI>("Lyrics", lyricsCanvas.transform, new Vector2(0, -440)));

            // The pea dancer walks in from the right when the song begins and changes dance each sequence.
            var dancer = Off("PeaDancer");
            // The dancer starts at x 11, to the right of the camera, which is centred at x 0.
            dancer.transform.position = new Vector3(11f, -3f, 0f);
            dancer.AddComponent<SpriteRenderer>();
            var dancerAnimator = dancer.AddComponent<Animator>();
            // The controller holds three looping one-second clips, PeaDance0 to PeaDance2.
            dancerAnimator.runtimeAnimatorController = Dances("PeaDance", 3);
            var danceDetector = dancer.AddComponent<DanceDetector>();
            Set(danceDetector, "_kController", controller);
            Set(danceDetector, "_animator", dancerAnimator);

            // Peacocks wait below the stage (hide point) and jump up to the end point.
            var reactorObject = Off("PeacockDancers");
            var jumpTop = Obj("JumpTop", reactorObject.transform);
            // The jump top is at y 1 and the jump end at y -2.5. The hide point is at y -8, the
            // same height the peacocks start at.
            jumpTop.transform.position = new Vector3(0f, 1f, 0f);
            var jumpEnd = Obj("JumpEnd", reactorObject.transform);
            jumpEnd.transform.position = new Vector3(0f, -2.5f, 0f);
            var hide = Obj("Hide", reactorObject.transform);
            hide.transform.position = new Vector3(0f, -8f, 0f);
            for (var i = 0; i < 2; i++)
            {
                var peacock = Obj("UnclePea" + (i + 1), reactorObject.transform);
                // The two peacocks start at x -7 and x -4.
                peacock.transform.position = new Vector3(-7f + 3f * i, -8f, 0f);
                peacock.AddComponent<SpriteRenderer>();
                peacock.AddComponent<Animator>().runtimeAnimatorController = Dances("PeacockDance", 3);
                // Each peacock gets a child "Tail" object carrying a SortingGroup.
                Obj("Tail", peacock.transform).AddComponent<SortingGroup>();
            }
            var reactor = reactorObject.AddComponent<PeacockDancersReactor>();
            Set(reactor, "_jumpTopPoint", jumpTop.transform);
            Set(reactor, "_jumpEndPoint", jumpEnd.transform);
            Set(reactor, "_hidePoint", hide.transform);

            // The demo's battle sequence.
            var sequence = Off("DemoPeaBattleSequence").AddComponent<DemoPeaBattleSequence>();
            Set(sequence, "_karaokeMode", karaokeMode);
            Set(sequence, "_dottyMode", dottyMode);
            Set(sequence, "_peaDancer", dancer);
            // All three songs get 25 s clips.
            Set(sequence, "_battleBgm", Music("bgm_battle", 25f));
            Set(sequence, "_leaderBgmKaraoke", Music("bgm_leader_karaoke", 25f));
            Set(sequence, "_leaderBgmDotty", Music("bgm_leader_dotty", 25f));

            // Roots wake in the order they were created: KaraokeController, DottyMode,
            // KaraokeMode, KaraokeTutorial, DottyModeTutorial, LyricsCanvas, PeaDancer,
            // PeacockDancers, DemoPeaBattleSequence. Moving an Off call changes this order.
            foreach (var go in objects) go.SetActive(true);
        }

        /// <summary>
        /// Adds and positions a RectTransform, then the extra components, and only then looks up T.
        /// The lookup can therefore return one of those already added. For example,
        /// UiObject&lt;RectTransform&gt;(..., typeof(Image)) returns the rect it just added, and T
        /// is added only when it is missing.
        /// </summary>
        static T UiObject<T>(string name, Transform parent, Vector2 position, params System.Type[] extra) where T : Component
        {
            var go = Obj(name, parent);
            var rect = go.AddComponent<RectTransform>();
            rect.anchoredPosition = position;
            foreach (var type in extra) go.AddComponent(type);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        /// <summary>
        /// Builds a controller with count looping one-second clips named name plus index. For
        /// example, ("PeacockDance", 3) gives PeacockDance0, PeacockDance1 and PeacockDance2.
        /// </summary>
        static RuntimeAnimatorController Dances(string name, int count)
        {
            var clips = new AnimationClip[count];
            for (var i = 0; i < count; i++)
            {
                clips[i] = new AnimationClip { name = name + i, length = 1f, isLooping = true };
            }
            return new RuntimeAnimatorController(clips);
        }
    }
}

// Scene "rhythm", built as the engine would load it.
using UnityEngine;
using UnityEngine.UI;
using static Example.SceneParts;

namespace Example
{
    public static class RhythmScene
    {
        /// <summary>
        /// Builds the rhythm scene: a camera, an event system, the hit marker and scrolling note
        /// holder, the rhythm display, a silent music source and the karaoke object whose
        /// controller the Start button begins.
        /// </summary>
        public static void Build()
        {
            MainCamera(new Vector3(0, 0, -10));
            var events = EventSystem();

            // The hit line at the left: the note holder starts there and scrolls left, so each
            // note crosses the marker at its player time.
            var marker = Obj("StartMarker");
            // x -6 puts the hit line to the left of the camera's centre at x 0.
            marker.transform.position = new Vector3(-6, 0, 0);
            var holder = Obj("PlayerNoteHolder");
            holder.transform.position = marker.transform.position;

            var canvas = Obj("RhythmDisplay", null, typeof(Canvas), typeof(RhythmDisplay));
            var display = canvas.GetComponent<RhythmDisplay>();
            var start = Add<Button>("StartButton", canvas.transform);
            Add<Text>("Text", start.transform).text = "Start";
            Set(display, "_startButton", start);
            Set(display, "_countdownProgress", Add<Image>("CountdownProgress", canvas.transform));
            Set(display, "_elapsedTimeCounter", Add<Text>("ElapsedTime", canvas.transform));
            Set(display, "_playerNoteHolder", holder.transform);
            Set(display, "_displayNotePrefab", Prefab("RhythmNote"));
            Set(display, "_startMarker", marker);
            Set(display, "_failText", Add<Text>("FailText", canvas.transform));
            Set(display, "_closenessText", Add<Text>("ClosenessText", canvas.transform));
            events.firstSelectedGameObject = start.gameObject;

            var music = Add<AudioSource>("Music");
            music.playOnAwake = false;
            // This is the same clip as in the recorder scene: 25 seconds at 44100 Hz, one channel,
            // with no sample data written.
            music.clip = AudioClip.Create("peadance", 25 * 44100, 1, 44100, false);

            // Scorer, controller and input share one object. The controller's field points to the
            // scorer, and the input's field points to the controller.
            var karaoke = Obj("Karaoke", null, typeof(KaraokeScorer), typeof(KaraokeController), typeof(KaraokeInput));
            var controller = karaoke.GetComponent<KaraokeController>();
            Set(controller, "_testDataFilename", "songs/song_peadance_easy");
            Set(controller, "_promptBeatFilename", "songs/prompt_peadance_easy");
            Set(controller, "_kCanvas", display);
            Set(controller, "_audioSource", music);
            // The leader part gets its own AudioSource, made as a child of the karaoke object and
            // kept apart from Music.
            Set(controller, "_leaderSource", Add<AudioSource>("LeaderMusic", karaoke.transform));
            Set(controller, "_instrumentPlayer", Instrument("Instrument"));
            Set(controller, "_kScorer", karaoke.GetComponent<KaraokeScorer>());
            Set(karaoke.GetComponent<KaraokeInput>(), "_kController", controller);

            // The button's persistent call: KaraokeController.BeginGame(true).
            start.onClick.AddListener(() => controller.BeginGame(true));
        }

        /// <summary>
        /// An instrument with a sound for each note key and the wrong-note sound.
        /// </summary>
        internal static InstrumentPlayer Instrument(string name)
        {
            // The returned InstrumentPlayer uses the AudioSource on its own object, which does not
            // play when the scene loads.
            var go = Obj(name, null, typeof(AudioSource), typeof(InstrumentPlayer));
            go.GetComponent<AudioSource>().playOnAwake = false;
            // There are seven keys: the six note keys A S D Z X C, then Constants.WrongSound for a
            // wrong note. The sounds array holds one entry per key, in this order.
            var keys = new[] { "A", "S", "D", "Z", "X", "C", Constants.WrongSound };
            var sounds = new InstrumentPlayer.KeySoundPair[keys.Length];
            for (var i = 0; i < keys.Length; i++)
            {
                // Each clip is 22050 samples at 44100 Hz on one channel, so half a second long,
                // and is named after its key, for example note_A.
                sounds[i] = new InstrumentPlayer.KeySoundPair
                {
                    Key = keys[i],
                    Sound = AudioClip.Create("note_" + keys[i], 22050, 1, 44100, false)
                };
            }
            var player = go.GetComponent<InstrumentPlayer>();
            // The player is handed its object's own AudioSource and the key and sound pairs built
            // above.
            Set(player, "_audioSource", go.GetComponent<AudioSource>());
            Set(player, "_keySounds", sounds);
            return player;
        }
    }
}

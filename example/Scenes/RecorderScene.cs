// Scene "recorder", built as the engine would load it.
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Example.SceneParts;

namespace Example
{
    public static class RecorderScene
    {
        /// <summary>
        /// Builds the recorder scene in place: a camera, an event system, a silent music source,
        /// the karaoke canvas and the notes recorder, wired so that the Record button starts
        /// recording.
        /// </summary>
        public static void Build()
        {
            MainCamera(new Vector3(0, 0, -10));
            var events = EventSystem();

            var music = Add<AudioSource>("Music");
            music.playOnAwake = false;
            // AudioClip.Create with 25 * 44100 samples at 44100 Hz on one channel gives a clip 25
            // seconds long; no sample data is written here.
            music.clip = AudioClip.Create("peadance", 25 * 44100, 1, 44100, false);

            // The karaoke canvas only shows the recording clock here.
            var canvas = Obj("KaraokeCanvas", null, typeof(Canvas), typeof(KaraokeCanvas));
            var display = canvas.GetComponent<KaraokeCanvas>();
            var start = Add<Button>("StartButton", canvas.transform);
            Add<Text>("Text", start.transform).text = "Record";
            Set(display, "_startButton", start);
            Set(display, "_elapsedTimeCounter", Add<TextMeshProUGUI>("ElapsedTime", canvas.transform));
            // The two indicators are passed as the RectTransforms of plain Images, not as the
            // Image components themselves.
            Set(display, "_leaderNoteIndicator", Add<Image>("LeaderIndicator", canvas.transform).rectTransform);
            Set(display, "_playerNoteIndicator", Add<Image>("PlayerIndicator", canvas.transform).rectTransform);
            Set(display, "_failText", Add<TextMeshProUGUI>("FailText", canvas.transform));
            Set(display, "_closenessText", Add<TextMeshProUGUI>("ClosenessText", canvas.transform));
            // Making the Record button the first selected object lets keyboard or gamepad
            // navigation press it without a mouse.
            events.firstSelectedGameObject = start.gameObject;

            // The reaction canvas that KaraokeCanvas opens subscribes to a combo counter on Start.
            var recorder = Obj("NotesRecorder", null, typeof(NotesRecorder), typeof(KaraokeComboCounter)).GetComponent<NotesRecorder>();
            // The recorder is given the same Music source and canvas built above; the output path
            // is passed as written.
            Set(recorder, "_audioSource", music);
            Set(recorder, "_kCanvas", display);
            Set(recorder, "_outputFile", "songs/recorded_notes.txt");

            // The button's persistent call: NotesRecorder.BeginRecording.
            start.onClick.AddListener(recorder.BeginRecording);
        }
    }
}

/*
 * Plays the prototype scenes through keys, mouse and elapsed frames, and checks the results in
 * scene objects and the console log. The grid helpers index tiles by row and column and find the
 * tile two units from a given object. The grid test builds its typed walk with a breadth-first
 * search and finds its dragged word through Spell's depth-first search. Counts of log entries,
 * taken with Count, stand for events such as new grids and hits. The recorder test sets aside any
 * existing recordings file and restores or deletes it in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The prototype scenes: grid game, rhythm display, song selector, notes recorder.
/// </summary>
public class ProtoTests : GameTest
{
    /// <summary>
    /// Counts occurrences as pieces minus one. For "a,b,a" with part "a", Split gives 3 pieces, so
    /// the count is 2.
    /// </summary>
    static int Count(string text, string part) => text.Split(part).Length - 1;

    /// <summary>
    /// ToDictionary throws if two tiles share a row and column, so duplicate tiles fail the test.
    /// </summary>
    static Dictionary<(int, int), GridNote> Tiles() =>
        UnityEngine.Object.FindObjectsOfType<GridNote>().ToDictionary(t => (t.Row, t.Column));

    /// <summary>
    /// Manhattan distance 1: (2,3) and (2,4) are adjacent, while (2,3) and (3,4) are not.
    /// </summary>
    internal static bool Adjacent(GridNote a, GridNote b) => Math.Abs(a.Row - b.Row) + Math.Abs(a.Column - b.Column) == 1;

    /// <summary>
    /// Single needs exactly one tile at distance 2, within 0.01. Zero or several tiles throw.
    /// </summary>
    static GridNote TileBeside(Vector3 position, IEnumerable<GridNote> tiles) =>
        tiles.Single(t => Mathf.Abs(Vector3.Distance(t.transform.position, position) - 2f) < 0.01f);

    // A walk over adjacent tiles, none twice, spelling the word.
    internal static List<GridNote> Spell(string word, List<GridNote> walk, IEnumerable<GridNote> tiles)
    {
        // Each call extends the walk by a tile that carries the next letter, is unused and is
        // adjacent to the last tile. A new list per branch keeps a failed branch from changing the
        // others. Null means no walk spells the word.
        if (walk.Count == word.Length) return walk;
        foreach (var t in tiles)
        {
            if (t.Note != word[walk.Count].ToString() || walk.Contains(t)) continue;
            if (walk.Count > 0 && !Adjacent(walk[^1], t)) continue;
            var found = Spell(word, new List<GridNote>(walk) { t }, tiles);
            if (found != null) return found;
        }
        return null;
    }

    [Fact]
    public void GridTypedWalkReachesExitAndDragSpellsSequence()
    {
        Load("grid");
        Step();
        var controller = Find<GridGameController>();
        var token = GameObject.Find("GridToken(Clone)").transform;
        var tiles = Tiles();
        // The first tile stands one separation right of the origin.
        Assert.Equal(GameObject.Find("GridOrigin").transform.position + new Vector3(2f, 0f, 0f), tiles[(0, 0)].transform.position);

        // Typed letters: from the tile beside the token to the tile beside the exit, breadth first.
        var entry = TileBeside(token.position, tiles.Values);
        var goal = TileBeside(GameObject.Find("GridExit(Clone)").transform.position, tiles.Values);
        // Maps each reached tile to the tile it was reached from, with entry mapped to null. The
        // search covers every tile reachable from entry.
        var from = new Dictionary<GridNote, GridNote> { { entry, null } };
        var queue = new Queue<GridNote>(new[] { entry });
        while (queue.Count > 0)
        {
            var t = queue.Dequeue();
            foreach (var n in tiles.Values.Where(n => Adjacent(t, n) && !from.ContainsKey(n)))
            {
                from[n] = t;
                queue.Enqueue(n);
            }
        }
        var path = new List<GridNote>();
        // Following predecessors back from goal and inserting each at the front gives
        // entry-to-goal order. A goal that entry cannot reach makes the lookup throw
        // KeyNotFoundException.
        for (var t = goal; t != null; t = from[t]) path.Insert(0, t);
        foreach (var tile in path)
        {
            // Each tile's note is a key name. Tapping it moves the token onto that tile within
            // 0.45 s.
            Tap((KeyCode)Enum.Parse(typeof(KeyCode), tile.Note));
            Run(0.45f);
            Assert.Equal(tile.transform.position, token.position);
        }
        // At the exit, movement stops until a second Endpoint entry marks a new grid.
        Assert.False(controller.CanMove);
        RunUntil(() => Count(Log, "Endpoint:") == 2, 2f, "a new grid after the exit");
        Assert.True(controller.CanMove);

        // The drag: one tile a bar, in the bar's last part (music time 1.4 on).
        Step();
        var bgm = GameObject.Find("BGM").GetComponent<AudioSource>();
        var required = controller.RequiredSequence;
        var walk = Spell(required, new List<GridNote>(), Tiles().Values);
        for (var i = 0; i < walk.Count; i++)
        {
            // Waiting for the music time to drop below 1.4 (a new bar) and then reach 1.5 puts
            // each tile in the bar's last part. The first press holds the button down for the
            // whole drag.
            RunUntil(() => bgm.time < 1.4f, 2.1f, "the next bar");
            RunUntil(() => bgm.time >= 1.5f, 2.1f, "the beat");
            Input.mousePosition = walk[i].transform.position;
            if (i == 0) Input.PressMouse(0);
            Step();
        }
        Input.ReleaseMouse(0);
        Step();
        // One hit per tile, no wrong message, and a third grid after the word.
        Assert.Equal(walk.Count, Count(Log, "[RDN] Hit!"));
        Assert.DoesNotContain("You are wrong", Log);
        Assert.Equal(3, Count(Log, "Endpoint:"));
        AssertNoExceptions();
    }

    [Fact]
    public void RhythmNotesScrollAndShowHitsAndMisses()
    {
        Load("rhythm");
        Tap(KeyCode.Return);
        var controller = Find<KaraokeController>();
        Assert.True(controller.GameStarted);
        var holder = GameObject.Find("PlayerNoteHolder").transform;
        var first = controller.CurrentKData.Sequences[0];
        var x0 = holder.position.x;

        RunUntil(() => controller.ElapsedTime >= first.PlayerNoteTimes[0] - 0.01f, 6f, "the first player note");
        var note0 = GameObject.Find("LNote0");
        // The note reaches the start marker (where the holder began) at its time.
        Assert.InRange(note0.transform.position.x - x0, -0.2f, 0.2f);
        Assert.True(holder.position.x < x0);
        // Tapping the note's letter at its time marks it hit and rates it Excellent.
        Tap((KeyCode)Enum.Parse(typeof(KeyCode), first.Notes[0].ToString()));
        Assert.True(note0.GetComponent<RhythmDisplayNote>().IsHit);
        Assert.Equal("Excellent", GameObject.Find("ClosenessText").GetComponent<Text>().text);

        // The second note is left to pass: missed, it turns red and the fail text says so.
        RunUntil(() => controller.ElapsedTime > first.PlayerNoteTimes[1] + KaraokeReader.MaximumNoteDuration, 2f, "the second note to pass");
        var red = GameObject.Find("LNote1").GetComponent<SpriteRenderer>().color;
        // Only the colour channels are compared; alpha is left out.
        Assert.Equal(Color.red, new Color(red.r, red.g, red.b));
        var fail = GameObject.Find("FailText").GetComponent<Text>();
        Assert.Equal("MISSED!", fail.text);
        Assert.Equal(1f, fail.color.a);
        Assert.Equal(1, controller.KScorer.CorrectHits);
        Assert.Equal(1, controller.KScorer.MissedHits);
        AssertNoExceptions();
    }

    [Fact]
    public void SelectorListsSongsAndLoadsTheRhythmSceneWithThePickedBeatMap()
    {
        Load("selector");
        Step();
        var buttons = UnityEngine.Object.FindObjectsOfType<SongSelectButton>();
        var songs = Resources.LoadAll<TextAsset>("songs").Select(t => t.name).Where(n => n.StartsWith("song_"));
        // The buttons match the song_ text assets under songs, in any order.
        Assert.Equal(songs.OrderBy(s => s), buttons.Select(b => b.SongName).OrderBy(s => s));

        // Click a song whose notes differ from the rhythm scene's default, then Go.
        var picked = buttons.Single(b => b.SongName == "song_peadance_dotty_tutorial");
        Click(picked.transform.position);
        Assert.Equal(Color.yellow, picked.MainButton.image.color);
        Assert.All(buttons.Where(b => b != picked), b => Assert.Equal(Color.white, b.MainButton.image.color));
        AssertNoExceptions();

        // Go loads the rhythm scene. After Return, its sequences are the picked song's notes, the
        // start is logged as scheduled 6.5 ahead, and the came-from-menu save reads 0.
        Click(GameObject.Find("GoButton").transform.position);
        Assert.Equal("rhythm", SceneManager.GetActiveScene().name);
        Tap(KeyCode.Return);
        var notes = Find<KaraokeController>().CurrentKData.Sequences.Select(s => s.Notes);
        Assert.Equal(new[] { "ASD", "ZXC", "ASZX", "DCSA" }, notes);
        Assert.Contains("[KC] Scheduled for 6.5 from now", Log);
        Assert.Equal(0, PlayerPrefs.GetInt(Constants.Save_CameFromMenu));
        AssertNoExceptions();
    }

    /// <summary>
    /// Presses and releases on separate frames, with the pointer at the given world position.
    /// </summary>
    void Click(Vector3 position)
    {
        Input.mousePosition = position;
        Input.PressMouse(0);
        Step();
        Input.ReleaseMouse(0);
        Step();
    }

    [Fact]
    public void RecorderWritesSequencesThatReadBack()
    {
        // A recording the user made is put aside and given back afterwards.
        var file = Path.Combine(Application.dataPath, "Resources", "songs", "recorded_notes.txt");
        var userCopy = File.Exists(file) ? File.ReadAllBytes(file) : null;
        // File.Delete does nothing for a missing file, so the test starts without a recording
        // either way.
        File.Delete(file);
        try
        {
            Load("recorder");
            var clock = GameObject.Find("ElapsedTime").GetComponent<TextMeshProUGUI>();
            Tap(KeyCode.Return);
            RunUntil(() => clock.text != "", 2.5f, "the recording to start");
            var times = new List<float>();
            // Escape, held for 0.3 s, splits the sequences. Each letter's time is read from the
            // clock on the frame it is pressed.
            foreach (var key in new[] { KeyCode.A, KeyCode.S, KeyCode.Escape, KeyCode.Z, KeyCode.X, KeyCode.C, KeyCode.Escape })
            {
                Run(0.5f);
                if (key == KeyCode.Escape)
                {
                    Input.Press(key);
                    Run(0.3f);
                    Input.Release(key);
                    Step();
                    continue;
                }
                Input.Press(key);
                Step();
                times.Add(float.Parse(clock.text, System.Globalization.CultureInfo.InvariantCulture));
                Input.Release(key);
            }
            // The held Escapes write nothing; the file appears only after the final Escape tap.
            Assert.False(File.Exists(file));
            Tap(KeyCode.Escape);
            Assert.True(File.Exists(file));

            var data = KaraokeReader.ReadKaraokeFile("songs/recorded_notes");
            Assert.Equal(2, data.Sequences.Length);
            Assert.Equal("AS", data.Sequences[0].Notes);
            Assert.Equal("ZXC", data.Sequences[1].Notes);
            var read = data.Sequences.SelectMany(s => s.LeaderNoteTimes).ToArray();
            Assert.Equal(times.Count, read.Length);
            // Each time read back lies within 0.011 of the clock at its press.
            for (var i = 0; i < read.Length; i++) Assert.InRange(read[i], times[i] - 0.011f, times[i] + 0.011f);
            // The second sequence starts about 0.5 s before its first note, which is times[2], the
            // Z press.
            Assert.InRange(data.Sequences[1].StartTime, times[2] - 0.511f, times[2] - 0.489f);
            // The first player note comes 2 s after the first leader note, compared to 3 decimals.
            Assert.Equal(read[0] + 2f, data.Sequences[0].PlayerNoteTimes[0], 3);
            AssertNoExceptions();
        }
        finally
        {
            // Puts the user's recording back if there was one, and otherwise removes the test's
            // file.
            if (userCopy != null) File.WriteAllBytes(file, userCopy);
            else File.Delete(file);
        }
    }
}

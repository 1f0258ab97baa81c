/*
 * Covers the beat-map reader, the timing model of a karaoke sequence and the grid game's rules.
 * The map tests write text into a throwaway Resources folder, read it back through KaraokeReader
 * and check the parsed fields, the derived player times and parsing that does not depend on
 * culture. The sequence tests build KaraokeSequence objects directly with a fixed rhythm and probe
 * them at chosen times. The grid tests load the "grid" scene, collect its GridNote tiles and drive
 * GridGameController with letters, moves and beat-timed drags, using ProtoTests' adjacency and
 * spelling helpers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules under the song jobs and the grid game: reading beat maps, a sequence's timing, and the
/// grid's letters, moves and drag checks.
/// </summary>
public class ReaderTests : GameTest
{
    /// <summary>
    /// With the default sequence this gives the bounds the theory checks: the last player note at 5
    /// plus Half ends the sequence at 5.16, and the player's time opens at 4 minus Half, which is
    /// 3.84.
    /// </summary>
    const float Half = 0.16f; // half of KaraokeReader.MaximumNoteDuration

    // Reads the text as a beat map from a Resources folder of its own.
    static KaraokeReader.KaraokeData Read(string text, bool lyrics)
    {
        // The old path is saved so the finally block can restore it even if the read throws;
        // otherwise later tests would look in a deleted folder.
        var old = Engine.DataPath;
        // A fresh GUID-named folder keeps repeated or parallel runs from sharing or overwriting
        // one map file.
        var dir = Path.Combine(Path.GetTempPath(), "reader-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(dir, "Resources", "songs"));
        // The file sits at Resources/songs/map.txt, which the reader reaches as "songs/map" with
        // no extension; that is the Filename the first test asserts.
        File.WriteAllText(Path.Combine(dir, "Resources", "songs", "map.txt"), text);
        try
        {
            Engine.DataPath = dir;
            // The read happens inside try, before finally deletes the folder.
            return KaraokeReader.ReadKaraokeFile("songs/map", lyrics);
        }
        finally
        {
            Engine.DataPath = old;
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void ReaderSkipsCommentsAndDerivesPlayerTimesFromOffsets()
    {
        // Each row is start, leader times joined by '|', offset and notes. The text mixes CRLF and
        // LF and leaves a trailing space after "ZX". The two '#' lines drop out, leaving two
        // sequences, and the notes come back trimmed.
        var data = Read("# start,times,offset,notes\r\n1.0,2.0|2.5|3.0,2.5,ASD\r\n# between\r\n6.5,7.0|7.5,3,ZX \r\n", false);
        Assert.Equal("songs/map", data.Filename);
        Assert.Equal(2, data.Sequences.Length);
        Assert.Equal(new[] { false, false }, data.LeaderSequencePlayed);
        var a = data.Sequences[0];
        var b = data.Sequences[1];
        Assert.Equal(new[] { 1f, 6.5f }, new[] { a.StartTime, b.StartTime });
        Assert.Equal(new[] { 2.5f, 3f }, new[] { a.TimeBetweeenCorrespondingNote, b.TimeBetweeenCorrespondingNote });
        Assert.Equal(new[] { 2f, 2.5f, 3f }, a.LeaderNoteTimes);
        // Player times are leader times plus the offset: 2.0+2.5=4.5, 2.5+2.5=5 and 3.0+2.5=5.5;
        // in the second row, 7.0+3=10 and 7.5+3=10.5.
        Assert.Equal(new[] { 4.5f, 5f, 5.5f }, a.PlayerNoteTimes);
        Assert.Equal(new[] { 10f, 10.5f }, b.PlayerNoteTimes);
        Assert.Equal(new[] { "ASD", "ZX" }, new[] { a.Notes, b.Notes });
        // The total is 3+2=5 notes, and the last note time is the final player note of the last
        // sequence, 10.5.
        Assert.Equal(5, data.GetTotalNoteCount());
        Assert.Equal(10.5f, data.GetLastNoteTime());
        // A missing resource yields null here, read through the overload without the lyrics flag.
        Assert.Null(KaraokeReader.ReadKaraokeFile("songs/no_such_map"));

        // Times keep their dots where the system writes decimal commas.
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        // Under de-DE the comma is the decimal separator, so these asserts pass only if both
        // parsing and ToString use dots whatever the culture; ToString writes three decimals.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            a = Read("1.0,2.0|2.5|3.0,2.5,ASD\n", false).Sequences[0];
            Assert.Equal(new[] { 4.5f, 5f, 5.5f }, a.PlayerNoteTimes);
            Assert.Equal("1.000,2.000|2.500|3.000,2.500,ASD", a.ToString());
        }
        finally
        {
            // Restoring the culture in finally keeps the rest of the run from going on under
            // de-DE.
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void ReaderSplitsLyricsIntoWordsAndSyllables()
    {
        // In the lyrics field '|' splits words, '>' becomes a comma inside the word, and ';' marks
        // a syllable break that stays in the word but vanishes from the sentence. The four leader
        // times match the four syllables, hence NoteCount 4 for three words.
        var data = Read("# lyrics\n1.0,2.0|2.5|3.0|3.5,2.5,Hop>|pea;cock|sing\n", true);
        var s = data.Sequences[0];
        Assert.Equal(new[] { "Hop,", "pea;cock", "sing" }, s.Lyrics);
        Assert.Equal("Hop, peacock sing", s.GetSentence());
        Assert.Equal(new[] { "Hop,", "pea", "cock", "sing" }, s.GetLyricSyllables());
        Assert.Equal(4, s.NoteCount);
    }

    // Leader 2, 2.5, 3 from 1.0; player 2 s later: 4, 4.5, 5.
    static KaraokeReader.KaraokeSequence Sequence(float start = 1f, string notes = "ASD", params float[] times)
    {
        // The 2 s offset is fixed here; callers vary only the start, the notes and the leader
        // times.
        var s = new KaraokeReader.KaraokeSequence { StartTime = start, TimeBetweeenCorrespondingNote = 2f };
        // An empty params array falls back to the default rhythm, so Sequence() gives the layout
        // traced above.
        s.LeaderNoteTimes = times.Length > 0 ? times : new[] { 2f, 2.5f, 3f };
        s.Notes = notes;
        return s;
    }

    [Theory]
    [InlineData(0.9f, "", -1, false)]     // before the sequence
    [InlineData(1.95f, "A", 0, false)]    // leader window before note 0
    [InlineData(2.1f, "", -1, false)]     // between leader windows
    [InlineData(3.5f, "-", -1, false)]    // interval: after the last leader note, before the player's window
    [InlineData(4.2f, "", -1, true)]      // player time, between windows
    [InlineData(4.45f, "S", 1, true)]     // player window before note 1
    [InlineData(5.2f, "", -1, false)]     // past the end and its half window
    public void SequenceCurrentNoteByTime(float time, string note, int index, bool isPlayer)
    {
        var s = Sequence();
        // Worked cases with Half 0.16: 1.95 lies within 0.16 before leader note 2.0, so it gives
        // A; 4.45 lies before player note 4.5, so it gives S; 4.2 falls past 4.16 and before 4.34,
        // which is player time with no note open.
        Assert.Equal(note, s.GetCurrentNote(time, out var i, out var player));
        Assert.Equal(index, i);
        Assert.Equal(isPlayer, player);
        // The sequence spans from its start, 1, to 5.16, and the interval runs from the last
        // leader note, 3, up to 3.84.
        Assert.Equal(time >= 1f && time <= 5f + Half, s.IsTimeWithinSequence(time));
        Assert.Equal(time >= 3f && time <= 4f - Half, s.IsInInterval(time));
    }

    [Fact]
    public void SequenceTimingIntervalDurationsAndNextPlayableNote()
    {
        var s = Sequence();
        // The interval is the player's start, 4, minus the last leader note, 3, which is 1 s.
        Assert.Equal(1f, s.PostLeaderInterval);
        Assert.Equal(3f, s.GetIntervalStartTime());
        Assert.Equal(4f, s.GetPlayerStartTime());
        Assert.Equal(5f, s.GetEndTime());
        Assert.True(s.IsInLeaderTime(2.9f));
        Assert.False(s.IsInLeaderTime(3.1f));
        // Player time opens Half early at 3.84, so 3.9 counts and 3.8 does not; leader time
        // already ended at 3.
        Assert.True(s.IsInPlayerTime(3.9f));
        Assert.False(s.IsInPlayerTime(3.8f));
        Assert.Equal(new[] { 1.5f, 1.5f, 1f }, Sequence(0f, "ASD", 1f, 2f, 4f).NoteDurations);

        // The next playable note: its late window still open, neither hit nor missed.
        Assert.Equal(0, s.GetNextPlayableNoteId(3f));
        // Note 0 at 4 stays playable until 4.16; just past that, note 1 becomes the next.
        Assert.Equal(0, s.GetNextPlayableNoteId(4f + Half - 0.001f));
        Assert.Equal(1, s.GetNextPlayableNoteId(4f + Half + 0.001f));
        // A hit note is skipped, and once note 2 is also marked missed nothing is left, so the
        // result is -1.
        s.SetHitNote(1, true);
        Assert.Equal(2, s.GetNextPlayableNoteId(4.2f));
        s.NoteMissed.Set(2, true);
        Assert.Equal(-1, s.GetNextPlayableNoteId(4.2f));
        s.SetPlayedNote(0, true);
        // Reset clears the played, hit and missed flags together, as the next lines check.
        s.Reset();
        Assert.Equal(0, s.GetNextPlayableNoteId(3f));
        Assert.False(s.HasPlayedNote(0) || s.HasHitNote(1) || s.NoteMissed[2]);
    }

    [Fact]
    public void SongDataStepsThroughSequencesAndCountsNotesAcrossThem()
    {
        var first = Sequence();
        var second = Sequence(4.5f, "ZXCX", 5f, 5.5f, 6f, 6.5f);
        var third = Sequence(9f, "AS", 9.5f, 10f);
        var data = new KaraokeReader.KaraokeData
        {
            Sequences = new[] { first, second, third },
            LeaderSequencePlayed = new bool[3]
        };
        // The total is 3+4+2=9 notes.
        Assert.Equal(9, data.GetTotalNoteCount());
        // An absolute id adds the note counts of the earlier sequences: 3+2=5 here, and 3+4+1=8
        // for the third sequence.
        Assert.Equal(5, data.GetAbsoluteNoteId(second, 2));
        Assert.Equal(8, data.GetAbsoluteNoteId(third, 1));

        // The first ends (player note 5) after the second starts (4.5); the second ends at 8.5.
        Assert.True(data.OverlapsNextSequence(0));
        // The second sequence ends at 6.5+2=8.5, before the third starts at 9. The third has no
        // next sequence, so it cannot overlap.
        Assert.Equal(0.5f, data.GetOverlapDuration(0));
        Assert.False(data.OverlapsNextSequence(1));
        Assert.False(data.OverlapsNextSequence(2));

        Assert.Same(first, data.GetCurrentSequence());
        // Id 3 is one past the last sequence, so the current sequence becomes null.
        data.SetCurrentSequenceId(3);
        Assert.Null(data.GetCurrentSequence());
        // Every leader sequence before index 2 is marked played.
        data.SetToSequenceId(2);
        Assert.Equal(new[] { true, true, false }, data.LeaderSequencePlayed);
        second.HasBegun = true;
        second.SetHitNote(0, true);
        // Reset returns to sequence 0 and resets each sequence, clearing the begun and hit state
        // set on the second one.
        data.Reset();
        Assert.Same(first, data.GetCurrentSequence());
        Assert.Equal(new[] { false, false, false }, data.LeaderSequencePlayed);
        Assert.False(second.HasBegun || second.HasHitNote(0));
    }

    /// <summary>
    /// Tiles are looked up anew on each call, so a loop that runs after Begin sees the tiles in the
    /// scene at that moment rather than an old list.
    /// </summary>
    static List<GridNote> Tiles() => UnityEngine.Object.FindObjectsOfType<GridNote>().ToList();

    static bool Adjacent(GridNote a, GridNote b) => ProtoTests.Adjacent(a, b);

    static List<GridNote> Spell(string word, List<GridNote> walk, List<GridNote> tiles) => ProtoTests.Spell(word, walk, tiles);

    [Fact]
    public void GridLettersDifferAroundEachTileAndTheSequenceIsThreeToFiveLong()
    {
        Load("grid");
        Step();
        var controller = Find<GridGameController>();
        // Twenty-five rounds through Begin check the rules on one grid after another, not only the
        // first.
        for (var grid = 0; grid < 25; grid++)
        {
            var tiles = Tiles();
            Assert.Equal(16, tiles.Count);
            Assert.All(tiles, t => Assert.Contains(t.Note, "ASDZXC"));
            // Any two tiles beside one tile differ, so a typed letter names one step.
            foreach (var t in tiles)
            {
                var around = tiles.Where(n => Adjacent(t, n)).Select(n => n.Note).ToList();
                Assert.Equal(around.Count, around.Distinct().Count());
            }
            Assert.InRange(controller.RequiredSequence.Length, 3, 5);
            controller.Begin();
            Step();
        }
        AssertNoExceptions();
    }

    [Fact]
    public void GridTokenEntersOnlyByTheEdgeTileAndNeverStepsOut()
    {
        Load("grid");
        Step();
        var controller = Find<GridGameController>();
        var token = GameObject.Find("GridToken(Clone)").transform;
        var tiles = Tiles();
        // Single throws if no tile, or more than one tile, lies 2 units from the token, so this
        // also pins down where the token starts.
        var entry = tiles.Single(t => Mathf.Abs(Vector3.Distance(t.transform.position, token.position) - 2f) < 0.01f);
        var outside = token.position - entry.transform.position;
        // The direction points from the entry tile back toward the token, the way out of the grid;
        // x is tested before y.
        var outward = outside.x < 0 ? GridGameController.Direction.Left
            : outside.x > 0 ? GridGameController.Direction.Right
            : outside.y > 0 ? GridGameController.Direction.Up : GridGameController.Direction.Down;

        // Every other letter is refused: FindMovableSpot returns null, and after the half second
        // below the token has not moved.
        foreach (var letter in "ASDZXC".Select(c => c.ToString()).Where(l => l != entry.Note))
        {
            Assert.Null(controller.FindMovableSpot(letter));
            controller.ProcessInput(letter);
        }
        Run(0.5f);
        // The entry tile plus the outside offset is the token's starting spot.
        Assert.Equal(entry.transform.position + outside, token.position);

        controller.ProcessInput(entry.Note);
        Run(0.5f);
        Assert.Equal(entry.transform.position, token.position);
        // Once the token stands on the entry tile, stepping back outward is refused.
        Assert.False(controller.MoveTo(outward));
        // Each neighbour is reached by its own letter, in its own direction.
        foreach (var n in tiles.Where(n => Adjacent(entry, n)))
        {
            var dir = controller.FindMovableSpot(n.Note);
            Assert.NotNull(dir);
            // Down raises Row by 1 and Up lowers it; Right and Left do the same for Column.
            Assert.Equal(n.Row - entry.Row, dir == GridGameController.Direction.Down ? 1 : dir == GridGameController.Direction.Up ? -1 : 0);
            Assert.Equal(n.Column - entry.Column, dir == GridGameController.Direction.Right ? 1 : dir == GridGameController.Direction.Left ? -1 : 0);
        }
        AssertNoExceptions();
    }

    [Fact]
    public void GridDragTakesOneAdjacentRightTileABeatAndResetsOnAnyMistake()
    {
        Load("grid");
        Step();
        var controller = Find<GridGameController>();
        var bgm = GameObject.Find("BGM").GetComponent<AudioSource>();
        var required = controller.RequiredSequence;
        var walk = Spell(required, new List<GridNote>(), Tiles());
        var first = walk[0];
        bool Add(GridNote t) => controller.AddToSequence(t.Row, t.Column, t.Note);
        // One step at 0.5 s, which the first check shows is off the beat, then a jump to 1.5 s
        // leaves the music at an on-beat moment in a new beat, so each call opens room for one
        // tile.
        void NextBeat()
        {
            bgm.time = 0.5f;
            Step();
            bgm.time = 1.5f;
        }

        // Off the beat.
        bgm.time = 0.5f;
        Assert.False(Add(first));
        Assert.Contains("[GG] Wrong timing!", Log);
        Assert.Equal("", controller.CurrentSequence);

        // Two tiles in one beat.
        NextBeat();
        Assert.True(Add(first));
        Assert.Equal(required.Substring(0, 1), controller.CurrentSequence);
        // A second tile in the same beat is refused and clears the whole sequence, not just that
        // tile.
        Assert.False(Add(walk[1]));
        Assert.Equal("", controller.CurrentSequence);

        // A tile not beside the last one.
        NextBeat();
        Assert.True(Add(first));
        NextBeat();
        // A Manhattan distance above 1 picks a tile that is not beside the first.
        Assert.False(Add(Tiles().First(t => Math.Abs(t.Row - first.Row) + Math.Abs(t.Column - first.Column) > 1)));
        Assert.Equal("", controller.CurrentSequence);

        // A tile beside it with the wrong letter.
        NextBeat();
        Assert.True(Add(first));
        NextBeat();
        // The tile is beside the first but carries a letter other than the second required one.
        Assert.False(Add(Tiles().First(t => Adjacent(first, t) && t.Note != required.Substring(1, 1))));
        Assert.Contains("[GG] Does not start with", Log);
        Assert.Equal("", controller.CurrentSequence);
        AssertNoExceptions();
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Example;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;

/// <summary>
/// The song battle scene (p_battlesequence): jobs 10-13 and 25, and the rules
/// of hit grading, scoring, combo grades and missed-note detection.
/// </summary>
public class BattleTests : GameTest
{
    // Player note times and keys of song_peadance_easy (and song_3b_easy, the same).
    static readonly float[] NoteTimes = { 4.5f, 5f, 5.5f, 6f, 9.5f, 10f, 10.5f, 11f, 14.5f, 15f, 15.5f, 16f, 20f, 20.5f, 21f, 21.5f, 22f };
    static readonly KeyCode[] NoteKeys =
    {
        KeyCode.A, KeyCode.S, KeyCode.D, KeyCode.S, KeyCode.Z, KeyCode.X, KeyCode.C, KeyCode.X,
        KeyCode.A, KeyCode.D, KeyCode.Z, KeyCode.C, KeyCode.S, KeyCode.X, KeyCode.D, KeyCode.C, KeyCode.A
    };

    KaraokeController Controller => Find<KaraokeController>();

    void LoadBattle(string mode = "karaoke")
    {
        Load("p_battlesequence", "ProtoModeToPlay=" + mode, mode == "karaoke" ? "KaraokeTutorialDone=1" : "DottyTutorialDone=1");
        RunUntil(() => Controller.GameStarted, 5f, "the song to start");
    }

    void RunToSongTime(float songTime)
    {
        while (Controller.ElapsedTime + Program.FrameTime < songTime - 0.002f) Step();
    }

    /// <summary>Taps the key so that the input reads it at the song time (within a frame after).</summary>
    void TapAt(float songTime, KeyCode key)
    {
        RunToSongTime(songTime);
        Tap(key);
    }

    /// <summary>Seeks the song (as the tutorial's rewind does) to its last second and lets it end.</summary>
    void FinishSong()
    {
        Controller.SetElapsedTime(24f);
        RunUntil(() => Controller.GameEnded, 2f, "the song end");
        Step();
    }

    string ScoreText(string name) => Find<KaraokeScoreCanvas>().transform.Find("Panel/" + name).GetComponent<Text>().text;

    [Fact]
    public void KaraokeBattle_GradesHitsAndShowsTheScoreScreen()
    {
        LoadBattle();
        var grades = new List<KaraokeComboCounter.Grade>();
        Find<KaraokeComboCounter>().OnHitNote += (n, a, oldGrade, newGrade, c, p) => grades.Add(newGrade);

        TapAt(4.5f, KeyCode.A);          // Excellent, with its effect from the pool
        var effects = GameObject.Find("NoteExcellentEffect").transform;
        Assert.Contains(Enumerable.Range(0, effects.childCount), i => effects.GetChild(i).gameObject.activeSelf);
        var gradeImage = GameObject.Find("NoteCloseness").GetComponent<Image>();
        Assert.Equal("excellent", gradeImage.sprite.name);
        TapAt(5.06f, KeyCode.S);         // Great
        TapAt(5.62f, KeyCode.D);         // Good
        Assert.Equal("good", gradeImage.sprite.name);
        TapAt(5.85f, KeyCode.C);         // wrong key; then S (6.0) is missed
        RunToSongTime(5.9f);
        Assert.Equal("miss", gradeImage.sprite.name);
        var lyrics = Find<LyricsDisplay>().GetComponentInChildren<TextMeshProUGUI>().text;
        Assert.StartsWith("<color=#", lyrics);
        Assert.Contains("Sing peacock sing", lyrics.Replace("</color>", "").Substring(lyrics.IndexOf('>') + 1));
        for (var i = 4; i < NoteTimes.Length; i++) TapAt(NoteTimes[i], NoteKeys[i]);

        RunUntil(() => Controller.GameEnded, 5f, "the song end");
        Step();
        Assert.True(Find<KaraokeScoreCanvas>().GetComponent<Canvas>().enabled);
        Assert.Equal("16", ScoreText("Correct"));
        Assert.Equal("1", ScoreText("Wrong"));
        Assert.Equal("1", ScoreText("Missed"));
        Assert.Equal("14", ScoreText("Excellent"));
        Assert.Equal("1", ScoreText("Great"));
        Assert.Equal("1", ScoreText("Good"));
        Assert.Equal("91.2%", ScoreText("Percent"));
        var bars = Find<KaraokeScoreCanvas>().transform.Find("Panel/Chart").GetComponentsInChildren<UILineRenderer>().Length - 2;
        Assert.Equal(21, bars);
        // The streak after the miss reaches Average at 5 hits and Good at 10.
        Assert.Equal(KaraokeComboCounter.Grade.Good, grades.Last());
        Assert.Contains(KaraokeComboCounter.Grade.Average, grades);
        AssertNoExceptions();
    }

    [Fact]
    public void ChallengeBattle_HitsTheDotsOfEveryLayout()
    {
        LoadBattle("dotty");
        var traveller = GameObject.Find("Traveller").transform;
        TapAt(NoteTimes[0], NoteKeys[0]);
        Assert.Equal("success", UnityEngine.Object.FindObjectsOfType<RandotDisplayNote>().Single(d => d.IsHit).GetComponent<SpriteRenderer>().sprite.name);
        RunToSongTime(4.6f);
        var onFirstCurve = traveller.position;
        RunToSongTime(4.8f);
        Assert.NotEqual(onFirstCurve, traveller.position);
        for (var i = 1; i < NoteTimes.Length; i++)
        {
            TapAt(NoteTimes[i], NoteKeys[i]);
            // Past a sequence's last note the traveller stays at its end, not back on its first dot.
            if (i == 3)
            {
                RunToSongTime(6.1f);
                Assert.True(Vector3.Distance(GameObject.Find("Holder_0").transform.Find("LNote0").position, traveller.position) > 0.5f);
            }
        }
        RunUntil(() => Controller.GameEnded, 5f, "the song end");

        // Each hit lands on the dot of its own note, whichever layout its sequence fell to.
        Assert.Equal(17, Regex.Matches(Log, @"\[RDN\] Hit!").Count);
        Assert.Equal(17, Controller.KScorer.CorrectHits);
        Assert.Equal(4, Regex.Matches(Log, @"\[RD\] Clearing sequence").Count);
        AssertNoExceptions();
    }

    [Fact]
    public void AfterTheSong_DialogThenDemoCompleteAndEndScreen()
    {
        LoadBattle();
        FinishSong();
        Assert.False(SaveManager.GetDemoComplete());
        Tap(KeyCode.Return);
        Assert.False(Find<KaraokeScoreCanvas>().GetComponent<Canvas>().enabled);
        RunUntil(() => Log.Contains("[DC] Sequence ended"), 6f, "the post-game dialog");
        Assert.Null(Find<EndDemoCanvas>());
        Assert.True(SaveManager.GetDemoComplete());
        RunUntil(() => Find<EndDemoCanvas>() != null, 2f, "the end-of-demo screen");
        AssertNoExceptions();
    }

    /// <summary>From the end-of-demo screen (item 1 selected): the keys, then what follows.</summary>
    [Theory]
    [InlineData("restart")]
    [InlineData("other mode")]
    [InlineData("main menu")]
    [InlineData("continue")]
    public void EndDemoScreen_Options(string option)
    {
        LoadBattle();
        FinishSong();
        Tap(KeyCode.Return);
        RunUntil(() => Find<EndDemoCanvas>() != null, 8f, "the end-of-demo screen");
        Run(1.8f);
        switch (option)
        {
            case "restart":
                Tap(KeyCode.UpArrow);
                Tap(KeyCode.Return);
                Assert.Contains("[MBox] Showing: Tutorial", Log);
                Run(0.5f);
                Tap(KeyCode.Return);    // Yes: play with the tutorial
                Assert.False(SaveManager.GetKaraokeTutorialDone());
                RunUntil(() => Log.Contains("[Analytics] BeginKaraokeTutorial"), 3f, "the karaoke tutorial");
                break;
            case "other mode":
                Tap(KeyCode.Return);
                Assert.Equal("dotty", SaveManager.GetSongBattleMode());
                RunUntil(() => Log.Contains("[Analytics] BeginDottyTutorial"), 3f, "the challenge tutorial");
                break;
            case "main menu":
                Tap(KeyCode.DownArrow);
                Tap(KeyCode.DownArrow);
                Tap(KeyCode.Return);
                RunUntil(() => SceneManager.GetActiveScene().name == "p_demo_menu", 3f, "the main menu");
                break;
            case "continue":
                Tap(KeyCode.DownArrow);
                Tap(KeyCode.Return);
                Assert.Contains("[Analytics] ContinueEndOfDemo", Log);
                Run(3f);
                Input.mousePosition = new Vector3(-360, 0, 0);
                Input.PressMouse(0);
                Step();
                Input.ReleaseMouse(0);
                Step();
                Input.mousePosition = new Vector3(0, -450, 0);
                Input.PressMouse(0);
                Step();
                Input.ReleaseMouse(0);
                Run(1.2f);
                Assert.Contains("Application.OpenURL https://twitter.com/examplestudio", Log);
                AssertNoExceptions();
                Tap(KeyCode.Return);
                RunUntil(() => SceneManager.GetActiveScene().name == "p_platform_demo", 3f, "the jungle");
                return;
        }
        AssertNoExceptions();
    }

    [Fact]
    public void BattleReactions_PeacocksDancerAndLastBarConfetti()
    {
        LoadBattle();
        var dances = new List<int>();
        var dancer = GameObject.Find("PeaDancer").GetComponent<Animator>();
        Controller.PermanentSequenceChanged += (p, n) => dances.Add(dancer.GetInteger("DanceId"));
        var peacock = GameObject.Find("UnclePea1").transform;

        // A missed first note, then 14 hits in a row: the 14th, Excellent, brings the peacocks in.
        for (var i = 1; i < 14; i++) TapAt(NoteTimes[i], NoteKeys[i]);
        Assert.Equal(-8f, peacock.position.y, 2);
        TapAt(NoteTimes[14], NoteKeys[14]);
        TapAt(NoteTimes[15] + 0.06f, NoteKeys[15]);   // Great: no bullseye, they stay
        RunToSongTime(21.95f);
        Assert.Equal(-2.5f, peacock.position.y, 2);
        // The last note missed: they hide.
        RunToSongTime(22.9f);
        Assert.Equal(-8f, peacock.position.y, 2);

        AssertLastBarConfetti();
        Assert.Equal(4, dances.Count);
        Assert.All(dances, d => Assert.InRange(d, 0, 2));
        AssertNoExceptions();
    }

    void AssertLastBarConfetti()
    {
        bool Confetti() => UnityEngine.Object.FindObjectsOfType<KaraokeReactionCanvas>()
            .Any(c => c.transform.Find("ConfettiLeft").GetComponent<ParticleSystem>().IsAlive());
        RunToSongTime(22.9f);
        Assert.False(Confetti());
        RunToSongTime(23.1f);
        Assert.True(Confetti());
    }

    [Fact]
    public void KaraokeCanvas_LeaderIndicatorSitsOnEachLeaderNote()
    {
        LoadBattle();
        var holder = Find<KaraokeCanvas>().transform.Find("Holder_0");
        RunToSongTime(1.5f);
        var indicator = holder.GetComponentsInChildren<RectTransform>().Single(r => r.name.StartsWith("KaraokeIndicator"));
        float[] leaderTimes = { 2f, 2.5f, 3f, 3.5f };
        for (var i = 1; i < leaderTimes.Length; i++)
        {
            RunToSongTime(leaderTimes[i]);
            Step();
            var note = holder.Find("LNote" + i).GetComponent<RectTransform>();
            Assert.InRange(indicator.anchoredPosition.x - note.anchoredPosition.x, -8f, 8f);
        }
    }

    // --- rules ---

    /// <summary>Thresholds are percentages of half a note (0.16 s): Excellent 25 (0.04 s), Great 55 (0.088 s), Good 100.</summary>
    [Theory]
    [InlineData(0.039f, "Excellent")]
    [InlineData(-0.087f, "Great")]
    [InlineData(0.09f, "Good")]
    public void RegisterHit_GradesByCloseness(float late, string grade)
    {
        LoadBattle();
        var kc = Controller;
        var scorer = kc.KScorer;
        var sequence = kc.CurrentKData.Sequences[0];
        kc._elapsedTime = sequence.PlayerNoteTimes[0] + late;
        kc.RegisterHit(true, "A", 0, sequence);
        Assert.Equal(1, scorer.CorrectHits);
        Assert.Equal(grade == "Excellent" ? 1 : 0, scorer.ExcellentHits);
        Assert.Equal(grade == "Great" ? 1 : 0, scorer.GreatHits);
        Assert.Equal(grade == "Good" ? 1 : 0, scorer.GoodHits);
        // A second hit on the same note counts nothing; a wrong key counts wrong and breaks the combo.
        kc.RegisterHit(true, "A", 0, sequence);
        Assert.Equal(1, scorer.CorrectHits);
        var failed = false;
        kc.ComboCounter.OnMissedNote += (n, a, o, g, c, p) => failed = g == KaraokeComboCounter.Grade.Bad;
        kc.RegisterHit(false, "Z", -1);
        Assert.Equal(1, scorer.WrongHits);
        Assert.Equal(1, scorer.CorrectHits);
        Assert.True(failed);
    }

    [Fact]
    public void Scorer_TimingBucketsAndPercent()
    {
        LoadBattle();
        var scorer = Controller.KScorer;
        var buckets = (float[])typeof(KaraokeScorer).GetField("_noteTimeBuckets", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(scorer);
        scorer.AddNoteToBucket(0f, 0);       // centre bucket
        scorer.AddNoteToBucket(-0.16f, 1);   // first
        scorer.AddNoteToBucket(0.16f, 2);    // folded into the last
        scorer.AddNoteToBucket(0.0155f, 3);  // one bucket (0.32 / 21 s) right of the centre
        scorer.AddNoteToBucket(0.17f, 4);    // outside the window: dropped
        scorer.AddNoteToBucket(-0.17f, 5);
        Assert.Equal(1f, buckets[10]);
        Assert.Equal(1f, buckets[0]);
        Assert.Equal(1f, buckets[20]);
        Assert.Equal(1f, buckets[11]);
        Assert.Equal(4f, buckets.Sum());

        // A wrong hit costs half a correct one; the total is correct plus missed.
        scorer.CorrectHits = 3;
        scorer.WrongHits = 1;
        scorer.MissedHits = 1;
        scorer.UpdateUI();
        Assert.Equal("62.5%", ScoreText("Percent"));
        scorer.WrongHits = 9;
        scorer.UpdateUI();
        Assert.Equal("0.0%", ScoreText("Percent"));
        Assert.Equal("9", ScoreText("Wrong"));
    }

    [Fact]
    public void ComboCounter_GradesByStreak()
    {
        var counter = new GameObject("Combo").AddComponent<KaraokeComboCounter>();
        var grades = new List<KaraokeComboCounter.Grade>();
        counter.OnHitNote += (n, a, o, g, c, p) => grades.Add(g);
        counter.Reset();
        for (var i = 0; i < 15; i++) counter.IncreaseComboCount(i, i, DisplayBase.Closeness.Excellent, Vector3.zero);
        Assert.Equal(KaraokeComboCounter.Grade.Bad, grades[3]);
        Assert.Equal(KaraokeComboCounter.Grade.Average, grades[4]);
        Assert.Equal(KaraokeComboCounter.Grade.Average, grades[8]);
        Assert.Equal(KaraokeComboCounter.Grade.Good, grades[9]);
        Assert.Equal(KaraokeComboCounter.Grade.Good, grades[12]);
        Assert.Equal(KaraokeComboCounter.Grade.Excellent, grades[13]);
        counter.FailNote(0, 0, Vector3.zero);
        for (var i = 0; i < 4; i++) counter.IncreaseComboCount(i, i, DisplayBase.Closeness.Excellent, Vector3.zero);
        Assert.Equal(KaraokeComboCounter.Grade.Bad, grades.Last());
        counter.IncreaseComboCount(4, 4, DisplayBase.Closeness.Excellent, Vector3.zero);
        Assert.Equal(KaraokeComboCounter.Grade.Average, grades.Last());
    }

    /// <summary>
    /// With no keys, every note is missed once, half a note after its time; the last note of a
    /// sequence can still be hit late after the next sequence begins; sequences change at their end.
    /// </summary>
    [Fact]
    public void MissedNotesAndSequenceEnds_DetectedDuringTheSong()
    {
        LoadBattle();
        var changes = new List<(float time, int prev, int next)>();
        Controller.OnSequenceChanged += (p, n) => changes.Add((Controller.ElapsedTime, p.Id, n == null ? -1 : n.Id));
        TapAt(6.15f, KeyCode.S);   // the last note of sequence 1, late but within half a note
        RunUntil(() => Controller.GameEnded, 25f, "the song end");

        Assert.Equal(16, Controller.KScorer.MissedHits);
        Assert.Equal(1, Controller.KScorer.CorrectHits);
        var misses = Regex.Matches(Log, @"Player missed note (\w), (\d), ([\d.]+)").Select(m => float.Parse(m.Groups[3].Value)).ToList();
        Assert.Equal(16, misses.Count);
        var missedTimes = NoteTimes.Where((t, i) => i != 3).ToList();
        for (var i = 0; i < misses.Count; i++) Assert.InRange(misses[i] - missedTimes[i], 0.16f, 0.16f + 1.5f * Program.FrameTime);

        Assert.Equal(new[] { (0, 1), (1, 2), (2, 3), (3, -1) }, changes.Select(c => (c.prev, c.next)));
        float[] ends = { 6f, 11f, 16f, 22f };
        for (var i = 0; i < 4; i++) Assert.InRange(changes[i].time - ends[i], 0.16f, 0.16f + 1.5f * Program.FrameTime);
        AssertNoExceptions();
    }

    /// <summary>
    /// A rest (a space) ending a sequence is no note to miss. A seek moves both music tracks, and a
    /// seek between sequences goes on from the next one: the notes it skips are not played through
    /// and missed.
    /// </summary>
    [Fact]
    public void RestsAndSeeks_MissOnlyTheNotesPlayedThrough()
    {
        LoadBattle();
        Controller.CurrentKData.Sequences[0].Notes = "ASD ";
        RunToSongTime(6.5f);
        Assert.Equal(1, Controller.CurrentKData.CurrentSequenceId);
        Assert.Equal(3, Controller.KScorer.MissedHits);

        Controller.SetElapsedTime(16.3f);
        Assert.Equal(16.3f, GameObject.Find("LeaderMusic").GetComponent<AudioSource>().time, 3);
        Step(3);
        Assert.Equal(3, Controller.CurrentKData.CurrentSequenceId);
        Assert.DoesNotContain("Player missed note Z", Log);
        AssertNoExceptions();
    }
}

using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Jobs 14-16: the karaoke and challenge tutorials of p_battlesequence (retries, saving them done,
/// the battle after them) and the song battle's pause menu.
/// </summary>
public class TutorialTests : GameTest
{
    static readonly KeyCode[][] KaraokeParts =
    {
        new[] { KeyCode.A, KeyCode.S, KeyCode.D },
        new[] { KeyCode.Z, KeyCode.X, KeyCode.C },
        new[] { KeyCode.A, KeyCode.S, KeyCode.Z, KeyCode.X },
        new[] { KeyCode.D, KeyCode.C, KeyCode.S, KeyCode.A },
    };

    static KaraokeController Controller => Find<KaraokeController>();

    bool Playing(string song) => Controller.GameStarted && Controller.CurrentKData.Filename == song;

    /// <summary>
    /// Taps each player note of a part on its time (the beat map's player note times).
    /// </summary>
    void PlayPart(int part, KeyCode[] keys, KeyCode? wrongKey = null)
    {
        var sequence = Controller.CurrentKData.Sequences[part];
        for (var i = 0; i < keys.Length; i++)
        {
            var time = sequence.PlayerNoteTimes[i];
            if (wrongKey != null && i == 1)
            {
                var between = time - 0.25f;
                RunUntil(() => Controller.GameStarted && Controller.ElapsedTime >= between - Program.FrameTime, 40, "song time " + between);
                Tap(wrongKey.Value);
            }
            RunUntil(() => Controller.GameStarted && Controller.ElapsedTime >= time - Program.FrameTime, 40, "song time " + time);
            Tap(keys[i]);
        }
    }

    void StartKaraokeTutorial()
    {
        Load("p_battlesequence", "ProtoModeToPlay=karaoke");
        RunUntil(() => Playing("songs/song_peadance_tutorial"), 20, "the karaoke tutorial song");
    }

    [Fact]
    public void KaraokeTutorial_CleanRunSavesItDoneAndTheBattleFollowsWithItsLastBar()
    {
        StartKaraokeTutorial();
        PlayPart(0, KaraokeParts[0]);
        PlayPart(1, KaraokeParts[1]);
        // Line 4 ("Ready?") goes on by itself, with no key, before part 3.
        PlayPart(2, KaraokeParts[2]);
        PlayPart(3, KaraokeParts[3]);
        Assert.Equal(0, PlayerPrefs.GetInt(PlayerPrefStrings.KaraokeTutorialDone, 0));

        RunUntil(() => Playing("songs/song_peadance_easy"), 15, "the battle song");
        Assert.Equal(1, PlayerPrefs.GetInt(PlayerPrefStrings.KaraokeTutorialDone, 0));
        Assert.DoesNotContain("FAILURE", Log);
        Assert.Contains("correctHits=14, wrongHits=0, missedHits=0", Log);

        // The battle's last bar (two seconds before its music ends) bursts the confetti again.
        RunUntil(() => Controller.ElapsedTime >= Controller.SongLength - 1.9f, 30, "the battle's last bar");
        Assert.Contains(Object.FindObjectsOfType<ParticleSystem>(), p => p.name == "ConfettiLeft" && p.IsAlive());
        AssertNoExceptions();
    }

    [Theory]
    [InlineData(0, false, 2.0f)]   // a miss in part 1: back to the first dialog line, the song from its start
    [InlineData(1, true, 9.5f)]    // a wrong key in part 2: back to its leader notes
    [InlineData(2, false, 18.0f)]  // a miss in part 3: back to line 4, then its leader notes
    public void KaraokeTutorial_AMistakeShowsTryAgainAndRewindsItsPart(int part, bool wrongKey, float leaderStart)
    {
        StartKaraokeTutorial();
        for (var p = 0; p < part; p++) PlayPart(p, KaraokeParts[p]);
        if (wrongKey) PlayPart(part, KaraokeParts[part], KeyCode.A);
        else PlayPart(part, KaraokeParts[part].Take(KaraokeParts[part].Length - 1).ToArray());

        // The part's end finds the mistake: the song stops for the try-again dialog.
        RunUntil(() => !Controller.GameStarted, 5, "the try-again dialog");
        var stoppedAt = Controller.ElapsedTime;
        Run(1f);
        Assert.Equal(stoppedAt, Controller.ElapsedTime);
        Assert.Equal(0, PlayerPrefs.GetInt(PlayerPrefStrings.KaraokeTutorialDone, 0));

        Tap(KeyCode.Return);
        // The part's leader notes play again, and the clock runs on from there.
        RunUntil(() => Controller.GameStarted && Controller.ElapsedTime < leaderStart + 0.5f, 10, "the rewind");
        Assert.Contains("Going back to part " + (part + 1), Log);
        RunUntil(() => Controller.ElapsedTime > leaderStart + 1f, 5, "the clock after the rewind");

        // A clean retry of the part passes its check and the tutorial goes on.
        PlayPart(part, KaraokeParts[part]);
        RunUntil(() => Controller.CurrentKData.CurrentSequenceId > part, 5, "the part's end");
        Run(0.5f);
        Assert.True(Controller.GameStarted);
        Assert.Single(Log.Split('\n'), l => l.Contains("FAILURE"));
        AssertNoExceptions();
    }

    [Fact]
    public void ChallengeTutorial_AMistakeRewindsToPartOneAndACleanRunSavesItDone()
    {
        Load("p_battlesequence", "ProtoModeToPlay=dotty");
        RunUntil(() => Playing("songs/song_peadance_dotty_tutorial"), 20, "the challenge tutorial song");
        PlayPart(0, KaraokeParts[0]);
        PlayPart(1, KaraokeParts[1], KeyCode.A);
        RunUntil(() => !Controller.GameStarted, 5, "the try-again dialog");
        Run(1f);
        Tap(KeyCode.Return);
        Assert.Contains("Going back to part 1", Log);
        RunUntil(() => Controller.GameStarted && Controller.ElapsedTime < 1f, 10, "the song from its start");

        for (var p = 0; p < 4; p++) PlayPart(p, KaraokeParts[p]);
        Assert.Equal(0, PlayerPrefs.GetInt(PlayerPrefStrings.DottyTutorialDone, 0));
        RunUntil(() => Playing("songs/song_3b_easy"), 15, "the battle song");
        Assert.Equal(1, PlayerPrefs.GetInt(PlayerPrefStrings.DottyTutorialDone, 0));
        AssertNoExceptions();
    }

    void StartBattle()
    {
        Load("p_battlesequence", "ProtoModeToPlay=karaoke", "KaraokeTutorialDone=1");
        RunUntil(() => Playing("songs/song_peadance_easy"), 10, "the battle song");
        Run(2f);
    }

    [Fact]
    public void PauseFreezesTheSongAndResumeGoesOnFromTheSameTime()
    {
        StartBattle();
        var music = Controller.GetComponentsInChildren<AudioSource>().First(s => s.clip == Controller.BackgroundMusic);
        foreach (var resumeKey in new[] { KeyCode.Return, KeyCode.Escape })
        {
            Tap(KeyCode.Escape);
            var clock = Controller.ElapsedTime;
            var musicTime = music.time;
            Run(2f);
            Assert.Equal(0f, Time.timeScale);
            Assert.False(music.isPlaying);
            Assert.Equal(clock, Controller.ElapsedTime);
            Assert.Equal(musicTime, music.time);

            Tap(resumeKey);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(music.isPlaying);
            Assert.InRange(Controller.ElapsedTime, clock, clock + 3 * Program.FrameTime);
            Run(1f);
            Assert.InRange(Controller.ElapsedTime - clock, 0.9f, 1.1f);
        }
        AssertNoExceptions();
    }

    [Fact]
    public void PauseMenuRestartsTheSongAndExitsToTheMenu()
    {
        StartBattle();
        Tap(KeyCode.Escape);
        Tap(KeyCode.DownArrow);
        Tap(KeyCode.Return);
        var before = Controller;
        RunUntil(() => before == null, 3, "the reload");
        Assert.Equal("p_battlesequence", SceneManager.GetActiveScene().name);
        RunUntil(() => Playing("songs/song_peadance_easy"), 10, "the song again");
        Assert.InRange(Controller.ElapsedTime, 0f, 0.5f);
        Assert.Equal(1f, Time.timeScale);

        Tap(KeyCode.Escape);
        Tap(KeyCode.DownArrow);
        Tap(KeyCode.DownArrow);
        Tap(KeyCode.Return);
        RunUntil(() => SceneManager.GetActiveScene().name != "p_battlesequence", 3, "leaving the battle");
        Assert.Equal("p_demo_menu", SceneManager.GetActiveScene().name);
        Assert.Equal(1f, Time.timeScale);
        AssertNoExceptions();
    }
}

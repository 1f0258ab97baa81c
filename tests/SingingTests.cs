/*
 * Tests PatternPlayer's beat and the p_platform_demo flow built on it. The pattern tests build a
 * PatternPlayer on an inactive object, set its private fields, activate it and record the start
 * time so At can step to exact offsets. The scene tests load the demo at a return point, walk and
 * jump the player with simulated keys, and sing into the pattern's slots through SingInSlots. They
 * cover note windows and change events, the vines reactor, unlocking by singing, scene switches
 * with return points and the battle entry with its mode box.
 */
using System.Collections.Generic;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Jobs 7-9 (singing to the world, scene switch, battle entry) in p_platform_demo, and the rules
/// they rest on: the pattern player's beat and the reactor.
/// </summary>
public class SingingTests : GameTest
{
    /// <summary>
    /// Time zero for At; NewPatternPlayer sets it after the component's first step.
    /// </summary>
    float _start;

    PatternPlayer NewPatternPlayer(string pattern, float interval, float window)
    {
        var go = new GameObject("Beat");
        // A component added to an inactive object gets no Awake until SetActive(true), so it
        // starts with the pattern, interval and window already set.
        go.SetActive(false);
        var player = go.AddComponent<PatternPlayer>();
        SceneParts.Set(player, "_pattern", pattern);
        SceneParts.Set(player, "_beatInterval", interval);
        SceneParts.Set(player, "_hitWindow", window);
        go.SetActive(true);
        Step();
        // The clock is read after one step, so At's offsets are counted from the frame in which
        // Start has run.
        _start = Time.time;
        return player;
    }

    // Steps until this many seconds have passed since the pattern player's Start.
    void At(float seconds)
    {
        while (Time.time - _start < seconds - 0.001f) Step();
    }

    [Fact]
    public void PatternPlayerOpensEachNoteInItsWindowInOrder()
    {
        var beat = NewPatternPlayer("ASD", 1f, 0.25f);
        var changes = new List<string>();
        beat.OnNoteChanged += (id, note, isNewLoop) => changes.Add(id + note + (isNewLoop ? "!" : ""));

        // With a 1 s interval and a 0.25 s window, each beat's window spans 0.25 s on either side:
        // at 0.5 nothing is open, at 0.8 S's window has opened before its 1.0 beat, and it has
        // closed by 1.4.
        At(0.1f);
        Assert.True(beat.CanPlay);
        Assert.Equal("A", beat.CurrentNote);
        At(0.5f);
        Assert.False(beat.CanPlay);
        At(0.8f);
        Assert.True(beat.CanPlay);
        Assert.Equal(1, beat.CurrentNoteId);
        Assert.Equal("S", beat.CurrentNote);
        // The open S note is id 1, asked for with -1 as the previous id.
        Assert.Equal(1, beat.GetPlayedNoteId('S', -1));
        At(1.2f);
        Assert.True(beat.CanPlay);
        At(1.4f);
        Assert.False(beat.CanPlay);
        At(3.0f);
        Assert.Equal("A", beat.CurrentNote);
        // The first note raises no event; each later change gives id and note, with "!" when the
        // pattern wraps back to 0 at 3.0.
        Assert.Equal(new[] { "1S", "2D", "0A!" }, changes);

        // Only a prefix of the pattern is valid: "AD" skips S and "SA" starts wrong.
        Assert.True(beat.IsValidSequence("AS"));
        Assert.False(beat.IsValidSequence("AD"));
        Assert.False(beat.IsValidSequence("SA"));
    }

    [Fact]
    public void PatternPlayerOverlappingWindowsLetThePreviousNoteBeSungOnce()
    {
        // A 0.6 s window overlaps the next beat's: at 1.5 note 1's window (to 1.6) and note 2's
        // (from 1.4) are both open, so CurrentNote joins them as "DD".
        var beat = NewPatternPlayer("ADD", 1f, 0.6f);
        At(1.5f);
        Assert.Equal("DD", beat.CurrentNote);
        Assert.Equal(1, beat.GetPlayedNoteId('D', -1));
        // Given 1 as the last id, the same D resolves to note 2, so one D note cannot count twice.
        Assert.Equal(2, beat.GetPlayedNoteId('D', 1));
        Assert.Equal(1, beat.GetPlayedNoteId('A', 1));
        At(1.7f);
        // By 1.7 note 1's window has closed, leaving only D.
        Assert.Equal("D", beat.CurrentNote);
    }

    [Fact]
    public void PatternPlayerManualModeMovesOnlyWhenTold()
    {
        var beat = NewPatternPlayer("ASD", 1f, 0.25f);
        var changes = new List<string>();
        beat.OnNoteChanged += (id, note, isNewLoop) => changes.Add(id + note + (isNewLoop ? "!" : ""));
        beat.ManualPattern = "ZXC";
        beat.Refresh();

        // In manual mode, 2.5 s of beats leave the note at Z.
        At(2.5f);
        Assert.True(beat.CanPlay);
        Assert.Equal("Z", beat.CurrentNote);
        beat.IncrementNoteId();
        Assert.Equal("X", beat.CurrentNote);
        beat.ResetNoteId();
        beat.ResetNoteId();
        beat.IncrementNoteId();
        beat.IncrementNoteId();
        beat.IncrementNoteId();
        // Six calls give five events: the second reset at id 0 raises nothing, and the third
        // increment wraps from C to Z with the loop flag.
        Assert.Equal(new[] { "1X", "0Z!", "1X", "2C", "0Z!" }, changes);
    }

    static PlatformerPlayer Player => Find<PlatformerPlayer>();

    static T Named<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();

    void WalkTo(float x)
    {
        var key = x > Player.transform.position.x ? KeyCode.RightArrow : KeyCode.LeftArrow;
        // The sign makes one test serve both directions: walking left to 62.3 with sign -1, (x -
        // 62.3) * -1 reaches 0 once x is at or below 62.3.
        var sign = key == KeyCode.RightArrow ? 1f : -1f;
        Input.Press(key);
        RunUntil(() => (Player.transform.position.x - x) * sign >= 0f, 30f, "the player at x " + x);
        Input.Release(key);
        Step();
    }

    // Jumps from where the player stands and waits for the scene to change.
    void JumpInto(string scene)
    {
        Tap(KeyCode.Space);
        RunUntil(() => SceneManager.GetActiveScene().name == scene, 5f, scene);
        Step(3);
    }

    // Sings each key in its own slot of the pattern, from the first slot, `late` seconds after the
    // slot's window opens (the beat is 0.25 s after that).
    void SingInSlots(PatternPlayer beat, string keys, float late)
    {
        // Waiting for the last slot first means the loop meets slot 0 as its id changes rather
        // than partway through it.
        RunUntil(() => beat.CurrentNoteId == beat.NoteCount - 1, 5f, "the slot before the first");
        for (var i = 0; i < keys.Length; i++)
        {
            RunUntil(() => beat.CurrentNoteId == i, 5f, "slot " + i);
            Run(late - Program.FrameTime);
            // The key's letter is parsed as a KeyCode name, so "A" becomes KeyCode.A.
            Tap((KeyCode)System.Enum.Parse(typeof(KeyCode), keys[i].ToString()));
        }
    }

    void LoadAtNestHollow()
    {
        // Return point 1 places the player near x 64, as the scene-switch test asserts.
        Load(Scenes.DemoMainScene, "TransitReturnPoint=p_platform_demo:1");
        Step(3);
    }

    [Theory]
    [InlineData("ADS", 0.2f, "012", true)]   // on the beat, in order
    [InlineData("ADS", 0.6f, "", false)]     // each note 0.35 s late
    [InlineData("ASD", 0.2f, "0", false)]    // out of order: only the first note
    public void ReactorAcceptsOnlyThePatternOnTheBeatInOrder(string keys, float late, string acceptedIds, bool accepted)
    {
        LoadAtNestHollow();
        WalkTo(68f);
        var vines = GameObject.Find("Vines");
        var ids = "";
        // Accepted ids are joined as digits, so a full run reads "012".
        vines.GetComponent<PlayerNoteReactor>().OnNoteAccepted += (key, noteId, singer) => ids += noteId;
        SingInSlots(vines.GetComponent<PatternPlayer>(), keys, late);
        Assert.Equal(acceptedIds, ids);
        // The vines are switched off only when the whole pattern is accepted.
        Assert.Equal(!accepted, vines.activeSelf);
        AssertNoExceptions();
    }

    [Fact]
    public void SingingToTheWorld()
    {
        LoadAtNestHollow();
        WalkTo(68f);
        var vines = GameObject.Find("Vines");
        var beat = vines.GetComponent<PatternPlayer>();
        var markers = Named<BlinkOnNote>("VinesMarkers");
        var notes = Player.NoteInventory.NoteDisplays;

        // The markers blink with the beat, and the hint zone lends them to the player's notes. The
        // pattern is the cricket's hint, A - D - S.
        RunUntil(() => beat.CurrentNoteId == 0, 5f, "note A");
        RunUntil(() => beat.CurrentNoteId == 1, 5f, "note D");
        Run(0.25f);
        Assert.Equal("NoteOn", markers.NoteDisplays[2].sprite.name);
        Assert.Equal("NoteOff", markers.NoteDisplays[0].sprite.name);
        // The player's note displays hold the very same sprite objects as the markers, not copies
        // with the same look.
        for (var i = 0; i < notes.Length; i++) Assert.Same(markers.NoteDisplays[i].sprite, notes[i].sprite);
        Run(0.25f);
        Assert.Equal("NoteOff", markers.NoteDisplays[2].sprite.name);

        // The cricket's order, sung 0.2 s after each window opens, which is 0.05 s before each
        // beat.
        SingInSlots(beat, "ADS", 0.2f);
        Assert.False(vines.activeSelf);

        // Past the activation zone the bubble and the locked platform are unlocked; Z X C then
        // starts the platform and the beat flowers.
        var speech = Named<IngameSpeechListener>("SpeechBubble");
        var platform = Named<MoveToAndFro>("LockedPlatform");
        Assert.True(speech.CannotActivateYet);
        WalkTo(91f);
        Assert.False(speech.CannotActivateYet);
        Assert.False(platform.CannotActivateYet);
        var start = platform.transform.position;
        // Z, X and C are tapped back to back with no slot timing.
        foreach (var key in new[] { KeyCode.Z, KeyCode.X, KeyCode.C }) Tap(key);
        var flower = GameObject.Find("BeatFlowers").transform.GetChild(0).gameObject;
        RunUntil(() => flower.activeSelf, 3f, "a beat flower");
        Run(1f);
        Assert.NotEqual(start, platform.transform.position);
        AssertNoExceptions();
    }

    [Fact]
    public void SceneSwitchLandsAtTheMatchingReturnPoint()
    {
        LoadAtNestHollow();
        Assert.Equal(64f, Player.transform.position.x, 1);
        WalkTo(62.3f);
        JumpInto(Scenes.DemoNest);
        // After the jump the saved return point names the nest's point 1.
        Assert.Equal("p_platform_demo_nest:1", PlayerPrefs.GetString(PlayerPrefStrings.TransitReturnPoint));
        var nestReturn = Object.FindObjectOfType<SwitchSceneOnTrigger>().ReturnPoint.transform.position;
        Assert.Equal(nestReturn.x, Player.transform.position.x, 1);
        // A jump in the nest puffs dust from the nest's own effect pool.
        RunUntil(() => Player.Movement.CanMove, 3f, "the walk-out");
        Tap(KeyCode.Space);
        // After the switch EffectPool.Instance is the nest scene's own pool.
        Assert.Same(Object.FindObjectOfType<EffectPool>(), EffectPool.Instance);
        Assert.Contains(Object.FindObjectsOfType<Animator>(), a => a.name.StartsWith("Dust"));
        Step(2);
        RunUntil(() => Player.Movement.IsGrounded, 3f, "the landing");

        Input.Press(KeyCode.RightArrow);
        RunUntil(() => SceneManager.GetActiveScene().name == Scenes.DemoMainScene, 5f, "back in the jungle");
        Input.Release(KeyCode.RightArrow);
        Step(3);
        // Walking right out of the nest lands the player back at x 64, point 1 in the jungle.
        Assert.Equal(64f, Player.transform.position.x, 1);
        AssertNoExceptions();
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void BattleEntry(bool demoComplete)
    {
        // Return point 0 puts the player near x 114; DemoComplete decides whether the mode box
        // appears.
        Load(Scenes.DemoMainScene, "TransitReturnPoint=p_platform_demo:0", "DemoComplete=" + (demoComplete ? 1 : 0));
        Step(3);
        Assert.Equal(114f, Player.transform.position.x, 1);
        WalkTo(116.8f);
        Tap(KeyCode.Space);
        if (demoComplete)
        {
            RunUntil(() => Find<MessageBox>() != null, 3f, "the mode box");
            Assert.Equal("Game Mode", Find<MessageBox>().Title);
            // Down then Return picks the second option; the Tutorial box that follows, answered
            // the same way, records the tutorial done.
            Tap(KeyCode.DownArrow);
            Tap(KeyCode.Return);
            Step();
            Assert.Equal("Tutorial", Find<MessageBox>().Title);
            Assert.Equal("dotty", SaveManager.GetSongBattleMode());
            Tap(KeyCode.DownArrow);
            Tap(KeyCode.Return);
            Assert.True(SaveManager.GetDottyTutorialDone());
        }
        RunUntil(() => SceneManager.GetActiveScene().name == Scenes.SongBattle, 3f, "the battle");
        // The mode box is logged only when the demo is complete.
        Assert.Equal(demoComplete, Log.Contains("[MBox] Showing: Game Mode"));
        Assert.Equal("p_battlesequence:0", PlayerPrefs.GetString(PlayerPrefStrings.TransitReturnPoint));
        AssertNoExceptions();
    }
}

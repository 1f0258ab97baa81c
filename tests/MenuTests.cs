/*
 * Drives the menu scenes and canvases frame by frame and checks what they show, play and log.
 * Scenes load through Load, keys go in through Tap, and waits use Run or RunUntil, so each check
 * falls at a known frame count. Private fields are read by reflection through Field, and the other
 * helpers read UI state from scene objects found by name. Message box options are built with
 * Option, whose callback records the pick and returns whether the box should close.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Splash, main menu, nest intro, dialogs and message boxes (jobs 1-3, 17, 18) and the canvas rules
/// they rest on.
/// </summary>
public class MenuTests : GameTest
{
    /// <summary>
    /// Reads the active scene's name fresh on each access, so it sees loads started by the game
    /// itself.
    /// </summary>
    static string Scene => SceneManager.GetActiveScene().name;

    /// <summary>
    /// A missing field gives a null FieldInfo, so the call throws instead of returning a default. A
    /// field of another type fails the cast.
    /// </summary>
    static T Field<T>(object target, string name) =>
        (T)target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(target);

    /// <summary>
    /// Throws if no object named Fader is in the scene, since GameObject.Find then returns null.
    /// </summary>
    static float FaderAlpha => GameObject.Find("Fader").GetComponent<UnityEngine.UI.Image>().color.a;

    [Fact]
    public void SplashPlaysItsSoundThenFadesIntoTheMenu()
    {
        Load("splash");
        var sfx = Find<SplashScreenScript>()._sfxPlayer;
        // The sound must not start within the first 0.3 s but must be playing by 0.7 s.
        Run(0.3f);
        Assert.False(sfx.isPlaying);
        Run(0.4f);
        Assert.True(sfx.isPlaying);
        // At 2.7 s in all, the scene is still the splash, but the fader has started to show.
        Run(2f);
        Assert.Equal("splash", Scene);
        Assert.True(FaderAlpha > 0f);
        RunUntil(() => Scene == "p_demo_menu", 2f, "the menu to load");
        Assert.NotNull(Find<DemoMenuScript>());
        AssertNoExceptions();
    }

    /// <summary>
    /// Each row gives how many Down taps reach the item, the mode it should save and the scene that
    /// follows. A null scene marks the quit item, which requests an application quit instead.
    /// </summary>
    [Theory]
    [InlineData(0, "karaoke", "p_platform_demo_nest")]
    [InlineData(1, "dotty", "p_battlesequence")]
    [InlineData(2, null, null)]
    public void MainMenuChoicesSaveTheModeAndLoadTheirScene(int downs, string mode, string scene)
    {
        // The stored fade colour is the fader's starting colour, checked as opaque red. It fades
        // out fully within 2.1 s, before any key is sent.
        Load("p_demo_menu", "PrevFadeColour=FF0000FF");
        var fader = GameObject.Find("Fader").GetComponent<UnityEngine.UI.Image>();
        Assert.Equal(new Color(1, 0, 0, 1), fader.color);
        Run(2.1f);
        Assert.Equal(0f, fader.color.a);

        for (var i = 0; i < downs; i++) Tap(KeyCode.DownArrow);
        Tap(KeyCode.Return);
        AssertNoExceptions();
        if (scene == null)
        {
            Assert.True(Engine.QuitRequested);
            Assert.Contains("Application.Quit", Log);
            return;
        }
        // The mode is saved at once while the menu stays active, and the chosen scene loads within
        // 1.5 s.
        Assert.Equal(mode, SaveManager.GetSongBattleMode());
        Assert.Equal("p_demo_menu", Scene);
        RunUntil(() => Scene == scene, 1.5f, scene);
    }

    [Fact]
    public void NestIntroPlaysTheVideoThenWalksOutIntoTheDialog()
    {
        Load("p_platform_demo_nest");
        Step();
        var camera = Camera.main.transform;
        // The bird is a private field of the level script, so it is reached through Field.
        var player = Field<PlatformerPlayer>(Find<NestLevelScript>(), "_playerBirb").gameObject;
        Assert.False(player.activeSelf);
        Assert.True(camera.position.x > 900f, "the camera is parked away while the video plays");
        RunUntil(() => Camera.main.transform.position.x < 1f, 13f, "the level to be shown at 11.5 s of video");
        Tap(KeyCode.Space);
        Assert.False(player.activeSelf, "keys before the prompt is shown do nothing");
        // The IntroVideoPlayed log entry marks the prompt. By then the logo is fully opaque.
        RunUntil(() => Log.Contains("IntroVideoPlayed"), 6f, "the prompt");
        Assert.Equal(1f, GameObject.Find("GameLogo").GetComponent<SpriteRenderer>().color.a);

        // The key on the prompt activates the bird and starts the walk-out. The exit dialog opens
        // only once the walk-out is over, within 2.5 s.
        Tap(KeyCode.Space);
        Assert.True(player.activeSelf);
        Assert.Contains("IntroBeginInteraction", Log);
        Assert.Null(Find<DialogCanvas>());
        RunUntil(() => Find<DialogCanvas>() != null, 2.5f, "the walk-out's end to open the exit dialog");
        // While the dialog runs the bird may move, yet the canvas manager reports other input as
        // blocked.
        Assert.True(player.GetComponent<PlayerMovement>().CanMove);
        Assert.False(CanvasManager.Instance.IsOtherInputAllowed());
        RunUntil(() => Log.Contains("[DC] Sequence ended"), 8f, "the exit dialog to end");
        // When the dialog ends, the camera is still more than 2 units from the bird and closes to
        // under 0.5 within 2 s.
        var before = Mathf.Abs(camera.position.x - player.transform.position.x);
        Assert.True(before > 2f);
        Run(2f);
        Assert.True(Mathf.Abs(camera.position.x - player.transform.position.x) < 0.5f, "the camera follows the bird after the dialog");
        AssertNoExceptions();
    }

    [Fact]
    public void NestIntroFallsBackToTheTrailerSoundWithoutAClip()
    {
        Load("p_platform_demo_nest");
        // With no clip the video cannot start, and the scene logs that. The fallback plays the
        // teaser audio through the player's first target audio source, already at 13.4 s or later,
        // with the level in view.
        Find<UnityEngine.Video.VideoPlayer>().clip = null;
        RunUntil(() => Log.Contains("Can't start video"), 1f, "the video error");
        var sound = Find<UnityEngine.Video.VideoPlayer>().GetTargetAudioSource(0);
        Assert.True(sound.isPlaying);
        Assert.Equal("ingame_teaser_audio", sound.clip.name);
        Assert.True(sound.time >= 13.4f);
        Assert.True(Camera.main.transform.position.x < 1f);
        RunUntil(() => Log.Contains("IntroVideoPlayed"), 2f, "the prompt");
        AssertNoExceptions();
    }

    [Fact]
    public void NestReturnIdOneSkipsTheIntro()
    {
        // Return point 1 for this scene puts the bird at the jungle exit's return point, disables
        // the intro script and brings up the pause menu. No scene load and no dialog follow within
        // 1 s.
        Load("p_platform_demo_nest", "TransitReturnPoint=p_platform_demo_nest:1");
        Step(2);
        var player = Find<PlatformerPlayer>();
        Assert.NotNull(player);
        Assert.False(Find<NestLevelScript>().enabled);
        Assert.Equal(GameObject.Find("ExitToJungle/ReturnPoint").transform.position, player.transform.position);
        Assert.NotNull(Find<PlatformerPauseMenuCanvas>());
        Run(1f);
        Assert.DoesNotContain("SceneLoad", Log);
        Assert.Null(Find<DialogCanvas>());
        AssertNoExceptions();
    }

    [Fact]
    public void DialogSceneTypesLinesAndAdvancesByKeyTimeAndHide()
    {
        Load("dialog");
        Step();
        var canvas = Find<DialogCanvas>();
        var text = canvas.transform.Find("DialogHolder/Dialog1").GetComponent<TMPro.TMP_Text>();
        var name = canvas.transform.Find("DialogHolder/Name").GetComponent<TMPro.TMP_Text>();
        Assert.Equal("Pea", name.text);
        // After two frames only part of the first line is typed, between 1 and 20 characters.
        Assert.InRange(text.text.Length, 1, 20);
        // A key finishes the typing without advancing. The waiting line then stays for 1 s until
        // another key moves on to the Peacock line.
        Tap(KeyCode.Space);
        Assert.Equal("Hello! Press any key when you have read this line.", text.text);
        Assert.Equal(1, canvas.CurrentDialogId);
        Run(1f);
        Assert.Equal(1, canvas.CurrentDialogId);
        Tap(KeyCode.Space);
        Assert.Equal("Peacock", name.text);
        // The Peacock line is timed and moves on to id 3 by itself.
        RunUntil(() => canvas.CurrentDialogId == 3, 1.5f, "the timed line to move on by itself");
        Run(1f);
        Tap(KeyCode.Space);
        Assert.True(canvas.IsHidden);
        Assert.True(canvas.IsHidingPrevious);
        Tap(KeyCode.Space);
        Assert.False(canvas.IsHidden);
        Assert.Equal(4, canvas.CurrentDialogId);
        Run(1f);
        // The key on the last line ends the sequence and hides the canvas.
        Tap(KeyCode.Space);
        Assert.Contains("[DC] Sequence ended", Log);
        Assert.True(canvas.IsHidden);
        AssertNoExceptions();
    }

    /// <summary>
    /// Each kind of line through the canvas: a key completes the typing, then a key advances
    /// a waiting line while a timed line goes on alone; a hideOnEnd line hides the panel until the
    /// next key, after a timed line too; each line's callback fires once as it ends, then the end
    /// callback.
    /// </summary>
    [Theory]
    [InlineData("dialog/dialog_demo")]            // key lines, a timed line, a hideOnEnd key line; ends on a key
    [InlineData("dialog/dialog_dotty_tutorial")]  // a hideOnEnd timed line; ends on a timed line
    public void DialogRulesHoldForEachKindOfLine(string file)
    {
        // Records callbacks in firing order: "line0", "line1" and so on, then "end".
        var fired = new System.Collections.Generic.List<string>();
        var player = new GameObject("Dialog", typeof(D_Generic)).GetComponent<D_Generic>();
        player.LoadDialog(file);
        var lines = player.DialogSeq.Dialogs;
        for (var i = 0; i < lines.Count; i++)
        {
            // The loop variable is shared by all iterations, so each closure captures its own copy
            // to add its own index.
            var id = i;
            player.AddCallback(i, () => fired.Add("line" + id));
        }
        player.OnComplete += () => fired.Add("end");
        player.Play();
        var canvas = player.Canvas;
        var text = canvas.transform.Find("DialogHolder/Dialog1").GetComponent<TMPro.TMP_Text>();

        for (var i = 0; i < lines.Count; i++)
        {
            var line = lines[i];
            // For each line, one frame types part of it and a key completes it without firing its
            // callback. A waiting line then advances on a key. For a timed line that key is
            // ignored, and the line ends when its duration has passed.
            Step();
            Assert.False(canvas.IsHidden);
            Assert.True(text.text.Length < line.Speech.Length, "types out");
            Tap(KeyCode.Space);
            Assert.Equal(line.Speech, text.text);
            Assert.Equal(i, fired.Count);
            if (line.Duration > 0)
            {
                Tap(KeyCode.Space);
                Assert.Equal(i, fired.Count);
                Run(line.Duration);
            }
            else
            {
                Tap(KeyCode.Space);
            }
            Assert.True(fired.Count > i, "line " + i + " fired " + string.Join(",", fired));
            Assert.Equal("line" + i, fired[i]);
            // A hideOnEnd line that is not the last hides the panel. During 0.7 s of waiting no
            // further callback fires, and only a key brings the next line.
            if (line.ShouldHideOnEnd() && i < lines.Count - 1)
            {
                Assert.True(canvas.IsHidden && canvas.IsHidingPrevious);
                Run(0.7f);
                Assert.Equal(i + 1, fired.Count);
                Tap(KeyCode.Space);
            }
        }
        // After the last line, exactly one end callback fires and the canvas is hidden. One second
        // later input is unblocked and no callback has repeated.
        Assert.Equal(lines.Count + 1, fired.Count);
        Assert.Equal("end", fired[lines.Count]);
        Assert.True(canvas.IsHidden);
        Run(1f);
        Assert.True(CanvasManager.Instance.IsOtherInputAllowed());
        Assert.Equal(lines.Count + 1, fired.Count);
        AssertNoExceptions();
    }

    /// <summary>
    /// Keys go on advancing after an event line, a restart during a timed line's wait is not moved
    /// on by it, and a timed advance that falls in a pause leaves the line to a key.
    /// </summary>
    [Fact]
    public void DialogGoesOnAfterAnEventARestartOrAPause()
    {
        var player = new GameObject("Dialog", typeof(D_Generic)).GetComponent<D_Generic>();
        player.LoadDialog("dialog/dialog_demo");
        player.DialogSeq.Events = new System.Collections.Generic.List<Dialog> { new Dialog { Event = "Wave", Speech = "Hi!" } };
        player.Play();
        var canvas = player.Canvas;
        Step();
        // After an event line and a restart, two keys still bring the sequence to id 2, so keys go
        // on advancing.
        canvas.PlayEvent("wave");
        Run(0.5f);
        player.PlayFromStart();
        Tap(KeyCode.Space);
        Tap(KeyCode.Space);
        Assert.Equal(2, canvas.CurrentDialogId);

        // Line 1 is timed: typed out, its advance waits 1 s; the sequence starts again meanwhile.
        Tap(KeyCode.Space);
        // The restart falls during the timed wait. At 1.5 s the id is still 1, so the earlier
        // pending advance did not move the new sequence on.
        player.PlayFromStart();
        Run(1.5f);
        Assert.Equal(1, canvas.CurrentDialogId);

        Tap(KeyCode.Space);
        Tap(KeyCode.Space);
        Tap(KeyCode.Space);
        // The timed advance falls inside the pause. After unpausing, the id stays at 2 until a key
        // moves it to 3.
        canvas.Pause();
        Run(1.5f);
        canvas.Unpause();
        Assert.Equal(2, canvas.CurrentDialogId);
        Tap(KeyCode.Space);
        Assert.Equal(3, canvas.CurrentDialogId);
        AssertNoExceptions();
    }

    /// <summary>
    /// The callback adds the option's name to picked and returns close, which decides whether
    /// choosing it closes the box.
    /// </summary>
    static MessageBox.MessageBoxOption Option(string name, bool close, System.Collections.Generic.List<string> picked) =>
        new MessageBox.MessageBoxOption(name, box => { picked.Add(name); return close; });

    /// <summary>
    /// The item the indicator stands at, once its tween is over.
    /// </summary>
    int Selected(ArrowMenu menu)
    {
        // 0.25 s lets the indicator's tween finish. The index is matched by equal y, and -1 means
        // no item lines up.
        Run(0.25f);
        return System.Array.FindIndex(menu.MenuItems, item => item.anchoredPosition.y == menu.Indicator.anchoredPosition.y);
    }

    [Fact]
    public void MessageBoxArrowsSelectAndReturnOrSpacePicks()
    {
        var picked = new System.Collections.Generic.List<string>();
        var closed = 0;
        var box = MessageBox.Show("Game Mode", "Which mode shall we play today?",
            Option("Karaoke", true, picked), Option("Challenge", true, picked), Option("Stay", false, picked));
        box.OnClose += () => closed++;
        Step();
        var menu = box.GetComponent<ArrowMenu>();
        Assert.Equal(3, menu.MenuItems.Length);
        Assert.False(CanvasManager.Instance.IsOtherInputAllowed());
        // Selection starts at 0. Up from 0 wraps to the last item, so Down, Up, Up goes 0, 1, 0,
        // 2.
        Assert.Equal(0, Selected(menu));
        Tap(KeyCode.DownArrow);
        Assert.Equal(1, Selected(menu));
        Tap(KeyCode.UpArrow);
        Tap(KeyCode.UpArrow);
        Assert.Equal(2, Selected(menu));
        Assert.Contains("[Audio] Play MenuScroll", Log);

        // Stay returns false, so Return runs its callback but leaves the box open and OnClose
        // unfired.
        Tap(KeyCode.Return);
        Assert.Equal(new[] { "Stay" }, picked);
        Assert.Equal(0, closed);
        Assert.True(box != null);

        // Up from 2 selects Challenge and Space picks it. The box then closes, and Unity's
        // overloaded equality reports the destroyed box as null.
        Tap(KeyCode.UpArrow);
        Tap(KeyCode.Space);
        Assert.Equal(new[] { "Stay", "Challenge" }, picked);
        Assert.Equal(1, closed);
        Assert.True(box == null);
        Assert.True(CanvasManager.Instance.IsOtherInputAllowed());
        AssertNoExceptions();
    }

    [Fact]
    public void ArrowMenuSetSelectedItemImmediateSnaps()
    {
        var box = MessageBox.Show("Tutorial", "Play with tutorial?",
            Option("Yes", true, new()), Option("No", true, new()), Option("Later", true, new()));
        var menu = box.GetComponent<ArrowMenu>();
        Assert.Equal(menu.MenuItems[0].anchoredPosition.y, menu.Indicator.anchoredPosition.y);
        var first = menu.Indicator.anchoredPosition;
        // With immediate set to true the indicator reaches item 2's y with no frames stepped, and
        // its x is unchanged.
        menu.SetSelectedItem(2, true);
        Assert.Equal(menu.MenuItems[2].anchoredPosition.y, menu.Indicator.anchoredPosition.y);
        Assert.Equal(first.x, menu.Indicator.anchoredPosition.x);
        AssertNoExceptions();
    }

    [Fact]
    public void CanvasManagerDuplicatesAndInputBlocking()
    {
        var manager = CanvasManager.Instance;
        // Open with false returns the existing instance of the canvas, while true makes a second
        // one. Later opens with false still return the first.
        var dialog = (DialogCanvas)manager.Open("DialogCanvas", false);
        Assert.Same(dialog, manager.Open("DialogCanvas", false));
        var second = manager.Open("DialogCanvas", true);
        Assert.NotSame(dialog, second);
        Assert.Same(dialog, manager.Open("DialogCanvas", false));
        // After a frame the dialog canvases are hidden and let input through.
        Step();
        Assert.True(manager.IsOtherInputAllowed(), "hidden dialogs let input through");

        var box = MessageBox.Show("Quit", "Close the tab to quit the game!", Option("Ok!", true, new()));
        // The box blocks everyone else, but allows input when it is the one asking.
        Assert.False(manager.IsOtherInputAllowed());
        Assert.True(manager.IsOtherInputAllowed(box));
        // A shown dialog blocks even the box, and it keeps blocking through its hide slide until
        // 0.7 s later.
        dialog.Show();
        Assert.False(manager.IsOtherInputAllowed(box));
        dialog.Hide();
        Assert.False(manager.IsOtherInputAllowed(box), "still blocks while it slides away");
        Run(0.7f);
        Assert.True(manager.IsOtherInputAllowed(box));
        // Closing the box takes effect after a frame.
        manager.Close(box);
        Step();
        Assert.True(manager.IsOtherInputAllowed());

        // Canvases go with their scene.
        Load("p_demo_menu");
        MessageBox.Show("Quit", "Close the tab to quit the game!", Option("Ok!", true, new()));
        Assert.False(manager.IsOtherInputAllowed());
        // Reloading the scene destroys the open box and the earlier dialog. Nothing blocks
        // afterwards, and Open makes a fresh canvas.
        SceneManager.LoadScene("p_demo_menu");
        Step();
        Assert.True(dialog == null);
        Assert.True(manager.IsOtherInputAllowed());
        Assert.True(manager.IsOtherInputAllowed(Find<ArrowMenu>()));
        var fresh = manager.Open("DialogCanvas", false);
        Assert.True(fresh != null);
        AssertNoExceptions();
    }
}

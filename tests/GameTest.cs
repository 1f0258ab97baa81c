/*
 * Base for the scene tests. The constructor sends console output into a string buffer, resets the
 * engine and its recorded exceptions, and registers the scenes; Dispose restores the console.
 * Tests move time only through Step, which advances the engine by one program frame per call.
 * Load, Run, Tap and RunUntil are all built on Step, so every wait is a whole number of frames.
 * Log and Tail read back what the game printed, for assertions and failure messages.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty world with the example's scenes registered, and reads the log.
/// </summary>
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// Holds everything written to Console.Out during one test; Log and Tail read from it.
    /// </summary>
    readonly StringWriter _log = new StringWriter();
    /// <summary>
    /// Captured at construction so that Dispose can put the original writer back.
    /// </summary>
    readonly TextWriter _console = Console.Out;

    protected GameTest()
    {
        Console.SetOut(_log);
        Engine.Reset();
        Engine.Exceptions.Clear();
        SceneBuilders.RegisterAll();
    }

    public void Dispose()
    {
        Console.SetOut(_console);
    }

    protected string Log => _log.ToString();

    protected void Load(string scene, params string[] prefs)
    {
        foreach (var pref in prefs) Program.SetPref(pref);
        SceneManager.LoadScene(scene);
        Step();
    }

    protected void Step(int frames = 1)
    {
        for (var i = 0; i < frames; i++) Engine.Step(Program.FrameTime);
    }

    protected void Run(float seconds)
    {
        // Rounds up, so at least the given time passes. With a 0.2 s frame, 0.5 s takes 3 steps.
        Step((int)Math.Ceiling(seconds / Program.FrameTime));
    }

    protected void Tap(KeyCode key)
    {
        Input.Press(key);
        Step();
        Input.Release(key);
        Step();
    }

    /// <summary>
    /// Steps until the condition holds, failing after the given seconds.
    /// </summary>
    protected void RunUntil(Func<bool> condition, float seconds, string what)
    {
        // The condition is checked before each step, so one that already holds returns without
        // stepping. Time is counted in frame steps, not measured.
        for (var t = 0f; t < seconds; t += Program.FrameTime)
        {
            if (condition()) return;
            Step();
        }
        Assert.Fail("timed out waiting for " + what + "\n" + Tail());
    }

    protected void AssertNoExceptions()
    {
        Assert.True(Engine.Exceptions.Count == 0, string.Join("\n", Engine.Exceptions.Select(e => e.ToString())));
    }

    protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    string Tail()
    {
        var lines = Log.Split('\n');
        return string.Join("\n", lines.Skip(Math.Max(0, lines.Length - 40)));
    }
}

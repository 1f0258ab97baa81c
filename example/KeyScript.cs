// Key scripts for the host: one action a line, "<seconds> tap|down|up <Key>", "<seconds> mouse <x> <y>",
// "<seconds> click down|up", "<seconds> screen"; '#' starts a comment.
using System;
using System.Collections.Generic;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// One parsed script line: Time is the first word read as seconds from the start of the run,
    /// Verb is the second word, and Args holds the words after it, which is an empty array when the
    /// line has only two words.
    /// </summary>
    public class KeyAction
    {
        public float Time;
        public string Verb;
        public string[] Args;
    }

    public static class KeyScript
    {
        /// <summary>
        /// Builds the action list from the script's lines. Each line has its comment removed and is
        /// split on spaces and tabs. Any line left with fewer than two words is skipped. The list
        /// is then ordered by time.
        /// </summary>
        public static List<KeyAction> Read(IEnumerable<string> lines)
        {
            var actions = new List<KeyAction>();
            foreach (var raw in lines)
            {
                var line = raw;
                var hash = line.IndexOf('#');
                // Everything from the first '#' onward is dropped, so "1.5 tap Space # jump" is
                // read as "1.5 tap Space ".
                if (hash >= 0) line = line.Substring(0, hash);
                var parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                // Blank lines, comment-only lines and single-word lines are skipped without an
                // error.
                if (parts.Length < 2) continue;
                actions.Add(new KeyAction
                {
                    Time = float.Parse(parts[0], CultureInfo.InvariantCulture),
                    Verb = parts[1],
                    Args = parts[2..]
                });
            }
            // KeyPlayer walks this list by index and stops at the first future action, so it must
            // be in time order. List.Sort does not keep the file order of lines that have equal
            // times.
            actions.Sort((a, b) => a.Time.CompareTo(b.Time));
            return actions;
        }
    }

    /// <summary>
    /// Plays the actions whose time has come; a tapped key is released on the next frame.
    /// </summary>
    public class KeyPlayer
    {
        /// <summary>
        /// The list from KeyScript.Read, stored as given. It is assumed to be sorted by Time.
        /// </summary>
        readonly List<KeyAction> _actions;
        /// <summary>
        /// Keys pressed by "tap" during the previous Apply. Each is released at the start of the
        /// next Apply, so the key is held for exactly one frame.
        /// </summary>
        readonly List<KeyCode> _tapped = new List<KeyCode>();
        /// <summary>
        /// Index of the first action not yet played. It only ever grows, so each action plays once.
        /// </summary>
        int _next;

        public KeyPlayer(List<KeyAction> actions)
        {
            _actions = actions;
        }

        /// <summary>
        /// Called once per frame with the current script time. It first releases last frame's taps,
        /// then plays every action due by this time. The 0.0001 margin covers float drift from
        /// summing frame times: an action at 0.05 s still plays when the summed time reads 0.04999.
        /// </summary>
        public void Apply(float time)
        {
            foreach (var key in _tapped) Input.Release(key);
            _tapped.Clear();
            // The loop stops at the first action that is not yet due, which is correct only
            // because the list is sorted.
            while (_next < _actions.Count && _actions[_next].Time <= time + 0.0001f)
            {
                var action = _actions[_next++];
                switch (action.Verb)
                {
                    case "tap":
                        // "tap" presses the key now and queues it in _tapped for release on the
                        // next frame.
                        var key = Key(action.Args[0]);
                        Input.Press(key);
                        _tapped.Add(key);
                        break;
                    case "down":
                        // "down" holds the key until a later "up" line releases it.
                        Input.Press(Key(action.Args[0]));
                        break;
                    case "up":
                        Input.Release(Key(action.Args[0]));
                        break;
                    case "mouse":
                        Input.mousePosition = new Vector3(float.Parse(action.Args[0], CultureInfo.InvariantCulture),
                            float.Parse(action.Args[1], CultureInfo.InvariantCulture), 0);
                        break;
                    case "click":
                        // Any word other than "down" releases mouse button 0.
                        if (action.Args[0] == "down") Input.PressMouse(0);
                        else Input.ReleaseMouse(0);
                        break;
                    case "screen":
                        // Each root object is printed with no inherited canvas; PrintScreen then
                        // carries canvases down through the hierarchy.
                        foreach (var go in GameObject.FindObjectsOfType<GameObject>())
                            if (go.transform.parent == null) PrintScreen(go.transform, go.name, null);
                        break;
                    default:
                        // _next has already moved past this action when the exception is thrown.
                        throw new FormatException("unknown key script action " + action.Verb);
                }
            }
        }

        /// <summary>
        /// Logs the visible UI texts and images with a sprite under the active object t, in hierarchy
        /// order: those whose nearest canvas at or above is enabled.
        /// </summary>
        static void PrintScreen(Transform t, string path, Canvas canvas)
        {
            // A Canvas on this object overrides the one inherited from above. Objects without a
            // Canvas keep their parent's canvas.
            canvas = t.GetComponent<Canvas>() ?? canvas;
            // If the nearest canvas is disabled, nothing on this object is logged, but its
            // children are still visited. A child with its own enabled Canvas logs again.
            if (canvas != null && canvas.enabled)
                foreach (var graphic in t.GetComponents<Graphic>())
                {
                    // Text is taken from either a legacy Text or a TextMeshPro text. For any other
                    // Graphic it is null, which leads to the Image check.
                    var text = graphic is Text ui ? ui.text : (graphic as TMP_Text)?.text;
                    if (!string.IsNullOrEmpty(text)) Debug.Log("[Screen] " + path + ": " + text);
                    else if (graphic is Image image && image.sprite != null) Debug.Log("[Screen] " + path + ": image " + image.sprite.name);
                }
            // Only children that are themselves active are visited. The logged path grows one name
            // per level, as in "Root/Panel/Label".
            foreach (Transform child in t)
                if (child.gameObject.activeSelf) PrintScreen(child, path + "/" + child.name, canvas);
        }

        static KeyCode Key(string name)
        {
            // Parses the name against the KeyCode member names, case-sensitively, so "Space" gives
            // KeyCode.Space. A name that matches no member throws an exception.
            return (KeyCode)Enum.Parse(typeof(KeyCode), name);
        }
    }
}

// Stand-in for the Unity engine's animation assets (UnityEngine.AnimationClip, AnimationEvent, RuntimeAnimatorController): a clip is a named length with timed events.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationEvent
    {
        public float time;
        public string functionName = "";

        public AnimationEvent()
        {
        }
    }

    public sealed class AnimationClip : Object
    {
        private float _length;
        private bool _isLooping;
        private AnimationEvent[] _events = new AnimationEvent[0];

        public AnimationClip()
        {
        }

        // Settable here so hosts can describe a clip (in Unity it comes from the keyframes).
        public float length { get => _length; set => _length = Mathf.Max(0f, value); }
        public bool isLooping { get => _isLooping; set => _isLooping = value; }

        public void AddEvent(AnimationEvent evt)
        {
            if (evt == null) return;
            var list = new List<AnimationEvent>(_events) { evt };
            _events = list.ToArray();
            SortEvents();
        }

        internal AnimationEvent[] SortedEvents => _events;

        private void SortEvents()
        {
            // Stable, so events at the same time keep the order they were added in.
            var list = new List<AnimationEvent>(_events);
            _events = list.ToArray();
            for (int i = 1; i < _events.Length; i++)
            {
                AnimationEvent e = _events[i];
                int j = i - 1;
                while (j >= 0 && _events[j].time > e.time)
                {
                    _events[j + 1] = _events[j];
                    j--;
                }
                _events[j + 1] = e;
            }
        }
    }

    public class RuntimeAnimatorController : Object
    {
        private AnimationClip[] _clips;
        private AnimationClip _defaultClip;

        // A blank controller, as the Resources loader makes.
        public RuntimeAnimatorController()
        {
            _clips = new AnimationClip[0];
        }

        public RuntimeAnimatorController(params AnimationClip[] clips)
        {
            _clips = clips == null ? new AnimationClip[0] : (AnimationClip[])clips.Clone();
        }

        public AnimationClip[] animationClips => (AnimationClip[])_clips.Clone();

        // The clip an Animator plays when it is enabled (Unity's default state); none if null.
        public AnimationClip defaultClip { get => _defaultClip; set => _defaultClip = value; }

        internal AnimationClip FindClip(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            foreach (AnimationClip clip in _clips)
            {
                if (clip != null && clip.name == name) return clip;
            }
            return null;
        }
    }
}

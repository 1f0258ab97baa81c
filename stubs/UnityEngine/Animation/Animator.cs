// Stand-in for the Unity engine's animator (UnityEngine.Animator): keeps its parameters and plays a controller's clip of the same name as a trigger, bool or Play call, sending the clip's events (each written to the log).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [Serializable]
        private class Parameter
        {
            public string name;
            public float floatValue;
            public int intValue;
            public bool boolValue;
        }

        private RuntimeAnimatorController _controller;
        private float _speed = 1f;
        private List<Parameter> _parameters;
        private AnimationClip _clip;
        private float _clipTime;
        private bool _clipFresh;
        private bool _clipDone;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => _controller;
            set
            {
                _controller = value;
                _clip = null;
                if (enabled && gameObject != null && gameObject.activeInHierarchy) StartDefaultClip();
            }
        }

        public void SetTrigger(string name)
        {
            Param(name).boolValue = true;
            AnimationClip clip = FindClip(name);
            if (clip != null)
            {
                // The trigger is used up by the clip it starts.
                Param(name).boolValue = false;
                StartClip(clip);
            }
        }

        public void ResetTrigger(string name) => Param(name).boolValue = false;

        public void SetBool(string name, bool value)
        {
            Parameter p = Param(name);
            bool old = p.boolValue;
            p.boolValue = value;
            if (value && !old)
            {
                AnimationClip clip = FindClip(name);
                if (clip != null) StartClip(clip);
            }
            else if (!value && old && _clip != null && _clip.name == name)
            {
                _clip = null;
            }
        }

        public bool GetBool(string name) => Param(name).boolValue;

        public void SetFloat(string name, float value) => Param(name).floatValue = value;

        public void SetInteger(string name, int value) => Param(name).intValue = value;

        public int GetInteger(string name) => Param(name).intValue;

        public void Play(string stateName)
        {
            AnimationClip clip = FindClip(stateName);
            if (clip != null) StartClip(clip);
        }

        // Ends the recorder's playback mode, which the stand-in never enters.
        public void StopPlayback()
        {
        }

        /// <summary>
        /// An unknown name is added here with zeroed values; Unity instead warns that the parameter
        /// does not exist and changes nothing.
        /// </summary>
        private Parameter Param(string name)
        {
            if (_parameters == null) _parameters = new List<Parameter>();
            foreach (Parameter p in _parameters)
            {
                if (p.name == name) return p;
            }
            var added = new Parameter { name = name };
            _parameters.Add(added);
            return added;
        }

        private AnimationClip FindClip(string name) => _controller != null ? _controller.FindClip(name) : null;

        private void StartClip(AnimationClip clip)
        {
            _clip = clip;
            _clipTime = 0f;
            _clipFresh = true;
            _clipDone = false;
        }

        private void StartDefaultClip()
        {
            if (_controller != null && _controller.defaultClip != null) StartClip(_controller.defaultClip);
        }

        private void OnEnable()
        {
            StartDefaultClip();
        }

        // Advances the clip by scaled time and sends each event whose time is passed.
        private void Update()
        {
            if (_clip == null || _clipDone) return;
            AnimationClip clip = _clip;
            float from = _clipTime;
            bool includeStart = _clipFresh;
            _clipFresh = false;
            float to = from + Time.deltaTime * _speed;
            float length = clip.length;

            while (true)
            {
                float end = Mathf.Min(to, length);
                if (!FireEvents(clip, from, end, includeStart)) return;
                if (to < length) break;
                if (!clip.isLooping || length <= 0f)
                {
                    _clipTime = length;
                    _clipDone = true;
                    return;
                }
                to -= length;
                from = 0f;
                includeStart = true;
            }
            _clipTime = to;
        }

        // Returns false when a handler switched or stopped the clip.
        private bool FireEvents(AnimationClip clip, float from, float to, bool includeStart)
        {
            foreach (AnimationEvent evt in clip.SortedEvents)
            {
                bool due = (evt.time > from || (includeStart && evt.time >= from)) && evt.time <= to;
                if (!due) continue;
                Debug.Log("[Animator] " + clip.name + " event " + evt.functionName);
                // A missing receiver is silently ignored here, and the event's parameters are not
                // passed on; Unity reports an error when an animation event has no receiver.
                gameObject.SendMessage(evt.functionName, null, SendMessageOptions.DontRequireReceiver);
                if (!ReferenceEquals(_clip, clip) || _clipFresh || this == null) return false;
            }
            return true;
        }
    }
}

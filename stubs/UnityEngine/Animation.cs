// Stand-in for the Unity engine's Animation, AnimationState and AnimationClip: clips by name and a playing flag per state; nothing is animated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    public sealed class AnimationState : TrackedReference
    {
        public AnimationState()
        {
            speed = 1f;
            wrapMode = WrapMode.Default;
        }

        public AnimationClip clip { get; internal set; }
        public string name { get; set; }
        public float speed { get; set; }
        public float time { get; set; }
        public float length { get { return clip == null ? 0f : clip.length; } }
        public WrapMode wrapMode { get; set; }
        public bool enabled { get; set; }
    }

    public sealed class Animation : Behaviour
    {
        // Clips are plain lists so Instantiate copies them; the states are per instance and made on demand.
        List<string> clipNames = new List<string>();
        List<AnimationClip> clips = new List<AnimationClip>();
        [NonSerialized]
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        public Animation()
        {
            playAutomatically = true;
        }

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; }
        public WrapMode wrapMode { get; set; }

        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                if (!states.TryGetValue(name, out state))
                {
                    state = new AnimationState();
                    state.name = name;
                    state.clip = GetClip(name) ?? (clip != null && clip.name == name ? clip : null);
                    if (state.clip != null)
                        state.wrapMode = state.clip.wrapMode;
                    states[name] = state;
                }
                return state;
            }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            int i = clipNames.IndexOf(newName);
            if (i < 0)
            {
                clipNames.Add(newName);
                clips.Add(clip);
            }
            else
                clips[i] = clip;
            AnimationState state = this[newName];
            state.clip = clip;
            state.wrapMode = clip == null ? WrapMode.Default : clip.wrapMode;
        }

        public AnimationClip GetClip(string name)
        {
            int i = clipNames.IndexOf(name);
            return i < 0 ? null : clips[i];
        }

        public int GetClipCount()
        {
            return clipNames.Count;
        }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState state in states.Values)
                    if (state.enabled)
                        return true;
                return false;
            }
        }

        public bool IsPlaying(string name)
        {
            AnimationState state;
            return states.TryGetValue(name, out state) && state.enabled;
        }

        public bool Play()
        {
            if (clip == null)
                return false;
            int i = clips.IndexOf(clip);
            return Play(i >= 0 ? clipNames[i] : clip.name ?? "");
        }

        public bool Play(string animation)
        {
            foreach (AnimationState state in states.Values)
                state.enabled = false;
            this[animation].enabled = true;
            return true;
        }

        public AnimationState PlayQueued(string animation, QueueMode queue)
        {
            if (queue == QueueMode.PlayNow)
                Play(animation);
            AnimationState state = this[animation];
            state.enabled = true;
            return state;
        }

        public void Stop()
        {
            foreach (AnimationState state in states.Values)
            {
                state.enabled = false;
                state.time = 0f;
            }
        }

        public void Stop(string name)
        {
            AnimationState state = this[name];
            state.enabled = false;
            state.time = 0f;
        }

        public void Rewind()
        {
            foreach (AnimationState state in states.Values)
                state.time = 0f;
        }

        public void Rewind(string name)
        {
            this[name].time = 0f;
        }
    }
}

// Stand-in for the Unity engine's Animation, AnimationState, AnimationClip and AnimationEvent: playing states advance in time and fire their clip's events; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
        public List<AnimationEvent> events = new List<AnimationEvent>();

        public void AddEvent(AnimationEvent evt)
        {
            events.Add(evt);
        }
    }

    // An event of a clip: at its time the playing Animation sends functionName to its object.
    [Serializable]
    public sealed class AnimationEvent
    {
        public float time;
        public string functionName;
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
                    // An unknown name creates a new state here (with a null clip), whereas Unity's
                    // indexer returns null for a name it does not know.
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
            // When no clip was added under this name, this falls back to a clip's own name, which
            // Unity's GetClip does not do.
            return i >= 0 ? clips[i] : clips.Find(c => c != null && c.name == name);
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
            // Play always returns true here, even when no clip has that name, whereas Unity
            // returns false in that case.
            return true;
        }

        /// <summary>
        /// CompleteOthers does not wait here: the state is enabled at once alongside whatever is
        /// playing, and no queued copy of the state is made as in Unity.
        /// </summary>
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

        // One frame of the playing states: events crossed on the way fire, and a clip that does not loop stops at its end.
        internal void Advance(float dt)
        {
            foreach (AnimationState state in new List<AnimationState>(states.Values))
            {
                if (!state.enabled)
                    continue;
                float from = state.time, to = from + dt * state.speed, length = state.length;
                WrapMode wrap = state.wrapMode == WrapMode.Default ? wrapMode : state.wrapMode;
                // PingPong wraps forward the same way as Loop here, whereas in Unity it plays back
                // and forth.
                bool loop = wrap == WrapMode.Loop || wrap == WrapMode.PingPong;
                if (state.clip != null)
                    foreach (AnimationEvent e in state.clip.events)
                        if (state.speed >= 0 ? e.time > from && e.time <= to || from == 0f && e.time == 0f : e.time < from && e.time >= to)
                            SendMessage(e.functionName, SendMessageOptions.DontRequireReceiver);
                if (!state.enabled)
                    continue;
                if (loop && length > 0f)
                    state.time = to % length;
                else if (to >= length || to <= 0f && state.speed < 0)
                {
                    state.enabled = wrap == WrapMode.ClampForever;
                    state.time = state.enabled ? Mathf.Clamp(to, 0f, length) : 0f;
                }
                else
                    state.time = to;
            }
        }
    }
}

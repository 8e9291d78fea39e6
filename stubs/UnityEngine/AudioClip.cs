// Stand-in for the Unity engine's AudioClip: a named float sample buffer with channel count and frequency.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        float[] buffer = new float[0];

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.samples = lengthSamples;
            clip.channels = channels;
            clip.frequency = frequency;
            clip.buffer = new float[Math.Max(0, lengthSamples * channels)];
            return clip;
        }

        /// <summary>
        /// Unity's GetData returns a bool; this one returns nothing.
        /// </summary>
        public void GetData(float[] data, int offsetSamples)
        {
            int start = offsetSamples * channels;
            int count = Math.Max(0, Math.Min(data.Length, buffer.Length - start));
            if (count > 0)
                Array.Copy(buffer, start, data, 0, count);
        }

        public void SetData(float[] data, int offsetSamples)
        {
            int start = offsetSamples * channels;
            int count = Math.Max(0, Math.Min(data.Length, buffer.Length - start));
            if (count > 0)
                Array.Copy(data, 0, buffer, start, count);
        }
    }
}

// Stand-in for the Unity engine's ParticleSystem: its settings and a playing flag; no particles are simulated.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        /// <summary>
        /// Only Play and Stop set this; unlike Unity, playOnAwake starts nothing here, so isPlaying
        /// stays false until Play is called.
        /// </summary>
        public bool isPlaying { get; private set; }
        public bool loop { get; set; } = true;
        public bool playOnAwake { get; set; } = true;
        public float gravityModifier { get; set; }
        public float startRotation { get; set; }
        public float startSpeed { get; set; } = 5f;
        public float startSize { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public float emissionRate { get; set; } = 10f;

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            isPlaying = true;
            if (withChildren && gameObject != null)
                foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>())
                    child.isPlaying = true;
        }

        public void Stop()
        {
            Stop(true);
        }

        public void Stop(bool withChildren)
        {
            isPlaying = false;
            if (withChildren && gameObject != null)
                foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>())
                    child.isPlaying = false;
        }

        public void Clear()
        {
        }

        public void Clear(bool withChildren)
        {
        }
    }
}

// Stand-in of the Unity engine (UnityEngine.ParticleSystem): keeps its settings, emits and draws nothing.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        [SerializeField] float m_Duration = 5f;
        public float startDelay;
        public float startLifetime = 5f;
        public float startSize = 1f;
        public Color startColor = Color.white;

        public float duration { get { return m_Duration; } }

        public void Play(bool withChildren) { }
        public void Stop() { }
        public void Stop(bool withChildren) { }
        public void Clear() { }
        public void Clear(bool withChildren) { }
    }
}

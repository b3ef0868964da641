// Stand-in for Unity's ParticleSystem: it keeps whether it plays; no particles are made.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [System.NonSerialized] bool m_Playing;

        public bool isPlaying { get { return m_Playing; } }

        public void Play(bool withChildren)
        {
            m_Playing = true;
            if (withChildren)
                foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>()) ps.m_Playing = true;
        }
    }
}

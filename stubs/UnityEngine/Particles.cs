// Stand-in for Unity's ParticleSystem: no particles are made, so playing one changes nothing.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public void Play(bool withChildren) { }
    }
}

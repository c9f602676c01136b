// Stand-in for Unity's particle module (ParticleSystem and its emission module) (headless): holds the settings and emits nothing.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant)
            {
                constantMax = constant;
            }

            public float constantMax { get; set; }
        }

        // Like Unity's module structs, a copy that writes straight through to its particle system.
        public struct EmissionModule
        {
            private readonly ParticleSystem m_ParticleSystem;

            internal EmissionModule(ParticleSystem particleSystem)
            {
                m_ParticleSystem = particleSystem;
            }

            public MinMaxCurve rateOverDistance
            {
                get { return m_ParticleSystem.m_RateOverDistance; }
                set { m_ParticleSystem.m_RateOverDistance = value; }
            }
        }

        private MinMaxCurve m_RateOverDistance;

        public EmissionModule emission => new EmissionModule(this);
    }
}

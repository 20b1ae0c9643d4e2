using Microsoft.Xna.Framework;

namespace Seldatec.Grover
{
    /// <summary>
    /// An effect's view of the pseudo clock: time since its start, and how far it is through its
    /// span.
    /// </summary>
    public class EffectClock
    {
        private long m_startTime;
        private long m_endTime;

        public EffectClock(long startTime, long endTime)
        {
            m_startTime = startTime;
            m_endTime = endTime;
        }

        public long TimeElapsed
        {
            get { return PseudoGameTime.Time - m_startTime; }
        }

        /// <summary>
        /// 0 at the start, 1 at the end, held within 0..1; 1 for a span of no length.
        /// </summary>
        public float RatioComplete
        {
            get
            {
                if (m_endTime <= m_startTime) return 1f;
                return MathHelper.Clamp((float)TimeElapsed / (m_endTime - m_startTime), 0f, 1f);
            }
        }
    }
}

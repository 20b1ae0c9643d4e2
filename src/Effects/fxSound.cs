/*
 * Plays a loaded sound effect at a set volume whenever the effect starts or restarts. Setup loads
 * the asset through the content manager and reads an optional volume, which otherwise stays at
 * full volume, 1.0.
 */
using System;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace Seldatec.Grover.Effects
{
    class fxSound : EffectBase
    {
        private SoundEffect m_sfx;
        private float m_volume = 1.0f;

        public override string Name { get { return "sound"; } }

        public override void Setup()
        {
            // Dashes in the filename become underscores before loading, so "door-slam" loads the
            // asset "door_slam".
            m_sfx = Content.Load<SoundEffect>(GSParams.GetValue("filename").Replace("-", "_"));

            if (GSParams.HasParameter("volume") == true)
            {
                m_volume = GSParams.GetValueAsFloat("volume");
            }
        }

        public override void Start(EffectClock clock)
        {
            // Pitch and pan are 0; each call starts a new fire-and-forget playback that Finish
            // does not stop, so restarts can overlap.
            m_sfx.Play(m_volume, 0, 0);
        }

        public override void Restart(EffectClock clock)
        {
            Start(clock);
        }

        public override void Update(EffectClock clock)
        {
        }

        public override void Draw(EffectClock clock)
        {
        }

        public override void Finish()
        {
        }

        public override void Dispose()
        {
            if (m_sfx != null) m_sfx.Dispose();
        }

        public override void PostProcess(EffectClock clock)
        {
        }
    }
}

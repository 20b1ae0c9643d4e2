/*
 * Fills the whole screen with a colour that moves from a start colour to an end colour as the
 * effect progresses. Setup reads both colours once, Update blends them by the clock's completion
 * ratio, and Draw clears the device with the blend, wiping whatever was drawn before it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Seldatec.Grover.Effects
{
    class fxBackgroundFade : EffectBase
    {
        private Color m_startColor;
        private Color m_endColor;
        private Color m_currentColor;

        public override string Name { get { return "bgfade"; } }

        public override void Setup()
        {
            m_startColor = GSParams.GetValueAsColor("start-color");
            m_endColor = GSParams.GetValueAsColor("end-color");
        }

        public override void Start(EffectClock clock)
        {
        }

        public override void Restart(EffectClock clock)
        {
        }

        public override void Update(EffectClock clock)
        {
            // At ratio 0 this is the start colour, at 1 the end colour, and at 0.5 each channel
            // lies halfway between the two.
            m_currentColor = Color.Lerp(m_startColor, m_endColor, clock.RatioComplete);
        }

        public override void Draw(EffectClock clock)
        {
            Graphics.GraphicsDevice.Clear(m_currentColor);
        }

        public override void Finish()
        {
        }

        public override void Dispose()
        {
        }

        public override void PostProcess(EffectClock clock)
        {
        }
    }
}

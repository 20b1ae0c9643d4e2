/*
 * Copies the graphics wrapper's current render target onto the device, covering the wrapper's full
 * width and height. Every lifecycle method other than PostProcess is empty.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Seldatec.Grover.Effects
{
    class fxRenderTargetSimple : EffectBase
    {
        public override string Name { get { return "fxrender"; } }

        public override void Setup()
        {

        }

        public override void Start(EffectClock clock)
        {
        }

        public override void Restart(EffectClock clock)
        {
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
        }

        public override void PostProcess(EffectClock clock)
        {
            // A new SpriteBatch is built, and disposed, on each call.
            var spriteBatch = new SpriteBatch(Graphics.GraphicsDevice);
            spriteBatch.Begin();

            // The copy lands on whatever target the device has bound at this point, and which
            // buffer counts as current depends on how many times UpdateRenderTarget has flipped
            // it; Color.White leaves the texture's colours unchanged.
            spriteBatch.Draw(Graphics.GetCurrentRenderTarget(), new Rectangle(0, 0, Graphics.Width, Graphics.Height), Color.White);

            spriteBatch.End();
            spriteBatch.Dispose();
        }
    }
}

/*
 * A full-screen post-process that blends two render targets through a radial blur shader, driven
 * by the clock's progress. The current render target is bound to texture slot 1, and the alternate
 * one is drawn through the shader with fFadeAmount taken from clock.RatioComplete on each call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Seldatec.Grover.Effects
{
    class fxRenderTargetRadialBlur : EffectBase
    {
        Effect shader;
        float amount = 0.0020f;
        public override string Name
        {
            get { return "fxradialblur"; }
        }
        
	    public override void Setup()
        {
            shader = Content.Load<Effect>("RadialBlurPostProcess");
        }
        
        public override void Start(EffectClock clock) { }
        public override void Restart(EffectClock clock) { }

        public override void Update(EffectClock clock)
        {
        }
        
	    public override void Draw(EffectClock clock)
        {
        }
        
        public override void Finish() { }
        
        public override void Dispose()
        {
            shader.Dispose();
        }

        public override void PostProcess(EffectClock clock)
        {
            // SpriteBatch uses slot 0 for the texture it draws, so the second input must go in
            // slot 1 before the draw.
            Graphics.GraphicsDevice.Textures[1] = Graphics.GetCurrentRenderTarget();
            SpriteBatch batch = new SpriteBatch(Graphics.GraphicsDevice);

            batch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);

            shader.CurrentTechnique = shader.Techniques[0];

            // The shader's blend follows the effect's progress through its time span.
            shader.Parameters["fFadeAmount"].SetValue(clock.RatioComplete);
          
            shader.CurrentTechnique.Passes[0].Apply();

            batch.Draw(Graphics.GetAlternateRenderTarget(), new Rectangle(0, 0, Graphics.Width, Graphics.Height), Color.White);
            batch.End();
            // The batch is made and freed on every call, so nothing is held between frames.
            batch.Dispose();
        }


    }
}

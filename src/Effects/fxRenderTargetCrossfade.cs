using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Seldatec.Grover.Effects
{
    /// <summary>
    /// Demonstrates a post processing render target effect
    /// </summary>
    class fxRenderTargetCrossfade : EffectBase
    {
        Effect shader;
        public override string Name
        {
            get { return "fxcrossfade"; }
        }

        public override void Setup()
        {
            //This is a graphics shader that needs to be loaded from the Content Manager.
            shader = Content.Load<Effect>("PostProcess");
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
            shader.Dispose();
        }
        public override void PostProcess(EffectClock clock)
        {
            //Post Process Effect sample - its a Crossfade shader
            SpriteBatch batch = new SpriteBatch(Graphics.GraphicsDevice);

            //Build Graphic
            batch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);

            //Config the shader
            shader.CurrentTechnique = shader.Techniques[0];
            // The fade amount follows the clock ratio, so the blend goes from one image to the
            // other across the effect's span.
            shader.Parameters["fFadeAmount"].SetValue(clock.RatioComplete);
            // The current render target is bound as the shader's second texture, while the
            // alternate target is drawn as the main one.
            shader.Parameters["ColorMap2"].SetValue(Graphics.GetCurrentRenderTarget());
            // The pass is applied after Begin in Immediate mode, so it stays in force for the Draw
            // below.
            shader.CurrentTechnique.Passes[0].Apply();

            //Draw from buffer to back buffer using the shader
            batch.Draw(Graphics.GetAlternateRenderTarget(),
            new Rectangle(0, 0, Graphics.Width, Graphics.Height), Color.White);

            batch.End();
            batch.Dispose();
        }
    }
}

/*
 * A full-screen transition that draws the alternate render target through a shader named by the
 * "fx" parameter, with an optional control texture. Setup loads both. PostProcess binds the
 * control texture to slot 1 and the current render target to slot 2, sets fFadeAmount from the
 * clock's progress, and draws.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Seldatec.Grover.Effects
{
    class fxRenderTargetTransition : EffectBase
    {
        Effect shader;
        Texture2D controlTexture;

        public override string Name
        {
            get { return "fxshader"; }
        }
        
	    public override void Setup()
        {
            string effect = GSParams.GetValue("fx");
            shader = Content.Load<Effect>(effect);

            string textureFilename = "";
            if (GSParams.HasParameter("texturefilename"))
            {
                textureFilename = GSParams.GetValue("texturefilename");
            }
            // A missing or empty "texturefilename" leaves controlTexture unloaded, and slot 1 is
            // then bound to whatever it holds.
            if (textureFilename != "")
            {
                controlTexture = Content.Load<Texture2D>(textureFilename);
            }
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
            // Slot 0 belongs to the texture SpriteBatch draws, so the extra inputs go in slots 1
            // and 2 before the draw.
            Graphics.GraphicsDevice.Textures[1] = controlTexture;
            Graphics.GraphicsDevice.Textures[2] = Graphics.GetCurrentRenderTarget();
            SpriteBatch batch = new SpriteBatch(Graphics.GraphicsDevice);

            batch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);

            shader.CurrentTechnique = shader.Techniques[0];
            // The transition follows clock.RatioComplete, so it moves in step with the effect's
            // time span.
            shader.Parameters["fFadeAmount"].SetValue(clock.RatioComplete);
            shader.CurrentTechnique.Passes[0].Apply();
            batch.Draw(Graphics.GetAlternateRenderTarget(), new Rectangle(0, 0, Graphics.Width, Graphics.Height), Color.White);

            batch.End();
            batch.Dispose();
        }
    }
}

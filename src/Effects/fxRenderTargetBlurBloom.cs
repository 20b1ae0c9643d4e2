/*
 * A post-processing pass that redraws the current render target full screen through a
 * bloom-and-blur shader, optionally raising the bloom and lowering the blur over time. Setup loads
 * the shader and, when "animate" is off, pins the blur distance to a small fixed value. Update
 * changes the two values only when animate is on, and PostProcess pushes all five values into the
 * shader on each call. Dispose frees the shader, so it depends on Setup having run.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Seldatec.Grover.Sprites;


namespace Seldatec.Grover.Effects
{
    class fxRenderTargetBlurBloom : EffectBase
    {
		bool animate = true;
        Effect shader;

        /// <summary>
        /// These five fields match the shader parameter names set in PostProcess. Start and Restart
        /// do not reset them.
        /// </summary>
        float BlurDistance = 0.12f;
        float BloomIntensity = 1.5f;
        float OriginalIntensity = 1.0f;
        float BloomSaturation = 1.0f;
        float OriginalSaturation = 0.9f;


        public override string Name
        {
            get { return "fxblurbloom"; }
        }


        public override void Setup()
        {
            shader = Content.Load<Effect>("blurbloomPostProcess");
			if (GSParams.HasParameter("animate"))
			{
				animate = GSParams.GetValueAsBoolean("animate");
			}
			
			if (animate == false)
			{
				BlurDistance = 0.0002f;	
			}

        }

        public override void Start(EffectClock clock)
        {
        }

        public override void Restart(EffectClock clock)
        {
        }

        public override void Update(EffectClock clock)
        {
			if (animate)
			{
				// The change is per Update call. From 0.12, the blur distance reaches zero after
				// 240 calls, and by then the bloom intensity has risen from 1.5 to about 1.79.
				BloomIntensity += 0.0012f;
				BlurDistance -= 0.0005f;
			}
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
            // A new SpriteBatch is made, and disposed, on every PostProcess call.
            SpriteBatch batch = new SpriteBatch(Graphics.GraphicsDevice);

            // Immediate mode is needed so that the shader pass applied after Begin stays in effect
            // for the Draw below.
            batch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);

            shader.CurrentTechnique = shader.Techniques[0];

            shader.Parameters["BlurDistance"].SetValue(BlurDistance);
            shader.Parameters["BloomIntensity"].SetValue(BloomIntensity);
            shader.Parameters["OriginalIntensity"].SetValue(OriginalIntensity);
            shader.Parameters["BloomSaturation"].SetValue(BloomSaturation);
            shader.Parameters["OriginalSaturation"].SetValue(OriginalSaturation);

            shader.CurrentTechnique.Passes[0].Apply();

            // Stretches the current render target over the whole Graphics.Width x Graphics.Height
            // area.
            batch.Draw(Graphics.GetCurrentRenderTarget(), new Rectangle(0, 0, Graphics.Width, Graphics.Height), Color.White);

            batch.End();
            batch.Dispose();
        }
    }
}

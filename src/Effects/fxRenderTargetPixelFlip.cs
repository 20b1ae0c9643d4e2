/*
 * Post-process effect "fxflip" redraws the current render target through the "flipPostProcess"
 * shader, feeding it a timer and four amplitudes. Update moves the timer a fixed step per call.
 * When the script asks for fade-in or fade-out, Update also interpolates the amplitudes over the
 * first or last quarter of the effect's clock. Draw does nothing; all output happens in
 * PostProcess.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Seldatec.Grover.Effects
{
	internal class fxRenderTargetPixelFlip : EffectBase
	{
		public override string Name
		{
			get { return "fxflip"; }
		}

		Effect shader;

		float fTimer = 0.003f;
		float fAmpA = 10;
		float fAmpB = 9;
		float fAmpC = 5;
		float fAmpD = 6.5f;

		bool doLerpIn = false;
		bool doLerpOut = false;

		public override void Setup()
		{
			shader = Content.Load<Effect>("flipPostProcess");

			if (GSParams.HasParameter("fade-in"))
			{
				doLerpIn = GSParams.GetValueAsBoolean("fade-in");
			}

			if (GSParams.HasParameter("fade-out"))
			{
				doLerpOut = GSParams.GetValueAsBoolean("fade-out");
			}
		}

		public override void Start(EffectClock clock)
		{
			fTimer = 0.003f;
			fAmpA = 10;
			fAmpB = 9;
			fAmpC = 5;
			fAmpD = 6;
		}

		public override void Restart(EffectClock clock)
		{
			fTimer = 0.003f;
			fAmpA = 10;
			fAmpB = 9;
			fAmpC = 5;
			fAmpD = 6;
		}

		public override void Update(EffectClock clock)
		{
			// Grows per Update call rather than per elapsed time, so its rate follows the frame
			// rate.
			fTimer += 0.05f;

			if (doLerpIn && clock.RatioComplete < 0.25)
			{
				// Maps RatioComplete 0..0.25 onto 0..1. For example, 0.125 gives amt 0.5 and fAmpA
				// = Lerp(1, 10, 0.5) = 5.5.
				float amt = clock.RatioComplete * 4;
				fAmpA = MathHelper.Lerp(1, 10, amt);
				fAmpB = MathHelper.Lerp(1, 8, amt);
				fAmpC = MathHelper.Lerp(10, 5, amt);
				fAmpD = MathHelper.Lerp(10, 7, amt);
			}

			if (doLerpOut && clock.RatioComplete > 0.75)
			{
				// Maps RatioComplete 0.75..1 onto 0..1. For example, 0.9 gives amt 0.6 and fAmpA =
				// Lerp(10, 1, 0.6) = 4.6.
				float amt = (clock.RatioComplete - 0.75f) * 4;
				fAmpA = MathHelper.Lerp(10, 1, amt);
				fAmpB = MathHelper.Lerp(8, 1, amt);
				fAmpC = MathHelper.Lerp(5, 10, amt);
				fAmpD = MathHelper.Lerp(7, 10, amt);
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
			SpriteBatch sb = new SpriteBatch(Graphics.GraphicsDevice);
			// Immediate mode makes the shader pass applied below affect the sprite drawn right
			// after it.
			sb.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);

			shader.CurrentTechnique = shader.Techniques[0];
			shader.Parameters["fTimer"].SetValue(fTimer);
			shader.Parameters["fAmpA"].SetValue(fAmpA);
			shader.Parameters["fAmpB"].SetValue(fAmpB);
			shader.Parameters["fAmpC"].SetValue(fAmpC);
			shader.Parameters["fAmpD"].SetValue(fAmpD);
			shader.CurrentTechnique.Passes[0].Apply();
			// The render target is stretched over the full Graphics width and height.
			sb.Draw(Graphics.GetCurrentRenderTarget(), new Rectangle(0, 0, Graphics.Width, Graphics.Height), Color.White);

			sb.End();
			sb.Dispose();
		}
	}
}

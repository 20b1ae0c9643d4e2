/*
 * Applies a wiggle distortion shader to the current render target as a post-process. Setup loads
 * the shader and reads the optional script parameters into the initial amplitude fields. ResetAmps
 * copies those into the working fields. Start resets them, and Restart also rewinds the timer.
 * Each Update advances the timer by the speed. If fading is on, Update scales the two radian
 * amplitudes up over the first quarter of the effect or down over the last quarter. PostProcess
 * passes the current values to the shader and draws the render target across the whole screen
 * through it.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Seldatec.Grover.Effects
{
    /// <summary>
    /// Render an old white wiggle screen to wiggle the screen. Please also note that the
    /// Color.White is used in the effect. If you use something with color in it, bad things may happen.
    /// </summary>
    class fxRenderTargetWiggle : EffectBase
    {
        Effect shader;
        /// <summary>
        /// Added to fTimer on every Update, so the wiggle speed depends on how often Update runs.
        /// </summary>
        private float fTimerInc = 0.05f;
        /// <summary>
        /// Phase sent to the shader; it grows for as long as the effect runs and is rewound only by
        /// Restart.
        /// </summary>
        private float fTimer = 0.003f;
        /// <summary>
        /// Working amplitudes sent to the shader. A and B come from amplitude-x and amplitude-y, C
        /// and D from radians-x and radians-y. Only C and D are faded.
        /// </summary>
        private float fAmpA = 10f;
        private float fAmpB = 9f;
        private float fAmpC = 5f;
        private float fAmpD = 6.5f;

        /// <summary>
        /// Values read at setup; ResetAmps restores the working amplitudes from these, and the
        /// fades interpolate toward or away from them.
        /// </summary>
        private float fAmpAInitial = 10f;
        private float fAmpBInitial = 9f;
        private float fAmpCInitial = 5f;
        private float fAmpDInitial = 6.5f;

        /// <summary>
        /// Passed unchanged to the shader's style parameter.
        /// </summary>
        private int style = 0;
        private bool doLerpIn = false;
        private bool doLerpOut = false;

        public override string Name
        {
            get { return "fxwiggle"; }
        }

        public override void Setup()
        {
            //This is a graphics shader that needs to be loaded from the Content Manager.
            shader = Content.Load<Effect>("wigglePostProcess");

            if (GSParams.HasParameter("fade-in"))
            {
                doLerpIn = GSParams.GetValueAsBoolean("fade-in");
            }
            if (GSParams.HasParameter("fade-out"))
            {
                doLerpOut = GSParams.GetValueAsBoolean("fade-out");
            }
            if (GSParams.HasParameter("speed"))
            {
                fTimerInc = GSParams.GetValueAsFloat("speed");
            }
            if (GSParams.HasParameter("style"))
            {
                style = GSParams.GetValueAsInt("style");
            }
            if (GSParams.HasParameter("amplitude-x"))
            {
                fAmpAInitial = GSParams.GetValueAsFloat("amplitude-x");
            }
            if (GSParams.HasParameter("amplitude-y"))
            {
                fAmpBInitial = GSParams.GetValueAsFloat("amplitude-y");
            }
            if (GSParams.HasParameter("radians-x"))
            {
                fAmpCInitial = GSParams.GetValueAsFloat("radians-x");
            }
            if (GSParams.HasParameter("radians-y"))
            {
                fAmpDInitial = GSParams.GetValueAsFloat("radians-y");
            }

            // Fills the working amplitudes from the parsed values, so they are right even before
            // Start.
            ResetAmps();
        }

        private void ResetAmps()
        {
            fAmpA = fAmpAInitial;
            fAmpB = fAmpBInitial;
            fAmpC = fAmpCInitial;
            fAmpD = fAmpDInitial;
        }

        public override void Start(EffectClock clock)
        {
            ResetAmps();
        }
        public override void Restart(EffectClock clock)
        {
            //Reset the wiggle to avoid screen wobbling side effect.
            fTimer = 0.003f;
            // Also undoes any fade left over from the previous run.
            ResetAmps();
        }
        public override void Update(EffectClock clock)
        {
            fTimer += fTimerInc;
            if (doLerpIn == true)
            {
                // Fade-in multiplies the ratio by 4; for example, 0.125 complete gives half of the
                // initial C and D.
                if (clock.RatioComplete < 0.25)
                {
                    float ratio = clock.RatioComplete * 4;
                    fAmpC = MathHelper.Lerp(0, fAmpCInitial, ratio);
                    fAmpD = MathHelper.Lerp(0, fAmpDInitial, ratio);
                }
            }
            if (doLerpOut == true)
            {
                if (clock.RatioComplete > 0.75)
                {
                    // Fade-out covers the last quarter; 0.875 complete gives a ratio of 0.5 and
                    // half the amplitude, and 1.0 reaches zero. The two fade ranges never overlap.
                    float ratio = (clock.RatioComplete - 0.75f) * 4;
                    fAmpC = MathHelper.Lerp(fAmpCInitial, 0, ratio);
                    fAmpD = MathHelper.Lerp(fAmpDInitial, 0, ratio);
                }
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
            // Frees the shader loaded in Setup, so Setup must have run first.
            shader.Dispose();
        }

        public override void PostProcess(EffectClock clock)
        {
            SpriteBatch batch = new SpriteBatch(Graphics.GraphicsDevice);

            //Build Graphic
            batch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);

            //Config the shader
            shader.CurrentTechnique = shader.Techniques[0];
            shader.Parameters["fTimer"].SetValue(fTimer);
            shader.Parameters["fAmpA"].SetValue(fAmpA);
            shader.Parameters["fAmpB"].SetValue(fAmpB);
            shader.Parameters["fAmpC"].SetValue(fAmpC);
            shader.Parameters["fAmpD"].SetValue(fAmpD);
            shader.Parameters["style"].SetValue(style);
            // Applying the pass after Begin in Immediate mode makes the draw below go through the
            // shader.
            shader.CurrentTechnique.Passes[0].Apply();

            //Draw from buffer to back buffer using the shader
            batch.Draw(Graphics.GetCurrentRenderTarget(),
            new Rectangle(0, 0, Graphics.Width, Graphics.Height), Color.White);

            batch.End();
            batch.Dispose();
        }
    }
}

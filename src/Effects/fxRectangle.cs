/*
 * Builds a solid-coloured rectangle sprite from script parameters and stores it in the shared
 * sprite table under the given id. Start shows the sprite and Finish hides it. Setup fills a new
 * texture of the requested size with white, so the colour comes from the sprite's tint. It then
 * either updates the sprite already under that id or creates a new one. A motion-blurred sprite is
 * used when blur is on and the frame count is positive. Start relies on Setup having added the
 * sprite, and moves it to the viewport centre when the position was given as a centre keyword.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Seldatec.Grover.Sprites;

namespace Seldatec.Grover.Effects
{
    /// <summary>
    /// Generates a rectangle overlay. You can use it to draw things like a background coloured area
    /// to blur and occlude the original background and draw your text onscreen.
    /// </summary>
    public class fxRectangle:EffectBase
    {
        /// <summary>
        /// Key of the sprite in the shared table; Start and Finish look the sprite up by this key.
        /// </summary>
        string id;
        SpriteBase s;
        /// <summary>
        /// The texture made by the last Setup, freed when the next Setup replaces it.
        /// </summary>
        Texture2D ownTexture;
        /// <summary>
        /// Set when pos is a centre keyword; the centre point itself is worked out in Start from
        /// the viewport size.
        /// </summary>
        bool startCentered = false;

        public override string Name
        {
            get { return "rect"; }
        }

        public override void Setup()
        {
            //Setup defaults
            int blurFrames = 0;
            int blurDelay = 0;
            bool hasBlur = false;
            Color col = Color.White;

            if (GSParams.HasParameter("color"))
            {
                col = GSParams.GetValueAsColor("color");
            }

            id = GSParams.GetValue("id");
            Vector2 pos;
            // With a centre keyword, pos stays at (0,0) until Start moves the sprite; any other
            // value must parse as a two-part vector.
            if (GSParams.GetValueAsCentre("pos") == true)
            {
                startCentered = true;
                pos = new Vector2(0, 0);
            }
            else
            {
                pos = GSParams.GetValueAsVector2("pos");
            }
            int width = GSParams.GetValueAsInt("width");
            int height = GSParams.GetValueAsInt("height");

            if (GSParams.HasParameter("blur-frames"))
            {
                blurFrames = GSParams.GetValueAsInt("blur-frames");
            }
            if (GSParams.HasParameter("blur-delay"))
            {
                blurDelay = GSParams.GetValueAsInt("blur-delay");
            }
            if (GSParams.HasParameter("blur"))
            {
                hasBlur = GSParams.GetValueAsBoolean("blur");
            }

            bool doUpdate = false;

            // An existing sprite is updated in place, because SpriteTable.Add would throw on a
            // duplicate id.
            if (Sprites.Contains(id))
            {
                s = Sprites[id];
                doUpdate = true;
            }

            // Frees the texture from an earlier Setup before it is replaced.
            if (ownTexture != null) ownTexture.Dispose();
            Texture2D t = new Texture2D(Graphics.GraphicsDevice, width, height);
            ownTexture = t;
            // One white entry per texel; for example, width 200 and height 50 gives 10,000
            // entries.
            Color[] c = new Color[width * height];

            for (int i = 0; i < c.Length; i++)
            {
                c[i] = Color.White;
            }
            t.SetData<Color>(c);

            // Blur needs both blur set true and at least one blur frame; otherwise a plain image
            // sprite is used.
            if (blurFrames > 0 && hasBlur != false)
            {
                if (doUpdate == true && s is MotionblurImageSprite)
                {
                    s.Location = pos;
                    ((MotionblurImageSprite)s).Texture = t;
                }
                else
                {
                    // A plain sprite under this id can't take motion blur, so it is replaced.
                    if (doUpdate == true) Sprites.Remove(id);
                    // Cleared so the new sprite is added to the table below.
                    doUpdate = false;
                    s = new MotionblurImageSprite(t, pos);
                }

                ((MotionblurImageSprite)s).MotionBlurDetail = blurFrames;
                ((MotionblurImageSprite)s).MotionBlurTrail = blurDelay;
            }
            else
            {
                // The cast works for both ImageSprite and MotionblurImageSprite, so an existing
                // blurred sprite is reused here as it is.
                if (doUpdate == true)
                {
                    ((ImageSprite)s).Texture = t;
                    s.Location = pos;
                }
                else s = new ImageSprite(t, pos);
            }
            s.Tint = col;
            if (doUpdate == false)
            {
                Sprites.Add(id, s);
            }
        }
        public override void Start(EffectClock clock)
        {
            SpriteBase s = Sprites[id];
            if (startCentered == true)
            {
                // Puts the sprite's location at the viewport midpoint; for example, an 800x600
                // viewport gives (400,300).
                s.Location = new Vector2(Graphics.GraphicsDevice.Viewport.Width / 2, Graphics.GraphicsDevice.Viewport.Height / 2);
            }
            s.Visible = true;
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
        public override void PostProcess(EffectClock clock)
        {
        }
        public override void Finish()
        {
            // The sprite is hidden rather than removed, so a later Setup with the same id finds it
            // and reuses it.
            Sprites[id].Visible = false;
        }
        public override void Dispose()
        {
            // Frees only the texture made here; the sprite stays in the table.
            if (ownTexture != null) ownTexture.Dispose();
        }
    }
}

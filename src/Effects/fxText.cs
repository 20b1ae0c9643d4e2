/*
 * Shows a line of text as a sprite registered under a scripted id, and updates a sprite already
 * under that id instead of adding a second one. Setup reads colour, position, blur and text
 * parameters, builds or updates a TextSprite or MotionblurTextSprite, and adds it to Sprites when
 * it is new. Start centres the sprite on the viewport if "pos" was centre and shows it, and Finish
 * hides it but keeps it registered. Start and Finish look the sprite up by the id Setup stored.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Seldatec.Grover.Sprites;
using Microsoft.Xna.Framework.Media;


namespace Seldatec.Grover.Effects
{
    /// <summary>
    /// Displays basic text.
    /// <para>gs_effect layer="foreground" time="00:00:00,1" type="text" control="5256353,4,2,05db867c-b062-48a9-bf02-2c2d8fc65059"</para>
    /// </summary>
    public class fxText : EffectBase
    {
        string id;
        SpriteBase s;
        /// <summary>
        /// Set when "pos" is centre. Setup then uses (0,0), and Start moves the sprite to the
        /// viewport centre.
        /// </summary>
        bool startCentered = false;

        public override string Name
        {
            get { return "text"; }
        }

        public override void Setup()
        {
            int blurframes = 0;
            int blurdelay = 0;
            bool hasBlur = false;
            Color tint = Color.White;
            if (GSParams.HasParameter("color"))
            {
                tint = GSParams.GetValueAsColor("color");
            }

            id = GSParams.GetValue("id");
            Vector2 Position;
            if (GSParams.GetValueAsCentre("pos"))
            {
                startCentered = true;
                Position = new Vector2(0.0f, 0.0f);
            }
            else
            {
                Position = GSParams.GetValueAsVector2("pos");
            }
            if (GSParams.HasParameter("blur-frames"))
            {
                blurframes = GSParams.GetValueAsInt("blur-frames");
            }
            if (GSParams.HasParameter("blur-delay"))
            {
                blurdelay = GSParams.GetValueAsInt("blur-delay");
            }
            if (GSParams.HasParameter("blur"))
            {
                hasBlur = GSParams.GetValueAsBoolean("blur");
            }
    
            SpriteFont font = null;
            string text = "";
            bool exists = false;

            // An id already in Sprites is updated in place and not added again.
            if (Sprites.Contains(id))
            {
                s = this.Sprites[id];
                exists = true;
            }

            // Without "text", no sprite is built or changed here. Only the tint below is applied
            // to s.
            if (GSParams.HasParameter("text"))
            {
                float spacing = 1.0f;
                text = GSParams.GetValue("text");
                // The font is loaded from content under the name given in "font".
                font = Content.Load<SpriteFont>(GSParams.GetValue("font"));
                if (GSParams.HasParameter("spacing"))
                {
                    spacing = GSParams.GetValueAsFloat("spacing");
                }

                // Motion blur is used only when "blur" is true and "blur-frames" is above zero.
                if((blurframes > 0) && (hasBlur != false))
                {
                    if (exists && s is MotionblurTextSprite)
                    {
                        s.Location = Position;
                        (s as MotionblurTextSprite).Text = text;
                        (s as MotionblurTextSprite).Font = font;
                    }
                    else
                    {
                        // A plain TextSprite under this id can't take motion blur, so it is
                        // replaced.
                        if (exists) Sprites.Remove(id);
                        // Clearing exists makes the new sprite get added under id at the end of
                        // Setup.
                        exists = false;
                        s = new MotionblurTextSprite(font, text, Position);
                    }
                    (s as MotionblurTextSprite).MotionBlurDetail = blurframes;
                    (s as MotionblurTextSprite).MotionBlurTrail = blurdelay;
                }
                else if (exists)
                {
                    (s as TextSprite).Text = text;
                    (s as TextSprite).Font = font;
                    (s as TextSprite).Spacing = spacing;
                    // Spacing is applied only on the two plain TextSprite paths. The motion blur
                    // path above leaves it unchanged.
                    s.Location = Position;
                }
                else
                {
                    s = new TextSprite(font, text, Position);
                    (s as TextSprite).Spacing = spacing;

                }
            }

            // The tint is set on every path, including a reused sprite.
            s.Tint = tint;

            if (!exists)
            {
                // Only a new or replaced sprite is added, so the id is never added twice.
                Sprites.Add(id, s);
            }
        }

        public override void Start(EffectClock clock)
        {
            SpriteBase thisSprite = Sprites[id];
            if (startCentered)
            {
                // Uses integer halves of the viewport. For example, 1280 x 720 puts the sprite at
                // (640, 360).
                thisSprite.Location = new Vector2(Graphics.GraphicsDevice.Viewport.Width / 2, Graphics.GraphicsDevice.Viewport.Height / 2);
            }
            thisSprite.Visible = true;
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
            // Hides the sprite but leaves it in Sprites, so a later Setup with the same id reuses
            // it.
            Sprites[id].Visible = false;
        }

        public override void Dispose()
        {}
    }
}

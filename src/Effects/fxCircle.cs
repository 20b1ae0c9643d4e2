/*
 * Builds a white circle of a scripted radius in a new texture, fills its inside, and shows it as a
 * sprite registered under a scripted id. Setup reads the parameters and frees the texture it made
 * last time. It then reuses the sprite already under that id, or makes a new ImageSprite or
 * MotionblurImageSprite. CreateCircleTexture does the pixel work on a transparent buffer before
 * the buffer is uploaded. Start moves the sprite to the screen centre when "pos" was given as
 * centre and shows it, Finish hides it, and Dispose frees the texture.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Seldatec.Grover.Sprites;


namespace Seldatec.Grover.Effects
{
    public class fxCircle : EffectBase
    {
        /// <summary>
        /// Key of the sprite in Sprites. Setup sets it, and Start and Finish use it to find the
        /// sprite again.
        /// </summary>
        string id;
        /// <summary>
        /// Sprite last built or reused by Setup.
        /// </summary>
        SpriteBase s;
        /// <summary>
        /// The texture made by the last Setup, freed when the next Setup replaces it.
        /// </summary>
        Texture2D ownTexture;

        /// <summary>
        /// Set when "pos" is centre. Setup then leaves the position at (0,0), and Start moves the
        /// sprite to the viewport centre.
        /// </summary>
        bool startCentered = false;
        public override string Name
        {
            get { return "circle"; }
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

            int radius = GSParams.GetValueAsInt("radius");
            // The texture is two pixels wider and taller than the diameter. For example, radius 10
            // gives 22 x 22, which leaves room for the one-column offset CreateCircleTexture uses.
            int x = radius * 2 + 2;
            int y = radius * 2 + 2;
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

            bool exists = false;

            if (Sprites.Contains(id))
            {
                s = this.Sprites[id];
                exists = true;
            }

            // Frees the texture from this effect's previous Setup before the new one takes its
            // place. A sprite reused below is given the new texture.
            if (ownTexture != null) ownTexture.Dispose();
            Texture2D texture = new Texture2D(Graphics.GraphicsDevice, x, y);
            ownTexture = texture;

            // The buffer must start fully transparent, because CreateCircleTexture tells outline
            // from empty only by comparing pixels with Color.White.
            Color[] colors = new Color[x * y];

            for (int i = 0; i < colors.Length; i++)
            {
                colors[i] = Color.Transparent;
            }

            CreateCircleTexture(ref colors, radius);

            texture.SetData(colors);

            // Motion blur is used only when "blur" is true and "blur-frames" is above zero. A
            // "blur-delay" on its own changes nothing.
            if ((blurframes > 0) && hasBlur != false)
            {
                if (exists && s is MotionblurImageSprite)
                {
                    // An existing motion blur sprite is kept and only gets the new position and
                    // texture.
                    s.Location = Position;
                    (s as MotionblurImageSprite).Texture = texture;
                }
                else
                {
                    // A plain sprite under this id can't take motion blur, so it is replaced.
                    if (exists) Sprites.Remove(id);
                    // Clearing exists makes the new sprite get added under id at the end of Setup.
                    exists = false;
                    s = new MotionblurImageSprite(texture, Position);
                }
                (s as MotionblurImageSprite).MotionBlurDetail = blurframes;
                (s as MotionblurImageSprite).MotionBlurTrail = blurdelay;
            }
            else if (exists)
            {
                (s as ImageSprite).Texture = texture;
                // A plain existing sprite keeps its identity in Sprites and only gets the new
                // texture and position.
                s.Location = Position;
            }
            else
            {
                // With no sprite under id and no blur, a new ImageSprite is made at the scripted
                // position.
                s = new ImageSprite(texture, Position);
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
            // Looks the sprite up by id rather than using s, so it acts on whatever sprite is
            // registered under that id now.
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
        {
            // Frees the texture this effect made. The sprite still holds a reference to it.
            if (ownTexture != null) ownTexture.Dispose();
        }

        /// <summary>
        /// Draws the outline into data, a row-major buffer texWidth pixels wide, then fills between
        /// the left and right edges of each row by scanning the buffer as one line.
        /// </summary>
        void CreateCircleTexture(ref Color[] data, int radius)
        {
            int texWidth = radius * 2 + 2;

            // A step of 1/radius radians moves about one pixel along the rim per point. Radius 10
            // gives 0.1 rad, or about 63 points.
            double tempStep = 1.0f /(radius);

            for (double angle = 0; angle < 2 * Math.PI; angle += tempStep)
            {
                int x = (int)Math.Round(radius + radius * Math.Cos(angle));
                int y = (int)Math.Round(radius + radius * Math.Sin(angle));
                // x and y run from 0 to 2*radius. The +1 shifts each point one column right, so
                // columns 1 to 2*radius+1 are used inside texWidth = 2*radius+2.
                data[(y) * texWidth + (x + 1)] = Color.White;
            }

            // flag stops all filling once the scan is below the circle. pixel records that the
            // first white run has been passed.
            bool flag = false;
            int pixel = 0;
            int count = 0;

            for (int i = 0; i <= data.Length - 1; i++)
            {
                if (flag != true)
                {
                    // The first white run is the top of the circle. It is skipped so that it is
                    // not taken as a left edge, which would fill the outside up to the next row.
                    if (data[i] == Color.White && pixel == 0)
                    {
                        while (data[i + 1] == Color.White)
                        {
                            i++;
                        }
                        pixel = 1;
                        i++;
                    }
                    // A white pixel followed by a non-white one counts as a left edge. Filling
                    // runs until the next white pixel, which is the right edge of the same row.
                    if (pixel == 1 && (data[i] == Color.White && data[i + 1] != Color.White))
                    {
                        i++;
                        while (data[i] != Color.White)
                        {
                            // Looks ahead over the next texWidth pixels, which cover the rest of
                            // this row and the row below up to this column.
                            for (int j = 1; j <= texWidth; j++)
                            {
                                if (data[i + j] != Color.White)
                                {
                                    count++;
                                }
                            }

                            // If none of those pixels is white, the scan has passed the bottom of
                            // the circle, so filling ends for good rather than spreading across
                            // empty rows.
                            if (count == texWidth)
                            {
                                flag = true;
                                break;
                            }

                            data[i] = Color.White;
                            i++;
                            count = 0;
                        } // while pixel != white

                        // Skips the right-edge run. The i-- cancels the for loop's i++, so
                        // scanning resumes at the first pixel after the run, which stays unfilled
                        // until the next left edge.
                        while (data[i] == Color.White)
                        {
                            i++;
                        }
                        i--;
                    }
                }
            }
        }


    }
}

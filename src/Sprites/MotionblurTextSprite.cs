/*
 * Draws text with a motion trail built from its own recent locations. Each Render trims the
 * history and, once enough locations are kept, draws fading copies between the current location
 * and the oldest kept one, dims the main text by how far it has moved, then records the current
 * location.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Seldatec.Grover.Sprites
{
    class MotionblurTextSprite : TextSprite
    {
        public int MotionBlurDetail { get; set; }
        public int MotionBlurTrail { get; set; }

        // motion blur
        private List<Vector2> plotHistory = new List<Vector2>();
        private Vector2 lastPlot;

        public MotionblurTextSprite(SpriteFont font, string text, Vector2 location)
            : base(font, text, location)
        {

        }

        public override void Render(SpriteBatch batch)
        {
            var origTint = Tint;

            // do motion blur - remove old elements in trail
            if (plotHistory.Count > this.MotionBlurTrail + 1)
            {
                // At most one entry goes per call, so at this point the history holds
                // MotionBlurTrail + 1 locations, the oldest from that many renders ago; lowering
                // the trail shrinks it one entry per call.
                plotHistory.RemoveAt(0);
            }

            // do motion blur vector processing
            if (plotHistory.Count > this.MotionBlurTrail)
            {
                lastPlot = plotHistory[0];

                for (int trail = MotionBlurDetail; trail > 0; trail--)
                {
                    float scale = (float)trail / MotionBlurDetail;

                    float a = ((float)MotionBlurDetail - trail) / MotionBlurDetail;
                    // With a detail of 3, the copy at the old location gets factor 0, the one two
                    // thirds of the way back about 0.24 and the one a third back about 0.97, so
                    // copies nearer the text are brighter.
                    Color trailColor = Color.Multiply(Tint, a / (2 * (trail / 2.9f)));

                    Vector2 blurPos = Vector2.Lerp(Location, lastPlot, scale);

                    batch.DrawString(Font, Text, blurPos, trailColor, Rotation, Origin, Scale, SpriteEffects.None, 0);
                }

                // fade the main sprite the further it has moved along the trail

                var distance = Vector2.Distance(Location, lastPlot);
                var distanceMin = (distance > 20) ? 20 : distance;

                // A move of 20 units or more gives 17 / 37, about 0.46; a sprite at rest keeps its
                // full tint.
                var tintScale = (37f - distanceMin) / 37f;
                origTint = Color.Multiply(Tint, tintScale);
            }

            //render main blur
            batch.DrawString(Font, Text, Location, origTint, Rotation, Origin, Scale, SpriteEffects.None, 0);

            //log stats
            plotHistory.Add(Location);
        }
    }
}

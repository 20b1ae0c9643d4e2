/*
 * Draws a sprite with a trail of fainter copies between its current location and a location from
 * earlier renders. Each Render call adds the location to a history list that is trimmed from the
 * front. Once the list is full, its oldest entry is the location from MotionBlurTrail + 1 renders
 * earlier. MotionBlurDetail sets how many copies are drawn. The main sprite is dimmed the farther
 * it has moved.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Seldatec.Grover.Sprites
{
    /// <summary>
    /// Motion tracer sprite object.
    /// </summary>
    public class MotionblurImageSprite : ImageSprite, IDisposable
    {
        public int MotionBlurDetail { get; set; }
        public int MotionBlurTrail { get; set; }
        List<Vector2> plotHistory = new List<Vector2>();
        Vector2 lastPlot;

        public MotionblurImageSprite(Texture2D texture, Vector2 location)
            : base(texture, location)
        {
        }

        public override void Render(SpriteBatch batch)
        {
            Color t = this.Tint;

            if (plotHistory.Count > MotionBlurTrail + 1)
            {
                plotHistory.RemoveAt(0);
            }
            // No trail is drawn until enough history exists; for example, with MotionBlurTrail 2
            // the first three renders draw only the sprite.
            if (plotHistory.Count > MotionBlurTrail)
            {
                lastPlot = plotHistory[0];
                for (int i = MotionBlurDetail; i > 0; i--)
                {
                    // k runs from 1 toward 0, so copies go from the old position toward the
                    // current one. The alpha factor, 1.45 times m divided by i, is 0 at the old
                    // position and grows nearer the current one.
                    float k = (float)i / MotionBlurDetail;
                    float m = ((float)MotionBlurDetail - i) / MotionBlurDetail;
                    Color sampleColor = Color.Multiply(this.Tint, m / (2f * (i / 2.9f)));
                    Vector2 samplePos = Vector2.Lerp(this.Location, lastPlot, k);
                    batch.Draw(Texture, samplePos, this.Crop, sampleColor, this.Rotation, this.Origin, this.Scale, SpriteEffects.None, 0);
                }
                float distanceSince = Vector2.Distance(this.Location, lastPlot);
                // Dimming grows with the distance moved, capped at 20: the full tint when the
                // sprite is still, and 17/37 of it at 20 or more.
                t = Color.Multiply(this.Tint, ((37 - (distanceSince > 20 ? 20 : distanceSince)) / 37f));
            }
            batch.Draw(Texture, Location, this.Crop, t, Rotation, Origin, Scale, SpriteEffects.None, 0);
            plotHistory.Add(this.Location);
        }
        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion
    }
}

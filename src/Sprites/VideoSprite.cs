/*
 * A sprite that draws whatever texture is assigned to Texture, cropped to Crop and pivoting on the
 * centre of the size given at construction. It is built invisible and with no texture, and Render
 * draws nothing until a texture is set.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;


namespace Seldatec.Grover.Sprites
{
    public class VideoSprite : SpriteBase, IDisposable
    {
        /// <summary>
        /// Gets or sets the texture.
        /// </summary>
        /// <value>The texture for this VideoSprite.</value>
        public Texture2D Texture { get; set; }

        /// <summary>
        /// Gets or sets the crop rectangle.
        /// </summary>
        /// <value>The the crop rectangle.</value>
        public Rectangle Crop { get; set; }

        public VideoSprite(int width, int height, Vector2 location)
        {
            Texture = null;
            Scale = new Vector2(1.0f, 1.0f);
            // Putting the origin at half the size makes Location the centre, and rotation and
            // scale pivot there. For example, 640 x 360 gives (320, 180).
            Origin = new Vector2(width / 2f, height / 2f);
            Rotation = 0.0f;
            Location = location;
            Tint = Color.White;
            Visible = false;
            // Crop starts as the whole frame from (0,0).
            Crop = new Rectangle(0,0,width,height);
        }

        public override void Render(SpriteBatch batch)
        {
            // A null texture is skipped, so the sprite can be registered before its first frame
            // arrives.
            if (Texture != null)
            {
                batch.Draw(Texture, Location, Crop, Tint, Rotation,Origin, Scale, SpriteEffects.None, 0.0f);
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Frees nothing. Texture is not disposed here.
        /// </summary>
        public void Dispose()
        {

        }

        #endregion
    }
}

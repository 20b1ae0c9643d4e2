/*
 * A sprite that draws a texture, or a cropped part of it, centred on its location, and disposes
 * that texture when disposed.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Seldatec.Grover.Sprites
{
    public class ImageSprite : SpriteBase, IDisposable
    {
        public ImageSprite(Texture2D texture, Vector2 location)
        {
            Texture = texture;

            Scale = new Vector2(1.0f, 1.0f);
            // Origin at the texture's centre, so a 64 by 32 texture gets (32, 16); Location marks
            // its midpoint, and rotation and scale turn about that point.
            Origin = new Vector2((Texture.Width / 2f), (Texture.Height / 2f));
            Rotation = 0.0f;
            Location = location;
            Tint = Color.White;
            Visible = false;

            Crop = new Rectangle(0, 0, texture.Width, texture.Height);
        }

        public Texture2D Texture { get; set; }
        public Rectangle Crop { get; set; }

        public override void Render(SpriteBatch batch)
        {
            batch.Draw(Texture, Location, Crop, Tint, Rotation, Origin, Scale, SpriteEffects.None, 0);
        }

        #region IDisposable Members

        public void Dispose()
        {
            if (Texture != null) Texture.Dispose();
        }

        #endregion
    }
}

/*
 * Holds the position, transform, tint and visibility shared by all sprites; each subclass draws
 * itself into a SpriteBatch that the caller has already begun.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Seldatec.Grover.Sprites
{
    public abstract class SpriteBase
    {
        public Vector2 Origin { get; set; }
        public Vector2 Scale { get; set; }
        public float Rotation { get; set; }
        public Vector2 Location { get; set; }
        public Color Tint { get; set; }
        public bool Visible { get; set; }

        public abstract void Render(SpriteBatch batch);
    }
}

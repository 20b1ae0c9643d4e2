/*
 * A sprite that draws text centred on its location, with a chosen letter spacing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Seldatec.Grover.Sprites
{
    class TextSprite : SpriteBase
    {
        private string m_text = "";

        public TextSprite(SpriteFont font, string text, Vector2 location)
        {
            Vector2 textDimensions = font.MeasureString(text);

            Scale = new Vector2(1.0f, 1.0f);
            // The origin is measured once from the text given here; setting Text later does not
            // move it.
            Origin = new Vector2((textDimensions.X / 2f), (textDimensions.Y / 2f));
            Rotation = 0.0f;
            Location = location;
            Tint = Color.White;

            Font = font;
            Text = text;
            Visible = false;
            Spacing = 1f;
        }

        public float Spacing { get; set; }
        public SpriteFont Font { get; set; }
        public string Text
        {
            get
            {
                return m_text;
            }
            set
            {
                // Turns a backslash followed by n, as written in a script, into a real line break;
                // a null value throws.
                m_text = value.Replace(@"\n", "\n");
            }
        }

        public override void Render(SpriteBatch batch)
        {
            // Spacing is set on the SpriteFont object itself, so each TextSprite sharing a font
            // applies its own value just before drawing.
            Font.Spacing = Spacing;
            batch.DrawString(Font, Text, Location, Tint, Rotation, Origin, Scale, SpriteEffects.None, 0);
        }
    }
}

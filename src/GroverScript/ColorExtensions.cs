using System;
using System.Globalization;
using Microsoft.Xna.Framework;

namespace Seldatec.Grover.GroverScript
{
    public static class ColorExtensions
    {
        /// <summary>
        /// Reads "#rrggbb" or "#rrggbbaa" (alpha last); anything else throws.
        /// </summary>
        public static Color ToColor(this string hex)
        {
            string digits = hex.Trim();
            if (!digits.StartsWith("#") || (digits.Length != 7 && digits.Length != 9))
            {
                throw new FormatException("Colour is not #rrggbb or #rrggbbaa: " + hex);
            }

            byte[] c = new byte[4] { 0, 0, 0, 255 };
            // (Length - 1) / 2 gives 3 pairs for #rrggbb, which leaves alpha at 255, and 4 for
            // #rrggbbaa.
            for (int i = 0; i < (digits.Length - 1) / 2; i++)
            {
                // A pair that is not two hex digits throws here.
                c[i] = byte.Parse(digits.Substring(1 + i * 2, 2), NumberStyles.AllowHexSpecifier);
            }
            return new Color(c[0], c[1], c[2], c[3]);
        }
    }
}

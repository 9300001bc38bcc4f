// Stands in for XNA Framework 3.1's SpriteFont: one fixed System.Drawing sans font that measures and draws text.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;

namespace Microsoft.Xna.Framework.Graphics
{
    public sealed class SpriteFont
    {
        internal static readonly StringFormat Format = MakeFormat();
        private static readonly System.Drawing.Graphics sMeasurer = System.Drawing.Graphics.FromImage(new Bitmap(1, 1));
        /// <summary>
        /// Every SpriteFont uses this one 10-point sans font instead of the glyphs of a loaded font
        /// asset as in XNA.
        /// </summary>
        internal readonly Font Font = new Font(FontFamily.GenericSansSerif, 10f);

        internal SpriteFont()
        {
            LineSpacing = (int)System.Math.Ceiling(Font.GetHeight(96f));
            List<char> chars = new List<char>();
            // The character set is fixed to printable ASCII.
            for (char c = ' '; c <= '~'; c++) chars.Add(c);
            Characters = chars.AsReadOnly();
        }

        public ReadOnlyCollection<char> Characters { get; private set; }
        public int LineSpacing { get; set; }
        public float Spacing { get; set; }

        public Vector2 MeasureString(string text)
        {
            if (text.Length == 0) return Vector2.Zero;
            string[] lines = text.Split('\n');
            float width = 0;
            lock (sMeasurer)
                foreach (string line in lines)
                    width = System.Math.Max(width, sMeasurer.MeasureString(line, Font, int.MaxValue, Format).Width + Spacing * line.Length);
            return new Vector2(width, lines.Length * LineSpacing);
        }

        private static StringFormat MakeFormat()
        {
            StringFormat f = (StringFormat)StringFormat.GenericTypographic.Clone();
            f.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
            return f;
        }
    }
}

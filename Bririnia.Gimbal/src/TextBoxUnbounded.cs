/*
 * Draws single-line text with no wrapping or clipping, and reports its size as a rectangle. Draw
 * also places a cursor string by measuring the text in front of the cursor.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal { 
  public sealed class TextBoxUnbounded : ITextRenderer {
    private SpriteFont mFont;
    private Color mFontColor;

    public TextBoxUnbounded(SpriteFont font, Color color) {
      this.mFont = font;
      this.mFontColor = color;
    }

    public Color Color {
      get {
        return mFontColor;
      }
      set {
        mFontColor = value;
      }
    }

    public Rectangle Draw(SpriteBatch spriteBatch, string text, Vector2 pos, int cursorPos, string cursorString) {
      // cursorPos must lie between 0 and text.Length, or Substring throws.
      float cursorSpot = mFont.MeasureString(text.Substring(0, cursorPos)).X;

      spriteBatch.DrawString(mFont, text, pos, mFontColor, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
      // The cursor is drawn 2 pixels left of the measured spot. Example: a prefix 40 pixels wide
      // puts the cursor at pos.X + 38.
      spriteBatch.DrawString(mFont, cursorString, pos + new Vector2(cursorSpot - 2f, 0f), mFontColor);

      Vector2 size = mFont.MeasureString(text);
      // Position and size are cut down to whole numbers. The rectangle covers the whole text, not
      // the cursor string.
      return new Rectangle((int)pos.X, (int)pos.Y, (int)size.X, (int)size.Y);
    }

    public Rectangle GetDims(string text, Vector2 pos) {
      // Gives the same rectangle as Draw without drawing anything.
      Vector2 size = mFont.MeasureString(text);
      return new Rectangle((int)pos.X, (int)pos.Y, (int)size.X, (int)size.Y);
    }
  }
}

/*
 * Draws a horizontal line that stretches to any length from three textures: a left cap, a middle
 * piece scaled horizontally, and a right cap. LoadContent must run before Draw. It fills the
 * texture slots and takes the margins from the cap sizes. Draw places the left cap ending at the
 * given point, the stretched middle starting there, and the right cap right after it. All three
 * are centred vertically on the point.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Bririnia.Gimbal;

namespace Bririnia.Gimbal {
  public sealed class StretchyLine {
    public StretchyLine(string baseTextureName) {
      mBaseTextureName = baseTextureName;
      mTextures = new Texture2D[3];
    }
    public void LoadContent() {
      // Loads the names with suffixes "_1x1", "_1x2" and "_1x3" into slots 0 to 2. A slot whose
      // texture is null leaves the margins it would set unchanged.
      for (int i = 1; i <= 3; i++) {
        mTextures[i - 1] = Utility.LoadTexture(mBaseTextureName + "_1x" + i.ToString());
        if (mTextures[i - 1] != null) {
          if (i == 1) {
            // Integer division: a 15-pixel-high cap gives a centre of 7. This value centres all
            // three pieces, not only the first.
            mVerticalCenter = mTextures[i - 1].Height / 2;
            mTopMargin = mVerticalCenter;
            mBottomMargin = mVerticalCenter;
            mLeftMargin = mTextures[i - 1].Width;
          }
          if (i == 3) {
            mRightMargin = mTextures[i - 1].Width;
          }
        }
      }
    }

    string mBaseTextureName;

    float mVerticalCenter;

    Texture2D[] mTextures;

    float mTopMargin;
    float mBottomMargin;
    float mLeftMargin;
    float mRightMargin;

    public float TopMargin { get { return mTopMargin; } }
    public float BottomMargin { get { return mBottomMargin; } }
    public float LeftMargin { get { return mLeftMargin; } }
    public float RightMargin { get { return mRightMargin; } }

    public void Draw(SpriteBatch spriteBatch, Vector2 position, float length) {
      Draw(spriteBatch, position, length, Color.White);
    }
    public void Draw(SpriteBatch spriteBatch, Vector2 position, float length, Color colorToUse) {
      // A negative length is clamped to 0. The middle piece then has zero width, and both caps
      // meet at position.X.
      if (length < 0)
        length = 0;

      float scaleX = 1f;
      float scaleY = 1f;
      float top = 0f;
      float left = 0f;
      Texture2D tex = null;

      tex = mTextures[0];
      scaleX = 1f;
      scaleY = 1f;
      // The left cap lies entirely left of position.X, so the line's own length starts at the
      // point.
      left = position.X - tex.Width;
      top = position.Y - mVerticalCenter;
      spriteBatch.Draw(tex, new Vector2(left, top), null, colorToUse, 0f, Vector2.Zero, new Vector2(scaleX, scaleY), SpriteEffects.None, 0f);

      tex = mTextures[1];
      // Example: a middle texture 4 pixels wide and a length of 100 give scaleX = 25.
      scaleX = length / tex.Width;
      scaleY = 1f;
      left = position.X;
      top = position.Y - mVerticalCenter;
      spriteBatch.Draw(tex, new Vector2(left, top), null, colorToUse, 0f, Vector2.Zero, new Vector2(scaleX, scaleY), SpriteEffects.None, 0f);

      tex = mTextures[2];
      scaleX = 1f;
      scaleY = 1f;
      // The right cap starts where the stretched middle ends.
      left = position.X + length;
      top = position.Y - mVerticalCenter;
      spriteBatch.Draw(tex, new Vector2(left, top), null, colorToUse, 0f, Vector2.Zero, new Vector2(scaleX, scaleY), SpriteEffects.None, 0f);
    }
  }

}

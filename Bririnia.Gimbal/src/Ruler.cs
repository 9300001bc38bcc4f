/*
 * Draws a line of evenly spaced tick sprites from one point to another, with the ticks sliding
 * along the line over time. Update advances a shared offset by Speed times elapsed seconds. Draw
 * wraps that offset into one Period and places the ticks shifted by it.
 */
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Bririnia.Gimbal.Parts;

namespace Bririnia.Gimbal
{
  public sealed class Ruler
  {
    public Ruler(float period)
    {
      mPeriod = period;
    }

    public float Period
    {
      get { return mPeriod; }
      set { mPeriod = value; }
    }

    public float Speed
    {
      get { return mSpeed; }
      set { mSpeed = value; }
    }

    public void LoadContent()
    {
      mTickTexture = Utility.LoadTexture("flare1");
    }

    public void Update(GameTime gameTime)
    {
      // The offset grows without bound here; it is wrapped back into range only when Draw runs.
      mOffset += (float)gameTime.ElapsedGameTime.TotalSeconds * mSpeed;
    }

    public void Draw(SpriteBatch spriteBatch, Vector2 start, Vector2 end, Color color)
    {
      while (mOffset > mPeriod) mOffset -= mPeriod;
      while (mOffset < 0) mOffset += mPeriod;

      int tickCount = (int)((start - end).Length() / mPeriod);
      Vector2 diff = end - start;

      Vector2 unitVect = diff;
      unitVect = Utility.SafeNormalize(unitVect);
      Vector2 unit = unitVect * mPeriod;

      for (int i = 0; i <= tickCount; i++)
      {
        Vector2 offsetToAdd = (unit * (float)i) + (unit * (mOffset / mPeriod));

        Vector2 drawTo = start + offsetToAdd;

        // Only the last tick can overrun the end. With offset 5 it lands at 95 and is drawn; with
        // offset 15 it would land at 105 and is skipped.
        if (i < tickCount || (offsetToAdd.LengthSquared() < diff.LengthSquared()))
        {
          spriteBatch.Draw(mTickTexture, drawTo, null, color, 0.0f, new Vector2(mTickTexture.Width/2, mTickTexture.Height/2), 1.0f, SpriteEffects.None, 0.0f);
        }
      }
    }

    private Texture2D mTickTexture;
    private float mPeriod;
    private float mSpeed;

    private float mOffset;
  }
}

/*
 * Loads three textures named from one base name, and each Draw call renders one piece of a
 * segment, all three pieces sharing the same rotation and width. LoadContent must run first,
 * because the texture fields stay null until it does.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// A trail segment drawn in three passes like LINE's pieces: iteration 0 stretches the body
    /// ("_2x1") from a to b, iteration 1 puts the begin cap ("_1x1") on a and iteration 2 the end
    /// cap ("_3x1") on b, so all bodies are drawn before all caps.
    /// </summary>
    public sealed class TrailLine
    {
        string mBaseTextureName;
        Texture2D mBodyTexture;
        Texture2D mBeginCapTexture;
        Texture2D mEndCapTexture;

        public TrailLine(string baseTextureName)
        {
            mBaseTextureName = baseTextureName;
        }

        public void LoadContent()
        {
            mBodyTexture = Utility.LoadTexture(mBaseTextureName + "_2x1");
            mBeginCapTexture = Utility.LoadTexture(mBaseTextureName + "_1x1");
            mEndCapTexture = Utility.LoadTexture(mBaseTextureName + "_3x1");
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 a, Vector2 b, float scale, float widthMultiplier, Color color, int iteration)
        {
            // Negating Atan2(dx, dy) turns the texture's downward axis onto the direction from a
            // to b: b straight below a gives 0, and b to the right of a gives -π/2.
            float angle = (float)-Math.Atan2(b.X - a.X, b.Y - a.Y);
            float width = scale * widthMultiplier;

            switch (iteration)
            {
                case 0:
                    // A centred origin placed at the midpoint, with a y scale of length over
                    // texture height, stretches the body exactly from a to b; a 50-unit segment
                    // with a 10-pixel-high texture gives a y scale of 5.
                    spriteBatch.Draw(mBodyTexture,
                        (a + b) / 2,
                        null,
                        color,
                        angle,
                        new Vector2(mBodyTexture.Width / 2, mBodyTexture.Height / 2),
                        new Vector2(width, (b - a).Length() / mBodyTexture.Height),
                        SpriteEffects.None,
                        0);
                    break;
                case 1:
                    // A bottom-centre origin rests the cap's lower edge on a, so the cap sticks
                    // out behind a, away from b.
                    spriteBatch.Draw(mBeginCapTexture,
                        a,
                        null,
                        color,
                        angle,
                        new Vector2(mBeginCapTexture.Width / 2, mBeginCapTexture.Height),
                        new Vector2(width, width),
                        SpriteEffects.None,
                        0);
                    break;
                case 2:
                    // A top-centre origin hangs the cap's upper edge on b, so the cap sticks out
                    // past b, away from a.
                    spriteBatch.Draw(mEndCapTexture,
                        b,
                        null,
                        color,
                        angle,
                        new Vector2(mEndCapTexture.Width / 2, 0),
                        new Vector2(width, width),
                        SpriteEffects.None,
                        0);
                    break;
            }
        }
    }
}

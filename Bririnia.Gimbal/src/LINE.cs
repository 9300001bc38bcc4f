/*
 * Draws a straight textured segment between two points by stretching a base texture along it, with
 * optional cap textures at each end. LoadContent must run before either Draw, because both read
 * the loaded textures' sizes. The two Draw overloads differ only in tint: one takes a full color,
 * the other uses white with a given alpha.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal
{
    public sealed class LINE
    {
        #region Implementation

        string mBaseTextureName;
        Texture2D mBaseTexture;
        Texture2D mBeginCapTexture;
        Texture2D mEndCapTexture;

        bool mEndCapped;

        #endregion

        #region Interface

        public LINE(string baseTextureName, bool endCapped)
        {
            mBaseTextureName = baseTextureName;
            mEndCapped = endCapped;
        }

        /// <summary>
        /// The base texture name plus fixed suffixes picks the three textures. The caps are loaded
        /// only when endCapped was set in the constructor.
        /// </summary>
        public void LoadContent()
        {
            mBaseTexture = Utility.LoadTexture(mBaseTextureName + "_2x1");
            if (mEndCapped)
            {
                mBeginCapTexture = Utility.LoadTexture(mBaseTextureName + "_1x1");
                mEndCapTexture = Utility.LoadTexture(mBaseTextureName + "_3x1");
            }
        }

        public void Draw(SpriteBatch spriteBatch,
            Vector2 a,
            Vector2 b,
            float scale,
            Color currColor)
        {
            Vector2 delta = b - a;
            float lineLength = delta.Length();

            // Atan2 with x and y swapped measures the angle from the +Y axis, so the rotation
            // turns the texture's vertical axis onto the direction from a to b. From (0,0) to
            // (0,10) the angle is 0; from (0,0) to (10,0) it is -π/2.
            float angle = (float)-System.Math.Atan2(b.X - a.X, b.Y - a.Y);
            float xScale = scale;
            // The texture's height is stretched to the segment length and its width is multiplied
            // by scale. A 2-pixel-high texture on a 10-long segment gets yScale 5. When a equals
            // b, yScale is 0 and the base disappears, while the caps still draw.
            float yScale = (b - a).Length() / mBaseTexture.Height;

            // With the origin at the texture center and the position at the midpoint, the
            // stretched texture stays centered on the segment. Width and Height are ints, so an
            // odd size rounds down: a width of 3 gives 1.
            Vector2 origin = new Vector2(mBaseTexture.Width / 2, mBaseTexture.Height / 2);
            spriteBatch.Draw(mBaseTexture,
                (a + b) / 2,
                null,
                currColor,
                angle,
                origin,
                new Vector2(xScale, yScale),
                SpriteEffects.None,
                0);

            if (mEndCapped)
            {
                xScale = yScale = scale;
                // The begin cap's origin is its bottom middle, so it extends back beyond a. The
                // end cap's origin is its top middle, so it extends past b. Caps are scaled evenly
                // by scale, not stretched.
                origin = new Vector2(mBeginCapTexture.Width / 2, mBeginCapTexture.Height);
                spriteBatch.Draw(mBeginCapTexture,
                    a,
                    null,
                    currColor,
                    angle,
                    origin,
                    new Vector2(xScale, yScale),
                    SpriteEffects.None,
                    0);

                origin = new Vector2(mEndCapTexture.Width / 2, 0);
                spriteBatch.Draw(mEndCapTexture,
                    b,
                    null,
                    currColor,
                    angle,
                    origin,
                    new Vector2(xScale, yScale),
                    SpriteEffects.None,
                    0);
            }
        }

        public void Draw(SpriteBatch spriteBatch,
            Vector2 a,
            Vector2 b,
            float scale,
            float alpha)
        {
            // Alpha from 0 to 1 maps to 0 to 255 with the fraction dropped, so 0.5 gives 127.
            byte byteAlpha = (byte)(255 * alpha);

            Vector2 delta = b - a;
            float lineLength = delta.Length();

            float angle = (float)-System.Math.Atan2(b.X - a.X, b.Y - a.Y);
            float xScale = scale;
            float yScale = (b - a).Length() / mBaseTexture.Height;

            Vector2 pos = (a + b) / 2;
            Vector2 origin = new Vector2(mBaseTexture.Width / 2, mBaseTexture.Height / 2);
            spriteBatch.Draw(mBaseTexture,
                pos,
                null,
                new Color(255, 255, 255, byteAlpha),
                angle,
                origin,
                new Vector2(xScale, yScale),
                SpriteEffects.None,
                0);

            if (mEndCapped)
            {
                xScale = yScale = scale;
                pos = a;
                origin = new Vector2(mBeginCapTexture.Width / 2, mBeginCapTexture.Height);
                spriteBatch.Draw(mBeginCapTexture,
                    pos,
                    null,
                    new Color(255, 255, 255, byteAlpha),
                    angle,
                    origin,
                    new Vector2(xScale, yScale),
                    SpriteEffects.None,
                    0);

                xScale = yScale = scale;
                pos = b;
                origin = new Vector2(mEndCapTexture.Width / 2, 0);
                spriteBatch.Draw(mEndCapTexture,
                    pos,
                    null,
                    new Color(255, 255, 255, byteAlpha),
                    angle,
                    origin,
                    new Vector2(xScale, yScale),
                    SpriteEffects.None,
                    0);
            }
        }

        #endregion
    }
}

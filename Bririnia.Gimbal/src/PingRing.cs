/*
 * An expanding ring decal that fades out as it grows. The first Update stamps the start time and
 * later Updates kill the decal once the duration has passed. Draw does nothing until that first
 * Update has run. After that it turns elapsed time into a 0-to-1 progress, sets the radius,
 * segment count and alpha from it, and draws the ring as connected line segments around
 * AbsolutePosition. It draws the ring in three passes that differ only in the TrailLine's final
 * argument.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Bririnia.Crude;

namespace Bririnia.Gimbal
{
    public sealed class PingRing : BaseDecal
    {
        /// <summary>
        /// Draws every segment of the ring in all three passes.
        /// </summary>
        TrailLine mLine;

        /// <summary>
        /// Total game time in seconds at the first Update. All progress is measured from here.
        /// </summary>
        private float mTimeMarker;
        private float mDuration;
        /// <summary>
        /// Stays true until the first Update. Draw checks it so nothing is drawn before mTimeMarker
        /// holds a real time.
        /// </summary>
        private bool mIsNew = true;

        public PingRing(Vector2 inPos, float scale, Color color)
            : base(inPos)
        {
            mLine = new TrailLine("ping_line");
            mLine.LoadContent();
            // Example: scale 1 with time multiplier 1 lasts 2 s. Scale 0.5 with multiplier 2 lasts
            // 0.5 s.
            mDuration = 2f / Camera.TimeMultiplier * scale;
            mColor = color;
            this.Scale = scale;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            float time = (float)gameTime.TotalGameTime.TotalSeconds;

            if (mIsNew)
            {
                mIsNew = false;
                mTimeMarker = time;
            }

            // The check is strictly greater than, so the ring is still alive on the frame where
            // time equals the end exactly.
            if (time > mTimeMarker + mDuration)
            {
                On = false;
                Alive = false;
            }
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, int iteration, bool isGlowyDraw)
        {
            if (!mIsNew)
            {
                float time = (float)gameTime.TotalGameTime.TotalSeconds;

                const float RADIUS = 12000f;
                // Example: with a 2 s duration, 1 s in gives progress 0.5, a radius of 6000 ×
                // Scale, 45 segments and an alpha of 127.
                float progress = (time - mTimeMarker) / mDuration;
                // Clamping keeps the radius and alpha in range if Draw runs after the duration has
                // passed but before the decal is removed.
                progress = MathHelper.Clamp(progress, 0f, 1f);
                float maxRadius = progress * RADIUS * Scale;
                // The segment count rises from 30 to 60 as the ring grows, so larger rings stay
                // smooth.
                int segments = 30 + (int)(progress * 30f);
                Color color = new Color(mColor, (byte)(255f - (progress * 255f)));

                // draw segments
                for (int i = 0; i < segments; i++)
                {
                    float angle1 = MathHelper.TwoPi / segments * i;
                    float angle2 = MathHelper.TwoPi / segments * (i + 1);

                    // Sine feeds X and cosine feeds Y, so segment 0 starts straight along +Y.
                    // Consecutive segments share end points, closing the loop.
                    Vector2 v1 = new Vector2((float)Math.Sin(angle1) * maxRadius, (float)Math.Cos(angle1) * maxRadius);
                    Vector2 v2 = new Vector2((float)Math.Sin(angle2) * maxRadius, (float)Math.Cos(angle2) * maxRadius);

                    v1 += AbsolutePosition;
                    v2 += AbsolutePosition;

                    mLine.Draw(spriteBatch, v1, v2, 1f, 2f, color, 0);
                }

                // Same geometry as the loop above, passing 1 as the TrailLine's final argument.
                // The next loop passes 2.
                for (int i = 0; i < segments; i++)
                {
                    float angle1 = MathHelper.TwoPi / segments * i;
                    float angle2 = MathHelper.TwoPi / segments * (i + 1);

                    Vector2 v1 = new Vector2((float)Math.Sin(angle1) * maxRadius, (float)Math.Cos(angle1) * maxRadius);
                    Vector2 v2 = new Vector2((float)Math.Sin(angle2) * maxRadius, (float)Math.Cos(angle2) * maxRadius);

                    v1 += AbsolutePosition;
                    v2 += AbsolutePosition;

                    mLine.Draw(spriteBatch, v1, v2, 1f, 2f, color, 1);
                }

                for (int i = 0; i < segments; i++)
                {
                    float angle1 = MathHelper.TwoPi / segments * i;
                    float angle2 = MathHelper.TwoPi / segments * (i + 1);

                    Vector2 v1 = new Vector2((float)Math.Sin(angle1) * maxRadius, (float)Math.Cos(angle1) * maxRadius);
                    Vector2 v2 = new Vector2((float)Math.Sin(angle2) * maxRadius, (float)Math.Cos(angle2) * maxRadius);

                    v1 += AbsolutePosition;
                    v2 += AbsolutePosition;

                    mLine.Draw(spriteBatch, v1, v2, 1f, 2f, color, 2);
                }
            }
        }
    }
}

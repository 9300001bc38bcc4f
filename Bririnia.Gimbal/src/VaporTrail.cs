/*
 * A decal that draws a trail line from its own position to a linked VaporTrail, so several of them
 * form a chain. Over its lifetime it interpolates scale and color from start to end values, then
 * turns itself off and dies. Each Update pushes it and its link by the same random impulse so the
 * chain drifts together. When the linked trail dies, its last position and relative velocity are
 * kept and the line keeps ending at that point as it moves on. Draw fades the line once it grows
 * past a length limit.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal {
    public sealed class VaporTrail : BaseDecal {
        #region Class Members

        /// <summary>
        /// A squared length, 2000 units; past it alpha falls linearly, reaching zero at a squared
        /// length twice this, about 2828 units.
        /// </summary>
        public const float MaxLengthSquared = 4000.0f * 1000.0f;

        [NonSerialized]
        float mDuration;
        float mTimeMarker;
        bool mIsNew;

        Color mColorStart, mColorEnd, mCurrColor;
        float mScaleStart, mScaleEnd;
        VaporTrail mLink;

        float mWidthMultiplier2;

        Vector2 mLastKnownLinkPos;
        Vector2 mLastKnownLinkVel;
        bool mConnectToLastKnownLink;

        TrailLine mTrailLine;
        #endregion

        #region Constructors/Initialization

        public VaporTrail(Vector2 inPos, float duration, Color colorStart, Color colorEnd, float scaleStart, float scaleEnd, VaporTrail link)
            : base(inPos, "vapor_trail_line_2x1") {

            // Scaled lifetime; a duration of 2 with a TimeMultiplier of 2 gives 1 second.
            mDuration = duration / Camera.TimeMultiplier;
            mIsNew = true;

            mColorStart = colorStart;
            mColorEnd = colorEnd;
            mCurrColor = colorStart;

            mAlpha = 0.6f;

            mScaleStart = scaleStart;
            mScaleEnd = scaleEnd;
            this.Scale = scaleStart;

            mTrailLine = new TrailLine("vapor_trail_line");
            mTrailLine.LoadContent();

            mLink = link;

            // A trail placed within 10 units of the origin, or linked to one there, is switched
            // off from the start.
            Vector2 dif = inPos - Vector2.Zero;
            if (dif.Length() < 10.0f) {
                On = false;
            }

            if (mLink != null) {
                if ((mLink.AbsolutePosition - Vector2.Zero).Length() < 10.0f) {
                    On = false;
                }
            }

        }

        /// <summary>
        /// Keeps scale fixed at 1 at both ends, leaves the Scale property as the base sets it and
        /// skips the near-origin check.
        /// </summary>
        public VaporTrail(Vector2 inPos, float duration, Color colorStart, Color colorEnd, VaporTrail link)
            : base(inPos, "vapor_trail_line_2x1") {

            mDuration = duration / Camera.TimeMultiplier;
            mIsNew = true;

            mColorStart = colorStart;
            mColorEnd = colorEnd;
            mCurrColor = colorStart;

            mScaleStart = 1.0f;
            mScaleEnd = 1.0f;

            mAlpha = 0.6f;

            mTrailLine = new TrailLine("vapor_trail_line");
            mTrailLine.LoadContent();

            mLink = link;

        }

        #endregion

        public override void Update(GameTime gameTime) {
            float curTime = (float)gameTime.TotalGameTime.TotalSeconds;
            // The start time is stamped on the first Update, so the lifetime counts from then, not
            // from construction.
            if (mIsNew) {
                mIsNew = false;
                mTimeMarker = curTime;
            }

            // Runs from 0 to 1 over the lifetime; with a 2-second duration and 0.5 s gone it is
            // 0.25, so each channel is a quarter of the way to its end value.
            float timeScalar = (curTime - mTimeMarker) / mDuration;
            if (curTime > mTimeMarker + mDuration) {
                On = false;
                Alive = false;
                return;
            }

            Scale = MathHelper.Lerp(mScaleStart, mScaleEnd, timeScalar);
            byte r = (byte)MathHelper.Lerp(mColorStart.R, mColorEnd.R, timeScalar);
            byte g = (byte)MathHelper.Lerp(mColorStart.G, mColorEnd.G, timeScalar);
            byte b = (byte)MathHelper.Lerp(mColorStart.B, mColorEnd.B, timeScalar);
            byte a = (byte)MathHelper.Lerp(mColorStart.A, mColorEnd.A, timeScalar);
            mCurrColor = new Color(r, g, b, a);

            Vector2 impulse = Vector2.Zero;
            float impulseMag = Utility.Random.Next_f() * 0.7f;
            float impulseAngleOffset = Utility.GetRandomAngle();
            // A random-length vector, up to 0.7 times what Next_f returns, rotated to a random
            // angle; the same push goes to the link so both ends move alike.
            impulse = Vector2.Transform(new Vector2(impulseMag, 0.0f), Matrix.CreateRotationZ(impulseAngleOffset));
            Physics.Velocity += impulse;

            if (mLink != null) {
                mLink.Physics.Velocity += 1.0f * impulse;
            }

            mWidthMultiplier2 = World.Camera.ZoomScaleFudge(0.15f);

            //This is to follow the drones on their last move.
            mLastKnownLinkPos += (mLastKnownLinkVel * (float)gameTime.ElapsedGameTime.TotalSeconds);

            // Here the point is captured without the advance above; on later Updates that step
            // moves it by this relative velocity times elapsed seconds. Clearing mLink sends Draw
            // to its second branch.
            if (mLink != null && mLink.Alive == false) {
                mLastKnownLinkPos = mLink.AbsolutePosition;
                mLastKnownLinkVel = Physics.Velocity - mLink.Physics.Velocity;
                mConnectToLastKnownLink = true;
                mLink = null;
            }


            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, int iteration, bool isGlowyDraw) {
            // Nothing is drawn outside the view frustum, though Update keeps ageing the trail.
            if (IsInViewFrustum) {

            if (On && Alive && mLink != null) {
                Vector2 distance = AbsolutePosition - mLink.AbsolutePosition;
                float distSq = distance.LengthSquared();

                if (distSq > MaxLengthSquared) {
                    // Trace: a squared length of 6,000,000 gives alphaMult 0.5, halving the alpha;
                    // the result is stored back into mCurrColor.
                    float alphaMult = (distSq - MaxLengthSquared) / MaxLengthSquared;
                    alphaMult = MathHelper.Clamp(alphaMult, 0.0f, 1.0f);

                    byte trimAlpha = (byte)(mCurrColor.A * (1.0f - alphaMult));
                    mCurrColor = new Color(mCurrColor.R, mCurrColor.G, mCurrColor.B, trimAlpha);
                }

                Color c = mCurrColor;
                // The owner vehicle's visibility further scales the alpha, so the trail fades in
                // with it.
                if (OwnerVehicle != null) {
                    c = Utility.MultiplyAlpha(c, OwnerVehicle.RenderVisibilityForLatePopIn);
                }

                mTrailLine.Draw(spriteBatch, AbsolutePosition, mLink.AbsolutePosition, Scale, mWidthMultiplier2, c, iteration);

            } else if (mConnectToLastKnownLink) {
                float distSq = (AbsolutePosition - mLastKnownLinkPos).LengthSquared();

                if (distSq > MaxLengthSquared) {
                    float alphaMult = (distSq - MaxLengthSquared) / MaxLengthSquared;
                    alphaMult = MathHelper.Clamp(alphaMult, 0.0f, 1.0f);

                    byte trimAlpha = (byte)(mCurrColor.A * (1.0f - alphaMult));
                    mCurrColor = new Color(mCurrColor.R, mCurrColor.G, mCurrColor.B, trimAlpha);
                }

                Color c = mCurrColor;
                if (OwnerVehicle != null) {
                    c = Utility.MultiplyAlpha(c, OwnerVehicle.RenderVisibilityForLatePopIn);
                }

                mTrailLine.Draw(spriteBatch, AbsolutePosition, mLastKnownLinkPos, Scale, mWidthMultiplier2, c, iteration);
            }
                }
        }

    }
}

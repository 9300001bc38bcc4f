/*
 * Implements a short-lived decal that fades and shifts colour and scale over a fixed life, then
 * switches itself off. The timer starts on the first Update, not at construction. Each Update
 * derives alpha, colour and scale from the elapsed fraction and computes the final draw scale,
 * optionally stretched along camera motion, which Draw then uses.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;

namespace Bririnia.Gimbal
{
    public sealed class Spark : BaseDecal
    {

        [NonSerialized]float mDuration;
        float mTimeMarker;
        bool mIsNew;
        Color mColorStart;
        Color mColorEnd;
        Color mCurrColor;
        float mStartScale;
        float mEndScale;
        Vector2 mFinalScale;

        public Spark(Vector2 inPos, string textureName, float duration, Color colorStart, Color colorEnd)
            : base(inPos, textureName)
        {
            // Dividing by Camera.TimeMultiplier means a 1 s spark under a multiplier of 2 lasts
            // 0.5 s of game time.
            mDuration = duration / Camera.TimeMultiplier;
            mIsNew = true;
            mColorStart = colorStart;
            mColorEnd = colorEnd;
            mStartScale = 1.0f;
            mEndScale = 1.0f;
            WanderOn = true;
        }

        public Spark(Vector2 inPos, string textureName, float duration, Color colorStart, Color colorEnd, float startScale, float endScale)
            : base(inPos, textureName)
        {
            mDuration = duration / Camera.TimeMultiplier;
            mIsNew = true;
            mColorStart = colorStart;
            mColorEnd = colorEnd;
            mStartScale = startScale;
            mEndScale = endScale;
            WanderOn = true;
        }

        public override float Scale
        {
            get
            {
                return base.Scale;
            }
            set
            {
                base.Scale = value;
                // Setting Scale pins both ends of the scale ramp, so Update's per frame Lerp keeps
                // it fixed. Update itself assigns base.Scale each frame, bypassing this setter.
                mStartScale = value;
                mEndScale = value;
            }
        }

        public override void Update(GameTime gameTime)
        {
            float now = (float)gameTime.TotalGameTime.TotalSeconds;
            if (mIsNew)
            {
                mIsNew = false;
                mTimeMarker = now;
            }

            // The elapsed fraction is 0 on the first Update and 1 at the end of life; it is not
            // clamped, so it can pass 1 on the final frame.
            float scalePercent = (now - mTimeMarker) / mDuration;



            if (now > mTimeMarker + mDuration)
            {
                On = false;
                Alive = false;
            }
            else
            {
                // Alpha falls linearly from 1 to 0; after expiry it keeps its last value.
                mAlpha = 1.0f - scalePercent;
            }

            base.Scale = MathHelper.Lerp(mStartScale, mEndScale, scalePercent);

            // While alive, 1 - mAlpha equals the elapsed fraction, so the colour moves from
            // mColorStart to mColorEnd as the spark fades.
            mCurrColor = Utility.Lerp(mColorStart, mColorEnd, 1 - mAlpha);

            // The final scale and blurred colour are computed only under the same On, Alive and
            // frustum condition that Draw checks.
            if (mBaseTexture != null && On && Alive && IsInViewFrustum)
            {
                mFinalScale = new Vector2(Scale, Scale);
                if (mBlurOn && IsInViewFrustum)
                {
                    Vector2 cameraVel = DeltaCameraVelocity;
                    if (cameraVel.LengthSquared() > 0)
                    {
                        mPhysics.Angle = Utility.FindAngleBetweenTwoVectors(Vector2.UnitX, cameraVel);
                    }

                    // Length along the camera motion grows by 0.001 per unit of camera speed; with
                    // Scale 1 at speed 500, the sprite becomes 1.5 along the motion and 1 across.
                    float velLength = Scale + cameraVel.Length() * .001f;
                    mFinalScale = mFinalScale * new Vector2(velLength, Scale);

                    // Alpha is cut by the same stretch ratio, so a 1.5 stretch leaves two thirds
                    // of the alpha.
                    byte alpha = (byte)(mCurrColor.A * (Scale / velLength));
                    mCurrColor = new Color(mCurrColor.R, mCurrColor.G, mCurrColor.B, alpha);
                }
                mFinalScale = mFinalScale * World.Camera.ZoomScaleFudge(FudgeScaleWithZoomFactor);
            }            

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, int iteration, bool isGlowyDraw)
        {
            if (mBaseTexture != null)
            {
                // Glowy sparks draw only in the glow pass; other sparks draw in every pass.
                if (!IsGlowy || isGlowyDraw)
                {
                    if (On && Alive && IsInViewFrustum)
                    {
                        spriteBatch.Draw(mBaseTexture, AbsolutePosition, null, mCurrColor, AbsoluteAngle, mCenter, mFinalScale, SpriteEffects.None, 0);
                    }
                }
            }
        }
    }
}

/*
 * Lays a chain of linked trail segments behind a moving part for a span of time armed by Vapate.
 * Vapate only raises a flag. The next Update turns that flag into a start time, and from then on
 * emits a segment whenever the shot interval has passed, each one linked to the previous. Between
 * shots the newest segment is pinned to the emitter's position, and in the last second of the span
 * the segment alpha fades to zero. Nothing happens while trails are turned off in the client
 * options.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using System.Windows.Forms;
using Bririnia.Gimbal.Parts;

namespace Bririnia.Gimbal {
    [Serializable]
    public sealed class IonTrailEmitter : BaseDecal {
        #region Fields
        private IonTrail mLastVaporTrail;
        private TimeSpan mLastShotTimeA;
        private TimeSpan mLastVapateTime;
        private TimeSpan mVapateDuration;
        private Color mColorA;
        private Color mColorB;

        private float mScaleA;
        private float mScaleB;
        private float mEjectVelocity;
        private float mVaporScale;

        /// <summary>
        /// Starts true, so nothing is armed until Vapate is called.
        /// </summary>
        private bool mVapated = true;
        private float mLifeTimeMultiplier = 1f;
        private float mPeriodMultiplier = 1f;
        #endregion

        public IonTrailEmitter(float vaporScale, float periodMultiplier, float x, float y) : this(vaporScale, new Color((byte)255, (byte)255, (byte)255, (byte)100), new Color((byte)255, (byte)255, (byte)255, (byte)0), periodMultiplier, x, y) {
        }

        public IonTrailEmitter(float vaporScale, Color colorA, Color colorB, float periodMultiplier, float x, float y) : base(x, y) {
            mVaporScale = vaporScale;
            mPeriodMultiplier = periodMultiplier;
            mColorA = colorA;
            mColorB = colorB;

            mScaleA = vaporScale;
            mScaleB = vaporScale;

            mLastShotTimeA = new TimeSpan(0L);
        }

        #region Properties
        public Color ColorA {
            get { return mColorA; }
            set { mColorA = value; }
        }

        public Color ColorB {
            get { return mColorB; }
            set { mColorB = value; }
        }

        public float EjectVelocity {
            get { return mEjectVelocity; }
            set { mEjectVelocity = value; }
        }

        #endregion

        public void Vapate(TimeSpan duration, float lifeTimeMultiplier) {
            mLifeTimeMultiplier = lifeTimeMultiplier;
            mVapated = false;
            mVapateDuration = duration;
        }

        /// <summary>
        /// This overload keeps whatever lifetime multiplier an earlier call set.
        /// </summary>
        public void Vapate(TimeSpan duration) {
            mVapated = false;
            mVapateDuration = duration;
        }

        public override void Update(GameTime gameTime) {
            if (GimbalGameManager.ClientOptions.ShowTrails) {
                // Each Vapate call restarts the window at the current time, so calling it every
                // frame keeps the span open until the calls stop.
                if (mLastVapateTime == default(TimeSpan) || (!mVapated)) {
                    mLastVapateTime = gameTime.TotalGameTime;
                    mVapated = true;
                }

                TimeSpan currentTime = gameTime.TotalGameTime;

                // The interval is in ticks of 100 nanoseconds. With both multipliers and
                // ScaleAdjustment at 1, 500000 + 30000 gives 530000 ticks, about 0.053 seconds
                // between segments.
                TimeSpan timeBetweenShots = TimeSpan.FromTicks((int)((mPeriodMultiplier / Camera.TimeMultiplier) * (500000f + 30000f / World.Camera.ScaleAdjustment)));

                Vector2 pos = AbsolutePosition;
                if (currentTime > (mLastShotTimeA + timeBetweenShots)) {
                    if (currentTime < (mLastVapateTime + mVapateDuration)) {
                        float vaporLifeTime = 0.8f * mLifeTimeMultiplier;
                        float scale = mVaporScale;

                        byte colorOut;
                        byte aOut = mColorA.A;
                        float alphaFactor;
                        // Alpha is lerped over the final second of the span. With a colour alpha
                        // of 100, half a second into that last second a segment gets 50. A span of
                        // one second or less fades from its start.
                        if (currentTime < (mLastVapateTime + mVapateDuration - new TimeSpan(0, 0, 1))) {
                            colorOut = aOut;
                        } else {
                            alphaFactor = (float)(currentTime - (mLastVapateTime + mVapateDuration - new TimeSpan(0, 0, 1))).TotalSeconds;

                            float alpha = aOut;
                            colorOut = (byte)MathHelper.Lerp(alpha, 0f, alphaFactor);
                        }

                        // Passing the previous segment links the new one to it. The new segment is
                        // kept as the link even when it is off screen and not added to the world.
                        IonTrail vaporTrail = new IonTrail(pos, vaporLifeTime, new Color(mColorA.R, mColorA.G, mColorA.B, colorOut), new Color(mColorB.R, mColorB.G, mColorB.B, (byte)0), scale * 0.5f, scale * 0.35f, mLastVaporTrail);
                        vaporTrail.IsGlowy = true;
                        vaporTrail.WanderBoost = 0.2f;
                        vaporTrail.OwnerVehicle = OwnerVehicle;

                        vaporTrail.Physics.Velocity = UnitDirection * -mEjectVelocity;

                        if (World.Camera.GetIsInViewFrustum(pos, 1000)) {
                            World.IntroduceNewTrail(vaporTrail);
                        }
                        mLastVaporTrail = vaporTrail;
                        mLastShotTimeA = currentTime;
                    } else {
                        // Clearing the link after the span ends makes the next span start a new
                        // chain instead of joining the old one.
                        mLastVaporTrail = null;
                    }
                } else {
                    if(mLastVaporTrail != null) {
                        // Between shots the head of the chain follows the emitter, so the trail
                        // stays joined to it.
                        mLastVaporTrail.Physics.Position = pos;
                    }
                }
            }
            base.Update(gameTime);
        }
    }
}

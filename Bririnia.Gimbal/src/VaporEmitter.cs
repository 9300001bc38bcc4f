/*
 * When trails are shown, each Update opens a window on the first call after Vapate and then emits
 * a new VaporTrail once per period until the window ends. Each trail is linked to the one before
 * it through mLastVaporTrail, and between emissions the newest trail is dragged along with the
 * emitter. The period shrinks as Camera.TimeMultiplier rises and grows as
 * World.Camera.ScaleAdjustment falls.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// Smoke and vapour: while a Vapate window is open it lays a chain of linked VaporTrail
    /// segments, as IonTrailEmitter does with ion trails. A window normally fades out over its
    /// last second; one opened with fadeOut fades over its whole length.
    /// </summary>
    [Serializable]
    public class VaporEmitter : BaseDecal
    {
        [NonSerialized]
        private VaporTrail mLastVaporTrail;
        private TimeSpan mLastShotTime;
        private TimeSpan mLastVapateTime;
        private TimeSpan mVapateDuration;
        private Color mColorA;
        private Color mColorB;
        private float mVaporScale;
        private float mPeriodMultiplier;
        private float mEjectVelocity;
        private float mLifeTimeMultiplier = 1f;
        private bool mFadeOut;
        /// <summary>
        /// Starts true so no window is pending. The first Update still stamps mLastVapateTime
        /// because it is default, but with mVapateDuration zero that window is empty and emits
        /// nothing.
        /// </summary>
        private bool mVapated = true;
        protected bool mGlowyTrails;

        public VaporEmitter(float vaporScale, float periodMultiplier, float x, float y)
            : this(vaporScale, new Color((byte)230, (byte)230, (byte)230, (byte)90), new Color((byte)255, (byte)255, (byte)255, (byte)0), periodMultiplier, x, y)
        {
        }

        public VaporEmitter(float vaporScale, Color colorA, Color colorB, float periodMultiplier, float x, float y)
            : base(x, y)
        {
            mVaporScale = vaporScale;
            mColorA = colorA;
            mColorB = colorB;
            mPeriodMultiplier = periodMultiplier;
        }

        public Color ColorA
        {
            get { return mColorA; }
            set { mColorA = value; }
        }

        public Color ColorB
        {
            get { return mColorB; }
            set { mColorB = value; }
        }

        public float EjectVelocity
        {
            get { return mEjectVelocity; }
            set { mEjectVelocity = value; }
        }

        public void Vapate(TimeSpan duration)
        {
            Vapate(duration, false);
        }

        public void Vapate(TimeSpan duration, bool fadeOut)
        {
            mFadeOut = fadeOut;
            mVapated = false;
            mVapateDuration = duration;
        }

        /// <summary>
        /// The multiplier stays in force for later windows, since the other overloads never reset
        /// it.
        /// </summary>
        public void Vapate(TimeSpan duration, float lifeTimeMultiplier)
        {
            mLifeTimeMultiplier = lifeTimeMultiplier;
            Vapate(duration, false);
        }

        public override void Update(GameTime gameTime)
        {
            if (GimbalGameManager.ClientOptions.ShowTrails)
            {
                // A window starts at the first Update after Vapate, not at the call itself; a
                // second Vapate before that Update only replaces the duration and mode.
                if (mLastVapateTime == default(TimeSpan) || !mVapated)
                {
                    mLastVapateTime = gameTime.TotalGameTime;
                    mVapated = true;
                }

                TimeSpan now = gameTime.TotalGameTime;
                TimeSpan end = mLastVapateTime + mVapateDuration;
                // The period is in ticks of 100 ns. Multiplier 1, TimeMultiplier 1 and
                // ScaleAdjustment 1 give 530000 ticks, or 53 ms between trails; doubling
                // TimeMultiplier halves that.
                TimeSpan period = TimeSpan.FromTicks((long)((mPeriodMultiplier / Camera.TimeMultiplier) * (500000f + 30000f / World.Camera.ScaleAdjustment)));
                Vector2 pos = AbsolutePosition;

                if (now > mLastShotTime + period)
                {
                    if (now < end)
                    {
                        float fade;
                        // With fadeOut, alpha falls linearly over the whole window, giving 0.5
                        // halfway through a 2 s window. Otherwise alpha stays full until the last
                        // second and then falls, giving 0.25 with 250 ms left.
                        if (mFadeOut)
                            fade = (float)((end - now).TotalSeconds / mVapateDuration.TotalSeconds);
                        else
                            fade = MathHelper.Clamp((float)(end - now).TotalSeconds, 0f, 1f);

                        VaporTrail trail = new VaporTrail(pos, 2f * mLifeTimeMultiplier,
                            new Color(mColorA.R, mColorA.G, mColorA.B, (byte)(mColorA.A * fade)),
                            new Color(mColorB.R, mColorB.G, mColorB.B, mColorB.A),
                            mVaporScale * 0.5f, mVaporScale, mLastVaporTrail);
                        trail.IsGlowy = mGlowyTrails;
                        trail.OwnerVehicle = OwnerVehicle;
                        trail.Physics.Velocity = UnitDirection * -mEjectVelocity;

                        // A trail outside this view margin is never added to the world, yet it
                        // still becomes the chain's newest link and resets the shot timer.
                        if (World.Camera.GetIsInViewFrustum(pos, 1000f))
                        {
                            World.IntroduceNewTrail(trail);
                        }
                        mLastVaporTrail = trail;
                        mLastShotTime = now;
                    }
                    else
                    {
                        // The window is over: cutting the chain makes the next window start
                        // without a predecessor and stops the position tracking below.
                        mLastVaporTrail = null;
                    }
                }
                else if (mLastVaporTrail != null)
                {
                    // Keeps the chain's newest end on the emitter instead of lagging up to one
                    // period behind.
                    mLastVaporTrail.Physics.Position = pos;
                }
            }
            base.Update(gameTime);
        }
    }
}

/*
 * Emits a linked chain of glowing trail segments while trails are enabled and a timed window
 * opened by Vapate is running. Vapate only stores the window length and clears a flag, and the
 * next Update stamps the window start from game time. Each Update recomputes the spawn period.
 * When a period has passed inside the window, Update creates a segment just ahead of the emitter,
 * makes it the previous segment's UpLink, and passes it to the world if it is near the view.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal
{
    [Serializable]
    public sealed class BrailEmitter : BaseDecal
    {
        private Brail mLastTrail;
        /// <summary>
        /// Starts true while the window length is zero, so no segment is emitted until Vapate sets
        /// a duration.
        /// </summary>
        private bool mVapated = true;

        private TrailLine mTrailLine;
        private SpriteProperties mStartProperties;
        private SpriteProperties mEndProperties;
        private float mTrailLifeTime;
        private TimeSpan mLastShotTimeA;
        private TimeSpan mLastVapateTime;
        private TimeSpan mVapateDuration;
        private TimeSpan mPeriod;
        private float mPeriodMultiplier = 1;
        private float mEjectVelocity;
        private float mZoomWidthAdjustment = 1;

        public BrailEmitter(Vector2 pos, string textureName, SpriteProperties start, SpriteProperties end, float trailLifeTime, float periodMultiplier)
            : base(pos)
        {
            mTrailLine = new TrailLine(textureName);
            mTrailLine.LoadContent();

            mStartProperties = start;
            mEndProperties = end;
            mTrailLifeTime = trailLifeTime;
            mPeriodMultiplier = periodMultiplier;
            mLastShotTimeA = new TimeSpan(0);
        }


        public SpriteProperties StartProperties
        {
            get { return mStartProperties; }
            set { mStartProperties = value; }
        }

        public SpriteProperties EndProperties
        {
            get { return mEndProperties; }
            set { mEndProperties = value; }
        }

        public float TrailLifeTime
        {
            get { return mTrailLifeTime; }
            set { mTrailLifeTime = value; }
        }

        public TrailLine TrailLine
        {
            get { return mTrailLine; }
            set { mTrailLine = value; }
        }

        public float ZoomWidthAdjustment
        {
            get { return mZoomWidthAdjustment; }
        }

        public float EjectVelocity
        {
            get { return mEjectVelocity; }
            set { mEjectVelocity = value; }
        }

        public TimeSpan Period
        {
            get { return mPeriod; }
            set { mPeriod = value; }
        }

        public void Vapate(TimeSpan duration)
        {
            mVapated = false;
            mVapateDuration = duration;
        }

        public override void Update(GameTime gameTime)
        {
            if (GimbalGameManager.ClientOptions.ShowTrails == true)
            {
                // A zero start time or a pending Vapate restarts the window at the current game
                // time.
                if (mLastVapateTime == default(TimeSpan) || !mVapated)
                {
                    mLastVapateTime = gameTime.TotalGameTime;
                    mVapated = true;
                }

                TimeSpan now = gameTime.TotalGameTime;
                // A tick is 100 ns. With multiplier 1, TimeMultiplier 1 and ScaleAdjustment 1 this
                // gives 500000 + 30000 = 530000 ticks, or 53 ms between segments. A larger
                // Camera.TimeMultiplier shortens the period and a smaller ScaleAdjustment
                // lengthens it.
                mPeriod = TimeSpan.FromTicks((long)((mPeriodMultiplier / Camera.TimeMultiplier) * (500000 + (30000 / World.Camera.ScaleAdjustment))));
                // ... (quartz)  500,000 ticks = 50 ms.
                // ... (quartz) 5,000,000 ticks = 500ms.
                // ... (quartz) 50,000,000 ticks = 5000ms.
                Vector2 thisPos = AbsolutePosition;
                // RabbitOffset.
                thisPos += (0.01f * UnitDirection * mEjectVelocity);
                // Together with the forward nudge above, this moves the spawn point by 1% of the
                // eject velocity minus 1% of the parent's velocity, so mParentAttachment must be
                // set.
                thisPos += (-0.01f * mParentAttachment.AbsoluteVelocity);
                mZoomWidthAdjustment = World.Camera.ZoomScaleFudge(0.15f);
                if (now > mLastShotTimeA + mPeriod && now < mLastVapateTime + mVapateDuration)
                {
                    float alpha = 1.0f;
                    // Only during the last second of the window does the alpha drop below 1.
                    if (now > mLastVapateTime + mVapateDuration - new TimeSpan(0, 0, 1))
                    {
                        // Seconds since the fade began. For a 5 s window starting at 10 s, fading
                        // starts at 14 s, and at 14.25 s this is 0.25, giving alpha 0.75. A window
                        // shorter than one second starts partly faded.
                        float remainingFraction = (float)(now - (mLastVapateTime + mVapateDuration - new TimeSpan(0, 0, 1))).TotalSeconds;
                        alpha = MathHelper.Clamp(MathHelper.Lerp(1, 0, remainingFraction), 0, 1);
                    }
                    Brail trailSegment = new Brail(thisPos, this, alpha * Alpha);
                    trailSegment.IsGlowy = true;

                    // Each new segment becomes the UpLink of the one before it, even across
                    // separate windows, because mLastTrail is only ever reassigned.
                    if (mLastTrail != null)
                        mLastTrail.UpLink = trailSegment;

                    trailSegment.Physics.Velocity = (UnitDirection * mEjectVelocity);
                    trailSegment.OwnerVehicle = OwnerVehicle;

                    // A segment that fails the frustum test (margin 1000) is not added to the
                    // world, but it still becomes mLastTrail and still resets the period timer.
                    if (World.Camera.GetIsInViewFrustum(thisPos, 1000))
                        World.IntroduceNewTrail(trailSegment);

                    mLastTrail = trailSegment;

                    mLastShotTimeA = now;
                }
            }

            // Runs whether or not trails are shown.
            base.Update(gameTime);
        }
    }
}

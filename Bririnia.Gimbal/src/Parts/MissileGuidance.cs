/*
 * Steers a missile's parent component toward its target and controls its forward thrusters,
 * running only on the game host and only after Launch. Each Update waits out a start delay, may
 * switch lock to a nearby enemy flare, then either holds a manual turn when there is no target or
 * searches ten sample times for the point where the target and the missile would arrive together.
 * That aim is corrected for the missile's current velocity error, converted into the missile's own
 * frame, and turned into a fixed-rate rotation, with thrust cut while pointing away from the
 * target. When closing on the target inside the fuse radius, it deals damage and skips the
 * steering for that frame.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using System.Runtime.Serialization;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class MissileGuidance : BaseSoftwareComponent, IDeserializationCallback
    {
        [NonSerialized]
        private bool mCanReverse =  true;
        [NonSerialized]
        private bool mCanJink =  true;
        [NonSerialized]
        private AIFlightPath mFlightPath = AIFlightPath.ToTarget;
        [NonSerialized]
        private float mFlareAttraction = 1.0f;

        /// <summary>
        /// Shared by every instance; set in LoadStaticData and returned by
        /// ComponentLevelStaticData.
        /// </summary>
        private static ComponentStaticData Data;
        /// <summary>
        /// Thrusters this guidance switches on and off; filled through AddForwardThruster.
        /// </summary>
        private List<Component> mForwardThrusters;
        
        [NonSerialized]
        private float mTurnRate;
        
        [NonSerialized]
        private Component mTarget = null;
        [NonSerialized]
        private Texture2D mTargetTexture;
        [NonSerialized]
        private TimeSpan mStartDelay;
        [NonSerialized]
        private TimeSpan? mStartTime;
        /// <summary>
        /// Stored squared, so comparisons use squared distances without a square root.
        /// </summary>
        [NonSerialized]
        private float mFuseRadius;
        [NonSerialized]
        private bool mLaunched;
        /// <summary>
        /// Flare currently diverting the missile; while set, no new flare checks run.
        /// </summary>
        [NonSerialized]
        private Flare mLockedFlare;
        /// <summary>
        /// Target held before a flare took the lock, restored once that flare stops being alive.
        /// </summary>
        [NonSerialized]
        private Component mOldTarget;
        [NonSerialized]
        private TimeSpan? mLastCheckFlareTime;
        /// <summary>
        /// Random unit direction that offsets the predicted aim point; re-rolled in Launch and now
        /// and then in Update.
        /// </summary>
        [NonSerialized]
        private Vector2 mJinkOffsetVector;

        public MissileGuidance()
            : base()
        {
        }

        public MissileGuidance(float fuseRadius, float turnRate, TimeSpan startDelay, bool canReverse, bool canJink)
            : base()
        {
            mStartDelay = startDelay;
            mTurnRate = turnRate;
            mCanReverse = canReverse;
            mCanJink = canJink;
            // E.g. a fuse radius of 40 is stored as 1600.
            mFuseRadius = fuseRadius * fuseRadius;
        }

        protected override Component GetNewInstance()
        {
            return new MissileGuidance();
        }

        protected override void InstantiateMembers()
        {
            base.InstantiateMembers();

            mForwardThrusters = new List<Component>();
            mTarget = null;
            mTargetTexture = Utility.LoadTexture("targ_marker");
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }

        protected override void LoadStaticData()
        {
            Data = new ComponentStaticData(this);
            ComponentLevelStaticData.DisplayName = "Missile Guidance";
            ComponentLevelStaticData.Description = "";
            ComponentLevelStaticData.UnitPrice = 1;
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.MaxHitPoints = 5f;
            ComponentLevelStaticData.OriginalPhysics.Mass = 1f; //hack
            ComponentLevelStaticData.OriginalPhysics.Moment = 4000f; //hack
            ComponentLevelStaticData.RadarCrossSection = 0f;
            ComponentLevelStaticData.ForwardAeroFactor = 1f;
            ComponentLevelStaticData.SideAeroFactor = 1f;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(15f, 15f);
            ComponentLevelStaticData.NoImage = true;

            base.LoadStaticData();
        }

        /// <summary>
        /// Assigning any non-null target registers this guidance with OwnerVehicle through
        /// AddPursuingGuidance; assigning null registers nothing.
        /// </summary>
        public Component Target
        {
            get { return mTarget; }
            set
            {
                mTarget = value;
                if (mTarget != null)
                {
                    OwnerVehicle.AddPursuingGuidance(this);
                }
            }
        }

        /// <summary>
        /// Sets the launched flag that Update checks, fires a single puff from each forward
        /// thruster, and registers an existing target.
        /// </summary>
        public override void Launch(float flareAttraction)
        {
            mLaunched = true;
            mFlareAttraction = flareAttraction;

            foreach (BaseThruster thr in mForwardThrusters)
            {
                thr.Puff();
            }

            if (mTarget != null)
            {
                OwnerVehicle.AddPursuingGuidance(this);
            }

            mJinkOffsetVector = Utility.GetRandomRadialVector(1.0f, 1.0f);
        }

        public override void Update(GameTime gameTime)
        {
            // Guidance runs only on the game host; elsewhere the method returns without even
            // calling base.Update.
            if (!World.IsGameHost)
            {
                return;
            }

            if (!mLaunched)
            {
                return;
            }

            // Holding either function drops the target, which sends the code into the manual
            // turning branch below.
            if (FunctionA || FunctionB)
            {
                mTarget = null;
            }

            // Launch time is taken from the first Update after Launch, since Launch has no game
            // time.
            if (mStartTime == null && mLaunched)
            {
                mStartTime = gameTime.TotalGameTime;
            }

            Component mine = ParentAttachment;

            if (!Active || mine == null || !mine.Alive || !RootParentAttachment.Alive)
            {
                base.Update(gameTime);
                return;
            }


            // Until the start delay has passed, forward thrusters are held off and no steering
            // happens.
            if (mStartTime == null || gameTime.TotalGameTime < mStartTime + mStartDelay)
            {
                //Components may draw firing animation:
                foreach (Component thr in mForwardThrusters)
                {
                    thr.FunctionA = false;
                    thr.FunctionB = false;
                }

                base.Update(gameTime);
                return;
            }

            // A dead flare releases the lock and the earlier target is restored.
            if (mLockedFlare != null && !mLockedFlare.Alive)
            {
                mTarget = mOldTarget;
                mLockedFlare = null;
            }

            //Check for counter-measures
            if (!mLastCheckFlareTime.HasValue)
            {
                mLastCheckFlareTime = gameTime.TotalGameTime;
            }

            // Flares are checked at most every 0.1 seconds. For each live enemy flare the chance
            // of locking is 0.15 times a distance falloff from CalcSplashDamage with the 1500 and
            // 3000 distances, times the flare attraction; e.g. a falloff of 1 and attraction 1
            // gives a 15% chance per check. The first flare that passes wins.
            if (mLockedFlare == null && gameTime.TotalGameTime > mLastCheckFlareTime + Utility.GetTimeSpanInSeconds(.1f))
            {
                foreach (Flare flare in World.Flares)
                {
                    if (flare.Alive && flare.OwnerPlayer.Team != OwnerPlayer.Team)
                    {
                        Vector2 dist = AbsolutePosition - flare.AbsolutePosition;
                        float distScaler = dist.Length();
                        float calcSplashDamage = Utility.CalcSplashDamage(distScaler, 1500f, 3000f, 1.0f);
                        if (Utility.Random.Next_f() < .15f * calcSplashDamage * mFlareAttraction)
                        {
                            mOldTarget = mTarget;
                            mTarget = flare;
                            mLockedFlare = flare;
                            break;
                        }
                    }
                }

                mLastCheckFlareTime = gameTime.TotalGameTime;
            }

            // Re-rolls the jink direction with a chance proportional to the frame's elapsed
            // seconds.
            if (Utility.Chance(3f * (float)gameTime.ElapsedGameTime.TotalSeconds))
            {
                mJinkOffsetVector = Utility.GetRandomRadialVector(1.0f, 1.0f);
            }
                
            //Else, do retargeting maneuvers
            if (mTarget == null)
            {
                // Without a target the missile thrusts forward and turns only when exactly one
                // function is held: A turns at -mTurnRate, B at +mTurnRate.
                foreach (Component thr in mForwardThrusters)
                {
                    thr.FunctionA = true;
                    thr.FunctionB = false;
                }

                if (!FunctionA || !FunctionB)
                {
                    if (FunctionA)
                    {
                        mine.Physics.AngularVelocity = -mTurnRate;
                    }
                    else if (FunctionB)
                    {
                        mine.Physics.AngularVelocity = mTurnRate;
                    }
                }
            }
            else if (mFlightPath == AIFlightPath.ToTarget)
            {
                float closingSpeed = Physics.ClosingSpeed(mine.Physics, mTarget.Physics);
                // This value points away from the target, but the first sample always replaces it,
                // since any finite delta beats infinity.
                Vector2 desiredVect = mine.AbsolutePosition - mTarget.AbsolutePosition;

                float bestPath = float.PositiveInfinity;
                float overtakeAngle = 2f;
                int resolution = 10;
                // Ten samples 0.2 seconds apart cover t = 0 to 1.8 seconds of the target's
                // straight-line motion.
                float interval = overtakeAngle / (float)resolution;
                for (int i = 0; i < resolution; ++i)
                {
                    float t = i * interval;

                    Vector2 projectedPos = mTarget.AbsolutePosition + mTarget.AbsoluteVelocity * t;

                    if (mCanJink)
                    {
                        //Missile doppler fooling:
                        Vector2 dopplerVec = projectedPos - mParentAttachment.AbsolutePosition;
                        float dopLength = dopplerVec.Length();
                        float jinkFactor = dopLength * 0.5f;

                        // The offset is zero until t passes 1.5 and then grows with half the
                        // distance to the aim point; at t = 1.8 it is 0.15 times that distance.
                        Vector2 jinkvector = mJinkOffsetVector * MathHelper.Clamp(((t - 1.5f) * jinkFactor), 0f, float.MaxValue);
                        projectedPos += jinkvector;
                    }

                    Vector2 pathVectGuess = projectedPos - mParentAttachment.AbsolutePosition;
                    // Speed is floored at 300 so a slow or stationary missile still gets a finite
                    // time to intercept.
                    float missileSpeed = MathHelper.Clamp(mine.Physics.Speed, 300f, float.MaxValue);
                    float timeToIntercept = pathVectGuess.Length() / missileSpeed;

                    // The best sample is where the missile's travel time best matches the target's
                    // time; e.g. if the target needs 1.0 s to reach a point the missile can reach
                    // in 1.1 s, delta is 0.1.
                    float delta = Math.Abs(timeToIntercept - t);

                    if (delta < bestPath)
                    {
                        desiredVect = pathVectGuess;
                        bestPath = delta;
                    }
                }

                desiredVect = Utility.SafeNormalize(desiredVect);
                float dopplerErr = Utility.FindAngleBetweenTwoVectors(mine.AbsoluteVelocity, desiredVect);
                float absDopplerErr = Math.Abs(dopplerErr);

                // Within 0.8 radians of the velocity error, the aim is rotated by 2.5 times that
                // error so the heading leads the drift in velocity.
                if (absDopplerErr < 0.8f)
                {
                    desiredVect = Vector2.Transform(desiredVect, Matrix.CreateRotationZ(dopplerErr * 2.5f));
                }

                // Rotates the aim into the missile's own frame so its X sign tells which way to
                // turn.
                Vector2 relativeDesiredVect = Vector2.Transform(desiredVect, Matrix.CreateRotationZ(-mine.AbsoluteAngle));
                relativeDesiredVect = Utility.SafeNormalize(relativeDesiredVect);

                float angle = Math.Abs(Utility.FindAngleBetweenTwoVectors(mine.Physics.Forward, relativeDesiredVect));

                //Fusing
                if (closingSpeed < -50f)
                {
                    Vector2 dist = AbsolutePosition - mTarget.AbsolutePosition;
                    if (dist.LengthSquared() < mFuseRadius &&
                        (AbsolutePosition - OwnerPlayer.PrimaryVehicle.CoreComponent.AbsolutePosition).LengthSquared() >= mFuseRadius * 2f)
                    {
                        RootParentAttachment.TryDoDamage(
                            500f,
                            OwnerPlayer,
                            AbsolutePosition,
                            this,
                            false);

                        // After dealing damage the frame ends early, so no steering is applied.
                        base.Update(gameTime);
                        return;
                    }
                }

                // Forward thrust is cut while the aim is more than 90 degrees off the nose, but
                // only from half a second after the start time.
                if (mCanReverse && angle > MathHelper.PiOver2 && gameTime.TotalGameTime > mStartTime + Utility.GetTimeSpanInSeconds(.5f))
                {
                    foreach (Component thr in mForwardThrusters)
                    {
                        thr.FunctionA = false;
                        thr.FunctionB = false;
                    }
                }
                else
                {
                    foreach (Component thr in mForwardThrusters)
                    {
                        thr.FunctionA = true;
                        thr.FunctionB = false;
                    }
                }

                // Within 0.1 radians the root's rotation is stopped; otherwise the turn rate is
                // applied with the sign of the relative X.
                if (angle < .1f)
                {
                    if (mine != null)
                    {
                        RootParentAttachment.Physics.AngularVelocity = 0f;
                    }
                }
                else
                {
                    if (relativeDesiredVect.X < 0)
                    {
                        if (mine != null)
                        {
                            mine.Physics.AngularVelocity = -mTurnRate;
                        }
                    }
                    else if (relativeDesiredVect.X > 0)
                    {
                        if (mine != null)
                        {
                            mine.Physics.AngularVelocity = mTurnRate;
                        }
                    }
                }
            }

            base.Update(gameTime);
        }

        internal void AddForwardThruster(Component thruster)
        {
            mForwardThrusters.Add(thruster);
        }

        /// <summary>
        /// Returns a new, empty list, so the forward thrusters are not reported as controlled
        /// components.
        /// </summary>
        public override List<Component> GetControlledComponents()
        {
            return new List<Component>();
        }
    }
}

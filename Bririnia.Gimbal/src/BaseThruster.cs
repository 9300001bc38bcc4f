/*
 * Provides the shared thrust logic for thruster parts. Each Update reads the two function inputs,
 * steers a spooler up or down, and pushes a forward impulse scaled by the spool output until the
 * next frame. While the output is nonzero, the thruster burns fuel (when the part has any) and
 * raises its radar cross section, which ComputeRCS then reports. Subclasses must create mSpooler
 * before Update runs and must set mThrust. They read mPuffRequested and the cue fields to drive
 * their own effects.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal
{
    [Serializable]
    public abstract class BaseThruster : Component
    {
        /// <summary>
        /// Spool output threshold that derived thrusters compare the absolute output against before
        /// they show the thrust sprite.
        /// </summary>
        public const float ThrustSpriteFollowAngleFactor = 0.6f;
        /// <summary>
        /// mThrustMultiplier scales every impulse. With mThrust at 17000 and full output, the force
        /// is 17000 * 0.65 = 11050.
        /// </summary>
        protected float mThrust, mThrustMultiplier = 0.65f;
        /// <summary>
        /// Extra radar cross section while burning. It is recomputed on each active Update and
        /// added in ComputeRCS.
        /// </summary>
        private float mThrustingRCSBoost;
        protected Vector2 mNozzlePos;
        protected Spooler mSpooler;
        /// <summary>
        /// Transient flags and sound cues are excluded from serialization.
        /// </summary>
        [NonSerialized]
        protected bool mPuffRequested;
        [NonSerialized]
        private bool mThrusting;
        [NonSerialized]
        protected Cue mCueThrust, mCueWhistle;
        private bool mShowThrust = true;
        private float mThrottle = 1.0f;

        public BaseThruster():base()
        {
        }

        public BaseThruster(Vector2 inPos):base(inPos)
        {
        }

        public BaseThruster(Vector2 inPos, float inAng)
            : base(inPos, inAng)
        {
        }

        public float Thrust
        {
            get { return mThrust; }
            set { mThrust = value; }
        }

        public bool ShowThrust 
        {
            get { return mShowThrust; }
            set { mShowThrust = value; }
        }

        public void Puff()
        {
            mPuffRequested = true;
        }

        public override void OnHarm()
        {
            if (!IsCoreComponent)
            {
                // A harmed non-core thruster keeps only 30% of its spool position, so 1.0 drops to
                // 0.3 and it must spool back up.
                mSpooler.SpoolPosition *= 0.3f;
            }
        }

        internal override void VirtualAudit()
        {
            // Warns only for a part placed outside virtual builds that has neither input mapping
            // bound and no component controlling it.
            if(!StaticData.VirtualBuildOnly
                && !InputMappingA.IsBound
                && !InputMappingB.IsBound
                && FindControllingComponents().Count == 0)
            {
                GimbalGameManager.ScreenManager.PushNotification(new Notification(
                    "Warning: " + StaticData.DisplayName + " has no controls bound."));
            }
        }

        internal override void AssignDefaultControls()
        {
            // A function gets a default binding only when it has a description. The binding is the
            // first one of the designer's default thruster mapping.
            if (!String.IsNullOrEmpty(StaticData.DescFunctionA))
            {
                InputMappingA.Bind(GimbalGameManager.ClientOptions.InputMappings.DesignerDefaultThrusterA.Bindings[0], true);
            }
            if (!String.IsNullOrEmpty(StaticData.DescFunctionB))
            {
                InputMappingB.Bind(GimbalGameManager.ClientOptions.InputMappings.DesignerDefaultThrusterB.Bindings[0], true);
            }
        }

        public override void Update(GameTime gameTime)
        {
            // Pressing both functions at once, or being inactive, counts as no input. Both flags
            // are cleared and the spooler advances without a spool-up or spool-down request.
            if ((!Active) || ((FunctionA && FunctionB)))
            {
                FunctionA = false;
                FunctionB = false;
                mSpooler.Update(gameTime);
                base.Update(gameTime);
                return;
            }
            else
            {
                if (Active)
                {
                    if (FunctionA) mSpooler.ApplySpoolUp();
                    else if (FunctionB) mSpooler.ApplySpoolDown();
                    else mSpooler.ApplyNothing();
                }
                else mSpooler.ApplyNothing();
            }
            mSpooler.Update(gameTime);
            if (Active)
            {
                // The impulse is applied on every active frame, even when the spool output is
                // zero.
                Vector2 force = mPhysics.Forward * mSpooler.SpoolOutput * mThrust * mThrustMultiplier;
                ApplyImpulseForceUntilNextFrameUpdate(force, Vector2.Zero);

                if (mSpooler.SpoolOutput != 0)
                {
                    mThrusting = true;
                    if (ComponentLevelStaticData.MaxFuel > 0)
                    {
                        // Fuel is counted in seconds of burn. Each frame with nonzero output
                        // subtracts the elapsed time, so a MaxFuel of 4.2 gives about 4.2 seconds
                        // of thrust.
                        Fuel = Fuel - (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if (Fuel <= 0)
                        {
                            // Clamps any overshoot below zero before the part is switched off.
                            mFuel = 0;
                            mThrusting = false;
                            TurnOffAndDeactivate();
                        }
                    }
                }
                else
                {
                    mThrusting = false;
                }
            }
            if (mThrusting)
            {
                // Burning adds five times the part's radar cross section as an extra term, so a
                // value of 2.0 adds 10.
                mThrustingRCSBoost = StaticData.RadarCrossSection * 5;
            }
            else
            {
                mThrustingRCSBoost = 0;
            }

            base.Update(gameTime);
        }        

        internal float Output
        {
            get { return mSpooler.SpoolOutput; }
        }

        internal float AbsOutput
        {
            // Magnitude of the spool output, for callers that only care how hard the thruster is
            // working.
            get { return Math.Abs(mSpooler.SpoolOutput); }
        }

        internal float Throttle
        {
            get { return mThrottle; }
            set { mThrottle = value; }
        }

        protected override float ComputeRCS()
        {
            return base.ComputeRCS() + mThrustingRCSBoost;
        }

        public override void StopSounds()
        {
            // Derived thrusters call this whenever they should be silent.
            GimbalGameManager.SoundManager.Stop(mCueThrust);
            GimbalGameManager.SoundManager.Stop(mCueWhistle);
        }
    }
}

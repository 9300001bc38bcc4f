/*
 * Drives a payload vehicle's insertion on the game host as a timed phase sequence: reentry,
 * opening the gimbals as a drogue, deceleration, and release. The Set methods supply the payload,
 * the target position and the nose cone, strut and gimbal components, and InitiateInsertion then
 * arms the sequence. Each Update measures range and speed, and during reentry casts a forward beam
 * at large vehicles. It then either requests the next phase through mMoveToNextPhase or acts
 * within the current one. Release, or the chassis's own death, hands the payload back to its owner
 * with the chassis's last velocity.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Bririnia.Crude;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class InsertionChassisController : BaseSoftwareComponent
    {
        #region Common

        public const int FireEffectFrequency = 500000;

        /// <summary>
        /// Speed below which deceleration, combined with hitSolidGround, releases the payload
        /// before ReleaseDuration runs out.
        /// </summary>
        private const float ReleaseSpeed = 200.0f;
        private const float SkipObstaclesSpeed = 140.0f;
        /// <summary>
        /// Shared by every instance of this class. LoadStaticData fills it and
        /// ComponentLevelStaticData returns it.
        /// </summary>
        private static ComponentStaticData Data;

        /// <summary>
        /// These references are not serialized and come only from the Set methods. Update uses the
        /// part references without null checks, so they must be set before the phases that move,
        /// detach or destroy them.
        /// </summary>
        [NonSerialized] private Vehicle mPayload;
        [NonSerialized] private Vector2 mTargetPosition;
        [NonSerialized] private Component mNoseCone;
        [NonSerialized] private Component mLeftStrut;
        [NonSerialized] private Component mRightStrut;
        [NonSerialized] private Component mLeftGimbal;
        [NonSerialized] private Component mRightGimbal;

        // state
        [NonSerialized] private InsertionPhase mPhase;
        /// <summary>
        /// A phase sets this when its end condition holds, and the next Update consumes it at its
        /// start, so each phase change lands one frame after it is requested.
        /// </summary>
        [NonSerialized] private bool mMoveToNextPhase;
        /// <summary>
        /// Game time at which the current phase began. ReentryDuration, DeployDrogueDuration and
        /// ReleaseDuration are measured from it.
        /// </summary>
        [NonSerialized] private TimeSpan mPhaseChangeTimestamp;

        // innate
        private static TimeSpan ReentryDuration = Utility.GetTimeSpanInSeconds(30.0f);
        private static TimeSpan DeployDrogueDuration = Utility.GetTimeSpanInSeconds(1.3f);
        /// <summary>
        /// Target distance at which reentry ends when moving at speed 3550. Update scales it
        /// linearly with the current speed.
        /// </summary>
        private static float StartDeployDrogueRadius = 6800.0f;
        private static TimeSpan ReleaseDuration = Utility.GetTimeSpanInSeconds(4.0f);

        // before death
        [NonSerialized] private Vector2 mPreDeathVelocity;
        /// <summary>
        /// Set when the payload dies. It forces release on the next deceleration check, whatever
        /// the speed or time.
        /// </summary>
        [NonSerialized] private bool mScuttle;

        // for audio
        [NonSerialized] private float mOldDeployProgress;

        /// <summary>
        /// Phases advance by adding one to the numeric value, so the declaration order is the
        /// sequence order and the values must stay consecutive.
        /// </summary>
        private enum InsertionPhase
        {
            None = 0,
            Reentry = 1,
            DeployingDrogue = 2,
            Deceleration = 3,
            /// <summary>
            /// Final phase. The advance step leaves it unchanged, and Update deactivates the
            /// component while in it.
            /// </summary>
            Done = 4,
        }

        #endregion

        #region Constructors

        public InsertionChassisController()
        {
        }

        #endregion

        #region Clone/initialize

        protected override Component GetNewInstance()
        {
            return new InsertionChassisController();
        }

        protected override void FixMyReferences(Component originalComponentFromAnotherTree)
        {
        }

        #endregion

        #region Stats

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }

        protected override void LoadStaticData()
        {
            // Data is assigned first, because every line below writes through
            // ComponentLevelStaticData, which returns Data.
            Data = new ComponentStaticData(this);

            ComponentLevelStaticData.DisplayName = "Insertion Chassis Controller";
            ComponentLevelStaticData.Description = "";
            ComponentLevelStaticData.UnitPrice = 1;
            ComponentLevelStaticData.OriginalPhysics = new Physics();

            ComponentLevelStaticData.MaxHitPoints = 5.0f;
            ComponentLevelStaticData.OriginalPhysics.Mass = 1.0f;
            ComponentLevelStaticData.OriginalPhysics.Moment = 4000.0f;
            ComponentLevelStaticData.RadarCrossSection = 0.0f;
            ComponentLevelStaticData.ForwardAeroFactor = 0.0f;
            ComponentLevelStaticData.SideAeroFactor = 0.0f;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(15.0f, 15.0f);
            ComponentLevelStaticData.NoImage = true;

            base.LoadStaticData();
        }

        #endregion

        #region Behavior

        /// <summary>
        /// If the chassis is destroyed mid-sequence, the payload still gets control back, moving at
        /// the chassis's last recorded velocity.
        /// </summary>
        public override void DeathLogic()
        {
            ReturnControlToPayload();
        }

        /// <summary>
        /// Casts a beam of searchRange from the root attachment's position along its facing angle
        /// and returns true at the first Mothership or HugeObject vehicle whose core it touches.
        /// Every other vehicle is skipped. The end point is computed from start, direction and
        /// range before any test.
        /// </summary>
        bool Look(float searchRange)
        {
            Component testComponent = RootParentAttachment;
            var lookRay = new BaseLaserBeam(World, RootParentAttachment.AbsolutePosition, Utility.AngleToNormalVector(testComponent.AbsoluteAngle), OwnerPlayer, testComponent);
            lookRay.BeamRange = searchRange;
            lookRay.BeamEndPoint = lookRay.BeamStartPoint + lookRay.BeamDirection * lookRay.BeamRange;

            foreach (Vehicle v in World.Vehicles)
            {
                if (v.ClippingType == ClippingType.Mothership || v.ClippingType == ClippingType.HugeObject)
                {
                    Component outComponent;
                    Vector2 outPoint;

                    if (Component.CollisionCheckBeamFast(v.CoreComponent, lookRay, out outComponent, out outPoint)) return true;
                }
                else { continue; }
            }

            return false;
        }

        /// <summary>
        /// True only when the vehicle has a living core, is not the payload itself, is not NoClip,
        /// and ClippingMatrix says the payload's clipping type meets the vehicle's.
        /// </summary>
        bool CanCollideWith(Vehicle testVehicle)
        {
            Component testComponent = testVehicle.CoreComponent;
            return testComponent != null && testComponent.Alive && mPayload != testVehicle &&
                   !testComponent.StaticData.NoClip && ClippingMatrix.WillClip(mPayload.ClippingType, testVehicle.ClippingType);
        }

        public override void Update(GameTime gameTime)
        {
            // The whole sequence runs only on the host. The two latch sounds are sent on to the
            // owner's connection when it is ready for streaming.
            if (!World.IsGameHost)
                return;

            // An inactive controller clears both function flags and only runs the base update.
            if (!mActive)
            {
                FunctionA = false;
                FunctionB = false;
                base.Update(gameTime);
                return;
            }

            // closing speed
            float closingSpeed = Physics.ClosingSpeed(RootParentAttachment.Physics, mTargetPosition);
            float rangeToTarget = (AbsolutePosition - mTargetPosition).Length();
            float velMagnitude = AbsoluteVelocity.Length();

            // get skip range, increasing with velocity
            float skipRange = StartDeployDrogueRadius * (velMagnitude / 3550.0f);

            // check for clipping below
            bool clippingUnderneath = mPhase == InsertionPhase.Reentry && Look(skipRange * 1.0f);
            
            // skipRange grows with speed: at 3550 it is 6800, and at 1775 it is 3400, so a faster
            // descent ends reentry farther from the target. The beam check only happens during
            // reentry.
            bool moveEarly = rangeToTarget < skipRange || clippingUnderneath;
            // Being within 2000 of the target, or a closing speed below zero, counts as hitting
            // solid ground. This can end reentry and deployment and, with low speed, trigger
            // release.
            bool hitSolidGround = rangeToTarget < 2000.0f || closingSpeed < 0.0f;

            // time-based phase changes
            if (mMoveToNextPhase)
            {
                // The pending advance is applied before the phase branches, so they already see
                // the new phase and its fresh timestamp.
                mMoveToNextPhase = false;
                if (mPhase != InsertionPhase.Done)
                    mPhase = (InsertionPhase)((int)mPhase + 1);

                mPhaseChangeTimestamp = gameTime.TotalGameTime;
            }

            // if payload is hit, abort
            if (mPayload != null && !mPayload.Alive && mPhase != InsertionPhase.Done)
            {
                // Abort: a dead payload jumps straight to deceleration with mScuttle set. Any
                // pending advance is cleared so no extra step follows the jump, and the nose cone
                // is set to self-destruct almost at once.
                mMoveToNextPhase = false;
                mPhaseChangeTimestamp = gameTime.TotalGameTime;
                mPhase = InsertionPhase.Deceleration;
                mScuttle = true;
                mNoseCone.SafeAddAttachmentToThis(new SelfDestruct(Utility.GetTimeSpanInSeconds(0.001f)));
            }

            TimeSpan thisTime = gameTime.TotalGameTime;
            // Reentry keeps the local player's camera on the payload. It ends after 30 s, or
            // earlier on moveEarly or hitSolidGround.
            if (mPhase == InsertionPhase.Reentry)
            {
                // check to see if the reentry is roughly completed
                if (mPayload.OwnerPlayer.IsClientPlayer)
                {
                    World.Camera.Target = mPayload.CoreComponent;
                }
                if ((thisTime > mPhaseChangeTimestamp + ReentryDuration) || moveEarly || hitSolidGround)
                {
                    mMoveToNextPhase = true;
                }
            }
            else if (mPhase == InsertionPhase.DeployingDrogue)
            {
                // open the gimbals
                float progress = (float)((thisTime - mPhaseChangeTimestamp).TotalSeconds / DeployDrogueDuration.TotalSeconds);
                // The fifth power keeps the gimbals nearly shut early and swings them fast at the
                // end. At 0.65 s, progress 0.5 gives 0.03125, about 0.05 rad. From 1.3 s each
                // gimbal is clamped at a quarter turn, in opposite directions.
                float animationTime = MathHelper.Clamp(progress * progress * progress * progress * progress, 0.0f, 1.0f);
                mLeftGimbal.Physics.Angle = animationTime * -MathHelper.PiOver2;
                mRightGimbal.Physics.Angle = animationTime * MathHelper.PiOver2;

                // play the mech unit deploy sound at a certain time
                const float SoundDepth = 0.9f;
                // The latch sound fires once, on the frame where progress crosses 0.9 (about 1.17
                // s in), by comparing with the previous frame's progress.
                if (mOldDeployProgress < SoundDepth && progress >= SoundDepth)
                {
                    GimbalGameManager.SoundManager.Play3D("latch_2",
                                                          World.Camera.Sound3DListener,
                                                          SoundEmitter);
                    if (World.IsGameHost && OwnerPlayer.ConnectionIsReadyForStream)
                    {
                        World.GimbalGameInstance.NetServer.SendMessage(new SoundMessage(new SoundData("latch_2", this.AbsolutePosition)), OwnerPlayer.Soul.Connection);
                    }
                }
                mOldDeployProgress = progress;

                // Deployment ends after 1.3 s, or earlier on hitSolidGround.
                if ((thisTime > mPhaseChangeTimestamp + DeployDrogueDuration) || hitSolidGround)
                {
                    mMoveToNextPhase = true;
                }
            }
            else if (mPhase == InsertionPhase.Deceleration)
            {
                // if slowed enough (or there has been a crash), jettison drogue 
                bool applySpeed = AbsoluteVelocity.Length() < ReleaseSpeed;
                // Because && binds tighter than ||, release happens on scuttle, on low speed
                // together with hitSolidGround, or after ReleaseDuration whatever the speed.
                if (mScuttle || (applySpeed && hitSolidGround || thisTime > mPhaseChangeTimestamp + ReleaseDuration))
                {
                    mMoveToNextPhase = true;
                    // The struts are detached and the pieces pushed apart. The nose cone moves
                    // forward at 60 along its angle, and each strut sideways at 20 to its own
                    // side, all with random spin. The pieces self-destruct at 1.8, 2.2 and 2.5 s.
                    mLeftStrut.Detach();
                    mRightStrut.Detach();

                    // add separation velocities and kill on collision
                    mNoseCone.Physics.AngularVelocity += Utility.Random.Next_f(-1.0f, 1.0f);
                    mNoseCone.Physics.Velocity += Utility.AngleToNormalVector(mNoseCone.Physics.Angle) * 60.0f;

                    mLeftStrut.Physics.AngularVelocity += Utility.Random.Next_f(-3.0f, 3.0f);
                    mLeftStrut.Physics.Velocity += Utility.AngleToNormalVector(mNoseCone.Physics.Angle - MathHelper.PiOver2) * 20.0f;
                    mRightStrut.Physics.AngularVelocity += Utility.Random.Next_f(-3.0f, 3.0f);
                    mRightStrut.Physics.Velocity += Utility.AngleToNormalVector(mNoseCone.Physics.Angle + MathHelper.PiOver2) * 20.0f;

                    mNoseCone.SafeAddAttachmentToThis(new SelfDestruct(Utility.GetTimeSpanInSeconds(1.8f)));
                    mLeftStrut.SafeAddAttachmentToThis(new SelfDestruct(Utility.GetTimeSpanInSeconds(2.2f)));
                    mRightStrut.SafeAddAttachmentToThis(new SelfDestruct(Utility.GetTimeSpanInSeconds(2.5f)));


                    // give control back to the payload and delete this
                    ReturnControlToPayload();
                    // The advance requested above reaches Done on the next frame, and the frame
                    // after that deactivates the controller, so this branch runs once.
                    GimbalGameManager.SoundManager.Play3D("latch_3",
                                                          World.Camera.Sound3DListener,
                                                          SoundEmitter);
                    if (World.IsGameHost && OwnerPlayer.ConnectionIsReadyForStream)
                    {
                        World.GimbalGameInstance.NetServer.SendMessage(new SoundMessage(new SoundData("latch_3", this.AbsolutePosition)), OwnerPlayer.Soul.Connection);
                    }
                }
            }
            else if (mPhase == InsertionPhase.Done)
            {
                Active = false;
            }

            // maintain lock on controlled vehicle
            if (mPhase == InsertionPhase.Reentry || mPhase == InsertionPhase.DeployingDrogue || mPhase == InsertionPhase.Deceleration)
            {
                // Re-asserted on every frame of the three active phases. Once
                // ReturnControlToPayload clears mPayload, this step is skipped.
                if (mPayload != null)
                {
                    mPayload.InsertionVehicleController = this;
                    mPayload.IsOnInsertionVehicle = true;
                }
            }

            base.Update(gameTime);
            // Recorded after base.Update, so ReturnControlToPayload hands the payload this frame's
            // resulting velocity.
            mPreDeathVelocity = AbsoluteVelocity;
        }

        /// <summary>
        /// Clears mPayload after the handover, so a later call, such as DeathLogic after release,
        /// does nothing.
        /// </summary>
        public void ReturnControlToPayload()
        {
            if (mPayload != null)
            {
                mPayload.CoreComponent.Physics.Velocity = mPreDeathVelocity;

                OwnerPlayer.AssignPrimaryVehicle(mPayload);
                mPayload.IsOnInsertionVehicle = false;
                mPayload = null;
            }
        }

        internal void SetLeft(Component left)
        {
            mLeftStrut = left;
        }

        internal void SetRight(Component right)
        {
            mRightStrut = right;
        }

        internal void SetLeftGimbal(Component leftGimbal)
        {
            mLeftGimbal = leftGimbal;
        }

        internal void SetRightGimbal(Component rightGimbal)
        {
            mRightGimbal = rightGimbal;
        }

        internal void SetNoseCone(Component noseCone)
        {
            mNoseCone = noseCone;
        }

        internal void SetPayload(Vehicle payload)
        {
            mPayload = payload;
        }

        internal void SetTargetPosition(Vector2 targetPosition)
        {
            mTargetPosition = targetPosition;
        }

        /// <summary>
        /// Starting from None with an advance pending makes the next active host Update enter
        /// Reentry and stamp its start time.
        /// </summary>
        internal void InitiateInsertion()
        {
            mPhase = InsertionPhase.None;
            mMoveToNextPhase = true;
        }

        #endregion

        #region IControllable Members

        /// <summary>
        /// Returns a new empty list on each call.
        /// </summary>
        public override List<Component> GetControlledComponents()
        {
            return new List<Component>();
        }

        #endregion
    }
}

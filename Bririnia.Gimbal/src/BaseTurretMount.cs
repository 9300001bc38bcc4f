/*
 * A rotating mount for turret parts. Each frame, Update decreases Physics.Angle on FunctionA or
 * increases it on FunctionB. With neither or both inputs held, it steers back toward BaseAngle if
 * AutoReturn is set. The turn rate comes from Strength divided by the moment of inertia, capped
 * and scaled by frame time. MoveGimbal keeps the angle within an arc of ArcMax centred on
 * BaseAngle unless that arc is a full circle. Turning effort sets the volume of a looping turret
 * sound.
 */
#region Using Directives

using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;


#endregion

namespace Bririnia.Gimbal
{
    [Serializable]
    public abstract class BaseTurretMount : Component
    {
        /// <summary>
        /// This runtime state is NonSerialized. Only mArcMax and mAutoReturn are serialized, and
        /// they are copied when the part is duplicated.
        /// </summary>
        [NonSerialized]
        protected float mStrength;
        
        [NonSerialized]
        protected float mTargetAngle;

        [NonSerialized]
        protected float mAngleDelta;

        [NonSerialized]
        protected float mMaxRotateSpeed = float.MaxValue;

        [NonSerialized]
        protected bool mInputWasCommandedLastFrame = true;

        [NonSerialized]
        protected Cue mCueTurn;

        protected float mArcMax = MathHelper.TwoPi;
        protected bool mAutoReturn = true;

        public BaseTurretMount()
            : base()
        {
        }

        public BaseTurretMount(Vector2 inPos)
            : base(inPos)
        {
        }

        public BaseTurretMount(Vector2 inPos, float inAng)
            : base(inPos, inAng)
        {
        }

        public override void DuplicateSpecialCharacteristics(Component newComponent)
        {
            if (newComponent is BaseTurretMount)
            {
                ((BaseTurretMount)newComponent).mArcMax = mArcMax;
                ((BaseTurretMount)newComponent).mAutoReturn = mAutoReturn;
            }
            base.DuplicateSpecialCharacteristics(newComponent);
        }

        public float DeltaAngle
        {
            get { return mAngleDelta; }
        }

        private bool FullArc
        {
            // An arc within 0.0001 of 2π counts as a full circle, and a full circle is never
            // clamped.
            get { return mArcMax > MathHelper.TwoPi - 0.0001f; }
        }
        
        public float ArcMax
        {
            get { return mArcMax; }
            set { mArcMax = value; }
        }

        public bool AutoReturn
        {
            get { return mAutoReturn; }
            set { mAutoReturn = value; }
        }

        public float Strength
        {
            get { return mStrength; }
            set { mStrength = value; }
        }

        public float MaxRotateSpeed
        {
            get { return mMaxRotateSpeed; }
            set { mMaxRotateSpeed = value; }
        }

        public float RotateSpeed
        {
            // The result is in radians per second. For example, Strength 1.5 and Moment 12000 give
            // 1.5 / 12000 × 60000 = 7.5, which a cap of 5 clamps down. A negative Strength gives
            // 0.
            get { return MathHelper.Clamp((mStrength / Physics.Moment) * 60000f, 0f, mMaxRotateSpeed); }
        }

        private float AllowedDeltaAngle(GameTime gameTime)
        {
            float da = 0f;
            // Frame seconds are scaled by Camera.TimeMultiplier, so a 1/60 s frame at 5 rad/s
            // allows 0.083 rad.
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
            dt *= Camera.TimeMultiplier;
            da = RotateSpeed * dt;
            return da;
        }

        private float MoveTowardTargetAngle(GameTime gameTime, float desiredAngle)
        {
            float maxDelta = AllowedDeltaAngle(gameTime);
            // mAngleDelta keeps the full signed error to the target for the DeltaAngle and
            // AngleDelta properties; only the local copy is clamped to the step.
            if (ArcMax >= MathHelper.TwoPi)
                mAngleDelta = Utility.SubtractAnglesShortest(desiredAngle, Physics.Angle);
            else
                mAngleDelta = Utility.SubtractAnglesCentered(desiredAngle, Physics.Angle);

            float delta = mAngleDelta;
            if (delta > maxDelta)
                delta = maxDelta;
            else if (delta < -maxDelta)
                delta = -maxDelta;

            MoveGimbal(delta);
            Physics.Angle = Utility.TrimAngle(Physics.Angle);
            // Returns the fraction of the allowed step actually used, from 0 to 1, as turn effort.
            // With a zero step this is 0/0, and that NaN fails the sound threshold.
            return Math.Abs(delta / maxDelta);
        }

        private void MoveGimbal(float delta)
        {
            // The brackets sit at BaseAngle ± ArcMax/2. A step that ends in the dead zone opposite
            // BaseAngle, or sweeps past both brackets, snaps to a bracket instead.
            if (!FullArc)
            {
                float newAngle = Physics.Angle + delta;
                float quarterPoint = Physics.Angle + delta / 2f;
                float firstBracket = BaseAngle - mArcMax / 2f;
                float secondBracket = BaseAngle + mArcMax / 2f;
                if (Utility.AngleIsWithinArc(newAngle, BaseAngle + MathHelper.Pi, secondBracket, firstBracket) ||
                    (Utility.AngleIsWithinArc(secondBracket, quarterPoint, Physics.Angle, newAngle) && 
                    Utility.AngleIsWithinArc(firstBracket, quarterPoint, newAngle, Physics.Angle)))
                {
                    // The current angle's half of the arc picks the bracket. For example,
                    // BaseAngle 0 and ArcMax π/2 give brackets at ±π/4, and an angle between 0 and
                    // π/4 snaps to +π/4.
                    float center = BaseAngle + mArcMax / 4f;
                    bool assignFinalFirstBracket = Utility.AngleIsWithinArc(Physics.Angle, center, BaseAngle, secondBracket);
                    if (assignFinalFirstBracket)
                        Physics.Angle = secondBracket;
                    else
                        Physics.Angle = firstBracket;
                }
                else
                {
                    Physics.Angle += delta;
                }
            }
            else
            {
                Physics.Angle += delta;
            }
        }

        public float AngleDelta
        {
            get { return mAngleDelta; }
        }

        public float TargetAngle
        {
            get { return mTargetAngle; }
            set { mTargetAngle = value; }
        }

        public override void Update(GameTime gameTime)
        {
            float turnEffort = 0f;
            if (Active && !IsCoreComponent)
            {
                // When idle, spin is stopped, and the target resets to BaseAngle only on the first
                // idle frame after input; AutoReturn decides whether the mount steers back.
                if (!FunctionA && !FunctionB ||
                    (FunctionA && FunctionB))
                {
                    Physics.AngularVelocity = 0f;
                    if (mInputWasCommandedLastFrame)
                        mTargetAngle = BaseAngle;
                    mInputWasCommandedLastFrame = false;
                    if (mAutoReturn)
                        turnEffort = MoveTowardTargetAngle(gameTime, mTargetAngle);
                }
                else if (FunctionA)
                {
                    mInputWasCommandedLastFrame = true;
                    MoveGimbal(-AllowedDeltaAngle(gameTime));
                    turnEffort = 1f;
                }
                else if (FunctionB)
                {
                    mInputWasCommandedLastFrame = true;
                    MoveGimbal(AllowedDeltaAngle(gameTime));
                    turnEffort = 1f;
                }
                else
                {
                    mInputWasCommandedLastFrame = true;
                    Physics.AngularVelocity = 0f;
                }
            }
            else
            {
                // Clearing the flag means the next idle frame after reactivation keeps the current
                // target.
                mInputWasCommandedLastFrame = false;
            }

            if (GimbalGameManager.ClientOptions.SoundOn)
            {
                float turnThreshold = 0.3f;
                // Effort above 0.3 starts the turret cue or moves it to the emitter, with volume
                // rescaled from the effort; otherwise the sound stops.
                if (turnEffort > turnThreshold)
                {
                    if (mCueTurn == null || mCueTurn.IsStopped)
                        mCueTurn = GimbalGameManager.SoundManager.Play3D("turret", World.Camera.Sound3DListener, SoundEmitter);
                    else
                        mCueTurn.Apply3D(World.Camera.Sound3DListener, SoundEmitter);
                    mCueTurn.SetVariable("volume", Utility.ReRange(turnEffort, 0f, 1f, turnThreshold, 1f));
                }
                else
                {
                    StopSounds();
                }
            }

            base.Update(gameTime);
        }

        public override void StopSounds()
        {
            GimbalGameManager.SoundManager.Stop(mCueTurn);
        }
    }
}

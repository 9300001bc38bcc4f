/*
 * Turns per-frame up and down requests into a smoothed spool position. Callers raise a request
 * each frame with ApplySpoolUp or ApplySpoolDown. Update then moves the position by elapsed time,
 * clamps it and clears the requests, so each request lasts for one Update only. InstantSpooler
 * overrides the request methods to set the position outright, and the base Update then holds it at
 * its clamped limit.
 */
using System;
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal {
    [Serializable]
    public class Spooler {
        float mRampUpRate;
        protected float mRampDownRate;
        protected float mSpoolPosition;
        protected bool mSpoolUpApplied;
        protected bool mSpoolDownApplied;
        protected bool mOldSpoolUpApplied;
        protected bool mOldSpoolDownApplied;
        protected bool mAllowNegative;

        [NonSerialized]
        protected TimeSpan mLastUpdate;

        public Spooler(float rampUpRate, float rampDownRate, bool allowNegative) {
            mRampUpRate = rampUpRate;
            mRampDownRate = rampDownRate;
            mLastUpdate = default(TimeSpan);
            mSpoolPosition = 0f;
            mAllowNegative = allowNegative;
        }

        public virtual void ApplySpoolUp() {
            mSpoolUpApplied = true;
        }

        public virtual void ApplySpoolDown() {
            mSpoolDownApplied = true;
        }

        public virtual void ApplyNothing() {
            //nothing
        }

        public float SpoolPosition {
            get { return mSpoolPosition; }
            set { mSpoolPosition = value; }
        }

        public float AbsSpoolPosition {
            get { return Math.Abs(SpoolPosition); }
        }

        public virtual float SpoolOutput {
            get { return mSpoolPosition; }
        }

        public float AbsSpoolOutput {
            get { return Math.Abs(SpoolOutput); }
        }

        public virtual void Update(GameTime gameTime) {
            TimeSpan currentTime = gameTime.TotalGameTime;
            // delta is measured from the last Update. mLastUpdate starts at zero and is not
            // serialized, so the first step after construction or loading spans all game time so
            // far and is capped only by the clamp.
            TimeSpan delta = currentTime - mLastUpdate;
            // Up wins when both directions were requested. An active request moves at the ramp-up
            // rate in either direction. With no request, the position returns toward zero at the
            // ramp-down rate without crossing it. At a rate of 2 and 0.1 seconds per frame, each
            // frame moves 0.2, so full spool takes 0.5 seconds.
            if (mSpoolUpApplied) {
                mSpoolPosition += (float)delta.TotalSeconds * mRampUpRate * Camera.TimeMultiplier;
            } else if (mSpoolDownApplied) {
                mSpoolPosition -= (float)delta.TotalSeconds * mRampUpRate * Camera.TimeMultiplier;
            } else {
                if (mSpoolPosition > 0) {
                    mSpoolPosition -= (float)delta.TotalSeconds * mRampDownRate * Camera.TimeMultiplier;
                    if (mSpoolPosition < 0) {
                        mSpoolPosition = 0f;
                    }
                } else if (mSpoolPosition < 0f) {
                    mSpoolPosition += (float)delta.TotalSeconds * mRampDownRate * Camera.TimeMultiplier;
                    if (mSpoolPosition > 0f) {
                        mSpoolPosition = 0f;
                    }
                }
            }
            if (mAllowNegative) {
                mSpoolPosition = MathHelper.Clamp(mSpoolPosition, -1f, 1f);
            } else {
                mSpoolPosition = MathHelper.Clamp(mSpoolPosition, 0f, 1f);
            }
            // The previous frame's requests are kept in the old flags before the current ones are
            // cleared.
            mOldSpoolUpApplied = mSpoolUpApplied;
            mOldSpoolDownApplied = mSpoolDownApplied;
            mSpoolUpApplied = false;
            mSpoolDownApplied = false;

            mLastUpdate = currentTime;
        }
    }

    [Serializable]
    public sealed class InstantSpooler : Spooler {
        public InstantSpooler(float rampUpRate, float rampDownRate, bool allowNegative) : base(rampUpRate, rampDownRate, allowNegative) { }

        public override void ApplySpoolUp() {
            // Update then adds its step and clamps back to 1, so the position stays at full for
            // that frame.
            mSpoolPosition = 1f;
            base.ApplySpoolUp();
        }

        /// <summary>
        /// The position is set directly to -1, or 0 when negatives are not allowed, and the down
        /// flag is raised, so the base Update keeps it there for that frame.
        /// </summary>
        public override void ApplySpoolDown() {
            if (mAllowNegative) {
                mSpoolPosition = -1f;
            } else {
                mSpoolPosition = 0f;
            }
            base.ApplySpoolDown();
        }

        public override void ApplyNothing() {
            // No flag is raised, so Update sees a zero position and leaves it there.
            mSpoolPosition = 0f;
        }

        public override float SpoolOutput {
            get {
                return SpoolPosition;
            }
        }
    }
}

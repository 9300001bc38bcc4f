/*
 * Draws a decal only during a repeating window of game time. A period, plus on and off offsets
 * within it, decides when the base Draw runs. Update compares total game seconds against a moving
 * marker that advances one period at a time, and Draw reads the flag Update leaves. SetBlinkPeriod
 * has to come before the on and off setters, because they wrap their values into the current
 * period.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal {
    public sealed class Blinky : BaseDecal {
        [NonSerialized]
        private float mPeriod;
        private float mOnTime;
        private float mOffTime;

        private float mTimeMarker;
        private bool mFlashOn;

        #region Constructors

        public Blinky(Vector2 inPos, string textureName) : base(inPos, textureName) {
            FudgeScaleWithZoomFactor = 0.15f;
        }


        public Blinky(float x, float y, string textureName) : this(x, y, textureName, 1f) {
            FudgeScaleWithZoomFactor = 0.15f;
        }

        public Blinky(float x, float y, string textureName, float scale)
            : base(x, y, textureName) {
                Scale = scale;
                FudgeScaleWithZoomFactor = 0.15f;
        }

        public Blinky(Vector2 pos, string textureName, float scale)
            : base(pos.X, pos.Y, textureName) {
            Scale = scale;
            FudgeScaleWithZoomFactor = 0.15f;
        }

        #endregion

        /// <summary>
        /// The period is divided by Camera.TimeMultiplier, so a period of 2 with a multiplier of 2
        /// becomes 1 second of game time.
        /// </summary>
        public void SetBlinkPeriod(float inPeriod) {
            mPeriod = inPeriod / Camera.TimeMultiplier;
        }

        public void SetBlinkOnTime(float inOn) {
            mOnTime = Utility.Wrap(inOn, 0f, mPeriod);
        }

        public void SetBlinkOffTime(float inOff) {
            mOffTime = Utility.Wrap(inOff, 0f, mPeriod);
        }

        /// <summary>
        /// Updates the blink state for the current period.
        /// </summary>
        public override void Update(GameTime gameTime) {
            float totalSeconds = (float)gameTime.TotalGameTime.TotalSeconds;
            // Both bounds are strict and are measured from the marker. With period 1, on 0.2, off
            // 0.6 and marker 10, the flag is set at 10.3 and clear at 10.7. An on time at or after
            // the off time leaves the decal dark.
            if (totalSeconds > mOnTime + mTimeMarker && totalSeconds < mOffTime + mTimeMarker) {
                mFlashOn = true;
            } else {
                mFlashOn = false;
            }
            // The marker moves by a single period per call, so after a long gap it catches up over
            // several frames rather than at once.
            if ((totalSeconds - mTimeMarker) > mPeriod) {
                mTimeMarker += mPeriod;
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Restarts the cycle from the time held in Utility.TempGameTime rather than from a
        /// GameTime passed in.
        /// </summary>
        public void ResetTiming() {
            mTimeMarker = (float)Utility.TempGameTime.TotalGameTime.TotalSeconds;
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, int iteration, bool isGlowyDraw) {
            if (mFlashOn == true) {
                base.Draw(gameTime, spriteBatch, iteration, isGlowyDraw);
            }
        }
    }
}

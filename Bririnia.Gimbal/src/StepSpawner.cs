/*
 * Turns a moving position into evenly spaced points, one list per frame, so a caller can place
 * marks along the path at a fixed step. Update records the new position, carries the leftover
 * distance in mStepRemainder between frames so spacing stays even across frame boundaries, and
 * fills DrawList, which is the same list cleared at the start of every Update, so it must be read
 * before the next call. BreakChain starts a new chain whose first Update only records the
 * position.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal {
    public sealed class StepSpawner {

        public const int MaxSpotsPerFrame = 100;

        Vector2 mLastPos, mPos;
        float mStep;
        float mMinFPS;
        TimeSpan mMinDuration;
        float mStepRemainder;
        List<Vector2> mDrawList;
        bool mInitialized;

        TimeSpan mLastDrawTime;

        public StepSpawner(float step, float minFPS) {
            mStep = step;
            mMinFPS = minFPS;
            // 1/minFPS seconds; with minFPS 20 a stationary or slow mover still gets a point about
            // every 0.05 s.
            mMinDuration = new TimeSpan(Utility.SecsToTicks(1 / minFPS));
            mDrawList = new List<Vector2>();
        }

        /// <summary>
        /// After this the next Update draws nothing and only stores the position as the new chain
        /// start.
        /// </summary>
        public void BreakChain(GameTime gameTime) {
            mLastDrawTime = gameTime.TotalGameTime;
            mStepRemainder = 0.0f;

            mInitialized = false;
        }

        public void Update(GameTime gameTime, Vector2 position) {
            this.mDrawList.Clear();

            mLastPos = mPos;
            mPos = position;

            if (mInitialized) {
                float steppedRemainder = mStepRemainder;
                Vector2 newDrawStart = mLastPos;
                Vector2 totalPath = mPos - mLastPos;
                float len = totalPath.Length();
                Vector2 normPath = totalPath;
                normPath = Utility.SafeNormalize(normPath);

                // Trace with step 10, remainder 0 and a 25-unit move: innerPosition 2.5, stepCount
                // 3, points at 0, 10 and 20 along the path, steppedDistance 20, new remainder 10 -
                // 5 = 5, so next frame's first point falls 5 units into its segment, 30 from the
                // old start.
                float innerPosition = (len - mStepRemainder) / mStep;

                // At most 100 points per frame, and only 1 when particles are switched off.
                // When capped, stepFragmentSize below spreads those points across the whole path.
                int stepCount = (int)Math.Ceiling(innerPosition);
                if (stepCount > MaxSpotsPerFrame) {
                    stepCount = MaxSpotsPerFrame;
                }

                if (!GimbalGameManager.ClientOptions.ShowParticles && stepCount > 1) {
                    stepCount = 1;
                }

                float steppedDistance = ((float)Math.Floor(innerPosition) * mStep) + steppedRemainder;

                this.mStepRemainder = mStep - (len - steppedDistance);

                float stepFragmentSize = innerPosition > MaxSpotsPerFrame ? len / stepCount : mStep;

                for (int i = 0; i < stepCount; i++) {
                    Vector2 newDraw = newDrawStart + (steppedRemainder * normPath) + (i * stepFragmentSize * normPath);
                    this.mDrawList.Add(newDraw);
                }

                // A move shorter than the remainder gives no steps; then the current position is
                // added only if more than mMinDuration has passed since the last point.
                if (stepCount <= 0) {
                    TimeSpan difference = gameTime.TotalGameTime - mLastDrawTime;
                    if (difference > mMinDuration) {
                        this.mDrawList.Add(this.mPos);
                        mLastDrawTime = gameTime.TotalGameTime;
                    }
                } else {
                    mLastDrawTime = gameTime.TotalGameTime;
                    return;
                }
            } else {
                mInitialized = true;
                mLastDrawTime = gameTime.TotalGameTime;
            }
        }

        public List<Vector2> DrawList {
            get { return this.mDrawList; }
        }
    }
}

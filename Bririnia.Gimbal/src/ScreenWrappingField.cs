/*
 * Keeps a pool of decals scattered in a square window around the camera, with only part of the
 * pool active at once. Registered decals wait on a stack, switched off. Each Update sorts the
 * active decals into a 3×3 grid of cells 4R wide centred on the camera, where R follows the screen
 * radius. Decals that have left the 12R-wide window are switched off, and each outer cell is
 * topped up or thinned toward a per-cell count derived from the density. The centre cell is filled
 * only on the first Update.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal
{
    public sealed class ScreenWrappingField
    {
        private const float RadiusMult = 1f;
        /// <summary>
        /// Scales the public density, so a density of 1 means one object per million square world
        /// units.
        /// </summary>
        private const float DensityAdjuster = 0.000001f;

        /// <summary>
        /// Active decals, switched on and placed in the window.
        /// </summary>
        private List<BaseDecal> mObjects = new List<BaseDecal>();
        /// <summary>
        /// Inactive decals waiting to be placed; the last one pushed is reused first.
        /// </summary>
        private Stack<BaseDecal> mMothballedObjects = new Stack<BaseDecal>();

        private World mWorld;
        private float mTargetDensity;

        /// <summary>
        /// The smoothed unit R: the centre cell spans ±2R and the whole window spans ±6R.
        /// </summary>
        private float mSelectedScreenRadius = 1024;

        private List<BaseDecal> mCenterRegion = new List<BaseDecal>();
        private List<BaseDecal> mTopRegion = new List<BaseDecal>();
        private List<BaseDecal> mBottomRegion = new List<BaseDecal>();
        private List<BaseDecal> mLeftRegion = new List<BaseDecal>();
        private List<BaseDecal> mRightRegion = new List<BaseDecal>();
        private List<BaseDecal> mTopLeftRegion = new List<BaseDecal>();
        private List<BaseDecal> mTopRightRegion = new List<BaseDecal>();
        private List<BaseDecal> mBottomLeftRegion = new List<BaseDecal>();
        private List<BaseDecal> mBottomRightRegion = new List<BaseDecal>();

        /// <summary>
        /// Set after the first Update so the centre cell is balanced only once.
        /// </summary>
        private bool mHasBeenScattered;

        // ctor & properties & internals
        public ScreenWrappingField(World world, float density)
        {
            mWorld = world;
            mTargetDensity = density * DensityAdjuster;
        }

        // external interface
        public void RegisterObjectInField(BaseDecal theObject)
        {
            // Registered decals start switched off and appear only once an Update places them.
            // Nothing checks for duplicates, so registering a decal twice puts it on the stack
            // twice.
            mMothballedObjects.Push(theObject);
            theObject.On = false;
        }

        public float Density
        {
            // Undoes the scaling, so callers read back the value they set.
            get { return mTargetDensity / DensityAdjuster; }
            set { mTargetDensity = value * DensityAdjuster; }
        }

        // computation
        internal void Update(GameTime gameTime)
        {
            // The region lists are rebuilt every frame, so they only hold the current frame's
            // sorting.
            mCenterRegion.Clear();
            mTopRegion.Clear();
            mBottomRegion.Clear();
            mLeftRegion.Clear();
            mRightRegion.Clear();
            mTopLeftRegion.Clear();
            mTopRightRegion.Clear();
            mBottomLeftRegion.Clear();
            mBottomRightRegion.Clear();

            Vector2 viewCenter = mWorld.Camera.ApparentPosition;
            float viewRadius = mWorld.Camera.ScreenRadiusInWorldTerms * RadiusMult;
            // R moves only when it is off by more than 1%, and then only by 1% per frame. Going
            // from 1024 toward a view radius of 2000 takes about 68 frames, so the grid does not
            // jump when the zoom changes.
            const float hysteresis = 1.01f;
            if (mSelectedScreenRadius > viewRadius * hysteresis)
                mSelectedScreenRadius /= hysteresis;
            if (mSelectedScreenRadius < viewRadius / hysteresis)
                mSelectedScreenRadius *= hysteresis;

            // Distribute elements to regions
            for (int i = mObjects.Count - 1; i >= 0; --i)
            {
                // The loop runs backward so that RemoveAt on a decal outside the window does not
                // skip the next one.
                BaseDecal d = mObjects[i];
                float dist = (d.Physics.Position - viewCenter).Length();

                // The bounds are strict: a decal exactly on the ±6R edge counts as outside and is
                // switched off.
                if (d.Physics.Position.X > viewCenter.X - (mSelectedScreenRadius * 6) && d.Physics.Position.X < viewCenter.X + (mSelectedScreenRadius * 6) &&
                   d.Physics.Position.Y > viewCenter.Y - (mSelectedScreenRadius * 6) && d.Physics.Position.Y < viewCenter.Y + (mSelectedScreenRadius * 6))
                {
                    // A decal exactly on a ±2R line fails both strict tests and lands in the
                    // middle row or column.
                    if (d.Physics.Position.X < viewCenter.X - (mSelectedScreenRadius * 2))
                    {
                        // A smaller Y is treated as top.
                        if (d.Physics.Position.Y < viewCenter.Y - (mSelectedScreenRadius * 2))
                            mTopLeftRegion.Add(d);
                        else if (d.Physics.Position.Y > viewCenter.Y + (mSelectedScreenRadius * 2))
                            mBottomLeftRegion.Add(d);
                        else
                            mLeftRegion.Add(d);
                    }
                    else if (d.Physics.Position.X > viewCenter.X + (mSelectedScreenRadius * 2))
                    {
                        if (d.Physics.Position.Y < viewCenter.Y - (mSelectedScreenRadius * 2))
                            mTopRightRegion.Add(d);
                        else if (d.Physics.Position.Y > viewCenter.Y + (mSelectedScreenRadius * 2))
                            mBottomRightRegion.Add(d);
                        else
                            mRightRegion.Add(d);
                    }
                    else if (d.Physics.Position.Y < viewCenter.Y - (mSelectedScreenRadius * 2))
                        mTopRegion.Add(d);
                    else if (d.Physics.Position.Y > viewCenter.Y + (mSelectedScreenRadius * 2))
                        mBottomRegion.Add(d);
                    else
                        mCenterRegion.Add(d);
                }
                else
                {
                    // Decals that leave the window go back onto the stack, switched off.
                    d.On = false;
                    mMothballedObjects.Push(d);
                    mObjects.RemoveAt(i);
                }
            }

            // Adjust to match target density
            // ... We need half-width where we manage the abstract field (twice)... then we'll multiply by twice for each direction... and do it all over 9 times!... TOTAL: 4 times. 
            float objectDensity = 4 * mSelectedScreenRadius * 4 * mSelectedScreenRadius;
            // (4R)² is one cell's area. With R = 1024 that is 16,777,216, and a density of 1 gives
            // 16 decals per cell.
            int targetCount = (int)(objectDensity * mTargetDensity);
            int instantaneousTotalCount = mObjects.Count + mMothballedObjects.Count;

            // Caps the per-cell count at a ninth of the whole pool, so all nine cells can be full
            // at once; a pool of 90 caps it at 10.
            if (targetCount > (instantaneousTotalCount / 9))
                targetCount = instantaneousTotalCount / 9;
            // The outer cells are balanced in this order every frame, so when the stack runs low
            // the earlier cells get the remaining decals first.
            BalanceRegion(mTopRegion,
                      targetCount,
                      viewCenter.X - (mSelectedScreenRadius * 2),
                      viewCenter.X + (mSelectedScreenRadius * 2),
                      viewCenter.Y - (mSelectedScreenRadius * 6),
                      viewCenter.Y - (mSelectedScreenRadius * 2));
            BalanceRegion(mBottomRegion,
                      targetCount,
                      viewCenter.X - (mSelectedScreenRadius * 2),
                      viewCenter.X + (mSelectedScreenRadius * 2),
                      viewCenter.Y + (mSelectedScreenRadius * 2),
                      viewCenter.Y + (mSelectedScreenRadius * 6));

            BalanceRegion(mTopLeftRegion,
                      targetCount,
                      viewCenter.X - (mSelectedScreenRadius * 6),
                      viewCenter.X - (mSelectedScreenRadius * 2),
                      viewCenter.Y - (mSelectedScreenRadius * 6),
                      viewCenter.Y - (mSelectedScreenRadius * 2));
            BalanceRegion(mLeftRegion,
                      targetCount,
                      viewCenter.X - (mSelectedScreenRadius * 6),
                      viewCenter.X - (mSelectedScreenRadius * 2),
                      viewCenter.Y - (mSelectedScreenRadius * 2),
                      viewCenter.Y + (mSelectedScreenRadius * 2));
            BalanceRegion(mBottomLeftRegion,
                      targetCount,
                      viewCenter.X - (mSelectedScreenRadius * 6),
                      viewCenter.X - (mSelectedScreenRadius * 2),
                      viewCenter.Y + (mSelectedScreenRadius * 2),
                      viewCenter.Y + (mSelectedScreenRadius * 6));

            BalanceRegion(mTopRightRegion,
                      targetCount,
                      viewCenter.X + (mSelectedScreenRadius * 2),
                      viewCenter.X + (mSelectedScreenRadius * 6),
                      viewCenter.Y - (mSelectedScreenRadius * 6),
                      viewCenter.Y - (mSelectedScreenRadius * 2));
            BalanceRegion(mRightRegion,
                      targetCount,
                      viewCenter.X + (mSelectedScreenRadius * 2),
                      viewCenter.X + (mSelectedScreenRadius * 6),
                      viewCenter.Y - (mSelectedScreenRadius * 2),
                      viewCenter.Y + (mSelectedScreenRadius * 2));
            BalanceRegion(mBottomRightRegion,
                      targetCount,
                      viewCenter.X + (mSelectedScreenRadius * 2),
                      viewCenter.X + (mSelectedScreenRadius * 6),
                      viewCenter.Y + (mSelectedScreenRadius * 2),
                      viewCenter.Y + (mSelectedScreenRadius * 6));

            // Because the centre is filled only once, after the first frame new decals appear only
            // in the outer ring and reach the centre only through camera movement.
            if (!mHasBeenScattered)
            {
                BalanceRegion(mCenterRegion,
                          targetCount,
                          viewCenter.X - (mSelectedScreenRadius * 2),
                          viewCenter.X + (mSelectedScreenRadius * 2),
                          viewCenter.Y - (mSelectedScreenRadius * 2),
                          viewCenter.Y + (mSelectedScreenRadius * 2));
                mHasBeenScattered = true;
            }
        }

        /// <summary>
        /// Moves a region toward targetCount, with a 10% dead band. Surplus decals are switched off
        /// and stacked, and a shortfall is filled by reusing stacked decals at random points inside
        /// the given rectangle.
        /// </summary>
        private void BalanceRegion(List<BaseDecal> region, int targetCount, float left, float right, float top, float bottom)
        {
            int regionCount = region.Count;
            // Truncated to an integer: a target of 16 gives a tolerance of 1, and any target below
            // 10 gives 0.
            int tolerance = (int)(targetCount * .1f);

            if (regionCount > targetCount + tolerance)
            {
                // Trims to exactly targetCount: with a target of 16 (limit 17), a region of 20
                // loses the first 4 decals in its list.
                int newCount = regionCount - targetCount;

                for (int i = 0; i < newCount; ++i)
                {
                    BaseDecal decal = region[i];

                    decal.On = false;

                    mMothballedObjects.Push(decal);
                    // The decal stays in this frame's region list until the lists are cleared on
                    // the next Update.
                    mObjects.Remove(decal);
                }
            }

            if (regionCount < targetCount - tolerance)
            {
                // Fills back to exactly targetCount: with a target of 16 (threshold 15), a region
                // of 14 gains 2.
                int deltaCount = targetCount - regionCount;

                for (int i = 0; i < deltaCount; ++i)
                {
                    // Once the stack is empty the remaining iterations add nothing, and the region
                    // stays short.
                    if (mMothballedObjects.Count > 0)
                    {
                        BaseDecal d = mMothballedObjects.Pop();

                        d.On = true;

                        // A random point from Next_f over the region's left–right and top–bottom
                        // bounds.
                        d.Physics.Position = new Vector2(Utility.Random.Next_f(left, right), Utility.Random.Next_f(top, bottom));
                        mObjects.Add(d);
                    }
                }
            }
        }
    }
}

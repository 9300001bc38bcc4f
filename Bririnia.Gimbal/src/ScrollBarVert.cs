/*
 * Runs a vertical scroll bar with top and bottom step buttons, a track whose empty parts page up
 * or down, and a draggable tick, keeping the scroll position as Progress from 0 at the top to 1 at
 * the bottom. DoInput turns mouse press edges, holds and drags into changes of Progress and raises
 * OnScroll with a ScrollBarEventArgs. Update lays out the parts from the origin that Draw last
 * recorded, eases SmoothProgress toward Progress, places the tick from the eased value and repeats
 * held buttons. Draw paints the parts with press and grey-out states. The layout is thus shared in
 * a cycle: Draw sets the origin, Update derives part positions from it, and DoInput hit-tests
 * against those positions.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal
{
    #region ScrollBarEventArgs

    /// <summary>
    /// Carries the Progress value at the moment OnScroll fires, not the eased display value.
    /// </summary>
    public sealed class ScrollBarEventArgs : EventArgs
    {
        public readonly float Progress;

        public ScrollBarEventArgs(float progress) { Progress = progress; }
    }
    #endregion ScrollBarEventArgs

    public sealed class ScrollBarVert : IGUIControl
    {
        #region member variables

        /// <summary>
        /// Changed by steps, pages and drags, and clamped to [0, 1] by CapBounds except when set
        /// directly through the Progress property.
        /// </summary>
        private float mProgress;
        private float mDrawProgress; // tweening value that slides to mProgress.
        private bool mReadyForInput;

        private Vector2 mPosition;
        private int mHeight;
        /// <summary>
        /// Number of discrete positions along the track. One step moves Progress by 1/(mNumSteps -
        /// 1).
        /// </summary>
        private int mNumSteps;
        private int mStepsPerPage;
        /// <summary>
        /// When true, Progress is rounded to the nearest step during and after drags, and whenever
        /// all input is released.
        /// </summary>
        private bool mSnap;

        private Texture2D mTopTexture;
        private Texture2D mTopDownTexture;
        private Texture2D mBottomTexture;
        private Texture2D mBottomDownTexture;
        private Texture2D mMiddleTexture;
        private Texture2D mTickTexture;

        private bool mTopDown;
        private bool mBottomDown;
        private bool mTickDown;
        private bool mPageUpDown;
        private bool mPageDownDown;
        /// <summary>
        /// Distance from the tick's top edge to the cursor at grab time, kept so the tick does not
        /// jump to put its top under the cursor.
        /// </summary>
        private float mGrabOffset;

        /// <summary>
        /// Far off screen until the first Draw, so no part can be hit before the bar has been drawn
        /// once.
        /// </summary>
        private Vector2 mOrigin = new Vector2(-5000, -5000);
        private Vector2 mTopPos;
        private Vector2 mMiddlePos;
        private Vector2 mTickPos;
        private Vector2 mBottomPos;

        /// <summary>
        /// Track height in pixels between the top and bottom caps.
        /// </summary>
        private float mMiddleSpan;

        // Turbo Mode
        private TimeSpan mLastDownClick;
        private TimeSpan mLastRepeat;
        /// <summary>
        /// A held button starts repeating 0.75 s after its click and then repeats every 0.05 s.
        /// </summary>
        private TimeSpan mTurboDelay = Utility.GetTimeSpanInSeconds(0.75f);
        private TimeSpan mTurboPeriod = Utility.GetTimeSpanInSeconds(0.05f);

        private MouseState mLastMouseState;
        private bool mCaughtDownClick; // indicates whether or not the component has captured the click to be used exclusively by it.

        #endregion member variables

        #region custom constructors
        public ScrollBarVert(Vector2 pos, int height)
        {
            mPosition = Utility.Snap(pos);
            mHeight = height;

            mTopTexture = Utility.LoadTexture("scrollbarvert_top");
            mTopDownTexture = Utility.LoadTexture("scrollbarvert_top_down");
            mBottomTexture = Utility.LoadTexture("scrollbarvert_bottom");
            mBottomDownTexture = Utility.LoadTexture("scrollbarvert_bottom_down");
            mMiddleTexture = Utility.LoadTexture("scrollbarvert_middle");
            mTickTexture = Utility.LoadTexture("scrollbarvert_tick");

            // Worked layout: a height of 200 with 16-pixel caps and a 10-pixel tick gives a span
            // of 168, then 158 steps (one per pixel of tick travel), then 31 steps per page.
            mMiddleSpan = mHeight - mBottomTexture.Height - mTopTexture.Height;
            mNumSteps = (int)mMiddleSpan - mTickTexture.Height;
            // Computed once here; setting NumSteps later leaves StepsPerPage unchanged.
            mStepsPerPage = (NumSteps / 5);
        }
        #endregion custom constructors

        #region custom methods

        public Vector2 Position { get { return mPosition; } }
        public int NumSteps
        {
            get
            {
                return mNumSteps;
            }
            set
            {
                // Negative counts become 0. Any count of 0 or 1 turns off stepping, paging and
                // dragging.
                mNumSteps = Utility.Clamp(value, 0, int.MaxValue);
            }
        }
        public int StepsPerPage
        {
            get
            {
                return mStepsPerPage;
            }
            set
            {
                // Not checked. With a value of 0, paging leaves Progress where it was but still
                // fires OnScroll.
                mStepsPerPage = value;
            }
        }
        public bool Snap { get { return mSnap; } set { mSnap = value; } }

        // Basic IGUIControl commands
        public bool WantsToHogInput { get { return mCaughtDownClick; } }
        public bool Hovering { get { return false; } }
        public bool Hide { get; set; }
        public bool GreyOut { get; set; }

        // Get the percent of movement of the scrollbar from 0-1 for display purposes.
        public float Progress { get { return mProgress; } set { mProgress = value; } }
        public float SmoothProgress { get { return mDrawProgress; } set { mDrawProgress = value; } }

        private event BasicEventCallback mOnScrollEvent;
        public event BasicEventCallback OnScroll { add { mOnScrollEvent += value; } remove { mOnScrollEvent -= value; } }

        #region handle input

        // This method does a complete update to the scrollbar state.  Returns whether or not the input was used.
        public bool DoInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
        {
            // Avoid detecting the same input used to open the page
            if (mReadyForInput && !Hide)
            {
                // While draging the tick, keep updating its position for real time response.
                if (mTickDown)
                {
                    // While dragging, the tick follows the mouse Y minus the grab offset, even
                    // when the cursor leaves the bar, and OnScroll fires on every frame of the
                    // drag.
                    mTickPos = new Vector2(mTickPos.X, mouseState.Y - mGrabOffset);
                    CalculateProgressBasedOnTickPos();
                    FireProgressChanged();
                }

                Vector2 mousePos = new Vector2(mouseState.X, mouseState.Y);

                // Extract the regions of interest
                
                if (Utility.PointIsInRect(mousePos, mTopPos, new Vector2(mTopTexture.Width, mTopTexture.Height)))
                {
                    // Press edge means pressed now and released in the previous accepted call. The
                    // button steps once right away, and further steps come from the repeat in
                    // Update.
                    if (mouseState.LeftButton == ButtonState.Pressed && mLastMouseState.LeftButton == ButtonState.Released)
                    {
                        mTopDown = true;
                        // Recorded as the start of the repeat delay that Update checks.
                        mLastDownClick = Utility.TempGameTime.TotalGameTime;
                        StepUp();
                    }
                    if (mTopDown && (mouseState.LeftButton == ButtonState.Released))
                    {
                        mTopDown = false;
                    }
                }
                else
                {
                    // Moving the mouse off the button ends its hold, which also stops the repeat.
                    mTopDown = false;
                }

                if (Utility.PointIsInRect(mousePos, mBottomPos, new Vector2(mBottomTexture.Width, mBottomTexture.Height)))
                {
                    if (mouseState.LeftButton == ButtonState.Pressed && mLastMouseState.LeftButton == ButtonState.Released)
                    {
                        mBottomDown = true;
                        mLastDownClick = Utility.TempGameTime.TotalGameTime;
                        StepDown();
                    }
                    if (mBottomDown && (mouseState.LeftButton == ButtonState.Released))
                    {
                        mBottomDown = false;
                    }
                }
                else
                {
                    mBottomDown = false;
                }

                // Clicking and dragging the tick is only enabled when there is more than one step.

                if (mNumSteps > 1)
                {
                    // The tick's hit box uses the tick position from the last Update.
                    if (Utility.PointIsInRect(mousePos, mTickPos, new Vector2(mTickTexture.Width, mTickTexture.Height)))
                    {
                        if (mouseState.LeftButton == ButtonState.Pressed && mLastMouseState.LeftButton == ButtonState.Released)
                        {
                            mTickDown = true;
                            // Example: pressing 4 pixels below the tick's top gives an offset of
                            // 4, so the tick stays 4 pixels above the cursor while dragged.
                            mGrabOffset = mousePos.Y - mTickPos.Y;
                        }
                        if (mTickDown && (mouseState.LeftButton == ButtonState.Released))
                        {
                            // Releasing over the tick ends the drag here. A release elsewhere is
                            // handled by the all-released check below.
                            mTickDown = false;
                            if (mSnap)
                            {
                                SnapToStep();
                            }
                            FireProgressChanged();
                        }
                    }
                    else if (!mTickDown)
                    {
                        mTickDown = false;
                    }

                    // Page Up     
                    if (Utility.PointIsInRect(mousePos, mMiddlePos, new Vector2(mBottomTexture.Width, mTickPos.Y - mMiddlePos.Y)))
                    {
                        // The page-up area runs from the track top to the tick's top, and the
                        // page-down area from the tick's bottom to the bottom cap. Both areas use
                        // the bottom cap's width.
                        if (mouseState.LeftButton == ButtonState.Pressed && mLastMouseState.LeftButton == ButtonState.Released)
                        {
                            mPageUpDown = true;

                            mLastDownClick = Utility.TempGameTime.TotalGameTime;
                            PageUp();
                        }
                        if (mPageUpDown && (mouseState.LeftButton == ButtonState.Released))
                        {
                            mPageUpDown = false;
                        }
                    }
                    else
                    {
                        mPageUpDown = false;
                    }

                    // Page Down
                    if (Utility.PointIsInRect(mousePos, mTickPos + new Vector2(0, mTickTexture.Height), new Vector2(mBottomTexture.Width, mBottomPos.Y - (mTickPos.Y + mTickTexture.Height))))
                    {
                        if (mouseState.LeftButton == ButtonState.Pressed && mLastMouseState.LeftButton == ButtonState.Released)
                        {
                            mPageDownDown = true;

                            mLastDownClick = Utility.TempGameTime.TotalGameTime;
                            PageDown();
                        }
                        if (mPageDownDown && (mouseState.LeftButton == ButtonState.Released))
                        {
                            mPageDownDown = false;
                        }
                    }
                    else
                    {
                        mPageDownDown = false;
                    }
                }


                // Stored only when input is accepted, so every press-edge check compares against
                // the last accepted call.
                mLastMouseState = mouseState;
                if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState))
                {
                    mTopDown = false;
                    mBottomDown = false;
                    mTickDown = false;
                    mPageUpDown = false;
                    mPageDownDown = false;

                    // If the position buttons detect something down, the user may be in the middle of a tick drag.  Otherwise,
                    // if we see no down traffic whatsoever, snap to closest step.
                    if (mSnap)
                    {
                        SnapToStep();
                    }
                }


                // Only holds on the step buttons or the tick claim input. Holding in a page area
                // leaves lower-priority controls free to see it.
                mCaughtDownClick = mTopDown || mBottomDown || mTickDown;
                return mCaughtDownClick;
            }
            else if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState))
            {
                // Input is accepted only from the call after the first frame with nothing held
                // down. Nothing here sets this flag back to false.
                mReadyForInput = true;
            }
            return false;
        }

        public void StepUp()
        {
            if (mNumSteps > 1)
            {
                // With 158 steps, one step is 1/157 of the range. CapBounds then clamps Progress
                // to [0, 1], and OnScroll fires even when clamping left the value unchanged.
                mProgress -= 1.0f / (mNumSteps - 1);
                CapBounds();
                FireProgressChanged();
            }
        }

        public void StepDown()
        {
            if (mNumSteps > 1)
            {
                mProgress += 1.0f / (mNumSteps - 1);
                CapBounds();
                FireProgressChanged();
            }
        }

        public void PageUp()
        {
            if (mNumSteps > 1)
            {
                // A page is mStepsPerPage steps: with 158 steps and 31 per page, Progress moves
                // 31/157, about 0.197.
                mProgress -= 1.0f / (mNumSteps - 1) * mStepsPerPage;
                CapBounds();
                FireProgressChanged();
            }
        }

        public void PageDown()
        {
            if (mNumSteps > 1)
            {
                mProgress += 1.0f / (mNumSteps - 1) * mStepsPerPage;
                CapBounds();
                FireProgressChanged();
            }
        }

        private void FireProgressChanged()
        {
            if (mOnScrollEvent != null)
            {
                mOnScrollEvent(this, new ScrollBarEventArgs(mProgress));
            }
        }

        #endregion handle input
        #region update

        // Performs updates to data members
        public void Update(GameTime gameTime) 
        {
            // Positions come from mOrigin, which Draw sets. The bottom cap is placed mHeight minus
            // the top cap's height below the origin.
            mTopPos      = mOrigin;
            mMiddlePos   = mOrigin + new Vector2(0, mTopTexture.Height);
            mBottomPos   = mOrigin + new Vector2(0, mHeight - mTopTexture.Height);

            // Recomputed every frame with the same formula the constructor uses.
            mMiddleSpan = mHeight - mBottomTexture.Height - mTopTexture.Height;

            // Update scrollbar animation position.
            mDrawProgress += (mProgress - mDrawProgress) / (0.1f / (float)gameTime.ElapsedGameTime.TotalSeconds);
            // While we are knee deep in dragging this thing, unbind dProgress from progress.
            if (mTickDown)
            {
                mDrawProgress = mProgress;
            }

            // The tick is placed from the eased value. The easing line above moves mDrawProgress
            // by the gap times elapsed seconds divided by 0.1. At 60 frames per second that is one
            // sixth of the gap per frame, a frame of 0.1 s closes the gap in one step, and a frame
            // of zero length does not move it.
            float stepSize = mMiddleSpan - mTickTexture.Height;
            mTickPos = mMiddlePos + new Vector2(0, stepSize * mDrawProgress);

            #region turbo mode updates
            // Turbo Mode updates
            TimeSpan currentTimeSpan = gameTime.TotalGameTime;
            // Both the delay since the last click and the period since the last repeat must have
            // passed. Each held part then repeats once per period, and a new click restarts the
            // delay.
            if (currentTimeSpan > mLastDownClick + mTurboDelay && currentTimeSpan > mLastRepeat + mTurboPeriod)
            {
                if (mTopDown)
                {
                    mLastRepeat = currentTimeSpan;
                    StepUp();
                }
                if (mBottomDown)
                {
                    mLastRepeat = currentTimeSpan;
                    StepDown();
                }
                if (mPageUpDown)
                {
                    mLastRepeat = currentTimeSpan;
                    PageUp();
                }
                if (mPageDownDown)
                {
                    mLastRepeat = currentTimeSpan;
                    PageDown();
                }
            }
            #endregion turbo mode
        }
        #endregion update
        private void CapBounds()
        {
            // Keeps the tick between the track top and the point where its bottom meets the bottom
            // cap.
            if (mTickPos.Y < mMiddlePos.Y)
            {
                mTickPos = new Vector2(mTickPos.X, mMiddlePos.Y);
            }
            if (mTickPos.Y > mBottomPos.Y - mTickTexture.Height)
            {
                mTickPos = new Vector2(mTickPos.X, mBottomPos.Y - mTickTexture.Height);
            }
            mProgress = MathHelper.Clamp(mProgress, 0, 1);
        }

        // Based on the accurate position of the tick bar, calculate the progress, and snap to a step if needed.
        private void CalculateProgressBasedOnTickPos()
        {
            // Clamps the dragged tick first, so dragging past either end gives exactly 0 or 1.
            CapBounds();

            float totalSpan = mMiddleSpan - mTickTexture.Height;
            // Example: with 158 pixels of travel and the tick 79 pixels below the track top,
            // Progress is 0.5.
            mProgress = (mTickPos.Y - mMiddlePos.Y) / totalSpan;
            if (mSnap)
            {
                SnapToStep();
            }
        }

        private void SnapToStep()
        {
            if (mNumSteps > 1)
            {
                float nSub1 = mNumSteps - 1;
                // With 5 steps, 0.3 becomes round(1.2) / 4 = 0.25. Math.Round sends exact halves
                // to the even number, so 0.375 (1.5) and 0.625 (2.5) both give 0.5.
                mProgress = (float)Math.Round(mProgress * nSub1) / nSub1;
            }
        }

        #region drawing

        // Do a final draw of the scrollbar
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 upperLeftCorner)
        {
            // Recorded before the Hide check, so the layout keeps tracking the parent while the
            // bar is hidden.
            mOrigin = upperLeftCorner + mPosition;
            if (Hide)
            {
                return;
            }
            Color drawColor = Color.White;
            if (GreyOut)
            {
                // Greyed-out bars are tinted dark, and their tick is not drawn.
                drawColor = new Color(110,110,110);
            }
            // Draw Top
            if (mTopDown)
            {
                spriteBatch.Draw(mTopDownTexture, mTopPos, drawColor);
            }
            else
            {
                spriteBatch.Draw(mTopTexture, mTopPos, drawColor);
            }

            // Draw Middle
            spriteBatch.Draw(mMiddleTexture, new Rectangle((int)mMiddlePos.X, (int)mMiddlePos.Y, mMiddleTexture.Width, (int)mMiddleSpan), drawColor);
            
            // Draw possible page up/down animations
            if (mPageUpDown)
            {
                // While a page area is held, its part of the track is drawn a second time as press
                // feedback.
                spriteBatch.Draw(mMiddleTexture, new Rectangle((int)mMiddlePos.X, (int)mMiddlePos.Y, mMiddleTexture.Width, (int)(mTickPos.Y-mMiddlePos.Y)), drawColor);
            }
            if (mPageDownDown)
            {
                // The page-down overlay covers the track from the tick's bottom down to the bottom
                // cap.
                spriteBatch.Draw(mMiddleTexture, new Rectangle((int)mTickPos.X, (int)mTickPos.Y + mTickTexture.Height, mMiddleTexture.Width, (int)(mBottomPos.Y - (mTickPos.Y+mTickTexture.Height))), drawColor);
            }

            // Draw Tick (unless we only have 1 step)
            if (!GreyOut && NumSteps > 1)
            {
                // The tick is drawn at its position passed through Utility.Snap. While the tick is
                // held, it is drawn a second time at the same spot.
                spriteBatch.Draw(mTickTexture, Utility.Snap(mTickPos), drawColor);
                if (mTickDown)
                {
                    spriteBatch.Draw(mTickTexture, Utility.Snap(mTickPos), drawColor);    
                }
            }

            // Draw Bottom
            if (mBottomDown)
            {
                spriteBatch.Draw(mBottomDownTexture, mBottomPos, drawColor);
            }
            else
            {
                spriteBatch.Draw(mBottomTexture, mBottomPos, drawColor); 
            }
        }
        #endregion drawing
        #endregion custom methods
    }
}

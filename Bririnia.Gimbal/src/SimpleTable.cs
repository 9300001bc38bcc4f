/*
 * Shows a bordered, single-column list of strings under a heading, with a row window that scrolls
 * through a vertical scroll bar and a selection moved by mouse click, wheel, or the Up, Down,
 * PageUp and PageDown keys. DoInput changes mSelectedIndex and steps the scroll bar. Update then
 * flushes the data list, clamps the index and recomputes mWindowStart and mWindowEnd from the
 * scroll bar's progress. Draw renders only the rows in that window and sets mOrigin, which
 * DoInput's click test measures against.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// A GUI matrix of text with row labels and column headings.
    /// </summary>
    public sealed class SimpleTable : IGUIControl
    {
        private bool mReadyForInput;
        private Vector2 mOrigin;
        private Vector2 mPosition;
        private Vector2 mDimensions;
        /// <summary>
        /// Every row is 30 pixels tall; the constructor rounds the requested height to a whole
        /// number of rows.
        /// </summary>
        private float mEntryHeight = 30;
        private SpriteFont mFont;
        private Color mFontColor;
        private MouseState mLastMouseState;
        private Texture2D mWhiteTexture;
        private StretchyBox mOuterBorder;
        private float mColumn1Pos;
        private float mColumn1Width;
        private ScrollBarVert mScrollBar;
        /// <summary>
        /// mWindowRange is how many rows fit; mWindowStart is the first visible list index and
        /// mWindowEnd one past the last, both recomputed by Update, with the end clamped to the
        /// list count.
        /// </summary>
        private int mWindowRange;
        private int mWindowStart;
        private int mWindowEnd;
        /// <summary>
        /// A list index, not a screen row, and it counts as a selection only while mSelected is
        /// true.
        /// </summary>
        private int mSelectedIndex;
        private bool mSelected;
        /// <summary>
        /// Set by a click inside the table and cleared only when a later DoInput finds the cursor
        /// outside it, so WantsToHogInput stays true while the mouse rests over the table after a
        /// click.
        /// </summary>
        private bool mCaughtDownClick;
        /// <summary>
        /// A held navigation key acts at once, then repeats after 0.5 seconds, at most once every
        /// 0.05 seconds.
        /// </summary>
        private TimeSpan mKeyRepeatDelay = Utility.GetTimeSpanInSeconds(0.05f);
        private TimeSpan mKeyRepeatStartDelay = Utility.GetTimeSpanInSeconds(0.5f);
        /// <summary>
        /// True while any of the four navigation keys is held; the two time stamps below mark the
        /// first press and the latest step.
        /// </summary>
        private bool mCaughtDownKey;
        private TimeSpan mKeyRepeatTimeStamp;
        private TimeSpan mKeyRepeatStartTimeStamp;
        /// <summary>
        /// The strings shown; Update flushes this SafeList each frame before reading its count.
        /// </summary>
        private SafeList<string> mList;

        /// <summary>
        /// Event triggered when some other control wishes to hog input.
        /// </summary>
        private event BasicEventCallback mOnHaltInputEvent;

        public SimpleTable(Vector2 pos, Vector2 dims)
        {
            mPosition = Utility.Snap(pos);
            mDimensions = dims;
            mFontColor = new Color(235,229,71);
            mFont = Utility.LoadFont("colinsfont");
            mWhiteTexture = Utility.LoadTexture("white");
            mOuterBorder = new StretchyBox("white_box");
            mOuterBorder.LoadContent();
            mList = new SafeList<string>();
            // E.g. a requested height of 200 gives 200 / 30 = 6.67, rounded to 7 rows, and the box
            // height becomes 210.
            mWindowRange = (int)Math.Round(mDimensions.Y / mEntryHeight);
            float targetHeight = mWindowRange * mEntryHeight;
            mDimensions = new Vector2(mDimensions.X, targetHeight);
            mWindowStart = 0;
            mWindowEnd = mWindowStart + mWindowRange;
            // The scroll bar sits 7 pixels right of the box and 3 pixels above it, 6 pixels
            // taller, placed from the pos argument.
            mScrollBar = new ScrollBarVert(pos+new Vector2(mDimensions.X+7,-3), (int)mDimensions.Y+6);
            mColumn1Pos = 0;
            mColumn1Width = mDimensions.X;
            Heading = "";
        }

        public string Heading
        {
            get;
            set;
        }

        public SafeList<string> Data
        {
            get
            {
                return mList;
            }
        }

        public Vector2 Position
        {
            get { return mPosition; }
        }

        public event BasicEventCallback OnHaltInput
        {
            add
            {
                mOnHaltInputEvent += value;
            }
            remove
            {
                mOnHaltInputEvent -= value;
            }
        }

        public bool WantsToHogInput
        {
            get
            {
                return mCaughtDownClick;
            }
        }

        public bool Hovering
        {
            get
            {
                return false;
            }
        }

        public bool Hide
        {
            get;
            set;
        }

        public bool GreyOut
        {
            get;
            set;
        }

        /// <summary>
        /// If the user is interacting with this control, or if this control wants to
        /// force some other user interface elements (usually a text box) to deselect,
        /// this method returns true. 
        /// </summary>
        public bool DoInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
        {
            if (mReadyForInput && !Hide)
            {
                // The scroll bar handles its own input first; the keys and wheel below only step
                // it, and Update turns its progress into the row window.
                mScrollBar.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);
                if (keyboardState.IsKeyDown(Keys.Down))
                {
                    // A key acts if it was not held on the previous frame, or once both the step
                    // gap and the start delay have passed. E.g. holding Down from time 0 steps at
                    // once, again just after 0.5 s, then about every 0.05 s.
                    if (!mCaughtDownKey ||
                        (gameTime.TotalGameTime > mKeyRepeatTimeStamp+mKeyRepeatDelay && gameTime.TotalGameTime > mKeyRepeatStartTimeStamp+mKeyRepeatStartDelay))
                    {
                        mKeyRepeatTimeStamp = gameTime.TotalGameTime;
                        if (!mCaughtDownKey)
                        {
                            // The start stamp is set only on the first frame of a hold, so the
                            // start delay counts from the initial press.
                            mKeyRepeatStartTimeStamp = gameTime.TotalGameTime;
                        }
                        // With nothing selected, the first press selects index 0 instead of
                        // moving, and selects nothing if the list is empty.
                        if (!mSelected)
                        {
                            mSelectedIndex = 0;
                            mSelected = mList.Count > 0;
                        }
                        else if (mSelectedIndex < mList.Count - 1)
                        {
                            mSelectedIndex++;
                            // Scrolls once when the selection gets within two rows of the window's
                            // bottom; e.g. with mWindowEnd 7, moving to index 5 (above 7 - 3)
                            // steps the scroll bar down.
                            if (mSelectedIndex > mWindowEnd - 3)
                            {
                                mScrollBar.StepDown();
                            }
                        }
                        mCaughtDownKey = true;
                    }
                }
                else
                    if (keyboardState.IsKeyDown(Keys.Up))
                    {
                        if (!mCaughtDownKey ||
                        (gameTime.TotalGameTime > mKeyRepeatTimeStamp + mKeyRepeatDelay && gameTime.TotalGameTime > mKeyRepeatStartTimeStamp + mKeyRepeatStartDelay))
                        {
                            mKeyRepeatTimeStamp = gameTime.TotalGameTime;
                            if (!mCaughtDownKey)
                            {
                                mKeyRepeatStartTimeStamp = gameTime.TotalGameTime;
                            }
                            if (!mSelected)
                            {
                                mSelectedIndex = 0;
                                mSelected = mList.Count > 0;
                            }
                            else if (mSelectedIndex > 0)
                            {
                                mSelectedIndex--;
                                // Mirrors the Down case: scrolls up once when the selection drops
                                // below mWindowStart + 2, into the top two rows.
                                if (mSelectedIndex < mWindowStart+2)
                                {
                                    mScrollBar.StepUp();
                                }
                            }
                            mCaughtDownKey = true;
                        }
                }
                else if (keyboardState.IsKeyDown(Keys.PageDown))
                {
                    if (!mCaughtDownKey ||
                        (gameTime.TotalGameTime > mKeyRepeatTimeStamp + mKeyRepeatDelay && gameTime.TotalGameTime > mKeyRepeatStartTimeStamp + mKeyRepeatStartDelay))
                        {
                            mKeyRepeatTimeStamp = gameTime.TotalGameTime;
                        if (!mCaughtDownKey)
                        {
                            mKeyRepeatStartTimeStamp = gameTime.TotalGameTime;
                        }
                        if (!mSelected)
                        {
                            mSelectedIndex = 0;
                            mSelected = mList.Count > 0;
                        }
                        else if (mSelectedIndex < mList.Count - 1)
                        {
                            // Moves one row more than a page, clamped to the last entry, and pages
                            // the scroll bar a row at a time while the selection is near the bottom edge.
                            for (int i = 0; i <= mWindowRange; i++)
                            {
                                mSelectedIndex++;
                                mSelectedIndex = Utility.Clamp(mSelectedIndex, 0, mList.Count - 1);
                                if (mSelectedIndex > mWindowEnd - 3)
                                {
                                    mScrollBar.StepDown();
                                }
                            }
                        }
                        mCaughtDownKey = true;
                    }
                }
                else if (keyboardState.IsKeyDown(Keys.PageUp))
                {
                    if (!mCaughtDownKey ||
                        (gameTime.TotalGameTime > mKeyRepeatTimeStamp + mKeyRepeatDelay && gameTime.TotalGameTime > mKeyRepeatStartTimeStamp + mKeyRepeatStartDelay))
                        {
                            mKeyRepeatTimeStamp = gameTime.TotalGameTime;
                        if (!mCaughtDownKey)
                        {
                            mKeyRepeatStartTimeStamp = gameTime.TotalGameTime;
                        }
                        if (!mSelected)
                        {
                            mSelectedIndex = 0;
                            mSelected = mList.Count > 0;
                        }
                        else if (mSelectedIndex > 0)
                        {
                            // Runs mWindowRange + 1 steps like PageDown, held at index 0 by the
                            // clamp, and may step the scroll bar up on each pass.
                            for (int i = 0; i <= mWindowRange; i++)
                            {
                                mSelectedIndex--;
                                mSelectedIndex = Utility.Clamp(mSelectedIndex, 0, mList.Count);
                                if (mSelectedIndex < mWindowStart + 2)
                                {
                                    mScrollBar.StepUp();
                                }
                            }
                        }
                        mCaughtDownKey = true;
                    }
                }
                else
                {
                    // With none of the four keys held the repeat resets, so the next press acts
                    // immediately.
                    mCaughtDownKey = false;
                }

                // This local holds the cursor and hides the mPosition field for the rest of the
                // block.
                Vector2 mPosition = new Vector2(mouseState.X, mouseState.Y);
                if (mouseState.ScrollWheelValue > mLastMouseState.ScrollWheelValue)
                {
                    // ScrollWheelValue is cumulative, so the change since the last frame is used,
                    // at one step per 120 units. E.g. a change of 240 gives two steps, while 60
                    // gives none and is not carried over, because mLastMouseState is replaced at
                    // the end.
                    int numStepsUp = (mouseState.ScrollWheelValue-mLastMouseState.ScrollWheelValue) / 120;
                    for (int i = 0; i < numStepsUp; i++)
                    {
                        mScrollBar.StepUp();
                    }                    
                }
                else
                    if (mouseState.ScrollWheelValue < mLastMouseState.ScrollWheelValue)
                    {
                        int numStepsUp = (mLastMouseState.ScrollWheelValue - mouseState.ScrollWheelValue) / 120;
                        for (int i = 0; i < numStepsUp; i++)
                        {
                            mScrollBar.StepDown();
                        }                        
                    }
                // The hit-test uses mOrigin from the last Draw and mDimensions with the rounded
                // height.
                if (Utility.PointIsInRect(mPosition, mOrigin, mDimensions))
                {
                    if (mouseState.LeftButton == ButtonState.Pressed && mLastMouseState.LeftButton == ButtonState.Released)
                    {
                        mCaughtDownClick = true;
                        float mouseRelativeY = mouseState.Y - mOrigin.Y;
                        // The row under the cursor is its offset below the top divided by the row
                        // height, plus mWindowStart; e.g. 75 pixels down with mWindowStart 4 gives
                        // 75 / 30, truncated to 2, so index 6.
                        mSelectedIndex = (int)(mouseRelativeY / mEntryHeight) + mWindowStart;
                        // A click past mWindowEnd or on an empty list clears the selection, though
                        // mSelectedIndex keeps the computed value.
                        if (mSelectedIndex >= mWindowStart && mSelectedIndex < mWindowEnd && mList.Count>0)
                        {
                            mSelected = true;
                        }
                        else
                        {
                            mSelected = false;
                        }
                    }
                }
                else
                {
                    mCaughtDownClick = false;
                }
                mLastMouseState = mouseState;
                return mCaughtDownClick;
            }
            else
            {
                // The mouse state stays current while waiting, so the first ready frame sees no
                // stale button or wheel change.
                mLastMouseState = mouseState;
                if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState))
                {
                    mReadyForInput = true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the string the user selected, or null if none selected.
        /// </summary>
        public string CurrentSelection
        {
            get
            {
                // Depends on mSelectedIndex being in range; Update clamps it to the last index
                // each frame, after the data may have shrunk.
                if (mSelected)
                {
                    return mList[mSelectedIndex];
                }
                return null;
            }
        }

        public void Update(GameTime gameTime)
        {
            // Flush runs first so the count and indexes below come from the list as Flush leaves
            // it.
            mList.Flush();

            // Clamp all indexes
            mSelectedIndex = Utility.Clamp(mSelectedIndex, 0, mList.Count-1);

            mScrollBar.Update(gameTime);
            // There is one scroll step per possible window start; e.g. 20 items and 7 rows give 14
            // steps and StepsPerPage max(14 / 4, 3) = 3. With no more items than rows, NumSteps is
            // 1 or less and Draw hides the scroll bar.
            mScrollBar.NumSteps = mList.Count - mWindowRange+1;
            mScrollBar.StepsPerPage = Utility.Clamp(mScrollBar.NumSteps / 4, 3, int.MaxValue);
            // Subtracting 0.001 keeps full progress on the last page. With 14 steps, progress 1.0
            // gives (int)13.986 = 13, so indexes 13 to 19 show; progress 0 gives (int)(-0.014) = 0
            // because the cast truncates toward zero.
            mWindowStart = (int)((mScrollBar.SmoothProgress - 0.001f) * mScrollBar.NumSteps);
            mWindowEnd = mWindowStart + mWindowRange;
            // The clamp shortens the window when fewer items remain than rows, so Draw stays
            // inside the list.
            mWindowEnd = Utility.Clamp(mWindowEnd, 0, mList.Count);
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 upperLeftCorner)
        {
            // mOrigin is updated before the Hide check so DoInput's hit-test keeps the latest
            // layout.
            mOrigin = upperLeftCorner + mPosition;
            if (Hide) return;

            if (mScrollBar.NumSteps > 1)
            {
                mScrollBar.Draw(gameTime, spriteBatch, upperLeftCorner);
            }
            Vector2 mOutlineOffset = new Vector2(0, 0);
            mOuterBorder.Draw(spriteBatch, mOrigin + mOutlineOffset, mDimensions);

            // The heading is drawn 30 pixels above the box, outside the border.
            Vector2 headerTextOffset = new Vector2(4, -30);
            spriteBatch.DrawString(Utility.ColinsFont, Heading, mOrigin + headerTextOffset + new Vector2(mColumn1Pos, 0), Color.White);
            
            float yPos = 4;
            // Stripe parity follows the list index, so each item keeps its shade while scrolling:
            // even indexes get the light band, odd ones the dark band.
            bool altColor = mWindowStart % 2 == 0;
            // An empty list shows only the border and heading.
            if (mList.Count == 0) return;
            for (int i = mWindowStart; i < mWindowEnd; i++)
            {
                string label = mList[i];
                // The selected row gets a brighter translucent band in place of its stripe;
                // stripes appear only when the list holds more than one item.
                if (mSelected && i == mSelectedIndex)
                {
                    spriteBatch.Draw(mWhiteTexture, new Rectangle((int)(mOrigin.X + mColumn1Pos), (int)(mOrigin.Y + yPos) - 4, (int)mDimensions.X, (int)mEntryHeight), new Color(200, 200, 200, 120));
                }
                else
                {
                    if (altColor)
                    {
                        if (mList.Count > 1)
                        {
                            spriteBatch.Draw(mWhiteTexture, new Rectangle((int)(mOrigin.X + mColumn1Pos), (int)(mOrigin.Y + yPos) - 4, (int)mDimensions.X, (int)mEntryHeight), new Color(150, 150, 150, 30));
                        }
                    }
                    else
                    {
                        if (mList.Count > 1)
                        {
                            spriteBatch.Draw(mWhiteTexture, new Rectangle((int)(mOrigin.X + mColumn1Pos), (int)(mOrigin.Y + yPos) - 4, (int)mDimensions.X, (int)mEntryHeight), new Color(0, 0, 0, 60));
                        }
                    }
                }
                altColor = !altColor;

                float margin = 20;
                Color fontColorToUse = Color.White;
                // Each label goes through a TextBoxSlidingWindow limited to the column width minus
                // a 20-pixel margin; the bands above start 4 pixels higher than the text.
                ITextRenderer textBox = new TextBoxSlidingWindow(Utility.ColinsFont, fontColorToUse, mColumn1Width - margin);
                textBox.Draw(spriteBatch, label, mOrigin + new Vector2(mColumn1Pos + 4, yPos), 0, "");
                yPos += mEntryHeight;
            }
        }
    }
}

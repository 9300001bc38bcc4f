/*
 * A horizontal picker that cycles through labelled entries, drawn as a left cap, a stretched
 * middle showing the current label, and a right cap. DoInput turns mouse presses on these three
 * regions into StepLeft or StepRight and records which region is held. Update rebuilds the hit
 * regions from the origin that Draw last set, and repeats steps while a region stays held. Each
 * step fires OnChange and then the new entry's own OnSelected hook. Entries can be added, removed
 * or selected directly, and adding or removing can widen the control to fit the longest label.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal
{
    public sealed class Selector : IGUIControl
    {
        private bool mReadyForInput = false;
        /// <summary>
        /// Starts far off screen, so no hit region can match the mouse until Draw sets the real
        /// origin and Update rebuilds the regions.
        /// </summary>
        private Vector2 mOrigin = new Vector2(-5000, -5000);
        /// <summary>
        /// Relative to the container; Draw adds the container's corner to this to get mOrigin.
        /// </summary>
        private Vector2 mPosition; // in a screen
        
        private int mWidth;
        private List<SelectionEntry> mEntries;
        private int mCurrentSelectionIndex;
        private Texture2D mLeftTexture;
        private Texture2D mRightTexture;
        private Texture2D mMiddleTexture;

        private bool mLeftDown;
        private bool mMiddleDown;
        private bool mRightDown;

        private Vector2 mLeftPos;
        private Vector2 mMiddlePos;
        private Vector2 mRightPos;
        /// <summary>
        /// Width of the stretched middle piece: a width of 200 with caps 16 pixels wide each gives
        /// 168.
        /// </summary>
        private float mMiddleSpan;

        private TimeSpan mLastDownClick;
        /// <summary>
        /// Holding a region steps once on the press; after this 0.5 second delay it repeats every
        /// 0.14 seconds, which gives about four extra steps by the one-second mark.
        /// </summary>
        private TimeSpan mTurboDelay = Utility.GetTimeSpanInSeconds(0.5f);
        private TimeSpan mLastRepeat;
        private TimeSpan mTurboPeriod = Utility.GetTimeSpanInSeconds(0.14f);

        private MouseState mLastMouseState;
        /// <summary>
        /// True while any region is held; exposed as WantsToHogInput.
        /// </summary>
        private bool mCaughtDownClick = false;

        private event BasicEventCallback mOnChangeEvent;



        // Construciton
        public Selector(Vector2 pos, int width)
        {
            mPosition = Utility.Snap(pos);
            mWidth = width;
            mEntries = new List<SelectionEntry>();

            mLeftTexture = Utility.LoadTexture("selector_left");
            mRightTexture = Utility.LoadTexture("selector_right");
            mMiddleTexture = Utility.LoadTexture("selector_middle");

            mMiddleSpan = mWidth - mRightTexture.Width - mLeftTexture.Width;
        }

        #region Props

        public Vector2 Position { get { return mPosition; } }

        public bool WantsToHogInput { get { return mCaughtDownClick; } }

        public bool Hovering { get { return false; } }

        public bool Hide { get; set; }

        public bool GreyOut { get; set; }

        #endregion

        #region Events

        public event BasicEventCallback OnChange
        {
            add
            {
                mOnChangeEvent += value;
            }
            remove
            {
                mOnChangeEvent -= value;
            }
        }
        #endregion

        #region IGUIControl Members

        public bool DoInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
        {
            // Input is ignored until nothing is held, so a press carried over from before the
            // control was ready cannot step it.
            if (mReadyForInput && !Hide)
            {

                #region Mouse Input
                Vector2 m = new Vector2(mouseState.X, mouseState.Y);
                // Widens the hit box of the left cap 10 pixels into the middle; the middle's box
                // starts 10 pixels later and is 10 pixels narrower, so the two never overlap.
                float leftHitOverlap = 10f;

                // left button clicks
                if (Utility.PointIsInRect(m, mLeftPos, new Vector2(mLeftTexture.Width + leftHitOverlap, mLeftTexture.Height)) == true)
                {
                    // A step happens only on the frame a button goes from released to pressed,
                    // judged against mLastMouseState; a right click on the left cap steps the
                    // other way.
                    if (mouseState.LeftButton == ButtonState.Pressed &&
                            mLastMouseState.LeftButton == ButtonState.Released)
                    {
                        mLeftDown = true;
                        // The press time comes from Utility.TempGameTime and starts the turbo
                        // delay that Update checks.
                        mLastDownClick = Utility.TempGameTime.TotalGameTime;
                        StepLeft();
                    }
                    else if (mouseState.RightButton == ButtonState.Pressed &&
                            mLastMouseState.RightButton == ButtonState.Released)
                    {
                        mLeftDown = true;
                        mLastDownClick = Utility.TempGameTime.TotalGameTime;
                        StepRight();
                    }

                }
                else
                {
                    // Moving off a region releases it, which stops any repeat.
                    mLeftDown = false;
                }

                // right button clicks
                if (Utility.PointIsInRect(m, mRightPos,
                        new Vector2(mRightTexture.Width, mRightTexture.Height)) == true)
                {
                    if (mouseState.LeftButton == ButtonState.Pressed &&
                            mLastMouseState.LeftButton == ButtonState.Released)
                    {
                        mRightDown = true;
                        mLastDownClick = Utility.TempGameTime.TotalGameTime;
                        StepRight();
                    }
                    else if (mouseState.RightButton == ButtonState.Pressed &&
                            mLastMouseState.RightButton == ButtonState.Released)
                    {
                        mRightDown = true;
                        mLastDownClick = Utility.TempGameTime.TotalGameTime;
                        StepLeft();
                    }
                }
                else
                {
                    mRightDown = false;
                }

                // A left click on the middle moves forward like the right cap does, and a right
                // click moves back.
                if (Utility.PointIsInRect(m, mMiddlePos + new Vector2(leftHitOverlap, 0),
                        new Vector2(mMiddleSpan - leftHitOverlap, mLeftTexture.Height)) == true)
                {
                    if (mouseState.LeftButton == ButtonState.Pressed &&
                            mLastMouseState.LeftButton == ButtonState.Released)
                    {
                        mMiddleDown = true;
                        mLastDownClick = Utility.TempGameTime.TotalGameTime;
                        StepRight();
                    }
                    else if (mouseState.RightButton == ButtonState.Pressed &&
                            mLastMouseState.RightButton == ButtonState.Released)
                    {
                        mMiddleDown = true;
                        mLastDownClick = Utility.TempGameTime.TotalGameTime;
                        StepLeft();
                    }
                }
                else
                {
                    mMiddleDown = false;
                }
                // Saved only after all three regions are checked, so each check compares against
                // the same previous state.
                mLastMouseState = mouseState;
                #endregion

                // releasing buttons
                if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState) == true)
                {
                    // Reached only when Utility.IsNoDownKeysAtAll reports nothing held; all three
                    // regions then stop repeating.
                    mLeftDown = false;
                    mRightDown = false;
                    mMiddleDown = false;
                }

                // The return value tells the caller that this control is holding a press.
                mCaughtDownClick = mLeftDown || mRightDown || mMiddleDown;
                return mCaughtDownClick;
            }
            else
            {
                if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState) == true)
                {
                    mReadyForInput = true;
                }
            }

            return false;
        }

        #endregion

        #region Management Methods

        public void AddSelectionEntry(SelectionEntry entry)
        {
            mEntries.Add(entry);
            // Can widen the control when the new label is longer than the middle span.
            RecalcWidth();
        }

        internal void Clear()
        {
            mEntries.Clear();
            // The width stays as it was; RecalcWidth runs only on add and remove.
            mCurrentSelectionIndex = 0;
        }

        public void RemoveSelectionEntry(SelectionEntry entry)
        {
            // Checked before removal, because afterwards the index may point at a different entry.
            bool removingCurrent = CurrentSelection == entry;
            int removedIndex = mEntries.IndexOf(entry);
            mEntries.Remove(entry);
            // Removing the current entry, or leaving the index past the end, resets it to 0;
            // removing an earlier entry shifts it down. With [A, B, C] on C, removing A moves the
            // index from 2 to 1, which is still C. An entry not in the list gives IndexOf -1 and
            // changes nothing unless the index is out of range.
            if (removingCurrent || mCurrentSelectionIndex >= mEntries.Count)
            {
                mCurrentSelectionIndex = 0;
            }
            else if (removedIndex >= 0 && removedIndex < mCurrentSelectionIndex)
            {
                mCurrentSelectionIndex--;
            }
            RecalcWidth();

        }

        internal void Select(int i)
        {
            // Out-of-range indices are ignored. A valid index raises OnChange but not the entry's
            // OnSelected hook or the sound that stepping plays.
            if (i >= 0 && i < mEntries.Count)
            {
                mCurrentSelectionIndex = i;
                if (mOnChangeEvent != null)
                {
                    mOnChangeEvent(this, new SelectorEventArgs(CurrentSelection));
                }
            }
        }

        /// <summary>
        /// try to match the entry with a payload i can find and select it
        /// </summary>
        internal void Select(object entryPayload)
        {
            if (entryPayload == null) { return; }

            // The loop keeps going after a match, so the last matching entry wins. No event fires,
            // and an unmatched payload keeps the current index.
            for (int i = 0; i < mEntries.Count; i++)
            {
                if (entryPayload.Equals(mEntries[i].Payload) == true)
                {
                    mCurrentSelectionIndex = i;
                }
            }
        }

        public List<SelectionEntry> Entries { get { return mEntries; } }

        // the thing itself
        public SelectionEntry CurrentSelection
        {
            get
            {
                // Null for an empty list; otherwise this relies on mCurrentSelectionIndex staying
                // inside the list.
                if (mEntries != null && mEntries.Count > 0)
                {
                    return mEntries[mCurrentSelectionIndex];
                }
                else
                {
                    return null;
                }
            }
        }

        // the index, for my sorting purposes and what not
        public int SelectedIndex
        {
            get
            {
                return mCurrentSelectionIndex;
            }
        }

        #endregion

        #region Helper Things

        /// <summary>
        /// used to expand nicely when new crazy long text wants to be in the middle
        /// </summary>
        private void RecalcWidth()
        {
            float orig = mMiddleSpan;
            // Starting from the current span means the middle only grows: with a span of 168 and a
            // longest label 200 wide, the span becomes 200 and mWidth grows by 32; shorter labels
            // change nothing.
            float biggestEver = mMiddleSpan;

            foreach (SelectionEntry s in mEntries)
            {
                float f = Utility.ColinsFont.MeasureString(s.Label).X;
                if (f > biggestEver)
                {
                    biggestEver = f;
                }
            }
            mMiddleSpan = biggestEver;
            mWidth += (int)(biggestEver - orig);
        }

        public void StepLeft()
        {
            // With zero or one entry there is nothing to step to, so there is no event and no
            // sound.
            if (mEntries != null && mEntries.Count > 1)
            {
                mCurrentSelectionIndex--;

                // From index 0 this yields -1, which goes to Utility.Wrap with bounds 0 and
                // Count-1.
                mCurrentSelectionIndex = Utility.Wrap(mCurrentSelectionIndex, 0, mEntries.Count - 1);

                // The entry's OnSelected hook runs only when OnChange has a subscriber, and only
                // after OnChange has been raised.
                if (mOnChangeEvent != null)
                {
                    mOnChangeEvent(this, new SelectorEventArgs(CurrentSelection));
                    if (CurrentSelection != null && CurrentSelection.OnSelected != null)
                    {
                        CurrentSelection.OnSelected(this, new SelectorEventArgs( CurrentSelection));
                    }
                }

                GimbalGameManager.SoundManager.Play("bink");
            }
        }

        public void StepRight()
        {
            if (mEntries != null && mEntries.Count > 1)
            {
                mCurrentSelectionIndex++;
                // With three entries and the index on 2, this gives 3 before Utility.Wrap is
                // applied with bounds 0 and 2.
                mCurrentSelectionIndex = Utility.Wrap(mCurrentSelectionIndex, 0, mEntries.Count - 1);

                if (mOnChangeEvent != null)
                {
                    mOnChangeEvent(this, new SelectorEventArgs(CurrentSelection));
                    // hook for each entry being selected
                    if (CurrentSelection != null && CurrentSelection.OnSelected != null)
                    {
                        CurrentSelection.OnSelected(this, new SelectorEventArgs(CurrentSelection));
                    }
                }

                GimbalGameManager.SoundManager.Play("bink");
            }
        }
        #endregion

        #region Update & Draw
        public void Update(GameTime gameTime)
        {
            // Positions are rebuilt from the origin that Draw stored, so hit regions and drawn
            // pieces use the origin from the previous Draw.
            mLeftPos = mOrigin;
            mMiddlePos = mOrigin + new Vector2(mLeftTexture.Width, 0);
            mRightPos = mOrigin + new Vector2(mWidth - mLeftTexture.Width, 0);
            // Recomputed from mWidth, which RecalcWidth enlarges by the same amount it grows the
            // span.
            mMiddleSpan = mWidth - mRightTexture.Width - mLeftTexture.Width;

            TimeSpan t = gameTime.TotalGameTime;

            // turbo; a hold with only the right mouse button repeats the opposite way
            bool reversed = mLastMouseState.LeftButton == ButtonState.Released;
            // Both the first delay after the press and the repeat period must have passed.
            if (t > (mLastDownClick + mTurboDelay) &&
                t > (mLastRepeat + mTurboPeriod))
            {
                if (mLeftDown)
                {
                    mLastRepeat = t;
                    // A right-button hold on a cap repeats in the direction its first click
                    // stepped: the left cap repeats right and the right cap repeats left.
                    if (reversed) { StepRight(); } else { StepLeft(); }
                }
                if (mRightDown)
                {
                    mLastRepeat = t;
                    if (reversed) { StepLeft(); } else { StepRight(); }
                }
                if (mMiddleDown)
                {
                    mLastRepeat = t;
                    if (reversed) { StepLeft(); } else { StepRight(); }
                }
            }
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 upperLeftCorner)
        {
            // Set before the Hide check, so the origin stays current even while the control is
            // hidden.
            mOrigin = upperLeftCorner + mPosition;
            if (Hide) { return; }

            spriteBatch.Draw(mLeftTexture, mLeftPos, Color.White);

            // The destination rectangle stretches the middle texture to mMiddleSpan.
            spriteBatch.Draw(mMiddleTexture, new
                Rectangle((int)(mMiddlePos.X), (int)(mMiddlePos.Y), (int)mMiddleSpan, mMiddleTexture.Height), Color.White);

            if (CurrentSelection != null)
            {
                // Half the text size, negated, centres the label: a 40 by 12 label is offset by
                // (-20, -6) from the middle's centre point, which sits 3 pixels below half the cap
                // height.
                Vector2 c = Utility.ColinsFont.MeasureString(CurrentSelection.Label) / -2;
                Vector2 centerPos = mMiddlePos + new Vector2(mMiddleSpan / 2, (int)(mLeftTexture.Height / 2) + 3);
                spriteBatch.DrawString(Utility.ColinsFont, CurrentSelection.Label,
                    Utility.Snap(centerPos + c), Color.White);
            }
            spriteBatch.Draw(mRightTexture,
                mRightPos, Color.White);
        }
        #endregion

    }

    public sealed class SelectionEntry
    {
        public bool On;
        public object Payload;
        public string Label;
        /// <summary>
        /// Hook for this entry, run by StepLeft and StepRight after OnChange.
        /// </summary>
        public BasicEventCallback OnSelected;

        public SelectionEntry(string label, object payload)
        {
            this.Label = label;
            this.Payload = payload;
        }

        public SelectionEntry(string label, object payload, BasicEventCallback callback)
        {
            this.Label = label;
            this.Payload = payload;
            // Adding to the null delegate leaves just the given callback.
            OnSelected += callback;
        }
    }

    public sealed class SelectorEventArgs : EventArgs
    {
        /// <summary>
        /// The entry that was current when the event was raised.
        /// </summary>
        public readonly SelectionEntry Entry;

        public SelectorEventArgs(SelectionEntry e)
        {
            this.Entry = e;
        }
    }
}

/*
 * Shows a vertical list of labelled on/off entries, each with arrow buttons that move it up or
 * down, and lets the mouse toggle or reorder them in place. Draw records the screen origin in
 * mOrigin. DoInput hit-tests the cursor against rows and buttons laid out from that origin, so hit
 * areas follow the position used by the last Draw. DoInput edits mEntries directly and raises
 * OnChange after each toggle or move. Draw reads the hover flags DoInput leaves behind to
 * highlight the row or arrow under the cursor.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// The idea here is to have a GUI control wherein on/off teleporters can be reordered
    /// and/or active/deactivated.  It is like those two lists of items where items can be removed
    /// or activated, except that there is only one list.  I suppose this is a specialized list.
    /// </summary>
    public sealed class Reorderer : IGUIControl
    {
        /// <summary>
        /// Stays false until DoInput sees a frame where Utility.IsNoDownKeysAtAll passes, so a
        /// click or key still held when the control appears does not act on it; nothing here sets
        /// it back to false.
        /// </summary>
        private bool mReadyForInput;

        private Vector2 mPosition;

        /// <summary>
        /// Screen-space top-left of row 0, overwritten by every Draw; the far off-screen starting
        /// value keeps hit-tests from matching anything before the first Draw.
        /// </summary>
        private Vector2 mOrigin = new Vector2(-5000,-5000);

        private int mWidth;

        /// <summary>
        /// Each row sits 24 pixels below the previous one, and this Y is also the height of every
        /// hit rectangle.
        /// </summary>
        private Vector2 mEntryStep = new Vector2(0,24);

        /// <summary>
        /// Buttons sit in 26-pixel columns to the right of the label area: column 0 is down, 1 is
        /// up, 2 is toggle.
        /// </summary>
        private Vector2 mButtonStep = new Vector2(26, 0);

        private List<SelectionEntry> mEntries;

        private Texture2D mUpTexture;
        private Texture2D mDownTexture;
        private Texture2D mToggleTexture;

        /// <summary>
        /// Hover state written by DoInput and read by Draw; mHoverIndex only matters while one of
        /// the three flags is set, and when several rows match, the last row checked wins.
        /// </summary>
        private bool mHoverUp;
        private bool mHoverDown;
        private bool mHoverToggle;
        private int mHoverIndex;

        /// <summary>
        /// Previous mouse state, so a click counts only on the frame the left button goes from
        /// released to pressed.
        /// </summary>
        private MouseState mLastMouseState;

        /// <summary>
        /// This class only ever assigns false here, and WantsToHogInput reports this value.
        /// </summary>
        private bool mCaughtDownClick;

        /// <summary>
        /// Fired when there has been a change in the state of the control.
        /// </summary>
        private event BasicEventCallback mOnChangeEvent;

        public Reorderer(Vector2 pos, int width)
        {
            // The position is snapped before it is stored; Draw adds it to the caller's upper-left
            // corner to get mOrigin.
            mPosition = Utility.Snap(pos);
            mWidth = width;
            mEntries = new List<SelectionEntry>();
            mUpTexture = Utility.LoadTexture("reorderer_up");
            mDownTexture = Utility.LoadTexture("reorderer_down");
            mToggleTexture = Utility.LoadTexture("reorderer_toggle");
        }

        public Vector2 Position
        {
            get { return mPosition; }
        }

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
                // This local holds the mouse cursor and hides the mPosition field for the rest of
                // the block; the control's own position is already folded into mOrigin by Draw.
                Vector2 mPosition = new Vector2(mouseState.X, mouseState.Y);
                mHoverDown = false;
                mHoverUp = false;
                mHoverToggle = false;
                for (int i = 0; i < Entries.Count; i++)
                {
                    SelectionEntry entry = mEntries[i];
                    if (Utility.PointIsInRect(mPosition, GetEntryPosition(i), new Vector2(mWidth, mEntryStep.Y)))
                    {
                        // Clicking the label flips On, but an entry is not turned off while it is
                        // the only one on. For example, with A and B on, clicking A turns it off,
                        // and a later click on B leaves B on. The sound plays in both cases.
                        if (mouseState.LeftButton == ButtonState.Pressed && mLastMouseState.LeftButton == ButtonState.Released)
                        {
                            if (entry.On)
                            {
                                // Don't allow disabling of *all* teleporters.
                                if (GetNumOn() > 1)
                                {
                                    entry.On = false;
                                    RaiseOnChange();
                                }
                            }
                            else
                            {
                                entry.On = true;
                                RaiseOnChange();
                            }
                            GimbalGameManager.SoundManager.Play("bink");
                        }
                        mHoverToggle = true;
                        mHoverIndex = i;
                    }
                    // The down arrow exists for every row but the last; pressing it moves the
                    // entry below its neighbour by removing it and reinserting it at i + 1.
                    if (i < Entries.Count - 1 && Utility.PointIsInRect(mPosition, GetDownButtonPosition(i), new Vector2(mButtonStep.X, mEntryStep.Y)))
                    {
                        if (mouseState.LeftButton == ButtonState.Pressed && mLastMouseState.LeftButton == ButtonState.Released)
                        {
                            Entries.RemoveAt(i);
                            Entries.Insert(i + 1, entry);
                            RaiseOnChange();
                            GimbalGameManager.SoundManager.Play("bink");
                        }
                        mHoverDown = true;
                        mHoverIndex = i;
                    }
                    // The up arrow exists for every row but the first; the entry moves to i - 1,
                    // and the rows still to be tested below it have not moved.
                    if (i > 0 && Utility.PointIsInRect(mPosition, GetUpButtonPosition(i), new Vector2(mButtonStep.X, mEntryStep.Y)))
                    {
                        if (mouseState.LeftButton == ButtonState.Pressed && mLastMouseState.LeftButton == ButtonState.Released)
                        {
                            Entries.RemoveAt(i);
                            Entries.Insert(i - 1, entry);
                            RaiseOnChange();
                            GimbalGameManager.SoundManager.Play("bink");
                        }
                        mHoverUp = true;
                        mHoverIndex = i;
                    }
                }
                // The mouse state is saved only on this branch, so while hidden mLastMouseState
                // keeps the state from the last visible frame.
                mLastMouseState = mouseState;
                mCaughtDownClick = false;
                return mCaughtDownClick;
            }
            else
            {
                // Until this check passes, DoInput does nothing but wait; once mReadyForInput is
                // set it stays set, even across Hide.
                if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState))
                {
                    mReadyForInput = true;
                }
            }
            return false;
        }

        /// <summary>
        /// Add a selection entry to the list, placing it at the bottom.  The idea here
        /// is that the user only adds entries to the bottom.
        /// </summary>
        public void AddSelectionEntry(SelectionEntry entry)
        {
            // Entries are appended at the bottom with no duplicate check; Draw and DoInput use the
            // list as given.
            mEntries.Add(entry);
        }

        internal void Clear()
        {
            mEntries.Clear();
        }

        /// <summary>
        /// Returns the list of entries.  A client simply iterates over them. 
        /// </summary>
        public List<SelectionEntry> Entries
        {
            // The live list is returned, so callers read the current order and On flags; changes
            // they make through it raise no OnChange.
            get {return mEntries; }
        }

        public void Update(GameTime gameTime)
        {
            
        }

        /// <summary>
        /// Find the number of entries that are currently defined as "on".
        /// Returns a number from 0 to the number of entries.
        /// </summary>
        public int GetNumOn()
        {
            // DoInput needs this count to be above 1 before it lets an entry be turned off.
            int numOn = 0;
            for (int i = 0; i < Entries.Count; i++)
            {
                SelectionEntry entry = mEntries[i];
                if (entry.On)
                {
                    numOn++;
                }
            }
            return numOn;
        }

        private void RaiseOnChange()
        {
            // Nothing is raised when no handler is attached; handlers receive this control and
            // empty EventArgs.
            if (mOnChangeEvent != null)
            {
                mOnChangeEvent(this, new System.EventArgs());
            }
        }

        public Vector2 GetEntryPosition(int index)
        {
            // Rows are placed linearly from mOrigin; e.g. with mOrigin (100,50), row 2 starts at
            // (100,98).
            return mOrigin+mEntryStep*index;
        }

        public Vector2 GetDownButtonPosition(int index)
        {
            // Button columns start mWidth to the right of the row; with mWidth 200 and the example
            // above, row 2's down arrow is at (300,98), its up arrow at (326,98) and its toggle at
            // (352,98).
            return GetEntryPosition(index) + new Vector2(mWidth, 0) + mButtonStep * 0;
        }

        public Vector2 GetUpButtonPosition(int index)
        {
            return GetEntryPosition(index) + new Vector2(mWidth, 0) + mButtonStep * 1;
        }

        public Vector2 GetToggleButtonPosition(int index)
        {
            return GetEntryPosition(index) + new Vector2(mWidth, 0) + mButtonStep * 2;
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 upperLeftCorner)
        {
            // mOrigin is recomputed before the Hide check, so DoInput's hit-tests keep matching
            // the latest layout.
            mOrigin = upperLeftCorner + mPosition;
            if (Hide) return;
            Color onColor = new Color(255,255,255,255);
            Color offColor = new Color(150, 150, 150, 255);
            Color hoverOnColor = Color.Yellow;
            Color hoverOffColor = new Color(255,255,255,120);
            for (int i = 0; i < Entries.Count; i++)
            {
                SelectionEntry entry = mEntries[i];
                // A hovered label draws yellow whether on or off; otherwise on entries are white
                // and off entries grey.
                if (entry.On)
                {
                    spriteBatch.DrawString(Utility.ColinsFont, entry.Label, GetEntryPosition(i), mHoverToggle && mHoverIndex == i ? hoverOnColor : onColor);
                }
                else
                {
                    spriteBatch.DrawString(Utility.ColinsFont, entry.Label, GetEntryPosition(i), mHoverToggle && mHoverIndex == i ? hoverOnColor : offColor);
                }
                // Arrows are drawn under the same conditions DoInput uses to hit-test them, so the
                // top row shows no up arrow and the bottom row no down arrow.
                if (i != 0)
                {
                    spriteBatch.Draw(mUpTexture, GetUpButtonPosition(i), mHoverUp && mHoverIndex == i ? hoverOnColor : onColor);
                }
                if (i < Entries.Count - 1)
                {
                    spriteBatch.Draw(mDownTexture, GetDownButtonPosition(i), mHoverDown && mHoverIndex == i ? hoverOnColor : onColor);
                }
            }
        }

    }
}

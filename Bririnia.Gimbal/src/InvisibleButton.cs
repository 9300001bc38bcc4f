/*
 * Provides a clickable rectangle with no visuals that raises OnClick on either the press or the
 * release of the left mouse button inside its bounds. DoInput does all the work: it ignores input
 * until a frame with nothing pressed, then tracks hover and a caught press against the mouse state
 * stored from the last processed frame. Draw only moves mOrigin, the rectangle corner DoInput
 * tests against, to the parent's corner plus the snapped position, so hit testing follows the most
 * recent Draw call.
 */
using System;
using Bririnia.Gimbal.Parts;
using Bririnia.Crude;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal
{
    public sealed class InvisibleButton : IGUIControl
    {
        private const float FlashDuration = 0.4f;

        private event BasicEventCallback mOnClickEvent;

        public event BasicEventCallback OnClick
        {
            add { mOnClickEvent += value; }
            remove { mOnClickEvent -= value; }
        }

        private bool mReadyForInput;
        private Vector2 mOrigin;
        private Vector2 mPosition;
        private Vector2 mDimensions;

        private bool mFireOnDownClick;

        private MouseState mLastMouseState;
        private bool mCaughtDownClick;
        private bool mHover;

        private TimeSpan mLastClick;

        public bool IsHover
        {
            get { return mHover; }
        }

        public InvisibleButton(Vector2 pos, Vector2 dims, bool centered)
        {
            // When centered, pos is the middle of the button: pos (100,100) with dims (40,20)
            // gives a corner of (80,90) before snapping.
            if (centered)
            {
                mPosition = Utility.Snap(pos - dims / 2f);
            }
            else
            {
                mPosition = Utility.Snap(pos);
            }

            mDimensions = dims;

            // Until the first Draw adds a parent corner, hits are tested at mPosition itself.
            mOrigin = mPosition;
        }

        public Vector2 Position
        {
            get { return mPosition; }
        }

        public bool WantsToHogInput
        {
            // True only between a caught press and its release in release mode; in press mode the
            // button never asks to hog input.
            get { return mCaughtDownClick && !mFireOnDownClick; }
        }

        public bool Hovering
        {
            get { return false; }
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

        public bool FireOnDownClick
        {
            get { return mFireOnDownClick; }
            set { mFireOnDownClick = value; }
        }

        private Vector2 Center
        {
            get { return mDimensions / 2f; }
        }

        public bool DoInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
        {
            // Stays inert until some frame has no keys or mouse buttons down, so a button still
            // held from before cannot trigger a click.
            if (!mReadyForInput)
            {
                if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState))
                {
                    mReadyForInput = true;
                }

                return false;

            }

            if (Hide)
            {
                return false;
            }

            if (GreyOut)
            {
                return false;
            }

            Vector2 mousePos = new Vector2(mouseState.X, mouseState.Y);

            if (Utility.PointIsInRect(mousePos, mOrigin, mDimensions))
            {
                mHover = true;

                // A press counts only on its edge, down now but up in the stored state, so holding
                // the button fires once.
                if (mouseState.LeftButton == ButtonState.Pressed && mLastMouseState.LeftButton == ButtonState.Released)
                {
                    mCaughtDownClick = true;
                    if (mFireOnDownClick)
                    {
                        if (this.mOnClickEvent != null)
                        {
                            this.mOnClickEvent(this, new EventArgs());
                        }
                        mLastClick = gameTime.TotalGameTime;
                    }
                }

                // A release ends the caught press, and in release mode this is when OnClick fires;
                // leaving the rectangle before releasing clears the press in the else branch, so
                // no click fires.
                if (mCaughtDownClick & (mouseState.LeftButton == ButtonState.Released))
                {
                    mCaughtDownClick = false;
                    if (!mFireOnDownClick)
                    {
                        if (this.mOnClickEvent != null)
                        {
                            this.mOnClickEvent(this, new EventArgs());
                        }
                        mLastClick = gameTime.TotalGameTime;
                    }
                }
            }
            else
            {
                mHover = false;
                mCaughtDownClick = false;
            }

            // The mouse state is stored only when input gets this far; the early returns keep the
            // older state, so after Hide or GreyOut clears, the edge test compares against the
            // last processed frame.
            mLastMouseState = mouseState;

            // Returns whether a press is still held over the button.
            return mCaughtDownClick;
        }

        public override string ToString()
        {
            return this.mReadyForInput.ToString();
        }

        public void Update(GameTime gameTime)
        {

        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 upperLeftCorner)
        {
            mOrigin = upperLeftCorner + mPosition;

            if (Hide)
            {
                return;
            }
        }
    }
}

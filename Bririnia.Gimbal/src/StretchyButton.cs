/*
 * Draws a resizable box button and turns mouse presses inside it into click callbacks. DoInput
 * hit-tests against the origin the last Draw computed, detects press and release edges against the
 * previous mouse state, and fires either on press or on release. Update repeats the callback while
 * a press is held and computes the flash that Draw overlays after each click. Input is ignored
 * until a frame with nothing held down has been seen.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal
{
    public sealed class StretchyButton : IGUIControl
    {
        Color mColor;
        StretchyBox mBox;
        bool mReadyForInput;
        Vector2 mOrigin;
        Vector2 mPosition;
        Vector2 mDimensions;
        Vector2 mCenteringOffset;
        Color mHoverColor;
        public StretchyButton(Vector2 pos, Vector2 dims, bool centerOnPosition, string imageName, Color color, Color hoverColor)
        {
            mPosition = Utility.Snap(pos);
            mColor = color;
            mHoverColor = hoverColor;
            mBox = new StretchyBox(imageName);
            mBox.LoadContent();
            SoundName = "bink";

            mDimensions = dims;
            mOrigin = mPosition;
            if (centerOnPosition)
            {
                // Shifts drawing and hit testing up and left by half the size, so pos becomes the
                // button's center.
                mCenteringOffset = -Center;
            }
        }
        public Vector2 Position { get { return mPosition; } }
        /// <summary>
        /// True while a press caught inside the button is waiting to fire on release.
        /// </summary>
        public bool WantsToHogInput { get { return mCaughtDownClick && !mFireOnDownClick; } }
        bool mFireOnDownClick;
        public bool Hide { get; set; }

        public bool GreyOut { get; set; }

        public bool FireOnDownClick
        {
            get
            {
                return mFireOnDownClick;
            }
            set
            {
                mFireOnDownClick = value;
            }
        }
        public bool TurboRepeat { get; set; } // Call back a bunch of times while pressed
        /// <summary>
        /// Turbo repeats begin 0.6 seconds after the press and then come at most once every 0.1
        /// seconds.
        /// </summary>
        TimeSpan mTurboDelay = Utility.GetTimeSpanInSeconds(0.6f);
        TimeSpan mTurboPeriod = Utility.GetTimeSpanInSeconds(0.1f);

        MouseState mLastMouseState;
        bool mCaughtDownClick;
        public bool Hovering { get { return mHover; } }
        bool mHover;
        Vector2 Center { get { return mDimensions / 2.0f; } }
        TimeSpan mLastClick;
        float mFlashAlpha;
        const float FlashDuration = 0.4f;
        float mFlashProgress;

        TimeSpan mLastDownClick;
        TimeSpan mLastRepeat;


        public event BasicEventCallback OnClick
        {
            add
            {
                mOnClickEvent += value;
            }
            remove
            {
                mOnClickEvent -= value;
            }
        }

        private event BasicEventCallback mOnClickEvent;

        public string SoundName { get; set; }

        private void Fire()
        {
            if (mOnClickEvent != null)
            {
                mOnClickEvent(this, EventArgs.Empty);
            }
            // Stamped from Utility.TempGameTime rather than a passed GameTime; GetFlashAlpha
            // measures the flash from this moment.
            mLastClick = Utility.TempGameTime.TotalGameTime;
        }

        public bool DoInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
        {
            if (mReadyForInput && !Hide && !GreyOut)
            {
                var mousePos = new Vector2(mouseState.X, mouseState.Y);
                // The hit area grows by the box's margins on every side, so it covers the drawn
                // border as well as mDimensions.
                if (Utility.PointIsInRect(mousePos, mOrigin + mCenteringOffset - new Vector2(mBox.LeftMargin, mBox.TopMargin), mDimensions + new Vector2(mBox.LeftMargin + mBox.RightMargin, mBox.TopMargin + mBox.BottomMargin)))
                {
                    mHover = true;
                    // Pressed now but released last frame, so only the first frame of a press
                    // counts.
                    if (mouseState.LeftButton == ButtonState.Pressed && mLastMouseState.LeftButton == ButtonState.Released)
                    {
                        mCaughtDownClick = true;

                        mLastDownClick = Utility.TempGameTime.TotalGameTime;

                        if (!string.IsNullOrEmpty(SoundName))
                        {
                            GimbalGameManager.SoundManager.Play(SoundName);
                        }
                        if (mFireOnDownClick)
                        {
                            mHover = false;
                            Fire();
                        }
                    }

                    // A release inside after a caught press fires unless the press already fired;
                    // leaving the rect while held clears the press, so releasing outside fires
                    // nothing.
                    if (mCaughtDownClick & mouseState.LeftButton == ButtonState.Released)
                    {
                        mCaughtDownClick = false;
                        if (!mFireOnDownClick)
                        {
                            mHover = false;
                            Fire();
                        }
                    }
                }
                else
                {
                    mHover = false;
                    mCaughtDownClick = false;
                }

                mLastMouseState = mouseState;

                return mCaughtDownClick;
            }
            else
            {
                // Readiness is gained only here, when no key or button is down, so a press already
                // held when the button first becomes active cannot click it.
                if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState))
                {
                    mReadyForInput = true;
                }
            }
            return false;
        }
        public override string ToString()
        {
            return mReadyForInput.ToString();
        }
        public void Update(GameTime gameTime)
        {
            mFlashAlpha = GetFlashAlpha(gameTime);

            var now = gameTime.TotalGameTime;
            // Hiding or greying out cancels a held press so it cannot fire or repeat.
            if (Hide || GreyOut)
            {
                mCaughtDownClick = false;
            }
            // Repeats need a caught press; with FireOnDownClick the press stays caught until
            // release, so turbo works in that mode too.
            if (TurboRepeat && now > mLastDownClick + mTurboDelay && now > mLastRepeat + mTurboPeriod && mCaughtDownClick)
            {
                mLastRepeat = now;
                Fire();
                if (!string.IsNullOrEmpty(SoundName))
                {
                    GimbalGameManager.SoundManager.Play(SoundName);
                }
            }
        }

        private float GetFlashAlpha(GameTime gameTime)
        {
            // A button with no click handlers never flashes.
            if (mOnClickEvent == null)
            {
                return 0;
            }
            else
            {
                var now = gameTime.TotalGameTime;

                // Progress runs from 0 to 1 over the 0.4 seconds after the last click. Below 0.15,
                // the first 0.06 seconds, the flash is full; after that 0.07/p − 0.07 gives about
                // 0.40 at p = 0.15, 0.07 at p = 0.5 and 0 at p = 1.
                mFlashProgress = (float)(now - mLastClick).TotalSeconds / FlashDuration;
                mFlashProgress = MathHelper.Clamp(mFlashProgress, 0, 1);

                if (mFlashProgress < 0.15f)
                {
                    return 1;
                }
                else if (mFlashProgress < 1.0f)
                {
                    var flashAlpha = (0.07f/(mFlashProgress)) - 0.07f;
                    return MathHelper.Clamp(flashAlpha, 0f, 1f);
                }
                else
                {
                    return 0;
                }
            }
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 upperLeftCorner)
        {
            // Set before the Hide check so a hidden button keeps tracking its parent and hit-tests
            // in the right place once shown.
            mOrigin = upperLeftCorner + mPosition;

            if (Hide) return;

            if (GreyOut)
            {
                // Greyed out draws at a quarter of the base alpha, so 255 becomes 63, with no
                // hover color or flash.
                mBox.Draw(spriteBatch, mOrigin + mCenteringOffset, mDimensions, new Color(mColor.R, mColor.G, mColor.B, (byte)(mColor.A / 4)));
                return;
            }

            if (mHover)
            {
                mBox.Draw(spriteBatch, mOrigin + mCenteringOffset, mDimensions, mHoverColor);
            }
            else
            {
                mBox.Draw(spriteBatch, mOrigin + mCenteringOffset, mDimensions, mColor);
            }
            // White overlay at the current flash alpha, drawn over the base box.
            mBox.Draw(spriteBatch, mOrigin + mCenteringOffset, mDimensions, new Color(Color.White, mFlashAlpha));
        }
    }
}

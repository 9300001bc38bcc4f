/*
 * An image button that hit-tests the mouse against its drawn rectangle, raises OnClick on press or
 * release, can repeat while held, and overlays a white flash that fades after each click. DoInput
 * tests against mOrigin, which the constructors set to the bare position and each Draw call moves
 * by the parent's corner, so hit testing matches the screen only after a Draw. Update recomputes
 * the flash alpha that Draw uses and fires turbo repeats while a press started in DoInput is still
 * held. No input is taken until one frame arrives in which Utility.IsNoDownKeysAtAll returns true.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal
{
    // simple example of a button. would need to do mouseover, animations, etc.
    // to make it more appealing/functional
    // but it can get us going for now.
    public sealed class SimpleImageButton : IGUIControl
    {
        Color mColor;
        Texture2D mImage;
        Texture2D mFlashImage;
        bool mReadyForInput;
        Vector2 mPosition;
        Vector2 mDimensions;
        /// <summary>
        /// Negative half of the dimensions when centering, so a 64x32 image gets (-32,-16) and its
        /// rectangle straddles the origin; otherwise zero.
        /// </summary>
        Vector2 mCenteringOffset;
        /// <summary>
        /// Screen-space anchor, upperLeftCorner plus mPosition as of the last Draw.
        /// </summary>
        Vector2 mOrigin;

        Color mHoverColor;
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

        bool mFireOnDownClick;
        public bool FireOnDownClick
        {
            get { return mFireOnDownClick; }
            set
            {
                mFireOnDownClick = value;
            }
        }

        /// <summary>
        /// Previous frame's mouse, compared with the current one to find the press edge; it is only
        /// stored while the button is visible, enabled and ready.
        /// </summary>
        MouseState mLastMouseState;

        /// <summary>
        /// Set by a press that began inside the rectangle; cleared on release, on leaving the
        /// rectangle, or while hidden or greyed.
        /// </summary>
        bool mCaughtDownClick;

        public SimpleImageButton(Vector2 pos, bool centerOnPosition, string imageName, Color hoverColor)
            : this(pos, centerOnPosition, imageName, Color.White, hoverColor)
        {
        }
        public SimpleImageButton(Vector2 pos, Vector2 dims, bool centerOnPosition, string imageName, Color hoverColor)
            : this(pos, dims, centerOnPosition, imageName, Color.White, hoverColor)
        {
        }

        /// <summary>
        /// Dimensions come from the loaded texture, and Center reads them, so the centering offset
        /// must be computed after them; if the texture is null they stay zero.
        /// </summary>
        public SimpleImageButton(Vector2 pos, bool centerOnPosition, string imageName, Color color, Color hoverColor)
        {
            mPosition = Utility.Snap(pos);
            mColor = color;
            mHoverColor = hoverColor;
            mImage = Utility.LoadTexture(imageName);
            mFlashImage = Utility.GenerateWhiteImage(mImage);
            SoundName = "bink";
            if (null != mImage)
            {
                mDimensions = new Vector2(mImage.Width, mImage.Height);
            }
            mOrigin = mPosition;
            if (centerOnPosition)
            {
                mCenteringOffset = -Center;
            }
        }
        /// <summary>
        /// Position is not snapped here, and the given dims size the rectangle Draw stretches the
        /// image into.
        /// </summary>
        public SimpleImageButton(Vector2 pos, Vector2 dims, bool centerOnPosition, string imageName, Color color, Color hoverColor)
        {
            mPosition = pos;
            mColor = color;
            mHoverColor = hoverColor;            
            mImage = Utility.LoadTexture(imageName);
            mFlashImage = Utility.GenerateWhiteImage(mImage);
            SoundName = "bink";
            mDimensions = dims;
            mOrigin = mPosition;
            if (centerOnPosition)
            {
                mCenteringOffset = -Center;
            }
        }
        public Vector2 Position
        {
            get { return mPosition; }
        }

        public bool WantsToHogInput
        {
            // A held press counts only when firing waits for release, since down-click mode has
            // already fired.
            get { return mCaughtDownClick && !mFireOnDownClick; }
        }

        private Vector2 Center
        {
            get
            {
                return mDimensions / 2.0f;
            }
        }

        private event BasicEventCallback mOnClickEvent;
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

        bool mHover;
        public bool Hovering { get { return mHover; } }

        public string SoundName { get; set; }

        TimeSpan mLastClick;
        float mFlashAlpha;
        float mFlashProgress;
        const float FlashDuration = 0.4f;

        TimeSpan mLastDownClick;
        TimeSpan mLastRepeat;

        TimeSpan mTurboDelay = Utility.GetTimeSpanInSeconds(0.6f);
        TimeSpan mTurboPeriod = Utility.GetTimeSpanInSeconds(0.1f);

        public bool TurboRepeat { get; set;}

        private void Fire()
        {
            if (null != mOnClickEvent)
                mOnClickEvent(this, new EventArgs());
            // Stamps the click time from Utility.TempGameTime, which GetFlashAlpha measures
            // against to fade the flash.
            mLastClick = Utility.TempGameTime.TotalGameTime;
        }

        public bool DoInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
        {
            // Hidden or greyed buttons skip hit testing and fall through to clear any caught
            // press.
            if (mReadyForInput && !(Hide || GreyOut))
            {
                Vector2 mousePos = new Vector2(mouseState.X, mouseState.Y);
                bool pointIsInRect = Utility.PointIsInRect(mousePos, mOrigin + mCenteringOffset, mDimensions);
                if (pointIsInRect)
                {
                    mHover = true;
                    // Requires released last frame and pressed now, so a button already held while
                    // dragged in does not register.
                    if (ButtonState.Pressed == mouseState.LeftButton && mLastMouseState.LeftButton == ButtonState.Released)
                    {
                        mCaughtDownClick = true;
                        mLastDownClick = Utility.TempGameTime.TotalGameTime;
                        // do sounds on down click
                        if (!string.IsNullOrEmpty(SoundName))
                        {
                            GimbalGameManager.SoundManager.Play(SoundName);
                        }
                        if (mFireOnDownClick)
                        {
                            Fire();
                        }
                    }

                    // A press caught in this frame cannot also release here, since the button is
                    // down; leaving the rectangle first cancels the click.
                    if (mCaughtDownClick & ButtonState.Released == mouseState.LeftButton)
                    {
                        mCaughtDownClick = false;
                        if (!mFireOnDownClick)
                            Fire();
                    }
                }
                else
                {
                    mHover = false;
                    mCaughtDownClick = false;
                }
                mLastMouseState = mouseState;
                // Returns true while a press is held over the button.
                return mCaughtDownClick;
            }
            mCaughtDownClick = false;
            // Once set, readiness is never cleared in this class.
            if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState))
            {
                mReadyForInput = true;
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

            TimeSpan total = gameTime.TotalGameTime;

            if (TurboRepeat)
            {
                // With the 0.6s delay and 0.1s period, a press at 10.0s first repeats just after
                // 10.6s, then roughly every 0.1s, until mCaughtDownClick is cleared.
                if (total > (mLastDownClick + mTurboDelay) && total > (mLastRepeat + mTurboPeriod) && mCaughtDownClick)
                {
                    mLastRepeat = total;
                    // fire again!
                    Fire();
                    if (!string.IsNullOrEmpty(SoundName))
                    {
                        GimbalGameManager.SoundManager.Play(SoundName);
                    }                
                }
            }
        }

        /// <summary>
        /// With no OnClick handlers the flash is always off.
        /// </summary>
        float GetFlashAlpha(GameTime gameTime)
        {
            if (null == mOnClickEvent)
                return 0.0f;
            TimeSpan curGameTime = gameTime.TotalGameTime;
            // Elapsed time since the last click over 0.4s, clamped to 0..1; before any click
            // mLastClick is zero, so this is already 1 once total game time passes 0.4s.
            mFlashProgress = (float)(curGameTime - mLastClick).TotalSeconds / FlashDuration;
            mFlashProgress = MathHelper.Clamp(mFlashProgress, 0.0f, 1.0f);
            const float flashPauseInterval = 0.15f;
            // Full brightness for the first 0.15 of the flash, that is 0.06s.
            if (mFlashProgress < flashPauseInterval)
                return 1.0f;
            if (mFlashProgress < 1)
            {
                // Falls from about 0.40 at progress 0.15 to 0.07 at 0.5 and toward 0 at 1, a sharp
                // drop after the hold.
                float ret = (0.07f / mFlashProgress) - 0.07f;
                return MathHelper.Clamp(ret, 0.0f, 1);
            }            
            return 0.0f;
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 upperLeftCorner)
        {
            // Set before the Hide check so the hit-test anchor keeps following the parent even
            // while hidden.
            mOrigin = upperLeftCorner + mPosition;
            if (Hide)
                return;
            if (GreyOut)
            {
                // Greyed draws a dark grey tint with the base alpha and returns before the flash
                // overlay.
                spriteBatch.Draw(mImage, new Rectangle((int)(mOrigin.X + mCenteringOffset.X), (int)(mOrigin.Y + mCenteringOffset.Y), (int)mDimensions.X, (int)mDimensions.Y),
                    new Color(100, 100, 100, mColor.A));
                return;
            }
            else if (mHover)
            {
                spriteBatch.Draw(mImage, new Rectangle((int)(mOrigin.X + mCenteringOffset.X), (int)(mOrigin.Y + mCenteringOffset.Y), (int)mDimensions.X, (int)mDimensions.Y),
                mHoverColor);
            }
            else
            {
                spriteBatch.Draw(mImage, new Rectangle((int)(mOrigin.X + mCenteringOffset.X), (int)(mOrigin.Y + mCenteringOffset.Y), (int)mDimensions.X, (int)mDimensions.Y),
                    mColor);
            }
            // The white copy is tinted by mColor at the current flash alpha over whichever image
            // was drawn.
            spriteBatch.Draw(mFlashImage, new Rectangle((int)(mOrigin.X + mCenteringOffset.X), (int)(mOrigin.Y + mCenteringOffset.Y), (int)mDimensions.X, (int)mDimensions.Y),
                new Color(mColor ,mFlashAlpha));
        }
    }
}

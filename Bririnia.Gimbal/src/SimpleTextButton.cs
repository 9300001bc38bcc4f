using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Bririnia.Crude;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// A clickable text label for GUI screens. Draw records the on-screen origin, which is the
    /// parent corner plus the button's position, and renders the text through a renderer chosen by
    /// wrap mode. Update measures the text to size the hit box, optionally centers it, and picks
    /// the hover or normal color. DoInput hit-tests the mouse against that box and fires OnClick
    /// and a sound when the left button goes down. Because the origin comes from Draw, hit-testing
    /// uses the position from the last drawn frame, and input is ignored until a frame where
    /// nothing is held.
    /// </summary>
    public sealed class SimpleTextButton : IGUIControl
    {
        /// <summary>
        /// Starts false and becomes true on the first frame with no key or button down; nothing
        /// here clears it.
        /// </summary>
        private bool mReadyForInput;
        /// <summary>
        /// Written only in Draw; it stays at zero until the first draw.
        /// </summary>
        private Vector2 mOrigin;
        private string mText;
        private Vector2 mPosition;
        private float mWidth;
        private Color mColor = Color.White;
        private Color mHoverColor = Color.Yellow;
        private SpriteFont mFont;

        private Vector2 mCenteringOffset;
        /// <summary>
        /// Mouse state from the last active frame, used to detect the press edge.
        /// </summary>
        private MouseState mLastMouseState;
        private Vector2 mDimensions;
        private Vector2 mTouchOffset;

        private bool mHover;
        private ITextRenderer mStaticTextDisplay;
        private Vector2 mSimpleTextButtonStartPos;

        public SimpleTextButton(Vector2 pos, float width, WrapMode wrapMode,
            string fontName, Color color, Color hoverColor)
        {
            mFont = Utility.LoadFont(fontName);
            mPosition = Utility.Snap(pos);
            mWidth = width;
            mText = string.Empty;
            mColor = color;
            mHoverColor = hoverColor;
            SoundName = "bink";
            // The windowed and multi-line renderers get 20 pixels less than the given width, so a
            // width of 200 wraps at 180.
            switch (wrapMode)
            {
                case WrapMode.Unbounded:
                    mStaticTextDisplay = new TextBoxUnbounded(mFont, color);
                    break;
                case WrapMode.WindowBound:
                    mStaticTextDisplay = new TextBoxSlidingWindow(mFont, color, mWidth - 20);
                    break;
                case WrapMode.MultiLine:
                    mStaticTextDisplay = new TextBoxMultiLine(mFont, color, mWidth - 20, int.MaxValue);
                    break;
            }
            mSimpleTextButtonStartPos = new Vector2(2, 4 - 5);
        }

        private BasicEventCallback mOnClickEvent;

        public bool WantsToHogInput { get { return false; } }

        public bool Hovering { get { return false; } }

        public bool Hide { get; set; }

        public bool GreyOut { get; set; }

        public bool CenterText
        {
            get;
            set;
        }

        public string Text
        {
            get { return mText; }
            set { mText = value; }
        }

        public Vector2 Position
        {
            get { return mPosition; }
            set { mPosition = value; }
        }

        public Color Color
        {
            get { return mColor; }
            // The renderer is recolored at once, but Update replaces its color every frame with
            // the hover or normal color.
            set { mColor = value; mStaticTextDisplay.Color = value; }
        }

        public string SoundName { get; set; }

        public event BasicEventCallback OnClick
        {
            add { mOnClickEvent += value; }
            remove { mOnClickEvent -= value; }
        }

        public bool DoInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
        {
            // Hidden or greyed-out buttons skip hit-testing and fall through to the idle check
            // below.
            if (mReadyForInput && !Hide && !GreyOut)
            {
                Vector2 mousePoint = new Vector2(mouseState.X, mouseState.Y);
                // Hit box is the origin plus the centering offset plus (-4, -4), sized to the text
                // plus (12, 2). For 60x12 text at origin (100, 50), that is (96, 46) with size
                // 72x14.
                if (Utility.PointIsInRect(mousePoint, mOrigin + mCenteringOffset + mTouchOffset, mDimensions))
                {
                    mHover = true;
                    // Fires only on the frame the left button goes from released to pressed, so
                    // holding it clicks once.
                    if (mouseState.LeftButton == ButtonState.Pressed &&
                        mLastMouseState.LeftButton == ButtonState.Released)
                    {
                        if (mOnClickEvent != null)
                        {
                            mOnClickEvent(this, new EventArgs());
                        }
                        // The click sound plays even when no handler is attached.
                        if (!string.IsNullOrEmpty(SoundName))
                        {
                            GimbalGameManager.SoundManager.Play(SoundName);
                        }
                    }
                }
                else
                {
                    mHover = false;
                }
                mLastMouseState = mouseState;
                //can do key input
                return false;
            }
            if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState))
            {
                mReadyForInput = true; ;
            }
            //otherwise just eat stuff
            return false;
        }

        public void Update(GameTime gameTime)
        {
            if (CenterText)
            {
                // Half the measured size, so text measuring 60x12 is offset by (-30, -6) and
                // Position marks its center.
                mCenteringOffset = -(mFont.MeasureString(mText) / 2);
            }
            if (mHover)
            {
                mStaticTextDisplay.Color = mHoverColor;
            }
            else
            {
                mStaticTextDisplay.Color = mColor;
            }
            // Recomputed every frame, so the hit box follows changes to Text.
            mDimensions = mFont.MeasureString(mText) + new Vector2(12, 2);
            mTouchOffset = new Vector2(-4, -4);
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 upperLeftCorner)
        {
            // The origin is recorded before the Hide check, so a hidden button still tracks where
            // it would be drawn.
            mOrigin = upperLeftCorner + mPosition;
            if (Hide)
            {
                return;
            }
            mStaticTextDisplay.Draw(spriteBatch, mText, mOrigin + mSimpleTextButtonStartPos + mCenteringOffset, 0, "");
        }
    }
}

/*
 * Draws a line of text, optionally centred and with a drop shadow, and raises a click event when
 * the left mouse button goes down over it. Draw records the screen origin as the parent's corner
 * plus Position, and DoInput hit-tests the mouse against that origin, so DoInput depends on the
 * most recent Draw. Update recomputes the centring offset that both drawing and hit testing add.
 * The text is rendered by two ITextRenderer objects picked by the wrap mode: one in the label
 * colour and one in black for the shadow.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal
{
    public sealed class Label : IGUIControl
    {
        #region member variables

        // Label Appearance
        private string mText;
        /// <summary>
        /// Screen position of the label as of the last Draw. It is (0, 0) until the first Draw, so
        /// before then the hit box sits at the screen's top-left.
        /// </summary>
        private Vector2 mOrigin;
        private Vector2 mPosition;
        private Color mColor = Color.White;
        private float mWidth;
        private SpriteFont mFont;
        /// <summary>
        /// Holds the negative half of the measured text size while CenterText is on, which turns
        /// Position into the centre of the text. It is added to both drawing and the hit box.
        /// </summary>
        private Vector2 mCenteringOffset;

        // Input
        private bool mHover = false; // whether or not the mouse is hovering over the label
        /// <summary>
        /// Mouse state from the previous DoInput, kept to spot the frame on which the left button
        /// goes from released to pressed.
        /// </summary>
        private MouseState mLastMouseState;
        private event BasicEventCallback mOnClickEvent;

        // Text Display
        private ITextRenderer mStaticTextDisplay;
        private ITextRenderer mStaticTextShadowDisplay;
        /// <summary>
        /// A fixed (2, -1) nudge added to every text draw, but not to the hit box.
        /// </summary>
        private Vector2 mLabelStartPos;

        #endregion member variables

        #region custom constructors
        /// <summary>
        /// Uses the "colinsfont" font and white text.
        /// </summary>
        public Label(Vector2 pos, float width, WrapMode wrapMode)
            : this(pos, width, wrapMode, "colinsfont", Color.White)
        {
            SoundName = "bink";
        }
        public Label(Vector2 pos, float width, WrapMode wrapMode, string fontName, Color color)
        {
            mFont = Utility.LoadFont(fontName);
            mPosition = Utility.Snap(pos);
            mWidth = width;
            mColor = color;
            mText = string.Empty;
            SoundName = "bink";
            switch (wrapMode)
            {
            case WrapMode.Unbounded:
                mStaticTextDisplay = new TextBoxUnbounded(mFont, color);
                // The shadow renderer is black but keeps the label colour's alpha, so a faded
                // label gets an equally faded shadow.
                mStaticTextShadowDisplay = new TextBoxUnbounded(mFont, new Color(0, 0, 0, color.A));
                break;
            case WrapMode.WindowBound:
                // The bounded modes are given a width 20 pixels less than the label width; for
                // example, a width of 200 gives the renderer 180.
                mStaticTextDisplay = new TextBoxSlidingWindow(mFont, color, mWidth - 20);
                mStaticTextShadowDisplay = new TextBoxSlidingWindow(mFont, new Color(0, 0, 0, color.A), mWidth - 20);
                break;
            case WrapMode.MultiLine:
                mStaticTextDisplay = new TextBoxMultiLine(mFont, color, mWidth - 20, int.MaxValue);
                mStaticTextShadowDisplay = new TextBoxMultiLine(mFont, new Color(0, 0, 0, color.A), mWidth - 20, int.MaxValue);
                break;
            }
            mLabelStartPos = new Vector2(2, -1);
        }
        #endregion

        #region custom methods

        // Basic IGUIControl commands
        public bool WantsToHogInput { get { return false; } }
        public bool Hovering { get { return mHover; } }
        public bool Hide { get; set; }
        public bool GreyOut { get; set; }
        public bool CenterText { get; set; }
        public bool Shadow { get; set; }

        // Settors and Gettors
        public string Text
        {
            get
            {
                return mText;
            }
            set
            {
                mText = value;
            }
        }
        public Vector2 Position
        {
            get
            {
                return mPosition;
            }
            set
            {
                mPosition = value;
            }
        }
        public Color Color
        {
            get
            {
                return mColor;
            }
            set
            {
                mColor = value;
                // Keeps both renderers in step with the label: the main one takes the new colour,
                // and the shadow stays black with the new alpha.
                mStaticTextDisplay.Color = value;
                mStaticTextShadowDisplay.Color = new Color(0, 0, 0, value.A);
            }
        }
        public event BasicEventCallback OnClick { add { mOnClickEvent += value; } remove { mOnClickEvent -= value; } }
        public string SoundName { get; set; }


        #region Handle Input

        // This method does a complete update to the label state.  Returns whether or not the input was used and shouldn't be
        // used by lesser priority components.
        public bool DoInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
        {
            // Hover is cleared on every call and set again only if the mouse is over the text this
            // frame. Hidden or greyed-out labels never hover.
            mHover = false;

            // The hit box starts at the last drawn origin plus the centring offset and is sized to
            // the current text as measured by the font.
            if (!Hide && !GreyOut && Utility.PointIsInRect(new Vector2(mouseState.X, mouseState.Y), mOrigin + mCenteringOffset, mFont.MeasureString(Text)))
            {
                mHover = true;
                // Only the press edge counts: a button held down over several frames fires once,
                // and only on the first of them.
                if (mLastMouseState.LeftButton == ButtonState.Released && mouseState.LeftButton == ButtonState.Pressed)
                {
                    // With no handlers attached, the click is ignored and no sound plays. When
                    // handlers exist, the sound plays after they return.
                    if (mOnClickEvent != null)
                    {
                        mOnClickEvent(this, new System.EventArgs());
                        if (!string.IsNullOrEmpty(SoundName))
                        {
                            GimbalGameManager.SoundManager.Play(SoundName);
                        }
                    }
                }
            }

            // Recorded even when hidden or not hovered, so a press that starts elsewhere and then
            // moves onto the label is not taken as a click.
            mLastMouseState = mouseState;

            // Always returns false, so a click on a label never stops lower-priority controls from
            // seeing the same input.
            return false;
        }

        #endregion handle input

        #region update

        // Performs updates to data members
        public void Update(GameTime gameTime) 
        {
            if (CenterText && mFont != null)
            {
                // For text measuring 100 by 20, the offset is (-50, -10), which puts the text's
                // centre on the origin. The offset is written only while CenterText is on.
                mCenteringOffset = -mFont.MeasureString(mText)/2;
            }
        }

        #endregion update

        #region drawing

        // Do a final draw of the label
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 upperLeftCorner)
        {
            // Set before the Hide check, so the hit box keeps following the parent even while the
            // label is hidden.
            mOrigin = upperLeftCorner + mPosition;
            // Do text drawing
            if (Hide)
            {
                return;
            }
            if (Shadow)
            {
                // The shadow is drawn first, one pixel down and to the right, so the main text
                // covers most of it.
                mStaticTextShadowDisplay.Draw(spriteBatch, mText, mOrigin + mLabelStartPos + mCenteringOffset + new Vector2(1,1), 0, "");
            }
            mStaticTextDisplay.Draw(spriteBatch, mText, mOrigin + mLabelStartPos + mCenteringOffset, 0, "");

            // Add in mouseover effects if we want them.
            if (mHover && mOnClickEvent != null)
            {
                // An underscore drawn at the text start marks a clickable label under the mouse.
                // Labels with no OnClick handler never show it.
                mStaticTextDisplay.Draw(spriteBatch, "_", mOrigin + mLabelStartPos + mCenteringOffset, 0, "");
            }
        }
        #endregion drawing
        #endregion custom methods
    }
}

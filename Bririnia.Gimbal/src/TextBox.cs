using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// The data passed to delegates associated with the TextBox text change event.
    /// </summary>
    public sealed class TextBoxEventArgs : EventArgs
    {
        /// <summary>
        /// New text of the text box.
        /// </summary>
        public readonly string Text;
        /// <summary>
        /// Text of text box before it was changed.
        /// </summary>
        public readonly string OldText;

        public TextBoxEventArgs(string text, string oldText) { Text = text; OldText = oldText; }
    }

    /// <summary>
    /// A text box which scrubs for input when clicked.
    /// </summary>
    public sealed class TextBox : IGUIControl
    {
        #region Constructors

        /// <summary>
        /// Constructs a simple text box with default values
        /// </summary>
        public TextBox(Vector2 pos, float width) : this(pos, width, 36) { }

        /// <summary>
        /// Constructs a simple text box with default values
        /// </summary>
        public TextBox(Vector2 pos, float width, int maxChars) : this(pos, width, maxChars, 0, WrapMode.WindowBound, true, Utility.LoadFont("colinsfont"), Color.White) { }

        /// <param name="maxChars">maximum number of characters allowed</param>
        /// <param name="maxLines">maximum number of lines allowed</param>
        /// <param name="drawBackDrop">indicates whether the back drop should be drawn</param>
        public TextBox(Vector2 pos, float width, int maxChars, int maxLines, WrapMode wrapMode, bool drawBackDrop, SpriteFont font, Color color)
        {
            this.mPosition = Utility.Snap(pos);
            this.mWidth = width;
            this.mMaxChars = maxChars;
            this.mFont = font;
            this.mWrapMode = wrapMode;
            this.mDrawBackDrop = drawBackDrop;
            this.mColor = color;
            this.mMaxLines = maxLines;

            // A maxLines of 0 means there is no line limit.
            if (maxLines == 0)
            {
                mMaxLines = int.MaxValue;
            }

            mTextBoxBorder = new StretchyBox("textbox");
            mTextBoxBorder.LoadContent();

            switch (wrapMode)
            {
                case WrapMode.Unbounded:
                    mStaticTextDisplay = new TextBoxUnbounded(font, color);
                    break;
                case WrapMode.WindowBound:
                    // The width given to the renderer is 20 pixels less than the box width,
                    // leaving a margin. Typey is built with the same width, so the open and closed
                    // layouts match.
                    mStaticTextDisplay = new TextBoxSlidingWindow(font, color, mWidth - 20);
                    break;
                case WrapMode.MultiLine:
                    mStaticTextDisplay = new TextBoxMultiLine(font, color, mWidth - 20, mMaxLines);
                    break;
            }

            mLabelStartPos = new Vector2(2, -1);
            mTextStartPos = new Vector2(8, 24);

        }

        #endregion

        #region Public properties

        /// <summary>
        /// Vector2 position of the text box.
        /// </summary>
        public Vector2 Position { get { return mPosition; } }

        /// <summary>
        /// Indicates whether this control has requested input.
        /// </summary>
        public bool WantsToHogInput { get { return (mTypey != null); } }

        /// <summary>
        /// Indicates whether the mouse hovers over the control. Always false.
        /// </summary>
        public bool Hovering { get { return false; } }

        /// <summary>
        /// Indicates whether the text box should be hidden or not.
        /// </summary>
        public bool Hide
        {
            get;
            set;
        }

        /// <summary>
        /// Indicates whether the text box should be greyed out.
        /// </summary>
        public bool GreyOut
        {
            get;
            set;
        }

        /// <summary>
        /// Indicates whether to allow only uppercase letters.
        /// </summary>
        public bool CapsOnly
        {
            get;
            set;
        }

        /// <summary>
        /// Indicates whether line breaks are allowed in the textbox.
        /// </summary>
        public bool LineBreaksAllowed
        {
            get;
            set;
        }

        /// <summary>
        /// The text of the text box.
        /// </summary>
        public string Text
        {
            get { return mText; }
            // The new value is also pushed into an open Typey, so setting Text by code while the
            // field is open shows at once.
            set { mText = value; if (mTypey != null) { mTypey.Text = value; } }
        }

        //Callback functions
        /// <summary>
        /// Invokes a callback function with the new text passed as text box event args.
        /// </summary>
        public event BasicEventCallback OnEnter;
        /// <summary>
        /// Invokes a callback function with the new text passed as text box event args.
        /// </summary>
        public event BasicEventCallback OnTab;
        /// <summary>
        /// Invokes a callback function with the new text passed as text box event args.
        /// </summary>
        public event BasicEventCallback OnBackTab;
        /// <summary>
        /// Calls back to a function and passes it the new text.
        /// </summary>
        public event BasicEventCallback OnKeyPress;

        #endregion

        #region Static functions for GUI/Menu usage

        /// <summary>
        /// Iterates forward through the list of IGUIControls to find a TextBox.
        /// If it finds one, it forces it to become typey. It helps menus automate tabbing through TextBoxes.
        /// </summary>
        public static void FireUpNextTextBox(List<IGUIControl> list, TextBox lastTextBox)
        {
            int index = 0;
            index = list.IndexOf(lastTextBox);
            if (index == -1) { return; }
            index++;
            // The index wraps to the start so that tabbing past the last control reaches the first
            // TextBox. If no other TextBox exists, the loop stops when it returns to lastTextBox,
            // so a list with only one TextBox never loops forever.
            index = Utility.Wrap(index, 0, list.Count - 1);
            IGUIControl guiControl = list[index];
            while(guiControl != lastTextBox)
            {
                if (guiControl is TextBox)
                {
                    ((TextBox)guiControl).FireItUp();
                    return;
                }
                index++;
                index = Utility.Wrap(index, 0, list.Count - 1);
                guiControl = list[index];
            }
        }

        /// <summary>
        /// Iterates backward through the list of IGUIControls to find a TextBox.
        /// If it finds one, it forces it to become typey. It helps menus automate tabbing backward through TextBoxes.
        /// </summary>
        public static void FireUpPreviousTextBox(List<IGUIControl> list, TextBox lastTextBox)
        {
            int index = 0;
            index = list.IndexOf(lastTextBox);
            if (index == -1) { return; }
            index--;
            // This mirrors FireUpNextTextBox: stepping back from index 0 wraps to the last
            // control.
            index = Utility.Wrap(index, 0, list.Count - 1);
            IGUIControl guiControl = list[index];
            while (guiControl != lastTextBox)
            {
                if (guiControl is TextBox)
                {
                    ((TextBox)guiControl).FireItUp();
                    return;
                }
                index--;
                index = Utility.Wrap(index, 0, list.Count - 1);
                guiControl = list[index];
            }
        }

        #endregion

        #region Actual overrides and public functions

        /// <summary>
        /// Label of the object. Used in a label lookup dictionary.
        /// </summary>
        public string Label
        {
            get { return mLabel; }
            set { mLabel = value; }
        }

        //Handle Events:
        /// <summary>
        /// Callback for when the internal Typey instance calls back on a keypress, to retrieve the latest string.
        /// </summary>
        /// <param name="sender">Expected to be Typey calling back</param>
        /// <param name="e">Typey doesn't send any data with this callback.</param>
        public void KeyPressCallback(object sender, EventArgs e)
        {
            // mText is only synced on a keypress when someone listens. Without a listener it is
            // updated when the field closes.
            if (OnKeyPress != null)
            {
                Typey tex = (Typey)sender;
                mText = tex.Text;
                OnKeyPress(this, new EventArgs());
            }
        }

        /// <summary>
        /// Closes the field and raises OnEnter with the committed text and the text it replaced.
        /// </summary>
        public void EnterCallback(object sender, EventArgs e)
        {
            Typey tex = (Typey)sender;
            mTypey = null;
            string oldText = mOpenText;
            mText = tex.Text;
            if (OnEnter != null)
            {
                OnEnter(this, new TextBoxEventArgs(tex.Text, oldText));
            }
        }

        /// <summary>
        /// On cancel the typed text is dropped: mText is left as it was and OnEnter reports the old
        /// text for both values.
        /// </summary>
        public void CancelCallback(object sender, EventArgs e)
        {
            Typey tex = (Typey)sender;
            mTypey = null;
            if (OnEnter != null)
            {
                OnEnter(this, new TextBoxEventArgs(mText, mText));
            }
        }

        public void TabCallback(object sender, EventArgs e)
        {
            // EnterCallback clears mTypey and commits the text first, so a menu handling OnTab can
            // open another TextBox, for example through FireUpNextTextBox.
            EnterCallback(sender, e);
            if (OnTab != null)
                OnTab(this, new TextBoxEventArgs(mText, mText));
        }

        public void BackTabCallback(object sender, EventArgs e)
        {
            // This commits the text first in the same way before raising OnBackTab.
            EnterCallback(sender, e);
            if (OnBackTab != null)
                OnBackTab(this, new TextBoxEventArgs(mText, mText));
        }

        /// <summary>
        /// Scrubs for input within the bounding box of the control.
        /// </summary>
        public bool DoInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
        {
            if (mReadyForInput && !Hide && !GreyOut)
            {
                Vector2 mousePos = new Vector2(mouseState.X, mouseState.Y);
                if (mTypey != null)
                {
                    //then we are typing...check for new out of box click
                    if (!Utility.PointIsInRect(mousePos, mOrigin + mTextStartPos + new Vector2(-4, 0), new Vector2(mWidth + 4, mHeight + 4)))
                    {
                        //new out of box click
                        if (mouseState.LeftButton == ButtonState.Pressed && mLastMouseState.LeftButton == ButtonState.Released)
                        {
                            //then this is a new out of box down click
                            //just close this Typey
                            string oldText = mOpenText;
                            // mText is saved before mTypey is cleared, because mTypey holds the
                            // edited text.
                            mText = mTypey.Text;
                            if (OnEnter != null) { OnEnter(this, new TextBoxEventArgs(mTypey.Text, oldText)); }
                            mTypey = null;
                        }
                        else
                        {
                            mLastMouseState = mouseState;
                            return mTypey.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);
                        }
                    }
                    else
                    {
                        //catch clicks clicks on in-box area
                        mCaughtDownClick = false;

                        mLastMouseState = mouseState;
                        return mTypey.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);
                    }
                }

                //console was not typey or needs to become closed
                if (mFireItUp || Utility.PointIsInRect(mousePos, mOrigin + mTextStartPos + new Vector2(-4, -4),
                                                                new Vector2(mWidth + 4, mHeight + 10)))
                {
                    //in box
                    if (mFireItUp || (mouseState.LeftButton == ButtonState.Pressed && mLastMouseState.LeftButton == ButtonState.Released))
                    {
                        mFireItUp = false;
                        mCaughtDownClick = true;
                        //the in-box down click succeeded. Create Typey and set it to be the target of input
                        mTypey =
                            new Typey(mTextStartPos, mWidth - 20, mMaxChars, mMaxLines,
                            mWrapMode, mFont, null, mColor, mColor, false);
                        // Text and options are copied into the new Typey before the handlers are
                        // attached, so setting Text cannot raise OnKeyPress here.
                        mTypey.Text = mText;
                        mOpenText = mText;
                        mTypey.CapsOnly = CapsOnly;
                        mTypey.OnKeyPress += KeyPressCallback; //whenever the user types a button into Typey
                        mTypey.OnClose += CancelCallback; //hopefully never called since Typey doesn't have a cancel button
                        mTypey.LineBreaksAllowed = LineBreaksAllowed;
                        mTypey.OnEnter += EnterCallback; //whenever the user presses Enter with a Typey target
                        mTypey.OnTab += TabCallback; //whenever the user presses TAB with Typey as target
                        mTypey.OnBackTab += BackTabCallback; //whenever the user presses Shift-TAB
                    }
                }
                else
                {
                    mCaughtDownClick = false;
                }
                mLastMouseState = mouseState;
                // This returns true only on the frame the field opened. The caller can use it to
                // know the click was consumed.
                return mCaughtDownClick; ;
            }
            else
            {
                // After the control is created, or while it is hidden or greyed out, it ignores
                // input until every key and button is released. This keeps the press that showed
                // the control from also opening the field.
                if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState))
                {
                    mReadyForInput = true;
                }
            }
            return false;
        }

        public void Update(GameTime gameTime)
        {
            if (mTypey != null)
            {
                mTypey.Update(gameTime);

                if (string.IsNullOrEmpty(mTypey.Text))
                {
                    // An empty box is measured with "H" so it keeps one line of height instead of
                    // collapsing. The 7 taken off is the same offset used for non-empty text,
                    // which keeps the height steady as the first character is typed.
                    mHeight = mStaticTextDisplay.GetDims("H", mOrigin).Height - 7;
                }
                else
                {
                    mHeight = mStaticTextDisplay.GetDims(mTypey.Text, mOrigin).Height - 7;
                }
            }
            else
            {
                if (string.IsNullOrEmpty(mText))
                {
                    mHeight = mStaticTextDisplay.GetDims("H", mOrigin).Height - 7;
                }
                else
                {
                    mHeight = mStaticTextDisplay.GetDims(mText, mOrigin).Height - 7;
                }
            }
        }

        /// <summary>
        /// Forces this TextBoxes internal Typey object to be active/typey.
        /// </summary>
        public void FireItUp()
        {
            mFireItUp = true;
        }

        /// <summary>
        /// Forces this TextBoxes internal Typey object in active/typey to become closed/not typey.
        /// </summary>
        public void FireItDown()
        {
            // This assumes the field is open. If mTypey is null, this line throws.
            mText = mTypey.Text;
            mTypey = null;
        }

        /// <summary>
        /// Accessor to determine if this text box is "typey".
        /// </summary>
        public bool IsFiredUp
        {
            get {return mTypey != null;}
        }

        /// <summary>
        /// Draws the TextBox.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 upperLeftCorner)
        {
            // mOrigin is stored here because DoInput and Update are not given an origin. Input is
            // therefore hit-tested against where the box was last drawn.
            mOrigin = upperLeftCorner + mPosition;
            if (Hide)
            {
                //don't draw anything
            }
            else
            {
                if (mLabel != null)
                {
                    spriteBatch.DrawString(mFont, mLabel, mOrigin + mLabelStartPos, Color.White);
                }

                if (mDrawBackDrop)
                {
                    // The backdrop is shifted by (-2, 2) from the text start and sized to the
                    // height found in Update.
                    mTextBoxBorder.Draw(spriteBatch, mOrigin + mTextStartPos + new Vector2(-2, 2), new Vector2(mWidth, mHeight));
                }
                else
                {
                    if (mTypey == null)
                        spriteBatch.DrawString(Utility.LoadFont("smallfont"), "click to edit", mOrigin + mLabelStartPos + new Vector2(6, mHeight + 22), Color.White);
                }

                if (mTypey != null)
                {
                    mTypey.Draw(gameTime, spriteBatch, mOrigin);
                }
                else
                {
                    mStaticTextDisplay.Draw(spriteBatch, mText, mOrigin + mTextStartPos, 0, "");
                }
            }
        }

        #endregion

        #region Variable declarations

        private string mText = String.Empty;
        private string mOpenText = String.Empty; //text held when the field was opened
        private string mLabel;
        private bool mReadyForInput = false;
        private Vector2 mOrigin; //holds the latest origin, because some methods dont' get passed an origin
        private Vector2 mPosition;
        private float mWidth;
        private float mHeight = 20;
        private SpriteFont mFont;
        private int mMaxChars;
        private int mMaxLines;
        private WrapMode mWrapMode;
        private bool mDrawBackDrop;
        private Color mColor;
        private StretchyBox mTextBoxBorder;
        private Typey mTypey;
        private ITextRenderer mStaticTextDisplay;
        private bool mFireItUp;

        private Vector2 mLabelStartPos;
        private Vector2 mTextStartPos;

        // Internal state
        private MouseState mLastMouseState;
        private bool mCaughtDownClick;

        #endregion
    }
}

/*
 * Implements a text field GUI control that polls the keyboard each frame, edits a StringBuilder at
 * a cursor, and draws a label, the text and a blinking cursor. DoInput compares the keys down now
 * with those of the previous call, types each new press and sets up key repeat; it also handles
 * Escape, Enter, Tab and Ctrl+V by firing events or pasting and then giving up input. Update
 * advances the cursor blink and the repeat timer, and types the held key when the timer fires.
 * Keys held when SetInitialKeyState is called are ignored until released, and input starts only
 * after that call or once all keys and mouse buttons are up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal
{
    public sealed class Typey : IGUIControl
    {
        StretchyBox mBackdrop;

        /// <summary>
        /// mLabel is the plain label; mFullLabel adds ": " and is what gets drawn and measured, or
        /// stays empty when there is no label.
        /// </summary>
        string mLabel = string.Empty;
        string mFullLabel = string.Empty;
        Vector2 mPosition;
        float mWidth;
        int mMaxChars;
        SpriteFont mFont;
        Color mFontColor;
        Color mLabelColor;
        /// <summary>
        /// Gates the Left, Right, Home and End keys in TypeKey.
        /// </summary>
        bool mCanMoveCursor = true;
        /// <summary>
        /// False until SetInitialKeyState runs or DoInput sees no keys or mouse buttons down; a
        /// paste sets it back to false.
        /// </summary>
        bool mReadyForInput;

        /// <summary>
        /// These public events wrap the private backing events at the end of the class; each is
        /// raised with the control as sender.
        /// </summary>
        public event BasicEventCallback OnEnter { add { mOnEnterEvent += value; } remove { mOnEnterEvent -= value; } }
        public event BasicEventCallback OnTab { add { mOnTabEvent += value; } remove { mOnTabEvent -= value; } }
        public event BasicEventCallback OnBackTab { add { mOnBackTabEvent += value; } remove { mOnBackTabEvent -= value; } }
        public event BasicEventCallback OnClose { add { mOnCloseEvent += value; } remove { mOnCloseEvent -= value; } }
        public event BasicEventCallback OnKeyPress { add { mOnKeyPressEvent += value; } remove { mOnKeyPressEvent -= value; } }

        StringBuilder mText;
        ITextRenderer mShadowTextBox;
        ITextRenderer mTextBox;

        /// <summary>
        /// Insertion point, from 0 to mText.Length; typing inserts here and advances it.
        /// </summary>
        int mCursorPos;

        /// <summary>
        /// Keys that were down on the previous DoInput call; a key missing from this list counts as
        /// a new press.
        /// </summary>
        List<Keys> mLastPressedKeys;

        /// <summary>
        /// Keys already down when SetInitialKeyState ran; each is removed once released, so it can
        /// type only after being pressed again.
        /// </summary>
        List<Keys> mInitialKeys;

        /// <summary>
        /// Key repeat state: Holding counts toward the first repeat and Turbo repeats quickly,
        /// while Ready and Snubbed don't repeat; mTypeMaticKey is the key being repeated.
        /// </summary>
        float mTypeMaticProgress;
        TypeMaticMode mTypeMaticMode;
        Keys mTypeMaticKey;

        /// <summary>
        /// Cleared when Escape, Enter or Tab hands focus away.
        /// </summary>
        bool mHogInput = true;
        bool mCapsLock;
        bool mShift;
        bool mShadow;
        /// <summary>
        /// Loops from 0 to 1; the cursor shows while the value is below 0.5, and edits reset it to
        /// 0 so the cursor is visible right after typing.
        /// </summary>
        float mCursorBlinkProgress;

        public Typey(Vector2 pos, float width, int maxChars, int maxLines, WrapMode wrapMode, SpriteFont font, string label, Color color, Color labelColor, bool shadow)
        {
            mPosition = Utility.Snap(pos);
            mWidth = width;
            mMaxChars = maxChars;

            // MaxLines, the typing limit, becomes 1 for zero or negative values; a local maxLines
            // of 0 is separately turned into int.MaxValue for the multi-line renderer below.
            MaxLines = maxLines > 0 ? maxLines : 1;

            mShadow = shadow;

            if (maxLines == 0)
                maxLines = int.MaxValue;

            mLabel = label;

            if (!string.IsNullOrEmpty(label))
                mFullLabel = label + ": ";

            mFontColor = color;
            mLabelColor = labelColor;

            mBackdrop = new StretchyBox("tight_round_box");
            mBackdrop.LoadContent();

            mFont = font;
            mText = new StringBuilder();

            mLastPressedKeys = new List<Keys>();
            mTypeMaticProgress = 0;
            mTypeMaticMode = TypeMaticMode.Ready;

            // Each mode gets two renderers: a black one with the text colour's alpha for the
            // shadow, and one in the text colour. Bounded modes get the width minus the label; a
            // width of 300 with a label measuring 60 leaves 240.
            switch (wrapMode)
            {
                case WrapMode.Unbounded:
                    mShadowTextBox = new TextBoxUnbounded(font, new Color(0, 0, 0, color.A));
                    mTextBox = new TextBoxUnbounded(font, color);
                    break;
                case WrapMode.WindowBound:
                    mShadowTextBox = new TextBoxSlidingWindow(font, new Color(0, 0, 0, color.A), mWidth - mFont.MeasureString(mFullLabel).X);
                    mTextBox = new TextBoxSlidingWindow(font, color, mWidth - mFont.MeasureString(mFullLabel).X);
                    break;
                case WrapMode.MultiLine:
                    mShadowTextBox = new TextBoxMultiLine(font, new Color(0, 0, 0, color.A), mWidth - mFont.MeasureString(mFullLabel).X, maxLines);
                    mTextBox = new TextBoxMultiLine(font, color, mWidth - mFont.MeasureString(mFullLabel).X, maxLines);
                    break;
            }
        }

        /// <summary>
        /// Call when the control takes focus, with the keyboard state of that moment; it forgets
        /// earlier keys, resets repeat and enables input.
        /// </summary>
        public void SetInitialKeyState(KeyboardState state)
        {
            mInitialKeys = Utility.GetPressedKeys(state);
            mLastPressedKeys = new List<Keys>();
            mTypeMaticProgress = 0;
            mTypeMaticMode = TypeMaticMode.Ready;
            mReadyForInput = true;
        }

        public Vector2 Position
        {
            get { return mPosition; }
        }

        public bool WantsToHogInput
        {
            get { return mHogInput; }
        }

        public bool Hide { get; set; }
        public bool Hovering { get { return false; } }
        public bool GreyOut { get; set; }
        public bool CapsOnly { get; set; }

        public bool LineBreaksAllowed { get; set; }

        public int MaxLines { get; set; }

        /// <summary>
        /// Setting Text moves the cursor to the end.
        /// </summary>
        public string Text
        {
            get { return mText.ToString(); }
            set { mText = new StringBuilder(value); mCursorPos = value.Length; }
        }

        public string Label
        {
            get { return mLabel; }
            set { mLabel = value; mFullLabel = string.IsNullOrEmpty(value) ? string.Empty : value + ": "; }
        }

        public string OutputString { get { return mText.ToString(); } }
        /// <summary>
        /// The text before the cursor and the text after it.
        /// </summary>
        public string FirstHalf { get { return mText.ToString().Substring(0, mCursorPos); } }
        public string SecondHalf { get { return mText.ToString().Substring(mCursorPos, mText.Length - mCursorPos); } }

        /// <summary>
        /// Returns false when Escape, Enter, Tab or a paste ends the call, and true otherwise;
        /// Escape, Enter and Tab also clear WantsToHogInput.
        /// </summary>
        public bool DoInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
        {
            bool returnValue = true;

            if (mReadyForInput && !Hide)
            {
                if (keyboardState.IsKeyDown(Keys.Escape))
                {
                    if (mOnCloseEvent != null)
                        mOnCloseEvent(this, new EventArgs());
                    mHogInput = false;
                    return false;
                }

                // When LineBreaksAllowed is set, Enter is not intercepted and goes to normal key
                // handling.
                if (!LineBreaksAllowed && keyboardState.IsKeyDown(Keys.Enter))
                {
                    if (mOnEnterEvent != null)
                        mOnEnterEvent(this, new EventArgs());
                    mHogInput = false;
                    return false;
                }

                if (keyboardState.IsKeyDown(Keys.Tab))
                {
                    if (keyboardState.IsKeyDown(Keys.RightShift) || keyboardState.IsKeyDown(Keys.LeftShift))
                    {
                        if (mOnBackTabEvent != null)
                            mOnBackTabEvent(this, new EventArgs());
                    }
                    else
                    {
                        if (mOnTabEvent != null)
                            mOnTabEvent(this, new EventArgs());
                    }
                    mHogInput = false;
                    return false;
                }

                // Ctrl+V types each clipboard character under the same length and line limits,
                // then turns input off until every key and mouse button is released, so a held
                // Ctrl+V pastes only once.
                if (keyboardState.IsKeyDown(Keys.V))
                {
                    if (keyboardState.IsKeyDown(Keys.LeftControl) || keyboardState.IsKeyDown(Keys.RightControl))
                    {
                        string s = Utility.GetClipBoardText();
                        foreach (char c in s)
                        {
                            TypeKey(c);
                        }

                        mReadyForInput = false;
                        return false;
                    }
                }

                mShift = keyboardState.IsKeyDown(Keys.RightShift) || keyboardState.IsKeyDown(Keys.LeftShift);

                // Drops initial keys the user has let go of, so only keys still held from before
                // focus are ignored.
                if (mInitialKeys != null)
                {
                    List<Keys> currentKeys = Utility.GetPressedKeys(keyboardState);
                    mInitialKeys.RemoveAll(entry => !currentKeys.Contains(entry));
                }

                List<Keys> pressedKeys = Utility.GetPressedKeys(keyboardState);

                foreach (Keys key in pressedKeys)
                {
                    if (mInitialKeys == null || !mInitialKeys.Contains(key))
                    {
                        if (!mLastPressedKeys.Contains(key)) // New key pressed by user
                        {
                            TypeKey(key, mShift);
                        }
                        else
                        {
                            // A held key starts the repeat delay only when it is the only key down
                            // and repeat is Ready.
                            if (pressedKeys.Count == 1 && mTypeMaticMode == TypeMaticMode.Ready)
                            {
                                mTypeMaticMode = TypeMaticMode.Holding;
                                mTypeMaticProgress = 0;
                                mTypeMaticKey = key;
                            }

                            // With Shift plus one other key, the non-Shift key is the one
                            // repeated, whichever order the two keys are listed in.
                            if (pressedKeys.Count == 2 && mShift)
                            {
                                if (mTypeMaticMode == TypeMaticMode.Ready)
                                {
                                    mTypeMaticMode = TypeMaticMode.Holding;
                                    mTypeMaticProgress = 0;

                                    if (pressedKeys[0] == Keys.LeftShift || pressedKeys[0] == Keys.RightShift)
                                        mTypeMaticKey = pressedKeys[1];

                                    if (pressedKeys[1] == Keys.LeftShift || pressedKeys[1] == Keys.RightShift)
                                        mTypeMaticKey = pressedKeys[0];
                                }
                            }
                        }
                    }
                }

                // During Turbo, switching from one key to another resets repeat, so the new key
                // waits the full delay.
                if (pressedKeys.Count == 1 && mLastPressedKeys.Count == 1 && mTypeMaticMode == TypeMaticMode.Turbo && pressedKeys[0] != mLastPressedKeys[0])
                {
                    mTypeMaticMode = TypeMaticMode.Ready;
                    mTypeMaticProgress = 0;
                }

                if (pressedKeys.Count == 2 && mShift
                    && mLastPressedKeys.Count == 1 && mTypeMaticMode == TypeMaticMode.Turbo && pressedKeys[0] != mLastPressedKeys[0])
                {
                    mTypeMaticMode = TypeMaticMode.Ready;
                    mTypeMaticProgress = 0;
                }

                // No keys, or Shift alone, stops repeat.
                if (pressedKeys.Count == 0 || (pressedKeys.Count == 1 && mShift))
                {
                    mTypeMaticMode = TypeMaticMode.Ready;
                    mTypeMaticProgress = 0;
                }

                // Read as (more than one key without Shift) or (more than two keys); any such
                // chord blocks repeat until only Shift or nothing is held.
                if (pressedKeys.Count > 1 && !mShift || pressedKeys.Count > 2)
                {
                    mTypeMaticMode = TypeMaticMode.Snubbed;
                    mTypeMaticProgress = 0;
                }

                // Saved for the next call's new-press check.
                mLastPressedKeys = pressedKeys;
            }
            else if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState))
            {
                // Once nothing at all is pressed, input resumes; this also ends the pause after a
                // paste.
                mReadyForInput = true;
            }

            return returnValue;
        }

        /// <summary>
        /// Used for pasted characters. The candidate string is built first so its line count can be
        /// checked; with mMaxChars 10 and 10 characters already typed, the character is dropped.
        /// OnKeyPress fires even when the character is rejected.
        /// </summary>
        void TypeKey(char c)
        {
            string potentialNewString = new StringBuilder(mText.ToString()).Insert(mCursorPos, c).ToString();
            if (mText.Length < mMaxChars && Utility.CountLines(potentialNewString) <= MaxLines)
            {
                mText.Insert(mCursorPos, c);
                mCursorPos++;
                mCursorBlinkProgress = 0;
            }

            if (mOnKeyPressEvent != null)
                mOnKeyPressEvent(this, new EventArgs());
        }

        void TypeKey(Keys key, bool shift)
        {
            // CapsOnly forces shifted characters.
            shift = shift || CapsOnly;

            bool valid;
            char c;
            // valid is false for keys that give no character, such as Back or Left, which are
            // handled below.
            Utility.KeyToChar(key, shift, mCapsLock, out valid, out c);

            string potentialNewString = new StringBuilder(mText.ToString()).Insert(mCursorPos, c).ToString();
            if (valid && mText.Length < mMaxChars && Utility.CountLines(potentialNewString) <= MaxLines)
            {
                mText.Insert(mCursorPos, c);
                mCursorPos++;
                mCursorBlinkProgress = 0;
            }
                

            // Backspace removes the character before the cursor; at position 0 nothing changes.
            if (key == Keys.Back)
            {
                if (mText.Length > 0 && mCursorPos > 0)
                {
                    mText.Remove(mCursorPos - 1, 1);
                    mCursorPos--;
                }
                mCursorBlinkProgress = 0;
            }

            if (key == Keys.Delete)
            {
                // Delete removes the character at the cursor, unless the cursor is at the end.
                if (mText.Length > 0 && mCursorPos != mText.Length)
                {
                    mText.Remove(mCursorPos, 1);
                }
                mCursorBlinkProgress = 0;
            }

            if (key == Keys.CapsLock)
            {
                mCapsLock = !mCapsLock;
            }

            if (mCanMoveCursor)
            {
                if (key == Keys.Left)
                {
                    if (mCursorPos > 0)
                        mCursorPos--;
                    mCursorBlinkProgress = 0;
                }

                if (key == Keys.Right)
                {
                    if (mCursorPos < mText.Length)
                        mCursorPos++;
                    mCursorBlinkProgress = 0;
                }

                if (key == Keys.Home)
                {
                    mCursorPos = 0;
                    mCursorBlinkProgress = 0;
                }

                if (key == Keys.End)
                {
                    mCursorPos = mText.Length;
                    mCursorBlinkProgress = 0;
                }
            }

            // OnKeyPress fires for character keys, whether inserted or not, but not for editing or
            // cursor keys.
            if (valid && mOnKeyPressEvent != null)
                mOnKeyPressEvent(this, new EventArgs());
        }

        public void Update(GameTime gameTime)
        {
            // At 1.3 cycles per second, one blink cycle takes about 0.77 s.
            mCursorBlinkProgress += (float)gameTime.ElapsedGameTime.TotalSeconds * 1.3f;
            mCursorBlinkProgress = Utility.Wrap(mCursorBlinkProgress, 0, 1);

            // Holding reaches 1 in 0.5 s, which sets the first repeat delay; Turbo reaches it in
            // 0.05 s, about 20 repeats per second.
            if (mTypeMaticMode == TypeMaticMode.Holding)
                mTypeMaticProgress += (float)gameTime.ElapsedGameTime.TotalSeconds * 2;
            if (mTypeMaticMode == TypeMaticMode.Turbo)
                mTypeMaticProgress += (float)gameTime.ElapsedGameTime.TotalSeconds * 20;

            // Each time progress passes 1, the key is typed again with the current Shift state,
            // and Holding switches to Turbo.
            if (mTypeMaticProgress > 1)
            {
                if (mTypeMaticMode == TypeMaticMode.Holding)
                    mTypeMaticMode = TypeMaticMode.Turbo;
                TypeKey(mTypeMaticKey, mShift);
                mTypeMaticProgress = 0;
            }
        }

        /// <summary>
        /// Draws nothing when hidden. Shadow copies are drawn 1 pixel right and down before the
        /// main text, so the text sits on top.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 upperLeftCorner)
        {
            float labelNudge = 0;
            Vector2 pos = mPosition + upperLeftCorner;

            if (Hide)
                return;

            if (!string.IsNullOrEmpty(mLabel))
            {
                if (mShadow)
                    spriteBatch.DrawString(mFont, mFullLabel, pos + new Vector2(1, 1),
                    mShadowTextBox.Color);
                spriteBatch.DrawString(mFont, mFullLabel, pos,
                    mLabelColor);
                // The text is shifted right by the drawn label's width.
                labelNudge += mFont.MeasureString(mFullLabel).X;
                labelNudge += 0; // Account for textbox border on left side
            }

            string cursor = " ";
            if (mCursorBlinkProgress < 0.5f)
                cursor = "|";
            Vector2 labelMove = new Vector2(labelNudge, 0);
            if (mShadow)
                mShadowTextBox.Draw(spriteBatch, mText.ToString(), pos + (labelMove + new Vector2(1, 1)), mCursorPos, cursor);
            mTextBox.Draw(spriteBatch, mText.ToString(), pos + labelMove, mCursorPos, cursor);
        }

        /// <summary>
        /// Backing events; DoInput and TypeKey check each for null before raising it.
        /// </summary>
        private event BasicEventCallback mOnEnterEvent;
        private event BasicEventCallback mOnTabEvent;
        private event BasicEventCallback mOnBackTabEvent;
        private event BasicEventCallback mOnCloseEvent;
        private event BasicEventCallback mOnKeyPressEvent;
    }
}

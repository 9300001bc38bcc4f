/*
 * Implements a key-binding capture control that shows a row of question marks and waits for the
 * player to press something. DoInput stays inert until a frame arrives with no keyboard, pad or
 * mouse input held, so the press that opened the control is not captured as the binding. After
 * that, it hands the first pressed key, pad button or mouse button to OnDone as a Binding, or
 * signals OnCancel on Escape. Draw only renders the placeholder through the text renderer chosen
 * from the wrap mode.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal
{
    public sealed class Getty : IGUIControl
    {
        private Vector2 mOrigin;
        private Vector2 mPosition;
        private float mWidth;
        private SpriteFont mFont;
        /// <summary>
        /// Becomes true the first time every input is released, and nothing here clears it, so the
        /// wait for release happens once per instance.
        /// </summary>
        private bool mReadyForInput = false;

        private ITextRenderer mStaticTextDisplay;

        private Vector2 mLabelStartPos;

        /// <summary>
        /// Placeholder text drawn for as long as the control is shown.
        /// </summary>
        public const string WaitingText = "???????";

        public Getty(Vector2 pos, float width, WrapMode wrapMode)
        {
            // Position is snapped through Utility before being stored, and width drives the wrap
            // width of the bounded renderers.
            mFont = Utility.LoadFont("colinsfont");
            mPosition = Utility.Snap(pos);
            mWidth = width;
            switch (wrapMode)
            {
                case WrapMode.Unbounded:
                    mStaticTextDisplay = new TextBoxUnbounded(mFont, Color.White);
                    break;
                case WrapMode.WindowBound:
                    // The bounded renderers get 20 fewer units than the control width, e.g. a
                    // width of 200 wraps or slides at 180.
                    mStaticTextDisplay = new TextBoxSlidingWindow(mFont, Color.White, mWidth - 20);
                    break;
                case WrapMode.MultiLine:
                    mStaticTextDisplay = new TextBoxMultiLine(mFont, Color.White, mWidth - 20, int.MaxValue);
                    break;
            }

            mLabelStartPos = new Vector2(0, 0);

        }

        #region IGUIControl Members

        private event BasicEventCallback mOnDoneEvent;
        private event BasicEventCallback mOnCancelEvent;

        public event BasicEventCallback OnDone
        {
            add { mOnDoneEvent += value; }
            remove { mOnDoneEvent -= value; }
        }

        public event BasicEventCallback OnCancel
        {
            add { mOnCancelEvent += value; }
            remove { mOnCancelEvent -= value; }
        }

        public Vector2 Position
        {
            get { return mPosition; }
        }

        public bool Hide { get; set; }

        public bool WantsToHogInput
        {
            get { return true; }
        }

        public bool Hovering
        {
            get { return false; }
        }

        public bool GreyOut { get; set; }

        public bool DoInput(GameTime gameTime, KeyboardState keyboardState,
            BririniaPadState bririniaPadState, MouseState mouseState)
        {

            // While armed and visible the control consumes input every frame, returning true even
            // when nothing is pressed, so other controls see nothing.
            if (mReadyForInput && !Hide)
            {
                if (keyboardState.IsKeyDown(Keys.Escape))
                {
                    // With no cancel handler attached, Escape is swallowed without raising
                    // anything and the method still returns true below.
                    if (mOnCancelEvent != null)
                    {
                        // Cancel is reported as an empty Binding rather than a separate result
                        // type.
                        mOnCancelEvent(this, new GettyEventArgs(new Binding()));
                        return true;
                    }
                }
                else
                {
                    // Sources are checked in a fixed order: keyboard, then pad, then mouse. Only
                    // the first entry of each list is used, so if two keys are held at once, just
                    // the first one returned wins.
                    List<Keys> keysPressed = Utility.GetPressedKeys(keyboardState);
                    if (keysPressed.Count > 0)
                    {
                        mOnDoneEvent(this, new GettyEventArgs(new Binding(keysPressed[0])));
                        return true;
                    }

                    Buttons[] bririniaPadButtonsPressed = bririniaPadState.GetPressedButtons();
                    if (bririniaPadButtonsPressed.Length > 0)
                    {
                        mOnDoneEvent(this, new GettyEventArgs(new Binding(bririniaPadButtonsPressed[0])));
                        return true;
                    }

                    MouseButtons[] mouseButtonsPressed = BririniaMouse.GetPressedMouseButtons(mouseState);
                    if (mouseButtonsPressed.Length > 0)
                    {
                        mOnDoneEvent(this, new GettyEventArgs(new Binding(mouseButtonsPressed[0])));
                        return true;
                    }
                }
                return true;
            }

            // Arming happens on a later frame than the release, so the release frame itself never
            // produces a binding.
            if (Utility.IsNoInputsAtAll(keyboardState, mouseState, bririniaPadState))
            {
                mReadyForInput = true;
            }

            return false;
        }

        public void Update(GameTime gameTime)
        {
            
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 upperLeftCorner)
        {
            // The origin is refreshed even when hidden so it tracks the parent's corner.
            mOrigin = upperLeftCorner + mPosition;
            if (Hide)
            {
                return;
            }
            // Label offset is zero, so the text starts at the control's origin.
            mStaticTextDisplay.Draw(spriteBatch, WaitingText, mOrigin + mLabelStartPos, 0, "");
        }
        #endregion
    }

    public sealed class GettyEventArgs : EventArgs
    {
        /// <summary>
        /// Exposed as a read-only field, so handlers read the captured binding but cannot replace
        /// it.
        /// </summary>
        public readonly Binding Binding;

        public GettyEventArgs(Binding binding)
        {
            Binding = binding;
        }
    }
}

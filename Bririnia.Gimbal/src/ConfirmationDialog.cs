/*
 * Shows a centered dialog box with one line of text and two labelled buttons. The constructor
 * stores the text and labels and places the box. ScreenLoadContent then loads the font and
 * backdrop, builds both buttons and only after that reports LoadIsComplete. Once input is
 * accepted, each button's click handler hands control back to the screen manager and then raises
 * OnAccept or OnReject. Button positions are local to the box, and mPosition is added to them when
 * they are drawn.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal
{
    public sealed class ConfirmationDialog : IScreen
    {
        #region Implementation

        bool mLoadIsComplete;
        /// <summary>
        /// Stays false until a frame comes with no key or mouse button down, so a key still held
        /// from the screen that opened the dialog cannot act on it.
        /// </summary>
        bool mReadyForInput;

        SpriteFont mFont;

        StretchyBox mDialogBackdrop;
        Vector2 mPosition;
        Vector2 mDimensions;
        List<IGUIControl> mControls;

        string mText = "The programmer forgot to put any text in here.";
        string mAcceptLabel;
        string mRejectLabel;

        event BasicEventCallback mOnAcceptEvent;
        event BasicEventCallback mOnRejectEvent;

        #endregion

        #region Interface

        public ConfirmationDialog(string text, string acceptLabel, string rejectLabel)
        {
            mDialogBackdrop = new StretchyBox("window_box");
            mDimensions = new Vector2(350.0f, 200.0f);
            mPosition = Utility.ScreenCenter;
            // Center reads mDimensions, so the size must be set before this line. With 350 by 200,
            // Center is (175, 100), and the box's top-left sits that far up and to the left of the
            // screen center.
            mPosition -= Center;
            mPosition = Utility.Snap(mPosition);
            mControls = new List<IGUIControl>();
            mText = text;
            mAcceptLabel = acceptLabel;
            mRejectLabel = rejectLabel;
        }

        public ConfirmationDialog(string text)
            : this(text, "Okay", "Cancel")
        {

        }

        public event BasicEventCallback OnAccept
        {
            add { mOnAcceptEvent += value; }
            remove { mOnAcceptEvent -= value; }
        }

        public event BasicEventCallback OnReject
        {
            add { mOnRejectEvent += value; }
            remove { mOnRejectEvent -= value; }
        }

        public bool LoadAsynchronously
        {
            get { return false; }
        }

        public IScreen LoadingScreen
        {
            // A new loading screen is built on every read.
            get { return new LightLoadingScreen(this); }
        }

        public bool LoadIsComplete
        {
            get { return mLoadIsComplete; }
        }

        public bool ShowsThrough
        {
            get { return true; }
        }

        public bool ShowsMouse
        {
            get { return true; }
        }

        #endregion

        #region Button callbacks

        public void OkayButtonCallback(object sender, EventArgs e)
        {
            GimbalGameManager.ScreenManager.RelinquishControl(this);

            if (mOnAcceptEvent != null)
            {
                // Handlers receive the dialog itself as sender, not the button that was clicked.
                mOnAcceptEvent(this, new EventArgs());
            }
        }

        public void CancelButtonCallback(object sender, EventArgs e)
        {
            GimbalGameManager.ScreenManager.RelinquishControl(this);

            if (mOnRejectEvent != null)
            {
                mOnRejectEvent(this, new EventArgs());
            }
        }

        #endregion

        #region IGameScreen Members

        public void ScreenLoadContent()
        {
            mFont = Utility.LoadFont("colinsfont");
            mDialogBackdrop.LoadContent();

            // Both buttons sit 0.4 of the height below the box center and 60 pixels to either side
            // of it. For a 350 by 200 box that is local (115, 180) and (235, 180).
            Vector2 buttonOffset = new Vector2(0, mDimensions.Y * 0.4f);
            Vector2 buttonSize= new Vector2(60, 30);
            
            Button okayButton = new Button(Center + buttonOffset - new Vector2(60, 0), buttonSize, true);
            okayButton.OnClick += new BasicEventCallback(OkayButtonCallback);
            okayButton.Label = mAcceptLabel;
            mControls.Add(okayButton);

            Button cancelButton = new Button(Center + buttonOffset + new Vector2(60, 0), buttonSize, true);
            cancelButton.OnClick += new BasicEventCallback(CancelButtonCallback);
            cancelButton.Label = mRejectLabel;
            mControls.Add(cancelButton);

            // Set last, so the screen is reported loaded only once both buttons exist.
            mLoadIsComplete = true;
        }

        public void ScreenInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
        {
            if (mReadyForInput)
            {
                foreach (IGUIControl control in mControls)
                {
                    // Controls get the input before the keys below are checked, so a click and a
                    // key press in the same frame can both act.
                    control.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);
                }

                if (keyboardState.IsKeyDown(Keys.Escape))
                {
                    // Escape closes the dialog without raising OnReject; within this class only
                    // the cancel button's callback raises it. Enter takes the same path as the
                    // accept button.
                    GimbalGameManager.ScreenManager.RelinquishControl(this);
                }

                if (keyboardState.IsKeyDown(Keys.Enter))
                {
                    OkayButtonCallback(this, new EventArgs());
                }
            }
            else
            {
                if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState))
                {
                    mReadyForInput = true;
                }
            }
        }

        /// <summary>
        /// Half the box size, which is the box's own center in local coordinates, not the screen
        /// center.
        /// </summary>
        Vector2 Center
        {
            get { return mDimensions / 2.0f; }
        }

        public void ScreenUpdate(GameTime gameTime)
        {
            foreach (IGUIControl control in mControls)
            {
                control.Update(gameTime);
            }
        }

        public void ScreenDraw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend,
                SpriteSortMode.Deferred,
                SaveStateMode.None);

            mDialogBackdrop.Draw(spriteBatch, mPosition, mDimensions);

            Vector2 textPosition = Utility.CenterText(mFont, Center, mText);
            // The text is centered in the box and then raised by a fifth of the height, 40 pixels
            // for a 200-high box, to leave room for the buttons.
            textPosition += new Vector2(0, -mDimensions.Y / 5);
            spriteBatch.DrawString(mFont,
                mText,
                textPosition + mPosition,
                Color.White,
                0.0f,
                Vector2.Zero,
                1.0f,
                SpriteEffects.None,
                0.0f);

            Vector2 hackPosition = mPosition;
            foreach (IGUIControl control in mControls)
            {
                // Controls draw after the backdrop and text, so they appear on top, and each is
                // offset by the box position.
                control.Draw(gameTime, spriteBatch, hackPosition);
            }

            spriteBatch.End();
        }

        public void CrashCloseEverything()
        {

        }

        public string MusicTrackName
        {
            get { return null; }
        }

        public void StopSounds()
        {

        }

        #endregion

        public void ScreenWakeUpDudeYoureOn(GameTime gameTime)
        {
        }
    }
}

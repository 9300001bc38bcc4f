/*
 * Shows a small centred dialog holding the server's name, a password box pre-filled with the saved
 * password, and Ok and Cancel buttons. Ok stores the typed text as the client's saved password,
 * closes this screen and pushes a JoinerScreen built from the same join arguments and server
 * table, so the join is tried again. Cancel or Escape only closes the dialog. Content is built
 * synchronously in ScreenLoadContent, and input is ignored until no key or mouse button is held.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// Shown when a server refuses the join with "Incorrect Password": asks for the password,
    /// keeps it as the saved password the client sends, and tries the same server again.
    /// </summary>
    public sealed class PasswordScreen : IScreen
    {
        bool mLoadIsComplete;
        bool mReadyForInput;

        StretchyBox mDialogBackdrop;

        Vector2 mPosition;
        Vector2 mDimensions;

        List<IGUIControl> mControls;
        TextBox mPasswordTextBox;

        /// <summary>
        /// Kept to hand to the new JoinerScreen when Ok is chosen.
        /// </summary>
        JoinGameEventArgs mJoinArguments;
        ServerTable mServerTable;

        public PasswordScreen(JoinGameEventArgs joinArguments, ServerTable serverTable)
        {
            this.mJoinArguments = joinArguments;
            this.mServerTable = serverTable;

            this.mDialogBackdrop = new StretchyBox("window_box");
            this.mDimensions = new Vector2(350f, 200f);
            // Centre minus half the size puts the box in the middle of the screen; e.g. with a
            // screen centre of (640, 360), the top left is (465, 260).
            this.mPosition = Utility.Snap(Utility.ScreenCenter - this.mDimensions / 2.0f);

            this.mControls = new List<IGUIControl>();
        }

        public bool LoadAsynchronously
        {
            get { return false; }
        }

        public IScreen LoadingScreen
        {
            // Makes a new loading screen on each read.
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

        public void OkayButtonCallback(object sender, EventArgs e)
        {
            // Saved before the screen change, so the JoinerScreen pushed next starts with this
            // text as the saved password.
            GimbalGameManager.ClientOptions.SavedPassword = this.mPasswordTextBox.Text;
            GimbalGameManager.ScreenManager.RelinquishControl(this, false);
            GimbalGameManager.ScreenManager.PushScreen(new JoinerScreen(this.mJoinArguments, this.mServerTable));
        }

        public void CancelButtonCallback(object sender, EventArgs e)
        {
            // Closes the dialog without touching the saved password and without retrying the join.
            GimbalGameManager.ScreenManager.RelinquishControl(this, false);
        }

        public void ScreenLoadContent()
        {
            this.mDialogBackdrop.LoadContent();

            // Control positions are relative to the dialog's top left, because ScreenDraw passes
            // mPosition to each control.
            Label titleLabel = new Label(new Vector2(0f, 0f), 300f, WrapMode.Unbounded);
            titleLabel.Text = this.mJoinArguments.ServerEntry.Name + "\nneeds a password.";
            this.mControls.Add(titleLabel);

            this.mPasswordTextBox = new TextBox(new Vector2(0f, 60f), 300f);
            // Pre-filled, so a password entered earlier only needs confirming.
            this.mPasswordTextBox.Text = GimbalGameManager.ClientOptions.SavedPassword;
            this.mPasswordTextBox.FireItUp();
            this.mControls.Add(this.mPasswordTextBox);

            Vector2 buttonDimensions = new Vector2(60f, 30f);

            // Both buttons sit 52 above the bottom edge, at y = 200 - 52 = 148 in dialog space.
            Button okButton = new Button(new Vector2(0f, this.mDimensions.Y - 52f), buttonDimensions, false);
            okButton.OnClick += this.OkayButtonCallback;
            okButton.Label = "Ok";
            this.mControls.Add(okButton);

            Button cancelButton = new Button(new Vector2(123f, this.mDimensions.Y - 52f), buttonDimensions, false);
            cancelButton.OnClick += this.CancelButtonCallback;
            cancelButton.Label = "Cancel";
            cancelButton.SoundName = "bink_low";
            this.mControls.Add(cancelButton);

            // Set last, once every control exists.
            this.mLoadIsComplete = true;
        }

        public void ScreenInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
        {
            // Waits for every key to be up, so the key that led here does not carry over.
            if (!mReadyForInput)
            {
                // Stays false while any key or button is down; the input for this frame is dropped
                // either way.
                mReadyForInput = Utility.IsNoDownKeysAtAll(keyboardState, mouseState);
                return;
            }

            foreach (IGUIControl control in mControls)
            {
                // The controls get this frame's input before the Escape and Enter checks.
                control.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);
            }

            // Escape is checked first, so holding both keys cancels.
            if (keyboardState.IsKeyDown(Keys.Escape))
            {
                CancelButtonCallback(null, null);
            }
            else if (keyboardState.IsKeyDown(Keys.Enter))
            {
                OkayButtonCallback(null, null);
            }
        }

        public void ScreenUpdate(GameTime gameTime)
        {
            foreach (IGUIControl control in this.mControls)
            {
                control.Update(gameTime);
            }
        }

        public void ScreenDraw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // The backdrop is drawn before the controls so that they appear on top of it.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

            this.mDialogBackdrop.Draw(spriteBatch, this.mPosition, this.mDimensions);

            for (int i = 0; i < this.mControls.Count; ++i)
            {
                this.mControls[i].Draw(gameTime, spriteBatch, this.mPosition);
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

        public void ScreenWakeUpDudeYoureOn(GameTime gameTime)
        {
        }
    }
}

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal
{
	/// <summary>
	/// * Confirm Ban Screen
    /// 
    /// A game state that comes up when you select a player in the lobby
    /// and dare click "Ban".
    /// 
	/// </summary>
	public sealed class ConfirmBan : IScreen
	{
        bool mLoadIsComplete = false;
        /// <summary>
        /// Input is ignored until every key and mouse button is released, so the click or key that
        /// opened the dialog is not taken as input here.
        /// </summary>
        bool mReadyForInput = false;

        SpriteFont mFont;

        StretchyBox mDialogBackdrop;
        Vector2 mPosition;
        Vector2 mDimensions;

        Player mBanSubject;
        Label mLabel;
        TextBox mReasonTextBox;
        TextBox mDurationTextBox;
        CheckBox mBySerialNumber;
        CheckBox mByIP;

        List<IGUIControl> mControls;

        internal ConfirmBan(Player banSubject)
        {
            mDialogBackdrop = new StretchyBox("window_box");
            mDimensions = new Vector2(450f, 300f);
            mPosition = Utility.ScreenCenter;
            // Offsets by half the dialog size so the dialog is centred, then snapped to whole
            // pixels.
            mPosition -= Center;
            mPosition = Utility.Snap(mPosition);

            mControls = new List<IGUIControl>();

            mBanSubject = banSubject;
        }

        #region IScreen Members

        /// <summary>
		/// If you span threads the graphics card might freak and crash.
		/// </summary>
		public bool LoadAsynchronously
		{
			get { return false; }
		}

		/// <summary>
		/// What screen do I show when loading this screen?
		/// </summary>
		public IScreen LoadingScreen
		{
			get { return new LightLoadingScreen(this); }
		}

		/// <summary>
		/// Am I done yet?
		/// </summary>
		public bool LoadIsComplete
		{
			get { return mLoadIsComplete; }
		}

		/// <summary>
		/// Do we show screens under this one?
		/// </summary>
		public bool ShowsThrough
		{
			get { return true; }
		}

		/// <summary>
		/// Do we need to see the mouse?
		/// </summary>
		public bool ShowsMouse
		{
			get { return true; }
		}

        /// <summary>
        /// The hours box is checked first; then the dialog closes, so it goes away even if the
        /// subject has already left and has no Soul.
        /// </summary>
        public void OkayButtonCallback(object sender, EventArgs e)
        {
            // The hours box is parsed here as well as on Enter, so text typed without pressing
            // Enter is still used.
            int hours;
            try
            {
                hours = Utility.IntParse(mDurationTextBox.Text);
            }
            catch
            {
                mDurationTextBox.Text = "48";
                IScreen notNumbers = new Dialog("Please use a round number of hours.");
                GimbalGameManager.ScreenManager.PushScreen(notNumbers);
                HaltInputCallback(this, new EventArgs());
                return;
            }

            GimbalGameManager.ScreenManager.RelinquishControl(this, false);
            if (mBanSubject != null && mBanSubject.Soul != null)
            {
                Ban banAttribute = new Ban();
                banAttribute.Name = mBanSubject.Name;
                if (mBySerialNumber.State)
                    banAttribute.SerialNumber = mBanSubject.Soul.SerialNumber;
                if (mByIP.State)
                    banAttribute.IP = mBanSubject.Soul.Connection.RemoteEndpoint.Address.ToString();
                banAttribute.Reason = mReasonTextBox.Text;
                banAttribute.ExpiresDate = DateTime.Now.AddHours(hours);

                GimbalGameManager.GimbalInstance.BanPlayer(mBanSubject, banAttribute);

                Dialog yay = new Dialog(
                    banAttribute.Name + " has been banned.\n\n\n" +
                    "Your ban list is located at:\nBanList.xml");
                GimbalGameManager.ScreenManager.PushScreen(yay);
            }
        }

        public void HaltInputCallback(object sender, EventArgs e)
        {
            mReadyForInput = false;
        }

        private void CancelButtonCallback(object sender, EventArgs e)
        {
            GimbalGameManager.ScreenManager.RelinquishControl(this, false);
        }

        /// <summary>
        /// A non-numeric duration is reset to the 48-hour default and the user is told why; either
        /// way typing input is halted.
        /// </summary>
        private void DurationCallback(object sender, EventArgs e)
        {
            TextBoxEventArgs actualEvent = e as TextBoxEventArgs;
            TextBox theSender = (TextBox)sender;
            if (actualEvent != null)
            {
                try
                {
                    int numBans = Utility.IntParse(actualEvent.Text);
                }
                catch
                {
                    theSender.Text = "48";
                    IScreen notNumbers = new Dialog("Please use a round number of hours.");
                    GimbalGameManager.ScreenManager.PushScreen(notNumbers);
                    // Halting input makes the dialog wait for all keys to be released before
                    // accepting input again.
                    HaltInputCallback(this, new EventArgs());
                    return;
                }
            }

            HaltInputCallback(this, new EventArgs());
        }

        /// <summary>
        /// The two checkboxes act as a pair: ticking one sets the other to the opposite state, so
        /// exactly one ban method is chosen.
        /// </summary>
        private void CheckboxCallback(object sender, EventArgs e)
        {
            CheckBox checkbox = sender as CheckBox;
            if (checkbox == mBySerialNumber)
                mByIP.State = !mBySerialNumber.State;
            else
                mBySerialNumber.State = !mByIP.State;
        }
        /// <summary>
		/// Raises content load events.
		/// </summary>
		public void ScreenLoadContent()
        {
            mFont = Utility.LoadFont("colinsfont");

            mDialogBackdrop.LoadContent();

            Vector2 buttonDims = new Vector2(50f, 10f);
            Button cancelButton = new Button(
                new Vector2(mDimensions.X - 150f, mDimensions.Y - 5f), 
                buttonDims);
            cancelButton.OnClick += CancelButtonCallback;
            cancelButton.Label = "Cancel";
            cancelButton.SoundName = "bink_low";
            mControls.Add(cancelButton);

            Button okayButton = new Button(
                new Vector2(mDimensions.X - 40f, mDimensions.Y - 5f), 
                buttonDims);
            okayButton.OnClick += OkayButtonCallback;
            okayButton.Label = "Ban";
            mControls.Add(okayButton);

            Vector2 basePoint = new Vector2(0,0);
            mLabel = new Label(basePoint, 100f, WrapMode.Unbounded);
            mLabel.Text = "Ban " + mBanSubject.Name + "?";
            mControls.Add(mLabel);
            basePoint += new Vector2(0, 50);

            mBySerialNumber = new CheckBox(basePoint + new Vector2(150f, 25f));
            mBySerialNumber.Label = "By Serial Number";
            mBySerialNumber.State = true;
            mBySerialNumber.OnClick += CheckboxCallback;
            mControls.Add(mBySerialNumber);

            mByIP = new CheckBox(basePoint + new Vector2(360f, 25f));
            mByIP.Label = "By IP";
            mByIP.OnClick += CheckboxCallback;
            mControls.Add(mByIP);

            // Width 100 and a 10-character limit for the hours field; it starts at the same 48
            // hours DurationCallback falls back to.
            mDurationTextBox = new TextBox(basePoint, 100f, 10, 0, WrapMode.MultiLine, true, mFont, Color.White);
            mDurationTextBox.Label = "Hours";
            mDurationTextBox.Text = "48";
            mDurationTextBox.OnEnter += DurationCallback;
            mControls.Add(mDurationTextBox);

            basePoint += new Vector2(0, 60);
            mReasonTextBox = new TextBox(basePoint, 444f, 128, 0, WrapMode.MultiLine, true, mFont, Color.White);
            mReasonTextBox.Label = "Reason";
            mReasonTextBox.Text = "Being a goof ball.";
            mReasonTextBox.OnEnter += HaltInputCallback;
            mControls.Add(mReasonTextBox);

            mLoadIsComplete = true;
		}

		/// <summary>
		/// Called every Update() if this is the active screen in the ScreenManager.
		/// </summary>
		public void ScreenInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
		{
            if (mReadyForInput)
            {
                foreach (IGUIControl control in mControls)
                {
                    control.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);
                }

                // A control may have halted input during DoInput, e.g. Enter in a text box; stop
                // here so that same Enter does not also confirm the ban.
                if (!mReadyForInput) return;

                if (keyboardState.IsKeyDown(Keys.Escape))
                {
                    GimbalGameManager.ScreenManager.RelinquishControl(this, false);
                }
                if (keyboardState.IsKeyDown(Keys.Enter))
                {
                    OkayButtonCallback(this, new EventArgs());
                }
            }
            else if(Utility.IsNoDownKeysAtAll(keyboardState, mouseState))
            {
                mReadyForInput = true;
            }
		}

		/// <summary>
		/// Called every Update() if this is the active screen in the ScreenManager.
		/// </summary>
		public void ScreenUpdate(GameTime gameTime)
		{
            foreach (IGUIControl control in mControls)
            {
                control.Update(gameTime);
            }
		}

        private Vector2 Center
        {
            get { return mDimensions / 2f; }
        }

		/// <summary>
		/// Called by Draw().
		/// </summary>
		public void ScreenDraw(GameTime gameTime, SpriteBatch spriteBatch)
		{
            // Controls are drawn relative to the dialog position, so their constructor coordinates
            // are offsets within the dialog.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

            mDialogBackdrop.Draw(spriteBatch, mPosition, mDimensions);
            Vector2 position = mPosition;
            foreach (IGUIControl control in mControls)
            {
                control.Draw(gameTime, spriteBatch, position);
            }
            spriteBatch.End();
		}

        public void CrashCloseEverything()
        { }

        /// <summary>
        /// What music track is playing on the ban confirmation screen?
        /// ConfirmBan never plays music. This property always
        /// returns null.
        /// </summary>
        public string MusicTrackName
        {
            get { return null; }
        }

        public void StopSounds()
        { }

        /// <summary>
        /// When we go from a transparant game state to a full, active, or partially transparant game state,
        /// the game state may need to do things like position the mouse in it's internal proper place, so that
        /// The mouse is now at the center of a selection button, or something like that.
        /// </summary>
        /// <param name="gameTime">The very important gamd clock</param>
        public void ScreenWakeUpDudeYoureOn(GameTime gameTime)
        { }
		#endregion
    }
}

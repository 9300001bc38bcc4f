/*
 * Dialog for editing a server's message of the day, centred on screen. It writes the result into
 * the ServerOptions object it was given rather than a copy of its own. ScreenLoadContent builds
 * every control once, with positions relative to the dialog corner; ScreenInput routes input to
 * the controls, and ScreenDraw offsets them by mPosition. Input stays blocked until all keys and
 * mouse buttons are released, and Done, Cancel or Escape each hand control back to the screen
 * manager.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;

namespace Bririnia.Gimbal
{
	/**
	 * @class MOTDScreen
	 */
	public sealed class MOTDScreen : IScreen
	{
		bool mLoadIsComplete = false;
		/// <summary>
		/// Starts false and is cleared again by HaltInputCallback, so a key still held from opening
		/// the screen, or from pressing Enter in the text box, is not fed into the controls.
		/// </summary>
		bool mReadyForInput = false;
		SpriteFont mFont;
		StretchyBox mDialogBackdrop;
		Texture2D mBlackTexture;
		Texture2D mHeadingTexture;
		StretchyBox mTextBoxBorder;
		Vector2 mPosition;
		Vector2 mDimensions;
		List<IGUIControl> mControls;

		ServerOptions mTempOptions;
		TextBox mMOTDTextBox;

		public MOTDScreen(ServerOptions tempOptions)
		{
			mDialogBackdrop = new StretchyBox("window_box");
			mDimensions = new Vector2(600, 520);
			// The 600 by 520 dialog is centred, so its corner sits 300 left of and 260 above the
			// screen centre before snapping.
			mPosition = Utility.ScreenCenter - mDimensions / 2f;
			mPosition = Utility.Snap(mPosition);
			mControls = new List<IGUIControl>();
			mTempOptions = tempOptions;
		}

		public bool LoadAsynchronously { get { return true; } }
		public IScreen LoadingScreen { get { return new LightLoadingScreen(this); } }
		public bool LoadIsComplete { get { return mLoadIsComplete; } }
		public bool ShowsThrough { get { return true; } }
		public bool ShowsMouse { get { return true; } }

		public void HaltInputCallback(object sender, EventArgs e)
		{
			mReadyForInput = false;
		}


		public void DoneButtonCallback(object sender, EventArgs e)
		{
			// Done stores the current text. Cancel below does not undo text already stored by an
			// Enter in the text box.
			mTempOptions.MOTD = this.mMOTDTextBox.Text;
			GimbalGameManager.ScreenManager.RelinquishControl(this, false);
		}

		public void CancelButtonCallback(object sender, EventArgs e)
		{
			GimbalGameManager.ScreenManager.RelinquishControl(this, false);
		}

		public void MOTDChangeCallback(object sender, EventArgs e)
		{
			// Text is stored only when the event carries TextBoxEventArgs, but input is halted
			// either way.
			TextBoxEventArgs tbea = e as TextBoxEventArgs;
			if (tbea != null)
			{
				mTempOptions.MOTD = mMOTDTextBox.Text;
			}
			HaltInputCallback(this, new EventArgs());
		}

		public void ScreenLoadContent()
		{
			mFont = Utility.LoadFont("colinsfont");
			mBlackTexture = Utility.LoadTexture("white");
			mHeadingTexture = Utility.LoadTexture("heading_motd");

			mTextBoxBorder = new StretchyBox("textbox");
			mTextBoxBorder.LoadContent();
			mDialogBackdrop.LoadContent();

			float width = mDimensions.X;
			float height = mDimensions.Y;


			//add a nice heading
			Label headingLabelA = new Label(new Vector2(220, -13), mDimensions.X - 200, WrapMode.MultiLine, "colinsfont", Color.White);
			headingLabelA.Text = "Create a customized \"Message Of The Day\" for your game server.";
			mControls.Add(headingLabelA);

			Vector2 Clickdim = new Vector2(50, 10);
			// The buttons sit at (450, 515) and (560, 515) relative to the dialog corner, 5 above
			// its bottom edge.
			Button canceButton = new Button(new Vector2(width - 150, height - 5), Clickdim);
			canceButton.OnClick += CancelButtonCallback;
			canceButton.Label = "Cancel";
			canceButton.SoundName = "bink_low";
			mControls.Add(canceButton);

			Button doneButton = new Button(new Vector2(width - 40, height - 5), Clickdim);
			doneButton.OnClick += DoneButtonCallback;
			doneButton.Label = "Done";
			mControls.Add(doneButton);


			//the textbox for the message of the day
			float CommTextboxX = 0;
			float CommLabelY = 50;
			mMOTDTextBox = new TextBox(new Vector2(CommTextboxX, CommLabelY), 540, 260, 10, WrapMode.MultiLine, false, Utility.ColinsFont, Color.White);
			mMOTDTextBox.Label = "";
			mMOTDTextBox.LineBreaksAllowed = true;
			mMOTDTextBox.OnEnter += MOTDChangeCallback;
			// Seeded with the options' current message, so the box opens showing whatever text is
			// already stored there.
			mMOTDTextBox.Text = mTempOptions.MOTD;
			mMOTDTextBox.FireItUp();
			mControls.Add(mMOTDTextBox);

			mLoadIsComplete = true;
		}

		public void ScreenInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
		{
			// While not ready, each call only checks whether every key and button is up, and input
			// resumes on the next call after that.
			if (mReadyForInput)
			{
				foreach (IGUIControl control in mControls)
				{
					control.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);
				}
				if (keyboardState.IsKeyDown(Keys.Escape))
				{
					GimbalGameManager.ScreenManager.RelinquishControl(this, false);
				}
			}
			else if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState))
			{
				mReadyForInput = true;
			}
		}

		Vector2 Center
		{
			get { return mPosition + mDimensions / 2f; }
		}

		public void ScreenUpdate(GameTime gameTime)
		{
			// Controls keep updating every frame even while input is halted.
			foreach (IGUIControl control in mControls)
			{
				control.Update(gameTime);
			}
		}

		public void ScreenDraw(GameTime gameTime, SpriteBatch spriteBatch)
		{
			spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

			mDialogBackdrop.Draw(spriteBatch, mPosition, mDimensions);
			mDialogBackdrop.Draw(spriteBatch, mPosition, mDimensions);
			spriteBatch.Draw(mHeadingTexture, mPosition + new Vector2(-20, -25), Color.White);

			foreach (IGUIControl control in mControls)
			{
				control.Draw(gameTime, spriteBatch, mPosition);
			}

			spriteBatch.End();
		}

		public void CrashCloseEverything() {}

		public string MusicTrackName { get { return null; } }
		public void StopSounds() { }
		public void ScreenWakeUpDudeYoureOn(GameTime gameTime) { }
	}
}

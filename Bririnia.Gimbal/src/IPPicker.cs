/*
 * A dialog screen that asks for a server host name or IP address and a port. ScreenLoadContent
 * builds labels, two text boxes and two buttons into mControls, which ScreenInput, ScreenUpdate
 * and ScreenDraw then walk. Okay, from the button or Enter, resolves the host through DNS and
 * parses the port. On success it gives up control and raises OnFinished with IPPickerEventArgs; on
 * failure it pushes an error Dialog and halts input. After any halt, input is ignored until all
 * keys and mouse buttons are released.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal
{
	public sealed class IPPicker : IScreen
	{
		bool mLoadIsComplete;
		/// <summary>
		/// Starts false and is cleared by HaltInputCallback; ScreenInput sets it again only once
		/// nothing is held down.
		/// </summary>
		bool mReadyForInput;

		SpriteFont mFont;
		StretchyBox mDialogBackdrop;

		Vector2 mPosition;
		Vector2 mDimensions;

		List<IGUIControl> mControls;
		TextBox mIPTextBox;
		TextBox mPortTextBox;

		/// <summary>
		/// Raised only by a successful OkayButtonCallback; Cancel and Escape close the screen
		/// without raising it.
		/// </summary>
		public event BasicEventCallback OnFinished;

		#region IScreen implementation for drawing

		/// <summary>
		/// Centers the fixed 350 by 220 box by subtracting half its size from the screen center,
		/// then passes the result through Utility.Snap.
		/// </summary>
		public IPPicker()
		{
			this.mDialogBackdrop = new StretchyBox("window_box");

			this.mDimensions = new Vector2(350f, 220f);

			this.mPosition = Utility.ScreenCenter;

			this.mPosition -= Center;
			this.mPosition = Utility.Snap(this.mPosition);

			this.mControls = new List<IGUIControl>();
		}

		public bool LoadAsynchronously
		{
			get
			{
				return false;
			}
		}

		public IScreen LoadingScreen
		{
			get
			{
				return new LightLoadingScreen(this);
			}
		}

		public bool LoadIsComplete
		{
			get
			{
				return mLoadIsComplete;
			}
		}

		public bool ShowsThrough
		{
			get
			{
				return true;
			}
		}

		public bool ShowsMouse
		{
			get
			{
				return true;
			}
		}

		#endregion // IScreen implementation for drawing

		#region GUI callbacks

		#region Buttons and things
		/// <summary>
		/// The text counts as valid when DNS returns at least one address; any exception from the
		/// lookup counts as invalid. Host names other than localhost are replaced by their first
		/// resolved address.
		/// </summary>
		public void OkayButtonCallback(object sender, EventArgs e)
		{
			string ipAddress = this.mIPTextBox.Text;
			int portNumber;

			bool mHasValidDNS = false;
			try
			{
				System.Net.IPAddress[] mAddresses = System.Net.Dns.GetHostAddresses(ipAddress);
				if (mAddresses.Length > 0)
				{
					mHasValidDNS = true;

					//Our current system uses "localhost", however this fails in XNA
					//Therefore, switch localhost to 127.0.0.1 which is a universal localhost IP address
					if (String.Compare(ipAddress, "localhost", true) == 0)
						ipAddress = "127.0.0.1";
					else
						ipAddress = mAddresses[0].ToString();
				}
			}
			catch
			{
			}

			// Halting input keeps the key or click that triggered this from reaching the controls
			// again before it is released.
			if (mHasValidDNS == false)
			{
				var mDialog = new Dialog("Gimbal could not validate your IP or host name.\n\nPlease check your typing and network connection.", 350, 220);
				GimbalGameManager.ScreenManager.PushScreen(mDialog);

				this.HaltInputCallback(this, new EventArgs());
				return;
			}

			// Any exception from Utility.IntParse is treated as a non-numeric port.
			try
			{
				portNumber = Utility.IntParse(this.mPortTextBox.Text);
			}
			catch
			{
				var mDialog = new Dialog("Please use round number for the Port.", 350, 220);
				GimbalGameManager.ScreenManager.PushScreen(mDialog);

				this.HaltInputCallback(this, new EventArgs());
				return;
			}

			// Control is released before OnFinished fires, so the handler runs after this screen
			// has been given up.
			GimbalGameManager.ScreenManager.RelinquishControl(this, false);
			this.OnFinished(this, new IPPickerEventArgs(ipAddress, portNumber));
		}

		public void CancelButtonCallback(object sender, EventArgs e)
		{
			GimbalGameManager.ScreenManager.RelinquishControl(this, false);
		}

		/// <summary>
		/// Positions are relative to the dialog's top-left corner, because ScreenDraw passes
		/// mPosition as the parent position. The port box is prefilled with NetPort from a new
		/// ServerOptions.
		/// </summary>
		public void ScreenLoadContent()
		{
			this.mFont = Utility.LoadFont("colinsfont");
			this.mDialogBackdrop.LoadContent();

			Label titleLabel = new Label(new Vector2(0f, 0f), 300f, WrapMode.Unbounded);
			titleLabel.Text = "Please enter the IP address or\nhost name of the game server you\nwould like to add.";
			this.mControls.Add(titleLabel);

			float topMargin = 20.0f;

			Label messageLabel = new Label(new Vector2(0f, 96f + topMargin), 300f, WrapMode.Unbounded);
			messageLabel.Text = "Example: 192.168.0.13";
			this.mControls.Add(messageLabel);

			var buttonDimensions = new Vector2(60f, 30f);

			this.mIPTextBox = new TextBox(new Vector2(0f, 40f + topMargin), 240f);
			this.mIPTextBox.OnTab += this.TabCallback;
			this.mIPTextBox.OnBackTab += this.TabCallback;
			this.mIPTextBox.FireItUp();
			this.mControls.Add(this.mIPTextBox);

			this.mPortTextBox = new TextBox(new Vector2(260f, 40f + topMargin), 70f);
			this.mPortTextBox.OnTab += this.TabCallback;
			this.mPortTextBox.OnBackTab += this.TabCallback;
			ServerOptions op = new ServerOptions();
			this.mPortTextBox.Text = op.NetPort.ToString();
			this.mControls.Add(this.mPortTextBox);

			Label portLabel = new Label(new Vector2(260f, 96f + topMargin), 300f, WrapMode.Unbounded);
			portLabel.Text = "Port";
			this.mControls.Add(portLabel);

			// With a height of 220, both buttons sit at y 168 inside the dialog.
			Button okButton = new Button(new Vector2(0f, this.mDimensions.Y - 52f), buttonDimensions, false);
			okButton.OnClick += this.OkayButtonCallback;
			okButton.Label = "Ok";
			this.mControls.Add(okButton);

			Button cancelButton = new Button(new Vector2(123f, this.mDimensions.Y - 52f), buttonDimensions, false);
			cancelButton.OnClick += this.CancelButtonCallback;
			cancelButton.Label = "Cancel";
			cancelButton.SoundName = "bink_low";
			this.mControls.Add(cancelButton);

			this.mLoadIsComplete = true;
		}

		/// <summary>
		/// Tab and back-tab both move on through FireUpNextTextBox; input then halts so the same
		/// press is not handled twice.
		/// </summary>
		public void TabCallback(object sender, EventArgs e)
		{
			TextBox.FireUpNextTextBox(this.mControls, (TextBox)sender);

			this.HaltInputCallback(this, new EventArgs());
		}

		public void HaltInputCallback(object sender, EventArgs e)
		{
			this.mReadyForInput = false;
		}
		#endregion // Buttons and things

		/// <summary>
		/// Escape and Enter are checked after the controls have taken their input. Enter calls
		/// OkayButtonCallback with a null sender and null args.
		/// </summary>
		public void ScreenInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
		{
			if (mReadyForInput == false)
			{
				if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState) == true)
				{
					this.mReadyForInput = true;
				}

				return;
			}

			foreach (IGUIControl control in mControls)
			{
				control.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);
			}

			if (keyboardState.IsKeyDown(Keys.Escape) == true)
			{
				GimbalGameManager.ScreenManager.RelinquishControl(this, false);
			}

			if (keyboardState.IsKeyDown(Keys.Enter) == true)
			{
				this.OkayButtonCallback(null, null);
			}
		}

		private Vector2 Center
		{
			get
			{
				return this.mDimensions / 2.0f;
			}
		}
		#endregion

		#region ScreenUpdate
		public void ScreenUpdate(GameTime gameTime)
		{
			foreach (IGUIControl control in this.mControls)
			{
				control.Update(gameTime);
			}
		}
		#endregion

		#region ScreenDraw
		public void ScreenDraw(GameTime gameTime, SpriteBatch spriteBatch)
		{
			// The backdrop is drawn first so the controls appear on top of it.
			spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

			this.mDialogBackdrop.Draw(spriteBatch, this.mPosition, this.mDimensions);

			Vector2 parentPosition = this.mPosition;

			for (int i = 0; i < this.mControls.Count; ++i)
			{
				this.mControls[i].Draw(gameTime, spriteBatch, parentPosition);
			}

			spriteBatch.End();
		}
		#endregion

		#region Implementation IScreen

		/// <summary>
		/// The remaining IScreen members have nothing to do for this dialog.
		/// </summary>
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

		#endregion
	}
}

/*
 * Shows a bug-report dialog and sends its short description, severity and long description to an
 * error-reporting web service when Send is clicked. The constructor reloads client options and
 * centres the box, and ScreenLoadContent builds the controls before it marks loading complete.
 * Input is gated by mReadyForInput. It starts false, is set once nothing is held down, and is
 * cleared by each callback so the press that triggered it is not handled twice. Send pushes a
 * dialog over this screen: accepting the thanks dialog closes the screen, but after the error
 * dialog the screen stays open.
 */
using System.Collections.Generic;
using System;
using System.ServiceModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal
{
	public sealed class BugScreen : IScreen
	{
		#region data

		/// <summary>
		/// Set only at the end of ScreenLoadContent, after every control exists.
		/// </summary>
		bool mLoadIsComplete;
		bool mReadyForInput;
		
		SpriteFont mFont;
		StretchyBox mDialogBackdrop;
		Texture2D mBlackTexture;
		Texture2D mHeadingTexture;
		
		Vector2 mPosition;
		Vector2 mDimensions;
		List<IGUIControl> mControls;
		
		ClientOptions mTempOptions;
		
		TextBox tb_name;
		TextBox tb_descr;
		Selector mSeveritySelector;
		
		#endregion
		
		public BugScreen()
		{
			mDialogBackdrop = new StretchyBox("window_box");
			mDimensions = new Vector2(800, 510);
			// Centres the 800x510 box: ScreenCenter minus (400, 255), then snapped.
			mPosition = Utility.ScreenCenter - mDimensions / 2;
			mPosition = Utility.Snap(mPosition);
			mControls = new List<IGUIControl>();

			// Stored options are reloaded into the shared GimbalGameManager.ClientOptions, which
			// SendButtonCallback reads for the service URI, timeout and serial number.
			GimbalGameManager.ClientOptions = ClientOptions.Load();
			mTempOptions = new ClientOptions(GimbalGameManager.ClientOptions);
		}
		
			
		#region IScreen interface
		
		public bool LoadAsynchronously { get { return true; } }
		public IScreen LoadingScreen { get { return new LightLoadingScreen(this); } }
		
		public bool LoadIsComplete { get { return mLoadIsComplete; } }
		
		public bool ShowsThrough { get { return true; } }
		public bool ShowsMouse { get { return true; } }
		
		/// <summary>
		/// Wired to the severity selector's OnChange; its only effect is to pause input until
		/// everything is released.
		/// </summary>
		public void GenderSelectorCallback(object sender, EventArgs e)
		{
			SelectorEventArgs args = (SelectorEventArgs)e;
			
			HaltInputCallback(this, new EventArgs());
		}
		
		public void HaltInputCallback(object sender, EventArgs e)
		{
			mReadyForInput = false;
		}
		
		public void SendButtonCallback(object sender, EventArgs e)
		{
			try
			{
				BasicHttpBinding binding = new BasicHttpBinding();
				EndpointAddress me = new EndpointAddress(GimbalGameManager.ClientOptions.ErrKeeperUri);
						
				ErrKeeperServiceClient client = new ErrKeeperServiceClient(binding, me);
				// Bounds each call by the configured timeout, so a slow or unreachable server
				// surfaces as an exception handled below.
				client.InnerChannel.OperationTimeout = Utility.GetTimeSpanInSeconds(GimbalGameManager.ClientOptions.TcpTimeoutInSeconds);

				ClientOptions opts = ClientOptions.Load();
				
				// Severity is the selected entry's payload, 0 to 2 as set up in ScreenLoadContent.
				client.ReportError(GimbalGameManager.ClientOptions.SerialNumber, tb_name.Text, (int)mSeveritySelector.CurrentSelection.Payload, "", GimbalLauncher.UpTimeInSeconds, String.Empty, tb_descr.Text);
			}
			catch (Exception ex)
			{
				// Any failure, whether building the client or making the call, ends here with an
				// error dialog and an early return, so no thanks dialog appears.
				Console.WriteLine(ex.Message);
				Dialog d = new Dialog("Error:\nErrKeeper Server is down or unreachable.\n\nWould you like to submit a bug report? Lol just kidding.\n\nPlease tell Bririnia about this.", 350, 260);
				GimbalGameManager.ScreenManager.PushScreen(d);
				HaltInputCallback(this, new EventArgs());
				return;
			}

			Dialog d2 = new Dialog("Thanks!\n\n-Bririnia");
			// Accepting the thanks dialog runs ExitCallback, which closes this screen.
			d2.OnAccept += new BasicEventCallback(ExitCallback);
			GimbalGameManager.ScreenManager.PushScreen(d2);
			HaltInputCallback(this, new EventArgs());
		}
		
		public void ExitCallback(object sender, EventArgs e)
		{
			HaltInputCallback(this, new EventArgs());
			GimbalGameManager.ScreenManager.RelinquishControl(this, false);
		}

		public void CancelButtonCallback(object sender, EventArgs e)
		{
			GimbalGameManager.ScreenManager.RelinquishControl(this, false);
		}
		
		public void ScreenLoadContent()
		{	
			mFont = Utility.LoadFont("colinsfont");
			mBlackTexture = Utility.LoadTexture("white");
			mHeadingTexture = Utility.LoadTexture("heading_bug");
			
			mDialogBackdrop.LoadContent();
			
			// These hold the full width and height, so the buttons sit near the bottom-right
			// corner: Cancel at (650, 505) and Send at (760, 505) relative to mPosition.
			float halfwidth = mDimensions.X;
			float halfheight = mDimensions.Y;
			
			Vector2 butsize = new Vector2(50, 10);
			
			Button b1 = new Button(new Vector2(halfwidth - 150, halfheight - 5), butsize);
			b1.OnClick += new BasicEventCallback(CancelButtonCallback);
			b1.Label = "Cancel";
			b1.SoundName = "bink_low";
			mControls.Add(b1);
			
			Button b2 = new Button(new Vector2(halfwidth - 40, halfheight - 5), butsize);
			b2.OnClick += new BasicEventCallback(SendButtonCallback);
			b2.Label = "Send";
			mControls.Add(b2);
			
			float originX = 0;
			float originY = 40;

			tb_name = new TextBox(new Vector2(originX, originY), 760, 80);
			tb_name.Label = "Short Description";
			tb_name.OnEnter += new BasicEventCallback(HaltInputCallback);
			mControls.Add(tb_name);
			
			Label gl = new Label(new Vector2(originX, originY + 65), 400, WrapMode.Unbounded);
			gl.Text = "Severity";
			mControls.Add(gl);
			
			mSeveritySelector = new Selector(new Vector2(originX + 90, originY + 65), 300);
			mSeveritySelector.AddSelectionEntry(new SelectionEntry("Would Be Nice If Fixed", 0));
			mSeveritySelector.AddSelectionEntry(new SelectionEntry("Pretty Annoying", 1));
			mSeveritySelector.AddSelectionEntry(new SelectionEntry("Ruins The Game", 2));
			mSeveritySelector.OnChange += new BasicEventCallback(GenderSelectorCallback);
			mControls.Add(mSeveritySelector);
			
			tb_descr = new TextBox(new Vector2(originX, originY + 90), 790, 5000, 18, WrapMode.MultiLine, false, Utility.ColinsFont, Color.White);
			tb_descr.Label = "";
			tb_descr.Text = "Description";
			tb_descr.LineBreaksAllowed = true;
			tb_descr.OnEnter += new BasicEventCallback(HaltInputCallback);
			mControls.Add(tb_descr);
			
			mLoadIsComplete = true;
		}

		public void ScreenInput(GameTime gameTime
			, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
		{
			if (mReadyForInput)
			{
				foreach (IGUIControl control in mControls)
				{
					control.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);
				}
				
				// Checked again because a control's callback may have cleared it during DoInput;
				// Escape is then ignored until the keys are released.
				if (mReadyForInput)
				{
					if (keyboardState.IsKeyDown(Keys.Escape))
					{
						GimbalGameManager.ScreenManager.RelinquishControl(this, false);
						return;
					}
				}
			}
			else
			{
				// Input resumes only once nothing is held, so a press carried over from an earlier
				// action is not read as new.
				if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState))
					mReadyForInput = true;
			}
		}

		private Vector2 Center { get { return mPosition + mDimensions / 2; } }

		public void ScreenUpdate(GameTime gameTime)
		{
			foreach (IGUIControl control in mControls)
			{
				control.Update(gameTime);
			}
		}

		public void ScreenDraw(GameTime gameTime, SpriteBatch spriteBatch)
		{		
			spriteBatch.Begin();
			mDialogBackdrop.Draw(spriteBatch, mPosition, mDimensions);			
			spriteBatch.Draw(mHeadingTexture, mPosition + new Vector2(-20, -25), Color.White);
			
			foreach (IGUIControl control in mControls)
			{
				// Each control gets mPosition as its offset, so control positions are relative to
				// the dialog's top-left corner.
				control.Draw(gameTime, spriteBatch, mPosition);
			}
			spriteBatch.End();
		}

		public void CrashCloseEverything() { }
		
		public string MusicTrackName { get { return null; } }
		
		public void StopSounds() { }
		
		public void ScreenWakeUpDudeYoureOn(GameTime gameTime) { }
		
		#endregion
	}
}

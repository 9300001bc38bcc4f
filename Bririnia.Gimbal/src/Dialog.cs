/*
 * A modal message screen that shows wrapped text and one button over a stretched window backdrop,
 * centred on the screen. The private constructor sizes and centres the window, and the public ones
 * add the text, with 350 by 200 as the default size. The label and button exist only after
 * ScreenLoadContent, which also loads the font and backdrop. Until then the input, update and draw
 * loops have no controls to visit. The dialog closes through the button, Enter or Escape, and each
 * calls RelinquishControl. Only the button path raises OnAccept.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal
{
	public sealed class Dialog : IScreen
	{
		private bool mLoadIsComplete;
		/// <summary>
		/// Input is ignored until a frame with nothing held, so the key or click that opened the
		/// dialog cannot close it straight away.
		/// </summary>
		private bool mReadyForInput;
		private SpriteFont mFont;
		
		private StretchyBox mDialogBackdrop;
		
		private Vector2 mPosition;
		private Vector2 mDimensions;

		private string mText = "The programmer forgot to put any text in here.";
		private Label mLabel;
		private string mButtonLabel;
		
		private List<IGUIControl> mControls;

		private Dialog(int width, int height)
		{
			mDialogBackdrop = new StretchyBox("window_box");
			mDimensions = new Vector2(width, height);
			mPosition = Utility.ScreenCenter;
			// Subtracting half the dimensions puts the upper-left corner where the window is
			// centred; if ScreenCenter is (400,300), a 350x200 dialog starts at (225,200) before
			// snapping.
			mPosition -= Center;
			mPosition = Utility.Snap(mPosition);
			// Copied onto the button in ScreenLoadContent, so ButtonLabel must be set before that
			// call to take effect.
			mButtonLabel = "Ok";
			mControls = new List<IGUIControl>();
		}
		public Dialog(string text, int width, int height) : this(width, height)
		{
			mText = text;
		}
		public Dialog(string text) : this(350, 200)
		{
			mText = text;
		}

		private event BasicEventCallback mOnAcceptEvent;

		public event BasicEventCallback OnAccept
		{
			add { mOnAcceptEvent += value; }
			remove { mOnAcceptEvent -= value; }
		}
		#region IScreen Members

		public bool LoadAsynchronously { get { return false; } }
		public IScreen LoadingScreen { get { return new LightLoadingScreen(this); } }
		public bool LoadIsComplete { get { return mLoadIsComplete; } }
		public bool ShowsThrough { get { return true; } }
		public bool ShowsMouse { get { return true; } }
		public string ButtonLabel { get { return mButtonLabel; } set { mButtonLabel = value; } }

		private void OkayButtonCallback(object sender, EventArgs e)
		{
			// OnAccept handlers run only after RelinquishControl has already been called for this
			// screen.
			GimbalGameManager.ScreenManager.RelinquishControl(this, false);
			if (mOnAcceptEvent != null) mOnAcceptEvent(this, new EventArgs());
		}

		public void ScreenLoadContent()
		{
			mFont = Utility.LoadFont("colinsfont");
			
			mDialogBackdrop.LoadContent();
			
			// The button sits 40% of the height below the centre; for a height of 200 that is 80,
			// so the button is at Center plus (0,80) relative to the dialog's corner.
			Vector2 yOffset = new Vector2(0.0f, mDimensions.Y * 0.4f);

			// The label starts at the dialog's corner and wraps to the full dialog width.
			mLabel = new Label(new Vector2(0.0f, 0.0f), mDimensions.X, WrapMode.MultiLine);
			mLabel.Text = mText;
			mControls.Add(mLabel);

			Vector2 labelDimensions = new Vector2(60.0f, 30.0f);
			
			Button button = new Button(Center + yOffset, labelDimensions, true);
			button.OnClick += new BasicEventCallback(OkayButtonCallback);
			button.Label = mButtonLabel;
			mControls.Add(button);
			
			mLoadIsComplete = true;
		}

		public void ScreenInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
		{
			if (mReadyForInput)
			{
				foreach (IGUIControl control in mControls)
				{
					control.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);
				}
				// Escape and Enter close the dialog without raising OnAccept, unlike the button.
				if (keyboardState.IsKeyDown(Keys.Escape))
				{
					GimbalGameManager.ScreenManager.RelinquishControl(this, false);
				}
				if (keyboardState.IsKeyDown(Keys.Enter))
				{
					GimbalGameManager.ScreenManager.RelinquishControl(this, false);
					return;
				}
            }
            else if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState))
			{
				mReadyForInput = true;
			}
		}

		private Vector2 Center { get { return mDimensions / 2.0f; } }

		public void ScreenUpdate(GameTime gameTime)
		{
			foreach (IGUIControl control in mControls)
			{
				control.Update(gameTime);
			}
		}

		public void ScreenDraw(GameTime gameTime, SpriteBatch spriteBatch)
		{
			spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
			mDialogBackdrop.Draw(spriteBatch, mPosition, mDimensions);
			// Controls hold positions relative to the dialog, so each is drawn offset by the
			// window's corner.
			Vector2 offset = mPosition;
			foreach (IGUIControl control in mControls)
			{
				control.Draw(gameTime, spriteBatch, offset);
			}
			spriteBatch.End();
		}

		public void CrashCloseEverything()
		{
		}

		public string MusicTrackName { get { return null; } }

		public void StopSounds()
		{
		}
		#endregion

		#region IScreen Members


		public void ScreenWakeUpDudeYoureOn(GameTime gameTime)
		{
		}

		#endregion
	}
}

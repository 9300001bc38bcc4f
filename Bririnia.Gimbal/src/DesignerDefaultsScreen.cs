/*
 * Dialog screen for binding the designer's default controls. It shows two columns of four input
 * pickers, with thrusters and turning on the left and weapons, flare and ping on the right, plus a
 * Done button. ScreenLoadContent builds the controls and marks loading complete. ScreenInput feeds
 * them input, ScreenUpdate ticks them and ScreenDraw paints them over a stretched backdrop, all
 * relative to the dialog's top-left corner. Input is gated by mReadyForInput, which a picker's
 * OnDone clears and which is set again only once every key and button is up.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal
{
	public sealed class DesignerDefaultsScreen : IScreen
	{
		private bool mLoadIsComplete;
		/// <summary>
		/// False until no key or mouse button is held; while false, neither the controls nor the
		/// Escape check see any input.
		/// </summary>
		private bool mReadyForInput;
		
		private SpriteFont mFont;


		private StretchyBox mDialogBackdrop;
		
		private Texture2D mBlackTexture;
		
		private Texture2D mHeadingTexture;

		private Vector2 mPosition;
		private Vector2 mDimensions;
				
		private List<IGUIControl> mControls;

		/// <summary>
		/// Options whose InputMappings supply the mapping object handed to each picker.
		/// </summary>
		private ClientOptions mTempOptions; 
				
		public DesignerDefaultsScreen(ClientOptions options) : base()
		{
			mDialogBackdrop = new StretchyBox("window_box");
			
			mDimensions = new Vector2(566, 600);
			// Centers the 566x600 box: the top-left is ScreenCenter minus (283, 300), then
			// snapped.
			mPosition = Utility.ScreenCenter - mDimensions/2f;
			mPosition = Utility.Snap(mPosition);
			
			mControls = new List<IGUIControl>();
			
			mTempOptions = options;
		}
		
		public bool LoadAsynchronously
		{ get { return true;} }
		
		public IScreen LoadingScreen {
			get { return new LightLoadingScreen(this); }
		}
		
		public bool LoadIsComplete { get { return mLoadIsComplete;} }
		
		public bool ShowsThrough {
			get { return true; }
		}
		
		public bool ShowsMouse {
			get { return true; }
		}		
		
		public void HaltInputCallback(object sender, EventArgs e)
		{
			mReadyForInput = false;
		}
		
		public void DoneButtonCallback(object sender, EventArgs e)
		{
			// Done and Escape both hand control back through the screen manager the same way.
			GimbalGameManager.ScreenManager.RelinquishControl(this, false);
		}

		public void ScreenLoadContent()
		{
			mFont = Utility.LoadFont("colinsfont");
			mBlackTexture = Utility.LoadTexture("white");
			mHeadingTexture = Utility.LoadTexture("heading_designerdefaults");
			mDialogBackdrop.LoadContent();

			float bigX = mDimensions.X;
			float bigY = mDimensions.Y;
			
			Vector2 doneButtonDimensions = new Vector2(50,10);
			// Positions are relative to mPosition; this puts the 50x10 button near the
			// bottom-right corner at (526, 595).
			Button doneButton = new Button(new Vector2(bigX-40f,bigY-5f), doneButtonDimensions);
			doneButton.OnClick += new BasicEventCallback(DoneButtonCallback);
			doneButton.Label = "Done";
			mControls.Add(doneButton);

			
			// Left column at x 0 and right at x 310; rows use only even multiples of normY, so y
			// is 70, 130, 190 and 250.
			float normXRow = 0;
			float normY = 30.0f;			
			float normHeight = 70;
			float farXRow = normXRow + 310;
			
		
			InputPicker ip0 = new InputPicker(new Vector2(normXRow, normHeight + (normY*0)));

			ip0.InputMapping = mTempOptions.InputMappings.DesignerDefaultThrusterA;
			ip0.OnDone += new BasicEventCallback(HaltInputCallback);
			mControls.Add(ip0);
			
			InputPicker ipi0 = new InputPicker(new Vector2(farXRow, normHeight + (normY*0)));

			ipi0.InputMapping = mTempOptions.InputMappings.DesignerDefaultWeaponA;
			ipi0.OnDone += new BasicEventCallback(HaltInputCallback);
			mControls.Add(ipi0);


			InputPicker ip1 = new InputPicker(new Vector2(normXRow, normHeight + (normY*2)));

			ip1.InputMapping = mTempOptions.InputMappings.DesignerDefaultThrusterB;
			ip1.OnDone += new BasicEventCallback(HaltInputCallback);
			mControls.Add(ip1);
			
			InputPicker ipi1 = new InputPicker(new Vector2(farXRow, normHeight + (normY*2)));

			ipi1.InputMapping = mTempOptions.InputMappings.DesignerDefaultWeaponB;
			ipi1.OnDone += new BasicEventCallback(HaltInputCallback);
			mControls.Add(ipi1);


			
			InputPicker ip2 = new InputPicker(new Vector2(normXRow,normHeight + (normY*4)));
			
			ip2.InputMapping = mTempOptions.InputMappings.DesignerDefaultTurnA;
			ip2.OnDone += new BasicEventCallback(HaltInputCallback);
			mControls.Add(ip2);
			
			InputPicker ipi2 = new InputPicker(new Vector2(farXRow, normHeight + (normY*4)));
			
			ipi2.InputMapping = mTempOptions.InputMappings.DesignerDefaultFlare;
			ipi2.OnDone += new BasicEventCallback(HaltInputCallback);
			mControls.Add(ipi2);
			
			InputPicker ip3 = new InputPicker(new Vector2(normXRow,normHeight + (normY*6)));
			
			ip3.InputMapping = mTempOptions.InputMappings.DesignerDefaultTurnB;
			ip3.OnDone += new BasicEventCallback(HaltInputCallback);
			mControls.Add(ip3);
			
			InputPicker ipi3 = new InputPicker(new Vector2(farXRow, normHeight + (normY*6)));
			
			ipi3.InputMapping = mTempOptions.InputMappings.DesignerDefaultPing;
			ipi3.OnDone += new BasicEventCallback(HaltInputCallback);
			mControls.Add(ipi3);
			



			// Set last, once every control exists.
			mLoadIsComplete = true;
		}

		public void ScreenInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
		{
			if (mReadyForInput)
			{
				// Controls are asked in list order, and the first that returns true consumes the
				// frame's input, so Escape is checked only when no control claimed it.
				foreach (IGUIControl control in mControls)
				{
					if (control.DoInput(gameTime, keyboardState, bririniaPadState, mouseState))
					{
						return;
					}
				}

				if (keyboardState.IsKeyDown(Keys.Escape)) {
					GimbalGameManager.ScreenManager.RelinquishControl(this, false);
					return;
				}
			}
			else
			{
				// Waits for a frame with nothing pressed before accepting input again.
				if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState))
				{
					mReadyForInput = true;
				}
			}
		}
		
		private Vector2 Center
		{
			get { return mPosition + mDimensions/2f; }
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
			// One deferred alpha-blended batch, so sprites layer in call order: backdrop, heading,
			// then controls.
			spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
			
			mDialogBackdrop.Draw(spriteBatch, mPosition, mDimensions);
			
			// The heading sits 20 left of and 25 above the box's corner.
			spriteBatch.Draw(mHeadingTexture,mPosition+new Vector2(-20,-25),Color.White);
			
			//controls
			foreach (IGUIControl control in mControls)
			{
				// mPosition is passed so each control's relative position lands inside the dialog.
				control.Draw(gameTime, spriteBatch, mPosition);
			}
			
			spriteBatch.End();
		}
		
		public void CrashCloseEverything()
		{}
		
		public string MusicTrackName
		{
			get { return null;}
		}
		
		public void StopSounds()
		{}

		public void ScreenWakeUpDudeYoureOn (GameTime gameTime)
		{
		}
	}
}

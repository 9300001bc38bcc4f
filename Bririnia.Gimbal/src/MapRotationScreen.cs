/*
 * Lets the user choose and order the maps in a server's rotation through a reorderable list.
 * ScreenLoadContent fills the list with the options' current rotation, followed by the default
 * maps not in use. The Done button writes the enabled entries back into those options in list
 * order and then closes the screen. Leaving with Escape closes the screen without writing anything
 * back.
 */
using System.Collections.Generic;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Bririnia.Gimbal.Parts;

namespace Bririnia.Gimbal
{
	public sealed class MapRotationScreen : IScreen
	{
		#region data

		bool mLoadIsComplete;
		bool mReadyForInput;
		
		SpriteFont mFont;
		StretchyBox mDialogBackdrop;
		Texture2D mBlackTexture;
		Texture2D mHeadingTexture;
		
		Vector2 mPosition;
		Vector2 mDimensions;
		Reorderer mMapOrderer;
		List<IGUIControl> mControls;
		
		ServerOptions mTempOptions;
	
		#endregion
		
		public MapRotationScreen(ServerOptions options)
		{
			mDialogBackdrop = new StretchyBox("window_box");
			mDimensions = new Vector2(210, 420);
			mPosition = Utility.ScreenCenter - mDimensions / 2;
			mPosition = Utility.Snap(mPosition);
			mControls = new List<IGUIControl>();
			// Held so DoneButtonCallback can rewrite its MapRotation.
			mTempOptions = options;
		}
		
			
		#region IScreen interface
		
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
			// Rebuilt from scratch: only entries switched on are kept, in the order the reorderer
			// shows them; with none switched on, the rotation ends up empty.
			mTempOptions.MapRotation.Clear();
			
			foreach (SelectionEntry entry in mMapOrderer.Entries)
			{
				if (entry.On)
				{
					mTempOptions.MapRotation.Add((Maps)entry.Payload);
				}
			}

			GimbalGameManager.ScreenManager.RelinquishControl(this, false);
		}

		public void ScreenLoadContent()
		{
			mFont = Utility.LoadFont("colinsfont");
			mBlackTexture = Utility.LoadTexture("white");
			mHeadingTexture = Utility.LoadTexture("heading_maprotation");
			
			mDialogBackdrop.LoadContent();
			
			// Full width and height, so the Done button lands at (170, 415) relative to the
			// dialog's top-left corner.
			float halfwidth = mDimensions.X;
			float halfheight = mDimensions.Y;
			
			Vector2 butsize = new Vector2(50, 10);
			
			Button b1 = new Button(new Vector2(halfwidth - 40, halfheight - 5), butsize);
			b1.OnClick += new BasicEventCallback(DoneButtonCallback);
			b1.Label = "Done";
			mControls.Add(b1);

			Vector2 orderpos = new Vector2(10, 40);
			mMapOrderer = new Reorderer(orderpos, 140);
			mControls.Add(mMapOrderer);
			
			// Needs mMapOrderer to exist, so it runs after the reorderer is created.
			PopulateControlsFromData();
			
			mLoadIsComplete = true;
		}
		
		public void PopulateControlsFromData()
		{
			// The current rotation comes first, all switched on and in their existing order; a map
			// listed twice gives two entries.
			foreach (Maps map in mTempOptions.MapRotation)
			{
				SelectionEntry entry = new SelectionEntry(map.ToString(), map);
				entry.On = true;
				mMapOrderer.AddSelectionEntry(entry);
			}
			
			// Then every default map not already in the rotation is added switched off, so the
			// user can enable it.
			foreach (Maps map in ServerOptions.GetDefaultMapRotation())
			{
				if (!mTempOptions.MapRotation.Contains(map))
				{
					SelectionEntry entry = new SelectionEntry(map.ToString(), map);
					entry.On = false;
					mMapOrderer.AddSelectionEntry(entry);				
				}
			}
		}

		public void ScreenInput(GameTime gameTime
			, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
		{
			if (mReadyForInput)
			{
				foreach (IGUIControl control in mControls)
				{
					// A control that reports it handled the input ends processing for this frame,
					// so Escape is not checked then.
					if (control.DoInput(gameTime, keyboardState, bririniaPadState, mouseState))
					{
						return;
					}
				}
				
				if (keyboardState.IsKeyDown(Keys.Escape))
				{
					GimbalGameManager.ScreenManager.RelinquishControl(this, false);
					return;
				}
			}
			else
			{
				// Input resumes only once no key or button is down, so a press carried over from
				// the previous screen is not acted on.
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

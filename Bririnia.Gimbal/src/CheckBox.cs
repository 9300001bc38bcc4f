/*
 * A checkbox control for the GUI. It draws an outer box texture, adds an inner check texture when
 * set, and writes a text label. A fresh left click flips its state. Draw stores the on-screen
 * origin that DoInput later uses for hit-testing, so input handled before the first Draw tests
 * against a zero origin. Each toggle raises OnClick with a CheckBoxEventArgs holding the new state
 * and plays a sound. Update turns a null label into an empty string so the label can be measured
 * and drawn.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal
{
	public sealed class CheckBox : IGUIControl
	{
		private Vector2 mOrigin;
		private Vector2 mPosition;
        private bool mState;
        
        private SpriteFont mFont;
		private Color mFontColor;
		private string mLabel;
		
		/// <summary>
		/// Stays false until a frame arrives with nothing held, so a press carried over from
		/// whatever showed this control does not toggle it.
		/// </summary>
		private bool mReadyForInput;
		private Texture2D mCheckBoxInner;
		private Texture2D mCheckBoxOuter;
		private MouseState mLastMouseState;
		/// <summary>
		/// Set by the click that toggled the box and cleared once the mouse leaves the hit area;
		/// WantsToHogInput and DoInput's return value report it.
		/// </summary>
		private bool mCaughtDownClick = false;
		
		private event BasicEventCallback mOnClickEvent;

		public CheckBox(Vector2 pos)
		{
			mPosition = Utility.Snap(pos);
			mFontColor = new Color((byte)235, (byte)229, (byte)71);
            
            mFont = Utility.LoadFont("colinsfont");
			mCheckBoxInner = Utility.LoadTexture("checkbox_inner");
			mCheckBoxOuter = Utility.LoadTexture("checkbox_outer");
		}

		public Vector2 Position { get { return mPosition; } }
		public bool WantsToHogInput { get { return mCaughtDownClick; } }
		public bool Hovering { get { return false; } }
		public bool Hide { get; set; }
		public bool GreyOut { get; set; }
        
        public bool State { get { return mState; } set { mState = value; } }
		public event BasicEventCallback OnClick
		{
			add { mOnClickEvent += value; }
			remove { mOnClickEvent -= value; }
		}
		public string Label { get { return mLabel; } set { mLabel = value; } }
		
		public bool DoInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
		{
			if (!mReadyForInput)
			{
				if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState))
				{
					mReadyForInput = true;
				}
				return false;
			}
			
			if (!Hide)
			{
				Vector2 mousePt = new Vector2(mouseState.X, mouseState.Y);
				
				// The hit area has three parts: a 10-pixel circle around the box centre, the
				// label's measured rectangle placed where Draw writes it (25 right, 1 up), and a
				// box-sized rectangle shifted 10 right of the origin.
				if (Utility.PointIsInCircle(mousePt, mOrigin + BoxCenter, 10.0f) ||
					Utility.PointIsInRect(mousePt, mOrigin + new Vector2(25.0f, -1.0f), mFont.MeasureString(mLabel)) ||
                    Utility.PointIsInRect(mousePt, mOrigin + new Vector2(10.0f, 0.0f), new Vector2(mCheckBoxOuter.Width, mCheckBoxOuter.Height))
				)
				{
					// Only a change from released to pressed counts, so holding the button toggles
					// once rather than every frame.
					if (mouseState.LeftButton == ButtonState.Pressed && mLastMouseState.LeftButton == ButtonState.Released)
					{
						mCaughtDownClick = true;
						mState = !mState;
						if (mOnClickEvent != null)
						{
							mOnClickEvent(this, new CheckBoxEventArgs(mState));
						}
						GimbalGameManager.SoundManager.Play("bink");
					}
				}
				else
				{
					// Leaving the hit area releases the hog even if the button is still held.
					mCaughtDownClick = false;
				}
				
				// Only updated while visible, so the press-edge test compares against the last
				// visible frame.
				mLastMouseState = mouseState;
				return mCaughtDownClick;
			}
			
			return false;
		}
		
		public void Update(GameTime gameTime)
		{
            if (mLabel == null)
				mLabel = String.Empty;
		}
		public Vector2 BoxCenter
		{
			// Half the outer texture size, relative to the origin; a 20x20 texture gives (10,10).
			get { return new Vector2(mCheckBoxOuter.Width, mCheckBoxOuter.Height) / 2.0f; }
		}
		
		public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 upperLeftCorner)
		{
			// Origin is recorded before the Hide check, so it keeps up with the parent even while
			// hidden.
			mOrigin = upperLeftCorner + mPosition;
			
			if (Hide) return;
			
			Vector2 pos = mOrigin + new Vector2(25.0f, -1.0f);
            spriteBatch.Draw(mCheckBoxOuter, mOrigin, Color.White);
			if (mState)
			{
                spriteBatch.Draw(mCheckBoxInner, mOrigin, Color.White);
			}
			spriteBatch.DrawString(mFont, mLabel, pos, Color.White);
		}
	}
	
	/// <summary>
	/// IsChecked is the state after the toggle, the same value State then returns.
	/// </summary>
	public sealed class CheckBoxEventArgs : EventArgs
	{
		public readonly bool IsChecked;
		public CheckBoxEventArgs(bool isChecked)
		{
			IsChecked = isChecked;
		}
	}
}

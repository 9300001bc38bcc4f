using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal
{
	/// <summary>
	/// Custom GUI control for a button, drawn on a stretchy image backdrop.
	/// Positions the "label" by centering it on a location, and has a fudge
	/// factor for Y position since text tends to be not-quite-perfectly
	/// centered.
	/// </summary>
	public sealed class Button : IGUIControl
	{
		StretchyBox mBackdrop;

		string mLabel;
		bool mReadyForInput;

		Vector2 mOrigin;
		Vector2 mPosition;
		Vector2 mDimensions;
		Vector2 mCenteringOffset;
		Vector2 mExtraPositionFromMargins;
		Vector2 mExtraDimensionsFromMargins;

		SpriteFont mFont;
		Vector2 mFontPositionFudgeFactor;
		Color mFontColor;

		MouseState mLastMouseState;
		bool mCaughtDownClick;
		bool mHover;

		TimeSpan mTurboDelay = Utility.GetTimeSpanInSeconds(0.6f);
		TimeSpan mTurboPeriod = Utility.GetTimeSpanInSeconds(0.1f);
		TimeSpan mLastDownClick;
		TimeSpan mLastRepeat;

		private event BasicEventCallback mOnClickEvent;

		#region Public

		/// <summary>
		/// Creates a textured button, using the stretchy image named button.
		/// </summary>
		/// <param name="pos">Position of button as a vector2 using the same coordinate
		/// convention as the mouse cursor (upper-left corner of the glass panel is 0,0)</param>
		/// <param name="dims">Vector2 of the (x,y) dimensions of the button.</param>
		public Button(Vector2 pos, Vector2 dims)
			: this(pos, dims, true, "button")
		{
		}

		/// <summary>
		/// Creates a textured button, using the stretchy image named button.
		/// </summary>
		/// <param name="pos">Position of button as a vector2 using the same coordinate
		/// convention as the mouse cursor (upper-left corner of the glass panel is 0,0)</param>
		/// <param name="dims">Vector2 of the (x,y) dimensions of the button.</param>
		/// <param name="centerOnPosition">Whether you want the button to be centered on
		/// the position or not.</param>
		public Button(Vector2 pos, Vector2 dims, bool centerOnPosition)
			: this(pos, dims, centerOnPosition, "button")
		{
		}

		/// <summary>
		/// Creates a textured button, using the given stretchy image.
		/// </summary>
		/// <param name="pos">Position of button as a vector2 using the same coordinate
		/// convention as the mouse cursor (upper-left corner of the glass panel is 0,0)</param>
		/// <param name="dims">Vector2 of the (x,y) dimensions of the button.</param>
		/// <param name="centerOnPosition">Whether you want the button to be centered on
		/// the position or not.</param>
		/// <param name="imageName">Name of the stretchy image you desire for the button's
		/// background.</param>
		public Button(Vector2 pos, Vector2 dims, bool centerOnPosition, string imageName)
		{
			mPosition = Utility.Snap(pos);
			mDimensions = dims;
			mFontColor = new Color((byte)235, (byte)229, (byte)71);

			mBackdrop = new StretchyBox(imageName);
			mBackdrop.LoadContent();

			mFont = Utility.LoadFont("colinsfont");
			mFontPositionFudgeFactor = new Vector2(2,2);

			// Fire button sound by default
			SoundName = "bink";

			// The backdrop draws its margins outside the given rectangle, so hit testing widens
			// the area by the margins less one pixel on each side.
			mExtraDimensionsFromMargins = new Vector2(mBackdrop.LeftMargin + mBackdrop.RightMargin - 2, mBackdrop.TopMargin + mBackdrop.BottomMargin - 2);
			// Moves the hit rectangle's corner out by the left and top margins, less one pixel, to
			// match the widened size.
			mExtraPositionFromMargins = new Vector2(-mBackdrop.LeftMargin + 1, -mBackdrop.TopMargin + 1);

			// Center reads mOrigin, so it must be set before the centering offset is computed.
			mOrigin = mPosition;

			if (centerOnPosition)
				mCenteringOffset = mPosition - Center;
			else
				mCenteringOffset = new Vector2(mBackdrop.LeftMargin, mBackdrop.TopMargin);
		}

		/// <summary>
		/// Intended for calling by PanelHor or PanelVert.
		/// </summary>
		public Vector2 Position
		{
			get { return mPosition; }
		}

		public bool WantsToHogInput
		{
			get { return mCaughtDownClick; }
		}

		/// <summary>
		/// Part of IGUIControl. Returns true when the mouse is hovering over the
		/// control.
		/// </summary>
		public bool Hovering
		{
			get { return mHover; }
		}

		public bool Hide { get; set; }
		public bool GreyOut { get; set; }

		public bool FireOnDownClick { get; set; }
		public bool TurboRepeat { get; set; }

		private Vector2 Center
		{
			get
			{
				// first calculate the default center of the backdrop control in its own coordinate space is
				Vector2 center = mOrigin + mDimensions / 2.0f;
				
				// then calculate how much we need to shift it to account for the fact the backdrop is "stretchy"

				Vector2 offset = new Vector2((mBackdrop.LeftMargin + mBackdrop.RightMargin) / 2.0f - mBackdrop.LeftMargin, (mBackdrop.TopMargin + mBackdrop.BottomMargin) / 2.0f - mBackdrop.TopMargin);

				// shift it for the stretchy
				center += offset;

				return center;
			}
		}

		/// <summary>
		/// Font used to draw text in the button.
		/// </summary>
		public SpriteFont Font
		{
			get { return mFont; }
			set { mFont = value; }
		}

		/// <summary>
		/// Use this vector to fudge the position of the label if
		/// there is a systemic alignment issue and you really
		/// are sure that its not *supposed* to be a center
		/// alignment. Typically used to account for the natural
		/// baseline of font.
		/// </summary>
		public Vector2 FontPositionFudgeFactor
		{
			get { return mFontPositionFudgeFactor; }
			set { mFontPositionFudgeFactor = value; }
		}

		/// <summary>
		/// Event that fires when the control is activated.
		/// </summary>
		public event BasicEventCallback OnClick
		{
			add { mOnClickEvent += value; }
			remove { mOnClickEvent -= value; }
		}

		/// <summary>
		/// Text displayed in the center of the button.
		/// </summary>
		public string Label
		{
			get { return mLabel; }
			set { mLabel = value; }
		}

		/// <summary>
		/// Color of that text
		/// </summary>
		public Color LabelColor
		{
			get { return mFontColor; }
			set { mFontColor = value; }
		}

		public string SoundName { get; set; }

		#endregion

		/// <summary>
		/// Runs the OnClick events.
		/// </summary>
		private void Fire()
		{
			if (mOnClickEvent != null)
				mOnClickEvent(this, new EventArgs());
		}

		#region IGUIControl Members

		/// <summary>
		/// Part of IGUIControl. Does the processing to determine if
		/// this control is hovered-over, down-clicked, and up-clicked.
		/// </summary>
		/// <param name="gameTime"></param>
		/// <param name="keyboardState"></param>
		/// <param name="bririniaPadState"></param>
		/// <param name="mouseState"></param>
		/// <returns></returns>
		public bool DoInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
		{
			// Greyed-out buttons also ignore input; a button unhidden or re-enabled during a hold
			// waits for a full release before reacting.
			if (!mReadyForInput || Hide || GreyOut)
			{
				mCaughtDownClick = false;
				if(Utility.IsNoDownKeysAtAll(keyboardState, mouseState))
					mReadyForInput = true;
				return false;
			}

			Vector2 mousePos = new Vector2(mouseState.X, mouseState.Y);
			if (Utility.PointIsInRect(mousePos, mOrigin + mExtraPositionFromMargins + mCenteringOffset, mDimensions + mExtraDimensionsFromMargins))
			{
				mHover = true;

				// A press counts only on the frame the button changes from released to pressed, so
				// holding does not fire again here.
				if (mouseState.LeftButton == ButtonState.Pressed && mLastMouseState.LeftButton == ButtonState.Released)
				{
					mCaughtDownClick = true;
					mLastDownClick = Utility.TempGameTime.TotalGameTime;
					if (!String.IsNullOrEmpty(SoundName))
						GimbalGameManager.SoundManager.Play(SoundName);

					if (FireOnDownClick)
					{
						Fire();
					}
				}

				// Firing on release happens only when the press started on this button, since
				// leaving the button clears mCaughtDownClick.
				if (mCaughtDownClick && (mouseState.LeftButton == ButtonState.Released))
				{
					mCaughtDownClick = false;
					if (!FireOnDownClick)
					{
						Fire();
					}
				}
			}
			else
			{
				mHover = false;
				mCaughtDownClick = false;
			}

			mLastMouseState = mouseState;
			return mCaughtDownClick;
		}

		/// <summary>
		/// Part of IGUIControl. Repeats the click while the button is held
		/// down, when TurboRepeat is set.
		/// </summary>
		/// <param name="gameTime"></param>
		public void Update(GameTime gameTime)
		{
			// Turbo repeat with button sound
			if (TurboRepeat)
			{
				TimeSpan now = gameTime.TotalGameTime;
				// Repeats need the press still held over the button, more than the delay since the
				// press and more than the period since the last repeat.
				if (now > mLastDownClick + mTurboDelay && now > mLastRepeat + mTurboPeriod && mCaughtDownClick)
				{
					mLastRepeat = now;
					Fire();
					if (!String.IsNullOrEmpty(SoundName))
						GimbalGameManager.SoundManager.Play(SoundName);
				}
			}
		}

		/// <summary>
		/// Part of IGUIControl.
		/// Draws the stretchy backdrop and the centered label.
		/// During the "down" state, the backdrop shrinks by one pixel on each side
		/// and the label darkens to imply the button is depressed.
		/// </summary>
		/// <param name="gameTime"></param>
		/// <param name="spriteBatch"></param>
		/// <param name="upperLeftCorner"></param>
		public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 upperLeftCorner)
		{
			// The origin is stored before the Hide check so hit testing uses the last drawn
			// position.
			mOrigin = upperLeftCorner + mPosition;
			if (Hide) return;

			Color color = Color.White;
			float scale = 1.0f;
			
			if (GreyOut)
				color = Utility.AdjustColorBrightness(color, 0.5f);

			if(mCaughtDownClick)
			{
				// One pixel in on each side gives the pressed look; the hit rectangle does not
				// change.
				mBackdrop.Draw(spriteBatch, mOrigin + new Vector2(1,1) + mCenteringOffset, mDimensions - new Vector2(2,2), color);
			}
			else
			{
				mBackdrop.Draw(spriteBatch, mOrigin + mCenteringOffset, mDimensions, color);
			}

			// Center already carries the margin shift; mCenteringOffset is added on drawing so the
			// label follows the backdrop.
			Vector2 labelPosition = Utility.CenterText(mFont, Center, mLabel, scale);
			labelPosition += mFontPositionFudgeFactor;
			Color labelColor = mFontColor;

			if (GreyOut)
				labelColor = Utility.MultiplyAlpha(labelColor, 0.5f);

			if (mCaughtDownClick)
			{
				spriteBatch.DrawString(mFont, mLabel, Utility.Snap(labelPosition + mCenteringOffset), Utility.AdjustColorBrightness(labelColor, 0.8f),
					0.0f, Vector2.Zero, scale, SpriteEffects.None, 0.0f);
			}
			else
			{
				spriteBatch.DrawString(mFont, mLabel, Utility.Snap(labelPosition + mCenteringOffset), labelColor,
					0.0f, Vector2.Zero, scale, SpriteEffects.None, 0.0f);
			}
		}

		#endregion
	}
}

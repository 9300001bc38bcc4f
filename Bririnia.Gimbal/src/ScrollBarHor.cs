using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal
{
	/// <summary>
	/// Custom control for a horizontal scrollbar.
	/// Uses textures scrollbarhor_left, scrollbarhor_left_down, scrollbarhor_right, 
	/// scrollbarhor_right_down, scrollbarhor_middle, and scrollbarhor_tick.
	/// </summary>
	public sealed class ScrollBarHor : IGUIControl
	{
		float mProgress;
		float mDrawProgress;
		bool mReadyForInput;

		Vector2 mPosition;
		int mWidth;

		int mNumSteps;
		int mStepsPerPage;
		bool mSnap;

		Texture2D mLeftTexture;
		Texture2D mLeftDownTexture;
		Texture2D mRightTexture;
		Texture2D mRightDownTexture;
		Texture2D mMiddleTexture;
		Texture2D mTickTexture;

		bool mLeftDown;
		bool mRightDown;
		bool mTickDown;
		bool mPageLeftDown;
		bool mPageRightDown;

		float mGrabOffset;	// X offset from the tick's left edge to the mouse position when grabbed

		Vector2 mLeftPos;
		Vector2 mMiddlePos;
		Vector2 mTickPos;
		Vector2 mRightPos;
		
		float mMiddleSpan;

		TimeSpan mTurboDelay = Utility.GetTimeSpanInSeconds(0.75f);
		TimeSpan mTurboPeriod = Utility.GetTimeSpanInSeconds(0.05f);
		TimeSpan mLastDownClick;
		TimeSpan mLastRepeat;

		/// <summary>
		/// Far off-screen until the first Draw sets the real origin, so mouse hit tests made before
		/// then cannot land on any part of the bar.
		/// </summary>
		Vector2 mOrigin = new Vector2(-5000.0f, -5000.0f);
		MouseState mLastMouseState;

		bool mCaughtDownClick;

		#region Public

		/// <summary>
		/// Constructor for ScrollBarHor. Uses textures
		/// scrollbarhor_left, scrollbarhor_left_down, scrollbarhor_right,
		/// scrollbarhor_right_down, scrollbarhor_middle, and scrollbarhor_tick.
		/// </summary>
		/// <param name="pos">ScrollBarHor will be drawn at pos with respect to the upper-left
		/// corner of the GUI, so for best results you want this to be 0, or the equivalent
		/// when using PanelHor or PanelVert.</param>
		/// <param name="width">Width of the scrollbar. The height is hard-coded to the height
		/// of the arrow textures.</param>
		public ScrollBarHor(Vector2 pos, int width)
		{
			mPosition = Utility.Snap(pos);
			mWidth = width;

			mLeftTexture = Utility.LoadTexture("scrollbarhor_left");
			mLeftDownTexture = Utility.LoadTexture("scrollbarhor_left_down");
			mRightTexture = Utility.LoadTexture("scrollbarhor_right");
			mRightDownTexture = Utility.LoadTexture("scrollbarhor_right_down");
			mMiddleTexture = Utility.LoadTexture("scrollbarhor_middle");
			mTickTexture = Utility.LoadTexture("scrollbarhor_tick");

			// The arrows take up both ends, so the tick and the pages live in what is left; with
			// 200 wide and 16-pixel arrows that is 168.
			mMiddleSpan = mWidth - mRightTexture.Width - mLeftTexture.Width;

			// One step per pixel of tick travel: a 168 span with a 12-pixel tick gives 156 steps.
			// A span narrower than the tick gives 1 or fewer steps, which hides the tick and
			// disables stepping.
			mNumSteps = (int)mMiddleSpan - mTickTexture.Width;	// 1 step per pixel
			
			// Integer division, so fewer than 5 steps gives a page of 0 and paging does nothing;
			// 156 steps gives 31 per page.
			mStepsPerPage = NumSteps / 5;
		}

		/// <summary>
		/// Intended for calling by PanelHor or PanelVert.
		/// </summary>
		public Vector2 Position
		{
			get { return mPosition; }
		}

		/// <summary>
		/// Number of discrete "steps" this scrollbar has. The arrows and pages move
		/// the progress in increments of these steps. At 1 or fewer, the tick is
		/// hidden and the arrows and pages do nothing.
		/// </summary>
		public int NumSteps
		{
			get { return mNumSteps; }
			set { mNumSteps = value; }
		}

		/// <summary>
		/// For convenience. Icon is clicked to the left or right of the
		/// tick, the progress will be incremented/decremented by StepsPerPage.
		/// </summary>
		public int StepsPerPage
		{
			get { return mStepsPerPage; }
			set { mStepsPerPage = value; }
		}

		/// <summary>
		/// When true, progress will be discretized after arrow clicks, page arrow clicks,
		/// and releasing the tick.
		/// The idea here is you may use very few steps per page, but you want it to "pop"
		/// into place, not go to arbitrary spot between discrete highlighted minimap icons
		/// after the user clicks off.
		/// </summary>
		public bool Snap
		{
			get { return mSnap; }
			set { mSnap = value; }
		}

		public bool WantsToHogInput
		{
			get { return mCaughtDownClick; }
		}

		#endregion

		#region IGUIControl Members

		/// <summary>
		/// Part of IGUIControl. Returns false because ScrollBarHor is never hovered over.
		/// </summary>
		public bool Hovering
		{
			get { return false; }
		}

		public bool Hide { get; set; }
		public bool GreyOut { get; set; }

		/// <summary>
		/// Floating point value representing the progress through the entire scrollbar area,
		/// between 0 and 1
		/// </summary>
		public float Progress
		{
			get { return mProgress; }
			set { mProgress = value; }
		}

		/// <summary>
		/// Similar to Progress, but this one is interpolated to smoothly follow the
		/// discretized progress values.
		/// </summary>
		public float SmoothProgress
		{
			get { return mDrawProgress; }
			set { mDrawProgress = value; }
		}

		private event BasicEventCallback mOnScrollEvent;

		/// <summary>
		/// Event that fires when the mProgress value changes for any reason.
		/// </summary>
		public event BasicEventCallback OnScroll
		{
			add { mOnScrollEvent += value; }
			remove { mOnScrollEvent -= value; }
		}

		public bool DoInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
		{
			
			// After the control appears or is unhidden, input is ignored until every key and
			// button is released, so a click still held from elsewhere does not start a drag or a
			// step here.
			if(!mReadyForInput || Hide)
			{
				if(Utility.IsNoDownKeysAtAll(keyboardState, mouseState))
					mReadyForInput = true;
				return false;
			}
			
			// The drag runs before the hit tests, so the tick follows the mouse even when the
			// cursor leaves the tick's rectangle.
			if (mTickDown)
			{
				// Keeping the grab offset stops the tick jumping so its left edge sits under the
				// cursor.
				mTickPos = new Vector2(mouseState.X - mGrabOffset, mTickPos.Y);
				CalculateProgressBasedOnTickPos();

				FireProgressChanged();
			}

			Vector2 mousePos = new Vector2(mouseState.X, mouseState.Y);

			// Left arrow
			if (Utility.PointIsInRect(mousePos, mLeftPos, new Vector2(mLeftTexture.Width, mLeftTexture.Height)))
			{
				if (mouseState.LeftButton == ButtonState.Pressed && mLastMouseState.LeftButton == ButtonState.Released)
				{
					mLeftDown = true;
					// Starts the auto-repeat delay measured in Update; all four held parts share
					// this one timestamp.
					mLastDownClick = Utility.TempGameTime.TotalGameTime;
					StepLeft();
				}

				if (mLeftDown && (mouseState.LeftButton == ButtonState.Released))
				{
					mLeftDown = false;
				}
			}
			else
			{
				mLeftDown = false;
			}

			// Right arrow
			if (Utility.PointIsInRect(mousePos, mRightPos, new Vector2(mRightTexture.Width, mRightTexture.Height)))
			{
				if (mouseState.LeftButton == ButtonState.Pressed && mLastMouseState.LeftButton == ButtonState.Released)
				{
					mRightDown = true;
					mLastDownClick = Utility.TempGameTime.TotalGameTime;
					StepRight();
				}

				if (mRightDown && (mouseState.LeftButton == ButtonState.Released))
				{
					mRightDown = false;
				}
			}
			else
			{
				mRightDown = false;
			}

			// Tick and the middle
			if (mNumSteps > 1)
			{
				if (Utility.PointIsInRect(mousePos, mTickPos, new Vector2(mTickTexture.Width, mTickTexture.Height)))
				{
					if (mouseState.LeftButton == ButtonState.Pressed && mLastMouseState.LeftButton == ButtonState.Released)
					{
						mTickDown = true;
						mGrabOffset = mousePos.X - mTickPos.X;
					}

					if (mTickDown && (mouseState.LeftButton == ButtonState.Released))
					{
						mTickDown = false;
						SnapToStep();

						FireProgressChanged();
					}
				}
				else if(!mTickDown)
				{
					mTickDown = false;
				}

				// Middle

				// Hovering over the left page
				if (Utility.PointIsInRect(mousePos, mMiddlePos, new Vector2(mTickPos.X - mMiddlePos.X, mRightTexture.Height)))
				{
					if (mouseState.LeftButton == ButtonState.Pressed && mLastMouseState.LeftButton == ButtonState.Released)
					{
						mPageLeftDown = true;
						mLastDownClick = Utility.TempGameTime.TotalGameTime;

						PageLeft();
					}

					if (mPageLeftDown && (mouseState.LeftButton == ButtonState.Released))
					{
						mPageLeftDown = false;
					}
				}
				else
				{
					mPageLeftDown = false;
				}

				// Hovering over the right side
				if (Utility.PointIsInRect(mousePos, mTickPos + new Vector2(mTickTexture.Width, 0),
						new Vector2(mRightPos.X - (mTickPos.X + mTickTexture.Width), mRightTexture.Height)))
				{
					if (mouseState.LeftButton == ButtonState.Pressed && mLastMouseState.LeftButton == ButtonState.Released)
					{
						mPageRightDown = true;
						mLastDownClick = Utility.TempGameTime.TotalGameTime;

						PageRight();
					}

					if (mPageRightDown && (mouseState.LeftButton == ButtonState.Released))
					{
						mPageRightDown = false;
					}
				}
				else
				{
					mPageRightDown = false;
				}
			}

			// Saved after all hit tests so each one sees the same previous state, and a press
			// counts only on the frame it goes from released to pressed.
			mLastMouseState = mouseState;
			
			// Nothing is held down any more, so release every part of the scrollbar
			if(Utility.IsNoDownKeysAtAll(keyboardState, mouseState))
			{
				mLeftDown = false;
				mRightDown = false;
				mTickDown = false;
				mPageLeftDown = false;
				mPageRightDown = false;

				if(mSnap)
					SnapToStep();
			}

			// Page presses are not included, so a held page area does not make the bar hog input,
			// while arrows and the tick do.
			mCaughtDownClick = mLeftDown || mRightDown || mTickDown;
			return mCaughtDownClick;
		}

		#endregion

		/// <summary>
		/// Works whether or not it has integer steps, always single-minimap increments.
		/// </summary>
		public void StepLeft()
		{
			if (mNumSteps > 1)
			{
				// Progress runs 0 to 1 over mNumSteps - 1 gaps, so one step is 1/(n-1); with 156
				// steps that is 1/155.
				mProgress -= 1.0f / (mNumSteps - 1);
				CapBounds();

				FireProgressChanged();
			}
		}

		/// <summary>
		/// Works whether or not it has integer steps, always single-minimap increments.
		/// </summary>
		public void StepRight()
		{
			if (mNumSteps > 1)
			{
				mProgress += 1.0f / (mNumSteps - 1);
				CapBounds();

				FireProgressChanged();
			}
		}

		/// <summary>
		/// Works whether or not it has integer steps, always multi-minimap increments, but there
		/// is nuance if we hit the beginning/end of the list since we must cap the bounds.
		/// The assumption, of course, is this is a paging scrollbar, and paging left from index
		/// StepsPerPage - 1 goes to an item *closer* to zero then StepsPerPage, rather than one
		/// LESS than zero.
		/// </summary>
		public void PageLeft()
		{
			if (mNumSteps > 1)
			{
				// A page is StepsPerPage single steps; CapBounds clamps it at 0 so paging near the
				// start lands on 0 rather than below it.
				mProgress -= (1.0f / (mNumSteps - 1)) * mStepsPerPage;
				CapBounds();

				FireProgressChanged();
			}
		}

		/// <summary>
		/// Works whether or not it has integer steps, always multi-minimap increments, but there
		/// is nuance if we hit the beginning/end of the list since we must cap the bounds.
		/// The assumption, of course, is this is a paging scrollbar, and paging right 
		/// from 0  to StepsPerPage does not go from 0 to 2 * StepsPerPage - 1, but rather
		/// to 2 * StpesPerPage, since you don't want the last visible item on the left to become
		/// hidden, and you don't want to do 1 less than a complete page.
		/// </summary>
		public void PageRight()
		{
			if (mNumSteps > 1)
			{
				mProgress += (1.0f / (mNumSteps - 1)) * mStepsPerPage;
				CapBounds();

				FireProgressChanged();
			}
		}

		private void FireProgressChanged()
		{
			if (mOnScrollEvent != null)
				mOnScrollEvent(this, new ScrollBarEventArgs(mProgress));
		}

		#region Drawing and Logic

		/// <summary>
		/// Part of IGUIControl. Does various logic, namely, moves the
		/// point of the rendering with the actual value (smoothly),
		/// positions the tick, and repeats the arrow and page
		/// actions while they are held down.
		/// </summary>
		/// <param name="gameTime"></param>
		public void Update(GameTime gameTime)
		{
			// Calculate various values needed for all drawing and input
			mLeftPos = mOrigin;
			// Positions are rebuilt from the origin every frame because Draw may move the origin.
			mMiddlePos = mOrigin + new Vector2(mLeftTexture.Width, 0);
			mRightPos = mOrigin + new Vector2(mWidth - mLeftTexture.Width, 0);

			mMiddleSpan = mWidth - mRightTexture.Width - mLeftTexture.Width;

			// Moves a fraction dt/0.1 of the remaining distance each frame; at 60 fps that is
			// about 1/6 of the gap. At frame times over 0.1 s the fraction passes 1 and the value
			// overshoots.
			mDrawProgress += (mProgress - mDrawProgress) / (0.1f / (float)gameTime.ElapsedGameTime.TotalSeconds);
			if (mTickDown == true)
			{
				// While dragging, the drawn tick must match the value exactly or it would lag
				// behind the cursor.
				mDrawProgress = mProgress;
			}

			float tickMoveableRoom = mMiddleSpan - mTickTexture.Width;

			mTickPos = mMiddlePos + new Vector2(tickMoveableRoom * mDrawProgress, 0);

			// Turbo repeating
			TimeSpan now = gameTime.TotalGameTime;
			// Repeats start only after the delay since the last press, then fire at most once per
			// period; every held part shares mLastRepeat.
			if (now > mLastDownClick + mTurboDelay && now > mLastRepeat + mTurboPeriod)
			{
				if (mLeftDown)
				{
					mLastRepeat = now;
					StepLeft();
				}
				if (mRightDown)
				{
					mLastRepeat = now;
					StepRight();
				}
				if (mPageLeftDown)
				{
					mLastRepeat = now;
					PageLeft();
				}
				if (mPageRightDown)
				{
					mLastRepeat = now;
					PageRight();
				}
			}
		}
		
		/// <summary>
		/// Bounds-checks the tick position.
		/// </summary>
		private void CapBounds()
		{
			// Bounds checking
			if(mTickPos.X < mMiddlePos.X)
				mTickPos = new Vector2(mMiddlePos.X, mTickPos.Y);

			// The tick's right edge may not pass the right arrow's left edge.
			if(mTickPos.X > mRightPos.X - mTickTexture.Width)
				mTickPos = new Vector2(mRightPos.X - mTickTexture.Width, mTickPos.Y);

			// Progress is clamped separately because the step and page methods change progress
			// without moving the tick.
			mProgress = MathHelper.Clamp(mProgress, 0.0f, 1.0f);
		}

		private void CalculateProgressBasedOnTickPos()
		{
			// The tick is clamped first so the progress computed from it stays within 0 to 1.
			CapBounds();

			float tickMoveableRoom = mMiddleSpan - mTickTexture.Width;
			// Assumes the tick is wider than nothing and narrower than the span; if they are equal
			// this divides by zero.
			mProgress = (mTickPos.X - mMiddlePos.X) / tickMoveableRoom;

			// Snap
			if (mSnap)
			{
				SnapToStep();
			}
		}

		private void SnapToStep()
		{
			if (mNumSteps > 1)
			{
				float increments = mNumSteps - 1;
				// Rounds to the nearest of the n-1 gaps: with 5 steps, 0.3 becomes round(1.2)/4 =
				// 0.25.
				mProgress = (float)Math.Round(mProgress * increments) / increments;
			}
		}

		/// <summary>
		/// Part of IGUIControl. Draws the arrows, the middle and the tick,
		/// greyed out when GreyOut is set.
		/// </summary>
		/// <param name="gameTime"></param>
		/// <param name="spriteBatch"></param>
		/// <param name="upperLeftCorner"></param>
		public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 upperLeftCorner)
		{
			// The origin is stored before the Hide check so hit tests in DoInput and Update use
			// the last position even while hidden.
			mOrigin = upperLeftCorner + mPosition;
			if (Hide) return;

			Color color = Color.White;
			if (GreyOut)
			{
				color = new Color(110, 110, 110);
			}

			// Left Arrow
			if (mLeftDown)
				spriteBatch.Draw(mLeftDownTexture, mLeftPos, color);
			else
				spriteBatch.Draw(mLeftTexture, mLeftPos, color);

			// Middle Texture
			spriteBatch.Draw(mMiddleTexture, new Rectangle((int)mMiddlePos.X, (int)mMiddlePos.Y, (int)mMiddleSpan, mMiddleTexture.Height), color);
			
			if (mPageLeftDown)
			{
				// Drawn again over the left page strip while it is held down.
				spriteBatch.Draw(mMiddleTexture, new Rectangle((int)mMiddlePos.X, (int)mMiddlePos.Y, (int)(mTickPos.X - mMiddlePos.X), mMiddleTexture.Height), color);
			}
			if (mPageRightDown)
			{
				spriteBatch.Draw(mMiddleTexture, new Rectangle((int)mTickPos.X + mTickTexture.Width, (int)mTickPos.Y, (int)(mRightPos.X - (mTickPos.X + mTickTexture.Width)), mMiddleTexture.Height), color);
			}

			// Tick Texture
			if (!GreyOut && mNumSteps > 1)
			{
				spriteBatch.Draw(mTickTexture, Utility.Snap(mTickPos), color);
				if (mTickDown)
				{
					spriteBatch.Draw(mTickTexture, Utility.Snap(mTickPos), color);
				}
			}

			// Right Arrow
			if (mRightDown)
				spriteBatch.Draw(mRightDownTexture, mRightPos, color);
			else
				spriteBatch.Draw(mRightTexture, mRightPos, color);
			
		}

		#endregion
	}
}

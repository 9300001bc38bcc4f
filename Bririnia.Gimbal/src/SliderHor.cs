/*
 * Horizontal slider whose value, Progress, runs from 0 to 1, drawn as a left cap, a stretched
 * middle and a right cap with a draggable tick. Draw records the screen origin, Update lays out
 * the pieces from it, eases the drawn tick toward Progress and repeats held steps, and DoInput
 * handles dragging the tick or clicking either side of it to step. Each change raises OnScroll
 * with the new progress.
 */
using System;
using System.Media;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal
{
	public sealed class SliderHor : IGUIControl
	{
		float mProgress = 0.0f;
		/// <summary>
		/// Eased copy of mProgress used to place the tick; Update moves it toward mProgress each
		/// frame.
		/// </summary>
		float mDrawProgress = 0.0f;

		public float Progress
		{
			get { return mProgress; }
			// Setting Progress updates both, so the tick jumps straight there without easing.
			set { mProgress = value; mDrawProgress = value; }
		}

		public float SmoothProgress
		{
			get { return mDrawProgress; }
			set { mDrawProgress = value; }
		}

		/// <summary>
		/// Stays false until a frame with no keys or buttons down, so a press already held when the
		/// slider appears is ignored.
		/// </summary>
		bool mReadyForInput = false;
		
		Vector2 mPosition;
		
		int mWidth;
		int mNumSteps;
		int mStepsPerPage;

		bool mSnap = false;

		/// <summary>
		/// Off-screen placeholder until Draw first sets the real origin.
		/// </summary>
		Vector2 mOrigin = new Vector2( -5000, -5000 );

		Texture2D mLeftTexture;
		Texture2D mRightTexture;
		Texture2D mMiddleTexture;
		Texture2D mTickTexture;
		Texture2D mTickDownTexture;

		bool mLeftDown = false;
		bool mRightDown = false;
		bool mTickDown = false;

		/// <summary>
		/// Cursor distance from the tick's left edge when grabbed, so dragging keeps the tick where
		/// it was held instead of moving its edge to the cursor.
		/// </summary>
		float mGrabOffset;

		Vector2 mLeftPos;
		Vector2 mMiddlePos;
		Vector2 mTickPos;
		Vector2 mRightPos;

		float mMiddleSpan;

		TimeSpan mLastDownClick;
		TimeSpan mLastRepeat;

		/// <summary>
		/// Holding a side area steps once on press, then after 0.5 s repeats every 0.05 s.
		/// </summary>
		TimeSpan mTurboDelay = Utility.GetTimeSpanInSeconds( 0.5f );
		TimeSpan mTurboPeriod = Utility.GetTimeSpanInSeconds( 0.05f );

		MouseState mLastMouseState;
		bool mCaughtDownClick = false;

		public SliderHor( Vector2 pos, int width )
		{
			mPosition = Utility.Snap( pos );
			mWidth = width;

			mLeftTexture = Gimbal.Utility.LoadTexture( "sliderhor_left" );
			mRightTexture = Gimbal.Utility.LoadTexture( "sliderhor_right" );
			mMiddleTexture = Gimbal.Utility.LoadTexture( "sliderhor_middle" );
			mTickTexture = Gimbal.Utility.LoadTexture( "sliderhor_tick" );
			mTickDownTexture = Gimbal.Utility.LoadTexture( "sliderhor_tick_down" );

			mMiddleSpan = mWidth - mRightTexture.Width - mLeftTexture.Width;
			// Example: width 200, 10-pixel caps and a 20-pixel tick give a middle span of 180, 160
			// steps and 32 steps per page.
			mNumSteps = (int)mMiddleSpan - mTickTexture.Width;
			mStepsPerPage = NumSteps / 5;
		}

		public Vector2 Position{ get { return mPosition; } }

		public int NumSteps
		{
			get { return mNumSteps; }
			set { mNumSteps = value; }
		}
		public int StepsPerPage
		{
			get { return mStepsPerPage; }
			set { mStepsPerPage = value; }
		}
		public bool Snap
		{
			get { return mSnap; }
			set { mSnap = value; }
		}

		/// <summary>
		/// True while a side area or the tick is held, as worked out at the end of DoInput.
		/// </summary>
		public bool WantsToHogInput { get { return mCaughtDownClick; } }
		public bool Hovering { get { return false; } }

		public bool Hide { get; set; }
		public bool GreyOut { get; set; }

		event BasicEventCallback mOnScrollEvent;
		public event BasicEventCallback OnScroll
		{
			add { mOnScrollEvent += value; }
			remove { mOnScrollEvent -= value; }
		}

		public bool DoInput( GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState )
		{
			if( mReadyForInput == true && Hide == false )
			{
				// While dragging, the tick follows the cursor X even when the cursor leaves the
				// tick, and OnScroll fires every frame.
				if( mTickDown == true )
				{
					mTickPos = new Vector2( mouseState.X - mGrabOffset, mTickPos.Y );
					CalculateProgressBasedOnTickPos();
					FireProgressChanged();
				}

				Vector2 mousePos = new Vector2( mouseState.X, mouseState.Y );

				// With one step or fewer the tick cannot be grabbed.
				if( mNumSteps > 1 )
				{
					if ( Utility.PointIsInRect( mousePos, mTickPos, new Vector2( mTickTexture.Width, mTickTexture.Height ) ) )
					{
						if ( mouseState.LeftButton == ButtonState.Pressed &&
							mLastMouseState.LeftButton == ButtonState.Released )
						{
							mTickDown = true;
							mGrabOffset = mousePos.X - mTickPos.X;
						}
						if ( mTickDown && mouseState.LeftButton == ButtonState.Released )
						{
							mTickDown = false;

							if( mSnap==true )
								SnapToStep();

							FireProgressChanged();
						}
					}
					else if( mTickDown == false )
						mTickDown = false;
				}

				// Area from the left cap's left edge to the tick's left edge; a fresh press there
				// steps left once and arms the repeat.
				if( Utility.PointIsInRect( mousePos, mMiddlePos + new Vector2( -mLeftTexture.Width, 0 ),
										     new Vector2( mTickPos.X - mMiddlePos.X + mLeftTexture.Width, mRightTexture.Height ) ) )
				{
					if ( mouseState.LeftButton == ButtonState.Pressed &&
						mLastMouseState.LeftButton == ButtonState.Released )
					{
						mLeftDown = true;
						mLastDownClick = Utility.TempGameTime.TotalGameTime;
						StepLeft();
					}
				}
				else
				{
					mLeftDown = false;
				}

				// Area from the tick's right edge to the right cap's far edge.
				if( Utility.PointIsInRect( mousePos, mTickPos + new Vector2( mTickTexture.Width, 0 ),
										     new Vector2( mRightPos.X - ( mTickPos.X + mTickTexture.Width ) + mRightTexture.Width, mRightTexture.Height ) ) )
				{
					if ( mouseState.LeftButton == ButtonState.Pressed &&
						mLastMouseState.LeftButton == ButtonState.Released )
					{
						mRightDown = true;
						mLastDownClick = Utility.TempGameTime.TotalGameTime;
						StepRight();
					}
				}
				else
				{
					mRightDown = false;
				}

				// Saved after the press checks, so a press counts only on the frame the button
				// goes from released to pressed.
				mLastMouseState = mouseState;

				// Releasing everything ends all holds and, in snap mode, rounds the value to a
				// step.
				if ( Utility.IsNoDownKeysAtAll( keyboardState, mouseState ) )
				{
					mLeftDown = false;
					mRightDown = false;
					mTickDown = false;
					if( mSnap==true )
						SnapToStep();
				}

				mCaughtDownClick = mLeftDown || mRightDown || mTickDown;
				return mCaughtDownClick;
			}
			else
			{
				if( Utility.IsNoDownKeysAtAll( keyboardState, mouseState ) == true )
				{
					mReadyForInput = true;
				}
			}

			return false;
		}

		public void StepLeft()
		{
			if( mNumSteps>1 )
			{
				// Example: 5 steps give a stride of 0.25; from 0.1 a step left gives -0.15, which
				// CapBounds clamps to 0.
				mProgress -= 1.0f / (float)(mNumSteps-1);
				CapBounds();
				FireProgressChanged();
			}
		}
		public void StepRight()
		{
			if( mNumSteps>1 )
			{
				mProgress += 1.0f / (float)(mNumSteps-1);
				CapBounds();
				FireProgressChanged();
			}
		}

		private void FireProgressChanged()
		{
			if( mOnScrollEvent != null )
			mOnScrollEvent( this, new ScrollBarEventArgs( mProgress ) );
		}

		public void Update( GameTime gameTime )
		{
			mLeftPos = mOrigin;
			mMiddlePos = mOrigin + new Vector2( mLeftTexture.Width, 0 );
			mRightPos = mOrigin + new Vector2( mWidth - mLeftTexture.Width, 0 );

			mMiddleSpan = mWidth - mRightTexture.Width - mLeftTexture.Width;

			// Moves by the gap times elapsed seconds over 0.05: at 60 frames a second that is
			// about a third of the remaining gap each frame.
			mDrawProgress = mDrawProgress + ( mProgress - mDrawProgress ) / ( 0.05f / (float)( gameTime.ElapsedGameTime.TotalSeconds ) );
			if( mTickDown==true )
				mDrawProgress = mProgress;
			float span = mMiddleSpan - mTickTexture.Width;
			mTickPos = mMiddlePos + new Vector2( span * mDrawProgress, 0 );

			TimeSpan now = gameTime.TotalGameTime;

			// A repeat needs both the 0.5 s hold delay since the press and the 0.05 s period since
			// the last repeat.
			if( now > mLastDownClick + mTurboDelay &&
				now > mLastRepeat + mTurboPeriod )
			{
				if( mLeftDown==true )
				{
					mLastRepeat = now;
					StepLeft();
				}

				if( mRightDown==true )
				{
					mLastRepeat = now;
					StepRight();
				}
			}
		}

		private void CapBounds()
		{
			// Clamps the tick between the middle's start and the right cap minus the tick width,
			// and Progress to 0..1.
			if( mTickPos.X < mMiddlePos.X )
				mTickPos = new Vector2( mMiddlePos.X, mTickPos.Y );

			if( mTickPos.X > mRightPos.X - mTickTexture.Width )
				mTickPos = new Vector2( mRightPos.X - mTickTexture.Width, mTickPos.Y );

			mProgress = MathHelper.Clamp( mProgress, 0.0f, 1.0f );
		}
		private void CalculateProgressBasedOnTickPos()
		{
			CapBounds();

			float span = mMiddleSpan - mTickTexture.Width;
			// Example: a 160-pixel span with the tick 40 pixels into it gives 0.25.
			mProgress = ( mTickPos.X - mMiddlePos.X ) / span;

			if( mSnap==true )
				SnapToStep();
		}

		private void SnapToStep()
		{
			if( mNumSteps>1 )
			{
				float stepSize = mNumSteps-1;
				// Example: 5 steps make stepSize 4; 0.3 becomes round(1.2) / 4 = 0.25.
				mProgress = (float)Math.Round( mProgress * stepSize ) / stepSize;
			}
		}

		public void Draw( GameTime gameTime, SpriteBatch spriteBatch, Vector2 upperLeftCorner )
		{
			// Stored before the Hide check so a hidden slider still follows its parent's position.
			mOrigin = upperLeftCorner + mPosition;

			if( Hide==true )
				return;

			spriteBatch.Draw( mLeftTexture, mLeftPos, Color.White );

			spriteBatch.Draw( mMiddleTexture, new Rectangle( (int)mMiddlePos.X, (int)mMiddlePos.Y, (int)mMiddleSpan, mMiddleTexture.Height ), Color.White );

			spriteBatch.Draw( mTickTexture, Utility.Snap( mTickPos ), Color.White );
			
			if( mTickDown==true )
				spriteBatch.Draw( mTickDownTexture, Utility.Snap( mTickPos ), Color.White );

			spriteBatch.Draw( mRightTexture, mRightPos, Color.White );
		}
	}
}

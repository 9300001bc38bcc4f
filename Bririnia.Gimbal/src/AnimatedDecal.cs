/*
 * Plays a sprite-sheet animation on top of BaseDecal. The texture is cut into a grid of equal
 * cells. Update advances a frame counter from elapsed game time and turns it into a cached source
 * rectangle and zoom-adjusted scale. Draw only renders those cached values, so Update has to run
 * before Draw shows anything useful. Once the counter passes mPlaytimes full cycles the decal
 * switches itself off; an mPlaytimes of zero loops forever.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal
{
	public sealed class AnimatedDecal : BaseDecal
	{
		#region data
		[NonSerialized()]
		private float mFrameRate;
		/// <summary>
		/// Seconds per frame; positive infinity means the frame never advances.
		/// </summary>
		private float mPeriod;

		private int mFrameCounter;

		private int mNumFrames;
		private int mCols;
		private int mRows;
		private int mSubWidth;
		private int mSubHeight;
		private Vector2 mSubCenter;
		/// <summary>
		/// Game time at which the current frame began; zero marks "not started yet" and is replaced
		/// on the first active Update.
		/// </summary>
		private float mTimeMarker;
		private int mPlaytimes;
		private Rectangle mSourceRect;
		private float mFinalScale;
		#endregion

		#region constructors

		public AnimatedDecal(Vector2 inPos, string textureName, float scale, 
			int subWidth, int subHeight, int numFrames, 
			float frameRate, int playTimes)
			: base(inPos, textureName)
		{
			
			mNumFrames = numFrames;
			mFrameRate = frameRate;
			Scale = scale;
			mPlaytimes = playTimes;
			mFrameCounter = 0;

			if (mBaseTexture != null)
			{
				if (mBaseTexture.Width % subWidth != 0)
				{
					throw new ArgumentException("subWidth doesnt evenly divide into texture width");
				}
				if (mBaseTexture.Height % subHeight != 0)
				{
					throw new ArgumentException("subHeight doesnt evenly divide into texture height");
				}

				mCols = mBaseTexture.Width / subWidth;
				mRows = mBaseTexture.Height / subHeight;
				mSubWidth = subWidth;
				mSubHeight = subHeight;
				if (frameRate > 0f)
				{
					// Example: frameRate 20 with Camera.TimeMultiplier 1 gives a 0.05 s period.
					mPeriod = 1f / (frameRate * Camera.TimeMultiplier);
				}
				else
				{
					mPeriod = float.PositiveInfinity;
				}
				mSubCenter = new Vector2(subWidth / 2, subHeight / 2);
			}
		}

		public AnimatedDecal(float x, float y, string textureName)
			: base(x, y, textureName)
		{
			// Single-frame form: the whole texture is one cell that never advances, and mPlaytimes
			// stays 0 so the decal never expires by play count.
			mNumFrames = 1;
			mCols = 1;
			mRows = 1;
			mPeriod = float.PositiveInfinity;
			if (mBaseTexture != null)
			{
				mSubWidth = mBaseTexture.Width;
				mSubHeight = mBaseTexture.Height;
				mSubCenter = new Vector2(mSubWidth / 2, mSubHeight / 2);
			}
		}

		#endregion

		public void FrameNext()
		{
			mFrameCounter++;
		}
		public void FramePrev()
		{
			mFrameCounter--;
		}


		public override void Update(GameTime gameTime)
		{
			if (On && Alive && mBaseTexture != null)
			{
				if (mTimeMarker == 0f)
				{
					mTimeMarker = (float)gameTime.TotalGameTime.TotalSeconds;
				}

				// Taken before the counter advances below, so the rectangle built from it shows
				// the frame reached by the previous update.
				int curFrame = mFrameCounter % mNumFrames;

				float currTime = (float)gameTime.TotalGameTime.TotalSeconds;
				if (currTime - mTimeMarker > mPeriod)
				{
					// Advances whole periods only and keeps the remainder: with a 0.05 s period
					// and 0.12 s elapsed, two frames pass and the marker moves 0.10 s, carrying
					// 0.02 s into the next update.
					int frameVal = (int)((currTime - mTimeMarker) / mPeriod);
					mTimeMarker += mPeriod * frameVal;
					mFrameCounter += frameVal;
				}

				// Example: 8 frames and mPlaytimes 2 switch the decal off once the counter reaches
				// 16.
				if (mFrameCounter / mNumFrames >= mPlaytimes && mPlaytimes != 0)
				{
					Alive = false;
					On = false;
				}

				int x = curFrame % mCols;
				int y = curFrame / mCols;
				mSourceRect = new Rectangle(x * mSubWidth, y * mSubHeight, mSubWidth, mSubHeight);

				mFinalScale = Scale * World.Camera.ZoomScaleFudge(FudgeScaleWithZoomFactor);

				base.Update(gameTime);
			}
		}

		public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, int iteration, bool isGlowyDraw)
		{
			if (mBaseTexture != null)
			{
				if (!IsGlowy || isGlowyDraw)
				{
					if (On && Alive && IsInViewFrustum)
					{
						if (ParentAttachment == null)
						{
							spriteBatch.Draw
							(
								mBaseTexture,
								AbsolutePosition,
								mSourceRect,
								Color,
								AbsoluteAngle,
								mSubCenter,
								mFinalScale,
								SpriteEffects.None,
								0f
							);
						}
						else
						{
							// Attached decals take their alpha from the visibility of the vehicle
							// that owns the parent attachment.
							spriteBatch.Draw
							(
								mBaseTexture,
								AbsolutePosition,
								mSourceRect,
								new Color(Color, ParentAttachment.OwnerVehicle.RenderVisibility),
								AbsoluteAngle,
								mSubCenter,
								mFinalScale,
								SpriteEffects.None,
								0f
							);
						}
					}
				}
			}
		}
	}
}

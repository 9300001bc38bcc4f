/*
 * Flashes an engine-flare sprite once per period. Update works out where the current time falls in
 * the cycle and turns the flash on inside the window that starts at onTime and lasts duration.
 * During that window it shrinks the flash and tints it with a brightened team trail colour. Draw
 * only draws while the flash is on, and ResetTiming restarts the cycle from the current game time.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal
{
	public sealed class Strobe : BaseDecal
	{
		private bool mFlashOn = false;
		private float mBaseScale;
		[NonSerialized] private float mPeriod;
		private float mOnTime;
		private float mOffTime;
		private float mDuration;
		private float mTimeMarker;

		public Strobe(float x, float y, float scale, float period, float onTime, float duration)
			: base(x, y, "engine_flare")
		{
			mBaseScale = scale;
			FudgeScaleWithZoomFactor = 0.25f;
			mPeriod = period;
			// The on time and duration are wrapped into the period, so the off time can land
			// before the on time.
			mOnTime = Utility.Wrap(onTime, 0f, mPeriod);
			mDuration = Utility.Wrap(duration, 0f, mPeriod);
			mOffTime = mOffTime = Utility.Wrap(mOnTime + duration, 0f, mPeriod);
		}

		public Strobe(Vector2 pos, float scale, float period, float onTime, float duration)
			: base(pos.X, pos.Y, "engine_flare")
		{
			mBaseScale = scale;
			FudgeScaleWithZoomFactor = 0.25f;
			mPeriod = period;
			mOnTime = Utility.Wrap(onTime, 0f, mPeriod);
			mDuration = Utility.Wrap(duration, 0f, mPeriod);
			mOffTime = Utility.Wrap(mOnTime + duration, 0f, mPeriod);
		}

		public override void Update(GameTime gameTime)
		{
			float timeNow = (float)gameTime.TotalGameTime.TotalSeconds;
			// If on time plus duration wraps past the period, mOffTime falls below mOnTime and
			// the window spans the end of one cycle and the start of the next.
			float phase = timeNow - mTimeMarker;
			bool inWindow = mOffTime >= mOnTime
				? (phase > mOnTime && phase < mOffTime)
				: (phase > mOnTime || phase < mOffTime);
			if (inWindow)//time to flash?
			{
				mFlashOn = true;
				// Example: with period 2, on time 1.5 and duration 1, the off time wraps to 0.5;
				// at phase 0.2, elapsed is 0.2 − 1.5 + 2 = 0.7.
				float elapsed = phase - mOnTime;
				if (elapsed < 0f)
					elapsed += mPeriod;
				// Scale starts at a quarter of the base scale and falls as FuncHermiteUp of the
				// fraction of duration passed grows.
				Scale = mBaseScale * 0.25f * (1f - Utility.FuncHermiteUp(elapsed / mDuration));
				Alpha = 0.9f;
				if (OwnerVehicle != null && OwnerVehicle.OwnerPlayer != null && OwnerVehicle.OwnerPlayer.Team != null)
					Color = Utility.Brighten(OwnerVehicle.OwnerPlayer.Team.GetColor(TeamColorType.TrailEndColor), 0.6f);
			}
			else
			{
				mFlashOn = false;
			}

			// Moves the cycle start one period forward once the phase passes the period.
			if (timeNow - mTimeMarker > mPeriod)
				mTimeMarker += mPeriod;

			base.Update(gameTime);
		}

		public void ResetTiming()
		{
			// Reads the shared TempGameTime because no GameTime is passed in.
			mTimeMarker = (float)Utility.TempGameTime.TotalGameTime.TotalSeconds;
		}

		public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, int iteration, bool isGlowyDraw)
		{
			if (mFlashOn)
			{
				base.Draw(gameTime, spriteBatch, iteration, isGlowyDraw);
			}
		}
	}
}

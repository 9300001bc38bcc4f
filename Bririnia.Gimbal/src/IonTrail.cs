/*
 * Draws one segment of a trail as a line, through a TrailLine, from this decal to a linked older
 * IonTrail. Over mDuration the scale and color interpolate from their start to end values, after
 * which the segment switches itself off. Each update pushes this decal and its link with the same
 * random impulse, so the pair jitters together. If the link dies first, its position and a
 * velocity are stored and the line keeps running to that point as it is advanced. The line fades
 * once it is longer than 2000 units.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;


namespace Bririnia.Gimbal
{
	public sealed class IonTrail : BaseDecal
	{
		#region data

		[NonSerialized]
		private float mDuration;
		private float mTimeMarker;

		private bool mIsNew;
		/// <summary>
		/// 4,000,000, which is a length of 2000.
		/// </summary>
		public const float MaxLengthSquared = 4000f * 1000f;

		private Color mColorStart;
		private Color mColorEnd;
		private Color mCurrColor;

		private float mScaleStart;
		private float mScaleEnd;

		private IonTrail mLink;

		private float mWidthMultiplier2;

		private Vector2 mLastKnownLinkPos;
		private Vector2 mLastKnownLinkVel;
		private bool mConnectToLastKnownLink;
		private TrailLine mTrailLine;
		#endregion
		#region constructors

		public IonTrail(Vector2 inPos, float duration,
			Color colorStart, Color colorEnd,
			float scaleStart, float scaleEnd,
			IonTrail link)
			: base(inPos, "ion_trail_line_2x1")
		{
			mDuration = duration / Camera.TimeMultiplier;
			mIsNew = true;

			mColorStart = colorStart;
			mColorEnd = colorEnd;
			mCurrColor = colorStart;

			mAlpha = 0.6f;

			mScaleStart = scaleStart;
			mScaleEnd = scaleEnd;
			Scale = scaleStart;

			mTrailLine = new TrailLine("ion_trail_line");
			mTrailLine.LoadContent();

			mLink = link;

			Vector2 len1 = inPos - Vector2.Zero;
			// Segments starting within 10 units of the origin, or linking to one that is, start
			// switched off.
			if (len1.Length() < 10f)
			{
				On = false;
			}
			else if (mLink != null)
			{
				Vector2 len2 = mLink.AbsolutePosition - Vector2.Zero;
				if (len2.Length() < 10f)
				{
					On = false;
				}
			}
		}

		/// <summary>
		/// Shorter form: scale stays 1 throughout and no origin check is made.
		/// </summary>
		public IonTrail(Vector2 inPos, float duration,
			Color colorStart, Color colorEnd,
			IonTrail link)
			: base(inPos, "ion_trail_line_2x1")
		{
			mDuration = duration / Camera.TimeMultiplier;
			mIsNew = true;

			mColorStart = colorStart;
			mColorEnd = colorEnd;
			mCurrColor = colorStart;

			mScaleStart = 1f;
			mScaleEnd = 1f;

			mAlpha = 0.6f;

			mTrailLine = new TrailLine("ion_trail_line");
			mTrailLine.LoadContent();

			mLink = link;
		}

		#endregion
		#region methods

		public override void Update(GameTime gameTime)
		{
			TimeSpan time = gameTime.TotalGameTime;
			float tt = (float)time.TotalSeconds;

			// The first update stamps the start time, so the lifetime runs from the first Update
			// rather than from construction.
			if (mIsNew)
			{
				mIsNew = false;
				mTimeMarker = tt;
			}

			// Example: a 2 s duration with 0.5 s elapsed gives 0.25; a scale going 1 to 0 then
			// reads 0.75, and a red channel going 255 to 55 reads 205.
			float fraction = (tt - mTimeMarker) / mDuration;

			if (tt > mTimeMarker + mDuration)
			{
				On = false;
				Alive = false;
				return;
			}

			Scale = MathHelper.Lerp(mScaleStart, mScaleEnd, fraction);

			byte r = (byte)MathHelper.Lerp((float)mColorStart.R, (float)mColorEnd.R, fraction);
			byte g = (byte)MathHelper.Lerp((float)mColorStart.G, (float)mColorEnd.G, fraction);
			byte b = (byte)MathHelper.Lerp((float)mColorStart.B, (float)mColorEnd.B, fraction);
			byte a = (byte)MathHelper.Lerp((float)mColorStart.A, (float)mColorEnd.A, fraction);
			mCurrColor = new Color(r, g, b, a);

			Vector2 randForce = Vector2.Zero;
			float randSpeed = Utility.Random.Next_f(0f, 600f) * mWanderBoost;
			float randAngle = Utility.GetRandomAngle();
			randForce = Vector2.Transform(new Vector2(randSpeed, 0f), Matrix.CreateRotationZ(randAngle));
			// The same force goes to the link so both ends of the line move together.
			Physics.ApplyImpulseForceUntilNextFrameUpdate(randForce, Vector2.Zero);
			if (mLink != null)
			{
				mLink.Physics.ApplyImpulseForceUntilNextFrameUpdate(randForce, Vector2.Zero);
			}

			mWidthMultiplier2 = World.Camera.ZoomScaleFudge(0.15f);

			// mLastKnownLinkVel is zero until the link dies, so this has no effect before then.
			mLastKnownLinkPos += mLastKnownLinkVel * (float)gameTime.ElapsedGameTime.TotalSeconds;

			// Once the link is no longer alive, its position and the velocity difference are
			// captured and the reference is dropped, which switches Draw to its last-known branch.
			if (mLink != null && !mLink.Alive)
			{
				mLastKnownLinkPos = mLink.AbsolutePosition;
				mLastKnownLinkVel = Physics.Velocity - mLink.Physics.Velocity;
				mConnectToLastKnownLink = true;
				mLink = null;
			}

			base.Update(gameTime);
		}

		public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, int iteration, bool isGlowyDraw)
		{
			if (On && Alive && mLink != null)
			{
				Vector2 dist = AbsolutePosition - mLink.AbsolutePosition;
				float distLenSquared = dist.LengthSquared();
				if (distLenSquared > MaxLengthSquared)
				{
					// Fade beyond 2000 units: a squared length of 6,000,000 gives extension 0.5
					// and halves alpha, and 8,000,000 or more makes the line transparent.
					float extension = (distLenSquared - MaxLengthSquared) / MaxLengthSquared;
					extension = MathHelper.Clamp(extension, 0f, 1f);
					byte newAlpha = (byte)(mCurrColor.A * (1f - extension));
					mCurrColor = new Color(mCurrColor.R, mCurrColor.G, mCurrColor.B, newAlpha);
				}

				Color finalColor = mCurrColor;
				if (OwnerVehicle != null)
				{
					finalColor = Utility.MultiplyAlpha(finalColor, OwnerVehicle.RenderVisibilityForLatePopIn);
				}

				Vector2 movementPointOffset = AbsolutePosition - mLink.AbsolutePosition;
				float movementPointOffsetLen = movementPointOffset.Length();
				movementPointOffset = Utility.SafeNormalize(movementPointOffset);
				// The end point is pulled from the link toward this decal by min(16, distance) ×
				// Scale: at distance 100 and Scale 0.5 it sits 8 units from the link.
				movementPointOffset *= MathHelper.Clamp(16f, 0f, movementPointOffsetLen) * Scale;

				mTrailLine.Draw(spriteBatch, AbsolutePosition, mLink.AbsolutePosition + movementPointOffset*1f, Scale, mWidthMultiplier2, finalColor, iteration);
			}
			else if (mConnectToLastKnownLink)
			{
				Vector2 dist = AbsolutePosition - mLastKnownLinkPos;
				float distLengthSquared = dist.LengthSquared();
				if (distLengthSquared > MaxLengthSquared)
				{
					float extension = (distLengthSquared - MaxLengthSquared) / MaxLengthSquared;
					extension = MathHelper.Clamp(extension, 0f, 1f);
					byte newAlpha = (byte)(mCurrColor.A * (1f - extension));
					mCurrColor = new Color(mCurrColor.R, mCurrColor.G, mCurrColor.B, newAlpha);
				}

				Color finalColor = mCurrColor;
				if (OwnerVehicle != null)
				{
					finalColor = Utility.MultiplyAlpha(finalColor, OwnerVehicle.RenderVisibilityForLatePopIn);
				}

				mTrailLine.Draw(spriteBatch, AbsolutePosition, mLastKnownLinkPos, Scale, mWidthMultiplier2, finalColor, iteration);
			}
		}

		#endregion
	}
}

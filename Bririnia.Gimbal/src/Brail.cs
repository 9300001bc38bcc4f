/*
 * Draws one segment of a fading trail. Each Brail links to another Brail through UpLink, or to its
 * emitter when it has none, and Draw stretches the emitter's TrailLine between those two points.
 * Update ages the segment from its first Update and blends scale and colour from the emitter's
 * start properties to its end properties. When TrailLifeTime runs out, the segment is switched off
 * and marked dead. Wander impulses push a segment and its uplink together, and a dead uplink is
 * dropped so the segment reaches back to the emitter instead.
 */
#region Using Statements

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace Bririnia.Gimbal
{
	public sealed class Brail : BaseDecal
	{
		/// <summary>
		/// Squared length of 2000 units, beyond which Draw starts fading the segment.
		/// </summary>
		public const float MaxLengthSquared = 4000000f;

		[NonSerialized] private bool mIsNew;
		private float mTimeMarker;
		private BrailEmitter mEmitter;

		private float mOpacityMultiplier;

		private Brail mUpLink;

		/// <summary>
		/// Alpha starts at the emitter's start alpha times opacityMultiplier, so 200 × 0.5 gives
		/// 100; Update keeps applying the same multiplier.
		/// </summary>
		public Brail(Vector2 inPos, BrailEmitter emitter, float opacityMultiplier)
			: base(inPos, "ion_trail_line_2x1")
		{
			mIsNew = true;
			mEmitter = emitter;
			Color = new Color(mEmitter.StartProperties.Color.R, mEmitter.StartProperties.Color.G, mEmitter.StartProperties.Color.B, (byte)(mEmitter.StartProperties.Color.A * opacityMultiplier));
			ScaleV = mEmitter.StartProperties.Scale;
			mOpacityMultiplier = opacityMultiplier;
		}

		public Brail UpLink
		{
			get { return mUpLink; }
			set { mUpLink = value; }
		}

		public override void Update(GameTime gameTime)
		{
			float tnow = (float)gameTime.TotalGameTime.TotalSeconds;

			// The clock starts at the first Update rather than at construction, because only
			// Update has the game time.
			if (mIsNew)
			{
				mIsNew = false;
				mTimeMarker = tnow;
			}

			//death after certain elapsed time
			float lifeTime = mEmitter.TrailLifeTime / Camera.TimeMultiplier;
			// slerp runs from 0 to 1 over the life; with a 2 s life and 0.5 s gone it is 0.25, a
			// quarter of the way from the start values to the end values.
			float slerp = (tnow - mTimeMarker) / lifeTime;

			if (tnow > mTimeMarker + lifeTime)
			{
				// A dead segment still passes through base.Update before returning.
				On = false;
				Alive = false;
				base.Update(gameTime);
				return;
			}

			//interpolation of start emitter properties and end emitter properties
			ScaleV = new Vector2(MathHelper.Lerp(mEmitter.StartProperties.Scale.X, mEmitter.EndProperties.Scale.X, slerp),
				MathHelper.Lerp(mEmitter.StartProperties.Scale.Y, mEmitter.EndProperties.Scale.Y, slerp));
			byte r = (byte)MathHelper.Lerp(mEmitter.StartProperties.Color.R, mEmitter.EndProperties.Color.R, slerp);
			byte g = (byte)MathHelper.Lerp(mEmitter.StartProperties.Color.G, mEmitter.EndProperties.Color.G, slerp);
			byte b = (byte)MathHelper.Lerp(mEmitter.StartProperties.Color.B, mEmitter.EndProperties.Color.B, slerp);
			byte a = (byte)(mOpacityMultiplier * MathHelper.Lerp(mEmitter.StartProperties.Color.A, mEmitter.EndProperties.Color.A, slerp));
			Color = new Color(r, g, b, a);
			if (mEmitter.WanderOn)
			{
				// The same random impulse goes to the uplink, so both ends of the segment drift
				// together instead of stretching apart.
				Vector2 randAngle = Utility.GetRandomRadialVelocity(600f * WanderBoost);
				mPhysics.ApplyImpulseForceUntilNextFrameUpdate(randAngle, Vector2.Zero);
				if (mUpLink != null)
					mUpLink.Physics.ApplyImpulseForceUntilNextFrameUpdate(randAngle, Vector2.Zero);
			}

			// Once a dead uplink is dropped, Draw connects this segment to the emitter from then
			// on.
			if (mUpLink != null && !mUpLink.Alive)
			{
				mUpLink = null;
			}

			base.Update(gameTime);
		}

		public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, int iteration, bool isGlowyDraw)
		{
			if (IsInViewFrustum == false || On == false || Alive == false)
				return;
			//if it has an uplink, draw a trail fragment between it and the uplink
			Vector2 point1;
			if (mUpLink != null)
				point1 = mUpLink.AbsolutePosition;
			else
				point1 = mEmitter.AbsolutePosition;

			Vector2 point2 = AbsolutePosition;

			// A zero-length segment has nothing to draw.
			if (point2 == point1)
				return;
			float distSq = (point2 - point1).LengthSquared();
			float adaptiveOpacityMultiplier;
			// The fade is linear in squared length: at 6,000,000 the multiplier is 0.5 and alpha
			// halves, and from 8,000,000 up the multiplier is 1 and alpha is 0. The result is
			// written back into Color, where it stays until Update sets Color again.
			if (distSq > MaxLengthSquared)
			{
				adaptiveOpacityMultiplier = (distSq - MaxLengthSquared) / MaxLengthSquared;
				adaptiveOpacityMultiplier = MathHelper.Clamp(adaptiveOpacityMultiplier, 0f, 1f);
				Color = new Color(Color.R, Color.G, Color.B, (byte)(Color.A * (1f - adaptiveOpacityMultiplier)));
			}

			//do the draw
			Color color = Color;
			if (OwnerVehicle != null)
				color = Utility.MultiplyAlpha(color, OwnerVehicle.RenderVisibilityForLatePopIn);
			Vector2 backpedal = Vector2.Zero;
			if (mUpLink != null)
			{
				//this shortens the end of the trail so that it doesn't overlap the brail twice (the twice overlap makes them appear brighter)
				backpedal = AbsolutePosition - point1;
				float length = backpedal.Length();
				backpedal = Utility.SafeNormalize(backpedal);
				// The start point is moved toward this segment by at most 16 × Scale, and by no
				// more than the segment's length.
				backpedal *= MathHelper.Clamp(16f, 0f, length) * Scale;
			}
			mEmitter.TrailLine.Draw(spriteBatch, point1 + backpedal, point2, Scale, mEmitter.ZoomWidthAdjustment, color, iteration);
		}
	}
}

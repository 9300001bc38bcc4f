/*
 * Draws a gun's muzzle flash as a plume and a spike texture picked at random each frame, plus a
 * glowing lens-flare decal. The flare is created in VirtualBuildDecals, registered with the World
 * and removed in CleanUpAfterSelf. Flash stamps the current game time, and each Update measures
 * the time since then against the flash duration to get a 0 to 1 progress. That progress sets the
 * alpha, whether flash and flare are on, and the sizes Draw uses. Update and the zoom-factor
 * property both touch the flare, so VirtualBuildDecals must run before either.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal
{
	public sealed class ImprovedMuzzleFlash : BaseDecal
	{
		[NonSerialized]
		private TimeSpan mFlashDuration;

		public override float FudgeScaleWithZoomFactor
		{
			get
			{
				return mFlashFlare.FudgeScaleWithZoomFactor;
			}
			set
			{
				mFlashFlare.FudgeScaleWithZoomFactor = value;
				base.FudgeScaleWithZoomFactor = value;
			}
		}

		float mMaxScale;
		bool mContinuousFire;
		TimeSpan mLastFlashedTime;
		Texture2D mPlumeTextureA, mPlumeTextureB, mPlumeTextureC;
		Texture2D mSpikeTextureA, mSpikeTextureB, mSpikeTextureC;
		/// <summary>
		/// Indexes 1 to 3 pick textures A to C unflipped and 5 to 7 pick them flipped horizontally;
		/// Draw matches no other value.
		/// </summary>
		int mPlumeTextureIndex;
		int mSpikeTextureIndex;
		/// <summary>
		/// Raw progress from 0 at the Flash call to 1 at the end of the duration, stored by Update
		/// for Draw's sizing.
		/// </summary>
		float mProgress;

		[NonSerialized]
		private BaseDecal mFlashFlare;

		public ImprovedMuzzleFlash(float x, float y, float flashDuration, float maxScale, bool continuousFire)
			: base(x, y)
		{
			mMaxScale = maxScale;
			// A start time one hour in the past makes progress clamp to 1 on the first Update, so
			// the flash stays off until Flash is called.
			mLastFlashedTime = new TimeSpan(-1, 0, 0);
			mFlashDuration = TimeSpan.FromSeconds(flashDuration);
			mContinuousFire = continuousFire;
			On = false;

			mPlumeTextureA = Utility.LoadTexture("ImprovedMuzzleFlash_plume_a");
			mPlumeTextureB = Utility.LoadTexture("ImprovedMuzzleFlash_plume_b");
			mPlumeTextureC = Utility.LoadTexture("ImprovedMuzzleFlash_plume_c");
			mSpikeTextureA = Utility.LoadTexture("ImprovedMuzzleFlash_spike_a");
			mSpikeTextureB = Utility.LoadTexture("ImprovedMuzzleFlash_spike_b");
			mSpikeTextureC = Utility.LoadTexture("ImprovedMuzzleFlash_spike_c");

			mCenter = new Vector2(128, 192);
		}

		internal override void VirtualBuildDecals()
		{
			base.VirtualBuildDecals();
			mFlashFlare = new LensFlareDecal(Vector2.Zero, "engine_flare");
			mFlashFlare.On = false;
			mFlashFlare.IsGlowy = true;
			mFlashFlare.Color = new Color(255, 243, 163);
			mFlashFlare.Alpha = 0.08f;
			mFlashFlare.Scale = 1.5f * mMaxScale;
			World.IntroduceNewParticle(mFlashFlare);
			// Must follow the flare's creation because the overriding setter also writes the value
			// into the flare.
			FudgeScaleWithZoomFactor = 0.1f;
		}

		public void SetColor(Color color)
		{
			mPlumeTextureA = Utility.LoadTexture("ImprovedMuzzleFlash_w_plume_a");
			mPlumeTextureB = Utility.LoadTexture("ImprovedMuzzleFlash_w_plume_b");
			mPlumeTextureC = Utility.LoadTexture("ImprovedMuzzleFlash_w_plume_c");
			mSpikeTextureA = Utility.LoadTexture("ImprovedMuzzleFlash_w_spike_a");
			mSpikeTextureB = Utility.LoadTexture("ImprovedMuzzleFlash_w_spike_b");
			mSpikeTextureC = Utility.LoadTexture("ImprovedMuzzleFlash_w_spike_c");
			mColor = color;
		}

		public override void CleanUpAfterSelf()
		{
			// The flare was added through World.IntroduceNewParticle, so it is taken out of
			// World.GlowyParticles before the base cleanup.
			World.GlowyParticles.SafeRemove(mFlashFlare);
			base.CleanUpAfterSelf();
		}

		public void Flash(GameTime gameTime)
		{
			mLastFlashedTime = gameTime.TotalGameTime;
		}

		public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, int iteration, bool isGlowyDraw)
		{
			if (On)
			{
				if (!IsGlowy || isGlowyDraw)
				{
					if (Alive && IsInViewFrustum)
					{
						// Draw the muzzle flash decal
						float plumeScale = (mProgress * 0.3f + 0.6f) * mMaxScale;
						float plumeRadAngle = (0.8f - mProgress * 0.1f) * mMaxScale;
						// As progress goes from 0 to 1, the x scale moves from 0.6 to 0.9 and the
						// y scale from 0.8 to 0.7, both times mMaxScale.
						Vector2 plumeScaleVector = new Vector2(plumeScale, plumeRadAngle);
						Vector2 plumeMargin = new Vector2(0, mProgress * 20);
						Vector2 absoluteScale = plumeScaleVector * World.Camera.ZoomScaleFudge(FudgeScaleWithZoomFactor);
						// An index outside 1 to 3 and 5 to 7, such as 0, matches no case and draws
						// no plume this frame.
						switch (mPlumeTextureIndex)
						{
							case 1:
								spriteBatch.Draw(mPlumeTextureA, AbsolutePosition, null, mColor, AbsoluteAngle, mCenter + plumeMargin, absoluteScale, SpriteEffects.None, 0f);
								break;
							case 2:
								spriteBatch.Draw(mPlumeTextureB, AbsolutePosition, null, mColor, AbsoluteAngle, mCenter + plumeMargin, absoluteScale, SpriteEffects.None, 0f);
								break;
							case 3:
								spriteBatch.Draw(mPlumeTextureC, AbsolutePosition, null, mColor, AbsoluteAngle, mCenter + plumeMargin, absoluteScale, SpriteEffects.None, 0f);
								break;
							case 5:
								spriteBatch.Draw(mPlumeTextureA, AbsolutePosition, null, mColor, AbsoluteAngle, mCenter + plumeMargin, absoluteScale, SpriteEffects.FlipHorizontally, 0f);
								break;
							case 6:
								spriteBatch.Draw(mPlumeTextureB, AbsolutePosition, null, mColor, AbsoluteAngle, mCenter + plumeMargin, absoluteScale, SpriteEffects.FlipHorizontally, 0f);
								break;
							case 7:
								spriteBatch.Draw(mPlumeTextureC, AbsolutePosition, null, mColor, AbsoluteAngle, mCenter + plumeMargin, absoluteScale, SpriteEffects.FlipHorizontally, 0f);
								break;
						}

						// Draw the spike
						float spikeScale = (mProgress * 0.6f + 0.4f) * mMaxScale;
						// The spike scales evenly, from 0.4 times mMaxScale at progress 0 to the
						// full mMaxScale at progress 1.
						Vector2 spikeScaleVector = new Vector2(spikeScale, spikeScale);
						absoluteScale = spikeScaleVector * World.Camera.ZoomScaleFudge(FudgeScaleWithZoomFactor);
						Color color = mColor;
						if (OwnerVehicle != null)
						{
							// Only the spike fades with the owner vehicle's late pop-in
							// visibility; the plume always keeps mColor.
							color = color.MultiplyAlpha(OwnerVehicle.RenderVisibilityForLatePopIn);
						}
						switch (mSpikeTextureIndex)
						{
							case 1:
								spriteBatch.Draw(mSpikeTextureA, AbsolutePosition, null, color, AbsoluteAngle, mCenter, absoluteScale, SpriteEffects.None, 0f);
								break;
							case 2:
								spriteBatch.Draw(mSpikeTextureB, AbsolutePosition, null, color, AbsoluteAngle, mCenter, absoluteScale, SpriteEffects.None, 0f);
								break;
							case 3:
								spriteBatch.Draw(mSpikeTextureC, AbsolutePosition, null, color, AbsoluteAngle, mCenter, absoluteScale, SpriteEffects.None, 0f);
								break;
							case 5:
								spriteBatch.Draw(mSpikeTextureA, AbsolutePosition, null, color, AbsoluteAngle, mCenter, absoluteScale, SpriteEffects.FlipHorizontally, 0f);
								break;
							case 6:
								spriteBatch.Draw(mSpikeTextureB, AbsolutePosition, null, color, AbsoluteAngle, mCenter, absoluteScale, SpriteEffects.FlipHorizontally, 0f);
								break;
							case 7:
								spriteBatch.Draw(mSpikeTextureC, AbsolutePosition, null, color, AbsoluteAngle, mCenter, absoluteScale, SpriteEffects.FlipHorizontally, 0f);
								break;
						}
					}
				}
			}
		}

		public override void Update(GameTime gameTime)
		{
			mFlashFlare.Physics.Position = AbsolutePosition;
			// The flare sits mMaxScale times 30 units along the decal's local negative y axis,
			// rotated by its angle; with mMaxScale 2 that is 60 units.
			mFlashFlare.Physics.Position += Vector2.Transform(new Vector2(0, -mMaxScale * 30), Matrix.CreateRotationZ(AbsoluteAngle));
			if (mContinuousFire)
			{
				mPlumeTextureIndex = Utility.Random.Next_i(0, 3);
				mSpikeTextureIndex = Utility.Random.Next_i(0, 3);
			}
			else
			{
				mPlumeTextureIndex = Utility.Random.Next_i(1, 3);
				mSpikeTextureIndex = Utility.Random.Next_i(1, 3);
			}

			TimeSpan totalTimeElapsed = gameTime.TotalGameTime;
			TimeSpan timeSinceFlashStarted = (totalTimeElapsed - mLastFlashedTime);
			// The duration is divided by Camera.TimeMultiplier and cut to int ticks; with a
			// multiplier of 2, a 0.1 s flash ends after 0.05 s of game time.
			TimeSpan durationInTicks = TimeSpan.FromTicks((long)((int)(mFlashDuration.Ticks / Camera.TimeMultiplier)));
			float progress = MathHelper.Clamp((float)timeSinceFlashStarted.Ticks / (float)durationInTicks.Ticks, 0, 1);
			mProgress = progress;
			// Progress is remapped to 0.4..1, so alpha = clamp(2 - 2p) stays 1 until raw progress
			// reaches 1/6 and then falls to 0 at the end. For example, raw 0.5 gives p 0.7 and
			// alpha 0.6.
			progress = (progress * 0.6f) + 0.4f;
			Alpha = MathHelper.Clamp((2f - (progress * 2)), 0, 1);

			// The flash stays on for the whole duration, but the flare only while remapped
			// progress is below 0.5, which is the first sixth.
			if (progress < 1) { On = true; }
			else { On = false; }
			if (progress < 0.5f) { mFlashFlare.On = true; }
			else { mFlashFlare.On = false; }
		}
	}
}

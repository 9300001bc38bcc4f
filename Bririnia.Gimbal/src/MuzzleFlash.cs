/*
 * Draws a short muzzle flash together with a separate glowy flare decal. Flash records the current
 * time. Each Update turns the time elapsed since then into a ratio of the flash duration (scaled
 * by Camera.TimeMultiplier), and derives scale, alpha and on/off for both the sprite and the flare
 * from it. Update also picks a random texture and computes the final scale and color that Draw
 * uses. VirtualBuildDecals must run before Update or any use of FudgeScaleWithZoomFactor, because
 * those read mFlashFlare. CleanUpAfterSelf takes the flare out of the world's glowy particles.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal
{
  public sealed class MuzzleFlash : BaseDecal
  {
    [NonSerialized]
    private TimeSpan mFlashDuration;

    private float mMaxScale;
    private TimeSpan mLastFlashedTime;
    private float mFinalScale;
    private Color mFinalColor;

    private Texture2D mTextureA;
    private Texture2D mTextureB;
    private Texture2D mTextureC;

    private int mTextureIndex;

    private BaseDecal mFlashFlare;

    public MuzzleFlash(float x, float y, float flashDuration, float maxScale)
      : base(x, y, "muzzleflash_a")
    {
      mMaxScale = maxScale;
      // Starting an hour in the past makes the first Updates see a ratio clamped to 1, so the
      // flash stays off until Flash is called.
      mLastFlashedTime = new TimeSpan(-1, 0, 0);
      mFlashDuration = TimeSpan.FromSeconds(flashDuration);
      this.On = false;
      mTextureA = Utility.LoadTexture("muzzleflash_a");
      mTextureB = Utility.LoadTexture("muzzleflash_b");
      mTextureC = Utility.LoadTexture("muzzleflash_c");

      // The sprite is rotated and scaled around texture pixel (128, 128).
      mCenter = new Vector2(128, 128);
    }

    internal override void VirtualBuildDecals()
    {
      base.VirtualBuildDecals();

      //Build Flash Flare Decal
      mFlashFlare = new LensFlareDecal(Vector2.Zero, "engine_flare");
      mFlashFlare.On = false;
      mFlashFlare.IsGlowy = true;
      mFlashFlare.Color = new Color(255, 250, 219);
      mFlashFlare.Alpha = 0.06f;
      mFlashFlare.Scale = 1.5f * mMaxScale;
      this.World.IntroduceNewParticle(mFlashFlare);

      // This is assigned through the overriding property, after mFlashFlare exists, so the flare
      // and the base decal get the same factor.
      FudgeScaleWithZoomFactor = 0.1f;
    }

    public override float FudgeScaleWithZoomFactor
    {
      get
      {
        // The getter reads the flare's value, which the setter keeps equal to the base value.
        return mFlashFlare.FudgeScaleWithZoomFactor;
      }
      set
      {
        mFlashFlare.FudgeScaleWithZoomFactor = value;
        base.FudgeScaleWithZoomFactor = value;
      }
    }

    public override void CleanUpAfterSelf()
    {
      this.World.GlowyParticles.SafeRemove(mFlashFlare);

      base.CleanUpAfterSelf();
    }

    public void Flash(GameTime gameTime)
    {
      mLastFlashedTime = gameTime.TotalGameTime;
    }

    public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, int iteration, bool isGlowyDraw)
    {
      //Don't draw the flash if we're doing the glowy pass and this is not a glowy bit of the decal, etc.
      if (IsGlowy && !isGlowyDraw)
        return;

      if (!On || !Alive || !IsInViewFrustum)
        return;

      Color c = mColor;
      if (OwnerVehicle != null)
      {
        c = Utility.MultiplyAlpha(c, OwnerVehicle.RenderVisibilityForLatePopIn);
      }

      // The index is chosen in Update; an index matching no case draws nothing.
      switch (mTextureIndex)
      {
        case 0:
          spriteBatch.Draw(mTextureA, AbsolutePosition, null, mFinalColor, AbsoluteAngle, mCenter, mFinalScale, SpriteEffects.None, 0);
          break;
        case 1:
          spriteBatch.Draw(mTextureB, AbsolutePosition, null, mFinalColor, AbsoluteAngle, mCenter, mFinalScale, SpriteEffects.None, 0);
          break;
        case 2:
          spriteBatch.Draw(mTextureC, AbsolutePosition, null, mFinalColor, AbsoluteAngle, mCenter, mFinalScale, SpriteEffects.None, 0);
          break;
      }
    }

    public override void Update(GameTime gameTime)
    {
      mFlashFlare.Physics.Position = this.AbsolutePosition;
      // The flare is pushed from the muzzle by (0, -20 * mMaxScale), rotated by the flash's angle;
      // for example, mMaxScale 1.5 gives 30 units.
      mFlashFlare.Physics.Position += Vector2.Transform(new Vector2(0, -mMaxScale * 20), Matrix.CreateRotationZ(AbsoluteAngle));

      mTextureIndex = Utility.Random.Next_i(0, 2);

      TimeSpan timeNow = gameTime.TotalGameTime;
      TimeSpan elapsedSinceLastFlashed = timeNow - mLastFlashedTime;
      // For example, a duration of 0.1 s with multiplier 2 gives 0.05 s.
      TimeSpan adjustedTimeToBeFlashed = new TimeSpan((int)(mFlashDuration.Ticks / Camera.TimeMultiplier));
      float elapsedInSecSinceFlasedRatio = MathHelper.Clamp(((float)elapsedSinceLastFlashed.Ticks / (float)adjustedTimeToBeFlashed.Ticks), 0, 1);

      //Start widder than it ends.
      elapsedInSecSinceFlasedRatio = (elapsedInSecSinceFlasedRatio * 0.6f) + 0.4f;

      // Alpha is 2 - 2r, clamped. For example, r = 0.4 gives 1, r = 0.7 gives 0.6 and r = 1 gives
      // 0, so the fade happens in the second half of the range.
      Alpha = MathHelper.Clamp((2f - (elapsedInSecSinceFlasedRatio * 2f)), 0, 1);

      Scale = mMaxScale * elapsedInSecSinceFlasedRatio;
      // The sprite stays on until the full scaled duration has passed.
      if (elapsedInSecSinceFlasedRatio < 1)
        this.On = true;
      else
        this.On = false;

      // Since r = 0.4 + 0.6x, the flare shows only while the raw ratio x is below 1/6 of the
      // duration.
      if (elapsedInSecSinceFlasedRatio < 0.5f)
        mFlashFlare.On = true;
      else
        mFlashFlare.On = false;


      // The final scale includes the camera zoom adjustment, using the factor shared with the
      // flare.
      mFinalScale = Scale * this.World.Camera.ZoomScaleFudge(FudgeScaleWithZoomFactor);
      mFinalColor = mColor;
      if (OwnerVehicle != null)
      {
        mFinalColor = Utility.MultiplyAlpha(mFinalColor, OwnerVehicle.RenderVisibilityForLatePopIn);
      }
    }
  }
}

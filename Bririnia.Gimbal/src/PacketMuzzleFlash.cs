namespace Bririnia.Gimbal
{
    using System;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// Flashes a bit and then goes away. Used for muzzle flash and other brief things like shield hits
    /// </summary>
    public sealed class PacketMuzzleFlash : BaseDecal
    {
        /// <summary>
        /// How long the muzzle flash lasts
        /// </summary>
        [NonSerialized]
        private TimeSpan mFlashDuration;
        /// <summary>
        /// Maximum size of muzzle flash
        /// </summary>
        [NonSerialized]
        private float mMaxScale;
        /// <summary>
        /// When the flash last happened
        /// </summary>
        [NonSerialized]
        private TimeSpan mLastFlashedTime;
        /// <summary>
        /// Textures to randomize between
        /// </summary>
        [NonSerialized]
        private Texture2D mTextureA;
        [NonSerialized]
        private Texture2D mTextureB;
        /// <summary>
        /// Randomized decal for effect
        /// </summary>
        [NonSerialized]
        private int mTextureIndex;
        /// <summary>
        /// Lens flare shown with the flash
        /// </summary>
        [NonSerialized]
        private BaseDecal mFlashFlare;

        /// <summary>
        /// Creates a new MuzzleFlash decal at a place
        /// </summary>
        public PacketMuzzleFlash(float x, float y, float flashDuration, float maxScale)
            : base(x, y, "packetmuzzleflash_a")
        {
            mMaxScale = maxScale;
            // does not show by default
            mLastFlashedTime = new TimeSpan(-1, 0, 0);
            mFlashDuration = TimeSpan.FromSeconds(flashDuration);
            base.On = false;

            mTextureA = Utility.LoadTexture("packetmuzzleflash_a");
            mTextureB = Utility.LoadTexture("packetmuzzleflash_a");

            // The sprite rotates and scales about (128, 128).
            mCenter = new Vector2(128.0f, 128.0f);
        }

        internal override void VirtualBuildDecals()
        {
            base.VirtualBuildDecals();

            // The flare is registered with the World separately from this decal. CleanUpAfterSelf
            // removes it from GlowyParticles.
            mFlashFlare = new LensFlareDecal(Vector2.Zero, "engine_flare");
            mFlashFlare.On = false;
            mFlashFlare.IsGlowy = true;
            mFlashFlare.Color = new Color((byte)255, (byte)250, (byte)219);
            mFlashFlare.Alpha = 0.06f;
            mFlashFlare.Scale = 1.1f * mMaxScale;
            World.IntroduceNewParticle(mFlashFlare);

            // ugly as hell at this zoom
            this.FudgeScaleWithZoomFactor = 0.1f;
        }

        public override float FudgeScaleWithZoomFactor
        {
            get
            {
                // This reads the flare, so it must not be used before VirtualBuildDecals has
                // created mFlashFlare. The setter has the same precondition.
                return mFlashFlare.FudgeScaleWithZoomFactor;
            }

            set
            {
                mFlashFlare.FudgeScaleWithZoomFactor = value;
                base.FudgeScaleWithZoomFactor = value;
            }
        }

        /// <summary>
        /// Removes the flare along with this decal
        /// </summary>
        public override void CleanUpAfterSelf()
        {
            World.GlowyParticles.SafeRemove(mFlashFlare);
            base.CleanUpAfterSelf();
        }

        /// <summary>
        /// Ignites the muzzle flash
        /// </summary>
        public void Flash(GameTime gameTime)
        {
            mLastFlashedTime = gameTime.TotalGameTime;
            mTextureIndex = Utility.Random.Next_i(0, 1);
        }

        /// <summary>
        /// Draws this decal's visual appearance
        /// </summary>
        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, int iteration, bool isGlowyDraw)
        {
            // Glowy decals draw only in the glowy pass, and non-glowy ones in both kinds of pass.
            if (IsGlowy && !isGlowyDraw)
            {
                return;
            }

            if (On && Alive && IsInViewFrustum)
            {
                Vector2 scaleV = (ScaleV * World.Camera.ZoomScaleFudge(FudgeScaleWithZoomFactor));

                Color mytint = mColor;
                if (OwnerVehicle != null)
                {
                    // The tint's alpha is multiplied by the owner's late pop-in visibility, so the
                    // flash fades in with its vehicle.
                    mytint = Utility.MultiplyAlpha(mColor, OwnerVehicle.RenderVisibilityForLatePopIn);
                }

                switch (mTextureIndex)
                {
                    case 0:
                        spriteBatch.Draw(
                            mTextureA,
                            AbsolutePosition,
                            null,
                            mytint,
                            AbsoluteAngle,
                            mCenter,
                            scaleV,
                            SpriteEffects.None,
                            0.0f);
                        break;
                    case 1:
                        spriteBatch.Draw(
                            mTextureB,
                            AbsolutePosition,
                            null,
                            mytint,
                            AbsoluteAngle,
                            mCenter,
                            scaleV,
                            SpriteEffects.FlipHorizontally,
                            0.0f);
                        break;
                }
            }
        }

        /// <summary>
        /// Update values and animate structures
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            mFlashFlare.Physics.Position = this.AbsolutePosition;
            //& place it in front of its sprite
            mFlashFlare.Physics.Position += Vector2.Transform(new Vector2(0.0f, -mMaxScale * 20.0f), Matrix.CreateRotationZ(AbsoluteAngle));
            TimeSpan totalGameTime = gameTime.TotalGameTime;
            TimeSpan span2 = totalGameTime - mLastFlashedTime;
            // The duration is divided by the time multiplier, so faster game time gives a shorter
            // flash. For example, 0.1 s at multiplier 2 lasts 0.05 s.
            TimeSpan span = TimeSpan.FromTicks((long)(int)(mFlashDuration.Ticks / Camera.TimeMultiplier));
            // This is the flash progress, from 0 at Flash to 1 once the scaled duration has
            // passed.
            float time = MathHelper.Clamp(((float)span2.Ticks) / ((float)span.Ticks), 0.0f, 1.0f);

            // Remapped to 0.4..1, so the flash starts at 40% of full size and never shrinks below
            // that.
            time = time * 0.6f + 0.4f;

            // Alpha is 1 while time is at most 0.5, then falls linearly to 0 at 1. For example,
            // time 0.75 gives alpha 0.5.
            Alpha = MathHelper.Clamp(2.0f - (time * 2.0f), 0.0f, 1.0f);

            // grow and turn it on or off for a super quick flash with maximum brightness in the middle
            ScaleV = new Vector2(mMaxScale * time, mMaxScale * time * 1.2f);
            // Time reaches 1 only after the full scaled duration, and from then on the decal stays
            // off.
            if (time < 1.0f)
            {
                On = true;
            }
            else
            {
                On = false;
            }

            // Ramp input runs from 0.6 to 1.5, and the result is capped at 0.2 of full flare
            // brightness.
            mFlashFlare.Alpha = MathHelper.Clamp(Utility.Curve_RampDown(time * 1.5f), 0.0f, 1.0f) * 0.2f;
            mFlashFlare.On = true;
        }
    }
}

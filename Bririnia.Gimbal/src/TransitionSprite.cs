/*
 * A decal that moves its scale and colour from a start SpriteProperties to an end one over a set
 * duration, then switches itself off. Update records the start time on its first call and turns
 * elapsed time into a progress value, which BoostCurve can reshape. It interpolates scale into
 * ScaleV and colour into mCurrColor. When the sprite is visible, Update also derives mFinalScale
 * and mFinalColor by applying a motion-blur stretch, the camera's zoom fudge and the owner
 * vehicle's visibility. Draw only paints those final values, so it relies on Update having run
 * first.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Bririnia.Crude;

namespace Bririnia.Gimbal
{
    public sealed class TransitionSprite : BaseDecal
    {
        /// <summary>
        /// NonSerialized applies only to mDuration, the field directly below it.
        /// </summary>
        [NonSerialized]
        private float mDuration;
        /// <summary>
        /// Game time in seconds at the first Update. Progress is measured from this point.
        /// </summary>
        private float mTimeMarker;
        private bool mIsNew;
        private Vector2 mFinalScale;
        private Color mFinalColor;
        private SpriteProperties A;  // A is copied by reference
        /// <summary>
        /// Held the same way as A, so later changes to the passed objects show up in the
        /// transition.
        /// </summary>
        private SpriteProperties B;
        private Color mCurrColor;

        public TransitionSprite(Vector2 inPos, string textureName, float duration, SpriteProperties start, SpriteProperties end)
            : base(inPos, textureName)
        {
            // Example: a duration of 1 with a time multiplier of 2 runs for 0.5 s.
            mDuration = duration / Camera.TimeMultiplier;
            mIsNew = true;
            A = start;
            B = end;
        }

        /// <summary>
        /// When set, progress goes through Utility.Curve_BoostUp before interpolation, instead of
        /// advancing linearly.
        /// </summary>
        public bool BoostCurve { get; set; }

        public override void Update(GameTime gameTime)
        {
            float time = (float)gameTime.TotalGameTime.TotalSeconds;
 
            if (mIsNew)
            {
                mIsNew = false;
                mTimeMarker = time;
            }
 
            // Example: with a 0.5 s duration, 0.25 s in gives progress 0.5.
            float progress = (time - mTimeMarker) / mDuration;
            if (time > mTimeMarker + mDuration)
            {
                On = false;
                Alive = false;
                // Returning here means base.Update does not run on the expiry frame.
                return;
            }

            if (BoostCurve)
            {
                progress = Utility.Curve_BoostUp(progress);
            }

            // Example: a start scale of 1, an end scale of 3 and progress 0.5 give a scale of 2 on
            // both axes.
            ScaleV = new Vector2(
                MathHelper.Lerp(A.Scale.X, B.Scale.X, progress),
                MathHelper.Lerp(A.Scale.Y, B.Scale.Y, progress));

            mCurrColor = Utility.Lerp(A.Color, B.Color, progress);

            // The final scale and colour are refreshed only while the sprite is visible, textured,
            // on and alive. Otherwise they keep their last values.
            if (IsInViewFrustum && (mBaseTexture != null) && On && Alive)
            {
                // result properties are pulled from dynamics
                mFinalScale = ScaleV;
                mFinalColor = mCurrColor;

                if (mBlurOn)
                {
                    Vector2 deltaVelocity = DeltaCameraVelocity;

                    // blur scale
                    if (deltaVelocity.LengthSquared() > 0f)
                    {
                        // Turns the sprite toward the relative camera motion so the horizontal
                        // stretch lies along it. This is skipped when the motion is zero, because
                        // there is no direction then.
                        mPhysics.Angle = Utility.FindAngleBetweenTwoVectors(Vector2.UnitX, deltaVelocity);
                    }

                    // the blur decal is a horizontal stretch; 
                    // Modify X component of Scale selectively for Up/Down particles
                    float blurScale = Scale + deltaVelocity.Length() * 0.001f;

                    // Example: Scale 1 with a motion length of 500 gives blurScale 1.5, so X is
                    // stretched 1.5 times and Y is unchanged.
                    mFinalScale *= new Vector2(blurScale, Scale);

                    // according to the relation (new_area = old_area)
                    // soften the color as the stretch increases, so it looks
                    // as if there's the same "amount of stuff" in a larger image
                    byte alpha = (byte)(mCurrColor.A * (Scale / blurScale));
                    // Example: an alpha of 200 with Scale 1 and blurScale 1.5 drops to 133.
                    mFinalColor = new Color(mCurrColor.R, mCurrColor.G, mCurrColor.B, alpha);
                }

                // fudge scale
                mFinalScale *= World.Camera.ZoomScaleFudge(this.FudgeScaleWithZoomFactor);

                // lowcam check, tie to owner vehicle
                if (OwnerVehicle != null)
                {
                    // Multiplies alpha by the owner vehicle's visibility factor, so the sprite
                    // fades together with its vehicle.
                    mFinalColor = Utility.MultiplyAlpha(mFinalColor, OwnerVehicle.RenderVisibilityForLatePopIn);
                }
            }

            // Runs last, after the frame's scale and colour are computed.
            base.Update(gameTime);
        }

        ////////////////////
        /// DRAWING  
        ////////////////////

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, int iteration, bool isGlowyDraw)
        {
            // make sure it has a legit texture; avoid null reference exception
            if (mBaseTexture != null)
            {
                // Non-glowy sprites draw in every pass. Glowy ones draw only in the glowy pass.
                if (!IsGlowy || isGlowyDraw)
                {
                    if ((On == true) && (Alive == true) && (IsInViewFrustum == true))
                    {
                        // A null source rectangle draws the whole texture, rotated and scaled
                        // about mCenter.
                        spriteBatch.Draw(mBaseTexture,
                                    AbsolutePosition,
                                    null,
                                    mFinalColor,
                                    AbsoluteAngle,
                                    mCenter,
                                    mFinalScale,
                                    SpriteEffects.None,
                                    0f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// A mutable scale and colour pair used as the end points of a transition. It defaults to a
    /// scale of (1,1) and white.
    /// </summary>
    public sealed class SpriteProperties
    {
        private Vector2 mScale = new Vector2(1f, 1f);
        private Color mColor = Color.White;

        public SpriteProperties() { }

        public SpriteProperties(Color color, float scale)
        {
            mColor = color;
            // A single scale value sets both axes.
            mScale = new Vector2(scale, scale);
        }

        public Vector2 Scale { get { return mScale; } set { mScale = value; } }
        public Color Color { get { return mColor; } set { mColor = value; } }
    }
}

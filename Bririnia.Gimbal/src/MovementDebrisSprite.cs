/*
 * Twinkling debris decal that drifts at a random velocity. Each cycle it lights for a random 5–8 s
 * and then stays dark for 1 s. During the dark part it is moved once, mirrored through the
 * camera's apparent position, and given a new velocity. With blur on, it turns to face the change
 * in camera velocity and stretches along x, dimming as it stretches. Update computes the color and
 * scale that Draw then uses.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;


namespace Bririnia.Gimbal
{
    public sealed class MovementDebrisSprite : BaseDecal
    {
        private Camera mCam;

        private Color mCurrColor;
        private Vector2 mFinalScale;

        private float mTwinkleLightDurationInSeconds;
        private float mTwinkleDelayInSeconds;
        private float mTwinklePeriodInSeconds;
        private float mTwinkleTimeOffset;
        private bool mTwinkleMoved;

        public MovementDebrisSprite(Vector2 inPos, string textureName, Camera cam)
            : base(inPos, textureName)
        {
            mCam = cam;
            Alpha = .8f;
            Physics.Velocity = Utility.GetRandomRadialVelocity(30);
            mTwinkleLightDurationInSeconds = Utility.Random.Next_f(5f, 8f);
            mTwinkleDelayInSeconds = 1f;
            mTwinklePeriodInSeconds = mTwinkleLightDurationInSeconds + mTwinkleDelayInSeconds;
            // A random phase within one period keeps separate sprites from twinkling in step.
            mTwinkleTimeOffset = Utility.Random.Next_f(0, mTwinklePeriodInSeconds);
        }

        public int Zone
        {
            get;
            set;
        }

        public override void Update(GameTime gameTime)
        {
            // Outside the view, or when not live, the color and scale keep their last values; Draw
            // also skips such sprites.
            if (IsInViewFrustum && mBaseTexture != null && On && Alive)
            {
                float time = (float)gameTime.TotalGameTime.TotalSeconds + mTwinkleTimeOffset;

                float twinkleBrightness = 0;

                // Example: with a duration of 6 and a period of 7, a time of 20 gives 20 % 7 = 6.
                // That is not below 6, so the sprite is dark and the relocation branch runs.
                float twinkleSinceLastStarted = time % mTwinklePeriodInSeconds;
                if (twinkleSinceLastStarted < mTwinkleLightDurationInSeconds)
                {
                    twinkleBrightness = Utility.FuncHump(twinkleSinceLastStarted / mTwinkleLightDurationInSeconds);
                    twinkleBrightness = MathHelper.Clamp(twinkleBrightness * 1.5f, 0f, 1f);
                    // Resetting the flag while lit lets the next dark phase relocate the sprite
                    // again.
                    mTwinkleMoved = false;
                }
                else if (!mTwinkleMoved)
                {
                    // This computes p + (p − c)·(−2) = c − (p − c), which mirrors the sprite
                    // through the camera. A camera at the origin moves a sprite at (100, 0) to
                    // (−100, 0).
                    this.Physics.Position += (this.Physics.Position - this.World.Camera.ApparentPosition) * -2f;
                    this.Physics.Velocity = Utility.GetRandomRadialVelocity(30);
                    mTwinkleMoved = true;
                }

                if (mBlurOn)
                {
                    Vector2 deltaCamVel = DeltaCameraVelocity;
                    
                    if (deltaCamVel != Vector2.Zero)
                    {
                        // The angle is only updated for a nonzero delta, so a still camera keeps
                        // the previous heading.
                        mPhysics.Angle = Utility.FindAngleBetweenTwoVectors(Vector2.UnitX, deltaCamVel);
                    }
                    
                    float fudge = this.World.Camera.ZoomScaleFudge(FudgeScaleWithZoomFactor);
                    mFinalScale = ScaleV * fudge;
                    
                    // Stretch grows with the camera delta's speed. With Scale 1, a speed of 500
                    // and fudge 1, the result is 1 + 0.5 = 1.5.
                    float xScaleMod = Scale + ((deltaCamVel.Length() / fudge) * .001f);
                    mFinalScale *= new Vector2(xScaleMod, Scale);
                    
                    // Alpha is divided by fudge and multiplied by Scale/xScaleMod, so the 1.5
                    // stretch above leaves two-thirds of the twinkle alpha.
                    mCurrColor = new Color(Color.White, (twinkleBrightness * Alpha) / fudge * (Scale / xScaleMod));
                }
                else
                {
                    mFinalScale = ScaleV;
                    mCurrColor = new Color(Color.White, twinkleBrightness * Alpha);
                }
            }


            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, int iteration, bool isGlowyDraw)
        {
            if (mBaseTexture != null && On && Alive)
            {
                if (IsInViewFrustum)
                {
                    spriteBatch.Draw
                        (mBaseTexture, AbsolutePosition, null, mCurrColor,
                        AbsoluteAngle, mCenter, mFinalScale, SpriteEffects.None, 0);
                }
            }
        }
    }
}

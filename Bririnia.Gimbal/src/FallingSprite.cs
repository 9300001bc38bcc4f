/*
 * Runs a sprite that fades out linearly over a fixed time while falling under constant downward
 * acceleration, then turns itself off. Update records the start time and the inherited velocity on
 * its first call, drives the alpha from elapsed time, steps a private Physics object for the fall,
 * and rescales the inherited velocity and the sprite size by the camera's parallax adjustment at
 * the current fall height. Draw uses the colour and mFinalScale that Update last computed, so
 * Update must run before Draw for the sprite to show at its proper size.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// Fades out and falls downwards.
    /// </summary>
    public sealed class FallingSprite : BaseDecal
    {
        /// <summary>
        /// Lifetime in seconds; dividing by Camera.TimeMultiplier shortens it when the multiplier
        /// is above 1, e.g. a multiplier of 1.5 gives 2 seconds.
        /// </summary>
        private float mDuration;
        /// <summary>
        /// Total game time, in seconds, of the first Update call; the fade is measured from here.
        /// </summary>
        private float mTimeMarker;
        private bool mIsNew;
        /// <summary>
        /// Scale passed to the sprite batch, derived each eligible Update from Scale and the
        /// parallax factor; it stays a zero vector until Update first computes it.
        /// </summary>
        private Vector2 mFinalScale;
        /// <summary>
        /// Separate physics used only for the fall; its Y position drives the parallax lookup,
        /// while the base mPhysics carries the inherited, rescaled velocity.
        /// </summary>
        private Physics mFallPhysics;
        /// <summary>
        /// Base velocity captured on the first Update, so later parallax rescaling always starts
        /// from the original value rather than compounding.
        /// </summary>
        private Vector2 mInitialVelocity;
        public FallingSprite(Vector2 inPos, string textureName)
            :base(inPos, textureName)
        {
            mDuration = 3 / Camera.TimeMultiplier;
            mIsNew = true;
            mColor = Color.White;
            mFallPhysics = new Physics();
            mInitialVelocity = Vector2.Zero;
            // A negative Y velocity starts the fall moving upward before the 0.8 downward
            // acceleration reverses it.
            InitialUpVelocity = -0.2f;
            WanderOn = true;
        }

        /// <summary>
        /// The display scale of the sprite.
        /// </summary>
        public override float Scale 
        {
            get { return base.Scale; }
            set { base.Scale = value; }
        }

        /// <summary>
        /// Upward velocity along the Y axis to simulate action.
        /// </summary>
        public float InitialUpVelocity
        {
            // Reads and writes only the Y component of the fall physics velocity; X is preserved.
            get { return mFallPhysics.Velocity.Y; }
            set { mFallPhysics.Velocity = new Vector2(mFallPhysics.Velocity.X, value); }
        }

        /// <summary>
        /// Steps the state of the sprite.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            float time = (float)gameTime.TotalGameTime.TotalSeconds;

            if (mIsNew)
            {
                mIsNew = false;
                // Anchors the fade to the first frame the sprite is updated, not to construction
                // time.
                mTimeMarker = time;
                mInitialVelocity = this.Physics.Velocity;
            }

            //Update alpha
            float pctDone = (time - mTimeMarker) / mDuration;
            // Once past the duration the sprite is switched off and not drawn, so mAlpha is left
            // at its last value; e.g. with a 3 second duration, at 1.5 seconds pctDone is 0.5 and
            // alpha 0.5.
            if (time > mTimeMarker + mDuration)
            {
                On = false;
                Alive = false;
            }
            else
            {
                mAlpha = 1 - pctDone;
            }

            // Alpha becomes a byte in the colour; 0.5 gives 127.
            mColor = new Color(mColor.R, mColor.G, mColor.B, (byte)(mAlpha * 255));

            if (mBaseTexture != null && On && Alive && IsInViewFrustum)
            {
                //Adjust the scale and velocity of the sprites to compensate for parallax.
                float scaleAdjustment = World.Camera.GetScaleAdjustment(mFallPhysics.Y) / World.Camera.ScaleAdjustment;

                //Update physics
                mFallPhysics.Acceleration = new Vector2(0, 0.8f);
                mFallPhysics.Step(gameTime);
                // The velocity is rebuilt from the captured base each frame, so the factor is
                // applied once, not accumulated.
                mPhysics.Velocity = mInitialVelocity * scaleAdjustment;

                mFinalScale = new Vector2(Scale, Scale);
                mFinalScale *= scaleAdjustment;
            }

            // Runs every frame, including after expiry, so the base class still sees the final On
            // and Alive state.
            base.Update(gameTime);
        }

        /// <summary>
        /// Draws the sprite.
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="spriteBatch"></param>
        /// <param name="iteration"></param>
        /// <param name="isGlowyDraw"></param>
        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, int iteration, bool isGlowyDraw)
        {
            // Glowy sprites are drawn only in the glowy pass; non-glowy ones in every pass.
            if (mBaseTexture != null && (!IsGlowy || isGlowyDraw) && On && Alive && IsInViewFrustum)
            {
                // The stored scale is further multiplied by a zoom correction that depends on
                // FudgeScaleWithZoomFactor.
                Vector2 scaleFactor = mFinalScale * World.Camera.ZoomScaleFudge(FudgeScaleWithZoomFactor);
                spriteBatch.Draw(mBaseTexture, AbsolutePosition, null, mColor, AbsoluteAngle, mCenter, scaleFactor, SpriteEffects.None, 0);
            }
        }
    }
}

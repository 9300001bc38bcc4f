/*
 * Models a short-lived projectile that moves, fades, draws and hits things in a World. The
 * constructor stores the position, velocity, owner and weapon, and builds an audio emitter. Each
 * Update latches a start time, begins a fade once the lifetime passes and kills the round when the
 * fade ends, recomputes the drawing scale and angle, moves the flare, steps physics and refreshes
 * a cached on-screen test. Draw renders only a live, on-screen round that has passed its appear
 * delay. DoImpact plays the impact sound, kills the round, cleans up and pushes the hit component;
 * subclasses set damage, mass, speed, texture, lifetime and flare.
 */
using System;

using System.Linq;

using Microsoft.Xna.Framework;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

using Microsoft.Xna.Framework.Audio;

using Bririnia.Crude;

#pragma warning disable 1591

namespace Bririnia.Gimbal
{
    /// <summary>
    /// Derived classes fill mStandardDamage, mMuzzleVelocity, mMass, mLifeTime and mBaseTexture in
    /// their constructors and must override DoImpactSound, because the base version throws and
    /// DoImpact calls it first.
    /// </summary>
    public class BaseProjectile : IGameObject
    {
        //--------------------------------------------
        //-- Constant Fields
        //--------------------------------------------
        public const float GlobalRangeAdjustment = 0.6f;
        
        public const float GlobalDamageAdjustment = .80f;
        public const float GlobalVelocityAdjustment = .80f;
        /// <summary>
        /// A quarter turn in radians, the arc width Flak passes when it scatters impact sparks
        /// around the surface normal.
        /// </summary>
        public const float ImpactNormalSpread = (float)Math.PI / 2;
        
        //--------------------------------------------
        //-- Protected Fields
        //--------------------------------------------
        protected World mWorld;

        //-- primitive data
        protected bool mAlive;
        protected bool mFading;
        /// <summary>
        /// Full-strength damage; DoDamage multiplies it by mAlpha, so a fading round hits for less.
        /// </summary>
        protected float mStandardDamage;
        protected float mMuzzleVelocity;
        protected float mMass;

        /// <summary>
        /// Delay in seconds after the first Update before Draw shows the round; IsClearOfBarrel
        /// divides it by Camera.TimeMultiplier.
        /// </summary>
        protected float mAppearTime;
        /// <summary>
        /// Seconds from the first Update until fading begins.
        /// </summary>
        protected float mLifeTime;
        /// <summary>
        /// Game time at which fading began; it stays 0 until then, which is why the death check in
        /// Update also tests mFading.
        /// </summary>
        protected float mFadeTimeMarker;
        protected float mFadeDuration = .5f;
        /// <summary>
        /// Game time of the first Update. 0 means not yet latched, and IsClearOfBarrel refuses
        /// clearance while it is 0.
        /// </summary>
        protected float mTimeMarker;

        protected float mScale = 1.0f;
        private float mWidthMultiplier = 1f;
        protected float mAlpha = 1.0f;
        /// <summary>
        /// Recomputed in Update only while the texture is set, the round is alive and it is in
        /// view; Draw uses the last value computed.
        /// </summary>
        protected Vector2 mFinalScale;
        protected Color mColor = Color.White;

        protected BaseDecal mFlare;
        /// <summary>
        /// Peak flare alpha; each Update sets the flare's alpha to this times the round's current
        /// Alpha.
        /// </summary>
        protected float mFlareAlpha = .1f;
        /// <summary>
        /// Taken from the hit component's AblationFactor in DoImpact.
        /// </summary>
        protected float mAblatedFactor = 1f;

        protected TimeSpan mLastInViewUpdate;
        /// <summary>
        /// Starts true so the round can draw before the first view test runs.
        /// </summary>
        protected bool mIsInViewFrustumCached = true;
        /// <summary>
        /// A zero period makes the view test run on every Update in which game time has advanced.
        /// </summary>
        protected TimeSpan mInViewUpdatePeriod = Utility.GetTimeSpanInSeconds(0f);

        //-- references
        private Player mOwner;
        private Component mMurderWeapon;
        private Physics mPhysics;
        protected Texture2D mBaseTexture;
        /// <summary>
        /// Latches true in IsClearOfBarrel and is never reset here.
        /// </summary>
        protected bool mIsClearOfBarrel;
        /*ugly, but this prevents a lot of ContentManager calls*/
        protected static Texture2D theBaseTexture;
        protected int mTextureHash;
        protected bool mBlurOn = true;
        
        //--------------------------------------------
        //-- Private Fields
        //--------------------------------------------
        // sound emitter
        private AudioEmitter mSoundEmitter;

        //--------------------------------------------
        //-- Constructors
        //--------------------------------------------
        public BaseProjectile(World containingWorld,
            Vector2 inPos, Vector2 inVel, Vector2 inDir,
            Player inOwner, Component inMurderWeapon)
            : base()
        {
            mAlive = true;

            mWorld = containingWorld;

            // Must exist before the next two lines, which write through the Physics property.
            mPhysics = new Physics();

            Physics.Position = inPos;
            Physics.Velocity = inVel;

            mOwner = inOwner;
            mMurderWeapon = inMurderWeapon;

            // create audio emitter
            mSoundEmitter = new AudioEmitter();
            // The emitter lives in 3D, so the 2D velocity and position are lifted with z = 0 and
            // Up points along -Z.
            mSoundEmitter.Forward = new Vector3(Utility.SafeNormalize(Physics.Velocity), 0);
            mSoundEmitter.DopplerScale = .1f;
            // can't set the position this high
            mSoundEmitter.Position = World.Camera.GetAdjustedSoundPosition(Physics.Position);
            mSoundEmitter.Up = new Vector3(0, 0, -1);
            mSoundEmitter.Velocity = new Vector3(Physics.Velocity, 0f);
        }

        //--------------------------------------------
        //-- Public Properties
        //--------------------------------------------
        public World World
        {
            get { return mWorld; }
        }
        protected float Alpha
        {
            get { return mAlpha; }
        }
        protected Color Color
        {
            get { return mColor; }
            set { mColor = value; }
        }

        //--------------------------------------------
        //-- Virtual Methods
        //--------------------------------------------
        public virtual void Update(GameTime gameTime)
        {
            float timeSeconds = (float)(gameTime.TotalGameTime.TotalSeconds);

            // Latches the start time on the first Update. If game time is exactly 0 on that call,
            // the marker stays 0 and is latched again on the next frame.
            if (mTimeMarker == 0f)
            {
                mTimeMarker = timeSeconds;
            }

            // Starts the fade only once; the !mFading guard keeps mFadeTimeMarker from moving on
            // later frames.
            if ((timeSeconds - mTimeMarker > mLifeTime) && !mFading)
            {
                mFading = true;
                mFadeTimeMarker = timeSeconds;
            }

            // Without the mFading test this would fire early, because mFadeTimeMarker is 0 before
            // fading. Update does not return after death, so the rest of this frame still runs.
            if ((timeSeconds - mFadeTimeMarker > mFadeDuration) && mFading)
            {
                // flag for cleanup, done fading
                Alive = false;
                CleanUpAfterSelf();
            }

            if (mFading)
            {
                // A linear fade remapped by Hermite(0,0,1,0,t), which is a smoothstep. With
                // mFadeDuration 0.5 and 0.25 s into the fade, the linear value is 0.5 and stays
                // 0.5; at 0.375 s the linear value is 0.25 and becomes 3(0.0625) - 2(0.015625) =
                // 0.156.
                mAlpha = 1.0f - ((timeSeconds - mFadeTimeMarker) / mFadeDuration);
                mAlpha = MathHelper.Clamp(mAlpha, 0f, 1f);
                mAlpha = MathHelper.Hermite(0f, 0f, 1f, 0f, mAlpha);
            }

            // only update things that are alive, and on screen
            if (mBaseTexture != null && mAlive && IsInViewFrustum)
            {
                // It sucks I have to do this....
                float zoomFactor = 3f + (1f / World.Camera.ScaleAdjustment) * Scale;
                // Blur mode widens the sprite by zoomFactor, turns it along the camera-relative
                // velocity and lengthens it with that speed. With mScale 1, ScaleAdjustment 1 and
                // width 1, zoomFactor is 4 and the scale starts at (4, 1); a delta speed of 1000
                // gives a length of 1 + 0.668, so the final scale is (4, 1.668).
                if (mBlurOn == true)
                {
                    mFinalScale = new Vector2(mScale * zoomFactor * mWidthMultiplier, mScale);

                    Vector2 dCamVel = DeltaCameraVelocity;
                    if (dCamVel.LengthSquared() > 0)
                    {
                        // The angle is measured from -UnitY, so the texture's up axis follows the
                        // motion. When the delta velocity is zero, the previous angle is kept.
                        Physics.Angle = Utility.FindAngleBetweenTwoVectors(-Vector2.UnitY, dCamVel);
                    }
                    
                    float lengthMultiplier = mScale;
                    lengthMultiplier += dCamVel.Length() * .000668f;
                    mFinalScale *= new Vector2(mScale, lengthMultiplier); ;
                }
                else
                {
                    // The non-blur path, used by Flak, scales the sprite by the camera zoom fudge
                    // only.
                    mFinalScale = new Vector2(mScale * mWidthMultiplier, mScale) * World.Camera.ZoomScaleFudge(0.1f);
                }
            }

            // Full alpha maps to a byte of 220, not 255, so even a fresh round draws slightly
            // translucent.
            mColor = new Color(mColor.R, mColor.G, mColor.B, (byte)(220f * mAlpha));

            if (mFlare != null)
            {
                // The flare trails the round by one ApparentVelocity step and fades along with it.
                mFlare.Physics.Position = Physics.Position;
                mFlare.Physics.Position -= Physics.ApparentVelocity;
                mFlare.Alpha = mFlareAlpha * Alpha;
            }

            // Physics steps after the scale and flare are set, so those use this frame's starting
            // position and velocity.
            Physics.Step(gameTime);

            if (gameTime.TotalGameTime > mLastInViewUpdate + mInViewUpdatePeriod)
            {
                // The view test uses a 30-unit margin, and its result is cached until the next
                // refresh period.
                mIsInViewFrustumCached = World.Camera.GetIsInViewFrustum(Physics.Position, 30f);
                mLastInViewUpdate = gameTime.TotalGameTime;
            }

            // update sound emitter
            mSoundEmitter.Position = World.Camera.GetAdjustedSoundPosition(Physics.Position);
            // can't set the position this high
            mSoundEmitter.Velocity = new Vector3(Physics.Velocity, 0f);
        }
        /// <summary>
        /// Reached both when the fade ends in Update and from DoImpact.
        /// </summary>
        public virtual void CleanUpAfterSelf()
        {
            if (mFlare != null)
            {
                mFlare.Destroy();
            }

            StopSounds();
        }
        public bool BlurOn
        {
            get { return mBlurOn; }
            set { mBlurOn = value; }
        }

        //--------------------------------------------
        //-- PUBLIC INTERFACE
        //--------------------------------------------
        public void DoDamage(Component target, Vector2 worldPosition)
        { 
            // The damage shrinks as the round fades: at mAlpha 0.5, Flak's 16 becomes 8.
            target.TryDoDamage(mStandardDamage * mAlpha, Owner, worldPosition, MurderWeapon, false);
        }

        // called by things that derive from this, to get direction etc
        // put common impact cleanup things here
        public virtual void DoImpactSound()
        {
            // This throws on purpose, so every subclass that can hit something must override it.
            throw new Exception("need impact sound");
        }
        /// <summary>
        /// Kills the round before applying the push, so this is its final frame whatever the
        /// target.
        /// </summary>
        public virtual void DoImpact(Component affectedComponent, Vector2 worldImpactPosition, Vector2 targetImpactPosition, Vector2 normal)
        {
            DoImpactSound();

            Alive = false;
            CleanUpAfterSelf();
            
            if (affectedComponent != null)
            {
                Vector2 impactImpulse;
                Vector2 dir;

                // The velocity is rotated by the negative of the component's absolute angle, and
                // then the root attachment's absolute velocity is subtracted.
                Vector2 force = Vector2.Transform(Physics.Velocity, Matrix.CreateRotationZ(-affectedComponent.AbsoluteAngle));
                force -= affectedComponent.RootParentAttachment.AbsoluteVelocity;

                float forceLength = force.Length();
                dir = Utility.SafeNormalize(force);
                float mult = .05f;
                // The push is proportional to relative speed and mass: speed 2000 and mass 8 give
                // 0.05 × 2000 × 8 = 800 along dir.
                float finalForce = mult * forceLength * mMass;

                impactImpulse = dir * finalForce;

                affectedComponent.ApplyInstantaneousImpulse(impactImpulse, targetImpactPosition);
            }

            //determine how much this round was ablated
            if (affectedComponent != null)
            {
                // Copied from the hit component's static data, so a miss (null component) keeps
                // the default of 1.
                mAblatedFactor = affectedComponent.StaticData.AblationFactor;
            }
        }

        protected AudioEmitter SoundEmitter
        {
            get { return mSoundEmitter; }
        }

        internal void DoRecoil(Component affectedComponent, Vector2 offset)
        {
            Vector2 recoilDir;
            // For Flak this is 0.05 × 2480 × 8 = 992, applied against the component's forward
            // direction at the given offset.
            float force = .05f * mMuzzleVelocity * mMass;

            recoilDir = -affectedComponent.Physics.Forward;

            affectedComponent.ApplyInstantaneousImpulse(recoilDir * force, offset);

        }
        internal void DoRecoil(Component affectedComponent)
        {
            // Applies the recoil at a zero offset.
            DoRecoil(affectedComponent, Vector2.Zero);
        }

        //--------------------------------------------
        //-- IGameObject Members
        //--------------------------------------------
        public bool IsInViewFrustum
        {
            get
            {
                return mIsInViewFrustumCached;
            }
            private set
            {
                mIsInViewFrustumCached = value;
            }
        }
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, int iteration = 0, bool isGlowyDraw = true)
        {
            // The sprite draws only when it has a texture, the round is alive, the cached view
            // test passes and the appear delay has elapsed.
            if (mBaseTexture != null && mAlive && IsInViewFrustum && IsClearOfBarrel(gameTime))
            {
                spriteBatch.Draw(mBaseTexture,
                    Physics.Position,
                    null,
                    mColor,
                    Physics.Angle,
                    Physics.ImageCenterOfMass,
                    mFinalScale,
                    SpriteEffects.None,
                    0f);
            }
        }
        public bool IsClearOfBarrel(GameTime gameTime)
        {
            // Once latched, the time check is skipped for good.
            if (mIsClearOfBarrel == true) // true members rule all
            {
                return mIsClearOfBarrel;
            }

            float timeSeconds = (float)(gameTime.TotalGameTime.TotalSeconds);

            // With mAppearTime 0.1 and TimeMultiplier 2, the round appears 0.05 s after its first
            // Update. The mTimeMarker check blocks clearance before that first Update.
            if (timeSeconds > mTimeMarker + (mAppearTime / Camera.TimeMultiplier) && mTimeMarker != 0)
            {
                mIsClearOfBarrel = true;
            }

            return mIsClearOfBarrel;
        }

        public int TextureHash
        {
            get { return mTextureHash; }
        }

        public Vector2 DeltaCameraVelocity
        {
            get
            {
                Vector2 velocity = Physics.Velocity;
                // Mixes the round's own velocity, its velocity relative to half the camera's
                // apparent velocity, and a quarter of the swing caused by camera rotation about
                // the round's offset. When scoped, the own-velocity share is doubled and the
                // camera share halved.
                Vector2 cameraVelocity = Physics.Velocity - World.Camera.ApparentVelocity * .5f;
                Vector2 cameraSwingVelocity = Utility.GetSwingingVelocity(Physics.Position - World.Camera.WorldPosition, -World.Camera.ApparentAngularVelocity);
                if (World.Camera.IsScoped)
                {
                    cameraVelocity *= 0.5f;
                    velocity *= 2f;
                }
                return velocity * .5f + cameraVelocity * .5f + cameraSwingVelocity * .25f;
            }
        }
        public float Scale
        {
            get { return mScale; }
            set { mScale = value; }
        }
        public float WidthMultiplier
        {
            get { return mWidthMultiplier; }
            set { mWidthMultiplier = value; }
        }
        public bool Alive
        {
            get { return mAlive; }
            set { mAlive = value; }
        }
        public bool Fading
        {
            get { return mFading; }
            set { mFading = value; }
        }
        public Physics Physics
        {
            get { return mPhysics; }
            set { mPhysics = value; }
        }
        public Player Owner
        {
            get { return mOwner; }
        }
        public Component MurderWeapon
        {
            get { return mMurderWeapon; }
        }
        /// <summary>
        /// Empty hook for subclasses; CleanUpAfterSelf calls it.
        /// </summary>
        public virtual void StopSounds()
        {

        }
    }

}

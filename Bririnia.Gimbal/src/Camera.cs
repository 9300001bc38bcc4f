/*
 * A 2D follow camera that tracks a target component or moves freely, with zoom expressed as a
 * negative depth, a spring-driven shake offset, a pan offset and a slow-motion timer. Update must
 * run once per frame. It eases zoom, runs the death-camera slowdown, follows or tweens toward the
 * target, tweens the screen center and steps the shake spring. It then derives ApparentPosition,
 * ScaleAdjustment and the sound-listener values, and marks the cached transform dirty.
 * GetCameraTransform and its inverse are built lazily from those derived values, and the culling
 * and line-clipping queries read both them and the screen radius that Update stores. The draw
 * helpers use the textures from LoadContent, so LoadContent has to run before any of them.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// Three Physics bodies make up the view: the main body follows or tweens, the shake body is a
    /// damped spring around zero, and the pan body is an offset that Update rotates by the camera
    /// angle before adding it. Their sum is ApparentPosition.
    /// </summary>
    public sealed class Camera
    {
        public const float CameraZoomStep = 0.002f;
        /// <summary>
        /// Used for every screen-center tween and for mode-change tweens.
        /// ThrowCameraFromDyingComponent also uses it as the upper bound (0.3) of its
        /// angular-velocity clamp.
        /// </summary>
        public const float CameraModeChangeTweenDurationInSeconds = 0.3f;

        /// <summary>
        /// Static, so it is shared by every Camera. Update rewrites it each frame: it holds the
        /// slow-motion amount while a DoSloMo window is open, and 1 otherwise.
        /// </summary>
        public static float TimeMultiplier = 1.0f;

        #region Variables

        // Target for following.
        Component mTarget;
        /// <summary>
        /// Set by ThrowCameraFromDyingComponent. While it is true, Update runs the slowdown and the
        /// later return to the mothership. It is cleared when the target is alive again, after the
        /// return delay, or by a tween or ResetCam.
        /// </summary>
        bool mTargetDied;
        Vector2 mScreenCenter;

        /// <summary>
        /// Camera depth, kept negative. Update sets it to -(mZoom²) plus mZBallistic.Position.Y.
        /// With zoom 2 and a ballistic offset of 0 it is -4, so plane z=0 draws at scale 1/(0-(-4))
        /// = 0.25.
        /// </summary>
        float mZ;
        /// <summary>
        /// Current zoom, eased each Update toward mZoomTarget. The Zoom property reads and writes
        /// the target, not this value.
        /// </summary>
        float mZoom;
        float mZoomTarget;
        /// <summary>
        /// Multiplies the shake damping constant of 30 in Update.
        /// </summary>
        float mDampingFactor = 1f;
        /// <summary>
        /// Multiplies the shake spring stiffness of 500 in Update.
        /// </summary>
        float mSpringFactor = 1f;

        /// <summary>
        /// Only Position.Y is read: it is added to mZ, so moving this body shifts depth
        /// independently of zoom. Update steps it every frame.
        /// </summary>
        Physics mZBallistic;

        bool mMatchAngle;
        bool mMatchPosition;
        bool mIsScoped;

        /// <summary>
        /// Game time of the last scope toggle or triggered fade-in. DrawScopeAndBlackness fades a
        /// black overlay out over about 0.77 s (1/1.3) from this moment.
        /// </summary>
        TimeSpan mScopeInTime;
        /// <summary>
        /// Game time and team recorded when the followed target dies. The team's mothership is
        /// where the death camera returns to.
        /// </summary>
        TimeSpan mTargetDiedTime;
        Team mTargetDiedTeam;

        /// <summary>
        /// Set by TriggerFadeIn. The next Update consumes it and stamps mScopeInTime with that
        /// frame's game time.
        /// </summary>
        bool mFadeInTriggered;

        /// <summary>
        /// Death-camera schedule: the slowdown starts immediately, lasts 4 s, and at 8 s the camera
        /// tweens back to the mothership.
        /// </summary>
        static TimeSpan DeathCameraSlowDownDelay = Utility.GetTimeSpanInSeconds(0.0f);
        static TimeSpan DeathCameraSlowDownDuration = Utility.GetTimeSpanInSeconds(4.0f);
        static TimeSpan DeathCameraReturnDelay = Utility.GetTimeSpanInSeconds(8.0f);

        CameraMode mMode;
        /// <summary>
        /// Backing value for NorthAngle. The property can report 0 instead of this value.
        /// </summary>
        float mNorthAngle;

        /// <summary>
        /// The slow-motion window is measured in wall-clock time (DateTime.Now), not game time. It
        /// holds a start time, a length in seconds and a multiplier.
        /// </summary>
        DateTime mLastSloMoTime;
        float mLastSloMoTimePeriod;
        float mLastSloMoAmount;

        /// <summary>
        /// Main body. It is followed, tweened, or stepped freely when there is no target.
        /// </summary>
        Physics mPhysics;
        /// <summary>
        /// Shake offset. Update pulls it back to zero with a spring and damping.
        /// </summary>
        Physics mShakePhysics;
        /// <summary>
        /// Pan offset in camera-aligned axes. Update rotates it by the camera angle before adding
        /// it to the apparent and sound positions.
        /// </summary>
        Physics mPanPhysics;

        bool mTweening;
        /// <summary>
        /// Tween progress from 0 to 1. Values of 1 or more mean no tween is running, which is why
        /// the field starts at 1.
        /// </summary>
        float mTweenProgress = 1f;
        float mTweenSSDurationInSeconds = 2f;
        float mTweenSSProgress = 1f;
        /// <summary>
        /// Separate tween of ScreenCenter. It runs alongside the position/angle tween but keeps its
        /// own progress and duration.
        /// </summary>
        bool mTweeningSS;
        Vector2 mTweenStartPos;
        /// <summary>
        /// End point of the tween. While a target is matched, Update recomputes it every frame, so
        /// the tween chases a moving goal.
        /// </summary>
        Vector2 mTweenTargetPos;
        Vector2 mTweenTargetVel;
        float mTweenStartAngle;
        float mTweenTargetAngle;
        float mTweenTargetAngVel;
        Vector2 mTweenStartCameraCenter;
        Vector2 mTweenTargetCameraCenter;

        float mTweenDurationInSeconds = 2.0f;

        /// <summary>
        /// One cache slot for the world-to-screen matrix and its inverse, valid for the single
        /// plane depth in mCachedTransformZ. Update and the ScreenCenter setter mark it dirty.
        /// </summary>
        Matrix mCachedTransform;
        Matrix mCachedInvertedTransform;
        float mCachedTransformZ = 0.0f;
        bool mCachedTransformDirty = true;
        /// <summary>
        /// Distance in world units from the view center to a screen corner, refreshed by each
        /// Update. The 2000 is only used before the first Update.
        /// </summary>
        float mCachedScreenRadius = 2000f;

        Texture2D mScopeCircleTexture;
        Texture2D mScopeCircleZoomTexture;
        Texture2D mScreenDarknessTexture;
        Texture2D mBlackTexture;

        /// <summary>
        /// Alpha used by DrawTunnelVision for the darkness overlay.
        /// </summary>
        float mTunnelVisionOpacity = 1.0f;

        /// <summary>
        /// 3D audio listener rebuilt each Update from camera depth, velocity and angle.
        /// </summary>
        AudioListener mSoundListener;
        #endregion

        #region Initialization
        /// <summary>
        /// The bodies are created before Initialize, because Initialize sets masses on them.
        /// ScaleAdjustment starts at 1 so ZoomScaleFudge has a divisor before the first Update.
        /// </summary>
        public Camera()
        {
            mPhysics = new Physics(Vector2.Zero);
            mShakePhysics = new Physics(Vector2.Zero);
            mPanPhysics = new Physics(Vector2.Zero);
            mZBallistic = new Physics();
            mLastSloMoTime = new DateTime();
            mLastSloMoTimePeriod = 0;
            mLastSloMoAmount = 1;
            mSoundListener = new AudioListener();
            ScaleAdjustment = 1.0f;
            Initialize();
        }

        /// <summary>
        /// Resets member variables to their default values.
        /// </summary>
        public void Initialize()
        {
            // Initial depth giving scale 1 at plane 0, until Update or ForceZoom recomputes it
            // from zoom.
            mZ = -1.0f;

            mMatchAngle = false;
            mMatchPosition = true;

            mZBallistic.Mass = 1.0f;
            mShakePhysics.Mass = 1.0f;

            // Going through the property also marks the cached transform dirty.
            ScreenCenter = Utility.ScreenCenter;
        }

        /// <summary>
        /// Loads the overlay textures used by DrawEdgeDarkness, DrawScopeAndBlackness and
        /// DrawTunnelVision. It must run before those are called.
        /// </summary>
        public void LoadContent()
        {
            mScopeCircleTexture = Utility.LoadTexture("scope_circle");
            mScopeCircleZoomTexture = Utility.LoadTexture("scope_circle_zoom");
            mScreenDarknessTexture = Utility.LoadTexture("screendarkness");
            mBlackTexture = Utility.LoadTexture("black");
        }
        #endregion

        #region Properties
        /// <summary>
        /// Get or set the current camera target.
        /// </summary>
        public Component Target
        {
            get { return mTarget; }
            set { mTarget = value; }
        }

        public Physics ZBallistic
        {
            get { return mZBallistic; }
            set { mZBallistic = value; }
        }

        public CameraMode Mode
        {
            get { return mMode; }
        }
        
        /// <summary>
        /// Get or set whether the camera matches the target's angle.
        /// </summary>
        public bool MatchAngle
        {
            get { return mMatchAngle; }
            // Zeroing angular velocity here keeps a mode toggle from leaving the camera spinning
            // with stale motion.
            set { mMatchAngle = value; this.Physics.AngularVelocity = 0.0f; }
        }

        /// <summary>
        /// Get or set whether the camera matches the target's position.
        /// </summary>
        public bool MatchPosition
        {
            get { return mMatchPosition; }
            // Zeroing velocity here keeps the free camera from drifting once following stops.
            // ThrowCameraFromDyingComponent relies on this setter too.
            set { mMatchPosition = value; this.Physics.Velocity = Vector2.Zero; }
        }

        public bool IsScoped
        {
            get
            {
                return mIsScoped;
            }
            set
            {
                mIsScoped = value;
                // Turning the scope off also clears the pan offset. PanReset writes mIsScoped
                // directly, so it does not re-enter this setter.
                if (!value)
                {
                    PanReset();
                }
            }
        }

        /// <summary>
        /// Returns 1 + factor/ScaleAdjustment. Since ScaleAdjustment is -1/mZ, this equals 1 +
        /// factor·(zoom² − ballistic Y). For example, factor 0.5 at zoom 2 with no ballistic offset
        /// gives 1 + 0.5·4 = 3.
        /// </summary>
        public float ZoomScaleFudge(float factor)
        {
            return (1.0f + (factor / ScaleAdjustment));
        }

        /// <summary>
        /// Get or set the center of the screen.
        /// </summary>
        public Vector2 ScreenCenter
        {
            get { return mScreenCenter; }
            set
            {
                mScreenCenter = value;
                mCachedTransformDirty = true;
            }
        }

        /// <summary>
        /// The distance from ApparentPosition to the world point under the top-left screen pixel,
        /// as stored by Update. It is used as the radius of the circular view test.
        /// </summary>
        public float ScreenRadiusInWorldTerms
        {
            get
            {
                return mCachedScreenRadius;
            }
        }

        public float ScreenRadius
        {
            get { return Utility.ScreenMax; }
        }

        public float Z
        {
            get { return mZ; }
        }

        /// <summary>
        /// Reads and writes the target zoom. The rendered zoom eases toward it in Update, and
        /// InstantaneousZoom reports that eased value.
        /// </summary>
        public float Zoom
        {
            get
            {
                return mZoomTarget;
            }
            set
            {
                mZoomTarget = value;
            }
        }

        public float InstantaneousZoomDelta
        {
            get
            {
                // The remaining gap between target and current zoom. It reaches 0 once easing
                // settles or after ForceZoom.
                return mZoomTarget - mZoom;
            }
        }
        public float InstantaneousZoom
        {
            get { return mZoom; }
        }

        /// <summary>
        /// Sets target and current zoom together so there is no easing, then recomputes mZ with the
        /// same formula as Update. Zoom 3 gives mZ = -9 plus the ballistic Y.
        /// </summary>
        public void ForceZoom(float inZoom)
        {
            Zoom = inZoom;
            mZoom = Zoom;
            mZ = -(mZoom * mZoom);
            mZ += mZBallistic.Position.Y;
        }

        /// <summary>
        /// The inverse of the scale formula: zoom = 1/√scale. For example, scale 0.25 gives zoom 2
        /// and mZ = -4, so plane 0 draws at 1/4, as requested when the ballistic offset is 0.
        /// </summary>
        public void ForceZoomByScale(float scale)
        {
            float amount = (1.0f / ((float)Math.Sqrt(scale)));
            ForceZoom(amount);
        }

        /// <summary>
        /// Get the set of Physics used to move this camera.
        /// </summary>
        public Physics Physics
        {
            get { return mPhysics; }
        }

        /// <summary>
        /// Get or set the damping sensitivity of the camera.
        /// </summary>
        public float DampingFactor
        {
            get { return mDampingFactor; }
            set { mDampingFactor = value; }
        }

        /// <summary>
        /// Get or set the spring sensitivity of the camera.
        /// </summary>
        public float SpringFactor
        {
            get { return mSpringFactor; }
            set { mSpringFactor = value; }
        }

        /// <summary>
        /// Set the position of the camera (in camera coordinates).
        /// </summary>
        /// <param name="pos"></param>
        public void SetPosition(Vector2 pos)
        {
            mPhysics.Position = pos;
        }

        /// <summary>
        /// Move the camera for a given amount.
        /// </summary>
        /// <param name="movement">Distance to move the camera.</param>
        public void Move(Vector2 movement)
        {
            mPhysics.Position += movement;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Main body plus shake plus pan rotated by the camera angle, recomputed near the end of
        /// Update. The transforms, culling and fades all use it.
        /// </summary>
        public Vector2 ApparentPosition { get; private set; }

        /// <summary>
        /// World point shown at screen pixel (0,0) on plane z=0, taken from the inverted transform.
        /// </summary>
        public Vector2 CornerWorldPos
        {
            get
            {
                return Vector2.Transform(Vector2.Zero, GetInvertedCameraTransform(0));
            }
        }

        /// <summary>
        /// Only the main body turns the view. Shake and pan add offsets but no rotation.
        /// </summary>
        public float ApparentAngle
        {
            get { return mPhysics.Angle; }
        }

        public Vector2 ApparentVelocity { get; private set; }

        /// <summary>
        /// Center for positional audio, set by Update. It is the target position when scoped with a
        /// target, and main body plus rotated pan otherwise (shake excluded).
        /// </summary>
        public Vector2 SoundPosition { get; private set; }
        public Vector2 SoundVelocity { get { return mPhysics.Velocity; } }

        public float ApparentAngularVelocity
        {
            get { return mPhysics.AngularVelocity; }
        }

        /// <summary>
        /// Main body plus shake. The WithPan variant adds the pan offset rotated by the camera
        /// angle.
        /// </summary>
        public Vector2 WorldPosition { get; private set; }
        public Vector2 WorldPositionWithPan { get; private set; }

        public float NorthAngle
        {
            get
            {
                // In debug mode, or when the local player is on the spectator team, north is
                // forced to 0 whatever value was stored.
                if (GimbalGameManager.ClientOptions.DebugMode || (GimbalGameManager.GimbalInstance != null && GimbalGameManager.GimbalInstance.World.ClientPlayer.IsOnSpectatorTeam))
                {
                    return 0.0f;
                }

                return mNorthAngle;
            }
            set { mNorthAngle = value; }
        }

        /// <summary>
        /// Opens a slow-motion window measured from now. Update applies timeMultiplier to
        /// TimeMultiplier until the window closes. A later call replaces an earlier one.
        /// </summary>
        public void DoSloMo(float timeMultiplier, float seconds)
        {
            mLastSloMoTime = DateTime.Now;
            mLastSloMoTimePeriod = seconds;
            mLastSloMoAmount = timeMultiplier;
        }

        /// <summary>
        /// Sets the camera's mode.  ie changes how the:  position, angle, and screencenter are matched to the camera's target.
        /// </summary>
        /// <param name="mode"></param>
        public void SetMode(CameraMode mode)
        {
            mMode = mode;

            // A transition tween starts only when angle matching actually changes: from angle
            // matching into MatchPosition, or from no angle matching into MatchAngle. Other mode
            // changes switch flags without a position/angle tween.
            if (((mode == CameraMode.MatchPosition) && (MatchAngle)) || ((mode == CameraMode.MatchAngle) && (!MatchAngle)))
            {
                if (mTarget != null)
                {
                    if (MatchAngle)
                    {
                        if ((mode == CameraMode.MatchPosition) || (mode == CameraMode.Static))
                        {
                            // When leaving angle matching, the tween settles at north with no spin
                            // instead of the target's heading.
                            mTweenTargetAngle = NorthAngle;
                            mTweenTargetAngVel = 0.0f;
                        }
                    }

                    // TweenToTarget also queues a screen-center tween, but the switch below
                    // immediately replaces it with the one for the new mode.
                    TweenToTarget(mTarget, CameraModeChangeTweenDurationInSeconds);
                }
                else
                {
                    // Without a target the camera tweens in place from its apparent position,
                    // which in effect only swings the angle round to north.
                    TweenToPosition(this.ApparentPosition, CameraModeChangeTweenDurationInSeconds);
                }
            }

            // The flag setters zero the matching velocities. MatchAngle mode places the screen
            // center 70% down the screen, for example (640, 504) on 1280×720, so more view lies
            // ahead of the target.
            switch (mode)
            {
                case CameraMode.MatchPosition:
                    MatchAngle = false;
                    MatchPosition = true;
                    TweenScreenCenter(Utility.ScreenCenter);
                    break;

                case CameraMode.MatchAngle:
                    MatchAngle = true;
                    MatchPosition = true;
                    TweenScreenCenter(new Vector2(Utility.ScreenW / 2, Utility.ScreenH * 0.7f));
                    break;

                case CameraMode.Static:
                    MatchAngle = false;
                    MatchPosition = false;
                    TweenScreenCenter(Utility.ScreenCenter);
                    break;
            }
        }

        /// <summary>
        /// Change the target that the camera follows.
        /// </summary>
        /// <param name="target">New target.</param>
        /// <param name="duration">How long to take to make the transition.</param>

        public void TweenToTarget(Component target, float duration)
        {
            this.Physics.Position = this.ApparentPosition;
            this.Physics.Angle = this.ApparentAngle;
            PanReset();
            this.Physics.Velocity = Vector2.Zero;
            this.Physics.AngularVelocity = 0.0f;

            mTarget = target;
            mTweenStartPos = this.Physics.Position;
            mTweenStartAngle = this.Physics.Angle;

            mTweenDurationInSeconds = duration;
            mTweenProgress = 0;
            mTweening = true;
            mTargetDied = false;
            MatchPosition = true;
            TweenScreenCenter(Utility.ScreenCenter);
        }
        /// <summary>
        /// Drops the target and tweens to a fixed world point, ending at rest and facing north.
        /// </summary>
        public void TweenToPosition(Vector2 worldPosition, float duration)
        {
            this.Physics.Position = this.ApparentPosition;
            this.Physics.Angle = this.ApparentAngle;
            PanReset();
            this.Physics.Velocity = Vector2.Zero;
            this.Physics.AngularVelocity = 0.0f;

            mTarget = null;
            mTweenStartPos = this.ApparentPosition;
            mTweenStartAngle = this.Physics.Angle;
            mTweenTargetPos = worldPosition;
            mTweenTargetVel = Vector2.Zero;
            mTweenTargetAngle = NorthAngle;
            mTweenTargetAngVel = 0.0f;

            mTweenDurationInSeconds = duration;
            mTweenProgress = 0;
            mTweening = true;
            mTargetDied = false;
            TweenScreenCenter(Utility.ScreenCenter);
        }

        /// <summary>
        /// Always lasts 0.3 s. It restarts from the current center, so interrupting a running
        /// center tween continues without a jump.
        /// </summary>
        public void TweenScreenCenter(Vector2 targetScreenCenter)
        {
            mTweenStartCameraCenter = this.ScreenCenter;
            mTweenTargetCameraCenter = targetScreenCenter;

            mTweenSSDurationInSeconds = CameraModeChangeTweenDurationInSeconds;
            mTweenSSProgress = 0;
            mTweeningSS = true;
        }

        /// <summary>
        /// Move our zoom closer to our target.
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {
            // Exponential easing: each frame closes dt/0.15 of the gap. At 60 fps that is about
            // 11% per frame, and a 0.15 s frame lands exactly on the target.
            mZoom -= (mZoom - mZoomTarget) / (0.15f / (float)gameTime.ElapsedGameTime.TotalSeconds);
            mZ = -(mZoom * mZoom);
            mZ += mZBallistic.Position.Y;

            #region Targeting Code
            // A living target clears the death flag, so a retargeted or revived target cancels the
            // death camera.
            if (mTarget != null)
            {
                if (mTarget.Alive)
                {
                    mTargetDied = false;
                }
            }
            #endregion

            #region Death Camera
            if (mTargetDied)
            {
                if (gameTime.TotalGameTime > mTargetDiedTime + DeathCameraSlowDownDelay)
                {
                    // Time remaining in the 4 s slowdown window. Braking applies only while it is
                    // positive.
                    TimeSpan timeLeft = mTargetDiedTime + DeathCameraSlowDownDelay + DeathCameraSlowDownDuration - gameTime.TotalGameTime;

                    if (timeLeft.TotalSeconds > 0.0)
                    {
                        TimeSpan shiftedTime = gameTime.TotalGameTime - mTargetDiedTime - DeathCameraSlowDownDelay;

                        // Fraction of the slowdown window elapsed, from 0 to 1.
                        float progress = (float)shiftedTime.TotalSeconds / (float)DeathCameraSlowDownDuration.TotalSeconds;

                        // Slow our velocity down so that over four seconds we reach a zero velocity.
                        var impulseDirection = -Utility.SafeNormalize(this.Physics.Velocity);

                        // Together with the next line this gives force =
                        // mass·|v|/((1−progress)·4), the constant deceleration that stops the body
                        // in the remaining time. For example, mass 1, speed 800 and progress 0.5
                        // give 800/(0.5·4) = 400 units/s² over the last 2 s.
                        float originalRatio = (1.0f - progress) / (this.Physics.Velocity.Length());

                        float newImpulseForceNorm = this.Physics.Mass / originalRatio / (float)DeathCameraSlowDownDuration.TotalSeconds;

                        this.Physics.ApplyImpulseForceUntilNextFrameUpdate((impulseDirection * newImpulseForceNorm), Vector2.Zero);

                        // Slow our angular velocity down so that over four seconds we reach a zero ang velocity.
                        float angularRatio = (1.0f - progress) / (-this.Physics.AngularVelocity);

                        float newTorqueMoment = this.Physics.Moment / angularRatio / (float)DeathCameraSlowDownDuration.TotalSeconds;

                        this.Physics.ApplyTorqueUntilNextFrameUpdate(newTorqueMoment);
                    }
                }

                // After 8 s the camera tweens for 4 s to the dead target's team mothership, unless
                // the local instance is spectating. The flag is then cleared in either case, so
                // the return happens once.
                if (gameTime.TotalGameTime > mTargetDiedTime + DeathCameraReturnDelay)
                {
                    if (GimbalGameManager.GimbalInstance == null || !GimbalGameManager.GimbalInstance.IsSpectating)
                    {
                        if (mTargetDied && (mTargetDiedTeam.Mothership != null))
                        {
                            TweenToTarget(mTargetDiedTeam.Mothership.CoreComponent, 4);
                        }
                    }

                    mTargetDied = false;
                }
            }
            #endregion

            if (mTarget != null)
            {
                if (mMatchPosition)
                {
                    // Follow point: the target's position plus its camera focal offset rotated
                    // into world space by the target's angle.
                    mTweenTargetPos = mTarget.AbsolutePosition + Vector2.Transform(mTarget.StaticData.CameraFocalOffset, Matrix.CreateRotationZ(mTarget.AbsoluteAngle));

                    // Try to account for our targets velocity by adding to our target position.
                    mTweenTargetPos += mTarget.Physics.Velocity * mTweenDurationInSeconds * (1.0f - mTweenProgress);

                    mTweenTargetVel = mTarget.AbsoluteVelocity;

                    // Outside a tween the camera locks exactly onto the target each frame.
                    if (!mTweening)
                    {
                        this.Physics.Position = mTweenTargetPos;
                        this.Physics.Velocity = mTweenTargetVel;
                    }
                }

                if (mMatchAngle)
                {
                    mTweenTargetAngle = mTarget.AbsoluteAngle;
                    mTweenTargetAngVel = mTarget.AbsoluteAngularVelocity;

                    if (!mTweening)
                    {
                        this.Physics.Angle = mTweenTargetAngle;
                        this.Physics.AngularVelocity = mTweenTargetAngVel;
                    }
                }

                // A dead target is dropped after this frame's follow. The death camera only runs
                // if ThrowCameraFromDyingComponent was called before this.
                if (!mTarget.Alive)
                {
                    // For now just drop the target.
                    mTarget = null;
                }
            }
            else
            {
                // The free camera integrates its own motion only when nothing drives it: there is
                // no target and no tween.
                if (!mTweening)
                {
                    mPhysics.Step(gameTime);
                }
            }

            if (mTweening)
            {
                float t = (float)gameTime.ElapsedGameTime.TotalSeconds;

                float changePerSecond = t / mTweenDurationInSeconds;

                // Hermite(0,0,1,0,s) is the smoothstep 3s²−2s³. The step is the curve's increase
                // between this frame's progress and the next, so the per-frame moves add up to the
                // whole path by progress 1. For example, a 2 s tween with dt 0.1 steps 0→0.05 and
                // moves 0.725% of the path.
                float changeMod = MathHelper.Hermite(0.0f, 0.0f, 1.0f, 0.0f, mTweenProgress + changePerSecond) - MathHelper.Hermite(0.0f, 0.0f, 1.0f, 0.0f, mTweenProgress);

                Vector2 directPath = mTweenTargetPos - mTweenStartPos;
                Vector2 directDir = Utility.SafeNormalize(directPath);
                float directDistToGo = directPath.Length() * changeMod;
                this.Physics.Position += directDir * directDistToGo;
                // Velocity is set to this frame's displacement over dt, so ApparentVelocity and
                // the audio see the tween's motion.
                this.Physics.Velocity = (directDistToGo * directDir) / t;

                // The shortest signed difference, so the tween never turns the long way round.
                float angDifference = Utility.SubtractAnglesShortest(mTweenTargetAngle, mTweenStartAngle);
                float angToGo = angDifference * changeMod;

                this.Physics.Angle += angToGo;
                this.Physics.AngularVelocity = angToGo / t;

                mTweenProgress += changePerSecond;

                // At the end the values snap to the exact target position, angle and their
                // velocities, so following resumes without a jump.
                if (mTweenProgress >= 1.0f)
                {
                    mTweening = false;

                    // Smooth up the transition.
                    this.Physics.Position = mTweenTargetPos;
                    this.Physics.Velocity = mTweenTargetVel;

                    this.Physics.Angle = mTweenTargetAngle;
                    this.Physics.AngularVelocity = mTweenTargetAngVel;
                }
            }

            // If we are doing a gradual transition screen center.
            if (mTweeningSS)
            {
                float t = (float)gameTime.ElapsedGameTime.TotalSeconds;

                float changePerSecond = t / mTweenSSDurationInSeconds;

                // The same smoothstep easing as the position tween. Each ScreenCenter write marks
                // the cached transform dirty.
                float changeMod = MathHelper.Hermite(0.0f, 0.0f, 1.0f, 0.0f, mTweenSSProgress + changePerSecond) - MathHelper.Hermite(0.0f, 0.0f, 1.0f, 0.0f, mTweenSSProgress);

                Vector2 directPath = mTweenTargetCameraCenter - mTweenStartCameraCenter;
                Vector2 directDir = Utility.SafeNormalize(directPath);
                float directDistToGo = directPath.Length() * changeMod;
                this.ScreenCenter += directDir * directDistToGo;

                mTweenSSProgress += changePerSecond;

                if (mTweenSSProgress >= 1.0f)
                {
                    mTweeningSS = false;

                    // Smooth up the transition.
                    this.ScreenCenter = mTweenTargetCameraCenter;
                }
            }

            #region Special Effects Code
            // Fast camera motion adds shake. Above 1700 units/s, impact grows by 1 per 30 units,
            // capped at 100. At speed 2000 it is 10, and at 60 fps Shake receives 10·0.0167 ≈
            // 0.17.
            float impact = MathHelper.Clamp((this.Physics.Velocity.Length() - 1700) / 30, 0.0f, 100.0f);
            if (impact > 0.0f)
            {
                Shake(impact * MathHelper.Clamp((float)gameTime.ElapsedGameTime.TotalSeconds, 0.0f, 0.03333f));
            }
            #endregion

            #region SloMo Code

            // Wall-clock comparison, so slow motion ends on real time regardless of frame timing.
            if (DateTime.Now < mLastSloMoTime.Add(TimeSpan.FromSeconds(mLastSloMoTimePeriod)))
            {
                TimeMultiplier = mLastSloMoAmount;
            }
            else
            {
                TimeMultiplier = 1.0f;
            }
            #endregion

            #region Shake Code
            if (mShakePhysics.Position != Vector2.Zero)
            {
                // Spring force −position·500·mSpringFactor. Normalizing and then multiplying by
                // the length rebuilds the vector with that scale.
                Vector2 shakeSpringForce = -mShakePhysics.Position;
                float shakeSpring = shakeSpringForce.Length();
                if (shakeSpring != 0.0f)
                {
                    shakeSpringForce = Utility.SafeNormalize(shakeSpringForce);
                    shakeSpringForce *= shakeSpring * 500.0f * mSpringFactor;
                    mShakePhysics.ApplyImpulseForceUntilNextFrameUpdate(shakeSpringForce, Vector2.Zero);
                }
            }

            // Damping force −velocity·30·mDampingFactor, applied whenever the shake body is
            // moving.
            Vector2 springDamping = -mShakePhysics.Velocity;
            if (mShakePhysics.Velocity != Vector2.Zero)
            {
                springDamping *= 30.0f * mDampingFactor;
                mShakePhysics.ApplyImpulseForceUntilNextFrameUpdate(springDamping, Vector2.Zero);
            }
            #endregion

            mShakePhysics.Step(gameTime);

            mZBallistic.Step(gameTime);

            #region Timing short circuit +
            // Long frames damp the shake in proportion, for example a 60 ms frame halves it.
            // Beyond 50 ms it is cleared outright, so a hitch cannot make the spring blow up.
            if (gameTime.ElapsedGameTime.TotalMilliseconds > 30)
            {
                float delta = 30.0f / (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                mShakePhysics.Velocity *= delta;
                mShakePhysics.Position *= delta;
            }
            if (gameTime.ElapsedGameTime.TotalMilliseconds > 50)
            {
                mShakePhysics.Velocity = Vector2.Zero;
                mShakePhysics.Position = Vector2.Zero;
            }
            #endregion

            // Consumes the fade-in request with this frame's game time.
            if (mFadeInTriggered)
            {
                mScopeInTime = gameTime.TotalGameTime;
                mFadeInTriggered = false;
            }
            // Computed before ApparentPosition is refreshed below. Both the corner and that
            // position still hold last frame's values, so the distance reflects the current zoom,
            // angle and screen center.
            Vector2 cornerWorldPos = Vector2.Transform(Vector2.Zero, GetInvertedCameraTransform(0));
            mCachedScreenRadius = (cornerWorldPos - ApparentPosition).Length();

            WorldPosition = mPhysics.Position + mShakePhysics.Position;
            WorldPositionWithPan = WorldPosition + Vector2.Transform(this.PanPosition, Matrix.CreateRotationZ(Physics.Angle));
            ApparentVelocity = mPhysics.Velocity + Vector2.Transform(mPanPhysics.Velocity, Matrix.CreateRotationZ(this.Physics.Angle));
            ApparentPosition = mPhysics.Position + mShakePhysics.Position + Vector2.Transform(mPanPhysics.Position, Matrix.CreateRotationZ(this.Physics.Angle));
            // Scale at plane 0, equal to GetScaleAdjustment(0). The -4 depth from the earlier
            // example gives 0.25.
            ScaleAdjustment = -1.0f / mZ;

            // Audio spread grows with scale but is clamped to [1,3]. Scale 0.25 gives 2.5.
            SoundScale = MathHelper.Clamp(this.ScaleAdjustment * 10.0f, 1.0f, 3.0f);

            // The listener sits at the sound-space origin, with depth set by Z·300 (Z -4 gives
            // -1200). Emitters are placed relative to SoundPosition by GetAdjustedSoundPosition.
            // The up vector turns with the camera, so left and right follow the screen.
            mSoundListener.Position = new Vector3(0.0f, 0.0f, (float)Z * 300.0f);
            mSoundListener.Velocity = new Vector3(SoundVelocity, 0.0f);
            mSoundListener.Up = new Vector3(Utility.Rotate(new Vector2(0.0f, -1.0f), this.ApparentAngle), 0.0f);
            mSoundListener.Forward = new Vector3(0.0f, 0.0f, 1.0f);

            // When scoped, the listener moves to a fixed depth of -7500 and centers on the target
            // if there is one. With no target, SoundPosition keeps its previous value.
            if (IsScoped)
            {
                if (mTarget != null)
                {
                    SoundPosition = mTarget.AbsolutePosition;
                }

                float scopeDistance = -25;
                mSoundListener.Position = new Vector3(0.0f, 0.0f, (float)scopeDistance * 300.0f);
            }
            else
            {
                SoundPosition = mPhysics.Position + Vector2.Transform(mPanPhysics.Position, Matrix.CreateRotationZ(this.Physics.Angle));
            }

            // Forces the next transform query to rebuild from this frame's position, depth and
            // angle.
            mCachedTransformDirty = true;
        }
        /// <summary>
        /// gets the sound position, scaled and offset by the current camera's sound position and sales.  Which is really handy.
        /// </summary>
        /// <param name="worldPosition"></param>
        /// <returns></returns>
        public Vector3 GetAdjustedSoundPosition(Vector2 worldPosition)
        {
            // Offset from SoundPosition times SoundScale, on the listener's plane. An offset of
            // (100,0) at scale 2 gives (200,0,0).
            return new Vector3((worldPosition - this.SoundPosition) * SoundScale, 0.0f);
        }

        public AudioListener Sound3DListener
        {
            get { return mSoundListener; }
        }

        public float SoundScale { get; private set; }

        public bool IsTweening
        {
            get { return mTweening; }
        }

        /// <summary>
        /// World to screen: translate by −ApparentPosition, scale by 1/(zdist−mZ), rotate by
        /// −angle, then move to ScreenCenter. Larger zdist draws smaller: with mZ -4, zdist 1 gives
        /// 0.2 against 0.25 at plane 0. Only one depth is cached, so alternating depths rebuild on
        /// every call.
        /// </summary>
        public Matrix GetCameraTransform(float zdist = 0)
        {
            if (mCachedTransformDirty || zdist != mCachedTransformZ)
            {
                float cameraScale = 1.0f / (float)(zdist - mZ);

                mCachedTransform = Matrix.CreateTranslation(new Vector3(-ApparentPosition, 0.0f))
                * Matrix.CreateScale(cameraScale, cameraScale, 1.0f)
                * Matrix.CreateRotationZ(-mPhysics.Angle)
                * Matrix.CreateTranslation(new Vector3(ScreenCenter, 0.0f));

                Matrix.Invert(ref mCachedTransform, out mCachedInvertedTransform);

                mCachedTransformDirty = false;
                mCachedTransformZ = zdist;
            }

            return mCachedTransform;
        }

        /// <summary>
        /// Screen to world. It rebuilds through GetCameraTransform so the matrix and its inverse
        /// always share a depth.
        /// </summary>
        public Matrix GetInvertedCameraTransform(float zdist = 0)
        {
            if (mCachedTransformDirty || zdist != mCachedTransformZ)
            {
                GetCameraTransform(zdist);
            }

            return mCachedInvertedTransform;
        }

        public float ScaleAdjustment { get; private set; }

        /// <summary>
        /// The same per-plane scale that GetCameraTransform uses.
        /// </summary>
        public float GetScaleAdjustment(float planeZ)
        {
            return 1.0f / (planeZ - mZ);
        }

        /// <summary>
        /// Pan step scaled by target zoom times current zoom, so panning covers more world when
        /// zoomed out. Update treats the pan offset as camera-aligned and rotates it by the camera
        /// angle. The velocity is set so ApparentVelocity reflects the pan.
        /// </summary>
        public void Pan3(Vector2 panDirectionInWorldCoords)
        {
            var result = panDirectionInWorldCoords * (Zoom * mZoom);
            mPanPhysics.Velocity = result * 200.0f;
            mPanPhysics.Position += result;
        }

        /// <summary>
        /// Moves the main body instead of the pan offset, with no rotation and no velocity. While a
        /// target is matched and no tween runs, Update overwrites it.
        /// </summary>
        public void Pan4(Vector2 panDirectionInWorldCoords)
        {
            var result = panDirectionInWorldCoords * (Zoom * mZoom);
            mPhysics.Position += result;
        }

        public void ForcePanPosition(Vector2 panPositionInWorldCoords)
        {
            // Converts a world point into a camera-aligned offset from the current apparent
            // position, by undoing the camera rotation.
            mPanPhysics.Position = Vector2.Transform(panPositionInWorldCoords - ApparentPosition, Matrix.CreateRotationZ(-ApparentAngle));
        }
        /// <summary>
        /// Requires a non-null target. It uses the same follow point as Update but without the
        /// velocity lead, and leaves the angle untouched.
        /// </summary>
        public void ForcePositionOnTarget()
        {
            mPhysics.Position = mTarget.AbsolutePosition;
            mPhysics.Velocity = mTarget.Physics.Velocity;
            mPhysics.Position += Vector2.Transform(mTarget.StaticData.CameraFocalOffset, Matrix.CreateRotationZ(mTarget.AbsoluteAngle));
        }

        public float PanLength
        {
            get { return mPanPhysics.Position.Length(); }
        }

        public Vector2 PanPosition
        {
            get { return mPanPhysics.Position; }
        }

        /// <summary>
        /// Clears the pan body, aims it north and drops scope mode directly, without going through
        /// the IsScoped setter.
        /// </summary>
        public void PanReset()
        {
            mPanPhysics.Position = Vector2.Zero;
            mPanPhysics.Velocity = Vector2.Zero;
            mPanPhysics.Angle = NorthAngle;
            mPanPhysics.AngularVelocity = 0.0f;
            mIsScoped = false;
        }

        /// <summary>
        /// Only rotation and screen-center placement, with no world translation or zoom. It suits
        /// screen-anchored drawing that turns with the camera.
        /// </summary>
        public Matrix GetCameraAngleTransform()
        {
            return Matrix.CreateRotationZ(-mPhysics.Angle)
                * Matrix.CreateTranslation(new Vector3(ScreenCenter, 0.0f));
        }

        /// <summary>
        /// Full magnitude within radius, falling linearly to zero at twice the radius, and nothing
        /// beyond that. For example, radius 100 at distance 150 gives 0.5. The distance is measured
        /// from the main body, ignoring shake and pan.
        /// </summary>
        public void ExplosiveShake(Vector2 pos, float radius, float magnitude)
        {
            float magnitudeMod = 1.0f;
            float dist = (pos - this.mPhysics.Position).Length();
            if (dist > radius)
            {
                float offDist = dist - radius;
                if (offDist > radius)
                {
                    return;
                }

                magnitudeMod = MathHelper.Lerp(1.0f, 0.0f, offDist / radius);
            }

            Shake(magnitude * magnitudeMod);
        }

        public void Shake(float magnitude)
        {
            // A random direction (an angle from 0 to 100 radians wraps many turns) and a random
            // strength from 0 to 200·magnitude. The impulse is instant, and the spring in Update
            // pulls the offset back.
            float angle = Utility.GetRandomInterval(0, 100);
            float position = Utility.GetRandomInterval(0, 200 * magnitude);

            Vector2 impulse = Vector2.Transform(new Vector2(position, 0), Matrix.CreateRotationZ(angle));

            mShakePhysics.ApplyInstantaneousImpulse(impulse, Vector2.Zero);
        }

        /// <summary>
        /// Circle overlap between the object and a view circle of the stored screen radius around
        /// ApparentPosition. Squared distances avoid a square root.
        /// </summary>
        public bool GetIsInViewFrustum(Vector2 objectPosition, float objectRadius)
        {
            bool circleIsInViewFrustumCircle = false;
            Vector2 distVec = (objectPosition - ApparentPosition);
            float distSquared = distVec.LengthSquared();
            float sqSum = Utility.Square(mCachedScreenRadius + objectRadius);
            if (distSquared < sqSum)
            {
                circleIsInViewFrustumCircle = true;
            }

            return circleIsInViewFrustumCircle;
        }

        /// <summary>
        /// Projects the center to screen pixels on plane 0. The radius acts as a pixel margin and
        /// is not scaled by zoom.
        /// </summary>
        public bool GetIsInViewFrustumRectangle(Vector2 objectPosition, float objectRadius)
        {
            Vector2 transPosition = Vector2.Transform(objectPosition, GetCameraTransform(0));
            if (GetIsOnScreen(transPosition, objectRadius))
            {
                return true;
            }

            return false;
        }

        public bool GetIsOnScreen(Vector2 currentDrawLocation, float margin)
        {
            float epsilon = 0.1f;
            // Inclusive bounds widened by 0.1, so intersection points that land exactly on the
            // clip rectangle still count as on screen.
            return (currentDrawLocation.X >= (0 - margin - epsilon) && currentDrawLocation.Y >= (0 - margin - epsilon) && currentDrawLocation.X <= (Utility.ScreenW + margin + epsilon) && currentDrawLocation.Y <= (Utility.ScreenH + margin + epsilon));
        }

        public bool GetLineIsInViewFrustum(Vector2 lineStart, Vector2 lineEnd, float fudgeRadius)
        {
            // Centered on the main body position rather than ApparentPosition, with the stored
            // screen radius widened by fudgeRadius.
            return Utility.SegmentToCircleDetect(lineStart, lineEnd, mPhysics.Position, mCachedScreenRadius + fudgeRadius);
        }

        // If we return null, don't try to draw anything.
        // If we return a segment shorter than the original, only draw the intersecting region.
        // Otherwise draw the entire segment region.
        public LineSegment GetLineSegmentViewIntersection(Vector2 segmentStart, Vector2 segmentEnd, float fudgeRadius)
        {
            Vector2 screenSpaceStart = Vector2.Transform(segmentStart, GetCameraTransform(0));
            Vector2 screenSpaceEnd = Vector2.Transform(segmentEnd, GetCameraTransform(0));

            if (GetIsOnScreen(screenSpaceStart, fudgeRadius))
            {
                if (GetIsOnScreen(screenSpaceEnd, fudgeRadius))
                {
                    return new LineSegment(segmentStart, segmentEnd);
                }

                // Start is on screen, find worldspace end.
                // So test all 4 sides, if the other side is on the screen we get a single coord and we use this to create worldspace one point.

                Vector2 intersectionSSPoint = Vector2.Zero;

                Vector2 leftUpper = new Vector2(-fudgeRadius, -fudgeRadius);
                Vector2 rightUpper = new Vector2(Utility.ScreenW + fudgeRadius, -fudgeRadius);
                Vector2 rightLower = new Vector2(Utility.ScreenW + fudgeRadius, Utility.ScreenH + fudgeRadius);
                Vector2 leftLower = new Vector2(-fudgeRadius, Utility.ScreenH + fudgeRadius);

                if (Utility.SegmentToSegmentIntersect(screenSpaceStart, screenSpaceEnd, leftUpper, rightUpper, out intersectionSSPoint) && GetIsOnScreen(intersectionSSPoint, fudgeRadius))
                {
                    intersectionSSPoint = Vector2.Transform(intersectionSSPoint, GetInvertedCameraTransform(0));
                    return new LineSegment(segmentStart, intersectionSSPoint);

                }

                if (Utility.SegmentToSegmentIntersect(screenSpaceStart, screenSpaceEnd, leftLower, rightLower, out intersectionSSPoint) && GetIsOnScreen(intersectionSSPoint, fudgeRadius))
                {
                    intersectionSSPoint = Vector2.Transform(intersectionSSPoint, GetInvertedCameraTransform(0));
                    return new LineSegment(segmentStart, intersectionSSPoint);
                }

                if (Utility.SegmentToSegmentIntersect(screenSpaceStart, screenSpaceEnd, leftUpper, leftLower, out intersectionSSPoint) && GetIsOnScreen(intersectionSSPoint, fudgeRadius))
                {
                    intersectionSSPoint = Vector2.Transform(intersectionSSPoint, GetInvertedCameraTransform(0));
                    return new LineSegment(segmentStart, intersectionSSPoint);

                }

                if (Utility.SegmentToSegmentIntersect(screenSpaceStart, screenSpaceEnd, rightUpper, rightLower, out intersectionSSPoint) && GetIsOnScreen(intersectionSSPoint, fudgeRadius))
                {
                    intersectionSSPoint = Vector2.Transform(intersectionSSPoint, GetInvertedCameraTransform(0));
                    return new LineSegment(segmentStart, intersectionSSPoint);

                }

                // The start is on screen but no edge crossing was found, so nothing is drawn.
                return null;
            }
            else
                if (GetIsOnScreen(screenSpaceEnd, fudgeRadius))
                {

                    // End is on screen, find worldspace end.
                    // So test all 4 sides, if the other side is on the screen we get a single coord and we use this to create worldspace one point.

                    Vector2 intersectionSSPoint = Vector2.Zero;

                    Vector2 leftUpper = new Vector2(-fudgeRadius, -fudgeRadius);
                    Vector2 rightUpper = new Vector2(Utility.ScreenW + fudgeRadius, -fudgeRadius);
                    Vector2 rightLower = new Vector2(Utility.ScreenW + fudgeRadius, Utility.ScreenH + fudgeRadius);
                    Vector2 leftLower = new Vector2(-fudgeRadius, Utility.ScreenH + fudgeRadius);

                    if (Utility.SegmentToSegmentIntersect(screenSpaceStart, screenSpaceEnd, leftUpper, rightUpper, out intersectionSSPoint) && GetIsOnScreen(intersectionSSPoint, fudgeRadius))
                    {
                        intersectionSSPoint = Vector2.Transform(intersectionSSPoint, GetInvertedCameraTransform(0));
                        return new LineSegment(intersectionSSPoint, segmentEnd);

                    }

                    if (Utility.SegmentToSegmentIntersect(screenSpaceStart, screenSpaceEnd, leftLower, rightLower, out intersectionSSPoint) && GetIsOnScreen(intersectionSSPoint, fudgeRadius))
                    {
                        intersectionSSPoint = Vector2.Transform(intersectionSSPoint, GetInvertedCameraTransform(0));
                        return new LineSegment(intersectionSSPoint, segmentEnd);
                    }

                    if (Utility.SegmentToSegmentIntersect(screenSpaceStart, screenSpaceEnd, leftUpper, leftLower, out intersectionSSPoint) && GetIsOnScreen(intersectionSSPoint, fudgeRadius))
                    {
                        intersectionSSPoint = Vector2.Transform(intersectionSSPoint, GetInvertedCameraTransform(0));
                        return new LineSegment(intersectionSSPoint, segmentEnd);

                    }

                    if (Utility.SegmentToSegmentIntersect(screenSpaceStart, screenSpaceEnd, rightUpper, rightLower, out intersectionSSPoint) && GetIsOnScreen(intersectionSSPoint, fudgeRadius))
                    {
                        intersectionSSPoint = Vector2.Transform(intersectionSSPoint, GetInvertedCameraTransform(0));
                        return new LineSegment(intersectionSSPoint, segmentEnd);

                    }

                    return null;

                }

            // Start and end are off screen. Three Options:  line is too long (off the top and bottom of screen), line does not enter the screen, line intersects off two sides.  //

            int numPoints = 0;
            Vector2 point1 = Vector2.Zero;
            Vector2 newIntersectionSSPoint = Vector2.Zero;


            Vector2 lu = new Vector2(-fudgeRadius, -fudgeRadius);
            Vector2 ru = new Vector2(Utility.ScreenW + fudgeRadius, -fudgeRadius);
            Vector2 rl = new Vector2(Utility.ScreenW + fudgeRadius, Utility.ScreenH + fudgeRadius);
            Vector2 ll = new Vector2(-fudgeRadius, Utility.ScreenH + fudgeRadius);

            if (Utility.SegmentToSegmentIntersect(screenSpaceStart, screenSpaceEnd, lu, ru, out newIntersectionSSPoint) && GetIsOnScreen(newIntersectionSSPoint, fudgeRadius))
            {
                point1 = newIntersectionSSPoint;
                numPoints = 1;
            }

            if (Utility.SegmentToSegmentIntersect(screenSpaceStart, screenSpaceEnd, rl, ll, out newIntersectionSSPoint) && GetIsOnScreen(newIntersectionSSPoint, fudgeRadius))
            {
                if (numPoints == 0)
                {
                    point1 = newIntersectionSSPoint;
                    numPoints = 1;
                }
                else
                    if (numPoints == 1)
                    {
                        point1 = Vector2.Transform(point1, GetInvertedCameraTransform(0));
                        newIntersectionSSPoint = Vector2.Transform(newIntersectionSSPoint, GetInvertedCameraTransform(0));
                        return new LineSegment(point1, newIntersectionSSPoint);
                    }
            }

            if (Utility.SegmentToSegmentIntersect(screenSpaceStart, screenSpaceEnd, lu, ll, out newIntersectionSSPoint) && GetIsOnScreen(newIntersectionSSPoint, fudgeRadius))
            {
                if (numPoints == 0)
                {
                    point1 = newIntersectionSSPoint;
                    numPoints = 1;
                }
                else
                    if (numPoints == 1)
                    {
                        point1 = Vector2.Transform(point1, GetInvertedCameraTransform(0));
                        newIntersectionSSPoint = Vector2.Transform(newIntersectionSSPoint, GetInvertedCameraTransform(0));

                        return new LineSegment(point1, newIntersectionSSPoint);
                    }
            }

            if (Utility.SegmentToSegmentIntersect(screenSpaceStart, screenSpaceEnd, ru, rl, out newIntersectionSSPoint) && GetIsOnScreen(newIntersectionSSPoint, fudgeRadius))
            {
                if (numPoints == 1)
                {
                    point1 = Vector2.Transform(point1, GetInvertedCameraTransform(0));
                    newIntersectionSSPoint = Vector2.Transform(newIntersectionSSPoint, GetInvertedCameraTransform(0));
                    return new LineSegment(point1, newIntersectionSSPoint);
                }
            }

            return null;

        }

        /// <summary>
        /// Black overlay whose alpha rises from 0 to 1 as the camera's distance from the world
        /// origin goes from 70000 to 100000. Inserting moves the start to 42000. For example,
        /// distance 85000 gives alpha 0.5.
        /// </summary>
        internal void DrawEdgeDarkness(SpriteBatch spriteBatch, bool inserting)
        {
            float blackoutInDistanceMin = 70000;

            if (inserting)
            {
                blackoutInDistanceMin = blackoutInDistanceMin * 0.6f;
            }

            float blackoutInDistancePeriod = 30000;

            float startFade = MathHelper.Clamp((this.ApparentPosition.Length() - blackoutInDistanceMin) / blackoutInDistancePeriod, 0.0f, 1.0f);
            if (startFade > 0)
            {
                spriteBatch.Draw(mBlackTexture, new Rectangle(0, 0, Utility.ScreenW, Utility.ScreenH), new Color(Color.White, startFade));
            }
        }

        internal void DrawScopeAndBlackness(SpriteBatch spriteBatch)
        {
            float blackoutInDistanceMin = 40000;
            float blackoutInDistancePeriod = 30000;

            // The same fade, driven by pan distance from 40000 to 70000.
            float startFade = MathHelper.Clamp((this.PanLength - blackoutInDistanceMin) / blackoutInDistancePeriod, 0.0f, 1.0f);
            if (startFade > 0)
            {
                spriteBatch.Draw(mBlackTexture, new Rectangle(0, 0, Utility.ScreenW, Utility.ScreenH), new Color(Color.White, startFade));
            }

            if (IsScoped)
            {
                // Textures are centered at (400,400) and counter-rotated, so the scope stays
                // aligned to north on screen. The zoom ring turns further by the negative current
                // zoom as zoom eases.
                float rotation = -this.ApparentAngle + this.NorthAngle;
                Color scopeColor = new Color(255, 255, 255, 255);
                spriteBatch.Draw(mScopeCircleTexture, Utility.ScreenCenter, null, scopeColor, rotation, new Vector2(400, 400), 1.0f, SpriteEffects.None, (float)(0.0));

                float zoomRotation = this.InstantaneousZoom * -1;

                spriteBatch.Draw(mScopeCircleZoomTexture, Utility.ScreenCenter, null, scopeColor, rotation + zoomRotation, new Vector2(400, 400), 1.0f, SpriteEffects.None, (float)(0.0));

                // The magnification label comes from the target zoom, so it shows the level being
                // eased toward.
                float scopeLevel = Utility.ReRange(this.Zoom, 1.3f, 5.5f, 10.0f, 1.0f);


                spriteBatch.DrawString(Utility.ColinsFont, "x", Utility.ScreenCenter + new Vector2(397, -2), new Color(209, 245, 249, 200));


                spriteBatch.DrawString(Utility.LoadFont("MoireBig"), Utility.ToSimpleFraction(scopeLevel), Utility.ScreenCenter + new Vector2(409, -20), new Color(255, 255, 255, 200));
            }

            float inTime = (float)mScopeInTime.TotalSeconds;

            Rectangle desiredDisplayOutputSizeCropped = new Rectangle(0, 0, Utility.ScreenW, Utility.ScreenH);

            // Hermite(1,0,0,0,s) = 2s³−3s²+1 falls smoothly from 1 to 0. The overlay is fully
            // black at the toggle or fade-in and clear about 0.77 s later. For example, 0.385 s
            // after, s = 0.5 and alpha is 127.
            float amount = MathHelper.Clamp(((float)Utility.TempGameTime.TotalGameTime.TotalSeconds - inTime) * 1.3f, 0.0f, 1.0f);
            byte b = (byte)(255.0f * MathHelper.Hermite(1, 0, 0, 0, amount));

            spriteBatch.Draw(mBlackTexture, desiredDisplayOutputSizeCropped, new Color((byte)255, (byte)255, (byte)255, b));
        }

        internal float TunnelVisionOpacity
        {
            get
            {
                return mTunnelVisionOpacity;
            }
            set
            {
                mTunnelVisionOpacity = value;
            }
        }

        /// <summary>
        /// Drawn once, and a second time when scoped, which stacks the darkness.
        /// </summary>
        internal void DrawTunnelVision(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(mScreenDarknessTexture, new Rectangle(0, 0, Utility.ScreenW, Utility.ScreenH), new Color(1.0f, 1.0f, 1.0f, TunnelVisionOpacity));
            if (IsScoped)
            {
                spriteBatch.Draw(mScreenDarknessTexture, new Rectangle(0, 0, Utility.ScreenW, Utility.ScreenH), new Color(1.0f, 1.0f, 1.0f, TunnelVisionOpacity));
            }
        }

        internal void ToggleScope(GameTime gameTime)
        {
            // Goes through the setter, so turning the scope off clears the pan. It also restarts
            // the fade from black. A free camera is stopped so it does not drift under the scope.
            IsScoped = !IsScoped;
            mScopeInTime = gameTime.TotalGameTime;
            if (mTarget == null)
            {
                this.Physics.AngularVelocity = 0.0f;
                this.Physics.Velocity = Vector2.Zero;
            }
        }

        internal void TriggerFadeIn()
        {
            mFadeInTriggered = true;
        }
        /// <summary>
        /// Acts only if the dying component is the current target. The camera inherits its motion,
        /// shakes, records the time and owner's team (the owner player must be set), and drops the
        /// target so Update runs the death camera. Speed is capped at 1200, and spin is cut to 5%
        /// then clamped to [-0.3, 0.3].
        /// </summary>
        internal void ThrowCameraFromDyingComponent(Component thrower)
        {
            if (mTarget == thrower)
            {
                this.Physics.AngularVelocity = thrower.AbsoluteAngularVelocity;
                this.Physics.Velocity = thrower.AbsoluteVelocity;
                Shake(6.0f);
                mTargetDiedTime = Utility.TempGameTime.TotalGameTime;
                mTargetDiedTeam = mTarget.OwnerPlayer.Team;
                mTargetDied = true;
                mTarget = null;
                this.Physics.Velocity = Utility.CapLength(this.Physics.Velocity, 1200.0f);
                this.Physics.AngularVelocity *= 0.05f;
                this.Physics.AngularVelocity = MathHelper.Clamp(this.Physics.AngularVelocity, -0.3f, Camera.CameraModeChangeTweenDurationInSeconds);

                // When position matching was off, the main body is moved to the apparent view
                // first. The MatchPosition setter then zeroes velocity, so only the spin carries
                // over.
                if (!mMatchPosition)
                {
                    this.Physics.Position = this.ApparentPosition;
                    this.MatchPosition = true;
                }
            }
        }

        /// <summary>
        /// Returns the camera to the origin facing north, clears pan and motion, and cancels any
        /// tween and the death camera. Zoom and target are left as they were.
        /// </summary>
        internal void ResetCam()
        {
            this.Physics.Position = Vector2.Zero;
            this.Physics.Velocity = Vector2.Zero;
            this.Physics.Angle = NorthAngle;
            this.Physics.AngularVelocity = 0.0f;
            this.PanReset();
            this.MatchPosition = true;
            mTargetDied = false;
            mTweenProgress = 1;
            mTweening = false;
        }

        #endregion
    }
}

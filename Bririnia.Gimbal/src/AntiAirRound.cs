/*
 * Simulates an anti-air round that closes on a target vehicle over ClosingDuration, travelling in
 * a straight line in world space from StartingPosition to TerminalPosition while its depth falls
 * to zero. Update turns the time since its first call into a Progress fraction, places and
 * stretches the sprite from it, and once Progress reaches 1 marks the round dead, plays the hit
 * sound and, unless IsDummy is set, adds an Explosion and the effects in DoExplosionEffects. While
 * the target lives, each Update also pulls TerminalPosition toward a predicted target position, so
 * the path bends mid-flight. Draw only reads state cached by Update, so Update must run first.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Bririnia.Gimbal
{
    public sealed class AntiAirRound : IGameObject
    {
        /// <summary>
        /// Cap on how far TerminalPosition may move toward the predicted target per second of game
        /// time; at 60 updates a second that is about 6.7 units per update.
        /// </summary>
        public const float HomingMovementPerSecond = 400.0f;

        private World mWorld;
        private bool mAlive = true;
        /// <summary>
        /// Game time of the first Update, not of construction; Progress is measured from here.
        /// </summary>
        private TimeSpan mFiredTime;
        private bool mFirstUpdate = true;
        /// <summary>
        /// Screen-space position from the camera transform at the current depth; Draw reads it.
        /// </summary>
        private Vector2 mApparentPosition;
        private Texture2D mRoundTexture;
        private Texture2D mRoundTopTexture;
        private Vector2 mScale;
        private float mSize;
        /// <summary>
        /// Starting depth, lerped down to 0 as Progress goes from 0 to 1.
        /// </summary>
        private float mDepth;
        /// <summary>
        /// Vertical stretch of the round texture, taken from how far the round moved on screen
        /// since the last layout.
        /// </summary>
        private float mLengthFactor;
        private float mAngle;
        private Vector2 mTopOffset;
        /// <summary>
        /// Previous world position and depth, kept so the movement between updates can be measured
        /// under the current camera transform.
        /// </summary>
        private Vector2 mOldSimplePosition;
        private float mOldDepth;

        /// <summary>
        /// Only textures are loaded here; timing starts on the first Update.
        /// </summary>
        public AntiAirRound(World world, Team team, Vehicle target, TimeSpan closingDuration,
            Vector2 startPos, Vector2 terminalPosition, float depth)
        {
            mWorld = world;
            this.Team = team;
            this.Target = target;
            this.ClosingDuration = closingDuration;
            this.StartingPosition = startPos;
            this.TerminalPosition = terminalPosition;
            mDepth = depth;

            mRoundTexture = Utility.LoadTexture("antiairround");
            mRoundTopTexture = Utility.LoadTexture("antiairround_top");
        }

        public Team Team
        {
            get;
            private set;
        }

        /// <summary>
        /// When true the round still flies, times out and plays its hit sound, but adds no
        /// Explosion and no effects.
        /// </summary>
        public bool IsDummy
        {
            get;
            set;
        }

        public TimeSpan ClosingDuration
        {
            get;
            private set;
        }

        public Vector2 StartingPosition
        {
            get;
            private set;
        }

        public Vector2 TerminalPosition
        {
            get;
            private set;
        }

        public Vehicle Target
        {
            get;
            set;
        }

        /// <summary>
        /// Fraction of ClosingDuration elapsed since the first Update; it is not clamped, so on the
        /// final update it can be above 1.
        /// </summary>
        public float Progress
        {
            get;
            private set;
        }

        public void Update(GameTime gameTime)
        {
            // The first call fixes the firing time, so Progress is 0 on that update however long
            // the round existed before it.
            if (mFirstUpdate)
            {
                mFirstUpdate = false;
                mFiredTime = gameTime.TotalGameTime;
            }

            // With a ClosingDuration of 2 s and 0.5 s elapsed this gives 0.25.
            Progress = (float)((gameTime.TotalGameTime.TotalSeconds - mFiredTime.TotalSeconds) / ClosingDuration.TotalSeconds);

            // The round dies on the update where Progress reaches 1, but the rest of Update still
            // runs for that update.
            if (Progress >= 1.0f)
            {
                mAlive = false;

                GimbalGameManager.SoundManager.Play3D("shell_hit", mWorld.Camera.Sound3DListener,
                    mWorld.Camera.GetAdjustedSoundPosition(this.TerminalPosition));

                if (!IsDummy)
                {
                    mWorld.Explosions.Add(
                        new Explosion(mWorld, mWorld.AntiAirPlayer, null, this.TerminalPosition,
                            200.0f, 200.0f, 1.0f, false));

                    DoExplosionEffects();
                }
            }

            var simplePos = Utility.Lerp(this.StartingPosition, this.TerminalPosition, Progress);
            // Depth falls linearly to 0 at arrival: a starting depth of 100 at Progress 0.25 gives
            // 75.
            var depth = MathHelper.Lerp(mDepth, 0.0f, Progress);

            // The old position goes through the current camera transform, so a camera pan shifts
            // the old and new points alike.
            var oldAppPos = Vector2.Transform(mOldSimplePosition, mWorld.Camera.GetCameraTransform(mOldDepth));

            if (mRoundTexture != null)
            {
                mApparentPosition = Vector2.Transform(simplePos, mWorld.Camera.GetCameraTransform(depth));
                var diff = mApparentPosition - oldAppPos;
                // Screen distance moved, times 1.2 and clamped to 0.3..3: moving 2 pixels gives
                // 2.4, moving 0.1 gives 0.12, which becomes 0.3.
                mLengthFactor = diff.Length() * 1.2f;
                mLengthFactor = MathHelper.Clamp(mLengthFactor, 0.3f, 3.0f);
                mAngle = Utility.GetAngle(diff);

                // Half the camera's scale at this depth, never below 0.04; the stretch is applied
                // only to the Y axis.
                mSize = mWorld.Camera.GetScaleAdjustment(depth) * 0.5f;
                mSize = MathHelper.Clamp(mSize, 0.04f, float.MaxValue);
                mScale = new Vector2(1.0f, mLengthFactor) * mSize;

                // The cap sprite sits 40% of the stretched texture height from the centre, rotated
                // by the same travel angle as the body.
                mTopOffset = Utility.Rotate(new Vector2(0, -mRoundTexture.Height * 0.4f * mScale.Y), mAngle);

                // Stored only when the texture exists, so the old position tracks the last update
                // that was laid out.
                mOldSimplePosition = simplePos;
                mOldDepth = depth;
            }

            // update targeting
            if (Target != null && Target.Alive)
            {
                // Predicts the target core with constant-acceleration kinematics over 3 s times (1
                // - Progress), not ClosingDuration; at Progress 0.5 that is 1.5 s, so velocity
                // times 1.5 plus half the acceleration times 2.25 is added.
                var predTarget = Target.CoreComponent.AbsolutePosition;

                var theirTimeLeft = 3.0f * (1.0f - Progress);
                predTarget += Target.CoreComponent.Physics.Velocity * theirTimeLeft;
                predTarget += Target.CoreComponent.Physics.Acceleration * 0.5f * theirTimeLeft * theirTimeLeft;

                var dirToTarget = predTarget - this.TerminalPosition;
                // The correction is capped at elapsed seconds times HomingMovementPerSecond, so
                // TerminalPosition slides toward the prediction instead of jumping to it.
                dirToTarget = Utility.CapLength(dirToTarget, (float)gameTime.ElapsedGameTime.TotalSeconds * HomingMovementPerSecond);
                this.TerminalPosition += dirToTarget;
            }
        }

        /// <summary>
        /// The camera shake always happens; the fireball, shockwave, sparks, flare and flash are
        /// made only when TerminalPosition is inside the view frustum widened by 1000.
        /// </summary>
        private void DoExplosionEffects()
        {
            mWorld.Camera.ExplosiveShake(this.TerminalPosition, 800.0f, 2.0f);

            if (mWorld.Camera.GetIsInViewFrustum(this.TerminalPosition, 1000.0f))
            {
                // Shared size multiplier: with 2 the shockwave grows from scale 0.6 to 3 while its
                // alpha falls from 130 to 0.
                var scale = 2.0f;

                mWorld.MakeSmallFireBall(this.TerminalPosition, 1.0f);

                var startProps = new SpriteProperties();
                startProps.Color = new Color((byte)255, (byte)255, (byte)255, (byte)130);
                startProps.Scale = new Vector2(0.3f * scale, 0.3f * scale);

                var terminalProps = new SpriteProperties();
                terminalProps.Color = new Color((byte)255, (byte)255, (byte)255, (byte)0);
                terminalProps.Scale = new Vector2(1.5f * scale, 1.5f * scale);

                BaseDecal shockwave = new TransitionSprite(this.TerminalPosition, "shockwave", 0.3f + scale * 0.1f,
                    startProps, terminalProps);
                shockwave.IsGlowy = true;
                mWorld.IntroduceNewParticle(shockwave);

                // add some shrapnel
                if (GimbalGameManager.ClientOptions.ShowParticles)
                {
                    // Twelve yellow sparks, each started at a random point up to scale times 10,
                    // that is 20 units, from the centre and sent outward with a radial speed
                    // parameter of 1800.
                    for (int i = 0; i < 12; i++)
                    {
                        var sparkScale = Utility.Random.Next_f() * 2.0f + scale;
                        var spark = new Spark(
                            this.TerminalPosition, "particle", sparkScale,
                            new Color((byte)255, (byte)244, (byte)140, (byte)255),
                            new Color((byte)128, (byte)0, (byte)0, (byte)0));
                        spark.IsGlowy = true;
                        spark.BlurOn = true;

                        // make them come from all over the expanding area
                        var randRadius = Utility.Random.Next_f() * scale * 10.0f;
                        var randAngle = Utility.GetRandomAngle();
                        spark.Physics.Position += Vector2.Transform(new Vector2(randRadius, 0.0f), Matrix.CreateRotationZ(randAngle));
                        spark.Physics.Velocity = Utility.GetRandomRadialVelocity(scale * 900.0f);
                        spark.FudgeScaleWithZoomFactor = 0.2f;
                        spark.Scale = Utility.Random.Next_f(0.3f, 1);

                        mWorld.IntroduceNewParticle(spark);
                    }

                    // Five white sparks from the same area with a much lower radial speed
                    // parameter of 60.
                    for (int i = 0; i < 5; i++)
                    {
                        var sparkScale = Utility.Random.Next_f() * 4.0f;
                        var spark = new Spark(
                            this.TerminalPosition, "particle", sparkScale,
                            new Color((byte)255, (byte)255, (byte)255, (byte)255),
                            new Color((byte)128, (byte)0, (byte)0, (byte)0));
                        spark.IsGlowy = true;
                        spark.BlurOn = true;

                        // make them come from all over the expanding area
                        var randRadius = Utility.Random.Next_f() * scale * 10.0f;
                        var randAngle = Utility.GetRandomAngle();
                        spark.Physics.Position += Vector2.Transform(new Vector2(randRadius, 0.0f), Matrix.CreateRotationZ(randAngle));
                        spark.Physics.Velocity = Utility.GetRandomRadialVelocity(scale * 30.0f);
                        spark.Scale = Utility.Random.Next_f(0.2f, 0.9f);
                        spark.FudgeScaleWithZoomFactor = 0.3f;

                        mWorld.IntroduceNewParticle(spark);
                    }
                }

                // A flare that shrinks from scale 6 to 2 while fading out from alpha 80, the
                // reverse of the growing shockwave.
                startProps = new SpriteProperties();
                startProps.Color = new Color((byte)255, (byte)255, (byte)200, (byte)80);
                startProps.Scale = new Vector2(1.0f, 1.0f) * 3.0f * scale;

                terminalProps = new SpriteProperties();
                terminalProps.Color = new Color((byte)255, (byte)255, (byte)200, (byte)0);
                terminalProps.Scale = new Vector2(1.0f, 1.0f) * 1.0f * scale;

                BaseDecal transSprite = new TransitionSprite(
                    this.TerminalPosition, "engine_flare", 0.3f,
                    startProps, terminalProps);
                transSprite.IsGlowy = true;
                mWorld.IntroduceNewParticle(transSprite);

                // put a bright flash of light in
                var flash = new Spark(
                    this.TerminalPosition, "flash", 0.04f,
                    new Color((byte)255, (byte)255, (byte)255, (byte)255),
                    new Color((byte)255, (byte)255, (byte)255, (byte)0));
                flash.IsGlowy = true;
                // The flash is drawn at 1.5 times 2, that is scale 3.
                flash.Scale = 1.5f * scale;
                mWorld.IntroduceNewParticle(flash);
            }
        }

        /// <summary>
        /// Draws only while alive, from the position, angle and scales cached by the last Update;
        /// the body is rotated and stretched along its travel, the cap is drawn unrotated at
        /// mTopOffset at 1.1 times mSize, and iteration and isGlowyDraw are not used.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, int iteration, bool isGlowyDraw)
        {
            if (mAlive)
            {
                spriteBatch.Draw(mRoundTexture, mApparentPosition,
                    null, new Color((byte)255, (byte)250, (byte)220), mAngle, Utility.TextureCenter(mRoundTexture), mScale,
                    SpriteEffects.None, 0.0f);

                spriteBatch.Draw(mRoundTopTexture, mApparentPosition + mTopOffset,
                    null, new Color((byte)255, (byte)250, (byte)220), 0.0f, Utility.TextureCenter(mRoundTopTexture),
                    mSize * 1.1f,
                    SpriteEffects.None, 0.0f);
            }
        }

        public int TextureHash
        {
            // Every instance reports the same constant hash.
            get { return 1; }
        }

        public bool Alive
        {
            get { return mAlive; }
        }
    }
}

/*
 * Models a timed laser beam that runs from its physics position along a direction for a set range.
 * Each Update moves it through a lifetime and then a fade phase, and the fade shrinks an amplitude
 * factor that scales its damage, line width, alpha and particle counts until the beam marks itself
 * dead. RecalculateVisibleSegment clips the beam to the camera view and caches the result. Update,
 * Draw and IsInViewFrustum all read that cache, so it has to run before them for the frame's view
 * to be current. Hits arrive through DoDamage, DoImpact and BreakEffectString, which drive two
 * step spawners that lay slag decals and spark showers at the impact point.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal
{
    public class BaseLaserBeam : IGameObject
    {
        protected World mWorld;
        protected bool mAlive;
        protected Vector2 mDirection;
        protected float mBeamRange;
        /// <summary>
        /// When true the beam ends at a hit point: Draw adds an end glow and BeamLength measures
        /// the real start-to-end distance. When false the beam trails off into fading segments.
        /// </summary>
        protected bool mBeamTerminates;
        protected Vector2 mBeamEndPoint;
        protected StepSpawner mHitEffectsSpawner;
        protected StepSpawner mSlagSpawner;
        /// <summary>
        /// Stored and exposed for callers only; nothing in this class reads it.
        /// </summary>
        protected Component mLastHitComponent;
        protected float mStandardDamagePerSecond;
        /// <summary>
        /// Seconds at full strength before fading starts; the fade phase then adds mFadeDuration on
        /// top.
        /// </summary>
        protected float mLifeTime;
        protected float mRange;
        protected bool mFading;
        protected float mFadeTimeMarker;
        /// <summary>
        /// Game time of the first Update. Zero doubles as "not yet started", so a first Update at
        /// total time zero leaves it unset until the next frame.
        /// </summary>
        protected float mTimeMarker;
        protected float mBeamWidthMultiplier = 1;
        protected float mBeamGlowSize = 1;
        /// <summary>
        /// Null whenever the beam has no part near the screen; IsInViewFrustum, Draw and the smoke
        /// in Update all depend on that null check.
        /// </summary>
        protected LineSegment mLineViewIntersectionCached;
        /// <summary>
        /// Unit beam direction times FadeOffLength, so its length is always FadeOffLength. Draw
        /// splits it into the trailing glow segments past the visible end.
        /// </summary>
        protected Vector2 mFadeOffSegmentCached;
        protected Color mBeamColor = Color.White;
        protected float mBeamAlpha = 1f;
        protected float mFadeDuration = 0.4f;
        /// <summary>
        /// One for a live beam and dropping toward zero during the fade. Damage, width, alpha and
        /// particle density are all multiplied by it.
        /// </summary>
        protected float mBeamAmplitudeMultiplier = 1f;

        public World World
        {
            get
            {
                return mWorld;
            }
        }

        private Player mOwner;
        private Component mMurderWeapon;
        private Physics mPhysics;
        protected Texture2D mGlowTexture;
        /// <summary>
        /// Static and shared by every beam, so changing it alters the trail length of all beams at
        /// once.
        /// </summary>
        public static float FadeOffLength = 800f;
        protected LINE mBeamLine;

        protected bool mAudioHasStruck;

        /// <summary>
        /// The beam starts alive with zero range and lifetime; the caller has to set mBeamRange and
        /// mLifeTime, or it fades on its first frames.
        /// </summary>
        public BaseLaserBeam(World containingWorld, Vector2 inPos, Vector2 inDir,
                                Player inOwner, Component inMurderWeapon)
        {
            mAlive = true;
            mWorld = containingWorld;
            mPhysics = new Physics();
            mDirection = inDir;
            mPhysics.Position = inPos;
            mOwner = inOwner;
            mMurderWeapon = inMurderWeapon;
            mGlowTexture = Utility.LoadTexture("engine_flare");
            Physics.ImageCenterOfMass = new Vector2(7, 7);
            mHitEffectsSpawner = new StepSpawner(20f, 20f);
            mSlagSpawner = new StepSpawner(1, 30);
        }

        /// <summary>
        /// Gives the unshortened end point, as if nothing was hit, from the start position and
        /// range.
        /// </summary>
        protected void ComputeInitialEndpoint()
        {
            mBeamEndPoint = Physics.Position + mDirection * mBeamRange;
        }

        /// <summary>
        /// Returns the fraction of total life used, counting the fade. With a lifetime of 1.6 s and
        /// a fade of 0.4 s, one second after the first Update gives 1 / 2 = 0.5. The value keeps
        /// rising past 1. Before any Update the marker is zero, so the result is measured from the
        /// start of the game.
        /// </summary>
        public float GetProgress(GameTime gameTime)
        {
            float duration = mLifeTime + mFadeDuration;
            float elapsedTime = (float)gameTime.TotalGameTime.TotalSeconds - mTimeMarker;
            return elapsedTime / duration;
        }

        public virtual void Update(GameTime gameTime)
        {
            float currentTime = (float)gameTime.TotalGameTime.TotalSeconds;

            if (mTimeMarker == 0)
            {
                mTimeMarker = currentTime;
            }

            // The !mFading guard latches the fade start time once, so the fade is not restarted on
            // every later frame.
            if (currentTime - mTimeMarker > mLifeTime && !mFading)
            {
                mFading = true;
                mFadeTimeMarker = currentTime;
            }

            // This needs mFading because mFadeTimeMarker stays zero until the fade begins. Without
            // the check a beam would die as soon as game time passed mFadeDuration.
            if (currentTime - mFadeTimeMarker > mFadeDuration && mFading)
            {
                Alive = false;
            }

            if (mFading)
            {
                // Linear progress is inverted and clamped to 0..1. Hermite with values 0 to 1 and
                // zero tangents gives the smoothstep curve 3t² − 2t³. A quarter of the way into
                // the fade t = 0.75, so the amplitude is 0.84.
                mBeamAmplitudeMultiplier = 1 - (currentTime - mFadeTimeMarker) / mFadeDuration;
                mBeamAmplitudeMultiplier = MathHelper.Clamp(mBeamAmplitudeMultiplier, 0f, 1f);
                mBeamAmplitudeMultiplier = MathHelper.Hermite(0, 0, 1, 0, mBeamAmplitudeMultiplier);
            }

            // Smoke only appears while fading and on screen, because the visible segment cache is
            // null otherwise.
            if (GimbalGameManager.ClientOptions.ShowParticles && mFading && IsInViewFrustum)
            {
                const int smokeDensity = 4;

                float scaleFudge = 1f;
                scaleFudge = World.Camera.ZoomScaleFudge(0.5f);

                float lineLength = mLineViewIntersectionCached.Length;
                Vector2 lineDirection = mLineViewIntersectionCached.Direction;


                // The smoke count scales with visible length, amplitude and frame time. An
                // 800-unit segment at amplitude 0.5 and 1/60 s gives 800 / 4 × 0.5 / 60 ≈ 1.67,
                // which is one smoke at a zoom fudge of 1.
                float smokeRate = lineLength / (float)smokeDensity;

                smokeRate *= mBeamAmplitudeMultiplier;

                smokeRate *= (float)gameTime.ElapsedGameTime.TotalSeconds;

                int numSmokes = (int)(smokeRate / scaleFudge);

                // Fractional rates below one still emit now and then: a rate of 0.3 gives a 30%
                // chance of a single smoke this frame.
                if (smokeRate < 1 && Utility.Random.Next_f() < smokeRate)
                {
                    numSmokes = 1;
                }

                for (int i = 0; i < numSmokes; i++)
                {
                    Vector2 smokePos = mLineViewIntersectionCached.StartPoint +
                                        lineDirection * Utility.Random.Next_f(0, lineLength);

                    // Each smoke point is checked again because the clipped segment is inflated
                    // past the view edge.
                    if (World.Camera.GetIsInViewFrustum(smokePos, 1000f))
                    {
                        Color smokeColor = Utility.MultiplyColorBrightness(BeamColor, 0.5f);

                        Spark smoke = new Spark(smokePos, "particle", Utility.Random.Next_f(0.4f, 2f), smokeColor, new Color(128, 000, 000, 000));
                        smoke.IsGlowy = true;
                        smoke.BlurOn = true;
                        smoke.WanderOn = true;
                        smoke.WanderBoost = 0.2f;

                        float driftSpeed = Utility.Random.Next_f(0, 5f);
                        float driftAngle = Utility.GetRandomAngle();

                        smoke.Physics.Velocity =
                            Vector2.Transform(new Vector2(driftSpeed, 0), Matrix.CreateRotationZ(driftAngle));

                        smoke.FudgeScaleWithZoomFactor = 0.3f;
                        smoke.Scale = Utility.Random.Next_f(0.1f, 0.5f) * MathHelper.Clamp(World.Camera.ZoomScaleFudge(0.2f), 1f, 1.5f);

                        World.IntroduceNewParticle(smoke);
                    }
                }
            }

            // This resets the end point to the full range every frame and overwrites any shortened
            // end point set through BeamEndPoint. A hit point has to be written after Update to
            // take effect in Draw.
            mBeamEndPoint = Physics.Position + mDirection * mBeamRange;
        }

        /// <summary>
        /// Clips the current start-to-end line against the camera view with a 300-unit margin. The
        /// result is null when the beam is off screen, and that null makes Draw skip the beam.
        /// </summary>
        public void RecalculateVisibleSegment()
        {
            mLineViewIntersectionCached = World.Camera.GetLineSegmentViewIntersection(
                BeamStartPoint, BeamEndPoint, 300f
                );
            // view frustum inflation


            mFadeOffSegmentCached = BeamEndPoint - BeamStartPoint;
            mFadeOffSegmentCached = Utility.SafeNormalize(mFadeOffSegmentCached);
            mFadeOffSegmentCached *= FadeOffLength;
        }

        /// <summary>
        /// Applies per-frame damage as rate × amplitude × the target's ablation factor × frame
        /// seconds. At 100 per second, amplitude 1, ablation 0.5 and 1/60 s this gives about 0.83.
        /// Fading beams deal less, and the hit is credited at the current end point.
        /// </summary>
        public void DoDamage(Component target, GameTime gameTime)
        {
            target.TryDoDamage(mStandardDamagePerSecond * mBeamAmplitudeMultiplier * target.StaticData.AblationFactor * (float)gameTime.ElapsedGameTime.TotalSeconds,
                Owner, BeamEndPoint, MurderWeapon, false);
        }

        public Component LastHitComponent
        {
            get
            {
                return mLastHitComponent;
            }
            set
            {
                mLastHitComponent = value;
            }
        }

        /// <summary>
        /// Breaks the chain of both spawners so the next impact does not link back to the previous
        /// point, for example when the beam leaves a surface.
        /// </summary>
        public void BreakEffectString(GameTime gameTime)
        {
            mSlagSpawner.BreakChain(gameTime);
            mHitEffectsSpawner.BreakChain(gameTime);
        }

        public virtual void DoImpact(Component affectedComponent, Vector2 impactPosition,
                                        Vector2 normal, GameTime gameTime)
        {
            // The hit sound plays once per beam, not once per frame of contact.
            if (!mAudioHasStruck)
            {
                GimbalGameManager.SoundManager.Play3D("laser_hit", World.Camera.Sound3DListener, World.Camera.GetAdjustedSoundPosition(impactPosition));
                mAudioHasStruck = true;
            }

            mSlagSpawner.Update(gameTime, impactPosition);

            if (GimbalGameManager.ClientOptions.ShowParticles && mSlagSpawner.DrawList.Count > 0)
            {
                // The middle spawned point stands in for the whole batch. If it no longer lies on
                // the hit component, no slag is laid and the chains are broken instead.
                Vector2 checkPos = mSlagSpawner.DrawList[mSlagSpawner.DrawList.Count / 2];
                Component overlap;
                if (affectedComponent.CheckSpotForHit(checkPos, out overlap))
                {
                    foreach (Vector2 v in mSlagSpawner.DrawList)
                    {
                        // During the fade each point survives with probability equal to the
                        // amplitude, thinning the slag as the beam dies.
                        if (!mFading || Utility.Random.Next_f() < mBeamAmplitudeMultiplier)
                        {
                            if (affectedComponent != null)
                            {
                                // The world point is moved into the component's local frame by
                                // subtracting its absolute position and undoing its absolute
                                // rotation, so the decal stays attached as the part moves and
                                // turns.
                                Vector2 transformedPos = Vector2.Transform(v - affectedComponent.AbsolutePosition, Matrix.CreateRotationZ(-affectedComponent.AbsoluteAngle));

                                Vector2 towardCenterOfObject = -transformedPos;
                                towardCenterOfObject = Utility.SafeNormalize(towardCenterOfObject);
                                // The decal is pushed 2 units toward the component origin, which
                                // keeps it inside the hull edge rather than on it.
                                towardCenterOfObject *= 2;

                                transformedPos += towardCenterOfObject;

                                // About 70% of surviving points become slag, and 10% of those also
                                // start a two-second vapor emitter, so roughly 7% of points
                                // overall.
                                if (Utility.Random.Next_f() < 0.7f)
                                {
                                    Spark slag = new Spark(transformedPos, "slag", 2, new Color(Color.White, mBeamAmplitudeMultiplier), new Color(255, 180, 000, 000));
                                    slag.Physics.Angle = Utility.GetRandomAngle();
                                    slag.Scale = 0.5f * mBeamGlowSize;
                                    slag.WanderOn = false;
                                    affectedComponent.AddGlowyShortLivedDecalToThis(slag);

                                    if (Utility.Random.Next_f() < 0.1f)
                                    {
                                        float vaporScale = Utility.Random.Next_f() * 0.3f + 0.1f;

                                        VaporEmitter vaporEmitter = new VaporEmitter(vaporScale * 1.3f, 3, transformedPos.X, transformedPos.Y);
                                        vaporEmitter.Vapate(new TimeSpan(0, 0, 2), true);
                                        affectedComponent.AddShortLivedDecalToThis(vaporEmitter);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    BreakEffectString(gameTime);
                }
            }

            mHitEffectsSpawner.Update(gameTime, impactPosition);

            // Impact sparks are skipped when the hit point is farther than the 1000-unit margin
            // outside the view.
            if (GimbalGameManager.ClientOptions.ShowParticles && World.Camera.GetIsInViewFrustum(impactPosition, 1000f))
            {
                foreach (Vector2 v in mHitEffectsSpawner.DrawList)
                {
                    if (!mFading || Utility.Chance(mBeamAmplitudeMultiplier))
                    {
                        float lifeTime = Utility.Random.Next_f(0.3f, 2f);

                        Spark dot = new Spark(v, "particle", lifeTime, new Color(255, 210, 071, 255), new Color(128, 000, 000, 000));
                        dot.BlurOn = true;
                        dot.IsGlowy = true;
                        // Sparks move at speed 150 within a π/2 arc around the surface normal's
                        // angle, so they spray off the surface rather than into it.
                        dot.Physics.Velocity = Utility.GetRandomRadialVelocityInArc(150, Utility.GetAngle(normal), (float)Math.PI / 2);
                        dot.FudgeScaleWithZoomFactor = 0.05f;
                        dot.Scale = Utility.Random.Next_f(0.3f, 1f);

                        World.IntroduceNewParticle(dot);

                        // About one in five sparks also adds a larger burst sprite that shrinks
                        // from 0.7 to 0.3 scale and fades to clear over 2 to 2.8 seconds.
                        if (Utility.Chance(0.2f))
                        {
                            float fadeOutLifeTime = Utility.Random.Next_f() * 0.8f + 2;
                            SpriteProperties inSpriteProperties = new SpriteProperties();
                            inSpriteProperties.Color = new Color(255, 240, 210, 255);
                            inSpriteProperties.Scale = new Vector2(0.7f, 0.7f);

                            SpriteProperties outSpriteProperties = new SpriteProperties();
                            outSpriteProperties.Color = new Color(255, 240, 210, 000);
                            outSpriteProperties.Scale = new Vector2(0.3f, 0.3f);

                            TransitionSprite burst = new TransitionSprite(v, "particle", fadeOutLifeTime, inSpriteProperties, outSpriteProperties);
                            burst.IsGlowy = true;
                            burst.BlurOn = true;
                            burst.FudgeScaleWithZoomFactor = 0.3f;
                            burst.Physics.Velocity = Utility.GetRandomRadialVelocityInArc(100, Utility.GetAngle(normal), (float)Math.PI / 2);
                            burst.Scale = Utility.Random.Next_f(0.4f, 1.1f);

                            World.IntroduceNewParticle(burst);
                        }

                        AnimatedDecal splode = new AnimatedDecal(v, "splode5", 1, 064, 064, 5, 25, 1);
                        splode.IsGlowy = true;
                        splode.Physics.Angle = Utility.GetRandomAngle();
                        splode.Scale = Utility.Random.Next_f(0.3f, 0.6f);
                        World.IntroduceNewParticle(splode);
                    }
                }
            }
        }

        public bool IsInViewFrustum
        {
            get
            {
                return mLineViewIntersectionCached != null;
            }
        }

        public Color BeamColor
        {
            get
            {
                return mBeamColor;
            }
            set
            {
                mBeamColor = value;
            }
        }

        public float BeamAlpha
        {
            get
            {
                return mBeamAlpha;
            }
            set
            {
                mBeamAlpha = value;
            }
        }

        public bool CollisionCalculated
        {
            get;
            set;
        }

        /// <summary>
        /// Renders only after collision has been resolved for this beam and while part of it is on
        /// screen.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, int iteration = 0, bool isGlowyDraw = true)
        {
            if (mAlive && CollisionCalculated && IsInViewFrustum)
            {
                // While fading, the whole beam is skipped for this frame with probability 1 −
                // BeamAlpha, which makes it flicker.
                if (mFading && !Utility.Chance(mBeamAlpha))
                {
                    return;
                }

                Color color = new Color(mBeamColor, mBeamAlpha * mBeamAmplitudeMultiplier);

                color = Utility.MultiplyColorBrightness(color, 0.5f);

                mBeamLine.Draw(spriteBatch,
                                mLineViewIntersectionCached.StartPoint,
                                mLineViewIntersectionCached.EndPoint,
                                0.2f * mBeamWidthMultiplier * mBeamAmplitudeMultiplier * World.Camera.ZoomScaleFudge(0.5f),
                                color);

                // The glow color uses 0.7 × amplitude alpha. It also becomes the color for the
                // main segment's particles below, because the variable is reused.
                color = new Color(mBeamColor, mBeamAmplitudeMultiplier * 0.7f);

                // Two glow sprites sit at the start point: a wide one in the beam color and a
                // small white core.
                spriteBatch.Draw(mGlowTexture,
                                    Physics.Position,
                                    null,
                                    color,
                                    0,
                                    new Vector2(146, 146),
                                    mBeamGlowSize * 0.28f * World.Camera.ZoomScaleFudge(0.1f),
                                    SpriteEffects.None,
                                    0);


                spriteBatch.Draw(mGlowTexture,
                                    Physics.Position,
                                    null,
                                    new Color(Color.White, 0.7f * mBeamAmplitudeMultiplier),
                                    0,
                                    new Vector2(146, 146),
                                    mBeamGlowSize * 0.05f * World.Camera.ZoomScaleFudge(0.1f),
                                    SpriteEffects.None,
                                    0);


                if (BeamTerminates)
                {
                    spriteBatch.Draw(mGlowTexture,
                                        BeamEndPoint,
                                        null,
                                        color,
                                        0,
                                        new Vector2(146, 146),
                                        mBeamGlowSize * 0.3f * World.Camera.ZoomScaleFudge(0.1f),
                                        SpriteEffects.None,
                                        0);
                }

                DrawParticlesOnSegment(spriteBatch, mLineViewIntersectionCached.StartPoint,
                                        mLineViewIntersectionCached.EndPoint, color);

                // A beam that hits nothing trails off past the visible end over eight pieces of
                // FadeOffLength / 8, which is 100 units each at the default of 800.
                if (!BeamTerminates)
                {
                    const int numGlowySegments = 8;
                    Vector2 driftStep = mFadeOffSegmentCached / (float)numGlowySegments;

                    if (!BeamTerminates)
                    {
                        for (int i = 0; i < numGlowySegments; i++)
                        {
                            Vector2 alpha = mLineViewIntersectionCached.EndPoint + driftStep * i;
                            Vector2 omega = alpha + driftStep;

                            // Alpha falls linearly by segment: factor 1, 0.875, 0.75, down to
                            // 0.125 for the last piece.
                            color = new Color(mBeamColor, mBeamAlpha * mBeamAmplitudeMultiplier * (1 - (float)i / (float)numGlowySegments));

                            mBeamLine.Draw(spriteBatch, alpha, omega, 0.2f * mBeamWidthMultiplier * mBeamAmplitudeMultiplier * World.Camera.ZoomScaleFudge(0.4f), color);

                            DrawParticlesOnSegment(spriteBatch,
                                                    alpha,
                                                    omega,
                                                    color);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scatters glow sprites at random points along a − b, so they change every frame. The
        /// count is length / 10 × amplitude: a 250-unit segment at full strength gets 25. A 5-unit
        /// segment has a 50% chance of one sprite.
        /// </summary>
        private void DrawParticlesOnSegment(SpriteBatch spriteBatch, Vector2 a, Vector2 b, Color color)
        {
            const int particlesPerScreen = 10;

            Vector2 diff = b - a;
            float laserLength = diff.Length();

            Vector2 laserDir = diff;
            laserDir = Utility.SafeNormalize(laserDir);

            float expectedNumParticles = (laserLength / particlesPerScreen) * mBeamAmplitudeMultiplier;
            int numParts = (int)expectedNumParticles;

            if (expectedNumParticles < 1 && Utility.Random.Next_f() < expectedNumParticles)
            {
                numParts = 1;
            }

            for (int i = 0; i < numParts; i++)
            {
                Vector2 pos = a + laserDir * Utility.Random.Next_f(0, laserLength);

                spriteBatch.Draw(mGlowTexture,
                                    pos,
                                    null,
                                    color,
                                    0,
                                    new Vector2(146, 146),
                                    mBeamWidthMultiplier * Utility.Random.Next_f(0.02f, 0.05f) * World.Camera.ZoomScaleFudge(0.1f),
                                    SpriteEffects.None,
                                    0);
            }
        }

        public int TextureHash
        {
            get
            {
                return 0;
            }
        }

        public bool Alive
        {
            get
            {
                return mAlive;
            }
            set
            {
                mAlive = value;
            }
        }

        public bool Fading
        {
            get
            {
                return mFading;
            }
            set
            {
                mFading = value;
            }
        }

        public Physics Physics
        {
            get
            {
                return mPhysics;
            }
            set
            {
                mPhysics = value;
            }
        }

        public Vector2 BeamDirection
        {
            get
            {
                return mDirection;
            }
            set
            {
                mDirection = value;
            }
        }

        public float BeamAmplitudeMultiplier
        {
            get
            {
                return mBeamAmplitudeMultiplier;
            }
            set
            {
                mBeamAmplitudeMultiplier = value;
            }
        }

        public float BeamRange
        {
            get
            {
                return mBeamRange;
            }
            set
            {
                mBeamRange = value;
            }
        }

        /// <summary>
        /// A terminated beam reports the measured distance to its hit point. An open beam reports
        /// its full range, even where the drawn part is clipped.
        /// </summary>
        public float BeamLength
        {
            get
            {
                if (BeamTerminates)
                {
                    return (BeamStartPoint - BeamEndPoint).Length();
                }
                else
                {
                    return mBeamRange;
                }
            }
        }

        public bool BeamTerminates
        {
            get
            {
                return mBeamTerminates;
            }
            set
            {
                mBeamTerminates = value;
            }
        }

        public Vector2 BeamEndPoint
        {
            get
            {
                return mBeamEndPoint;
            }
            set
            {
                mBeamEndPoint = value;
            }
        }

        public Vector2 BeamStartPoint
        {
            get
            {
                return Physics.Position ;
            }
        }
        
        public Player Owner
        {
            get
            {
                return mOwner;
            }
        }
        
        public Component MurderWeapon
        {
            get
            {
                return mMurderWeapon;
            }
        }
    }
}

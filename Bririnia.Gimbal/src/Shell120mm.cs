/*
 * Defines a heavy shell projectile. The constructor sets its damage, mass, lifetime and texture,
 * adds muzzle velocity along the firing direction and registers a lens-flare decal with the world.
 * On a hit, DoImpact lets the base class act first, then adds a blast explosion and, on a struck
 * component, possible fire and smoke plus a scorch mark. When the hit is near the view, it also
 * adds debris, sparks, smoke, a shock wave and flashes. Update keeps a flight sound cue following
 * the shell's emitter, and StopSounds ends it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Bririnia.Gimbal
{
    public sealed class Shell120mm : BaseProjectile
    {
        /// <summary>
        /// This speed is added on top of whatever velocity the shell already has, so the launcher's
        /// motion carries into the shell's speed.
        /// </summary>
        public const float MuzzleVelocity = 3280.0f;
        public const float Mass = 20.0f;

        private Cue mCueFly;

        public Shell120mm(World containingWorld, Vector2 inPos, Vector2 inVel, Vector2 inDir, Player inOwner, Component inMurderWeapon)
            : base(containingWorld, inPos, inVel, inDir, inOwner, inMurderWeapon)
        {
            mStandardDamage = 36;

            mMuzzleVelocity = MuzzleVelocity;
            mMass = Mass;

            mBaseTexture = Utility.LoadTexture("shell120mm");
            mTextureHash = "shell120mm".GetHashCode();

            // The same GlobalRangeAdjustment factor is passed to MakeSmallFireBall on impact, so
            // the sprite and the fireball size scale together.
            Scale = GlobalRangeAdjustment;
            Physics.ImageCenterOfMass = new Vector2(40, 40);

            mAppearTime = 0.02f;
            // Lifetime is in the same units as mAppearTime and is handed to the base class, which
            // uses it along with the rest of the projectile state.
            mLifeTime = 2.7f;

            // The direction is normalised first so a non-unit direction cannot change the muzzle
            // speed. The result is added to Physics.Velocity rather than replacing it.
            inDir = Utility.SafeNormalize(inDir);
            Physics.Velocity += (inDir * mMuzzleVelocity);

            // The flare starts fully transparent, with mFlareAlpha kept separately. It is added to
            // the world here so it exists from the shell's first frame.
            mFlare = new LensFlareDecal(Vector2.Zero, "flash");
            mFlare.IsGlowy = true;
            mFlare.Color = new Color((byte)255, (byte)213, (byte)130);
            mFlare.Scale = 0.9f;
            mFlare.WanderOn = false;
            mFlare.Alpha = 0;
            mFlareAlpha = 0.13f;

            World.IntroduceNewParticle(mFlare);
        }

        public override void DoImpactSound()
        {
            GimbalGameManager.SoundManager.Play3D("bullet_hit_deep", World.Camera.Sound3DListener, World.Camera.GetAdjustedSoundPosition(Physics.Position));
            GimbalGameManager.SoundManager.Play3D("shell_hit", World.Camera.Sound3DListener, World.Camera.GetAdjustedSoundPosition(Physics.Position));
        }

        public override void DoImpact(Component affectedComponent, Vector2 worldImpactPosition, Vector2 targetImpactPosition, Vector2 normal)
        {
            // Base impact handling runs first. Everything after it only adds the explosion and
            // visual effects.
            base.DoImpact(affectedComponent, worldImpactPosition, targetImpactPosition, normal);

            const float outVector = 4.0f;
            // Moves the decal point 4 units toward the target's local origin, so the fire, smoke
            // and scorch sit slightly in from the hit point. For example, (10, 0) becomes (6, 0).
            Vector2 offsetVector = -targetImpactPosition;
            offsetVector = Utility.SafeNormalize(offsetVector);
            offsetVector *= outVector;

            targetImpactPosition += offsetVector;

            Vector2 impactExplosionVector = Vector2.Zero;
            // With a struck component, the blast centre moves 10 units away from its root
            // attachment's position, along the line through the hit point. With no component, the
            // blast stays exactly at the hit point.
            if (affectedComponent != null)
            {
                impactExplosionVector = Utility.SafeNormalize(worldImpactPosition - affectedComponent.RootParentAttachment.AbsolutePosition) * 10.0f;
            }

            // The blast figures 210 and 32 are both multiplied by mAblatedFactor.
            World.Explosions.SafeAdd(new Explosion(World, Owner, MurderWeapon, worldImpactPosition + impactExplosionVector, 210 * mAblatedFactor, 32 * mAblatedFactor, 1.0f, false));

            // A 70% chance of one second of fire and two seconds of smoke, both attached to the
            // struck component.
            if (affectedComponent != null && Utility.Random.Next_f() < 0.7f)
            {
                FireEmitter fire = new FireEmitter(new TimeSpan(0, 0, 1), 0.2f, targetImpactPosition.X, targetImpactPosition.Y, false);
                // affectedComponent is only used here and below when it is not null, as with
                // the blast offset above.
                affectedComponent.AddShortLivedDecalToThis(fire);

                VaporEmitter smoke = new VaporEmitter(1.0f, 3.0f, targetImpactPosition.X, targetImpactPosition.Y);
                smoke.Vapate(new TimeSpan(0, 0, 2));
                affectedComponent.AddShortLivedDecalToThis(smoke);
            }

            // The scorch spark is built on every hit but attached only when a component was
            // struck. Otherwise it is never added to the world.
            Spark burntGround = new Spark(targetImpactPosition, "burninghole", 9.0f, Color.White, new Color((byte)255, (byte)180, (byte)0, (byte)0));
            burntGround.Physics.Angle = Utility.GetRandomAngle();
            burntGround.Scale = 1.5f;
            burntGround.WanderOn = false;
            if (affectedComponent != null)
            {
                affectedComponent.AddGlowyShortLivedDecalToThis(burntGround);
            }

            // Debris and light effects are skipped when the hit is outside the view frustum plus a
            // 1000-unit margin. The explosion and attached decals above still happen.
            if (World.Camera.GetIsInViewFrustum(worldImpactPosition, 1000))
            {
                World.MakeSmallFireBall(worldImpactPosition, GlobalRangeAdjustment);

                int numChunks = Utility.Random.Next_i(1, 3);

                for (int index = 0; index < numChunks; ++index)
                {
                    FallingSprite chunk = World.GetChunk(worldImpactPosition);

                    // Chunk speed falls between 10 and 160 in a random direction.
                    float newSpeed = Utility.Random.Next_f() * 150.0f + 10.0f;
                    float newDirection = Utility.GetRandomAngle();

                    chunk.Scale = 3.0f;
                    chunk.Physics.Angle = newDirection;
                    // Uses the Mass constant as the spread: a random value in [0, 1) times 20,
                    // minus 10, gives a spin between -10 and 10.
                    chunk.Physics.AngularVelocity = Utility.Random.Next_f() * Mass - 10.0f;
                    chunk.Physics.Velocity = Vector2.Transform(new Vector2(newSpeed, 0), Matrix.CreateRotationZ(newDirection));

                    World.IntroduceNewParticle(chunk);
                }

                // Sparks and smoke appear only when the particle option is on. The shock wave and
                // flashes below do not depend on it.
                if (GimbalGameManager.ClientOptions.ShowParticles)
                {
                    for (int i = 0; i < 20; ++i)
                    {
                        float hueBasis = Utility.Random.Next_f(0.3f, 2);

                        Spark s = new Spark(worldImpactPosition, "particle", hueBasis, new Color((byte)255, (byte)210, (byte)71, (byte)255), new Color((byte)128, (byte)0, (byte)0, (byte)0));
                        s.BlurOn = true;

                        s.IsGlowy = true;

                        // Twenty fast sparks fan out around the impact normal, within
                        // ImpactNormalSpread of its angle.
                        s.Physics.Velocity = Utility.GetRandomRadialVelocityInArc(900, Utility.GetAngle(normal), ImpactNormalSpread);

                        s.FudgeScaleWithZoomFactor = 0.05f;
                        s.Scale = Utility.Random.Next_f(0.2f, 1);

                        World.IntroduceNewParticle(s);
                    }

                    for (int i = 0; i < 4; ++i)
                    {
                        float baseScale = Utility.Random.Next_f() * 0.8f + 2.0f;

                        SpriteProperties begin = new SpriteProperties();
                        begin.Color = new Color((byte)255, (byte)240, (byte)210, (byte)255);
                        begin.Scale = new Vector2(1.0f, 1.0f);

                        SpriteProperties end = new SpriteProperties();
                        end.Color = new Color((byte)255, (byte)240, (byte)210, (byte)0);
                        end.Scale = new Vector2(0.3f, 0.3f);

                        TransitionSprite smoke = new TransitionSprite(worldImpactPosition, "particle", baseScale, begin, end);
                        smoke.IsGlowy = true;
                        smoke.BlurOn = true;

                        // The smoke drifts slowly, at 100 against the sparks' 900, in the same arc
                        // around the normal.
                        smoke.Physics.Velocity = Utility.GetRandomRadialVelocityInArc(100, Utility.GetAngle(normal), ImpactNormalSpread);
                        smoke.FudgeScaleWithZoomFactor = 0.3f;
                        smoke.Scale = Utility.Random.Next_f(0.4f, 0.9f);

                        World.IntroduceNewParticle(smoke);
                    }

                    for (int i = 0; i < 5; ++i)
                    {
                        float hueBasis = Utility.Random.Next_f(0.8f, 2);

                        Spark s = new Spark(worldImpactPosition, "particle", hueBasis, new Color((byte)255, (byte)238, (byte)185, (byte)255), new Color((byte)230, (byte)97, (byte)0, (byte)0));
                        s.BlurOn = true;

                        s.IsGlowy = true;

                        s.Physics.Velocity = Utility.GetRandomRadialVelocity(60);
                        s.FudgeScaleWithZoomFactor = 0.1f;
                        s.Scale = Utility.Random.Next_f(0.3f, 1);
                        // These sparks add up to 30% of the shell's own velocity, so they carry on
                        // in the direction of flight.
                        s.Physics.Velocity += Utility.Random.Next_f(0.0f, 0.3f) * Physics.Velocity;

                        World.IntroduceNewParticle(s);
                    }
                }

                SpriteProperties begin1 = new SpriteProperties();
                begin1.Color = new Color((byte)255, (byte)255, (byte)255, 10);
                begin1.Scale = new Vector2(1.3f, 1.3f);

                SpriteProperties end1 = new SpriteProperties();
                end1.Color = new Color((byte)255, (byte)255, (byte)255, 0);
                end1.Scale = new Vector2(2, 2);

                BaseDecal shockWave = new TransitionSprite(worldImpactPosition, "shockwave", 0.4f, begin1, end1);
                shockWave.FudgeScaleWithZoomFactor = 0.05f;
                shockWave.IsGlowy = true;
                World.IntroduceNewParticle(shockWave);

                AnimatedDecal afterExp = new AnimatedDecal(worldImpactPosition, "splode5", 1.0f, 64, 64, 5, 25, 1);
                afterExp.IsGlowy = true;
                afterExp.Physics.Angle = Utility.GetRandomAngle();
                afterExp.Scale = (Utility.Random.Next_f()) * 0.7f + 1;
                afterExp.FudgeScaleWithZoomFactor = 0.05f;

                World.IntroduceNewParticle(afterExp);

                // mul scales all three flashes: the quick flash ends up at 1.28, the longer one at
                // 1.76, and the flare shrinks from 2.4 to 0.8.
                float mul = 0.8f;

                Spark flash = new Spark(worldImpactPosition, "flash", 0.08f, new Color((byte)255, (byte)255, (byte)255, (byte)255), new Color((byte)255, (byte)255, (byte)255, (byte)0));
                flash.IsGlowy = true;
                flash.Scale = 1.6f * mul;
                World.IntroduceNewParticle(flash);

                Spark flash2 = new Spark(worldImpactPosition, "flash", 1.5f, new Color((byte)255, (byte)255, (byte)255, (byte)30), new Color((byte)200, (byte)80, (byte)0, (byte)0));
                flash2.IsGlowy = true;
                flash2.Scale = 2.2f * mul;
                World.IntroduceNewParticle(flash2);

                SpriteProperties begin2 = new SpriteProperties();
                begin2.Color = new Color((byte)255, (byte)255, (byte)200, (byte)80);
                begin2.Scale = new Vector2(1, 1) * 3 * mul;

                SpriteProperties end2 = new SpriteProperties();
                end2.Color = new Color((byte)255, (byte)255, (byte)200, (byte)0);
                end2.Scale = new Vector2(1, 1) * 1 * mul;

                TransitionSprite flareIt = new TransitionSprite(worldImpactPosition, "engine_flare", 0.3f, begin2, end2);
                flareIt.IsGlowy = true;
                World.IntroduceNewParticle(flareIt);
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Without sound enabled no cue is created, so mCueFly can stay null for the shell's
            // whole life.
            if (GimbalGameManager.ClientOptions.SoundOn)
            {
                // A new flight cue starts when there is none or the previous one has stopped.
                // Otherwise only its 3D position is moved to the shell's current SoundEmitter.
                if (mCueFly == null || mCueFly.IsStopped)
                {
                    mCueFly = GimbalGameManager.SoundManager.Play3D("shell_fly", World.Camera.Sound3DListener, SoundEmitter);
                }
                else
                {
                    mCueFly.Apply3D(World.Camera.Sound3DListener, SoundEmitter);
                }
            }
        }

        public override void StopSounds()
        {
            GimbalGameManager.SoundManager.Stop(mCueFly);
        }
    }
}

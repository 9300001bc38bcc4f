/*
 * Defines a light proximity-fused burst round. On top of the base projectile's flight, each Update
 * checks the round's distance to every known enemy contact and enemy missile and bursts it in
 * mid-air when one is close enough. Contacts come from two sensor sets: the owner team's known
 * enemies and the owner's primary vehicle's known enemy missiles, each copied under its own lock.
 * DoImpact then raises a small explosion and, near the view, a few sparks, occasional smoke, a
 * shock wave, an animated burst and a brief flash.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal
{
    public sealed class SmallBurst : BaseProjectile
    {
        public const float MuzzleVelocity = 2880.0f;
        public const float Mass = 1.2f;

        public SmallBurst(World containingWorld, Vector2 inPos, Vector2 inVel, Vector2 inDir, Player inOwner, Component inMurderWeapon)
            : base(containingWorld, inPos, inVel, inDir, inOwner, inMurderWeapon)
        {
            // Damage is 8 against the 120 mm shell's 36.
            mStandardDamage = 8;

            mMuzzleVelocity = MuzzleVelocity;
            mMass = Mass;

            mBaseTexture = Utility.LoadTexture("Bullet41mmHE");
            mTextureHash = "Bullet41mmHE".GetHashCode();

            Scale = 1.0f;
            Physics.ImageCenterOfMass = new Vector2(16, 12);

            mAppearTime = 0.01f;
            mLifeTime = Mass;

            // The direction is normalised so only mMuzzleVelocity sets the added speed. It is
            // added to, not substituted for, the velocity the round already has.
            inDir = Utility.SafeNormalize(inDir);
            Physics.Velocity += (inDir * mMuzzleVelocity);

            // The flare is set up like the shell's, but with scale GlobalRangeAdjustment and a
            // dimmer mFlareAlpha of 0.07.
            mFlare = new LensFlareDecal(Vector2.Zero, "flash");
            mFlare.IsGlowy = true;
            mFlare.Color = new Color((byte)255, (byte)213, (byte)130);
            mFlare.Scale = GlobalRangeAdjustment;
            mFlare.WanderOn = false;
            mFlare.Alpha = 0;
            mFlareAlpha = 0.07f;

            World.IntroduceNewParticle(mFlare);
        }

        public override void Update(GameTime gameTime)
        {
            // The proximity check runs only for a live round that is not fading, so a round
            // already bursting does not trigger again.
            if (Alive && mFading == false)
            {
                // Each sensor set is copied into this list while its InstanceLock is held. The
                // loop below then reads the copy with no lock held.
                List<SensorReturn> returns = new List<SensorReturn>(1000);

                lock (Owner.Team.SensorData.InstanceLock)
                {
                    returns.AddRange(Owner.Team.SensorData.KnownEnemies);
                }

                lock (Owner.PrimaryVehicle.SensorData.InstanceLock)
                {
                    returns.AddRange(Owner.PrimaryVehicle.SensorData.KnownEnemyMissiles);
                }

                // A contact counts when it has a component within 90 units and
                // Physics.ClosingSpeed toward that component's position is under 50. The first
                // match triggers DoImpact and the loop stops, so at most one burst per Update.
                foreach (SensorReturn ret in returns)
                {
                    if (ret.TargetComponent != null)
                    {
                        float distance = (ret.TargetComponent.Physics.Position - Physics.Position).Length();

                        if (distance < 90)
                        {
                            if (Bririnia.Gimbal.Physics.ClosingSpeed(Physics, ret.TargetComponent.Physics.Position) < 50.0f)
                            {
                                // A proximity burst passes no component, a zero local point and
                                // UnitY as the normal, so DoImpact takes its all-direction
                                // particle paths.
                                DoImpact(null, Physics.Position, Vector2.Zero, Vector2.UnitY);
                                break;
                            }
                        }
                    }
                }
            }

            // base.Update runs after the proximity check, so a burst happens at the position from
            // the previous step.
            base.Update(gameTime);
        }

        public override void DoImpactSound()
        {
            GimbalGameManager.SoundManager.Play3D("smallburst", World.Camera.Sound3DListener, World.Camera.GetAdjustedSoundPosition(Physics.Position));
        }

        public override void DoImpact(Component affectedComponent, Vector2 worldImpactPosition, Vector2 targetImpactPosition, Vector2 normal)
        {
            base.DoImpact(affectedComponent, worldImpactPosition, targetImpactPosition, normal);

            // The blast moves 10 units outward from the struck object's root attachment only on a
            // direct hit. A proximity burst explodes at the round's own position.
            Vector2 impactExplosionVector = Vector2.Zero;
            if (affectedComponent != null)
            {
                impactExplosionVector = Utility.SafeNormalize(worldImpactPosition - affectedComponent.RootParentAttachment.AbsolutePosition) * 10.0f;
            }

            // The blast figures 40 and 6.4, both scaled by mAblatedFactor, are about a fifth of
            // the 120 mm shell's 210 and 32.
            World.Explosions.SafeAdd(new Explosion(World, Owner, MurderWeapon, worldImpactPosition + impactExplosionVector, 40 * mAblatedFactor, 6.4f * mAblatedFactor, 1.0f, false));

            if (World.Camera.GetIsInViewFrustum(worldImpactPosition, 1000))
            {
                if (GimbalGameManager.ClientOptions.ShowParticles)
                {
                    float hueBasis = Utility.Random.Next_f(0.3f, 2);

                    Spark s = new Spark(worldImpactPosition, "particle", hueBasis, new Color((byte)255, (byte)210, (byte)71, (byte)255), new Color((byte)128, (byte)0, (byte)0, (byte)0));
                    s.IsGlowy = true;
                    s.BlurOn = true;

                    // On a direct hit the spark fans out around the impact normal. On a proximity
                    // burst there is no surface, so it flies in any direction at the same speed.
                    if (affectedComponent != null)
                    {
                        s.Physics.Velocity = Utility.GetRandomRadialVelocityInArc(700, Utility.GetAngle(normal), ImpactNormalSpread);
                    }
                    else
                    {
                        s.Physics.Velocity = Utility.GetRandomRadialVelocity(700);
                    }

                    s.FudgeScaleWithZoomFactor = 0.05f;
                    s.Scale = Utility.Random.Next_f(0.4f, 0.9f);

                    World.IntroduceNewParticle(s, true);

                    // Smoke appears on only about one burst in ten. Unlike the shell's smoke, it
                    // is not glowy.
                    if (Utility.Chance(0.1f))
                    {
                        float baseScale = Utility.Random.Next_f() * 0.8f + 2.0f;

                        SpriteProperties begin = new SpriteProperties();
                        begin.Color = new Color((byte)255, (byte)240, (byte)210, (byte)255);
                        begin.Scale = new Vector2(0.7f, 0.7f);

                        SpriteProperties end = new SpriteProperties();
                        end.Color = new Color((byte)255, (byte)240, (byte)210, (byte)0);
                        end.Scale = new Vector2(0.3f, 0.3f);

                        TransitionSprite smoke = new TransitionSprite(worldImpactPosition, "particle", baseScale, begin, end);
                        smoke.IsGlowy = false;
                        smoke.BlurOn = true;

                        smoke.FudgeScaleWithZoomFactor = 0.3f;

                        if (affectedComponent != null)
                        {
                            smoke.Physics.Velocity = Utility.GetRandomRadialVelocityInArc(70, Utility.GetAngle(normal), ImpactNormalSpread);
                        }
                        else
                        {
                            smoke.Physics.Velocity = Utility.GetRandomRadialVelocity(70);
                        }

                        smoke.Scale = Utility.Random.Next_f(0.4f, 1);

                        World.IntroduceNewParticle(smoke, true);
                    }
                }

                SpriteProperties begin1 = new SpriteProperties();
                begin1.Color = new Color((byte)255, (byte)255, (byte)255, 10);
                begin1.Scale = new Vector2(0.4f, 0.4f);

                SpriteProperties end1 = new SpriteProperties();
                end1.Color = new Color((byte)255, (byte)255, (byte)255, 0);
                end1.Scale = new Vector2(0.8f, 0.8f);

                // The shock wave grows from 0.4 to 0.8 while fading. Its starting alpha of 10
                // matches the shell's, with smaller sizes.
                BaseDecal shockWave = new TransitionSprite(worldImpactPosition, "shockwave", 0.3f, begin1, end1);
                shockWave.FudgeScaleWithZoomFactor = 0.05f;
                shockWave.IsGlowy = true;
                World.IntroduceNewParticle(shockWave);

                AnimatedDecal afterExp = new AnimatedDecal(worldImpactPosition, "splode5", 1.0f, 64, 64, 5, 30, 1);
                afterExp.IsGlowy = true;
                afterExp.Physics.Angle = Utility.GetRandomAngle();
                // The animated burst is scaled between 0.7 and 1.4, smaller than the shell's range
                // of 1 to 1.7.
                afterExp.Scale = (Utility.Random.Next_f()) * 0.7f + 0.7f;

                World.IntroduceNewParticle(afterExp);
                
                // mul leaves the single flash at scale 0.6, and it lasts 0.02 against the shell's
                // 0.08.
                float mul = 0.4f;

                Spark flash = new Spark(worldImpactPosition, "flash", 0.02f, new Color((byte)255, (byte)255, (byte)255, (byte)255), new Color((byte)255, (byte)255, (byte)255, (byte)0));
                flash.IsGlowy = true;
                flash.Scale = 1.5f * mul;
                flash.FudgeScaleWithZoomFactor = 0.1f;
                World.IntroduceNewParticle(flash);
            }
        }
    }
}

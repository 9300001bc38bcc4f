/*
 * A projectile with a proximity fuse: it bursts on contact, or when a known enemy or enemy missile
 * is close and no longer closing fast. The constructor sets its speed, mass and timing and adds a
 * glowing flare to the world. Update scans sensor data each frame and calls DoImpact itself when
 * the fuse condition holds. DoImpact adds an explosion, sometimes sets the struck part on fire,
 * and spawns visual effects when the burst is near the camera view. Contact bursts and proximity
 * bursts share this path and differ only in whether affectedComponent is null.
 */
#region Using directives

using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

#endregion

namespace Bririnia.Gimbal
{
    public sealed class Airburst : BaseProjectile
    {
        public const float MuzzleVelocity = 3120.0f;
        public const float Mass = 2f;

        private object mTextureHashLock = new object();

        public Airburst(World containingWorld, Vector2 inPos, Vector2 inVel, Vector2 inDir,
            Player inOwner, Component inMurderWeapon)
            : base(containingWorld, inPos, inVel, inDir, inOwner, inMurderWeapon)
        {
            mStandardDamage = 8;
            mMuzzleVelocity = Airburst.MuzzleVelocity;
            mMass = Airburst.Mass;
            mBaseTexture = Utility.LoadTexture("airburst");
            mTextureHash = "airburst".GetHashCode();
            Scale = 1.0f;
            Physics.ImageCenterOfMass = new Vector2(16.0f, 12.0f);

            mAppearTime = 0.02f;
            mLifeTime = 1.2f;

            // The direction is normalized, so the added speed is 3120 however long inDir is. For
            // example, inDir (3, 4) becomes (0.6, 0.8) and adds (1872, 2496) to the velocity
            // Physics already holds.
            inDir = Utility.SafeNormalize(inDir);
            Physics.Velocity += inDir * mMuzzleVelocity;

            // The flare is a separate world particle. It starts fully transparent, with wandering
            // off, and is scaled by GlobalRangeAdjustment; mFlareAlpha holds 0.08 apart from the
            // flare's own Alpha.
            mFlare = new LensFlareDecal(Vector2.Zero, "flash");
            mFlare.IsGlowy = true;
            mFlare.Color = new Color(255, 213, 130);
            mFlare.Scale = GlobalRangeAdjustment;
            mFlare.WanderOn = false;
            mFlare.Alpha = 0.0f;
            mFlareAlpha = 0.08f;
            World.IntroduceNewParticle(mFlare);
        }

        public override void Update(GameTime gameTime)
        {
            // The fuse is checked only while the shell is alive and not fading; base.Update still
            // runs every frame.
            if (Alive && !mFading)
            {
                // Returns are copied under each source's own lock, so the scan below walks a local
                // snapshot without holding either lock. The capacity of 1000 is only a starting
                // size.
                List<SensorReturn> returns = new List<SensorReturn>(1000);

                lock (Owner.Team.SensorData.InstanceLock)
                {
                    returns.AddRange(Owner.Team.SensorData.KnownEnemies);
                }
                lock (Owner.PrimaryVehicle.SensorData.InstanceLock)
                {
                    returns.AddRange(Owner.PrimaryVehicle.SensorData.KnownEnemyMissiles);
                }
                foreach (SensorReturn ret in returns)
                {
                    if (ret.TargetComponent != null)
                    {
                        float dist = (ret.TargetComponent.Physics.Position -
                            Physics.Position).Length();

                        // The shell bursts when a target is within 120 units and closing at less
                        // than 50, which includes targets moving away. It detonates at its own
                        // position with no struck component, and break ends the scan after the
                        // first hit.
                        if (dist < 120 && Physics.ClosingSpeed(Physics, ret.TargetComponent.Physics.Position) < 50)
                        {
                            DoImpact(null, Physics.Position, Vector2.Zero, Vector2.UnitY);
                            break;
                        }
                    }
                }
            }
            base.Update(gameTime);
        }

        public override void DoImpactSound()
        {
            GimbalGameManager.SoundManager.Play3D("airburst", World.Camera.Sound3DListener, World.Camera.GetAdjustedSoundPosition(Physics.Position));
        }

        /// <summary>
        /// The base handling runs first. When affectedComponent is null there is no surface offset
        /// and no fire, and particles fly in all directions instead of along the normal.
        /// </summary>
        public override void DoImpact(Component affectedComponent, Vector2 worldImpactPosition, Vector2 targetImpactPosition, Vector2 normal)
        {
            base.DoImpact(affectedComponent, worldImpactPosition, targetImpactPosition, normal);

            Vector2 normalishPos = Vector2.Zero;
            
            if (affectedComponent != null)
            {
                // The explosion centre is moved 10 units outward from the struck part's root
                // attachment, along the line to the impact point. For example, an impact directly
                // to the right of that root is shifted by (+10, 0).
                normalishPos = Utility.SafeNormalize(worldImpactPosition - affectedComponent.RootParentAttachment.AbsolutePosition) * 10.0f;
            }
            // Both size values scale with mAblatedFactor: a factor of 1 gives 180 and 8, and 0.5
            // gives 90 and 4.
            World.Explosions.SafeAdd(new Explosion(World, Owner, MurderWeapon, worldImpactPosition + normalishPos,
                180.0f * mAblatedFactor, 8.0f * mAblatedFactor, 1.0f, false));

            if (affectedComponent != null)
            {
                // Fire for one second and vapor for two seconds are attached only on contact, and
                // only when the random draw is below 0.4.
                if (Utility.Random.Next_f() < 0.4f)
                {
                    FireEmitter f = new FireEmitter(new TimeSpan(0, 0, 1), 0.2f, targetImpactPosition.X, targetImpactPosition.Y, false);
                    affectedComponent.AddShortLivedDecalToThis(f);
                    VaporEmitter v = new VaporEmitter(3, 3, targetImpactPosition.X, targetImpactPosition.Y);
                    v.Vapate(new TimeSpan(0, 0, 2));
                    affectedComponent.AddShortLivedDecalToThis(v);
                }
            }
            
            // Effects are skipped when the impact lies outside the view widened by 1000 units; the
            // explosion and fire above are still created.
            if (World.Camera.GetIsInViewFrustum(worldImpactPosition, 1000.0f))
            {
                // Only the sparks and the glow depend on the particle option. The shockwave,
                // blast, flashes and glare are drawn whenever the burst is in view.
                if (GimbalGameManager.ClientOptions.ShowParticles)
                {
                    // Six sparks at speed 800 are spread within ImpactNormalSpread of the normal
                    // on contact, or in any direction for a proximity burst.
                    for (int i = 0; i < 6; i++)
                    {
                        float velBias = Utility.Random.Next_f(0.3f, 2.0f);
                        Spark s = new Spark(worldImpactPosition, "particle", velBias,
                            new Color(255, 210, 71, 255), new Color(128, 0, 0, 0));

                        s.IsGlowy = true;
                        s.BlurOn = true;
                        if (affectedComponent != null)
                        {
                            s.Physics.Velocity = Utility.GetRandomRadialVelocityInArc(800 * 1.0f, Utility.GetAngle(normal),
                                ImpactNormalSpread);
                        }
                        else
                        {
                            s.Physics.Velocity = Utility.GetRandomRadialVelocity(
                                800 * 1.0f);
                        }
                        s.FudgeScaleWithZoomFactor = 0.05f;
                        s.Scale = Utility.Random.Next_f(0.2f, 1.0f);
                        World.IntroduceNewParticle(s, true);
                    }

                    // This loop runs once and spawns one slow glow at speed 70, which fades out
                    // while shrinking from 0.7 to 0.3.
                    for (int i = 0; i < 1; i++)
                    {
                        float velBias = Utility.Random.Next_f() * 0.8f + 2.0f;
                        SpriteProperties start = new SpriteProperties();
                        start.Color = new Color(255, 240, 210, 255);
                        start.Scale = new Vector2(0.7f, 0.7f);
                        SpriteProperties end = new SpriteProperties();
                        end.Color = new Color(255, 240, 210, 0);
                        end.Scale = new Vector2(0.3f, 0.3f);
                        TransitionSprite p = new TransitionSprite(worldImpactPosition, "particle", velBias,
                            start, end);

                        p.IsGlowy = true;
                        p.BlurOn = true;
                        p.FudgeScaleWithZoomFactor = 0.3f;
                        if (affectedComponent != null)
                        {
                            p.Physics.Velocity = Utility.GetRandomRadialVelocityInArc(
                                70 * 1.0f, Utility.GetAngle(normal), ImpactNormalSpread);
                        }
                        else
                        {
                            p.Physics.Velocity = Utility.GetRandomRadialVelocity(
                                70 * 1.0f);
                        }
                        p.Scale = Utility.Random.Next_f(GlobalRangeAdjustment, 1.1f);

                        World.IntroduceNewParticle(p, true);
                    }
                }
                SpriteProperties shockStart = new SpriteProperties();
                shockStart.Color = new Color(255, 255, 255, 10);
                shockStart.Scale = new Vector2(GlobalRangeAdjustment, GlobalRangeAdjustment);
                SpriteProperties shockEnd = new SpriteProperties();
                shockEnd.Color = new Color(255, 255, 255, 0);
                shockEnd.Scale = new Vector2(1f, 1f);
                BaseDecal shock = new TransitionSprite(worldImpactPosition, "shockwave", 0.4f, shockStart, shockEnd);
                shock.FudgeScaleWithZoomFactor = 0.05f;
                shock.IsGlowy = true;
                World.IntroduceNewParticle(shock);

                // The animated blast gets a random angle and a scale of 0.7 plus up to 0.7 times a
                // random draw.
                AnimatedDecal aD = new AnimatedDecal(worldImpactPosition, "splode5",
                    1f, 64, 64, 5, 25, 1);
                aD.IsGlowy = true;
                aD.Physics.Angle = Utility.GetRandomAngle();
                aD.Scale = Utility.Random.Next_f() * 0.7f + 0.7f;
                World.IntroduceNewParticle(aD);

                // factorAdjust scales all three flashes together: 1.5 × 0.65 = 0.975, 2 × 0.65 =
                // 1.3, and the glare shrinks from 1.95 to 0.65.
                float factorAdjust = 0.65f;
                Spark spr = new Spark(worldImpactPosition, "flash", 0.02f,
                    new Color(255, 255, 255, 255), new Color(255, 255, 255, 0));
                spr.IsGlowy = true;
                spr.Scale = 1.5f * factorAdjust;
                World.IntroduceNewParticle(spr);

                spr = new Spark(worldImpactPosition, "flash", 1.5f,
                    new Color(255, 255, 255, 30), new Color(200, 80, 0, 0));
                spr.IsGlowy = true;
                spr.Scale = 2f * factorAdjust;
                World.IntroduceNewParticle(spr);

                SpriteProperties scs = new SpriteProperties();
                scs.Color = new Color(255, 255, 200, 80);
                scs.Scale = new Vector2(1f, 1f) * 3.0f * factorAdjust;
                SpriteProperties sce = new SpriteProperties();
                sce.Color = new Color(255, 255, 200, 0);
                sce.Scale = new Vector2(1f, 1f) * 1.0f * factorAdjust;
                TransitionSprite glare = new TransitionSprite(worldImpactPosition, "engine_flare", 0.2f, scs, sce);
                glare.IsGlowy = true;
                World.IntroduceNewParticle(glare);
            }
        }
    }
}

/*
 * Defines a 50 mm shell on top of BaseProjectile: the constructor sets its damage, mass, muzzle
 * speed, lifetime and texture, adds the muzzle speed along the firing direction to its velocity
 * and registers a lens flare with the world. On impact it runs the base handling, then adds an
 * Explosion and decals on the hit component and, when the hit point is near the view, debris,
 * sparks, orbs and flashes. Update keeps a repeating fly sound following the shell while sound is
 * on, and StopSounds stops it.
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
    public sealed class Shell50mm : BaseProjectile
    {
        /// <summary>
        /// World units per second added along the firing direction, on top of whatever velocity the
        /// base constructor set up.
        /// </summary>
        public const float MuzzleVelocity = 3440.0f;// this is per second
        /// <summary>
        /// Also reused in DoImpact as the explosion offset length and as debris speed and spin
        /// offsets, so changing it changes those effects too.
        /// </summary>
        public const float Mass = 10.0f;// kg

        /// <summary>
        /// Fly sound cue; Update starts a new one whenever it has stopped.
        /// </summary>
        private Cue mCueFly;

        public Shell50mm(World containingWorld, Vector2 inPos, Vector2 inVel, Vector2 inDir, Player inOwner,
            Component inMurderWeapon)
            : base(containingWorld, inPos, inVel, inDir, inOwner, inMurderWeapon)
        {
            mStandardDamage = 17.6f;
            mMuzzleVelocity = MuzzleVelocity;
            mMass = Mass;
            
            mBaseTexture = Utility.LoadTexture("shell50mm");
            // string.GetHashCode is only guaranteed stable within one run of the process.
            mTextureHash = "shell50mm".GetHashCode();
            this.Scale = 0.5f;
            this.Physics.ImageCenterOfMass = new Vector2(40, 40);

            mAppearTime = 0.02f;// fudge
            mLifeTime = 2.7f;

            // Only the direction of inDir matters: (0, -2) becomes (0, -1), adding (0, -3440) to
            // the velocity.
            inDir = Utility.SafeNormalize(inDir);

            this.Physics.Velocity += inDir * mMuzzleVelocity;

            mFlare = new LensFlareDecal(Vector2.Zero, "flash");
            mFlare.IsGlowy = true;
            mFlare.Color = new Color((byte)178, (byte)236, (byte)255);
            mFlare.Scale = 0.9f;
            mFlare.WanderOn = false;
            mFlare.Alpha = 0;
            mFlareAlpha = 0.1f;

            // The flare is handed to the world as its own particle, separate from the shell.
            this.World.IntroduceNewParticle(mFlare);
        }

        /// <summary>
        /// Two 3D sounds are layered at the shell's camera-adjusted position.
        /// </summary>
        public override void DoImpactSound()
        {
            GimbalGameManager.SoundManager.Play3D("bullet_hit_deep", this.World.Camera.Sound3DListener,
                this.World.Camera.GetAdjustedSoundPosition(this.Physics.Position));
            GimbalGameManager.SoundManager.Play3D("shell_hit", this.World.Camera.Sound3DListener,
                this.World.Camera.GetAdjustedSoundPosition(this.Physics.Position));
        }

        public override void DoImpact(
            Component affectedComponent, Vector2 worldImpactPosition, Vector2 targetImpactPosition, Vector2 normal)
        {
            // The base impact handling runs first; everything below adds to it.
            base.DoImpact(affectedComponent, worldImpactPosition, targetImpactPosition, normal);

            // Moves the local impact point 2 units further from the component's local origin, e.g.
            // (10, 0) becomes (12, 0).
            var pushAway = -targetImpactPosition;
            pushAway = Utility.SafeNormalize(pushAway);
            pushAway *= 2;
            targetImpactPosition += pushAway;// this is a fudge to make the decals appear above - and prevents flicker

            // With no component hit, the explosion is centred exactly on the impact point.
            var impulse = Vector2.Zero;
            // The offset points from the root attachment's centre through the impact point and is
            // Mass, that is 10 units, long.
            if (affectedComponent != null)
            {
                // get the extra push from the impact
                impulse = Utility.SafeNormalize(worldImpactPosition - affectedComponent.RootParentAttachment.AbsolutePosition) * Mass;
            }

            // we want a consistent explosion radius but we don't want it to affect stuff past the surface of the object it was in
            this.World.Explosions.SafeAdd(new Explosion(this.World, Owner, MurderWeapon, worldImpactPosition + impulse, 140.0f * mAblatedFactor, 
                17.6f * mAblatedFactor, 1.0f, false));

            // A 40% chance of a one-second fire emitter and a vapour emitter, both attached to the
            // hit component at the pushed-out local point.
            if (Utility.Random.Next_f() < 0.4f && affectedComponent != null)
            {
                var fire = new FireEmitter(new TimeSpan(0, 0, 1), 0.2f, targetImpactPosition.X, targetImpactPosition.Y, false);
                affectedComponent.AddShortLivedDecalToThis(fire);

                var vapor = new VaporEmitter(1.0f, 3.0f, targetImpactPosition.X, targetImpactPosition.Y);
                vapor.Vapate(new TimeSpan(0, 0, 2));
                affectedComponent.AddShortLivedDecalToThis(vapor);
            }

            // The burn mark is built on every impact but attached only when a component was hit.
            var burnMark = new Spark(targetImpactPosition, "burninghole", 9.0f,
                Color.White, new Color((byte)255, (byte)180, (byte)0, (byte)0));
            burnMark.Physics.Angle = Utility.GetRandomAngle();
            burnMark.Scale = 1.0f;
            burnMark.WanderOn = false;
            if (affectedComponent != null)
                affectedComponent.AddGlowyShortLivedDecalToThis(burnMark);

            // Everything below is visual only and is skipped when the impact lies outside the view
            // frustum widened by 1000.
            if( this.World.Camera.GetIsInViewFrustum( worldImpactPosition, 1000.0f ) )
            {
                this.World.MakeSmallFireBall(worldImpactPosition, 0.4f);

                // A random number of debris chunks, taken from Next_i(0, 2).
                for (int i = 0, chunkCount = Utility.Random.Next_i(0, 2); i < chunkCount; i++)
                {
                    var chunk = this.World.GetChunk(worldImpactPosition);
                    // Mass is reused here as an offset: with Next_f() at 0.5 the speed is 85 and
                    // the angular velocity 0.
                    var randSpeed = Utility.Random.Next_f() * 150.0f + Mass;
                    var randAngle = Utility.GetRandomAngle();
                    chunk.Scale = 3.0f;
                    chunk.Physics.Angle = randAngle;
                    chunk.Physics.AngularVelocity = Utility.Random.Next_f() * 20.0f - Mass;
                    chunk.Physics.Velocity = Vector2.Transform(new Vector2(randSpeed, 0.0f),
                        Matrix.CreateRotationZ(randAngle));

                    this.World.IntroduceNewParticle(chunk);
                }

                if (GimbalGameManager.ClientOptions.ShowParticles)
                {
                    // add some shrapnel
                    for (int i = 0; i <= 10; i++)
                    {
                        // This loop runs 11 times, 0 through 10, and each spark flies within
                        // ImpactNormalSpread of the normal's angle.
                        var sparkScale = Utility.Random.Next_f(0.3f, 2.0f);
                        var spark = new Spark(
                            worldImpactPosition, "particle", sparkScale,
                            new Color((byte)255, (byte)210, (byte)71, (byte)255),
                            new Color((byte)128, (byte)0, (byte)0, (byte)0));
                        spark.BlurOn = true;
                        spark.IsGlowy = true;
                        spark.Physics.Velocity = Utility.GetRandomRadialVelocityInArc(700.0f, Utility.GetAngle(normal),
                            BaseProjectile.ImpactNormalSpread);
                        spark.FudgeScaleWithZoomFactor = 0.05f;
                        spark.Scale = Utility.Random.Next_f(0.2f, 1);

                        this.World.IntroduceNewParticle(spark);
                    }

                    // some little lava orbs are cool
                    for (int i = 0; i <= 2; i++)
                    {
                        // Three glowing orbs that shrink from scale 1 to 0.3 and fade out, thrown
                        // within the same arc with a speed parameter of 100.
                        var sparkScale = Utility.Random.Next_f() * 0.8f + 2.0f;

                        SpriteProperties orbStartProps = new SpriteProperties();
                        orbStartProps.Color = new Color((byte)255, (byte)240, (byte)210, (byte)255);
                        orbStartProps.Scale = new Vector2(1, 1);
                        SpriteProperties orbTerminalProps = new SpriteProperties();
                        orbTerminalProps.Color = new Color((byte)255, (byte)240, (byte)210, (byte)0);
                        orbTerminalProps.Scale = new Vector2(0.3f, 0.3f);

                        var trans = new TransitionSprite(worldImpactPosition, "particle", sparkScale,
                            orbStartProps, orbTerminalProps);
                        trans.IsGlowy = true;
                        trans.BlurOn = true;

                        trans.Physics.Velocity = Utility.GetRandomRadialVelocityInArc(100.0f, Utility.GetAngle(normal),
                            BaseProjectile.ImpactNormalSpread);
                        trans.FudgeScaleWithZoomFactor = 0.3f;
                        trans.Scale = Utility.Random.Next_f(0.4f, 0.9f);

                        this.World.IntroduceNewParticle(trans);
                    }

                    // now some particles that emanate from the projectile
                    for (int i = 0; i <= 2; i++)
                    {
                        // Three sparks thrown in any direction, then given between 0 and 30% of
                        // the shell's velocity so they carry on along its path.
                        var spriteScale = Utility.Random.Next_f(0.8f, 2.0f);
                        var spark = new Spark(
                            worldImpactPosition, "particle", spriteScale,
                            new Color((byte)255, (byte)238, (byte)185, (byte)255),
                            new Color((byte)230, (byte)97, (byte)0, (byte)0));
                        spark.BlurOn = true;
                        spark.IsGlowy = true;

                        spark.Physics.Velocity = Utility.GetRandomRadialVelocity(60.0f);

                        spark.FudgeScaleWithZoomFactor = 0.1f;
                        spark.Scale = Utility.Random.Next_f(0.3f, 1);
                        spark.Physics.Velocity += Utility.Random.Next_f(0.0f, 0.3f) * this.Physics.Velocity;

                        this.World.IntroduceNewParticle(spark);
                    }
                }

                // A faint shockwave whose scale goes from GlobalRangeAdjustment to 1 while its
                // alpha drops from 10 to 0.
                var startProps = new SpriteProperties();
                startProps.Color = new Color((byte)255, (byte)255, (byte)255, (byte)10);
                startProps.Scale = new Vector2(BaseProjectile.GlobalRangeAdjustment, BaseProjectile.GlobalRangeAdjustment);

                var terminalProps = new SpriteProperties();
                terminalProps.Color = new Color((byte)255, (byte)255, (byte)255, (byte)0);
                terminalProps.Scale = new Vector2(1.0f, 1.0f);

                BaseDecal shockwave = new TransitionSprite(worldImpactPosition, "shockwave", 0.4f,
                    startProps, terminalProps);
                shockwave.IsGlowy = true;
                shockwave.FudgeScaleWithZoomFactor = 0.05f;

                this.World.IntroduceNewParticle(shockwave);

                // Animated explosion decal with a random angle and a scale of 0.7 plus up to 0.7
                // more.
                var splode = new AnimatedDecal(worldImpactPosition, "splode5", 0.7f, 64, 64, 5, 25.0f, 1);
                splode.IsGlowy = true;
                splode.Physics.Angle = Utility.GetRandomAngle();
                splode.Scale = Utility.Random.Next_f() * 0.7f + 0.7f;
                this.World.IntroduceNewParticle(splode);

                // put a bright flash of light in
                var scale = 0.4f;
                var flash = new Spark(
                    worldImpactPosition, "flash", 0.08f,
                    new Color((byte)255, (byte)255, (byte)255, (byte)255),
                    new Color((byte)255, (byte)255, (byte)255, (byte)0));
                flash.IsGlowy = true;
                // Flash scales come out at 1.5 times 0.4, that is 0.6, here and 2 times 0.4, that
                // is 0.8, for the diffuse flash.
                flash.Scale = 1.5f * scale;
                this.World.IntroduceNewParticle(flash);

                // and a more diffuse flash
                var smallFlash = new Spark(
                    worldImpactPosition, "flash", 1.5f,
                    new Color((byte)255, (byte)255, (byte)255, (byte)30),
                    new Color((byte)200, (byte)80, (byte)0, (byte)0));
                smallFlash.IsGlowy = true;
                smallFlash.Scale = 2.0f * scale;
                this.World.IntroduceNewParticle(smallFlash);
            }
        }

        /// <summary>
        /// The base update runs first; the sound handling follows it.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (GimbalGameManager.ClientOptions.SoundOn)
            {
                // A new cue starts when none exists or the last one has stopped, so the sound
                // repeats for as long as the shell updates; otherwise the running cue is moved to
                // SoundEmitter.
                if (mCueFly == null || mCueFly.IsStopped)
                {
                    mCueFly = GimbalGameManager.SoundManager.Play3D("small_shell_fly", this.World.Camera.Sound3DListener,
                        SoundEmitter);
                }
                else
                {
                    mCueFly.Apply3D(this.World.Camera.Sound3DListener, SoundEmitter);
                }
            }
        }

        /// <summary>
        /// Stops the fly cue through the sound manager.
        /// </summary>
        public override void StopSounds()
        {
            GimbalGameManager.SoundManager.Stop(mCueFly);
        }
    }
}

/*
 * Configures a flak round on top of BaseProjectile. The constructor sets 16 damage, mass 8, an
 * unblurred texture at scale 2 and a 0.24 s lifetime, then adds muzzle speed along the normalized
 * direction. It also registers a warm lens flare with the world. Update adds a constant drag after
 * the base update. DoImpact runs the base hit handling, then spawns debris, sparks, an animated
 * burst and two flashes, but only when the impact point lies within a wide margin of the camera
 * view.
 */
using System;


using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Bririnia.Crude;
using Microsoft.Xna.Framework.Audio;

#pragma warning disable 1591

namespace Bririnia.Gimbal
{
    public sealed class Flak : BaseProjectile
    {
        //--------------------------------------------
        //-- Constant Fields
        //--------------------------------------------
        // derived mostly from this https://en.wikipedia.org/w/index.php?title=Flak_88&oldid=654881280
        public const float MuzzleVelocity = 2480f;
        public const float Mass = 8f;//8kg
        
        //--------------------------------------------
        //-- Fields
        //--------------------------------------------
        private Object mTextureHashLock = new Object();

        //--------------------------------------------
        //-- Constructors
        //--------------------------------------------
        public Flak(World containingWorld,
            Vector2 inPos, Vector2 inVel, Vector2 inDir, Player inOwner, Component inMurderWeapon)
            : base (containingWorld, inPos, inVel, inDir, inOwner, inMurderWeapon)
        {
            mAlive = true;

            // physics info
            mStandardDamage = 16;
            mMuzzleVelocity = MuzzleVelocity;
            mMass = Mass;
            
            mBaseTexture = Utility.LoadTexture("Flak");
            // TextureHash is the hash of the texture name string.
            mTextureHash = "Flak".GetHashCode();
            Scale = 2f;
            // With blur off, the base Update uses the zoom-fudge scale path and leaves the sprite
            // angle unchanged.
            BlurOn = false;

            // Pixel origin for rotation and placement in Draw.
            Physics.ImageCenterOfMass = new Vector2(7, 9);

            // appearance info
            mLifeTime = .24f;

            //-- initial values
            inDir = Utility.SafeNormalize(inDir);
            // The muzzle speed is added to the incoming velocity, so the round keeps its shooter's
            // motion.
            Physics.Velocity += inDir * mMuzzleVelocity;


            // create lens flare
            mFlare = new LensFlareDecal(Vector2.Zero, "flash");
            mFlare.IsGlowy = true;
            mFlare.Color = new Color(255, 213, 109);
            mFlare.Scale = 0.25f;
            mFlare.WanderOn = false;
            // The flare starts invisible; the base Update raises it to 0.07 × Alpha each frame.
            mFlare.Alpha = 0.00f;
            mFlareAlpha = .07f;

            // The flare is owned by the world's particle list and is destroyed in
            // CleanUpAfterSelf.
            World.IntroduceNewParticle(mFlare);
        }

        //--------------------------------------------
        //-- Overridden Methods from BaseProjectile
        //--------------------------------------------
        public override void Update(GameTime gameTime)
        {
            // The base update steps physics first. The drag then removes 1200 units/s of speed per
            // second along the motion: 20 per frame at 60 fps, or about 288 over the 0.24 s
            // lifetime against 2480.
            base.Update(gameTime);

            // drag
            Physics.Velocity += Utility.SafeNormalize(-Physics.Velocity) * (float)(gameTime.ElapsedGameTime.TotalSeconds) * 1200;
        }
        public override void DoImpactSound()
        {
            // The sound is played at the camera-adjusted position, as the emitter is.
            GimbalGameManager.SoundManager.Play3D("bullet_hit", World.Camera.Sound3DListener, World.Camera.GetAdjustedSoundPosition(Physics.Position));
        }
        public override void DoImpact(Component affectedComponent, Vector2 worldImpactPosition, Vector2 targetImpactPosition, Vector2 normal)
        {
            // The base call kills the round, pushes the component and records ablation before any
            // effects are spawned.
            base.DoImpact(affectedComponent, worldImpactPosition, targetImpactPosition, normal);

            // The 1000-unit margin lets effects spawn a little off screen but skips far-away hits.
            if (World.Camera.GetIsInViewFrustum(worldImpactPosition, 1000f))
            {
                // chunks
                if (Utility.Chance(.05f))
                {
                    // Reached with a 5% chance. The chunk is flung along a random angle with a
                    // random speed plus 10, and a spin set from Next_f() × 20 − 10.
                    FallingSprite chunk = World.GetChunk(worldImpactPosition);
                    float force = Utility.Random.Next_f() * 150 + 10;
                    float angle = Utility.GetRandomAngle();
                    chunk.Scale = Utility.Random.Next_f(1.0f, 1.5f);
                    chunk.Physics.Angle = angle;
                    chunk.Physics.AngularVelocity = Utility.Random.Next_f() * 20f - 10f;
                    chunk.Physics.Velocity = Vector2.Transform(new Vector2(force, 0), Matrix.CreateRotationZ(angle));
                    World.IntroduceNewParticle(chunk);
                }

                // Only the sparks are gated by the particle option; the burst and flashes below
                // always spawn when in view.
                if (GimbalGameManager.ClientOptions.ShowParticles)
                {
                    //-- Sparks
                    {
                        float lifeTime = Utility.Random.Next_f(0.3f, 2f);
                        Spark spark = new Spark(worldImpactPosition, "particle",
                            lifeTime,
                            new Color(255, 210, 71, 255),
                            new Color(128, 0, 0, 0));
                        spark.BlurOn = true;
                        spark.IsGlowy = true;

                        // The spark speed of 500 is spread across a quarter-turn arc around the
                        // surface normal.
                        spark.Physics.Velocity = Utility.GetRandomRadialVelocityInArc(500, Utility.GetAngle(normal), ImpactNormalSpread);
                        spark.FudgeScaleWithZoomFactor = 0.1f;
                        spark.Scale = Utility.Random.Next_f(0.3f, 0.8f);

                        World.IntroduceNewParticle(spark);
                    }

                    // A 10% chance of a slower, longer glowing ember that shrinks to 0.3 and fades
                    // to clear.
                    if (Utility.Chance(.1f))
                    {
                        //-- Fadey Sparks
                        float lifeTime = Utility.Random.Next_f() * .8f + 2f;
                        SpriteProperties startingProperties = new SpriteProperties();
                        startingProperties.Color = new Color(255, 240, 210, 255);
                        startingProperties.Scale = new Vector2(1, 1);

                        SpriteProperties endingProperties = new SpriteProperties();
                        endingProperties.Color = new Color(255, 240, 210, 0);
                        endingProperties.Scale = new Vector2(0.3f, 0.3f);

                        TransitionSprite sprite = new TransitionSprite(worldImpactPosition, "particle",
                            lifeTime, startingProperties, endingProperties);
                        sprite.IsGlowy = true;
                        sprite.BlurOn = true;
                        sprite.Physics.Velocity = Utility.GetRandomRadialVelocityInArc(100, Utility.GetAngle(normal), ImpactNormalSpread);
                        sprite.FudgeScaleWithZoomFactor = 0.3f;
                        sprite.Scale = Utility.Random.Next_f(0.4f, 0.9f);
                        World.IntroduceNewParticle(sprite);
                    }
                }

                //-- Animated Decal
                AnimatedDecal anim = new AnimatedDecal(worldImpactPosition, "splode5", .5f, 64, 64, 5, 25f, 1);
                // The burst is spawned with a random rotation and scale.
                anim.IsGlowy = true;
                anim.Physics.Angle = Utility.GetRandomAngle();
                anim.Scale = Utility.Random.Next_f(0.5f, 0.9f);
                anim.FudgeScaleWithZoomFactor = 0.1f;
                World.IntroduceNewParticle(anim);

                // This gives the quick flash a scale of 0.45 and the long flash a scale of 0.6.
                float sizeMultiplier = .3f;

                // A 0.03 s white pop, followed on the next statement by a dim 0.5 s orange
                // afterglow.
                Spark quickFlash = new Spark(worldImpactPosition, "flash", .03f, new Color(255, 255, 255, 255), new Color(255, 255, 255, 0));
                quickFlash.IsGlowy = true;
                quickFlash.Scale = 1.5f * sizeMultiplier;
                World.IntroduceNewParticle(quickFlash);

                Spark longFlash = new Spark(worldImpactPosition, "flash", .5f, new Color(255, 255, 255, 20), new Color(200, 80, 0, 0));
                longFlash.IsGlowy = true;
                longFlash.Scale = 2f * sizeMultiplier;
                World.IntroduceNewParticle(longFlash);
            }
        }
    }
}

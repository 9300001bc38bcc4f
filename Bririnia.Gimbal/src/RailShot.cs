/*
 * Builds the railgun projectile. The constructor sets damage, speed, mass, texture, lifetime and a
 * pale blue flare, then adds the muzzle speed along the firing direction to the velocity the base
 * constructor received. On a hit, the base impact handling runs first. A burning hole, and
 * sometimes a vapor emitter, is then stuck on the struck component. A burst of sparks and a flash
 * follow when the impact is near the view and particles are enabled.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// The Railgun's slug: no explosive, all its damage is kinetic. Speed and reach match what
    /// the aimers assume for AmmoType.RailShot (17600 per second, about 5400 units).
    /// </summary>
    public sealed class RailShot : BaseProjectile
    {
        /// <summary>
        /// Public so that other code can use the same speed.
        /// </summary>
        public const float MuzzleVelocity = 17600f;
        public const float Mass = 2f;

        public RailShot(World containingWorld, Vector2 inPos, Vector2 inVel, Vector2 inDir, Player inOwner, Component inMurderWeapon) :
            base(containingWorld, inPos, inVel, inDir, inOwner, inMurderWeapon)
        {
            // The Railgun's editor figure of 105 scaled as Auto38mm's 8 is to Bullet38mm's 7.2.
            mStandardDamage = 94.5f;
            mMuzzleVelocity = MuzzleVelocity;
            mMass = Mass;

            mBaseTexture = Utility.LoadTexture("railshot");
            // The hash comes from the texture name string.
            mTextureHash = "railshot".GetHashCode();
            this.Scale = 0.8f;
            // The centre of a 32 × 32 image, (16, 16).
            this.Physics.ImageCenterOfMass = new Vector2(32 / 2, 32 / 2);

            mAppearTime = 0.005f;
            // 5400 units at 17600 per second, shortened by the same 0.8 as the other rounds.
            mLifeTime = 0.25f;

            inDir = Utility.SafeNormalize(inDir);
            // This is added on top of whatever velocity the base constructor set from inVel. inDir
            // is normalized first, so its length does not change the speed.
            this.Physics.Velocity += inDir * mMuzzleVelocity;

            mFlare = new LensFlareDecal(Vector2.Zero, "flash");
            mFlare.IsGlowy = true;
            mFlare.Color = new Color(178, 236, 255);
            mFlare.Scale = 0.5f;
            mFlare.WanderOn = false;
            mFlare.Alpha = 0f;
            mFlareAlpha = 0.1f;

            this.World.IntroduceNewParticle(mFlare);
        }

        public override void DoImpactSound()
        {
            GimbalGameManager.SoundManager.Play3D("bullet_hit_deep", this.World.Camera.Sound3DListener, this.World.Camera.GetAdjustedSoundPosition(this.Physics.Position));
        }

        public override void DoImpact(Component affectedComponent, Vector2 worldImpactPosition,
            Vector2 targetImpactPosition, Vector2 normal)
        {
            // The base handling runs before the decals and particles below.
            base.DoImpact(affectedComponent, worldImpactPosition, targetImpactPosition, normal);

            // Decals sit 2 units inside the surface, as with the other rounds.
            targetImpactPosition += Utility.SafeNormalize(-targetImpactPosition) * 2;

            if (affectedComponent != null)
            {
                // Decals need a component to attach to, so a hit with no component gets only the
                // sparks and flash.
                Spark hole = new Spark(targetImpactPosition, "burninghole", 6f, Color.White, new Color(255, 180, 0, 0));
                hole.Physics.Angle = Utility.GetRandomAngle();
                hole.Scale = 0.7f;
                hole.WanderOn = false;
                affectedComponent.AddGlowyShortLivedDecalToThis(hole);

                // About 30% of hits also leave a vapor emitter running for 2 seconds.
                if (Utility.Random.Next_f() < 0.3f)
                {
                    VaporEmitter vapor = new VaporEmitter(1.0f, 3.0f, targetImpactPosition.X, targetImpactPosition.Y);
                    vapor.Vapate(new TimeSpan(0, 0, 2));
                    affectedComponent.AddShortLivedDecalToThis(vapor);
                }
            }

            // Sparks are skipped when the hit is outside the view plus a 1000 margin, or when
            // particles are switched off in the client options.
            if (World.Camera.GetIsInViewFrustum(worldImpactPosition, 1000) && GimbalGameManager.ClientOptions.ShowParticles)
            {
                for (int i = 0; i < 8; i++)
                {
                    Spark spark = new Spark(worldImpactPosition, "particle", Utility.Random.Next_f(0.3f, 1.5f), new Color(220, 245, 255, 255), new Color(0, 60, 128, 0));
                    spark.BlurOn = true;
                    spark.IsGlowy = true;
                    // Each of the 8 sparks flies at 900 in a random direction within
                    // ImpactNormalSpread of the surface normal.
                    spark.Physics.Velocity = Utility.GetRandomRadialVelocityInArc(900, Utility.GetAngle(normal), ImpactNormalSpread);
                    spark.FudgeScaleWithZoomFactor = 0.1f;
                    spark.Scale = Utility.Random.Next_f(0.3f, 0.8f);
                    World.IntroduceNewParticle(spark);
                }

                Spark flash = new Spark(worldImpactPosition, "flash", 0.3f, new Color(220, 245, 255, 60), new Color(0, 60, 128, 0));
                flash.IsGlowy = true;
                flash.Scale = 0.25f;
                World.IntroduceNewParticle(flash);
            }
        }
    }
}

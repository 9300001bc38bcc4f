/*
 * Defines a bullet projectile. The constructor sets its damage, speed, mass, texture and timing,
 * launches it along the given direction and adds a glowing lens flare to the world. DoImpactSound
 * plays the hit sound. DoImpact first runs the base impact, then randomly attaches fire, vapor and
 * burning-hole decals to the struck component. Only when the impact point passes the camera's view
 * check does it also add debris, sparks, explosion rings and flashes to the world.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// .38 Special
    /// </summary>
    public sealed class Bullet38mm : BaseProjectile
    {
        /// <summary>
        /// The base constructor receives all inputs first, so the fields set below override
        /// whatever it set up.
        /// </summary>
        public Bullet38mm(World containingWorld, Vector2 inPos, Vector2 inVel, Vector2 inDir, Player inOwner, Component inMurderWeapon) :
            base(containingWorld,inPos, inVel, inDir, inOwner, inMurderWeapon)
        {
            #region Picture Setup

            mStandardDamage = 7.2000003f;
            mMuzzleVelocity = MuzzleVelocity;
            mMass = Mass;

            mBaseTexture = Utility.LoadTexture("Bullet38mm");
            mTextureHash = "Bullet38mm".GetHashCode();
            this.Scale = 0.8f;
            // Puts the image's center of mass at (16,16), half of a 32-pixel image on each axis.
            this.Physics.ImageCenterOfMass = new Vector2(32 / 2, 32 / 2);

            #endregion

            #region Misc Setup
            mAppearTime = 0.01f;
            mLifeTime = 1.8000001f;
          

            // The direction is normalized so that the muzzle speed alone sets how much speed is
            // added. The speed is added to what Physics.Velocity already holds rather than
            // replacing it.
            inDir = Utility.SafeNormalize(inDir);
            this.Physics.Velocity += inDir * mMuzzleVelocity;
            mFlare = new LensFlareDecal(Vector2.Zero, "flash");
            mFlare.IsGlowy = true;
            mFlare.Color = new Color(255, 213, 109);
            mFlare.Scale = 0.35f;
            mFlare.WanderOn = false;
            // The flare starts fully transparent; its target alpha is kept separately in
            // mFlareAlpha.
            mFlare.Alpha = 0f;
            mFlareAlpha = 0.05f;

            this.World.IntroduceNewParticle(mFlare);
            #endregion
        }

        public override void DoImpactSound()
        {
            // Plays the sound relative to the camera's listener, at the projectile's position as
            // adjusted by the camera.
            GimbalGameManager.SoundManager.Play3D("bullet_hit", this.World.Camera.Sound3DListener, this.World.Camera.GetAdjustedSoundPosition(this.Physics.Position));
        }

        public override void DoImpact(Component affectedComponent, Vector2 worldImpactPosition,
            Vector2 targetImpactPosition, Vector2 normal)
        {
            base.DoImpact(affectedComponent, worldImpactPosition, targetImpactPosition, normal);
            Vector2 oldTargetImpactPosition = targetImpactPosition;
            // These steps move the local impact point 2 units toward (0,0) in the target's
            // coordinates. For example, (10,0) negates to (-10,0), normalizes to (-1,0), scales to
            // (-2,0) and ends at (8,0).
            targetImpactPosition = new Vector2(0, 0) - oldTargetImpactPosition;
            targetImpactPosition = Utility.SafeNormalize(targetImpactPosition);
            targetImpactPosition = targetImpactPosition * 2;
            targetImpactPosition = oldTargetImpactPosition + targetImpactPosition;
            // Each effect block makes its own random draw, so fire/vapor and the burning hole can
            // both happen on one hit. The null check skips decals when no component was struck.
            if (Utility.Random.Next_f() < .15f && affectedComponent != null)
            {
                FireEmitter fe = new FireEmitter(new TimeSpan(0, 0, 1), 0.1f, targetImpactPosition.X, targetImpactPosition.Y, false);
                affectedComponent.AddShortLivedDecalToThis(fe);
                VaporEmitter ve = new VaporEmitter(2.0F, 3.0F, targetImpactPosition.X, targetImpactPosition.Y);
                ve.Vapate(new TimeSpan(0, 0, 2));
                affectedComponent.AddShortLivedDecalToThis(ve);
            }
            if (Utility.Random.Next_f() < .40f && affectedComponent != null)
            {
                Spark BurningHole = new Spark(targetImpactPosition, "burninghole", 4f, Color.White, new Color(255, 180, 0, 0));
                BurningHole.Physics.Angle = Utility.GetRandomAngle();
                BurningHole.Scale = 0.5f;
                BurningHole.WanderOn = false;
                affectedComponent.AddGlowyShortLivedDecalToThis(BurningHole);
            }
            // Everything below is skipped when the camera check fails, so impacts outside the view
            // add no world particles.
            if (World.Camera.GetIsInViewFrustum(worldImpactPosition, 1000))
            {
                if (Utility.Chance(0.05f))
                {
                    FallingSprite fs = World.GetChunk(worldImpactPosition);
                    // The launch speed is the draw times 150 plus 10, so a draw of 0.5 gives 85.
                    float physPower = Utility.Random.Next_f() * 150 + 10f;
                    float angle = Utility.GetRandomAngle();
                    fs.Scale = Utility.Random.Next_f(1, 1.5f);
                    fs.Physics.Angle = angle;
                    // A draw of 0.25 gives 0.25*20-10 = -5 for the spin.
                    fs.Physics.AngularVelocity = Utility.Random.Next_f() * 20 - 10;
                    // Rotating (physPower,0) by angle gives a velocity of length physPower that
                    // points along that random angle.
                    fs.Physics.Velocity = Vector2.Transform(new Vector2(physPower, 0), Matrix.CreateRotationZ(angle));
                    World.IntroduceNewParticle(fs);
                }

                // Sparks and flashes depend on this client option. The rings and impact flashes
                // further down do not.
                if (GimbalGameManager.ClientOptions.ShowParticles)
                {                    
                    //Glowing part to Sparks
                    float ballTime = Utility.Random.Next_f(0.3F, 2F);
                    Spark sparkSource = new Spark(worldImpactPosition, "particle", ballTime, new Color(255, 210, 71, 255), new Color(128, 0, 0, 0));
                    sparkSource.BlurOn = true;
                    sparkSource.IsGlowy = true;
                     // The spark flies at 500 in a random direction within ImpactNormalSpread of
                     // the surface normal's angle.
                     sparkSource.Physics.Velocity = Utility.GetRandomRadialVelocityInArc(
                        500, Utility.GetAngle(normal), ImpactNormalSpread);
                     sparkSource.FudgeScaleWithZoomFactor = 0.1f;
                     sparkSource.Scale = Utility.Random.Next_f(0.3F, 0.8F);
                     World.IntroduceNewParticle(sparkSource);
                     // This flash is nested inside the spark branch, so it needs particles enabled
                     // and also this second chance to pass.
                     if (Utility.Chance(0.1f))
                     {
                         // A draw of 0.5 gives 0.5*0.8+2 = 2.4.
                         float flashTime = Utility.Random.Next_f() * 0.8F + 2F;
                         SpriteProperties flashEnterProperties = new SpriteProperties();
                         flashEnterProperties.Color = new Color(255, 240, 210, 255);
                         flashEnterProperties.Scale = new Vector2(1f, 1f);

                         SpriteProperties flashExitProperties = new SpriteProperties();
                         flashExitProperties.Color = new Color(255, 240, 210, 0);
                         flashExitProperties.Scale = new Vector2(0.3f, 0.3f);

                         TransitionSprite flashSource = new TransitionSprite(worldImpactPosition, "particle", flashTime, flashEnterProperties, flashExitProperties);
                         flashSource.IsGlowy = true;
                         flashSource.BlurOn = true;
                         flashSource.Physics.Velocity = Utility.GetRandomRadialVelocityInArc(
                            100, Utility.GetAngle(normal), ImpactNormalSpread);
                         flashSource.FudgeScaleWithZoomFactor = 0.3f;
                         flashSource.Scale = Utility.Random.Next_f(0.4F, 0.9F);
                         World.IntroduceNewParticle(flashSource);
                     }
                }

                // The explosion rings are added on every impact that passes the view check.
                AnimatedDecal ExplosionRings = new AnimatedDecal(worldImpactPosition, "splode5", 0.5F, 64, 64, 5, 25f, 1);
                ExplosionRings.IsGlowy = true;
                ExplosionRings.Physics.Angle = Utility.GetRandomAngle();
                // The scale is drawn between 0.40 and GlobalRangeAdjustment.
                ExplosionRings.Scale = Utility.Random.Next_f(0.40F, GlobalRangeAdjustment);
                ExplosionRings.FudgeScaleWithZoomFactor = 0.1f;
                World.IntroduceNewParticle(ExplosionRings);

                // This is a shared scale factor. It gives 1.5*0.1 = 0.15 for the sharp flash and
                // 2.0*0.1 = 0.2 for the glow.
                float muzzle_flare_decal = 0.1f;
                Spark impactFlash = new Spark(worldImpactPosition, "flash", 0.030F, new Color(255, 255, 255, 255), new Color(255, 255, 255, 0));
                impactFlash.IsGlowy = true;
                impactFlash.Scale = 1.5F * muzzle_flare_decal;
                World.IntroduceNewParticle(impactFlash);

                // The glow starts faint white and fades toward transparent orange.
                Spark impactFlashGlow = new Spark(worldImpactPosition, "flash", 0.5F, new Color(255, 255, 255, 20), new Color(200, 80, 0, 0));
                impactFlashGlow.IsGlowy = true;
                impactFlashGlow.Scale = 2.0f * muzzle_flare_decal;
                World.IntroduceNewParticle(impactFlashGlow);
            }
        }

        #region Constants
        /// <summary>
        /// The constructor copies this into mMuzzleVelocity.
        /// </summary>
        public const float MuzzleVelocity = 2960f;
        /// <summary>
        /// The new modifier hides the inherited Mass member; the constructor copies this value into
        /// mMass.
        /// </summary>
        public new const float Mass = 0.5f;
        #endregion

        private object mTextureHashLock = new object();
    }
}

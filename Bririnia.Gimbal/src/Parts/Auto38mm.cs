/*
 * Defines a light machine-gun part. InstantiateMembers sets its burst fire control and muzzle
 * point, and VirtualBuildDecals attaches a muzzle flash and a smoke emitter. LoadStaticData fills
 * one static record that every instance reads through ComponentLevelStaticData. Each FireA call
 * plays a 3D sound and flashes the muzzle. It then turns the firing angle by a synced random
 * spread and places a bullet at the rotated muzzle point. Finally it passes the bullet to
 * FireBullet, applies recoil, may shake the camera, releases a smoke puff and stops the mCueFireA
 * cue.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Runtime.Serialization;

namespace Bririnia.Gimbal.Parts
{
    /// <summary>
    /// Basic, low-power machinegun.
    /// </summary>
    [Serializable]
    public sealed class Auto38mm : BaseGun, IDeserializationCallback
    {
        #region Constants

        /// <summary>
        /// Passed as both rate arguments of the fire control and shown as EditorROF, so one edit
        /// changes both the real rate and the displayed rate.
        /// </summary>
        const float ROF = 18.0f;

        #endregion
        #region Fields

        /// <summary>
        /// Shared by all instances. Each LoadStaticData call replaces it, and the
        /// ComponentLevelStaticData getter reads it back.
        /// </summary>
        static ComponentStaticData Data;

        /// <summary>
        /// Not serialized, so after deserialization it stays null until VirtualBuildDecals runs
        /// again, which is why FireA checks it before flashing.
        /// </summary>
        [NonSerialized] ImprovedMuzzleFlash mMuzzleFlash;

        #endregion
        #region Initialization

        public Auto38mm()
        {
            
        }

        public Auto38mm(Vector2 inPos) : base(inPos)
        {
            
        }

        public Auto38mm(Vector2 inPos, float inAng) : base(inPos, inAng)
        {
            
        }
       
        protected override Component GetNewInstance()
        {
            return new Auto38mm();
        }        

        protected override void InstantiateMembers()
        {
            // Base setup runs first, so the two assignments below replace any fire control or
            // muzzle point it set.
            base.InstantiateMembers();
            mFireControl = new BurstFireControl(ROF, ROF, 7, 0.3f, false);
            // Given in component-local coordinates. FireA rotates it by the firing angle and adds
            // AbsolutePosition to get the spawn point.
            mMuzzlePoint = new Vector2(1.0f, -16);
        }

        public override void VirtualBuildDecals()
        {
            base.VirtualBuildDecals();
            
            //Glowy effects
            mMuzzleFlash = new ImprovedMuzzleFlash(1, -16, 0.1f, 0.3f, true);
            AddGlowyDecalToThis(mMuzzleFlash);
            
            //Generic effects
            mSmoke = new VaporEmitter(0.15f, 1.0f, mMuzzlePoint.X, mMuzzlePoint.Y);
            AddDecalToThis(mSmoke);
        }

        #endregion

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }

        protected override void LoadStaticData()
        {
            // Data is assigned first because every ComponentLevelStaticData write below goes
            // through the getter to this new record.
            Auto38mm.Data = new ComponentStaticData(this);
            ComponentLevelStaticData.DisplayName = "ZR-38 Light Gun";
            ComponentLevelStaticData.ShortDisplayName = "Light Gun";
            ComponentLevelStaticData.Description =
                "Designed to be lightweight and flexible, the ZR-38 Light Gun can be fitted to a wide variety of platforms. The ZR-38 fires a 38mm kinetic round at a cyclic rate of 18 rounds per second and requires a brief cooling period between bursts. It is a suitable weapon against fast moving airborne threats.";
            ComponentLevelStaticData.DescFunctionA = "Fire";
            ComponentLevelStaticData.UnitPrice = 60;
            ComponentLevelStaticData.EditorROF = ROF;
            ComponentLevelStaticData.EditorDamage = 8;
            // Created before its Mass, Moment and ImageCenterOfMass are written further down.
            ComponentLevelStaticData.OriginalPhysics = new Physics();

            ComponentLevelStaticData.AmmoType = AmmoType.Bullet38mm;
            ComponentLevelStaticData.MaxAmmo = 200;
            ComponentLevelStaticData.ProjectileSpread = 0.015f;
            ComponentLevelStaticData.MaxHitPoints = 12;
            ComponentLevelStaticData.OriginalPhysics.Mass = 6;
            ComponentLevelStaticData.OriginalPhysics.Moment = 20000;
            ComponentLevelStaticData.RadarCrossSection = 0.08f;
            ComponentLevelStaticData.RCSBoostOnUsage = 0.5f;
            ComponentLevelStaticData.ForwardAeroFactor = 1;
            ComponentLevelStaticData.SideAeroFactor = 1;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(16, 16);
            LoadBaseTexture("gun_three");

            // Called last, after all fields and the texture are set.
            base.LoadStaticData();
        }

        #region Combat

        public override void FireA(GameTime gameTime)
        {
            base.FireA(gameTime);

            GimbalGameManager.SoundManager.Play3D("auto38mm", World.Camera.Sound3DListener, SoundEmitter);

            //Create the flash if available
            if (mMuzzleFlash != null)
            {
                mMuzzleFlash.Flash(gameTime);
            }

            //Get starting position based on my orientation
            float angle = AbsoluteAngle;
            // The offset is the synced random value times ProjectileSpread (0.015). A value of 0.5
            // turns the shot by 0.0075 radians, and that angle also rotates forward and the muzzle
            // offset below.
            angle += GetNetSyncedRandomishFloat() * StaticData.ProjectileSpread;
            Vector2 forward = Vector2.Transform(Physics.Forward, Matrix.CreateRotationZ(angle));
            Vector2 myPos = AbsolutePosition +
                Vector2.Transform(mMuzzlePoint, Matrix.CreateRotationZ(angle));

            // The bullet inherits the root attachment's velocity, so shots from a moving ship
            // carry its speed.
            BaseProjectile bullet = new Bullet38mm(World, myPos, RootParentAttachment.Physics.Velocity, forward, OwnerPlayer, this);

            // Only the bullet's drawn angle gets this extra jitter from Utility.Random. For a draw
            // of 0.75 it adds (0.25 × 0.2) = 0.05 radians, while the flight direction forward
            // stays unchanged.
            bullet.Physics.Angle = angle + (Utility.Random.Next_f()-0.5f) * 0.2f;

            FireBullet(bullet, gameTime);

            //Screenshake
            if (World.Camera.Target == RootParentAttachment)
            {
                // Shakes only when the camera follows the root this gun is attached to.
                World.Camera.Shake(0.1f);
            }

            //Apply recoli
            bullet.DoRecoil(this);

            //Smoke.
            
            float speed = 5;
            float vapVelocity = 20;
            // For a draw of 0.6, life is 3, and the Spark gets 0.6 and 3 as its two timing
            // arguments.
            float life = Utility.Random.Next_f() * 5 + 0;
            Spark vap1 = new Spark(myPos, "smoke",
                                            speed, new Color(255, 255, 255, 70), new Color(255, 255, 255, 0),
                                            life * 0.2f, life);
            vap1.On = true;
            // The puff moves at 30% of the ship's velocity plus 20 units along the firing
            // direction.
            vap1.Physics.Velocity = RootParentAttachment.Physics.Velocity * 0.3f;
            vap1.Physics.Velocity += forward * vapVelocity;
            World.IntroduceNewParticle(vap1);
            
            //Stop the noise
            GimbalGameManager.SoundManager.Stop(mCueFireA);
        }

        #endregion
    }
}

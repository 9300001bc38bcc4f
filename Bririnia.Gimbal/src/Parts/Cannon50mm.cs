/*
 * Defines a 50mm cannon part. Its static data sets cost, ammo, damage, spread and physics shared
 * by every instance. InstantiateMembers sets the muzzle point and a FireControl at the fixed rate
 * ROF, and VirtualBuildDecals adds the muzzle flash and smoke. FireA calls the base, plays the
 * sound, flashes, and fires a Shell50mm through FireBullet along a net-synced jittered heading. It
 * then adds smoke and a spent case near the camera, shakes a camera that follows this ship, and
 * applies recoil. FireB does nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using Bririnia.Gimbal;

namespace Bririnia.Gimbal.Parts
{
    /// <summary>
    /// Represents an HE50 Cannon 
    /// </summary>
    [Serializable]
    public sealed class Cannon50mm : BaseGun
    {
        // STATIC DATA ////////////////////////////////////////////////////////
        private const float ROF = 1.4f;
        /// <summary>
        /// Shared by all cannons and filled once by LoadStaticData.
        /// </summary>
        private static ComponentStaticData Data;

        // DESIGN ENVIRONMENT /////////////////////////////////////////////////
   
        // TRANSIENT DATA /////////////////////////////////////////////////////
        [NonSerialized]
        private ImprovedMuzzleFlash mMuzzleFlash;

        // AUTOCONSTRUCT //////////////////////////////////////////////////////
        public Cannon50mm()
        {
        }

        public Cannon50mm(Vector2 inPos)
            : base(inPos)
        {
        }

        public Cannon50mm(Vector2 inPos, float inAng)
            : base(inPos, inAng)
        {
        }

        protected override Component GetNewInstance()
        {
            return new Cannon50mm();
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }

        protected override void  InstantiateMembers()
        {
 	        base.InstantiateMembers();
            // Muzzle point in the part's own coordinates; FireA rotates it by the firing angle to
            // get the shell's start point, and the smoke emitter is placed there.
            mMuzzlePoint = new Vector2(-0f, -23f);
            // The same ROF constant feeds FireControl and EditorROF, so the two stay equal.
            mFireControl = new FireControl(ROF);
        }

        #region VirtualBuildDecals
        public override void VirtualBuildDecals()
        {
            base.VirtualBuildDecals();

            // The flash sits at (0, -25), 2 units beyond the muzzle point; FireA checks it for
            // null because it only exists once this method has run.
            mMuzzleFlash = new ImprovedMuzzleFlash(0f, -25f, 0.15f, 0.5f, true);
            AddGlowyDecalToThis(mMuzzleFlash);
            mSmoke = new VaporEmitter(0.2f, 1f, mMuzzlePoint.X, mMuzzlePoint.Y);
            AddDecalToThis(mSmoke);
        }
        #endregion
        #region LoadStaticData
        protected override void LoadStaticData()
        {
            Data = new ComponentStaticData(this);

            ComponentLevelStaticData.DisplayName = "50mm Cannon";
            ComponentLevelStaticData.Description = "The HE50 Cannon fires a high velocity 50mm shell. The 50mm shell combines a hybrid charge and an iridium penetrator for excellent performance against most heavy armor. The cannon's high accuracy and velocity facilitates long range engagements.";
            ComponentLevelStaticData.DescFunctionA = "Fire";
            ComponentLevelStaticData.UnitPrice = 105;
            ComponentLevelStaticData.EditorROF = ROF;
            ComponentLevelStaticData.EditorDamage = 44;
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.AmmoType = AmmoType.Shell50mm;
            ComponentLevelStaticData.MaxAmmo = 40;
            // Largest angle jitter, in radians, added in FireA after scaling by
            // GetNetSyncedRandomishFloat.
            ComponentLevelStaticData.ProjectileSpread = 0.004f;
            ComponentLevelStaticData.MaxHitPoints = 10f;
            ComponentLevelStaticData.OriginalPhysics.Mass = 13f;
            ComponentLevelStaticData.OriginalPhysics.Moment = 52000f;
            ComponentLevelStaticData.RadarCrossSection = 0.1f;
            ComponentLevelStaticData.RCSBoostOnUsage = 1f;
            ComponentLevelStaticData.ForwardAeroFactor = 1f;
            ComponentLevelStaticData.SideAeroFactor = 1f;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(32f, 28f);

            LoadBaseTexture("gun_for");

            base.LoadStaticData();
        }
#endregion
        #region FireA
        public override void FireA(GameTime gameTime)
        {

            base.FireA(gameTime);

            //audio                  
            GimbalGameManager.SoundManager.Play3D("cannon50mm", World.Camera.Sound3DListener, SoundEmitter);
                       
            //muzzle flash
            if (mMuzzleFlash != null) mMuzzleFlash.Flash(gameTime);

            //figure out where we have been pointed
            float projectileAbsoluteAngle = AbsoluteAngle;

            //spread. do it synchro style so all clients shoot the same way
            projectileAbsoluteAngle += GetNetSyncedRandomishFloat() * StaticData.ProjectileSpread;
                        
            // Direction and muzzle offset both use the jittered angle, so spread shifts the start
            // point slightly as well as the heading.
            Vector2 directionVector = Vector2.Transform(Physics.Forward, Matrix.CreateRotationZ(projectileAbsoluteAngle));
            Vector2 projectStartPoint = AbsolutePosition + Vector2.Transform(mMuzzlePoint, Matrix.CreateRotationZ(projectileAbsoluteAngle));

            //fire
            BaseProjectile projectile = new Shell50mm(World, projectStartPoint, RootParentAttachment.Physics.Velocity, directionVector, OwnerPlayer, this);
            // The shell takes the root's velocity through its constructor, and its angle is set to
            // the jittered heading before FireBullet.
            projectile.Physics.Angle = projectileAbsoluteAngle;
            FireBullet(projectile, gameTime);

            //exploding bit of flash - but only if the flash is going straight into a camera
            //don't bother if camera is at extreme zoom
            if ((World.Camera.GetIsInViewFrustum(AbsolutePosition, 10.0f))
                && World.Camera.Z > -3f)
            {
                // These particles are only made when the gun is in the camera's view frustum
                // (margin 10) and camera Z is above -3.
                float startRadius = 5f;
                float endClosingSpeed = 20f;
                float endRadius = Utility.Random.Next_f() * 25f;
                Spark eSpark = new Spark(projectStartPoint, "smoke", startRadius,
                    new Color(255, 255, 255, 100), new Color(255, 255, 255, 0), endRadius * .2f, endRadius);

                eSpark.On = true;
                eSpark.Physics.Velocity = RootParentAttachment.Physics.Velocity * 0.3f;
                eSpark.Physics.Velocity += directionVector * endClosingSpeed;
                World.IntroduceNewParticle(eSpark);

                //and the spent shell
                FallingSprite spentShell = new FallingSprite(AbsolutePosition, "spent_shell");
                spentShell.WanderOn = false;
                spentShell.Physics.Position += Vector2.Transform(Vector2.UnitX * 3f, Matrix.CreateRotationZ(AbsoluteAngle));
                spentShell.Scale = 1.1f;

                spentShell.Physics.Angle = AbsoluteAngle;
                spentShell.Physics.AngularVelocity = Utility.Random.Next_f(-12f, 30f);
                spentShell.Physics.Velocity = AbsoluteVelocity;
                // The case is thrown 30 to 80 units sideways, 1.3 radians off the gun's heading.
                // This adds to the gun's own velocity and a random radial velocity from
                // GetRandomRadialVelocity(20f).
                spentShell.Physics.Velocity += Vector2.Transform(-Vector2.UnitY * Utility.Random.Next_f(30f, 80f), Matrix.CreateRotationZ(AbsoluteAngle + 1.3f));
                spentShell.Physics.Velocity += Utility.GetRandomRadialVelocity(20f);
                World.IntroduceNewParticle(spentShell);
            }

            //if the camera is focused on this gun's core, it should shake
            if (World.Camera.Target == RootParentAttachment)
            {
                World.Camera.Shake(0.8f);
            }

            // Recoil is applied last, from the same projectile that was fired.
            projectile.DoRecoil(this);

            GimbalGameManager.SoundManager.Stop(mCueFireA);
        }
#endregion
        #region FireB
        /// <summary>
        /// Left empty, so the second function has no effect on this gun.
        /// </summary>
        public override void FireB(GameTime gameTime)
        {
        }
#endregion
    }
}

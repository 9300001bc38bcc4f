/*
 * Defines a twin-barreled machine gun that switches barrels each time FireA runs. Every shot gets
 * a muzzle flash, optional smoke, recoil at its barrel and a rear smoke puff. The camera shakes
 * when it follows this gun's vehicle. Left-barrel shots also eject a spent shell when the gun is
 * on screen, so shells come from every other round. InstantiateMembers builds the muzzle points
 * and fire control, and VirtualBuildDecals builds the flashes and smoke.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class TwinGun : BaseGun
    {
        /// <summary>
        /// Rate of fire, used for both FireControl and the editor's displayed value.
        /// </summary>
        private const float ROF = 12.0f;
        private static ComponentStaticData Data;
        [NonSerialized]
        private bool mTickTock;
        [NonSerialized]
        private Vector2 mMuzzlePointL, mMuzzlePointR;
        [NonSerialized]
        private ImprovedMuzzleFlash mMuzzleFlashL, mMuzzleFlashR;
        [NonSerialized]
        private VaporEmitter mSmokeL, mSmokeR;

        public TwinGun():base()
        {
        }

        public TwinGun(Vector2 inPos):base(inPos)
        {
        }

        public TwinGun(Vector2 inPos, float inAng)
            : base(inPos, inAng)
        {
        }

        protected override Component GetNewInstance()
        {
            return new TwinGun();
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }

        protected override void InstantiateMembers()
        {
            base.InstantiateMembers();
            // Barrel muzzles in local coordinates: 3 units either side of center and 22 units
            // along negative Y.
            mMuzzlePointL = new Vector2(-3f, -22.0f);
            mMuzzlePointR = new Vector2(3f, -22.0f);
            mFireControl = new FireControl(ROF);
        }

        public override void VirtualBuildDecals()
        {
            base.VirtualBuildDecals();
            mMuzzleFlashL = new ImprovedMuzzleFlash(-3f, -21f, 0.05f, 0.4f, false);
            AddGlowyDecalToThis(mMuzzleFlashL);
            mMuzzleFlashR = new ImprovedMuzzleFlash(4f, -21f, 0.05f, 0.4f, false);
            AddGlowyDecalToThis(mMuzzleFlashR);
            // The smoke emitters are placed at the muzzle points, which InstantiateMembers sets.
            mSmokeL = new VaporEmitter(0.2f, 1.0f, mMuzzlePointL.X, mMuzzlePointL.Y);
            AddDecalToThis(mSmokeL);
            mSmokeR = new VaporEmitter(0.2f, 1.0f, mMuzzlePointR.X, mMuzzlePointR.Y);
            AddDecalToThis(mSmokeR);
        }

        protected override void LoadStaticData()
        {
            Data = new ComponentStaticData(this);
            ComponentLevelStaticData.DisplayName = "R66 Twin Gun";
            ComponentLevelStaticData.ShortDisplayName = "Twin Gun";
            ComponentLevelStaticData.Description = "The R66 Twin Gun is a twin barreled machine gun that fires the powerful 41mm kinetic energy round. The light weight and high potency of the Twin Gun make it a good fit for high speed air-to-air duty against lighter targets and stationary mounting against light targets.";
            ComponentLevelStaticData.DescFunctionA = "Fire";
            ComponentLevelStaticData.UnitPrice = 120;
            ComponentLevelStaticData.EditorROF = ROF;
            ComponentLevelStaticData.EditorDamage = 12;
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.AmmoType = AmmoType.Bullet41mm;
            ComponentLevelStaticData.MaxAmmo = 160;
            ComponentLevelStaticData.ProjectileSpread = 0.010f;
            ComponentLevelStaticData.MaxHitPoints = ROF;
            ComponentLevelStaticData.OriginalPhysics.Mass = 13.0f;
            ComponentLevelStaticData.OriginalPhysics.Moment = 44000;
            ComponentLevelStaticData.RadarCrossSection = 0.1f;
            ComponentLevelStaticData.RCSBoostOnUsage = 0.8f;
            ComponentLevelStaticData.ForwardAeroFactor = 1.0f;
            ComponentLevelStaticData.SideAeroFactor = 1.0f;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(32f, 35f);
            LoadBaseTexture("gun_twin");
            base.LoadStaticData();
        }

        public override void FireA(GameTime gameTime)
        {
            base.FireA(gameTime);
            // play sound
            GimbalGameManager.SoundManager.Play3D("twingun", World.Camera.Sound3DListener, SoundEmitter);
            
            // The flag starts false, so the first shot after creation uses the left barrel.
            mTickTock = !mTickTock;
            Vector2 tempShot;
            Vector2 tempV;
            float ang;
            BaseProjectile tempBullet;
            if (mTickTock)
            {
                // Flashes and smoke exist only once VirtualBuildDecals has run, so they are
                // null-checked here.
                if (mMuzzleFlashL != null) mMuzzleFlashL.Flash(gameTime);
                ang = AbsoluteAngle;
                // Spread adds a factor from GetNetSyncedRandomishFloat times 0.010 radians to the
                // gun's absolute angle.
                ang += GetNetSyncedRandomishFloat() * StaticData.ProjectileSpread;
                tempV = Vector2.Transform(Physics.Forward, Matrix.CreateRotationZ(ang));
                // The muzzle offset is rotated by the same spread angle, so the bullet's start
                // point and heading agree.
                tempShot = AbsolutePosition + Vector2.Transform(mMuzzlePointL, Matrix.CreateRotationZ(ang));
                // The bullet also inherits the velocity of the root parent attachment.
                tempBullet = new Bullet41mm(World, tempShot, RootParentAttachment.Physics.Velocity, tempV, OwnerPlayer, this);
                tempBullet.Physics.Angle = ang;
                FireBullet(tempBullet, gameTime);
                // Smoke is emitted only when the camera's scale adjustment is above 1.
                if ((World.Camera.ScaleAdjustment > 1.0f)
                    && (mSmokeL != null))
                {
                    mSmokeL.Vapate(new TimeSpan(0, 0, 2));
                }
                // Recoil is applied at the barrel that just fired.
                tempBullet.DoRecoil(this, mMuzzlePointL);
            }
            else
            {
                if (mMuzzleFlashR != null) mMuzzleFlashR.Flash(gameTime);
                ang = AbsoluteAngle;
                ang += GetNetSyncedRandomishFloat() * StaticData.ProjectileSpread;
                tempV = Vector2.Transform(Physics.Forward, Matrix.CreateRotationZ(ang));
                tempShot = AbsolutePosition + Vector2.Transform(mMuzzlePointR, Matrix.CreateRotationZ(ang));
                tempBullet = new Bullet41mm(World, tempShot, RootParentAttachment.Physics.Velocity, tempV, OwnerPlayer, this);
                tempBullet.Physics.Angle = ang;
                FireBullet(tempBullet, gameTime);                
                if ((World.Camera.ScaleAdjustment > 1.0f)
                    && (mSmokeR != null))
                {
                    mSmokeR.Vapate(new TimeSpan(0, 0, 2));
                }
                tempBullet.DoRecoil(this, mMuzzlePointR);
            }
                                    
            // rear breeze
            float rearBreezeScale = 3.5f;
            float rearBreezeWindSpeed = 20f;
            float rearBreezeWindMax = Utility.Random.Next_f() * 18f;
            // A faint smoke puff at the last muzzle position, with a starting alpha of 30 out of
            // 255.
            Spark rearBreeze = new Spark(tempShot, "smoke", rearBreezeScale, new Color(255, 255, 255, 30), new Color(255, 255, 255, 0),
                rearBreezeWindMax * 0.2f, rearBreezeWindMax);
            rearBreeze.On = true;
            // The puff drifts at 30% of the vehicle's velocity plus 20 units per second along the
            // shot direction.
            rearBreeze.Physics.Velocity = RootParentAttachment.Physics.Velocity * 0.3f;
            rearBreeze.Physics.Velocity += (tempV * rearBreezeWindSpeed);
            World.IntroduceNewParticle(rearBreeze, true);

            // spent shell
            if ((mTickTock)
                && World.Camera.GetIsInViewFrustum(AbsolutePosition, 10f)
                && (World.Camera.Z > -3f))
            {
                // Ejected only on left-barrel shots, within the view frustum with a 10 unit
                // margin, and with camera Z above -3. The shell starts 3 units along the gun's
                // local X axis.
                FallingSprite spentShell = new FallingSprite(this.AbsolutePosition, "spent_shell");
                spentShell.WanderOn = false;
                spentShell.Physics.Position += Vector2.Transform(
                    Vector2.UnitX * 3f,
                    Matrix.CreateRotationZ(AbsoluteAngle));
                spentShell.Scale = 0.9f;
                spentShell.Physics.Angle = AbsoluteAngle;
                // Spin is random between -8 and 15. The shell is thrown at 30 to 80 units per
                // second, 1.3 radians off the gun angle, on top of the gun's own velocity plus a
                // random radial 20.
                spentShell.Physics.AngularVelocity = Utility.Random.Next_f(-8, 15);
                spentShell.Physics.Velocity = AbsoluteVelocity;
                spentShell.Physics.Velocity +=
                    Vector2.Transform(
                    -Vector2.UnitY * Utility.Random.Next_f(30f, 80f),
                    Matrix.CreateRotationZ(AbsoluteAngle + 1.3f));
                spentShell.Physics.Velocity += Utility.GetRandomRadialVelocity(20f);
                World.IntroduceNewParticle(spentShell);
            }

            // shake
            if (Object.ReferenceEquals(World.Camera.Target, this.RootParentAttachment))
            {
                World.Camera.Shake(0.1f); // 1/10th of a second
            }

            GimbalGameManager.SoundManager.Stop(mCueFireA);
        }
    }
}

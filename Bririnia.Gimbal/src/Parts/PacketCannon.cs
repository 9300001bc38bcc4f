/*
 * A packet cannon part driven by a delayed fire control. While a shot is imminent, Update grows
 * and brightens a lens flare at the muzzle. FireA then spawns a packet projectile with a small
 * spread, plus a muzzle flash, a smoke spark, camera shake for the watched ship and recoil. The
 * flare, flash and smoke decals are built in VirtualBuildDecals, which must run before Update
 * because Update dereferences the flare without a check.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using LidgrenNetwork = Lidgren.Network;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class PacketCannon : BaseGun, IDeserializationCallback
    {
        /// <summary>
        /// Used for both rate arguments of the delayed fire control and as the editor rate.
        /// </summary>
        private const float ROF = 3.2f;

        private static ComponentStaticData Data;

        [NonSerialized]
        private PacketMuzzleFlash mMuzzleFlash;

        [NonSerialized]
        private LensFlareDecal mChargeUpFlare;

        public PacketCannon() : base() { }
        public PacketCannon(Vector2 inPos) : base(inPos) {}
        public PacketCannon(Vector2 inPos, float inAng) :base(inPos, inAng) {}

        protected override  Component GetNewInstance()
        {
 	        return new PacketCannon();
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }

        protected override void InstantiateMembers()
        {
            base.InstantiateMembers();
            mMuzzlePoint = new Vector2(0, -26);
            // Update reads FireImminent and Position from this control to drive the charge-up
            // flare.
            mFireControl = new DelayedFireControl(ROF, ROF, Utility.GetTimeSpanInSeconds(.1f));
        }
        public override void VirtualBuildDecals()
        {
            base.VirtualBuildDecals();
            // The flash sits at the same (0, -26) offset as mMuzzlePoint.
            mMuzzleFlash = new PacketMuzzleFlash(0, -26, .15f, 1.3f);
            AddGlowyDecalToThis(mMuzzleFlash);
            mSmoke = new VaporEmitter(.2f, 1, mMuzzlePoint.X, mMuzzlePoint.Y);
            AddDecalToThis(mSmoke);

            mChargeUpFlare = new LensFlareDecal(mMuzzlePoint, "round_flare");
            mChargeUpFlare.IsGlowy = true;
            mChargeUpFlare.Color = new Color(150, 255, 255);
            // This starting scale is overwritten by Update whenever a charge-up is shown.
            mChargeUpFlare.Scale = .6f;
            AddGlowyDecalToThis(mChargeUpFlare);
        }

        protected override void LoadStaticData()
        {
            Data = new ComponentStaticData(this);

            ComponentLevelStaticData.DisplayName = "Packet Cannon";
            ComponentLevelStaticData.ShortDisplayName = "Packet";
            ComponentLevelStaticData.Description =
                "The Packet Cannon fires a stream of thermonuclear energy \"Packets\". " +
                "Its potential to deal damage rapidly makes it well suited against " +
                "larger slow moving targets.";
            ComponentLevelStaticData.DescFunctionA = "Fire";
            ComponentLevelStaticData.UnitPrice = 240;
            ComponentLevelStaticData.RequiredRank = PlayerRank.Commodore;

            // FireControl
            ComponentLevelStaticData.EditorROF = ROF;
            ComponentLevelStaticData.EditorDamage = 75;

            ComponentLevelStaticData.OriginalPhysics = new Physics();

            ComponentLevelStaticData.AmmoType = AmmoType.PacketCharge;
            ComponentLevelStaticData.MaxAmmo = 24;
            ComponentLevelStaticData.ProjectileSpread = .03f;

            ComponentLevelStaticData.MaxHitPoints = 12;

            ComponentLevelStaticData.OriginalPhysics.Mass = 13;
            ComponentLevelStaticData.OriginalPhysics.Moment = 60000;

            ComponentLevelStaticData.RadarCrossSection = 0.1f;
            ComponentLevelStaticData.RCSBoostOnUsage = 2.0f;

            ComponentLevelStaticData.ForwardAeroFactor = 1.0f;
            ComponentLevelStaticData.SideAeroFactor = 1.0f;

            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(33, 28);
            LoadBaseTexture("packetgun");

            base.LoadStaticData();
        }

        public override void Update(GameTime gameTime)
        {
            // The flare is placed in world space every frame, at the muzzle offset rotated by the
            // absolute angle.
            mChargeUpFlare.Physics.Position = AbsolutePosition;
            mChargeUpFlare.Physics.Position += Vector2.Transform(mMuzzlePoint, Matrix.CreateRotationZ(AbsoluteAngle));
            // The flare shows only while a shot is imminent and the part is active, and only if
            // ammo of this type remains or the static MaxAmmo is zero; otherwise its alpha is
            // zeroed.
            if (mFireControl.FireImminent && Active &&
                (OwnerVehicle.AmmoManager.GetCount(ComponentLevelStaticData.AmmoType) > 0 || StaticData.MaxAmmo == 0))
            {
                // Both values follow the magnitude of the fire control's Position; e.g. a Position
                // of -0.5 gives alpha 0.3 and scale 0.2.
                mChargeUpFlare.Alpha = Math.Abs(mFireControl.Position) * .6f;
                mChargeUpFlare.Scale = Math.Abs(mFireControl.Position) * .4f;
            }
            else
            {
                mChargeUpFlare.Alpha = 0;
            }
            base.Update(gameTime);
        }

        public override void FireA(GameTime gameTime)
        {
            base.FireA(gameTime);

            GimbalGameManager.SoundManager.Play3D("packetcannon", World.Camera.Sound3DListener, SoundEmitter);
            
            if (mMuzzleFlash != null)
                mMuzzleFlash.Flash(gameTime);

            float fireAngle;
            fireAngle = AbsoluteAngle;
            // The spread offset comes from GetNetSyncedRandomishFloat, scaled by ProjectileSpread
            // (0.03).
            fireAngle += GetNetSyncedRandomishFloat() * StaticData.ProjectileSpread;
            
            Vector2 actualLaunchDirection = Vector2.Transform(Physics.Forward, Matrix.CreateRotationZ(fireAngle));
            // Both the launch direction and the muzzle offset use the spread angle, so the packet
            // origin also shifts slightly with the spread.
            Vector2 actualMuzzlePos = AbsolutePosition + Vector2.Transform(mMuzzlePoint, Matrix.CreateRotationZ(fireAngle));
            
            BaseProjectile packet;
            // The root vehicle's velocity is passed in alongside the launch direction.
            packet = new Packet(World, actualMuzzlePos, RootParentAttachment.Physics.Velocity, actualLaunchDirection, OwnerPlayer, this);
            packet.Physics.Angle = fireAngle;
            FireBullet(packet, gameTime);                                      
            
            const float sparkImpulse = 5.0f;
            const float sparkDelta = 20.0f;
            // One random value, scaled by 25, sets both size arguments of the spark; the first is
            // 0.2 times the second.
            float rando1 = Utility.Random.Next_f() * 25;
            Spark trailSpark = new Spark(
                actualMuzzlePos, "smoke",
                sparkImpulse,
                new Color(255, 255, 255, 100), new Color(255, 255, 255, 0),
                rando1 * .2f, rando1);
            trailSpark.On = true;
            // The smoke keeps 30% of the ship's velocity plus a push of 20 along the shot
            // direction.
            trailSpark.Physics.Velocity = RootParentAttachment.Physics.Velocity * .3f;
            trailSpark.Physics.Velocity += actualLaunchDirection * sparkDelta;
            World.IntroduceNewParticle(trailSpark, true);
            
            // Shake applies only when the camera follows this cannon's root vehicle.
            if (World.Camera.Target == RootParentAttachment)
                World.Camera.Shake(2.0f);
            packet.DoRecoil(this);

            // The cue held in mCueFireA is stopped after the packet sound has been started.
            GimbalGameManager.SoundManager.Stop(mCueFireA);
        }
    }
}

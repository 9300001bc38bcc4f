/*
 * Defines a light ammunition magazine part. Its static data sets the shop text, price, required
 * rank, hit points and physics, and loads the "mag_wun" texture. While it is on a vehicle,
 * ContributeAmmo raises the capacity and the stored count for four ammo types in the vehicle's
 * AmmoManager. UnContributeAmmo lowers only those capacities.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal.Parts
{
    #region "BulletMagazine"

    [Serializable]
    public sealed class BulletMagazine : Component
    {
        public BulletMagazine()
        {
        }
        public BulletMagazine(Vector2 inPos)
            : base(inPos)
        {
        }
        public BulletMagazine(Vector2 inPos, float inAng)
            : base(inPos, inAng)
        {
        }

        /// <summary>
        /// Returns a magazine built with the parameterless constructor, with no position or angle
        /// given.
        /// </summary>
        protected override Component GetNewInstance()
        {
            return new BulletMagazine();
        }

        /// <summary>
        /// Shared by every BulletMagazine. The ComponentLevelStaticData getter returns it directly,
        /// so the getter gives null until LoadStaticData has run once.
        /// </summary>
        static ComponentStaticData Data;
        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }
        protected override void LoadStaticData()
        {
            // Must be assigned before the lines below, since each of them writes through
            // ComponentLevelStaticData, which returns Data.
            Data = new ComponentStaticData(this);

            ComponentLevelStaticData.DisplayName = "Light Magazine";
            ComponentLevelStaticData.Description = "The Light Magazine allows a vehicle to carry extra light ammunition\n\n500 38mm Rounds\n400 41mm Rounds\n500 41mm HE Rounds\n100 Flak Rounds";
            ComponentLevelStaticData.UnitPrice = 160;
            ComponentLevelStaticData.RequiredRank = PlayerRank.Commander;

            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.MaxHitPoints = 20;
            ComponentLevelStaticData.OriginalPhysics.Mass = 22;
            ComponentLevelStaticData.OriginalPhysics.Moment = 60000;
            ComponentLevelStaticData.RadarCrossSection = .08f;
            ComponentLevelStaticData.ForwardAeroFactor = 2; // front
            ComponentLevelStaticData.SideAeroFactor = 2; 

            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(32, 32); // Image center of mass is different from vehicle center of mass;

            LoadBaseTexture("mag_wun");
            base.LoadStaticData();
        }



        /// <summary>
        /// Each ammo type gets a capacity increase and the same number of rounds, so a freshly
        /// added magazine is full. The four amounts (500, 400, 500, 100) match the counts listed in
        /// the Description in the same order.
        /// </summary>
        public override void ContributeAmmo()
        {
            OwnerVehicle.AmmoManager.RegisterCapacityChange(AmmoType.Bullet38mm, 500);
            OwnerVehicle.AmmoManager.AddOrRemoveAmmoCount(AmmoType.Bullet38mm, 500);
            OwnerVehicle.AmmoManager.RegisterCapacityChange(AmmoType.Bullet41mm, 400);
            OwnerVehicle.AmmoManager.AddOrRemoveAmmoCount(AmmoType.Bullet41mm, 400);
            OwnerVehicle.AmmoManager.RegisterCapacityChange(AmmoType.SmallBurst, 500);
            OwnerVehicle.AmmoManager.AddOrRemoveAmmoCount(AmmoType.SmallBurst, 500);
            OwnerVehicle.AmmoManager.RegisterCapacityChange(AmmoType.Flak, 100);
            OwnerVehicle.AmmoManager.AddOrRemoveAmmoCount(AmmoType.Flak, 100);
        }
        /// <summary>
        /// Takes back only the capacity, by the same four amounts. Unlike ContributeAmmo, it makes
        /// no AddOrRemoveAmmoCount call, so no rounds are removed here.
        /// </summary>
        public override void UnContributeAmmo()
        {
            OwnerVehicle.AmmoManager.RegisterCapacityChange(AmmoType.Bullet38mm, -500);
            OwnerVehicle.AmmoManager.RegisterCapacityChange(AmmoType.Bullet41mm, -400);
            OwnerVehicle.AmmoManager.RegisterCapacityChange(AmmoType.SmallBurst, -500);
            OwnerVehicle.AmmoManager.RegisterCapacityChange(AmmoType.Flak, -100);
        }
    }

    #endregion
}

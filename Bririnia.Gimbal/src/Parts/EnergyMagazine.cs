/*
 * Defines a passive vehicle part that enlarges and fills the owner's stores of three energy
 * ammunition types. Its shop and physics values live in one static data object shared by every
 * instance. ContributeAmmo adds 50 energy charges, 80 railshot and 100 packet charges, raising
 * capacity and count by the same amounts. UnContributeAmmo lowers only the capacities by those
 * amounts.
 */
using System;
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class EnergyMagazine : Component
    {
        /// <summary>
        /// Shared by all Energy Magazines. LoadStaticData replaces it, and instances read it
        /// through ComponentLevelStaticData.
        /// </summary>
        private static ComponentStaticData Data;

        public EnergyMagazine()
            : base()
        {
        }

        public EnergyMagazine(Vector2 inPos)
            : base(inPos)
        {
        }

        public EnergyMagazine(Vector2 inPos, float inAng)
            : base(inPos, inAng)
        {
        }

        protected override Component GetNewInstance()
        {
            return new EnergyMagazine();
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }

        protected override void LoadStaticData()
        {
            Data = new ComponentStaticData(this);
            ComponentLevelStaticData.DisplayName = "Energy Magazine";
            // The counts in this text repeat the amounts in ContributeAmmo and UnContributeAmmo,
            // so changing one means changing the other.
            ComponentLevelStaticData.Description = "The Energy Magazine allows a vehicle to carry extra energy charges for beam, rail, and packet weapons.\n\n50 Charges\n80 Railshot\n100 Packets";
            ComponentLevelStaticData.UnitPrice = 280;
            ComponentLevelStaticData.RequiredRank = PlayerRank.Captain;
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.MaxHitPoints = 25;
            ComponentLevelStaticData.OriginalPhysics.Mass = 20;
            ComponentLevelStaticData.OriginalPhysics.Moment = 60000;
            ComponentLevelStaticData.RadarCrossSection = 0.08f;
            ComponentLevelStaticData.ForwardAeroFactor = 2;
            ComponentLevelStaticData.SideAeroFactor = 2;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(32f, 32f);
            LoadBaseTexture("mag_five");
            base.LoadStaticData();
        }

        public override void ContributeAmmo()
        {
            // For each type, capacity is raised and then the same amount is added, so a fitted
            // magazine arrives full.
            OwnerVehicle.AmmoManager.RegisterCapacityChange(AmmoType.EnergyCharge, 50);
            OwnerVehicle.AmmoManager.AddOrRemoveAmmoCount(AmmoType.EnergyCharge, 50);
            OwnerVehicle.AmmoManager.RegisterCapacityChange(AmmoType.RailShot, 80);
            OwnerVehicle.AmmoManager.AddOrRemoveAmmoCount(AmmoType.RailShot, 80);
            OwnerVehicle.AmmoManager.RegisterCapacityChange(AmmoType.PacketCharge, 100);
            OwnerVehicle.AmmoManager.AddOrRemoveAmmoCount(AmmoType.PacketCharge, 100);
        }

        public override void UnContributeAmmo()
        {
            // Only capacities are reduced here. This method does not change the ammo counts.
            OwnerVehicle.AmmoManager.RegisterCapacityChange(AmmoType.EnergyCharge, -50);
            OwnerVehicle.AmmoManager.RegisterCapacityChange(AmmoType.RailShot, -80);
            OwnerVehicle.AmmoManager.RegisterCapacityChange(AmmoType.PacketCharge, -100);
        }
    }
}

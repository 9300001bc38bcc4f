/*
 * Defines the shell magazine part. Besides the usual static data block, which LoadStaticData fills
 * and every instance shares, it adds carrying room to its owner vehicle's ammo manager.
 * ContributeAmmo raises capacity for three ammo types and adds the same count of rounds.
 * UnContributeAmmo lowers the capacity by the same amounts but removes no rounds.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class ShellMagazine : Component
    {
        //==========================================================================================================
        // Static Data
        //==========================================================================================================
        static ComponentStaticData Data;

        public ShellMagazine()
            : base()
        { }
        public ShellMagazine(Vector2 inPos)
            : base(inPos)
        { }
        public ShellMagazine(Vector2 inPos, float inAng)
            : base(inPos, inAng)
        { }

        protected override Component GetNewInstance()
        {
            return new ShellMagazine();
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }

        protected override void LoadStaticData()
        {
            // Assigned first, since every line below reads it back through the
            // ComponentLevelStaticData getter.
            Data = new ComponentStaticData(this);
            ComponentLevelStaticData.DisplayName = "Shell Magazine";
            ComponentLevelStaticData.Description = "The Shell Magazine allows a vehicle to carry extra of shell ammo.\n\n120 120mm Shells\n180 50mm Shells\n280 Burst Rounds";
            ComponentLevelStaticData.UnitPrice = 210;
            // Sets a required rank, which no other part shown here does.
            ComponentLevelStaticData.RequiredRank = PlayerRank.Commodore;
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.MaxHitPoints = 11;
            ComponentLevelStaticData.OriginalPhysics.Mass = 14;
            ComponentLevelStaticData.OriginalPhysics.Moment = 40000;
            ComponentLevelStaticData.RadarCrossSection = .08f;
            ComponentLevelStaticData.ForwardAeroFactor = 2;
            ComponentLevelStaticData.SideAeroFactor = 2;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(32.0f, 32.0f);

            LoadBaseTexture("mag_too");

            base.LoadStaticData();
        }

        /// <summary>
        /// For each type, capacity is registered before the matching count is added; the amounts
        /// (120, 180, 280) match the figures in the description text.
        /// </summary>
        public override void ContributeAmmo()
        {
            this.OwnerVehicle.AmmoManager.RegisterCapacityChange(AmmoType.Shell120mm, 120);
            this.OwnerVehicle.AmmoManager.AddOrRemoveAmmoCount(AmmoType.Shell120mm, 120);

            this.OwnerVehicle.AmmoManager.RegisterCapacityChange(AmmoType.Shell50mm, 180);
            this.OwnerVehicle.AmmoManager.AddOrRemoveAmmoCount(AmmoType.Shell50mm, 180);

            this.OwnerVehicle.AmmoManager.RegisterCapacityChange(AmmoType.AirBurst, 280);
            this.OwnerVehicle.AmmoManager.AddOrRemoveAmmoCount(AmmoType.AirBurst, 280);
        }
        /// <summary>
        /// Only capacity is reduced here; no AddOrRemoveAmmoCount call takes back the rounds
        /// ContributeAmmo added. Each delta is the negative of the one ContributeAmmo registered,
        /// so contributing and then uncontributing leaves capacity where it was.
        /// </summary>
        public override void UnContributeAmmo()
        {
            this.OwnerVehicle.AmmoManager.RegisterCapacityChange(AmmoType.Shell120mm, -120);
            this.OwnerVehicle.AmmoManager.RegisterCapacityChange(AmmoType.Shell50mm, -180);
            this.OwnerVehicle.AmmoManager.RegisterCapacityChange(AmmoType.AirBurst, -280);
        }
    }
}

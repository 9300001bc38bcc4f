/*
  ####  # #    # #####  #      ######      ####  # ###### #    # ##### 
 #      # ##  ## #    # #      #          #      # #      #    #   #   
  ####  # # ## # #    # #      #####       ####  # #####  #    #   #   
      # # #    # #####  #      #               # # #      #    #   #   
 #    # # #    # #      #      #          #    # # #       #  #    #   
  ####  # #    # #      ###### ######      ####  # #        ##     #   
*/

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Bririnia.Crude;
using System.Runtime.Serialization;

namespace Bririnia.Gimbal.Parts
{
    /// <summary>
    /// A gun-derived part that fires nothing. It has no ammo type, zero ammo and spread, and shows
    /// a rate of fire and damage of 0 in the editor, so all it adds is an aiming direction like a
    /// weapon's. It weighs 1 and costs 5.
    /// </summary>
    [Serializable]
    public sealed class SimpleSight : BaseGun, IDeserializationCallback
    {
        public SimpleSight() : base() { }
        public SimpleSight(Vector2 inPos) : base(inPos) { }
        public SimpleSight(Vector2 inPos, float inAng) : base(inPos, inAng) { }

        /// <summary>
        /// Uses the parameterless constructor, so the copy starts with no position or angle.
        /// </summary>
        protected override Component GetNewInstance()
        {
            return new SimpleSight();
        }

        /// <summary>
        /// One static block shared by every SimpleSight, replaced on each LoadStaticData call.
        /// </summary>
        static ComponentStaticData Data;
        protected override ComponentStaticData ComponentLevelStaticData { get { return Data; } }

        protected override void LoadStaticData()
        {
            // Assigned first, because all following lines go through ComponentLevelStaticData,
            // which returns this field.
            Data = new ComponentStaticData(this);

            ComponentLevelStaticData.DisplayName = "Sight";
            // VehicleToolTip shows the short name whenever it is non-empty, so tooltips show
            // "Sight".
            ComponentLevelStaticData.ShortDisplayName = "Sight";
            ComponentLevelStaticData.Description = "This is a simple sight. It displays an aiming direction on the HUD, as would a weapon.";
            ComponentLevelStaticData.UnitPrice = 5;
            // These zero values are what the editor shows for rate of fire and damage.
            ComponentLevelStaticData.EditorROF = 0;
            ComponentLevelStaticData.EditorDamage = 0;

            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.AmmoType = AmmoType.None;
            ComponentLevelStaticData.MaxAmmo = 0;
            ComponentLevelStaticData.ProjectileSpread = 0;
            ComponentLevelStaticData.MaxHitPoints = 40;
            ComponentLevelStaticData.OriginalPhysics.Mass = 1f;
            ComponentLevelStaticData.OriginalPhysics.Moment = 4000f;
            ComponentLevelStaticData.RadarCrossSection = 0f;
            // Using the sight adds no radar boost, and its base radar cross section is zero as
            // well.
            ComponentLevelStaticData.RCSBoostOnUsage = 0f;
            ComponentLevelStaticData.ForwardAeroFactor = 0.1f;
            ComponentLevelStaticData.SideAeroFactor = 0.1f;
            // The horizontal centre of mass is 15.5, half a pixel off a whole-number column.
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(15.5f, 16);

            LoadBaseTexture("sight");
            base.LoadStaticData();
        }
    }
}

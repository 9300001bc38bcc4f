/*
  ####  # #####  
 #    # # #    # 
 #      # #####  
 #  ### # #    # 
 #    # # #    # 
  ####  # #####  
*/

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Bririnia.Crude;

namespace Bririnia.Gimbal.Parts
{
    /// <summary>
    /// A debris part with minimal stats: price 1, 20 hit points, zero radar cross section and aero
    /// factors of 4. It is stored in one static block that every Gib1 shares.
    /// </summary>
    [Serializable]
    public sealed class Gib1 : Component
    {
        public Gib1() : base() { }
        public Gib1(Vector2 inPos) : base(inPos) { }
        public Gib1(Vector2 inPos, float inAng) : base(inPos, inAng) { }

        /// <summary>
        /// Built with the parameterless constructor, so the new gib has no position or angle of its
        /// own.
        /// </summary>
        protected override Component GetNewInstance() { return new Gib1(); }

        /// <summary>
        /// Shared by all Gib1 objects and replaced each time LoadStaticData runs.
        /// </summary>
        static ComponentStaticData Data;
        protected override ComponentStaticData ComponentLevelStaticData { get { return Data; } }

        protected override void LoadStaticData()
        {
            // Assigned before the property reads below, since ComponentLevelStaticData simply
            // returns this field.
            Data = new ComponentStaticData(this);
            
            ComponentLevelStaticData.DisplayName = "Gib";
            ComponentLevelStaticData.Description = "";
            ComponentLevelStaticData.UnitPrice = 1;

            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.MaxHitPoints = 20f;
            ComponentLevelStaticData.OriginalPhysics.Mass = 20f;
            ComponentLevelStaticData.OriginalPhysics.Moment = 80000;
            // A zero radar cross section means the gib adds nothing to radar returns.
            ComponentLevelStaticData.RadarCrossSection = 0f;
            ComponentLevelStaticData.ForwardAeroFactor = 4f;
            ComponentLevelStaticData.SideAeroFactor = 4f;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(16, 16);

            // The texture loads before base.LoadStaticData, which runs last.
            LoadBaseTexture("gib1");
            base.LoadStaticData();
        }
    }
}

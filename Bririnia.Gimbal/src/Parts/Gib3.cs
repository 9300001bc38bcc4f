/*
 * Defines a small gib part whose stats live in a static ComponentStaticData shared by all Gib3
 * instances: 20 hit points, mass 20, zero radar cross-section, aero factors of 4, a center of mass
 * at (16,16) and the Gib3 texture.
 */
using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class Gib3 : Component
    {
        private static ComponentStaticData Data;

        public Gib3() { }
        public Gib3(Vector2 inPos) : base(inPos) { }
        public Gib3(Vector2 inPos, float inAng) : base(inPos, inAng) { }

        protected override Component GetNewInstance()
        {
            return new Gib3();
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }

        protected override void LoadStaticData()
        {
            // Data must be assigned first, because the lines below reach it through
            // ComponentLevelStaticData, which returns this field.
            Data = new ComponentStaticData(this);
            ComponentLevelStaticData.DisplayName = "Gib";
            ComponentLevelStaticData.Description = "";
            ComponentLevelStaticData.UnitPrice = 1;
            // OriginalPhysics is created before Mass, Moment and ImageCenterOfMass are set on it.
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.MaxHitPoints = 20.0f;
            ComponentLevelStaticData.OriginalPhysics.Mass = 20f;
            ComponentLevelStaticData.OriginalPhysics.Moment = 80000.0f;
            ComponentLevelStaticData.RadarCrossSection = 0f;
            ComponentLevelStaticData.ForwardAeroFactor = 4;
            ComponentLevelStaticData.SideAeroFactor = 4;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(16, 16);
            
            LoadBaseTexture("Gib3");

            // The base call runs last, after every field and the texture are in place.
            base.LoadStaticData();
        }
    }
}

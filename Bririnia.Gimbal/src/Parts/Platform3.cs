/*
 * Defines a small structural span part with no behavior beyond its stats. GetNewInstance supplies
 * blank instances, and LoadStaticData fills one static data object shared by all instances and
 * read back through ComponentLevelStaticData.
 */
using System;

using System.Xml.Serialization;

using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal.Parts
{
    [Serializable()]
    public sealed class Platform3 : Component
    {
        /// <summary>
        /// One object for all instances, replaced whenever LoadStaticData runs.
        /// </summary>
        private static ComponentStaticData Data;

        public Platform3() { }
        
        public Platform3(Vector2 inPos) : base(inPos)
        {
        }

        public Platform3(Vector2 inPos, float inAng) : base(inPos, inAng)
        {
        }

        protected override Component GetNewInstance()
        {
            return new Platform3();
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }


        protected override void LoadStaticData()
        {
            // Assigned before any write, since each following line goes through
            // ComponentLevelStaticData, which returns this field.
            Data = new ComponentStaticData(this);
            ComponentLevelStaticData.DisplayName = "Small Span";
            ComponentLevelStaticData.Description = "Use spans to expand your airframe.";
            ComponentLevelStaticData.UnitPrice = 34;
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.MaxHitPoints = 40;
            ComponentLevelStaticData.OriginalPhysics.Mass = 10;
            ComponentLevelStaticData.OriginalPhysics.Moment = 72000;
            ComponentLevelStaticData.RadarCrossSection = 0.3f;
            ComponentLevelStaticData.ForwardAeroFactor = 3;
            ComponentLevelStaticData.SideAeroFactor = 3;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(32, 32);
            LoadBaseTexture("platform_three");
            // Called last, once every field and the texture are set.
            base.LoadStaticData();
        }
    }
}

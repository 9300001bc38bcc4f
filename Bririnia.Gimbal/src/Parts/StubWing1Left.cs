/*
 * Defines a left stub-wing platform part that costs 60 and requires Commodore rank. Its stats live
 * in a static ComponentStaticData shared by every instance and are filled in LoadStaticData before
 * the base call.
 */
using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class StubWing1Left : Component
    {
        private static ComponentStaticData Data;

        public StubWing1Left() { }
        public StubWing1Left(Vector2 inPos) : base(inPos) { }
        public StubWing1Left(Vector2 inPos, float inAng) : base(inPos, inAng) { }

        /// <summary>
        /// Returns a blank instance through the parameterless constructor, so position and angle
        /// are not passed on.
        /// </summary>
        protected override Component GetNewInstance()
        {
            return new StubWing1Left();
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }

        protected override void LoadStaticData()
        {
            // Assigned first because every following line reads it back through
            // ComponentLevelStaticData.
            Data = new ComponentStaticData(this);
            ComponentLevelStaticData.DisplayName = "Stub Wing Platform";
            ComponentLevelStaticData.Description = "Use platforms to expand your airframe.";
            ComponentLevelStaticData.UnitPrice = 60;
            ComponentLevelStaticData.RequiredRank = PlayerRank.Commodore;
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.MaxHitPoints = 50.0f;
            // Compared with Gib3 (mass 20, moment 80000, aero factors 4), this part is lighter at
            // 14 but has a higher moment of 104000 and lower aero factors of 2.
            ComponentLevelStaticData.OriginalPhysics.Mass = 14f;
            ComponentLevelStaticData.OriginalPhysics.Moment = 104000.0f;
            ComponentLevelStaticData.RadarCrossSection = 0.3f;
            ComponentLevelStaticData.ForwardAeroFactor = 2f;
            ComponentLevelStaticData.SideAeroFactor = 2f;
            // The center of mass is given in image coordinates for the wing_stub_left texture
            // loaded next.
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(39, 37);

            LoadBaseTexture("wing_stub_left");

            base.LoadStaticData();
        }
    }
}

/*
 * Defines a buyable right-hand wing platform that a Captain can buy for 90. LoadStaticData fills
 * the class's single shared static data block with 90 hit points, mass 24, moment 240000, radar
 * cross section 0.7 and forward and side aero factors of 5, then loads the texture and calls the
 * base class last.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Bririnia.Crude;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class Wing1Right : Component
    {
        public Wing1Right() : base() { }
        public Wing1Right(Vector2 inPos) : base(inPos) { }
        public Wing1Right(Vector2 inPos, float inAng) : base(inPos, inAng) { }

        protected override Component GetNewInstance() { return new Wing1Right(); }

        /// <summary>
        /// Static, so all Wing1Right objects share one block. Each LoadStaticData call rebuilds it.
        /// </summary>
        static ComponentStaticData Data;
        protected override ComponentStaticData ComponentLevelStaticData { get { return Data; } }

        protected override void LoadStaticData()
        {
            // Must be set before the ComponentLevelStaticData reads below, because that property
            // just returns this field.
            Data = new ComponentStaticData(this);

            ComponentLevelStaticData.DisplayName = "Wing Platform";
            ComponentLevelStaticData.Description = "Use platforms to expand your airframe.";
            ComponentLevelStaticData.UnitPrice = 90;
            ComponentLevelStaticData.RequiredRank = PlayerRank.Captain;

            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.MaxHitPoints = 90f;
            // At mass 24 it is lighter than the armor part, but it has the same moment of 240000.
            ComponentLevelStaticData.OriginalPhysics.Mass = 24f;
            ComponentLevelStaticData.OriginalPhysics.Moment = 240000;
            ComponentLevelStaticData.RadarCrossSection = 0.7f;
            ComponentLevelStaticData.ForwardAeroFactor = 5f;
            ComponentLevelStaticData.SideAeroFactor = 5f;
            // The centre of mass is given in the texture's coordinate space.
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(49f, 35f);

            LoadBaseTexture("wing_big_right");
            base.LoadStaticData();
        }
    }
}

/*
 * Defines the right-hand stub wing platform part. All instances share one static data block,
 * filled with fixed physics and texture values by LoadStaticData.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class StubWing1Right : Component
    {
        /// <summary>
        /// Shared by every StubWing1Right and replaced each time LoadStaticData runs.
        /// </summary>
        static ComponentStaticData Data;

        public StubWing1Right() : base() { }
        public StubWing1Right(Vector2 inPos) : base(inPos) { }
        public StubWing1Right(Vector2 inPos, float inAng) : base(inPos, inAng) { }

        /// <summary>
        /// Gives the Component base a blank instance of this exact type.
        /// </summary>
        protected override Component GetNewInstance()
        {
            return new StubWing1Right();
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }


        /// <summary>
        /// Data is assigned before any ComponentLevelStaticData access. OriginalPhysics exists
        /// before Mass and Moment are set, and base.LoadStaticData runs after the texture is
        /// loaded.
        /// </summary>
        protected override void LoadStaticData()
        {
            Data = new ComponentStaticData(this);
            ComponentLevelStaticData.DisplayName = "Stub Wing Platform";
            ComponentLevelStaticData.Description = "Use platforms to expand your airframe.";
            ComponentLevelStaticData.UnitPrice = 60;
            ComponentLevelStaticData.RequiredRank = PlayerRank.Commodore;
            
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.MaxHitPoints = 50;

            ComponentLevelStaticData.OriginalPhysics.Mass = 14.0f;
            ComponentLevelStaticData.OriginalPhysics.Moment = 104000;

            ComponentLevelStaticData.RadarCrossSection = 0.3f;
            ComponentLevelStaticData.ForwardAeroFactor = 2f;
            ComponentLevelStaticData.SideAeroFactor = 2f;

            // The center of mass is given as a point on the wing_stub_right image.
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(24f, 37f);

            LoadBaseTexture("wing_stub_right");

            base.LoadStaticData();

        }

    }
}

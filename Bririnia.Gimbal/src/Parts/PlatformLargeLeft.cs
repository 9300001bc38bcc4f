/*
 * Defines a large platform part sold for 120 and locked to the Captain rank, with fixed mass,
 * moment, hit points and drag. All of its stats live in one static ComponentStaticData shared by
 * every instance, which LoadStaticData fills before handing over to the base class.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class PlatformLargeLeft : Component
    {
        private static ComponentStaticData Data;

        public PlatformLargeLeft()
            : base()
        {
        }

        public PlatformLargeLeft(Vector2 inPos)
            : base(inPos)
        {
        }

        public PlatformLargeLeft(Vector2 inPos, float inAng)
            : base(inPos, inAng)
        {
        }

        protected override Component GetNewInstance()
        {
            return new PlatformLargeLeft();
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return PlatformLargeLeft.Data; }
        }
        
        protected override void LoadStaticData()
        {
            // Assigning Data first makes ComponentLevelStaticData return the new object, so the
            // writes below land in it. OriginalPhysics must exist before Mass and Moment are set
            // on it.
            Data = new ComponentStaticData(this);
            ComponentLevelStaticData.DisplayName = "Platform Type W";
            ComponentLevelStaticData.Description = "Use platforms to expand your airframe.";
            ComponentLevelStaticData.UnitPrice = 120;
            ComponentLevelStaticData.RequiredRank = Gimbal.PlayerRank.Captain;
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.MaxHitPoints = 140f;
            ComponentLevelStaticData.OriginalPhysics.Mass = 50f;
            ComponentLevelStaticData.OriginalPhysics.Moment = 360000f;
            ComponentLevelStaticData.RadarCrossSection = 0.9f;
            ComponentLevelStaticData.ForwardAeroFactor = 8f;
            ComponentLevelStaticData.SideAeroFactor = 8f;
            // Centre of mass in the coordinates of the platform_large_left image loaded next.
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(42, 61);
            LoadBaseTexture("platform_large_left");
            base.LoadStaticData();
        }
    }
}

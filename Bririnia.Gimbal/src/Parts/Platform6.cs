/*
 * Defines the octagon platform part. Its shared static data is filled in once by LoadStaticData
 * and read through ComponentLevelStaticData by every instance.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class Platform6 : Component
    {
        /// <summary>
        /// One block shared by every Platform6. LoadStaticData replaces it with a new one each time
        /// it runs.
        /// </summary>
        static ComponentStaticData Data;

        public Platform6() : base() { }
        public Platform6(Vector2 inPos) : base(inPos) { }
        public Platform6(Vector2 inPos, float inAng) : base(inPos, inAng) { }

        /// <summary>
        /// Gives the Component base a blank instance of this exact type.
        /// </summary>
        protected override Component GetNewInstance()
        {
            return new Platform6();
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }


        /// <summary>
        /// Data is assigned first because ComponentLevelStaticData reads it. OriginalPhysics is
        /// created before Mass and Moment are set on it. base.LoadStaticData runs last, after the
        /// texture is loaded.
        /// </summary>
        protected override void LoadStaticData()
        {
            Data = new ComponentStaticData(this);
            ComponentLevelStaticData.DisplayName = "Octagon Platform";
            ComponentLevelStaticData.Description = "Use platforms to expand your airframe.";
            ComponentLevelStaticData.UnitPrice = 34;
            ComponentLevelStaticData.RequiredRank = PlayerRank.Commander;
            
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.MaxHitPoints = 45;

            ComponentLevelStaticData.OriginalPhysics.Mass = 12.0f;
            ComponentLevelStaticData.OriginalPhysics.Moment = 48000;

            ComponentLevelStaticData.RadarCrossSection = 0.3f;
            ComponentLevelStaticData.ForwardAeroFactor = 3f;
            ComponentLevelStaticData.SideAeroFactor = 3f;

            // The center of mass is given as a point on the platform_six image.
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(31.5f, 31.5f);

            LoadBaseTexture("platform_six");

            base.LoadStaticData();

        }

    }
}

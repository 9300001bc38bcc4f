/*
 * Defines a structural platform part with no behavior of its own. Its constructors pass position
 * and angle on to Component, and GetNewInstance supplies a blank instance for cloning.
 * LoadStaticData sets the stats shared by every platform (42 hit points, mass 14, radar cross
 * section 0.3, aero factors 3) and the platform_too texture.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class Platform2 : Component
    {
        #region Common

        /// <summary>
        /// Shared by all instances. LoadStaticData fills it and ComponentLevelStaticData returns
        /// it.
        /// </summary>
        private static ComponentStaticData Data;

        #endregion

        #region Constructors

        public Platform2() : base()
        {
        }

        public Platform2(Vector2 inPos) : base(inPos)
        {
        }

        public Platform2(Vector2 inPos, float inAng) : base(inPos, inAng)
        {
        }

        #endregion

        #region Clone/Initialize

        protected override Component GetNewInstance()
        {
            return new Platform2();
        }

        #endregion

        #region Stats

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }

        protected override void LoadStaticData()
        {
            // Assigned before anything else, because every following line writes through
            // ComponentLevelStaticData, which reads Data.
            Data = new ComponentStaticData(this);

            ComponentLevelStaticData.DisplayName = "Basic Platform";
            ComponentLevelStaticData.Description = "Use platforms to expand your airframe.";
            ComponentLevelStaticData.UnitPrice = 32;
            ComponentLevelStaticData.OriginalPhysics = new Physics();

            ComponentLevelStaticData.MaxHitPoints = 42.0f;
            ComponentLevelStaticData.OriginalPhysics.Mass = 14.0f;
            ComponentLevelStaticData.OriginalPhysics.Moment = 80000.0f;
            ComponentLevelStaticData.RadarCrossSection = 0.3f;
            ComponentLevelStaticData.ForwardAeroFactor = 3.0f;
            ComponentLevelStaticData.SideAeroFactor = 3.0f;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(32.0f, 33.0f);

            LoadBaseTexture("platform_too");

            // The base call comes last, after the stats and the texture are set.
            base.LoadStaticData();
        }

        #endregion
    }
}

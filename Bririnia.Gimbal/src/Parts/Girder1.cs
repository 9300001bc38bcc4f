/*
 * Airframe extension part with no behavior of its own beyond its shared per-type static data. That
 * data holds the name, a price of 34, hit points, mass, moment, radar cross section, aero factors
 * and the image's center of mass.
 */
using System;
using Microsoft.Xna.Framework;


namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class Girder1 : Component
    {
        /// <summary>
        /// Static, so all Girder1 instances share one data object, which each LoadStaticData call
        /// replaces.
        /// </summary>
        static ComponentStaticData Data;

        public Girder1() { }
        public Girder1(Vector2 inPos)
            : base(inPos)
        {
        }
        public Girder1(Vector2 inPos, float inAng)
            : base(inPos, inAng)
        {
        }

        /// <summary>
        /// Gives the base class a blank instance built with the parameterless constructor.
        /// </summary>
        protected override Component GetNewInstance()
        {
            return new Girder1();
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }

        protected override void LoadStaticData()
        {
            // Data must be assigned first, because every following line writes through
            // ComponentLevelStaticData, which returns Data.
            Data = new ComponentStaticData(this);

            ComponentLevelStaticData.DisplayName = "Extension";
            ComponentLevelStaticData.Description = "Use extensions to expand your vehicle's airframe.";

            ComponentLevelStaticData.UnitPrice = 34;

            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.MaxHitPoints = 30;
            ComponentLevelStaticData.OriginalPhysics.Mass = 12;
            ComponentLevelStaticData.OriginalPhysics.Moment = 120000;
            ComponentLevelStaticData.RadarCrossSection = .3f;
            ComponentLevelStaticData.ForwardAeroFactor = 3f;
            ComponentLevelStaticData.SideAeroFactor = 3f;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(32, 48);

            LoadBaseTexture("girder_too");

            // The base call comes after all fields are filled in.
            base.LoadStaticData();
        }
    }
}

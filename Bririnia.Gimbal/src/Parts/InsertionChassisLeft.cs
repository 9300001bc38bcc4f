/*
 * Defines a structural strut part. Building its decals starts a vapor emitter that runs for ten
 * seconds as a short-lived decal. LoadStaticData fills a static record shared by every instance
 * with the strut's hit points, physics, aero factors, fire-effect frequency and texture, then
 * calls the base loader.
 */
using System;
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal.Parts
{
    /// <summary>
    /// This is a cool ship hul.
    /// </summary>
    [Serializable]
    public sealed class InsertionChassisLeft : Component
    {
        #region Fields

        /// <summary>
        /// Shared by all instances and replaced by each LoadStaticData call.
        /// </summary>
        static ComponentStaticData Data;
        #endregion
        #region Initialization

        public InsertionChassisLeft() {}

        public InsertionChassisLeft(Vector2 inPos) : base(inPos)
        {

        }

        public override void VirtualBuildDecals()
        {
            base.VirtualBuildDecals();

            VaporEmitter v = new VaporEmitter(1, 1, -35, 50);
            // Vapating is started before the emitter is added, and the emitter is added as
            // short-lived rather than with AddDecalToThis.
            v.Vapate(Utility.GetTimeSpanInSeconds(10), true);
            AddShortLivedDecalToThis(v);
        }

        protected override Component GetNewInstance()
        {
            return new InsertionChassisLeft();
        }
        #endregion

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }

        protected override void LoadStaticData()
        {
            // Written unqualified, but this is the same static field that the
            // ComponentLevelStaticData getter returns.
            Data = new ComponentStaticData(this);
            ComponentLevelStaticData.DisplayName = "Insertion Chassis Left Strut";
            ComponentLevelStaticData.Description = "";
            ComponentLevelStaticData.UnitPrice = 1;
            ComponentLevelStaticData.OriginalPhysics = new Physics();

            ComponentLevelStaticData.MaxHitPoints = 900;
            ComponentLevelStaticData.OriginalPhysics.Mass = 40;
            ComponentLevelStaticData.OriginalPhysics.Moment = 320000;
            ComponentLevelStaticData.RadarCrossSection = 0.7f;
            ComponentLevelStaticData.ForwardAeroFactor = 1;
            ComponentLevelStaticData.SideAeroFactor = 20;
            // The centre of mass is low in the image at (64, 168), not at the image centre.
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(64, 168);
            ComponentLevelStaticData.FireEffectFrequency = 500000;
            LoadBaseTexture("insertionchassis_left");

            // Called after every value and the texture are set.
            base.LoadStaticData();
        }
    }
}

/*
 * Structural right-hand strut of the insertion chassis. Its shared static data gives a unit price
 * of 1, 900 hit points and a side aero factor of 20. When its decals are built, it also attaches a
 * short-lived VaporEmitter that vapates for 10 s.
 */
using System;
using Microsoft.Xna.Framework;
using Bririnia.Crude;


namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class InsertionChassisRight : Component
    {
        /// <summary>
        /// Shared by all instances and replaced on each LoadStaticData call.
        /// </summary>
        static ComponentStaticData Data;

        public InsertionChassisRight() { }
        public InsertionChassisRight(Vector2 inPos)
            : base(inPos)
        { }

        public override void VirtualBuildDecals()
        {
            base.VirtualBuildDecals();

            // Added after the base decals, as a short-lived decal on this component.
            VaporEmitter vapor = new VaporEmitter(1f, 1f, 35f, 50f);
            vapor.Vapate(Utility.GetTimeSpanInSeconds(10), true);
            AddShortLivedDecalToThis(vapor);
        }

        protected override Component GetNewInstance()
        {
            return new InsertionChassisRight();
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }

        protected override void LoadStaticData()
        {
            // Data is set first because every following line writes through
            // ComponentLevelStaticData, which returns Data.
            Data = new ComponentStaticData(this);

            ComponentLevelStaticData.DisplayName = "Insertion Chassis Right Strut";
            ComponentLevelStaticData.Description = "";

            ComponentLevelStaticData.UnitPrice = 1;

            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.MaxHitPoints = 900;
            ComponentLevelStaticData.OriginalPhysics.Mass = 40;
            ComponentLevelStaticData.OriginalPhysics.Moment = 320000;
            ComponentLevelStaticData.RadarCrossSection = .7f;
            ComponentLevelStaticData.ForwardAeroFactor = 1f;
            ComponentLevelStaticData.SideAeroFactor = 20f;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(64, 168);
            ComponentLevelStaticData.FireEffectFrequency = 5e5f;

            LoadBaseTexture("insertionchassis_right");

            base.LoadStaticData();
        }
    }
}

/*
 * Defines a large hull component that shares one set of class-wide static data and dresses each
 * instance with lights and a wave effect. LoadStaticData creates that data once for the class and
 * fills in name, price, rank, physics, sensor, aerodynamic, sound and camera values. The
 * ComponentLevelStaticData getter then hands the same data to every Beast. VirtualBuildDecals adds
 * one blinking light, three strobes and a MachWave decal on top of the base decals.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class Beast : Component
    {
        /// <summary>
        /// Shared by all Beast instances; it is null until LoadStaticData runs, and the
        /// ComponentLevelStaticData override returns it.
        /// </summary>
        private static ComponentStaticData Data;

        public Beast()
            : base()
        {
        }

        public Beast(Vector2 inPos)
            : base(inPos)
        {
        }

        protected override Component GetNewInstance()
        {
            return new Beast();
        }

        public override void VirtualBuildDecals()
        {
            base.VirtualBuildDecals();

            EasyAddBlinky(145, 151);
            // The three strobes use the same values except the fourth argument (0, 2, 2.3f); the
            // positions are given in image pixels through ImagePos.
            AddGlowyDecalToThis(new Strobe(ImagePos(153, 120), 0.5f, 3f, 0, 0.15f));

            AddGlowyDecalToThis(new Strobe(ImagePos(127, 73), 0.5f, 3f, 2, 0.15f));
            AddGlowyDecalToThis(new Strobe(ImagePos(105, 157), 0.5f, 3f, 2.3f, 0.15f));

            MachWave mw = new MachWave(new Vector2(0, 0));
            AddDecalToThis(mw);
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Beast.Data; }
        }

        protected override void LoadStaticData()
        {
            // This must be assigned first, because every ComponentLevelStaticData line below reads
            // Beast.Data through the getter.
            Beast.Data = new ComponentStaticData(this);

            ComponentLevelStaticData.DisplayName = "Beast Platform";
            ComponentLevelStaticData.Description = "The ZR5 platform is designed primarily for a low sensor signature, allowing it to penetrate deeply into enemy airspace without detection.";
            ComponentLevelStaticData.UnitPrice = 610;
            ComponentLevelStaticData.RequiredRank = PlayerRank.Commander;
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.MaxHitPoints = 350f;
            ComponentLevelStaticData.OriginalPhysics.Mass = 310f;
            ComponentLevelStaticData.OriginalPhysics.Moment = 1.4e6f;
            ComponentLevelStaticData.RadarCrossSection = 0.3f;
            ComponentLevelStaticData.ForwardAeroFactor = 18.0f;
            ComponentLevelStaticData.SideAeroFactor = 90.0f;
            ComponentLevelStaticData.DroneSound = "ship_hum_f";
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(128, 132);
            ComponentLevelStaticData.CameraFocalOffset = new Vector2(130f, 98f) - ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass;

            LoadBaseTexture("beast");

            // The base call comes last, after the texture and all fields have been filled in.
            base.LoadStaticData();
        }
    }
}

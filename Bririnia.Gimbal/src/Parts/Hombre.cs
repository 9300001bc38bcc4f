/*
 * Defines a hull part whose decals are a blinking light, a strobe and a mach wave. Its stats live
 * in a static record that LoadStaticData fills and that all instances share through
 * ComponentLevelStaticData.
 */
namespace Bririnia.Gimbal.Parts
{
    using Microsoft.Xna.Framework;
    using System;

    [Serializable]
    public sealed class Hombre : Component
    {
        /// <summary>
        /// Null until LoadStaticData runs, and shared by every Hombre.
        /// </summary>
        private static ComponentStaticData Data;

        public Hombre()
        {
        }

        public Hombre(Vector2 inPos) : base(inPos)
        {
        }

        protected override Component GetNewInstance()
        {
            return new Hombre();
        }

        public override void VirtualBuildDecals()
        {
            base.VirtualBuildDecals();
            // The hex arguments are 59, 48 for the blinky and 36, 59 for the strobe's image
            // position.
            base.EasyAddBlinky(0x3b, 0x30);
            base.AddGlowyDecalToThis(new Strobe(base.ImagePos(0x24, 0x3b), 0.9f, 2.3f, 0f, 0.1f));
            MachWave unused = new MachWave(new Vector2(0f, 0f));
            base.AddDecalToThis(unused);
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get
            {
                return Data;
            }
        }

        protected override void LoadStaticData()
        {
            // Because the field is static, replacing Data affects every Hombre at once.
            Data = new ComponentStaticData(this)
            {
                DisplayName = "Hombre Platform",
                Description = "The ZR-9 Hombre showcases a large equipment mounting area and low moment of inertia for astounding low speed maneuverability.",
                UnitPrice = 320,
                OriginalPhysics = new Physics(),
                MaxHitPoints = 120f
            };
            // These writes go into the record just assigned to Data.
            ComponentLevelStaticData.OriginalPhysics.Mass = 120f;
            ComponentLevelStaticData.OriginalPhysics.Moment = 360000f;
            ComponentLevelStaticData.RadarCrossSection = 1.6f;
            ComponentLevelStaticData.ForwardAeroFactor = 20f;
            ComponentLevelStaticData.SideAeroFactor = 70f;
            ComponentLevelStaticData.DroneSound = "ship_hum_i";
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(48f, 53f);
            // (56, 37) - (48, 53) gives a camera focal offset of (8, -16) from the center of mass.
            ComponentLevelStaticData.CameraFocalOffset = new Vector2(56f, 37f) - ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass;
            LoadBaseTexture("hombre");
            base.LoadStaticData();
        }
    }
}

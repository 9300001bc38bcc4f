/*
 * Defines a hull part whose instances share one static stats record. VirtualBuildDecals adds a
 * blinking light, a strobe and a mach wave. LoadStaticData fills the stats record, and
 * ComponentLevelStaticData returns it to every instance.
 */
namespace Bririnia.Gimbal.Parts
{
    using Microsoft.Xna.Framework;
    using System;

    [Serializable]
    public sealed class AirStabber : Component
    {
        /// <summary>
        /// Shared by every AirStabber and null until LoadStaticData runs, so
        /// ComponentLevelStaticData returns null before that.
        /// </summary>
        private static ComponentStaticData Data;

        public AirStabber()
        {
        }

        public AirStabber(Vector2 inPos) : base(inPos)
        {
        }

        protected override Component GetNewInstance()
        {
            return new AirStabber();
        }

        public override void VirtualBuildDecals()
        {
            base.VirtualBuildDecals();
            // The hex arguments are 134, 93 for the blinky and 125, 85 for the strobe's image
            // position.
            base.EasyAddBlinky(0x86, 0x5d);
            base.AddGlowyDecalToThis(new Strobe(base.ImagePos(0x7d, 0x55), 0.5f, 2.1f, 0f, 0.1f));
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
            Data = new ComponentStaticData(this)
            {
                DisplayName = "AirStabber Platform",
                Description = "Designed for light weight, speed, and maneuverability, the SF-26 is an excellent platform for scouting and light attack.",
                UnitPrice = 350,
                OriginalPhysics = new Physics(),
                MaxHitPoints = 70f
            };
            // The initializer above has just assigned Data, so these writes through
            // ComponentLevelStaticData land in the new record.
            ComponentLevelStaticData.OriginalPhysics.Mass = 100f;
            ComponentLevelStaticData.OriginalPhysics.Moment = 640000f;
            ComponentLevelStaticData.RadarCrossSection = 1f;
            ComponentLevelStaticData.ForwardAeroFactor = 10f;
            ComponentLevelStaticData.SideAeroFactor = 70f;
            ComponentLevelStaticData.DroneSound = "ship_hum_l";
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(128f, 102f);
            // Offset of the camera focus from the center of mass: (130, 60) - (128, 102) = (2,
            // -42).
            ComponentLevelStaticData.CameraFocalOffset = new Vector2(130f, 60f) - ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass;
            LoadBaseTexture("airstabber");
            base.LoadStaticData();
        }
    }
}

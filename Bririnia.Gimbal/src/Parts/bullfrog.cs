/*
 * Defines the Bullfrog platform, a hull part made only of data and decorations. Its record for the
 * whole type is one static field that LoadStaticData fills and ComponentLevelStaticData exposes,
 * so all instances share it. VirtualBuildDecals adds a blinking light, a strobe and a mach-wave
 * effect on top of the base decals.
 */
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal.Parts
{
    [System.Serializable]
    public sealed class Bullfrog : Component
    {
        /// <summary>
        /// Null until LoadStaticData assigns it.
        /// </summary>
        private static ComponentStaticData Data = null;
        public Bullfrog() { }
        public Bullfrog(Vector2 inPos) : base(inPos) { }

        protected override Component GetNewInstance()
        {
            return new Bullfrog();
        }

        public override void VirtualBuildDecals()
        {
            base.VirtualBuildDecals();

            EasyAddBlinky(132, 79);
            // The strobe's position comes from image pixel (138, 130) through ImagePos, while the
            // mach wave sits at the part origin.
            AddGlowyDecalToThis(new Strobe(ImagePos(138, 130), 1.0f, 2.0f, 0.0f, 0.1f));
            MachWave mw = new MachWave(new Vector2(0.0f, 0.0f));
            AddDecalToThis(mw);
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }

        protected override void LoadStaticData()
        {
            // Assigned first, because ComponentLevelStaticData reads Data. No RequiredRank is set
            // here, unlike the Springtail.
            Data = new ComponentStaticData(this);
            ComponentLevelStaticData.DisplayName = "Bullfrog Platform";
            ComponentLevelStaticData.Description = "The VOL-6 Bullfrog is a recent design that combines durability and small dimensions, which results in a highly capable general purpose platform.";
            ComponentLevelStaticData.UnitPrice = 460;
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.MaxHitPoints = 280.0f;
            ComponentLevelStaticData.OriginalPhysics.Mass = 190.0f;
            ComponentLevelStaticData.OriginalPhysics.Moment = 760000.0f;
            ComponentLevelStaticData.RadarCrossSection = 1.2f;
            ComponentLevelStaticData.ForwardAeroFactor = 18.0f;
            ComponentLevelStaticData.SideAeroFactor = 60.0f;
            ComponentLevelStaticData.DroneSound = "ship_hum_j";

            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(128.0f, 119.0f);
            // The focal offset is measured from the centre of mass: (130, 112) - (128, 119) = (2,
            // -7).
            ComponentLevelStaticData.CameraFocalOffset = new Vector2(130.0f, 112.0f) - ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass;

            LoadBaseTexture("bullfrog");

            base.LoadStaticData();
        }
    }    
}

/*
 * Defines the Springtail platform, a hull part made only of data and decorations. Its record for
 * the whole type is one static field that LoadStaticData fills and ComponentLevelStaticData
 * exposes, so all instances share it. VirtualBuildDecals adds a blinking light, a strobe and a
 * mach-wave effect on top of the base decals. Unlike the Bullfrog, it requires Commander rank.
 */
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal.Parts
{
    [System.Serializable]
    public sealed class Springtail : Component
    {
        /// <summary>
        /// Null until LoadStaticData assigns it.
        /// </summary>
        private static ComponentStaticData Data = null;
        public Springtail() { }
        public Springtail(Vector2 inPos) : base(inPos) { }

        protected override Component GetNewInstance()
        {
            return new Springtail();
        }

        public override void VirtualBuildDecals()
        {
            base.VirtualBuildDecals();
            EasyAddBlinky(123, 119);
            // The strobe is placed with direct offsets (4, -16) rather than through ImagePos,
            // while the mach wave sits at the part origin.
            AddGlowyDecalToThis(new Strobe(4.0f, -16.0f, 0.6f, 2.7f, 0.0f, 0.1f));
            MachWave mw = new MachWave(new Vector2(0.0f, 0.0f));
            AddDecalToThis(mw);
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }

        protected override void LoadStaticData()
        {
            // Assigned first, because ComponentLevelStaticData reads Data and every following line
            // would dereference null otherwise.
            Data = new ComponentStaticData(this);
            ComponentLevelStaticData.DisplayName = "Springtail Platform";
            ComponentLevelStaticData.Description = "The SF-2 is a modern design which combines low drag and high speed in atmospheric conditions." + " Its respectable weapons loading capability and armor enhance its survivability.";
            ComponentLevelStaticData.UnitPrice = 720;
            ComponentLevelStaticData.RequiredRank = PlayerRank.Commander;
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.MaxHitPoints = 230.0f;
            ComponentLevelStaticData.OriginalPhysics.Mass = 170.0f;
            ComponentLevelStaticData.OriginalPhysics.Moment = 800000f;
            ComponentLevelStaticData.RadarCrossSection = 2.1f;
            ComponentLevelStaticData.ForwardAeroFactor = 9.0f;
            ComponentLevelStaticData.SideAeroFactor = 80.0f;
            ComponentLevelStaticData.DroneSound = "ship_hum_b_high";

            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(128.0f, 119.0f);
            // The focal offset is measured from the centre of mass: (128, 64) - (128, 119) = (0,
            // -55), so the camera point lies 55 units toward -Y.
            ComponentLevelStaticData.CameraFocalOffset = new Vector2(128.0f, 64.0f) - ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass;

            LoadBaseTexture("springtail");

            base.LoadStaticData();
        }
    }    
}

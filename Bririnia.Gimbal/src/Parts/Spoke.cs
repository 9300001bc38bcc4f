/*
 * Defines the large Spoke platform part: static data for a heavy airframe with low forward drag,
 * plus lighting decals. VirtualBuildDecals adds five strobes, one blinky light and a mach wave at
 * the part's origin, after the base decals. Only the parameterless and position constructors
 * exist, and GetNewInstance uses the parameterless one.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class Spoke : Component
    {
        /// <summary>
        /// Shared by every Spoke and replaced on each LoadStaticData call. ComponentLevelStaticData
        /// returns it.
        /// </summary>
        private static ComponentStaticData Data;

        public Spoke():base()
        {
        }

        public Spoke(Vector2 inPos):base(inPos)
        {
        }

        protected override Component GetNewInstance()
        {
            return new Spoke();
        }

        public override void VirtualBuildDecals()
        {
            base.VirtualBuildDecals();
            AddGlowyDecalToThis(new Strobe(10, -60, 1f, 1.8f, 0.7f, 0.1f));
            AddGlowyDecalToThis(new Strobe(10, -30, 1f, 1.8f, 0.7f, 0.1f));
            AddGlowyDecalToThis(new Strobe(-13, 2, 1f, 1.8f, 1.25f, 0.1f));
            AddGlowyDecalToThis(new Strobe(12, 40, 1f, 1.8f, 1.32f, 0.1f));
            AddGlowyDecalToThis(new Strobe(12, 80, 1f, 1.8f, 1.39f, 0.1f));
            EasyAddBlinky(138, 44);
            // The mach wave is anchored at the part's local origin.
            MachWave mw = new MachWave(new Vector2(0, 0));
            AddDecalToThis(mw);
        }

        protected override void LoadStaticData()
        {
            Data = new ComponentStaticData(this);
            ComponentLevelStaticData.DisplayName = "Spoke Platform";
            ComponentLevelStaticData.Description = "The AVR22 Spoke is an aging design, however it boasts low aerodynamic drag for a such large platform, making it unusually well suited for atmospheric combat.";
            ComponentLevelStaticData.UnitPrice = 610;
            ComponentLevelStaticData.RequiredRank = PlayerRank.Commodore;
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.MaxHitPoints = 730;
            ComponentLevelStaticData.OriginalPhysics.Mass = 560;
            ComponentLevelStaticData.OriginalPhysics.Moment = 3200000;
            ComponentLevelStaticData.RadarCrossSection = 3;
            ComponentLevelStaticData.ForwardAeroFactor = 17;
            // The sideways drag factor is over ten times the forward one, 180 against 17.
            ComponentLevelStaticData.SideAeroFactor = 180;
            ComponentLevelStaticData.DroneSound = "ship_hum_b";
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(128f, 128f);
            ComponentLevelStaticData.CameraFocalOffset = new Vector2(0, -90);
            LoadBaseTexture("spoke");
            // Runs after all the values above are set and the texture is loaded.
            base.LoadStaticData();
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }
    }
}

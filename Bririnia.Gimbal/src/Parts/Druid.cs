/*
 * Defines a hull part with no runtime behaviour of its own. VirtualBuildDecals adds a cockpit
 * blinker, coloured strobes at fixed local offsets and a mach-wave decal at the origin.
 * LoadStaticData fills one static record shared by every Druid, which holds the hull values, drone
 * sound, texture and a camera focal offset measured from the centre of mass.
 */
using System;

using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal.Parts
{
    /// <summary>
    /// This is a cool ship hul.
    /// </summary>
    [Serializable]
    public sealed class Druid : Component
    {
        #region Fields

        
        /// <summary>
        /// Shared by all Druid instances and replaced whenever LoadStaticData runs.
        /// </summary>
        static ComponentStaticData Data;

        #endregion
        #region Initialization

        public Druid()
        {

        }

        public Druid(Vector2 inPos) : base(inPos)
        {

        }

        protected override Component GetNewInstance()
        {
            return new Druid();
        }

        public override void VirtualBuildDecals()
        {
            base.VirtualBuildDecals();

            //Cockpit
            EasyAddBlinky(136, 90);

            //Right side lights
            AddGlowyDecalToThis(new Strobe(35, -25, 1, 1.8f, 0.7f, 0.1f));
            // Strobe positions are offsets in component-local coordinates, so moving the texture
            // artwork means moving these numbers too.
            AddGlowyDecalToThis(new Strobe(35, 0, 1, 1.8f, 0.7f, 0.1f));

            //Wingtip light (red)
            AddGlowyDecalToThis(new Strobe(10, -32, 1, 1.8f, 1.24f, 0.1f));

            //Left gun lights (blue)
            AddGlowyDecalToThis(new Strobe(-27, 12, 1, 1.8f, 1.29f, 0.1f));
            AddGlowyDecalToThis(new Strobe(-27, -35, 1, 1.8f, 1.34f, 0.1f));

            // Placed at the component origin.
            MachWave wave = new MachWave(new Vector2(0, 0));
            AddDecalToThis(wave);
        }

        #endregion

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }

        protected override void LoadStaticData()
        {
            // Assigned first because ComponentLevelStaticData reads this field for every write
            // below.
            Druid.Data = new ComponentStaticData(this);
            ComponentLevelStaticData.DisplayName = "Druid Platform";
            ComponentLevelStaticData.Description =
                "The Druid is very well armored for its weight and size. It boasts a low moment of inertia for maneuverability.";
            ComponentLevelStaticData.UnitPrice = 600;
            ComponentLevelStaticData.RequiredRank = PlayerRank.Commodore;
            ComponentLevelStaticData.OriginalPhysics = new Physics();

            ComponentLevelStaticData.MaxHitPoints = 1100;
            ComponentLevelStaticData.OriginalPhysics.Mass = 700;
            ComponentLevelStaticData.OriginalPhysics.Moment = 2000000;
            ComponentLevelStaticData.RadarCrossSection = 2.4f;
            ComponentLevelStaticData.ForwardAeroFactor = 60;
            ComponentLevelStaticData.SideAeroFactor = 110;
            ComponentLevelStaticData.DroneSound = "ship_hum_h";
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(128, 128);

            // The offset is relative to the centre of mass: (118, 113) − (128, 128) = (−10, −15).
            // It must stay after the ImageCenterOfMass assignment or it would subtract a value not
            // yet set.
            ComponentLevelStaticData.CameraFocalOffset =
                new Vector2(118, 113) - ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass;
            LoadBaseTexture("druid");
            // Called after all values and the texture are in place.
            base.LoadStaticData();
        }
    }
}

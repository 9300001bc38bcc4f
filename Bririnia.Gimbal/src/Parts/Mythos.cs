/*
 * Defines a large hull part with no runtime behaviour of its own. VirtualBuildDecals places pairs
 * of strobes at image coordinates through ImagePos and ImageMir, then adds a cockpit blinker and a
 * mach-wave decal at the origin. LoadStaticData fills one static record shared by every Mythos,
 * which holds the hull values, drone sound, texture and a camera focal offset measured from the
 * centre of mass.
 */
using System;
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal.Parts
{
    /// <summary>
    /// This is a cool ship hul.
    /// </summary>
    [Serializable]
    public sealed class Mythos : Component
    {
        #region Fields

       
        /// <summary>
        /// Shared by all Mythos instances and replaced by each LoadStaticData call.
        /// </summary>
        static ComponentStaticData Data;

        #endregion
        #region Initialization

        public Mythos()
        {

        }

        public Mythos(Vector2 inPos) : base(inPos)
        {

        }

        protected override Component GetNewInstance()
        {
            return new Mythos();
        }

        public override void VirtualBuildDecals()
        {
            base.VirtualBuildDecals();

            //Left running light, then mirrored right.
            AddGlowyDecalToThis(new Strobe(ImagePos(78, 81), 0.7f, 3.2f, 0.7f, 0.1f));
            // Each pair passes the same image coordinates to ImagePos and ImageMir, so moving a
            // light means editing both calls.
            AddGlowyDecalToThis(new Strobe(ImageMir(78, 81), 0.7f, 3.2f, 0.7f, 0.1f));

            //Same for these other pair of red bottom lights.
            AddGlowyDecalToThis(new Strobe(ImagePos(93, 154), 0.7f, 3.2f, 0.7f, 0.1f));
            AddGlowyDecalToThis(new Strobe(ImageMir(93, 154), 0.7f, 3.2f, 0.7f, 0.1f));

            //Cockpit blink
            EasyAddBlinky(134, 43);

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
            // Assigned first because each ComponentLevelStaticData write below goes through the
            // getter to this field.
            Mythos.Data = new ComponentStaticData(this);
            ComponentLevelStaticData.DisplayName = "Mythos Platform";
            ComponentLevelStaticData.Description =
                "The FQ-99 Mythos is a large and heavily armored weapons platform.";
            ComponentLevelStaticData.UnitPrice = 620;
            ComponentLevelStaticData.RequiredRank = PlayerRank.Commodore;
            ComponentLevelStaticData.OriginalPhysics = new Physics();

            ComponentLevelStaticData.MaxHitPoints = 1350;
            ComponentLevelStaticData.OriginalPhysics.Mass = 1400;
            ComponentLevelStaticData.OriginalPhysics.Moment = 7200000;
            ComponentLevelStaticData.RadarCrossSection = 2.5f;
            ComponentLevelStaticData.ForwardAeroFactor = 25;
            ComponentLevelStaticData.SideAeroFactor = 140;
            ComponentLevelStaticData.DroneSound = "ship_hum_d";
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(128, 128);

            // (128, 50) − (128, 128) gives (0, −78). This must follow the ImageCenterOfMass
            // assignment above.
            ComponentLevelStaticData.CameraFocalOffset =
                new Vector2(128, 50) - ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass;
            LoadBaseTexture("mythos");

            // Called after every value and the texture are set.
            base.LoadStaticData();
        }
    }
}

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using Bririnia.Gimbal;

namespace Bririnia.Gimbal.Parts
{
    /// <summary>
    /// Represents an ship chasis, structural piece with weapon mounts and places for components
    /// </summary>
    [Serializable]
    public sealed class Sceptre : Component
    {
        // STATIC DATA ////////////////////////////////////////////////////////
        private static ComponentStaticData Data;
    
        // TRANSIENT DATA /////////////////////////////////////////////////////
        //  NOTEWELL: I must never have any object references at this level, as
        //  TransFADs never implement their own game specific data

        // AUTOCONSTRUCT //////////////////////////////////////////////////////
        public Sceptre()
        {
        }

        public Sceptre(Vector2 inPos)
            : base(inPos)
        {
        }

        protected override Component GetNewInstance()
        {
            return new Sceptre();
        }

        #region VirtualBuildDecals
        public override void VirtualBuildDecals()
        {
            //original render data
            base.VirtualBuildDecals();

            // Image pixel coordinates on the hull texture; these must match the artwork if it
            // changes.
            EasyAddBlinky(121, 69);

            //add warning strobes
            AddGlowyDecalToThis(new Strobe(ImagePos(87, 30), 1f, 3f, 0f, 0.1f));
            AddGlowyDecalToThis(new Strobe(ImagePos(169, 30), 1f, 3f, 0f, 0.1f));
            AddGlowyDecalToThis(new Strobe(ImagePos(81, 205), 1f, 3f, 0.1f, 0.1f));
            AddGlowyDecalToThis(new Strobe(ImagePos(175, 205), 1f, 3f, 0.1f, 0.1f));

            //add a special mach wave sensor
            MachWave wave = new MachWave(new Vector2(0, 0));
            AddDecalToThis(wave);
        }
        #endregion

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }
      
        #region LoadStaticData
        /// <summary>
        /// This is only called the first time the first TempFAD is instantiated
        /// </summary>
        protected override void LoadStaticData()
        {
            // Shared by all Sceptres; must be set before the ComponentLevelStaticData writes
            // below.
            Data = new ComponentStaticData(this);

            ComponentLevelStaticData.DisplayName = "Sceptre Platform";
            ComponentLevelStaticData.Description = "The FQ-48 Sceptre is a very large platform designed to bring the heaviest weaponry to bear. Its excellent armor allows it draw out and easily win battles against lightly armored vehicles.";
            ComponentLevelStaticData.UnitPrice = 800;
            // Only players of this rank or above can use this hull.
            ComponentLevelStaticData.RequiredRank = PlayerRank.Commodore;

            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.MaxHitPoints = 1660;
            ComponentLevelStaticData.OriginalPhysics.Mass = 1 * 1100;
            ComponentLevelStaticData.OriginalPhysics.Moment = 4000.0f * 1200;
            ComponentLevelStaticData.RadarCrossSection = 3.1f;
            ComponentLevelStaticData.ForwardAeroFactor = 70f;
            // Side drag is almost three times forward drag, so the hull resists sliding sideways
            // much more than moving forward.
            ComponentLevelStaticData.SideAeroFactor = 190f;
            ComponentLevelStaticData.DroneSound = "ship_hum_e";
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(128f, 128f);
            // Camera focus is kept relative to the centre of mass: (132,37) - (128,128) = (4,-91),
            // well toward the front.
            ComponentLevelStaticData.CameraFocalOffset = new Vector2(132f, 37f) - ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass;

            LoadBaseTexture("septre");

            base.LoadStaticData();
        }
#endregion
    }
}

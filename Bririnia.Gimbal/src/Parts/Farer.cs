/*
 * Defines the Farer airframe part. LoadStaticData fills one static data block that every instance
 * shares: text, price, hit points, mass, moment, radar and aero factors, sound and center of mass.
 * The class reads that block back through ComponentLevelStaticData. VirtualBuildDecals adds a
 * blinky light, four strobes and a shock-wave decal after the base decals.
 */
using System;
using Bririnia;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class Farer : Component
    {
        //==========================================================================================================
        // Static Data
        //==========================================================================================================
        static ComponentStaticData Data;

        public Farer()
        { }
        public Farer(Vector2 inPos) : base(inPos)
        { }

        protected override Component GetNewInstance()
        {
            return new Farer();
        }

        //@ Visual Bits
        public override void VirtualBuildDecals()
        {
            base.VirtualBuildDecals();

            EasyAddBlinky(132, 62);
            // Each ImagePos strobe is paired with an ImageMir strobe at the same image
            // coordinates, and the second pair differs from the first only in its fourth argument.
            this.AddGlowyDecalToThis(new Strobe(ImagePos(115, 48), .6f, 2.5f, 0f, .1f));
            this.AddGlowyDecalToThis(new Strobe(ImageMir(115, 48), .6f, 2.5f, 0f, .1f));
            this.AddGlowyDecalToThis(new Strobe(ImagePos(103, 131), .6f, 2.5f, .6f, .1f));
            this.AddGlowyDecalToThis(new Strobe(ImageMir(103, 131), .6f, 2.5f, .6f, .1f));

            MachWave mw = new MachWave(new Vector2(0, 0));

            AddDecalToThis(mw);
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }

        protected override void LoadStaticData()
        {
            // Assigned first because every line below reaches this field through the
            // ComponentLevelStaticData getter.
            Data = new ComponentStaticData(this);
            ComponentLevelStaticData.DisplayName = "Farer Platform";
            ComponentLevelStaticData.Description = "The SF-2 Farer is a low drag airframe well suited for high speed atmospheric flight.";
            ComponentLevelStaticData.UnitPrice = 550;
            // Created before Mass, Moment and ImageCenterOfMass are set on it.
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.MaxHitPoints = 120;
            ComponentLevelStaticData.OriginalPhysics.Mass = 140;
            ComponentLevelStaticData.OriginalPhysics.Moment = 840000;
            ComponentLevelStaticData.RadarCrossSection = 1.4f;
            ComponentLevelStaticData.ForwardAeroFactor = 12.0f;
            ComponentLevelStaticData.SideAeroFactor = 70.0f;
            ComponentLevelStaticData.DroneSound = "ship_hum_c";
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(128, 101);

            ComponentLevelStaticData.CameraFocalOffset = new Vector2(0, -50);

            LoadBaseTexture("farer");

            // The base step runs last, once the fields and texture are set.
            base.LoadStaticData();
        }
    }
}

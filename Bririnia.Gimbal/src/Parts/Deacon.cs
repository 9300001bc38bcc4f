/*
 * Defines a large hull part. Its decals are a blinking light, four strobes set up as pairs through
 * ImagePos and ImageMir with the same image coordinates, and a mach-wave decal at the origin. Its
 * one static data record holds the name, description, price, rank requirement, hit points, mass,
 * drag factors, hum sound and camera offset.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Bririnia.Gimbal;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class Deacon : Component
    {
        public Deacon()
            : base()
        {

        }
        public Deacon(Vector2 inPos)
            : base(inPos)
        {
        }
        protected override Component GetNewInstance()
        {
            return new Deacon();
        }

        public override void VirtualBuildDecals()
        {
            base.VirtualBuildDecals();
            EasyAddBlinky(123, 33);
            AddGlowyDecalToThis(new Strobe(ImagePos(74, 56), 1f, 2.3f, 0f, 0.1f));
            AddGlowyDecalToThis(new Strobe(ImageMir(74, 56), 1f, 2.3f, 0f, 0.1f));
            AddGlowyDecalToThis(new Strobe(ImagePos(58, 94), 1f, 2.3f, 0f, 0.1f));
            AddGlowyDecalToThis(new Strobe(ImageMir(58, 94), 1f, 2.3f, 0f, 0.1f));
            MachWave tWave = new MachWave(new Vector2(0,0));
            AddDecalToThis(tWave);
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }
        /// <summary>
        /// Static, so every Deacon shares one record; each LoadStaticData call replaces it with a
        /// new object.
        /// </summary>
        private static ComponentStaticData Data;
        protected override void LoadStaticData()
        {
            Data = new ComponentStaticData(this);

            Data.DisplayName = "Deacon Platform";
            Data.Description = "The GR4 Deacon provides huge mounting surface area, for the largest weapons. It excels in long range combat, where it can deploy all its weapons while remaining out of reach of the enemy.";
            Data.UnitPrice = 580;
            Data.RequiredRank = PlayerRank.Commodore;
            Data.OriginalPhysics = new Physics();
            Data.MaxHitPoints = 1020f;
            // Mass works out to 720.
            Data.OriginalPhysics.Mass = 120f * 6;
            Data.OriginalPhysics.Moment = 4400000f;
            Data.RadarCrossSection = 3f;
            Data.ForwardAeroFactor = 50f;
            Data.SideAeroFactor = 150f;
            Data.DroneSound = "ship_hum_a";


                // Set before the next line, because the camera offset is measured from this point.
                Data.OriginalPhysics.ImageCenterOfMass = new Vector2(128, 128);
                // (134, 50) minus (128, 128) gives a camera focal offset of (6, -78).
                Data.CameraFocalOffset = new Vector2(134, 50) - Data.OriginalPhysics.ImageCenterOfMass;
            base.LoadBaseTexture("deacon");
            base.LoadStaticData();

        }
    }
}

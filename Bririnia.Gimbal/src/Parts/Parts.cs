/*
 * Defines two Component types, a large relic shard and the Centaur platform. Each fills a
 * class-wide ComponentStaticData block in LoadStaticData and then hands off to the base loader.
 * The shard derives its mass and moment from its image after the base load, using densities set
 * beforehand. The Centaur sets mass and moment directly, and VirtualBuildDecals adds a blinky,
 * strobes and a mach wave to it.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal.Parts
{
    [Serializable()]
    public sealed class RelictShardOne : Component
    {
        /// <summary>
        /// Static, so every RelictShardOne shares one static data block; ComponentLevelStaticData
        /// returns this field.
        /// </summary>
        private static ComponentStaticData Data;

        public RelictShardOne()
            : base()
        {
        }
        public RelictShardOne( Vector2 inPos )
            : base( inPos )
        {
        }
        protected override Component GetNewInstance()
        {
            return new RelictShardOne();
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }

        protected override void LoadStaticData()
        {
            // Data must be assigned first, because every ComponentLevelStaticData access below
            // reads this field.
            Data = new ComponentStaticData( this );

            ComponentLevelStaticData.DisplayName = "Relict";
            ComponentLevelStaticData.Description = "";
            ComponentLevelStaticData.UnitPrice = 1;
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.MaxHitPoints = 100000;

            ComponentLevelStaticData.RadarCrossSection = 3;
            ComponentLevelStaticData.ForwardAeroFactor = 100f;
            ComponentLevelStaticData.SideAeroFactor = 100f;
            ComponentLevelStaticData.TooHugeToCollide = true;
            ComponentLevelStaticData.Scale = 4;
            ComponentLevelStaticData.FireEffectFrequency = 1000000f;

            LoadBaseTexture( "rel_shard_1" );
            ComponentLevelStaticData.Density = 2;
            ComponentLevelStaticData.MomentDensity = 1;

            base.LoadStaticData();
            // Runs after base.LoadStaticData and relies on the Density and MomentDensity values
            // set above, so no mass or moment is assigned explicitly for this part.
            DeriveMassAndMomentFromImage();
        }
    }
    [Serializable()]
    public sealed class Centaur : Component
    {
        /// <summary>
        /// Static, so every Centaur shares one static data block returned by
        /// ComponentLevelStaticData.
        /// </summary>
        private static ComponentStaticData Data;

        public Centaur()
            : base()
        {
        }
        public Centaur( Vector2 inPos )
            : base( inPos )
        {
        }
        protected override Component GetNewInstance()
        {
            return new Centaur();
        }

        /// <summary>
        /// Calls the base first, then adds one blinky, three strobes placed by image pixel
        /// coordinates through ImagePos, and a MachWave at the local origin.
        /// </summary>
        public override void VirtualBuildDecals()
        {
            base.VirtualBuildDecals();
            EasyAddBlinky( 145, 151 );
            AddGlowyDecalToThis( new Strobe( ImagePos( 164, 69 ), 0.8f, 2.7f, 0.0f, 0.1f ) );
            AddGlowyDecalToThis( new Strobe( ImagePos( 86, 89 ), 0.8f, 2.7f, 0.07f, 0.1f ) );
            AddGlowyDecalToThis( new Strobe( ImagePos( 143, 180 ), 0.4f, 2.7f, 0.14f, 0.1f ) );
            MachWave wave = new MachWave( new Vector2( 0, 0 ) );
            AddDecalToThis( wave );
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }

        protected override void LoadStaticData()
        {
            // Assigned before the property writes below, which all go through
            // ComponentLevelStaticData and so read this field.
            Data = new ComponentStaticData( this );

            ComponentLevelStaticData.DisplayName = "Centaur Platform";
            ComponentLevelStaticData.Description = "The ZR9 is a heavy duty platform with high survivability and a low sensor signature.";
            ComponentLevelStaticData.UnitPrice = 750;
            ComponentLevelStaticData.RequiredRank = PlayerRank.Commodore;
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.MaxHitPoints = 650;

            // Unlike RelictShardOne, mass and moment are set here directly rather than derived
            // from the image.
            ComponentLevelStaticData.OriginalPhysics.Mass = 350;
            ComponentLevelStaticData.OriginalPhysics.Moment = 1600000;
            ComponentLevelStaticData.RadarCrossSection = 2;
            ComponentLevelStaticData.ForwardAeroFactor = 22;
            ComponentLevelStaticData.SideAeroFactor = 110;
            ComponentLevelStaticData.DroneSound = "ship_hum_g";
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2( 125, 114 );
            ComponentLevelStaticData.CameraFocalOffset = new Vector2( -9, -24 );

            LoadBaseTexture( "centaur" );
            base.LoadStaticData();
        }
    }
}

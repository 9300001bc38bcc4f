/*
 * Defines another relict scenery part. LoadStaticData fills a static data object shared by all
 * instances, scales the image by 4 and marks the part too huge to collide. It ends with
 * DeriveMassAndMomentFromImage instead of a hand-set mass.
 */
using System;

using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal.Parts
{
    [Serializable()]
    public sealed class RelictShardFive : Component
    {
        private static ComponentStaticData Data;
        
        public RelictShardFive() { }
        public RelictShardFive(Vector2 inPos) : base(inPos) { }

        protected override Component GetNewInstance()
        {
            return new RelictShardFive();
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }

        protected override void LoadStaticData()
        {
            // Must come before the writes below, which all go through ComponentLevelStaticData and
            // so through Data.
            Data = new ComponentStaticData(this);
            ComponentLevelStaticData.DisplayName = "Relict";
            ComponentLevelStaticData.Description = "";
            ComponentLevelStaticData.UnitPrice = 1;
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.MaxHitPoints = 100000;
            ComponentLevelStaticData.RadarCrossSection = 3;
            ComponentLevelStaticData.ForwardAeroFactor = 100;
            ComponentLevelStaticData.SideAeroFactor = 100;
            ComponentLevelStaticData.TooHugeToCollide = true;
            ComponentLevelStaticData.Scale = 4f;
            // Unlike the ameoba relict, no ImageCenterOfMass is assigned here.
            ComponentLevelStaticData.FireEffectFrequency = 1000000;
           LoadBaseTexture("rel_shard_5");
            ComponentLevelStaticData.Density = 2f;
            ComponentLevelStaticData.MomentDensity = 1;
            base.LoadStaticData();
            // Runs only after the texture, density values and base loading are all in place.
            DeriveMassAndMomentFromImage();
        }
    }
}

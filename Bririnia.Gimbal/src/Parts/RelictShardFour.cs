/*
 * Defines a large relict shard drawn at scale 4 and flagged too huge to collide. Its mass and
 * moment are derived from its image after base loading.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class RelictShardFour : Component
    {
        /// <summary>
        /// Shared by every RelictShardFour and replaced each time LoadStaticData runs.
        /// </summary>
        static ComponentStaticData Data;

        public RelictShardFour() : base() { }
        public RelictShardFour(Vector2 inPos) : base(inPos) { }

        protected override Component GetNewInstance()
        {
            return new RelictShardFour();
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }


        /// <summary>
        /// Unlike the other relict pieces, this one sets no ImageCenterOfMass. Whatever
        /// OriginalPhysics holds by default is left in place.
        /// </summary>
        protected override void LoadStaticData()
        {
            Data = new ComponentStaticData(this);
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
            
            ComponentLevelStaticData.FireEffectFrequency = 1000000;
            LoadBaseTexture("rel_shard_4");
            // These densities feed DeriveMassAndMomentFromImage, which is called last, after
            // base.LoadStaticData. No Mass or Moment is set directly.
            ComponentLevelStaticData.Density = 2f;
            ComponentLevelStaticData.MomentDensity = 1f;
            base.LoadStaticData();
            DeriveMassAndMomentFromImage();
        }

    }
}

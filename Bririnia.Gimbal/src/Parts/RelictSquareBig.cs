/*
 * Defines a huge, scaled-up relic block with enormous hit points that is exempt from collision.
 * Unlike parts with a set mass, it gives only densities and lets DeriveMassAndMomentFromImage
 * compute mass and moment from its texture.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class RelictSquareBig : Component
    {
        private static ComponentStaticData Data;

        public RelictSquareBig()
            : base()
        {
        }

        public RelictSquareBig(Vector2 inPos)
            : base(inPos)
        {
        }

        protected override Component GetNewInstance()
        {
            return new RelictSquareBig();
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return RelictSquareBig.Data; }
        }
        
        protected override void LoadStaticData()
        {
            // Assigning Data first routes the writes below into the new object through
            // ComponentLevelStaticData.
            Data = new ComponentStaticData(this);
            ComponentLevelStaticData.DisplayName = "Relict";
            ComponentLevelStaticData.Description = "";
            ComponentLevelStaticData.UnitPrice = 1;
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.MaxHitPoints = 300000f;
            ComponentLevelStaticData.RadarCrossSection = 3f;
            ComponentLevelStaticData.ForwardAeroFactor = 100f;
            ComponentLevelStaticData.SideAeroFactor = 100f;
            ComponentLevelStaticData.TooHugeToCollide = true;
            ComponentLevelStaticData.Scale = 3f;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(1024, 1024);
            ComponentLevelStaticData.FireEffectFrequency = 1000000f;
            LoadBaseTexture("rel_square_big");
            // Density and MomentDensity are set instead of Mass and Moment, which this method
            // never assigns.
            ComponentLevelStaticData.Density = 2f;
            ComponentLevelStaticData.MomentDensity = 1.0f;
            base.LoadStaticData();
            // Comes last, after LoadBaseTexture and base.LoadStaticData, so the image it derives
            // from is already loaded.
            DeriveMassAndMomentFromImage();
        }
    }
}

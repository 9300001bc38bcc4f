/*
 * Defines a medium relict triangle drawn at scale 3. It has huge hit points and is flagged too
 * huge to collide. Its mass and moment are derived from the image after base loading.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class RelictTriangleMedium : Component
    {
        /// <summary>
        /// Shared by every RelictTriangleMedium and replaced each time LoadStaticData runs.
        /// </summary>
        static ComponentStaticData Data;

        public RelictTriangleMedium() : base() { }
        public RelictTriangleMedium(Vector2 inPos) : base(inPos) { }

        protected override Component GetNewInstance()
        {
            return new RelictTriangleMedium();
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }
        /// <summary>
        /// Data is assigned first so the ComponentLevelStaticData reads below reach the new block.
        /// OriginalPhysics gets no Mass or Moment here.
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
            

            ComponentLevelStaticData.Scale = 3;
            // The center of mass is given as a point on the rel_triangle_medium image.
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(768, 960);

            ComponentLevelStaticData.FireEffectFrequency = 1000000;
            LoadBaseTexture("rel_triangle_medium");
            // These densities are used by DeriveMassAndMomentFromImage, which runs only after
            // base.LoadStaticData.
            ComponentLevelStaticData.Density = 2f;
            ComponentLevelStaticData.MomentDensity = 1f;
            base.LoadStaticData();
            DeriveMassAndMomentFromImage();
        }
    }
}

/*
 * Defines a very large relict piece. It has huge hit points and strong aero factors, and it is
 * flagged too huge to collide. Its mass and moment come from the image, not from set values.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class RelictCircleTwo : Component
    {
        /// <summary>
        /// Shared by every RelictCircleTwo and replaced each time LoadStaticData runs.
        /// </summary>
        static ComponentStaticData Data;

        public RelictCircleTwo() : base() { }
        public RelictCircleTwo(Vector2 inPos) : base(inPos) { }

        protected override Component GetNewInstance()
        {
            return new RelictCircleTwo();
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }


        protected override void LoadStaticData()
        {
            Data = new ComponentStaticData(this);
            ComponentLevelStaticData.DisplayName = "Relict";
            ComponentLevelStaticData.Description = "";
            ComponentLevelStaticData.UnitPrice = 1;
            
            // No Mass or Moment is set here, because DeriveMassAndMomentFromImage supplies them.
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.MaxHitPoints = 100000;

            ComponentLevelStaticData.RadarCrossSection = 3;
            ComponentLevelStaticData.ForwardAeroFactor = 100f;
            ComponentLevelStaticData.SideAeroFactor = 100f;
            
            ComponentLevelStaticData.TooHugeToCollide = true;
            

            ComponentLevelStaticData.Scale = 3;
            // The center of mass is given as a point on the rel_circles_two image, which is drawn
            // at scale 3.
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(1024, 336);

            ComponentLevelStaticData.FireEffectFrequency = 1000000;
            LoadBaseTexture("rel_circles_two");
            // Density and MomentDensity must be set before DeriveMassAndMomentFromImage, which
            // runs only after base.LoadStaticData has finished.
            ComponentLevelStaticData.Density = 2f;
            ComponentLevelStaticData.MomentDensity = 1f;
            base.LoadStaticData();
            DeriveMassAndMomentFromImage();
        }
    }
}

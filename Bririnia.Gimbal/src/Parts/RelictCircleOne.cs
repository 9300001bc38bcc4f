/*
 * Defines a scenery part whose settings live in a static ComponentStaticData shared by all
 * instances. LoadStaticData fills in a very large hit-point pool, a tripled scale,
 * TooHugeToCollide and density values, then derives mass and moment of inertia from the base
 * texture.
 */
using System;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class RelictCircleOne : Component
    {
        private static ComponentStaticData Data;

        public RelictCircleOne() { }
        public RelictCircleOne(Vector2 inPos) : base(inPos) { }

        protected override Component GetNewInstance() { return new RelictCircleOne(); }

        protected override ComponentStaticData ComponentLevelStaticData 
        {
            get { return Data; }
        }

        protected override void LoadStaticData()
        {
            // Data must be assigned first, because every ComponentLevelStaticData line below reads
            // it back through the override.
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

            ComponentLevelStaticData.Scale = 3.0f;

            // The centre of mass in image pixels is (768, 356): three times 256 across and twice
            // 178 down.
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(3 * 256, 178.0f * 2.0f);
            ComponentLevelStaticData.FireEffectFrequency = 1000000;

            LoadBaseTexture("rel_circles_one");

            ComponentLevelStaticData.Density = 2.0f;
            ComponentLevelStaticData.MomentDensity = 1.0f;
            // The densities and texture are set before the base load, and mass and moment are
            // derived only after it returns.
            base.LoadStaticData(); // data loadz

            DeriveMassAndMomentFromImage();
        }
    }
}

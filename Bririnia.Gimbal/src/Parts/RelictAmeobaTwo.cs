/*
 * Defines a huge relict scenery part. LoadStaticData fills a static data object shared by all
 * instances, marks the part too huge to collide and scales its image by 3. It then calls
 * DeriveMassAndMomentFromImage rather than setting Mass and Moment by hand.
 */
using System;

using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal.Parts
{
    [Serializable()]
    public sealed class RelictAmeobaTwo : Component
    {
        private static ComponentStaticData Data;
        
        public RelictAmeobaTwo() { }
        public RelictAmeobaTwo(Vector2 inPos) : base(inPos) { }

        protected override Component GetNewInstance()
        {
            return new RelictAmeobaTwo();
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }

        protected override void LoadStaticData()
        {
            // Assigned first because every later line writes through ComponentLevelStaticData,
            // which returns Data.
            Data = new ComponentStaticData(this);
            ComponentLevelStaticData.DisplayName = "Relict";
            ComponentLevelStaticData.Description = "";
            ComponentLevelStaticData.UnitPrice = 1;
            // Mass and Moment are never set here, unlike the hand-built parts; the final call
            // stands in for them.
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.MaxHitPoints = 100000;
            ComponentLevelStaticData.RadarCrossSection = 3;
            ComponentLevelStaticData.ForwardAeroFactor = 100;
            ComponentLevelStaticData.SideAeroFactor = 100;
            ComponentLevelStaticData.TooHugeToCollide = true;
            ComponentLevelStaticData.Scale = 3f;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(398, 374);
            ComponentLevelStaticData.FireEffectFrequency = 1000000;
            LoadBaseTexture("rel_ameoba_2");
            // The density values are set before base.LoadStaticData and before the derivation
            // call, which comes last.
            ComponentLevelStaticData.Density = 2f;
            ComponentLevelStaticData.MomentDensity = 1;
            base.LoadStaticData();
            DeriveMassAndMomentFromImage();
        }
    }
}

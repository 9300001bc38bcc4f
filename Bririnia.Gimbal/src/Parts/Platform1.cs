/*
 * Defines a passive structural platform whose behavior is entirely its static data: name, price,
 * rank, hit points, mass, moment, radar and drag factors, and texture.
 */
using System;
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class Platform1 : Component
    {
        /// <summary>
        /// Shared by all Large Platforms and replaced on each LoadStaticData call. Instances read
        /// it through ComponentLevelStaticData.
        /// </summary>
        private static ComponentStaticData Data;
        
        public Platform1()
            : base()
        {
        }

        public Platform1(Vector2 inPos)
            : base(inPos)
        {
        }

        public Platform1(Vector2 inPos, float inAng)
            : base(inPos, inAng)
        {
        }

        protected override Component GetNewInstance()
        {
            // Returns a fresh parameterless Platform1 whenever the base asks for a new instance of
            // this type.
            return new Platform1();
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }

        protected override void LoadStaticData()
        {
            Data = new ComponentStaticData(this);
            ComponentLevelStaticData.DisplayName = "Large Platform";
            ComponentLevelStaticData.Description = "Use platforms to expand your airframe.";
            ComponentLevelStaticData.UnitPrice = 42;
            ComponentLevelStaticData.RequiredRank = PlayerRank.Commander;
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.MaxHitPoints = 75;
            ComponentLevelStaticData.OriginalPhysics.Mass = 26;
            ComponentLevelStaticData.OriginalPhysics.Moment = 136000;
            ComponentLevelStaticData.RadarCrossSection = 0.6f;
            ComponentLevelStaticData.ForwardAeroFactor = 9;
            ComponentLevelStaticData.SideAeroFactor = 9;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(32f, 32f);
            LoadBaseTexture("platform_wun");
            // Runs only after every value above is assigned and the texture is loaded.
            base.LoadStaticData();
        }
    }
}

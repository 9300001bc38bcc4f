/*
 * Defines a purchasable right-side armor part that a Commodore can buy for 130. LoadStaticData
 * fills the one static ComponentStaticData that all instances share: hit points, mass, moment,
 * radar cross section, equal forward and side aero factors and an ablation factor. It then loads
 * the texture and hands off to the base class. GetNewInstance gives the base class a way to create
 * new objects of this exact type.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Bririnia.Crude;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class Armor3Right : Component
    {
        public Armor3Right() : base() { }
        public Armor3Right(Vector2 inPos) : base(inPos) { }
        public Armor3Right(Vector2 inPos, float inAng) : base(inPos, inAng) { }

        protected override Component GetNewInstance() { return new Armor3Right(); }

        /// <summary>
        /// Static, so every Armor3Right reads the same block. Each call to LoadStaticData replaces
        /// it.
        /// </summary>
        static ComponentStaticData Data;
        protected override ComponentStaticData ComponentLevelStaticData { get { return Data; } }

        protected override void LoadStaticData()
        {
            // Must come first, because every ComponentLevelStaticData line below reads through
            // this field.
            Data = new ComponentStaticData(this);
            
            ComponentLevelStaticData.DisplayName = "Type-M Ceramic Armor";
            ComponentLevelStaticData.Description = "Mount armor to the exterior of your vehicle for enhanced survivability, at cost of maneuverability.";
            ComponentLevelStaticData.UnitPrice = 130;
            ComponentLevelStaticData.RequiredRank = PlayerRank.Commodore;

            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.MaxHitPoints = 520f;
            // At mass 40 this is heavier than the wing platform, yet it has the same moment of
            // 240000.
            ComponentLevelStaticData.OriginalPhysics.Mass = 40f;
            ComponentLevelStaticData.OriginalPhysics.Moment = 240000;
            ComponentLevelStaticData.RadarCrossSection = 0.6f;
            ComponentLevelStaticData.ForwardAeroFactor = 10f;
            ComponentLevelStaticData.SideAeroFactor = 10f;
            ComponentLevelStaticData.AblationFactor = 0.5f;
            // The centre of mass is given in the texture's coordinate space.
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(21f, 32f);

            LoadBaseTexture("armor_3_right");
            // Runs last, after every value and the texture are in place.
            base.LoadStaticData();
        }
    }
}

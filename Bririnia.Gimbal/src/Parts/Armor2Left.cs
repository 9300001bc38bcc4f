/*
 * Defines a left-hand armor component whose stats, texture and centre of mass are loaded once into
 * a static data block shared by every instance.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal.Parts
{
    /// <summary>
    /// A second tier semi-heavy armor component; the mirror of Armor2Right.
    /// </summary>
    [Serializable]
    public sealed class Armor2Left : Component
    {
        /// <summary>
        /// Shared by all Armor2Left instances and assigned by LoadStaticData;
        /// ComponentLevelStaticData returns it.
        /// </summary>
        private static ComponentStaticData Data;

        public Armor2Left() : base() { }

        public Armor2Left(Vector2 inPos) : base(inPos) { }

        public Armor2Left(Vector2 inPos, float inAng) : base(inPos, inAng) { }

        protected override Component GetNewInstance()
        {
            // Returns a blank instance made with the parameterless constructor.
            return new Armor2Left();
        }

        protected override ComponentStaticData ComponentLevelStaticData { get { return Data; } }

        protected override void LoadStaticData()
        {
            // Must be assigned first, because every ComponentLevelStaticData line below writes
            // into this new object through the property.
            Data = new ComponentStaticData(this);

            ComponentLevelStaticData.DisplayName = "Type-M Ceramic Armor";
            ComponentLevelStaticData.Description = "Mount armor to the exterior of your vehicle for enhanced survivability, at cost of maneuverability.";
            ComponentLevelStaticData.UnitPrice = 130;
            ComponentLevelStaticData.RequiredRank = PlayerRank.Commodore;

            // Mass and moment below are set on this fresh Physics, so it has to exist before them.
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.MaxHitPoints = 520;
            ComponentLevelStaticData.OriginalPhysics.Mass = 40;
            ComponentLevelStaticData.OriginalPhysics.Moment = 240000f;
            ComponentLevelStaticData.RadarCrossSection = 0.6f;
            ComponentLevelStaticData.ForwardAeroFactor = 10f;
            ComponentLevelStaticData.SideAeroFactor = 10f;
            ComponentLevelStaticData.AblationFactor = 0.5f;

            // Armor2Right's centre of mass (20, 37) mirrored across the image.
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(44, 37);

            LoadBaseTexture("armor_2_left");

            // Called last, once the texture and all the values above are in place.
            base.LoadStaticData();
        }
    }
}

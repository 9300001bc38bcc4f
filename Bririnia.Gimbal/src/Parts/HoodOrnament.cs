/*
 * A purchasable cosmetic part: it costs 5, requires Admiral rank, and has a mass of 12 with a very
 * large moment of 32000. LoadStaticData fills one ComponentStaticData shared by every
 * HoodOrnament, including its texture, and then hands off to the base class. On contact it deals a
 * fixed 32 damage, credited to its owner, and then still runs the base contact handling.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Bririnia.Crude;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class HoodOrnament : Component
    {
        /// <summary>
        /// Shared by all instances; it stays null until LoadStaticData assigns it.
        /// </summary>
        private static ComponentStaticData Data = null;

        public HoodOrnament() { }
        public HoodOrnament(Vector2 inPos) : base(inPos) { }
        public HoodOrnament(Vector2 inPos, float inAng)
            : base(inPos, inAng) { }

        protected override Component GetNewInstance()
        {
            return new HoodOrnament();
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }

        protected override void LoadStaticData()
        {
            // Data must be assigned first, because the following lines write through
            // ComponentLevelStaticData, which returns Data.
            Data = new ComponentStaticData(this);
            ComponentLevelStaticData.DisplayName = "Hood Ornament";
            ComponentLevelStaticData.Description =
                "It shines like metal, but it's plastic! I mean high performance carbon poly resin with double thickness chromium coating! You NEED this!";
            ComponentLevelStaticData.UnitPrice = 5;
            ComponentLevelStaticData.RequiredRank = PlayerRank.Admiral;
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.MaxHitPoints = 30;
            ComponentLevelStaticData.OriginalPhysics.Mass = 12f;
            ComponentLevelStaticData.OriginalPhysics.Moment = 32000f;
            ComponentLevelStaticData.RadarCrossSection = 0.1f;
            ComponentLevelStaticData.ForwardAeroFactor = 0.2f;
            ComponentLevelStaticData.SideAeroFactor = 0.2f;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(15.5f, 21f);
            LoadBaseTexture("hood_ornament");

            base.LoadStaticData();
        }

        public override void DoContactDamage(GameTime gameTime, Component victim, Vector2 worldPosition, float suggestedDamageAmount)
        {
            // Always deals 32 damage, whatever suggestedDamageAmount is, and then passes that
            // suggested amount to the base class anyway.
            victim.TryDoDamage(32, OwnerPlayer, worldPosition, this, false);
            base.DoContactDamage(gameTime, victim, worldPosition, suggestedDamageAmount);
        }
    }
}

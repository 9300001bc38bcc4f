/*
 * Defines a small part that is only created in virtual builds and takes no hits of its own. Its
 * static data is loaded into one class-wide field that every instance reads through
 * ComponentLevelStaticData. When it is the core component, damage destroys it outright; otherwise
 * the damage is passed up to its parent attachment.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class BombDrogue : Component
    {
        public BombDrogue()
            : base()
        {
        }

        public BombDrogue(Vector2 inPos)
            : base(inPos)
        {
        }

        public BombDrogue(Vector2 inPos, float inAng)
            : base(inPos, inAng)
        {
        }

        protected override Component GetNewInstance()
        {
            return new BombDrogue();
        }
        
        protected override ComponentStaticData ComponentLevelStaticData
        {
          get
          {
              return Data;
          }
        }

        protected override void LoadStaticData()
        {
            // Data is static, so this call replaces the settings for every BombDrogue, not only
            // for this instance.
            Data = new ComponentStaticData(this);

            ComponentLevelStaticData.DisplayName = "Bomb Drogue";

            ComponentLevelStaticData.OriginalPhysics = new Physics();

            ComponentLevelStaticData.VirtualBuildOnly = true;
            ComponentLevelStaticData.MaxHitPoints = 5.0f;
            ComponentLevelStaticData.OriginalPhysics.Mass = 1.0f;
            ComponentLevelStaticData.OriginalPhysics.Moment = 2000.0f;
            // A radar cross section of zero, with equal forward and side aero factors of 3.
            ComponentLevelStaticData.RadarCrossSection = 0.0f;
            ComponentLevelStaticData.ForwardAeroFactor = 3.0f;
            ComponentLevelStaticData.SideAeroFactor = 3.0f;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(32.0f, 32.0f);

            LoadBaseTexture("bomb_drogue");

            base.LoadStaticData();
        }

        /// <summary>
        /// This part's own hit points are never lowered here. As the core it is destroyed at once;
        /// otherwise the parent takes the full dmg, with this drogue named as the weapon and the
        /// collision flag cleared.
        /// </summary>
        public override void DoDamage(float dmg, Player killer, Vector2 worldPosition, Component murderWeapon, bool isCollision)
        {
            if (IsCoreComponent)
            {
                Destroy();
            }
            else
            {
                mParentAttachment.TryDoDamage(dmg, killer, worldPosition, this, false);
            }
        }

        private static ComponentStaticData Data;
    }
}

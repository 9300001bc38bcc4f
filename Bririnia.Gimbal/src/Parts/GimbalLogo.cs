/*
 * Defines a large logo component whose single static data block, shared by all instances, is
 * filled by LoadStaticData with its name, price, physics, radar cross section, texture and bounds.
 * It is marked too huge to collide and no-clip, and it destroys itself on any frame its FunctionA
 * input is active.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class GimbalLogo : Component
    {
        /// <summary>
        /// Shared by all instances; the ComponentLevelStaticData override returns it.
        /// </summary>
        static ComponentStaticData Data;

        public GimbalLogo() { }
        public GimbalLogo(Vector2 inPos) : base(inPos) { }

        protected override Component GetNewInstance()
        {
            return new GimbalLogo();
        }

        protected override ComponentStaticData ComponentLevelStaticData { get { return Data; } }

        protected override void LoadStaticData()
        {
            // Must be created first, since every following line reaches it through
            // ComponentLevelStaticData.
            Data = new ComponentStaticData(this);
            ComponentLevelStaticData.DisplayName = "Gimbal Logo";
            ComponentLevelStaticData.Description = "";
            ComponentLevelStaticData.UnitPrice = 1;
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.MaxHitPoints = 18000.0f;
            // Mass and moment are set directly here rather than derived from the image.
            ComponentLevelStaticData.OriginalPhysics.Mass = 120000.0f;
            ComponentLevelStaticData.OriginalPhysics.Moment = 14400000000.0f;
            ComponentLevelStaticData.RadarCrossSection = 200.0f;
            ComponentLevelStaticData.ForwardAeroFactor = 100.0f;
            ComponentLevelStaticData.SideAeroFactor = 100.0f;
            ComponentLevelStaticData.TooHugeToCollide = true;
            ComponentLevelStaticData.NoClip = true;

            // Center of mass given in image coordinates.
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(1048.0f, 772.0f);

            ComponentLevelStaticData.Scale = 0.5f;

            LoadBaseTexture("gimbal_just_letters");

            ComponentLevelStaticData.FireEffectFrequency = (float)Int32.MaxValue;
            ComponentLevelStaticData.InnerBoundingRectangle = new RectangleBounds(-600.0f, 600.0f, -400.0f, 400.0f);
            ComponentLevelStaticData.InnerRadius = 600.0f;
        }

        public override void Update(GameTime gameTime)
        {
            // Activating FunctionA removes the logo before the base update runs.
            if (FunctionA)
                Destroy();
            base.Update(gameTime);
        }
    }
}

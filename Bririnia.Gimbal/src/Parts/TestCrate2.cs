/*
 * Defines a shootable test crate whose static data, shared by all instances, is filled by
 * LoadStaticData. Its mass and moment are not set by hand but come from
 * DeriveMassAndMomentFromImage, which runs after the texture and the base static data are loaded.
 * Its FunctionA input destroys it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class TestCrate2 : Component
    {
        /// <summary>
        /// Static, so every crate reads the same data block.
        /// </summary>
        static ComponentStaticData Data;

        public TestCrate2() { }
        public TestCrate2(Vector2 inPos) : base(inPos) { }

        protected override Component GetNewInstance()
        {
            return new TestCrate2();
        }

        protected override ComponentStaticData ComponentLevelStaticData { get { return Data; } }

        protected override void LoadStaticData()
        {
            Data = new ComponentStaticData(this);
            ComponentLevelStaticData.DisplayName = "Test Crate 2";
            ComponentLevelStaticData.Description = "You can shoot it if you want.";
            ComponentLevelStaticData.UnitPrice = 2500;
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.MaxHitPoints = 1800.0f;
            ComponentLevelStaticData.RadarCrossSection = 40.0f;
            ComponentLevelStaticData.ForwardAeroFactor = 500.0f;
            ComponentLevelStaticData.SideAeroFactor = 500.0f;
            ComponentLevelStaticData.TooHugeToCollide = true;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(256.0f, 256.0f);
            ComponentLevelStaticData.FireEffectFrequency = 20000.0f;

            LoadBaseTexture("testcrate_too");

            // The base setup and the mass derivation run last, after the texture is loaded.
            base.LoadStaticData();
            DeriveMassAndMomentFromImage();
        }

        public override void Update(GameTime gameTime)
        {
            // Destroy is called before base.Update on any frame FunctionA is active.
            if (FunctionA)
                Destroy();
            base.Update(gameTime);
        }
    }
}

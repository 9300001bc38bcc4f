/*
 * Defines a shootable crate part. Its static data gives large hit points, a large radar
 * cross-section and the TooHugeToCollide flag. Mass and moment are not written by hand but derived
 * from the image after the base loader runs. Update destroys the crate whenever FunctionA is set
 * and then still runs the base update for that frame.
 */
using System;
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal.Parts
{
    /// <summary>
    /// Test crate that can be shot at.
    /// </summary>
    [Serializable]
    public sealed class TestCrate1 : Component
    {
        #region Fields

        /// <summary>
        /// Shared by all crate instances and replaced by each LoadStaticData call.
        /// </summary>
        static ComponentStaticData Data;

        #endregion
        #region Initialization

        public TestCrate1()
        {

        }

        public TestCrate1(Vector2 inPos)
            : base(inPos)
        {

        }


        protected override Component GetNewInstance()
        {
            return new TestCrate1();
        }
        #endregion

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }

        protected override void LoadStaticData()
        {
            // Assigned first because the ComponentLevelStaticData writes below go through its
            // getter to this field.
            Data = new ComponentStaticData(this);
            ComponentLevelStaticData.DisplayName = "Test Crate 1";
            ComponentLevelStaticData.Description = "You can shoot it if you want.";
            ComponentLevelStaticData.UnitPrice = 2500;
            // Mass and Moment are never set in this method, and DeriveMassAndMomentFromImage
            // supplies them at the end.
            ComponentLevelStaticData.OriginalPhysics = new Physics();

            ComponentLevelStaticData.MaxHitPoints = 800;

            ComponentLevelStaticData.RadarCrossSection = 20 ;
            ComponentLevelStaticData.ForwardAeroFactor = 200;
            ComponentLevelStaticData.SideAeroFactor = 200;
            ComponentLevelStaticData.TooHugeToCollide = true;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(128, 128);
            ComponentLevelStaticData.FireEffectFrequency = 20000;
            LoadBaseTexture("testcrate_wun");

            base.LoadStaticData();
            // Runs after the texture is loaded and after the base loader, so the derived values
            // come last.
            DeriveMassAndMomentFromImage();
        }

        #region Combat

        public override void Update(GameTime gameTime)
        {
            if ( FunctionA )
            {
                // base.Update still runs afterwards in the same call.
                Destroy();
            }

            base.Update(gameTime);
        }

        #endregion
    }
}

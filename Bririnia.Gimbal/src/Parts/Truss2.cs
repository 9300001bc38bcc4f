using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace Bririnia.Gimbal.Parts
{
    /// <summary>
    /// A second tier structural component, designed for placing other components outboard while 
    /// preserving moment.
    /// </summary>
    [Serializable]
    public sealed class Truss2 : Component
    {
        #region Static Member Variables

        /// <summary>
        /// The STATIC ComponentLevelStaticData; class level.
        /// </summary>
        private static ComponentStaticData Data;

        #endregion


        #region Contructors

        /// <summary>
        /// Default Constructor.
        /// </summary>
        public Truss2() : base() { }

        /// <summary>
        /// Preferred constructor.
        /// </summary>
        /// <param name="inPos">The position this object will be constructed at.</param>
        public Truss2(Vector2 inPos) : base(inPos) { }

        /// <summary>
        /// Constructor for loading from Prefabs.
        /// </summary>
        /// <param name="inPos">The position to be at on the parent vehicle.</param>
        /// <param name="inAng">The angle to be at on the parent vehicle.</param>
        public Truss2(Vector2 inPos, float inAng) : base(inPos, inAng) { }

        #endregion


        #region Override Methods

        /// <summary>
        /// Instantiates empty child instances of this class.
        /// </summary>
        /// <returns>A child of this class.</returns>
        protected override Component GetNewInstance()
        {
            return new Truss2();
        }

        /// <summary>
        /// Gets the STATIC ComponentLevelStaticData.
        /// </summary>
        protected override ComponentStaticData ComponentLevelStaticData { get { return Data; } }

        /// <summary>
        /// A one time method. This is used for loading class level static data.
        /// </summary>
        protected override void LoadStaticData()
        {
            // Data is static, so these values are shared by every Truss2.
            Data = new ComponentStaticData(this);

            ////Load data
            ComponentLevelStaticData.DisplayName = "Large Truss";
            ComponentLevelStaticData.Description = "Use trusses as a lightweight way to place equipment farther outboard.";
            ComponentLevelStaticData.UnitPrice = 50;
            ComponentLevelStaticData.RequiredRank = PlayerRank.Commodore;

            //Physics
            ComponentLevelStaticData.OriginalPhysics = new Physics();

            // High moment for its low mass of 8, matching the stated aim of moving equipment
            // outboard while keeping moment.
            ComponentLevelStaticData.MaxHitPoints = 24;
            ComponentLevelStaticData.OriginalPhysics.Mass = 8f;
            ComponentLevelStaticData.OriginalPhysics.Moment = 96000f;
            ComponentLevelStaticData.RadarCrossSection = 0.25f;
            ComponentLevelStaticData.ForwardAeroFactor = 4f;
            ComponentLevelStaticData.SideAeroFactor = 4f;

            // Image center of mass in texture pixels; it must match the "truss_two" texture.
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(32, 70);


            //Load Resources
            LoadBaseTexture("truss_two");


            // Base loading runs last, after every field and the texture are set.
            base.LoadStaticData();
        }
        #endregion
    }
}

using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal.Parts
{
    /// <summary>
    /// A second tier semi-heavy armor component.
    /// </summary>
    [Serializable]
    public sealed class Armor2Right : Component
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
        public Armor2Right() : base() { }

        /// <summary>
        /// Preferred constructor.
        /// </summary>
        /// <param name="inPos">The position this object will be constructed at.</param>
        public Armor2Right(Vector2 inPos) : base(inPos) { }

        /// <summary>
        /// Constructor for loading from Prefabs.
        /// </summary>
        /// <param name="inPos">The position to be at on the parent vehicle.</param>
        /// <param name="inAng">The angle to be at on the parent vehicle.</param>
        public Armor2Right(Vector2 inPos, float inAng) : base(inPos, inAng) { }

        #endregion

        #region Override Methods

        /// <summary>
        /// Instantiates empty child instances of this class.
        /// </summary>
        /// <returns>A child of this class.</returns>
        protected override Component GetNewInstance()
        {
            return new Armor2Right();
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
            // Data is static, so these values are shared by every Armor2Right.
            Data = new ComponentStaticData(this);

            ////Load data
            ComponentLevelStaticData.DisplayName = "Type-M Ceramic Armor";
            ComponentLevelStaticData.Description = "Mount armor to the exterior of your vehicle for enhanced survivability, at cost of maneuverability.";
            ComponentLevelStaticData.UnitPrice = 130;
            ComponentLevelStaticData.RequiredRank = PlayerRank.Commodore;

            //Physics
            ComponentLevelStaticData.OriginalPhysics = new Physics();

            // Many hit points and a high aero factor of 10: tough, but heavy and draggy, as the
            // description says.
            ComponentLevelStaticData.MaxHitPoints = 520;
            ComponentLevelStaticData.OriginalPhysics.Mass = 40;
            ComponentLevelStaticData.OriginalPhysics.Moment = 240000f;
            ComponentLevelStaticData.RadarCrossSection = 0.6f;
            ComponentLevelStaticData.ForwardAeroFactor = 10f;
            ComponentLevelStaticData.SideAeroFactor = 10f;

            // AblationFactor is set only here among these parts.
            ComponentLevelStaticData.AblationFactor = 0.5f;

            // Off-center image center of mass, tied to the "armor_2_right" texture.
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(20, 37);


            //Load Resources
            LoadBaseTexture("armor_2_right");


            // Base loading runs last.
            base.LoadStaticData();
        }

        #endregion
    }
}

/*
 * Defines a marker part with zero mass, moment, radar cross section and drag that can be placed at
 * a world position. Torpedo.ClientLaunch creates one at a target location and hands it to missile
 * guidance as the target, in place of a component. It controls no components.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Bririnia.MasterService.Dependencies;
using Bririnia.Crude;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class SightSpot : BaseSoftwareComponent, IDeserializationCallback
    {
        #region Common

        /// <summary>
        /// Shared by all instances. LoadStaticData fills it and ComponentLevelStaticData returns
        /// it.
        /// </summary>
        private static ComponentStaticData Data;

        #endregion

        #region Constructors

        public SightSpot()
        {
        }

        /// <summary>
        /// The position constructor is the one Torpedo uses to mark a target location.
        /// </summary>
        public SightSpot(Vector2 inPos)
            : base(inPos)
        {
        }

        #endregion

        #region Clone/initialize

        protected override Component GetNewInstance()
        {
            return new SightSpot();
        }

        #endregion

        #region Stats

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }

        protected override void LoadStaticData()
        {
            // Assigned first, because every following line writes through
            // ComponentLevelStaticData, which returns Data.
            Data = new ComponentStaticData(this);

            ComponentLevelStaticData.DisplayName = "Sight Spot";
            ComponentLevelStaticData.Description = "";
            ComponentLevelStaticData.UnitPrice = 1;
            ComponentLevelStaticData.OriginalPhysics = new Physics();

            ComponentLevelStaticData.MaxHitPoints = 5.0f;
            ComponentLevelStaticData.OriginalPhysics.Mass = 0.0f;
            ComponentLevelStaticData.OriginalPhysics.Moment = 0.0f;
            ComponentLevelStaticData.RadarCrossSection = 0.0f;
            ComponentLevelStaticData.ForwardAeroFactor = 0.0f;
            ComponentLevelStaticData.SideAeroFactor = 0.0f;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(0.0f, 0.0f);
            base.LoadStaticData();
        }

        #endregion

        #region Behavior

        /// <summary>
        /// Returns a new empty list on each call.
        /// </summary>
        public override List<Component> GetControlledComponents()
        {
            return new List<Component>();
        }

        #endregion
    }
}

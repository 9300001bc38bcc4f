/*
 * Defines a long-range sensor part. InstantiateMembers sets its range, lets it see missiles and
 * sets a six-second ping duration. LoadStaticData fills a static record shared by all instances
 * and derives the editor power figure from the same range constant. Update runs the base sensor
 * logic and then, for any radar that is not the core component, forces a constant spin.
 */
using System;
using Microsoft.Xna.Framework;
using System.Runtime.Serialization;

namespace Bririnia.Gimbal.Parts
{
    /// <summary>
    /// Long range sensor.
    /// </summary>
    [Serializable]
    public sealed class GoodRadar : BaseSensor, IDeserializationCallback
    {
        #region Constants

        /// <summary>
        /// Feeds both mMaxRange and EditorPower, so one change updates the real range and the
        /// figure shown in the editor.
        /// </summary>
        const float Range = 2600;

        #endregion
        #region Fields

        /// <summary>
        /// Shared by all GoodRadar instances and replaced by each LoadStaticData call.
        /// </summary>
        static ComponentStaticData Data;

        #endregion
        #region Initialization

        public GoodRadar()
        {

        }

        public GoodRadar(Vector2 inPos) : base(inPos)
        {
				
        }

        protected override Component GetNewInstance()
        {
            return new GoodRadar();
        }

        protected override void InstantiateMembers()
        {
            // Base setup runs first so the sensor settings below replace its defaults.
            base.InstantiateMembers();

            mMaxRange = Range;
            mCanSeeMissiles = true;
            mPingDuration = Utility.GetTimeSpanInSeconds(6);
        }

        #endregion

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }

        protected override void LoadStaticData()
        {
            // Set first because the ComponentLevelStaticData writes below go through its getter.
            GoodRadar.Data = new ComponentStaticData(this);
            ComponentLevelStaticData.DisplayName = "R30 Sensor";
            ComponentLevelStaticData.ShortDisplayName = "Sensor";
            ComponentLevelStaticData.Description =
                "The R30 Sensor Suite provides long range targeting of all threats, including munitions in flight.";
            ComponentLevelStaticData.DescFunctionA = "Ping";
            ComponentLevelStaticData.UnitPrice = 150;
            ComponentLevelStaticData.RequiredRank = PlayerRank.Commander;
            // Rounded range in hundreds: 2600 / 100 gives 26.
            ComponentLevelStaticData.EditorPower = (int)Math.Round(Range / 100);
            ComponentLevelStaticData.OriginalPhysics = new Physics();

            ComponentLevelStaticData.MaxHitPoints = 42;
            ComponentLevelStaticData.OriginalPhysics.Mass = 7;
            ComponentLevelStaticData.OriginalPhysics.Moment = 28000;
            ComponentLevelStaticData.RadarCrossSection = 0.06f;
            ComponentLevelStaticData.RCSBoostOnUsage = 6;
            ComponentLevelStaticData.ForwardAeroFactor = 3;
            ComponentLevelStaticData.SideAeroFactor = 3;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(32, 32);
            LoadBaseTexture("radar_three");

            base.LoadStaticData();
        }

        #region Combat

        public override void Update(GameTime gameTime)
        {
            // Runs before the spin is set, so the angular velocity written below replaces any
            // value the base update left.
            base.Update(gameTime);

            if (IsCoreComponent == false)
            {
                // Written again every frame while the radar is not the core component. A core
                // radar keeps whatever angular velocity it already has.
                Physics.AngularVelocity = 0.5f;
            }
        }

        #endregion
    }
}

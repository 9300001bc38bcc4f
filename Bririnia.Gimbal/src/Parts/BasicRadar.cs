/*
 * Defines a small sensor part that adds radar settings to BaseSensor and spins its image while it
 * is not the core component. InstantiateMembers sets range, missile visibility and ping duration
 * on base-class fields. LoadStaticData fills the static Data record that every instance shares.
 * Update lets the base sensor run before forcing the spin.
 */
namespace Bririnia.Gimbal.Parts
{
    using Microsoft.Xna.Framework;
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public sealed class BasicRadar : BaseSensor, IDeserializationCallback
    {
        private const float Range = 1800f;
        private static ComponentStaticData Data;

        public BasicRadar()
        {
        }

        public BasicRadar(Vector2 inPos) : base(inPos)
        {
        }

        protected override Component GetNewInstance()
        {
            return new BasicRadar();
        }

        protected override void InstantiateMembers()
        {
            base.InstantiateMembers();
            // Same value as the Range constant, 1800. Missiles are not detected, and each ping
            // lasts six seconds.
            base.mMaxRange = 1800f;
            base.mCanSeeMissiles = false;
            base.mPingDuration = Utility.GetTimeSpanInSeconds(6f);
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
            Data = new ComponentStaticData(this)
            {
                DisplayName = "R14 Sensor",
                ShortDisplayName = "Sensor",
                Description = "The R14 Sensor Suite is a lightweight and low cost solution for targeting and situational awareness.",
                DescFunctionA = "Ping",
                UnitPrice = 80,
                EditorPower = (int)Math.Round(17.999999597668648),
                OriginalPhysics = new Physics(),
                MaxHitPoints = 25f
            };
            // These writes reach the record created just above, through ComponentLevelStaticData.
            ComponentLevelStaticData.OriginalPhysics.Mass = 5f;
            ComponentLevelStaticData.OriginalPhysics.Moment = 24000f;
            ComponentLevelStaticData.RadarCrossSection = 0.05f;
            ComponentLevelStaticData.RCSBoostOnUsage = 4f;
            ComponentLevelStaticData.ForwardAeroFactor = 2f;
            ComponentLevelStaticData.SideAeroFactor = 2f;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(32f, 32f);
            LoadBaseTexture("radar_too");
            base.LoadStaticData();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (!base.IsCoreComponent)
            {
                // Set after base.Update on every frame, so any value the base computed is replaced
                // by a constant 7. Core components are not spun.
                this.Physics.AngularVelocity = 7f;
            }
        }
    }
}

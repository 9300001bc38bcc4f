/*
 * Defines a rotating mount part that sets BaseTurretMount's strength and maximum rotation speed to
 * 10 each and fills the stats record shared by all instances. Turning itself is handled in the
 * base class. This class only supplies numbers, the texture name, the rank requirement and the two
 * function labels.
 */
namespace Bririnia.Gimbal.Parts
{
    using Microsoft.Xna.Framework;
    using System;

    [Serializable]
    public sealed class HeavyTurretMount : BaseTurretMount
    {
        private const float Torque = 10f;
        /// <summary>
        /// Static, so every HeavyTurretMount shares one record, and each LoadStaticData call
        /// replaces it.
        /// </summary>
        private static ComponentStaticData Data;

        public HeavyTurretMount()
        {
        }

        public HeavyTurretMount(Vector2 inPos) : base(inPos)
        {
        }

        public HeavyTurretMount(Vector2 inPos, float inAng) : base(inPos, inAng)
        {
        }

        protected override Component GetNewInstance()
        {
            return new HeavyTurretMount();
        }

        protected override void InstantiateMembers()
        {
            base.InstantiateMembers();
            // Both fields take the same value as the Torque constant, 10, written as literals.
            base.mStrength = 10f;
            base.mMaxRotateSpeed = 10f;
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
                DisplayName = "Heavy Turret Mount",
                Description = "Provides a rotating mounting surface. Attach equipment to create turrets and control surfaces. Stronger turrets can rotate more rapidly.",
                DescFunctionA = "Turn Left",
                DescFunctionB = "Turn Right",
                UnitPrice = 280,
                RequiredRank = PlayerRank.Admiral,
                EditorTorque = (int)Math.Round((double)10000.0),
                OriginalPhysics = new Physics(),
                MaxHitPoints = 35f
            };
            // These writes reach the Data record created just above, through
            // ComponentLevelStaticData.
            ComponentLevelStaticData.OriginalPhysics.Mass = 15f;
            ComponentLevelStaticData.OriginalPhysics.Moment = 40000f;
            ComponentLevelStaticData.RadarCrossSection = 0.1f;
            ComponentLevelStaticData.ForwardAeroFactor = 4f;
            ComponentLevelStaticData.SideAeroFactor = 4f;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(16f, 16f);
            LoadBaseTexture("gimbal_too");
            base.LoadStaticData();
        }
    }
}

/*
 * Defines a mid-strength rotating mount that extends the generic turret-mount behaviour.
 * InstantiateMembers sets its strength from the Torque constant and caps its rotation speed at 8.
 * LoadStaticData fills one class-wide data object, which the ComponentLevelStaticData getter
 * returns, including an editor torque value derived from the same constant.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class MediumTurretMount : BaseTurretMount
    {
        /// <summary>
        /// This one constant feeds both mStrength and EditorTorque, so changing it keeps the
        /// working value and the displayed value in step.
        /// </summary>
        private const float Torque = 3f;
        private static ComponentStaticData Data;

        public MediumTurretMount()
            : base()
        {
        }

        public MediumTurretMount(Vector2 inPos)
            : base(inPos)
        {
        }

        public MediumTurretMount(Vector2 inPos, float inAng)
            : base(inPos, inAng)
        {
        }

        protected override Component GetNewInstance()
        {
            return new MediumTurretMount();
        }

        protected override void InstantiateMembers()
        {
            base.InstantiateMembers();

            // The base members are created first, then overwritten with this mount's strength and
            // speed cap.
            mStrength = Torque;
            mMaxRotateSpeed = 8.0f;
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return MediumTurretMount.Data; }
        }

        protected override void LoadStaticData()
        {
            // This must be assigned before the lines below, since they all reach Data through the
            // ComponentLevelStaticData getter.
            MediumTurretMount.Data = new ComponentStaticData(this);

            ComponentLevelStaticData.DisplayName = "Medium Turret Mount";
            ComponentLevelStaticData.Description = "Provides a rotating mounting surface. Attach equipment to create turrets and control surfaces. Stronger turrets can rotate more rapidly.";
            ComponentLevelStaticData.DescFunctionA = "Turn Left";
            ComponentLevelStaticData.DescFunctionB = "Turn Right";
            ComponentLevelStaticData.UnitPrice = 190;
            ComponentLevelStaticData.RequiredRank = PlayerRank.Commodore;
            // This shows Torque scaled by 1000, so 3f is displayed as 3000.
            ComponentLevelStaticData.EditorTorque = (int)Math.Round(Torque * 1000);
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.MaxHitPoints = 26f;
            ComponentLevelStaticData.OriginalPhysics.Mass = 7f;
            ComponentLevelStaticData.OriginalPhysics.Moment = 20000f;
            ComponentLevelStaticData.RadarCrossSection = 0.02f;
            ComponentLevelStaticData.ForwardAeroFactor = 2f;
            ComponentLevelStaticData.SideAeroFactor = 2f;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(16f, 16f);

            LoadBaseTexture("gimbal_three");

            // The base call comes last, after the texture and all fields are set.
            base.LoadStaticData();
        }
    }
}

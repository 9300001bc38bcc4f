/*
 * A concrete turret mount with a fixed strength and turn-rate cap. LoadStaticData fills its shared
 * editor and physics data from this instance and then lets the base class handle the rest.
 */
#region Using directives

using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;


#endregion

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class SmallTurretMount : BaseTurretMount
    {
        private const float Torque = 1.5f;
        
        [NonSerialized]
        private static ComponentStaticData Data;

        public SmallTurretMount()
            : base()
        {
        }

        public SmallTurretMount(Vector2 inPos)
            : base(inPos)
        {
        }

        public SmallTurretMount(Vector2 inPos, float inAng)
            : base(inPos, inAng)
        {
        }

        protected override Component GetNewInstance()
        {
            return new SmallTurretMount();
        }

        protected override void InstantiateMembers()
        {
            base.InstantiateMembers();
            // Strength 1.5 with a Moment of 12000 gives a raw RotateSpeed of 7.5, so the cap of 5
            // set next is what limits turning.
            mStrength = Torque;
            mMaxRotateSpeed = 5f;
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return SmallTurretMount.Data; }
        }

        protected override void LoadStaticData()
        {
            // Data is static, so every SmallTurretMount reads these values. OriginalPhysics is
            // created below, before mass, moment and centre of mass are written into it.
            SmallTurretMount.Data = new ComponentStaticData(this);
            ComponentLevelStaticData.DisplayName = "Standard Turret Mount";
            ComponentLevelStaticData.Description = "Provides a rotating mounting surface. Attach equipment to create turrets and control surfaces. Stronger turrets can rotate more rapidly.";
            ComponentLevelStaticData.DescFunctionA = "Turn Left";
            ComponentLevelStaticData.DescFunctionB = "Turn Right";
            ComponentLevelStaticData.UnitPrice = 80;
            // The editor torque is a fixed 1500, which equals Torque × 1000.
            ComponentLevelStaticData.EditorTorque = (int)Math.Round(1500d);
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.MaxHitPoints = 15;
            ComponentLevelStaticData.OriginalPhysics.Mass = 5;
            ComponentLevelStaticData.OriginalPhysics.Moment = 12000;
            ComponentLevelStaticData.RadarCrossSection = 0.02f;
            ComponentLevelStaticData.ForwardAeroFactor = 2f;
            ComponentLevelStaticData.SideAeroFactor = 2f;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(16, 16);
            LoadBaseTexture("gimbal_wun");

            base.LoadStaticData();
        }
    }
}

/*
 * Defines a steering part with two functions that apply a fixed torque left or right while held.
 * Update turns the FunctionA and FunctionB flags into torque each frame. AssignDefaultControls
 * binds them to the designer's default turn bindings. VirtualAudit warns when nothing can drive
 * the wheel.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class ReactionWheel : Component
    {
        static ComponentStaticData Data;

        public ReactionWheel() : base() { }
        public ReactionWheel(Vector2 inPos) : base(inPos) { }
        public ReactionWheel(Vector2 inPos, float inAng) : base(inPos, inAng) { }

        protected override Component GetNewInstance()
        {
            return new ReactionWheel();
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }

        protected override void LoadStaticData()
        {
            Data = new ComponentStaticData(this);
            ComponentLevelStaticData.DisplayName = "Reaction Wheel";
            ComponentLevelStaticData.Description = "The reaction wheel module harnesses the power of science to turn your craft left or right. Inside the unit, a spinning flywheel speeds up or slows down, exerting a torque that can steer your aircraft.";
            ComponentLevelStaticData.DescFunctionA = "Torque Left";
            ComponentLevelStaticData.DescFunctionB = "Torque Right";
            
            ComponentLevelStaticData.UnitPrice = 550;
            ComponentLevelStaticData.RequiredRank = PlayerRank.Commodore;
            
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.MaxHitPoints = 20;

            ComponentLevelStaticData.OriginalPhysics.Mass = 25f;
            ComponentLevelStaticData.OriginalPhysics.Moment = 40000;

            ComponentLevelStaticData.RadarCrossSection = 0.4f;
            ComponentLevelStaticData.ForwardAeroFactor = 3f;
            ComponentLevelStaticData.SideAeroFactor = 3f;

            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(32f, 32f);

            LoadBaseTexture("reaction_wheel");

            base.LoadStaticData();

        }

        /// <summary>
        /// Warns only when both mappings are unbound and no controlling components are found. One
        /// bound function is enough to stay silent.
        /// </summary>
        internal override void VirtualAudit()
        {
            if (!InputMappingA.IsBound && !InputMappingB.IsBound && this.FindControllingComponents().Count == 0)
            {
                GimbalGameManager.ScreenManager.PushNotification(new Notification("Warning: " + (this.StaticData.DisplayName) + " has no controls bound."));
            }
        }

        /// <summary>
        /// Binds a function only when it has a description. Both description texts are set in
        /// LoadStaticData, so both functions get bound. Each binding is the first of the client's
        /// designer-default turn bindings, so those lists must not be empty.
        /// </summary>
        internal override void AssignDefaultControls()
        {
            if (!string.IsNullOrEmpty(StaticData.DescFunctionA))
                InputMappingA.Bind(GimbalGameManager.ClientOptions.InputMappings.DesignerDefaultTurnA.Bindings[0], true);
            if (!string.IsNullOrEmpty(StaticData.DescFunctionB))
                InputMappingB.Bind(GimbalGameManager.ClientOptions.InputMappings.DesignerDefaultTurnB.Bindings[0], true);
        }

        /// <summary>
        /// When both functions are active, both flags are cleared, so opposite inputs cancel and no
        /// torque is applied.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (FunctionA && FunctionB)
            {
                FunctionA = false;
                FunctionB = false;
            }

            // FunctionA applies -2,000,000 and FunctionB +2,000,000. The torque lasts only until
            // the next frame update, so it has to be applied again on every Update while the input
            // is held.
            float wheelTorque = 2000000.0f;

            if (FunctionA)
            {
                ApplyTorqueUntilNextFrameUpdate(-wheelTorque);
            }
            else if (FunctionB)
            {
                ApplyTorqueUntilNextFrameUpdate(wheelTorque);
            }
            // Runs after the torque is applied for this frame.
            base.Update(gameTime);
        }

    }
}

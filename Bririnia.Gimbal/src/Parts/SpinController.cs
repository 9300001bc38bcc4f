/*
 * Holds a vehicle's angular velocity at a target set by two turn functions, using the thrusters,
 * reaction wheels, rudders and air brakes linked to it. Every half second, the linked parts are
 * sorted into clockwise and counter-clockwise lists from the sign of the torque each would
 * produce. Each Update records how much the last clockwise or counter-clockwise action changed
 * angular velocity and uses that to predict overshoot: if the next push would pass the target, it
 * stops all parts and sets the angular velocity to the target directly. Those estimates are zeroed
 * every four seconds so stale measurements do not persist.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class SpinController : BaseSoftwareComponent
    {
        [NonSerialized]
        private const float ActivationAngVelMargin = 0.005f;

        private static ComponentStaticData Data;
        /// <summary>
        /// Parts the user linked for steering; the clockwise and counter-clockwise lists are
        /// rebuilt from this one.
        /// </summary>
        private List<Component> mSteeringThrusters;
        /// <summary>
        /// Magnitude of the target angular velocity when one turn function is held.
        /// </summary>
        private float mMaxAngularVelocity = 1.0f;
        [NonSerialized]
        private float mLastAngularVelocity;
        /// <summary>
        /// Action taken in the previous Update, used to decide which effect estimate the next
        /// velocity change belongs to.
        /// </summary>
        [NonSerialized]
        private SpinAction mLastAction;
        /// <summary>
        /// Angular velocity change seen on the frame after the last clockwise turn; zero until
        /// measured or after a reset.
        /// </summary>
        [NonSerialized]
        private float mEstimatedEffectDeltaForCW;
        [NonSerialized]
        private float mEstimatedEffectDeltaForCCW;
        [NonSerialized]
        private TimeSpan mLastResetTime;
        [NonSerialized]
        private static TimeSpan ResetPeriod = Utility.GetTimeSpanInSeconds(4f);
        [NonSerialized]
        private List<Component> mClockwiseThrusters;
        [NonSerialized]
        private List<Component> mCounterClockwiseThrusters;
        [NonSerialized]
        private static TimeSpan ReconfigurePeriod = Utility.GetTimeSpanInSeconds(.5f);
        [NonSerialized]
        private TimeSpan mLastReconfigureTime;

        public SpinController()
            : base()
        {
        }

        protected override Component GetNewInstance()
        {
            return new SpinController();
        }

        /// <summary>
        /// Copies only the maximum angular velocity; the linked parts are handled in
        /// FixMyReferences.
        /// </summary>
        public override void DuplicateSpecialCharacteristics(Component newComponent)
        {
            SpinController spinCon = newComponent as SpinController;
            spinCon.mMaxAngularVelocity = mMaxAngularVelocity;
            base.DuplicateSpecialCharacteristics(newComponent);
        }

        /// <summary>
        /// Resolves each linked part of the source copy by ComponentID in this tree; parts with no
        /// match are dropped.
        /// </summary>
        protected override void FixMyReferences(Component originalComponentFromAnotherTree)
        {
            SpinController spinController = originalComponentFromAnotherTree as SpinController;

            if (spinController.mSteeringThrusters != null)
            {
                Component comp;
                foreach (Component remComp in spinController.mSteeringThrusters)
                {
                    comp = RootParentAttachment.ResolveIDReference(remComp.ComponentID);
                    if (comp != null)
                    {
                        AddSteeringThruster(comp);
                    }
                }
            }
        }

        /// <summary>
        /// The lists are rebuilt at once so a removed part is not driven before the next scheduled
        /// rebuild.
        /// </summary>
        protected override void VirtualNotifyRemoval(Component removedComponent)
        {
            mSteeringThrusters.Remove(removedComponent);
            CalculateSteeringLists();
        }

        protected override void VirtualRemoveAllLinks()
        {
            mSteeringThrusters.Clear();
            CalculateSteeringLists();
        }

        protected override void InstantiateMembers()
        {
            base.InstantiateMembers();
            mClockwiseThrusters = new List<Component>();
            mCounterClockwiseThrusters = new List<Component>();
            mSteeringThrusters = new List<Component>();
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }

        /// <summary>
        /// Accepts only thrusters, reaction wheels, rudders and air brakes that are not already
        /// linked.
        /// </summary>
        public override bool EditorOkayToLink(Component proposedLink)
        {
            return ((proposedLink is BaseThruster || proposedLink is ReactionWheel || proposedLink is Rudder || proposedLink is AirBrake)
                && !SteeringThrusters.Contains(proposedLink));
        }

        protected override void LoadStaticData()
        {
            Data = new ComponentStaticData(this);
            ComponentLevelStaticData.DisplayName = "Stabilizer";
            ComponentLevelStaticData.Description = "This module can automatically stabilize and steer your ship using your existing thrusters. " +
                "Simply specify which thrusters to use for steering and let it do the rest. " +
                "Can be mounted anywhere.";
            ComponentLevelStaticData.DescFunctionA = "Turn Left";
            ComponentLevelStaticData.DescFunctionB = "Turn Right";
            ComponentLevelStaticData.UnitPrice = 250;
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.MaxHitPoints = 2000f;
            ComponentLevelStaticData.OriginalPhysics.Mass = 1f; //hack
            ComponentLevelStaticData.OriginalPhysics.Moment = 4000f; //hack
            ComponentLevelStaticData.RadarCrossSection = 0f;
            ComponentLevelStaticData.ForwardAeroFactor = 1f;
            ComponentLevelStaticData.SideAeroFactor = 1f;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(15f, 15f);
            ComponentLevelStaticData.NoImage = true;

            base.LoadStaticData();
        }

        public float MaxAngularVelocity
        {
            get { return mMaxAngularVelocity; }
            set { mMaxAngularVelocity = value; }
        }
        
        private void AddClockwiseThruster(Component comp)
        {
            if (!mClockwiseThrusters.Contains(comp))
            {
                mClockwiseThrusters.Add(comp);
            }
        }

        private void AddCounterClockwiseThruster(Component comp)
        {
            if (!mCounterClockwiseThrusters.Contains(comp))
            {
                mCounterClockwiseThrusters.Add(comp);
            }
        }

        public void AddSteeringThruster(Component comp)
        {
            if (!mSteeringThrusters.Contains(comp))
            {
                mSteeringThrusters.Add(comp);
            }
        }

        public List<Component> SteeringThrusters
        {
            get { return mSteeringThrusters; }
        }

        private List<Component> CCWThrusters
        {
            get { return mCounterClockwiseThrusters; }
        }

        private List<Component> CWThrusters
        {
            get { return mClockwiseThrusters; }
        }

        /// <summary>
        /// Drives clockwise-list parts with FunctionA and counter-clockwise-list parts with
        /// FunctionB; TurnCCW swaps these roles.
        /// </summary>
        private void TurnCW()
        {
            mLastAction = SpinAction.TurnCW;
            
            foreach (Component thr in mCounterClockwiseThrusters)
            {
                thr.FunctionA = false;
                thr.FunctionB = true;
            }

            foreach (Component thr in mClockwiseThrusters)
            {
                thr.FunctionA = true;
                thr.FunctionB = false;
            }
        }

        private void TurnCCW()
        {
            mLastAction = SpinAction.TurnCCW;

            foreach (Component thr in mCounterClockwiseThrusters)
            {
                thr.FunctionA = true;
                thr.FunctionB = false;
            }

            foreach (Component thr in mClockwiseThrusters)
            {
                thr.FunctionA = false;
                thr.FunctionB = true;
            }
        }

        private void StopTurn()
        {
            mLastAction = SpinAction.StopTurn;

            foreach (Component thr in mCounterClockwiseThrusters)
            {
                thr.FunctionA = false;
                thr.FunctionB = false;
            }

            foreach (Component thr in mClockwiseThrusters)
            {
                thr.FunctionA = false;
                thr.FunctionB = false;
            }
        }

        /// <summary>
        /// Pushes a warning when neither input is bound and another when no parts are linked; both
        /// can appear.
        /// </summary>
        internal override void VirtualAudit()
        {
            if (!InputMappingA.IsBound && !InputMappingB.IsBound)
            {
                GimbalGameManager.ScreenManager.PushNotification(
                    new Notification(("Warning: " +
                        this.StaticData.DisplayName) +
                        " has no controls bound."));
            }

            if (SteeringThrusters.Count == 0)
            {
                GimbalGameManager.ScreenManager.PushNotification(
                    new Notification(
                        ("Warning: " + 
                        this.StaticData.DisplayName) + 
                        " is not controlling any engines."));
            }
        }

        /// <summary>
        /// Each function gets the first binding of the designer's default turn mapping only if its
        /// description is non-empty.
        /// </summary>
        internal override void AssignDefaultControls()
        {
            if (!String.IsNullOrEmpty(this.StaticData.DescFunctionA))
            {
                InputMappingA.Bind(GimbalGameManager.ClientOptions.InputMappings.DesignerDefaultTurnA.Bindings[0], true);
            }

            if (!String.IsNullOrEmpty(this.StaticData.DescFunctionB))
            {
                InputMappingB.Bind(GimbalGameManager.ClientOptions.InputMappings.DesignerDefaultTurnB.Bindings[0], true);
            }
        }

        public override void Update(GameTime gameTime)
        {
            // While inactive or on an insertion vehicle, the functions are cleared and no steering
            // runs.
            if (!mActive || OwnerVehicle.IsOnInsertionVehicle)
            {
                FunctionA = false;
                FunctionB = false;
                base.Update(gameTime);
                return;
            }

            //Calculate steering list
            if (gameTime.TotalGameTime > mLastReconfigureTime + ReconfigurePeriod)
            {
                CalculateSteeringLists();
                mLastReconfigureTime = gameTime.TotalGameTime;
            }

            //Calculate min and max
            float desiredTurningVelocity = 0f;
            
            // Holding neither or both functions targets zero; A alone targets -MaxAngularVelocity
            // and B alone +MaxAngularVelocity.
            if ((!FunctionA && !FunctionB) || (FunctionA && FunctionB))
            {
                desiredTurningVelocity = 0f;
            }
            else if (FunctionA)
            {
                desiredTurningVelocity = -MaxAngularVelocity;
            }
            else if (FunctionB)
            {
                desiredTurningVelocity = MaxAngularVelocity;
            }

            float angularVelocity = RootParentAttachment.Physics.AngularVelocity;

            //Calibrate the estimated effect of each direction
            float delta = angularVelocity - mLastAngularVelocity;
            
            if (mLastAction == SpinAction.TurnCCW)
            {
                mEstimatedEffectDeltaForCCW = delta;
            }
            else if (mLastAction == SpinAction.TurnCW)
            {
                mEstimatedEffectDeltaForCW = delta;
            }

            //Steer
            if (mParentAttachment != null && SteeringThrusters.Count > 0)
            {
                // Snaps to the target when the estimated next change would carry the velocity past
                // it; e.g. target 1.0, velocity 0.9, clockwise estimate 0.2 gives 1.1, so all
                // parts stop and velocity is set to 1.0. Recording Cheat keeps the next frame's
                // change out of both estimates.
                if ((angularVelocity  > desiredTurningVelocity && angularVelocity + mEstimatedEffectDeltaForCCW < desiredTurningVelocity) ||
                    (angularVelocity  < desiredTurningVelocity && angularVelocity + mEstimatedEffectDeltaForCW > desiredTurningVelocity))
                {
                    StopTurn();
                    mLastAction = SpinAction.Cheat;
                    angularVelocity = desiredTurningVelocity;
                    RootParentAttachment.Physics.AngularVelocity = desiredTurningVelocity;
                }
                else if (angularVelocity > desiredTurningVelocity + ActivationAngVelMargin)
                {
                    TurnCCW();
                }
                else if (angularVelocity < desiredTurningVelocity - ActivationAngVelMargin)
                {
                    TurnCW();
                }
            }

            //Clear estimates periodically
            if (gameTime.TotalGameTime > mLastResetTime + ResetPeriod)
            {
                mLastResetTime = gameTime.TotalGameTime;

                mEstimatedEffectDeltaForCCW = 0f;
                mEstimatedEffectDeltaForCW = 0f;
            }

            // After a snap this holds the target value, so the next delta is measured from it.
            mLastAngularVelocity = angularVelocity;
            base.Update(gameTime);
        }

        /// <summary>
        /// Sorts each linked part by torque sign: reaction wheels always go in the
        /// counter-clockwise list; thrusters use the Z of the cross product of their world offset
        /// from the centre of mass and their thrust direction, with zero or negative going
        /// counter-clockwise.
        /// </summary>
        private void CalculateSteeringLists()
        {
            mClockwiseThrusters.Clear();
            mCounterClockwiseThrusters.Clear();

            //Add each new thruster
            foreach (Component comp in mSteeringThrusters)
            {
                if (comp is ReactionWheel)
                {
                    mCounterClockwiseThrusters.Add(comp);
                }
                else if (comp is BaseThruster)
                {
                    Vector3 v1 = new Vector3(Utility.Rotate(comp.GetTotalOffsetFromCoM(comp.RootParentAttachment), comp.RootParentAttachment.AbsoluteAngle), 0f);
                    Vector3 v2 = new Vector3(Utility.Rotate(comp.Physics.Forward, comp.AbsoluteAngle), 0f);
                    float veeSep = Vector3.Cross(v1, v2).Z;

                    if (veeSep <= 0f)
                    {
                        mCounterClockwiseThrusters.Add(comp);
                    }
                    else
                    {
                        mClockwiseThrusters.Add(comp);
                    }
                }
                else if (comp is AirBrake)
                {
                    Vector3 brakeVect = new Vector3(Utility.Rotate(comp.GetTotalOffsetFromCoM(comp.RootParentAttachment), comp.RootParentAttachment.AbsoluteAngle), 0f);
                    // The air brake vector takes the component's velocity for X and Y and its
                    // angle for Z; only the Z of the cross product is used, with zero or negative
                    // going clockwise, the reverse of thrusters.
                    Vector3 brakeForceVect = new Vector3(comp.AbsoluteVelocity, comp.AbsoluteAngle);
                    float veeSep = Vector3.Cross(brakeVect, brakeForceVect).Z;

                    if (veeSep <= 0f)
                    {
                        mClockwiseThrusters.Add(comp);
                    }
                    else
                    {
                        mCounterClockwiseThrusters.Add(comp);
                    }
                }
                else if (comp is Rudder)
                {
                    Vector2 absoluteOffset = comp.GetTotalOffsetFromCoM(comp.RootParentAttachment);
                    // Rudders are sorted by their Y offset from the centre of mass, flipped when
                    // the root's Y velocity is positive.
                    float speedSign = (RootParentAttachment.TotalVelocity.Y <= 0f ? 1f : -1f);
                    float result = absoluteOffset.Y * speedSign;

                    if (result <= 0f)
                    {
                        mCounterClockwiseThrusters.Add(comp);
                    }
                    else
                    {
                        mClockwiseThrusters.Add(comp);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a copy, so callers cannot change the linked list through it.
        /// </summary>
        public override List<Component> GetControlledComponents()
        {
            List<Component> l = new List<Component>();

            l.AddRange(mSteeringThrusters);

            return l;
        }
    }
}

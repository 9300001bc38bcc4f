/*
 * Flies an AI vehicle by setting the FunctionA and FunctionB flags on the thruster and steering
 * components registered with it. On the game host, each active Update first picks the nearest
 * known enemy (FindTarget). It then runs one step of a flight-path state machine that sets a
 * destination point and an avoidance decision (Think), and finally turns that point into steer and
 * throttle commands (Behave). Think reads the target FindTarget just chose, and Behave reads the
 * fields Think just wrote, so the three must run in that order. Obstacles are sensed by casting
 * rays against other vehicles. Waypoints sit on a stack, so the newest one is flown to first, and
 * Feeler records the rays for debug display.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Bririnia.Gimbal;

namespace Bririnia.Gimbal.Parts
{
    /// <summary>
    /// Software component that decides what to do to maneuver and what weapons to fire.                    
    /// </summary>
    [Serializable]
    public class AIGuidance : BaseSoftwareComponent
    {
        #region static
        /// <summary>
        /// Distance from the target at which an overshoot pass ends and ToOvershot goes back to
        /// ToTarget.
        /// </summary>
        protected const float OvershootDistance = 5000f;
        /// <summary>
        /// Arrival tolerance for waypoints and for the escort check; the vehicle's outer radius is
        /// added to it where it is used.
        /// </summary>
        protected const float WaypointRadius = 400f;
        /// <summary>
        /// Radius of the random offset from the escorted component, chosen once per instance in the
        /// constructor.
        /// </summary>
        protected const float EscortRadius = 2000f;

        /// <summary>
        /// Serves both as the forward speed below which SlowDown turns into Hold and as the speed
        /// cap Behave applies in SlowDown.
        /// </summary>
        protected const float SlowDownSpeed = 50f;

        /// <summary>
        /// Angle of the two side feelers Think casts either side of the heading (pi/8, 22.5
        /// degrees).
        /// </summary>
        protected const float InitialSearchSpread = MathHelper.Pi * 0.125f;
        /// <summary>
        /// Sweep of the avoidance search on each side (pi/2), and also the scale Behave applies to
        /// mAvoidSeverity when avoiding to the right.
        /// </summary>
        protected const float AvoidanceSearchSpread = MathHelper.PiOver2;
        protected const int AvoidanceSearchNumTests = 6;
        /// <summary>
        /// Number of ray pairs DetermineLeftOrRightAvoid casts; with the pi/2 sweep they sit at 0,
        /// 15, 30, 45, 60 and 75 degrees on each side.
        /// </summary>
        protected const int AvoidanceSearchTestsPerRay = 6;

        /// <summary>
        /// Look-ahead time: the centre feeler is forward speed times this, so at 200 forward speed
        /// it reaches 800 plus the vehicle radius.
        /// </summary>
        protected const float PredictTimeInSeconds = 4;

        // STATIC DATA ////////////////////////////////////////////////////////
        private static ComponentStaticData Data;
        #endregion
        #region data
        /// <summary>
        /// float.MaxValue means no projectile speed has been set; Think only leads the target when
        /// the value differs from it.
        /// </summary>
        protected float mProjectileSpeed = float.MaxValue;

        // the components reporting to us        
        protected List<Component> mForwardThrusters;
        /// <summary>
        /// Components commanded by the Steer and Throttle methods; both lists are created in
        /// InstantiateMembers and refilled by ID in FixMyReferences.
        /// </summary>
        protected List<Component> mSteeringComponents;

        // DESIGN ENVIRONMENT /////////////////////////////////////////////////

        // TRANSIENT DATA /////////////////////////////////////////////////////
        [NonSerialized]
        protected Component mCurrentTarget;
        /// <summary>
        /// Component followed in the Escort flight path, set by Escort; Think drops to Hold once it
        /// is null or dead.
        /// </summary>
        [NonSerialized]
        protected Component mCurrentEscort;
        /// <summary>
        /// Fixed offset added to the escort's position, so the vehicle keeps station beside the
        /// escortee rather than on it.
        /// </summary>
        [NonSerialized]
        protected Vector2 mEscortOffset;

        /// <summary>
        /// Destination Behave steers toward; Think resets it to Vector2.Zero at the start of each
        /// pass, and each flight-path branch may overwrite it.
        /// </summary>
        [NonSerialized]
        protected Vector2 mCurrentTargetPosition;
        [NonSerialized]
        protected Texture2D mTargetTexture;

        /// <summary>
        /// Current state of the flight-path state machine that Think advances once per active
        /// update.
        /// </summary>
        [NonSerialized]
        protected AIFlightPath mFlightPath;
        /// <summary>
        /// Point picked when an attack pass gets close; held during ToOvershot so the vehicle flies
        /// past and away before turning back.
        /// </summary>
        [NonSerialized]
        protected Vector2 mEgressPosition;

        /// <summary>
        /// Set by Think when a feeler hits; while true, Behave steers to the chosen side even in
        /// Hold.
        /// </summary>
        [NonSerialized]
        protected bool mAvoid;
        /// <summary>
        /// True to steer left, false to steer right, as returned by DetermineLeftOrRightAvoid.
        /// </summary>
        [NonSerialized]
        protected bool mAvoidLeftOrRight;
        /// <summary>
        /// Avoidance strength from DetermineLeftOrRightAvoid: 1 when the straight-ahead ray hits,
        /// smaller when only wider rays hit.
        /// </summary>
        [NonSerialized]
        protected float mAvoidSeverity;

        /// <summary>
        /// A stack, so the last pushed waypoint is flown to first and popped on arrival.
        /// </summary>
        [NonSerialized]
        protected Stack<Vector2> mWaypoints;

        /// <summary>
        /// Counter cycled through Utility.Wrap on each update. Behave steers toward the destination
        /// only on phases up to 1, unless the ship is already turning that way, so the corrections
        /// come in pulses.
        /// </summary>
        [NonSerialized]
        protected int mPWMPhase;
        
        #endregion

        #region AIGuidance
        /// <summary>
        /// Instantiate me 
        /// </summary>
        public AIGuidance()
        {                        
            // The waypoint stack exists from construction, while the component lists wait for
            // InstantiateMembers.
            mWaypoints = new Stack<Vector2>();
            // Each instance rolls its own offset, so several escorts of one component spread
            // around it.
            mEscortOffset = Utility.GetRandomVectorInACircle(EscortRadius);
        }
        #endregion
        #region GetNewInstance
        protected override Component GetNewInstance()
        {
            return new AIGuidance();
        }
        #endregion
        #region DuplicateSpecialCharacteristics
        public override void DuplicateSpecialCharacteristics(Component newComponent)
        {
            // Only the projectile speed is copied here; the thruster and steering lists are filled
            // by FixMyReferences.
            AIGuidance newSwitch = newComponent as AIGuidance;
            if (newSwitch != null)
            {
                newSwitch.mProjectileSpeed = this.mProjectileSpeed;
            }
            base.DuplicateSpecialCharacteristics(newComponent);
        }
        #endregion
        #region FixMyReferences
        /// <summary>
        /// Maps the original's thruster and steering references into this tree. Each ComponentID is
        /// looked up from this component's root; components that resolve are added and the rest are
        /// dropped. The lists must already exist, as InstantiateMembers creates them.
        /// </summary>
        protected override void FixMyReferences(Component originalComponentFromAnotherTree)
        {
            AIGuidance searchMe = originalComponentFromAnotherTree as AIGuidance;

            if (searchMe != null)
            {
                Component candidate;
                
                if (searchMe != null)
                {
                    //forward thrusters
                    foreach (Component searchRef in searchMe.mForwardThrusters)
                    {
                        candidate = RootParentAttachment.ResolveIDReference(searchRef.ComponentID);
                        if (candidate != null)
                        {
                            //and add it
                            this.AddForwardThruster(candidate);
                        }
                    }

                    //steeringcomponents
                    foreach (Component searchRef in searchMe.mSteeringComponents)
                    {
                        candidate = RootParentAttachment.ResolveIDReference(searchRef.ComponentID);
                        if (candidate != null)
                        {
                            //and add it
                            this.AddSteering(candidate);
                        }
                    }
                }
            }
        }
        #endregion
        #region InstantiateMembers
        /// <summary>
        /// Creates the empty lists that AddForwardThruster, AddSteering and the Steer and Throttle
        /// methods use, and loads the target marker texture for this instance.
        /// </summary>
        protected override void InstantiateMembers()
        {
            base.InstantiateMembers();
            mForwardThrusters = new List<Component>();
            mSteeringComponents = new List<Component>();
            mTargetTexture = Utility.LoadTexture("targ_marker");
        }
        #endregion

        #region ComponentLevelStaticData
        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }
        #endregion
        #region LoadStaticData
        /// <summary>
        /// This is only called the first time the first TempFAD is instantiated
        /// </summary>
        protected override void LoadStaticData()
        {
            // Data is static, so these values are shared by every AIGuidance. mTargetTexture is
            // also loaded here for the instance that triggers the load.
            Data = new ComponentStaticData(this);

            ComponentLevelStaticData.DisplayName = "AI Guidance";
            ComponentLevelStaticData.Description = "";
            ComponentLevelStaticData.UnitPrice = 15;
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.MaxHitPoints = 5f;
            ComponentLevelStaticData.OriginalPhysics.Mass = 1 * 1;
            ComponentLevelStaticData.OriginalPhysics.Moment = 2000.0f * 2f;
            ComponentLevelStaticData.RadarCrossSection = 0f;
            ComponentLevelStaticData.ForwardAeroFactor = 1f;
            ComponentLevelStaticData.SideAeroFactor = 1f;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(15f, 15f);

            mTargetTexture = Utility.LoadTexture("targ_marker");

            base.LoadStaticData();
        }
        #endregion

        #region ProjectileSpeed
        public float ProjectileSpeed
        {
            get { return mProjectileSpeed; }
            set { mProjectileSpeed = value; }
        }
        #endregion

        #region Update
        public override void Update(GameTime gameTime)
        {
            // Only the game host runs guidance; on other machines the method returns before even
            // calling base.Update.
            if (!World.IsGameHost) return;
            
            //do some pwm handling
            mPWMPhase = Utility.Wrap(++mPWMPhase, 0, 3);

            // FunctionA switches the AI on and FunctionB switches it off. B is checked after A, so
            // when both are set the unit ends up inactive, with steering and thrust released.
            if (FunctionA) Active = true;
            if (FunctionB)
            {
                //deactivate
                Active = false;
                FunctionA = false;
                FunctionB = false;
                SteerNone();
                ThrottleNone();
            }
            // When inactive, docked or aboard an insertion vehicle, both input flags are cleared
            // and only base.Update runs. Steering and throttle keep their last command unless
            // FunctionB has just released them.
            if (Active==false || OwnerVehicle.IsOnInsertionVehicle || OwnerVehicle.IsDocked)
            {
                FunctionA = false;
                FunctionB = false;
                base.Update(gameTime);
                return;
            }
                       
            FindTarget();
            Think();
            Behave();
                        
            // Make sure this gets called so that the vehicle's total mass is updated.
            base.Update(gameTime);
        }
        #endregion
        #region Think
        /// <summary>
        /// Each active update runs the obstacle check, then either the retreat to the team
        /// mothership or one step of the state machine. A step that only changes mFlightPath and
        /// returns leaves mCurrentTargetPosition at zero, and the new state acts on the next
        /// update.
        /// </summary>
        protected virtual void Think()
        {                        
            Component myCore = RootParentAttachment;
            mCurrentTargetPosition = Vector2.Zero;

            // initial avoid check
            float range = -myCore.TotalVelocity.Y * PredictTimeInSeconds;
            // Forward speed is taken as -TotalVelocity.Y. At 300 forward speed with radius 50, the
            // centre feeler is 1250 long and the two side feelers 650.
            float radius = myCore.OuterRadius;

            mAvoid = false;
            
            // Because || short-circuits, the side feelers are only cast when the centre one is
            // clear. Any hit turns on avoidance, picks a side and ends an overshoot through
            // AbortOvershoot.
            if (Look(0, range + radius, Vector2.Zero) ||
                Look(-InitialSearchSpread, range * 0.5f + radius, Vector2.Zero) ||
                Look(InitialSearchSpread, range * 0.5f + radius, Vector2.Zero))   
            {
                mAvoid = true;
                mAvoidLeftOrRight = DetermineLeftOrRightAvoid(range + radius);
                AbortOvershoot();
            }


            //double check we still need a target
            if (OwnerPlayer.Team.Mothership != null && !OwnerVehicle.IsMothership &&
                (OwnerVehicle.AmmoManager.OutOfAmmo ||
                 OwnerVehicle.IsCriticalHealth ||
                 AbsolutePosition.Length() > World.BoundsRadius))
            {               
                // Retreat, when the team has a mothership, this vehicle is not it, and it is out
                // of ammo, critically damaged or outside World.BoundsRadius. FindTarget replaces
                // mCurrentTarget each update, so this is reapplied on every pass while the
                // condition holds.
                mCurrentTarget = OwnerPlayer.Team.Mothership.CoreComponent;
                mFlightPath = AIFlightPath.ToMothership;
                mCurrentTargetPosition = mCurrentTarget.AbsolutePosition;
            }
            else
            {                               
                if (mFlightPath == AIFlightPath.ToTarget)
                {                  
                    if (mCurrentTarget == null)
                    {
                        mFlightPath = AIFlightPath.Hold;
                        return;
                    }

                    // Uses only this vehicle's speed: at 400, the overshoot starts once the gap
                    // between the two outer radii drops under 800.
                    float relativeVelocity = AbsoluteVelocity.Length() * 2;

                    Vector2 diff = myCore.AbsolutePosition - mCurrentTarget.AbsolutePosition;
                    if (diff.Length() - mCurrentTarget.OuterRadius - RootParentAttachment.OuterRadius < relativeVelocity)
                    {
                        // close, so overshoot
                        mFlightPath = AIFlightPath.ToOvershot;
                        // The direction to the target is scaled by 500 and turned 0.7 to 1.4
                        // radians to a random side. The egress point therefore lies far past and
                        // off to one side: from 300 away it is 150000 out.
                        Vector2 overshoot = mCurrentTarget.AbsolutePosition - myCore.AbsolutePosition;
                        float randTurn = Utility.GetRandomInterval(0, 0.7f); // trying to make them overshoot to the sides, makes them less predictable
                        if (Utility.Random.Next_f() > 0.5)
                        {
                            overshoot = Vector2.Transform(overshoot * 500f, Matrix.CreateRotationZ(0.7f + randTurn));
                        }
                        else
                        {
                            overshoot = Vector2.Transform(overshoot * 500f, Matrix.CreateRotationZ(-0.7f - randTurn));
                        }
                        mEgressPosition = overshoot + myCore.AbsolutePosition;
                        mCurrentTargetPosition = mEgressPosition;
                    }
                    else
                    {
                        mCurrentTargetPosition = mCurrentTarget.AbsolutePosition;
                        // Leads the target only once a projectile speed has been set; the aim
                        // point comes from DeadReckoing.CalculateTrajectory using both positions
                        // and velocities.
                        if (ProjectileSpeed != float.MaxValue)
                        {
                            mCurrentTargetPosition = DeadReckoing.CalculateTrajectory(myCore.AbsolutePosition, myCore.AbsoluteVelocity, mCurrentTarget.AbsolutePosition, mCurrentTarget.AbsoluteVelocity, 1640f, float.MaxValue, 5f, 50);
                        }
                    }
                }
                else if (mFlightPath == AIFlightPath.ToMothership)
                {
                    // Reached once the retreat condition no longer holds: a waypoint at a random
                    // offset from GetRandomRadialVector(1200, 3000) is pushed, and the path
                    // becomes ToWaypoint.
                    this.GoToWayPoint(AbsolutePosition + Utility.GetRandomRadialVector(1200, 3000));
                }
                else if (mFlightPath == AIFlightPath.ToOvershot)
                {
                    if (mCurrentTarget == null)
                    {
                        mFlightPath = AIFlightPath.Hold;
                        return;
                    }
                    Vector2 diff = myCore.AbsolutePosition - mCurrentTarget.AbsolutePosition;
                    // Keeps the egress heading until more than OvershootDistance from the target,
                    // then attacks again.
                    if (diff.Length() > OvershootDistance) // we are far enough away now
                    {
                        mFlightPath = AIFlightPath.ToTarget;
                        mCurrentTargetPosition = mCurrentTarget.AbsolutePosition;
                    }
                    else
                    {
                        mCurrentTargetPosition = mEgressPosition;
                    }
                }
                else if (mFlightPath == AIFlightPath.Escort)
                {
                    if (mCurrentEscort == null || mCurrentEscort.Alive == false)
                    {
                        mFlightPath = AIFlightPath.Hold;
                        return;
                    }

                    // A target found by FindTarget takes priority over escorting.
                    if (mCurrentTarget != null)
                    {
                        mFlightPath = AIFlightPath.ToTarget;
                        return;
                    }

                    Vector2 diff = myCore.AbsolutePosition - mCurrentTargetPosition;
                    if ((diff.Length() + myCore.OuterRadius) < WaypointRadius)
                    {
                        mFlightPath = AIFlightPath.Hold;
                    }
                    else
                    {
                        // The station point is the escortee's position plus this instance's fixed
                        // random offset.
                        mCurrentTargetPosition = mCurrentEscort.AbsolutePosition + mEscortOffset;
                    }
                }
                else
                {
                    if (mFlightPath == AIFlightPath.ToWaypoint)
                    {
                        if (mCurrentTarget != null)
                        {
                            mFlightPath = AIFlightPath.ToTarget;
                            return;
                        }

                        // Peek rather than Pop: the waypoint stays on the stack until the vehicle
                        // is within WaypointRadius plus its radius. The next one down becomes the
                        // destination on the following update.
                        if (mWaypoints.Count > 0)
                        {
                            mCurrentTargetPosition = mWaypoints.Peek();
                            if ((myCore.AbsolutePosition - mCurrentTargetPosition).Length() < WaypointRadius + myCore.OuterRadius)
                            {
                                mWaypoints.Pop();
                            }
                        }
                        else
                        {
                            //waypoints are gone. come to a halt
                            mFlightPath = AIFlightPath.SlowDown;
                        }
                    }
                    else if (mFlightPath == AIFlightPath.SlowDown)
                    {
                        // Below SlowDownSpeed the vehicle holds. Otherwise it aims 10000 units
                        // along its current heading, so steering stays straight while Behave caps
                        // speed at SlowDownSpeed and reverses thrust.
                        if (-myCore.TotalVelocity.Y < SlowDownSpeed)
                        {
                            mFlightPath = AIFlightPath.Hold;
                        }
                        else
                        {
                            mCurrentTargetPosition = myCore.AbsolutePosition + Utility.AngleToNormalVector(myCore.AbsoluteAngle) * 10000;
                        }
                    }
                    else
                    {
                        // only legit reason to be here is HOLD or SLOWDOWN or STOP
                        if (mCurrentTarget != null)
                        {
                            mFlightPath = AIFlightPath.ToTarget;
                        }
                        else
                        {
                            // When idle, the priority is a target, then any queued waypoints, then
                            // a random wander point.
                            if (mFlightPath != AIFlightPath.ToWaypoint && mWaypoints.Count > 0)
                            {
                                mFlightPath = AIFlightPath.ToWaypoint;
                            }
                            else if (mCurrentTarget == null && mWaypoints.Count == 0)
                            {
                                //wander
                                Vector2 dest = Utility.GetRandomCircleVector(World.BoundsRadius * 0.6f);
                                // Wander points are drawn within 60 percent of World.BoundsRadius
                                // and re-rolled until CheckRoughPlacementGood accepts one with a
                                // 500 clearance.
                                while (World.CheckRoughPlacementGood(dest, 500) == false)
                                {
                                    dest = Utility.GetRandomCircleVector(World.BoundsRadius * 0.6f);
                                }
                                GoToWayPoint(dest);
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Escort
        /// <summary>
        /// Escort a component until its destroyed
        /// </summary>
        /// <param name="escortee"></param>
        protected void Escort(Component escortee)
        {
            // The target is not cleared, so a non-null target sends Think back to ToTarget on the
            // next pass.
            mFlightPath = AIFlightPath.Escort;
            mCurrentEscort = escortee;
        }
        #endregion

        #region Behave
        protected void Behave()
        {
            Component ourCore = RootParentAttachment;

            // Hold, or a missing or dead core, releases everything, but active avoidance overrides
            // Hold.
            if (this.mAvoid==false && (mFlightPath == AIFlightPath.Hold || ourCore == null || ourCore.Alive == false))
            {
                SteerNone();
                ThrottleNone();
            }
            else
            {
                // Steering control (keep us pointed at our destination)
                float closingSpeed = Physics.ClosingSpeed(ourCore.Physics, mCurrentTargetPosition);
                Vector2 diff = mCurrentTargetPosition - ourCore.AbsolutePosition;

                // Rotating the offset by minus the heading puts it in ship coordinates, where
                // negative X is steered to with SteerLeft.
                Vector2 localDiff = Vector2.Transform(diff, Matrix.CreateRotationZ(-ourCore.AbsoluteAngle));
                float angleOff = Math.Abs(Utility.FindAngleBetweenTwoVectors(ourCore.Physics.Forward, localDiff));

                // When avoiding, the real bearing is replaced: left gives -pi/2 times severity and
                // right +pi/2 times severity, so severity 0.5 gives -0.785 or 0.785.
                if (this.mAvoid)
                {
                    float severityScaler = mAvoidSeverity;
                    if (mAvoidLeftOrRight) angleOff = -MathHelper.PiOver2 * severityScaler;
                    else
                        angleOff = AvoidanceSearchSpread * severityScaler;                    
                }

                // teta is the allowed turn rate, 1.6 times angleOff plus 0.04: 0.5 radians off
                // allows 0.84, and dead ahead allows 0.04. Turning faster than teta fires the
                // opposite steering to brake. During a left avoid teta is negative (about -2.47 at
                // severity 1), so the first test nearly always passes and the vehicle steers left.
                float teta = angleOff*4.0f + 0.1f;

                teta *= 0.4f;

                if (ourCore.Physics.AngularVelocity > teta)
                {
                    SteerLeft();
                }
                else if (ourCore.Physics.AngularVelocity < -teta)
                {
                    SteerRight();
                }
                else
                {
                    if (mAvoid)
                    {
                        if (mAvoidLeftOrRight) SteerLeft();
                        else
                            SteerRight();
                    }
                    else
                    {
                        // With the destination on the left, it steers left while already turning
                        // left (negative rate) or on PWM phases up to 1, and coasts otherwise; the
                        // right side mirrors this.
                        if (localDiff.X < 0)
                        {
                            if (RootParentAttachment.AbsoluteAngularVelocity < 0 || mPWMPhase <= 1)
                                SteerLeft();
                            else
                                SteerNone();
                        }
                        else
                        {
                            if (RootParentAttachment.AbsoluteAngularVelocity > 0 || mPWMPhase <= 1)
                                SteerRight();
                            else
                                SteerNone();
                        }
                    }
                }

                // Thrust control (set a max speed)
                float maxSpeed = 900f;
                // Speed caps: 900 while avoiding, SlowDownSpeed in SlowDown, 500 when more than 1
                // radian off the destination, and otherwise no cap.
                if (this.mAvoid) maxSpeed = 900;
                else if (mFlightPath == AIFlightPath.SlowDown) maxSpeed = SlowDownSpeed;
                else if (angleOff > 1.0) maxSpeed = 500;
                else
                    maxSpeed = float.MaxValue;

                // Stop cuts thrust outright. Below the cap the vehicle thrusts forward; above it,
                // only SlowDown reverses and other paths coast.
                if (mFlightPath == AIFlightPath.Stop)
                {
                    ThrottleNone();
                }
                else if (-ourCore.TotalVelocity.Y < maxSpeed)
                {
                    ThrottleUp();
                }
                else
                {
                    if (mFlightPath == AIFlightPath.SlowDown) ThrottleReverse();
                    else ThrottleNone();
                }
            }
        }
        #endregion
        #region SteerLeft, Right, None
        /// <summary>
        /// Steering convention on every listed component, alive or not: FunctionA means left,
        /// FunctionB right, and neither means none.
        /// </summary>
        protected void SteerLeft()
        {
            foreach (Component c in mSteeringComponents)
            {
                c.FunctionA = true;
                c.FunctionB = false;
            }
        }
        protected void SteerRight()
        {
            foreach (Component c in mSteeringComponents)
            {
                c.FunctionA = false;
                c.FunctionB = true;
            }
        }
        protected void SteerNone()
        {
            foreach (Component c in mSteeringComponents)
            {
                c.FunctionA = false;
                c.FunctionB = false;
            }

        }
        #endregion
        #region ThrottleUp, Reverse, None
        /// <summary>
        /// Same convention on the forward thrusters: FunctionA forward, FunctionB reverse, neither
        /// off.
        /// </summary>
        protected void ThrottleUp()
        {
            foreach (Component c in mForwardThrusters)
            {
                c.FunctionA = true;
                c.FunctionB = false;
            }
        }
        protected void ThrottleReverse()
        {
            foreach (Component c in mForwardThrusters)
            {
                c.FunctionA = false;
                c.FunctionB = true;
            }
        }
        protected void ThrottleNone()
        {
            foreach (Component c in mForwardThrusters)
            {
                c.FunctionA = false;
                c.FunctionB = false;
            }
        }
        #endregion
        #region AbortOvershoot
        /// <summary>
        /// Any other path is left unchanged; an overshoot falls back to ToTarget, or to Hold if the
        /// target is gone.
        /// </summary>
        protected void AbortOvershoot()
        {
            if (mFlightPath == AIFlightPath.ToOvershot)
            {
                if (mCurrentTarget != null) mFlightPath = AIFlightPath.ToTarget;
                else
                    mFlightPath = AIFlightPath.Hold;
            }
        }
        #endregion

        #region GoToWayPoint
        /// <summary>
        /// Push this point onto stack and go there. Nullifies any attack plans.
        /// </summary>
        /// <param name="position"></param>
        protected void GoToWayPoint(Vector2 position)
        {
            // Pushing puts the new point on top, so it is visited before any waypoints already
            // queued.
            PushWaypoint(position);
            mFlightPath = AIFlightPath.ToWaypoint;
        }
        #endregion
        #region PushWaypoint, ClearWaypoints
        protected void PushWaypoint(Vector2 position)
        {
            mWaypoints.Push(position);
        }
        protected void ClearWaypoints()
        {
            mWaypoints.Clear();
        }
        #endregion

        #region CanCollideWith
        /// <summary>
        /// Obstacle filter for the feelers. It skips vehicles without a live core, NoClip cores,
        /// this vehicle, the team mothership, missiles and any pair the ClippingMatrix says will
        /// not clip. The &amp;&amp; order checks testCore for null before its members are read.
        /// </summary>
        protected bool CanCollideWith(Vehicle testVehicle)
        {
            Component testCore = testVehicle.CoreComponent;

            return (testCore != null && testCore.Alive == true && testCore.StaticData.NoClip == false &&
                   testVehicle != this.OwnerVehicle && testVehicle != OwnerPlayer.Team.Mothership &&
                   !testVehicle.CoreComponent.IsMissile &&
                   ClippingMatrix.WillClip(testVehicle.ClippingType, OwnerVehicle.ClippingType));
        }
        #endregion

        #region Look 1
        /// <summary>
        /// Project a laser beam into space and return true if contact is made
        /// </summary>
        /// <param name="beamStart"></param>
        /// <param name="beamEnd"></param>
        /// <returns></returns>
        protected bool Look(Vector2 beamStart, Vector2 beamEnd)
        {
            Component myCore = RootParentAttachment;
                       
            // The beam runs along the normalised start-to-end vector, with its range equal to
            // their distance.
            Vector2 dir = Utility.SafeNormalize(beamEnd - beamStart);

            BaseLaserBeam beam = new BaseLaserBeam(World, beamStart, dir,
                OwnerPlayer, myCore);
            beam.BeamRange = (beamEnd - beamStart).Length();
            beam.BeamEndPoint = beamEnd;

            return Look(beam);                        
        }
        #endregion
        #region Look 2
        /// <summary>
        /// Project a laser beam into space and return true if contact is made
        /// </summary>
        /// <param name="searchProjectionAngle"></param>
        /// <param name="searchRange"></param>
        /// <param name="sourceOffsetInShipCoords"></param>
        /// <returns></returns>
        protected bool Look(float searchProjectionAngle, float searchRange,
            Vector2 sourceOffsetInShipCoords)
        {
            Component myCore = RootParentAttachment;
            // The source offset is given in ship coordinates and rotated by the heading. The beam
            // points along the heading plus searchProjectionAngle, so 0 is straight ahead.
            Vector2 transformedOffset = Utility.Rotate(sourceOffsetInShipCoords,
                RootParentAttachment.AbsoluteAngle);

            BaseLaserBeam beam = new BaseLaserBeam(World, 
                RootParentAttachment.AbsolutePosition + transformedOffset, 
                Utility.AngleToNormalVector(myCore.AbsoluteAngle + searchProjectionAngle),              
                OwnerPlayer, myCore);
            beam.BeamRange = searchRange;
            beam.BeamEndPoint = beam.BeamStartPoint + beam.BeamDirection * beam.BeamRange;

            return Look(beam);            
        }
        #endregion
        #region Look 3
        /// <summary>
        /// Shoot a beam at an explicit beam object. Determine if it hit something and tell us. 
        /// </summary>
        /// <param name="beam">Beam to fire</param>
        /// <returns>true if we hit something</returns>
        protected bool Look(BaseLaserBeam beam)
        {
            bool retVal = false;
            // Stops at the first vehicle whose core gives a positive ray score, so later vehicles
            // are not tested. In debug mode, each cast adds one Feeler marked as contact or not.
            foreach (Vehicle v in World.Vehicles)
            {
                if (CanCollideWith(v))
                {
                    if(Component.CollisionCheckRayScore(v.CoreComponent, beam.BeamStartPoint, beam.BeamEndPoint, 4)>0)
                    {
                        if(GimbalGameManager.ClientOptions.DebugMode)
                        {
                            World.GimbalGameInstance.mFeelers.Add(new Feeler(beam.BeamStartPoint, beam.BeamEndPoint, true));
                        }
                        return true;
                    }
                }
            }

            if (GimbalGameManager.ClientOptions.DebugMode)
            {
                World.GimbalGameInstance.mFeelers.Add(new Feeler(beam.BeamStartPoint, beam.BeamEndPoint, false));
            }

            return retVal;
        }
        #endregion

        #region TestRay
        /// <summary>
        /// Unlike Look, sums the ray scores over every collidable vehicle instead of stopping at
        /// the first, so DetermineLeftOrRightAvoid can compare the two sides. Rays start at the
        /// core's centre.
        /// </summary>
        protected int TestRay(float searchProjectionAngle, float searchRange)
        {
            int retVal = 0;

            Component myCore = RootParentAttachment;
            Vector2 initialPoint = myCore.AbsolutePosition;
            Vector2 beamEnd = initialPoint + Utility.AngleToNormalVector(myCore.AbsoluteAngle + searchProjectionAngle) * searchRange;

            foreach (Vehicle v in World.Vehicles)
            {
                if (CanCollideWith(v))                
                    retVal += Component.CollisionCheckRayScore(v.CoreComponent, initialPoint, beamEnd, 6);
            }

            return retVal;
        }
        #endregion
        #region DetermineLeftOrRightAvoid
        protected bool DetermineLeftOrRightAvoid(float range)
        {
            int left = 0;
            int right = 0;

            float severity = float.MaxValue;

            for (int i = 0; i < AvoidanceSearchTestsPerRay; i++)
            {
                // At i = 0 both sides cast the same straight-ahead ray, so that ray adds equally
                // to left and right.
                float angle = (i * AvoidanceSearchSpread) / AvoidanceSearchTestsPerRay;
                int leftResult = TestRay(-angle, range);
                int rightResult = TestRay(angle, range);

                left += leftResult;
                right += rightResult;

                if (leftResult > 0 || rightResult > 0)
                {
                    // severity ends as the smallest angle at which either side hit.
                    if (angle < severity) severity = angle;
                }
            }

            // A first hit at 30 degrees gives 1 - (pi/6)/(pi/2) = 0.67, and a hit straight ahead
            // gives 1.
            mAvoidSeverity = 1 - severity / AvoidanceSearchSpread;

            // True means steer left. Negative angles are the left rays, so more score on the
            // right, or a tie, turns the vehicle left.
            return right >= left;
        }
        #endregion
        #region ForwardThrustersAreOnline
        protected bool ForwardThrustersAreOnline()
        {
            foreach (Component c in mForwardThrusters)
            {
                // True as soon as any forward thruster is alive.
                if (c.Alive) return true;
            }

            return false;
        }
        #endregion
        #region SteeringThrustersAreOnline
        protected bool SteeringThrustersAreOnline()
        {
            foreach (Component c in mSteeringComponents)
            {
                if (c.Alive)
                {
                    // A live SpinController counts only if one of its own steering thrusters is
                    // alive; any other live steering component counts directly.
                    SpinController sc = c as SpinController;

                    if (sc == null)
                        return true;

                    foreach (Component steerer in sc.SteeringThrusters)
                    {
                        if (steerer.Alive)
                            return true;
                    }
                }
            }

            return false;
        }
        #endregion

        #region FindTarget
        /// <summary>
        /// Looks at known contacts and decides what they might be within AIGuidance's sphere of influence
        /// </summary>
        protected virtual void FindTarget()
        {
            //clone list
            List<SensorReturn> enemies = null;
            // The enemy list is copied under the sensor lock, so the scan below neither holds the
            // lock nor sees concurrent changes.
            lock (OwnerPlayer.Team.SensorData.InstanceLock)
            {
                enemies = new List<SensorReturn>(OwnerPlayer.Team.SensorData.KnownEnemies);
            }
            
            Component bestTarget = null;
            float bestDist = float.MaxValue;
            
            foreach(SensorReturn s in enemies)                
            {
                // A mothership skips enemy motherships unless the server option
                // CarrierFightsCarrier is set; any other vehicle considers every enemy.
                if ((!OwnerVehicle.IsMothership ||  //if we are a tanker, this doensn't apply
                    (!s.TargetComponent.OwnerVehicle.IsMothership || World.GimbalGameInstance.ServerOptions.CarrierFightsCarrier)))  //otherwise if this target is a tanker, it doensn't apply 
                {
                    float dist = (s.TargetComponent.AbsolutePosition - AbsolutePosition).Length();
                    // Halving the current target's distance makes switching sticky: a current
                    // target 3000 away scores 1500, so a new enemy must be under 1500 away to take
                    // over.
                    if (s.TargetComponent.Alive && s.TargetComponent == mCurrentTarget)
                    {
                        // we are partial to sticking with the current target
                        dist *= 0.5f;
                    }
                    if (s.TargetComponent.Alive && dist < bestDist)
                    {
                        bestDist = dist;
                        bestTarget = s.TargetComponent;
                    }
                }
            }

            // With no enemy chosen, the last target's position becomes a waypoint unless that
            // target is a mothership. This also excludes the team mothership core assigned while
            // retreating. mCurrentTarget then becomes null.
            if (bestTarget == null && mCurrentTarget != null)
            {
                if (!mCurrentTarget.IsMotherShip) this.GoToWayPoint(mCurrentTarget.AbsolutePosition);
            }
            
            mCurrentTarget = bestTarget;
        }
        #endregion
        #region AddForwardThruster
        /// <summary>
        /// Tell AIGuidance to manage this thruster
        /// </summary>
        /// <param name="thruster"></param>
        internal void AddForwardThruster(Component thruster)
        {
            // Duplicates are not filtered; a component added twice is commanded twice on each
            // call.
            mForwardThrusters.Add(thruster);
        }
        #endregion
        #region AddSteering
        /// <summary>
        /// Tell AIGudiance to manage this steering unit
        /// </summary>
        /// <param name="steerer"></param>
        internal void AddSteering(Component steerer)
        {
            mSteeringComponents.Add(steerer);
        }
        #endregion
        
        #region GetControlledComponents
        /// <summary>
        /// Builds a new list, forward thrusters first and then steering, so callers can change it
        /// without touching the internal lists.
        /// </summary>
        public override List<Component> GetControlledComponents()
        {
            List<Component> controlled = new List<Component>();

            controlled.AddRange(mForwardThrusters);
            controlled.AddRange(mSteeringComponents);

            return controlled;
        }
        #endregion
    }
    #region Feeler
    /// <summary>
    /// Debug record of one feeler ray from Look, collected in mFeelers; Contact is true when the
    /// ray hit a vehicle.
    /// </summary>
    public class Feeler
    {
        public Vector2 Start;
        public Vector2 End;
        public bool Contact;

        public Feeler(Vector2 start, Vector2 end, bool contact)
        {
            Start = start;
            End = end;
            Contact = contact;
        }
    }
    #endregion
}

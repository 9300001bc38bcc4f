/*
 * Runs an automatic point defense turret. On the game host, each Update picks an enemy missile
 * from the owner vehicle's sensor data, leads it with DeadReckoing.CalculateTrajectory, sets the
 * parent BaseTurretMount's target angle, and raises or clears FunctionA on every linked gun. Guns
 * are linked through EditorOkayToLink and kept in mControlledComponents, which Guns exposes and
 * the removal hooks prune. Projectile speed is re-derived from ProjectileType on each active host
 * update. An obstacle ray test is cached and refreshed at most once per second. FunctionA switches
 * the controller on and FunctionB switches it off.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Bririnia.Crude;

namespace Bririnia.Gimbal.Parts
{
    [Serializable()]
    public sealed class PointDefenseController : BaseSoftwareComponent, System.Runtime.Serialization.IDeserializationCallback
    {
        /// <summary>
        /// Static, so one static data block is shared by every PointDefenseController;
        /// ComponentLevelStaticData returns it.
        /// </summary>
        private static ComponentStaticData Data;
        /// <summary>
        /// The linked guns. The list is created in InstantiateMembers and is the same object the
        /// Guns property returns, so edits through Guns change this list.
        /// </summary>
        private List<Component> mControlledComponents;
        private AmmoType mProjectileType;
        /// <summary>
        /// This starting value is replaced by CalculateProjectileSpeed on each active host Update
        /// before it is used for leading.
        /// </summary>
        private float mProjectileSpeed = 45000f;
        /// <summary>
        /// Compared against the current straight-line distance to the target, not the distance to
        /// the lead point.
        /// </summary>
        private float mMaxRange = 1800f;
        /// <summary>
        /// Pi/8, about 22.5 degrees: guns fire only while the turret's angle is within this of the
        /// computed target angle.
        /// </summary>
        private float mAcceptableAngleDeviation = MathHelper.Pi / 8;

        private const float SprayDeviationArc = MathHelper.Pi / 32;

        public PointDefenseController()
            : base()
        {
        }

        #region duplication methods

        protected override Component GetNewInstance()
        {
            return new PointDefenseController();
        }

        /// <summary>
        /// Rebuilds links on a copy. Each gun linked on the original is looked up by ComponentID
        /// under this component's RootParentAttachment, and any ID that does not resolve is left
        /// unlinked.
        /// </summary>
        protected override void FixMyReferences( Component originalComponentFromAnotherTree )
        {
            PointDefenseController original = originalComponentFromAnotherTree as PointDefenseController;
            if ( original != null )
            {
                // mControlledComponents
                foreach ( Component component in original.mControlledComponents )
                {
                    Component found = RootParentAttachment.ResolveIDReference( component.ComponentID );
                    if ( found != null )
                    {
                        AddControlledComponent( found );
                    }
                }
            }
        }

        /// <summary>
        /// Copies the ammo type, projectile speed and angle tolerance onto the copy before the base
        /// copies its own state; gun links are rebuilt separately by FixMyReferences.
        /// </summary>
        public override void DuplicateSpecialCharacteristics( Component newComponent )
        {
            PointDefenseController copy = newComponent as PointDefenseController;
            if ( copy != null )
            {
                copy.mProjectileType = mProjectileType;
                copy.mProjectileSpeed = mProjectileSpeed;
                copy.mAcceptableAngleDeviation = mAcceptableAngleDeviation;
            }
            base.DuplicateSpecialCharacteristics( newComponent );
        }
        #endregion

        protected override void InstantiateMembers()
        {
            base.InstantiateMembers();
            // Marker texture drawn at the lead point when debug mode is on.
            mTargetTexture = Utility.LoadTexture( "targ_marker" );
            mControlledComponents = new List<Component>();
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }

        /// <summary>
        /// Maps the selected ammo type to the muzzle speed the lead calculation assumes. Bombs and
        /// mines use half of this component's current absolute speed, so a vehicle moving at 600
        /// units/s leads with 300. Any type not listed uses 100000, which makes the flight time
        /// close to zero.
        /// </summary>
        private void CalculateProjectileSpeed()
        {
            switch ( mProjectileType )
            {
                case AmmoType.AirBurst:
                    mProjectileSpeed = 3120;
                    break;
                case AmmoType.Bullet38mm:
                    mProjectileSpeed = 2960;
                    break;
                case AmmoType.Bullet41mm:
                    mProjectileSpeed = 3280;
                    break;
                case AmmoType.EnergyCharge:
                    mProjectileSpeed = 100000;
                    break;
                case AmmoType.Flak:
                    mProjectileSpeed = 1984;
                    break;
                case AmmoType.PacketCharge:
                    mProjectileSpeed = 1280;
                    break;
                case AmmoType.Shell120mm:
                    mProjectileSpeed = 3280;
                    break;
                case AmmoType.Shell50mm:
                    mProjectileSpeed = 3440;
                    break;
                case AmmoType.RailShot:
                    mProjectileSpeed = 17600;
                    break;
                case AmmoType.SmallBurst:
                    mProjectileSpeed = 2880;
                    break;
                case AmmoType.LightMissile:
                    mProjectileSpeed = 5000;
                    break;
                case AmmoType.LRMissile:
                    mProjectileSpeed = 5000;
                    break;
                case AmmoType.Torpedo:
                    mProjectileSpeed = 800;
                    break;
                case AmmoType.Bomb:
                    mProjectileSpeed = AbsoluteVelocity.Length() / 2;
                    break;
                case AmmoType.Mine:
                    mProjectileSpeed = AbsoluteVelocity.Length() / 2;
                    break;
                default:
                    mProjectileSpeed = 100000;
                    break;
            }
        }

        /// <summary>
        /// Setting this changes mProjectileSpeed only at the next active host Update, when
        /// CalculateProjectileSpeed runs.
        /// </summary>
        public AmmoType ProjectileType
        {
            get { return mProjectileType; }
            set { mProjectileType = value; }
        }
        public float MaxRange
        {
            get { return mMaxRange; }
            set { mMaxRange = value; }
        }

        /// <summary>
        /// The obstacle ray test in Update runs at most once per this many seconds; between tests
        /// the cached mShotIsClear is reused.
        /// </summary>
        private const float ClearShotRayTestPeriodInSeconds = 1;

        public override bool EditorOkayToMount( Component proposedParent, out string msg )
        {
            // Only a BaseTurretMount is accepted as parent; msg is empty on success and carries
            // the reason otherwise.
            if ( proposedParent is BaseTurretMount )
            {
                msg = ""; return true;
            }
            msg = "Must be mounted to a Turret Base"; return false;
        }

        protected override void LoadStaticData()
        {
            Data = new ComponentStaticData( this );

            ComponentLevelStaticData.DisplayName = "Point Defense CPU";
            ComponentLevelStaticData.Description = "This fire control CPU commandeers a turret/gun combo to provide last ditch point defense. It targets and engages munitions automatically.";
            ComponentLevelStaticData.UnitPrice = 400;
            ComponentLevelStaticData.RequiredRank = PlayerRank.Captain;
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.MaxHitPoints = 2000;

            ComponentLevelStaticData.OriginalPhysics.Mass = 1;
            ComponentLevelStaticData.OriginalPhysics.Moment = 4000;
            ComponentLevelStaticData.RadarCrossSection = 0;
            ComponentLevelStaticData.ForwardAeroFactor = 1;
            ComponentLevelStaticData.SideAeroFactor = 1;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2( 32, 32 );

            base.LoadStaticData();
        }

        public override void Draw( GameTime gameTime, SpriteBatch spriteBatch, int iteration, bool isGlowyDraw )
        {
            base.Draw( gameTime, spriteBatch, iteration, isGlowyDraw );
            // The marker is drawn only in debug mode while the parent is alive. It appears at the
            // last lead point stored by Update, with (128, 128) as the texture origin.
            if ( GimbalGameManager.ClientOptions.DebugMode && mParentAttachment != null && mParentAttachment.Alive )
            {
                spriteBatch.Draw( mTargetTexture, mBestTargetPos, null, new Color( 255, 255, 255, 255 ),
                    0, new Vector2( 128, 128 ), 1, SpriteEffects.None, 0 );
            }
        }

        internal override void VirtualAudit()
        {
            // The audit only pushes warnings; neither an unmounted controller nor one with no guns
            // is blocked.
            if ( !( mParentAttachment is BaseTurretMount ) )
            {
                GimbalGameManager.ScreenManager.PushNotification( 
                    new Notification( "Warning: " + StaticData.DisplayName + " is not mounted to a gimbal." ) );
            }
            if ( mControlledComponents.Count == 0 )
            {
                GimbalGameManager.ScreenManager.PushNotification( 
                    new Notification( "Warning: " + StaticData.DisplayName + " is not controlling any guns." ) );
            }
        }

        public override void Update( GameTime gameTime )
        {
            // FunctionA switches the controller on. FunctionB is checked afterwards and switches
            // it off, clearing both inputs on itself and every linked gun, so if both are set in
            // one frame the result is off.
            if ( FunctionA )
            {
                Active = true;
            }
            if ( FunctionB )
            {
                Active = false;
                FunctionA = false;
                FunctionB = false;
                foreach ( Component controlledComponent in mControlledComponents )
                {
                    controlledComponent.FunctionA = false;
                    controlledComponent.FunctionB = false;
                }
            }

            // While inactive or on an insertion vehicle, inputs are cleared and only the base
            // update runs.
            if ( !Active || OwnerVehicle.IsOnInsertionVehicle )
            {
                FunctionA = false;
                FunctionB = false;

                base.Update( gameTime );
                return;
            }

            // Clients stop here without calling base.Update; only the host chooses targets and
            // drives the guns.
            if ( !this.World.IsGameHost )
            {
                return;
            }

            CalculateProjectileSpeed();

            Component closestTarget = null;
            {
                #region select target
                // search for the vehicle with the closest time to collision
                const float ClosestApproachSeconds = 4f;
                // The first pass keeps the missile with the smallest time to impact under 4
                // seconds. Example: a missile 2000 units away closing at 1000 units/s gives 2
                // seconds and qualifies; one closing at 400 gives 5 seconds and does not.
                float fastestTime = float.MaxValue;

                List<SensorReturn> possibleTargets = new List<SensorReturn>( OwnerVehicle.SensorData.KnownEnemyMissiles );

                foreach ( SensorReturn possibility in possibleTargets )
                {
                    var L = possibility.TargetComponent.AbsolutePosition - this.AbsolutePosition;
                    float dist = L.Length();

                    // A negative closing speed gives a negative time, which is replaced by
                    // float.MaxValue so a receding missile never wins this pass. A closing speed
                    // of zero divides to infinity and fails the 4 second check.
                    float time = dist / Bririnia.Gimbal.Physics.ClosingSpeed( possibility.TargetComponent.Physics, this.RootParentAttachment.Physics );
                    if ( time < 0 )
                    {
                        time = float.MaxValue;
                    }

                    bool closerThanClosest = ( time < ClosestApproachSeconds );
                    if ( closerThanClosest && time < fastestTime )
                    {
                        closestTarget = possibility.TargetComponent;
                        fastestTime = time;
                    }
                }
                // If nothing will arrive within 4 seconds, fall back to the nearest missile by
                // distance; with no known missiles closestTarget stays null.
                if ( closestTarget == null )
                {
                    // look for the closest vehicle to the point defense cpu
                    float closestDistance = float.MaxValue;

                    foreach ( SensorReturn possibility in possibleTargets )
                    {
                        float distance = ( possibility.TargetComponent.AbsolutePosition - this.AbsolutePosition ).Length();
                        if ( distance < closestDistance )
                        {
                            closestTarget = possibility.TargetComponent;
                            closestDistance = distance;
                        }
                    }
                }
                #endregion

                // With no target, or a target on this owner's team, every linked gun stops firing
                // and the rest of the update is skipped.
                if ( closestTarget == null || closestTarget.OwnerPlayer.Team == this.OwnerPlayer.Team )
                {
                    foreach ( Component component in mControlledComponents )
                    {
                        component.FunctionA = false;
                    }
                    base.Update( gameTime );
                    return;
                }

                BaseTurretMount turret = mParentAttachment as BaseTurretMount;
                if ( turret != null )
                {
                    turret.AutoReturn = true;
                }

                #region find the angle we must turn to
                // Computes the lead point from the turret's position and velocity, sampling 4
                // seconds in 40 steps of 0.1 s with no range limit.
                mBestTargetPos = DeadReckoing.CalculateTrajectory(
                    mParentAttachment.AbsolutePosition, mParentAttachment.AbsoluteVelocity,
                    closestTarget.Physics.Position, closestTarget.Physics.Velocity,
                    mProjectileSpeed, float.MaxValue, 4, 40 );

                // Points from the lead point back to the turret, and directLineVector likewise
                // from the target's current position; only the latter's length is used, for the
                // range check.
                Vector2 vectorTo = mParentAttachment.AbsolutePosition - mBestTargetPos;
                Vector2 directLineVector = mParentAttachment.AbsolutePosition - closestTarget.AbsolutePosition;

                Vector2 unitNormalTargetVector = vectorTo;
                unitNormalTargetVector = Utility.SafeNormalize( unitNormalTargetVector );

                Vector2 unitTurretVector = Vector2.Transform( mParentAttachment.Physics.Forward, 
                    Matrix.CreateRotationZ( mParentAttachment.AbsoluteAngle ) );
                unitTurretVector = Utility.SafeNormalize( unitTurretVector );

                float parentAngle = 0;
                if ( mParentAttachment.ParentAttachment != null )
                {
                    parentAngle = mParentAttachment.ParentAttachment.AbsoluteAngle;
                }
                // Rotating by the negative of the grandparent's absolute angle expresses the aim
                // direction relative to whatever the turret is mounted on; with no grandparent the
                // world frame is used.
                Vector2 unitTargetVecFromParents = Vector2.Transform( unitNormalTargetVector, Matrix.CreateRotationZ( -parentAngle ) );

                // The target angle is measured from Vector2.UnitY in that frame.
                float finalTurretMountTargetAngle = Utility.FindAngleBetweenTwoVectors( Vector2.UnitY,
                    unitTargetVecFromParents );
                if ( turret != null )
                {
                    // mDeltaAngle is copied from the turret, for the DeltaAngle property, before
                    // the new target angle is set.
                    mDeltaAngle = turret.DeltaAngle;
                    turret.TargetAngle = finalTurretMountTargetAngle;
                }

                // Takes the shortest difference between the target angle and the turret's current
                // Physics.Angle, made absolute, so wrap-around near a full turn does not give a
                // large error.
                float diff = Math.Abs( Utility.SubtractAnglesShortest( finalTurretMountTargetAngle,
                    mParentAttachment.Physics.Angle ) );

                #endregion

                // Refreshes the cached obstacle result once per ClearShotRayTestPeriodInSeconds.
                // The test runs from this component's position to the lead point, and the shot
                // counts as clear when no obstacle is reported.
                if ( gameTime.TotalGameTime > mLastShotClearTest + Utility.GetTimeSpanInSeconds( ClearShotRayTestPeriodInSeconds ) )
                {
                    mLastShotClearTest = gameTime.TotalGameTime;
                    mShotIsClear = !this.World.RayTestForObstacles( AbsolutePosition, mBestTargetPos, this.OwnerVehicle, closestTarget.OwnerVehicle );
                }

                // All four must hold to fire: target within mMaxRange, last ray test clear, owner
                // not docked, and turret aligned within mAcceptableAngleDeviation.
                if ( directLineVector.Length() < mMaxRange && mShotIsClear && !OwnerVehicle.IsDocked
                    && diff < mAcceptableAngleDeviation )
                {
                    foreach ( Component component in mControlledComponents )
                    {
                        component.FunctionA = true;
                        var gun = component as BaseGun;
                        if ( gun != null )
                        {
                            // While firing, guns aim at the lead point instead of their own sight.
                            gun.OverrideSight = true;
                            gun.OverrideSightWorldPos = mBestTargetPos;
                        }
                    }
                }
                else
                {
                    foreach ( Component component in mControlledComponents )
                    {
                        component.FunctionA = false;
                    }
                }

                base.Update( gameTime );
            }
        }

        #region target drawing info

        public float DeltaAngle
        {
            get { return mDeltaAngle; }
        }
        public List<Component> Guns
        {
            get { return mControlledComponents; }
        }
        #endregion

        #region control flow methods

        /// <summary>
        /// Adds without a duplicate check; EditorOkayToLink refuses guns that are already linked.
        /// </summary>
        internal void AddControlledComponent( Component comp )
        {
            mControlledComponents.Add( comp );
        }

        /// <summary>
        /// Returns a new list with the parent turret first, followed by each linked gun.
        /// </summary>
        public override List<Component> GetControlledComponents()
        {
            List<Component> components = new List<Component>();
            components.Add( mParentAttachment );
            components.AddRange( Guns );
            return components;
        }
        #endregion

        /// <summary>
        /// These fields are runtime-only and excluded from serialization; Update and
        /// InstantiateMembers refill them.
        /// </summary>
        [NonSerialized]
        private Texture2D mTargetTexture;
        [NonSerialized]
        private float mDeltaAngle;
        [NonSerialized]
        private Vector2 mBestTargetPos;
        [NonSerialized]
        private bool mShotIsClear = true;
        [NonSerialized]
        private TimeSpan mLastShotClearTest;

        public override bool EditorOkayToLink( Component proposedLink )
        {
            // Only a BaseGun that is not already linked can be linked.
            return ( proposedLink is BaseGun ) && ( !Guns.Contains( proposedLink ) );
        }

        protected override void VirtualNotifyRemoval( Component removedComponent )
        {
            // Drops a removed component from the links; List.Remove does nothing if it is not
            // present.
            Guns.Remove( removedComponent );
        }

        protected override void VirtualRemoveAllLinks()
        {
            Guns.Clear();
        }
    }
}

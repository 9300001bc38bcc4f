using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class GimbalTargetController : BaseSoftwareComponent, System.Runtime.Serialization.IDeserializationCallback
    {
        /// <summary>
        /// Spray offsets are drawn within ±pi/32 radians, about ±5.6 degrees.
        /// </summary>
        private const float SprayDeviationArc = (float)Math.PI / 32;
        /// <summary>
        /// The obstacle ray test runs at most once per second, because it is costly; between tests
        /// the last result stands.
        /// </summary>
        private const float ClearShotRayTestPeriodInSeconds = 1.0f;

        private static ComponentStaticData Data;

        private List<Component> mControlledComponents;

        private AmmoType mProjectileType;
        private float mProjectileSpeed = 45000;
        private float mMaxRange = float.MaxValue;
        private float mAcceptableAngleDeviation;
        private bool mCompensateOwnVelocity = true;
        private bool mLeadAcceleration;

        [NonSerialized]
        private Texture2D mTargetTexture;
        [NonSerialized]
        private float mDeltaAngle;
        [NonSerialized]
        private Vector2 mBestTargetPos;

        [NonSerialized]
        private float mAngerDepletionProgress = 1;
        [NonSerialized]
        private float mRechargeRate = 1f / 2f;
        [NonSerialized]
        private float mDepleteRate = 1f / 1.1f;
        [NonSerialized]
        private bool mCoolingOff;

        [System.Runtime.Serialization.OptionalField]
        private bool mDeviate = false;
        [NonSerialized]
        private bool mShotIsClear = true;
        [NonSerialized]
        private TimeSpan mLastShotClearTest;

        [NonSerialized]
        private float mSprayDeviationA = 0;
        [NonSerialized]
        private float mSprayDeviationB = 0;

        [NonSerialized]
        private Vector2 mMouseWorldPos;

        public GimbalTargetController()
            : base()
        {
        }

        public GimbalTargetController(AmmoType projectileType, float acceptableAngleDeviation, bool compensateOwnVelocity, bool leadAcceleration, bool deviate)
            : base()
        {
            mProjectileType = projectileType;
            // Kept inside 0.1..pi-0.1, so the firing cone is never zero and never a full
            // half-turn.
            mAcceptableAngleDeviation = MathHelper.Clamp(acceptableAngleDeviation, 0.1f, (float)Math.PI - 0.1f);
            mCompensateOwnVelocity = compensateOwnVelocity;
            mLeadAcceleration = leadAcceleration;

            mDeviate = deviate;
        }

        protected override Component GetNewInstance()
        {
            return new GimbalTargetController();
        }

        /// <summary>
        /// Controlled components are found again by ComponentID in this tree; any that can't be
        /// resolved are dropped without notice.
        /// </summary>
        protected override void FixMyReferences(Component originalComponentFromAnotherTree)
        {
            GimbalTargetController gtc = originalComponentFromAnotherTree as GimbalTargetController;
            if (gtc != null)
            {
                if (gtc != null)
                {
                    Component referenceComponent;
                    foreach (Component comp in gtc.mControlledComponents)
                    {
                        referenceComponent = RootParentAttachment.ResolveIDReference(comp.ComponentID);
                        if (referenceComponent != null)
                            AddControlledComponent(referenceComponent);
                    }
                }
            }
        }

        public override void DuplicateSpecialCharacteristics(Component newComponent)
        {
            GimbalTargetController gtc = newComponent as GimbalTargetController;
            if (gtc != null)
            {
                gtc.mProjectileType = mProjectileType;
                gtc.mProjectileSpeed = mProjectileSpeed;
                // Ammo type, speed, tolerance and the aiming flags are copied here; the controlled
                // list is rebuilt by FixMyReferences.
                gtc.mAcceptableAngleDeviation = mAcceptableAngleDeviation;
                gtc.mCompensateOwnVelocity = mCompensateOwnVelocity;
                gtc.mLeadAcceleration = mLeadAcceleration;
                gtc.mDeviate = mDeviate;
            }
            base.DuplicateSpecialCharacteristics(newComponent);
        }

        protected override void InstantiateMembers()
        {
            base.InstantiateMembers();
            mTargetTexture = Utility.LoadTexture("targ_marker");
            mControlledComponents = new List<Component>();
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return GimbalTargetController.Data; }
        }

        private void CalculateProjectileSpeed()
        {
            switch (mProjectileType)
            {
                case AmmoType.AirBurst:
                    mProjectileSpeed = 3120f;
                    break;
                case AmmoType.Bullet38mm:
                    mProjectileSpeed = 2960f;
                    break;
                case AmmoType.Bullet41mm:
                    mProjectileSpeed = 3280f;
                    break;
                case AmmoType.EnergyCharge:
                    mProjectileSpeed = 100000;
                    break;
                case AmmoType.Flak:
                    mProjectileSpeed = 1984f;
                    break;
                case AmmoType.PacketCharge:
                    mProjectileSpeed = 1280f;
                    break;
                case AmmoType.Shell120mm:
                    mProjectileSpeed = 3280f;
                    break;
                case AmmoType.Shell50mm:
                    mProjectileSpeed = 3440f;
                    break;
                case AmmoType.RailShot:
                    mProjectileSpeed = 17600f;
                    break;
                case AmmoType.SmallBurst:
                    mProjectileSpeed = 2880f;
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
                    // Bombs and mines take half the launcher's current speed and turn off
                    // own-velocity compensation; this flag stays off for the rest of the
                    // controller's life.
                    mProjectileSpeed = AbsoluteVelocity.Length() / 2f;
                    mCompensateOwnVelocity = false;
                    break;
                case AmmoType.Mine:
                    mProjectileSpeed = AbsoluteVelocity.Length() / 2f;
                    mCompensateOwnVelocity = false;
                    break;
                default:
                    mProjectileSpeed = 100000;
                    break;
            }
        }

        private void CalculateProjectileRange()
        {
            switch (mProjectileType)
            {
                case AmmoType.AirBurst:
                    mMaxRange = 5850f;
                    break;
                case AmmoType.Bullet38mm:
                    mMaxRange = 6.666666f * 999;
                    break;
                case AmmoType.Bullet41mm:
                    mMaxRange = 7.383333f * 999;
                    break;
                case AmmoType.EnergyCharge:
                    mMaxRange = 6.6f * 999;
                    break;
                case AmmoType.Flak:
                    mMaxRange = 1500f;
                    break;
                case AmmoType.PacketCharge:
                    mMaxRange = 3.840001f * 999;
                    break;
                case AmmoType.Shell120mm:
                    mMaxRange = 12000f;
                    break;
                case AmmoType.Shell50mm:
                    mMaxRange = 11.400f * 999;
                    break;
                case AmmoType.RailShot:
                    mMaxRange = 5.400f * 999;
                    break;
                case AmmoType.SmallBurst:
                    mMaxRange = 5.400f * 999;
                    break;
                case AmmoType.LightMissile:
                    mMaxRange = 14000f;
                    break;
                case AmmoType.LRMissile:
                    mMaxRange = 22000f;
                    break;
                case AmmoType.Torpedo:
                    mMaxRange = 22000f;
                    break;
                case AmmoType.Bomb:
                    mMaxRange = 3500f;
                    break;
                case AmmoType.Mine:
                    mMaxRange = 2000f;
                    break;
                default:
                    mMaxRange = float.MaxValue;
                    break;
            }
        }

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

        public float DeltaAngle
        {
            get { return mDeltaAngle; }
        }

        internal override void ReportLockableCounts(out AmmoType ammoType, out int count)
        {
            ammoType = mProjectileType;
            if (OwnerVehicle.CurrentBestTarget != null)
                count = 1;
            else
                count = 0;
        }

        public override bool EditorOkayToMount(Component proposedParent, out string msg)
        {
            if (proposedParent is BaseTurretMount)
            {
                msg = "";
                return true;
            }
            msg = "Must be mounted to a Turret Base";
            return false;
        }

        protected override void LoadStaticData()
        {
            GimbalTargetController.Data = new ComponentStaticData(this);
            ComponentLevelStaticData.DisplayName = "Ballistic CPU";
            ComponentLevelStaticData.Description = "This fire control CPU can aim a turret at any locked target, automatically calculating lead and trajectory.\n\nMount this directly to the turret you wish to control. Specify the projectile type to ensure correct target lead.";
            ComponentLevelStaticData.UnitPrice = 1100;
            ComponentLevelStaticData.RequiredRank = PlayerRank.Admiral;
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.MaxHitPoints = 2000f;
            ComponentLevelStaticData.OriginalPhysics.Mass = 1f;
            ComponentLevelStaticData.OriginalPhysics.Moment = 4000f;
            ComponentLevelStaticData.RadarCrossSection = 0f;
            ComponentLevelStaticData.ForwardAeroFactor = 1f;
            ComponentLevelStaticData.SideAeroFactor = 1f;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(32f, 32f);

            base.LoadStaticData();
        }

        public override void ApplyInputs(KeyboardState inKeys, BririniaPadState inButtons, Vector2 mouseWorldPosition, MouseState inMouse)
        {
            mMouseWorldPos = mouseWorldPosition;
            base.ApplyInputs(inKeys, inButtons, mouseWorldPosition, inMouse);
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, int iteration, bool isGlowyDraw)
        {
            base.Draw(gameTime, spriteBatch, iteration, isGlowyDraw);
            if (GimbalGameManager.ClientOptions.DebugMode == true && mParentAttachment != null && mParentAttachment.Alive == true)
                spriteBatch.Draw(mTargetTexture, mBestTargetPos, null, new Color((byte)255, (byte)255, (byte)255, (byte)255),
                                0, new Vector2(128, 128), 1, SpriteEffects.None, 0);
        }

        internal override void VirtualAudit()
        {
            if (mParentAttachment is BaseTurretMount == false) GimbalGameManager.ScreenManager.PushNotification(new Notification("Warning: " + StaticData.DisplayName + " is not mounted to a gimbal."));
        }

        public override void Update(GameTime gameTime)
        {

            bool firing = false;
            if (FunctionA == true) Active = true;
            if (FunctionB == true)
            {
                Active = false;
                FunctionA = false;
                FunctionB = false;
                foreach (Component comp in mControlledComponents)
                {
                    comp.FunctionA = false;
                    comp.FunctionB = false;
                }
            }

            // An inactive controller, or one on an insertion vehicle, clears its inputs but leaves
            // the guns' FunctionA as they were.
            if (Active == false || OwnerVehicle.IsOnInsertionVehicle == true)
            {
                FunctionA = false;
                FunctionB = false;
                base.Update(gameTime);
                return;
            }

            // Only allow the host to proc this computer
            if (World.IsGameHost == false) return;

            CalculateProjectileSpeed();
            CalculateProjectileRange();

            // With nothing to fire, range stops mattering, so the turret still tracks targets at
            // any distance.
            if (mControlledComponents.Count == 0) mMaxRange = float.MaxValue;

            Component targ = OwnerVehicle.CurrentBestTarget;
            // No target, or a target on our own team: hold fire and follow the mouse.
            if (targ == null || targ.OwnerPlayer.Team == OwnerPlayer.Team)
            {
                foreach (Component comp in mControlledComponents) comp.FunctionA = false;
                CalculateMouseAim(gameTime);
                base.Update(gameTime);
                return;
            }

            BaseTurretMount bt = mParentAttachment as BaseTurretMount;
            if (bt != null) bt.AutoReturn = true;

            Vector2 muzzleVelocity = mCompensateOwnVelocity ? mParentAttachment.AbsoluteVelocity : Vector2.Zero;
            // The 4 and 40 are passed to the trajectory solver as given; the result is the lead
            // point to aim at.
            mBestTargetPos = DeadReckoing.CalculateTrajectory(
                mParentAttachment.AbsolutePosition,
                muzzleVelocity,
                targ.Physics.Position,
                targ.Physics.Velocity,
                mProjectileSpeed,
                mMaxRange,
                4,
                40);

            // This vector points from the aim point back to the mount; FindAngleBetweenTwoVectors
            // against UnitY turns it into the turret angle.
            Vector2 dist = mParentAttachment.AbsolutePosition - mBestTargetPos;
            Vector2 aimTo = dist;

            // Only engage targets within range
            if (dist.Length() < mMaxRange)
            {

                aimTo = Utility.SafeNormalize(aimTo);

                Vector2 towards = Vector2.Transform(mParentAttachment.Physics.Forward, Matrix.CreateRotationZ(mParentAttachment.AbsoluteAngle));
                towards = Utility.SafeNormalize(towards);

                float preRotAngle = 0;
                if (mParentAttachment.ParentAttachment != null) preRotAngle = mParentAttachment.ParentAttachment.AbsoluteAngle;
                // Rotated into the parent's frame, because the turret angle is relative to what it
                // is mounted on.
                Vector2 rotTowardsPoint = Vector2.Transform(aimTo, Matrix.CreateRotationZ(-(preRotAngle)));

                float angle = Utility.FindAngleBetweenTwoVectors(Vector2.UnitY, rotTowardsPoint);
                if (mDeviate == true)
                {
                    // Spray moves from offset A toward offset B as anger drains; while cooling off
                    // the offset rests at A.
                    float fractionCool = 1 - mAngerDepletionProgress;
                    if (mCoolingOff == true) fractionCool = 0;
                    angle += MathHelper.Lerp(mSprayDeviationA, mSprayDeviationB, fractionCool);
                }


                if (bt != null)
                {
                    mDeltaAngle = bt.DeltaAngle;
                    bt.TargetAngle = angle;
                }

                float facing = Math.Abs(Utility.SubtractAnglesShortest(angle, mParentAttachment.Physics.Angle));
                if (mDeviate == true && gameTime.TotalGameTime > mLastShotClearTest + Utility.GetTimeSpanInSeconds(ClearShotRayTestPeriodInSeconds))
                {
                    mLastShotClearTest = gameTime.TotalGameTime;
                    mShotIsClear = !World.RayTestForObstacles(AbsolutePosition, mBestTargetPos, OwnerVehicle, targ.OwnerVehicle);
                }

                // Fire only when not cooling off, the last ray test was clear, not docked, and the
                // turret is within the tolerance of the aim angle.
                if (mCoolingOff == false && mShotIsClear == true && OwnerVehicle.IsDocked == false && facing < mAcceptableAngleDeviation)
                {
                    foreach (Component comp in mControlledComponents)
                    {
                        firing = true;
                        comp.FunctionA = true;
                        BaseGun gun = comp as BaseGun;
                        if (gun != null)
                        {
                            // Guns are told to sight on the lead point rather than their own line.
                            gun.OverrideSight = true;
                            gun.OverrideSightWorldPos = mBestTargetPos;
                        }
                    }
                }
                else
                {
                    foreach (Component comp in mControlledComponents)
                        comp.FunctionA = false;
                }
            }
            else // Engagement range test
            {
                foreach (Component comp in mControlledComponents)
                    comp.FunctionA = false;
            }

            // Anger-recharging
            if (firing == true)
            {
                // Anger drains at 1/1.1 per second while firing, so a full bar lasts about 1.1 s
                // of fire, then refills at 1/2 per second (2 s). New spray offsets are picked each
                // time it empties.
                mAngerDepletionProgress -= mDepleteRate * (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (mAngerDepletionProgress <= 0)
                {
                    mAngerDepletionProgress = 0;
                    mCoolingOff = true;
                    if (mDeviate == true)
                    {
                        mSprayDeviationA = Utility.Random.Next_f(-SprayDeviationArc, SprayDeviationArc);
                        mSprayDeviationB = Utility.Random.Next_f(-SprayDeviationArc, SprayDeviationArc);
                    }
                }
            }
            else
            {
                mAngerDepletionProgress += mRechargeRate * (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (mAngerDepletionProgress >= 1)
                {
                    mAngerDepletionProgress = 1;
                    mCoolingOff = false;
                }
            }

            base.Update(gameTime);
        }

        private void CalculateMouseAim(GameTime gameTime)
        {
            if (mParentAttachment is BaseTurretMount)
            {
                BaseTurretMount bt = (BaseTurretMount)mParentAttachment;
                bt.AutoReturn = true;
                // The mouse point is moved by the parent's velocity each frame so the aim keeps
                // pace with the vehicle while it moves.
                mMouseWorldPos += ParentAttachment.AbsoluteVelocity * (float)gameTime.ElapsedGameTime.TotalSeconds;
                Vector2 dist = bt.AbsolutePosition - mMouseWorldPos;

                // A zero distance is skipped, so the last target angle is kept.
                if (dist.LengthSquared() > 0)
                {
                    dist = Utility.SafeNormalize(dist);

                    Vector2 towards = Vector2.Transform(bt.Physics.Forward, Matrix.CreateRotationZ(bt.AbsoluteAngle));
                    towards = Utility.SafeNormalize(towards);

                    float preRotAngle = 0;
                    if (bt.ParentAttachment != null) preRotAngle = bt.ParentAttachment.AbsoluteAngle;
                    Vector2 rotTowardsPoint = Vector2.Transform(dist, Matrix.CreateRotationZ(-(preRotAngle)));
                    float angle = Utility.FindAngleBetweenTwoVectors(Vector2.UnitY, rotTowardsPoint);

                    mDeltaAngle = bt.DeltaAngle;
                    bt.TargetAngle = angle;
                }
            }
        }

        internal void AddControlledComponent(Component comp)
        {
            mControlledComponents.Add(comp);
        }

        public override List<Component> GetControlledComponents()
        {
            // Reports the mount, not the guns, as what this controller drives.
            return new List<Component> { mParentAttachment };
        }
    }
}

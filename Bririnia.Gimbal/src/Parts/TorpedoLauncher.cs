/*
 * Implements a launcher that builds three Torpedo components as attached children and keeps them
 * in a rail list. Each fire call launches at most one torpedo, taken from the end of that list.
 * ApplyInputs records the mouse world position, which FireA uses as a guided target, while FireB
 * launches with no target. Only the game host launches, and it broadcasts a MissileLaunchMessage
 * for each launch; on other machines the rail list is pruned of torpedoes whose owner vehicle has
 * changed. A reload discards the children and builds a fresh set.
 */
using System.Collections.Generic;
using Bririnia.Crude;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal.Parts
{
    /// <summary>
    /// * A torpedo launcher component carrying three torpedoes.
    /// * May be mounted on vehicles; torpedoes are launched either
    /// * guided towards a target spot or unguided.
    /// </summary>
    [System.Serializable()]
    public sealed class TorpedoLauncher : BaseGun, System.Runtime.Serialization.IDeserializationCallback
    {
        /// <summary>
        /// ROF goes both to FireControl and to the editor display; NumRails sets the build loop
        /// count and the capacity reported by ReportMissileCounts.
        /// </summary>
        private const float ROF = 0.25f;
        private const int NumRails = 3;

        private static ComponentStaticData Data;

        [System.NonSerialized]
        private object mMissileCreationLock = new object();
        /// <summary>
        /// Refreshed on every ApplyInputs call; FireA aims at it when OverrideSight is off.
        /// </summary>
        [System.NonSerialized]
        private Vector2 mLastMousePos;

        /// <summary>
        /// Torpedoes still on the launcher, in build order. Firing takes from the end, so the last
        /// one built is launched first. It is not serialized and is created in InstantiateMembers.
        /// </summary>
        [System.NonSerialized]
        private List<Torpedo> mRails;

        public TorpedoLauncher()
        { }

        public TorpedoLauncher(Vector2 inPos) 
            : base(inPos)
        { }

        public TorpedoLauncher(Vector2 inPos, float inAng)
            : base(inPos, inAng)
        { }

        protected override Component GetNewInstance()
        {
            return new TorpedoLauncher();
        }

        protected override void InstantiateMembers()
        {
            base.InstantiateMembers();

            mFireControl = new FireControl(ROF, 0.5f);

            mMuzzlePoint = new Vector2(3f, -16f);
            mRails = new List<Torpedo>();
        }

        public override void ReloadAndRefuelRecursive(Component prototype)
        {
            // Children are discarded and the rails emptied before the rebuild, so the reload does
            // not add a new set on top of torpedoes that were left over.
            DiscardChildren();
            mRails.Clear();

            VirtualBuildComponents();
            
            base.ReloadAndRefuelRecursive(prototype);
        }

        public override void VirtualBuildComponents()
        {
            base.VirtualBuildComponents();

            int realNumRails = 3;
            int numPerRow = 2;
            

            mRails.Clear();

            float missileDistance = 8f;
            float vertStagger = 4f;

            // Layout with 3 rails and 2 per row: leftMost is -(2*8/2) = -8. Row 0 adds 4, placing
            // torpedoes at x -4 and 4 with y 0. Row 1 adds 8, placing the third at x 0 with y 4,
            // between and behind the first two.
            float leftMost = 0;
            if (realNumRails > numPerRow)
                leftMost = -(numPerRow * missileDistance / 2f);
            else
                leftMost = -(realNumRails * missileDistance / 2f);


            // And now accurately center them :-)
            int numRow = 0;
            int numSinceRow = 0;
            for (int i = 0; i < NumRails; ++i)
            {
                // Smaller, sticking out one
                float scratch = 0f;
                // Even rows are shifted by half a spacing and odd rows by a full spacing, so each
                // odd row sits in the gaps of the row before it.
                if (numRow % 2 == 0)
                    scratch = missileDistance / 2f;
                else
                    scratch += missileDistance;

                Torpedo t = new Torpedo();
                t.Physics.Position = new Vector2(leftMost + (numSinceRow * missileDistance) + scratch, (numRow % 2) * vertStagger);
                // Each torpedo is attached as a child, given this launcher's owner vehicle and
                // introduced to the world before going on the rails; FireA and FireB later require
                // it still to be in ChildAttachments.
                this.AddAttachmentToThis(t);

                t.OwnerVehicle = OwnerVehicle;

                t.IntroduceToWorld(World);

                mRails.Add(t);

                ++numSinceRow;

                // Even rows hold numPerRow torpedoes and odd rows one fewer; after that the column
                // count resets and the next row starts.
                if (( numRow % 2 == 0 && numSinceRow >= numPerRow) ||
                    (numRow % 2 == 1 && numSinceRow >= numPerRow - 1))
                {
                    numSinceRow = 0;
                    ++numRow;
                }
            }
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return TorpedoLauncher.Data; }
        }

        protected override void LoadStaticData()
        {
            Data = new ComponentStaticData(this);

            ComponentLevelStaticData.DisplayName = "FT8 Torpedo Launcher";
            ComponentLevelStaticData.ShortDisplayName = "Torpedo";
            ComponentLevelStaticData.Description =
                "The FT8 is a heavy, long range, GPS guided artillery weapon. Upon launch, the FT80 Torpedo will begin" +
                " steering and closing on the chosen target. The Torpedo will detonate on contact or when it reaches the target. " +
                "The FT80 is immune to Flare countermeasures.";
            ComponentLevelStaticData.DescFunctionA = "GPS Launch";
            ComponentLevelStaticData.DescFunctionB = "Dumb Launch";
            ComponentLevelStaticData.UnitPrice = 400;
            ComponentLevelStaticData.RequiredRank = PlayerRank.Captain;

            ComponentLevelStaticData.EditorROF = ROF;
            ComponentLevelStaticData.EditorDamage = 220;

            ComponentLevelStaticData.OriginalPhysics = new Physics();

            ComponentLevelStaticData.AmmoType = AmmoType.Torpedo;
            ComponentLevelStaticData.MaxAmmo = 3;
            ComponentLevelStaticData.MaxHitPoints = 12f;

            ComponentLevelStaticData.OriginalPhysics.Mass = 6f;
            ComponentLevelStaticData.OriginalPhysics.Moment = 24000f;
            ComponentLevelStaticData.RadarCrossSection = 0.1f;

            ComponentLevelStaticData.ForwardAeroFactor = 14f;
            ComponentLevelStaticData.SideAeroFactor = 14f;

            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(32f, 28f);

            LoadBaseTexture("torpedo_launcher");

            base.LoadStaticData();
        }

        public override void ApplyInputs(KeyboardState inKeys, BririniaPadState inButtons, 
            Vector2 mouseWorldPosition, MouseState inMouse)
        {
            mLastMousePos = mouseWorldPosition;

            base.ApplyInputs(inKeys, inButtons, mouseWorldPosition, inMouse);
        }

        public override bool EditorOkayToMount(Component proposedParent, out string msg)
        {
            // Missile weapons are counted across the whole vehicle through the root attachment.
            // Mounting is allowed while there are fewer than six, so a sixth can still be added at
            // five, and at six the message states the limit.
            if (proposedParent.RootParentAttachment.CountMissileWeapons() < 6)
            {
                msg = "";
                return true;
            }
            else
            {
                msg = "Limit " + 6 + " Missile Weapons";
                return false;
            }
        }

        public override bool CanLockTarget
        {
            // Locking is offered while any torpedo is left on the rails, whether or not it is
            // still alive.
            get { return mRails.Count > 0; }
        }

        public override bool BlockRadarCrossSection
        {
            get { return true; }
        }

        public override bool BlockComponentListing
        {
            get { return true; }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Clients never launch, so on a client the rails are only pruned: any torpedo whose
            // owner vehicle differs from this launcher's is removed from the list.
            if (World.IsGameHost == false)
            {
                mRails.RemoveAll(item => item.OwnerVehicle != OwnerVehicle);
            }
        }
        public override void FireA(GameTime gameTime)
        {
            if (World.IsGameHost == false)
                return;

            base.FireB(gameTime);

            bool firstPass = true;

            // Pops from the end until one torpedo is launched. Entries that are dead or no longer
            // attached are dropped along the way, so one call can remove several rail entries but
            // launches at most one.
            while (firstPass && mRails.Count > 0)
            {
                Torpedo t = mRails[mRails.Count - 1];
                mRails.RemoveAt(mRails.Count - 1);

                if (t.Alive && ChildAttachments.Contains(t))
                {
                    t.Launch(0f);

                    GimbalGameManager.SoundManager.Play3D("missile_drop", 
                        World.Camera.Sound3DListener,
                        SoundEmitter);

                    // With OverrideSight set, the fixed world position is used instead of the last
                    // mouse position.
                    if (OverrideSight)
                        t.Target = new SightSpot(OverrideSightWorldPos);
                    else
                        t.Target = new SightSpot(mLastMousePos);

                    // Also do networking communication.
                    World.GimbalGameInstance.Broadcast(
                        new MissileLaunchMessage(
                        new MissileLaunchData(t.OwnerVehicle.VehicleWorldID, t.ComponentID, t.Target.AbsolutePosition)));

                    // After detaching, the torpedo loses 97 percent of the spin it inherited and
                    // gains 160 units of velocity along the launcher's forward direction.
                    t.Detach();
                    t.Physics.AngularVelocity -= t.AbsoluteAngularVelocity * 0.97f;
                    t.Physics.Velocity += Physics.Forward * 160f;
                    firstPass = false;
                }
            }
        }

        public override void FireB(GameTime gameTime)
        {
            if (World.IsGameHost == false)
                return;

            base.FireA(gameTime);

            bool firstPass = true;
            
            while(firstPass && mRails.Count > 0)
            {
                Torpedo t = mRails[mRails.Count - 1];
                mRails.RemoveAt(mRails.Count - 1);

                if (t.Alive && ChildAttachments.Contains(t))
                {
                    GimbalGameManager.SoundManager.Play3D("missile_drop", 
                        World.Camera.Sound3DListener,
                        SoundEmitter);
                    
                    t.Launch(0f);

                    // A null target makes this an unguided launch, and the broadcast sends false
                    // in place of a target position.
                    t.Target = null;

                    // Also do networking communication.
                    World.GimbalGameInstance.Broadcast(
                        new MissileLaunchMessage(
                        new MissileLaunchData(t.OwnerVehicle.VehicleWorldID, t.ComponentID, false)));

                    t.Detach();
                    // Same push as in FireA, but only 85 percent of the inherited spin is removed.
                    t.Physics.AngularVelocity -= t.AbsoluteAngularVelocity * 0.85f;
                    t.Physics.Velocity += Physics.Forward * 160f;
                    firstPass = false;
                }
            }
        }

        // Reports the number of active torpedos for this launcher
        internal override void ReportMissileCounts(out AmmoType ammoType, out int count, out int capacity)
        {
            // Capacity is always NumRails, while count includes only the rail torpedoes still
            // alive, so both launched torpedoes and dead ones lower it.
            count = 0;
            capacity = NumRails;

            ammoType = AmmoType.Torpedo;

            foreach (Torpedo msl in mRails)
            {
                if (msl.Alive)
                {
                    ++count;
                }
            }

        }
    }
}

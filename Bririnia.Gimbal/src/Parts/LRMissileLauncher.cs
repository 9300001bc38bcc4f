/*
 * Provides a missile launcher part that carries four LRMissile components attached as children in
 * staggered tiers. mRails lists the missiles still ready to fire. FireA launches one with the
 * vehicle's current best target when that target is hostile or Ctrl is held, and FireB launches
 * one with no target. Both run only on the game host, which broadcasts the launch, detaches the
 * missile and gives it the launcher's forward push. Clients instead prune rails whose missile now
 * reports a different owner vehicle. Ammo and lock reports count the live missiles left on the
 * rails.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class LRMissileLauncher : BaseGun, IDeserializationCallback
    {
        const int NumRails = 4;

        /// <summary>
        /// Static, so every launcher shares the same display data, price and stats, and
        /// LoadStaticData replaces it for all of them.
        /// </summary>
        private static ComponentStaticData Data;

        [NonSerialized]
        object mMissileCreationLock = new object();

        [NonSerialized]
        Vector2 mLastMousePos;

        /// <summary>
        /// Not serialized, so it is null until InstantiateMembers runs again; CanLockTarget guards
        /// against that.
        /// </summary>
        [NonSerialized]
        List<LRMissile> mRails;

        /// <summary>
        /// True while either Ctrl key is held, as recorded in ApplyInputs. It lets FireA lock onto
        /// a same-team target.
        /// </summary>
        [NonSerialized]
        bool mFFOverride;

        private const float ROF = 0.5f;

        public LRMissileLauncher()
        {
        }

        public LRMissileLauncher(Vector2 inPos)
            : base(inPos)
        {
        }

        public LRMissileLauncher(Vector2 inPos, float inAng)
            : base(inPos, inAng)
        {
        }

        protected override Component GetNewInstance()
        {
            return new LRMissileLauncher();
        }

        protected override void InstantiateMembers()
        {
            base.InstantiateMembers();
            mFireControl = new FireControl(ROF, 1.0f);
            mMuzzlePoint = new Vector2(3, -16);
            mRails = new List<LRMissile>();
        }

        /// <summary>
        /// Existing children are dropped and the rails rebuilt before the base reload runs, so the
        /// reload works on a fresh set of four missiles.
        /// </summary>
        public override void ReloadAndRefuelRecursive(Component prototype)
        {
            DiscardChildren();
            mRails.Clear();
            VirtualBuildComponents();

            base.ReloadAndRefuelRecursive(prototype);
        }

        /// <summary>
        /// Builds the four missiles in rows. staggerAdjust is always −6, since 4 is greater than 2.
        /// Even tiers take one rail at y = 4 with a +6 offset, and odd tiers take two at y = 0 with
        /// a +3 offset. Tracing the four rails gives x = 0, −3, 3 and 0. Each missile gets the
        /// launcher's owner vehicle and is introduced to the world before it is listed as a rail.
        /// </summary>
        public override void VirtualBuildComponents()
        {
            base.VirtualBuildComponents();

            mRails.Clear();

            const int railsPerTier = 2;
            const float xSpacing = 6;
            const float ySpacing = 4;

            float staggerAdjust = 0;
            if (4 > railsPerTier)
            {
                staggerAdjust = -(railsPerTier * xSpacing / 2);
            }
            else
            {
                staggerAdjust = -(4 * xSpacing / 2);
            }

            bool isMirror = IsMirror;

            int tier = 0;
            int index = 0;
            for (int i = 0; i < NumRails; i++)
            {
                float localStaggerAdjust = 0;
                if (tier % 2 == 1)
                {
                    localStaggerAdjust = xSpacing / 2;
                }
                else
                {
                    localStaggerAdjust += xSpacing;
                }

                LRMissile c = new LRMissile();
                c.Physics.Position = new Vector2(staggerAdjust + index * xSpacing + localStaggerAdjust, ((tier + 1) % 2) * ySpacing);
                AddAttachmentToThis( c);
                c.OwnerVehicle = OwnerVehicle;
                c.IntroduceToWorld(World);
                mRails.Add(c);
                index++;

                // Even tiers close after one rail and odd tiers after two, which produces the
                // alternating one-and-two pattern.
                if ((tier % 2 == 1 && index >= railsPerTier) || (tier % 2 == 0 && index >= railsPerTier - 1))
                {
                    index = 0;
                    tier++;
                }
            }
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
            Data = new ComponentStaticData(this);

            ComponentLevelStaticData.DisplayName = "FE-6 LR Missiles";
            ComponentLevelStaticData.ShortDisplayName = "LR Missile";
            ComponentLevelStaticData.Description = "The FEN6 is a heavy long range missile designed to surprise long range targets. It is less maneuverable than other missiles, but closes at high speed, making avoidance difficult. The warhead is equipped with a proximity fuse. The FEN4 is a fire and forget weapon, and uses the host's sensor system to obtain initial lock.";
            ComponentLevelStaticData.DescFunctionA = "Launch";
            ComponentLevelStaticData.DescFunctionB = "Dumb Launch";

            ComponentLevelStaticData.UnitPrice = 650;
            ComponentLevelStaticData.RequiredRank = PlayerRank.Commodore;
            ComponentLevelStaticData.EditorROF = ROF;
            ComponentLevelStaticData.EditorDamage = 80;
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.AmmoType = AmmoType.LRMissile;
            ComponentLevelStaticData.MaxAmmo = 4;
            ComponentLevelStaticData.MaxHitPoints = 12;
            ComponentLevelStaticData.OriginalPhysics.Mass = 6;
            ComponentLevelStaticData.OriginalPhysics.Moment = 24000;
            ComponentLevelStaticData.RadarCrossSection = 0.1f;
            ComponentLevelStaticData.ForwardAeroFactor = 2;
            ComponentLevelStaticData.SideAeroFactor = 2;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(16, 13);

            LoadBaseTexture("lrmissile_launcher");

            base.LoadStaticData();
        }

        public override void ApplyInputs(KeyboardState inKeys, BririniaPadState inButtons, Vector2 mouseWorldPosition, MouseState inMouse)
        {
            mLastMousePos = mouseWorldPosition;
            mFFOverride = inKeys.IsKeyDown(Keys.RightControl) || inKeys.IsKeyDown(Keys.LeftControl);
            base.ApplyInputs(inKeys, inButtons, mouseWorldPosition, inMouse);
        }

        public override bool EditorOkayToMount(Component proposedParent, out string msg)
        {
            // Mounting is allowed while the root assembly holds fewer than six missile weapons, so
            // a seventh is refused with the message below.
            if (proposedParent.RootParentAttachment.CountMissileWeapons() < 6)
            {
                msg = "";
                return true;
            }

            msg = "Limit " + 6 + " Missile Weapons";
            return false;
        }

        public override bool CanLockTarget
        {
            get
            {
                if (mRails == null)
                {
                    return false;
                }

                // A launcher with any rail listed counts as able to lock, whether or not those
                // missiles are still alive.
                return mRails.Count > 0;
            }
        }

        public override bool BlockRadarCrossSection
        {
            get
            {
                return true;
            }
        }

        public override bool BlockComponentListing
        {
            get
            {
                return true;
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Clients return early from FireA and FireB and so never pop rails. Instead they drop
            // any missile whose owner vehicle no longer matches this launcher's.
            if (!World.IsGameHost)
            {
                mRails.RemoveAll(item => item.OwnerVehicle != OwnerVehicle);
            }
        }

        public override void FireA(GameTime gameTime)
        {
            if (!World.IsGameHost)
            {
                return;
            }

            base.FireA(gameTime);

            bool fired = true;
            // Rails are popped from the end. A missile that is dead or no longer attached is
            // discarded and the loop moves to the next one, so one call fires at most one missile
            // and spends every unusable rail before it.
            while (fired && mRails.Count > 0)
            {
                LRMissile lauched = mRails[mRails.Count - 1];
                mRails.RemoveAt(mRails.Count - 1);
                if (lauched.Alive && ChildAttachments.Contains(lauched))
                {
                    lauched.Launch(1);
                    GimbalGameManager.SoundManager.Play3D("missile_drop", World.Camera.Sound3DListener, SoundEmitter);
                    if (OwnerVehicle.CurrentBestTarget != null)
                    {
                        // The target is kept only when it belongs to another team, unless Ctrl
                        // overrides. A friendly best target leaves the missile unguided.
                        if (OwnerVehicle.CurrentBestTarget.OwnerPlayer.Team != OwnerPlayer.Team || mFFOverride)
                        {
                            lauched.Target = OwnerVehicle.CurrentBestTarget;
                        }
                    }

                    // The broadcast carries the target's vehicle and component IDs only when a
                    // target was set.
                    if (lauched.Target == null)
                    {
                        World.GimbalGameInstance.Broadcast(new MissileLaunchMessage(
                                new MissileLaunchData(
                                    lauched.OwnerVehicle.VehicleWorldID,
                                    lauched.ComponentID,
                                    true
                                    )
                                ));
                    }
                    else
                    {
                        World.GimbalGameInstance.Broadcast(new MissileLaunchMessage(
                                new MissileLaunchData(
                                    lauched.OwnerVehicle.VehicleWorldID,
                                    lauched.ComponentID,
                                    true,
                                    lauched.Target.OwnerVehicle.VehicleWorldID,
                                    lauched.Target.ComponentID
                                    )
                                ));
                    }

                    // The launch message is built from the missile's owner vehicle before Detach.
                    // The missile then keeps 15% of its absolute spin and gains 420 along the
                    // launcher's forward vector.
                    lauched.Detach();
                    lauched.Physics.AngularVelocity -= lauched.AbsoluteAngularVelocity * 0.85f;
                    lauched.Physics.Velocity += Physics.Forward * 420;
                    
                    // The HUD is told only for guided launches fired by the local player.
                    if (lauched.Target != null && OwnerPlayer.IsClientPlayer)
                    {
                        GimbalGameManager.GimbalInstance.HUD.TellHUDWeFiredAMissile();
                    }

                    fired = false;
                }
            }
        }

        /// <summary>
        /// The rail handling matches FireA, but the target is cleared and the message is sent
        /// without target IDs and with false in place of true.
        /// </summary>
        public override void FireB(GameTime gameTime)
        {
            if (!World.IsGameHost)
            {
                return;
            }

            base.FireB(gameTime);

            bool fired = true;
            while (fired && mRails.Count > 0)
            {
                LRMissile lauched = mRails[mRails.Count - 1];
                mRails.RemoveAt(mRails.Count - 1);
                if (lauched.Alive && ChildAttachments.Contains(lauched))
                {
                    lauched.Launch(1);
                    GimbalGameManager.SoundManager.Play3D("missile_drop", World.Camera.Sound3DListener, SoundEmitter);
                    lauched.Target = null;
                    World.GimbalGameInstance.Broadcast(new MissileLaunchMessage(
                            new MissileLaunchData(
                                lauched.OwnerVehicle.VehicleWorldID,
                                lauched.ComponentID,
                                false
                                )
                            ));
                    lauched.Detach();
                    lauched.Physics.AngularVelocity -= lauched.AbsoluteAngularVelocity * 0.85f;
                    lauched.Physics.Velocity += Physics.Forward * 420;
                    fired = false;
                }
            }
        }

        /// <summary>
        /// Capacity is always NumRails, and the count covers only live missiles still listed, so
        /// fired or destroyed ones are excluded.
        /// </summary>
        internal override void ReportMissileCounts(out AmmoType ammoType, out int count, out int capacity)
        {
            count = 0;
            capacity = NumRails;
            ammoType = AmmoType.LRMissile;

            foreach (LRMissile m in mRails)
            {
                if (m.Alive)
                {
                    count++;
                }
            }
        }

        /// <summary>
        /// Reuses the missile count but reduces it to 0 or 1, so the launcher offers at most one
        /// lockable unit whatever the number of missiles loaded.
        /// </summary>
        internal override void ReportLockableCounts(out AmmoType ammoType, out int count)
        {
            count = 0;
            int d;
            ReportMissileCounts(out ammoType, out count, out d);

            if (count > 0)
            {
                count = 1;
            }
        }
    }
}

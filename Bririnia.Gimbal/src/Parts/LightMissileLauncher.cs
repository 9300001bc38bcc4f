/*
 * Defines a missile launcher that carries four LightMissile children. VirtualBuildComponents
 * attaches and places them and records them in mRails, in build order. FireA (locked) and FireB
 * (unguided) run only on the host. Each one pops rails from the end until it finds a live,
 * still-attached missile, launches it, broadcasts a MissileLaunchMessage and detaches it. On
 * clients, Update drops rails whose owning vehicle no longer matches the launcher's. The ammo
 * reports count the live missiles left in mRails.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Bririnia.Gimbal;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class LightMissileLauncher : BaseGun, System.Runtime.Serialization.IDeserializationCallback
    {
        /// <summary>
        /// Passed to FireControl and also shown to the editor as EditorROF.
        /// </summary>
        private const float ROF = 0.5f;
        [NonSerialized]
        private object mMissileCreationLock = new object();
        [NonSerialized]
        private Vector2 mLastMousePos;
        /// <summary>
        /// Missiles not yet fired, last-built first out. Entries leave when fired, skipped as dead
        /// or detached, or pruned on clients.
        /// </summary>
        [NonSerialized]
        private List<LightMissile> mRails;
        [NonSerialized]
        private bool mFFOverride;
        [NonSerialized]
        private const int NumRails = 4;

        /// <summary>
        /// Static record shared by every launcher.
        /// </summary>
        private static ComponentStaticData Data;

        public LightMissileLauncher(Vector2 inPos, float inAng)
            : base(inPos, inAng)
        {
        }
        public LightMissileLauncher(Vector2 inPos)
            : base(inPos)
        {
        }
        public LightMissileLauncher()
            : base()
        {
        }
        protected override Component GetNewInstance()
        {
            return new LightMissileLauncher();
        }
        protected override void InstantiateMembers()
        {
            base.InstantiateMembers();
            mFireControl = new FireControl(ROF, 1f);
            // Muzzle offset from the launcher origin.
            mMuzzlePoint = new Vector2(3, -16);
            mRails = new List<LightMissile>();

        }
        /// <summary>
        /// Old missiles are discarded and the list emptied before rebuilding, so reloading never
        /// stacks extra missiles on the launcher.
        /// </summary>
        public override void ReloadAndRefuelRecursive(Component prototype)
        {
            DiscardChildren();
            mRails.Clear();
            VirtualBuildComponents();
            base.ReloadAndRefuelRecursive(prototype);
        }
        public override void VirtualBuildComponents()
        {
            base.VirtualBuildComponents();
            mRails.Clear();
            // Layout trace with four rails: xstart = -(2*6/2) = -6. Even rows sit at y 3 with a
            // full-pitch offset and hold one rail; odd rows sit at y 0 with a half-pitch offset
            // and hold two. The positions come out as (0,3), (-3,0), (3,0) and then (0,3).
            int railsPerSide = 2;
            float xpitch = 6;
            float ypitch = 3;
            float xstart = 0;
            if (NumRails > railsPerSide)
            {
                xstart = -(railsPerSide * xpitch / 2);
            }
            else
            {
                xstart = -(NumRails * xpitch / 2);
            }
            int tLeftOrRight = 0;
            int tDownCount = 0;
            for (int i = 0; i < NumRails; i++)
            {
                float xHalfOffsetForStackLevel = 0;
                if (tLeftOrRight % 2 == 1)
                {
                    xHalfOffsetForStackLevel = xpitch / 2;
                }
                else
                {
                    xHalfOffsetForStackLevel += xpitch;
                }
                LightMissile tRail = new LightMissile();
                tRail.Physics.Position = new Vector2(xstart + tDownCount * xpitch + xHalfOffsetForStackLevel, ((tLeftOrRight + 1) % 2) * ypitch);
                // Each rail is attached, given the launcher's vehicle and introduced to the world
                // before it is listed. FireA and FireB later require it to still be a child.
                AddAttachmentToThis(tRail);
                tRail.OwnerVehicle = OwnerVehicle;
                tRail.IntroduceToWorld(World);
                mRails.Add(tRail);
                tDownCount++;
                // An odd row ends after railsPerSide rails and an even row after one rail. Either
                // way the count resets and the next row starts.
                if (tLeftOrRight % 2 == 1 && tDownCount >= railsPerSide || tLeftOrRight % 2 == 0 && tDownCount >= railsPerSide - 1)
                {
                    tDownCount = 0;
                    tLeftOrRight++;
                }
            }
        }
        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }
        protected override void LoadStaticData()
        {
            Data = new ComponentStaticData(this);
            Data.DisplayName = "FE-4 Missiles";
            Data.ShortDisplayName = "Light Missile";
            Data.Description = "The FEN4 Light Missile is a capable weapon against high speed airborne targets. A proximity fuse increases effectiveness against fast and small targets. The FEN4 is a fire and forget weapon, and uses the host's sensor system to obtain initial lock.";
            Data.DescFunctionA = "Launch";
            Data.DescFunctionB = "Dumb Launch";
            Data.UnitPrice = 450;

            Data.EditorROF = ROF;
            Data.EditorDamage = 40;
            Data.OriginalPhysics = new Physics();
            Data.AmmoType = AmmoType.LightMissile;
            Data.MaxAmmo = 4;
            Data.MaxHitPoints = 12f;
            Data.OriginalPhysics.Mass = 3 * 2;
            // Moment is 2*6*2000 = 24000. Both aero factors come to 1.5*4/2 = 3.
            Data.OriginalPhysics.Moment = (2 * Data.OriginalPhysics.Mass) * 2000;
            Data.RadarCrossSection = 0.1f;
            Data.ForwardAeroFactor = 1.5f * NumRails / 2f;
            Data.SideAeroFactor = 1.5f * NumRails / 2f;
            Data.OriginalPhysics.ImageCenterOfMass = new Vector2(16, 14);
            base.LoadBaseTexture("lightmissile_launcher");
            base.LoadStaticData();

        }
        public override void ApplyInputs(KeyboardState inKeys, BririniaPadState inButtons, Vector2 mouseWorldPosition, MouseState inMouse)
        {
            mLastMousePos = mouseWorldPosition;
            // Holding either Ctrl key lets FireA lock onto a current best target even on the same
            // team.
            mFFOverride = inKeys.IsKeyDown(Keys.RightControl) || inKeys.IsKeyDown(Keys.LeftControl);
            base.ApplyInputs(inKeys, inButtons, mouseWorldPosition, inMouse);
        }
        public override bool EditorOkayToMount(Component proposedParent, out string msg)
        {
            // Counts missile weapons on the whole vehicle from its root. At 6 or more the mount is
            // refused with a message.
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
                // False before InstantiateMembers creates the list and once every rail has been
                // fired or pruned.
                if (mRails == null) return false;
                return mRails.Count > 0;
            }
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
            // Clients never get past FireA's host check, so this pruning is what shrinks their
            // rail list.
            if (!World.IsGameHost)
            {
                mRails.RemoveAll(item => item.OwnerVehicle != OwnerVehicle);
            }
        }
        public override void FireA(GameTime gameTime)
        {
            if (!World.IsGameHost) return;
            base.FireA(gameTime);
            bool s = true;
            // Pops from the end until one missile launches. A dead or no-longer-attached missile
            // is dropped from the list and the next one is tried. If none qualify, the list
            // empties and nothing fires.
            while (s && mRails.Count > 0)
            {
                LightMissile tMissile = mRails[mRails.Count - 1];
                mRails.RemoveAt(mRails.Count - 1);
                if (tMissile.Alive)
                {
                    if (ChildAttachments.Contains(tMissile))
                    {
                        // FireA passes 1 to Launch and FireB passes 0.
                        tMissile.Launch(1f);
                        GimbalGameManager.SoundManager.Play3D("missile_fire_1", World.Camera.Sound3DListener, SoundEmitter);
                        // A target is set only when the vehicle has a best target that is on
                        // another team, or when the Ctrl override is held.
                        if (OwnerVehicle.CurrentBestTarget != null)
                        {
                            if (OwnerVehicle.CurrentBestTarget.OwnerPlayer.Team != OwnerPlayer.Team || mFFOverride)
                            {
                                tMissile.Target = OwnerVehicle.CurrentBestTarget;
                            }
                        }
                        // The broadcast carries the target's vehicle and component IDs only when a
                        // target was set.
                        if (tMissile.Target == null)
                        {
                            World.GimbalGameInstance.Broadcast(new MissileLaunchMessage(new MissileLaunchData(tMissile.OwnerVehicle.VehicleWorldID, tMissile.ComponentID, true)));
                        }
                        else
                        {
                            World.GimbalGameInstance.Broadcast(new MissileLaunchMessage(new MissileLaunchData(tMissile.OwnerVehicle.VehicleWorldID, tMissile.ComponentID, true, tMissile.Target.OwnerVehicle.VehicleWorldID, tMissile.Target.ComponentID)));
                        }

                        tMissile.Detach();

                        // Keeps 15% of the inherited spin. With an AbsoluteAngularVelocity of 2,
                        // the missile's angular velocity drops by 1.7.
                        tMissile.Physics.AngularVelocity -= tMissile.AbsoluteAngularVelocity * 0.85f;
                        // The HUD is told only about locked shots by the local client's own
                        // player.
                        if (tMissile.Target != null && OwnerPlayer.IsClientPlayer)
                        {
                            GimbalGameManager.GimbalInstance.HUD.TellHUDWeFiredAMissile();
                        }
                        s = false;
                    }
                }
            }
        }
        public override void FireB(GameTime gameTime)
        {
            if (!World.IsGameHost) return;
            base.FireB(gameTime);
            bool s = true;
            while (s && mRails.Count > 0)
            {
                LightMissile tMissile = mRails[mRails.Count - 1];
                mRails.RemoveAt(mRails.Count - 1);
                if (tMissile.Alive)
                {
                    if (ChildAttachments.Contains(tMissile))
                    {
                        tMissile.Launch(0f);
                        GimbalGameManager.SoundManager.Play3D("missile_fire_1", World.Camera.Sound3DListener, SoundEmitter);
                        // The target is cleared, so FireB always broadcasts the untargeted form
                        // with false.
                        tMissile.Target = null;
                        World.GimbalGameInstance.Broadcast(new MissileLaunchMessage(new MissileLaunchData(tMissile.OwnerVehicle.VehicleWorldID, tMissile.ComponentID, false)));

                        tMissile.Detach();

                        tMissile.Physics.AngularVelocity -= tMissile.AbsoluteAngularVelocity * 0.85f;
                        s = false;
                    }
                }
            }
        }
        /// <summary>
        /// Capacity is always the four rails, and the count is the live missiles still listed.
        /// After two shots, with one remaining missile dead, the count is 1.
        /// </summary>
        internal override void ReportMissileCounts(out AmmoType ammoType, out int count, out int capacity)
        {
            count = 0;
            capacity = NumRails;
            ammoType = AmmoType.LightMissile;
            foreach (LightMissile tItem in mRails)
            {
                if (tItem.Alive)
                {
                    count++;
                }
            }
        }
        internal override void ReportLockableCounts(out AmmoType ammoType, out int count)
        {
            count = 0;
            int capacity = 0;
            ReportMissileCounts(out ammoType, out count, out capacity);
            // Collapses the count to 0 or 1, so the launcher counts as one lockable weapon however
            // many missiles remain.
            if (count > 0) count = 1;
        }

    }
}

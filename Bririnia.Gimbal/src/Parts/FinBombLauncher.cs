/*
 * A bomb-launcher part that, when built, attaches eight bomb components to itself in a staggered
 * grid and keeps them in a rail list. Each fire drops the last live, still-attached bomb from that
 * list with a launch impulse. Only the game host fires; other clients instead prune, during
 * Update, bombs that no longer belong to this vehicle. Static data shared by every instance is
 * filled in LoadStaticData and exposed through ComponentLevelStaticData, and the rail list also
 * feeds the ammo report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class FinBombLauncher : BaseGun, IDeserializationCallback
    {
        private const float ROF = 1.4f;
        /// <summary>
        /// Static, so one set of display, price and physics values is shared by all launchers; each
        /// LoadStaticData call replaces it.
        /// </summary>
        private static ComponentStaticData Data;
        [NonSerialized]
        const int NumRails = 8;
        /// <summary>
        /// Bombs still mounted on this launcher, in build order; firing takes from the end, so the
        /// last-built bomb goes first.
        /// </summary>
        [NonSerialized]
        private List<FinBomb> mRails;
        [NonSerialized]
        private Object mBombCreationLock = new Object();

        public FinBombLauncher() : base() { }
        public FinBombLauncher(Vector2 inPos) : base(inPos) { }
        public FinBombLauncher(Vector2 inPos, float inAng) : base(inPos, inAng) { }

        protected override Component GetNewInstance()
        {
 	        return new FinBombLauncher();
        }

        protected override void InstantiateMembers()
        {
            base.InstantiateMembers();
            mFireControl = new FireControl(ROF);
            mMuzzlePoint = new Vector2(3, -16);
            mRails = new List<FinBomb>();
        }

        /// <summary>
        /// Discards all children and builds a fresh set of eight bombs before the base refuel runs.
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

            // Rows alternate between three and two bombs, with odd rows offset into the gaps. With
            // NumPerRow 3 and width 6, initialOffset is -9. Even rows get shift 3, giving x -6, 0,
            // 6 at y -7; odd rows get shift 6, giving x -3, 3 at y -4. Rows fill 3, 2, 3 to place
            // all eight.
            int NumPerRow = 3;
            const float BombWidth = 6;
            const float BombHeight = 3;
            Vector2 zero = new Vector2(0, -7);
            float initialOffset = 0;
            if (8 > NumPerRow)
                initialOffset = -(NumPerRow * BombWidth / 2);
            else
                initialOffset = -(8 * BombWidth / 2);
            // count holds the row index; its parity selects the row length, the horizontal shift
            // and the vertical offset.
            int count = 0;
            int currentColumn = 0;
            for (int n = 0; n < NumRails; ++n)
            {
                float weAreDueForAlittleShift = 0;
                if (count % 2 == 0)
                {
                    weAreDueForAlittleShift = BombWidth / 2;
                }
                else
                    weAreDueForAlittleShift += BombWidth;

                FinBomb bomb = new FinBomb();
                bomb.Physics.Position = zero + new Vector2(initialOffset + (currentColumn) * BombWidth + weAreDueForAlittleShift, (count % 2) * BombHeight);
                AddAttachmentToThis(bomb);
                // Each bomb takes this launcher's vehicle as owner; the client-side pruning in
                // Update compares against this value.
                bomb.OwnerVehicle = OwnerVehicle;
                bomb.IntroduceToWorld(World);

                mRails.Add(bomb);
                currentColumn++;
                if ((count % 2 == 0 && currentColumn >= NumPerRow) || (count % 2 == 1 && currentColumn >= NumPerRow - 1))
                {
                    currentColumn = 0;
                    count++;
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

            ComponentLevelStaticData.DisplayName = "BD90 Bomb Launcher";
            ComponentLevelStaticData.ShortDisplayName = "Bomb";
            ComponentLevelStaticData.Description = "BD90 Bombs are fin stabilized and equipped with a medium yield fusion warhead. BD90 Bombs detonate on contact, or after a 6 second delay.";
            ComponentLevelStaticData.DescFunctionA = "Drop";
            ComponentLevelStaticData.UnitPrice = 205;
            ComponentLevelStaticData.RequiredRank = PlayerRank.Commander;

            // FireControl
            ComponentLevelStaticData.EditorROF = ROF;
            ComponentLevelStaticData.EditorDamage = 210;

            ComponentLevelStaticData.OriginalPhysics = new Physics();

            ComponentLevelStaticData.AmmoType = AmmoType.Bomb;
            ComponentLevelStaticData.MaxAmmo = 8;
            
            ComponentLevelStaticData.MaxHitPoints = 12;

            ComponentLevelStaticData.OriginalPhysics.Mass = 6;
            ComponentLevelStaticData.OriginalPhysics.Moment = 24000;
            
            ComponentLevelStaticData.RadarCrossSection = 0.1f;

            ComponentLevelStaticData.ForwardAeroFactor = 2f;
            ComponentLevelStaticData.SideAeroFactor = 2f;

            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(16, 15);
            LoadBaseTexture("bomb_launcher");

            base.LoadStaticData();
        }

        /// <summary>
        /// Mounting is refused once the root assembly already has six missile weapons; e.g. a count
        /// of 5 allows it and 6 does not.
        /// </summary>
        public override bool EditorOkayToMount(Component proposedParent, out string msg)
        {
            if (proposedParent.RootParentAttachment.CountMissileWeapons() < 6)
            {
                msg = "";
                return true;
            }
            msg = "Limit " + 6 + " Missile Weapons";
            return false;
        }

        public override bool BlockRadarCrossSection { get { return true; } }
        public override bool BlockComponentListing { get { return true; } }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // FireA returns early on clients, so the rail list is pruned here instead, by dropping
            // bombs whose owner vehicle no longer matches this launcher's.
            if (!World.IsGameHost)
                mRails.RemoveAll(item => item.OwnerVehicle != OwnerVehicle);
        }

        public override void FireA(GameTime gameTime)
        {
            if (!World.IsGameHost)
                return;

            base.FireA(gameTime);

            bool firedMissile = false;
            // Pops from the end until one bomb is launched. Popped bombs that are dead or no
            // longer attached are discarded for good, and an empty rail list fires nothing.
            while (!firedMissile && mRails.Count > 0)
            {
                FinBomb firedBomb = mRails[mRails.Count - 1];
                mRails.RemoveAt(mRails.Count - 1);
                
                // missiles (and bombs) may have been shot away or blasted off (ejected)
                if (!firedBomb.Alive || !ChildAttachments.Contains(firedBomb))
                    continue;

                firedBomb.Launch(0);

                GimbalGameManager.SoundManager.Play3D("missile_drop", World.Camera.Sound3DListener, SoundEmitter);
                // Other peers learn of the drop through this message, which identifies the bomb by
                // its owner vehicle's world ID and its component ID.
                World.GimbalGameInstance.Broadcast(new MissileLaunchMessage(new MissileLaunchData(firedBomb.OwnerVehicle.VehicleWorldID, firedBomb.ComponentID, false)));

                firedBomb.Detach();
                
                const float thrust = 140;
                // A forward push of 140 in launcher space, rotated to world space below.
                Vector2 launchDir = Physics.Forward * thrust;

                // Adds a sideways kick of 10 to 30 in a random direction, so successive bombs
                // spread apart.
                firedBomb.Physics.Velocity += Vector2.Transform(new Vector2(Utility.Random.Next_f(10, 30), 0.0f), Matrix.CreateRotationZ(Utility.GetRandomAngle()));
                firedBomb.Physics.AngularVelocity = Utility.Random.Next_f(-.3f, .3f);

                Vector2 realLaunchDir = Utility.Rotate(launchDir, AbsoluteAngle);
                Vector2 parentsVelocity = RootParentAttachment.AbsoluteVelocity;
                // Points the bomb along the sum of the rotated launch push and the parent's world
                // velocity, expressed relative to the launcher's absolute angle.
                firedBomb.Physics.Angle = Utility.GetAngle(realLaunchDir + parentsVelocity) - AbsoluteAngle;
                firedBomb.Physics.AngularVelocity = 0;
                firedBomb.Physics.Velocity += Utility.Rotate(launchDir, -firedBomb.Physics.Angle);
                firedMissile = true;
            }
        }

        internal override void ReportMissileCounts(out AmmoType ammoType, out int count, out int capacity)
        {
            count = 0;
            // Capacity is always the eight rails; count includes only live bombs still in the rail
            // list.
            capacity = NumRails;
            ammoType = AmmoType.Bomb;
            foreach (FinBomb bomb in mRails)
            {
                if (bomb.Alive)
                    count++;
            }
        }
    }
}

/*
 * Mine dispenser that carries NumRails (11) mines as attached children in a staggered grid. FireA,
 * on the host only, takes mines off the end of the list until one still alive and attached is
 * launched, detached and flung. That launch is broadcast so others see it. Reloading discards the
 * children and rebuilds the grid. Ammo is reported as the count of live mines still listed.
 * Clients drop listed mines whose owner vehicle changed. The editor rejects mounting once the root
 * already has 6 missile weapons.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Bririnia.Crude;
using Microsoft.Xna.Framework;


namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class MineLayer : BaseGun, IDeserializationCallback
    {
        /// <summary>
        /// Shots per second; 1.4 gives a period of about 0.714 s.
        /// </summary>
        const float ROF = 1.4f;
		[NonSerialized]
        const int NumRails=11;
		
        static ComponentStaticData Data;

        [NonSerialized]
        List<Mine> mRails;

        [NonSerialized]
        private object mBombCreationLock = new object();

        public MineLayer() { }
        public MineLayer(Vector2 inPos)
            : base(inPos)
        { }
        public MineLayer(Vector2 inPos, float inAng)
            : base(inPos, inAng)
        {
        }

        protected override Component GetNewInstance() 
        {
            return new MineLayer();
        }

        protected override void InstantiateMembers()
        {
            base.InstantiateMembers();

            mFireControl = new FireControl(ROF);
            mMuzzlePoint = new Vector2(3, -16);

            mRails = new List<Mine>();
        }

		/// <summary>
		/// Order matters. Old children are discarded and the list cleared, the grid is rebuilt, and
		/// only then does the base reload run on the fresh mines.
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
			
			// Clearing here keeps repeated builds from stacking up entries.
			mRails.Clear();
			
            int columns = 2;

            float xOffs = 8;
            float yOffs = -4;
            Vector2 posOffs = new Vector2(0, 12);

            float startOffs = 0;
            // With NumRails 11 and 2 columns, startOffs = −(2·8/2) = −8.
            if (NumRails > columns)
                startOffs = -(columns * xOffs / 2);
            else
                startOffs = -(NumRails * xOffs / 2);

            int indRow = 0;
            int countCol = 0;
            for (int i = 0; i < NumRails; i++)
            {
                float rowOffs = 0;
                // Even rows are shifted by half a spacing (4), and odd rows by a full spacing (8).
                if (countCol % 2 == 0)
                    rowOffs = xOffs / 2;
                else
                    rowOffs += xOffs;
				
                Mine mine = new Mine();
                // Trace with posOffs (0, 12): row 0 holds (−4, 12) and (4, 12), row 1 holds (0,
                // 8), row 2 holds (−4, 4) and (4, 4), and so on. The last mine sits at (4, −12).
                mine.Physics.Position = posOffs + new Vector2((startOffs + (indRow * xOffs)) + rowOffs, countCol * yOffs);
                this.AddAttachmentToThis(mine);
                // Copying the owner vehicle keeps the mine in mRails under the client-side filter
                // in Update.
                mine.OwnerVehicle = this.OwnerVehicle;
                mine.IntroduceToWorld(this.World);
                mRails.Add(mine);

                indRow++;

                // Even rows close after 2 mines and odd rows after 1. That gives rows of
                // 2,1,2,1,2,1,2, which totals 11.
                if ((countCol % 2 == 0 && indRow >= columns) || (countCol % 2 == 1 && indRow >= columns - 1))
                {
                    indRow = 0;
                    countCol++;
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

            ComponentLevelStaticData.DisplayName = "BD60 Minelayer";
            ComponentLevelStaticData.ShortDisplayName = "Mine";
            ComponentLevelStaticData.Description = "The MD60 Minelayer disperses high explosive mines. Each mine is equipped with a drogue for precise placement and a proximity fuse to increase lethality.";
            ComponentLevelStaticData.DescFunctionA = "Drop";
            ComponentLevelStaticData.UnitPrice = 210;
            ComponentLevelStaticData.RequiredRank = Bririnia.Gimbal.PlayerRank.Captain;
			
			   
            ComponentLevelStaticData.EditorROF = ROF;
            ComponentLevelStaticData.EditorDamage = 170;

            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.AmmoType = AmmoType.Mine;
            ComponentLevelStaticData.MaxAmmo = NumRails;
            ComponentLevelStaticData.MaxHitPoints = 12;
            ComponentLevelStaticData.OriginalPhysics.Mass = 6;
            ComponentLevelStaticData.OriginalPhysics.Moment = 24000;
            ComponentLevelStaticData.RadarCrossSection = .1f;
            ComponentLevelStaticData.ForwardAeroFactor = 2f;
            ComponentLevelStaticData.SideAeroFactor = 2f;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(32, 32);

            LoadBaseTexture("ballbomb_launcher");

            base.LoadStaticData();
        }

        /// <summary>
        /// Counts missile weapons across the whole root assembly. A count of 5 allows mounting, and
        /// 6 or more is rejected with the message "Limit 6 Missile Weapons".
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
			
			// so that client clean-up of missiles won't overwrite missiles that have
			// stowed away on MineLayers.
			if(!this.World.IsGameHost)
			{
				// Mines whose OwnerVehicle no longer matches this layer's are removed from the
				// list.
				mRails.RemoveAll(item => item.OwnerVehicle != this.OwnerVehicle);
			}
		}

        public override void FireA(GameTime gameTime)
        {
			// Only the host launches. Clients learn of launches through the broadcast message.
			if(!this.World.IsGameHost)
				return;
			
            base.FireA(gameTime);
			
            bool keepGoing = true;
            // Mines are taken from the end of the list, so the last-built mine goes first. Each
            // mine taken is removed even when it is skipped, and the loop stops after the first
            // launch.
            while (keepGoing && mRails.Count > 0)
            {
                Mine mine = mRails[mRails.Count - 1];
                mRails.RemoveAt(mRails.Count - 1);

                // Mines that are dead or no longer attached are discarded without firing.
                if (mine.Alive && ChildAttachments.Contains(mine))
                {
                    mine.Launch(0);
					GimbalGameManager.SoundManager.Play3D("missile_drop", this.World.Camera.Sound3DListener, SoundEmitter);
					this.World.GimbalGameInstance.Broadcast(new MissileLaunchMessage(new MissileLaunchData(mine.OwnerVehicle.VehicleWorldID, mine.ComponentID, false)));
					
                    mine.Detach();

                    // The kick has a random speed of 50–150 in a random direction, plus a random
                    // spin of ±5.
                    mine.Physics.Velocity += Vector2.Transform(new Vector2(Utility.Random.Next_f(50, 150), 0), Matrix.CreateRotationZ(Utility.GetRandomAngle()));
                    mine.Physics.AngularVelocity += Utility.Random.Next_f(-5f, 5f);

                    keepGoing = false;
                }
            }
        }

        internal override void ReportMissileCounts(out AmmoType ammoType, out int count, out int capacity)
        {
            // Capacity stays fixed at 11, while count only includes live mines still listed.
            count = 0;
            capacity = NumRails;
            ammoType = AmmoType.Mine;

            foreach(Mine mine in mRails)
            {
                if(mine.Alive)
                    count++;
            }
        }
    }
}

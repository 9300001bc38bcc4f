/*
 * Mounts a single Bison missile as a child component and fires it. Building the part creates and
 * attaches the rail missiles, and reloading throws away all children and builds them again. FireA,
 * on the game host only, launches the last living, still-attached missile, broadcasts the launch
 * and pushes the missile clear. Clients prune missiles that no longer share the owner vehicle, so
 * their rail list stays in step with the host. Display, price, ammo and physics data are held once
 * per type in Data and filled by LoadStaticData.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal.Parts
{
	[Serializable]
	public sealed class BisonLauncher : BaseGun, System.Runtime.Serialization.IDeserializationCallback
	{
		private const float ROF = 1f;
		/// <summary>
		/// The rail count, which is also the ammo capacity given in the static data and by
		/// ReportMissileCounts.
		/// </summary>
		[NonSerialized] private const int NumRails = 1;

		[NonSerialized] private object mMissileCreationLock = new object();
		[NonSerialized] private List<Bison> mRails;

		/// <summary>
		/// One set of static data shared by every BisonLauncher.
		/// </summary>
		private static ComponentStaticData Data;

		public BisonLauncher()
		{
		}

		public BisonLauncher(Vector2 inPos)
			: base(inPos)
		{
		}

		public BisonLauncher(Vector2 inPos, float inAng)
			: base(inPos, inAng)
		{
		}

		protected override Component GetNewInstance()
		{
			return new BisonLauncher();
		}

		protected override void InstantiateMembers()
		{
			base.InstantiateMembers();
			mFireControl = new FireControl(ROF, 2f);
			mMuzzlePoint = new Vector2(3f, -16f);
			mRails = new List<Bison>();
		}

		public override void ReloadAndRefuelRecursive(Component prototype)
		{
			// Old missiles are discarded and the rail list emptied before new ones are built, so a
			// reload leaves no stale entries in mRails.
			DiscardChildren();
			mRails.Clear();
			VirtualBuildComponents();
			base.ReloadAndRefuelRecursive(prototype);
			return;
		}

		public override void VirtualBuildComponents()
		{
			base.VirtualBuildComponents();

			mRails.Clear();

			// Staggered layout: even rows hold railsWide rails offset by half a spacing, and odd
			// rows hold one fewer, offset by a full spacing and sitting ySpacing lower. The rows
			// are centred by xOffset.
			int railsWide = 2;
			float xSpacing = 8f;
			float ySpacing = 4f;
			float xOffset = 0f;

			//center our missile racks
			if (NumRails > railsWide)
				xOffset = -(railsWide*xSpacing/2);
			else xOffset = -(NumRails*xSpacing/2);

			int railsInY = 0;
			int railsInX = 0;

			for (int i = 0; i < NumRails; i++)
			{
				float evenOddMultiplier = 0f;
				if (railsInY % 2 == 0)
				{
					evenOddMultiplier = xSpacing / 2;
				}
				else evenOddMultiplier += xSpacing;

				Bison gun = new Bison();
				// With one rail, xOffset = −(1 × 8 / 2) = −4 and row 0 adds 4, so the single Bison
				// sits at (0, 0).
				gun.Physics.Position = new Vector2(xOffset + railsInX * xSpacing + evenOddMultiplier, (railsInY % 2) * ySpacing);
				AddAttachmentToThis(gun);
				gun.OwnerVehicle = OwnerVehicle;
				// Each missile gets the launcher's owner vehicle and world right after it is
				// attached.
				gun.IntroduceToWorld(World);
				mRails.Add(gun);

				railsInX++;
				if (railsInY % 2 == 0 && railsInX >= railsWide)
				{
					railsInX = 0;
					railsInY++;
				}
				else if (railsInY % 2 == 1 && railsInX >= railsWide - 1)
				{
					railsInX = 0;
					railsInY++;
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
			ComponentLevelStaticData.DisplayName = "Bison Launcher";
			ComponentLevelStaticData.ShortDisplayName = "Bison";
			ComponentLevelStaticData.Description = "The Admiral really wanted to have a missile this big, so here we are.";
			ComponentLevelStaticData.DescFunctionA = "Dumb Launch";
			ComponentLevelStaticData.UnitPrice = 950;
			ComponentLevelStaticData.RequiredRank = PlayerRank.Admiral;
			ComponentLevelStaticData.EditorROF = ROF;
			ComponentLevelStaticData.EditorDamage = 1350;
			ComponentLevelStaticData.OriginalPhysics = new Physics();
			ComponentLevelStaticData.AmmoType = AmmoType.Bison;
			ComponentLevelStaticData.MaxAmmo = NumRails;
			ComponentLevelStaticData.MaxHitPoints = 35f;
			ComponentLevelStaticData.OriginalPhysics.Mass = 6f;
			ComponentLevelStaticData.OriginalPhysics.Moment = 24000f;
			ComponentLevelStaticData.RadarCrossSection = 0.1f;
			ComponentLevelStaticData.ForwardAeroFactor = 2f;
			ComponentLevelStaticData.SideAeroFactor = 2f;
			ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(16f, 16f);
			LoadBaseTexture("bison_launcher");
			base.LoadStaticData();
		}

		public override bool EditorOkayToMount(Component proposedParent, out string msg)
		{
			// Mounting is allowed while the whole vehicle, counted from its root, has fewer than
			// six missile weapons.
			if (proposedParent.RootParentAttachment.CountMissileWeapons() < 6)
			{
				msg = "";
				return true;
			}
			else
			{
				msg = "Limit " + (6).ToString() + " Missile Weapons";
				return false;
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

			// Clients drop rails that no longer share this launcher's owner vehicle, since only
			// the host runs FireA.
			if (!World.IsGameHost)
				mRails.RemoveAll(item => item.OwnerVehicle != OwnerVehicle);
		}

		public override void FireA(GameTime gameTime)
		{
			if (!World.IsGameHost)
				return;

			base.FireA(gameTime);

			bool continueLoop = true;
			// Pops from the end and skips missiles that are dead or already detached. The loop
			// stops after the first launch or when the list is empty, so each call fires at most
			// one missile.
			while (continueLoop && mRails.Count > 0)
			{
				Bison missile = mRails[mRails.Count - 1];
				mRails.RemoveAt(mRails.Count - 1);
				if (missile.Alive && ChildAttachments.Contains(missile))
				{
					missile.Launch(0f);
					GimbalGameManager.SoundManager.Play3D("missile_fire_2", World.Camera.Sound3DListener, SoundEmitter);
					World.GimbalGameInstance.Broadcast(
						new MissileLaunchMessage(
							new MissileLaunchData(
								missile.OwnerVehicle.VehicleWorldID,
								missile.ComponentID, false)));
					missile.Detach();
					// Halves the spin the missile carries over from the vehicle and adds 60 along
					// the launcher's forward direction.
					missile.Physics.AngularVelocity -= missile.AbsoluteAngularVelocity * 0.5f;
					missile.Physics.Velocity += Physics.Forward * 60f;
					continueLoop = false;
				}
			}
		}

		internal override void ReportMissileCounts(out AmmoType ammoType, out int count, out int capacity)
		{
			count = 0;
			capacity = NumRails;
			ammoType = AmmoType.Bison;
			// Only living rails count as loaded.
			foreach (Bison missile in mRails)
			{
				if (missile.Alive)
					count++;
			}
		}
	}
}

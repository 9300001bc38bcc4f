/*
 * A gun part that fires 120mm shells. Per-type settings go into a static ComponentStaticData
 * filled by LoadStaticData. InstantiateMembers sets the muzzle point and fire-rate control, and
 * VirtualBuildDecals attaches a muzzle flash and smoke at that point. FireA plays the shot sound
 * and flash, rotates the firing angle by a small net-synced spread, spawns the shell at the muzzle
 * and hands it to FireBullet. When the gun is in view, it also ejects smoke and a spent casing. It
 * then shakes the camera if the camera follows this craft, applies recoil and stops the fire cue.
 * FireB does nothing.
 */
namespace Bririnia.Gimbal.Parts {
	[System.Serializable]
	public sealed class Cannon120mm : BaseGun, System.Runtime.Serialization.IDeserializationCallback {
		/// <summary>
		/// Used as the FireControl rate, by the muzzle flash and as EditorROF, so changing it here
		/// changes all three.
		/// </summary>
		private const float ROF = (1.1f);

		/// <summary>
		/// One instance is shared by every 120mm cannon. It is replaced each time LoadStaticData
		/// runs and is returned by ComponentLevelStaticData.
		/// </summary>
		private static ComponentStaticData Data;

		/// <summary>
		/// The flash that occurs when the cannon fires
		/// </summary>
		[System.NonSerialized]
		private ImprovedMuzzleFlash mMuzzleFlash;

		#region Constructors
		/// <summary>
		/// Creates a new instance of a 120mm cannon.
		/// </summary>
		public Cannon120mm() {
		}

		/// <summary>
		/// Creates a new instance of a 120mm cannon.
		/// </summary>
		/// <param name="inPos">Initial position.</param>
		public Cannon120mm(Microsoft.Xna.Framework.Vector2 inPos) : base(inPos) {
		}

		/// <summary>
		/// Creates a new instance of a 120mm cannon.
		/// </summary>
		/// <param name="inPos">Initial position.</param>
		/// <param name="inAng">Initial angle.</param>
		public Cannon120mm(Microsoft.Xna.Framework.Vector2 inPos, float inAng) : base(inPos, inAng) {
		}
		#endregion


		/// <summary>
		/// Uses the parameterless constructor, so the new instance starts at the default position
		/// and angle.
		/// </summary>
		protected override Component GetNewInstance() {
			return new Cannon120mm();
		}

		protected override ComponentStaticData ComponentLevelStaticData {
			get {
				return Data;
			}
		}

		protected override void InstantiateMembers() {
			base.InstantiateMembers();

			// Set the muzzle position to the end of the barrel.
			mMuzzlePoint = new Microsoft.Xna.Framework.Vector2(0f, -33f);
			mFireControl = new FireControl(ROF);
		}

		public override void VirtualBuildDecals() {
			base.VirtualBuildDecals();

			mMuzzleFlash = new ImprovedMuzzleFlash(2f, -34, 0.15f, ROF, true);
			AddGlowyDecalToThis(mMuzzleFlash);

			// Reads mMuzzlePoint, so it relies on InstantiateMembers having set it before the
			// decals are built.
			mSmoke = new VaporEmitter(0.2f, 1, mMuzzlePoint.X, mMuzzlePoint.Y);
			this.AddDecalToThis(mSmoke);
		}

		protected override void LoadStaticData() {
			// Must come first, because every ComponentLevelStaticData access below reads this
			// field.
			Data = new ComponentStaticData(this);

			ComponentLevelStaticData.DisplayName = "120mm Cannon";
			ComponentLevelStaticData.Description = "The HE120 Cannon fires high velocity 120mm shell, and can be considered a good upgrade over the HE50 Cannon. The heavier 120mm shell combines a hybrid charge and an iridium penetrator for excellent performance against heavy armor. The HE120 is capable of delivering a heavy punch over long distances.";
			ComponentLevelStaticData.DescFunctionA = "Fire";
			ComponentLevelStaticData.UnitPrice = 205;
			ComponentLevelStaticData.RequiredRank = PlayerRank.Commodore;

			ComponentLevelStaticData.EditorROF = ROF;
			ComponentLevelStaticData.EditorDamage = 85;

			// Created before Mass, Moment and ImageCenterOfMass are set on it further down.
			ComponentLevelStaticData.OriginalPhysics = new Physics();
			ComponentLevelStaticData.AmmoType = AmmoType.Shell120mm;
			ComponentLevelStaticData.MaxAmmo = 32;

			ComponentLevelStaticData.ProjectileSpread = 0.005f;
			ComponentLevelStaticData.MaxHitPoints = 12;
			ComponentLevelStaticData.OriginalPhysics.Mass = 24;
			ComponentLevelStaticData.OriginalPhysics.Moment = 152000;
			ComponentLevelStaticData.RadarCrossSection = 0.15f;
			ComponentLevelStaticData.RCSBoostOnUsage = 1.0f;

			ComponentLevelStaticData.ForwardAeroFactor = 1.5f;
			ComponentLevelStaticData.SideAeroFactor = 1.5f;

			ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Microsoft.Xna.Framework.Vector2(32, 35);

			LoadBaseTexture("gun_wun");

			// Called last, after all fields and the texture are filled in.
			base.LoadStaticData();
		}

		public override void FireA(Microsoft.Xna.Framework.GameTime gameTime) {
			base.FireA(gameTime);

			GimbalGameManager.SoundManager.Play3D("cannon120mm", World.Camera.Sound3DListener, World.Camera.GetAdjustedSoundPosition(AbsolutePosition));

			// The flash is non-serialized and only exists once VirtualBuildDecals has run, so it
			// can be null here.
			if (mMuzzleFlash != null) {
				mMuzzleFlash.Flash(gameTime);
			}

			#region Create projectile
			Microsoft.Xna.Framework.Vector2 direction, projectileSpawnPosition;
			float spreadFloat;
			float absAngle;
			BaseProjectile bullet;

			absAngle = AbsoluteAngle;
			// The spread is this value times ProjectileSpread of 0.005. A value of 0.5 turns the
			// shot by 0.0025 radians.
			spreadFloat = GetNetSyncedRandomishFloat();

			absAngle += (spreadFloat) * StaticData.ProjectileSpread;

			// Get the direction of the bullet
			direction = Microsoft.Xna.Framework.Vector2.Transform(Physics.Forward, Microsoft.Xna.Framework.Matrix.CreateRotationZ(absAngle));
			// Get the position that the bullet spawns at.
			projectileSpawnPosition = AbsolutePosition + Microsoft.Xna.Framework.Vector2.Transform(mMuzzlePoint, Microsoft.Xna.Framework.Matrix.CreateRotationZ(absAngle));
			// Create it!
			bullet = new Bririnia.Gimbal.Shell120mm(World, projectileSpawnPosition, RootParentAttachment.Physics.Velocity, direction, OwnerPlayer, this);
			// The shell's angle uses the same spread-adjusted angle as its direction and spawn
			// point.
			bullet.Physics.Angle = absAngle;
			#endregion

			FireBullet(bullet, gameTime);

			// Add a shell casing
			if (World.Camera.GetIsInViewFrustum(AbsolutePosition, 10f) && World.Camera.Z > -3f) {
				float factorU, factorV;
				float someFactor;
				Spark newSmoke;
				FallingSprite spentCasing;

				someFactor = 5;
				factorU = 20f;
				factorV = Utility.Random.Next_f() * 25f;
				newSmoke = new Spark(
					projectileSpawnPosition,
					"smoke",
					someFactor,
					new Microsoft.Xna.Framework.Graphics.Color(255, 255, 255, 100),
					new Microsoft.Xna.Framework.Graphics.Color(255, 255, 255, 0),
					factorV * 0.2f,
					factorV
					);
				newSmoke.On = true;
				// The smoke keeps 30% of the craft's velocity plus 20 along the firing direction.
				newSmoke.Physics.Velocity = RootParentAttachment.Physics.Velocity * 0.3f;
				newSmoke.Physics.Velocity += direction * factorU;

				World.IntroduceNewParticle(newSmoke);
				spentCasing = new FallingSprite(
					AbsolutePosition,
					"spent_shell"
					);

				spentCasing.WanderOn = false;
				spentCasing.Physics.Position += Microsoft.Xna.Framework.Vector2.Transform(Microsoft.Xna.Framework.Vector2.UnitX * 3, Microsoft.Xna.Framework.Matrix.CreateRotationZ(AbsoluteAngle));

				spentCasing.Scale = 1.2f;
				spentCasing.Physics.Angle = AbsoluteAngle;
				// The spin is random between -12 (that is, -360/30) and 30.
				spentCasing.Physics.AngularVelocity = Utility.Random.Next_f(-360f / 30, 30f);
				spentCasing.Physics.Velocity = AbsoluteVelocity;
				// The casing is thrown along -UnitY rotated by the gun's angle plus 1.3 radians,
				// at a speed between 30 and 80, plus a random radial push of 20.
				spentCasing.Physics.Velocity += Microsoft.Xna.Framework.Vector2.Transform(-Microsoft.Xna.Framework.Vector2.UnitY * Utility.Random.Next_f(0.5f * 60f, 80f), Microsoft.Xna.Framework.Matrix.CreateRotationZ(AbsoluteAngle + 1.3f));
				spentCasing.Physics.Velocity += Utility.GetRandomRadialVelocity(20);

				World.IntroduceNewParticle(spentCasing);
			}

			// The camera shakes only when it follows this gun's root craft.
			if (World.Camera.Target == RootParentAttachment) {
				World.Camera.Shake(2f);
			}

			bullet.DoRecoil(this);
			// Stops the mCueFireA sound cue as the last step of firing.
			GimbalGameManager.SoundManager.Stop(mCueFireA);
		}

		public override void FireB(Microsoft.Xna.Framework.GameTime gameTime) {
		}
	}
}

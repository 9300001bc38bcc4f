/*
 * A serialisable flak gun part. One shot fires six shrapnel projectiles in a spread and kicks back
 * a separately drawn barrel that then eases forward. It also spawns sparks, smoke, a muzzle flash
 * and camera shake. Per-type values such as price, ammo, spread and mass live in one static
 * ComponentStaticData shared by every FlakGun and filled by LoadStaticData. Textures, decals and
 * barrel state are NonSerialized and are rebuilt by InstantiateMembers and VirtualBuildDecals.
 * FireA sets the barrel deflection to 1, Update decays it, and Draw and DrawForEditor both offset
 * the barrel sprite by it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Runtime.Serialization;
 
namespace Bririnia.Gimbal.Parts
{
	[Serializable]
	public sealed class FlakGun : BaseGun, IDeserializationCallback
	{
		/// <summary>
		/// Drives the FireControl and is also shown as the editor's rate of fire.
		/// </summary>
		const float ROF = 1.3f;
		
		/// <summary>
		/// Shared by all instances; each run of LoadStaticData replaces it.
		/// </summary>
		private static ComponentStaticData Data;
		
		[NonSerialized]
		private Texture2D mRotatingBarrelTexture;
		/// <summary>
		/// 1 right after firing and decaying toward 0; times 6 it gives the barrel's recoil offset
		/// in pixels.
		/// </summary>
		[NonSerialized]
		private float mRotatingBarrelDeflection;
		[NonSerialized]
		private ImprovedMuzzleFlash mMuzzleFlash;

		public FlakGun() : base() { }
		public FlakGun(Vector2 inPos) : base (inPos) { }
		public FlakGun(Vector2 inPos, float inAng) : base(inPos, inAng) { }

		protected override Component GetNewInstance()
		{
			return new FlakGun();
		}

		protected override void InstantiateMembers()
		{
			base.InstantiateMembers();
			mRotatingBarrelTexture = Utility.LoadTexture("flak_barrel");
			mFireControl = new FireControl(ROF);
			// Local muzzle offset, rotated by the absolute angle in FireA to place shots and
			// effects.
			mMuzzlePoint = new Vector2(0.5f, -11.0f);
		}

		public override void VirtualBuildDecals()
		{
			base.VirtualBuildDecals();
			mMuzzleFlash = new ImprovedMuzzleFlash(1.5f, -12.0f, 0.05f, 0.7f, false);
			AddGlowyDecalToThis(mMuzzleFlash);
			mSmoke = new VaporEmitter(0.15f, 1.0f, mMuzzlePoint.X, mMuzzlePoint.Y);
			AddDecalToThis(mSmoke);
		}
		
		protected override ComponentStaticData ComponentLevelStaticData
		{
			get { return Data; }
		}
		
		protected sealed override void LoadStaticData()
		{
			Data = new ComponentStaticData(this);
			// ComponentLevelStaticData returns Data, so Data must be assigned before any of these
			// settings.
			ComponentLevelStaticData.DisplayName = "Flak Gun";
			ComponentLevelStaticData.Description = "The Flak Gun fires a spread of tungsten shrapnel. Useful for detonating ordnance in flight or close-in attacks.";
			ComponentLevelStaticData.DescFunctionA = "Fire";
			ComponentLevelStaticData.UnitPrice = 90;
			ComponentLevelStaticData.RequiredRank = PlayerRank.Commander;
			ComponentLevelStaticData.EditorROF = ROF;
			ComponentLevelStaticData.EditorDamage = 120;

			// Created here so that Mass, Moment and ImageCenterOfMass can be set on it further
			// down.
			ComponentLevelStaticData.OriginalPhysics = new Physics();
			ComponentLevelStaticData.AmmoType = AmmoType.Flak;
			
			ComponentLevelStaticData.MaxAmmo = 30;
			ComponentLevelStaticData.ProjectileSpread = 0.1f;
			
			ComponentLevelStaticData.MaxHitPoints = 12.0f;
			
			ComponentLevelStaticData.OriginalPhysics.Mass = 9.0f;
			ComponentLevelStaticData.OriginalPhysics.Moment = 36000.0f;
			ComponentLevelStaticData.RadarCrossSection = 0.1f;
			ComponentLevelStaticData.RCSBoostOnUsage = 2.0f;
			ComponentLevelStaticData.ForwardAeroFactor = 1.0f;
			ComponentLevelStaticData.SideAeroFactor = 1.0f;
			ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(16.0f, 17.0f);

			LoadBaseTexture("gun_five");
			base.LoadStaticData();
		}

		public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, int iteration, bool isGlowyDraw)
		{
			base.Draw(gameTime, spriteBatch, iteration, isGlowyDraw);
			
			if (IsInViewFrustum)
			{
				// The barrel rests 6 pixels along local -Y, and recoil adds deflection*6 along +Y;
				// at full deflection the two cancel and the barrel is drawn at the part's centre.
				Vector2 barrelOff = new Vector2(-0.0f, -6.0f);
				barrelOff = Vector2.Transform(barrelOff, Matrix.CreateRotationZ(AbsoluteAngle));
				Vector2 barrelRec = new Vector2(0.0f, mRotatingBarrelDeflection * 6.0f);
				barrelRec = Vector2.Transform(barrelRec, Matrix.CreateRotationZ(AbsoluteAngle));
				spriteBatch.Draw(mRotatingBarrelTexture, AbsolutePosition + barrelOff + barrelRec, null, new Color(Color.White, OwnerVehicle.RenderVisibilityForLatePopIn), AbsoluteAngle,
					new Vector2(16.0f, 16.0f), 1.0f, SpriteEffects.None, 0.0f);
			}
		}

		public override void DrawForEditor(SpriteBatch spriteBatch, Color color, Color noMountAreaColor, bool mirror)
		{
			Vector2 mirrorDir = new Vector2(1.0f, 1.0f);
			// Mirroring negates only the X of the position for the base and no-mount textures.
			if (mirror) mirrorDir = new Vector2(-1.0f, 1.0f);
			if (StaticData.BaseTexture != null && color.A != 0)
			{
				spriteBatch.Draw(StaticData.BaseTexture, AbsolutePosition * mirrorDir, null, color, AbsoluteAngle, StaticData.OriginalPhysics.ImageCenterOfMass, 1.0f, SpriteEffects.None, 0.0f);
			}
			
			Vector2 barrelOff = new Vector2(-0.0f, -6.0f);
			barrelOff = Vector2.Transform(barrelOff, Matrix.CreateRotationZ(AbsoluteAngle));
			Vector2 barrelRec = new Vector2(0.0f, mRotatingBarrelDeflection * 6.0f);
			barrelRec = Vector2.Transform(barrelRec, Matrix.CreateRotationZ(AbsoluteAngle));
			spriteBatch.Draw(mRotatingBarrelTexture, AbsolutePosition + barrelOff + barrelRec, null, color, AbsoluteAngle,
				new Vector2(16.0f, 16.0f), 1.0f, SpriteEffects.None, 0.0f);
			
			if (StaticData.NoMountTexture != null && noMountAreaColor.A != 0)
			{
				spriteBatch.Draw(StaticData.NoMountTexture, AbsolutePosition * mirrorDir, null, noMountAreaColor, AbsoluteAngle, StaticData.OriginalPhysics.ImageCenterOfMass, 1.0f, SpriteEffects.None, 0.0f);
			}
			
			if (GimbalGameManager.ClientOptions.DebugMode)
                spriteBatch.DrawString(Utility.LoadFont("smallfont"), ComponentID.ToString(), AbsolutePosition, Color.White);
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
			// Exponential decay at 3 per second; at 60 fps one frame takes 1.0 to 0.95, and after
			// one second about 0.05 remains.
			mRotatingBarrelDeflection -= (mRotatingBarrelDeflection * (float)gameTime.ElapsedGameTime.TotalSeconds * 3.0f);
		}

		public override void FireA(GameTime gameTime)
		{
			base.FireA(gameTime);
			GimbalGameManager.SoundManager.Play3D("flakgun", this.World.Camera.Sound3DListener, SoundEmitter);
			mRotatingBarrelDeflection = 1.0f;
			
			if (mMuzzleFlash != null) mMuzzleFlash.Flash(gameTime);
			
			float absAngle = AbsoluteAngle;
			// The muzzle point rotated into world space is where every projectile, spark and smoke
			// puff starts.
			Vector2 absPos = AbsolutePosition + Vector2.Transform(mMuzzlePoint, Matrix.CreateRotationZ(absAngle));
			Vector2 forw = Vector2.Transform(Physics.Forward, Matrix.CreateRotationZ(absAngle));
			
			// Each pellet rotates the forward vector by a synced random value scaled by
			// ProjectileSpread; the projectiles use the synced source, while the sparks and smoke
			// below use Utility.Random.
			for (int i = 0; i < 6; ++i)
			{
				Vector2 dir = Utility.Rotate(forw, GetNetSyncedRandomishFloat() * StaticData.ProjectileSpread);
				BaseProjectile proj = new Flak(this.World, absPos, RootParentAttachment.Physics.Velocity, dir, OwnerPlayer, this);
				proj.Physics.Angle = GetNetSyncedRandomishFloat() * StaticData.ProjectileSpread;
				
				float radDeviation = GetNetSyncedRandomishFloat(0.0f, 30.0f);
				float angleDeviation = GetNetSyncedRandomishAngle();
				Vector2 deviationVel = Vector2.Transform(new Vector2(radDeviation, 0.0f), Matrix.CreateRotationZ(angleDeviation));
				// Extra velocity grows with the pellet index: pellet 0 gets none, and pellet 5
				// gets up to 30*5*4 = 600 in a random direction, so later pellets scatter further.
				deviationVel *= i * 4.0f;
				proj.Physics.Velocity += deviationVel;
				
				FireBullet(proj, gameTime);
				// Recoil is applied once per pellet, so one shot pushes six times.
				proj.DoRecoil(this);
			}

			// Sparks appear only when particles are enabled and the gun is within 100 of the view.
			if (GimbalGameManager.ClientOptions.ShowParticles && World.Camera.GetIsInViewFrustum(AbsolutePosition, 100.0f))
			{
				int spkCount = Utility.Random.Next_i(3, 6);
				for (int i = 0; i < spkCount; ++i)
				{
					float scale = Utility.Random.Next_f(0.2f, 1.2f);
					Spark spk = new Spark(absPos, "particle", scale, new Color((byte)255, (byte)255, (byte)230), new Color((byte)255, (byte)255, (byte)200, (byte)0));
					spk.BlurOn = true;
					spk.IsGlowy = true;
					spk.WanderOn = true;
					spk.WanderBoost = 1.0f;
					// Sparks inherit the vehicle's velocity plus a random forward burst, so they
					// stay with a moving ship.
					spk.Physics.Velocity = RootParentAttachment.Physics.Velocity + forw * Utility.Random.Next_f(100.0f, 1000.0f);
					spk.FudgeScaleWithZoomFactor = 0.1f;
					spk.Scale = Utility.Random.Next_f(0.2f, 0.7f);

					spk.Physics.Velocity += Utility.Random.Next_f(0.0f, 0.3f) * this.Physics.Velocity;
					this.World.IntroduceNewParticle(spk);
				}
			}

			float smokeScale = 5.0f;
			float smokeOut = 20.0f;
			float smokeRise = Utility.Random.Next_f() * 5.0f;
			Spark smoke = new Spark(absPos, "smoke", smokeScale, new Color((byte)255, (byte)255, (byte)255, (byte)100), new Color((byte)255, (byte)255, (byte)255, (byte)0), (smokeRise * 0.2f), smokeRise);
			smoke.On = true;
			// Smoke keeps only 30% of the vehicle's velocity and drifts forward at 20, so it falls
			// behind a moving ship.
			smoke.Physics.Velocity = RootParentAttachment.Physics.Velocity * 0.3f;
			smoke.Physics.Velocity += forw * smokeOut;
			World.IntroduceNewParticle(smoke);
			
			// Shakes only when the camera follows this gun's root vehicle.
			if (World.Camera.Target == RootParentAttachment)
			{
				World.Camera.Shake(1.5f);
			}
			
			GimbalGameManager.SoundManager.Stop(mCueFireA);
		}
	}
}

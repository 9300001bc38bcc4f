/*
 * Provides a five-barrel rotary gun with a spool-up fire control. Update counts how long FunctionA
 * has been held and spins the barrel angle in proportion to the fire control's Position. Draw
 * overlays the five barrel sprites and a topper on the base image. FireA spawns a SmallBurst
 * projectile with angular spread and plays a sound whose pitch rises with firing time. It also
 * flashes the muzzle, releases a smoke spark, shakes the camera when it follows this vehicle, and
 * applies recoil. The muzzle flash and smoke emitter are built in VirtualBuildDecals, so FireA
 * guards against a missing flash.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal.Parts
{
	[Serializable]
	public sealed class MiniGun : BaseGun, IDeserializationCallback
	{
		/// <summary>
		/// Rate of fire, passed twice to SpoolUpFireControl and shown as EditorROF.
		/// </summary>
		private const float ROF = 26;
		[NonSerialized]
		private int mNumRotatingBarrels = 5;
		[NonSerialized]
		private ImprovedMuzzleFlash mMuzzleFlash;
		[NonSerialized]
		private float mRotatingBarrelTheta;

		[NonSerialized]
		private Texture2D mRotatingBarrelTexture;
		[NonSerialized]
		private Texture2D mTopperTexture;
		/// <summary>
		/// Slot indices 3, 4, 2, 0, 1. Each index times delta gives a barrel's angle, and the list
		/// order decides which barrel sprite is drawn over which.
		/// </summary>
		[NonSerialized]
		private List<float> mRotatingBarrelsDrawOrder;

		public MiniGun()
			: base()
		{
		}

		public MiniGun(Vector2 inPos)
			: base(inPos)
		{
		}

		public MiniGun(Vector2 inPos, float inAng)
			: base(inPos, inAng)
		{
		}

		protected override Component GetNewInstance()
		{
			return new MiniGun();
		}

		private static ComponentStaticData Data;
		protected override ComponentStaticData ComponentLevelStaticData
		{
			get { return Data; }
		}
		protected override void InstantiateMembers()
		{
			base.InstantiateMembers();
			mMuzzlePoint = new Vector2(0, -19);
			mFireControl = new SpoolUpFireControl(ROF, ROF, 0.3f);
			mRotatingBarrelTexture = Utility.LoadTexture("rotating_barrel");
			mTopperTexture = Utility.LoadTexture("gun_rotating_topper");
			mNumRotatingBarrels = 5;
			mRotatingBarrelsDrawOrder = new List<float>(mNumRotatingBarrels);
			mRotatingBarrelsDrawOrder.Add(3);mRotatingBarrelsDrawOrder.Add(4);mRotatingBarrelsDrawOrder.Add(2);mRotatingBarrelsDrawOrder.Add(0);mRotatingBarrelsDrawOrder.Add(1);
		}

		[NonSerialized]
		private float mSecondsFired = 0;

		public override void VirtualBuildDecals()
		{
			base.VirtualBuildDecals();
			mMuzzleFlash = new ImprovedMuzzleFlash(0, -18, 0.1f, 0.4f, true);
			this.AddGlowyDecalToThis(mMuzzleFlash);
			mSmoke = new VaporEmitter(0.2f, 1f, mMuzzlePoint.X, mMuzzlePoint.Y);
			this.AddDecalToThis(mSmoke);
		}

		public override void Update(GameTime gameTime)
		{
			if (this.FunctionA)
			{
				mSecondsFired += (float)gameTime.ElapsedGameTime.TotalSeconds;
			}
			else
			{
				mSecondsFired = 0;
			}
			// The spin rate is 24 rad/s scaled by the fire control's Position. It is wrapped into
			// 0..delta, where delta = 2π/5 ≈ 1.257; since the barrels are identical and spaced by
			// delta, wrapping by one slot leaves the picture unchanged.
			mRotatingBarrelTheta += 24f * mFireControl.Position * (float)gameTime.ElapsedGameTime.TotalSeconds;
			float delta = MathHelper.TwoPi / this.mNumRotatingBarrels;
			mRotatingBarrelTheta = Utility.Wrap(mRotatingBarrelTheta, 0, delta);
			base.Update(gameTime);
		}

		public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, int iteration, bool isGlowyDraw)
		{
			base.Draw(gameTime, spriteBatch, iteration, isGlowyDraw);
			if (this.IsInViewFrustum)
			{
				float delta = MathHelper.TwoPi / this.mNumRotatingBarrels;
				Vector2 newAc = new Vector2(0, -9);
				newAc = Vector2.Transform(newAc, Matrix.CreateRotationZ(this.AbsoluteAngle));
				for (int i = 0; i < this.mNumRotatingBarrels; i++)
				{
					// Angle of this barrel: its slot times delta plus the shared spin angle.
					float localTheta = this.mRotatingBarrelsDrawOrder[i] * delta + this.mRotatingBarrelTheta;
					// The Y factor is 0, so each barrel moves only along local X, between −3 and
					// +3. At angle 0, a barrel sits at x = 3.
					Vector2 localLocation = new Vector2((float)(3 * System.Math.Cos(localTheta)), (float)(0 * System.Math.Sin(localTheta)));
					localLocation = Vector2.Transform(localLocation, Matrix.CreateRotationZ(this.AbsoluteAngle));
					// All barrels are centered at the rotated offset (0, −9), with their sprite
					// origin at (16,16). Opacity comes from RenderVisibilityForLatePopIn.
					spriteBatch.Draw(this.mRotatingBarrelTexture, this.AbsolutePosition + newAc + localLocation, null, new Color(Color.White, this.OwnerVehicle.RenderVisibilityForLatePopIn), this.AbsoluteAngle, new Vector2(16, 16), 1, SpriteEffects.None, 0);
				}
				Vector2 newTopper = new Vector2(-0.5f, -3.5f);
				newTopper = Vector2.Transform(newTopper, Matrix.CreateRotationZ(this.AbsoluteAngle));
				// The topper is drawn after the barrels, so it covers them.
				spriteBatch.Draw(this.mTopperTexture, this.AbsolutePosition + newTopper, null, new Color(Color.White, this.OwnerVehicle.RenderVisibilityForLatePopIn), this.AbsoluteAngle, new Vector2(8, 8), 1, SpriteEffects.None, 0);

			}
		}
		protected override void LoadStaticData()
		{
			Data = new ComponentStaticData(this);
			ComponentLevelStaticData.DisplayName = "GU9 Minigun";
			ComponentLevelStaticData.ShortDisplayName = "Minigun";
			ComponentLevelStaticData.Description = "The GU9 Minigun is a 5 barrel rotary cannon capable of extreme rates of fire. It fires a 41mm proximity fused high explosive round. The Minigun requires a brief spool up period before firing.";
			ComponentLevelStaticData.DescFunctionA = "Fire";
			ComponentLevelStaticData.UnitPrice = 410;
			ComponentLevelStaticData.RequiredRank = PlayerRank.Captain;
			ComponentLevelStaticData.EditorROF = ROF;
			ComponentLevelStaticData.EditorDamage = 14;
			ComponentLevelStaticData.OriginalPhysics = new Physics();
			ComponentLevelStaticData.AmmoType = AmmoType.SmallBurst;
			ComponentLevelStaticData.MaxAmmo = 200;
			ComponentLevelStaticData.ProjectileSpread = 0.035f;
			ComponentLevelStaticData.MaxHitPoints = 25;
			ComponentLevelStaticData.OriginalPhysics.Mass = 8f;
			ComponentLevelStaticData.OriginalPhysics.Moment = 32000f;
			ComponentLevelStaticData.RadarCrossSection = 0.12f;
			ComponentLevelStaticData.RCSBoostOnUsage = 0.5f;
			ComponentLevelStaticData.ForwardAeroFactor = 1f;
			ComponentLevelStaticData.SideAeroFactor = 1f;
			ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(63 / 2f, 63 / 2f);

			LoadBaseTexture("gun_rotating");
			base.LoadStaticData();
		}

		public override void FireA(GameTime gameTime)
		{
			base.FireA(gameTime);
			// Firing time is clamped to 0..1 seconds and passed through Curve_BoostUp. If that
			// returns c, the pitch is 0.7 + 0.4c, ranging from 0.7 at c = 0 to 1.1 at c = 1.
			float pitch = MathHelper.Clamp(mSecondsFired * 1.0f, 0, 1).Curve_BoostUp() * 0.4f + 0.7f;
			GimbalGameManager.SoundManager.Play3D("minigun", this.World.Camera.Sound3DListener, this.SoundEmitter, 1.0f, pitch);
			if (mMuzzleFlash != null)
			{
				mMuzzleFlash.Flash(gameTime);
			}
			float absoluteAngle = AbsoluteAngle;
			// Spread is a value from GetNetSyncedRandomishFloat scaled by ProjectileSpread
			// (0.035).
			absoluteAngle += GetNetSyncedRandomishFloat() * StaticData.ProjectileSpread;
			// The muzzle offset below is rotated by the same spread angle, so the projectile
			// starts at the muzzle point that matches its heading.
			Vector2 initialVel = Vector2.Transform(this.Physics.Forward, Matrix.CreateRotationZ(absoluteAngle));
			Vector2 muzzlePos = this.AbsolutePosition + Vector2.Transform(this.mMuzzlePoint, Matrix.CreateRotationZ(absoluteAngle));
			// The projectile receives the root attachment's velocity along with its own direction.
			BaseProjectile newProj = new SmallBurst(this.World, muzzlePos, this.RootParentAttachment.Physics.Velocity, initialVel, this.OwnerPlayer, this);
			newProj.Physics.Angle = absoluteAngle;
			FireBullet(newProj, gameTime);
			
			float sizeMin = 5;
			float sizeMax = 20;
			float lifetime = Utility.Random.Next_f() * 5;
			Spark newSpark = new Spark(muzzlePos, "smoke", sizeMin, new Color((byte)255, 255, 255, 70), new Color((byte)255, 255, 255, 0), lifetime * 0.2f, lifetime);
			newSpark.On = true;
			newSpark.Physics.Velocity = RootParentAttachment.Physics.Velocity * 0.3f;
			// The smoke drifts at 30% of the root velocity plus 20 times the firing direction.
			newSpark.Physics.Velocity += initialVel * sizeMax;
			this.World.IntroduceNewParticle(newSpark, true);
			// Shake applies only when the camera targets this gun's root vehicle.
			if (this.World.Camera.Target == this.RootParentAttachment)
			{
				this.World.Camera.Shake(0.3f);
			}
			newProj.DoRecoil(this);
			GimbalGameManager.SoundManager.Stop(mCueFireA);
		}
	}
}

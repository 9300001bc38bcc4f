/*
 * Defines a missile part that sits inert on its vehicle until launched, then gains a thruster,
 * guidance and a self-destruct timer and flies on its own. mLaunched switches its behaviour.
 * Before launch the missile blocks inputs and aero and takes damage normally. After launch any
 * damage destroys it, contact deals fixed damage, and death sets off an explosion scaled by the
 * last victim's ablation factor. Per-class settings live in one static data object shared by every
 * instance.
 */
using System;
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal.Parts
{
	[Serializable]
	public sealed class LightMissile : Component
	{
		#region data

		/// <summary>Static data for all instances of this class.</summary>
		static ComponentStaticData Data;
		
		/// <summary>
		/// Launch-time state is marked non-serialized, so serialization leaves these fields out.
		/// </summary>
		[NonSerialized]
		BaseThruster mThruster;
		[NonSerialized]
		MissileGuidance mGuidance;
		[NonSerialized]
		bool mLaunched;
		
		/// <summary>
		/// Scales the death explosion; it stays 1 until a launched contact records the victim's
		/// AblationFactor.
		/// </summary>
		[NonSerialized]
		float mAblatedAmount = 1;

		#endregion
		
		public LightMissile() : base() { }
		public LightMissile(Vector2 inPos) : base (inPos) { }

		#region Component overrides

		protected override Component GetNewInstance()
		{
			return new LightMissile();
		}

		protected override void InstantiateMembers()
		{
			base.InstantiateMembers();
			mPhysics.CoMAdjustment = new Vector2(0, -1);
			mOuterRadius = 18;	// Just a guess.
		}
		
		public override void Initialize()
		{
			base.Initialize();
			// Written to the shared static data, so each instance's Initialize sets the same value
			// for every LightMissile.
			this.ComponentLevelStaticData.InnerRadius = 18;
		}

		protected override ComponentStaticData ComponentLevelStaticData { get { return LightMissile.Data; } }
		
		protected override void LoadStaticData()
		{
			// Assign static data unique to this class.
			LightMissile.Data = new ComponentStaticData(this);
			// Data must be created first: ComponentLevelStaticData returns LightMissile.Data, so
			// every assignment below goes to this new object.
			ComponentLevelStaticData.DisplayName = "Bloc A Missile";
			ComponentLevelStaticData.OriginalPhysics = new Physics();
			ComponentLevelStaticData.VirtualBuildOnly = true;
			ComponentLevelStaticData.ChanceOfDestructionWithParent = 0.9f;
			ComponentLevelStaticData.MaxHitPoints = 20;
			ComponentLevelStaticData.OriginalPhysics.Mass = 5;
			ComponentLevelStaticData.OriginalPhysics.Moment = 32000;
			ComponentLevelStaticData.AmmoType = AmmoType.LightMissile;
			ComponentLevelStaticData.RadarCrossSection = 3;
			ComponentLevelStaticData.ForwardAeroFactor = 1.2f;
			ComponentLevelStaticData.SideAeroFactor = 6;
			ComponentLevelStaticData.VaporizeChildrenOnDeath = true;
			ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(32, 33);
			
			this.LoadBaseTexture("lightmissile");
			
			ComponentLevelStaticData.NoUnderglow = true;

			base.LoadStaticData();
		}
		
		public override bool BlockInputs { get { return !mLaunched; } }
		public override bool BlockAero { get { return !mLaunched; } }
		public override bool BlockExplosionDamageToChildren { get { return true; } }
		public override bool IsMissile { get { return true; } }

		public override void ClientLaunch(float flareAttraction, Component target, bool hasTargetLocation, Vector2 targetLocation)
		{
			Launch(flareAttraction);
			GimbalGameManager.SoundManager.Play3D("missile_fire_1", World.Camera.Sound3DListener, SoundEmitter);
			if (target != null && mGuidance != null)
			{
				mGuidance.Target = target;
			}
			if (this.OwnerPlayer.IsClientPlayer)
			{
				GimbalGameManager.GimbalInstance.HUD.TellHUDWeFiredAMissile();
			}
		}

		public override void Launch(float flareAttraction)
		{
			// The guard makes Launch run once; later calls, including those from ClientLaunch,
			// leave the existing thruster and guidance in place.
			if (!mLaunched)
			{
				mLaunched = true;

				mThruster = new MissileThruster(new Vector2(0, 14), 0);
				mThruster.BindA(new Binding(Microsoft.Xna.Framework.Input.Keys.Up), true);
				mThruster.BindB(new Binding(Microsoft.Xna.Framework.Input.Keys.Down), true);		
				// Must add the thruster to this component in this manner, not with AddChild,
				// because the AddChild overload will compute physical relations
				// using our original blueprint physics.
				// See the Parent but with implementation.
				AddAttachmentToThisNoPhysics(mThruster);
				mThruster.IntroduceToWorld(World);

				mGuidance = new MissileGuidance(140, 3, new TimeSpan(0), true, true);
				mGuidance.BindA(new Binding(Microsoft.Xna.Framework.Input.Keys.Left), true);
				mGuidance.BindB(new Binding(Microsoft.Xna.Framework.Input.Keys.Right), true);		
				mGuidance.AddForwardThruster(mThruster);
				AddAttachmentToThisNoPhysics(mGuidance);
				mGuidance.IntroduceToWorld(World);
				mGuidance.Launch(flareAttraction);
				
				// The self-destruct fires 1.5 seconds after the thruster's Fuel value; for
				// example, a Fuel of 3 gives a 4.5 second timer.
				AddAttachmentToThisNoPhysics(new SelfDestruct(Utility.GetTimeSpanInSeconds(mThruster.Fuel + 1.5f)));
				
				// Only the host registers the missile with the owner vehicle's ammo manager.
				if (this.World.IsGameHost)
				{
					this.OwnerVehicle.AmmoManager.AddActiveMissile(StaticData.AmmoType, this);
				}
			}
		}

		/// <summary>
		/// Requires Launch to have run first, since mGuidance is only created there.
		/// </summary>
		public Component Target
		{
			get { return mGuidance.Target; }
			set { mGuidance.Target = value; }
		}

		public override void DoDamage(float dmg, Player killer, Vector2 worldPosition, Component murderWeapon, bool isCollision)
		{
			// Once launched, any hit destroys the missile whatever the damage. Before launch,
			// damage goes to the base with isCollision forced to false.
			if (mLaunched)
			{
				// Go boom immediately.
				Destroy();
				return;
			}

			base.DoDamage(dmg, killer, worldPosition, murderWeapon, false);
		}
		
		public override void DoContactDamage (GameTime gameTime, Component victim, Vector2 worldPosition, float suggestedDamageAmount)
		{
			if (mLaunched)
			{
				// Remembered for the explosion in DeathLogic. Contact then deals a fixed 8 damage
				// and a random torque of up to ±1,000,000 instead of the base contact handling.
				mAblatedAmount = victim.StaticData.AblationFactor;
				victim.TryDoDamage(8, this.OwnerPlayer, worldPosition, (Component)this, false);
				victim.ApplyInstantaneousTorque(Utility.Random.Next_f(-1000000, 1000000));
				return;
			}
			
			base.DoContactDamage(gameTime, victim, worldPosition, suggestedDamageAmount);
		}

		public override void DeathLogic()
		{
			if (mLaunched)
			{
				// Sound!
				GimbalGameManager.SoundManager.Play3D("shell_hit"
					, World.Camera.Sound3DListener, SoundEmitter);
				// Both sizes scale with mAblatedAmount: 1 gives 210 and 24, and a victim factor of
				// 0.5 gives 105 and 12.
				World.Explosions.SafeAdd(new Explosion(World
					, this.OwnerPlayer, this, this.AbsolutePosition, 210 * mAblatedAmount, (float)24 * mAblatedAmount, 1, true));
				World.MakeSmallFireBall(AbsolutePosition, 0.7f);
			}

			// Always discards index 0, so each Discard must remove that child from
			// mChildAttachments for the loop to end.
			while (mChildAttachments.Count > 0)
			{
				mChildAttachments[0].Discard();
			}

			// We want to call this last so that even if a missile destroys 
			// other parts of its vehicle AND IT, IT is still remembered! hahahaha
			base.DeathLogic();
		}

		public override void Update(GameTime gameTime)
		{
			
			// On the host only, a launched missile whose owner's primary vehicle still exists but
			// is dead destroys itself; base.Update runs either way.
			if (this.World.IsGameHost && this.mLaunched && OwnerPlayer.PrimaryVehicle != null && ! OwnerPlayer.PrimaryVehicle.Alive)
			{
				// If the vehicle that fired us disappeared, destroy ourselves.
				this.Destroy();
			}
			
			base.Update(gameTime);
		}

		#endregion
	}
}

/*
 * Bomb part that is passive cargo until launched and then acts as a missile. The mLaunched flag
 * drives every override: before launch it blocks inputs and aero and takes damage through the base
 * class; Launch gives it a strobe, a team-coloured ion trail, a fin, a six-second self-destruct
 * and a thruster. A launched bomb dies from any damage, hits whatever it touches for a fixed
 * amount, and on death plays a hit sound, adds a scaled explosion and scatters fireball and smoke
 * particles. On the game host it also dies once its owner's primary vehicle is dead.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal.Parts
{
	[Serializable]
	public sealed class FinBomb : Component
	{
		/// <summary>
		/// Shared by all FinBomb instances; LoadStaticData fills it and ComponentLevelStaticData
		/// returns it.
		/// </summary>
		[NonSerialized]
		static ComponentStaticData Data;

		[NonSerialized]
		bool mLaunched = false;

		[NonSerialized]
		IonTrailEmitter mIonTrailOld;

		[NonSerialized]
		Strobe mLight1;

		/// <summary>
		/// Multiplies the death explosion's two blast values; it stays 1 unless a launched contact
		/// hit replaces it with the victim's AblationFactor, so the last victim hit decides the
		/// blast size.
		/// </summary>
		[NonSerialized]
		float mAblatedAmount = 1;

		public const float LaunchVel = 140;
		const float DetonationProximitySquared = 40000;

		public FinBomb()
		{
		}

		public FinBomb( Vector2 inPos )
			: base( inPos )
		{
		}

		protected override Component GetNewInstance()
		{
			return new FinBomb();
		}

		protected override void InstantiateMembers()
		{
			base.InstantiateMembers();

			mPhysics.CoMAdjustment = new Vector2( 0, -1 );
			mOuterRadius = 13;
		}

		public override void Initialize()
		{
			base.Initialize();

			// Writes to the shared static data, so the inner radius of 18 applies to every
			// FinBomb.
			ComponentLevelStaticData.InnerRadius = 18;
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
			// Data must be assigned first, because each following line writes through
			// ComponentLevelStaticData, which returns Data.
			Data = new ComponentStaticData( this );
			ComponentLevelStaticData.DisplayName = "Bomb";

			ComponentLevelStaticData.OriginalPhysics = new Physics();
			ComponentLevelStaticData.VirtualBuildOnly = true;
			ComponentLevelStaticData.ChanceOfDestructionWithParent = 0.9f;
			ComponentLevelStaticData.MaxHitPoints = 7;
			ComponentLevelStaticData.OriginalPhysics.Mass = 3;
			// 1.0f / 2.5e-3f evaluates to a moment of 400.
			ComponentLevelStaticData.OriginalPhysics.Moment = 1.0f / 2.5e-3f;
			ComponentLevelStaticData.AmmoType = AmmoType.Bomb;

			ComponentLevelStaticData.RadarCrossSection = 0.05f;
			ComponentLevelStaticData.ForwardAeroFactor = 0.1f;
			ComponentLevelStaticData.SideAeroFactor = 0.5f;

			ComponentLevelStaticData.VaporizeChildrenOnDeath = true;

			ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2( 31, 30 );

			LoadBaseTexture( "dumb_bomb" );

			base.LoadStaticData();
		}

		public override bool IsMissile { get { return true; } }
		/// <summary>
		/// Both block properties return true only until the bomb is launched.
		/// </summary>
		public override bool BlockInputs { get { return !mLaunched; } }
		public override bool BlockAero { get { return !mLaunched; } }
		public override bool BlockExplosionDamageToChildren { get { return true; } }

		public override void ClientLaunch( float flareAttraction, Component target, bool hasTargetLocation, Vector2 targetLocation )
		{
			// The target arguments are not used; only flareAttraction is passed on, and the drop
			// sound plays on every call even when the bomb was already launched.
			Launch( flareAttraction );
			GimbalGameManager.SoundManager.Play3D( "missile_drop", World.Camera.Sound3DListener, SoundEmitter );
		}

		public override void Launch( float flareAttraction )
		{
			// The guard turns later calls into no-ops, so the decals, attachments and missile
			// registration are added only once.
			if( mLaunched == false )
			{
				mLaunched = true;

				mLight1 = new Strobe( 1, -3, 1, 0.6f, 0.0f, 0.12f );
				mLight1.On = true;
				mLight1.ResetTiming();
				AddGlowyDecalToThis( mLight1 );

				Color c1 = OwnerPlayer.Team.GetColor( TeamColorType.TrailStartColor );
				Color c2 = OwnerPlayer.Team.GetColor( TeamColorType.TrailEndColor );
				mIonTrailOld = new IonTrailEmitter( 0.7f, c1, c2, 1, 0, 24 );
				mIonTrailOld.EjectVelocity = 0;
				mIonTrailOld.Vapate( Gimbal.Utility.GetTimeSpanInSeconds( 5 ) );
				AddDecalToThis( mIonTrailOld );

				BombFin bomber1 = new BombFin( new Microsoft.Xna.Framework.Vector2( 0, 18 ) );
				AddAttachmentToThisNoPhysics( bomber1 );
				bomber1.IntroduceToWorld( World );

				// make bomb self-destruct if it doesn't destroy another component after a few seconds.
				AddAttachmentToThisNoPhysics( new SelfDestruct( Utility.GetTimeSpanInSeconds( 6.0f ) ) );
				
				BombThruster thruster1 = new BombThruster( new Microsoft.Xna.Framework.Vector2( 0, 0 ), 0 );
				thruster1.FunctionA = true;
				AddAttachmentToThisNoPhysics( thruster1 );
				thruster1.IntroduceToWorld( World );

				// Only the host registers the bomb as an active missile with the owning vehicle's
				// ammo manager.
				if( World.IsGameHost==true )
					OwnerVehicle.AmmoManager.AddActiveMissile( StaticData.AmmoType, this );
			}
		}

		public override void DoDamage( float dmg, Player killer, Vector2 worldPosition, Component murderWeapon, bool isCollision )
		{
			// A launched bomb dies from any damage amount; an unlaunched one passes damage to the
			// base with isCollision forced to false.
			if( mLaunched )
				Destroy();
			else
				base.DoDamage( dmg, killer, worldPosition, murderWeapon, false );
		}

		public override void DoContactDamage( GameTime gameTime, Component victim, Vector2 worldPosition, float suggestedDamageAmount )
		{
			if( mLaunched )
			{
				// hit anything
				mAblatedAmount = victim.StaticData.AblationFactor;
				// Deals a fixed 115 whatever suggestedDamageAmount is, then spins the victim with
				// a random torque between -2e6 and 2e6.
				victim.TryDoDamage( 115.0f, OwnerPlayer, worldPosition, this, false );

				victim.ApplyInstantaneousTorque( Gimbal.Utility.Random.Next_f( -2e6f, 2e6f ) );
			}
			else
			{
				// ignore vehicles
				base.DoContactDamage( gameTime, victim, worldPosition, suggestedDamageAmount );
			}
		}

		public override void DeathLogic()
		{
			if( mLaunched == true )
			{
				GimbalGameManager.SoundManager.Play3D( "shell_hit", this.World.Camera.Sound3DListener, SoundEmitter );
				// The explosion's 410 and 95 are scaled by mAblatedAmount; a victim AblationFactor
				// of 0.5 makes them 205 and 47.5.
				World.Explosions.SafeAdd( new Gimbal.Explosion( World, OwnerPlayer, this, AbsolutePosition, 410 * mAblatedAmount, 95 * mAblatedAmount, (float)( 1.5f ), true ) );

				// blarg
				for( int k = 0; k <= 10; k++ )
				{
					float endscale = 1 + Utility.Random.Next_f() * ( 2.0f - 1 );
					float radius = 1.5f;
					SpriteProperties a = new SpriteProperties();
					a.Color = new Color( 255, 255, 255, 100 );
					a.Scale = new Vector2( 1.0f * radius, 1.0f * radius );
					SpriteProperties b = new SpriteProperties();
					b.Color = new Color( 255, 200, 200, 0 );
					b.Scale = new Vector2( 2.5f * radius, 2.5f * radius );
					
					TransitionSprite t = null;
					int which = Utility.Random.Next_i( 0, 2 );
					switch( which )
					{
					case 0:
						t = new Gimbal.TransitionSprite( this.AbsolutePosition, "fireball_a", endscale, a, b ); break;
					case 1:
						t = new Gimbal.TransitionSprite( this.AbsolutePosition, "fireball_b", endscale, a, b ); break;
					case 2:
						t = new Gimbal.TransitionSprite( this.AbsolutePosition, "fireball_c", endscale, a, b ); break;
					}
					t.BoostCurve = true;
					t.IsGlowy = true;
					t.BlurOn = false;
					float speed = Utility.Random.Next_f() * 60 * radius;
					float ang = Utility.GetRandomAngle();
					t.Physics.Velocity = Vector2.Transform( new Vector2( speed, 0 ), Microsoft.Xna.Framework.Matrix.CreateRotationZ( ang ) );
					t.BlurOn = false;
					t.Physics.AngularVelocity = Gimbal.Utility.GetRandomInterval( -0.7f, 0.7f );
					t.Scale = Utility.Random.Next_f() * 0.8f;

					World.IntroduceNewParticle( t, true );
				}

				// more blarg
				for( int k = 0; k <= 10; k++ )
				{
					float endscale = 2 + Utility.Random.Next_f() * 4;
					float radius = 1.5f;
					SpriteProperties a = new SpriteProperties();
					a.Color = new Color( 30, 30, 30, 30 );
					a.Scale = new Vector2( 1.0f * radius, 1.0f * radius );
					SpriteProperties b = new SpriteProperties();
					b.Color = new Color( 30, 30, 30, 0 );
					b.Scale = new Vector2( 3.5f * radius, 3.5f * radius );
					TransitionSprite t = new Gimbal.TransitionSprite( this.AbsolutePosition, "fireball", endscale, a, b );
					t.BlurOn = false;
					float speed = Utility.Random.Next_f() * 6f * radius;
					float ang = Utility.GetRandomAngle();
					t.Physics.Velocity = Vector2.Transform( new Vector2( speed, 0 ), Microsoft.Xna.Framework.Matrix.CreateRotationZ( ang ) );
					t.BlurOn = false;
					t.Physics.AngularVelocity = Gimbal.Utility.GetRandomInterval( -0.7f, 0.7f );
					t.Scale = Utility.Random.Next_f() * 0.8f;

					World.IntroduceNewParticle( t, true );
				}
			}

			// Each Discard has to take the child out of mChildAttachments, since the loop ends
			// only when the list is empty; this runs whether or not the bomb was launched.
			while( mChildAttachments.Count > 0 )
				mChildAttachments[ 0 ].Discard();

			base.DeathLogic();
		}

		public override void Update( GameTime gameTime )
		{
			// Only on the host and only after launch is the bomb destroyed, and only when the
			// owner's primary vehicle exists and is dead.
			if( World.IsGameHost==true && mLaunched==true )
			{
				if( OwnerPlayer.PrimaryVehicle != null && OwnerPlayer.PrimaryVehicle.Alive == false )
				{
					Destroy();
				}
			}

			base.Update( gameTime );
		}
	}
}

/*
 * A missile part that sits inert on a vehicle until launched, then gains a thruster, a fin and a
 * timed self-destruct, and explodes when it dies. mLaunched drives every override: before launch
 * it blocks inputs and takes damage normally. After launch any damage destroys it, and contact
 * deals fixed damage and records the victim's ablation factor, which DeathLogic uses to scale the
 * explosion. Hit points, mass, radius and other static data are shared by all Bison instances
 * through the static Data field. On the host, a launched missile also destroys itself once its
 * owner's primary vehicle is dead.
 */
namespace Bririnia.Gimbal.Parts
{
    using System;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using Microsoft.Xna.Framework.Input;

    [Serializable]
    public sealed class Bison : Component
    {
        /// <summary>The immutable properties of this type of component. (level)</summary>
        private static ComponentStaticData Data;

		[NonSerialized]
		private BaseThruster mThruster;
		[NonSerialized]
		private Component mFin;
		[NonSerialized]
		private bool mLaunched;
        /// <summary>
        /// Scales the death explosion; it is set from the victim on contact, and the default of 1
        /// keeps the explosion at full size.
        /// </summary>
        [NonSerialized]
        private float mAblatedAmount = 1.0f;

        public Bison()
        {
        }

        public Bison(Vector2 inPos)
            :
            base(inPos)
        {
        }

        /// <summary>
        /// Returns a new instance of this part.
        /// </summary>
        protected override Component GetNewInstance()
        {
            return new Bison();
        }

        public override void VirtualBuildComponents()
        {
            base.VirtualBuildComponents();
        }

        protected override void InstantiateMembers()
        {
            base.InstantiateMembers();

            mPhysics.CoMAdjustment = new Vector2(0, -1.0f);
            
            mOuterRadius = 28;
        }

        public override void Initialize()
        {
            base.Initialize();
            // The inner radius is written into static data shared by every Bison, so each
            // Initialize rewrites the same value.
            this.ComponentLevelStaticData.InnerRadius = 36f;
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }

        protected override void LoadStaticData()
        {
            Data = new ComponentStaticData(this);
            ComponentLevelStaticData.DisplayName = "Bison";
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.VirtualBuildOnly = true;

            ComponentLevelStaticData.ChanceOfDestructionWithParent = 0.5f;

            ComponentLevelStaticData.MaxHitPoints = 70;
            ComponentLevelStaticData.OriginalPhysics.Mass = 80f;
            ComponentLevelStaticData.OriginalPhysics.Moment = 1200000f;
            ComponentLevelStaticData.AmmoType = AmmoType.Bison;
            ComponentLevelStaticData.RadarCrossSection = 3.0f;
            ComponentLevelStaticData.ForwardAeroFactor = 3f;
            ComponentLevelStaticData.SideAeroFactor = 9f;

            ComponentLevelStaticData.VaporizeChildrenOnDeath = true;

            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(65, 68 + 1);

            LoadBaseTexture("bison");

            // Thrusters have their own underglow.
            ComponentLevelStaticData.NoUnderglow = true;

            // Base loading runs last, after every value above is set.
            base.LoadStaticData();
        }

        public override bool BlockInputs
        {
            get
            {
                // True until Launch, so input blocking ends once the missile fires.
                return !mLaunched;
            }
        }

        public override bool BlockExplosionDamageToChildren
        {
            get
            {
                return true;
            }
        }

        public override bool IsMissile
        {
            get
            {
                return true;
            }
        }

		public override void ClientLaunch(float flareAttraction, Component target, bool hasTargetLocation, Vector2 targetLocation)
		{
			// Launch does nothing on a second call, but this sound plays on every call.
			Launch(flareAttraction);
			GimbalGameManager.SoundManager.Play3D("missile_fire_2", World.Camera.Sound3DListener, SoundEmitter);
		}

        public override void Launch(float flareAttraction)
        {
            if (!mLaunched)
            {
                mLaunched = true;

                // We have to add a thruster manually because VirtualBuildComponents will be called
                // again on the Torpedo when it gets sub-parts.
                mThruster = new TorpedoThruster(new Vector2(0, 35), 0);
                mThruster.Thrust = 50000;
                mThruster.BindA(new Binding(Keys.Up), true);
                mThruster.BindB(new Binding(Keys.Down), true);
                (mThruster as TorpedoThruster).LaunchSoundPlayed = true;
                // The thruster is switched on at once with thrust 50000 and bound to Up and Down.
                mThruster.FunctionA = true;
                // The thruster is attached without physics and introduced to the world by hand,
                // while the fin below goes through AddAttachmentToThis.
                AddAttachmentToThisNoPhysics(mThruster);
                mThruster.IntroduceToWorld(this.World);

                // The self-destruct time is the thruster's Fuel plus 2 passed to
                // GetTimeSpanInSeconds, so the missile outlives its fuel by that margin.
                AddAttachmentToThisNoPhysics(new SelfDestruct(Utility.GetTimeSpanInSeconds(mThruster.Fuel + 2)));

                mFin = new MissileFin(new Vector2(0, 7));
                AddAttachmentToThis(mFin);

                // Only the game host registers the missile with the owner vehicle's AmmoManager.
                if (this.World.IsGameHost)
                {
                    this.OwnerVehicle.AmmoManager.AddActiveMissile(this.StaticData.AmmoType, this);
                }
            }
        }

		public override void DoDamage(float dmg, Player killer, Vector2 worldPosition, Component murderWeapon, bool isCollision)
		{
            // After launch any damage, however small, destroys the missile outright; before launch
            // the damage goes to the base with this part as the weapon and isCollision false.
            if (mLaunched)
            {
                Destroy();
            }
            else
            {
                base.DoDamage(dmg, killer, worldPosition, this, false);
            }
        }

        public override void DoContactDamage(GameTime gameTime, Component victim, Vector2 worldPosition, float suggestedDamageAmount)
        {
            if (mLaunched)
            {
                // Kept for DeathLogic: an ablation factor of 0.5 halves the explosion to 450 and
                // 440 in its two size arguments.
                mAblatedAmount = victim.StaticData.AblationFactor;

                // Fixed 440 damage regardless of suggestedDamageAmount, plus a random spin between
                // -2,000,000 and 2,000,000.
                victim.TryDoDamage(440, this.OwnerPlayer, worldPosition, this, false);
                victim.ApplyInstantaneousTorque(Utility.Random.Next_f(-2000000f, 2000000));
            }
            else
            {
                base.DoContactDamage(gameTime, victim, worldPosition, suggestedDamageAmount);
            }
        }

        /// <summary>
        /// Called when the component has just received a killing blow. Does the finaly cleanup.
        /// </summary>
        public override void DeathLogic()
        {
            // Effects play only for a launched missile; an unlaunched one just discards its
            // children and runs the base death logic.
            if (mLaunched)
            {
                GimbalGameManager.SoundManager.Play3D("shell_hit", World.Camera.Sound3DListener, SoundEmitter);
                GimbalGameManager.SoundManager.Play3D("deep_hit", World.Camera.Sound3DListener, World.Camera.GetAdjustedSoundPosition(Physics.Position), 1, 0.5f);

                // With the default ablation of 1 the explosion gets 900 and 880.
                World.Explosions.SafeAdd(new Explosion(World, OwnerPlayer, this, AbsolutePosition, 900 * mAblatedAmount, 880 * mAblatedAmount, 4, true));

                // Eleven fireball sprites (i from 0 to 10 inclusive), each living 1 to 2 seconds,
                // growing from scale 4 to 10 while fading to transparent, and flying out at up to
                // 240 units in a random direction.
                for (int i = 0; i <= 10; ++i)
                {
                    float ttl = 1 + Utility.Random.Next_f() * 1;
                    float scaleFloat = 4;

                    SpriteProperties a = new SpriteProperties();
                    a.Color = new Color((byte)255, (byte)255, (byte)255, (byte)100);

                    a.Scale = new Vector2(1 * scaleFloat, 1 * scaleFloat);

                    SpriteProperties b = new SpriteProperties();
                    b.Color = new Color((byte)255, (byte)200, (byte)200, (byte)0);
                    b.Scale = new Vector2(2.5f * scaleFloat, 2.5f * scaleFloat);

                    TransitionSprite sp = null;
                    int choice = Utility.Random.Next_i(0, 2);
                    switch (choice)
                    {
                        case 0:
                            sp = new TransitionSprite(AbsolutePosition, "fireball_a", ttl, a, b);
                            break;
                        case 1:
                            sp = new TransitionSprite(AbsolutePosition, "fireball_b", ttl, a, b);
                            break;
                        case 2:
                            sp = new TransitionSprite(AbsolutePosition, "fireball_c", ttl, a, b);
                            break;
                    }

                    sp.BoostCurve = true;
                    sp.IsGlowy = true;
                    sp.BlurOn = false;


                    float xVelo = Utility.Random.Next_f() * 60 * scaleFloat;
                    float rndAngle = Utility.GetRandomAngle();

                    sp.Physics.Velocity = Vector2.Transform(new Vector2(xVelo, 0), Matrix.CreateRotationZ(rndAngle));

                    sp.BlurOn = false;

                    sp.Physics.AngularVelocity = Utility.GetRandomInterval(-0.7f, 0.7f);

                    sp.Scale = Utility.Random.Next_f() * 0.8f;
                    World.IntroduceNewParticle(sp, true);
                }


                // Eleven dark smoke puffs follow; they are slower (up to 24), live longer (2 to 6
                // seconds) and grow from scale 4 to 14.
                for (int i = 0; i <= 10; ++i)
                {
                    float ttl = 2 + Utility.Random.Next_f() * 4;
                    float scaleFloat = 4;

                    SpriteProperties a = new SpriteProperties();
                    a.Color = new Color((byte)30, (byte)30, (byte)30, (byte)30);

                    a.Scale = new Vector2(1 * scaleFloat, 1 * scaleFloat);

                    SpriteProperties b = new SpriteProperties();
                    b.Color = new Color((byte)30, (byte)30, (byte)30, (byte)0);
                    b.Scale = new Vector2(3.5f * scaleFloat, 3.5f * scaleFloat);


                    TransitionSprite sp = new TransitionSprite(AbsolutePosition, "fireball", ttl, a, b);

                    sp.BlurOn = false;


                    float xVelo = Utility.Random.Next_f() * 6 * scaleFloat;
                    float rndAngle = Utility.GetRandomAngle();

                    sp.Physics.Velocity = Vector2.Transform(new Vector2(xVelo, 0), Matrix.CreateRotationZ(rndAngle));

                    sp.BlurOn = false;

                    sp.Physics.AngularVelocity = Utility.GetRandomInterval(-0.7f, 0.7f);

                    sp.Scale = Utility.Random.Next_f() * 0.8f;
                    World.IntroduceNewParticle(sp, true);
                }

            }

            // The loop relies on Discard removing the child from mChildAttachments; each pass
            // takes the new first child until the list is empty, and this happens before
            // base.DeathLogic.
            while (mChildAttachments.Count > 0)

            {

                mChildAttachments[0].Discard(); 

            }

            base.DeathLogic();
        }

		public override void Update(GameTime gameTime)
		{
			// Host only: once launched, the missile is destroyed when its owner's primary vehicle
			// exists but is no longer alive; a null vehicle leaves it alone.
			if (this.World.IsGameHost && mLaunched && OwnerPlayer.PrimaryVehicle != null)
			{
				if (OwnerPlayer.PrimaryVehicle.Alive == false)
				{
					Destroy();
				}
			}

			base.Update(gameTime);
		}
    }
}

/*
 * Models a missile part that sits inert on its carrier until Launch. Launch attaches a thruster, a
 * guidance unit and a timed self-destruct, and on the host it registers the missile as an active
 * missile. The launched flag then lifts input and aero blocking, makes any damage fatal and turns
 * contact hits into fixed damage plus a random spin on the victim. A target can arrive through the
 * constructor before guidance exists, through ClientLaunch, or through Target afterwards. When a
 * launched missile dies it explodes with a size scaled by the last victim's ablation factor, and
 * its child attachments are discarded in every case.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class LRMissile : Component
    {
        public LRMissile()
            : base()
        {

        }

        /// <summary>
        /// mGuidance is only created in Launch, so this constructor holds the target until then.
        /// </summary>
        public LRMissile(Component inTarget)
            : base()
        {
            mPendingTarget = inTarget;
        }

        public LRMissile(Vector2 inPos)
            : base(inPos)
        {
        }

        protected override Component GetNewInstance()
        {
            return new LRMissile();
        }

        protected override void InstantiateMembers()
        {
            base.InstantiateMembers();
            // Set on each instance, unlike the inner radius in Initialize.
            mPhysics.CoMAdjustment = new Vector2(0, -1.0f);
            mOuterRadius = 28;
        }

        public override void Initialize()
        {
            base.Initialize();

            // InnerRadius lives in the class-wide Data, so each Initialize writes the same value
            // again for all missiles.
            ComponentLevelStaticData.InnerRadius = 28;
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
            // Assigning the static field replaces the shared settings for every LRMissile.
            Data = new ComponentStaticData(this);

            ComponentLevelStaticData.DisplayName = "Anti Ship Missile";

            ComponentLevelStaticData.OriginalPhysics = new Physics();

            ComponentLevelStaticData.VirtualBuildOnly = true;
            ComponentLevelStaticData.ChanceOfDestructionWithParent = 0.9f;
            ComponentLevelStaticData.MaxHitPoints = 30.0f;
            ComponentLevelStaticData.OriginalPhysics.Mass = 11.0f;
            ComponentLevelStaticData.OriginalPhysics.Moment = 88000.0f;
            ComponentLevelStaticData.AmmoType = AmmoType.LRMissile;
            ComponentLevelStaticData.RadarCrossSection = 3.0f;
            ComponentLevelStaticData.ForwardAeroFactor = 0.25f;
            ComponentLevelStaticData.SideAeroFactor = 10.0f;
            ComponentLevelStaticData.VaporizeChildrenOnDeath = true;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(32.0f, 32.0f);

            LoadBaseTexture("lrmissile");

            ComponentLevelStaticData.NoUnderglow = true;

            base.LoadStaticData();
        }

        /// <summary>
        /// Until Launch, both inputs and aero are blocked; after it, neither is.
        /// </summary>
        public override bool BlockInputs
        {
            get
            {
                return !mLaunched;
            }
        }

        public override bool BlockAero
        {
            get
            {
                return !mLaunched;
            }
        }

        public override bool BlockExplosionDamageToChildren
        {
            get
            {
                // Don't want this to responds to its own explosion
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

        /// <summary>
        /// Launch runs first so that mGuidance exists before the target is set. A null target keeps
        /// whatever target Launch took from the constructor. If Launch already ran, its guard skips
        /// the rebuild, and only the sound, the target and the HUD notice are applied.
        /// </summary>
        public override void ClientLaunch(float flareAttraction, Component target, bool hasTargetLocation, Vector2 targetLocation)
        {
            Launch(flareAttraction);

            GimbalGameManager.SoundManager.Play3D(Utility.GameSound.missile_drop.ToString(), World.Camera.Sound3DListener, SoundEmitter);

            if (target != null && mGuidance != null)
            {
                mGuidance.Target = target;
            }

            // Only the owning client's HUD is told about the shot.
            if (OwnerPlayer.IsClientPlayer)
            {
                GimbalGameManager.GimbalInstance.HUD.TellHUDWeFiredAMissile();
            }
        }

        public override void Launch(float flareAttraction)
        {
            // The flag makes Launch run once; any later call does nothing.
            if (!mLaunched)
            {
                mLaunched = true;

                // The thruster sits 16 units along positive Y and is bound to Up and Down; the
                // guidance below is bound to Left and Right.
                mThruster = new LRMissileThruster(new Vector2(0, 16.0f), 0);
                mThruster.BindA(new Binding(Microsoft.Xna.Framework.Input.Keys.Up), true);
                mThruster.BindB(new Binding(Microsoft.Xna.Framework.Input.Keys.Down), true);
                AddAttachmentToThisNoPhysics(mThruster);
                mThruster.IntroduceToWorld(this.World);
               
                mGuidance = new MissileGuidance(180, 1.2f, Utility.GetTimeSpanInSeconds(0.6f), false, true);
                mGuidance.BindA(new Binding(Microsoft.Xna.Framework.Input.Keys.Left), true);
                mGuidance.BindB(new Binding(Microsoft.Xna.Framework.Input.Keys.Right), true);
                // Guidance is given this thruster as its forward thruster, so steering and thrust
                // act through the same part.
                mGuidance.AddForwardThruster(mThruster);
                AddAttachmentToThisNoPhysics(mGuidance);
                mGuidance.IntroduceToWorld(this.World);
                // The pending target is set before guidance launches, so guidance starts with the
                // target given to the constructor.
                if (mPendingTarget != null)
                {
                    mGuidance.Target = mPendingTarget;
                }
                
                mGuidance.Launch(flareAttraction);
                // Self-destruct is timed at the thruster's Fuel value plus two seconds, for
                // example 8 seconds when Fuel is 6.
                AddAttachmentToThisNoPhysics(new SelfDestruct(Utility.GetTimeSpanInSeconds(mThruster.Fuel + 2)));



                // Only the host adds the missile to the owner vehicle's AmmoManager, under its
                // ammo type.
                if (World.IsGameHost)
                {
                    OwnerVehicle.AmmoManager.AddActiveMissile(StaticData.AmmoType, this);
                }
            }
        }

        /// <summary>
        /// Reads and writes go straight to mGuidance, so this property can only be used after
        /// Launch has created it.
        /// </summary>
        public Component Target
        {
            get
            {
                return mGuidance.Target;
            }

            set
            {
                mGuidance.Target = value;
            }
        }

        /// <summary>
        /// Once launched, any damage destroys the missile whatever its amount. Before that, the
        /// base handling applies, with this missile passed as the weapon.
        /// </summary>
        public override void DoDamage(float dmg, Player killer, Vector2 worldPosition, Component murderWeapon, bool isCollision)
        {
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
                // The victim's ablation factor is stored so that DeathLogic can scale the blast;
                // if no contact hit happens, it stays at 1.0.
                mAblatedAmount = victim.StaticData.AblationFactor;

                // Contact damage is always 24, whatever suggestedDamageAmount is.
                victim.TryDoDamage(24, OwnerPlayer, worldPosition, this, false);
                // Add some random torque to spin that sucker out
                victim.ApplyInstantaneousTorque(Utility.Random.Next_f(-2000000, 2000000));
            }
            else
            {
                base.DoContactDamage(gameTime, victim, worldPosition, suggestedDamageAmount);
            }
        }

        public override void DeathLogic()
        {

            if (mLaunched)
            {
                GimbalGameManager.SoundManager.Play3D(Utility.GameSound.shell_hit.ToString(), World.Camera.Sound3DListener, SoundEmitter);

                // Both blast sizes scale with the stored factor: 0.5 gives 125 and 20, and the
                // default 1.0 gives 250 and 40.
                this.World.Explosions.SafeAdd(new Bririnia.Gimbal.Explosion(World, OwnerPlayer, this, AbsolutePosition, 250 * mAblatedAmount, 40 * mAblatedAmount, 1.0f, true));
                

                // Ten glowing sparks fly in random directions at up to 60 units, and each also
                // takes up to 30% of the missile's own velocity.
                if (GimbalGameManager.ClientOptions.ShowParticles)
                {
                    for (int i = 0; i < 10; i++)
                    {
                        float scale = Utility.Random.Next_f(0.3f, 2.4f);
                        Spark particle = new Spark(AbsolutePosition,
                                                    "particle",
                                                    scale,
                                                    new Color((byte)255, (byte)238, (byte)185, (byte)255),
                                                    new Color((byte)230, (byte)97, (byte)0, (byte)0));
                        particle.IsGlowy = true;
                        particle.BlurOn = true;
                        float speed = Utility.Random.Next_f() * 60.0f;
                        float angle = Utility.GetRandomAngle();
                        particle.Physics.Velocity = Vector2.Transform(new Vector2(speed, 0), Matrix.CreateRotationZ(angle));
                        particle.Scale = Utility.Random.Next_f(0.4f, 1.1f);
                        particle.Physics.Velocity += Utility.Random.Next_f(0.0f, 0.3f) * Physics.Velocity;
                        particle.FudgeScaleWithZoomFactor = 0.1f;
                        this.World.IntroduceNewParticle(particle, true);
                    }
                }

                this.World.MakeSmallFireBall(AbsolutePosition);
            }

            // Each Discard must remove that child from mChildAttachments, because the loop ends
            // only when the list is empty. This step runs whether or not the missile launched.
            while (mChildAttachments.Count > 0)
            {
                mChildAttachments[0].Discard();
            }

            base.DeathLogic();
        }

        public override void Update(GameTime gameTime)
        {
            // On the host, a launched missile is destroyed once its owner's primary vehicle exists
            // but is no longer alive; if there is no primary vehicle, it keeps flying.
            if (World.IsGameHost && mLaunched && OwnerPlayer.PrimaryVehicle != null && !OwnerPlayer.PrimaryVehicle.Alive)
            {
                Destroy();
            }

            base.Update(gameTime);
        }

        public const float LaunchVel = 420;

        private static ComponentStaticData Data;
        
        /// <summary>
        /// None of these fields is serialized, so the launch state, the guidance, the thruster and
        /// the target exist only in the live object.
        /// </summary>
        [NonSerialized]
        private BaseThruster mThruster;
        [NonSerialized]
        private MissileGuidance mGuidance;
        [NonSerialized]
        private Component mPendingTarget;
        [NonSerialized]
        private bool mLaunched;
        [NonSerialized]
        private float mAblatedAmount = 1.0f;
    }
}

/*
 * Models a torpedo that rides inert on its carrier until Launch, then becomes a self-guided
 * missile. Launch attaches a thruster and a MissileGuidance bound to the arrow keys, and applies
 * any target given to the constructor. It starts guidance and schedules self-destruction two
 * seconds after the thruster's fuel runs out. ClientLaunch adds the drop sound and can retarget to
 * a SightSpot. After launch any damage destroys the torpedo, contact hurts the victim, and
 * DeathLogic spawns an explosion scaled by the victim's ablation factor, plus particles.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Bririnia.Crude;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class Torpedo : Component
    {
        #region Data

        public const float LaunchVel = 160.0f;

        private static ComponentStaticData Data;
        /// <summary>
        /// mGuidance and mThruster exist only after Launch. Target reads and writes mGuidance
        /// directly, so it needs Launch to have run first.
        /// </summary>
        [NonSerialized] private MissileGuidance mGuidance;
        [NonSerialized] private BaseThruster mThruster;
        [NonSerialized] private bool mLaunched;
        [NonSerialized] private Component mInitialTarget;
        /// <summary>
        /// Starts at 1, so the explosion is full size unless a contact first records the victim's
        /// AblationFactor.
        /// </summary>
        [NonSerialized] private float mAblatedAmount = 1.0f;

        #endregion

        #region Constructors

        public Torpedo()
        {
        }

        public Torpedo(Component inTarget)
        {
            // mGuidance is only created in Launch, so the target is kept until then.
            mInitialTarget = inTarget;
        }

        public Torpedo(Vector2 inPos)
            : base(inPos)
        {
        }

        #endregion

        #region Clone/Initialize

        protected override Component GetNewInstance()
        {
            return new Torpedo();
        }

        protected override void InstantiateMembers()
        {
            base.InstantiateMembers();

            mPhysics.CoMAdjustment = new Vector2(0.0f, -1.0f);
            mOuterRadius = 28.0f;
        }

        public override void Initialize()
        {
            base.Initialize();

            // InnerRadius lives in the static data shared by all torpedoes, so every Initialize
            // writes the same value, 36.
            ComponentLevelStaticData.InnerRadius = 36.0f;
        }

        #endregion

        #region Stats

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }

        protected override void LoadStaticData()
        {
            // Assigned first, because every following line writes through
            // ComponentLevelStaticData, which returns Data.
            Data = new ComponentStaticData(this);

            ComponentLevelStaticData.DisplayName = "Torpedo";
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.VirtualBuildOnly = true;

            ComponentLevelStaticData.ChanceOfDestructionWithParent = 0.9f; // breaks before destroyed
            ComponentLevelStaticData.MaxHitPoints = 35.0f;
            ComponentLevelStaticData.OriginalPhysics.Mass = 8.0f;
            ComponentLevelStaticData.OriginalPhysics.Moment = 36000.0f;
            ComponentLevelStaticData.AmmoType = AmmoType.Torpedo;
            ComponentLevelStaticData.RadarCrossSection = 4.0f;
            ComponentLevelStaticData.ForwardAeroFactor = 1.0f;
            ComponentLevelStaticData.SideAeroFactor = 7.0f;
            ComponentLevelStaticData.VaporizeChildrenOnDeath = true;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(65.0f, 64.0f);

            LoadBaseTexture("torpedo");

            ComponentLevelStaticData.NoUnderglow = true;

            base.LoadStaticData();
        }

        #endregion

        #region Behavior

        /// <summary>
        /// Before launch the torpedo blocks inputs and aerodynamics. Once launched, neither is
        /// blocked.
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
                return true;
            }
        }

        public override bool IsMissile
        {
            get { return true; }
        }

        /// <summary>
        /// Launch runs first, so a target location replaces the guidance target with a new
        /// SightSpot at that point. The HUD is told only when the owner is the local client player.
        /// </summary>
        public override void ClientLaunch(float flareAttraction, Component target, bool hasTargetLocation, Vector2 targetLocation)
        {
            Launch(flareAttraction);

            GimbalGameManager.SoundManager.Play3D("missile_drop",
                                                  World.Camera.Sound3DListener,
                                                  SoundEmitter);
            if (hasTargetLocation && mGuidance != null)
            {
                mGuidance.Target = new SightSpot(targetLocation);
            }

            if (OwnerPlayer.IsClientPlayer)
            {
                GimbalGameManager.GimbalInstance.HUD.TellHUDWeFiredAMissile();
            }
        }

        public override void Launch(float flareAttraction)
        {
            // mLaunched makes repeat calls do nothing, so the parts below are created only once.
            if (mLaunched == false)
            {
                mLaunched = true;

                // create components
                mThruster = new TorpedoThruster(new Vector2(0.0f, 21.0f), 0.0f);
                mThruster.BindA(new Binding(Keys.Up), true);
                mThruster.BindB(new Binding(Keys.Down), true);
                AddAttachmentToThisNoPhysics(mThruster);
                mThruster.IntroduceToWorld(World);

                mGuidance = new MissileGuidance(500.0f, 1.2f, Utility.GetTimeSpanInSeconds(0.4f), false, false);
                mGuidance.BindA(new Binding(Keys.Left), true);
                mGuidance.BindB(new Binding(Keys.Right), true);
                mGuidance.AddForwardThruster(mThruster);
                AddAttachmentToThisNoPhysics(mGuidance);
                mGuidance.IntroduceToWorld(World);
                // The constructor's target is applied here, the first moment guidance exists.
                if (mInitialTarget != null)
                {
                    mGuidance.Target = mInitialTarget;
                }

                mGuidance.Launch(0.0f);

                // The thruster's Fuel is taken as seconds. For example, Fuel 6 gives the torpedo
                // an 8 s lifetime.
                AddAttachmentToThisNoPhysics(new SelfDestruct(Utility.GetTimeSpanInSeconds(mThruster.Fuel + 2.0f)));

                // Only the host registers the active missile with the owner vehicle's ammo
                // manager.
                if (World.IsGameHost)
                {
                    OwnerVehicle.AmmoManager.AddActiveMissile(StaticData.AmmoType, this);
                }
            }
        }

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
        /// Once launched, any damage destroys the torpedo outright. Before launch, damage goes to
        /// the base handler, with this torpedo as the weapon and isCollision false.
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

        /// <summary>
        /// After launch, contact records the victim's AblationFactor for the explosion, deals a
        /// fixed 64 damage and adds a random torque of up to ±2,000,000.
        /// </summary>
        public override void DoContactDamage(GameTime gameTime, Component victim, Vector2 worldPosition, float suggestedDamageAmount)
        {
            if (mLaunched)
            {
                mAblatedAmount = victim.StaticData.AblationFactor;
                victim.TryDoDamage(64.0f, OwnerPlayer, worldPosition, this, false);
                victim.ApplyInstantaneousTorque(Utility.Random.Next_f(-2000000.0f, 2000000.0f));
            }
            else
            {
                base.DoContactDamage(gameTime, victim, worldPosition, suggestedDamageAmount);
            }
        }

        public override void DeathLogic()
        {
            // All effects here appear only for a launched torpedo. Explosion size scales with the
            // recorded ablation: an AblationFactor of 0.5 gives 300 and 56 in place of 600 and
            // 112.
            if (mLaunched)
            {
                GimbalGameManager.SoundManager.Play3D("shell_hit",
                                                      World.Camera.Sound3DListener,
                                                      SoundEmitter);
                GimbalGameManager.SoundManager.Play3D("deep_hit",
                                                      World.Camera.Sound3DListener,
                                                      World.Camera.GetAdjustedSoundPosition(Physics.Position),
                                                      1.0f,
                                                      0.5f);
                World.Explosions.SafeAdd(new Explosion(World, OwnerPlayer, this, AbsolutePosition, 600.0f * mAblatedAmount, 112.0f * mAblatedAmount, 1.0f, true));

                if (GimbalGameManager.ClientOptions.ShowParticles)
                {
                    int i;
                    // <= makes 17 sparks, created only when particles are enabled. Each moves at
                    // up to 60 in a random direction, plus up to 30% of the torpedo's velocity.
                    for (i = 0; i <= 16; ++i)
                    {
                        float scl = Utility.Random.Next_f(0.3f, 2.4f);
                        Spark spark = new Spark(AbsolutePosition, "particle", scl, new Color(255, 238, 185, 255), new Color(230, 97, 0, 0));
                        spark.IsGlowy = true;
                        spark.BlurOn = true;
                        float scale = Utility.Random.Next_f() * 60.0f;
                        float angle = Utility.GetRandomAngle();
                        spark.Physics.Velocity = Vector2.Transform(new Vector2(scale, 0.0f), Matrix.CreateRotationZ(angle));
                        spark.Scale = Utility.Random.Next_f(0.3f, 0.95f);
                        spark.Physics.Velocity += Utility.Random.Next_f(0.0f, 0.3f) * Physics.Velocity;
                        spark.FudgeScaleWithZoomFactor = 0.1f;
                        World.IntroduceNewParticle(spark, true);
                    }
                }

                int n;
                // 11 fireballs, each with a random fireball texture, a 1–2 s life and a speed of
                // up to 150. They are created even when particles are off.
                for (n = 0; n <= 10; ++n)
                {
                    float rand_life = 1.0f + Utility.Random.Next_f() * 1.0f;
                    var scalr = 2.5f;

                    var spr1 = new SpriteProperties();
                    spr1.Color = new Color(255, 255, 255, 100);
                    spr1.Scale = new Vector2(1.0f * scalr, 1.0f * scalr);

                    var spr2 = new SpriteProperties();
                    spr2.Color = new Color(255, 200, 200, 0);
                    spr2.Scale = new Vector2(2.5f * scalr, 2.5f * scalr);

                    TransitionSprite spark = null;
                    switch (Utility.Random.Next_i(0, 2))
                    {
                        case 0: spark = new TransitionSprite(AbsolutePosition, "fireball_a", rand_life, spr1, spr2); break;
                        case 1: spark = new TransitionSprite(AbsolutePosition, "fireball_b", rand_life, spr1, spr2); break;
                        case 2: spark = new TransitionSprite(AbsolutePosition, "fireball_c", rand_life, spr1, spr2); break;
                    }
                    spark.BoostCurve = true;
                    spark.IsGlowy = true;
                    spark.BlurOn = false;

                    float scale = Utility.Random.Next_f() * 60.0f * scalr;
                    float angle = Utility.GetRandomAngle();
                    spark.Physics.Velocity = Vector2.Transform(new Vector2(scale, 0.0f), Matrix.CreateRotationZ(angle));
                    spark.BlurOn = false;

                    spark.Physics.AngularVelocity = Utility.GetRandomInterval(-0.7f, 0.7f);
                    spark.Scale = Utility.Random.Next_f() * 0.8f;
                    World.IntroduceNewParticle(spark, true);
                }

                int j;
                // 11 grey smoke puffs with a 2–6 s life, growing 3.5 times while fading to
                // transparent, at speeds of up to 12.
                for (j = 0; j <= (10); ++j)
                {
                    float rand_life = 2.0f + Utility.Random.Next_f() * 4.0f;
                    float scalr = 2.0f;

                    var spr1 = new SpriteProperties();
                    spr1.Color = new Color(30, 30, 30, 30);
                    spr1.Scale = new Vector2(1.0f * scalr, 1.0f * scalr);

                    var spr2 = new SpriteProperties();
                    spr2.Color = new Color(30, 30, 30, 0);
                    spr2.Scale = new Vector2(3.5f * scalr, 3.5f * scalr);

                    TransitionSprite spark = new TransitionSprite(AbsolutePosition, "fireball", rand_life, spr1, spr2);
                    spark.BlurOn = false;

                    float scale = Utility.Random.Next_f() * 6.0f * scalr;
                    float angle = Utility.GetRandomAngle();
                    spark.Physics.Velocity = Vector2.Transform(new Vector2(scale, 0.0f), Matrix.CreateRotationZ(angle));
                    spark.BlurOn = false;

                    spark.Physics.AngularVelocity = Utility.GetRandomInterval(-0.7f, 0.7f);
                    spark.Scale = Utility.Random.Next_f() * 0.8f;
                    World.IntroduceNewParticle(spark, true);
                }
            }

            // Children are discarded whether launched or not, before the base death logic. The
            // loop always takes index 0, so it ends only if each Discard removes that child from
            // mChildAttachments.
            while (mChildAttachments.Count > 0)
            {
                mChildAttachments[0].Discard();
            }
            base.DeathLogic();
        }

        public override void Update(GameTime gameTime)
        {
            // On the host, a launched torpedo is destroyed once its owner's primary vehicle has
            // died.
            if (World.IsGameHost && mLaunched && OwnerPlayer.PrimaryVehicle != null && !OwnerPlayer.PrimaryVehicle.Alive)
                Destroy();

            base.Update(gameTime);
        }

        #endregion
    }
}

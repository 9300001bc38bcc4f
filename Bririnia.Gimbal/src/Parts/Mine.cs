/*
 * Defines a droppable mine part. It stays inert until Launch, which resets its age, adds a strobe
 * that starts off, a drogue, a 440-second SelfDestruct and a vapor trail, and on the host
 * registers it with the ammo manager. Three seconds after launch it arms and lights the strobe. On
 * the host an armed mine destroys itself when a player of the other team comes near with
 * ClosingSpeed below -1, and any launched mine is destroyed when its owner's primary vehicle has
 * died. At 150 seconds of age it is destroyed on any machine. Its death explosion needs it
 * launched, armed and free of friendly contact, and the explosion is scaled by the ablation factor
 * of the last part it hit.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Bririnia.Gimbal.Parts;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class Mine : Component
    {

        [NonSerialized]
        private bool mLaunched;
        [NonSerialized]
        private bool mArmed;
        [NonSerialized]
        private bool mFriendlyCollisionFlag;
        /// <summary>
        /// Multiplies both explosion figures. It stays 1 unless a launched contact records the
        /// victim's AblationFactor.
        /// </summary>
        [NonSerialized]
        private float mAblatedAmount = 1;
        [NonSerialized]
        private VaporEmitter mTrail;
        [NonSerialized]
        private Strobe mLight1;

        /// <summary>
        /// 350 squared, 122500, compared with squared distance so no square root is needed.
        /// </summary>
        const float DetonationProximitySquared = 350 * 350;
        const float ArmTimeInSeconds = 3f;
        const float LifeTimeInSeconds = 150f;

        public Mine()
            : base()
        {
        }
        public Mine(Vector2 inPos)
            : base(inPos)
        {
        }
        protected override Component GetNewInstance()
        {
            return new Mine();
        }
        protected override void InstantiateMembers()
        {
            base.InstantiateMembers();
            mPhysics.CoMAdjustment = new Vector2(0f, -1f);
            mOuterRadius = 13f;
        }
        public override void Update(GameTime gameTime)
        {
            if (World.IsGameHost)
            {
                if (mLaunched && mArmed)
                {
                    // The checked position is each player's primary vehicle core. This test runs
                    // only for launched, armed mines.
                    foreach (Player item in World.GetOtherTeam(OwnerPlayer.Team).Players)
                    {
                        // Destroy is reached only when the squared distance is under 122500 and
                        // ClosingSpeed is below -1.
                        if ((item.PrimaryVehicle.CoreComponent.AbsolutePosition - AbsolutePosition).LengthSquared() <
                            DetonationProximitySquared
                            && Physics.ClosingSpeed(Physics, item.PrimaryVehicle.CoreComponent.Physics) < -1f)
                        {
                            Destroy();
                        }
                        
                        
                    }
                }
                // Skipped when the owner has no primary vehicle at all.
                if (mLaunched && OwnerPlayer.PrimaryVehicle != null && OwnerPlayer.PrimaryVehicle.Alive == false)
                {
                    Destroy();
                }

            }
            // Outside the host block, so every machine arms the mine and lights its strobe. The
            // mLaunched check also guards mLight1, which only exists after Launch.
            if (mLaunched && !mArmed && mAge.TotalSeconds > ArmTimeInSeconds)
            {
                mArmed = true;
                mLight1.On = true;
            }
            // Launch reset mAge, so the 150 seconds run from the drop. That is well before the
            // 440-second SelfDestruct.
            if (mLaunched && mAge.TotalSeconds > LifeTimeInSeconds)
            {
                Destroy();
            }
            // The base update runs after these checks, even on a frame where Destroy was called.
            base.Update(gameTime);
        }

        public override void Initialize()
        {
            base.Initialize();
            // Written on the static record, so it changes InnerRadius for every mine.
            ComponentLevelStaticData.InnerRadius = 18;
        }
        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }
        private static ComponentStaticData Data;
        protected override void LoadStaticData()
        {
            Data = new ComponentStaticData(this);
            Data.DisplayName = "Mine";
            Data.OriginalPhysics = new Physics();
            Data.VirtualBuildOnly = true;
            Data.ChanceOfDestructionWithParent = .9f;
            Data.MaxHitPoints = 7;
            Data.OriginalPhysics.Mass = 3;
            Data.OriginalPhysics.Moment = (Data.OriginalPhysics.Mass) * 4000;
            Data.AmmoType = AmmoType.Mine;
            Data.RadarCrossSection = 0.05f;
            Data.ForwardAeroFactor = 0.5f;
            Data.SideAeroFactor = 0.5f;
            Data.VaporizeChildrenOnDeath = true;
            Data.OriginalPhysics.ImageCenterOfMass = new Vector2(32,32);
            base.LoadBaseTexture("ball_bomb");
            base.LoadStaticData();

        }

        public override bool IsMissile
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Both blocks hold only until launch: a mine still on its carrier takes no input and has
        /// no drag of its own.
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
        /// <summary>
        /// The target arguments are ignored; a client only performs the launch and plays the drop
        /// sound.
        /// </summary>
        public override void ClientLaunch(float flareAttraction, Component target, bool hasTargetLocation, Vector2 targetLocation)
        {
            Launch(flareAttraction);
            GimbalGameManager.SoundManager.Play3D("missile_drop", World.Camera.Sound3DListener, SoundEmitter);
        }
        public override void Launch(float flareAttraction)
        {
            // A second Launch does nothing, so the decals, drogue, timer and trail are never
            // duplicated.
            if (!mLaunched)
            {
                mLaunched = true;
                mAge = new TimeSpan();
                mLight1 = new Strobe(1, -3, 0.8f, 0.8f, 0f, 0.1f + 0.02f);
                mLight1.Color = OwnerPlayer.Team.GetColor(TeamColorType.TrailEndColor);
                mLight1.On = false;
                mLight1.ResetTiming();
                AddGlowyDecalToThis(mLight1);

                BombDrogue tChute = new BombDrogue(new Vector2(0, 0));
                AddAttachmentToThisNoPhysics(tChute);
                tChute.IntroduceToWorld(World);
                AddAttachmentToThisNoPhysics(new SelfDestruct(Utility.GetTimeSpanInSeconds(440f)));
                Color tStartColor = OwnerPlayer.Team.GetColor(TeamColorType.TrailStartColor);
                Color tEndColor = OwnerPlayer.Team.GetColor(TeamColorType.TrailEndColor);
                mTrail = new VaporEmitter(0.7f, tStartColor, tEndColor, 1f, 0, 0);
                mTrail.EjectVelocity = 0;
                // Vapate is called before and after the trail is attached, with 3 seconds and then
                // 1.5 seconds.
                mTrail.Vapate(Utility.GetTimeSpanInSeconds(ArmTimeInSeconds));
                AddDecalToThis(mTrail);
                mTrail.Vapate(Utility.GetTimeSpanInSeconds(ArmTimeInSeconds / 2), 0.5f);
                if (World.IsGameHost)
                {
                    // Only the host adds the mine to the ammo manager's active list, under its
                    // AmmoType.
                    OwnerVehicle.AmmoManager.AddActiveMissile(StaticData.AmmoType, this);
                }
            }
        }
        public override void DoDamage(float dmg, Player killer, Vector2 worldPosition, Component murderWeapon, bool isCollision)
        {
            // Once launched, any hit destroys it whatever the amount. Before launch it takes
            // normal damage, but isCollision is always passed as false.
            if (mLaunched)
            {
                Destroy();
                return;
            }
            base.DoDamage(dmg, killer, worldPosition, murderWeapon, false);
        }
        public override void DoContactDamage(GameTime gameTime, Component victim, Vector2 worldPosition, float suggestedDamageAmount)
        {
            if (mLaunched)
            {
                // With an AblationFactor of 0.5, the explosion figures become 275 and 56.
                mAblatedAmount = victim.StaticData.AblationFactor;
                // Applies a fixed 24 damage and a random torque within plus or minus 2,000,000.
                // Contact with a same-team part sets the flag that later stops the explosion.
                victim.TryDoDamage(24, OwnerPlayer, worldPosition, this, false);
                victim.ApplyInstantaneousTorque(Utility.Random.Next_f(-2000000f, 2000000f));
                if (OwnerPlayer.Team == victim.OwnerPlayer.Team)
                {
                    mFriendlyCollisionFlag = true;
                }
                return;
            }
            else
            {
                base.DoContactDamage(gameTime, victim, worldPosition, suggestedDamageAmount);
            }
        }
        public override void DeathLogic()
        {
            // The explosion and fireballs need all three conditions: a mine that was never
            // launched or armed, or that touched a friendly part, dies quietly.
            if (mLaunched && !mFriendlyCollisionFlag && mArmed)
            {
                World.Explosions.SafeAdd(new Explosion(World, OwnerPlayer, this, AbsolutePosition, 550 * mAblatedAmount, 112 * mAblatedAmount, 1, true));

                // Five fireballs, for i from 0 to 4. Each lasts 1 to 2 seconds and grows from 1.2
                // to 3 in its end properties.
                for (int i = 0; i <= 4; i++)
                {
                    float tDur = 1f + Utility.Random.Next_f() * 1.0f;
                    float tScale = 1.2f;
                    SpriteProperties startProperties = new SpriteProperties();
                    startProperties.Color = new Color((byte)255, (byte)255, (byte)255, (byte)100);
                    startProperties.Scale = new Vector2(1f * tScale, 1f * tScale);
                    SpriteProperties endProperties = new SpriteProperties();
                    endProperties.Color = new Color((byte)255, (byte)200, (byte)200, (byte)0);
                    endProperties.Scale = new Vector2(1.25f * 2f * tScale, 1.25f * 2f * tScale);
                    TransitionSprite tMBoom = null;
                    int rand = Utility.Random.Next_i(0, 2);
                    switch (rand)
                    {
                        case 0:
                            tMBoom = new TransitionSprite(AbsolutePosition, "fireball_a", tDur, startProperties, endProperties);
                            break;
                        case 1:
                            tMBoom = new TransitionSprite(AbsolutePosition, "fireball_b", tDur, startProperties, endProperties);
                            break;
                        case 2:
                            tMBoom = new TransitionSprite(AbsolutePosition, "fireball_c", tDur, startProperties, endProperties);
                            break;
                    }
                    tMBoom.BoostCurve = true;
                    tMBoom.BlurOn = false;
                    float tSpeed = Utility.Random.Next_f() * 60 * tScale;
                    float tAngle = Utility.GetRandomAngle();
                    tMBoom.Physics.Velocity = Vector2.Transform(new Vector2(tSpeed, 0), Matrix.CreateRotationZ(tAngle));
                    tMBoom.IsGlowy = true;
                    tMBoom.BlurOn = false;
                    tMBoom.Physics.AngularVelocity = Utility.GetRandomInterval(-0.7f, 0.7f);
                    tMBoom.Scale = Utility.Random.Next_f() * 0.8f;
                    World.IntroduceNewParticle(tMBoom, true);
                }
                // Six dark smoke puffs lasting 2 to 6 seconds, growing from 1 to 3.5 while fading
                // from alpha 30 to 0.
                for (int i = 0; i <= 5; i++)
                {
                    float tDur = 2f + Utility.Random.Next_f() * 4.0f;
                    float tScale = 1;
                    SpriteProperties startProperties = new SpriteProperties();
                    startProperties.Color = new Color((byte)30, (byte)30, (byte)30, (byte)30);
                    startProperties.Scale = new Vector2(1f * tScale, 1f * tScale);
                    SpriteProperties endProperties = new SpriteProperties();
                    endProperties.Color = new Color((byte)30, (byte)30, (byte)30, (byte)0);
                    endProperties.Scale = new Vector2(1.25f * 2.8f * tScale, 1.25f * 2.8f * tScale);
                    TransitionSprite tMBoom = new TransitionSprite(AbsolutePosition, "fireball", tDur, startProperties, endProperties);
                    tMBoom.BlurOn = false;
                    float tSpeed = Utility.Random.Next_f() * 6 * tScale;
                    float tAngle = Utility.GetRandomAngle();
                    tMBoom.Physics.Velocity = Vector2.Transform(new Vector2(tSpeed, 0), Matrix.CreateRotationZ(tAngle));
                    tMBoom.BlurOn = false;
                    tMBoom.Physics.AngularVelocity = Utility.GetRandomInterval(-0.7f, 0.7f);
                    tMBoom.Scale = Utility.Random.Next_f() * 0.8f;
                    World.IntroduceNewParticle(tMBoom, true);
                }
            }

            // Always clears the children, exploded or not. The loop ends only because each Discard
            // takes the child out of mChildAttachments.
            while (mChildAttachments.Count > 0)
            {
                mChildAttachments[0].Discard();
            }
            base.DeathLogic();
        }


    }

}

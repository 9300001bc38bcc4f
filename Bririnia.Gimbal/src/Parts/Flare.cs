/*
 * Defines a burning countermeasure part built only virtually. When built it joins World.Flares,
 * which it leaves again in cleanup, and it gets a sweeping projectile and a 12-second SelfDestruct
 * if it has none. Each Update flickers its three glowy decals at random, wears down the part it is
 * attached to, and turns StepSpawner positions into sparks. On contact it destroys itself, does 3
 * damage on the host, and attaches a fresh Flare to the victim at the contact point, so a flare
 * keeps spreading from part to part.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Bririnia.Gimbal.Parts;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class Flare : Component
    {

        [NonSerialized]
        private bool mLaunched;
        [NonSerialized]
        private BaseDecal mBaseDecal;
        [NonSerialized]
        private BaseDecal mFlareDecal;
        [NonSerialized]
        private BaseDecal mGlareDecal;
        [NonSerialized]
        private StepSpawner mStepSpawner;
        [NonSerialized]
        private SelfDestruct mSelfDestruct;
        /// <summary>
        /// Player credited with all damage this flare does, and handed on to every flare it spawns
        /// on contact. Being NonSerialized, and unset by the parameterless constructor, it can be
        /// null.
        /// </summary>
        [NonSerialized]
        private Player mOriginalFirer;

        public Flare()
            : base()
        {

        }
        /// <summary>
        /// DoContactDamage uses this constructor so a child flare keeps crediting the same firer.
        /// </summary>
        public Flare(Player originalFirer)
            : base()
        {
            mOriginalFirer = originalFirer;
        }
        /// <summary>
        /// The copy comes from the parameterless constructor, so the firer is not carried over.
        /// </summary>
        protected override Component GetNewInstance()
        {
            return new Flare();
        }
        protected override void InstantiateMembers()
        {
            base.InstantiateMembers();
            // Created here so Update can feed it a position on every frame.
            mStepSpawner = new StepSpawner(50, 3);
        }
        public override void VirtualBuildDecals()
        {
            base.VirtualBuildDecals();

            // All three decals start at alpha 0; Update turns them on and drives their alpha each
            // frame.
            mBaseDecal = new BaseDecal(Vector2.Zero, "flare_countermeasure");
            mBaseDecal.Color = new Color((byte)255, (byte)222, (byte)255);
            mBaseDecal.Alpha = 0;
            mBaseDecal.Scale = .3f;
            mBaseDecal.IsGlowy = true;
            AddGlowyDecalToThis(mBaseDecal);
            mFlareDecal = new BaseDecal(Vector2.Zero, "flare_countermeasure");
            mFlareDecal.Color = new Color((byte)255, (byte)222, (byte)255);
            mFlareDecal.Alpha = 0;
            mFlareDecal.Scale = .3f;
            mFlareDecal.IsGlowy = true;
            AddGlowyDecalToThis(mFlareDecal);
            // Held as a BaseDecal but created as a LensFlareDecal.
            mGlareDecal = new LensFlareDecal(Vector2.Zero, "engine_flare");
            mGlareDecal.Color = new Color((byte)255, (byte)250, (byte)219);
            mGlareDecal.Alpha = 0;
            mGlareDecal.Scale = .6f;
            mGlareDecal.IsGlowy = true;
            AddGlowyDecalToThis(mGlareDecal);
        }
        public override void VirtualBuildComponents()
        {
            base.VirtualBuildComponents();
            // The flare is added to World.Flares only when a world is set.
            if (World != null)
            {
                World.Flares.SafeAdd(this);
            }
            // Both checks keep a repeated build from adding a second projectile or a second
            // 12-second timer.
            if (CenterSweepingProjectile == null)
            {
                CenterSweepingProjectile = new BaseProjectile(World, Vector2.Zero, Vector2.Zero, Vector2.UnitX, OwnerPlayer, this);
            }
            if (mSelfDestruct == null)
            {
                mSelfDestruct = new SelfDestruct(new TimeSpan(0, 0, 12));
                AddAttachmentToThisNoPhysics(mSelfDestruct);
            }

        }
        public override void CleanUpAfterSelf()
        {
            World.Flares.SafeRemove(this);
            base.CleanUpAfterSelf();
        }
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            Vector2 worldPosition = AbsolutePosition;
            // One random tRand drives the whole flicker. With tRand 0.5 the flare decal gets scale
            // 0.4 and alpha 0.5, and the glare gets alpha 0.25.
            mBaseDecal.Alpha = 1;
            float tRand = Utility.Random.Next_f(0.2f, 0.7f);
            mFlareDecal.On = true;
            mFlareDecal.Scale = .3f + tRand * .2f;
            mFlareDecal.Alpha = tRand;
            mFlareDecal.Physics.Angle = Utility.GetRandomAngle();
            mGlareDecal.On = true;
            mGlareDecal.Alpha = tRand * 0.5f;
            // Burns the parent at 0.4 damage per second of game time. At 60 frames per second that
            // is about 0.0067 per frame, or about 4.8 over the 12-second life.
            if (mParentAttachment != null)
            {
                mParentAttachment.TryDoDamage((float)gameTime.ElapsedGameTime.TotalSeconds * 0.4f, mOriginalFirer, AbsolutePosition, this, false);
            }

            // The spawner advances every frame even when particles are hidden, so switching
            // particles on does not make it catch up all at once.
            mStepSpawner.Update(gameTime, worldPosition);
            if (GimbalGameManager.ClientOptions.ShowParticles)
            {
                foreach (Vector2 item in mStepSpawner.DrawList)
                {
                    float tHeat = Utility.Random.Next_f(0.3f, 2f);
                    Spark tSpark = new Spark(item, "particle", tHeat,
                        new Color((byte)255, (byte)243, (byte)115, (byte)255),
                        new Color((byte)248, (byte)123, (byte)0, (byte)0));
                    tSpark.IsGlowy = true;
                    tSpark.BlurOn = true;
                    // Each spark gets a random speed below 50 in a random direction, and starts 6
                    // units out along that same direction.
                    float tSparkSpeed = Utility.Random.Next_f() * 50;
                    float tSparkAngle = Utility.GetRandomAngle();
                    tSpark.Physics.Velocity = Vector2.Transform(new Vector2(tSparkSpeed, 0), Matrix.CreateRotationZ(tSparkAngle));
                    tSpark.Physics.Position = tSpark.Physics.Position + Vector2.Transform(new Vector2(6, 0), Matrix.CreateRotationZ(tSparkAngle));
                    tSpark.Scale = Utility.Random.Next_f(.4f, .9f);
                    World.IntroduceNewParticle(tSpark, true);
                }
            }

        }

        public override void Initialize()
        {
            base.Initialize();
            // InnerRadius is written on the static record, so it changes it for every flare.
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
            Data.DisplayName = "Flare";
            Data.OriginalPhysics = new Physics();
            Data.VirtualBuildOnly = true;
            // A value of 1 here goes with the flare being destroyed along with whatever it is
            // attached to.
            Data.ChanceOfDestructionWithParent = 1;
            Data.MaxHitPoints = 3;
            Data.OriginalPhysics.Mass = 1;
            // Moment is 4000 times the mass, which gives 4000.
            Data.OriginalPhysics.Moment = (Data.OriginalPhysics.Mass) * 4000;
            Data.RadarCrossSection = 100;
            Data.ForwardAeroFactor = .6f;
            Data.SideAeroFactor = .6f;
            Data.VaporizeChildrenOnDeath = true;
            Data.OriginalPhysics.ImageCenterOfMass = new Vector2(1, 1);
            base.LoadBaseTexture("white");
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
        /// The flare is destroyed first. Damage is then applied only on the host, while the
        /// spreading runs on every machine.
        /// </summary>
        public override void DoContactDamage(GameTime gameTime, Component victim, Vector2 worldPosition, float suggestedDamageAmount)
        {
            Destroy();
            if (World.IsGameHost)
            {
                victim.TryDoDamage(3, mOriginalFirer, AbsolutePosition, this, false);
            }
            // The contact point is converted into the victim's local coordinates so the new flare
            // sits where the hit landed. It also takes the victim's OwnerVehicle.
            if (!victim.IsPending)
            {
                worldPosition = victim.GetLocalCoordFromWorld(worldPosition);
                Component tFlare = new Flare(mOriginalFirer);
                tFlare.SetPosition(worldPosition);
                victim.SafeAddAttachmentToThis(tFlare);
                tFlare.OwnerVehicle = victim.OwnerVehicle;
            }

        }
        public override void DeathLogic()
        {

            // The fireball burst runs only when mLaunched is true; otherwise only the base death
            // logic runs.
            if (mLaunched)
            {
                // Runs 11 times, for i from 0 to 10. Each fireball lasts 1 to 2 seconds, fades
                // from alpha 100 to 0 and grows from 2.5 to 6.25 in its start and end properties.
                for (int i = 0; i <= 10; i++)
                {
                    float tDur = 1f + Utility.Random.Next_f() * 1.0f;
                    float tScale = 2.5f;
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
                    // Random drift speed below 150, in a random direction.
                    float tSpeed = Utility.Random.Next_f() * 60 * tScale;
                    float tAngle = Utility.GetRandomAngle();
                    tMBoom.Physics.Velocity = Vector2.Transform(new Vector2(tSpeed, 0), Matrix.CreateRotationZ(tAngle));
                    tMBoom.IsGlowy = true;
                    tMBoom.BlurOn = false;
                    tMBoom.Physics.AngularVelocity = Utility.GetRandomInterval(-0.7f, 0.7f);
                    tMBoom.Scale = Utility.Random.Next_f() * 0.8f;
                    World.IntroduceNewParticle(tMBoom, true);
                }
            }


            base.DeathLogic();
        }

    }

}

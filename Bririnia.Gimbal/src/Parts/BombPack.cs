using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal.Parts
{
    /// <summary>
    /// A pile of Bombs that can be remote triggered, or accidentally trigger when damaged.
    /// </summary>
    [Serializable]
    public sealed class BombPack : BaseGun, System.Runtime.Serialization.IDeserializationCallback
    {
        #region Static Member Variables
        /// <summary>
        /// The STATIC ROF; class level.
        /// </summary>
        const float ROF = 1.0f;

        /// <summary>
        /// The STATIC ComponentLevelStaticData; class level.
        /// </summary>
        private static ComponentStaticData Data;

        #endregion

        #region Member Variables

        /// <summary>
        /// Whether we've fired or not.
        /// </summary>
        [NonSerialized]
        bool mLaunched = false;

        #endregion

        #region Contructors

        /// <summary>
        /// Default Constructor.
        /// </summary>
        public BombPack() : base() { }

        /// <summary>
        /// Preferred constructor.
        /// </summary>
        /// <param name="inPos">The position this object will be constructed at.</param>
        public BombPack(Vector2 inPos) : base(inPos) { }

        /// <summary>
        /// Constructor for loading from Prefabs.
        /// </summary>
        /// <param name="inPos">The position to be at on the parent vehicle.</param>
        /// <param name="inAng">The angle to be at on the parent vehicle.</param>
        public BombPack(Vector2 inPos, float inAng) : base(inPos, inAng) { }
        
        #endregion

        #region Override Methods

        /// <summary>
        /// Instantiates empty child instances of this class.
        /// </summary>
        /// <returns>A child of this class.</returns>
        protected override Component GetNewInstance()
        {
            return new BombPack();
        }

        /// <summary>
        /// A one time method. This is used for instantiating class level members.
        /// </summary>
        /// <remarks>AbsolutePosition has not been set here. This method comes before position reference is attached.</remarks>
        protected override void InstantiateMembers()
        {
            // Base members come first; the fire control is made after them.
            base.InstantiateMembers();
            
            //Instantiate FireControl member
            mFireControl = new FireControl(ROF);
        }

        /// <summary>
        /// Gets the STATIC ComponentLevelStaticData.
        /// </summary>
        protected override ComponentStaticData ComponentLevelStaticData { get { return Data; } }

        /// <summary>
        /// A one time method. This is used for loading class level static data.
        /// </summary>
        protected override void LoadStaticData()
        {
            // Data is static and shared by all bomb packs, so every property set below affects
            // every instance.
            Data = new ComponentStaticData(this);

            ////Load data
            ComponentLevelStaticData.DisplayName = "Bomb Pack";
            ComponentLevelStaticData.Description = "Detonates on command, and when damaged. Useful for suicide roles.";
            ComponentLevelStaticData.DescFunctionA = "Detonate";

            ComponentLevelStaticData.UnitPrice = 300;
            ComponentLevelStaticData.RequiredRank = PlayerRank.Admiral;
            ComponentLevelStaticData.EditorROF = ROF;
            ComponentLevelStaticData.EditorDamage = 140;



            //Physics
            ComponentLevelStaticData.OriginalPhysics = new Physics();

            // One charge and no ammo type: firing destroys the part.
            ComponentLevelStaticData.AmmoType = AmmoType.None;
            ComponentLevelStaticData.MaxAmmo = 1;

            ComponentLevelStaticData.MaxHitPoints = 10;
            ComponentLevelStaticData.OriginalPhysics.Mass = 25f;
            ComponentLevelStaticData.OriginalPhysics.Moment = 100000f;
            ComponentLevelStaticData.RadarCrossSection = 0.4f;
            ComponentLevelStaticData.RCSBoostOnUsage = 3f;

            ComponentLevelStaticData.ForwardAeroFactor = 3f;
            ComponentLevelStaticData.SideAeroFactor = 3f;

            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(32, 32);


            //Load Resources
            LoadBaseTexture("bomb_pack");


            // Base loading runs last, after all fields and the texture are set.
            base.LoadStaticData();
        }

        public override void DeathLogic()
        {
            base.DeathLogic();

            // mLaunched is set only in FireA, so a pack destroyed by damage makes the smaller
            // explosion (300, 70) and a triggered one the larger (600, 140). The field is not
            // serialized, so it is false after deserialization.
            if (mLaunched)
            {
                World.Explosions.SafeAdd(new Explosion(World, OwnerPlayer, this, AbsolutePosition, 600f, 140f, 1f, true));
            }
            else
            {
                World.Explosions.SafeAdd(new Explosion(World, OwnerPlayer, this, AbsolutePosition, 300f, 70f, 1f, true));
            }
            

            // The inclusive bound spawns 11 fireballs, not 10.
            for (int i = 0; i <= 10; i++)
            {
                float lifespan = 1f + Utility.Random.Next_f() * 1f;

                float multi = 2.5f;

                SpriteProperties sp = new SpriteProperties();
                sp.Color = new Color(255, 255, 255, 100);
                sp.Scale = new Vector2(1f * multi, 1f * multi);

                SpriteProperties endsp = new SpriteProperties();
                endsp.Color = new Color(255, 200, 200, 0);
                endsp.Scale = new Vector2(2.5f * multi, 2.5f * multi);
                
                TransitionSprite flame = null;

                // Whether seed_index can be 2 depends on whether Next_i's upper bound is
                // inclusive; if it never is, "fireball_c" is never chosen. flame below is
                // dereferenced without a null check.
                int seed_index = Utility.Random.Next_i(0, 2);

                switch (seed_index)
                {
                    case 0:
                        flame = new TransitionSprite(AbsolutePosition,
                            "fireball_a",
                            lifespan,
                            sp,
                            endsp);
                        break;
                    case 1:
                        flame = new TransitionSprite(AbsolutePosition,
                            "fireball_b",
                            lifespan,
                            sp,
                            endsp);
                        break;
                    case 2:
                        flame = new TransitionSprite(AbsolutePosition,
                            "fireball_c",
                            lifespan,
                            sp,
                            endsp);
                        break;
                }

                

                flame.BoostCurve = true;

                flame.IsGlowy = true;
                flame.BlurOn = false;

                // Speeds range over 0..150 (60 * 2.5) in a random direction.
                float offset_vel = Utility.Random.Next_f() * 60f * multi;
                float offset_dir = Utility.GetRandomAngle();

                flame.Physics.Velocity = Vector2.Transform(
                    new Vector2(offset_vel, 0),
                    Matrix.CreateRotationZ(offset_dir));

                flame.BlurOn = false;

                flame.Physics.AngularVelocity = Utility.GetRandomInterval(-0.7f, 0.7f);
                flame.Scale = Utility.Random.Next_f() * 0.8f;

                World.IntroduceNewParticle(flame, true);

            }//end for i

            // Second pass of 11 slow, faint smoke puffs, with speeds of 0..12.
            for (int i = 0; i <= 10; i++)
            {
                float lifespan = 2f + Utility.Random.Next_f() * 4f;

                float multi = 2f;

                SpriteProperties sp = new SpriteProperties();
                sp.Color = new Color(30, 30, 30, 30);
                sp.Scale = new Vector2(1f * multi, 1f * multi);

                SpriteProperties endsp = new SpriteProperties();
                endsp.Color = new Color(30, 30, 30, 0);
                endsp.Scale = new Vector2(3.5f * multi, 3.5f * multi);

                TransitionSprite flame = new TransitionSprite(AbsolutePosition,
                    "fireball",
                    lifespan,
                    sp,
                    endsp);
                

                flame.BlurOn = false;

                float offset_vel = Utility.Random.Next_f() * 6f * multi;
                float offset_dir = Utility.GetRandomAngle();

                flame.Physics.Velocity = Vector2.Transform(
                    new Vector2(offset_vel, 0),
                    Matrix.CreateRotationZ(offset_dir));

                flame.BlurOn = false;

                flame.Physics.AngularVelocity = Utility.GetRandomInterval(-0.7f, 0.7f);
                flame.Scale = Utility.Random.Next_f() * 0.8f;

                World.IntroduceNewParticle(flame, true);


            }//end for i

        }//end DeathLogic()

        /// <summary>
        /// Destroy runs the death logic, which reads mLaunched, so the flag must be set first.
        /// </summary>
        public override void FireA(GameTime gameTime)
        {
            mLaunched = true;

            Destroy();
        }


        
        #endregion
    }
}

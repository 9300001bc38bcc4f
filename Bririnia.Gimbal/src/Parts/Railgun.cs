/*
 * A gun part that fires one RailShot per shot at the rate in ROF. InstantiateMembers sets the
 * muzzle point and fire control, VirtualBuildDecals builds the team-tinted muzzle flash, and
 * LoadStaticData fills the static data shared by all railguns. FireA carries out a shot: it plays
 * the sound, flashes the muzzle, applies spread to the angle, spawns the projectile at the rotated
 * muzzle point, adds optional sparks and camera shake, and then applies recoil. FireB does
 * nothing.
 */
namespace Bririnia.Gimbal.Parts
{
    [System.Serializable()]
    public sealed class Railgun : BaseGun, System.Runtime.Serialization.IDeserializationCallback
    {
        /// <summary>
        /// The same value feeds FireControl, the muzzle flash and the editor's EditorROF, so
        /// changing it here keeps all three in step.
        /// </summary>
        private const float ROF = 0.9f;

        private static ComponentStaticData Data;

        /// <summary>
        /// Not serialized, so it is null until VirtualBuildDecals rebuilds it; FireA checks for
        /// that.
        /// </summary>
        [System.NonSerialized]
        private ImprovedMuzzleFlash mMuzzleFlash;


		public Railgun()
		{ }

        public Railgun(Microsoft.Xna.Framework.Vector2 inPos)
            :base(inPos)
        { }

        public Railgun(Microsoft.Xna.Framework.Vector2 inPos, float inAng)
            : base(inPos, inAng)
        { }

        
        protected override Component GetNewInstance()
        { return new Railgun(); }

        protected override ComponentStaticData ComponentLevelStaticData { get { return Data; } }


        protected override void InstantiateMembers()
        {
            base.InstantiateMembers();
            // Local offset of the muzzle, 28 units along negative Y; FireA rotates it by the
            // firing angle to get the spawn point.
            mMuzzlePoint = new Microsoft.Xna.Framework.Vector2(-0f, -28f);

            mFireControl = new FireControl(ROF);
        }

        public override void VirtualBuildDecals()
        {
            base.VirtualBuildDecals();

            mMuzzleFlash = new ImprovedMuzzleFlash(0f, -27f, 0.1f, ROF, true);

            // Without an owner the flash keeps its default color; otherwise it takes the team's
            // trail end color at 60% brightness.
            if (this.OwnerPlayer != null)
                mMuzzleFlash.SetColor(Utility.MultiplyColorBrightness(this.OwnerPlayer.Team.GetColor(TeamColorType.TrailEndColor), 0.6f));

            AddGlowyDecalToThis(mMuzzleFlash);
        }


        protected override void LoadStaticData()
        {
            Data = new ComponentStaticData(this);

            this.ComponentLevelStaticData.DisplayName = "Railgun";
            this.ComponentLevelStaticData.Description = "The Railgun uses an electric field to propel a carbon/copper alloy projectile down the barrel at extremely high speed. The projectile carries no explosive, relying on its formidable kinetic energy at impact to inflict damage.";
            this.ComponentLevelStaticData.DescFunctionA = "Fire";
            this.ComponentLevelStaticData.UnitPrice = 520;
            this.ComponentLevelStaticData.RequiredRank = PlayerRank.Commander;

            this.ComponentLevelStaticData.EditorROF = ROF;
            this.ComponentLevelStaticData.EditorDamage = 105;

			this.ComponentLevelStaticData.OriginalPhysics = new Physics();

			this.ComponentLevelStaticData.AmmoType = AmmoType.RailShot;
            this.ComponentLevelStaticData.MaxAmmo = 22;
            this.ComponentLevelStaticData.ProjectileSpread = 0.005f;

            this.ComponentLevelStaticData.MaxHitPoints = 22f;
            this.ComponentLevelStaticData.OriginalPhysics.Mass = 18f;
            this.ComponentLevelStaticData.OriginalPhysics.Moment = 100000f;
			this.ComponentLevelStaticData.RadarCrossSection = 0.15f;
			this.ComponentLevelStaticData.RCSBoostOnUsage = 3f;
            this.ComponentLevelStaticData.ForwardAeroFactor = 1f;
            this.ComponentLevelStaticData.SideAeroFactor = 1f;
            this.ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Microsoft.Xna.Framework.Vector2(32f, 35f);

            LoadBaseTexture("gun_six");

            base.LoadStaticData();
        }        

        public override void FireA(Microsoft.Xna.Framework.GameTime gameTime)
        {
            base.FireA(gameTime);

            GimbalGameManager.SoundManager.Play3D("railgun",
                this.World.Camera.Sound3DListener,
                this.SoundEmitter);

            if (mMuzzleFlash != null)
                mMuzzleFlash.Flash(gameTime);
            
            float firingAngle = this.AbsoluteAngle;
            // Spread is added as a random offset scaled by ProjectileSpread: a value of 1 from
            // GetNetSyncedRandomishFloat would turn the shot by 0.005 radians.
            firingAngle += GetNetSyncedRandomishFloat() * StaticData.ProjectileSpread;

            // Direction and muzzle offset are both rotated by the same spread-adjusted angle, so
            // the shot leaves from the point it is aimed along.
            Microsoft.Xna.Framework.Vector2 dirToTarget = Microsoft.Xna.Framework.Vector2.Transform(Physics.Forward,
                Microsoft.Xna.Framework.Matrix.CreateRotationZ(firingAngle));

            Microsoft.Xna.Framework.Vector2 muzzlePos = this.AbsolutePosition + Microsoft.Xna.Framework.Vector2.Transform(this.mMuzzlePoint,
                Microsoft.Xna.Framework.Matrix.CreateRotationZ(firingAngle));

            // The projectile starts with the velocity of the root attachment, so it inherits the
            // whole vehicle's motion.
            BaseProjectile newProjectile = new RailShot(
                this.World,
                muzzlePos, this.RootParentAttachment.Physics.Velocity,
                dirToTarget, 
                this.OwnerPlayer, this);

            // Matches the projectile's drawn angle to its flight direction.
            newProjectile.Physics.Angle = firingAngle;

            FireBullet(newProjectile, gameTime);

            // Sparks are created only when particles are enabled and the gun is within 100 units
            // of the view frustum.
            if (GimbalGameManager.ClientOptions.ShowParticles && this.World.Camera.GetIsInViewFrustum(
                this.AbsolutePosition, 100f))
            {
                int particles = Utility.Random.Next_i(1, 3);


                for (int i = 0; i < particles; i++)
                {
                    float scale = Utility.Random.Next_f(0.2f, 1.2f);
                    // Each spark fades from white toward the team's trail end color with zero
                    // alpha.
                    Spark spark = new Spark(muzzlePos, "particle", scale,
                        Microsoft.Xna.Framework.Graphics.Color.White, new Microsoft.Xna.Framework.Graphics.Color(
                        this.OwnerPlayer.Team.GetColor(TeamColorType.TrailEndColor), (byte)0));

                    spark.BlurOn = true;
                    spark.IsGlowy = true;
                    spark.WanderOn = true;
                    spark.WanderBoost = 1f;

                    // Sparks fly along the shot direction at 200 to 2000 on top of the vehicle's
                    // velocity.
                    spark.Physics.Velocity = this.RootParentAttachment.Physics.Velocity + dirToTarget * Utility.Random.Next_f(200f,
                        2000f);

                    spark.FudgeScaleWithZoomFactor = 0.1f;

                    spark.Scale = Utility.Random.Next_f(0.2f, 0.7f);


                    // Adds a further 0 to 30% of this part's own velocity.
                    spark.Physics.Velocity += Utility.Random.Next_f(0f, 0.3f) * this.Physics.Velocity;

                    this.World.IntroduceNewParticle(spark);
                }
            }

            // Shakes the camera only when it is following the vehicle this gun is on.
            if (this.World.Camera.Target == this.RootParentAttachment)
                this.World.Camera.Shake(1f);

            // Recoil is applied after the projectile has been handed to FireBullet.
            newProjectile.DoRecoil(this);

            GimbalGameManager.SoundManager.Stop(mCueFireA);
        }

        public override void FireB(Microsoft.Xna.Framework.GameTime gameTime)
        {
            //nothing
        }
    }
}

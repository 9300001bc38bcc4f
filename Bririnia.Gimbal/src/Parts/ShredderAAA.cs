//-----------------------------------------------------------------------------
// ShredderAAA.cs
//-----------------------------------------------------------------------------
using System;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal.Parts
{
    /// <summary>
    /// A burst-firing gun part that shoots Airburst rounds with a small spread. Each shot adds
    /// smoke, a muzzle flash, spent shells and camera shake. Its static data lives in one
    /// class-wide field.
    /// </summary>
    [Serializable]
    public sealed class ShredderAAA : BaseGun
    {
        public ShredderAAA()
            : base()
        {
        }

        public ShredderAAA(Vector2 inPos)
            : base(inPos)
        {
        }

        public ShredderAAA(Vector2 inPos, float inAng)
            : base(inPos, inAng)
        {
        }

        protected override Component GetNewInstance()
        {
            return new ShredderAAA();
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get
            {
                return Data;
            }
        }

        protected override void InstantiateMembers()
        {
            base.InstantiateMembers();

            // This muzzle point, in the gun's own frame, is reused for the smoke emitter and for
            // the spawn position of each shot.
            mMuzzlePoint = new Vector2(1.0f, -20.0f);

            // Both rate arguments use the same ROF constant that the editor shows.
            mFireControl = new BurstFireControl(ROF, ROF, 3, 0.5f, false);
        }

        public override void VirtualBuildDecals()
        {
            base.VirtualBuildDecals();

            // The muzzle flash is built here rather than in InstantiateMembers, which is why FireA
            // checks it for null before flashing.
            mMuzzleFlash = new ImprovedMuzzleFlash(2.0f, -18.0f, 0.1f, 0.7f, true);
            AddGlowyDecalToThis(mMuzzleFlash);

            mSmoke = new VaporEmitter(0.2f, 1.0f, mMuzzlePoint.X, mMuzzlePoint.Y);
            AddDecalToThis(mSmoke);
        }

        protected override void LoadStaticData()
        {
            Data = new ComponentStaticData(this);

            ComponentLevelStaticData.DisplayName = "AB4 \"Shredder\"";
            ComponentLevelStaticData.ShortDisplayName = "Shredder";
            ComponentLevelStaticData.Description = "The AB4 autoloading cannon fires an air-burst round, which is capable of remote detonation when in proximity to a known enemy vehicle. The AB4 is well suited to neutralizing fast moving airborn threats including bombs and missiles, when paired with an appriate sensor suite.";
            ComponentLevelStaticData.DescFunctionA = "Fire";

            ComponentLevelStaticData.UnitPrice = 160;
            ComponentLevelStaticData.EditorROF = ROF;
            ComponentLevelStaticData.EditorDamage = 20;

            ComponentLevelStaticData.OriginalPhysics = new Physics();

            ComponentLevelStaticData.AmmoType = AmmoType.AirBurst;
            ComponentLevelStaticData.MaxAmmo = 60;
            // This spread is multiplied by a per-shot value in FireA to offset the firing angle.
            ComponentLevelStaticData.ProjectileSpread = 0.03f;
            ComponentLevelStaticData.MaxHitPoints = 12.0f;
            ComponentLevelStaticData.OriginalPhysics.Mass = 6.0f;
            ComponentLevelStaticData.OriginalPhysics.Moment = 20000.0f;
            ComponentLevelStaticData.RadarCrossSection = 0.1f;
            ComponentLevelStaticData.RCSBoostOnUsage = 0.5f;
            ComponentLevelStaticData.ForwardAeroFactor = 1.0f;
            ComponentLevelStaticData.SideAeroFactor = 1.0f;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(25.0f, 23.0f);

            LoadBaseTexture("blunderbuss");


            base.LoadStaticData();
        }

        public override void FireA(GameTime gameTime)
        {
            base.FireA(gameTime);

            GimbalGameManager.SoundManager.Play3D("shredderaaa", World.Camera.Sound3DListener, SoundEmitter);


            if (mMuzzleFlash != null)
            {
                mMuzzleFlash.Flash(gameTime);
            }

            float angle = AbsoluteAngle;
            // The spread draws from GetNetSyncedRandomishFloat, while the smoke and shell effects
            // below draw from Utility.Random.
            angle += GetNetSyncedRandomishFloat() * StaticData.ProjectileSpread;
            // Physics.Forward and the muzzle point are both rotated by this same spread-adjusted
            // angle.
            Vector2 velAdjustment = Vector2.Transform(Physics.Forward, Matrix.CreateRotationZ(angle));

            Vector2 pos = AbsolutePosition +
                Vector2.Transform(mMuzzlePoint, Matrix.CreateRotationZ(angle));
            
            // The round starts with the root vehicle's velocity, and velAdjustment is passed
            // separately.
            BaseProjectile bullet = new Airburst(World,
                                                pos,
                                                RootParentAttachment.Physics.Velocity,
                                                velAdjustment,
                                                OwnerPlayer,
                                                this);
            bullet.Physics.Angle = angle;


            FireBullet(bullet, gameTime);

            // The smoke gets 30% of the vehicle's velocity plus 20 units along velAdjustment.
            // kickScale, a random value from 0 up to 25, fills its last two size arguments, one at
            // a fifth of its value and one at full value.
            float RandomOffset = 5;
            float baseKick = 20;
            float kickScale = Utility.Random.Next_f() * 25.0f;

            Spark smoke = new Spark(pos, "smoke", RandomOffset,
                               new Color((byte)255, (byte)255, (byte)255, (byte)100),
                                     new Color((byte)255, (byte)255, (byte)255, (byte)0),
                               kickScale * 0.2f, kickScale);
            smoke.On = true;

            smoke.Physics.Velocity = RootParentAttachment.Physics.Velocity * 0.3f;
            smoke.Physics.Velocity += velAdjustment * baseKick;
            World.IntroduceNewParticle(smoke, true);

            // Spent shells spawn only when the gun is in the camera view, with a margin of 10, and
            // the camera Z is above -3.
            if (World.Camera.GetIsInViewFrustum(AbsolutePosition, 10) && World.Camera.Z > -3)
            {
                FallingSprite sprite = new FallingSprite(AbsolutePosition, "spent_shell");
                sprite.WanderOn = false;
                sprite.Physics.Position += Vector2.Transform(Vector2.UnitX * 3, Matrix.CreateRotationZ(AbsoluteAngle));
                sprite.Scale = 0.9f;
                sprite.Physics.Angle = AbsoluteAngle;
                sprite.Physics.AngularVelocity = Utility.Random.Next_f(4, 14);
                sprite.Physics.Velocity = AbsoluteVelocity;
                // The shell is thrown 50 to 110 units along negative Y, rotated to the gun angle
                // plus 1.3 radians. A random radial push of up to 20 is then added.
                sprite.Physics.Velocity += Vector2.Transform(-Vector2.UnitY * Utility.Random.Next_f(50, 110), Matrix.CreateRotationZ(AbsoluteAngle + 1.3f));
                sprite.Physics.Velocity += Utility.GetRandomRadialVelocity(20.0f);
                World.IntroduceNewParticle(sprite);
            }


            // The camera shakes only when it is following this gun's root vehicle.
            if (World.Camera.Target == RootParentAttachment)
            {
                World.Camera.Shake(0.5f);
            }

            // Recoil is applied last, after the round has been handed to FireBullet.
            bullet.DoRecoil(this);
        }

        /// <summary>
        /// Shared by both fire-control rates and EditorROF, so changing it changes the real rate
        /// and the rate shown in the editor together.
        /// </summary>
        private const float ROF = 9.0f;

        private static ComponentStaticData Data;

        [NonSerialized]
        private ImprovedMuzzleFlash mMuzzleFlash;
    }
}

/*
 * Heavy laser weapon. FireA spawns a HeavyLaserBeam at the muzzle, registers it with the world and
 * keeps it in mActiveBeams. Each Update re-aims every tracked beam to the gun's current muzzle and
 * facing, then drops dead beams. On death, every tracked beam is marked not alive. Channel B does
 * nothing.
 */
using System;
using System.Runtime.Serialization;
using Bririnia.Crude;
using Microsoft.Xna.Framework;
using System.Collections.Generic;


namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class HeavyLaserGun : BaseGun, IDeserializationCallback
    {
        /// <summary>
        /// Shots per second, used by the fire control and shown in the editor. A value of 0.3 gives
        /// about 3.33 s between shots.
        /// </summary>
        const float ROF = .3f;

        static ComponentStaticData Data;

        /// <summary>
        /// Not serialized, so it is rebuilt in InstantiateMembers.
        /// </summary>
        [NonSerialized]
        List<BaseLaserBeam> mActiveBeams;

        public HeavyLaserGun() { }
        public HeavyLaserGun(Vector2 inPos)
            : base(inPos)
        { }
        public HeavyLaserGun(Vector2 inPos, float inAng)
            : base(inPos, inAng)
        {
        }

        protected override Component GetNewInstance() 
        {
            return new HeavyLaserGun();
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }

        protected override void InstantiateMembers()
        {
            base.InstantiateMembers();

            mActiveBeams = new List<BaseLaserBeam>();

            // Local muzzle offset, which is rotated by the gun's absolute angle whenever it is
            // used.
            mMuzzlePoint = new Vector2(-0, -22);
            mFireControl = new FireControl(ROF);
        }

        protected override void LoadStaticData()
        {
            Data = new ComponentStaticData(this);

            ComponentLevelStaticData.DisplayName = "Heavy Laser";
            ComponentLevelStaticData.Description = "The Heavy Laser is an extraordinarily powerful weapon capable of projecting a focused beam of energy several miles downrange. The beam vaporizes armor and equipment in milliseconds. This weapon's bulk makes it best suited for larger platforms.";
            ComponentLevelStaticData.DescFunctionA = "Fire";
            ComponentLevelStaticData.UnitPrice = 850;
            ComponentLevelStaticData.RequiredRank = PlayerRank.Commodore;

            ComponentLevelStaticData.EditorROF = ROF;
            ComponentLevelStaticData.EditorDamage = 300;

            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.AmmoType = AmmoType.EnergyCharge;
            ComponentLevelStaticData.MaxAmmo = 12;
            ComponentLevelStaticData.ProjectileSpread = .001f;
            ComponentLevelStaticData.MaxHitPoints = 30;
            ComponentLevelStaticData.OriginalPhysics.Mass = 60;
            ComponentLevelStaticData.OriginalPhysics.Moment = 360000;
            ComponentLevelStaticData.RadarCrossSection = .4f; 
            ComponentLevelStaticData.RCSBoostOnUsage = 4.5f;
            ComponentLevelStaticData.ForwardAeroFactor = 2f;
            ComponentLevelStaticData.SideAeroFactor = 2f;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(32, 29);

            LoadBaseTexture("laser_wun");

            base.LoadStaticData();
        }

        /// <summary>
        /// Beams marked dead here are pruned from the list by the RemoveAll in Update.
        /// </summary>
        public override void DeathLogic()
        {
            foreach (BaseLaserBeam beam in mActiveBeams)
            {
                beam.Alive = false;
            }
        }

        public override void FireA(GameTime gameTime)
        {
            base.FireA(gameTime);

            GimbalGameManager.SoundManager.Play3D("heavylaser", this.World.Camera.Sound3DListener, SoundEmitter);

            float absAngle = AbsoluteAngle;
            // At angle 0 the muzzle sits 22 units toward −y from the gun's absolute position, and
            // the offset turns with the gun.
            Vector2 muzzlePos = AbsolutePosition + Vector2.Transform(mMuzzlePoint, Matrix.CreateRotationZ(absAngle));
            Vector2 fireDir = Vector2.Transform(Physics.Forward, Matrix.CreateRotationZ(absAngle));

            BaseLaserBeam beam = new HeavyLaserBeam(World, muzzlePos, fireDir, OwnerPlayer, this);
            // The beam is registered with the world and also kept here so the gun can steer it
            // each frame.
            World.LaserBeams.SafeAdd(beam);
            mActiveBeams.Add(beam);
        }

        public override void FireB(GameTime gameTime)
        {
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Every tracked beam is snapped to the current muzzle and direction before its Update
            // call, so it follows the gun as the gun turns.
            foreach (BaseLaserBeam beam in mActiveBeams)
            {
                float absAngle = AbsoluteAngle;
                Vector2 muzzlePos = AbsolutePosition + Vector2.Transform(mMuzzlePoint, Matrix.CreateRotationZ(absAngle));
                Vector2 fireDir = Vector2.Transform(Physics.Forward, Matrix.CreateRotationZ(absAngle));

                beam.Physics.Position = muzzlePos;
                beam.BeamDirection = fireDir;
                beam.Update(gameTime);
            }

            // Pruning happens after the loop, because removing from a List during foreach throws.
            mActiveBeams.RemoveAll(item => !item.Alive);
        }
    }
}

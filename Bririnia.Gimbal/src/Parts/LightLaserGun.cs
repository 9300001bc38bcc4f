/*
 * A light laser part whose beams stay attached to its muzzle. Each fire creates a beam, stages it
 * into the world's laser list through SafeAdd and also tracks it locally. On each Update the gun
 * moves every tracked beam to the current muzzle position and facing, updates it, and forgets
 * beams that have died. When the gun dies, every tracked beam is killed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class LightLaserGun : BaseGun, IDeserializationCallback
    {
        /// <summary>
        /// Fire rate given to FireControl and shown in the editor.
        /// </summary>
        private const float ROF = 1.4f;
        private static ComponentStaticData Data;

        /// <summary>
        /// Beams fired by this gun that are still alive; not serialized, and recreated in
        /// InstantiateMembers.
        /// </summary>
        [NonSerialized]
        private List<BaseLaserBeam> mActiveBeams;

        public LightLaserGun() : base() { }
        public LightLaserGun(Vector2 inPos) : base(inPos) { }
        public LightLaserGun(Vector2 inPos, float inAng) : base(inPos, inAng) { }

        protected override Component GetNewInstance()
        {
 	        return new LightLaserGun();
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }

        protected override void InstantiateMembers()
        {
            base.InstantiateMembers();
            mActiveBeams = new List<BaseLaserBeam>();
            mMuzzlePoint = new Vector2(1, -13);
            mFireControl = new FireControl(ROF);
        }

        protected override void LoadStaticData()
        {
            Data = new ComponentStaticData(this);


            ComponentLevelStaticData.DisplayName = "Light Laser";
            ComponentLevelStaticData.Description = "This lightweight laser weapon is effective effective " +
                    "against ordnance and fast moving targets. Just let your opponent try to " +
                    "dodge something travelling at c.";
            ComponentLevelStaticData.DescFunctionA = "Fire";
            ComponentLevelStaticData.UnitPrice = 280;
            ComponentLevelStaticData.RequiredRank = PlayerRank.Commander;

            // FireControl
            ComponentLevelStaticData.EditorROF = ROF;
            ComponentLevelStaticData.EditorDamage = 27;

            ComponentLevelStaticData.OriginalPhysics = new Physics();

            ComponentLevelStaticData.AmmoType = AmmoType.EnergyCharge;
            ComponentLevelStaticData.MaxAmmo = 20;
            ComponentLevelStaticData.ProjectileSpread = .001f;

            ComponentLevelStaticData.MaxHitPoints = 12;

            ComponentLevelStaticData.OriginalPhysics.Mass = 13;
            ComponentLevelStaticData.OriginalPhysics.Moment = 60000;

            ComponentLevelStaticData.RadarCrossSection = 0.1f;
            ComponentLevelStaticData.RCSBoostOnUsage = 4.5f;

            ComponentLevelStaticData.ForwardAeroFactor = 1f;
            ComponentLevelStaticData.SideAeroFactor = 1f;

            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(32, 34);
            LoadBaseTexture("laser_too");

            base.LoadStaticData();
        }

        /// <summary>
        /// Kills every beam still active, then runs the base DeathLogic.
        /// </summary>
        public override void DeathLogic()
        {
            foreach (BaseLaserBeam b in mActiveBeams)
                b.Alive = false;
            base.DeathLogic();
        }

        public override void FireA(GameTime gameTime)
        {
            base.FireA(gameTime);
            GimbalGameManager.SoundManager.Play3D("lightlaser", World.Camera.Sound3DListener, SoundEmitter);

            float fireAngle = AbsoluteAngle;
            // The muzzle offset is rotated by the gun's absolute angle and added to its world
            // position, giving the beam origin in world space.
            Vector2 muzzlePos = AbsolutePosition + Vector2.Transform(mMuzzlePoint, Matrix.CreateRotationZ(fireAngle));
            Vector2 dir = Vector2.Transform(Physics.Forward, Matrix.CreateRotationZ(fireAngle));

            BaseLaserBeam bullet = new LightLaserBeam(World, muzzlePos, dir, OwnerPlayer, this);
            // SafeAdd only stages the beam; it joins the world list on that list's next Flush.
            World.LaserBeams.SafeAdd(bullet);
            mActiveBeams.Add(bullet);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Beams are re-anchored every frame before their own update, so they follow the gun as
            // the vehicle moves or turns.
            foreach (BaseLaserBeam laserBeam in mActiveBeams)
            {
                float fireAngle = AbsoluteAngle;
                Vector2 muzzlePos = AbsolutePosition + Vector2.Transform(mMuzzlePoint, Matrix.CreateRotationZ(fireAngle));
                Vector2 dir = Vector2.Transform(Physics.Forward, Matrix.CreateRotationZ(fireAngle));
                laserBeam.Physics.Position = muzzlePos;
                laserBeam.BeamDirection = dir;
                laserBeam.Update(gameTime);
            }

            // Pruning happens after the loop because removing from the list during foreach would
            // throw.
            mActiveBeams.RemoveAll(item => !item.Alive);
        }
    }
}

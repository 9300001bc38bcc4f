    /*
     * Drives a missile's engine: a thruster limited to virtual builds, with an InstantSpooler and
     * 17000 thrust, that ignores damage unless it is the core component. VirtualBuildDecals
     * creates its decals: thrust sprite, lens flare, vapor and flame emitters. Each Update
     * switches them from the spooler output, along with spark particles, a launch cue played once
     * and a repeating thrust cue. Fuel burn, force and radar boost come from BaseThruster.Update,
     * which runs at the end of this class's Update.
     */
    using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class LRMissileThruster : BaseThruster
    {
        /// <summary>
        /// One static data object for every LR Missile Thruster, filled by LoadStaticData.
        /// </summary>
        private static ComponentStaticData Data;
        [NonSerialized]
        private BaseDecal mForThrust, mFlareForward;
        [NonSerialized]
        private VaporEmitter mVape, mFlame;
        /// <summary>
        /// Set the first time the launch cue plays and never cleared in this class, so each
        /// instance plays it once.
        /// </summary>
        [NonSerialized]
        private bool mLaunchSoundPlayed;
        [NonSerialized]
        private Cue mCueLaunch;

        public LRMissileThruster():base()
        {
        }

        public LRMissileThruster(Vector2 inPos):base(inPos)
        {
        }

        public LRMissileThruster(Vector2 inPos, float inAng)
            : base(inPos, inAng)
        {
        }

        protected override Component GetNewInstance()
        {
            return new LRMissileThruster();
        }

        protected override void InstantiateMembers()
        {
            base.InstantiateMembers();
            // Created after base.InstantiateMembers so that BaseThruster.Update has a spooler to
            // drive.
            mSpooler = new InstantSpooler(1, 1, true);
        }

        public override void VirtualBuildDecals()
        {
            base.VirtualBuildDecals();

            // The thrust sprite and the flare start off. Update turns them on only while the
            // engine burns above the threshold.
            mForThrust = new BaseDecal(0, 3, 0, "thrust2");
            mForThrust.Scale = 1.5f;
            mForThrust.On = false;
            AddGlowyDecalToThis(mForThrust);

            mFlareForward = new LensFlareDecal(new Vector2(0, 7), "engine_flare");
            mFlareForward.Color = new Color(255, 250, 219);
            mFlareForward.Alpha = 0.2f;
            mFlareForward.Scale = 1.2f;
            mFlareForward.On = false;
            AddGlowyDecalToThis(mFlareForward);
            mVape = new VaporEmitter(
                2,
                new Color(219, 228, 229, 230),
                new Color(129, 144, 145, 0),
                1f,
                0,
                5);
            mVape.EjectVelocity = 100;
            AddDecalToThis(mVape);
            Color hot = new Color(246, 238, 112, 255);
            Color cool = new Color(191, 124, 19, 255);
            mFlame = new VaporEmitter(
                2.0f,
                hot,
                cool,
                0.2f, 0.0f, 5f);
            mFlame.EjectVelocity = 700;
            AddDecalToThis(mFlame);
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }

        protected override void LoadStaticData()
        {
            Data = new ComponentStaticData(this);
            ComponentLevelStaticData.DisplayName = "LR Missile Thruster";
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.VirtualBuildOnly = true;
            ComponentLevelStaticData.MaxHitPoints = 20;
            ComponentLevelStaticData.OriginalPhysics.Mass = 1;
            ComponentLevelStaticData.OriginalPhysics.Moment = 4000;
            // BaseThruster.Update burns this down by elapsed seconds, so the motor runs about 4.2
            // seconds before shutting off.
            ComponentLevelStaticData.MaxFuel = 4.2000003f;
            // While burning, BaseThruster adds five times this value, 10, to the radar cross
            // section.
            ComponentLevelStaticData.RadarCrossSection = 2.0f;
            ComponentLevelStaticData.ForwardAeroFactor = 0.01f;
            ComponentLevelStaticData.SideAeroFactor = 0.01f;
            ComponentLevelStaticData.NoClip = true;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(128f, 134f);
            ComponentLevelStaticData.NoImage = true;
            ComponentLevelStaticData.NoUnderglow = true;
            base.LoadStaticData();
        }

        public override void Initialize()
        {
            base.Initialize();
            // Set after base.Initialize. At full output, BaseThruster pushes 17000 * 0.65 = 11050
            // each frame.
            mThrust = 17000;
        }

        public override void DoDamage(float dmg, Player killer, Vector2 worldPosition, Component murderWeapon, bool isCollision)
        {
            // Damage has no effect unless this is the core component, which is then destroyed
            // outright.
            if (IsCoreComponent) Destroy();
        }

        public override void Update(GameTime gameTime)
        {
            // A dead missile clears both inputs and skips every effect.
            if (!Alive)
            {
                FunctionA = false;
                FunctionB = false;
                base.Update(gameTime);
                return;
            }

            // One random brightness per frame is shared by the sprite and the flare, so they
            // flicker together.
            float alpha = Utility.Random.Next_f(0.5f, 1f);

            // Shown only above 0.6 absolute spool output, while active and while ShowThrust allows
            // it.
            mForThrust.On = Math.Abs(mSpooler.SpoolOutput) > ThrustSpriteFollowAngleFactor && Active && ShowThrust;
            mFlareForward.On = mForThrust.On;
            mForThrust.Alpha = 1f * alpha;
            mForThrust.Scale = 0.7f;
            mForThrust.ScaleV *= new Vector2(Utility.Random.Next_f(1.1f, 1.3f), Utility.Random.Next_f(1f, 1.8f));
            mForThrust.ScaleV *= new Vector2(Utility.Random.Next_f(1.1f, 1.3f), Utility.Random.Next_f(0.9f, 1.5f));
            mFlareForward.Alpha = 0.16f * alpha;

            // A requested puff releases three seconds of vapor at a lower setting than the burning
            // vapor.
            if (mPuffRequested)
            {
                mVape.Vapate(Utility.GetTimeSpanInSeconds(3), 0.75f);
            }

            if (mForThrust.On)
            {
                mVape.Vapate(Utility.GetTimeSpanInSeconds(1), 1.5f);
                mFlame.Vapate(Utility.GetTimeSpanInSeconds(1), 0.12f);
                // Emission point is 5 units along local Y, turned to the world angle, then moved
                // ahead by one frame of velocity so sparks leave from where the nozzle will be.
                Vector2 launchPoint = AbsolutePosition + Vector2.Transform(new Vector2(0f, 5f), Matrix.CreateRotationZ(AbsoluteAngle));
                launchPoint += AbsoluteVelocity * (float)gameTime.ElapsedGameTime.TotalSeconds;
                // About one frame in five spawns a spark when particles are enabled. It moves at
                // 700 to 900 units per second opposite UnitDirection, turned up to 0.2 radians
                // either way.
                if (GimbalGameManager.ClientOptions.ShowParticles && Utility.Random.Next_f() < 0.2f)
                {
                    float fColdness = 0.3f + Utility.Random.Next_f() * 0.3f;
                    Spark s2 = new Spark(
                        launchPoint,
                        "particle",
                        fColdness,
                        new Color(255, 255, 255, 255),
                        new Color(200, 100, 100, 0));
                    s2.IsGlowy = true;
                    s2.BlurOn = true;
                    float dist = 700f + Utility.Random.Next_f() * 200f;
                    float ang = Utility.Random.Next_f(-0.2f, 0.2f);
                    s2.Physics.Velocity = Vector2.Transform(UnitDirection * -dist,
                        Matrix.CreateRotationZ(ang));
                    s2.Scale = Utility.Random.Next_f(0.3f, 0.6f);
                    World.IntroduceNewParticle(s2, true);
                }
            }
            else
            {
                mFlareForward.Alpha = 0;
                mForThrust.Alpha = 0;
            }

            // Sound plays only while the absolute spool output exceeds 0.01 and sound is enabled.
            // Otherwise the base cues are stopped.
            if (mSpooler.AbsSpoolOutput > 0.01f && GimbalGameManager.ClientOptions.SoundOn)
            {
                if (!mLaunchSoundPlayed)
                {
                    mLaunchSoundPlayed = true;
                    mCueLaunch = GimbalGameManager.SoundManager.Play3D("missile_fire_3", World.Camera.Sound3DListener, SoundEmitter);
                }
                
                // The thrust cue is restarted when it is missing or stopped. Otherwise only its 3D
                // position is refreshed from the listener and emitter.
                if (mCueThrust == null || mCueThrust.IsStopped)
                {
                    mCueThrust = GimbalGameManager.SoundManager.Play3D("missile_thrust", World.Camera.Sound3DListener, SoundEmitter);
                }
                else
                {
                    mCueThrust.Apply3D(World.Camera.Sound3DListener, SoundEmitter);
                }

            }
            else
            {
                StopSounds();
            }

            base.Update(gameTime);
        }

        public override void DeathLogic()
        {
            // The flare is switched off before the base death logic runs.
            mFlareForward.Alive = false;
            base.DeathLogic();
        }
    }
}

/*
 * A thruster part with no image, flagged build-only, whose spooler output decides when the thrust
 * decal and forward flare show, when vapor, flame and trail sparks are emitted, and when the
 * launch and engine sounds play. Damage is ignored, except that a core thruster is destroyed
 * outright. Decals are created in VirtualBuildDecals and used without checks by Update and
 * DeathLogic, so that method must have run first.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class TorpedoThruster : BaseThruster, IDeserializationCallback
    {
        private static ComponentStaticData Data;

        [NonSerialized]
        private BaseDecal mForThrust;

        [NonSerialized]
        private BaseDecal mFlareForward;

        [NonSerialized]
        private VaporEmitter mVape;

        [NonSerialized]
        private VaporEmitter mFlame;

        [NonSerialized]
        private Cue mCueLaunch;

        public TorpedoThruster() : base() { }
        public TorpedoThruster(Vector2 inPos) : base(inPos) {}
        public TorpedoThruster(Vector2 inPos, float inAng) :base(inPos, inAng) {}

        protected override  Component GetNewInstance()
        {
 	        return new TorpedoThruster();
        }

        protected override void InstantiateMembers()
        {
            base.InstantiateMembers();
            // Replaces the base spooler; Update reads its output to gate the visuals and sound.
            mSpooler = new CubicSpooler(40, 40, true);
        }

        public override void VirtualBuildDecals()
        {
            base.VirtualBuildDecals();
            
            mForThrust = new BaseDecal(0, 3, 0, "thrust2");
            mForThrust.On = false;
            AddGlowyDecalToThis(mForThrust);

            mFlareForward = new LensFlareDecal(new Vector2(0, 7), "engine_flare");
            mFlareForward.Color = new Color(255, 250, 219);
            mFlareForward.Alpha = .2f;
            mFlareForward.Scale = 1f;
            mFlareForward.On = false;
            AddGlowyDecalToThis(mFlareForward);

            mVape = new VaporEmitter(3, new Color(60, 60, 50, 200), new Color(20, 20, 20, 0), 1, 0, 5);
            mVape.EjectVelocity = 50;

            Color orange = new Color(255, 170, 0, 255);
            
            Color smokeOrange = new Color(85, 55, 42, 255);
            // Flame vapor is ejected at 700, far faster than the 50 of the grey vapor.
            mFlame = new VaporEmitter(3, orange, smokeOrange, .2f, 0, 5);
            mFlame.EjectVelocity = 700;
            
            AddDecalToThis(mVape);
            AddDecalToThis(mFlame);
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }

        protected override void LoadStaticData()
        {
            Data = new ComponentStaticData(this);

            ComponentLevelStaticData.DisplayName = "Torpedo Thruster";

            ComponentLevelStaticData.OriginalPhysics = new Physics();

            ComponentLevelStaticData.VirtualBuildOnly = true;

            ComponentLevelStaticData.MaxHitPoints = 20;

            ComponentLevelStaticData.OriginalPhysics.Mass = 1;
            // The moment works out to 500 * 8 = 4000, and the fuel capacity below to 1.2 * 8 =
            // 9.6.
            ComponentLevelStaticData.OriginalPhysics.Moment = 500 * 8;

            ComponentLevelStaticData.MaxFuel = 1.2f * 8f;

            ComponentLevelStaticData.RadarCrossSection = 2f;

            ComponentLevelStaticData.ForwardAeroFactor = .01f;
            ComponentLevelStaticData.SideAeroFactor = .01f;

            ComponentLevelStaticData.NoClip = true;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(128, 134);
            ComponentLevelStaticData.NoImage = true;
            ComponentLevelStaticData.NoUnderglow = true;
            base.LoadStaticData();
        }

        public override void Initialize()
        {
            base.Initialize();
            // Set after base.Initialize, so it overrides whatever thrust the base assigned.
            mThrust = 10000;
        }

        /// <summary>
        /// Any damage, even zero, destroys a core thruster at once; a non-core one takes none, and
        /// the base damage path is never called.
        /// </summary>
        public override void DoDamage(float dmg, Player killer, Vector2 worldPosition, Component murderWeapon, bool isCollision)
        {
            if (IsCoreComponent)
                Destroy();
        }

		/// <summary>
		/// Public, so other code can read or reset whether the launch cue has played.
		/// </summary>
		public bool LaunchSoundPlayed { get; set; }

        public override void Update(GameTime gameTime)
        {
            // A dead thruster has both functions forced off, and only the base update runs.
            if (!Alive)
            {
                FunctionA = false;
                FunctionB = false;
                base.Update(gameTime);
                return;
            }

            // One flicker factor between 0.5 and 1 scales the alpha of both decals this frame.
            float flicker = Utility.Random.Next_f(.5f, 1.0f);
            // Uses spool magnitude, so output above 0.9 in either direction shows thrust.
            mForThrust.On = Math.Abs(mSpooler.SpoolOutput) > .9f && Active && ShowThrust;
            mFlareForward.On = mForThrust.On;
            mForThrust.Alpha = 1.0f * flicker;
            mForThrust.Scale = .7f;

            // After the scale is set to 0.7, ScaleV is stretched randomly by 1.1 to 1.3 in X and
            // 1.2 to 2 in Y.
            mForThrust.ScaleV *= new Vector2(Utility.Random.Next_f(1.1f, 1.3f), Utility.Random.Next_f(1.2f, 2f));
            mFlareForward.Alpha = .16f * flicker;

            if (mPuffRequested)
            {
                mVape.Vapate(Utility.GetTimeSpanInSeconds(3), .75f);
            }

            if (mForThrust.On)
            {
                mVape.Vapate(Utility.GetTimeSpanInSeconds(1), 1.5f);

                mFlame.Vapate(Utility.GetTimeSpanInSeconds(1), .07f);

                Vector2 sparkStart = AbsolutePosition + Vector2.Transform(new Vector2(0, 5), Matrix.CreateRotationZ(AbsoluteAngle));
                // The start point is advanced by one frame of the part's velocity, so sparks do
                // not spawn behind a fast-moving part.
                sparkStart += AbsoluteVelocity * (float)gameTime.ElapsedGameTime.TotalSeconds;

                if (GimbalGameManager.ClientOptions.ShowParticles)
                {

                    // A spark spawns only when the random draw is below 0.1 and particles are
                    // enabled.
                    if (Utility.Random.Next_f() < .1f)
                    {
                        float newPosRand = .3f + Utility.Random.Next_f() * .3f;
                        Spark newTrailSpark = new Spark(sparkStart, "particle", newPosRand,
                            new Color(255, 255, 255, 255), new Color(200, 100, 100, 0));
                        newTrailSpark.IsGlowy = true;
                        newTrailSpark.BlurOn = true;
                        float randomness = 500 + Utility.Random.Next_f() * 200;

                        float ang = Utility.Random.Next_f(-.15f, .15f);
                        // Sparks fly backward along UnitDirection at 500 to 700, turned by up to
                        // 0.15 rad either way.
                        newTrailSpark.Physics.Velocity = Vector2.Transform(UnitDirection * -randomness, Matrix.CreateRotationZ(ang));
                        newTrailSpark.Scale = Utility.Random.Next_f(.3f, .5f);

                        World.IntroduceNewParticle(newTrailSpark, true);
                    }
                }

            }
            else
            {
                mFlareForward.Alpha = 0;
                mForThrust.Alpha = 0;
            }

            // Sound starts once spool magnitude exceeds 0.01 with sound enabled; otherwise all
            // sounds are stopped each frame.
            if (mSpooler.AbsSpoolOutput > .01f && GimbalGameManager.ClientOptions.SoundOn)
            {
                // The launch cue plays once per instance, because this flag is never cleared here.
                if (!LaunchSoundPlayed)
                {
                    LaunchSoundPlayed = true;
                    mCueLaunch = GimbalGameManager.SoundManager.Play3D("missile_fire_4", World.Camera.Sound3DListener, SoundEmitter);
                }
                // The engine cue is restarted when it is missing or stopped; otherwise only its 3D
                // position is refreshed.
                if (mCueThrust == null || mCueThrust.IsStopped)
                    mCueThrust = GimbalGameManager.SoundManager.Play3D("big_missile_engine", World.Camera.Sound3DListener, SoundEmitter);
                else
                    mCueThrust.Apply3D(World.Camera.Sound3DListener, SoundEmitter);
            }
            else
                StopSounds();

            base.Update(gameTime);
        }

        public override void DeathLogic()
        {
            // The forward flare is killed explicitly before the base death logic runs.
            mFlareForward.Alive = false;
            base.DeathLogic();
        }
    }
}

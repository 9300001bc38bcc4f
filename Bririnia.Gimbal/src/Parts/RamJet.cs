/*
 * An air-breathing thruster whose push grows with airspeed. It gives nothing at or below 100,
 * reaches full force at 1100, and full force is twice its base thrust of 24000 times the spooler
 * output. Data shared by every RamJet sits in a static object filled by LoadStaticData. The
 * exhaust glow, forward flare and jet trail are built for each instance and driven in Update from
 * the spooler and the team colours. Update also sets the pitch of the engine and whistle sounds
 * from vertical air velocity.
 */
#region Using directives

using System;
using System.Runtime.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;


#endregion

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class RamJet : BaseThruster, IDeserializationCallback
    {
        [NonSerialized]
        private static float CriticalAirSpeed = 100f;

        [NonSerialized]
        private static float RampUpZoneWidth = 1000f;

        [NonSerialized]
        private static float RamThrustFactor = 2.0f;

        /// <summary>
        /// Initialize copies this into mThrust, and Update doubles it through RamThrustFactor.
        /// </summary>
        private const float MaxThrust = 24000f;

        [NonSerialized]
        private static ComponentStaticData Data;

        [NonSerialized]
        private BaseDecal mForThrust;

        [NonSerialized]
        private BaseDecal mFlareForward;

        [NonSerialized]
        private JetTrailEmitter mJetTrail;

        public RamJet()
            : base()
        {
        }

        public RamJet(Vector2 inPos)
            : base(inPos)
        {
        }

        public RamJet(Vector2 inPos, float inAng)
            : base(inPos, inAng)
        {
        }

        protected override Component GetNewInstance()
        {
            return new RamJet();
        }

        protected override void InstantiateMembers()
        {
 	        base.InstantiateMembers();
            
            mSpooler = new CubicSpooler(1.1f, 0.5f, false);
        }
        
        public override void VirtualBuildDecals()
        {
            base.VirtualBuildDecals();

            mForThrust = new BaseDecal(0f, 16.0f, 0f, "thrust1");
            mForThrust.On = false;
            mForThrust.FudgeScaleWithZoomFactor = 0.1f;
            AddGlowyDecalToThis(mForThrust);

            mFlareForward = new LensFlareDecal(new Vector2(0f, 23f), "engine_flare");
            mFlareForward.Color = new Color(219, 253, 255);
            mFlareForward.Alpha = 0.035f;
            mFlareForward.Scale = 0.5f;
            AddGlowyDecalToThis(mFlareForward);

            Color startColor = new Color(90, 210, 255, 50);
            Color endColor = new Color(0, 20, 255, 0);
            mJetTrail = new JetTrailEmitter(0.5f, startColor, endColor, 0.4f, 0f, 15f);
            mJetTrail.EjectVelocity = 1400f;
            AddDecalToThis(mJetTrail);
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return RamJet.Data; }
        }

        public override void Initialize()
        {
            base.Initialize();

            mThrust = RamJet.MaxThrust;
        }

        protected override void LoadStaticData()
        {
            RamJet.Data = new ComponentStaticData(this);
            ComponentLevelStaticData.OriginalPhysics = new Physics();

            ComponentLevelStaticData.DisplayName = "Turbo Jet";
            ComponentLevelStaticData.Description = "The Turbo Jet is a an air breathing engine that harnesses oxygen in the atmosphere for enhanced thrust. Performs best above 300mph.";
            ComponentLevelStaticData.DescFunctionA = "Forward";
            ComponentLevelStaticData.UnitPrice = 230;
            ComponentLevelStaticData.RequiredRank = PlayerRank.Commodore;
            // round(24000 × 2 × 0.015) = 720.
            ComponentLevelStaticData.EditorThrust = (int)Math.Round(RamJet.MaxThrust * RamThrustFactor * 0.015f);
            ComponentLevelStaticData.MaxHitPoints = 16f;
            ComponentLevelStaticData.OriginalPhysics.Mass = 18;
            ComponentLevelStaticData.OriginalPhysics.Moment = 96000;
            ComponentLevelStaticData.MaxFuel = 0;
            ComponentLevelStaticData.RadarCrossSection = 0.2f;
            ComponentLevelStaticData.ForwardAeroFactor = 0.5f;
            ComponentLevelStaticData.SideAeroFactor = 0.5f;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(16f, 20f);
            LoadBaseTexture("thruster_three");

            base.LoadStaticData();
        }

        public override void Update(GameTime gameTime)
        {
            // A dead engine clears both inputs and returns before touching the decals or applying
            // force.
            if (!Alive)
            {
                FunctionA = false;
                FunctionB = false;
                base.Update(gameTime);
                return;
            }
            // The glow shows only for positive spool output, and the forward flare follows it.
            mForThrust.On = Active && ShowThrust && mSpooler.SpoolOutput > 0f;
            mFlareForward.On = mForThrust.On;

            mForThrust.Scale = Math.Abs(mSpooler.SpoolOutput) * 0.8f;

            Color adjColor = Utility.MultiplyColorBrightness(OwnerPlayer.Team.GetColor(TeamColorType.LightColor), 0.5f);
            mForThrust.Color = adjColor;
            mForThrust.Alpha = Utility.Random.Next_f(0.4f, 1f);

            mFlareForward.Color = adjColor;
            mFlareForward.Alpha = Math.Abs(mSpooler.SpoolOutput * 0.07f);

            if (mPuffRequested)
            {
                // 30,000,000 / 10 ticks is 0.3 s of trail at 1.75 for a requested puff.
                mJetTrail.Vapate(new TimeSpan(30000000 / 10), 1.75f);
            }

            if (mForThrust.On && mSpooler.SpoolPosition > 0.1f)
            {
                mJetTrail.Vapate(Utility.GetTimeSpanInSeconds(0.9f), 0.25f);
            }

            float vel = mAirVelocity.Length();
            // For example, airspeed 600 gives (600 − 100) / 1000 = 0.5, so at spool output 1 the
            // force is 0.5 × 48000 = 24000. The clamp keeps the factor between 0 and 1.
            float rac = vel - RamJet.CriticalAirSpeed;
            rac = MathHelper.Clamp(rac / RamJet.RampUpZoneWidth, 0f, 1f);

            Vector2 force = mPhysics.Forward * rac * mSpooler.SpoolOutput * (mThrust * RamJet.RamThrustFactor);

            ApplyImpulseForceUntilNextFrameUpdate(force, Vector2.Zero);

            // Trail opacity is 0.3 at rest and reaches its 0.8 cap at airspeed 550. It is then
            // scaled by spool output and clamped, so reverse output gives a clear trail.
            float aaa = (MathHelper.Clamp(vel / 1100f + 0.3f, 0f, 0.8f));
            float alp = MathHelper.Clamp(aaa * mSpooler.SpoolOutput, 0f, 1f);

            mJetTrail.ColorA = new Color(OwnerPlayer.Team.GetColor(TeamColorType.TrailStartColor), alp);
            mJetTrail.ColorB = new Color(OwnerPlayer.Team.GetColor(TeamColorType.TrailEndColor), alp);

            if (mSpooler.AbsSpoolPosition > 0.01f && GimbalGameManager.ClientOptions.SoundOn)
            {
                if (mCueThrust == null || mCueThrust.IsStopped)
                    mCueThrust = GimbalGameManager.SoundManager.Play3D("rocket_1", World.Camera.Sound3DListener, SoundEmitter);
                else
                    mCueThrust.Apply3D(World.Camera.Sound3DListener, SoundEmitter);

                // vpitch is the negated vertical air velocity. For example, 750 gives an engine
                // pitch of 0.5 + 0.5 = 1 and a whistle pitch of 1.5, each clamped to 0–5 and
                // scaled by spool position.
                float vpitch = -mAirVelocity.Y;
                float pitch = MathHelper.Clamp(0.5f + vpitch / 1500f, 0f, 5f);
                mCueThrust.SetVariable("pitch", mSpooler.AbsSpoolPosition * pitch);
                mCueThrust.SetVariable("engine_ramp", mSpooler.AbsSpoolPosition);

                if (mCueWhistle == null || mCueWhistle.IsStopped)
                    mCueWhistle = GimbalGameManager.SoundManager.Play3D("whistle_1", World.Camera.Sound3DListener, SoundEmitter);
                else
                    mCueWhistle.Apply3D(World.Camera.Sound3DListener, SoundEmitter);

                pitch = MathHelper.Clamp(1f + vpitch / 1500f, 0f, 5f);
                mCueWhistle.SetVariable("pitch", mSpooler.AbsSpoolPosition * pitch);

                // The whistle ramp runs from 0.8 of spool position with no ram effect up to 1.0 at
                // the full ram factor.
                float rampUp = 0.8f + rac * 0.2f;
                mCueWhistle.SetVariable("engine_ramp", mSpooler.AbsSpoolPosition * rampUp);
            }
            else
            {
                StopSounds();
            }

            base.Update(gameTime);
        }
    }
}

/*
 * Defines a reversible thruster part with a fixed maximum thrust that draws its own exhaust.
 * Settings for the whole type live in one static record. LoadStaticData fills that record and
 * ComponentLevelStaticData returns it, so every instance shares it. VirtualBuildDecals creates the
 * flame, flare and ion-trail decals. Update then drives them each frame from the spooler output:
 * positive output lights the forward set and negative output lights the reverse set. Update
 * dereferences those decals, so they must be built before it runs.
 */
namespace Bririnia.Gimbal.Parts
{
    [System.Serializable]
    public sealed class MediumThruster : BaseThruster, System.Runtime.Serialization.IDeserializationCallback
    {
        /// <summary>
        /// Thrust value that Initialize assigns to mThrust. LoadStaticData repeats the literal
        /// 36000 instead of reading this constant, so the two must change together.
        /// </summary>
        private const float MaxThrust = 36000;

        /// <summary>
        /// Shared by every MediumThruster. It stays null until LoadStaticData runs, and
        /// ComponentLevelStaticData returns whatever it holds.
        /// </summary>
        private static ComponentStaticData Data = null;

        /// <summary>
        /// All decals and emitters are NonSerialized, so after deserialization they are null until
        /// VirtualBuildDecals creates them again.
        /// </summary>
        [System.NonSerialized]
        private BaseDecal mForThrust;
        [System.NonSerialized]
        private BaseDecal mBackThrust;
        [System.NonSerialized]
        private BaseDecal mFlareForward;
        [System.NonSerialized]
        private BaseDecal mFlareBack;

        [System.NonSerialized]
        private BrailEmitter mIonTrail;
        [System.NonSerialized]
        private BrailEmitter mIonTrailBack;

        public MediumThruster() { }
        public MediumThruster(Microsoft.Xna.Framework.Vector2 inPos) : base(inPos) { }
        public MediumThruster(Microsoft.Xna.Framework.Vector2 inPos, float inAng) : base(inPos, inAng) { }

        protected override Component GetNewInstance()
        {
            return new MediumThruster();
        }

        protected override void InstantiateMembers()
        {
            base.InstantiateMembers();
            // The sign of this spooler's output decides whether Update shows forward or reverse
            // effects.
            mSpooler = new CubicSpooler(2.5f, 1.2f, true);
        }

        public override void VirtualBuildDecals()
        {
            base.VirtualBuildDecals();
            // The forward flame at (0, 11) and the reverse flame at (-1, -11) start switched off,
            // and Update lights them by spool sign. The two flares sit at Y = ±17 with a low
            // starting alpha that Update later rescales.
            mForThrust = new BaseDecal(0.0f, 11.0f, 0.0f, "thrust5");
            mForThrust.On = false;
            mForThrust.FudgeScaleWithZoomFactor = 0.1f;
            AddGlowyDecalToThis(mForThrust);
            mBackThrust = new BaseDecal(-1.0f, -11.0f, 3.1f, "thrust5");
            mBackThrust.On = false;
            mBackThrust.FudgeScaleWithZoomFactor = 0.1f;
            AddGlowyDecalToThis(mBackThrust);
            mFlareBack = new LensFlareDecal(new Microsoft.Xna.Framework.Vector2(0.0f, -17.0f), "engine_flare");
            mFlareBack.Color = new Microsoft.Xna.Framework.Graphics.Color(219, 253, 255);
            mFlareBack.Alpha = 0.03f;
            mFlareBack.Scale = 0.5f;
            AddGlowyDecalToThis(mFlareBack);
            mFlareForward = new LensFlareDecal(new Microsoft.Xna.Framework.Vector2(0.0f, 17.0f), "engine_flare");
            mFlareForward.Color = new Microsoft.Xna.Framework.Graphics.Color(219, 253, 255);
            mFlareForward.Alpha = 0.03f;
            mFlareForward.Scale = 0.5f;
            AddGlowyDecalToThis(mFlareForward);
            SpriteProperties sp = new SpriteProperties(new Microsoft.Xna.Framework.Graphics.Color(90, 210, 255, 50), 0.5f);
            SpriteProperties spE = new SpriteProperties(new Microsoft.Xna.Framework.Graphics.Color(0, 20, 255, 0), 0.35f);
            mIonTrail = new BrailEmitter(new Microsoft.Xna.Framework.Vector2(0.0f, 17.0f), "ion_trail_line", sp, spE, ThrustSpriteFollowAngleFactor, 1.0f);
            // Only the forward emitter is turned by a half-turn. The reverse emitter keeps its
            // default angle, so the two trails point in opposite directions.
            mIonTrail.Physics.Angle = (float)System.Math.PI;
            mIonTrail.EjectVelocity = 900.0f;
            AddDecalToThis(mIonTrail);
            mIonTrailBack = new BrailEmitter(new Microsoft.Xna.Framework.Vector2(-1.0f, -17.0f), "ion_trail_line", sp, spE, ThrustSpriteFollowAngleFactor, 1.0f);
            mIonTrailBack.EjectVelocity = 900.0f;
            AddDecalToThis(mIonTrailBack);
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }

        public override void Initialize()
        {
            base.Initialize();
            // Assigned after base.Initialize, so it replaces any value the base set.
            mThrust = MaxThrust;
        }

        protected override void LoadStaticData()
        {
            // Data must be assigned first. ComponentLevelStaticData returns Data, so the lines
            // below would dereference null otherwise.
            Data = new ComponentStaticData(this);
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.DisplayName = "Medium Thruster";
            ComponentLevelStaticData.Description = "The Medium Thruster provides general purpose propulsion best suited for"
                + " aerodynamic vehicles. Due to its much improved thrust and similar physical characteristics, it is considered an upgrade over the Light Thruster."
                + " It provides heavy thrust and is effective at high speed.";
            ComponentLevelStaticData.DescFunctionA = "Forward";
            ComponentLevelStaticData.DescFunctionB = "Reverse";
            ComponentLevelStaticData.UnitPrice = 180;
            ComponentLevelStaticData.RequiredRank = PlayerRank.Commander;
            // The editor figure is 36000 / 62.5 = 576 after rounding.
            ComponentLevelStaticData.EditorThrust = (int)System.Math.Round(36000.0f / 62.5f);
            ComponentLevelStaticData.MaxHitPoints = 34.0f;
            ComponentLevelStaticData.OriginalPhysics.Mass = 14.0f;
            ComponentLevelStaticData.OriginalPhysics.Moment = 80000.0f;
            ComponentLevelStaticData.MaxFuel = 0.0f;
            ComponentLevelStaticData.RadarCrossSection = 0.06f;
            ComponentLevelStaticData.ForwardAeroFactor = 1.0f;
            ComponentLevelStaticData.SideAeroFactor = 1.0f;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Microsoft.Xna.Framework.Vector2(24.0f, 25.0f);

            LoadBaseTexture("thruster_six");

            // Called only after every field is filled, so the base works from the finished record.
            base.LoadStaticData();
        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            // A destroyed thruster clears both commands and skips all visual and sound work; only
            // base.Update runs.
            if (!Alive)
            {
                FunctionA = false;
                FunctionB = false;

                base.Update(gameTime);
                return;
            }

            // At most one flame set is lit. Positive output lights the forward set, negative
            // output lights the reverse set, and zero lights neither.
            mForThrust.On = Active && ShowThrust && mSpooler.SpoolOutput > 0.0f;
            mBackThrust.On = Active && ShowThrust && mSpooler.SpoolOutput < 0.0f;
            mFlareForward.On = mForThrust.On;
            mFlareBack.On = mBackThrust.On;

            Microsoft.Xna.Framework.Vector2 airVelocity = TotalVelocity;
            Microsoft.Xna.Framework.Vector2 ejectVelocity = -mPhysics.Forward * mIonTrail.EjectVelocity;
            // Finds the angle of the air velocity relative to the 900-unit exhaust, then scales it
            // by 1 - |a|/π. For example, a = π/2 becomes π/4, and both ±π map to 0, so the flame
            // does not jump when the angle wraps.
            float newAng = Utility.GetAngle(airVelocity - ejectVelocity);
            newAng *= Microsoft.Xna.Framework.MathHelper.Lerp(1.0f, 0.0f, System.Math.Abs(newAng) / (float)System.Math.PI);
            mForThrust.Physics.Angle = newAng * ThrustSpriteFollowAngleFactor;
            // The reverse flame works from the opposite air velocity and gets an extra half-turn,
            // because that flame faces backward.
            airVelocity = airVelocity * -1.0f;
            ejectVelocity = -mPhysics.Forward * mIonTrail.EjectVelocity;
            newAng = Utility.GetAngle(airVelocity - ejectVelocity);
            newAng *= Microsoft.Xna.Framework.MathHelper.Lerp(1.0f, 0.0f, System.Math.Abs(newAng) / (float)System.Math.PI);
            mBackThrust.Physics.Angle = newAng * ThrustSpriteFollowAngleFactor + (float)System.Math.PI;

            // Width jitters between 0.5 and 0.52 and length between 0.85 and 1.0, both multiplied
            // by the absolute output. At output -0.5 the reverse flame is 0.25–0.26 wide and
            // 0.425–0.5 long.
            mForThrust.ScaleV = new Microsoft.Xna.Framework.Vector2(Utility.Random.Next_f(0.5f, 0.52f) * System.Math.Abs(mSpooler.SpoolOutput), Utility.Random.Next_f(0.85f, 1.0f) * System.Math.Abs(mSpooler.SpoolOutput));
            mBackThrust.ScaleV = new Microsoft.Xna.Framework.Vector2(Utility.Random.Next_f(0.5f, 0.52f) * System.Math.Abs(mSpooler.SpoolOutput), Utility.Random.Next_f(0.85f, 1.0f) * System.Math.Abs(mSpooler.SpoolOutput));

            // The clamp makes each trail visible in one direction only. At output -0.5 the forward
            // trail's alpha is 0 and the reverse trail's alpha is 0.3.
            mIonTrail.Alpha = Microsoft.Xna.Framework.MathHelper.Clamp(ThrustSpriteFollowAngleFactor * mSpooler.SpoolOutput, 0.0f, 1.0f);
            mIonTrailBack.Alpha = Microsoft.Xna.Framework.MathHelper.Clamp(-0.6f * mSpooler.SpoolOutput, 0.0f, 1.0f);
            // Trail colours are rebuilt from the owner's team every frame, overwriting the colours
            // set in VirtualBuildDecals.
            SpriteProperties sp = new SpriteProperties(new Microsoft.Xna.Framework.Graphics.Color(OwnerPlayer.Team.GetColor(TeamColorType.TrailStartColor), 1.0f), 0.5f);
            SpriteProperties spE = new SpriteProperties(new Microsoft.Xna.Framework.Graphics.Color(OwnerPlayer.Team.GetColor(TeamColorType.TrailEndColor), 0.0f), 0.35f);
            mIonTrail.StartProperties = sp;
            mIonTrail.EndProperties = spE;
            mIonTrailBack.StartProperties = sp;
            mIonTrailBack.EndProperties = spE;

            // Flames and flares take the team base colour passed through MultiplyColorBrightness
            // with 0.7. Flare alpha is the absolute output times 0.06, for example 0.06 at output
            // 1.
            Microsoft.Xna.Framework.Graphics.Color c = Utility.MultiplyColorBrightness(OwnerPlayer.Team.GetColor(TeamColorType.BaseColor), 0.7f);
            mForThrust.Color = c;
            mBackThrust.Color = c;
            mFlareForward.Color = c;
            mFlareBack.Color = c;
            mFlareForward.Alpha = System.Math.Abs(mSpooler.SpoolOutput * 0.06f);
            mFlareBack.Alpha = System.Math.Abs(mSpooler.SpoolOutput * 0.06f);

            // A trail emits only when its flame is lit and SpoolPosition, not the output, is
            // beyond ±0.1. Each call passes a 0.9-second span.
            if (mForThrust.On && mSpooler.SpoolPosition > 0.1f)
                mIonTrail.Vapate(Utility.GetTimeSpanInSeconds(0.9f));
            if (mBackThrust.On && mSpooler.SpoolPosition < -0.1f)
                mIonTrailBack.Vapate(Utility.GetTimeSpanInSeconds(0.9f));

            // If the absolute output is 0.01 or less, or sound is off, StopSounds runs instead.
            if (mSpooler.AbsSpoolOutput > 0.01f && GimbalGameManager.ClientOptions.SoundOn)
            {
                // A new cue is started only when there is none or the last one has stopped.
                // Otherwise the running cue is repositioned for the current listener and emitter.
                if (mCueThrust == null || mCueThrust.IsStopped)//if we're not playing or stopped
                {
                    mCueThrust = GimbalGameManager.SoundManager.Play3D("medthruster", World.Camera.Sound3DListener, SoundEmitter);
                }
                else//if we're still playing and not stopped
                {
                    mCueThrust.Apply3D(World.Camera.Sound3DListener, SoundEmitter);
                }
                // Y is negated so that motion along -Y counts as positive speed. ReRange maps the
                // range 0..1200 onto a 0.3..1.0 factor, and the absolute output then scales that
                // factor to give the pitch.
                float relativeVelocity = -mAirVelocity.Y;
                float velocityPitch = Utility.ReRange(relativeVelocity, 0.0f, 1200.0f, 0.3f, 1.0f);
                mCueThrust.SetVariable("pitch", mSpooler.AbsSpoolOutput * velocityPitch);
                mCueThrust.SetVariable("engine_ramp", mSpooler.AbsSpoolOutput);
            }
            else
                StopSounds();

            base.Update(gameTime);
        }

    }
}

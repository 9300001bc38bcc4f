/*
 * Implements a two-way thruster whose visuals and engine sound follow the sign and size of a
 * Spooler's output. InstantiateMembers creates the Spooler, and Initialize sets the working thrust
 * to MaxThrust. LoadStaticData fills the class-wide data, which the ComponentLevelStaticData
 * getter returns. VirtualBuildDecals builds the non-serialized plume, flare and ion-trail decals,
 * which Update then uses every frame. A positive output drives the forward plume, flare and trail;
 * a negative output drives the reverse set. Update also recolours everything in the owner's team
 * colours and starts, updates or stops the "lthruster" sound cue.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class LightThruster : BaseThruster, System.Runtime.Serialization.IDeserializationCallback
    {
        /// <summary>
        /// Copied into mThrust by Initialize; it is the working thrust, separate from the
        /// EditorThrust display value.
        /// </summary>
        private const float MaxThrust = 28000;
        private static ComponentStaticData Data;

        /// <summary>
        /// These decals and emitters are not serialized, so they exist only after
        /// VirtualBuildDecals has run. Update reads them without null checks whenever the part is
        /// alive.
        /// </summary>
        [NonSerialized]
        private BaseDecal mForThrust;
        [NonSerialized]
        private BaseDecal mBackThrust;
        [NonSerialized]
        private BaseDecal mFlareForward;
        [NonSerialized]
        private BaseDecal mFlareBack;

        [NonSerialized]
        private BrailEmitter mIonTrail;
        [NonSerialized]
        private BrailEmitter mIonTrailBack;

        public LightThruster() : base()
        {
        }

        public LightThruster(Vector2 inPos)
            : base(inPos)
        {
        }

        public LightThruster(Vector2 inPos, float inAng)
            : base(inPos, inAng)
        {
        }

        protected override Component GetNewInstance()
        {
            return new LightThruster();
        }

        protected override void InstantiateMembers()
        {
            base.InstantiateMembers();

            // Update reads this spooler for everything: the sign of SpoolOutput picks the forward
            // or reverse effects, and its magnitude scales them.
            mSpooler = new Spooler(3.0f, 2.0f, true);
        }

        public override void VirtualBuildDecals()
        {
            base.VirtualBuildDecals();

            // Both plumes start switched off, and Update toggles them each frame. The reverse
            // plume sits behind the nozzle at angle 3.1, close to π, so it faces the opposite way.
            mForThrust = new BaseDecal(0, 12, 0, "thrust5");
                mForThrust.On = false;
                mForThrust.FudgeScaleWithZoomFactor = 0.1f;
                AddGlowyDecalToThis(mForThrust);
            mBackThrust = new BaseDecal(0, -7, 3.1f, "thrust5");
                mBackThrust.On = false;
                mBackThrust.FudgeScaleWithZoomFactor = 0.1f;
                AddGlowyDecalToThis(mBackThrust);

            mFlareBack = new LensFlareDecal(new Vector2(0, -12), "engine_flare");
                mFlareBack.Color = new Color(219, 253, 255);
                mFlareBack.Alpha = 0.03f;
                mFlareBack.Scale = 0.5f;
                AddGlowyDecalToThis(mFlareBack);
            mFlareForward = new LensFlareDecal(new Vector2(0, 17), "engine_flare");
                mFlareForward.Color = new Color(219, 253, 255);
                mFlareForward.Alpha = 0.03f;
                mFlareForward.Scale = 0.5f;
                AddGlowyDecalToThis(mFlareForward);

            // These are only starting colours; Update replaces both trails' properties every frame
            // with team colours.
            SpriteProperties startProps = new SpriteProperties(new Color((byte)90, (byte)210, (byte)255, (byte)50), 0.5f);
            SpriteProperties endProps = new SpriteProperties(new Color((byte)0, (byte)20, (byte)255, (byte)0), 0.35f);

            mIonTrail = new BrailEmitter(new Vector2(0, 14), "ion_trail_line", startProps, endProps, ThrustSpriteFollowAngleFactor, 1.0f);
                // The forward trail is turned by π so it ejects backward, while the reverse trail
                // keeps its default angle.
                mIonTrail.Physics.Angle = (float)Math.PI;
                mIonTrail.EjectVelocity = 550f;
                AddDecalToThis(mIonTrail);

            mIonTrailBack = new BrailEmitter(new Vector2(-1, -11), "ion_trail_line", startProps, endProps, ThrustSpriteFollowAngleFactor, 1.0f);
                mIonTrailBack.EjectVelocity = 550f;
                AddDecalToThis(mIonTrailBack);
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return LightThruster.Data; }
        }

        public override void Initialize()
        {
            base.Initialize();

            mThrust = MaxThrust;
        }

        protected override void LoadStaticData()
        {
            LightThruster.Data = new ComponentStaticData(this);
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.DisplayName = "Light Thruster";
            ComponentLevelStaticData.Description = "The Light Thruster provides general purpose propulsion best suited for light, small, and aerodynamic vehicles. It provides moderate thrust and is effective at high speed.";
            ComponentLevelStaticData.DescFunctionA = "Forward";
            ComponentLevelStaticData.DescFunctionB = "Reverse";
            ComponentLevelStaticData.UnitPrice = 80;
            // This rounds to 448.
            ComponentLevelStaticData.EditorThrust = (int)Math.Round(448.0000212788582);
            ComponentLevelStaticData.MaxHitPoints = 12.0f;
            ComponentLevelStaticData.OriginalPhysics.Mass = 12.0f;
            ComponentLevelStaticData.OriginalPhysics.Moment = 80000.0f;
            ComponentLevelStaticData.MaxFuel = 0f;
            ComponentLevelStaticData.RadarCrossSection = 0.03f;
            ComponentLevelStaticData.ForwardAeroFactor = 2f;
            ComponentLevelStaticData.SideAeroFactor = 2f;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(15, 14);

            LoadBaseTexture("thruster_wun");

            base.LoadStaticData();
        }

        public override void Update(GameTime gameTime)
        {
            // A destroyed thruster clears both control inputs and runs only the base update. It
            // skips all effect and sound work, so any decals left on keep their last state.
            if (Alive == false)
            {
                FunctionA = false;
                FunctionB = false;
                base.Update(gameTime);
                return;
            }

            // When SpoolOutput is exactly 0, neither plume shows; Active and ShowThrust can also
            // hide both plumes.
            mForThrust.On = Active && ShowThrust && mSpooler.SpoolOutput > 0;
            mBackThrust.On = Active && ShowThrust && mSpooler.SpoolOutput < 0;
            mFlareForward.On = mForThrust.On;
            mFlareBack.On = mBackThrust.On;


            Vector2 vel = TotalVelocity;
            Vector2 trailVel = -mPhysics.Forward * mIonTrail.EjectVelocity;
            // This takes the angle of the velocity relative to the trail's eject velocity and
            // damps it by (1 - |dtv|/π). For example, dtv = π/2 becomes π/4, and dtv = ±π becomes
            // 0, so the plume never swings past the nozzle's side.
            float dtv = Utility.GetAngle(vel - trailVel);
            dtv *= MathHelper.Lerp(1, 0, Math.Abs(dtv) / (float)Math.PI);
            mForThrust.Physics.Angle = dtv * ThrustSpriteFollowAngleFactor;

            // The reverse plume repeats the calculation on the negated velocity and then adds π,
            // because its sprite points the other way.
            vel *= -1;
            trailVel = -mPhysics.Forward * mIonTrail.EjectVelocity;
            dtv = Utility.GetAngle(vel - trailVel);
            dtv *= MathHelper.Lerp(1, 0, Math.Abs(dtv) / (float)Math.PI);
            mBackThrust.Physics.Angle = (dtv * ThrustSpriteFollowAngleFactor) + (float)Math.PI;


            // The plume size follows |SpoolOutput| with random jitter, which makes it flicker. At
            // an output of 0.5, the width is 0.20–0.21 and the height is 0.375–0.40.
            mForThrust.ScaleV = new Vector2(Utility.Random.Next_f(0.4f, 0.42f) * Math.Abs(mSpooler.SpoolOutput),
                               Utility.Random.Next_f(0.75f, 0.8f) * Math.Abs(mSpooler.SpoolOutput));

            mBackThrust.ScaleV = new Vector2(Utility.Random.Next_f(0.4f, 0.42f) * Math.Abs(mSpooler.SpoolOutput),
                                           Utility.Random.Next_f(0.75f, 0.8f) * Math.Abs(mSpooler.SpoolOutput));

            mIonTrail.Alpha = MathHelper.Clamp(ThrustSpriteFollowAngleFactor * mSpooler.SpoolOutput, 0, 1);
            // Only a negative output gives the reverse trail a nonzero alpha; an output of -1
            // gives 0.6, and any positive output clamps to 0.
            mIonTrailBack.Alpha = MathHelper.Clamp(-0.6f * mSpooler.SpoolOutput, 0, 1);

            // These properties are rebuilt each frame from the owner's team colours, fading from
            // alpha 1 to 0; OwnerPlayer must be set before Update runs.
            SpriteProperties startProps = new SpriteProperties(new Color(OwnerPlayer.Team.GetColor(TeamColorType.TrailStartColor), 1), 0.35f);
            SpriteProperties endProps = new SpriteProperties(new Color(OwnerPlayer.Team.GetColor(TeamColorType.TrailEndColor), 0), 0.25f);
            mIonTrail.StartProperties = startProps;
            mIonTrail.EndProperties = endProps;
            mIonTrailBack.StartProperties = startProps;
            mIonTrailBack.EndProperties = endProps;

                // Plumes and flares share the team base colour at 70% brightness. Flare alpha is
                // 0.06 × |output|, so full thrust gives 0.06.
                Color c = Utility.MultiplyColorBrightness(OwnerPlayer.Team.GetColor(TeamColorType.BaseColor), 0.7f);
                mForThrust.Color = c;
                mBackThrust.Color = c;
                mForThrust.Alpha = Utility.Random.Next_f(0.7f, 0.8f);
                mBackThrust.Alpha = Utility.Random.Next_f(0.7f, 0.8f);
                mFlareForward.Color = c;
                mFlareBack.Color = c;
                mFlareForward.Alpha = Math.Abs(mSpooler.SpoolOutput * 0.06f);
                mFlareBack.Alpha = Math.Abs(mSpooler.SpoolOutput * 0.06f);

            // Trails emit only while their plume is on and SpoolPosition, not SpoolOutput, is past
            // ±0.1.
            if (mForThrust.On && mSpooler.SpoolPosition > 0.1f) mIonTrail.Vapate(Utility.GetTimeSpanInSeconds(0.9f));
            if (mBackThrust.On && mSpooler.SpoolPosition < -0.1f) mIonTrailBack.Vapate(Utility.GetTimeSpanInSeconds(0.9f));

            // A cue that has stopped or was never created is replaced with a new one; a cue that
            // is still playing only has its 3D position refreshed.
            if (mSpooler.AbsSpoolOutput > 0.01f && GimbalGameManager.ClientOptions.SoundOn)
            {
                if (mCueThrust == null || mCueThrust.IsStopped)
                    mCueThrust = GimbalGameManager.SoundManager.Play3D("lthruster", World.Camera.Sound3DListener, SoundEmitter);
                else
                    mCueThrust.Apply3D(World.Camera.Sound3DListener, SoundEmitter);

                // The speed read from -mAirVelocity.Y is mapped from 0–1200 onto a factor of
                // 0.30–1.0, so pitch rises with both spool output and that speed.
                float vs = -mAirVelocity.Y;
                float vsmod = Utility.ReRange(vs, 0, 1200.0f, 0.30f, 1.0f);
                mCueThrust.SetVariable("pitch", mSpooler.AbsSpoolOutput * vsmod);
                mCueThrust.SetVariable("engine_ramp", mSpooler.AbsSpoolOutput);
            }
            else
                StopSounds();

            // The base update runs after all effect settings have been made for this frame.
            base.Update(gameTime);
        }
    }
}

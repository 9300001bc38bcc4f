/*
 * Defines a small thruster whose thrust comes from a fixed maximum scaled by mSpooler's signed
 * output. A positive output pushes forward and a negative one reverses. Update drives visuals and
 * sound from that output. Flame plumes and lens flares turn on by its sign, and the thrust
 * multiplier falls off with air speed along the thrust axis. A second spooler, mSoundThrottle,
 * follows FunctionA and FunctionB to set engine pitch. The decal fields are not serialized and are
 * created in VirtualBuildDecals, and Update's live path uses them without null checks, so decals
 * must be built before a live update.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Runtime.Serialization;

namespace Bririnia.Gimbal.Parts
{
    /// <summary>
    /// Small thruster for steering and low speed maneuvering.
    /// </summary>
    [Serializable]
    public sealed class ManueveringThruster : BaseThruster, IDeserializationCallback
    {
        #region constants

        //Thrust
        const float MaxThrust = 50000;
        #endregion
        #region Fields

       
        
        /// <summary>
        /// Shared by all instances and replaced by each LoadStaticData call.
        /// </summary>
        static ComponentStaticData Data;

        /// <summary>
        /// Each direction has a short plume and a long plume, and every field here is recreated by
        /// VirtualBuildDecals.
        /// </summary>
        [NonSerialized] BaseDecal mForThrust;
        [NonSerialized] BaseDecal mForThrustLong;

        [NonSerialized] BaseDecal mBackThrust;
        [NonSerialized] BaseDecal mBackThrustLong;

        [NonSerialized] BaseDecal mFlareForward;
        [NonSerialized] BaseDecal mFlareBack;
        #endregion
        #region Initialization

        /// <summary>
        /// Used only for sound. It is updated at the end of both branches of Update.
        /// </summary>
        [NonSerialized] Spooler mSoundThrottle;

        public ManueveringThruster()
        {

        }

        public ManueveringThruster(Vector2 inPos) : base(inPos)
        {
				
        }

        public ManueveringThruster(Vector2 inPos, float inAng) : base(inPos, inAng)
        {
				
        }

        protected override Component GetNewInstance()
        {
            return new ManueveringThruster();
        }

        protected override void InstantiateMembers()
        {
            base.InstantiateMembers();
            // Replaces the base spooler. Its signed SpoolOutput selects the forward or reverse
            // decals and multiplier branch in Update.
            mSpooler = new EasilyWindedSpooler(0.15f, 0.23f, true, 0.35f);

            mSoundThrottle = new Spooler(10, 2, true);
        }

        public override void VirtualBuildDecals()
        {
            base.VirtualBuildDecals();

            mForThrust = new BaseDecal(0, 8, 0, "thrust4");
            // Every decal starts off, and Update turns each one on or off every frame.
            mForThrust.On = false;
            mForThrust.FudgeScaleWithZoomFactor = 0.1f;
            AddGlowyDecalToThis(mForThrust);

            mForThrustLong = new BaseDecal(0, 8, 0, "thrust3");
            mForThrustLong.On = false;
            mForThrustLong.FudgeScaleWithZoomFactor = 0.1f;
            mForThrustLong.Alpha = 0.08f;
            AddGlowyDecalToThis(mForThrustLong);

            mBackThrust = new BaseDecal(-0.5f, -8, 3.1f, "thrust4");
            mBackThrust.On = false;
            mBackThrust.FudgeScaleWithZoomFactor = 0.1f;
            AddGlowyDecalToThis(mBackThrust);

            mBackThrustLong = new BaseDecal(-0.5f, -8, 3.1f, "thrust3");
            mBackThrustLong.On = false;
            mBackThrustLong.FudgeScaleWithZoomFactor = 0.1f;
            mBackThrustLong.Alpha = 0.08f;
            AddGlowyDecalToThis(mBackThrustLong);

            mFlareBack = new LensFlareDecal(new Vector2(0, -11), "engine_flare");
            mFlareBack.On = false;
            mFlareBack.Color = new Color(219, 253, 255);
            // The flares start fully transparent, and Update sets their alpha from the spool
            // output.
            mFlareBack.Alpha = 0;
            mFlareBack.Scale = 0.5f;
            AddGlowyDecalToThis(mFlareBack);

             
            mFlareForward = new LensFlareDecal(new Vector2(0, 11), "engine_flare");
            mFlareForward.On = false;
            mFlareForward.Color = new Color(219, 253, 255);
            mFlareForward.Alpha = 0;
            mFlareForward.Scale = 0.5f;
            AddGlowyDecalToThis(mFlareForward);
        }

        #endregion

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }

        public override void Initialize()
        {
            base.Initialize();

            // Set after base.Initialize so it replaces any thrust value the base assigns.
            mThrust = MaxThrust;
        }

        /// <summary>
        /// Empty and does not call the base version, so this part gets no default controls from
        /// this override.
        /// </summary>
        internal override void AssignDefaultControls()
        {
        }
        
        protected override void LoadStaticData()
        {
            ManueveringThruster.Data = new ComponentStaticData(this);
            ComponentLevelStaticData.OriginalPhysics = new Physics(); //Oldstyel.
            ComponentLevelStaticData.DisplayName = "Maneuvering Thruster";
            ComponentLevelStaticData.ShortDisplayName = "Maneuv. Thruster";
            ComponentLevelStaticData.Description =
                "The Maneuvering Thruster is specially designed for the demands of steering and low speed maneuvering. Its thrust curve is very responsive, but drops off after prolonged use.";
            ComponentLevelStaticData.DescFunctionA = "Forward";
            ComponentLevelStaticData.DescFunctionB = "Reverse";
            ComponentLevelStaticData.UnitPrice = 140;
            // 50000 × 0.016 = 800 is shown in the editor.
            ComponentLevelStaticData.EditorThrust = (int)Math.Round(MaxThrust * 0.016f);
            ComponentLevelStaticData.MaxHitPoints = 20;
            ComponentLevelStaticData.OriginalPhysics.Mass = 12;
            ComponentLevelStaticData.OriginalPhysics.Moment = 48000;
            ComponentLevelStaticData.MaxFuel = 0;
            ComponentLevelStaticData.RadarCrossSection = 0.04f;
            ComponentLevelStaticData.ForwardAeroFactor = 3;
            ComponentLevelStaticData.SideAeroFactor = 3;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(16, 16);
            LoadBaseTexture("thruster_ate");
            base.LoadStaticData();
        }

        #region Combat

        public override void Update(GameTime gameTime)
        {
           

            // A dead thruster clears both inputs before base.Update, still advances the sound
            // throttle, and returns before any decal or sound code that uses the decal fields.
            if (Alive == false)
            {
                FunctionA = false;
                FunctionB = false;
                base.Update(gameTime);
                mSoundThrottle.Update(gameTime);
                return;
            }

            // Runs before the spool output is read, so the visuals below reflect this frame's
            // output.
            base.Update(gameTime);

            //The decals
            mForThrust.On = Active && ShowThrust && mSpooler.SpoolOutput > 0;
            // The forward and reverse plumes are exclusive by sign. At an output of exactly zero
            // both stay off, and so do the flares and long plumes copied from them.
            mBackThrust.On = Active && ShowThrust && mSpooler.SpoolOutput < 0;

            mFlareForward.On = mForThrust.On;
            mFlareBack.On = mBackThrust.On;

            mForThrustLong.On = mForThrust.On;
            mBackThrustLong.On = mBackThrust.On;


            // When spooling forward the multiplier is (airY + 400) / 800 + 1, clamped to [0.4, 1].
            // At airY = −400 it is 1, at −880 it is 0.4, and any airY at or above −400 clamps to
            // 1. Reverse mirrors this with −airY. At zero output the multiplier keeps its previous
            // value.
            const float highSpeed = 800;
            const float optSpeed = 400;

            if (mSpooler.SpoolOutput > 0)
            {
                mThrustMultiplier = ((mAirVelocity.Y + optSpeed) / (highSpeed) + 1);
                mThrustMultiplier = MathHelper.Clamp(mThrustMultiplier, 0.4f, 1f);
            }
            else if (mSpooler.SpoolOutput < 0)
            {
                mThrustMultiplier = ((-mAirVelocity.Y + optSpeed) / (highSpeed) + 1);
                mThrustMultiplier = MathHelper.Clamp(mThrustMultiplier, 0.4f, 1f);
            }

            //Flame decals
            mForThrust.Scale = (float)Math.Abs(mSpooler.SpoolOutput);
            // The short plume's width jitters by ±2% and its length by ±20%, both times 0.4, on
            // top of a base scale equal to |output|.
            mForThrust.ScaleV *= new Vector2((Utility.Random.Next_f(0.98f, 1.02f) * 0.4f),
                 (Utility.Random.Next_f(0.8f, 1.2f) * 0.4f)); //Flare out when faster.
            mBackThrust.Scale = (float)Math.Abs(mSpooler.SpoolOutput);
            mBackThrust.ScaleV *= new Vector2((Utility.Random.Next_f(0.98f, 1.02f) * 0.4f),
                (Utility.Random.Next_f(0.8f, 1.2f) * 0.4f)); //Flare out when faster.

            // The long plumes use a fixed 0.9 scale with light jitter, and their brightness
            // follows the spool output through alpha further down.
            mForThrustLong.Scale = 0.9f;
            mForThrustLong.ScaleV *= new Vector2(Utility.Random.Next_f(0.98f, 1.02f), //Flare out when faster.
                Utility.Random.Next_f(0.98f, 1.02f));
            mBackThrustLong.Scale = 0.9f;
            mBackThrustLong.ScaleV *= new Vector2(Utility.Random.Next_f(0.98f, 1.02f), //Flare out when faster.
                Utility.Random.Next_f(0.98f, 1.02f));

            //Flare strength
            mFlareForward.Alpha = (float)Math.Abs(mSpooler.SpoolOutput * 0.07f);
            // At full output the flare alpha is 0.07. At half output it is 0.035.
            mFlareBack.Alpha = (float)Math.Abs(mSpooler.SpoolOutput * 0.07f);

            // Read from OwnerPlayer's team each frame, so a live update needs an owner with a
            // team.
            mForThrust.Color = OwnerPlayer.Team.GetColor(TeamColorType.LightColor);
            mBackThrust.Color = OwnerPlayer.Team.GetColor(TeamColorType.LightColor);

            mForThrustLong.Color = OwnerPlayer.Team.GetColor(TeamColorType.BaseColor);
            mBackThrustLong.Color = OwnerPlayer.Team.GetColor(TeamColorType.BaseColor);

            mForThrust.Alpha = Utility.Random.Next_f(0.9f, 1.0f);
            mBackThrust.Alpha = Utility.Random.Next_f(0.9f, 1.0f);

            // At output 0.5 this gives a random alpha between 0.05 and 0.075.
            mForThrustLong.Alpha = Utility.Random.Next_f(0.1f, 0.15f) * (float)Math.Abs(mSpooler.SpoolOutput);
            mBackThrustLong.Alpha = Utility.Random.Next_f(0.1f, 0.15f) * (float)Math.Abs(mSpooler.SpoolOutput);

            //Special throttle sound applying:
            if (Active == true)
            {
                // Applies only while Active. FunctionA wins when both inputs are held.
                if (FunctionA == true)
                {
                    mSoundThrottle.ApplySpoolUp();
                }
                else if (FunctionB == true)
                {
                    mSoundThrottle.ApplySpoolDown();
                }
            }

            float soundLevel = mSoundThrottle.AbsSpoolOutput;

            // While the main spooler is between 0 and 1, the sound is capped by it. A throttle of
            // 0.8 with a main output of 0.3 gives 0.3, and with a main output of exactly 1 or 0
            // the throttle's 0.8 is used.
            if (mSpooler.AbsSpoolOutput != 0 && mSpooler.AbsSpoolOutput != 1)
            {
                soundLevel = Math.Min(soundLevel, mSpooler.AbsSpoolOutput);
            }

            // The cue is restarted when missing or stopped, and otherwise only repositioned in 3D.
            // Both pitch and engine_ramp then receive the same level.
            if (soundLevel > 0.01f && GimbalGameManager.ClientOptions.SoundOn)
            {
                if (mCueThrust == null || mCueThrust.IsStopped)
                {
                    mCueThrust = GimbalGameManager.SoundManager.Play3D("manueveringthruster", World.Camera.Sound3DListener, SoundEmitter);
                }
                else
                {
                    mCueThrust.Apply3D(World.Camera.Sound3DListener, SoundEmitter);
                }

                mCueThrust.SetVariable("pitch", (float)(soundLevel));
                mCueThrust.SetVariable("engine_ramp", (float)(soundLevel));
            }
            //Stop if necessary!
            else
            {
                // Runs when the level is 0.01 or below or sound is off.
                StopSounds();
            }

            // Advanced after its level was read, so this frame's ApplySpoolUp or ApplySpoolDown
            // shows up in the next frame's level.
            mSoundThrottle.Update(gameTime);
        }

        #endregion
    }
}

/*
 * Defines a lighter, stronger maneuvering thruster part that pushes forward or reverse through its
 * spooler and draws team-colored plumes and flares for whichever direction is spooling. Its stats
 * are set once in a shared static data object. InstantiateMembers swaps in its own throttle
 * spooler and adds a separate sound spooler, and VirtualBuildDecals creates every decal switched
 * off. Each frame, Update toggles and jitters those decals, scales thrust by mAirVelocity.Y, and
 * drives the looping engine sound from the sound spooler.
 */
using System;
using System.Linq;

using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal.Parts
{
    [Serializable()]
    public sealed class AdvancedManueveringThruster : BaseThruster, System.Runtime.Serialization.IDeserializationCallback
    {
        /// <summary>
        /// Shared by every instance. LoadStaticData replaces it and ComponentLevelStaticData hands
        /// it out, so all thrusters of this type see the same stats.
        /// </summary>
        private static ComponentStaticData Data;

        /// <summary>
        /// Base thrust, copied into mThrust by Initialize and scaled for the editor readout in
        /// LoadStaticData.
        /// </summary>
        private const float MaxThrust = 85000;

        /// <summary>
        /// The decals are NonSerialized and are created by VirtualBuildDecals rather than saved
        /// with the part.
        /// </summary>
        [NonSerialized]
        private BaseDecal mForThrust;
        [NonSerialized]
        private BaseDecal mForThrustLong;
        [NonSerialized]
        private BaseDecal mBackThrust;
        [NonSerialized]
        private BaseDecal mBackThrustLong;
        [NonSerialized]
        private BaseDecal mFlareForward;
        [NonSerialized]
        private BaseDecal mFlareBack;

        /// <summary>
        /// Drives the engine sound separately from the thrust spooler. It is only spooled up while
        /// the part is active and a function is pressed.
        /// </summary>
        [NonSerialized]
        private Spooler mSoundThrottle;

        public AdvancedManueveringThruster() { }
        public AdvancedManueveringThruster(Microsoft.Xna.Framework.Vector2 inPos) : base(inPos) { }
        public AdvancedManueveringThruster(Microsoft.Xna.Framework.Vector2 inPos, float inAng) : base(inPos, inAng) { }

        protected override Component GetNewInstance()
        {
            return new AdvancedManueveringThruster();
        }

        protected override void InstantiateMembers()
        {
            // Must run before the replacement below, or anything the base assigns to mSpooler
            // would overwrite it.
            base.InstantiateMembers();

            //override mSpooler with something snappier
            mSpooler = new EasilyWindedSpooler(0.2f, 0.3f, true, 0.2f);
            // Kept apart from mSpooler so the engine sound rises and falls on its own curve. It is
            // limited by mSpooler only while that one is mid-ramp (see Update).
            mSoundThrottle = new Spooler(10f, 2f, true);
        }

        public override void VirtualBuildDecals()
        {
            base.VirtualBuildDecals();
            // Short, bright forward plume. Every decal starts off, and Update switches them by the
            // sign of the spool output.
            mForThrust = new BaseDecal(0, 4, 0, "thrust4");
            mForThrust.On = false;
            mForThrust.FudgeScaleWithZoomFactor = 0.1f;
            AddGlowyDecalToThis(mForThrust);

            // Longer, faint plume at the same spot. Update tints it with the team base color and
            // fades it with spool magnitude.
            mForThrustLong = new BaseDecal(0, 4, 0, "thrust3");
            mForThrustLong.On = false;
            mForThrustLong.FudgeScaleWithZoomFactor = 0.1f;
            mForThrustLong.Alpha = 0.08f;
            AddGlowyDecalToThis(mForThrustLong);

            // Reverse plume pair, placed with a different offset and rotation from the forward
            // pair.
            mBackThrust = new BaseDecal(-0.5f, -4, 3.1f, "thrust4");
            mBackThrust.On = false;
            mBackThrust.FudgeScaleWithZoomFactor = 0.1f;
            AddGlowyDecalToThis(mBackThrust);

            mBackThrustLong = new BaseDecal(-0.5f, -4, 3.1f, "thrust3");
            mBackThrustLong.On = false;
            mBackThrustLong.FudgeScaleWithZoomFactor = 0.1f;
            mBackThrustLong.Alpha = 0.08f;
            AddGlowyDecalToThis(mBackThrustLong);

            // The lens flares sit 11 units either side of the origin. They start invisible and
            // take their alpha from spool magnitude in Update.
            mFlareBack = new LensFlareDecal(new Vector2(0, -11), "engine_flare");
            mFlareBack.On = false;
            mFlareBack.Color = new Color(219, 253, 255);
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

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }

        public override void Initialize()
        {
            base.Initialize();
            // Set after base.Initialize so this value is the one in effect once setup finishes.
            mThrust = MaxThrust;
        }

        /// <summary>
        /// Left empty, so this part gets no default input bindings.
        /// </summary>
        internal override void AssignDefaultControls()
        {
        }

        protected override void LoadStaticData()
        {
            // Data must be assigned first: every following line writes through
            // ComponentLevelStaticData, which returns Data and would otherwise be null.
            Data = new ComponentStaticData(this);
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.DisplayName = "Adv. Maneuv. Thruster";
            ComponentLevelStaticData.ShortDisplayName = "Maneuv. Thruster";
            ComponentLevelStaticData.Description = "The Advanced Maneuvering Thruster is both lighter and more powerful than the standard maneuvering thruster, resulting in greater response and control.";
            ComponentLevelStaticData.DescFunctionA = "Forward";
            ComponentLevelStaticData.DescFunctionB = "Reverse";
            ComponentLevelStaticData.UnitPrice = 260;
            ComponentLevelStaticData.RequiredRank = PlayerRank.Commodore;
            // The editor figure is MaxThrust scaled and rounded: 85000 × 0.016 = 1360.
            ComponentLevelStaticData.EditorThrust = (int)Math.Round(MaxThrust * 0.016f);
            ComponentLevelStaticData.MaxHitPoints = 28;
            ComponentLevelStaticData.OriginalPhysics.Mass = 8;
            ComponentLevelStaticData.OriginalPhysics.Moment = 32000;
            ComponentLevelStaticData.MaxFuel = 0;
            ComponentLevelStaticData.RadarCrossSection = 0.03f;
            ComponentLevelStaticData.ForwardAeroFactor = 1;
            ComponentLevelStaticData.SideAeroFactor = 1;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Microsoft.Xna.Framework.Vector2(16, 16);
            LoadBaseTexture("thruster_ten");
            base.LoadStaticData();
        }


        public override void Update(GameTime gameTime)
        {
            // A dead thruster clears its functions and advances only the sound spooler, with no
            // spool-up applied. Its decals and thrust multiplier are left as they were.
            if (!Alive)
            {
                FunctionA = false;
                FunctionB = false;
                mSoundThrottle.Update(gameTime);
                base.Update(gameTime);
                return;
            }
            base.Update(gameTime);


            // Forward and reverse decals are mutually exclusive, chosen by the sign of
            // SpoolOutput. At exactly zero both are off.
            mForThrust.On = Active && ShowThrust && mSpooler.SpoolOutput > 0;

            mBackThrust.On = Active && ShowThrust && mSpooler.SpoolOutput < 0;

            // The flares and long plumes mirror the short plume of the same direction.
            mFlareForward.On = mForThrust.On;
            mFlareBack.On = mBackThrust.On;
            mForThrustLong.On = mForThrust.On;
            mBackThrustLong.On = mBackThrust.On;

            // Multiplier = (v + 400) / 800 + 1, clamped to 0.4..1, where v is mAirVelocity.Y for
            // forward and its negation for reverse. It stays 1 until v drops below -400 and
            // bottoms out at v = -880; for example, v = -800 gives 0.5.
            float a = 800;
            float b = 400;
            // When the spool output is exactly zero neither branch runs, and mThrustMultiplier
            // keeps last frame's value.
            if (mSpooler.SpoolOutput > 0)
            {
                mThrustMultiplier = (mAirVelocity.Y + b) / a + 1;
                mThrustMultiplier = MathHelper.Clamp(mThrustMultiplier, 0.4f, 1.0f);
            }
            else if (mSpooler.SpoolOutput < 0)
            {
                mThrustMultiplier = (-mAirVelocity.Y + b) / a + 1;
                mThrustMultiplier = MathHelper.Clamp(mThrustMultiplier, 0.4f, 1.0f);
            }

            // Short plumes grow with spool magnitude. ScaleV then gets random flicker (width ±2%,
            // length ±20%) times 0.4.
            mForThrust.Scale = Math.Abs(mSpooler.SpoolOutput);
            mForThrust.ScaleV *= new Vector2(Utility.Random.Next_f(0.98f, 1.02f) * 0.4f, Utility.Random.Next_f(0.8f, 1.2f) * 0.4f);
            mBackThrust.Scale = Math.Abs(mSpooler.SpoolOutput);
            mBackThrust.ScaleV *= new Vector2(Utility.Random.Next_f(0.98f, 1.02f) * 0.4f, Utility.Random.Next_f(0.8f, 1.2f) * 0.4f);
            // Long plumes use a fixed scale with only ±2% jitter; they track spool through alpha
            // instead.
            mForThrustLong.Scale = 0.9f;
            mForThrustLong.ScaleV *= new Vector2(Utility.Random.Next_f(0.98f, 1.02f), Utility.Random.Next_f(0.98f, 1.02f));

            mBackThrustLong.Scale = 0.9f;
            mBackThrustLong.ScaleV *= new Vector2(Utility.Random.Next_f(0.98f, 1.02f), Utility.Random.Next_f(0.98f, 1.02f));

            // A common stretch applied last to all four plumes: 0.8 across, 1.2 along.
            mForThrust.ScaleV *= new Vector2(0.8f, 1.2f);
            mForThrustLong.ScaleV *= new Vector2(0.8f, 1.2f);
            mBackThrust.ScaleV *= new Vector2(0.8f, 1.2f);
            mBackThrustLong.ScaleV *= new Vector2(0.8f, 1.2f);

            // Flare alpha is 6% of spool magnitude, so full spool gives 0.06.
            mFlareForward.Alpha = Math.Abs(mSpooler.SpoolOutput * 0.06f);
            mFlareBack.Alpha = Math.Abs(mSpooler.SpoolOutput * 0.06f);

            // Colors are read from the owner's team every frame: the light shade for short plumes
            // and the base shade for long ones. OwnerPlayer must be set by the time Update runs.
            mForThrust.Color = OwnerPlayer.Team.GetColor(TeamColorType.LightColor);
            mBackThrust.Color = OwnerPlayer.Team.GetColor(TeamColorType.LightColor);
            mForThrustLong.Color = OwnerPlayer.Team.GetColor(TeamColorType.BaseColor);
            mBackThrustLong.Color = OwnerPlayer.Team.GetColor(TeamColorType.BaseColor);

            // Short plumes flicker near full alpha. Long ones get 0.1..0.15 scaled by spool
            // magnitude, so they vanish at zero spool.
            mForThrust.Alpha = Utility.Random.Next_f(0.9f, 1);
            mBackThrust.Alpha = Utility.Random.Next_f(0.9f, 1);
            mForThrustLong.Alpha = Utility.Random.Next_f(0.1f, 0.15f) * Math.Abs(mSpooler.SpoolOutput);
            mBackThrustLong.Alpha = Utility.Random.Next_f(0.1f, 0.15f) * Math.Abs(mSpooler.SpoolOutput);

            //sound
            if (Active)
            {
                // Sound spool-up needs both an active part and a pressed function.
                if (FunctionA || FunctionB) mSoundThrottle.ApplySpoolUp();
            }

            // The sound level follows the sound spooler, but while mSpooler is strictly between 0
            // and 1 the lower value wins. For example, a sound level of 0.9 and thrust of 0.3 give
            // 0.3.
            float sf = mSoundThrottle.AbsSpoolOutput;
            if (mSpooler.AbsSpoolOutput != 0 && mSpooler.AbsSpoolOutput != 1)
            {
                sf = Math.Min(sf, mSpooler.AbsSpoolOutput);
            }


            // Below 0.01, or with sound turned off, the engine sound is stopped. Otherwise a cue
            // is started when none is playing, or the current one is repositioned.
            if (sf > 0.01f && GimbalGameManager.ClientOptions.SoundOn)
            {
                if (mCueThrust == null || mCueThrust.IsStopped)
                {
                    mCueThrust = GimbalGameManager.SoundManager.Play3D("manueveringthruster", this.World.Camera.Sound3DListener, SoundEmitter);
                }
                else
                    mCueThrust.Apply3D(this.World.Camera.Sound3DListener, SoundEmitter);

                // The same level drives both the pitch and ramp variables.
                mCueThrust.SetVariable("pitch", sf);
                mCueThrust.SetVariable("engine_ramp", sf);
            }
            else
                StopSounds();

            // The sound spooler advances after this frame's spool-up request.
            mSoundThrottle.Update(gameTime);
            
        }

    }
}

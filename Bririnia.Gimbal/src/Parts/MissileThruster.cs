/*
 * Defines a missile engine part whose visuals and sound follow an instant on-or-off spooler.
 * Static data shared by all instances is filled in LoadStaticData. The prong, forward flare and
 * two vapour emitters are not serialized and are rebuilt in VirtualBuildDecals. Each Update
 * flickers the prong and flare while spool output is near full, re-arms the smoke and flame
 * emitters, throws occasional sparks backwards, and starts or stops the thrust cue. Damage only
 * matters when the part is a core component, and then it destroys the part outright.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Audio;

namespace Bririnia.Gimbal.Parts {
    [Serializable]
    public sealed class MissileThruster : BaseThruster, IDeserializationCallback {
        #region Class Data
        /// <summary>
        /// Shared by every MissileThruster. ComponentLevelStaticData returns it once LoadStaticData
        /// has run.
        /// </summary>
        static ComponentStaticData Data;
        #endregion

        #region Fields
        /// <summary>
        /// These fields are not serialized, so they exist only after VirtualBuildDecals has run on
        /// the loaded instance.
        /// </summary>
        [NonSerialized]
        BaseDecal mForThrust;
        [NonSerialized]
        BaseDecal mFlareForward;
        [NonSerialized]
        VaporEmitter mVape;
        [NonSerialized]
        VaporEmitter mFlame;
        #endregion

        #region Constructors
        public MissileThruster() { }

        public MissileThruster(Vector2 inPos) : base(inPos) { }

        public MissileThruster(Vector2 inPos, float inAng) : base(inPos, inAng) { }
        #endregion

        #region Component Methods
        protected override Component GetNewInstance() {
            return new MissileThruster();
        }

        protected override void InstantiateMembers() {
            base.InstantiateMembers();
            // The InstantSpooler sets the position outright instead of ramping, so the prong
            // threshold in Update is met as soon as spool-up is applied.
            mSpooler = new InstantSpooler(1f, 1f, true);
        }

        public override void VirtualBuildDecals() {
            base.VirtualBuildDecals();
            mForThrust = new BaseDecal(0f, 3f, 0f, "thrust2");
            mForThrust.Scale = 1.2f;
            mForThrust.On = false;
            AddGlowyDecalToThis(mForThrust);

            mFlareForward = new LensFlareDecal(new Vector2(0f, 7), "engine_flare");
            mFlareForward.Color = new Color(255, 250, 219);
            mFlareForward.Alpha = 0.3f;
            mFlareForward.Scale = 0.8f;
            mFlareForward.On = false;
            AddGlowyDecalToThis(mFlareForward);

            // Smoke is ejected at 200 and flame at 700. Both emitters are attached as ordinary
            // decals, while the prong and forward flare are attached as glowy ones.
            mVape = new VaporEmitter(1.2f, new Color((byte)224, (byte)220, (byte)210, (byte)150), new Color((byte)196, (byte)188, (byte)170, (byte)0), 1f, 0f, 5f);
            mVape.EjectVelocity = 200f;

            Color innerColor = new Color((byte)246, (byte)238, (byte)112, (byte)255);
            Color outerColor = new Color((byte)191, (byte)124, (byte)19, (byte)255);

            mFlame = new VaporEmitter(1.5f, innerColor, outerColor, 0.2f, 0f, 5f);
            mFlame.EjectVelocity = 700f;

            AddDecalToThis(mVape);
            AddDecalToThis(mFlame);
        }

        protected override ComponentStaticData ComponentLevelStaticData {
            get {
                return Data;
            }
        }

        protected override void LoadStaticData() {
            Data = new ComponentStaticData(this);
            ComponentLevelStaticData.DisplayName = "Missile Thruster";
            ComponentLevelStaticData.OriginalPhysics = new Physics();

            ComponentLevelStaticData.VirtualBuildOnly = true;
            ComponentLevelStaticData.MaxHitPoints = 20f;
            ComponentLevelStaticData.OriginalPhysics.Mass = 1f;
            ComponentLevelStaticData.OriginalPhysics.Moment = 4000f;
            ComponentLevelStaticData.MaxFuel = 4.2000003f;
            ComponentLevelStaticData.RadarCrossSection = 2f;

            ComponentLevelStaticData.ForwardAeroFactor = 0.01f;
            ComponentLevelStaticData.SideAeroFactor = 0.01f;

            ComponentLevelStaticData.NoClip = true;

            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(128f, 134f);
            ComponentLevelStaticData.NoImage = true;
            ComponentLevelStaticData.NoUnderglow = true;
            base.LoadStaticData();
        }

        public override void Initialize() {
            base.Initialize();
            // Set after base.Initialize, so this value is the one in effect.
            mThrust = 10000f;
        }
        #endregion

        /// <summary>
        /// The damage amount is ignored: a core thruster is destroyed by any hit, and any other
        /// thruster is left untouched.
        /// </summary>
        public override void DoDamage(float dmg, Player killer, Vector2 worldPosition, Component murderWeapon, bool isCollision) {
            if (IsCoreComponent) {
                Destroy();
            }
        }

        public override void Update(GameTime gameTime) {
            // A dead thruster clears both functions and still runs the base update, but skips all
            // the effects and sound below.
            if (!Alive) {
                FunctionA = false;
                FunctionB = false;
                base.Update(gameTime);
                return;
            }

            float noiseFactor = Utility.Random.Next_f(0.5f, 1f);

            // The prong and flare show only when the spool output magnitude is above 0.9, the part
            // is active and thrust display is enabled.
            mForThrust.On = (Math.Abs(mSpooler.SpoolOutput) > 0.9f) && Active && ShowThrust;    //complete hack to make thruster prong appear...
            mFlareForward.On = mForThrust.On;

            // noiseFactor is drawn once per frame between 0.5 and 1, so the prong and flare alpha
            // flicker together.
            mForThrust.Alpha = 1f * noiseFactor;
            mForThrust.Scale = 0.8f;
            mForThrust.ScaleV *= new Vector2(Utility.Random.Next_f(1.1f, 1.3f), Utility.Random.Next_f(0.9f, 1.5f));
            mFlareForward.Alpha = 0.16f * noiseFactor;

            if (mPuffRequested) {
                // A requested puff arms three seconds of smoke with a lifetime multiplier of 0.75.
                mVape.Vapate(Utility.GetTimeSpanInSeconds(3f), 0.75f);
            }

            if (mForThrust.On) {
                // Called on every frame the prong shows, each time with a one-second span.
                mVape.Vapate(Utility.GetTimeSpanInSeconds(1f), ThrustSpriteFollowAngleFactor);
                mFlame.Vapate(Utility.GetTimeSpanInSeconds(1f), 0.07f);

                // Sparks start 5 units along the part's rotated axis and are moved one frame ahead
                // by its velocity.
                Vector2 pos = AbsolutePosition + Vector2.Transform(new Vector2(0f, 5f), Matrix.CreateRotationZ(AbsoluteAngle));
                pos += AbsoluteVelocity * (float)gameTime.ElapsedGameTime.TotalSeconds;

                // On average one frame in five makes a spark. It flies backwards at 700 to 900,
                // within 0.2 radians either side of the reversed direction.
                if (GimbalGameManager.ClientOptions.ShowParticles && Utility.Random.Next_f() < 0.2f) {
                    float life = 0.3f + Utility.Random.Next_f() * 0.3f;
                    Spark sparkParticle = new Spark(pos, "particle", life, new Color((byte)255, (byte)255, (byte)255, (byte)255), new Color((byte)200, (byte)100, (byte)100, (byte)0));
                    sparkParticle.IsGlowy = true;
                    sparkParticle.BlurOn = true;
                    float mag = 700f + Utility.Random.Next_f() * 200f;
                    float ang = Utility.Random.Next_f(-0.2f, 0.2f);
                    sparkParticle.Physics.Velocity = Vector2.Transform((UnitDirection * -mag), Matrix.CreateRotationZ(ang));
                    sparkParticle.Scale = Utility.Random.Next_f(0.3f, ThrustSpriteFollowAngleFactor);
                    World.IntroduceNewParticle(sparkParticle, true);
                }
            } else {
                mFlareForward.Alpha = 0f;
                mForThrust.Alpha = 0f;
            }

            // Sound keys off spool output above 0.01 rather than the prong threshold, so it plays
            // at any noticeable thrust.
            if (mSpooler.AbsSpoolOutput > 0.01f && GimbalGameManager.ClientOptions.SoundOn) {
                if (mCueThrust == null || mCueThrust.IsStopped) {
                    mCueThrust = GimbalGameManager.SoundManager.Play3D("missile_thrust", World.Camera.Sound3DListener, SoundEmitter);
                } else {
                    mCueThrust.Apply3D(World.Camera.Sound3DListener, SoundEmitter);
                }
            } else {
                StopSounds();
            }
            base.Update(gameTime);
        }
        public override void DeathLogic() {
            // Only the forward flare is marked dead here before the base death logic runs.
            mFlareForward.Alive = false;
            base.DeathLogic();
        }
    }
}

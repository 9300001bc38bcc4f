/*
 * Defines a heavy propulsion part that adds a cubic spooler, a fixed thrust of 75000 and a set of
 * exhaust effects to BaseThruster. VirtualBuildDecals creates forward and reverse plumes, lens
 * flares and ion trails and keeps references to them. Every frame, Update drives these from the
 * spooler's signed output, the part's total velocity and the owning team's colours, and also plays
 * a positional engine sound. The decal fields are not serialized, so VirtualBuildDecals has to run
 * before Update dereferences them.
 */
namespace Bririnia.Gimbal.Parts
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public sealed class HeavyThruster : BaseThruster, IDeserializationCallback
    {
        private const float MaxThrust = 75000f;
        /// <summary>
        /// Forward and reverse plume sprites. Update switches each one on only for the matching
        /// sign of spool output.
        /// </summary>
        [NonSerialized]
        private BaseDecal mForThrust;
        [NonSerialized]
        private BaseDecal mBackThrust;
        [NonSerialized]
        private BaseDecal mFlareForward;
        [NonSerialized]
        private BaseDecal mFlareBack;
        /// <summary>
        /// Ion trails behind the forward and reverse ends, fed through Vapate while the matching
        /// plume is on.
        /// </summary>
        [NonSerialized]
        private BrailEmitter mIonTrail;
        [NonSerialized]
        private BrailEmitter mIonTrailBack;
        private static ComponentStaticData Data;

        public HeavyThruster()
        {
        }

        public HeavyThruster(Vector2 inPos) : base(inPos)
        {
        }

        public HeavyThruster(Vector2 inPos, float inAng) : base(inPos, inAng)
        {
        }

        protected override Component GetNewInstance()
        {
            return new HeavyThruster();
        }

        protected override void InstantiateMembers()
        {
            base.InstantiateMembers();
            // Update reads this spooler's signed output and position for direction, strength and
            // effect thresholds.
            base.mSpooler = new CubicSpooler(1f, 0.8f, true);
        }

        public override void VirtualBuildDecals()
        {
            base.VirtualBuildDecals();
            this.mForThrust = new BaseDecal(0f, 7f, 0f, "thrust5")
            {
                On = false,
                FudgeScaleWithZoomFactor = 0.1f
            };
            base.AddGlowyDecalToThis(this.mForThrust);
            // The reverse plume sits at the other end (y -6), with a starting angle of 3.1, near
            // pi, so it faces the other way.
            this.mBackThrust = new BaseDecal(0f, -6f, 3.1f, "thrust5")
            {
                On = false,
                FudgeScaleWithZoomFactor = 0.1f
            };
            base.AddGlowyDecalToThis(this.mBackThrust);
            this.mFlareBack = new LensFlareDecal(new Vector2(0f, -11f), "engine_flare")
            {
                Color = new Microsoft.Xna.Framework.Graphics.Color(0xdb, 0xfd, 0xff),
                Alpha = 0.03f,
                Scale = 0.5f
            };
            base.AddGlowyDecalToThis(this.mFlareBack);
            this.mFlareForward = new LensFlareDecal(new Vector2(0f, 12f), "engine_flare")
            {
                Color = new Microsoft.Xna.Framework.Graphics.Color(0xdb, 0xfd, 0xff),
                Alpha = 0.03f,
                Scale = 0.5f
            };
            base.AddGlowyDecalToThis(this.mFlareForward);
            // These are only the starting trail looks, because Update replaces both property sets
            // every frame with team colours.
            SpriteProperties startProperties = new SpriteProperties(new Microsoft.Xna.Framework.Graphics.Color(0x5a, 0xd2, 0xff, 0x32), 0.5f);
            SpriteProperties endProperties = new SpriteProperties(new Microsoft.Xna.Framework.Graphics.Color(0, 20, 0xff, 0), 0.35f);
            this.mIonTrail = new BrailEmitter(new Vector2(0f, 12f), "ion_trail_line", startProperties, endProperties, 0.9f, 1f);
            // Rotated by pi so the forward trail is emitted opposite to the reverse trail, which
            // keeps angle zero.
            this.mIonTrail.Physics.Angle = 3.14159274f;
            this.mIonTrail.EjectVelocity = 400f;
            base.AddDecalToThis(this.mIonTrail);
            this.mIonTrailBack = new BrailEmitter(new Vector2(0f, -11f), "ion_trail_line", startProperties, endProperties, 0.9f, 1f);
            this.mIonTrailBack.EjectVelocity = 400f;
            base.AddDecalToThis(this.mIonTrailBack);
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get
            {
                return Data;
            }
        }

        public override void Initialize()
        {
            base.Initialize();
            // Set after base.Initialize so this value is the one that stays. It equals MaxThrust.
            base.mThrust = 75000f;
        }

        protected override void LoadStaticData()
        {
            Data = new ComponentStaticData(this)
            {
                OriginalPhysics = new Physics(),
                DisplayName = "Heavy Thruster",
                Description = "The Heavy Thruster provides general purpose propulsion best suited for large and heavy platforms. It boasts immense thrust, but is affected by high mass and slow throttle response.",
                DescFunctionA = "Forward",
                DescFunctionB = "Reverse",
                UnitPrice = 210,
                RequiredRank = PlayerRank.Commander,
                EditorThrust = (int)Math.Round(1200.0000569969416),
                MaxHitPoints = 70f
            };
            ComponentLevelStaticData.OriginalPhysics.Mass = 60f;
            ComponentLevelStaticData.OriginalPhysics.Moment = 240000f;
            ComponentLevelStaticData.MaxFuel = 0f;
            ComponentLevelStaticData.RadarCrossSection = 0.2f;
            ComponentLevelStaticData.ForwardAeroFactor = 13f;
            ComponentLevelStaticData.SideAeroFactor = 13f;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(24f, 24f);
            LoadBaseTexture("thruster_too");
            base.LoadStaticData();
        }

        public override void Update(GameTime gameTime)
        {
            // A dead thruster clears both inputs and runs the base update, but none of its effects
            // or sounds are touched.
            if (!base.Alive)
            {
                base.FunctionA = false;
                base.FunctionB = false;
                base.Update(gameTime);
            }
            else
            {
                // A plume shows only while the part is active, thrust display is on, and output
                // has the matching sign. At exactly zero output, both plumes are off.
                this.mForThrust.On = base.Active && (base.ShowThrust && (base.mSpooler.SpoolOutput > 0f));
                this.mBackThrust.On = base.Active && (base.ShowThrust && (base.mSpooler.SpoolOutput < 0f));
                this.mFlareForward.On = this.mForThrust.On;
                this.mFlareBack.On = this.mBackThrust.On;
                Vector2 totalVelocity = this.TotalVelocity;
                // The exhaust vector points backward along the part at the trail's eject speed,
                // 400.
                Vector2 vector2 = -mPhysics.Forward * this.mIonTrail.EjectVelocity;
                float angle = Utility.GetAngle(totalVelocity - vector2);
                // Multiplies the angle by (1 - |angle|/pi). For example, pi/2 becomes pi/4, a
                // near-zero angle barely changes, and pi becomes 0.
                angle *= MathHelper.Lerp(1f, 0f, Math.Abs(angle) / 3.14159274f);
                this.mForThrust.Physics.Angle = angle * ThrustSpriteFollowAngleFactor;
                // The reverse plume repeats the calculation with the velocity negated, then adds
                // pi so the sprite faces backward.
                totalVelocity = totalVelocity * -1f;
                vector2 = -mPhysics.Forward * this.mIonTrail.EjectVelocity;
                angle = Utility.GetAngle(totalVelocity - vector2);
                angle *= MathHelper.Lerp(1f, 0f, Math.Abs(angle) / 3.14159274f);
                this.mBackThrust.Physics.Angle = (angle * ThrustSpriteFollowAngleFactor) + 3.14159274f;
                // A random width factor of 0.72–0.8 and a length factor of 0.9–1.1 are each
                // multiplied by the absolute output. This makes the plume flicker and shrink to
                // nothing at zero output.
                this.mForThrust.ScaleV = new Vector2(Utility.Random.Next_f(0.72f, 0.8f) * Math.Abs(base.mSpooler.SpoolOutput), Utility.Random.Next_f(0.9f, 1.1f) * Math.Abs(base.mSpooler.SpoolOutput));
                this.mBackThrust.ScaleV = new Vector2(Utility.Random.Next_f(0.72f, 0.8f) * Math.Abs(base.mSpooler.SpoolOutput), Utility.Random.Next_f(0.9f, 1.1f) * Math.Abs(base.mSpooler.SpoolOutput));
                this.mIonTrail.Alpha = MathHelper.Clamp((ThrustSpriteFollowAngleFactor * base.mSpooler.SpoolOutput), 0f, 1f);
                // Only negative output gives the reverse trail any alpha. For example, output -0.5
                // gives 0.3, and any positive output clamps to 0.
                this.mIonTrailBack.Alpha = MathHelper.Clamp((-0.6f * base.mSpooler.SpoolOutput), 0f, 1f);
                // Rebuilt from the owning team every frame: the start has alpha 1 and size 0.55,
                // and the end has alpha 0 and size 0.39. Both trails share these two objects.
                SpriteProperties properties = new SpriteProperties(new Microsoft.Xna.Framework.Graphics.Color(base.OwnerPlayer.Team.GetColor(TeamColorType.TrailStartColor), 1f), 0.55f);
                SpriteProperties properties2 = new SpriteProperties(new Microsoft.Xna.Framework.Graphics.Color(base.OwnerPlayer.Team.GetColor(TeamColorType.TrailEndColor), 0f), 0.39f);
                this.mIonTrail.StartProperties = properties;
                this.mIonTrail.EndProperties = properties2;
                this.mIonTrailBack.StartProperties = properties;
                this.mIonTrailBack.EndProperties = properties2;
                Microsoft.Xna.Framework.Graphics.Color c = Utility.MultiplyColorBrightness(base.OwnerPlayer.Team.GetColor(TeamColorType.BaseColor), ThrustSpriteFollowAngleFactor);
                this.mForThrust.Color = c;
                this.mBackThrust.Color = c;
                this.mForThrust.Alpha = Utility.Random.Next_f(ThrustSpriteFollowAngleFactor, 0.7f);
                this.mBackThrust.Alpha = Utility.Random.Next_f(ThrustSpriteFollowAngleFactor, 0.7f);
                this.mFlareForward.Color = c;
                this.mFlareBack.Color = c;
                // Flare alpha grows with output in either direction. For example, output -0.5
                // gives 0.03.
                this.mFlareForward.Alpha = Math.Abs(base.mSpooler.SpoolOutput * 0.06f);
                this.mFlareBack.Alpha = Math.Abs(base.mSpooler.SpoolOutput * 0.06f);
                // A trail emits only once spool position passes 0.1 in the plume's direction, not
                // merely when output is nonzero.
                if (this.mForThrust.On && (base.mSpooler.SpoolPosition > 0.1f))
                {
                    this.mIonTrail.Vapate(Utility.GetTimeSpanInSeconds(0.9f));
                }
                if (this.mBackThrust.On && (base.mSpooler.SpoolPosition < -0.1f))
                {
                    this.mIonTrailBack.Vapate(Utility.GetTimeSpanInSeconds(0.9f));
                }
                if ((base.mSpooler.AbsSpoolOutput > 0.01f) && GimbalGameManager.ClientOptions.SoundOn)
                {
                    // Starts a new cue when none exists or the last one has stopped. Otherwise it
                    // only refreshes the cue's 3D position against the camera listener.
                    if ((base.mCueThrust == null) || base.mCueThrust.IsStopped)
                    {
                        base.mCueThrust = GimbalGameManager.SoundManager.Play3D("hthruster", base.World.Camera.Sound3DListener, base.SoundEmitter);
                    }
                    else
                    {
                        base.mCueThrust.Apply3D(base.World.Camera.Sound3DListener, base.SoundEmitter);
                    }
                    // The negated Y air velocity is mapped from the 0–1200 range onto 0.3–1, then
                    // multiplied by the absolute output to give the pitch.
                    float num = -base.mAirVelocity.Y;
                    float num2 = Utility.ReRange(num, 0f, 1200f, 0.3f, 1f);
                    base.mCueThrust.SetVariable("pitch", base.mSpooler.AbsSpoolOutput * num2);
                    base.mCueThrust.SetVariable("engine_ramp", base.mSpooler.AbsSpoolOutput);
                }
                else
                {
                    // When output is 0.01 or less, or sound is off, the thruster's sounds are
                    // stopped.
                    base.StopSounds();
                }
                base.Update(gameTime);
            }
        }
    }
}

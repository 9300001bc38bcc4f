/*
 * Models a burn-type rocket thruster. Initialize sets full thrust, InstantiateMembers sets the
 * nozzle offset and the spooler whose SpoolOutput drives every visual and sound, and
 * VirtualBuildDecals creates the glow, flare, vapour and flame effects at 1.3 times the nozzle
 * offset. Each Update flickers and scales the glow with spool output, emits vapour, flame, sparks
 * and camera shake while thrusting, and steps a three-phase sound sequence. StopSounds ends both
 * sound cues.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework.Audio;

namespace Bririnia.Gimbal.Parts
{
	/// <summary>
	/// Rocket!
	/// </summary>
	[Serializable]
	public sealed class RocketMotor : BaseThruster, IDeserializationCallback
	{
		/// <summary>
		/// Assigned to mThrust in Initialize, after the base setup.
		/// </summary>
		private const float MaxThrust = 150000f;

		private static ComponentStaticData Data;
		/// <summary>
		/// Effect objects and sound state are not serialized: decals come back through
		/// VirtualBuildDecals, and the phase returns to Off, the enum's default value.
		/// </summary>
		[NonSerialized]
		private BaseDecal mForThrust;
		[NonSerialized]
		private BaseDecal mFlareForward;
		[NonSerialized]
		private VaporEmitter mVape;
		[NonSerialized]
		private VaporEmitter mFlame;
		[NonSerialized]
		private Cue mCueContinue;
		[NonSerialized]
		private Cue mCueStart;
		[NonSerialized]
		private RocketPhase mRocketPhase;
		/// <summary>
		/// Off: no cue playing; Starting: the start cue plays; Continue: the second cue plays once
		/// the start cue has stopped.
		/// </summary>
		private enum RocketPhase { Off, Starting, Continue }

		public RocketMotor() { }
		public RocketMotor(Vector2 inPos) : base(inPos) { }
		public RocketMotor(Vector2 inPos, float inAng) : base(inPos, inAng) { }

		protected override Component GetNewInstance() { return new RocketMotor(); }

		protected override void InstantiateMembers()
		{
			base.InstantiateMembers();
			// Local nozzle offset; the effects sit at 1.3 times it, e.g. (0,17) gives (0,22.1).
			mNozzlePos = new Vector2(0, 17);


			mSpooler = new DelayStickySpooler(20, 20, false, Utility.GetTimeSpanInSeconds(5));

		}

		public override void VirtualBuildDecals()
		{
			base.VirtualBuildDecals();

			mForThrust = new BaseDecal(0, 18, 0, "thrust2");
			mForThrust.Scale = 1.3f;
			mForThrust.On = false;
			mForThrust.Alpha = 0.1f;
			mForThrust.FudgeScaleWithZoomFactor = 0.1f;
			AddGlowyDecalToThis(mForThrust);

			mFlareForward = new LensFlareDecal(new Vector2(0, 7), "engine_flare");
			mFlareForward.Color = new Color(255, 250, 219);
			mFlareForward.Physics.Position = mNozzlePos * 1.3f;
			mFlareForward.Alpha = 0.16f;
			mFlareForward.Scale = 1f;
			AddGlowyDecalToThis(mFlareForward);

			mVape = new VaporEmitter(3, 1, 0, 40);
			mVape.Physics.Position = mNozzlePos * 1.3f;
			mVape.EjectVelocity = 200;
			AddDecalToThis(mVape);

			Color start = new Color(246, 238, 112, 255);
			Color end = new Color(191, 124, 19, 255);

			mFlame = new VaporEmitter(2, start, end, 0.2f, 0, 15);
			mFlame.Physics.Position = mNozzlePos * 1.3f;
			mFlame.EjectVelocity = 700;
			AddDecalToThis(mFlame);
		}

		protected override ComponentStaticData ComponentLevelStaticData { get { return Data; } }
		public override void Initialize()
		{
			base.Initialize();
			mThrust = MaxThrust;
		}
		protected override void LoadStaticData()
		{
			Data = new ComponentStaticData(this);
			ComponentLevelStaticData.OriginalPhysics = new Physics();

			ComponentLevelStaticData.DisplayName = "Liquid Rocket Motor";
			ComponentLevelStaticData.ShortDisplayName = "Rocket";
			ComponentLevelStaticData.Description = "The Liquid Rocket Motor burns liquid oxygen and hydrogen, and provides an extremely high amount of thrust for a brief period, until the fuel is spent. The engine carries enough fuel for three burns of 5 seconds each. The rocket's light weight and extreme thrust make it well suited for extra thrust in emergency situations.";
			ComponentLevelStaticData.DescFunctionA = "Burn";
			ComponentLevelStaticData.UnitPrice = 110;
			ComponentLevelStaticData.RequiredRank = PlayerRank.Captain;
			ComponentLevelStaticData.EditorThrust = (int)Math.Round(2400.0);

			ComponentLevelStaticData.MaxHitPoints = 20f;
			ComponentLevelStaticData.OriginalPhysics.Mass = 10;
			ComponentLevelStaticData.OriginalPhysics.Moment = 40000;
			ComponentLevelStaticData.MaxFuel = 15;
			ComponentLevelStaticData.RadarCrossSection = 0.3f;
			ComponentLevelStaticData.ForwardAeroFactor = 5;
			ComponentLevelStaticData.SideAeroFactor = 6;
			ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(16, 13);

			LoadBaseTexture("thruster_rocket1");

			base.LoadStaticData();
		}

		public override void Update(GameTime gameTime)
		{
			// A destroyed rocket clears both functions and skips all effects and sound updates,
			// leaving the cues as they were.
			if (!Alive)
			{
				FunctionA = false;
				FunctionB = false;
				base.Update(gameTime);
				return;
			}

			// The glow shows only with the motor active, thrust display on and positive spool
			// output; the flare follows the glow.
			mForThrust.On = Active && ShowThrust && mSpooler.SpoolOutput > 0;
			mFlareForward.On = mForThrust.On;
			// Alpha flickers with spool output, e.g. output 0.5 gives 0.1 to 0.5 each frame. Size
			// equals the output on both axes, then is stretched randomly by 1.1 to 1.3 in x and
			// 0.9 to 1.5 in y.
			mForThrust.Alpha = Math.Abs(mSpooler.SpoolOutput) * Utility.Random.Next_f(0.2f, 1f);
			mForThrust.ScaleV = new Vector2(Math.Abs(mSpooler.SpoolOutput), Math.Abs(mSpooler.SpoolOutput));
			mForThrust.ScaleV *= new Vector2(Utility.Random.Next_f(1.1f, 1.3f), Utility.Random.Next_f(0.9f, 1.5f));

			// FunctionB is cleared every frame before the base update.
			FunctionB = false;

			// Smoke puffing:
			if (this.mPuffRequested) mVape.Vapate(new TimeSpan(TimeSpan.TicksPerSecond * 3 / 10), 0.5f);

			if (Active && ShowThrust)
			{
				// Above 0.8 output, vapour and flame are emitted, and the camera shakes when it
				// follows the vessel this rocket belongs to.
				if (Math.Abs(mSpooler.SpoolOutput) > 0.8f)
				{
					mVape.Vapate(new TimeSpan(0, 0, 1), 0.5f);
					mFlame.Vapate(new TimeSpan(0, 0, 1), 0.05f);
					if (World.Camera.Target == RootParentAttachment) World.Camera.Shake(0.2f);
				}

				// With particles on, a spark spawns with chance frame time × 30 × output, e.g.
				// 1/60 s at full output gives 0.5 per frame, about 30 sparks a second.
				if (GimbalGameManager.ClientOptions.ShowParticles)
				{
					// Spark: Emitted from Nozzle
					if (Utility.Chance((float)gameTime.ElapsedGameTime.TotalSeconds * 30 * mSpooler.SpoolOutput))
					{
						Vector2 sp = this.AbsolutePosition;
						// Sparks start at the nozzle offset rotated into world space, pushed ahead
						// by one frame of the rocket's velocity.
						sp = this.AbsolutePosition + Vector2.Transform(mNozzlePos, Matrix.CreateRotationZ(this.AbsoluteAngle));
						sp += AbsoluteVelocity * (float)gameTime.ElapsedGameTime.TotalSeconds;
						float s = 0.3f + Utility.Random.Next_f() * 0.3f;
						Spark spark = new Spark(sp, "particle", s, new Color(255, 255, 255, 255), new Color(200, 100, 100, 0));
						spark.IsGlowy = true;
						spark.BlurOn = true;
						float vel = 700 + Utility.Random.Next_f() * 200;
						float ang = Utility.Random.Next_f(-0.2f, 0.2f);
						// Sparks fly opposite the rocket's facing at 700 to 900 units, spread up
						// to 0.2 radians either side.
						spark.Physics.Velocity = Vector2.Transform(this.UnitDirection * -vel, Matrix.CreateRotationZ(ang));
						spark.Scale = Utility.Random.Next_f(0.3f, ThrustSpriteFollowAngleFactor);
						World.IntroduceNewParticle(spark, true);
					}
				}
			}
			else
			{
				// Without visible thrust both alphas are zeroed, overriding the flicker set above.
				mFlareForward.Alpha = 0;
				mForThrust.Alpha = 0;
			}


			// With sound disabled, the phase and both cues are left untouched.
			if (GimbalGameManager.ClientOptions.SoundOn)
			{
				// Above 0.1 output the sound chain runs; at or below it the phase drops to Off and
				// both cues stop every frame, whatever the phase was.
				bool hungry = mSpooler.SpoolOutput > 0.1f;

				if (!hungry)
				{
					mRocketPhase = RocketPhase.Off;
					StopSounds();
				}

				// The reset runs first, so a fading burn cannot start a new cue in the same frame.
				if (mRocketPhase == RocketPhase.Off)
				{
					if (hungry)
					{
						mRocketPhase = RocketPhase.Starting;
						mCueStart = GimbalGameManager.SoundManager.Play3D("rocket_start", World.Camera.Sound3DListener, SoundEmitter);
					}
				}
				else if (mRocketPhase == RocketPhase.Starting)
				{
					mCueStart.Apply3D(World.Camera.Sound3DListener, SoundEmitter);

					// The start cue is kept in 3D position each frame, and the second cue starts
					// only once it has stopped.
					if (mCueStart.IsStopped)
					{
						mRocketPhase = RocketPhase.Continue;
						mCueContinue = GimbalGameManager.SoundManager.Play3D("rocket_continue", World.Camera.Sound3DListener, SoundEmitter);
					}
				}
				else if (mRocketPhase == RocketPhase.Continue)
				{
					mCueContinue.Apply3D(World.Camera.Sound3DListener, SoundEmitter);
				}
			}

			base.Update(gameTime);

		}

		public override void StopSounds()
		{
			GimbalGameManager.SoundManager.Stop(mCueStart);
			GimbalGameManager.SoundManager.Stop(mCueContinue);
		}
	}
}

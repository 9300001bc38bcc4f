/*
 * A thruster part whose thrust is set to its maximum in Initialize and whose fuel capacity is
 * zero. InstantiateMembers gives it an EasilyWindedSpooler, and VirtualBuildDecals attaches two
 * exhaust sprites and a flare. While alive, Update switches these decals on when the spool output
 * is positive, sizes and tints them from the spool output and team colors, and scales thrust by
 * the airflow along the thruster's Y axis. It then defers to the base update. A dead thruster
 * clears both functions and only runs the base update.
 */
namespace Bririnia.Gimbal.Parts {
	[System.Serializable]
	public sealed class ImpulseThruster : BaseThruster, System.Runtime.Serialization.IDeserializationCallback {
		/// <summary>
		/// EditorThrust is derived from this value: 170000 * 0.016 rounds to 2720.
		/// </summary>
		private const float MaxThrust = 170000;
		private static ComponentStaticData Data;

		#region Decals
		/// <summary>
		/// None of the decals are serialized. VirtualBuildDecals recreates them, and Update assumes
		/// that has already happened.
		/// </summary>
		[System.NonSerialized]
		private BaseDecal mForThrust;
		[System.NonSerialized]
		private BaseDecal mForThrustLong;
		[System.NonSerialized]
		private BaseDecal mFlareForward;
		#endregion


		#region Constructors
		/// <summary>
		/// Creates a new instance of an impulse thruster.
		/// </summary>
		public ImpulseThruster() {
		}

		/// <summary>
		/// Creates a new instance of an impulse thruster.
		/// </summary>
		/// <param name="inPos">Initial position.</param>
		public ImpulseThruster(Microsoft.Xna.Framework.Vector2 inPos) : base(inPos) {
		}
		
		/// <summary>
		/// Creates a new instance of an impulse thruster.
		/// </summary>
		/// <param name="inPos">Initial position.</param>
		/// <param name="inAng">Initial angle.</param>
		public ImpulseThruster(Microsoft.Xna.Framework.Vector2 inPos, float inAng) : base(inPos, inAng) {
		}
		#endregion

		#region GetNewInstance, InstantiateMembers, VirtualBuildDecals
		protected override Component GetNewInstance() {
			return new ImpulseThruster();
		}

		protected override void InstantiateMembers() {
			base.InstantiateMembers();
			mSpooler = new EasilyWindedSpooler(4f, 0.2f, false, 0.02f);
		}

		public override void VirtualBuildDecals() {
			base.VirtualBuildDecals();

			#region Thruster Exhaust
			mForThrust = new BaseDecal(0, 10, 0f, "thrust4");
			mForThrust.On = false;
			mForThrust.FudgeScaleWithZoomFactor = 0.1f;
			AddGlowyDecalToThis(mForThrust);

			mForThrustLong = new BaseDecal(0, 10, 0f, "thrust3");
			// Update overwrites On every frame while the thruster is alive, so this starting value
			// only lasts until the first update.
			mForThrustLong.On = true;
			mForThrustLong.FudgeScaleWithZoomFactor = 0.1f;
			mForThrustLong.Alpha = 0.08f;
			AddGlowyDecalToThis(mForThrustLong);
			#endregion

			#region Flares
			mFlareForward = new LensFlareDecal(new Microsoft.Xna.Framework.Vector2(0, 13), "engine_flare");
			mFlareForward.Color = new Microsoft.Xna.Framework.Graphics.Color(219, 253, 255);
			mFlareForward.Alpha = 0f;
			mFlareForward.Scale = 0.5f;
			AddGlowyDecalToThis(mFlareForward);
			#endregion
		}

		protected override ComponentStaticData ComponentLevelStaticData {
			get {
				return Data;
			}
		}
		#endregion

		public override void Initialize() {
			base.Initialize();

			// To make it instant startup
			mThrust = MaxThrust;
		}

		protected override void LoadStaticData() {
			Data = new ComponentStaticData(this);

			ComponentLevelStaticData.OriginalPhysics = new Physics();

			ComponentLevelStaticData.DisplayName = "Impulse Thruster";
			ComponentLevelStaticData.Description = "The Impulse Thruster is a unique propulsion system which delivers its thrust in a highly focused short burst. This makes it useful for quick accelerations, but leaves it completely incapable of maintaining sustained propulsion.";
			ComponentLevelStaticData.DescFunctionA = "Forward";
			ComponentLevelStaticData.UnitPrice = 90;

			ComponentLevelStaticData.EditorThrust = (int)System.Math.Round(MaxThrust * 0.016f);

			ComponentLevelStaticData.MaxHitPoints = 5 * 4;
			ComponentLevelStaticData.OriginalPhysics.Mass = 12;
			ComponentLevelStaticData.OriginalPhysics.Moment = 48000;
			ComponentLevelStaticData.MaxFuel = 0;
			ComponentLevelStaticData.RadarCrossSection = 0.08f;

			ComponentLevelStaticData.ForwardAeroFactor = 2f;
			ComponentLevelStaticData.SideAeroFactor = 2.5f;

			// Integer division gives (16, 16).
			ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Microsoft.Xna.Framework.Vector2(32 / 2, 32 / 2);

			LoadBaseTexture("thruster_nine");

			base.LoadStaticData();
		}

		public override void Update(Microsoft.Xna.Framework.GameTime gameTime) {
			// A dead thruster skips the decal updates entirely, so the decals keep whatever state
			// they had last.
			if (!Alive) {
				FunctionA = false;
				FunctionB = false;
				base.Update(gameTime);
				return;
			}

			// A negative spool output turns the exhaust off, even though the thrust multiplier
			// below still handles that case.
			mForThrust.On = Active && ShowThrust && mSpooler.SpoolOutput > 0;
			mFlareForward.On = mForThrust.On;
			mForThrustLong.On = mForThrust.On;

			float aero;
			float basis;

			aero = 500f;
			basis = 400f;

			if (mSpooler.SpoolOutput > 0) {
				// The multiplier is 1 while mAirVelocity.Y is at least -400 and falls linearly to
				// 0.2 at -800. For example, Y = -600 gives -200/500 + 1 = 0.6. The reverse branch
				// mirrors this with -Y, and a spool output of zero leaves the multiplier
				// unchanged.
				mThrustMultiplier = (mAirVelocity.Y + basis) / (aero) + 1f;
				mThrustMultiplier = Microsoft.Xna.Framework.MathHelper.Clamp(mThrustMultiplier, 0.2f, 1f);
			} else if (mSpooler.SpoolOutput < 0) {
				mThrustMultiplier = (-mAirVelocity.Y + basis) / (aero) + 1f;
				mThrustMultiplier = Microsoft.Xna.Framework.MathHelper.Clamp(mThrustMultiplier, 0.2f, 1f);
			}

			// Length follows the absolute spool output. ScaleV is then jittered to about 0.4
			// across and 0.44 to 0.72 along.
			mForThrust.Scale = 1f * System.Math.Abs(mSpooler.SpoolOutput);
			mForThrust.ScaleV *= new Microsoft.Xna.Framework.Vector2(Utility.Random.Next_f(0.98f, 1.02f) * 0.4f, Utility.Random.Next_f(1.1f, 1.8f) * 0.4f);

			mForThrustLong.Scale = 0.9f;
			mForThrustLong.ScaleV *= new Microsoft.Xna.Framework.Vector2(Utility.Random.Next_f(0.98f, 1.02f), Utility.Random.Next_f(0.98f, 1.02f));

			// Flare alpha is 0.07 times the absolute spool output.
			mFlareForward.Alpha = System.Math.Abs(mSpooler.SpoolOutput * 0.07f);

			// Exhaust colors come from the owner's team, so the owner player and team must be set
			// before the first live update.
			mForThrust.Color = OwnerPlayer.Team.GetColor(TeamColorType.LightColor);
			mForThrustLong.Color = OwnerPlayer.Team.GetColor(TeamColorType.BaseColor);
			mForThrust.Alpha = Utility.Random.Next_f(0.9f, 1f);
			mForThrustLong.Alpha = Utility.Random.Next_f(0.1f, 0.15f) * System.Math.Abs(mSpooler.SpoolOutput);

			base.Update(gameTime);
		}
	}
}

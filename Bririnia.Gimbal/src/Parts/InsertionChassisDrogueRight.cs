/*
 * Provides the right-side drogue piece of the insertion chassis, which emits vapor trails from its
 * tip the same way a fin does. When client options enable trails, each update checks elapsed time.
 * If sideways airflow clears a threshold, it emits a VaporTrail chained to the previous one
 * through mLastVaporTrail; otherwise it moves the newest segment to follow the tip. Unlike the
 * fin, the emission point is also advanced by one frame of motion. The static data, with its high
 * hit points and fire effect frequency, is shared by all instances.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal.Parts
{
	[Serializable]
	public sealed class InsertionChassisDrogueRight : Component
	{
		/// <summary>
		/// Shared by all instances. LoadStaticData fills it, and ComponentLevelStaticData returns
		/// it.
		/// </summary>
		private static ComponentStaticData Data;
		[NonSerialized]
		private VaporTrail mLastVaporTrail;

		[NonSerialized]
		private Vector2 mFinTip;
		[NonSerialized]
		private TimeSpan mPeriodA;
		[NonSerialized]
		private TimeSpan mLastShotTimeA;

		public InsertionChassisDrogueRight()
			: base()
		{
		}

		public InsertionChassisDrogueRight(Vector2 inPos, float angle)
			: base(inPos, angle)
		{
		}

		protected override void InstantiateMembers()
		{
			base.InstantiateMembers();
			// 300000 ticks of 100 ns each is 30 ms.
			mPeriodA = new TimeSpan(100000 * 3);
			mFinTip = new Vector2(0, -42);
			mLastShotTimeA = new TimeSpan(0);
		}

		protected override Component GetNewInstance()
		{
			return new InsertionChassisDrogueRight();
		}

		protected override ComponentStaticData ComponentLevelStaticData
		{
			get { return Data; }
		}

		protected override void LoadStaticData()
		{
			Data = new ComponentStaticData(this);
			ComponentLevelStaticData.DisplayName = "Insertion Chassis Drogue";
			ComponentLevelStaticData.Description = "";
			ComponentLevelStaticData.UnitPrice = 1;
			ComponentLevelStaticData.OriginalPhysics = new Physics();
			ComponentLevelStaticData.MaxHitPoints = 600;
			ComponentLevelStaticData.OriginalPhysics.Mass = 15f;
			ComponentLevelStaticData.OriginalPhysics.Moment = 160000f;
			ComponentLevelStaticData.RadarCrossSection = 0.70f;
			ComponentLevelStaticData.ForwardAeroFactor = 1f;
			ComponentLevelStaticData.SideAeroFactor = 70f;
			ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(8, 93 / 2);
			ComponentLevelStaticData.FireEffectFrequency = 500000f;
			LoadBaseTexture("insertionchassis_drogue_right");
			base.LoadStaticData();

		}

		public Vector2 AbsoluteFinTipPosition
		{
			get
			{
				// Rotates the offset plus the center-of-mass adjustment by the absolute angle,
				// then adds the position. At angle 0 with zero adjustment, the result is
				// AbsolutePosition + (0, −42).
				return AbsolutePosition + Vector2.Transform(mFinTip + mPhysics.CoMAdjustment, Matrix.CreateRotationZ(AbsoluteAngle));
			}
		}

		public override void Update(GameTime gameTime)
		{
			if (GimbalGameManager.ClientOptions.ShowTrails)
			{
				TimeSpan timeAtPeriodBeginning = gameTime.TotalGameTime;
				// 40 ms plus 50000 / ScaleAdjustment ticks: 45 ms at ScaleAdjustment 1, and longer
				// at smaller values.
				TimeSpan period = TimeSpan.FromTicks(400000 + (int)(50000.0f / this.World.Camera.ScaleAdjustment));
				Vector2 fireLoc = this.AbsoluteFinTipPosition;
				// Pushes the emission point a short way back, opposite AbsoluteVelocity.
				fireLoc += -Utility.ForceLength(this.AbsoluteVelocity, 2);
				// Then leads it by one frame of travel. A velocity of (0, −600) over 1/60 s moves
				// it 10 units ahead.
				fireLoc += this.AbsoluteVelocity * (float)gameTime.ElapsedGameTime.TotalSeconds;
				if (timeAtPeriodBeginning > (mLastShotTimeA + period))
				{
					Vector2 totalVel = this.TotalVelocity;
					float vaporSource = 0;
					// |TotalVelocity.X| × 70 × AirDensity × 0.00003. At X = 300 and density 1 this
					// gives 0.63, which clears the 0.15 minimum.
					vaporSource = Math.Abs(-totalVel.X * this.ComponentLevelStaticData.SideAeroFactor * this.World.AirDensity);
					vaporSource *= 0.00003f;
					float vaporSourceMin = 0.15f;
					if (vaporSource > vaporSourceMin)
					{
						float initialSize = Utility.Random.Next_f() * 2.5f + 0.5f;
						float lifetimeMod = Utility.Random.Next_f() * 0.6f + 0.7f;
						// Continuing the example with lifetimeMod 1.0: (0.63 − 0.15) × 0.5 = 0.24,
						// capped at 0.8.
						float density = (vaporSource - vaporSourceMin) * lifetimeMod * 0.5f;
						if (density > 0.8f) density = 0.8f;
						// Alpha is speed divided by 10, clamped to 0–255.
						Byte alpha = (Byte)MathHelper.Clamp(totalVel.Length() / 10f, 0f, 255f);
						VaporTrail newTrail = new VaporTrail(fireLoc, initialSize, new Color((byte)255, 255, 255, alpha), new Color((byte)255, 255, 255, 0), density, density * 3, mLastVaporTrail);
						newTrail.OwnerVehicle = OwnerVehicle;
						// Off-screen segments are not added to the world but still continue the
						// chain and reset the timer.
						if (this.World.Camera.GetIsInViewFrustum(fireLoc, 1000f))
						{
							this.World.IntroduceNewTrail(newTrail);
						}
						mLastVaporTrail = newTrail;
						mLastShotTimeA = timeAtPeriodBeginning;
					}
					else
					{
						// The timer is not reset here, so the airflow check repeats on the next
						// frame.
						mLastVaporTrail = null;
					}

				}
				else
				{
					if (mLastVaporTrail != null)
					{
						// Keeps the newest segment's position on the moving tip between emissions.
						mLastVaporTrail.Physics.Position = fireLoc;
					}

				}
			}

			// Runs whether or not trails are shown.
			base.Update(gameTime);
		}
	}
}

/*
 * Provides a small aero fin that leaves vapor trails from its tip. Each update, if client options
 * enable trails, it checks whether enough game time has passed since the last emission. If
 * sideways airflow is strong enough, it emits a new VaporTrail segment, chained to the previous
 * segment through mLastVaporTrail. Between emissions, the newest segment is moved so it follows
 * the tip. Display, price, physics and aero values are written once into a static
 * ComponentStaticData that every Fin instance shares.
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
	public sealed class Fin : Component
	{
		/// <summary>
		/// Shared by every Fin instance. LoadStaticData fills it, and ComponentLevelStaticData
		/// returns it.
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

		public Fin()
			: base()
		{
		}

		public Fin(Vector2 inPos)
			: base(inPos)
		{
		}

		public Fin(Vector2 inPos, float inAng)
			: base(inPos, inAng)
		{
		}

		protected override Component GetNewInstance()
		{
			return new Fin();
		}

		protected override void InstantiateMembers()
		{
			base.InstantiateMembers();
			// TimeSpan ticks are 100 ns, so 300000 ticks is 30 ms.
			mPeriodA = new TimeSpan(100000 * 3);
			mFinTip = new Vector2(0, 16);
			mLastShotTimeA = new TimeSpan(0);
		}

		protected override ComponentStaticData ComponentLevelStaticData
		{
			get { return Data; }
		}
		protected override void LoadStaticData()
		{
			Data = new ComponentStaticData(this);
			ComponentLevelStaticData.DisplayName = "Small Aero Fin";
			ComponentLevelStaticData.Description = "Tune stability, add agility, and reduce drifting with fins. Choose placement carefully. Rear placement increases stability, while forward placement can make your vehicle more responsive or simply unstable.";
			ComponentLevelStaticData.UnitPrice = 30;
			ComponentLevelStaticData.OriginalPhysics = new Physics();
			ComponentLevelStaticData.MaxHitPoints = 21;
			ComponentLevelStaticData.OriginalPhysics.Mass = 2f;
			ComponentLevelStaticData.OriginalPhysics.Moment = 8000f;
			ComponentLevelStaticData.RadarCrossSection = 0.08f;
			ComponentLevelStaticData.ForwardAeroFactor = 1f;
			ComponentLevelStaticData.SideAeroFactor = 70f;
			ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(8, 23);
			LoadBaseTexture("fin");
			base.LoadStaticData();

		}

		public Vector2 AbsoluteFinTipPosition
		{
			get
			{
				// Rotates the tip offset plus the center-of-mass adjustment by the absolute angle,
				// then adds the absolute position. At angle 0 with zero adjustment, the result is
				// AbsolutePosition + (0, 16).
				return AbsolutePosition + Vector2.Transform(mFinTip + mPhysics.CoMAdjustment, Matrix.CreateRotationZ(AbsoluteAngle));
			}
		}

		public override void Update(GameTime gameTime)
		{
			if (GimbalGameManager.ClientOptions.ShowTrails)
			{
				TimeSpan timeAtPeriodBeginning = gameTime.TotalGameTime;
				// The period is 400000 ticks (40 ms) plus 50000 / ScaleAdjustment ticks. At
				// ScaleAdjustment 1 that is 45 ms, and a smaller ScaleAdjustment lengthens it.
				TimeSpan period = TimeSpan.FromTicks(400000 + (int)(50000.0f / this.World.Camera.ScaleAdjustment));
				Vector2 fireLoc = this.AbsoluteFinTipPosition;
				// Pushes the emission point a short way behind the tip, opposite AbsoluteVelocity.
				fireLoc += -Utility.ForceLength(this.AbsoluteVelocity, 2);
				if (timeAtPeriodBeginning > (mLastShotTimeA + period))
				{
					Vector2 totalVel = this.TotalVelocity;
					float vaporSource = 0;
					// Vapor strength is |TotalVelocity.X| × SideAeroFactor × AirDensity × 0.00003.
					// With X = 300, factor 70 and density 1, this gives 0.63, above the 0.15
					// minimum.
					vaporSource = Math.Abs(-totalVel.X * this.StaticData.SideAeroFactor * this.World.AirDensity);
					vaporSource *= 0.00003f;
					float vaporSourceMin = 0.15f;
					if (vaporSource > vaporSourceMin)
					{
						float initialSize = Utility.Random.Next_f() * 2.5f + 0.5f;
						float lifetimeMod = Utility.Random.Next_f() * 0.6f + 0.7f;
						// Continuing the example with lifetimeMod 1.0: (0.63 − 0.15) × 1.0 × 0.5 =
						// 0.24. Results above 0.8 are capped.
						float density = (vaporSource - vaporSourceMin) * lifetimeMod * 0.5f;
						if (density > 0.8f) density = 0.8f;
						// Opacity grows with speed and is clamped to 0–255. A speed of 1000 gives
						// alpha 100.
						Byte alpha = (Byte)MathHelper.Clamp(totalVel.Length() / 10f, 0f, 255f);
						VaporTrail newTrail = new VaporTrail(fireLoc, initialSize, new Color((byte)255, 255, 255, alpha), new Color((byte)255, 255, 255, 0), density, density * 3,mLastVaporTrail);
						newTrail.OwnerVehicle = OwnerVehicle;
						// Segments far outside the view are not added to the world. They still
						// become mLastVaporTrail and still reset the timer, so the chain continues
						// off screen.
						if (this.World.Camera.GetIsInViewFrustum(fireLoc, 1000f))
						{
							this.World.IntroduceNewTrail(newTrail);
						}
						mLastVaporTrail = newTrail;
						mLastShotTimeA = timeAtPeriodBeginning;
					}
					else
					{
						// Below the threshold the chain breaks. mLastShotTimeA is left unchanged,
						// so the check runs again on the next frame.
						mLastVaporTrail = null;
					}

				}
				else
				{
					if(mLastVaporTrail != null)
					{
						// Drags the newest segment to the current emission point, so the head of
						// the trail keeps up with the tip between emissions.
						mLastVaporTrail.Physics.Position = fireLoc;
					}
					
				}
			}

			// Runs whether or not trails are shown.
			base.Update(gameTime);
		}
	}
}

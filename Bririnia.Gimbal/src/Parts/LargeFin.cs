/*
 * Aero fin part that, when trails are enabled, leaves a chain of vapor trails from its tip once
 * the vehicle drifts hard enough. Its shared static data is built once per class in
 * LoadStaticData. Update compares elapsed game time with the last emission, and between emissions
 * keeps the newest trail pinned to the moving tip.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal.Parts
{
	[Serializable]
	public sealed class LargeFin : Component
	{
		static ComponentStaticData Data;
		/// <summary>
		/// NonSerialized, so these are not carried with a serialized part; InstantiateMembers sets
		/// the timing and tip values.
		/// </summary>
		[NonSerialized] VaporTrail mLastVaporTrail;
		[NonSerialized] Vector2 mLargeFinTip;
		[NonSerialized] TimeSpan mPeriodA;
		[NonSerialized] TimeSpan mLastShotTimeA;

		public LargeFin() : base() { }
		public LargeFin(Vector2 inPos) : base(inPos) { }
		public LargeFin(Vector2 inPos, float inAng) : base(inPos, inAng) { }

		protected override Component GetNewInstance()
		{
			return new LargeFin();
		}

		protected override void InstantiateMembers()
		{
			base.InstantiateMembers();
			mPeriodA = new TimeSpan(300000L);
			mLargeFinTip = new Vector2(0, 19);
			mLastShotTimeA = new TimeSpan(0);
		}

		protected override ComponentStaticData ComponentLevelStaticData
		{
			get
			{
				return LargeFin.Data;
			}
		}
		protected override void LoadStaticData()
		{
			// Data must be assigned first, since every ComponentLevelStaticData access below reads
			// it back.
			LargeFin.Data = new ComponentStaticData(this);

			ComponentLevelStaticData.DisplayName = "Large Aero Fin";
			ComponentLevelStaticData.Description = "Tune stability, add agility, and reduce drifting with fins. Choose placement carefully. Rear placement increases stability, while forward placement can make your vehicle more responsive or simply unstable.";
			ComponentLevelStaticData.UnitPrice = 90;
			ComponentLevelStaticData.RequiredRank = PlayerRank.Commodore;
			ComponentLevelStaticData.OriginalPhysics = new Physics();

			ComponentLevelStaticData.MaxHitPoints = 40f;
			ComponentLevelStaticData.OriginalPhysics.Mass = 14f;
			ComponentLevelStaticData.OriginalPhysics.Moment = 80000f;
			ComponentLevelStaticData.RadarCrossSection = 0.22f;
			ComponentLevelStaticData.ForwardAeroFactor = 4;
			ComponentLevelStaticData.SideAeroFactor = 250;

			ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(16.0f, 34.0f);

			LoadBaseTexture("LargeFin");

			base.LoadStaticData();
		}

		public Vector2 AbsoluteLargeFinTipPosition
		{
			get
			{
				// The tip offset plus the centre-of-mass adjustment is rotated by the part's
				// absolute angle and added to its absolute position, giving the tip in world
				// space.
				return AbsolutePosition + Vector2.Transform(mLargeFinTip + mPhysics.CoMAdjustment, Matrix.CreateRotationZ(AbsoluteAngle));
			}
		}

		public override void Update(GameTime gameTime)
		{
			if (GimbalGameManager.ClientOptions.ShowTrails)
			{
				TimeSpan elapsedTimeA = gameTime.TotalGameTime;
				// In ticks of 100 ns: at ScaleAdjustment 1 this is 450000, or 45 ms; at 0.5 it
				// grows to 500000, or 50 ms.
				TimeSpan periodAdjustA = TimeSpan.FromTicks(400000 + (int)(50000f / World.Camera.ScaleAdjustment)); //more time between trails when they are small and there are more of them

				Vector2 totalVelA = AbsoluteLargeFinTipPosition;

				if (elapsedTimeA > mLastShotTimeA + periodAdjustA)
				{
					#region do it for drifting
					Vector2 myTotalVelA = TotalVelocity;
					float driftAmountA = (float)Math.Abs(-myTotalVelA.X * StaticData.SideAeroFactor * World.AirDensity);
					// Example: with a SideAeroFactor of 250, AirDensity 1 and an X velocity of 40,
					// the drift is 40 × 250 × 0.00002 = 0.2. That is above the 0.15 threshold, so
					// a trail is made with opacity 0.05 × the random factor × 0.5.
					driftAmountA *= 0.00002f;
					float oldAmountNeededA = 0.15f;
					// Below the threshold the chain is broken, so the next trail starts unlinked.
					if (driftAmountA > oldAmountNeededA)
					{
						float randomSize = Utility.Random.Next_f() * 2.5f + 0.5f;
						float randomOpacity = Utility.Random.Next_f() * 0.6f + 0.7f;
						float opacityA = (driftAmountA - oldAmountNeededA) * randomOpacity * 0.5f;
						if (opacityA > 0.8f) opacityA = 0.8f;

						// Trail alpha follows overall speed: a speed of 1000 gives 100, and 2550
						// or more saturates at 255.
						byte alpha = (byte)MathHelper.Clamp(myTotalVelA.Length() / 10f, 0, 255);
						VaporTrail trA = new VaporTrail(totalVelA, randomSize,
							new Color(255, 255, 255, alpha), new Color(255, 255, 255, 0), opacityA, opacityA * 3, mLastVaporTrail);
						trA.OwnerVehicle = OwnerVehicle;

						// Off-screen trails are not added to the world, yet they still become
						// mLastVaporTrail, so the chain continues.
						if (World.Camera.GetIsInViewFrustum(totalVelA, 1000f))
						{
							World.IntroduceNewTrail(trA);
						}
						mLastVaporTrail = trA;
						mLastShotTimeA = elapsedTimeA;
					}
					else mLastVaporTrail = null;
					#endregion
				}
				else if (mLastVaporTrail != null)
				{
					mLastVaporTrail.Physics.Position = totalVelA;
				}
			}

			base.Update(gameTime);
		}
	}
}

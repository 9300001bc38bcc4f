/*
 * A left drogue fin part of the insertion chassis. Along with its static stats, it leaves vapour
 * trails from its fin tip when sideways airflow is strong enough. Each Update checks whether the
 * spawn interval has passed. If it has, it spawns a VaporTrail linked to the previous one; if not,
 * it moves the newest segment to follow the fin tip. Trail state is NonSerialized and reset in
 * InstantiateMembers. Static values sit in one Data object shared by every instance.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal.Parts
{
	[Serializable]
	public sealed class InsertionChassisDrogueLeft : Component
	{
		private static ComponentStaticData Data;
		
		[NonSerialized]
		private VaporTrail mLastVaporTrail;
		[NonSerialized]
		private Vector2 mFinTip;
		[NonSerialized]
		private TimeSpan mPeriodA;
		[NonSerialized]
		private TimeSpan mLastShotTimeA;
		public InsertionChassisDrogueLeft() : base() { }
		public InsertionChassisDrogueLeft(Vector2 inPos, float angle) : base (inPos, angle) { }

		protected override void InstantiateMembers()
		{
			base.InstantiateMembers();
			mPeriodA = TimeSpan.FromTicks(300000);
			// Local fin tip, 42 pixels along -Y from the part's centre.
			mFinTip = new Vector2(0.0f, -42.0f);
			mLastShotTimeA = TimeSpan.FromTicks(0);
		}
		
		protected override Component GetNewInstance()
		{
            return new InsertionChassisDrogueLeft();
		}
		
		protected override ComponentStaticData ComponentLevelStaticData
		{
			get { return Data; }
		}
		
		protected sealed override void LoadStaticData()
		{
			Data = new ComponentStaticData(this);
			ComponentLevelStaticData.DisplayName = "Insertion Chassis Drogue";
			ComponentLevelStaticData.Description = "";
			ComponentLevelStaticData.UnitPrice = 1;

			ComponentLevelStaticData.OriginalPhysics = new Physics();
			
			ComponentLevelStaticData.MaxHitPoints = 600.0f;
			
			ComponentLevelStaticData.OriginalPhysics.Mass = 15.0f;
			ComponentLevelStaticData.OriginalPhysics.Moment = 160000.0f;
			ComponentLevelStaticData.RadarCrossSection = 0.7f;
			ComponentLevelStaticData.ForwardAeroFactor = 1.0f;
			// This large side factor also sets the trail strength computed in Update.
			ComponentLevelStaticData.SideAeroFactor = 70.0f;
			ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(8.0f, 46.0f);
			ComponentLevelStaticData.FireEffectFrequency = 500000.0f;
	
			LoadBaseTexture("insertionchassis_drogue_left");
			base.LoadStaticData();
		}

		// Helper
		public Vector2 AbsoluteFinTipPosition
		{
			// The fin offset plus the centre-of-mass adjustment, rotated into world space and
			// added to the part's position.
			get { return AbsolutePosition + Vector2.Transform(mFinTip + mPhysics.CoMAdjustment, Matrix.CreateRotationZ(AbsoluteAngle)); }
		}

		public override void Update(GameTime gameTime)
		{
			if (GimbalGameManager.ClientOptions.ShowTrails)
			{
				TimeSpan timeNow = gameTime.TotalGameTime;
				// Spawn interval in ticks, 40 ms plus 5 ms divided by ScaleAdjustment; at 1 that
				// is 45 ms, and at 0.5 it is 50 ms.
				TimeSpan fireT = TimeSpan.FromTicks(400000 + (int)(50000.0f / World.Camera.ScaleAdjustment));
				Vector2 pos = AbsoluteFinTipPosition;
				// The spawn point is pulled back against the direction of travel, then pushed
				// ahead by one frame's movement.
				pos += -Utility.ForceLength(AbsoluteVelocity, 2.0f);
				pos += AbsoluteVelocity * (float)gameTime.ElapsedGameTime.TotalSeconds;
				if (timeNow > mLastShotTimeA + fireT)
				{
					Vector2 vel = TotalVelocity;
					// Side velocity times side factor and air density, scaled down; with factor 70
					// and density 1, a side speed of 100 gives 100*70*0.00003 = 0.21, which passes
					// the 0.15 threshold.
					float strength = Math.Abs(-vel.X * ComponentLevelStaticData.SideAeroFactor * World.AirDensity);
					strength *= 0.00003f;
					float threshold = 0.15f;
					if (strength > threshold)
					{
						float scale = (Utility.Random.Next_f() * 2.5f + 0.5f);
						float scaleRand = Utility.Random.Next_f() * 0.6f + 0.7f;
						// Only the part above the threshold counts: strength 0.21 with scaleRand 1
						// gives 0.06*1*0.5 = 0.03, and the result is capped at 0.8.
						float opacity = (strength - threshold) * scaleRand * 0.5f;
						if (opacity > 0.8f) opacity = 0.8f;
						// Alpha follows total speed divided by 10, clamped to 0-255, so speeds of
						// 2550 and above give full alpha.
						byte alpha = (byte)MathHelper.Clamp((vel.Length() / 10), 0.0f, 255.0f);
						VaporTrail trail = new VaporTrail(pos, scale, new Color((byte)255, (byte)255, (byte)255, (byte)alpha), new Color((byte)255, (byte)255, (byte)255, (byte)0), opacity, opacity * 3.0f, mLastVaporTrail);
						trail.OwnerVehicle = OwnerVehicle;
						// Trails far from the view are not added to the world, but they still
						// become the latest trail and reset the timer.
						if (World.Camera.GetIsInViewFrustum(pos, 1000.0f))
						World.IntroduceNewTrail(trail);
						mLastVaporTrail = trail;
						mLastShotTimeA = timeNow;
					}
					else
					{
						// A weak frame breaks the chain, so the next trail is made with no
						// previous trail.
						mLastVaporTrail = null;
					}
				}
				else
				{
					if (mLastVaporTrail != null)
					mLastVaporTrail.Physics.Position = pos;
				}
			}

			base.Update(gameTime);
		}
	}
}

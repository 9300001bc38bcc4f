/*
 * Sets up a map whose round puts two team carriers on opposite sides of the world origin and, when
 * relicts are enabled, scatters twelve relict shards. SetupRound derives both carriers' positions
 * and flight zones from one random angle. LoadContent sets the land texture and the boundary
 * radius after the base world has loaded.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Bririnia.Gimbal.Parts;

namespace Bririnia.Gimbal
{
	public sealed class GreenWorldMini : World
	{
		#region data

		#endregion
		
		public GreenWorldMini(GimbalGameInstance gimbalInstance, Maps map)
			: base(gimbalInstance, map)
		{
		}

		#region World methods
		
		protected override void SetupCloudLayers()
		{
			World.RandomizeCloudSpeeds(60, out Vector2 c1Vel, out Vector2 c2Vel, out Vector2 c3Vel);
			
			CloudLayers.Add(new CloudLayer(mCamera, "cloud_sheet_4", 25, new Color(249, 244, 225), 0.3f, SpriteBlendMode.AlphaBlend, 21, c1Vel));
			CloudLayers.Add(new CloudLayer(mCamera, "cloud_sheet_6", 25, new Color(249, 244, 225), 0.4f, SpriteBlendMode.AlphaBlend, 14, c2Vel));
		}
		
		internal override void SetupInitialCameraView()
		{
			Camera.Physics.Position = new Vector2(0, 0);
			Camera.ForceZoom(3.5f);
		}

		public override void SetupRound()
		{
			float angle = Utility.GetRandomAngle();
			float sizex = 6000;
			float spreadAngle = MathHelper.TwoPi / 32;

			// TeamB's zone is copied from TeamA's before either is rotated, so both start from the
			// same outline and are then turned about the origin by their own carrier's angle.
			TeamA.CarrierFlightZone = new Polygon("-2562.846,-5253.835|3139.488,-5253.835|5958.62,-4260.732|9290.32,-7880.753|4292.769,-10828.03|-4870.337,-10988.27|-8585.523,-8297.623|-5190.244,-4388.686");
			TeamB.CarrierFlightZone = new Polygon(TeamA.CarrierFlightZone);
			
			Player playerA = new Player(TeamA);
			WildNamer.SetRandomMothershipName(playerA);
			playerA.AssignPrimaryVehicle(new Vehicle("Carrier", playerA, ClippingType.ActiveVehicle));
			playerA.PrimaryVehicle.AssignCoreComponent(new Parts.Mothership());
			
			// Carrier A sits 6000 units out along the base angle, jittered by up to ±2π/32
			// (±11.25°); its heading is that angle plus π.
			float angleA = angle + Utility.Random.Next_f(-spreadAngle, spreadAngle);
			Vector2 posA = Utility.GetRadialVector(sizex, angleA);
			playerA.PrimaryVehicle.CoreComponent.Physics.Position = posA;
			playerA.PrimaryVehicle.CoreComponent.Physics.Angle = angleA + MathHelper.Pi;
			
			this.TeamA.CarrierFlightZone.Rotate(angleA, Vector2.Zero);
			
			IntroduceMothershipPlayer(playerA);
			
			Player playerB = new Player(TeamB);
			WildNamer.SetRandomMothershipName(playerB);
			playerB.AssignPrimaryVehicle(new Vehicle("Carrier", playerB, ClippingType.ActiveVehicle));
			playerB.PrimaryVehicle.AssignCoreComponent(new Parts.Mothership());

			// Adding π puts carrier B across the origin from A, with its own jitter; a base angle
			// of 0, for example, gives B an angle between 168.75° and 191.25°.
			float angleB = angle + MathHelper.Pi + Utility.Random.Next_f(-spreadAngle, spreadAngle);
			Vector2 posB = Utility.GetRadialVector(sizex, angleB);
			playerB.PrimaryVehicle.CoreComponent.Physics.Position = posB;
			playerB.PrimaryVehicle.CoreComponent.Physics.Angle = angleB + MathHelper.Pi;

			this.TeamB.CarrierFlightZone.Rotate(angleB, Vector2.Zero);
			
			IntroduceMothershipPlayer(playerB);			

			// Place relicts.
			if (mServerOptions.Relicts)
			{
				float angleC = Utility.GetRandomAngle();
				spreadAngle = MathHelper.TwoPi / 32;
				
				PlaceRelict(new RelictShardThree()
					, Vector2.Zero
					, angleC + Utility.Random.Next_f(-spreadAngle, spreadAngle)
				);

				Component r = null;
				
				// Eleven shards on top of the central one. If Chance(p) is true with probability
				// p, each is shard one about 66% of the time, shard two about 22% and shard three
				// about 12%.
				for (int i = 0; i < 11; i++)
				{
					if (Utility.Chance(0.66f))
					{
						r = new RelictShardOne();
					}
					else if (Utility.Chance(0.66f))
					{
						r = new RelictShardTwo();
					}
					else
					{
						r = new RelictShardThree();
					}
	
					PlaceRelict(r
						, Utility.GetRandomRadialVector(9000)
						, angleC + Utility.Random.Next_f(-spreadAngle, spreadAngle)
					);
				}
			}
		}

		public override void LoadContent()
		{
			base.LoadContent();
			SetLandTexture("green_terrain");
			// Assigned after base.LoadContent, so this is the radius left once loading finishes.
			BoundsRadius = 32000;
		}
		
		#endregion
	}
}

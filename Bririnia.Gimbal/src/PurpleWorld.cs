/*
 * Configures one map: two tinted cloud layers, a starting camera at the origin with zoom 3.5, a
 * purple terrain texture with a bounds radius of 50000, and the round layout. SetupRound places
 * the two team carriers on roughly opposite bearings around the origin and rotates each team's
 * flight-zone polygon to its carrier's bearing. When the Relicts server option is on, it also
 * scatters neutral relict objects across the map. With Relicts off, the carrier distance is halved
 * and both flight zones are shrunk to 70%.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Bririnia.Crude;

namespace Bririnia.Gimbal
{
	public sealed class PurpleWorld : World
	{
		#region Constructors
		
		public PurpleWorld(GimbalGameInstance gimbalInstance, Maps map)
			: base(gimbalInstance, map)
		{
			
		}
		
		#endregion
		#region Methods
		
		protected override void SetupCloudLayers()
        {
			Color color1 = new Color((byte)188, (byte)246, (byte)233);
			Vector2 dirA, dirB, dirC;
			World.RandomizeCloudSpeeds(90, out dirA, out dirB, out dirC);
			CloudLayers.Add(new CloudLayer(mCamera, "cloud_sheet_2", 50, color1, 0.15f, SpriteBlendMode.AlphaBlend, 22, dirA));
			CloudLayers.Add(new CloudLayer(mCamera, "vapor_sheet", 32, color1, 0.1f, SpriteBlendMode.AlphaBlend, 15, dirB));
        }

		internal override void SetupInitialCameraView()
		{
			Camera.Physics.Position = Vector2.Zero;
			Camera.ForceZoom(3.5f);
		}

		public override void SetupRound()
		{
			AddPrizeShark();

			// Setup the mothership(s) randomly
			float ang = Utility.GetRandomAngle();
			// Carriers sit 21000 units from the origin, or 10500 once halved below.
			float dist = 21000;
			float shift = MathHelper.PiOver4;

			// Both teams start from the same outline. TeamB's polygon is built from TeamA's so
			// that each can then be rotated to its own carrier's bearing.
			TeamA.CarrierFlightZone = new Polygon(
			"-1060.915,-16548.47|9964.306,-14582.19|13475.52,-13458.6|19514.81,-17601.84|20708.63,-23360.23|-1271.588,-32348.95|-20302.38,-23149.56|-18827.67,-17040.04|-13982.19,-13739.5|-8645.143,-15214.21");
			TeamB.CarrierFlightZone = new Polygon(TeamA.CarrierFlightZone);

			// Scaling happens about the origin and before the rotations below, so the shrunken
			// zones stay centred on the origin.
			if (!mServerOptions.Relicts)
			{
				dist *= 0.5f;
				TeamA.CarrierFlightZone.Scale(0.7f, Vector2.Zero);
				TeamB.CarrierFlightZone.Scale(0.7f, Vector2.Zero);
			}

			{
				Player player = new Player(TeamA);
				WildNamer.SetRandomMothershipName(player);
				player.AssignPrimaryVehicle(new Vehicle("Carrier", player, ClippingType.ActiveVehicle));
				player.PrimaryVehicle.AssignCoreComponent(new Parts.Mothership());
				// The bearing is ang plus a random offset within ±π/4. The carrier's angle is then
				// set half a turn from that bearing.
				float thisAng = ang + Utility.Random.Next_f(- shift, shift);
				Vector2 pos = Utility.GetRadialVector(dist, thisAng);
				player.PrimaryVehicle.CoreComponent.Physics.Position = pos;
				player.PrimaryVehicle.CoreComponent.Physics.Angle = thisAng + MathHelper.Pi;
				TeamA.CarrierFlightZone.Rotate(thisAng, Vector2.Zero);
				IntroduceMothershipPlayer(player);
			}

			{
				Player player = new Player(TeamB);
				WildNamer.SetRandomMothershipName(player);
				player.AssignPrimaryVehicle(new Vehicle("Carrier", player, ClippingType.ActiveVehicle));
				player.PrimaryVehicle.AssignCoreComponent(new Parts.Mothership());
				// TeamB uses the same base angle plus π, so the teams land on opposite sides. For
				// example, with ang = 1.0, TeamA's bearing falls in about [0.21, 1.79] and TeamB's
				// in about [3.36, 4.93].
				float thisAng = ang + MathHelper.Pi + Utility.Random.Next_f(- shift, shift);
				Vector2 pos = Utility.GetRadialVector(dist, thisAng);
				player.PrimaryVehicle.CoreComponent.Physics.Position = pos;
				player.PrimaryVehicle.CoreComponent.Physics.Angle = thisAng + MathHelper.Pi;
				TeamB.CarrierFlightZone.Rotate(thisAng, Vector2.Zero);
				IntroduceMothershipPlayer(player);
			}

			float mapRadius = 23000;
			// The loop runs from 0 to aiBaseIndex inclusive, which creates 41 relicts.
			int aiBaseIndex = 40;

			if (mServerOptions.Relicts)
			{
				for (int i = 0; i <= aiBaseIndex; ++i)
				{
					bool goodPlacement = false;
					Vector2 pos = Vector2.Zero;
					Component comp = null;

					// The chained coin flips give One 50%, Two 25%, Three 12.5% and Four 12.5%.
					if (Utility.Chance(0.5f))
					{
						comp = new Parts.RelictAmeobaOne();
					}
					else if (Utility.Chance(0.5f))
					{
						comp = new Parts.RelictAmeobaTwo();
					}
					else if (Utility.Chance(0.5f))
					{
						comp = new Parts.RelictAmeobaThree();
					}
					else
					{
						comp = new Parts.RelictAmeobaFour();
					}

					Player player = new Player(TeamNature);
					player.Name = "Relict";
					player.AssignPrimaryVehicle(new Vehicle("Relict", player, ClippingType.HugeObject));
					player.PrimaryVehicle.AssignCoreComponent(comp);
					player.PrimaryVehicle.CoreComponent.Physics.Angle = Utility.Random.Next_f(-MathHelper.PiOver2, MathHelper.PiOver2);

					// Random positions are tried until one lies within mapRadius and passes
					// CheckRoughPlacementGood. There is no cap on the number of attempts.
					while (!goodPlacement)
					{
						pos = Utility.GetRandomRadialVector(mapRadius);
						comp.Physics.Position = pos;
						comp.ClearCache();
						goodPlacement = pos.Length() <= mapRadius && CheckRoughPlacementGood(comp, 100);
					}

					// Relicts belong to TeamNature and are added as Insignificant players, unlike
					// the carriers, which go through IntroduceMothershipPlayer.
					IntroduceNewPlayer(player, PlayerType.Insignificant);
				}
			}
		}

		public override void LoadContent()
		{
			base.LoadContent();

			SetLandTexture("purple_terrain");
			BoundsRadius = 50000;
		}
		
		#endregion
	}
}

/*
 * Sets up a two-team round on a desert map. Team A gets a flight zone polygon for its carrier, and
 * team B gets the same polygon turned half a turn about the origin. Each team gets one player with
 * a randomly named Mothership carrier, placed opposite the other. LoadContent runs the base
 * loading first and then sets the land texture.
 */
using System;
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal
{
	public sealed class FrayWorld : World
	{
		public FrayWorld(GimbalGameInstance gimbalInstance, Maps map)
			: base(gimbalInstance, map)
		{
		}

		public override void SetupRound()
		{
			// The string lists six x,y vertices separated by "|".
			TeamA.CarrierFlightZone = new Polygon("-8368.418,-2605.262|-7223.219,-3057.196|-2344.378,-2962.153|-696.9773,1488.997|-4387.789,4910.522|-8031.079,3389.844");
			TeamB.CarrierFlightZone = new Polygon(TeamA.CarrierFlightZone);
			// Half a turn about the origin sends each vertex (x, y) to (−x, −y), so the two zones
			// mirror each other through the map centre.
			TeamB.CarrierFlightZone.Rotate((float)Math.PI, Vector2.Zero);

			Player playerA = new Player(TeamA);
			WildNamer.SetRandomMothershipName(playerA);
			playerA.AssignPrimaryVehicle(new Vehicle("Carrier", playerA, ClippingType.ActiveVehicle));
			playerA.PrimaryVehicle.AssignCoreComponent(new Parts.Mothership());
			// The carriers start 4000 units either side of the origin: A at −4000 facing angle 1,
			// and B at +4000 facing −1.
			playerA.PrimaryVehicle.CoreComponent.Physics.Position = new Vector2(-4000f, 0f);
			playerA.PrimaryVehicle.CoreComponent.Physics.Angle = 1f;
			// The player and its vehicle are fully built before IntroduceMothershipPlayer is
			// called.
			IntroduceMothershipPlayer(playerA);

			Player playerB = new Player(TeamB);
			WildNamer.SetRandomMothershipName(playerB);
			playerB.AssignPrimaryVehicle(new Vehicle("Carrier", playerB, ClippingType.ActiveVehicle));
			playerB.PrimaryVehicle.AssignCoreComponent(new Parts.Mothership());
			playerB.PrimaryVehicle.CoreComponent.Physics.Position = new Vector2(4000f, 0f);
			playerB.PrimaryVehicle.CoreComponent.Physics.Angle = -1f;
			IntroduceMothershipPlayer(playerB);
		}

		public override void LoadContent()
		{
			base.LoadContent();
			SetLandTexture("desert_terrain");
		}
	}
}

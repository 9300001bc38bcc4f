/*
 * Sets up a flight-test map as a World subclass. It adds three drifting cloud layers, places a
 * mothership player left of the origin, drops the client's vehicle at (0, 400) with a random
 * heading, and starts the camera at the origin following that vehicle. LoadContent runs the base
 * load, then sets terrain depth, land texture and a 50000 bounds radius. GetServerOptions builds
 * matching single-player, unpublished server settings with every carrier slot empty.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Bririnia.Gimbal.Parts;

namespace Bririnia.Gimbal
{
	public sealed class BoxArtWorld : World
	{
		public BoxArtWorld(GimbalGameInstance gimbalInstance, Maps map)
			: base(gimbalInstance, map)
		{
		}

		protected override void SetupCloudLayers()
		{
			Vector2 cloudSpeedA, cloudSpeedB, cloudSpeedC;
			// RandomizeCloudSpeeds fills all three speeds in one call, and each speed goes to
			// exactly one of the layers below.
			World.RandomizeCloudSpeeds(50f, out cloudSpeedA, out cloudSpeedB, out cloudSpeedC);
			CloudLayers.Add(new CloudLayer(mCamera, "cloud_sheet_4", 25f, Color.White, 0.2f, SpriteBlendMode.AlphaBlend, 17, cloudSpeedA));
			CloudLayers.Add(new CloudLayer(mCamera, "cloud_sheet_6", 25f, Color.White, 0.3f, SpriteBlendMode.AlphaBlend, 11, cloudSpeedB));
			CloudLayers.Add(new CloudLayer(mCamera, "vapor_sheet", 25f, Color.White, 0.1f, SpriteBlendMode.AlphaBlend, 7, cloudSpeedC));
		}

		internal override void SetupInitialCameraView()
		{
			mCamera.Physics.Position = Vector2.Zero;
			mCamera.ForceZoom(1.2f);
			// Reads ClientPlayer.PrimaryVehicle, so the client player and its primary vehicle must
			// be assigned before this runs.
			mCamera.Target = ClientPlayer.PrimaryVehicle.CoreComponent;
		}

		internal override void SetupPlayerVehicle(Vehicle vehicle)
		{
			// A null vehicle is skipped rather than placed.
			if (vehicle != null)
			{
				vehicle.CoreComponent.Physics.Position = new Vector2(0, 400f);
				vehicle.CoreComponent.Physics.Angle = Utility.GetRandomAngle();
			}
		}

		public override void SetupRound()
		{
			Player player = new Player(TeamA);
			WildNamer.SetRandomMothershipName(player);
			player.AssignPrimaryVehicle(new Vehicle("Carrier", player, ClippingType.ActiveVehicle));
			player.PrimaryVehicle.AssignCoreComponent(new Mothership());
			player.PrimaryVehicle.CoreComponent.Physics.Position = new Vector2(-2000, 500);
			// Half pi less 0.2 is about 1.371 radians.
			player.PrimaryVehicle.CoreComponent.Physics.Angle = 0.5f * (float)Math.PI - 0.2f;
			IntroduceMothershipPlayer(player);
		}

		public override void LoadContent()
		{
			base.LoadContent();
			TerrainDepth = 40;
			SetLandTexture("flighttest_terrain");
			BoundsRadius = 50000f;
		}

		internal static ServerOptions GetServerOptions()
		{
			ServerOptions opt = new ServerOptions();
			opt.Name = "Flight Testing";
			opt.MOTD = "Use this space as an opportunity to test the airworthiness, strengths, and limits of your design.";
			opt.Map = Maps.BoxArt;
			opt.MaxPlayers = 1;
			opt.GameDurationInMinutes = 0;
			// The password is a fresh random ship name on each call, so two calls give different
			// passwords.
			opt.Password = WildNamer.GetRandomShipName();
			opt.Publish = false;
			opt.NetPort = 11611;
			opt.TeamDamage = 1;
			opt.CollisionDamage = 1;
			opt.NumBotsA = 0;
			opt.NumBotsB = 0;
			opt.CarrierAft1 = CarrierConfig.Empty;
			opt.CarrierAft2 = CarrierConfig.Empty;
			opt.CarrierBow1 = CarrierConfig.Empty;
			opt.CarrierBow2 = CarrierConfig.Empty;
			opt.CarrierBow3 = CarrierConfig.Empty;
			opt.CarrierPortBow = CarrierConfig.Empty;
			opt.CarrierStarboard1 = CarrierConfig.Empty;
			opt.CarrierStarboard2 = CarrierConfig.Empty;
			opt.CarrierStarboard3 = CarrierConfig.Empty;
			opt.CarrierStarboard4 = CarrierConfig.Empty;
			opt.CarrierStarboard5 = CarrierConfig.Empty;
			opt.CarrierStarboard6 = CarrierConfig.Empty;
			opt.CarrierStarboard7 = CarrierConfig.Empty;
			opt.CarrierStarboard8 = CarrierConfig.Empty;
			opt.CarrierStarboardBow = CarrierConfig.Empty;
			opt.RoundDurationInMinutes = 0;
			opt.GameDurationInMinutes = 0;
			opt.RespawnDurationInSeconds = 0;
			opt.NumRespawns = 255;
			return opt;
		}
	}
}

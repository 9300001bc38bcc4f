/*
 * Builds a flight-test map on top of World by overriding its setup hooks for cloud layers, the
 * opening camera, the player's spawn point, the round's contents and the loaded terrain, and it
 * supplies a matching set of server options. SetupRound fills the map with static crates on TeamB.
 * It also adds five TeamB bot players, each a crate core fitted with turrets and a radar, while
 * the player's own vehicle is placed near the origin. SetupInitialCameraView dereferences
 * ClientPlayer.PrimaryVehicle, so that player and vehicle must already exist when it runs.
 * GetServerOptions describes an unpublished one-player session with zero durations and a respawn
 * count of 255.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal
{
    public sealed class FlightTestWorld : World
    {
        public FlightTestWorld(GimbalGameInstance gimbalInstance, Maps map) : base(gimbalInstance, map) { }

        protected override void SetupCloudLayers()
        {
            Vector2 team1CloudVelocity, team2CloudVelocity, neutralCloudVelocity;
            // RandomizeCloudSpeeds fills three velocities from a speed value of 50, a third of the
            // 150 that SnowWorldMini passes, and each out velocity goes to exactly one layer
            // below.
            RandomizeCloudSpeeds(50.0f, out team1CloudVelocity, out team2CloudVelocity, out neutralCloudVelocity);

            // The three layers share the value 25, a white tint and Additive blending; they differ
            // in sheet, in the 0.2/0.3/0.1 value and in the 17/11/7 value, whose meanings are
            // defined by CloudLayer.
            CloudLayers.Add(new CloudLayer(mCamera, "cloud_sheet_4", 25.0f, Color.White, 0.2f, SpriteBlendMode.Additive, 17.0f, team1CloudVelocity)); //Team1 Clouds
            CloudLayers.Add(new CloudLayer(mCamera, "cloud_sheet_6", 25.0f, Color.White, 0.3f, SpriteBlendMode.Additive, 11.0f, team2CloudVelocity)); //Team2 Clouds
            CloudLayers.Add(new CloudLayer(mCamera, "vapor_sheet", 25.0f, Color.White, 0.1f, SpriteBlendMode.Additive, 7.0f, neutralCloudVelocity)); //Neutral Clouds
        }

        internal override void SetupInitialCameraView()
        {
            // Position and zoom are set first, then the camera is aimed at the core of the
            // client's primary vehicle; a null ClientPlayer or PrimaryVehicle here throws
            // NullReferenceException.
            this.mCamera.Physics.Position = Vector2.Zero;
            this.mCamera.ForceZoom(1.2f);

            this.mCamera.Target = ClientPlayer.PrimaryVehicle.CoreComponent;
        }

        internal override void SetupPlayerVehicle(Vehicle vehicle)
        {
            // A null vehicle is skipped without error; otherwise the core goes 400 units along +Y
            // from the origin the camera starts on, with a random heading.
            if (vehicle != null)
            {
                vehicle.CoreComponent.Physics.Position = new Vector2(0.0f, 400.0f);
                vehicle.CoreComponent.Physics.Angle = Utility.GetRandomAngle();
            }
        }

        /// <summary>
        /// Static crates all belong to TeamB and sit in clusters: a column at x=2000 spaced 500
        /// apart from y=0 to 1500, another at x=3500 from 700 to 1700, a pair at x=2800, then
        /// single crates and a row of TestCrate2 to the west.
        /// </summary>
        public override void SetupRound()
        {
            //Create a sweet standard box of crates
            PlaceTestingObject(new global::Bririnia.Gimbal.Parts.TestCrate1(), new Vector2(2000f, 0f), TeamB);
            PlaceTestingObject(new global::Bririnia.Gimbal.Parts.TestCrate1(), new Vector2(2000f, 500f), TeamB);
            PlaceTestingObject(new global::Bririnia.Gimbal.Parts.TestCrate1(), new Vector2(2000f, 1000f), TeamB);
            PlaceTestingObject(new global::Bririnia.Gimbal.Parts.TestCrate1(), new Vector2(2000f, 1500f), TeamB);

            PlaceTestingObject(new global::Bririnia.Gimbal.Parts.TestCrate1(), new Vector2(3500f, 700f), TeamB);
            PlaceTestingObject(new global::Bririnia.Gimbal.Parts.TestCrate1(), new Vector2(3500f, 1200f), TeamB);
            PlaceTestingObject(new global::Bririnia.Gimbal.Parts.TestCrate1(), new Vector2(3500f, 1700), TeamB);

            PlaceTestingObject(new global::Bririnia.Gimbal.Parts.TestCrate1(), new Vector2(2800f, 2200f), TeamB);
            PlaceTestingObject(new global::Bririnia.Gimbal.Parts.TestCrate1(), new Vector2(2800f, 2700f), TeamB);

            PlaceTestingObject(new global::Bririnia.Gimbal.Parts.TestCrate1(), new Vector2(2300f, -2500f), TeamB);

            PlaceTestingObject(new global::Bririnia.Gimbal.Parts.TestCrate2(), new Vector2(-4000f, -2000f), TeamB);
            PlaceTestingObject(new global::Bririnia.Gimbal.Parts.TestCrate1(), new Vector2(-4500f, -2500f), TeamB);

            PlaceTestingObject(new global::Bririnia.Gimbal.Parts.TestCrate2(), new Vector2(-4000f, 3500f), TeamB);
            PlaceTestingObject(new global::Bririnia.Gimbal.Parts.TestCrate2(), new Vector2(-3100f, 3500f), TeamB);
            PlaceTestingObject(new global::Bririnia.Gimbal.Parts.TestCrate2(), new Vector2(-2300f, 3500f), TeamB);


            // The TestCrate4 sits straight along +Y at (0, 2800), which is 2400 units beyond the
            // player's spawn at (0, 400).
            Component tower1 = new global::Bririnia.Gimbal.Parts.TestCrate4();
            PlaceTestingObject(tower1, new Vector2(0f, 2800f), TeamB);


            //38mm Turret AI
            Player player1 = new Player(TeamB);
            player1.Gender = Gender.Female;
            player1.Name = "Crate Aggressor";
            player1.AssignPrimaryVehicle(new Vehicle("Floating Object", player1, ClippingType.HugeObject));
            player1.PrimaryVehicle.AssignCoreComponent(new global::Bririnia.Gimbal.Parts.TestCrate1());
            // The turret sits at offset (-49, 0) on the core and the radar at (-16, 0);
            // MathHelper.TwoPi passes a full circle to the turret helper.
            World.StickOnA38mmTurretAI(player1.PrimaryVehicle.CoreComponent, new Vector2(-49, 0), MathHelper.TwoPi);
            player1.PrimaryVehicle.CoreComponent.AddAttachmentToThis(new global::Bririnia.Gimbal.Parts.BasicRadar(new Vector2(-16, 0)));
            player1.PrimaryVehicle.CoreComponent.Physics.Position = new Vector2(-500, -8000);
            player1.IsBot = true;
            this.IntroduceNewPlayer(player1, PlayerType.Contestant);

            Player player2 = new Player(TeamB);
            player2.Gender = Gender.Female;
            player2.Name = "Crate Aggressor";
            player2.AssignPrimaryVehicle(new Vehicle("Floating Object", player2, ClippingType.HugeObject));
            player2.PrimaryVehicle.AssignCoreComponent(new global::Bririnia.Gimbal.Parts.TestCrate1());
            // This bot is positioned before its turret is attached, the reverse of player1; bots
            // start far out, player1 at (-500, -8000) and player2 at (-10000, 0).
            player2.PrimaryVehicle.CoreComponent.Physics.Position = new Vector2(-10000, 0);
            World.StickOnAPacketTurretAI(player2.PrimaryVehicle.CoreComponent, new Vector2(-49, 0), MathHelper.TwoPi);
            player2.PrimaryVehicle.CoreComponent.AddAttachmentToThis(new global::Bririnia.Gimbal.Parts.BasicRadar(new Vector2(-16, 0)));
            player2.IsBot = true;
            this.IntroduceNewPlayer(player2, PlayerType.Contestant);


            Player player3 = new Player(TeamB);
            player3.Name = "Crate Aggressor";
            player3.Gender = Gender.Female;
            player3.AssignPrimaryVehicle(new Vehicle("Floating Object", player3, ClippingType.HugeObject));
            player3.PrimaryVehicle.AssignCoreComponent(new global::Bririnia.Gimbal.Parts.TestCrate1());
            player3.PrimaryVehicle.CoreComponent.Physics.Position = new Vector2(12000, 200);
            // StickOnAMissileTurret takes no angle argument, unlike the other turret helpers in
            // this method.
            World.StickOnAMissileTurret(player3.PrimaryVehicle.CoreComponent, new Vector2(-49, 0));
            player3.PrimaryVehicle.CoreComponent.AddAttachmentToThis(new global::Bririnia.Gimbal.Parts.BasicRadar(new Vector2(-16, 0)));
            player3.IsBot = true;
            this.IntroduceNewPlayer(player3, PlayerType.Contestant);

            Player player4 = new Player(TeamB);
            player4.Name = "Crate Aggressor";
            player4.Gender = Gender.Female;
            player4.AssignPrimaryVehicle(new Vehicle("Floating Object", player4, ClippingType.HugeObject));
            player4.PrimaryVehicle.AssignCoreComponent(new global::Bririnia.Gimbal.Parts.TestCrate1());
            player4.PrimaryVehicle.CoreComponent.Physics.Position = new Vector2(-2000, 19000);
            World.StickOnATorpedoTurretAI(player4.PrimaryVehicle.CoreComponent, new Vector2(-49, 0), MathHelper.TwoPi);
            player4.PrimaryVehicle.CoreComponent.AddAttachmentToThis(new global::Bririnia.Gimbal.Parts.BasicRadar(new Vector2(-16, 0)));
            player4.IsBot = true;
            this.IntroduceNewPlayer(player4, PlayerType.Contestant);

            Player player5 = new Player(TeamB);
            // This is the only bot with a TestCrate4 core and its own name. It receives four
            // Gatling turret calls, two LR missile turrets at (-400, 0) and (400, 0), and a radar.
            // Its start point (18000, -28000) lies about 33,300 units from the origin, inside the
            // 50000 bounds radius set in LoadContent.
            player5.Name = "Crate Mastermind";
            player5.Gender = Gender.Female;
            player5.AssignPrimaryVehicle(new Vehicle("Floating Object", player5, ClippingType.HugeObject));
            player5.PrimaryVehicle.AssignCoreComponent(new global::Bririnia.Gimbal.Parts.TestCrate4());
            player5.PrimaryVehicle.CoreComponent.Physics.Position = new Vector2(18000, -28000);
            World.StickOnAGatlingTurret(player5.PrimaryVehicle.CoreComponent, new Vector2(-60, 70), MathHelper.TwoPi);
            World.StickOnAGatlingTurret(player5.PrimaryVehicle.CoreComponent, new Vector2(-180, 70), MathHelper.TwoPi);
            World.StickOnAGatlingTurret(player5.PrimaryVehicle.CoreComponent, new Vector2(-60, 70), MathHelper.TwoPi);
            World.StickOnAGatlingTurret(player5.PrimaryVehicle.CoreComponent, new Vector2(-180, 70), MathHelper.TwoPi);
            World.StickOnALRMissileTurretAI(player5.PrimaryVehicle.CoreComponent, new Vector2(-400, 0), MathHelper.TwoPi);
            World.StickOnALRMissileTurretAI(player5.PrimaryVehicle.CoreComponent, new Vector2(400, 0), MathHelper.TwoPi);
            player5.PrimaryVehicle.CoreComponent.AddAttachmentToThis(new global::Bririnia.Gimbal.Parts.BasicRadar(new Vector2(-16, 0)));
            player5.IsBot = true;
            this.IntroduceNewPlayer(player5, PlayerType.Contestant);
        }

        public override void LoadContent()
        {
            // base.LoadContent runs first, so the terrain depth, land texture and bounds radius
            // set afterward are the values that remain.
            base.LoadContent();
            this.TerrainDepth = 40.0f;
            SetLandTexture("flighttest_terrain");
            BoundsRadius = 50000.0f;
        }

        internal static ServerOptions GetServerOptions()
        {
            // A new options object is built on every call.
            ServerOptions options = new ServerOptions();

            options.Name = "Flight Testing";
            options.MOTD = "Use this space as an opportunity to test the airworthiness, strengths, and limits of your design.";
            options.Map = Maps.FlightTest;
            // MaxPlayers is 1 and Publish is false; the password is a random ship name from
            // WildNamer, so it differs on each call.
            options.MaxPlayers = 1;
            options.GameDurationInMinutes = 0;
            options.Password = WildNamer.GetRandomShipName();
            options.Publish = false;
            options.NetPort = 11611;
            options.TeamDamage = 1f;
            options.CollisionDamage = 1f;
            // Both bot counts are zero; the bots on this map come from SetupRound instead.
            options.NumBotsA = 0;
            options.NumBotsB = 0;
            options.RoundDurationInMinutes = 0;
            options.GameDurationInMinutes = 0;
            options.RespawnDurationInSeconds = 0;
            // The respawn count is 255 and the respawn duration is zero seconds.
            options.NumRespawns = 255;

            return options;
        }
    }
}

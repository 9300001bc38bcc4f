/*
 * Builds a small snow map on top of World with dim cloud layers that drift faster, a closer
 * camera, and a round with two mothership carriers on opposite sides of the origin plus optional
 * relicts. Both carriers derive from one random base angle, each shifted by up to ±π/8. Each
 * team's flight-zone polygon is rotated by its own carrier's angle, and LoadContent sets the
 * terrain after the base load.
 */
using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;


namespace Bririnia.Gimbal
{
    public sealed class SnowWorldMini : World
    {
        public SnowWorldMini(GimbalGameInstance gimbalInstance, Maps map) : base(gimbalInstance, map) { }


        protected override void SetupCloudLayers()
        {
            Vector2 team1CloudVelocity, team2CloudVelocity, neutralCloudVelocity;
            // The speed value 150 is three times the 50 used by FlightTestWorld.
            RandomizeCloudSpeeds(150.0f, out team1CloudVelocity, out team2CloudVelocity, out neutralCloudVelocity);

            CloudLayers.Add(new CloudLayer(mCamera, "cloud_sheet_3", 35.0f, AmbientLightingLow, 0.2f, SpriteBlendMode.Additive, 14.0f, team1CloudVelocity)); //Team1 Clouds
            CloudLayers.Add(new CloudLayer(mCamera, "vapor_sheet", 25.0f, AmbientLightingLow, 0.03f, SpriteBlendMode.Additive, -6.0f, 0, 0.6f, team2CloudVelocity)); //Neutral Clouds
        }

        internal override void SetupInitialCameraView()
        {
            this.Camera.Physics.Position = new Vector2(0f, 0f);
            // The zoom is 3.5 here, against 1.2 in the flight-test map, and no camera target is
            // set.
            this.Camera.ForceZoom(3.5f);
        }

        public override void SetupRound()
        {
            float angleFromTeamAtoTeamB = Utility.GetRandomAngle();
            float distance = 6000.0f;
            // PiOver4 / 2 is π/8, about 22.5°, so each carrier's angle lands within ±22.5° of its
            // side.
            float maxAngularDifference = MathHelper.PiOver4 / 2f;

            TeamA.CarrierFlightZone = new Polygon("-3620.236,-5360.734|2575.938,-5325.924|8006.293,-2541.127|11800.58,-3968.335|4351.247,-9503.12|-4803.775,-9572.74|-13227.79,-4316.435|-9085.401,-2401.887");
            // TeamB's zone is built from TeamA's polygon before TeamA's is rotated below.
            TeamB.CarrierFlightZone = new Polygon(TeamA.CarrierFlightZone);


            //Now, setup the motherships God forbid they start fighting.

            Player p = new Player(TeamA);
            WildNamer.SetRandomMothershipName(p);
            p.AssignPrimaryVehicle(new Vehicle("Carrier", p, ClippingType.ActiveVehicle));
            p.PrimaryVehicle.AssignCoreComponent(new global::Bririnia.Gimbal.Parts.Mothership());

            // Example: with a base angle of 0 and an offset of 0.1, the carrier sits 6000 units
            // out at angle 0.1 with its heading set to 0.1 + π.
            float tanAng = angleFromTeamAtoTeamB + Utility.Random.Next_f(-maxAngularDifference, maxAngularDifference);
            Vector2 position = Utility.GetRadialVector(distance, tanAng);
            p.PrimaryVehicle.CoreComponent.Physics.Position = position;
            p.PrimaryVehicle.CoreComponent.Physics.Angle = tanAng + MathHelper.Pi;
            TeamA.CarrierFlightZone.Rotate(tanAng, Vector2.Zero);

            IntroduceMothershipPlayer(p);


            Player p2 = new Player(TeamB);
            WildNamer.SetRandomMothershipName(p2);
            p2.AssignPrimaryVehicle(new Vehicle("Carrier", p2, ClippingType.ActiveVehicle));
            p2.PrimaryVehicle.AssignCoreComponent(new global::Bririnia.Gimbal.Parts.Mothership());

            // Adding π puts TeamB on the far side: a base of 0 gives an angle within π ± π/8, so
            // the carriers are roughly 12000 units apart.
            tanAng = angleFromTeamAtoTeamB + MathHelper.Pi + Utility.Random.Next_f(-maxAngularDifference, maxAngularDifference);
            position = Utility.GetRadialVector(distance, tanAng);
            p2.PrimaryVehicle.CoreComponent.Physics.Position = position;
            p2.PrimaryVehicle.CoreComponent.Physics.Angle = tanAng + MathHelper.Pi;
            TeamB.CarrierFlightZone.Rotate(tanAng, Vector2.Zero);

            IntroduceMothershipPlayer(p2);


            //Setup a bunch of relicts

            float relictRotation = Utility.GetRandomAngle();

            // Relicts appear only when the server options enable them; the second one is turned a
            // further π/8 back.
            if (mServerOptions.Relicts)
            {
                PlaceRelict(new global::Bririnia.Gimbal.Parts.RelictWing1(), Utility.Rotate(new Vector2(-400f, -1000.0f), Vector2.Zero, relictRotation), relictRotation);
                PlaceRelict(new global::Bririnia.Gimbal.Parts.RelictWing1(), Utility.Rotate(new Vector2(1600.0f, 1000.0f), Vector2.Zero, relictRotation), relictRotation - MathHelper.PiOver4 / 2f);
            }
        }

        public override void LoadContent()
        {
            base.LoadContent();

            // A depth of 20 and a bounds radius of 32000 are set after the base load, smaller than
            // the flight-test map's 40 and 50000.
            this.TerrainDepth = 20.0f;

            SetLandTexture("snow_terrain");

            BoundsRadius = 32000.0f;
        }
    }
}

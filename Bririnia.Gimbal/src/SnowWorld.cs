/*
 * Sets up a snow-themed map. It adds two cloud layers, starts the camera at a random spot with a
 * fixed zoom, and sets the terrain depth and texture after the base content has loaded. SetupRound
 * places the relicts before the carriers because both use the same random relict_angle. One team's
 * relicts and carrier sit along that angle, and the other team's sit on the opposite side, a half
 * turn away. Each team's carrier flight zone is built from one shared outline, optionally scaled,
 * then rotated to its carrier's angle before the carrier is introduced.
 */
namespace Bririnia.Gimbal
{
    using System;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    using Parts;

    public sealed class SnowWorld : World
    {
        public SnowWorld(GimbalGameInstance gimbalInstance, Maps map)
            : base(gimbalInstance, map)
        {
        }

        protected override void SetupCloudLayers()
        {
            // big fluffy clouds
            Vector2 velocity;
            Vector2 velocity2;
            Vector2 velocity3;
            // RandomizeCloudSpeeds fills three velocities from the 200 argument, but only the
            // first two are used by the layers below.
            World.RandomizeCloudSpeeds(200.0f, out velocity, out velocity2, out velocity3);

            this.CloudLayers.Add(new CloudLayer(base.mCamera, "cloud_sheet_3", 35, AmbientLightingLow, 0.2f, SpriteBlendMode.AlphaBlend, 14.0f, velocity));
            this.CloudLayers.Add(new CloudLayer(base.mCamera, "vapor_sheet", 25, AmbientLightingLow, 0.03f, SpriteBlendMode.AlphaBlend, -6.0f, 0.0f, 0.6f, velocity2));
        }

        internal override void SetupInitialCameraView()
        {
            // The starting camera spot is drawn by GetRandomCircleVector with 10000, and the zoom
            // is forced to 3.32.
            this.Camera.Physics.Position = Utility.GetRandomCircleVector(10000.0f);
            this.Camera.ForceZoom(3.32f);
        }

        public override void SetupRound()
        {
            // The prize shark is added before anything else in the round.
            AddPrizeShark();

            // relicts
            // we need to know the direction in which to place the relicts, so we pick on random here then give it to both sides
            // Skip relicts if not asked for
            float relictzonescale = 0.75f;

            // The offset radius is 5000 * 0.75 = 3750.
            float relict_radius = 5000.0f * relictzonescale;

            float relict_angle = Utility.GetRandomAngle();
            Vector2 relictOffset = Utility.GetRadialVector(relict_radius, relict_angle);
            float variance = MathHelper.PiOver2;
            // The sideways jitter is uniform in ±π/4, since variance is π/2 and it is halved on
            // each side.
            float lateral_variance = Utility.Random.Next_f(-variance / 2.0f, variance / 2.0f);

            // Each fan spans 2π/3, or ±π/3 around its centre line.
            float max_placement_angle = MathHelper.TwoPi / 3.0f;
            float max_placement_angle_onradial = max_placement_angle / 2.0f;

            // A step of π/16 across -π/3 to +π/3 gives 11 relicts per fan, at deviations -π/3 +
            // kπ/16 for k = 0 to 10.
            const float relictAngleStep = MathHelper.Pi / 16.0f;

            if (this.mServerOptions.Relicts)
            {
                for (
                    float deviation_angle = -max_placement_angle_onradial;
                    deviation_angle <= max_placement_angle_onradial;
                    deviation_angle += relictAngleStep)
                {
                    float theta = deviation_angle + relict_angle + lateral_variance;
                    // The twist grows along the fan, from 0 at the first relict to (10π/16) * 0.2
                    // = π/8 at the last.
                    float fanTwist = (deviation_angle + max_placement_angle_onradial) * 0.20f;
                    // Each relict sits 11250 units along theta from the shifted centre, and is
                    // turned a quarter turn plus its twist.
                    this.PlaceRelict(new RelictWing1(), Utility.GetRadialVector(15000.0f * relictzonescale, theta) + relictOffset, theta + MathHelper.PiOver2 + fanTwist);
                }

                // A fresh jitter is drawn, so the second fan is not an exact mirror of the first.
                lateral_variance = Utility.Random.Next_f(-variance / 2.0f, variance / 2.0f);
                for (
                    float deviation_angle = -max_placement_angle_onradial;
                    deviation_angle <= max_placement_angle_onradial;
                    deviation_angle += relictAngleStep)
                {
                    float theta = deviation_angle + relict_angle + MathHelper.Pi + lateral_variance;
                    float fanTwist = (deviation_angle + max_placement_angle_onradial) * 0.20f;
                    // Adding π to theta and subtracting the offset puts this fan on the opposite
                    // side of the origin from the first.
                    this.PlaceRelict(new RelictWing1(), Utility.GetRadialVector(15000.0f * relictzonescale, theta) - relictOffset, theta + MathHelper.PiOver2 + fanTwist);
                }
            }

            float carrierRadius = 23000.0f;
            // Each carrier's angle varies by up to ±π/8 from its side's centre line.
            float carrierAngleVariance = MathHelper.PiOver2 / 4f;

            this.TeamA.CarrierFlightZone = new Polygon("-7776.264,-19289.81|1662.075,-17861.64|9299.679,-14881.11|14826.07,-17551.17|18054.98,-23636.41|8648.905,-29695.13|-7992.377,-34786.86|-22336.17,-30067.7|-31215.66,-23175.22|-27303.72,-18021.39|-21591.04,-14916.67|-15319.51,-17710.92");
            // Team B gets its own copy, so the scale and rotation applied to one zone do not
            // affect the other.
            this.TeamB.CarrierFlightZone = new Polygon(this.TeamA.CarrierFlightZone);

            if (!this.mServerOptions.Relicts)
            {
                // Without relicts the carriers sit at 11500 instead of 23000, and both zones
                // shrink to 70% about the origin before they are rotated.
                carrierRadius *= 0.5f;
                this.TeamA.CarrierFlightZone.Scale(0.7f, Vector2.Zero);
                this.TeamB.CarrierFlightZone.Scale(0.7f, Vector2.Zero);
            }

            // Create us a mothership vehicle
            Player playerA = new Player(TeamA);
            WildNamer.SetRandomMothershipName(playerA);
            playerA.AssignPrimaryVehicle(new Vehicle("Carrier", playerA, ClippingType.ActiveVehicle));

            playerA.PrimaryVehicle.AssignCoreComponent(new Mothership());
            // Carrier A is placed within plus or minus pi/8 of relict_angle, at carrierRadius.
            float nowangle = relict_angle + Utility.Random.Next_f(-carrierAngleVariance, carrierAngleVariance);
            Vector2 nowpos = Utility.GetRadialVector(carrierRadius, nowangle);
            playerA.PrimaryVehicle.CoreComponent.Physics.Position = nowpos;
            // Adding π makes the carrier face back toward the origin.
            playerA.PrimaryVehicle.CoreComponent.Physics.Angle = nowangle + MathHelper.Pi; // the core component is in charge of drawing the fuckin thing, so we preset it here

            // The zone is rotated about the origin by the carrier's angle, after any scaling, so
            // it lines up with the carrier's position.
            this.TeamA.CarrierFlightZone.Rotate(nowangle, Vector2.Zero);
            // and then allow the players to place it /after/...
            IntroduceMothershipPlayer(playerA);

            // Place the other one
            Player playerB = new Player(TeamB);
            WildNamer.SetRandomMothershipName(playerB);
            playerB.AssignPrimaryVehicle(new Vehicle("Carrier", playerB, ClippingType.ActiveVehicle));

            playerB.PrimaryVehicle.AssignCoreComponent(new Mothership());
            // Carrier B is centred a half turn from carrier A, with its own jitter.
            nowangle = relict_angle + MathHelper.Pi + Utility.Random.Next_f(-carrierAngleVariance, carrierAngleVariance);
            nowpos = Utility.GetRadialVector(carrierRadius, nowangle);
            playerB.PrimaryVehicle.CoreComponent.Physics.Position = nowpos;
            playerB.PrimaryVehicle.CoreComponent.Physics.Angle = nowangle + MathHelper.Pi; // the core component is in charge of drawing the fuckin thing, so we preset it here

            this.TeamB.CarrierFlightZone.Rotate(nowangle, Vector2.Zero);
            // and then allow the players to place it /after/...
            IntroduceMothershipPlayer(playerB);
        }

        public override void LoadContent()
        {
            // The base content loads first, then the terrain depth and the snow texture are set.
            base.LoadContent();

            this.TerrainDepth = 20.0f;
            this.SetLandTexture("snow_terrain");
        }
    }
}

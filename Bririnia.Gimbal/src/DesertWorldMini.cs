/*
 * Sets up a compact desert map with two cloud layers, a camera that starts at the origin at zoom
 * 3.5, a 32000 bounds radius and the desert terrain texture. SetupRound puts one AI mothership per
 * team on opposite sides of the origin at radius 6000. Each team's carrier flight zone comes from
 * the same outline, rotated about the origin to that team's start angle. When the server enables
 * relicts, it then scatters relicts that all share one random orientation offset.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Bririnia.Crude;

namespace Bririnia.Gimbal
{
    public sealed class DesertWorldMini : World
    {
        public DesertWorldMini(GimbalGameInstance gimbalInstance, Maps map)
            : base(gimbalInstance, map)
        {
        }

        protected override void SetupCloudLayers()
        {
            Vector2 v1;
            Vector2 v2;
            Vector2 v3;
            // Randomizes the drift velocities from a base of 50, so the first layer gets v1 and
            // the second gets v2 and the two drift independently.
            World.RandomizeCloudSpeeds(50f, out v1, out v2, out v3);

            CloudLayers.Add(new CloudLayer(mCamera, "cloud_sheet_1", 25f, Color.White, 0.22f, SpriteBlendMode.AlphaBlend, 10f, v1));
            CloudLayers.Add(new CloudLayer(mCamera, "vapor_sheet", 25f, Color.White, 0.05f, SpriteBlendMode.AlphaBlend, -6f, 0f, 0.6f, v2));
        }

        internal override void SetupInitialCameraView()
        {
            Camera.Physics.Position = new Vector2(0, 0);
            Camera.ForceZoom(3.5f);
        }

        public override void SetupRound()
        {
            float randomBaseAngle = Utility.GetRandomAngle();
            // Both motherships spawn on a circle of this radius around the origin.
            float aiStartRadius = 6000f;
            // Each start angle varies by up to plus or minus Pi/16 (11.25 degrees) around its base
            // direction.
            float startingPositionDeviation = MathHelper.Pi / 16f;
            // The outline is a pipe-separated list of x,y vertex pairs around the origin. It is
            // rotated onto the team's side further down.
            TeamA.CarrierFlightZone = new Polygon("-2562.846,-5253.835|3139.488,-5253.835|5958.62,-4260.732|9290.32,-7880.753|4292.769,-10828.03|-4870.337,-10988.27|-8585.523,-8297.623|-5190.244,-4388.686");
            // Built from Team A's outline before either zone is rotated, so both teams start from
            // the same shape.
            TeamB.CarrierFlightZone = new Polygon(TeamA.CarrierFlightZone);
            Player aiPlayerA = new Player(TeamA);
            WildNamer.SetRandomMothershipName(aiPlayerA);
            aiPlayerA.AssignPrimaryVehicle(new Vehicle("Carrier", aiPlayerA, ClippingType.ActiveVehicle));
            aiPlayerA.PrimaryVehicle.AssignCoreComponent(new Parts.Mothership());
            // Example: if the base angle is 1.0 and the jitter is 0.1, the ship sits 6000 out
            // along angle 1.1.
            float aiAngle = randomBaseAngle + Utility.Random.Next_f(-startingPositionDeviation, startingPositionDeviation);
            Vector2 aiStartPos = Utility.GetRadialVector(aiStartRadius, aiAngle);
            aiPlayerA.PrimaryVehicle.CoreComponent.Physics.Position = aiStartPos;
            // The heading is turned half a turn from the radial angle the ship was placed at.
            aiPlayerA.PrimaryVehicle.CoreComponent.Physics.Angle = aiAngle + MathHelper.Pi;

            // Rotating about the origin by the ship's own angle puts this zone on the same side as
            // Team A's carrier.
            TeamA.CarrierFlightZone.Rotate(aiAngle, Vector2.Zero);

            IntroduceMothershipPlayer(aiPlayerA);

            Player aiPlayerB = new Player(TeamB);
            WildNamer.SetRandomMothershipName(aiPlayerB);
            aiPlayerB.AssignPrimaryVehicle(new Vehicle("Carrier", aiPlayerB, ClippingType.ActiveVehicle));
            aiPlayerB.PrimaryVehicle.AssignCoreComponent(new Parts.Mothership());
            // Adding Pi puts Team B opposite Team A. With a base angle of 1.0, B lands near 4.14,
            // give or take 0.196.
            float aiAngle2 = randomBaseAngle + MathHelper.Pi + Utility.Random.Next_f(-startingPositionDeviation, startingPositionDeviation);
            Vector2 aiStartPos2 = Utility.GetRadialVector(aiStartRadius, aiAngle2);
            aiPlayerB.PrimaryVehicle.CoreComponent.Physics.Position = aiStartPos2;
            aiPlayerB.PrimaryVehicle.CoreComponent.Physics.Angle = aiAngle2 + MathHelper.Pi;
            TeamB.CarrierFlightZone.Rotate(aiAngle2, Vector2.Zero);

            IntroduceMothershipPlayer(aiPlayerB);

            // Relicts are placed only when the server options turn them on.
            if (mServerOptions.Relicts)
            {
                float baseOffsetAngle = Utility.GetRandomAngle();
                // One medium relict always sits at the map centre. Every relict uses
                // baseOffsetAngle, so they all share the same orientation offset.
                PlaceRelict(new Parts.RelictSquareMedium(), Vector2.Zero, baseOffsetAngle);

                Component relict = null;
                // Places twelve more relicts. Each is small about two times in three and medium
                // otherwise, at a random radial position with an 8000 radius argument.
                for (int i=0; i<12; i++)
                {
                    if (Utility.Chance(0.66f))
                    {
                        relict = new Parts.RelictSquareSmall();
                    }
                    else
                    {
                        relict = new Parts.RelictSquareMedium();
                    }
                    PlaceRelict(relict, Utility.GetRandomRadialVector(8000f), baseOffsetAngle);
                }
            }
        }

        public override void LoadContent()
        {
            base.LoadContent();
            SetLandTexture("desert_terrain");
            // Assigned after base.LoadContent has run.
            BoundsRadius = 32000f;
        }
    }
}

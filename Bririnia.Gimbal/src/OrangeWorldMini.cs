/*
 * Builds the small Edge map: cloud layers, a camera centred on the origin, and two carriers on
 * opposite sides of the centre, each with its own rotated copy of one flight zone. When the server
 * option allows, it also places three relict triangles between the carriers. SetupRound draws one
 * random angle theta and derives everything else from it, so carriers, zones and relicts stay
 * lined up with each other in every round. LoadContent runs the base loading first and then sets
 * terrain depth, land texture and world bounds.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Bririnia.Gimbal.Parts;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// The small version of OrangeWorld (The Edge): carriers 6000 from the centre, as on the
    /// other Mini maps, and one set of relict triangles in the middle.
    /// </summary>
    public sealed class OrangeWorldMini : World
    {
        public OrangeWorldMini(GimbalGameInstance gimbalInstance, Maps map)
            : base(gimbalInstance, map)
        {
        }

        protected override void SetupCloudLayers()
        {
            Color cloudColor = new Color(47, 47, 41);
            Vector2 speedVector1;
            Vector2 speedVector2;
            Vector2 speedVector3;
            // One call fills all three speed vectors, one for each layer added below; the first
            // and third layers also share cloudColor.
            World.RandomizeCloudSpeeds(50, out speedVector1, out speedVector2, out speedVector3);

            CloudLayers.Add(new CloudLayer(mCamera, "cloud_sheet_6", 35, cloudColor, 1.0f, SpriteBlendMode.AlphaBlend, 15, speedVector1));
            CloudLayers.Add(new CloudLayer(mCamera, "cloud_sheet_4", 35, new Color(195, 194, 175), 0.1f, SpriteBlendMode.AlphaBlend, 5, speedVector2));
            CloudLayers.Add(new CloudLayer(mCamera, "vapor_sheet", 25, cloudColor, 0.2f, SpriteBlendMode.AlphaBlend, -6, 0, 0.6f, speedVector3));
        }

        internal override void SetupInitialCameraView()
        {
            // The carriers are placed symmetrically about the origin, so this view starts between
            // them.
            Camera.Physics.Position = Vector2.Zero;
            Camera.ForceZoom(3.5f);
        }

        public override void SetupRound()
        {
            float theta = Utility.GetRandomAngle();
            float mothershipDist = 6000;
            // Each carrier's bearing wanders by up to ±π/16 (11.25°) from its nominal side,
            // independently for the two teams.
            float startAngleSpread = MathHelper.Pi / 16f;
            // The zone shared by the other Mini maps.
            TeamA.CarrierFlightZone = new Polygon("-2562.846,-5253.835|3139.488,-5253.835|5958.62,-4260.732|9290.32,-7880.753|4292.769,-10828.03|-4870.337,-10988.27|-8585.523,-8297.623|-5190.244,-4388.686");
            // The copy is made before TeamA's zone is rotated below, so TeamB starts from the
            // unrotated outline and each Rotate moves only its own team's points.
            TeamB.CarrierFlightZone = new Polygon(TeamA.CarrierFlightZone);

            Player aPlayer = new Player(TeamA);
            WildNamer.SetRandomMothershipName(aPlayer);
            aPlayer.AssignPrimaryVehicle(new Vehicle("Carrier", aPlayer, ClippingType.ActiveVehicle));
            aPlayer.PrimaryVehicle.AssignCoreComponent(new Mothership());
            float startangle = theta + Utility.Random.Next_f(-startAngleSpread, startAngleSpread);
            aPlayer.PrimaryVehicle.CoreComponent.Physics.Position = Utility.GetRadialVector(mothershipDist, startangle);
            // The heading is the bearing plus π, the opposite direction; e.g. a bearing of 0.3
            // gives an angle of about 3.44.
            aPlayer.PrimaryVehicle.CoreComponent.Physics.Angle = startangle + MathHelper.Pi;
            // The zone is turned by the same bearing about the origin, so it follows where this
            // carrier actually ended up, jitter included.
            TeamA.CarrierFlightZone.Rotate(startangle, Vector2.Zero);
            IntroduceMothershipPlayer(aPlayer);

            Player bPlayer = new Player(TeamB);
            WildNamer.SetRandomMothershipName(bPlayer);
            bPlayer.AssignPrimaryVehicle(new Vehicle("Carrier", bPlayer, ClippingType.ActiveVehicle));
            bPlayer.PrimaryVehicle.AssignCoreComponent(new Mothership());
            // TeamB's nominal side is theta + π, directly across the centre from TeamA, with its
            // own independent jitter.
            float startangleB = theta + MathHelper.Pi + Utility.Random.Next_f(-startAngleSpread, startAngleSpread);
            bPlayer.PrimaryVehicle.CoreComponent.Physics.Position = Utility.GetRadialVector(mothershipDist, startangleB);
            bPlayer.PrimaryVehicle.CoreComponent.Physics.Angle = startangleB + MathHelper.Pi;
            TeamB.CarrierFlightZone.Rotate(startangleB, Vector2.Zero);
            IntroduceMothershipPlayer(bPlayer);

            if (mServerOptions.Relicts)
            {
                // One triangle set as in OrangeWorld, at 0.4 of its size, turned across the line
                // between the carriers.
                float scale = 0.4f;
                // tilt is a quarter turn from theta.
                float tilt = theta + MathHelper.PiOver2;
                // Before the tilt, the big triangle sits 4600 × 0.4 = 1840 from the centre at
                // angle 0, and the two medium ones sit 5624 × 0.4 = 2249.6 away at ±120°. The
                // whole set is then rotated by tilt.
                PlaceRelict(new RelictTriangleBig(), Utility.Rotate(Utility.GetRadialVector(4600 * scale, 0), tilt), tilt);
                PlaceRelict(new RelictTriangleMedium(), Utility.Rotate(Utility.GetRadialVector(5624 * scale, MathHelper.Pi * 2 / 3), tilt), tilt);
                PlaceRelict(new RelictTriangleMedium(), Utility.Rotate(Utility.GetRadialVector(5624 * scale, -MathHelper.Pi * 2 / 3), tilt), tilt);
            }
        }

        public override void LoadContent()
        {
            // These assignments come after base.LoadContent, so they are the values in place once
            // loading finishes.
            base.LoadContent();
            TerrainDepth = 30;
            SetLandTexture("orange_terrain");
            BoundsRadius = 32000f;
        }
    }
}

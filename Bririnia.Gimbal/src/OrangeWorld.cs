using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Bririnia.Gimbal.Parts;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// This class implements an orange-themed 1v1 game.
    /// A mothership for each team is placed on opposite sides of the play area.
    /// When relicts are enabled, three sets of relict triangles are placed in the play area.
    /// </summary>
    public sealed class OrangeWorld : World
    {
        public OrangeWorld(GimbalGameInstance gimbalInstance, Maps map)
            : base(gimbalInstance, map)
        {
        }

        protected override void SetupCloudLayers()
        {
            Color cloudColor = new Color(47, 47, 41);

            // First, randomize the cloud-base speeds just a little bit. This gives the appearance
            // that we're all sitting on a cloud.
            Vector2 speedVector1;
            Vector2 speedVector2;
            Vector2 speedVector3;
            World.RandomizeCloudSpeeds(50, out speedVector1, out speedVector2, out speedVector3);

            CloudLayers.Add(new CloudLayer(mCamera, "cloud_sheet_6", 35, cloudColor, 1.0f, SpriteBlendMode.AlphaBlend, 15, speedVector1));
            CloudLayers.Add(new CloudLayer(mCamera, "cloud_sheet_4", 35, new Color(195, 194, 175), 0.1f, SpriteBlendMode.AlphaBlend, 5, speedVector2));
            CloudLayers.Add(new CloudLayer(mCamera, "vapor_sheet", 25, cloudColor, 0.2f, SpriteBlendMode.AlphaBlend, -6, 0, 0.6f, speedVector3));
        }

        internal override void SetupInitialCameraView()
        {
            Camera.Physics.Position = new Vector2(-8200, 8760);
            Camera.ForceZoom(3.5f);
        }

        /// <summary>
        /// Called by children who are overriding World.  This is the place where a subclass places its contents into the world.
        /// This method is called *after* all of the vehicle constructions of the base class.
        /// </summary>
        public override void SetupRound()
        {
            AddPrizeShark();
            // outerScale shrinks both the ring of relict sets and the spacing within each set.
            float outerScale = 0.75f;
            float theta = Utility.GetRandomAngle();
            // All relict sets share one tilt, within plus or minus 45 degrees.
            float relictTilt = Utility.Random.Next_f(-MathHelper.Pi * 0.25f, MathHelper.Pi * 0.25f);
            float mothershipDist = 19000;
            float startAngleSpread = MathHelper.Pi * 0.125f;
            TeamA.CarrierFlightZone = new Polygon("-295.0107,-14794.82|8954.463,-13198.19|13083.69,-13143.13|20185.97,-18593.71|15561.23,-26081.38|-217.146,-36004.36|-13265.51,-26094.21|-16568.89,-18606.54|-10457.63,-13211.01|-6328.402,-13211.01");
            // Team B gets its own copy of the zone so each team's zone can be rotated on its own.
            TeamB.CarrierFlightZone = new Polygon(TeamA.CarrierFlightZone);

            // Without relicts, bring the motherships and their flight zones closer in.
            if (!mServerOptions.Relicts)
            {
                // Carriers start 9500 from the centre instead of 19000, and both zones shrink to
                // 70% about the origin.
                mothershipDist *= 0.5f;
                TeamA.CarrierFlightZone.Scale(0.7f, Vector2.Zero);
                TeamB.CarrierFlightZone.Scale(0.7f, Vector2.Zero);
            }

            // First, create the player.  From this, all teams will be inferred.
            Player aPlayer = new Player(TeamA);

            // Assign a random name for identification.  This name is basically a placeholder until the player logs in.
            WildNamer.SetRandomMothershipName(aPlayer);

            // Then, create the mothership.
            aPlayer.AssignPrimaryVehicle(new Vehicle("Carrier", aPlayer, ClippingType.ActiveVehicle));
            aPlayer.PrimaryVehicle.AssignCoreComponent(new Mothership());

            // Place the player with some decent random placement.
            float startangle = theta + Utility.Random.Next_f(-startAngleSpread, startAngleSpread);
            Vector2 startVec = Utility.GetRadialVector(mothershipDist, startangle);

            aPlayer.PrimaryVehicle.CoreComponent.Physics.Position = startVec;
            // Each carrier starts facing the centre of the map.
            aPlayer.PrimaryVehicle.CoreComponent.Physics.Angle = startangle + MathHelper.Pi;
            // The zone is scaled before it is rotated, both about the origin, so it stays centred
            // on the carrier's bearing.
            TeamA.CarrierFlightZone.Rotate(startangle, Vector2.Zero);

            IntroduceMothershipPlayer(aPlayer);

            Player bPlayer = new Player(TeamB);
            WildNamer.SetRandomMothershipName(bPlayer);
            bPlayer.AssignPrimaryVehicle(new Vehicle("Carrier", bPlayer, ClippingType.ActiveVehicle));
            bPlayer.PrimaryVehicle.AssignCoreComponent(new Mothership());

            // Team B starts across the centre from team A, with its own random spread of up to
            // 22.5 degrees.
            float startangleB = theta + MathHelper.Pi + Utility.Random.Next_f(-startAngleSpread, startAngleSpread);
            Vector2 startVecB = Utility.GetRadialVector(mothershipDist, startangleB);

            bPlayer.PrimaryVehicle.CoreComponent.Physics.Position = startVecB;
            bPlayer.PrimaryVehicle.CoreComponent.Physics.Angle = startangleB + MathHelper.Pi;
            TeamB.CarrierFlightZone.Rotate(startangleB, Vector2.Zero);

            IntroduceMothershipPlayer(bPlayer);

            // The relict sets sit on a ring of radius 12000 * 0.75 = 9000.
            float pDist2 = 12000 * outerScale;

            if (mServerOptions.Relicts)
            {
                // Three sets are placed 120 degrees apart, all turned by the same tilt.
                PlaceTriangleSet(Utility.GetRadialVector(pDist2, 0 + relictTilt), relictTilt, outerScale);
                PlaceTriangleSet(Utility.GetRadialVector(pDist2, MathHelper.TwoPi / 3 + relictTilt), relictTilt, outerScale);
                PlaceTriangleSet(Utility.GetRadialVector(pDist2, -(MathHelper.TwoPi / 3) + relictTilt), relictTilt, outerScale);
            }
        }

        private void PlaceTriangleSet(Vector2 pos, float tilt, float scale)
        {
            // At scale 0.75 the big triangle sits 3450 from the set centre and the two medium ones
            // sit 4218, at plus and minus 120 degrees.
            float placementDist = 4600 * scale;
            float placementDist2 = 1024 * scale;
            PlaceRelict(new RelictTriangleBig(), pos + Utility.Rotate(Utility.GetRadialVector(placementDist, 0), tilt), tilt);
            PlaceRelict(new RelictTriangleMedium(), pos + Utility.Rotate(Utility.GetRadialVector(placementDist + placementDist2, MathHelper.Pi * 2 / 3), tilt), tilt);
            PlaceRelict(new RelictTriangleMedium(), pos + Utility.Rotate(Utility.GetRadialVector(placementDist + placementDist2, -MathHelper.Pi * 2 / 3), tilt), tilt);
        }
        
        public override void LoadContent()
        {
            base.LoadContent();
            TerrainDepth = 30;
            SetLandTexture("orange_terrain");
        }
    }
}

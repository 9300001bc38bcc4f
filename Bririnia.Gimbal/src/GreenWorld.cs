/*
 * Builds the Meridian map: two tinted cloud layers, a camera start at the origin, and a round that
 * places two carrier players on opposite sides of the centre, with flight zones turned to match,
 * plus an optional field of shard relicts. Whether relicts are on decides both the size of the
 * layout and whether any shards are placed. LoadContent then sets the green land texture and a
 * bounds radius of 50000.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Bririnia.Gimbal.Parts;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// Meridian: the full-size GreenWorldMini. Carriers sit 21000 from the centre (half that
    /// without relicts) as on the other full maps, with a prize shark and a wide field of shards.
    /// </summary>
    public sealed class GreenWorld : World
    {
        public GreenWorld(GimbalGameInstance gimbalInstance, Maps map)
            : base(gimbalInstance, map)
        {
        }

        protected override void SetupCloudLayers()
        {
            // Three speeds are drawn from the 60 setting; only the first two feed the layers
            // below.
            World.RandomizeCloudSpeeds(60, out Vector2 c1Vel, out Vector2 c2Vel, out Vector2 c3Vel);

            CloudLayers.Add(new CloudLayer(mCamera, "cloud_sheet_4", 25, new Color(249, 244, 225), 0.3f, SpriteBlendMode.AlphaBlend, 21, c1Vel));
            CloudLayers.Add(new CloudLayer(mCamera, "cloud_sheet_6", 25, new Color(249, 244, 225), 0.4f, SpriteBlendMode.AlphaBlend, 14, c2Vel));
        }

        internal override void SetupInitialCameraView()
        {
            Camera.Physics.Position = Vector2.Zero;
            Camera.ForceZoom(3.5f);
        }

        public override void SetupRound()
        {
            AddPrizeShark();

            float angle = Utility.GetRandomAngle();
            float dist = 21000;
            // TwoPi / 32 equals pi/16, about 0.196 radians or 11.25 degrees. It is the jitter for
            // both carriers and for every shard's rotation.
            float spreadAngle = MathHelper.TwoPi / 32;

            // The full-size zone shape of the other large maps.
            TeamA.CarrierFlightZone = new Polygon("-1060.915,-16548.47|9964.306,-14582.19|13475.52,-13458.6|19514.81,-17601.84|20708.63,-23360.23|-1271.588,-32348.95|-20302.38,-23149.56|-18827.67,-17040.04|-13982.19,-13739.5|-8645.143,-15214.21");
            // B copies A's shape before A is rotated below, so each team's zone is turned only by
            // its own carrier's angle.
            TeamB.CarrierFlightZone = new Polygon(TeamA.CarrierFlightZone);

            // Without relicts the carriers sit at 10500 instead of 21000, and both zones are cut
            // to 70% about the origin.
            if (!mServerOptions.Relicts)
            {
                dist *= 0.5f;
                TeamA.CarrierFlightZone.Scale(0.7f, Vector2.Zero);
                TeamB.CarrierFlightZone.Scale(0.7f, Vector2.Zero);
            }

            Player playerA = new Player(TeamA);
            WildNamer.SetRandomMothershipName(playerA);
            playerA.AssignPrimaryVehicle(new Vehicle("Carrier", playerA, ClippingType.ActiveVehicle));
            playerA.PrimaryVehicle.AssignCoreComponent(new Parts.Mothership());
            float angleA = angle + Utility.Random.Next_f(-spreadAngle, spreadAngle);
            // Carrier A lands dist from the centre at its jittered bearing, turned half a turn
            // from that bearing, and its zone is rotated to the same bearing.
            playerA.PrimaryVehicle.CoreComponent.Physics.Position = Utility.GetRadialVector(dist, angleA);
            playerA.PrimaryVehicle.CoreComponent.Physics.Angle = angleA + MathHelper.Pi;
            TeamA.CarrierFlightZone.Rotate(angleA, Vector2.Zero);
            IntroduceMothershipPlayer(playerA);

            Player playerB = new Player(TeamB);
            WildNamer.SetRandomMothershipName(playerB);
            playerB.AssignPrimaryVehicle(new Vehicle("Carrier", playerB, ClippingType.ActiveVehicle));
            playerB.PrimaryVehicle.AssignCoreComponent(new Parts.Mothership());
            // B's bearing is angle + pi with its own jitter, so the two carriers end up between
            // 157.5 and 202.5 degrees apart.
            float angleB = angle + MathHelper.Pi + Utility.Random.Next_f(-spreadAngle, spreadAngle);
            playerB.PrimaryVehicle.CoreComponent.Physics.Position = Utility.GetRadialVector(dist, angleB);
            playerB.PrimaryVehicle.CoreComponent.Physics.Angle = angleB + MathHelper.Pi;
            TeamB.CarrierFlightZone.Rotate(angleB, Vector2.Zero);
            IntroduceMothershipPlayer(playerB);

            if (mServerOptions.Relicts)
            {
                // angleC sets only the shards' orientation. Each shard adds its own jitter, so the
                // shards are close to aligned but not exactly.
                float angleC = Utility.GetRandomAngle();

                PlaceRelict(new RelictShardThree(), Vector2.Zero, angleC + Utility.Random.Next_f(-spreadAngle, spreadAngle));

                // The Mini map's mix of shards (0.66 tier one, 0.22 tier two, else tier three),
                // 40 of them within 23000 of the centre.
                for (int i = 0; i < 40; i++)
                {
                    // The nested chances give tier one 0.66, tier two 0.34 * 0.66 = 0.2244 and
                    // tier three 0.34 * 0.34 = 0.1156. Forty draws therefore average about 26, 9
                    // and 5 shards.
                    Component r;
                    if (Utility.Chance(0.66f))
                        r = new RelictShardOne();
                    else if (Utility.Chance(0.66f))
                        r = new RelictShardTwo();
                    else
                        r = new RelictShardThree();

                    PlaceRelict(r, Utility.GetRandomRadialVector(23000), angleC + Utility.Random.Next_f(-spreadAngle, spreadAngle));
                }
            }
        }

        public override void LoadContent()
        {
            base.LoadContent();
            SetLandTexture("green_terrain");
            // Carriers at 21000 and shards within 23000 fall well inside this radius.
            BoundsRadius = 50000;
        }
    }
}

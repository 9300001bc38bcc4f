/*
 * Builds the Sol map: two cloud layers, a camera start at the origin, and a round that places two
 * carrier players on opposite sides of the centre, with flight zones turned to match, plus an
 * optional field of square relicts. SetupRound reads mServerOptions.Relicts twice: once to shrink
 * the layout and once to decide whether relicts are placed. LoadContent then sets the land texture
 * and a bounds radius of 50000.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// Sol: the full-size DesertWorldMini. Carriers sit 21000 from the centre (half that without
    /// relicts) as on the other full maps, with a prize shark and a wide field of square relicts.
    /// </summary>
    public sealed class DesertWorld : World
    {
        public DesertWorld(GimbalGameInstance gimbalInstance, Maps map)
            : base(gimbalInstance, map)
        {
        }

        protected override void SetupCloudLayers()
        {
            Vector2 v1;
            Vector2 v2;
            Vector2 v3;
            // Three speeds are drawn from the 50 setting; only the first two feed the layers
            // below.
            World.RandomizeCloudSpeeds(50f, out v1, out v2, out v3);

            CloudLayers.Add(new CloudLayer(mCamera, "cloud_sheet_1", 25f, Color.White, 0.22f, SpriteBlendMode.AlphaBlend, 10f, v1));
            CloudLayers.Add(new CloudLayer(mCamera, "vapor_sheet", 25f, Color.White, 0.05f, SpriteBlendMode.AlphaBlend, -6f, 0f, 0.6f, v2));
        }

        internal override void SetupInitialCameraView()
        {
            Camera.Physics.Position = Vector2.Zero;
            Camera.ForceZoom(3.5f);
        }

        public override void SetupRound()
        {
            AddPrizeShark();

            float baseAngle = Utility.GetRandomAngle();
            float dist = 21000f;
            // Pi/16 is about 0.196 radians, or 11.25 degrees, so each carrier lands up to that far
            // either side of its base bearing.
            float deviation = MathHelper.Pi / 16f;

            TeamA.CarrierFlightZone = new Polygon("-1060.915,-16548.47|9964.306,-14582.19|13475.52,-13458.6|19514.81,-17601.84|20708.63,-23360.23|-1271.588,-32348.95|-20302.38,-23149.56|-18827.67,-17040.04|-13982.19,-13739.5|-8645.143,-15214.21");
            // Team B starts as a separate copy of A's unrotated shape. The copy has to be made
            // before A's zone is rotated below, or B would carry A's rotation on top of its own.
            TeamB.CarrierFlightZone = new Polygon(TeamA.CarrierFlightZone);

            // Without relicts the layout is tighter: carriers move to 21000 * 0.5 = 10500, and
            // both zones shrink to 70% about the origin before they are rotated.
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
            float angleA = baseAngle + Utility.Random.Next_f(-deviation, deviation);
            // Carrier A sits dist from the origin along angleA and is turned half a turn from that
            // bearing. Its zone is rotated by the same angle so the zone follows the carrier.
            playerA.PrimaryVehicle.CoreComponent.Physics.Position = Utility.GetRadialVector(dist, angleA);
            playerA.PrimaryVehicle.CoreComponent.Physics.Angle = angleA + MathHelper.Pi;
            TeamA.CarrierFlightZone.Rotate(angleA, Vector2.Zero);
            IntroduceMothershipPlayer(playerA);

            Player playerB = new Player(TeamB);
            WildNamer.SetRandomMothershipName(playerB);
            playerB.AssignPrimaryVehicle(new Vehicle("Carrier", playerB, ClippingType.ActiveVehicle));
            playerB.PrimaryVehicle.AssignCoreComponent(new Parts.Mothership());
            // B's bearing is the base bearing plus pi, with its own jitter, so the two carriers
            // end up between 157.5 and 202.5 degrees apart.
            float angleB = baseAngle + MathHelper.Pi + Utility.Random.Next_f(-deviation, deviation);
            playerB.PrimaryVehicle.CoreComponent.Physics.Position = Utility.GetRadialVector(dist, angleB);
            playerB.PrimaryVehicle.CoreComponent.Physics.Angle = angleB + MathHelper.Pi;
            TeamB.CarrierFlightZone.Rotate(angleB, Vector2.Zero);
            IntroduceMothershipPlayer(playerB);

            if (mServerOptions.Relicts)
            {
                // Every relict, the big centre piece included, uses this one angle, so the whole
                // field shares a single orientation.
                float relictAngle = Utility.GetRandomAngle();
                PlaceRelict(new Parts.RelictSquareBig(), Vector2.Zero, relictAngle);

                // The Mini map's mix (about two thirds small, the rest medium), 36 of them within
                // 23000 of the centre.
                for (int i = 0; i < 36; i++)
                {
                    Component relict;
                    // Each draw is independent, so the 36 relicts average about 24 small and 12
                    // medium, but any single round can differ.
                    if (Utility.Chance(0.66f))
                        relict = new Parts.RelictSquareSmall();
                    else
                        relict = new Parts.RelictSquareMedium();
                    PlaceRelict(relict, Utility.GetRandomRadialVector(23000f), relictAngle);
                }
            }
        }

        public override void LoadContent()
        {
            base.LoadContent();
            SetLandTexture("desert_terrain");
            // Carriers at 21000 and relicts within 23000 both fall inside this radius.
            BoundsRadius = 50000f;
        }
    }
}

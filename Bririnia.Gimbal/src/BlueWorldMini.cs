/*
 * Sets up a two-player round on a small map. It adds two cloud layers and puts the camera at the
 * origin with zoom 3.5. It then places two carriers on opposite sides of the origin at radius
 * 9000, each with a small random angular offset. Each team's carrier flight zone starts from the
 * same polygon and is rotated by its own carrier's start angle. When the server option allows it,
 * relics are placed at the origin and in two rings. LoadContent sets the terrain texture and a
 * bounds radius of 32000.
 */
using System;
using Microsoft.Xna.Framework;
using Bririnia.Gimbal.Parts;

namespace Bririnia.Gimbal
{
  public sealed class BlueWorldMini : World
  {
    public BlueWorldMini(GimbalGameInstance gimbalInstance, Maps map) : base(gimbalInstance, map) { }

    protected override void SetupCloudLayers()
    {
      Vector2 wsCloudSpeed, botCloudSpeed, topCloudSpeed;
      RandomizeCloudSpeeds(60, out wsCloudSpeed, out botCloudSpeed, out topCloudSpeed);

      // Only the first two speeds from the call above feed layers. The first layer uses the
      // wsCloudSpeed vector and the second uses botCloudSpeed.
      CloudLayers.Add(new CloudLayer(mCamera, "cloud_sheet_6", 25, new Microsoft.Xna.Framework.Graphics.Color(255, 255, 255), 0.45f, Microsoft.Xna.Framework.Graphics.SpriteBlendMode.AlphaBlend, 10, wsCloudSpeed));
      CloudLayers.Add(new CloudLayer(mCamera, "cloud_sheet_2", 25, new Microsoft.Xna.Framework.Graphics.Color(255, 255, 255), 0.10f, Microsoft.Xna.Framework.Graphics.SpriteBlendMode.AlphaBlend, 3, botCloudSpeed));
    }

    internal override void SetupInitialCameraView()
    {
      Camera.Physics.Position = new Vector2(0, 0);
      Camera.ForceZoom(3.5f);
    }

    public override void SetupRound()
    {
      float playerStartDistance = 5000;
      // This is the baseline angle: player A is placed near warpDir and player B near warpDir +
      // Pi.
      float warpDir = 0;

      //Find game setup center, (mostly) symetric around gravity well.
      Vector2 gameSetupCenter = Utility.GetRadialVector(playerStartDistance, warpDir);

      float zoomRatio = 0.75f;

      TeamA.CarrierFlightZone = new Polygon("-1427.208,-6996.803|1844.929,-7031.612|7727.813,-2367.077|13297.41,-4281.625|6230.984,-12287.92|-7414.522,-12566.4|-12844.88,-3167.706|-7658.192,-2401.887");
      // Team B's zone is built from Team A's polygon before either zone is rotated. Each zone is
      // then rotated about the origin by its own carrier's start angle, so the two zones end up on
      // opposite sides.
      TeamB.CarrierFlightZone = new Polygon(TeamA.CarrierFlightZone);

      //Build player A
      float playerPositionRadius = 9000;
      // The random offset is at most ±Pi/16 (about ±0.196 rad), so carrier A's angle lies in
      // [-0.196, 0.196] and carrier B's lies in [Pi-0.196, Pi+0.196].
      float playerPositionRadius_warpMaxOffset = (float)Math.PI / 16;

      Player pA = new Player(TeamA);
      WildNamer.SetRandomMothershipName(pA);
      pA.AssignPrimaryVehicle(new Vehicle("Carrier", pA, ClippingType.ActiveVehicle));
      pA.PrimaryVehicle.AssignCoreComponent(new Mothership());

      float playerAstartAngle = warpDir + Utility.Random.Next_f(-playerPositionRadius_warpMaxOffset, playerPositionRadius_warpMaxOffset);
      Vector2 playerAstartPosition = Utility.GetRadialVector(playerPositionRadius, playerAstartAngle);
      pA.PrimaryVehicle.CoreComponent.Physics.Position = playerAstartPosition;
      // The heading is the start angle plus Pi, half a turn from the direction the carrier was
      // placed in.
      pA.PrimaryVehicle.CoreComponent.Physics.Angle = playerAstartAngle + MathHelper.Pi;
      // The zone is rotated by the same angle and about the same origin as the carrier's
      // placement, so it follows the carrier.
      TeamA.CarrierFlightZone.Rotate(playerAstartAngle, Vector2.Zero);

      IntroduceMothershipPlayer(pA);


      //Build player B
      Player pB = new Player(TeamB);
      WildNamer.SetRandomMothershipName(pB);
      pB.AssignPrimaryVehicle(new Vehicle("Carrier", pB, ClippingType.ActiveVehicle));
      pB.PrimaryVehicle.AssignCoreComponent(new Mothership());

      // Carrier B gets the same radius and offset range as A, shifted by Pi to the far side.
      float playerBstartAngle = (warpDir + MathHelper.Pi) + Utility.Random.Next_f(-playerPositionRadius_warpMaxOffset, playerPositionRadius_warpMaxOffset);
      Vector2 playerBstartPosition = Utility.GetRadialVector(playerPositionRadius, playerBstartAngle);

      pB.PrimaryVehicle.CoreComponent.Physics.Position = playerBstartPosition;
      pB.PrimaryVehicle.CoreComponent.Physics.Angle = playerBstartAngle + MathHelper.Pi;
      TeamB.CarrierFlightZone.Rotate(playerBstartAngle, Vector2.Zero);

      IntroduceMothershipPlayer(pB);

      if (mServerOptions.Relicts)
      {
        //RelictCircleZero 
        PlaceRelict(new RelictCircleZero(), Vector2.Zero, Utility.GetRandomAngle());

        // The radius is 3000 * 0.75 = 2250. Slots are 2Pi/10 = 36 degrees apart, starting from a
        // random angle.
        float ringTwoRadius = 3000 * zoomRatio;
        int ringTwoRelictCount = 10;
        float ringTwoRandomAngle = Utility.GetRandomAngle();
        float ringTwoAngleStep = (MathHelper.Pi * 2) / ringTwoRelictCount;
        for (int r = 0; r < ringTwoRelictCount; r++)
        {
          // Slot 0 is always filled. Each of the other nine slots is kept only when Chance(0.3f)
          // is true, so this ring holds 1 to 10 relics.
          if (r >= 1 && !Utility.Chance(0.3f))
            continue;
          float angle = ringTwoRandomAngle + (r * ringTwoAngleStep);
          // Each relic's rotation equals its angular position on the ring.
          PlaceRelict(new RelictCircleHalf(), Utility.GetRadialVector(ringTwoRadius, angle), angle);
        }

        // The radius is 8000 * 0.75 = 6000, which still lies inside carrier radius 9000.
        float ringOneRadius = 8000 * zoomRatio;
        int ringOneRelictCount = 10;
        float ringOneRandomAngle = Utility.GetRandomAngle();
        float ringOneAngleStep = (MathHelper.Pi * 2) / ringOneRelictCount;
        for (int r = 0; r < ringOneRelictCount; r++)
        {
          // Slots 0 to 3 are always filled and slots 4 to 9 only when Chance(0.2f) is true, so
          // this ring holds 4 to 10 relics.
          if (r >= 4 && !Utility.Chance(0.2f))
            continue;
          float angle = ringOneRandomAngle + (r * ringOneAngleStep);
          PlaceRelict(new RelictCircleOne(), Utility.GetRadialVector(ringOneRadius, angle), angle);
        }
      }
    }

    public override void LoadContent()
    {
      base.LoadContent();

      SetLandTexture("blue_terrain");

      // This is set after base.LoadContent and the terrain texture.
      BoundsRadius = 32000; 
    }
  }
}

/*
 * Defines a long-range sensor part. Instance setup gives it a 3400 range, missile detection and a
 * six-second ping. LoadStaticData fills the one catalogue entry shared by every instance, covering
 * names, price, rank, hit points, mass, moment, radar signature, drag and texture.
 * ComponentLevelStaticData returns that entry from the static Data field. Each Update spins the
 * part at a fixed rate unless it is the vehicle's core component.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal.Parts {
  [Serializable]
  public sealed class AWACSRadar : BaseSensor, System.Runtime.Serialization.IDeserializationCallback {
    private const float Range = 3400;

    public AWACSRadar() : base() { }

    public AWACSRadar(Vector2 inPos) : base(inPos) { }

    protected override Component GetNewInstance() {
      return new AWACSRadar();
    }

    /// <summary>
    /// Called through the base class. The base setup runs first, so the values set here override
    /// whatever it assigned.
    /// </summary>
    protected override void InstantiateMembers() {
      base.InstantiateMembers();
      mMaxRange = Range;
      mCanSeeMissiles = true;
      mPingDuration = Utility.GetTimeSpanInSeconds(6);
    }

    protected override ComponentStaticData ComponentLevelStaticData {
      get {
        return Data;
      }
    }

    private static ComponentStaticData Data;

    /// <summary>
    /// Data must be assigned first because every following line writes through
    /// ComponentLevelStaticData, which reads this field. The base loader runs only after the entry
    /// is filled.
    /// </summary>
    protected override void LoadStaticData() {
      Data = new ComponentStaticData(this);

      ComponentLevelStaticData.DisplayName = "R45 AWACS Sensor";
      ComponentLevelStaticData.ShortDisplayName = "AWACS Sensor";
      ComponentLevelStaticData.Description = "The R45 Sensor Suite provides the highest power and sensitivity available to the fleet. It provides the longest range and is capable of targeting munitions in flight.";
      ComponentLevelStaticData.DescFunctionA = "Ping";
      ComponentLevelStaticData.UnitPrice = 550;
      ComponentLevelStaticData.RequiredRank = PlayerRank.Captain;
      ComponentLevelStaticData.EditorPower = (int)Math.Round(33.99999924004078);

      ComponentLevelStaticData.OriginalPhysics = new Physics();
      ComponentLevelStaticData.MaxHitPoints = 22;
      ComponentLevelStaticData.OriginalPhysics.Mass = 17f;
      // Moment is the mass times 4000, here 17 × 4000 = 68000.
      ComponentLevelStaticData.OriginalPhysics.Moment = 17 * 4000;
      ComponentLevelStaticData.RadarCrossSection = .2f;
      ComponentLevelStaticData.RCSBoostOnUsage = 8;
      ComponentLevelStaticData.ForwardAeroFactor = 3;
      ComponentLevelStaticData.SideAeroFactor = 3;

      ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(32f, 32f);

      LoadBaseTexture("radar_wun");

      base.LoadStaticData();
    }


    public override void Update(GameTime gameTime) {
      base.Update(gameTime);

      // Only a radar that isn't the core spins. Writing the angular velocity every frame
      // overwrites whatever the previous frame left and holds it at 2.
      if (IsCoreComponent == false) {
        Physics.AngularVelocity = 2f;
      }
    }
  }

}

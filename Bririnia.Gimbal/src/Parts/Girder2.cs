/*
 * Defines a structural extension part with no behaviour of its own, only constructors, a factory
 * and its catalogue entry. GetNewInstance lets the base class create blank copies of this type.
 * LoadStaticData fills the single static Data entry that all instances read through
 * ComponentLevelStaticData, loads the texture, and then hands off to the base loader.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal.Parts {
  [Serializable]
  public sealed class Girder2 : Component {
    public Girder2() : base() { }

    public Girder2(Vector2 inPos) : base(inPos) { }

    public Girder2(Vector2 inPos, float inAng) : base(inPos, inAng) { }

    protected override Component GetNewInstance() {
      return new Girder2();
    }

    protected override ComponentStaticData ComponentLevelStaticData {
      get {
        return Data;
      }
    }

    private static ComponentStaticData Data;

    protected override void LoadStaticData() {
      // Assigning Data first is required because every following write goes through
      // ComponentLevelStaticData, which reads this field.
      Data = new ComponentStaticData(this);

      ComponentLevelStaticData.DisplayName = "Large Extension";
      ComponentLevelStaticData.Description = "Use extensions to expand your vehicle's airframe.";
      ComponentLevelStaticData.UnitPrice = 50;
      ComponentLevelStaticData.RequiredRank = PlayerRank.Commander;

      ComponentLevelStaticData.OriginalPhysics = new Physics();
      ComponentLevelStaticData.MaxHitPoints = 60f;
      ComponentLevelStaticData.OriginalPhysics.Mass = 20f;
      // The moment is 10000 times the mass (20 × 10000 = 200000).
      ComponentLevelStaticData.OriginalPhysics.Moment = 200000f;
      ComponentLevelStaticData.RadarCrossSection = .4f;
      ComponentLevelStaticData.ForwardAeroFactor = 4;
      ComponentLevelStaticData.SideAeroFactor = 4;

      // position of Center of Mass of the ship image, relative to the upper left corner of the image
      ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(32, 45);

      LoadBaseTexture("girder_wun");

      // The base loader runs only after all fields and the texture are set.
      base.LoadStaticData();

    }
  }

}

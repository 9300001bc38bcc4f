/*
 * Defines a hull platform part. Its catalogue entry, loaded once into the static Data field, sets
 * the names, price, rank, hit points, mass, moment, drag, drone sound and texture. It also sets a
 * camera focal offset, taken relative to the image's centre of mass. VirtualBuildDecals adds two
 * mirrored strobes, a blinking light and a mach-wave effect at the part's origin. Data must be
 * assigned before the other static fields, since ComponentLevelStaticData reads it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;


namespace Bririnia.Gimbal.Parts {
  [Serializable]
  public sealed class Louse : Component {
    public Louse() : base() { }

    public Louse(Vector2 inPos) : base(inPos) { }

    protected override Component GetNewInstance() {
      return new Louse();
    }
    
    public override void VirtualBuildDecals() {
      base.VirtualBuildDecals();

      // The two strobes differ only in placement, a point and its mirror image, and in the fourth
      // argument, 0 versus .7.
      AddGlowyDecalToThis(new Strobe(ImagePos(86, 114), .6f, 1.4f, 0, .1f));
      AddGlowyDecalToThis(new Strobe(ImageMir(86, 114), .6f, 1.4f, .7f, .1f));

      EasyAddBlinky(131, 118);
      MachWave mw = new MachWave(new Vector2(0f, 0f));
      AddDecalToThis(mw);
    }

    protected override ComponentStaticData ComponentLevelStaticData {
      get {
        return Data;
      }
    }

    private static ComponentStaticData Data;

    protected override void LoadStaticData() {
      Data = new ComponentStaticData(this);

      ComponentLevelStaticData.DisplayName = "Louse Platform";
      ComponentLevelStaticData.Description = "The FQ1 Louse showcases compact dimensions, excellent moment of inertia for maneuverability, and durable armor.";
      ComponentLevelStaticData.UnitPrice = 420;
      ComponentLevelStaticData.RequiredRank = PlayerRank.Commander;

      ComponentLevelStaticData.OriginalPhysics = new Physics();
      ComponentLevelStaticData.MaxHitPoints = 180f;
      ComponentLevelStaticData.OriginalPhysics.Mass = 80f;
      ComponentLevelStaticData.OriginalPhysics.Moment = 200000f;
      ComponentLevelStaticData.RadarCrossSection = .9f;
      // Side drag is more than three times forward drag (50 against 15).
      ComponentLevelStaticData.ForwardAeroFactor = 15f;
      ComponentLevelStaticData.SideAeroFactor = 50f;
      ComponentLevelStaticData.DroneSound = "ship_hum_k";

      ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(126, 128);
      // The offset is measured from the centre of mass: (122, 124) − (126, 128) = (−4, −4).
      ComponentLevelStaticData.CameraFocalOffset = new Vector2(122, 124) - ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass;
      
      LoadBaseTexture("louse");

      // Base loading runs after the texture and fields are set.
      base.LoadStaticData();
    }

  }

}

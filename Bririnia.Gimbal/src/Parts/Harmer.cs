/*
 * Defines a hidden software part that steadily damages the part it is attached to. Each Update
 * deals damage in proportion to the elapsed frame time, so the loss per second stays the same at
 * any frame rate. It has no mass, moment or radar signature, and it controls no other components.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal.Parts {
  [Serializable]
  public sealed class Harmer : BaseSoftwareComponent {
    [NonSerialized]
    private float mHarmPerSecond = 1f;

    public Harmer() : base() { }

    public Harmer(float harmPerSecond) {
      mHarmPerSecond = harmPerSecond;
    }

    /// <summary>
    /// Built with the parameterless constructor, so the new instance gets the default rate of 1,
    /// not this instance's rate.
    /// </summary>
    protected override Component GetNewInstance() {
      return new Harmer();
    }

    protected override ComponentStaticData ComponentLevelStaticData {
      get {
        return Data;
      }
    }

    private static ComponentStaticData Data;

    protected override void LoadStaticData() {
      Data = new ComponentStaticData(this);

      ComponentLevelStaticData.DisplayName = "Self Harmer 300";
      ComponentLevelStaticData.Description = "";
      ComponentLevelStaticData.UnitPrice = 1;

      ComponentLevelStaticData.OriginalPhysics = new Physics();
      ComponentLevelStaticData.MaxHitPoints = 10f;
      ComponentLevelStaticData.OriginalPhysics.Mass = 0f;
      ComponentLevelStaticData.OriginalPhysics.Moment = 0f;
      ComponentLevelStaticData.RadarCrossSection = 0f;
      ComponentLevelStaticData.ForwardAeroFactor = 1;
      ComponentLevelStaticData.SideAeroFactor = 1;

      base.LoadStaticData();

    }

    public override void Update(GameTime gameTime) {
      // Damage is applied before the base update. Example: at 1 harm per second and 60 frames per
      // second, each frame deals about 0.0167.
      mParentAttachment.TryDoDamage(mHarmPerSecond * (float)gameTime.ElapsedGameTime.TotalSeconds, OwnerPlayer, AbsolutePosition, this, false);
      base.Update(gameTime);
    }

    public override List<Component> GetControlledComponents() {
      // Always returns a new, empty list.
      List<Component> result = new List<Component>();

      return result;

    }
  }

}

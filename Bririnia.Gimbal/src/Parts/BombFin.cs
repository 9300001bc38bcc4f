/*
 * A light fin component. Its shared description is built once by LoadStaticData into a static
 * field read by every BombFin. Damage destroys the fin when it is its own core component;
 * otherwise the same damage is passed to the part it is attached to.
 */
using System;
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal.Parts
{
  [Serializable]
  public sealed class BombFin : Component
  {
    #region Static Data Members
    /// <summary>
    /// This field is shared by all instances, is returned by ComponentLevelStaticData and stays
    /// null until LoadStaticData runs.
    /// </summary>
    private static ComponentStaticData Data;
    #endregion

    public BombFin() : base() { }
    public BombFin(Vector2 inPos) : base(inPos) { }
    public BombFin(Vector2 inPos, float inAng) : base(inPos, inAng) { }

    protected override Component GetNewInstance()
    {
      return new BombFin();
    }

    #region Static Data Accesors
    protected override ComponentStaticData ComponentLevelStaticData { get { return Data; } }
    protected override void LoadStaticData()
    {
      // Data must be assigned first, because the following lines write through
      // ComponentLevelStaticData, which reads it.
      Data = new ComponentStaticData(this);
      ComponentLevelStaticData.DisplayName = "Bomb Fin";
      ComponentLevelStaticData.OriginalPhysics = new Physics();
      ComponentLevelStaticData.VirtualBuildOnly = true;
      ComponentLevelStaticData.MaxHitPoints = 5;

      ComponentLevelStaticData.OriginalPhysics.Mass = .0001f;
      ComponentLevelStaticData.OriginalPhysics.Moment = .4f;
      ComponentLevelStaticData.RadarCrossSection = 0;

      ComponentLevelStaticData.ForwardAeroFactor = 0;
      ComponentLevelStaticData.SideAeroFactor = 4;

      // The centre of mass sits at texture pixel (16, 16).
      ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(16, 16);

      LoadBaseTexture("bomb_fin");

      base.LoadStaticData();
    }
    #endregion

    public override void DoDamage(float dmg, Player killer, Vector2 worldPosition, Component murderWeapon, bool isCollision)
    {
      if (IsCoreComponent)
      {
        // A fin that is its own core is destroyed outright, whatever the damage amount.
        Destroy();
        return;
      }

      // Otherwise the full damage goes to the parent attachment, with this fin as the weapon and
      // the collision flag forced to false.
      mParentAttachment.TryDoDamage(dmg, killer, worldPosition, this, false);
    }
  }
}

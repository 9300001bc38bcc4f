/*
 * A fin component with no image and no clipping. Its shared static data gives it mass 1, moment
 * 4000 and side aero factor 500. Damage only matters when the fin is its own core component, which
 * destroys it.
 */
using System;
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal.Parts
{
  [Serializable]
  public sealed class MissileFin : Component
  {
    #region Static Data Members
    private static ComponentStaticData Data;
    #endregion

    public MissileFin() : base() { }
    public MissileFin(Vector2 inPos) : base(inPos) { }
    public MissileFin(Vector2 inPos, float inAng) : base(inPos, inAng) { }

    protected override Component GetNewInstance()
    {
      return new MissileFin();
    }

    #region Static Data Accesors
    protected override ComponentStaticData ComponentLevelStaticData { get { return Data; } }
    protected override void LoadStaticData()
    {
      // Data must be set before the writes below, which go through ComponentLevelStaticData.
      Data = new ComponentStaticData(this);
      ComponentLevelStaticData.DisplayName = "Missile Fin";
      ComponentLevelStaticData.OriginalPhysics = new Physics();
      ComponentLevelStaticData.VirtualBuildOnly = true;
      ComponentLevelStaticData.MaxHitPoints = 5;

      ComponentLevelStaticData.OriginalPhysics.Mass = 1f;
      ComponentLevelStaticData.OriginalPhysics.Moment = 4000f;
      ComponentLevelStaticData.RadarCrossSection = 0;

      ComponentLevelStaticData.ForwardAeroFactor = 0;
      ComponentLevelStaticData.SideAeroFactor = 500;

      // Because the fin has no image, no base texture is loaded here, unlike BombFin.
      ComponentLevelStaticData.NoClip = true;
      ComponentLevelStaticData.NoImage = true;

      base.LoadStaticData();
    }
    #endregion

    public override void DoDamage(float dmg, Player killer, Vector2 worldPosition, Component murderWeapon, bool isCollision)
    {
      // Damage to a fin that is not the core is neither applied nor passed on to its parent.
      if (IsCoreComponent)
        Destroy();
    }
  }
}

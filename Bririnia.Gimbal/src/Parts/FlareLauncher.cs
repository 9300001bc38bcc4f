/*
 * Defines a countermeasure launcher part with two fire functions. FireA drops a pair of flares
 * sideways. FireB shoots a single fast flare forward. Both aim from the part's absolute angle plus
 * a small network-synced jitter, spawn each flare as its own vehicle at the muzzle, and give it
 * the launcher's velocity plus a random kick. The muzzle flashes built in VirtualBuildDecals match
 * those launch directions. Editor mounting allows at most four launchers per vehicle.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal.Parts {
  [Serializable]
  public sealed class FlareLauncher : BaseGun, System.Runtime.Serialization.IDeserializationCallback {
    /// <summary>
    /// Guards the flare-creation blocks in FireA and FireB, so one call's vehicles are built and
    /// introduced together.
    /// </summary>
    [NonSerialized]
    private object mObjectCreationLock = new object();

    public FlareLauncher() : base() { }

    public FlareLauncher(Vector2 inPos) : base(inPos) { }

    public FlareLauncher(Vector2 inPos, float inAng) : base(inPos, inAng) { }

    protected override Component GetNewInstance() {
      return new FlareLauncher();
    }

    public override bool EditorOkayToMount(Component proposedParent, out string msg) {
      // Counts launchers on the whole vehicle tree, not only the proposed parent. With three
      // already mounted the fourth is allowed; with four, a fifth is refused.
      if (proposedParent.RootParentAttachment.CountFlareLaunchers() < 4) {
        msg = "";
        return true;
      } else {
        msg = "Limit 4 Flare Launcers";
        return false;
      }
    }

    protected override void InstantiateMembers() {
      base.InstantiateMembers();
      // Fire control is built per instance from the ROF constant.
      mFireControl = new BurstFireControl(ROF, 1.2f, 4, ROF, false);
      mMuzzlePoint = new Vector2(1, 0f);
    }

    // Constants
    private const float ROF = 3.0f;

    public override void VirtualBuildDecals() {
      base.VirtualBuildDecals();

      // The forward flash is used by FireB. The two flashes turned ±2.2 rad are used by FireA,
      // matching the angles its two flares are launched at.
      mMuzzleFlash = new MuzzleFlash(1f, -9.0f, .15f, .7f);
      this.AddGlowyDecalToThis(mMuzzleFlash);
      
      mMuzzleFlashLR = new MuzzleFlash(1f, 3.0f, .15f, .7f);
      mMuzzleFlashLR.Physics.Angle = 2.2f;
      this.AddGlowyDecalToThis(mMuzzleFlashLR);

      mMuzzleFlashRR = new MuzzleFlash(1f, 3.0f, .15f, .7f);
      mMuzzleFlashRR.Physics.Angle = -2.2f;
      this.AddGlowyDecalToThis(mMuzzleFlashRR);
    }

    [NonSerialized]
    private MuzzleFlash mMuzzleFlash;
    [NonSerialized]
    private MuzzleFlash mMuzzleFlashLR;
    [NonSerialized]
    private MuzzleFlash mMuzzleFlashRR;

    protected override ComponentStaticData ComponentLevelStaticData {
      get {
        return Data;
      }
    }

    private static ComponentStaticData Data;

    internal override void AssignDefaultControls() {
      // Binds function A to the first binding of the designer's default flare input. This happens
      // only if the static data names that function, which LoadStaticData does ("Drop").
      if (!string.IsNullOrEmpty(StaticData.DescFunctionA)) {
        InputMappingA.Bind(GimbalGameManager.ClientOptions.InputMappings.DesignerDefaultFlare.Bindings[0], true);
      }
    }

    protected override void LoadStaticData() {
      // Data is assigned before the writes below, since ComponentLevelStaticData reads it. The
      // base loader runs last.
      Data = new ComponentStaticData(this);

      ComponentLevelStaticData.DisplayName = "Flare Launcher";
      ComponentLevelStaticData.ShortDisplayName = "Flare";
      ComponentLevelStaticData.Description = "Flares are effective countermeasures against guided missiles. Flares may also be used to designate targets for long range attacks.";
      ComponentLevelStaticData.DescFunctionA = "Drop";
      ComponentLevelStaticData.DescFunctionB = "Shoot";
      ComponentLevelStaticData.UnitPrice = 45;
      ComponentLevelStaticData.EditorROF = ROF;
      ComponentLevelStaticData.EditorDamage = 3;

      ComponentLevelStaticData.OriginalPhysics = new Physics();
      ComponentLevelStaticData.AmmoType = AmmoType.Flare;
      // Each launcher holds 16 flares of the Flare ammo type.
      ComponentLevelStaticData.MaxAmmo = 16;

      ComponentLevelStaticData.MaxHitPoints = 8f;
      ComponentLevelStaticData.OriginalPhysics.Mass = 3f;
      ComponentLevelStaticData.OriginalPhysics.Moment = 12000f;
      ComponentLevelStaticData.RadarCrossSection = .1f;
      ComponentLevelStaticData.RCSBoostOnUsage = .5f;
      ComponentLevelStaticData.ForwardAeroFactor = 1;
      ComponentLevelStaticData.SideAeroFactor = 2;

      ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(32f, 29f);

      LoadBaseTexture("flaregun");

      base.LoadStaticData();
    }

    /// <summary>
    /// Runs the base firing logic first, then plays the sound, flashes the two side flashes, and
    /// spawns two flares.
    /// </summary>
    public override void FireA(GameTime gameTime) {
      base.FireA(gameTime);

      GimbalGameManager.SoundManager.Play3D("flarelauncher", this.World.Camera.Sound3DListener, this.SoundEmitter);

      mMuzzleFlashLR.Flash(gameTime);
      mMuzzleFlashRR.Flash(gameTime);

      // The jitter comes from a network-synced random source, so each side computes the same
      // angle.
      float realAngle = AbsoluteAngle;
      realAngle += GetNetSyncedRandomishFloat() * .01f;
      Vector2 realDirection = Vector2.Transform(Physics.Forward, Matrix.CreateRotationZ(realAngle));
      // The muzzle point (1, 0) is rotated by the aim angle. At angle 0 the flare starts one unit
      // along +X from the launcher.
      Vector2 launchPosition = AbsolutePosition + Vector2.Transform(mMuzzlePoint, Matrix.CreateRotationZ(realAngle));

      lock (mObjectCreationLock) {
        Vehicle flaire = new Vehicle("flaire", OwnerPlayer, ClippingType.ActiveVehicle);

        // start left
        flaire.AssignCoreComponent(new Flare(this.OwnerPlayer));
        flaire.CoreComponent.Physics.Position = launchPosition;
        // Rotating the aim direction by 2.2 rad (about 126°) sends this flare sideways and
        // backward at speed 500 relative to the launcher.
        flaire.CoreComponent.Physics.Velocity = Vector2.Transform(realDirection, Matrix.CreateRotationZ(2.2f)) * 500 + AbsoluteVelocity;

        // compensate for lack of network sync
        flaire.CoreComponent.Physics.Position += AbsolutePosition - LastAbsolutePosition;

        // A random extra velocity between 0 and 100, pointing in a random direction, so flares
        // from the same shot drift apart.
        Vector2 additionalVelocity = Vector2.Transform(new Vector2(GetNetSyncedRandomishFloat(0f, 100f), 0), Matrix.CreateRotationZ(GetNetSyncedRandomishAngle()));
        flaire.CoreComponent.Physics.Velocity += additionalVelocity;
        flaire.CoreComponent.Physics.Angle = AbsoluteAngle;
        flaire.CoreComponent.Physics.AngularVelocity = AbsoluteAngularVelocity;
        World.IntroduceNewVehicle(flaire, true);
        flaire.DeSynchFromNetwork();

        // The second flare mirrors the first at -2.2 rad. Unlike the first, it is created with the
        // Missile clipping type.
        Vehicle flaire2 = new Vehicle("flaire", OwnerPlayer, ClippingType.Missile);

        flaire2.AssignCoreComponent(new Flare(this.OwnerPlayer));
        flaire2.CoreComponent.Physics.Position = launchPosition;
        flaire2.CoreComponent.Physics.Velocity = Vector2.Transform(realDirection, Matrix.CreateRotationZ(-2.2f)) * 500 + AbsoluteVelocity;

        // compensate for lack of network sync
        flaire2.CoreComponent.Physics.Position += AbsolutePosition - LastAbsolutePosition;

        Vector2 additionalVelocity2 = Vector2.Transform(new Vector2(GetNetSyncedRandomishFloat(0f, 100f), 0), Matrix.CreateRotationZ(GetNetSyncedRandomishAngle()));
        flaire2.CoreComponent.Physics.Velocity += additionalVelocity2;
        flaire2.CoreComponent.Physics.Angle = AbsoluteAngle;
        flaire2.CoreComponent.Physics.AngularVelocity = AbsoluteAngularVelocity;
        World.IntroduceNewVehicle(flaire2, true);
        flaire2.DeSynchFromNetwork();
      }
    }
    
    /// <summary>
    /// Shoots one flare straight along the jittered aim at speed 1700 plus the launcher's velocity,
    /// with the same muzzle placement, sync compensation and random kick as FireA.
    /// </summary>
    public override void FireB(GameTime gameTime)
    {
      base.FireB(gameTime);

      GimbalGameManager.SoundManager.Play3D("flarelauncher", this.World.Camera.Sound3DListener, this.SoundEmitter);

      // Only this flash is checked for null before use.
      if (mMuzzleFlash != null) {
          mMuzzleFlash.Flash(gameTime);
      }

      float realAngle = AbsoluteAngle;
        realAngle += GetNetSyncedRandomishFloat() * .01f;
        Vector2 realDirection = Vector2.Transform(Physics.Forward, Matrix.CreateRotationZ(realAngle));
        Vector2 launchPosition = AbsolutePosition + Vector2.Transform(mMuzzlePoint, Matrix.CreateRotationZ(realAngle));

        lock (mObjectCreationLock)
        {
          Vehicle flaire = new Vehicle("flaire", OwnerPlayer, ClippingType.Missile);

          flaire.AssignCoreComponent(new Flare(this.OwnerPlayer));
          flaire.CoreComponent.Physics.Position = launchPosition;
          flaire.CoreComponent.Physics.Velocity = realDirection * 1700 + AbsoluteVelocity;

          // compensate for lack of network sync
          flaire.CoreComponent.Physics.Position += AbsolutePosition - LastAbsolutePosition;

          Vector2 additionalVelocity = Vector2.Transform(new Vector2(GetNetSyncedRandomishFloat(0f, 100f), 0), Matrix.CreateRotationZ(GetNetSyncedRandomishAngle()));
          flaire.CoreComponent.Physics.Velocity += additionalVelocity;
          flaire.CoreComponent.Physics.Angle = AbsoluteAngle;
          flaire.CoreComponent.Physics.AngularVelocity = AbsoluteAngularVelocity;
          World.IntroduceNewVehicle(flaire, true);
          flaire.DeSynchFromNetwork();
        }
    }

  }
}

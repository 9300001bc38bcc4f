using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Bririnia.Gimbal.Parts;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// Abstract base for weapon components. Update turns the A/B function flags into fire commands
    /// on a FireControl, spends ammo from the owner vehicle, calls the overridable FireA/FireB and
    /// opens a short RCS boost window after each shot. Subclasses use FireBullet to launch
    /// projectiles and the net-synced randomish methods to draw values from a shared table. DrawHUD
    /// projects the barrel direction to the screen and draws the chosen sight along it.
    /// </summary>
    [Serializable]
    public abstract class BaseGun : Component
    {
        /// <summary>
        /// Shared by every gun; each instance reads it through its own cursor, so two instances
        /// whose cursors hold the same index get the same sequence of values.
        /// </summary>
        [NonSerialized]
        public static float[] RandomishFloats = new float[] {
            0.8581028f, 0.1370744f, 0.8497694f, 0.0613825f, 0.6729079f, 0.9311936f, 0.908601f, 0.6717513f, 0.1827491f, 0.2881844f, 0.4849236f, 0.7409145f, 0.0198868f, 0.456612f, 0.9138079f, 0.3368407f, 0.2231787f, 0.6869801f, 0.5289276f, 0.9611712f, 0.8817914f, 0.1928809f, 0.3298217f, 0.8447719f, 0.4222206f, 0.4625989f, 0.9628815f, 0.8873452f, 0.3112989f, 0.5341136f, 0.3896593f, 0.440155f, 0.7079424f, 0.08746734f, 0.2279277f, 0.9558941f, 0.988283f, 0.1276483f, 0.4294885f, 0.248451f, 0.8912836f, 0.3158977f, 0.2584841f, 0.7225793f, 0.2821351f, 0.6259419f, 0.7354993f, 0.8679896f, 0.5476108f, 0.5108346f, 0.3072394f, 0.7357168f, 0.7527205f, 0.6732203f, 0.03680968f, 0.6652219f, 0.8072527f, 0.004997436f, 0.6391619f, 0.2103091f, 0.9683121f, 0.0212558f, 0.3604523f, 0.6486354f, 0.898525f, 0.04476853f, 0.03297219f, 0.9324195f, 0.2286842f, 0.9579138f, 0.3485578f, 0.09553033f, 0.2574916f, 0.2804767f, 0.06988758f, 0.5658936f, 0.9343967f, 0.6072424f, 0.5626369f, 0.7962788f, 0.7270996f, 0.09489195f, 0.3397343f, 0.8004644f, 0.2268743f, 0.6539426f, 0.6874346f, 0.03472205f, 0.05065766f, 0.5627058f, 0.1486414f, 0.9832855f, 0.4884864f, 0.2191794f, 0.2801389f, 0.8700278f, 0.9554454f, 0.6098487f, 0.8240543f, 0.2373666f, 0.5929697f, 0.8030798f, 0.6393054f, 0.5896971f, 0.1622768f, 0.2117091f, 0.4782251f, 0.4722438f, 0.6033327f, 0.4709161f, 0.7308252f, 0.2000103f, 0.4423606f, 0.8428831f, 0.4832095f, 0.8734201f, 0.6815215f, 0.559988f, 0.4217611f, 0.2445824f, 0.357334f, 0.9982501f, 0.8817618f, 0.6659784f, 0.8092723f, 0.3652723f, 0.6070439f, 0.03831227f, 0.0003377157f, 0.1998598f, 0.6104482f, 0.3245481f, 0.7831881f, 0.3252703f, 0.2033091f, 0.9240198f, 0.4555866f, 0.7500373f, 0.6381876f, 0.01516524f, 0.1757175f, 0.2151907f, 0.4313893f, 0.5797416f, 0.8318806f, 0.9486311f, 0.5409249f, 0.6456033f, 0.7359699f, 0.4067188f, 0.1885063f, 0.3954574f, 0.1880876f, 0.5794718f, 0.8800326f, 0.5947195f, 0.921318f, 0.9733269f, 0.7804248f, 0.7970045f, 0.6046652f, 0.4399129f, 0.4719061f, 0.4034729f, 0.8604679f, 0.4062771f, 0.4168222f, 0.1170904f, 0.6395741f, 0.5591897f, 0.4178335f, 0.9314842f, 0.9218004f, 0.4065959f, 0.06886496f, 0.1421433f, 0.5668608f, 0.3020202f, 0.8340979f, 0.8606412f, 0.8243474f, 0.9614406f, 0.3023424f, 0.5936189f, 0.01135346f, 0.2149908f, 0.1364605f, 0.2037162f, 0.4452377f, 0.6085895f, 0.002701739f, 0.4822597f, 0.9696125f, 0.8411831f, 0.4105001f, 0.7358046f, 0.7432846f, 0.02791639f, 0.7192737f, 0.4256035f, 0.5318089f, 0.4238346f, 0.006029239f, 0.1767801f, 0.9888853f, 0.2570221f, 0.4736571f, 0.7814918f, 0.5106069f, 0.7378893f, 0.02785872f, 0.6192978f, 0.1392291f, 0.9197835f, 0.9726571f, 0.6432245f, 0.1375705f, 0.8782872f, 0.3921195f, 0.6454771f, 0.2698167f, 0.213106f, 0.6718527f, 0.03098449f, 0.556488f, 0.9355738f, 0.9618717f, 0.08061726f, 0.9960958f, 0.3330603f, 0.3988587f, 0.5389444f, 0.5827464f, 0.4084944f, 0.3288324f, 0.4005128f, 0.9554114f, 0.1255623f, 0.6047336f, 0.7543314f, 0.7413337f, 0.3549687f, 0.6931094f, 0.7073483f, 0.5807309f, 0.3834039f, 0.3430307f, 0.04982899f, 0.868526f, 0.7672756f, 0.5982342f, 0.8649974f, 0.6357969f, 0.07379671f, 0.1557868f
        };

        /// <summary>
        /// Created in InstantiateMembers with (1f, 1f); Update commands it from the function flags,
        /// asks it whether a shot is due, then updates it.
        /// </summary>
        [NonSerialized]
        protected FireControl mFireControl;
        [NonSerialized]
        protected Vector2 mMuzzlePoint;
        /// <summary>
        /// FireA and FireB skip the smoke effect while this is null.
        /// </summary>
        [NonSerialized]
        protected VaporEmitter mSmoke;

        [NonSerialized]
        protected Microsoft.Xna.Framework.Audio.Cue mCueFireA, mCueFireB;

        [NonSerialized]
        protected Texture2D mBarrelSightTextureDot, mBarrelSightTextureGnat, mBarrelSightTextureDiamond, mBarrelSightTextureCircle;

        /// <summary>
        /// Unlike the fields around it, this one is not marked NonSerialized, and
        /// DuplicateSpecialCharacteristics copies it, so the chosen sight carries over to
        /// serialized and duplicated guns.
        /// </summary>
        private GunSightType mSightType = GunSightType.Dots;
        /// <summary>
        /// Amount passed to GetAndUseAmmo for each shot.
        /// </summary>
        [NonSerialized]
        protected int mAmmoUsedPerShot = 1;
        /// <summary>
        /// Base RCS boost window in game time; Update divides it by Camera.TimeMultiplier before
        /// comparing.
        /// </summary>
        [NonSerialized]
        protected TimeSpan mRCSBoostDuration = Utility.GetTimeSpanInSeconds(2.0f);

        /// <summary>
        /// Game time of the most recent shot; the boost ends once the scaled duration has passed
        /// after it.
        /// </summary>
        [NonSerialized]
        protected TimeSpan mLastRCSBoostTime;
        /// <summary>
        /// Read by ComputeRCS; set on each shot, cleared in Update when the window expires.
        /// </summary>
        [NonSerialized]
        protected bool mIsRCSBoosting;

        public BaseGun()
            : base()
        {
            // Each instance starts reading the shared table at a random index from Utility.Random.
            mNetSyncedRandomishCursor = Utility.Random.Next_i(0, RandomishFloats.Length - 1);
        }

        public BaseGun(Vector2 inPos)
            : base(inPos)
        {
            mNetSyncedRandomishCursor = Utility.Random.Next_i(0, RandomishFloats.Length - 1);
        }

        public BaseGun(Vector2 inPos, float inAng)
            : base(inPos, inAng)
        {
            mNetSyncedRandomishCursor = Utility.Random.Next_i(0, RandomishFloats.Length - 1);
        }

        /// <summary>
        /// Copies the sight type only when the new component is also a BaseGun; the base copy runs
        /// in every case.
        /// </summary>
        public override void DuplicateSpecialCharacteristics(Component newComponent)
        {
            BaseGun newGun = newComponent as BaseGun;
            if (newGun != null)
            {
                newGun.mSightType = mSightType;
            }

            base.DuplicateSpecialCharacteristics(newComponent);
        }

        /// <summary>
        /// Loads one texture per sight type; DrawHUD picks among them by mSightType.
        /// </summary>
        protected override void InstantiateMembers()
        {
            base.InstantiateMembers();
            mFireControl = new FireControl(1f, 1f);
            mBarrelSightTextureDot = Utility.LoadTexture("crosshair_dot");
            mBarrelSightTextureGnat = Utility.LoadTexture("crosshair_gnat");
            mBarrelSightTextureDiamond = Utility.LoadTexture("crosshair_diamond");
            mBarrelSightTextureCircle = Utility.LoadTexture("crosshair_circle");

            mSpreadLine = new LINE("connector_line", false);
            mSpreadLine.LoadContent();

            mTestLine = new LINE("connector_line", false);
            mTestLine.LoadContent();
        }

        /// <summary>
        /// Makes reading an entry and advancing the cursor one step for all callers that lock it,
        /// so two concurrent draws cannot read the same entry.
        /// </summary>
        [NonSerialized] private object mNetSyncedRandomishInstanceLock = new object();

        protected float GetNetSyncedRandomishFloat()
        {
            // Centred on zero: the table entry is mapped to the range -0.5 to 0.5.
            return this.GetNetSyncedRandomishFloat(-0.5f, 0.5f);
        }

        protected float GetNetSyncedRandomishAngle()
        {
            return this.GetNetSyncedRandomishFloat(0f, MathHelper.TwoPi);
        }

        /// <summary>
        /// Scales the entry at the cursor linearly, then advances the cursor. For example, an entry
        /// of 0.25 with min -0.5 and max 0.5 gives 0.25 * 1.0 - 0.5 = -0.25. Utility.Wrap keeps the
        /// next index within the table's bounds.
        /// </summary>
        protected float GetNetSyncedRandomishFloat(float min, float max)
        {
            float val;
            lock (mNetSyncedRandomishInstanceLock)
            {
                val = BaseGun.RandomishFloats[mNetSyncedRandomishCursor] * (max - min) + min;
                mNetSyncedRandomishCursor++;
                mNetSyncedRandomishCursor = Utility.Wrap(mNetSyncedRandomishCursor, 0, BaseGun.RandomishFloats.Length - 1);
            }
            return val;
        }

        public GunSightType SightType
        {
            get { return this.mSightType; }
            set { this.mSightType = value; }
        }


        /// <summary>
        /// Not serialized; set randomly by the constructors, advanced on every draw, and open to
        /// outside code through the property.
        /// </summary>
        [NonSerialized]
        private int mNetSyncedRandomishCursor;
        public int NetSyncedRandomishCursor
        {
            get { return this.mNetSyncedRandomishCursor; }
            set { this.mNetSyncedRandomishCursor = value; }
        }

        /// <summary>
        /// On the game host, Update copies the live cursor here each frame; nothing in this class
        /// reads it back.
        /// </summary>
        [NonSerialized]
        private int mNetSyncedRandomishCursorNetworkedValue;
        public int NetSyncedRandomishCursorNetworkedValue
        {
            get { return this.mNetSyncedRandomishCursorNetworkedValue; }
            set { this.mNetSyncedRandomishCursorNetworkedValue = value; }
        }

        /// <summary>
        /// While a shot's boost window is open, RCS is raised by the component level's
        /// RCSBoostOnUsage; otherwise it stays at the base value.
        /// </summary>
        protected override float ComputeRCS()
        {
            if (mIsRCSBoosting)
            {
                return base.ComputeRCS() + ComponentLevelStaticData.RCSBoostOnUsage;
            }
            else
            {
                return base.ComputeRCS();
            }
        }

        internal override void VirtualAudit()
        {
            // Warns only when all of these hold: the part is not virtual-build-only, neither input
            // mapping is bound, at least one function has a description, and no controller in the
            // vehicle's tree lists this gun.
            if (!this.StaticData.VirtualBuildOnly &&
                !this.InputMappingA.IsBound && !this.InputMappingB.IsBound &&
                (
                !string.IsNullOrEmpty(this.StaticData.DescFunctionA) ||
                !string.IsNullOrEmpty(this.StaticData.DescFunctionB)
                ))
            {
                if (!RecursiveControllerIsBoundToThis(this.RootParentAttachment))
                {
                    GimbalGameManager.ScreenManager.PushNotification(new Notification("Warning: " + this.StaticData.DisplayName + " has no controls bound."));
                }
            }
        }

        /// <summary>
        /// Binds each described function to the first binding of the matching designer-default
        /// weapon mapping; a function with no description stays unbound.
        /// </summary>
        internal override void AssignDefaultControls()
        {
            if (!string.IsNullOrEmpty(this.StaticData.DescFunctionA))
            {
                this.InputMappingA.Bind(GimbalGameManager.ClientOptions.InputMappings.DesignerDefaultWeaponA.Bindings[0], true);
            }
            if (!string.IsNullOrEmpty(this.StaticData.DescFunctionB))
            {
                this.InputMappingB.Bind(GimbalGameManager.ClientOptions.InputMappings.DesignerDefaultWeaponB.Bindings[0], true);
            }
        }

        /// <summary>
        /// Depth-first search from subject through ChildAttachments. It returns true at the first
        /// SequentialFire or PointDefenseController whose Guns list contains this gun by ==, and
        /// false once the whole subtree has been searched.
        /// </summary>
        private bool RecursiveControllerIsBoundToThis(Component subject)
        {
            SequentialFire sf = subject as SequentialFire;
            if (sf != null)
            {
                foreach (Component c in sf.Guns)
                {
                    if (c == this)
                    {
                        return true;
                    }
                }
            }
            PointDefenseController pdc = subject as PointDefenseController;
            if (pdc != null)
            {
                foreach (Component c in pdc.Guns)
                {
                    if (c == this)
                    {
                        return true;
                    }
                }
            }
            foreach (Component child in subject.ChildAttachments)
            {
                if (RecursiveControllerIsBoundToThis(child))
                {
                    return true;
                }
            }
            return false;
        }

        [NonSerialized]
        private bool mLastFunctionA, mLastFunctionB;

        public override void Update(GameTime gameTime)
        {
            // Pressing both functions at once cancels both, like an inactive gun or a vehicle that
            // is not Active. Firing is skipped but base.Update still runs.
            if (!this.Active || (FunctionA && FunctionB) || OwnerVehicle.BehaviorState != VehicleBehaviorState.Active)
            {
                FunctionA = false;
                FunctionB = false;
                base.Update(gameTime);
                return;
            }

            // Only the host publishes its cursor, so there is a single source value for the
            // networked copy.
            if (this.World.IsGameHost)
            {
                mNetSyncedRandomishCursorNetworkedValue = mNetSyncedRandomishCursor;
            }

            TimeSpan timeNow = gameTime.TotalGameTime;

            // The boost window shrinks as the time multiplier grows. For example, with the 2 s
            // default and a multiplier of 2, the boost ends 1 s after the last shot.
            TimeSpan _BoostTime = TimeSpan.FromTicks((long)((int)(mRCSBoostDuration.Ticks / Camera.TimeMultiplier)));
            if (timeNow > mLastRCSBoostTime + _BoostTime)
            {
                mIsRCSBoosting = false;
            }

            // A takes priority; B is commanded only when A is not held.
            if (FunctionA)
            {
                mFireControl.CommandFireA();
            }
            else if (FunctionB)
            {
                mFireControl.CommandFireB();
            }

            // Short-circuit order matters: ammo is taken only after the function has a description
            // and FireControl reports a shot is due. MaxAmmo of 0 fires without touching the ammo
            // manager. If this branch fails, including for lack of ammo, the B branch is still
            // tried.
            if (!string.IsNullOrEmpty(StaticData.DescFunctionA) && mFireControl.GetFireA(gameTime) &&
                (ComponentLevelStaticData.MaxAmmo == 0 || OwnerVehicle.AmmoManager.GetAndUseAmmo(ComponentLevelStaticData.AmmoType, mAmmoUsedPerShot)))
            {
                FireA(gameTime);

                // Every successful shot, A or B, restarts the RCS boost window from now.
                mLastRCSBoostTime = timeNow;
                mIsRCSBoosting = true;
            }
            else if (!string.IsNullOrEmpty(StaticData.DescFunctionB) && mFireControl.GetFireB(gameTime) &&
                (ComponentLevelStaticData.MaxAmmo == 0 || OwnerVehicle.AmmoManager.GetAndUseAmmo(ComponentLevelStaticData.AmmoType, mAmmoUsedPerShot)))
            {
                FireB(gameTime);

                mLastRCSBoostTime = timeNow;
                mIsRCSBoosting = true;
            }

            // Updated after this frame's fire queries, so a shot granted above is decided on the
            // state from before this update.
            mFireControl.Update(gameTime);

            mLastFunctionA = FunctionA;
            mLastFunctionB = FunctionB;

            base.Update(gameTime);
        }

        /// <summary>
        /// The base behaviour only emits two seconds of smoke, and only when mSmoke exists and the
        /// camera ScaleAdjustment is above 1; subclasses override it to do the firing.
        /// </summary>
        public virtual void FireA(GameTime gameTime)
        {
            if (mSmoke != null && this.World.Camera.ScaleAdjustment > 1f)
            {
                mSmoke.Vapate(new TimeSpan(0, 0, 2));
            }
        }

        public virtual void FireB(GameTime gameTime)
        {
            if (mSmoke != null && this.World.Camera.ScaleAdjustment > 1f)
            {
                mSmoke.Vapate(new TimeSpan(0, 0, 2));
            }
        }

        /// <summary>
        /// Stepping the projectile's physics once before adding it moves it ahead of the muzzle, so
        /// a moving gun does not overtake its own shot.
        /// </summary>
        protected void FireBullet(BaseProjectile bullet, GameTime gameTime)
        {
            bullet.Physics.Step(gameTime);  //get the bullet in front of the gun to compensate for the gun's velocity
            this.World.Bullets.SafeAdd(bullet);
        }

        /// <summary>
        /// For guns with an ammo type, adds one weapon and MaxAmmo capacity for that type and fills
        /// that much ammo. It does nothing without a vehicle or ammo manager.
        /// </summary>
        public override void ContributeAmmo()
        {
            if (ComponentLevelStaticData.AmmoType != AmmoType.None)
            {
                if (OwnerVehicle != null && OwnerVehicle.AmmoManager != null)
                {
                    this.OwnerVehicle.AmmoManager.RegisterWeaponChange(ComponentLevelStaticData.AmmoType, 1);
                    this.OwnerVehicle.AmmoManager.RegisterCapacityChange(ComponentLevelStaticData.AmmoType, ComponentLevelStaticData.MaxAmmo);
                    this.OwnerVehicle.AmmoManager.AddOrRemoveAmmoCount(ComponentLevelStaticData.AmmoType, ComponentLevelStaticData.MaxAmmo);
                }
            }
        }

        /// <summary>
        /// Reverses the weapon count and capacity registered by ContributeAmmo for the same ammo
        /// type.
        /// </summary>
        public override void UnContributeAmmo()
        {
            if (ComponentLevelStaticData.AmmoType != AmmoType.None)
            {
                if (OwnerVehicle != null && OwnerVehicle.AmmoManager != null)
                {
                    this.OwnerVehicle.AmmoManager.RegisterWeaponChange(ComponentLevelStaticData.AmmoType, -1);
                    this.OwnerVehicle.AmmoManager.RegisterCapacityChange(ComponentLevelStaticData.AmmoType, -ComponentLevelStaticData.MaxAmmo);
                }
            }
        }

        /// <summary>
        /// Fire period for function A, converted to seconds.
        /// </summary>
        public float PeriodA
        {
            get { return (float)mFireControl.PeriodA.TotalSeconds; }
        }

        public float PeriodB
        {
            get { return (float)mFireControl.PeriodB.TotalSeconds; }
        }

        public bool OverrideSight { get; set; }
        public Vector2 OverrideSightWorldPos { get; set; }

        [NonSerialized]
        private LINE mTestLine;
        [NonSerialized]
        private Vector2 mLastCrossHairPos;
        [NonSerialized]
        private LINE mSpreadLine;
        /// <summary>
        /// Projects the gun to screen space and picks where the sight sits along the barrel line.
        /// By default it sits at a fixed fraction of the screen; when scoped or turret-mounted it
        /// sits at the mouse distance. When mounted, it also sits where the line from last frame's
        /// sight to the mouse crosses the barrel, never closer than 40 px.
        /// </summary>
        public override void DrawHUD(SpriteBatch spriteBatch, Camera camera, Vector2 mouse)
        {
            BaseTurretMount mount = this.ParentAttachment as BaseTurretMount;

            Vector2 screenPos = Vector2.Transform(this.AbsolutePosition, camera.GetCameraTransform(0f));
            float thisInCameraAngle = this.AbsoluteAngle - camera.Physics.Angle;

            if (this is FinBombLauncher) // because of the fin logic, the aim point needs to be adjusted to make it visually appear straightish
            {
                // Adds a 140-unit push along the gun's facing to the root's velocity and uses the
                // direction of that sum as the drawn aim angle.
                Vector2 _FinPushForwardForce = Utility.Rotate(new Vector2(0, -1 * 140), this.AbsoluteAngle);
                float _Rotated2 = Utility.TrimAngle(Utility.GetAngle(this.RootParentAttachment.Physics.Velocity + _FinPushForwardForce) - this.World.Camera.Physics.Angle);
                thisInCameraAngle = _Rotated2;
            }
            else if (this is MineLayer) // because of the delayed launch nature of this weapon
            {
                thisInCameraAngle += (float)Math.PI;
            }

            // A 10000 px ray along the barrel, used as the barrel segment in the intersection test
            // and the angle clamp.
            Vector2 normalAim = Utility.GetRadialVector(10000f, thisInCameraAngle);

            bool mounted = false;
            bool camScoped = this.World.Camera.IsScoped;
            float deltaAngle = 0.0f;
            // Counts as mounted only when the parent is a turret mount with a mouse or target
            // controller child; if several match, the last one's DeltaAngle is used.
            if (mount != null)
            {
                foreach (Component child in mount.ChildAttachments)
                {
                    if (child is GimbalMouseController)
                    {
                        mounted = true;
                        deltaAngle = ((GimbalMouseController)child).DeltaAngle;
                    }
                    else if (child is GimbalTargetController)
                    {
                        mounted = true;
                        deltaAngle = ((GimbalTargetController)child).DeltaAngle;
                        // For a target controller, an enemy best target replaces the mouse as the
                        // point the sight tracks.
                        if (OwnerVehicle.CurrentBestTarget != null && OwnerVehicle.CurrentBestTarget.OwnerPlayer.Team != OwnerPlayer.Team)
                        {
                            mouse = GimbalGameManager.GimbalInstance.HUD.CurrentBestTargetScreenPos;
                        }
                    }
                }
            }

            // Drawn only when the game instance is the top screen and a sight is chosen.
            if (GimbalGameManager.ScreenManager.TopScreen is GimbalGameInstance && mSightType != GunSightType.None)
            {
                Color color = GimbalGameManager.ClientOptions.HUDColor;
                Texture2D tex = null;
                switch (mSightType)
                {
                    case GunSightType.Dots:
                        tex = mBarrelSightTextureDot;
                        break;
                    case GunSightType.Gnats:
                        tex = mBarrelSightTextureGnat;
                        break;
                    case GunSightType.Diamonds:
                        tex = mBarrelSightTextureDiamond;
                        break;
                    case GunSightType.Circles:
                        tex = mBarrelSightTextureCircle;
                        break;
                }

                // Example: with ScreenMin of 1000, the sight sits 1000 / 2 * 0.9 = 450 px from the
                // gun.
                float projectileDistance = Utility.ScreenMin / 2f * 0.9f;
                Vector2 offset = (screenPos + Utility.GetRadialVector(projectileDistance, thisInCameraAngle));

                if (camScoped || mounted)
                {
                    Vector2 lookingThreat = screenPos - mouse;
                    projectileDistance = lookingThreat.Length();
                    offset = screenPos + Utility.GetRadialVector(projectileDistance, thisInCameraAngle);
                }

                if (mounted)
                {
                    Vector2 lookingThreat = screenPos - mouse;
                    projectileDistance = lookingThreat.Length();
                    offset = screenPos + Utility.GetRadialVector(projectileDistance, thisInCameraAngle);

                    float absDeltaAngle = Math.Abs(deltaAngle);
                    Vector2 intersection = Vector2.Zero;
                    // Direction from the mouse back to where the sight was drawn last frame.
                    Vector2 crossLine = mLastCrossHairPos - mouse;
                    float minCrossAngle = 0.3f;
                    // Rotates the cross line so it stays at least 0.3 rad away from the barrel
                    // direction and its reverse, keeping the intersection point stable.
                    float crossAngle = Utility.FindAngleBetweenTwoVectors(-crossLine, normalAim);

                    // keep the cross line from running nearly parallel to the barrel line
                    if (crossAngle < minCrossAngle && crossAngle > 0f)
                    {
                        crossLine = Vector2.Transform(crossLine, Matrix.CreateRotationZ(crossAngle - minCrossAngle));
                    }
                    else if (crossAngle > -minCrossAngle && crossAngle < 0f)
                    {
                        crossLine = Vector2.Transform(crossLine, Matrix.CreateRotationZ(crossAngle + minCrossAngle));
                    }
                    else if (crossAngle > MathHelper.Pi - minCrossAngle)
                    {
                        crossLine = Vector2.Transform(crossLine, Matrix.CreateRotationZ(crossAngle - (MathHelper.Pi - minCrossAngle)));
                    }
                    else if (crossAngle < minCrossAngle - MathHelper.Pi)
                    {
                        crossLine = Vector2.Transform(crossLine, Matrix.CreateRotationZ(crossAngle - (minCrossAngle - MathHelper.Pi)));
                    }

                    // Intersects only when the cross line is over 3 px long and the turret is
                    // still turning by more than 0.02 rad. Both ends are extended 10000 px so the
                    // segments act as lines.
                    if (crossLine.Length() > 3f && absDeltaAngle > 0.02f)
                    {
                        crossLine = Utility.SafeNormalize(crossLine);
                        crossLine *= 10000f;
                        if (Utility.SegmentToSegmentIntersect(mLastCrossHairPos + crossLine, mLastCrossHairPos - crossLine, screenPos, screenPos + normalAim, out intersection))
                        {
                            Vector2 toIntersection = screenPos - intersection;
                            projectileDistance = toIntersection.Length();
                            // An intersection closer than 40 px is pushed out to 40 px along the
                            // barrel.
                            if (projectileDistance < 40f)
                            {
                                projectileDistance = 40f;
                                offset = screenPos + Utility.GetRadialVector(projectileDistance, thisInCameraAngle);
                            }
                            else
                            {
                                offset = intersection;
                            }
                        }
                    }

                    // Final clamp, covering the cases where no intersection was found, so the
                    // sight is never within 40 px of the gun on screen.
                    projectileDistance = (screenPos - offset).Length();
                    if (projectileDistance < 40f)
                    {
                        offset = screenPos + Utility.ForceLength(offset - screenPos, 40f);
                    }
                }

                // Kept for the next frame, where it becomes the far end of the cross line.
                mLastCrossHairPos = offset;

                // Flare launchers show a sight only when mounted.
                if (!(this is FlareLauncher) || mounted)
                {
                    // Draws 7 faint copies on each side of the sight in steps of 9% of the
                    // gun-to-sight vector. For a sight 200 px away, the copies sit 18, 36, ...,
                    // 126 px on either side.
                    for (int spaces = 7, i = 1; i <= spaces; i++) // amoebanize
                    {
                        Vector2 amoeba = ((offset - screenPos) * 0.09f) * i;
                        // While scoped, each step is capped at 120 px per copy along the same
                        // direction. For a sight 2000 px away, 0.09 * 2000 = 180 px exceeds 120,
                        // so 120 px steps are used.
                        if (camScoped)
                        {
                            // wobbyblobby
                            Vector2 wobbly = Utility.SafeNormalize(offset - screenPos) * 120f * i;
                            if (wobbly.LengthSquared() < amoeba.LengthSquared())
                            {
                                amoeba = wobbly;
                            }
                        }
                        // Each copy is drawn around texture pixel (21, 21), snapped to the pixel
                        // grid, at 60% of the HUD colour's alpha.
                        spriteBatch.Draw(tex, Utility.Snap(offset + amoeba), null, Utility.MultiplyAlpha(color, 0.6f), 0, new Vector2(21f, 21f), 1f, SpriteEffects.None, 0.0f);
                        spriteBatch.Draw(tex, Utility.Snap(offset - amoeba), null, Utility.MultiplyAlpha(color, 0.6f), 0, new Vector2(21f, 21f), 1f, SpriteEffects.None, 0.0f);
                    }
                    // The sight itself is drawn last, in the full HUD colour.
                    spriteBatch.Draw(tex, Utility.Snap(offset ), null, color, 0, new Vector2(21f, 21f), 1f, SpriteEffects.None, 0.0f);
                }
            }



            base.DrawHUD(spriteBatch, camera, mouse);
        }
    }
}

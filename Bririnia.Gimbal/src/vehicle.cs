using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Bririnia.Gimbal.Parts;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// Represents a device composed of a hierarchical chain of Components.
    /// </summary>
    [Serializable]
    public sealed class Vehicle : IGameObject, IHandSerialized
    {


        /// <summary>
        /// If another vehicle is within this distance of mine and both of us are AI contestant players, and neither of us is a Mothership,
        /// we will pick them as our target.
        /// </summary>
        public const float AIEngagementDist = 5000f;

        public const float CarrierEngagementDist = 8000f; //bigger because they won't move.  Also to keep things a little interesting.

        public const float DefaultSensorRange = 800f;

        public const float FadeInOutDurationInSeconds = 2f;

        /// <summary>
        /// If we are teams play, send a warning when a vehicle's health is this fraction of total hitpoints or less.
        /// </summary>
        public const float CriticalHealthThreshold = 0.2f; //20%

        [NonSerialized]
        private object mInstanceLock = new object();
        [NonSerialized]
        private bool mClearedForClipping;

        /// <summary>  Vehicle is visible when visibility is 1.  Lower values mean vehicle 
        /// cannot be seen even if there's a sensor return.  
        /// </summary>
        [NonSerialized()]
        private float mVisibility = 1;

        [NonSerialized()]
        private float mRenderVisibility = 1f;

        /// <summary>
        /// When we export/import, we go to a file - so it's a hard copy by nature.
        /// Our components also use hard copies, not references, to other components.
        /// </summary>
        private Component mCoreComponent;
        /// <summary>
        /// What is the name of this design?
        /// </summary>
        private string mVehicleName;
        /// <summary>
        /// A globally unique ID assigned when this design is saved.
        /// </summary>
        private Guid mVehicleGuid;
        private string mVehicleDescription;
        private string mVehicleAuthorName;
        private uint mVehicleAuthorID;
        private DateTime mDateCreated;
        private DateTime mDateModified;
        private RectangleBounds mHUDOuterBounds;  //The outermost bounds in the f5 HUD in component units when this vehicle was (last) imported.

        /// <summary>
        /// This doesn't get saved because sometimes you export after a game.  Which would be silly.
        /// </summary>
        [NonSerialized()]
        private World mWorld;
        /// <summary>
        /// In some instances vehicles are spawned.  This ID lets us track vehicles from world to the AI screen if need be.
        /// Set this value to -1 if the value is not valid.
        /// </summary>
        [NonSerialized()]
        private int mVehicleWorldID;


        /// <summary>For players.  Which player does this vehicle belong to?  Not 
        /// saved on export.
        /// </summary>
        [NonSerialized()]
        private Player mOwnerPlayer;


        [NonSerialized()]
        private float mTotalHitpoints;
        [NonSerialized()]
        private bool mHaveDispatchedHealthWarning;
        [NonSerialized]
        private int mPrice;
        [NonSerialized()]
        private float mCalculatedForwardDrag;

        [NonSerialized()]
        private SensorData mSensorData;

        [NonSerialized()]
        private Component mCurrentBestTarget;

        [NonSerialized()]
        private ClippingType mClippingType;

        [NonSerialized()]
        private bool mIsStockDesign = false;

        [NonSerialized()]
        private bool mIsStolenDesign = false;

        [NonSerialized()]
        private bool mIsCachedOnly = false;

        [NonSerialized()]
        private string mFilePath = null;
        /// <summary>Contains a copy of this vehicle that can be used to restore component 
        /// health and weapon ammo.  This does not copy physics or sound 
        /// info, just component design and damage, etc.  
        /// </summary>
        [NonSerialized()]
        private Vehicle mRepairPrototype;

        [NonSerialized()]
        private Texture2D mThumbnailTexture;

        /// <summary>
        /// In insets, the bounds given represent where The user wants the vehicle to 
        /// render.  We elected to store the boundary these represent here, 
        /// instead of on the component itself, so that graphical truths - like 
        /// where the texels are - are avaiable in the component to be more 
        /// easily factored into stuff like collisions.
        /// 
        /// Pass these to a spritebatch draw as the destinationRectangle.
        /// </summary>
        [NonSerialized()]
        private RectangleBounds mThumbnailTextureBounds;

        /// <summary>
        /// A list of all sensors in the tree for components that are attached.
        /// Not updated per frame, but rather as the user builds.
        /// </summary>
        [NonSerialized()]
        private List<BaseSensor> mLocalSensors;

        /// <summary>
        /// A list of all missile guidances that consider this vehicle their target
        /// </summary>
        [NonSerialized()]
        private List<MissileGuidance> mPursuingGuidances;

        /// <summary>
        /// Temporarily true when a sensor on this vehicle pings.
        /// </summary>
        [NonSerialized()]
        private bool mIsPinging;

        [NonSerialized()]
        private AmmoManager mAmmoManager;

        [NonSerialized()]
        private bool mUpdatedFromNetwork;

        [NonSerialized()]
        private bool mIsInViewAndHasSensorReturn;

        [NonSerialized()]
        private TimeSpan mIsInViewAndHasSensorReturnTimestamp;

        /// <summary>
        /// Client doesn't need this but it does need a scratch space during updates.  Will be nulled otherwise.
        /// </summary>
        [NonSerialized()]
        private NetPhysSmoothing mNetPhysSmoothing;

        /// <summary>
        /// Null if you don't need it.  If you do, server initializes at NetStartWorld only.
        /// </summary>
        [NonSerialized()]
        private NetPhysUpdateTracking mUpdateTracking;

        [NonSerialized]
        private bool mHasLockingWeapons;
        
        [NonSerialized]
        private float mSoundSumWind;

        [NonSerialized]
        private float mOldWindVolume;

        /// <summary>
        /// This exists to avoid collections being modified while in use.   Usually associated 
        /// with client network processing.
        /// </summary>
        [NonSerialized]
        public int ThreadID;     

        public Vehicle(string inName, Player owner, ClippingType clippingType)
        {
            mVehicleName = inName;
            mOwnerPlayer = owner;
            mClippingType = clippingType;
            mAmmoManager = new AmmoManager(this);
            mSensorData = new SensorData();
            mLocalSensors = new List<BaseSensor>();
            mPursuingGuidances = new List<MissileGuidance>();
            mVehicleDescription = "No Description.";
            mUpdateTracking = new NetPhysUpdateTracking();
        }

        [NonSerialized]
        private Microsoft.Xna.Framework.Audio.Cue mCueWind;


        public AmmoManager AmmoManager
        {
            get { return mAmmoManager; }
        }

        public SensorData SensorData
        {
            get { return mSensorData; }
        }

        public List<MissileGuidance> PursuingGuidances
        {
            get { return mPursuingGuidances; }
        }


        public void AddPursuingGuidance(MissileGuidance guidance)
        {
            // Duplicates are ignored, so the same guidance is only listed once.
            if (!mPursuingGuidances.Contains(guidance))
                mPursuingGuidances.Add(guidance);
        }


        /// <summary>
        /// Helps the AI fly the ship to it's target
        /// </summary>
        public VehicleBehaviorState BehaviorState { get; set; }

        /// <summary>
        /// parent != null => I'm docked to another vehicle, or preparing to dock, or moving to a new dock port
        /// </summary>
        public Vehicle DockParent { get; set; }
        /// <summary>
        /// What game time did we dock
        /// </summary>
        public TimeSpan DockTime { get; set; }

        public bool Alive
        {
            get
            {
                if (mCoreComponent == null)
                    return false;
                return CoreComponent.Alive;
            }
        }

        public bool IsInsertionVehicle
        {
            get
            {
                return (CoreComponent is InsertionChassisNoseCone ||
                    CoreComponent is InsertionChassisLeft ||
                    CoreComponent is InsertionChassisRight ||
                    CoreComponent is InsertionChassisHinge ||
                    CoreComponent is InsertionChassisDrogueLeft ||
                    CoreComponent is InsertionChassisDrogueRight ||
                    CoreComponent is InsertionChassisController);
            }
        }

        public bool IsOnInsertionVehicle { get; set; }

        public InsertionChassisController InsertionVehicleController { get; set; }

        public World World
        {
            get { return mWorld; }
            set { mWorld = value; }
        }

        public float Visibility
        {
            private get { return mVisibility; }
            set { mVisibility = value; }
        }

        public float RenderVisibility
        {
            get { return mRenderVisibility; }
            set { mRenderVisibility = value; }
        }

        public float RenderVisibilityForLatePopIn
        {
            get
            {
                // Squaring delays the pop-in: at RenderVisibility 0.5 this returns 0.25.
                return MathHelper.Clamp(RenderVisibility * RenderVisibility, 0f, 1f);
            }
        }

        public bool IsInViewAndHasSensorReturn
        {
            get { return mIsInViewAndHasSensorReturn; }
            set { mIsInViewAndHasSensorReturn = value; }
        }

        public TimeSpan IsInViewAndHasSensorReturnTimestamp
        {
            get { return mIsInViewAndHasSensorReturnTimestamp; }
            set { mIsInViewAndHasSensorReturnTimestamp = value; }
        }

        public bool ClearedForClipping
        {
            get { return mClearedForClipping; }
            set { mClearedForClipping = value; }
        }

        public bool TempClearedForClipping { get; set; }

        public Player OwnerPlayer
        {
            get { return mOwnerPlayer; }
            set { mOwnerPlayer = value; }
        }

        public bool IsPrimaryVehicle
        {
            get
            {
                // This throws when OwnerPlayer is null, unlike IsMothership, which checks for
                // that.
                return this == OwnerPlayer.PrimaryVehicle;
            }
        }

        public bool IsMothership
        {
            get
            {
                if (OwnerPlayer == null)  //Dev
                    return false;
                if (OwnerPlayer.Team == null)  //All-vs-all
                    return false;
                if (OwnerPlayer.Team.Mothership == null)  //Mothership disabled
                    return false;
                return OwnerPlayer.Team.Mothership == this;
            }
        }

        
        public string VehicleName
        {
            get { return mVehicleName; }
            set { mVehicleName = value; }
        }

        /// <summary>
        /// A globally unique ID assigned when this design is saved.
        /// Useful for keeing track of things in the AI tab.
        /// </summary>
        /// <value></value>
        public Guid VehicleGuid
        {
            get { return mVehicleGuid; }
            set { mVehicleGuid = value; }
        }

        public int VehicleWorldID
        {
            get { return mVehicleWorldID; }
            set { mVehicleWorldID = value; }
        }

        public string VehicleDescription
        {
            get { return mVehicleDescription; }
            set { mVehicleDescription = value; }
        }

        public uint VehicleAuthorID
        {
            get { return mVehicleAuthorID; }
            set { mVehicleAuthorID = value; }
        }

        public string VehicleAuthorName
        {
            get { return mVehicleAuthorName; }
            set { mVehicleAuthorName = value; }
        }

        public DateTime DateCreated
        {
            get { return mDateCreated; }
            set { mDateCreated = value; }
        }

        public DateTime DateModified
        {
            get { return mDateModified; }
            set { mDateModified = value; }
        }

        public RectangleBounds HUDOuterBounds
        {
            get { return mHUDOuterBounds; }
            set { mHUDOuterBounds = value; }
        }

        public int Price
        {
            get { return mPrice; }
            internal set { mPrice = value; }
        }

        /// <summary>
        /// Canonical component that makes up the root of this vehicle.
        /// </summary>
        /// <value>The component.</value>
        public Component CoreComponent
        {
            get { return mCoreComponent; }
        }

        public void AssignCoreComponent(Component comp)
        {
            AssignCoreComponent(comp, true);
        }
        public void AssignCoreComponent(Component comp, bool assignFreshIDs)
        {

            mCoreComponent = comp;
            if (comp != null)
            {
                comp.OwnerVehicle = this;
            }

            // This records the vehicle's own core as a Me-class return with range float.MaxValue.
            // It runs even when comp is null.
            mSensorData.Me = new SensorReturn(comp, CoreComponent, 0, float.MaxValue, SensorReturnClass.Me);
            if (comp is Mothership)
                AmmoManager.IsInfinite = true; //for testing, which might never end.

            // This dereferences mCoreComponent, so it requires a non-null comp whenever
            // assignFreshIDs is true.
            if (assignFreshIDs)
                mCoreComponent.AssignComponentID();
        }
        public void ClearCoreComponent()
        {
            mCoreComponent = null;
        }

        public List<Component> FlatComponentList
        {
            get
            {
                List<Component> list = new List<Component>();
                if (CoreComponent != null)
                    CoreComponent.MakeFlatComponentList(list);
                return list;
            }
        }

        /// <summary>
        /// All the programmable routines in this tree.
        /// </summary>
        /// <value>The software list.</value>
        public List<Component> SoftwareList
        {
            get
            {
                List<Component> list = new List<Component>();
                if (CoreComponent != null)
                    CoreComponent.MakeSoftwareList(list);
                return list;
            }
        }

        /// <summary>
        /// This isn't on the canonical version, but rather the player's.
        /// </summary>
        public void SolidifyRepairPrototype()
        {
            mRepairPrototype = this.DuplicateMeFromBluePrints(false);
        }

        /// <summary>
        /// This isn't on the canonical version, but rather the player's.
        /// </summary>
        public void SolidifyRepairPrototype(Vehicle prototype)
        {
            mRepairPrototype = prototype.DuplicateMeFromBluePrints(false);
        }

        public void SolidifyStats()
        {
            if (CoreComponent != null)
            {
                float att, hitpoints, mass;
                CoreComponent.GetHealthStatus(out att, out hitpoints, out mass);
                mPrice = CoreComponent.GetPriceRecursive();
                mTotalHitpoints = hitpoints;
                mCalculatedForwardDrag = CoreComponent.GetForwardDragRecursive();
            }
            else
            {
                mPrice = 0;
                mTotalHitpoints = 0;
            }
        }

        public string GetHealthStatusString()
        {
            return ((GetHealthStatus() * 100).ToString("0"))+ "%";
        }

        public bool IsCriticalHealth
        {
            get
            {
                return GetHealthStatus() <= CriticalHealthThreshold;
            }
        }

        public bool IsMaxHealth
        {
            get
            {
                return GetHealthStatus() >= 1.0f;
            }
        }

        public void OnDeath()
        {
            StopSounds();
        }

        public float GetHealthStatus()
        {
            if (!Alive)
                return 0f;
            // Missiles always report full health, so they never trigger critical-health warnings.
            if (CoreComponent.IsMissile)  // Missiles show no health bars or warnings - but they factor in to the total bar.
                return 1f;

            float att, hitpoints, mass;
            CoreComponent.GetHealthStatus(out att, out hitpoints, out mass);

            // The display uses whichever is lower, the tree-wide health fraction from
            // GetHealthStatus or the core's own fraction, so a badly hurt core shows even when the
            // rest of the tree is healthy.
            float exactHealthStatus = CoreComponent.HitPoints / CoreComponent.StaticData.MaxHitPoints;

            float displayHealthStatus = att;
            if (exactHealthStatus < att)
                displayHealthStatus = exactHealthStatus;

            // A living vehicle never reads below 1%, which keeps it apart from the 0 returned when
            // it is dead.
            if (displayHealthStatus < 0.01f)
            {
                displayHealthStatus = 0.01f;
            }
            return displayHealthStatus;
        }

        public float ForwardDrag
        {
            get { return mCalculatedForwardDrag; }
        }

        /// <summary>
        /// All ai players should use this instead of hard coding their target into AIBehave.cs
        /// This is in hopes that over time we can make smarter routines to select targets.
        /// </summary>
        public void PickTargetForAiPlayer()
        {
            mCurrentBestTarget = null;
            // Starting at zero means any positive score can win, and the target stays null when no
            // enemy is alive, confirmed and in range.
            float bestScore = 0f;

            List<SensorReturn> copyOfEnemyList = null;
            if (OwnerPlayer.Team == null)  //All-vs-all
                return;
            // The enemy list is copied under the team's lock and walked outside it, so other
            // threads can change the team data while targets are scored.
            lock (OwnerPlayer.Team.SensorData.InstanceLock)
            {
                copyOfEnemyList = new List<SensorReturn>(OwnerPlayer.Team.SensorData.KnownEnemies);
            }

            foreach (SensorReturn sr in copyOfEnemyList) //in game iteration
            {
                Component enemyComponent = sr.TargetComponent;
                // Unless carrier-vs-carrier is enabled, two motherships never target each other;
                // all other pairings are scored.
                if (World.GimbalGameInstance.ServerOptions.CarrierFightsCarrier || IsMothership == false || enemyComponent.OwnerVehicle.IsMothership == false)
                {
                    Vector2 worldPos = enemyComponent.AbsolutePosition;
                    float dist = (worldPos - CoreComponent.AbsolutePosition).Length();

                    float distCap = AIEngagementDist;
                    if (IsMothership == true)
                        distCap = CarrierEngagementDist; //so he doesn't follow dinosaurs

                    if (enemyComponent.Alive && sr.IsConfirmed && dist < distCap)
                    {

                        // The distance is kept above zero so that 1/dist below cannot divide by
                        // zero for an enemy at the same position.
                        dist = MathHelper.Clamp(dist, 0.000001f, float.MaxValue);

                        // The score is inverse distance, so the nearest valid enemy wins unless a
                        // multiplier changes the order. A mothership at 5000 (0.002) beats a plain
                        // ship at 1000 (0.001) for a non-mothership.
                        float score = 1.0f / dist;

                        if (enemyComponent.IsMissile == true)
                        {
                            score *= 0.10f; //effectively ignore
                        }
                        bool amICivilian = IsMothership == false;  //civilians are those that have no mothership, i.e. free for alls, or dinos.
                        if (amICivilian && enemyComponent.IsMotherShip == true)
                        {
                            score *= 10f; 
                        }
                        if (score > bestScore)
                        {
                            bestScore = score;
                            mCurrentBestTarget = enemyComponent;
                        }
                    }
                }
            }
        }


        public bool IsTheClientPlayer
        {
            get
            {
                if (mWorld.ClientPlayer == null)
                    return false;
                return this == World.ClientPlayer.PrimaryVehicle;
            }
        }

        internal void ComputeVisibility(List<SensorReturn> sensorReturnList)
        {
            foreach (SensorReturn returnReturn in sensorReturnList)
            {
                SensorReturn r = new SensorReturn(returnReturn.TargetComponent, returnReturn.SourceComponent, (returnReturn.TargetComponent.AbsolutePosition - returnReturn.SourceComponent.AbsolutePosition).Length(), returnReturn.SensorRange, returnReturn.Class);

                if (r.IsCresting)   //  cutting through the deep blues of space
                {
                    if (r.CrestingProgress > r.TargetComponent.OwnerVehicle.Visibility)
                        r.TargetComponent.OwnerVehicle.Visibility = r.CrestingProgress;
                }
                else  // Now you see me
                {
                    r.TargetComponent.OwnerVehicle.Visibility = 1f;
                }
            }
        }


        /// <summary>
        /// Called per frame.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public void Update(GameTime gameTime)
        {
            if (OwnerPlayer.Type == PlayerType.Contestant)
            {
                if (ClippingType != ClippingType.Flotsam &&
                                ClippingType != ClippingType.Missile &&
                                ClippingType != ClippingType.InsertionChassis)
                {
                    // all clients updates all sensors against the local set of vehicles
                    // it will only actually store the results if we are the AI.

                    // update vehicle list so that it includes all sensors.  
                    // the list depends on owner state, so update that first.
                    BaseSensor.StaticScan(World.Vehicles, CoreComponent, mSensorData, DefaultSensorRange, false);

                    // update all sensor returns that are known through local sensors.
                    mLocalSensors.Clear();
                    CoreComponent.AddSensorsRecursive(mLocalSensors);
                    foreach (BaseSensor sensor in mLocalSensors)
                    {
                        // Only sensors still attached to this core merge their data; sensors on
                        // parts that have broken away are skipped.
                        if (this.Alive && sensor.Alive && sensor.RootParentAttachment == mCoreComponent)
                        mSensorData.FriendMerge(sensor.SensorData, true, true);
                    }

                    if (mWorld.IsGameHost || IsTheClientPlayer)  //client doesn't know what bot is the target yet, so skip it.
                    {
                        mAmmoManager.Update();
                    }

                    if (OwnerPlayer.IsBot)
                    {
                        PickTargetForAiPlayer();

                        if (mCurrentBestTarget != null)
                        {
                            // The world position is turned into screen space here because
                            // ApplyInputs turns the mouse position back into world space.
                            Vector2 pos = Vector2.Transform(mCurrentBestTarget.AbsolutePosition, World.Camera.GetCameraTransform(0)); //We need to translate it to screen space so that ApplyInputs can translate it back to world space.

                            MouseState mouseState = new MouseState((int)pos.X, (int)pos.Y, 0, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);

                            ApplyInputs(new KeyboardState(), new BririniaPadState(), mCurrentBestTarget.AbsolutePosition, mouseState);
                        }
                    }

                    // If the primary vehicle is going to rotate too fast, do damage.
                    if (IsPrimaryVehicle)
                    {
                        float w = Math.Abs(CoreComponent.Physics.AngularVelocity);

                        float maxW = 20.0f;
                        float absMaxW = 30.0f;

                        // The soft limit deals 10 damage per second while spinning too fast. The
                        // radius term makes large ships hit the limit sooner: at InnerRadius 100
                        // the soft limit is 12 rad/s rather than 20.
                        if (w > maxW || w > 1200f / CoreComponent.InnerRadius) // (Our ship is 6000 wide, 12 pixels per meter)
                        {
                            CoreComponent.TryDoDamage(10 * (float)gameTime.ElapsedGameTime.TotalSeconds, OwnerPlayer, CoreComponent.AbsolutePosition, CoreComponent, false);
                        }
                        // Above the hard limit the core takes float.MaxValue damage, which
                        // destroys the vehicle in the same frame.
                        if (w > absMaxW || w > 2000f / CoreComponent.InnerRadius)
                        {
                            CoreComponent.TryDoDamage(float.MaxValue, OwnerPlayer, CoreComponent.AbsolutePosition, CoreComponent, false);
                        }
                    }
                }
            }

            {
                if (GimbalGameManager.ClientOptions.SoundOn &&
                    OwnerPlayer.IsClientPlayer && ClippingType != ClippingType.Missile && Alive &&
                    mSoundSumWind > 1000)
                {
                    if (mCueWind == null || mCueWind.IsStopped)
                    {
                        mCueWind = GimbalGameManager.SoundManager.Play3D("wind_noise", World.Camera.Sound3DListener, CoreComponent.SoundEmitter);      
                    }
                    
                    // Lighter vehicles sound louder and higher: a mass of 150 doubles both volume
                    // and pitch relative to a mass of 300.
                    float massness = 300 / CoreComponent.Physics.Mass;

                    float volume = MathHelper.Clamp(mSoundSumWind/400000f * massness, 0, 2.0f);

                    float ogVol = volume - mOldWindVolume;
                    // The volume moves by at most 2 per second toward its target, so a jump from 0
                    // to the 2.0 cap takes a full second rather than a single frame.
                    ogVol = MathHelper.Clamp(ogVol, -2f * (float)gameTime.ElapsedGameTime.TotalSeconds, 2f * (float)gameTime.ElapsedGameTime.TotalSeconds);  //fade in and fade out over a few seconds
                    float newVol = mOldWindVolume + ogVol;
                    mOldWindVolume = newVol;
                    
                    float pitch =  MathHelper.Clamp(mSoundSumWind/200000f * massness, 0, 8.0f);

                    mCueWind.SetVariable("pitch", pitch);
                    mCueWind.SetVariable("volume", newVol);
                    mCueWind.Apply3D(World.Camera.Sound3DListener, CoreComponent.SoundEmitter);
                }
                else
                {
                    GimbalGameManager.SoundManager.Stop(mCueWind);
                }
                // The wind sum is per frame: SoundAddWind accumulates forces during the frame, and
                // they are cleared here after use.
                mSoundSumWind = 0f;


                { //Reset per-frame flags and singleton instances
                    mIsPinging = false;
                    mHasLockingWeapons = false;

                    //Fade in out
                    float timeStep = (float)gameTime.ElapsedGameTime.TotalSeconds/FadeInOutDurationInSeconds;
                    // RenderVisibility moves toward Visibility at 1/FadeInOutDurationInSeconds per
                    // second, so a full fade from 0 to 1 takes 2 seconds.
                    RenderVisibility += MathHelper.Clamp(Visibility - RenderVisibility, -timeStep, timeStep);
                }

                {
                    if (World.IsGameHost)  // Host decides what and when to send net updates
                    {
                        // NetUpdateRate of 0..1 maps to 0.0001..MaxUpdateRatePerSecond; the floor
                        // of 0.0001 keeps the period below finite, at about 10000 seconds, instead
                        // of dividing by zero.
                        float maxUpdatesPerSecond = Utility.ReRange(NetUpdateRate, 0, 1, 0.0001f, GimbalGameInstance.MaxUpdateRatePerSecond);
                        float targetUpdatePeriod = 1 / maxUpdatesPerSecond;
                        TimeSpan duration = Utility.GetTimeSpanInSeconds(targetUpdatePeriod);
                        // An update is also forced whenever any component's function changes, so
                        // short-lived events are sent without waiting for the period to run out.
                        if (gameTime.TotalGameTime >= mUpdateTracking.LastUpdate + duration ||
                            CoreComponent.AnyComponentsHaveFunctionChanges()) //  Necessary so that buzzers and such aren't missed because the core vehicle didn't have a new update yet.
                        {
                            SetReadyToNetUpdate();
                        }
                    }

                    CoreComponent.Update(gameTime);
                }
            }
        }

        /// <summary>
        /// When you do anything that changes what you want net updated about a vehicle, call this
        /// </summary>
        public void SetReadyToNetUpdate()
        {
            mUpdateTracking.ReadyToSendUpdate = true;
        }

        public float NetUpdateRate
        {
            get
            {
                float p = 0f;
                if (IsPrimaryVehicle && OwnerPlayer.Type == PlayerType.Contestant) //  Client player is interested.
                {
                    p = 1f;
                }

                // Each term is a fraction in 0..1 and the largest one wins. For example, speed
                // 1500 gives 0.5, and angular velocity 4 gives 0.8, so the rate is 0.8.
                float dp = MathHelper.Clamp(CoreComponent.Physics.Speed / 3000f, 0f, 1f);  //  If you are moving 30 m/s, you should be updated a lot because you may move quite a bit.
                p = Utility.Max(p, dp);
                
                float pw = CoreComponent.Physics.AngularVelocity;  //  If someone is rotating 5 rad/s, you should be updated a lot because their rotation will make a big difference.
                float dpw = MathHelper.Clamp(Math.Abs(pw / 5f), 0f, 1f);
                p = Utility.Max(p, dpw);

                //  If someone is accelerating 100 m/s^2, which is 10 g's, then you should be updated a lot because otherwise he might move in an unforeseen manner.
                float apd = MathHelper.Clamp(CoreComponent.Physics.Acceleration.Length() / 100f, 0f, 1f);
                p = Utility.Max(p, apd);

                float awpd = MathHelper.Clamp(Math.Abs(CoreComponent.Physics.LastKnownAngularAcceleration / 0.5f), 0f, 1f);
                p = Utility.Max(p, awpd);

                // Missiles are capped at about a third of the maximum rate whatever their motion.
                if (CoreComponent.IsMissile)
                {
                    p = Utility.Min(0.3333f, p);
                }

                return p;
            }
        }

        public bool HasLockingWeapons
        {
            get { return mHasLockingWeapons; }
            set { mHasLockingWeapons = value; }
        }

        /// <summary>
        /// Thin wrapper over CoreComponent.Draw
        /// </summary>
        /// <param name="gameTime">The G.T.</param>
        /// <param name="spriteBatch">The sprite batch.  Assumed to be in order 
        /// something along the lines of... an sb that's about to be 
        /// Flushed( Begin( SpriteSortMode.BackToFront...)).  Also assumed 
        /// that no currently queued up items will still be pending Draw in the 
        /// sb at the end of our Draw.
        /// 
        /// To put this up in clear terms... where we pass this sb from 
        /// World::Draw we call it right after clearing the screen and camera 
        /// temporarily with the 3d cam visibility to render other stuff like 
        /// damage indicators.</param>
        /// <param name="iteration">The iteration.</param>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, int iteration = 0, bool isGlowyDraw = false)
        {
            CoreComponent.Draw(gameTime, spriteBatch, iteration, isGlowyDraw);
        }
        public void DrawUnderglow(GameTime gameTime, SpriteBatch spriteBatch)
        {
            CoreComponent.DrawUnderglow(gameTime, spriteBatch);

        }
        public void DrawAura(GameTime gameTime, SpriteBatch spriteBatch, Color auraColor)
        {
            CoreComponent.DrawAura(gameTime, spriteBatch, auraColor);
        }

        /// <summary>
        /// Returns true if we're in the middle of a dock.
        /// </summary>
        public bool IsDocked
        {
            get
            {
                return ( 
                        BehaviorState == VehicleBehaviorState.Aligning ||
                        BehaviorState == VehicleBehaviorState.Docked ||
                        BehaviorState == VehicleBehaviorState.Docking ||
                        BehaviorState == VehicleBehaviorState.Hesitating 
                    );
            }
        }

        /// <summary>
        /// This will be set at the start of an ai update and cleared after the ai is processed.
        /// </summary>
        public bool IsOutOfBounds { get; set; }
 


        /// <summary>
        /// Here's what she's all about.
        /// </summary>
        /// <param name="inKeys">Keyboard device state first, better do before state inButtons or state inMouse.</param>
        /// <param name="inButtons">State of the buttons</param>
        /// <param name="mouseWorldPos">xna says relative to screen</param>
        /// <param name="inMouse">xna mouse stuff</param>
        public void ApplyInputs(KeyboardState inKeys, BririniaPadState inButtons, Vector2 mouseWorldPos, MouseState inMouse)
        {
            if (CoreComponent != null)
                CoreComponent.ApplyInputs(inKeys, inButtons, mouseWorldPos, inMouse);
        }

        /// <summary>
        /// Called by AISoftware
        /// </summary>
        public Component CurrentBestTarget
        {
            get { return mCurrentBestTarget; }
            set { mCurrentBestTarget = value; }

        }

        /// <summary>
        /// The sum of hitpoints on all subcomponents.
        /// </summary>
        public float TotalHitpoints
        {
            get { return mTotalHitpoints; }
            set { mTotalHitpoints = value; }
        }

        public int TextureHash
        {
            get { return 0; }
        }

        internal void InheritAmmo(Vehicle donor)
        {
            // Ammo counts are copied into a new manager, so later changes to the donor do not
            // affect this vehicle.
            mAmmoManager = new AmmoManager(donor.AmmoManager);
        }

        public bool IsPinging
        {
            get { return mIsPinging; }
            set { mIsPinging = value; }
        }

        public bool UpdatedFromNetwork
        {
            get { return mUpdatedFromNetwork; }
            set { mUpdatedFromNetwork = value; }
        }


        /// <summary>
        /// Believe it or not.
        /// </summary>
        public void ReloadAndRefuel()
        {
            if (CoreComponent != null && CoreComponent.Alive)
            {
                mAmmoManager.Reload();
                // Move all nozzles to their positions in the repair prototype
                CoreComponent.ReloadAndRefuelRecursive(mRepairPrototype.CoreComponent);
            }
        }

        /// <summary>
        /// Restores component hit points, ammo, etc.
        /// </summary>
        public void Repair()
        {
            if (CoreComponent.Alive)
            {
                CoreComponent.RepairRecursive();
            }
            mHaveDispatchedHealthWarning = false;
        }

        public Vehicle RepairPrototype
        {
            get { return mRepairPrototype; }
        }

        /// <summary>
        /// Used in launch facilities and launch vehicles.  Note that this is a level deeper than resupply because it actually nulls out nozzle guts and stuff.
        /// </summary>
        public void Rebuild()
        {
            if (CoreComponent.Alive)
            {
                // Order matters: rebuild the parts from the prototype, drop the old links, rewire
                // references against the prototype, then empty the ammo pool and refill it from
                // the rebuilt subtree.
                CoreComponent.RebuildRecursive(mRepairPrototype.CoreComponent);
                CoreComponent.RemoveAllLinks();
                CoreComponent.FixReferencesDownTree(mRepairPrototype.CoreComponent);
                mAmmoManager.Clear();
                CoreComponent.ContributeAmmoForWholeSubtree();

                GimbalGameManager.SoundManager.Play3D("reload", World.Camera.Sound3DListener, CoreComponent.SoundEmitter);  
            }
        }

        /// <summary>
        /// The last time reload and repair was called.
        /// </summary>
        public TimeSpan LastResuppliedTimeStamp { get; set; }

        internal void IntroduceToWorld(World world)
        {
            mWorld = world;
            mCoreComponent.IntroduceToWorld(world, true);
        }

        internal void IntroduceToWorld(World world, bool virtualBuild)
        {
            mWorld = world;
            mCoreComponent.IntroduceToWorld(world, virtualBuild);
        }
        internal void IntroduceToWorldNoBuild(World world)
        {
            mWorld = world;
            mCoreComponent.IntroduceToWorldNoBuild(world);
        }

        internal void AssignComponentID(Component child)
        {
            //get ints already occupied
            List<int> occupiedComponentIDs = new List<int>();
            // The child is passed along so its own current ID is presumably left out, which lets
            // it keep or reuse its number.
            CoreComponent.MakeComponentIDList(occupiedComponentIDs, child);

            //Assign a new one to child.
            int newComponentID = 1;  //Don't use zero because then our dictionaries cannot key on it
            while (occupiedComponentIDs.Contains(newComponentID))
            {
                newComponentID++;
            }

            child.ForceComponentID(newComponentID);
        }

        public ClippingType ClippingType
        {
            get
            {
                return mClippingType;
            }
            set
            {
                mClippingType = value;
            }
        }

        public bool IsStockDesign
        {
            get { return mIsStockDesign; }
            set { mIsStockDesign = value; }
        }

        public bool IsStolenDesign
        {
            get { return mIsStolenDesign; }
            set { mIsStolenDesign = value; }
        }

        public bool IsCachedOnly
        {
            get { return mIsCachedOnly; }
            set { mIsCachedOnly = value; }
        }

        public string FilePath
        {
            get { return mFilePath; }
            set { mFilePath = value; }
        }

        public void Pt()
        {
            Console.WriteLine(CoreComponent.PrintComponentTree());
        }

        /// <summary>
        /// Dumps this vehicle in "bluePrints" format.  Those which are more
        /// likely to contain null references and functional but unrunnable 
        /// code for other reasons - e.g. keyed by an id which is not 
        /// particular to this app instance.
        /// </summary>
        /// <param name="skipVirtualBuilds">if set to <c>true</c> [skip virtual 
        /// builds].  If false, you have to resolve the montrosity you make 
        /// with serialized Physics that don't get linked back in due to 
        /// linked structures not having been built.</param>
        /// <returns>A dumb-with-blueprints vehicle.</returns>
        internal Vehicle DuplicateMeFromBluePrints(bool skipVirtualBuilds)
        {
            // The copy has no owner and is always ActiveVehicle, whatever this vehicle's clipping
            // type is; the caller sets the owner and clipping type.
            Vehicle ret = new Vehicle(VehicleName, null, ClippingType.ActiveVehicle);

            if (true)  // read-only direct mirrors
            {
                ret.VehicleAuthorID = VehicleAuthorID;
                ret.VehicleAuthorName = VehicleAuthorName;
                ret.VehicleDescription = VehicleDescription;
                ret.VehicleGuid = VehicleGuid;
                ret.DateCreated = DateCreated;
                ret.DateModified = DateModified;
                ret.HUDOuterBounds = HUDOuterBounds;

                ret.FilePath = FilePath;  

                ret.IsStockDesign = IsStockDesign;
                ret.IsStolenDesign = IsStolenDesign;
                ret.IsCachedOnly = IsCachedOnly;
            }

            if (CoreComponent != null)
            {
                CoreComponent.DuplicateMeFromBluePrints(ret, skipVirtualBuilds);
            }

            // Stats are recomputed from the duplicated tree, not copied, so price, hit points and
            // drag match the copy's own components.
            ret.SolidifyStats();

            if (mThumbnailTexture != null)
            {
                ret.mThumbnailTextureBounds = ThumbnailTextureBounds;
                // The thumbnail texture is shared by reference, not copied.
                ret.mThumbnailTexture = mThumbnailTexture;
            }

            return ret;
        }

        /// <summary>
        /// Used to warn the user of a weaknesses in their specific design.
        /// </summary>
        internal void AuditDesign()
        {
            if (!CoreComponent.AuditHasSensor())
                GimbalGameManager.ScreenManager.PushNotification(new Notification("Warning: Your design has no sensors. Targeting ability will be limited."));

            if (!CoreComponent.AuditHasWeapons())
                GimbalGameManager.ScreenManager.PushNotification(new Notification("Warning: Though cute, your design has no weaponry."));

            if (!CoreComponent.AuditHasThrusters())
                GimbalGameManager.ScreenManager.PushNotification(new Notification("Warning: Your design has no engines. Movement will be difficult."));

            CoreComponent.AuditRecursive();
        }

        /// <summary>
        /// Must be called from the Draw thread
        /// </summary>
        internal void CheckAndDispatchHealthWarning()
        {
            // The warning is sent once per drop below the threshold; Repair clears the flag so the
            // next drop warns again.
            if (mHaveDispatchedHealthWarning == false && GetHealthStatus() < CriticalHealthThreshold)
            {
                mHaveDispatchedHealthWarning = true;
                OwnerPlayer.PushWarningNotification(new WarningMessage("Critical Damage", Utility.TempGameTime));
            }
        }

        public void StopSounds()
        {
            GimbalGameManager.SoundManager.Stop(mCueWind);
            CoreComponent.StopSoundsDownTree();
        }

        public void SoundAddWind(float windForce)
        {
            mSoundSumWind += Math.Abs(windForce);
        }

        public override string ToString()
        {
            return CoreComponent.DisplayName + " [" + VehicleWorldID + "]";
        }

        internal void UpdateAmmoFromNetwork(List<AmmoChangeData> data)
        {
            if (data != null)
            {
                for (int n = 0; n < data.Count; n++)
                {
                    AmmoChangeData newData = data[n];
                    this.AmmoManager.SetCount(newData.AmmoType, newData.NewAmount);
                }
            }
        }

        internal NetPhysUpdateTracking UpdateTracking
        {
            get { return mUpdateTracking; }
            set { mUpdateTracking = value; }
        }

        internal NetPhysSmoothing Smoothing
        {
            get { return mNetPhysSmoothing; }
            set { mNetPhysSmoothing = value; }
        }

        internal void UpdatePhysicsFromNetwork(VehicleDeltaData entry, float discrepancyInSeconds)
        {
            IsOnInsertionVehicle = entry.IsOnInsertionVehicle;
            ClearedForClipping = entry.ClearedForClipping;

            //Take the update
            CoreComponent.Physics.Position = entry.Position;
            CoreComponent.Physics.Velocity = entry.Velocity;
            CoreComponent.Physics.Angle = entry.Angle;
            CoreComponent.Physics.AngularVelocity = entry.AngularVelocity;

            //Project the update so that the network latency is meaningful.
            float dT = MathHelper.Clamp(discrepancyInSeconds, -2, 2);
            float dT2 = dT * dT;

            // Constant-acceleration extrapolation: with velocity 100, acceleration 10 and dT 0.5,
            // position moves 100*0.5 + 10*0.25/2 = 51.25 units.
            CoreComponent.Physics.Position += CoreComponent.Physics.Velocity * dT + CoreComponent.Physics.Acceleration * dT2 / 2f;

            CoreComponent.Physics.Angle += CoreComponent.Physics.AngularVelocity * dT;
            
            // Every function is switched off first so that components absent from this delta end
            // up off; only the listed components are switched back on below.
            CoreComponent.TurnOffFunctionsRecursive();
            //Take the update
            if (entry.ComponentData != null)
            {
                foreach (ComponentDeltaData data in entry.ComponentData)
                {
                    Component component = CoreComponent.ResolveIDReferenceAll((short)data.ComponentID);
                    if (component != null)
                    {
                        if (component.Alive)
                        {
                            // The core component's functions and angle come from the vehicle-level
                            // fields above, not from this per-component data.
                            if (!component.IsCoreComponent)
                            {
                                component.FunctionA = data.FunctionA;
                                component.FunctionB = data.FunctionB;
                                if (data.HasAngle)
                                {
                                    component.Physics.Angle = data.Angle;
                                }
                            }

                            {
                                BaseTurretMount turret = component as BaseTurretMount;
                                if (turret != null && data.HasTargetAngle == true)
                                {
                                    turret.TargetAngle = data.TargetAngle;
                                }
                            }
                            
                            {
                                BaseGun gun = component as BaseGun;
                                if (gun != null && data.HasRandomCursor == true)
                                {
                                    gun.NetSyncedRandomishCursor = data.RandomCursor;
                                }
                            }
                            
                            if (data.HasHitPoints)
                            {
                                // Hit points only ever go down here: a delta showing more hit
                                // points than the local value is ignored, so repairs do not arrive
                                // through this path.
                                float didHitMe = component.HitPoints - data.HitPoints;
                                if (didHitMe > 0)
                                {
                                    component.DoDamage(didHitMe, null, Vector2.Zero, null, false);
                                }
                            }
                        }
                    }
                }
            }
        }


        public bool DeSynchedFromNetwork
        {
            get
            {
                return CoreComponent.DeSynchedFromNetwork;
            }
        }

        public void DeSynchFromNetwork()
        {
            CoreComponent.DeSynchFromNetwork();
            // Adding 1000 keeps the new ID out of the range of the ones the world hands out
            // normally, so a desynched vehicle does not collide with a synced one.
            VehicleWorldID = World.GetNewWorldID() + 1000;
        }


        /// <summary>
        /// Gets the thumbnail texture.
        /// </summary>
        /// <value>The thumbnail texture.</value>
        public Texture2D ThumbnailTexture
        {
            get { return mThumbnailTexture; }
        }

        public void SetThumbnailTexture(Texture2D texture)
        {
            mThumbnailTexture = texture;
            mThumbnailTextureBounds = Utility.GetBoundsFromTexture(texture);
        }

        public RectangleBounds ThumbnailTextureBounds
        {
            get { return mThumbnailTextureBounds; }
        }

        public void HandSerialize(Stream s)
        {
            // Field order here must match HandDeserialize exactly; the stream has no tags, so
            // adding, removing or reordering a write shifts every later read.
            Utility.StreamWrite(mVehicleName, s);
            Utility.StreamWrite(mVehicleGuid, s);
            Utility.StreamWrite(mVehicleDescription, s);
            Utility.StreamWrite(mVehicleAuthorName, s);
            Utility.StreamWrite(mVehicleAuthorID, s);
            Utility.StreamWrite(mDateCreated, s);
            Utility.StreamWrite(mDateModified, s);
            Utility.StreamWrite(mHUDOuterBounds, s);

            // The full type name is written ahead of the component's own data so HandDeserialize
            // can create the right subclass before reading its fields.
            Utility.StreamWrite(CoreComponent.GetType().FullName, s);
            CoreComponent.HandSerialize(s);

        }

        public void HandDeserialize(Stream s)
        {
            mVehicleName = Utility.StreamReadString(s);
            mVehicleGuid = Utility.StreamReadGuid(s);
            mVehicleDescription = Utility.StreamReadString(s);
            mVehicleAuthorName = Utility.StreamReadString(s);
            mVehicleAuthorID = Utility.StreamReadUInt(s);
            mDateCreated = Utility.StreamReadDateTime(s);
            mDateModified = Utility.StreamReadDateTime(s);
            mHUDOuterBounds = Utility.StreamReadRectangleBounds(s);

            // The type name is read from the stream and instantiated from this assembly, so a core
            // component type that lives in another assembly comes back null and the next line
            // throws; renaming or moving a component class breaks loading of existing streams.
            System.Reflection.Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
            Component comp = (Component)thisExe.CreateInstance(Utility.StreamReadString(s));

            comp.HandDeserialize(s);
            // IDs are not reassigned on load because they were saved with the components; fresh
            // IDs would break ID-keyed references inside the tree.
            AssignCoreComponent(comp, false);
       
        }





    }
}

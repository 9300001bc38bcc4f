/*
 * Runs a periodic sensor sweep for a component, plus a ping mode that widens the sweep for a
 * while. Update drives everything from game time: it adds a self return, reruns Scan once per
 * scaled period, ends a ping after its scaled duration, starts a new ping while FunctionA is
 * active and the re-ping period has passed, and spawns a fading ring while pinging. Scan feeds
 * StaticScan, which clears and refills the SensorData under its lock from the world's vehicles,
 * sorting each hit into enemy, enemy missile, friend or friendly missile. Ping, Update and the
 * ring effect share the last-ping and last-effect times.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal
{
    [Serializable]
    public abstract class BaseSensor : Component
    {
        /// <summary>
        /// Base reach of the sweep; Scan multiplies it by 1 or by the ping multiplier, and
        /// StaticScan then multiplies that by each target's radar cross section.
        /// </summary>
        [NonSerialized]
        protected float mMaxRange;
        /// <summary>
        /// Passed to StaticScan; when false, enemy missiles are reported only if their owner is
        /// flagged Bojangles.
        /// </summary>
        [NonSerialized]
        protected bool mCanSeeMissiles;

        /// <summary>
        /// Game times of the last ring effect, last scan and last ping start; Update compares them
        /// with the periods below to throttle each action.
        /// </summary>
        [NonSerialized]
        protected TimeSpan mLastPingEffectTime;
        [NonSerialized]
        protected TimeSpan mLastScanTime;
        [NonSerialized]
        protected TimeSpan mLastPingTime;

        /// <summary>
        /// Unscaled periods. Update divides the scan, ping duration and re-ping periods by
        /// Camera.TimeMultiplier, so at a multiplier of 2 the 1 s scan period becomes 0.5 s of game
        /// time; the ring effect period is used as is.
        /// </summary>
        [NonSerialized]
        protected TimeSpan mPeriod = Utility.GetTimeSpanInSeconds(1.0f);
        [NonSerialized]
        protected TimeSpan mPingDuration = Utility.GetTimeSpanInSeconds(8.0f);
        [NonSerialized]
        protected TimeSpan mRePingPeriod = Utility.GetTimeSpanInSeconds(1.0f);
        [NonSerialized]
        protected TimeSpan mPingEffectPeriod = Utility.GetTimeSpanInSeconds(1.0f);

        /// <summary>
        /// Fixed distance added to the detection reach in StaticScan, so an enemy counts as in
        /// range when distance &lt; rcs + 800.
        /// </summary>
        public const float CrestingWindow = 800.0f;

        /// <summary>
        /// True from the start of a ping until the scaled ping duration passes; while set, scans
        /// use the ping multiplier, ComputeRCS adds its boost and Update shows the ring effect.
        /// </summary>
        [NonSerialized]
        protected bool mIsPinging;

        /// <summary>
        /// Scan power factor while pinging; the default of 2 doubles the reach of each sweep.
        /// </summary>
        [NonSerialized]
        protected float mPingPowerMultiplier = 2;

        /// <summary>
        /// Created in both constructors; StaticScan clears and refills it on each sweep.
        /// </summary>
        [NonSerialized]
        private SensorData mSensorData;

        [NonSerialized]
        protected Texture2D mBarrelSightTexture;

        public BaseSensor()
        {
            mSensorData = new SensorData();
        }

        public BaseSensor(Vector2 inPos)
            : base(inPos)
        {
            mSensorData = new SensorData();
        }

        /// <summary>
        /// Gives FunctionA the first binding of the default ping mapping, but only for sensors
        /// whose static data describes a FunctionA.
        /// </summary>
        internal override void AssignDefaultControls()
        {
            if (!string.IsNullOrEmpty(StaticData.DescFunctionA))
            {
                InputMappingA.Bind(GimbalGameManager.ClientOptions.InputMappings.DesignerDefaultPing.Bindings[0], true);
            }
        }

        /// <summary>
        /// While a ping is active, the component reports its base RCS plus the usage boost from its
        /// static data.
        /// </summary>
        protected override float ComputeRCS()
        {
            if (mIsPinging)
                return base.ComputeRCS() + this.ComponentLevelStaticData.RCSBoostOnUsage;
            else
                return base.ComputeRCS();
        }

        public float MaxRange
        {
            get { return mMaxRange; }
            set { mMaxRange = value; }
        }


        public SensorData SensorData { get { return mSensorData; } }

        public override void Update(GameTime gameTime)
        {
            // Adds a Me return for this sensor, tied to its root parent attachment or to null,
            // when its own vehicle's clipping type gives sensor returns; it has distance 0 and rcs
            // float.MaxValue.
            if (ClippingMatrix.WillSensorReturn(OwnerVehicle.ClippingType))
            {
                if (RootParentAttachment == null)
                    this.SensorData.AddSensorReturn(new SensorReturn(null, this, 0, float.MaxValue, SensorReturnClass.Me));
                else
                    this.SensorData.AddSensorReturn(new SensorReturn(RootParentAttachment, this, 0, float.MaxValue, SensorReturnClass.Me));
            }

            TimeSpan currentGameTime = gameTime.TotalGameTime;
            // Scale the periods by the time multiplier; for example, an 8 s ping duration at
            // multiplier 4 lasts 2 s of game time.
            TimeSpan scaledPeriod = TimeSpan.FromTicks((int)((double)mPeriod.Ticks / Camera.TimeMultiplier));
            TimeSpan scaledPingDuration = TimeSpan.FromTicks((int)((double)mPingDuration.Ticks / Camera.TimeMultiplier));
            TimeSpan scaledRePingPeriod = TimeSpan.FromTicks((int)((double)mRePingPeriod.Ticks / Camera.TimeMultiplier));

            // Sweep once per scaled period, using the ping multiplier while a ping is active and
            // plain power otherwise.
            if (currentGameTime > mLastScanTime + scaledPeriod)
            {
                mLastScanTime = currentGameTime;
                if (mIsPinging)
                    Scan(mPingPowerMultiplier);
                else
                    Scan(1);
            }

            // A ping expires once the scaled duration has passed since mLastPingTime; each new
            // ping below renews that time.
            if (mIsPinging && (currentGameTime > (mLastPingTime + scaledPingDuration)))
            {
                mIsPinging = false;
            }

            // FunctionA starts a new ping at most once per scaled re-ping period, and Ping scans
            // at once instead of waiting for the next periodic sweep.
            if (FunctionA)
            {
                if (currentGameTime > (mLastPingTime + scaledRePingPeriod))
                {
                    mLastPingTime = currentGameTime;
                    mIsPinging = true;
                    Ping(gameTime);
                }
            }

            // While pinging, the vehicle's IsPinging flag is set on every frame, and a ring is
            // spawned once per effect period.
            if (mIsPinging)
            {
                OwnerVehicle.IsPinging = true;
                if (currentGameTime > mLastPingEffectTime + mPingEffectPeriod)
                {
                    // Fraction of the unscaled ping duration elapsed since the ping began; the
                    // ring strength is 1 minus it, so 2 s into an 8 s ping gives 0.75.
                    float diffInSeconds = (float)((currentGameTime.TotalSeconds - mLastPingTime.TotalSeconds) / mPingDuration.TotalSeconds);
                    PingRing particle = new PingRing(this.AbsolutePosition, 1.0f - diffInSeconds, this.OwnerPlayer.Team.GetColor(TeamColorType.LightColor));
                    World.IntroduceNewParticle(particle);
                    // Only the local client player hears the ping sound.
                    if (OwnerPlayer.IsClientPlayer)
                        GimbalGameManager.SoundManager.Play("ping");
                    mLastPingEffectTime = gameTime.TotalGameTime;
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Rebuilds sensorData from scratch while holding its InstanceLock, so a reader taking the
        /// same lock sees one whole sweep. Vehicles are skipped if they are the scanner's own
        /// vehicle or if their clipping type gives no return.
        /// </summary>
        public static void StaticScan(List<Vehicle> vehicles, Component scanner, SensorData sensorData,
            float power, bool canSeeMissiles)
        {
            lock (sensorData.InstanceLock)
            {
                sensorData.Clear();

                foreach (Vehicle vehicle in vehicles)
                    if (vehicle != scanner.OwnerVehicle && ClippingMatrix.WillSensorReturn(vehicle.ClippingType))
                {
                    Component core = vehicle.CoreComponent;

                    float distance = (core.AbsolutePosition - scanner.AbsolutePosition).Length();
                    // Target RCS times power gives the detection reach; with RCS 40 and power 20
                    // the reach is 800, so with the 800 cresting window the target is seen below
                    // 1600 units.
                    float rcs = vehicle.CoreComponent.RadarCrossSection * power;
                    bool inWindow = distance < rcs + CrestingWindow;
                    // Enemies are reported only inside the window unless their owner is flagged
                    // Bojangles; enemy missiles also need canSeeMissiles or that flag.
                    if (core.OwnerPlayer.Team == scanner.World.GetOtherTeam(scanner.OwnerPlayer.Team))
                    {
                        if (inWindow || core.OwnerPlayer.Bojangles)
                        {
                            if (core.IsMissile)
                            {
                                if (canSeeMissiles || core.OwnerPlayer.Bojangles)
                                    sensorData.AddSensorReturn(new SensorReturn(core, scanner, distance, rcs, SensorReturnClass.EnemyMissile));
                            }
                            else
                                sensorData.AddSensorReturn(new SensorReturn(core, scanner, distance, rcs, SensorReturnClass.Enemy));
                        }
                    }
                    else if (core.OwnerPlayer.PrimaryVehicle == scanner.OwnerVehicle) // its one of my missiles
                    {
                        // Vehicles whose owner's primary vehicle is the scanner's vehicle are
                        // reported only if they are missiles, at any distance.
                        if (core.IsMissile)
                            sensorData.AddSensorReturn(new SensorReturn(core, scanner, distance, rcs, SensorReturnClass.FriendlyMissile));
                    }
                    else if (core.OwnerPlayer.Team == scanner.OwnerPlayer.Team)
                    {
                        // Teammates and their missiles are reported at any distance; the window is
                        // not checked for friendly returns.
                        if (core.IsMissile)
                            sensorData.AddSensorReturn(new SensorReturn(core, scanner, distance, rcs, SensorReturnClass.FriendlyMissile));
                        else
                            sensorData.AddSensorReturn(new SensorReturn(core, scanner, distance, rcs, SensorReturnClass.Friend));
                    }
                }
            }
        }

        /// <summary>
        /// The power passed on is MaxRange times the multiplier, so with the default ping
        /// multiplier a ping doubles the reach.
        /// </summary>
        public void Scan(float powerMultiplier)
        {
           StaticScan(World.Vehicles, this, this.SensorData, this.mMaxRange * powerMultiplier, mCanSeeMissiles);
        }

        /// <summary>
        /// Scans at ping power, spawns a full-strength ring, plays the sound for the client player
        /// and resets mLastPingEffectTime, so Update waits a full effect period before its next
        /// ring.
        /// </summary>
        public virtual void Ping(GameTime gameTime)
        {
            Scan(mPingPowerMultiplier);
            PingRing particle = new PingRing(this.AbsolutePosition, 1.0f, this.OwnerPlayer.Team.GetColor(TeamColorType.LightColor));
            World.IntroduceNewParticle(particle);
            if (OwnerPlayer.IsClientPlayer)
                GimbalGameManager.SoundManager.Play("ping");
            mLastPingEffectTime = gameTime.TotalGameTime;
        }
    }
}

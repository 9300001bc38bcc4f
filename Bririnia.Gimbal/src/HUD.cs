#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Bririnia.Gimbal.Parts;
#endregion

namespace Bririnia.Gimbal
{
    // This class handles the HUD for the player. It does the lock-on badge on hostile enemies etc.
    [Serializable]
    public sealed class HUD
    {
        // ---------------------------------------------------------------
        // TUNING
        // ---------------------------------------------------------------

        #region Tuning

        private const float DeathSensorRadius = 6000f;

        private const float EnemyPickWeight = 1f;

        private const float MissilePickWeight = 1f;

        private const float FriendPickWeight = 0.8f;

        private const float FriendlyMissilePickWeight = 0.2f;

        private const float SensorHitPickWeight = 0.5f;

        private const float SelfPickWeight = 0.2f;

        private const float TargetPickScreenRadius = 200f;

        private const int MaxMissilesToShow = 36;

        private const float NumBestTargetTicks = 3f;

        private const float NumLockHexSegs = 3f;

        private const float DirectionAntsPeriodWorld = 200f;

        private const float DirectionAntsFadeIntervalScreen = 200f;

        private const float DirectionAntsMinorRadiusWorld = 100f;

        private const float DirectionAntsMajorRadiusScreenPercentage = 0.6f;

        private const float LockRadiusVehicle = 45f;

        private const float LockRadiusSensorHit = 35f;

        private const float LockTextOffset = 30f;

        private const float LockTextOffsetUp = 0f;

        private const float RecentlyOnScreenTickLingerDurationInSeconds = 1.5f;

        private const float VehicleMaxSize = 110f;

        private const float ScreenBorderSize = 10f;

        #endregion Tuning

        // ---------------------------------------------------------------
        // PRIVATE STATE
        // ---------------------------------------------------------------

        #region Private State

        //
        // Data we reference but don't contain
        //
        private Vehicle mVehicle;

        private World mWorld;

        //
        // SHIT WE OWN
        //

        // Textures
        private Texture2D mAmmoBulletsTexture;

        private Texture2D mAmmoMissileTexture;

        private Texture2D mAmmoShellsTexture;

        private Texture2D mAmmoSmallShellsTexture;

        private Texture2D mAmmoPacketsTexture;

        private Texture2D mAmmoFlaresTexture;

        private Texture2D mAmmoChargesTexture;

        private Texture2D mTeamIndicatorTexture;

        private Texture2D mTeamIndicatorMothershipTexture;

        private Texture2D mTeamIndicatorHomeTexture;

        private Texture2D mTeamIndicatorTargetTexture;

        private Texture2D mTeamIndicatorMissileTexture;

        private Texture2D mOffScreenArrowTexture;

        private Texture2D mLockWordTexture;

        private Texture2D mOutWordTexture;

        private Texture2D mActiveLockTickTexture;

        private Texture2D mHeartBeatTexture;

        private Texture2D mHUDStatusBorderTexture;

        private Texture2D mHUDLowerRightTexture;

        private Texture2D mHUDLowerRightGrubTexture;

        private Texture2D mHUDStretchyThinLineTexture;

        private Texture2D mHUDLeftRampUpTexture;

        private Texture2D mHUDLeftStretchyThickLineTexture;

        private Texture2D mHUDThickLineEndCapTexture;

        private Texture2D mBlackTexture;

        private Texture2D mDirectionAntTexture4;

        private Texture2D mDirectionAntTexture3;

        private Texture2D mDirectionTexture;

        private Texture2D mAngleOfAttackMarkerTexture;

        private Texture2D mCurrentBestTargetTexture;

        private Texture2D mAirspaceCaution;

        private Texture2D mAirspaceDanger;

        private Texture2D mChatBubble;
        private Texture2D mBuildBubble;

        private Texture2D mNorthBlip;
        
        private SpriteFont mGenericFont;

        private SpriteFont mSmallFont;

        private SpriteFont mMediumNumberFont;

        // Let's practice using classes we created...
        private StretchyBox mInfoBackdrop;

        private StretchyBox mHUDBoxBackdrop;

        private StretchyLine mSlantyBackdrop;

        // Lines - not worth loading in their own manager, because they're the Only Lines and
        // they don't get sharedfor now
        private LINE mLockOnLine;

        // We keep track of the mouse, which is necessary for mouse aiming, and also for mouse
        // picking for target selection on the screen.
        private Vector2 mMouseWorldCoords;

        private Vector2 mMouseScreenCoords;

        // The current best target is some component, that we are locking on to, or maybe we will
        // lock onto it if we shoot. This is used to draw the lock-on graphics and show some status
        // for this component in the HUD.
        private LockOnAbleComponent mCurrentBestTarget;

        private Component mLastBestTarget;

        // Variables for the heartbeat to slowly fade
        private float mHeartBeatAlpha;

        private bool mNeedHeartBeat;

        private TimeSpan mLastHeartBeatTime;
             
        private float mDirectionAntsSpacingProgressWorld;

        private TimeSpan mCurrentBestTargetLastFound;

        private bool mHaveNoAmmoTypes;

        // For calculating Gs
        private float mCurrentGs;

        private float mCurrentSpeed;

        private float mPeakGs;

        private TimeSpan mLastPollTimeGs;

        private TimeSpan mLastHoldTimeGs;

        private TimeSpan mLastPollTimeS;

        
        private TimeSpan mPollPeriodGs = Utility.GetTimeSpanInSeconds(.25f);

        private TimeSpan mHoldPeriodGs = Utility.GetTimeSpanInSeconds(3.0f);

        private TimeSpan mPollPeriodS = Utility.GetTimeSpanInSeconds(.1f);

        private float mAllTimePeakGs = 1.0f;

        // Lock-on-to-missile graphic vars
        private float mLockThrobProgress;

        private float mLockHexThrobProgress;

        private float mLockHexTiltTheta;

        private float mLockHexThrobTheta;

        private float mLockHexShrinkProgress;

        private TimeSpan mLastLockTime;

        private TimeSpan mLastMissileFiredTime;

        private int mLockHexSegment;

        private Texture2D mPingingTexture;

        // Active lock tick guides
        private float mActiveLockTheta;

        // We need a list of hits for lockon-able things
        private List<LockOnAbleComponent> mLockOnAbleHits;

        // Status alpha for when the status UI slams its fist on the table from connecting to the
        // server
        private float mSystemStatusAlpha;

        private bool mNeedRefreshSystemStatus = true;

        private TimeSpan mLastRefreshSystemStatus;

        // Our little sensor ticks need to throb as they slide in and out of view
        private float mSensorTicksThrobProgress;

        // The width of the chunk that connects the hud frame to the ammo
        private float mAmmoConnectorWidth = 0.0f;

        // Remember if a fresh lock happened
        private bool mFreshLockHappened = false;

        // Some annoying alarm that goes off when you come close to death
        private TimeSpan mLastCritAlarmPlayed;

        private TimeSpan mLastCritAlarmPeriodS = Utility.GetTimeSpanInSeconds(.7f);

        // Redeploy message
        private TimeSpan mRedeployMessageTimeStamp;

        private RedeployMessageState mRedeployMessageState;

        private float mRedeployMessageAlpha;

        private TimeSpan mRedeployMessageTransitionDuration = Utility.GetTimeSpanInSeconds(.5f);

        private Label mRedeployCheckInLabel;

        private Label mRedeployCountDownLabel;
        #endregion State

        // ---------------------------------------------------------------
        // GLOBAL SCOPE
        // ---------------------------------------------------------------

        #region Accessors

        #region Useful colors

        public static Color FodderTickColor = new Color(150, 150, 150, 255);

        public static Color AmmoColor = new Color(255, 255, 190, 220);

        public static Color AmmoOutColor = new Color(130, 130, 130, 140);

        public static Color AmmoTextColor = new Color(255, 255, 103, 255);

        public static Color BackdropColor = new Color(0, 0, 0, 100);

        public static Color HUDTextColor = new Color(255, 255, 103, 255);
        
        public static Color HeartBeatColor = new Color(222, 21, 0, 60);

        private static Vector2 MaxStatusGraphicDims = new Vector2(95, 95);

        #endregion Colors

        // The users vehicle, so that we know when we're supposed to see HUD information or not.
        // If it's null we know to spectate
        public Vehicle Vehicle
        {
            get { return mVehicle; }
            set { mVehicle = value; }
        }

        // Access to the world
        public World World
        {
            get { return mWorld; }
            set { mWorld = value; }
        }

        #endregion Accessors

        public HUD()
        {
            // ---------------------------------------------------------------
            // Initialize theliteral like things
            //

            mMouseWorldCoords = Vector2.Zero;

            mMouseScreenCoords = Vector2.Zero;

            // Make this list early
            mLockOnAbleHits = new List<LockOnAbleComponent>();

            // ---------------------------------------------------------------
            // Load up some Graphic shit that we own
            //

            // Fonts
            mGenericFont = Utility.LoadFont("colinsfont");

            mSmallFont = Utility.LoadFont("smallfont");

            mMediumNumberFont = Utility.LoadFont("mediumnumbersfont");

            // Now Textures
            mBlackTexture = Utility.LoadTexture("white");

            // Now Lines
            mLockOnLine = new LINE("blade_end_line", true);

            mLockOnLine.LoadContent();

            // Team indicator
            mTeamIndicatorTexture = Utility.LoadTexture("team_indicator");

            // Team indicator for the mothership
            mTeamIndicatorMothershipTexture = Utility.LoadTexture("team_indicator_mothership");

            mTeamIndicatorTargetTexture = Utility.LoadTexture("team_indicator_target");

            mTeamIndicatorHomeTexture = Utility.LoadTexture("team_indicator_home");

            mTeamIndicatorMissileTexture = Utility.LoadTexture("team_indicator_missile");

            mOffScreenArrowTexture = Utility.LoadTexture("self_off_screen_arrow");

            // Stretch me outs
            mInfoBackdrop = new StretchyBox("tight_round_box");

            mInfoBackdrop.LoadContent();

            mSlantyBackdrop = new StretchyLine("tight_slanty_box");

            mSlantyBackdrop.LoadContent();

            mHUDBoxBackdrop = new StretchyBox("fourpx_round_box");

            mHUDBoxBackdrop.LoadContent();

            // The little parts of the hud
            mHUDStatusBorderTexture = Utility.LoadTexture("status_border");

            mHUDLowerRightTexture = Utility.LoadTexture("hud_backdrop_lowerright");

            mHUDLowerRightGrubTexture = Utility.LoadTexture("hud_backdrop_lowerright_grubs");

            mHUDStretchyThinLineTexture = Utility.LoadTexture("hud_backdrop_stretchythinline");

            mHUDLeftRampUpTexture = Utility.LoadTexture("hud_backdrop_leftrampup");

            mHUDLeftStretchyThickLineTexture = Utility.LoadTexture("hud_backdrop_leftstretchythickline");

            mHUDThickLineEndCapTexture = Utility.LoadTexture("hud_backdrop_thicklineendcap");

            // Direction ants and extra an clut
            mDirectionAntTexture4 = Utility.LoadTexture("ant4");

            mDirectionAntTexture3 = Utility.LoadTexture("ant3");

            mAngleOfAttackMarkerTexture = Utility.LoadTexture("angle_of_attack_marker");

            mDirectionTexture = Utility.LoadTexture("direction");

            mNorthBlip = Utility.LoadTexture("north_blip");

            // Current Target texture
            mCurrentBestTargetTexture = Utility.LoadTexture("currentbesttarget_tick");

            // Active lock texture
            mActiveLockTickTexture = Utility.LoadTexture("activelock_tick");

            // Ammo textures
            mAmmoShellsTexture = Utility.LoadTexture("ammo_readout_shells");

            mAmmoSmallShellsTexture = Utility.LoadTexture("ammo_readout_smallshells");

            mAmmoBulletsTexture = Utility.LoadTexture("ammo_readout_bullets");

            mAmmoPacketsTexture = Utility.LoadTexture("ammo_readout_packets");

            mAmmoChargesTexture = Utility.LoadTexture("ammo_readout_charges");

            mAmmoFlaresTexture = Utility.LoadTexture("ammo_readout_flares");

            mAmmoMissileTexture = Utility.LoadTexture("ammo_readout_missile");

            mLockWordTexture = Utility.LoadTexture("lock_word");

            mOutWordTexture = Utility.LoadTexture("out_word");

            // Heartbeat texture
            mHeartBeatTexture = Utility.LoadTexture("heartbeat_circle");

            // Ping circle for ping
            mPingingTexture = Utility.LoadTexture("shockwave");

            // Airspace indicators
            mAirspaceCaution = Utility.LoadTexture("airspace_caution");

            mAirspaceDanger = Utility.LoadTexture("airspace_danger");

            // Chat bubbles
            mChatBubble = Utility.LoadTexture("chat_bubble");
            mBuildBubble = Utility.LoadTexture("build_bubble");

            // ---------------------------------------------------------------
            // Post me-outs
            //

            // Our little redeploy message
            mRedeployCheckInLabel = new Label(Utility.ScreenCenter + new Vector2(0, 200), 1000, WrapMode.Unbounded, "moirebold", Color.White);

            mRedeployCheckInLabel.CenterText = true;

            mRedeployCheckInLabel.Shadow = true;
            
            mRedeployCheckInLabel.Text = "Press any key or button to deploy...";

            // Our countdown one also
            mRedeployCountDownLabel = new Label(Utility.ScreenCenter + new Vector2(0, 200), 1000, WrapMode.Unbounded, "moirebold", Color.White);

            mRedeployCountDownLabel.Shadow = true;

            mRedeployCountDownLabel.CenterText = true;
        }

        // ---------------------------------------------------------------
        // INTERFACE TO EXTERNS
        // ---------------------------------------------------------------

        #region Externs (Update and Draw)

        // Currently, where the HUD does its work...
        public void Update( GameTime gameTime )
        {
            if (Vehicle != null)
            {
                // Status refreshes
                if (mNeedRefreshSystemStatus)
                {
                    mNeedRefreshSystemStatus = false;

                    mLastRefreshSystemStatus = gameTime.TotalGameTime;
                }

                // The HUD is tracking scans of different components, so that it can decide who is the best
                // target to aim over and designate.
                PickTargetForPlayer();

                // Once its selected the best target, we let the players vehicle know, it may care for weapons
                // purposes.
                if (mCurrentBestTarget != null)
                {
                    Vehicle.CurrentBestTarget = mCurrentBestTarget.OriginatingComponent;
                }
                else
                {
                    Vehicle.CurrentBestTarget = null;
                }

                // Heart beat
                if (mNeedHeartBeat)
                {
                    // We wait to set the last HB time to avoid the race condition where we tell the HUD to heartbeat
                    // before the times are properly aligned
                    mNeedHeartBeat = false;

                    mLastHeartBeatTime = gameTime.TotalGameTime;
                }

                float lHeartBeat;

                if (gameTime.TotalGameTime.TotalSeconds > 1.4f)
                {
                    // Heartbeat fade: alpha starts at 1 on a beat and falls along a Hermite curve
                    // to 0 about 1.43 s later (0.7 per second, clamped to 0..1). The first 1.4 s
                    // of game time are skipped, so mLastHeartBeatTime at zero does not flash a
                    // beat on startup.
                    lHeartBeat = .7f * ((float)gameTime.TotalGameTime.TotalSeconds - (float)mLastHeartBeatTime.TotalSeconds);

                    lHeartBeat = MathHelper.Clamp(lHeartBeat, 0, 1);

                    mHeartBeatAlpha = MathHelper.Hermite(1, 0, 0, 0, lHeartBeat);
                }

                if (Vehicle.IsMaxHealth)
                {
                    // Shut the heartbeat off if the player moves back out to full health range
                    mHeartBeatAlpha = 0;
                }

                // if we are reeeeaaaaal low, heartbeat faster
                if (Vehicle.IsCriticalHealth &&
                   gameTime.TotalGameTime > mLastHeartBeatTime + Utility.GetTimeSpanInSeconds(2.2f))
                {
                    mLastHeartBeatTime = gameTime.TotalGameTime;
                }


                // Lock ons
                mLockThrobProgress += (float)gameTime.ElapsedGameTime.TotalSeconds * 2.5f;

                // The throb is a 0..1 sawtooth that wraps every 0.4 s (2.5 per second). The ping
                // ring and the missile readout's lock colour both read it as a phase.
                mLockThrobProgress = Utility.Wrap( mLockThrobProgress, 0, 1 );

                mLockHexTiltTheta += (float)gameTime.ElapsedGameTime.TotalSeconds * 1.3f;

                // If we just fired a missile in the last .28 seconds, freak out
                if (gameTime.TotalGameTime < mLastMissileFiredTime + Utility.GetTimeSpanInSeconds(.28f))
                {
                    mLockHexTiltTheta += (float)gameTime.ElapsedGameTime.TotalSeconds * -6f;
                }

                mLockHexThrobProgress += (float)gameTime.ElapsedGameTime.TotalSeconds * 10f; // Finish segments in .1 seconds

                // Time to advance a segment
                if (mLockHexThrobProgress > 1)
                {
                    mLockHexThrobProgress = 0;

                    mLockHexSegment--;

                    mLockHexSegment = Utility.Wrap(mLockHexSegment, 0, (int)NumLockHexSegs - 1);
                }

                mLockHexThrobTheta += (float)gameTime.ElapsedGameTime.TotalSeconds * 20f;

                mActiveLockTheta += (float)gameTime.ElapsedGameTime.TotalSeconds * 4f;

                // Did a fresh new lock just happen?
                if (CurrentBestTarget != mLastBestTarget)
                {
                    mCurrentBestTargetLastFound = gameTime.TotalGameTime;
                }

                // Reset every frame, so the flag is true only on the frame the target changes.
                // DrawPlayerInfo plays the lock sound on that one frame.
                mFreshLockHappened = false;

                // Any time we change targets, the hex part has to restart
                if (CurrentBestTarget != mLastBestTarget)
                {
                    mLockHexShrinkProgress = 0;

                    mLastLockTime = gameTime.TotalGameTime;

                    // Don't let it start in the same place
                    mLockHexTiltTheta = Utility.GetRandomAngle();

                    // If a new lock just happened, then we want
                    // a sound effect.
                    if (mCurrentBestTarget != null && Vehicle.HasLockingWeapons)
                    {
                        // We don't play the sound yet because we may not be locked yet

                        mFreshLockHappened = true;
                    }
                }

                // Exponential ease toward 1: each frame covers 6*dt of the remaining gap. At 60
                // fps that is about 10% of the gap per frame, so most of the shrink is done within
                // half a second.
                mLockHexShrinkProgress += (1 - mLockHexShrinkProgress) * 6 * (float)gameTime.ElapsedGameTime.TotalSeconds;

                // Sensor ticks
                mSensorTicksThrobProgress += (float)gameTime.ElapsedGameTime.TotalSeconds * 3.5f;

                // The throb grows at 3.5 rad/s. It is trimmed as an angle because
                // DrawAndRegisterSensorTick feeds it to Math.Sin.
                mSensorTicksThrobProgress = Utility.TrimAngle(mSensorTicksThrobProgress);

                // Direction ants
                mDirectionAntsSpacingProgressWorld += (float)gameTime.ElapsedGameTime.TotalSeconds * Vehicle.CoreComponent.TotalVelocity.Y;

                mDirectionAntsSpacingProgressWorld = Utility.Wrap( mDirectionAntsSpacingProgressWorld, 0, DirectionAntsPeriodWorld);

                // SYSTEMS status graphic
                mSystemStatusAlpha = 2.0f - .3f * ((float)gameTime.TotalGameTime.TotalSeconds - (float)mLastRefreshSystemStatus.TotalSeconds);

                mSystemStatusAlpha = MathHelper.Clamp( mSystemStatusAlpha, 0, 1 );

                mSystemStatusAlpha = MathHelper.Hermite(0, 0, 1, 0, mSystemStatusAlpha );

                mSystemStatusAlpha = 1;

                // The crit alarm for when the player is near death
                if (Vehicle.Alive && Vehicle.IsCriticalHealth && gameTime.TotalGameTime > mLastCritAlarmPlayed + mLastCritAlarmPeriodS)
                {
                    mLastCritAlarmPlayed = gameTime.TotalGameTime;

                    GimbalGameManager.SoundManager.Play("crit_alarm");
                }

                // Last update so we know for next frame if its diff or not
                mLastBestTarget = CurrentBestTarget;
            }  
            
            // Handle the respawn re-entry UI
            if (Vehicle != null)
            {
                UpdateRedeployNotification( gameTime );
            }
        }

        // Let info need to drive a notification
        private void UpdateRedeployNotification(GameTime gameTime)
        {
            // Keep clocking the labels...
            mRedeployCheckInLabel.Update( gameTime );

            mRedeployCountDownLabel.Update( gameTime );

            // First set the alpha
            mRedeployCheckInLabel.Color = new Color( 1, 1, 1, mRedeployMessageAlpha );

            mRedeployCountDownLabel.Color = new Color( 1, 1, 1, mRedeployMessageAlpha );

            // Set up shit if we are wating to respawn
            if (Vehicle.OwnerPlayer.WaitingForRespawn)
            {
                // Build our string
                TimeSpan iempTimeSpan = Vehicle.OwnerPlayer.TimeTillRespawn;

                if (iempTimeSpan.TotalSeconds > 0)
                {
                    mRedeployCountDownLabel.Text = "Deploying in " + Utility.FormatTimeForSeconds( Vehicle.OwnerPlayer.TimeTillRespawn );
                }
                else
                {
                    // Hope this doesnt leak through...
                    mRedeployCountDownLabel.Text = "Deploying...";
                }
            }

            // At any point, if we are not waiting to deploy, no message
            if (!Vehicle.OwnerPlayer.WaitingForRespawn)
            {
                mRedeployMessageState = RedeployMessageState.NotDeadYet;
            }

            // Act over the states...
            if (mRedeployMessageState == RedeployMessageState.NotDeadYet)
            {
                // Reset this if we are alive
                mRedeployMessageAlpha = 0;

                mRedeployCheckInLabel.Hide = true;

                mRedeployCountDownLabel.Hide = true;

                // If we just killed. go to state to start things on the next check
                if (Vehicle.OwnerPlayer.WaitingForRespawn)
                {
                    if (Vehicle.OwnerPlayer.RespawnsLeft > 0)
                    {
                        mRedeployMessageState = RedeployMessageState.InitialDelay;
                    }
                    else
                    {
                        mRedeployMessageState = RedeployMessageState.OutOfRespawns;
                    }

                    mRedeployMessageTimeStamp = gameTime.TotalGameTime;
                }
            }
            else if (mRedeployMessageState == RedeployMessageState.InitialDelay)
            {
                TimeSpan empTimeSinceDeath = gameTime.TotalGameTime - mRedeployMessageTimeStamp;

                // The transition duration is doubled, so the initial delay is 1 s with the 0.5 s
                // duration.
                float lProg = (float)(empTimeSinceDeath.TotalSeconds / (mRedeployMessageTransitionDuration.TotalSeconds * 2));

                if (lProg >= 1)
                {
                    mRedeployMessageState = RedeployMessageState.CheckInIn;

                    mRedeployMessageTimeStamp = gameTime.TotalGameTime;
                }

                // Also we never need to check in in the way the regular update goes so if we are waiting to respawn
                // and we already checked in, we have to go to the countdown in state which is the same transition as
                // the checkin out state except we act at the beginning of the clock
                if (Vehicle.OwnerPlayer.PlayerHasCheckedInForRespawn)
                {
                    mRedeployMessageState = RedeployMessageState.CountDownIn;

                    mRedeployMessageTimeStamp = gameTime.TotalGameTime;
                }
            }
            else if (mRedeployMessageState == RedeployMessageState.CheckInIn)
            {
                TimeSpan empTimeSinceDeath = gameTime.TotalGameTime - mRedeployMessageTimeStamp;

                // Tripled duration: the check-in prompt fades in over 1.5 s.
                float lProg = (float)(empTimeSinceDeath.TotalSeconds / (mRedeployMessageTransitionDuration.TotalSeconds * 3));

                mRedeployMessageAlpha = Utility.FuncHermiteUp(lProg);

                mRedeployCheckInLabel.Hide = false;

                mRedeployCountDownLabel.Hide = true;

                if (lProg >= 1)
                {
                    mRedeployMessageState = RedeployMessageState.CheckInHold;

                    mRedeployMessageTimeStamp = gameTime.TotalGameTime;
                }

                // Also we never need to check in in the way the regular update goes so if we are waiting to respawn
                // and we already checked in, we have to go to the countdown in state which is the same transition as
                // the checkin out state except we act at the beginning of the clock
                if (Vehicle.OwnerPlayer.PlayerHasCheckedInForRespawn)
                {
                    mRedeployMessageState = RedeployMessageState.CountDownIn;

                    mRedeployMessageTimeStamp = gameTime.TotalGameTime;
                }
            }
            else if (mRedeployMessageState == RedeployMessageState.CheckInHold)
            {
                // NOTE: we could calc here, but we want to jump to whatever state out we should be in
                mRedeployMessageAlpha = 1;

                mRedeployCheckInLabel.Hide = false;

                mRedeployCountDownLabel.Hide = true;

                if (Vehicle.OwnerPlayer.PlayerHasCheckedInForRespawn)
                {
                    mRedeployMessageState = RedeployMessageState.CheckInOut;

                    mRedeployMessageTimeStamp = gameTime.TotalGameTime;
                }

                // Also check in on the state of the player, incase the host has assumed us all checked in and wants to start us
                if (Vehicle.OwnerPlayer.PlayerHasCheckedInForRespawn)
                {
                    mRedeployMessageState = RedeployMessageState.CheckInOut;

                    mRedeployMessageTimeStamp = gameTime.TotalGameTime;
                }
            }
            else if (mRedeployMessageState == RedeployMessageState.CheckInOut)
            {
                TimeSpan empTimeSinceDeath = gameTime.TotalGameTime - mRedeployMessageTimeStamp;

                float lProg = (float)(empTimeSinceDeath.TotalSeconds / mRedeployMessageTransitionDuration.TotalSeconds);

                mRedeployMessageAlpha = Utility.FuncHermiteDown(lProg);

                mRedeployCheckInLabel.Hide = false;

                mRedeployCountDownLabel.Hide = true;

                if (lProg >= 1)
                {
                    mRedeployMessageState = RedeployMessageState.CountDownIn;

                    mRedeployMessageTimeStamp = gameTime.TotalGameTime;
                }
            }
            else if (mRedeployMessageState == RedeployMessageState.CountDownIn)
            {
                float lProg = (float)((gameTime.TotalGameTime - mRedeployMessageTimeStamp).TotalSeconds / mRedeployMessageTransitionDuration.TotalSeconds);

                mRedeployMessageAlpha = Utility.FuncHermiteUp(lProg);

                mRedeployCheckInLabel.Hide = true;

                mRedeployCountDownLabel.Hide = false;

                if (lProg >= 1)
                {
                    mRedeployMessageState = RedeployMessageState.CountDownHold;

                    mRedeployMessageTimeStamp = gameTime.TotalGameTime;
                }
            }
            else if (mRedeployMessageState == RedeployMessageState.CountDownHold)
            {
                // NOTE: we could calc here, but we want to jump to whatever state out we should be in
                mRedeployMessageAlpha = 1;

                mRedeployCheckInLabel.Hide = true;

                mRedeployCountDownLabel.Hide = false;

                if (!Vehicle.OwnerPlayer.WaitingForRespawn)
                {
                    mRedeployMessageState = RedeployMessageState.NotDeadYet;

                    mRedeployMessageTimeStamp = gameTime.TotalGameTime;
                }
            }
            else if (mRedeployMessageState == RedeployMessageState.OutOfRespawns)
            {
                mRedeployMessageAlpha = 1;

                mRedeployCheckInLabel.Hide = true;

                mRedeployCountDownLabel.Hide = true;

                // see if we got em
                if (Vehicle.OwnerPlayer.WaitingForRespawn && Vehicle.OwnerPlayer.RespawnsLeft > 0)
                {
                    mRedeployMessageState = RedeployMessageState.InitialDelay;

                    mRedeployMessageTimeStamp = gameTime.TotalGameTime;
                }
            }

            // Just force a hide if we are spectating, because we WANT to deploy when we are spectating, just screw the **** up
            // if we use m_bCheckIn
            if (mVehicle.OwnerPlayer.IsSpectating)
            {
                mRedeployCheckInLabel.Hide = true;

                mRedeployCountDownLabel.Hide = true;
            }
        }

        // Collect off player inputs for this stuff
        public void ApplyInputs(KeyboardState inKeys, BririniaPadState inButtons, MouseState inMouse)
        {          
            // Must resolve in reverse order than Draw occurs
            mMouseWorldCoords = Vector2.Transform(new Vector2(inMouse.X, inMouse.Y), mWorld.Camera.GetInvertedCameraTransform(0));

            mMouseScreenCoords = new Vector2(inMouse.X, inMouse.Y);
        }

        // Slow down cause I do some fancy shit
        public void PickTargetForPlayer()
        {
            Component lComponent;

            Vector2 lCoords;

            float lAlpha;

            float lDist;

            float lMag;

            float lStoringAlpha;

            float PickTargetScreenRadius0 = CurrentPickScreenRadius;

            // Cleared every call, so a target that leaves the radius or dies is dropped on the
            // same frame.
            mCurrentBestTarget = null;

            lAlpha = 0.0f;

            // If we are dead, select from all vehicles
            if (!Vehicle.Alive)
            {
                foreach (Vehicle lVehicle in World.Vehicles)
                {
                    if (lVehicle.ClippingType == ClippingType.Vehicle || lVehicle.ClippingType == ClippingType.Missile || lVehicle.ClippingType == ClippingType.Mothership)
                    {
                        if (!lVehicle.OwnerPlayer.IsSpectating)
                        {
                            lComponent = lVehicle.CoreComponent;

                            lCoords = Vector2.Transform(lComponent.AbsolutePosition, World.Camera.GetCameraTransform(0));

                            // Calculate a distance from mouse coords
                            lMag = (lCoords - mMouseScreenCoords).Length();

                            if (Utility.IsOnScreen(lCoords) && lMag < PickTargetScreenRadius0 && lComponent.Alive)
                            {
                                lMag = MathHelper.Clamp(lMag, 0.000001f, float.MaxValue);

                                lDist = (1 / lMag) * HUD.EnemyPickWeight;

                                if (lDist > lAlpha)
                                {
                                    lAlpha = lDist;

                                    mCurrentBestTarget = new LockOnAbleComponent(lComponent, lCoords, false, lVehicle.OwnerPlayer.Team == Vehicle.OwnerPlayer.Team);
                                }
                            }
                        }
                    }
                }

                // Must also check the sensor hits
                foreach (LockOnAbleComponent lHit in mLockOnAbleHits)
                {
                    lMag = (lHit.ScreenPosition - mMouseScreenCoords).Length();

                    if (lMag < HUD.TargetPickScreenRadius && lHit.OriginatingComponent.Alive)
                    {
                        lMag = MathHelper.Clamp(lMag, 0.000001f, float.MaxValue);

                        lDist = (1 / lMag) * HUD.SensorHitPickWeight;

                        if (lDist > lAlpha)
                        {
                            lAlpha = lDist;

                            mCurrentBestTarget = lHit;
                        }
                    }
                }
            }
            // Otherwise, only from the sensor data
            else
            {
                lComponent = Vehicle.CoreComponent;

                lCoords = Vector2.Transform(lComponent.AbsolutePosition, World.Camera.GetCameraTransform(0));

                lMag = (lCoords - mMouseScreenCoords).Length();

                // The player's own vehicle only counts within 30% of the pick radius and at a low
                // weight, so it rarely wins over others nearby.
                if (Utility.IsOnScreen(lCoords) && lMag < PickTargetScreenRadius0 * .3f && lComponent.Alive)
                {
                    lMag = MathHelper.Clamp(lMag, 0.000001f, float.MaxValue);

                    lDist = (1 / lMag) * HUD.SelfPickWeight;

                    if (lDist > lAlpha)
                    {
                        lAlpha = lDist;

                        mCurrentBestTarget = new LockOnAbleComponent(lComponent, lCoords, false, true);
                    }
                }
                
                // Enemies come from the team's shared sensor data, but enemy missiles come from
                // this vehicle's own sensors. Only confirmed returns are pickable.
                foreach (SensorReturn lEnemy in Vehicle.OwnerPlayer.Team.SensorData.KnownEnemies)
                {
                    if (lEnemy.IsConfirmed)
                    {
                        lComponent = lEnemy.TargetComponent;

                        lCoords = Vector2.Transform(lComponent.AbsolutePosition, World.Camera.GetCameraTransform(0));

                        lMag = (lCoords - mMouseScreenCoords).Length();

                        if (Utility.IsOnScreen(lCoords) && lMag < PickTargetScreenRadius0 && lComponent.Alive)
                        {
                            lMag = MathHelper.Clamp(lMag, 0.000001f, float.MaxValue);

                            lDist = (1 / lMag) * HUD.EnemyPickWeight;

                            if (lDist > lAlpha)
                            {
                                lAlpha = lDist;

                                mCurrentBestTarget = new LockOnAbleComponent(lComponent, lCoords, false, false);
                            }
                        }
                    }
                }

                foreach (SensorReturn lEnemy in Vehicle.SensorData.KnownEnemyMissiles)
                {
                    if (lEnemy.IsConfirmed)
                    {
                        lComponent = lEnemy.TargetComponent;

                        lCoords = Vector2.Transform(lComponent.AbsolutePosition, World.Camera.GetCameraTransform(0));

                        lMag = (lCoords - mMouseScreenCoords).Length();

                        if (Utility.IsOnScreen(lCoords) && lMag < PickTargetScreenRadius0 && lComponent.Alive)
                        {
                            lMag = MathHelper.Clamp(lMag, 0.000001f, float.MaxValue);

                            lDist = (1 / lMag) * HUD.MissilePickWeight;

                            if (lDist > lAlpha)
                            {
                                lAlpha = lDist;

                                mCurrentBestTarget = new LockOnAbleComponent(lComponent, lCoords, false, false);
                            }
                        }
                    }
                }

                // Allied hits - we use the guy we're talking to's team
                foreach (SensorReturn lFriend in Vehicle.OwnerPlayer.Team.SensorData.KnownFriends)
                {
                    lComponent = lFriend.TargetComponent;

                    // Skips our own core here because it is already scored above with its lower
                    // self weight.
                    if (lComponent != Vehicle.CoreComponent)
                    {
                        lCoords = Vector2.Transform(lComponent.AbsolutePosition, World.Camera.GetCameraTransform(0));

                        lMag = (lCoords - mMouseScreenCoords).Length();

                        if (Utility.IsOnScreen(lCoords) && lMag < PickTargetScreenRadius0 && lComponent.Alive)
                        {
                            lMag = MathHelper.Clamp(lMag, 0.000001f, float.MaxValue);

                            lDist = (1 / lMag) * HUD.FriendPickWeight;

                            if (lDist > lAlpha)
                            {
                                lAlpha = lDist;

                                mCurrentBestTarget = new LockOnAbleComponent(lComponent, lCoords, false, true);
                            }
                        }
                    }
                }

                // Friendly missile hits
                foreach (SensorReturn lMissile in Vehicle.SensorData.KnownFriendlyMissiles)
                {
                    lComponent = lMissile.TargetComponent;

                    lCoords = Vector2.Transform(lComponent.AbsolutePosition, World.Camera.GetCameraTransform(0));

                    lMag = (lCoords - mMouseScreenCoords).Length();

                    if (Utility.IsOnScreen(lCoords) && lMag < PickTargetScreenRadius0 && lComponent.Alive)
                    {
                        lMag = MathHelper.Clamp(lMag, 0.000001f, float.MaxValue);

                        lDist = (1 / lMag) * HUD.FriendlyMissilePickWeight;

                        if (lDist > lAlpha)
                        {
                            lAlpha = lDist;

                            mCurrentBestTarget = new LockOnAbleComponent(lComponent, lCoords, false, true);
                        }
                    }
                }

                // Must also check the sensor hits
                foreach (LockOnAbleComponent lHit in mLockOnAbleHits)
                {
                    lMag = (lHit.ScreenPosition - mMouseScreenCoords).Length();

                    if (lMag < HUD.TargetPickScreenRadius && lHit.OriginatingComponent.Alive)
                    {
                        lMag = MathHelper.Clamp(lMag, 0.000001f, float.MaxValue);

                        lStoringAlpha = (1 / lMag) * HUD.SensorHitPickWeight;

                        if (lStoringAlpha > lAlpha)
                        {
                            lAlpha = lStoringAlpha;

                            mCurrentBestTarget = lHit;
                        }
                    }
                }
            }
        }

        // Draw some shit just for fuhn
        private LockOnAbleComponent DrawAndRegisterSensorTick(GameTime gameTime,
                                                              SpriteBatch spriteBatch,
                                                              Component comp,
                                                              Color desiredColor,
                                                              bool isMyTeam)
        {
            Vector2 fTeam0Pos;

            Vector2 fScreen0Coords;

            Vector2 fDir0;

            Vector2 fStoringScreen;

            Vector2 fLoc0;

            Vector2 fWorldPart;

            bool fShouldDraw;

            bool fShouldDraw2 = false;

            bool fLingering = false;

            float fTransparency0 = 0;


            // The screen centre with a small pixel nudge. The north blip uses the same origin, so
            // both lines meet at one point.
            fTeam0Pos = Utility.ScreenCenter + new Vector2( 2, -2 );

            fScreen0Coords = Vector2.Transform(comp.AbsolutePosition, World.Camera.GetCameraTransform(0));

            // Get our direction - normalize it
            fDir0 = fTeam0Pos - fScreen0Coords;

            fDir0 = Utility.SafeNormalize(fDir0);

            // Rotate it by the camera's angle so it lies along the right diection for our camera
            fDir0 = Vector2.Transform(fDir0, Matrix.CreateRotationZ(World.Camera.Physics.Angle));

            // Add it to our position to get a world coords approximation of a point out from our ship +ant
            fWorldPart = fDir0 * (MathHelper.Clamp(comp.OuterRadius, 0, 300) * 0.6f + 8 / World.Camera.ScaleAdjustment);

            fLoc0 = Vector2.Transform(comp.AbsolutePosition + fWorldPart, World.Camera.GetCameraTransform(0));

            // Screen direction from the center out to the tick
            fStoringScreen = fLoc0 - fTeam0Pos;

            // Determine if fScreen0Coords is onscreen
            fShouldDraw = Utility.IsOnScreen(fScreen0Coords);

            fShouldDraw2 = !fShouldDraw;


            // ---------------------------------------------------------------
            // If and only if we are on screen,
            // save off the info in case it goes off screen soon
            //

            // The object was i nview, so update our data in case it moves out of view
            if (!comp.OwnerVehicle.IsInViewAndHasSensorReturn)
            {
                comp.OwnerVehicle.IsInViewAndHasSensorReturnTimestamp = gameTime.TotalGameTime;
            }

            comp.OwnerVehicle.IsInViewAndHasSensorReturn = fShouldDraw;


            // For 1.5 s after a target comes on screen, its tick stays and fades from 1 to 0, so
            // it does not vanish the moment it enters view.
            if (fShouldDraw &&
                (gameTime.TotalGameTime < comp.OwnerVehicle.IsInViewAndHasSensorReturnTimestamp + Utility.GetTimeSpanInSeconds( HUD.RecentlyOnScreenTickLingerDurationInSeconds )) )
            {
                // Calculate our draw alpha based on linger time
                float fAlpha = 1.0f - (float) ( gameTime.TotalGameTime.TotalSeconds - comp.OwnerVehicle.IsInViewAndHasSensorReturnTimestamp.TotalSeconds )
                                            / HUD.RecentlyOnScreenTickLingerDurationInSeconds;                
                // Keep it metered from 0-1
                fTransparency0 = Utility.Curve_HermiteUp( fAlpha );

                fLingering = true;
            }


            // ---------------------------------------------------------------
            // If there was sensor data but we are not on screen (see above), draw the indicator at the edge of the screen
            //

            float fLittleOffset = HUD.ScreenBorderSize;

            // Create a little box around the screen at (0,0) to (screen w,screen h)
            Vector2 fUprLeft = new Vector2(fLittleOffset, fLittleOffset);

            Vector2 fUprRight = new Vector2(Utility.ScreenW - fLittleOffset, fLittleOffset);

            Vector2 fLwrLeft = new Vector2(fLittleOffset, Utility.ScreenH - fLittleOffset);

            Vector2 fLwrRight = new Vector2(Utility.ScreenW - fLittleOffset, Utility.ScreenH - fLittleOffset);

            // Set it to the target at first
            Vector2 fIntersect = Vector2.Zero;

            // R , L , Up, down
            if (Utility.SegmentToSegmentIntersect(fUprLeft, fUprRight, fTeam0Pos, fLoc0, out fIntersect))
            {
                fLoc0 = fIntersect;
            }
            else if (Utility.SegmentToSegmentIntersect(fLwrLeft, fLwrRight, fTeam0Pos, fLoc0, out fIntersect))
            {
                fLoc0 = fIntersect;
            }
            else if (Utility.SegmentToSegmentIntersect(fUprLeft, fLwrLeft, fTeam0Pos, fLoc0, out fIntersect))
            {
                fLoc0 = fIntersect;
            }
            else if (Utility.SegmentToSegmentIntersect(fUprRight, fLwrRight, fTeam0Pos, fLoc0, out fIntersect))
            {
                fLoc0 = fIntersect;
            }

            // Blinking
            Vector2 fD0 = Vehicle.CoreComponent.AbsolutePosition - comp.AbsolutePosition;

            // Phase is offset by distance (1 rad per 300 units), so the blink ripples outward from
            // the player. Missiles multiply the phase by 5 and blink faster.
            float fMod = (mSensorTicksThrobProgress - fD0.Length() / 300);

            // If its a missile, go hella fast
            if (comp.IsMissile)
            {
                fMod *= 5.0f;
            }

            float fMod0 = (float)Math.Sin(fMod) / 2 + .5f;

            // The sine is mapped to 0..1, values under 0.4 are zeroed to give a dark gap, and the
            // result is mapped to 0.4..1. A tick never fully disappears.
            if (fMod0 < .4f)
            {
                fMod0 = 0;
            }

            fMod0 = fMod0 * 0.6f + (0.4f);

            if (fLingering)
            {
                fMod0 *= fTransparency0;
            }


            // ---------------------------------------------------------------
            // If we are the best target for our player, or we are off screen, or any of the other cases, draw it w snap
            //

            if (comp == CurrentBestTarget ||
                comp.IsMotherShip ||
                fShouldDraw2 ||
                fLingering ||
                GimbalGameManager.GimbalInstance.World.Camera.IsScoped ||
                comp is Bririnia.Gimbal.Parts.Mine )
            {
                // If we are match position, commit to the ant right away
                if (CurrentBestTarget != null)
                {
                    float fLngth = (fLoc0 - mCurrentBestTarget.ScreenPosition).Length();

                    if (comp != CurrentBestTarget)
                    {
                        // We do not want to change the size of the ant we're tracking					
                        fMod0 *= MathHelper.Clamp(fLngth / CurrentPickScreenRadius, .1f, 1f);
                    }
                }

                Color desiredColor0 = new Color(desiredColor.R, desiredColor.G, desiredColor.B, (byte)(desiredColor.A * fMod0));

                if (comp.OwnerPlayer.Team.Mothership != null && comp == comp.OwnerPlayer.Team.Mothership.CoreComponent)
                {
                    // Write the mothership a health tag
                    Vector2 lTTT = Utility.ForceLength(-fStoringScreen, 24) * new Vector2(1, .8f);

                    string lHealthDes = comp.OwnerPlayer.Team.Mothership.GetHealthStatusString();

                    spriteBatch.DrawString(mSmallFont, lHealthDes, Utility.CenterText(mSmallFont, fLoc0 + lTTT, lHealthDes, 1.0f), desiredColor0);

                    if (comp.OwnerVehicle == Vehicle.OwnerPlayer.Team.Mothership || Vehicle.OwnerPlayer.IsSpectating)
                    {
                        // Different tick for the mothership
                        spriteBatch.Draw( mTeamIndicatorHomeTexture,
                                          Utility.Snap( fLoc0 ), null, desiredColor0,
                                          0,
                                          new Vector2( 12, 12 ),
                                          1,
                                          SpriteEffects.None, 0 );
                    }
                    else
                    {
                        spriteBatch.Draw(mTeamIndicatorTargetTexture, Utility.Snap(fLoc0), null, desiredColor0, 0, new Vector2(15, 15), 1, SpriteEffects.None, 0);
                    }
                }
                else if (comp.IsMissile)
                {
                    // Missiles get a tick only when they are mines, off screen, or the current
                    // best target.
                    if (comp is Mine || fShouldDraw2 || (mCurrentBestTarget != null && mCurrentBestTarget.OriginatingComponent == comp))
                    {
                        // Different tick for sensor-hit missiles
                        spriteBatch.Draw(mTeamIndicatorMissileTexture, Utility.Snap(fLoc0), null, desiredColor0, 0, new Vector2(8, 8), 1, SpriteEffects.None, 0);
                    }
                }
                else
                {
                    // Draw the tick
                    spriteBatch.Draw(mTeamIndicatorTexture, Utility.Snap(fLoc0), null, desiredColor0, 0, new Vector2(8, 8), 1, SpriteEffects.None, 0);

                    if (isMyTeam || Vehicle.OwnerPlayer.IsSpectating)
                    {
                        if (comp == CurrentBestTarget)
                        {
                            // Write some stinky shit yo over the tick
                            Vector2 lTTT = Utility.ForceLength(-fStoringScreen, 22) * new Vector2(1, .7f);

                            string lHealthDes = comp.OwnerVehicle.GetHealthStatusString();

                            spriteBatch.DrawString(mSmallFont, lHealthDes, Utility.CenterText(mSmallFont, fLoc0 + lTTT, lHealthDes, 1.0f), desiredColor0);
                        }
                    }
                }
            }

            // ---------------------------------------------------------------
            // Do a ping animation on vehicles that have been pinged
            //

            Vector2 lScreen0Coords = fLoc0;

            // Ping animation
            if (comp.OwnerVehicle.IsPinging)
            {
                // The ping ring is drawn only for off-screen ticks. It grows from 10 to 40 px
                // while fading out over each throb cycle.
                if (fShouldDraw2)
                {
                    // Throb it outawards a little bit
                    float lThrobScale = mLockThrobProgress;

                    lThrobScale = MathHelper.Clamp(lThrobScale, 0, 1);

                    float lScalor = lThrobScale * 30 + 10;

                    // Fade it as it throbs outwards
                    Color lMyColor = new Color(comp.OwnerPlayer.Team.GetColor(TeamColorType.LightColor), (byte)(255 - lThrobScale * 255));

                    spriteBatch.Draw(mPingingTexture,
                                     lScreen0Coords,
                                     null,
                                     lMyColor,
                                     0,
                                     new Vector2(128, 128),
                                     lScalor / 90,
                                     SpriteEffects.None,
                                     1);
                }
            }

            // Only off-screen ticks get registered as hits
            if (fShouldDraw2)
            {
                return new LockOnAbleComponent(comp, fLoc0, true, isMyTeam);
            }

            return null;
        }

        // Abstracted chunk of the draw for the player from the methods
        private void DrawPlayerInfo( GameTime gameTime, SpriteBatch spriteBatch, Component comp)
        {
            string fPlayerNameStr = mCurrentBestTarget.OriginatingComponent.OwnerPlayer.Name;

            // If the target is a missile, then set the info tag to the missile type
            if (comp.IsMissile)
            {
                fPlayerNameStr = mCurrentBestTarget.OriginatingComponent.StaticData.DisplayName;
            }

            // Additional data if this guy is a hit
            if (mCurrentBestTarget.IsSensorHit)
            {
                float fDist = (World.Camera.ApparentPosition - mCurrentBestTarget.OriginatingComponent.AbsolutePosition).Length();

                // We want to display it in ~miles
                fPlayerNameStr += " - " + (fDist * 0.00016666666f).ToString("0.0") + " miles";
            }

            Vector2 fLoc0 = mCurrentBestTarget.ScreenPosition;

            float fScale = 1;

            // Shrink if we are a sensor hit
            if (mCurrentBestTarget.IsSensorHit)
            {
                fScale = HUD.SensorHitPickWeight;
            }

            Vector2 fWord0Size = mGenericFont.MeasureString(fPlayerNameStr);

            // We need to position the words depending on which screen quadrant the target is gonna be drawn
            Vector2 fWords0Pos = Vector2.Zero;

            float fSizeOffset = 0; // No longer required to accomodate above tick 

            // The label goes right of targets on the left half and left of targets on the right,
            // keeping it toward the screen centre.
            switch (BestTargetScreenQuadrant)
            {
                case ScreenQuadrant.UpperLeft:
                    fWords0Pos += new Vector2(0, -0);

                    fWords0Pos += new Vector2(0, -fWord0Size.Y / 2);

                    fWords0Pos += new Vector2((HUD.LockTextOffset + fSizeOffset) * fScale, 2);
                    break;
                case ScreenQuadrant.LowerLeft:
                    fWords0Pos += new Vector2(0, 0);

                    fWords0Pos += new Vector2(0, -fWord0Size.Y / 2);

                    fWords0Pos += new Vector2((HUD.LockTextOffset + fSizeOffset) * fScale, 2);
                    break;
                case ScreenQuadrant.UpperRight:
                    fWords0Pos += new Vector2(0, -0);

                    fWords0Pos += new Vector2(-fWord0Size.X, -fWord0Size.Y / 2);

                    fWords0Pos += new Vector2(-(HUD.LockTextOffset + fSizeOffset) * fScale, 2);
                    break;
                case ScreenQuadrant.LowerRight:
                    fWords0Pos += new Vector2(0, 0);

                    fWords0Pos += new Vector2(-fWord0Size.X, -fWord0Size.Y / 2);

                    fWords0Pos += new Vector2(-(HUD.LockTextOffset + fSizeOffset) * fScale, 2);
                    break;
            }

            // Draw the info about the the targetted thing
            Vector2 fStringBackOffset = new Vector2(1, 6);

            float fComeInAlpha = mLockHexShrinkProgress;

            if (!mCurrentBestTarget.IsSensorHit)
            {
                // -fade it in, in case we are ramped up on a snapper
                float lFade = (float)gameTime.TotalGameTime.TotalSeconds - (float)mLastLockTime.TotalSeconds;

                // The name holds fully visible for about 1.4 s after a new lock, then fades out by
                // about 2.9 s (2 - 0.7t). Sensor hits skip this fade.
                lFade = 2f - .7f * lFade;

                lFade = MathHelper.Clamp(lFade, 0, 1);

                lFade = MathHelper.Hermite(0, 0, 1, 0, lFade);

                fComeInAlpha *= lFade;
            }

            Team.GetColor(comp.OwnerPlayer.Team.Num, TeamColorType.HUDColor);

            // Tight box
            mInfoBackdrop.Draw(spriteBatch, Utility.Snap(fLoc0 + fWords0Pos + fStringBackOffset), new Vector2(fWord0Size.X - 2, 14), new Color(Color.Black, .4f * fComeInAlpha));

            spriteBatch.DrawString(mGenericFont, fPlayerNameStr, Utility.Snap(fLoc0 + fWords0Pos), new Color(Color.White, fComeInAlpha), 0, Vector2.Zero, 1, SpriteEffects.None, 1);

            // ---------------------------------------------------------------
            // If our player has a ball w weapons, tell us what weapons we can hit this bitch with
            //

            if (Vehicle.Alive && Vehicle.AmmoManager.HasLockingWeapons)
            {
                // Assemble a string of what is ready
                bool fDoLock = false;

                if (mCurrentBestTarget != null && !mCurrentBestTarget.IsTeammate)
                {
                    string lReadySTR = "";

                    int i = 0;

                    foreach (AmmoType ammoType in Enum.GetValues(typeof(AmmoType)))
                    {
                        int lReadyNum = Vehicle.AmmoManager.GetLockableCount( ammoType );

                        if (lReadyNum > 0)
                        {
                            if (lReadyNum == 1)
                            {
                                lReadySTR += AmmoManager.GetAmmoDisplayName(ammoType) + " READY";
                            }
                            else
                            {
                                lReadySTR += AmmoManager.GetAmmoDisplayName(ammoType) + " x" + lReadyNum + " READY";
                            }

                            // i counts every enum value, so it never equals the enum length inside
                            // the loop. Every entry, including the last, gets a newline.
                            if (i != Enum.GetValues(typeof(AmmoType)).Length)
                            {
                                lReadySTR += "\n";
                            }

                            if (mFreshLockHappened)
                            {
                                fDoLock = true;
                            }
                        }

                        i++;
                    }

                    // The lock sound plays only on the frame a new target was picked, and only if
                    // some lockable ammo is ready.
                    if (fDoLock)
                    {
                        GimbalGameManager.SoundManager.Play("lockon");
                    }

                    float lSizeX = mSmallFont.MeasureString(lReadySTR).X;

                    float lSizeY = mSmallFont.MeasureString(lReadySTR).Y;

                    Vector2 fReadySTROffset = new Vector2(-lSizeX / 2 + fWord0Size.X / 2, lSizeY + 5);

                    spriteBatch.DrawString(mSmallFont, lReadySTR, Utility.Snap(fLoc0 + fWords0Pos + fReadySTROffset), Color.White);
                }
            }
        }

        // One off
        private void DrawTheTextCenteredInABox(SpriteBatch spriteBatch, Vector2 pos, Vector2 dims, Color color, string text )
        {
            mHUDBoxBackdrop.Draw(spriteBatch, pos, dims, BackdropColor);

            Vector2 loc0 = new Vector2(pos.X + dims.X / 2, pos.Y + dims.Y / 2);

            Vector2 text0Size = mSmallFont.MeasureString(text);

            loc0 += -text0Size / 2;

            loc0 += new Vector2(0, -1);

            spriteBatch.DrawString(mSmallFont, text, Utility.Snap(loc0), HUDTextColor, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
        }

        // Draw the little world decorations for the client's view
        public void DrawGlowy(GameTime gameTime, SpriteBatch spriteBatch, Camera camera, Vector2 mousePos)
        {
            // The hits are rebuilt each draw. PickTargetForPlayer in the next Update uses this
            // list, so targets lag drawing by one frame.
            mLockOnAbleHits.Clear();

            // Draw Airspace indicator if we are not in lock-n-or-load mode
            if (Vehicle == null || !Vehicle.IsOnInsertionVehicle)
            {
                float scale = 6f;

                int numTilesH = 3500;

                float offset = 0f;

                Vector2 origin = new Vector2(mAirspaceCaution.Width / 2, mAirspaceCaution.Height / 2);

                Vector2 worldBigEdge0 = Vector2.Transform(Utility.ScreenCenter, World.Camera.GetInvertedCameraTransform(0));

                Vector2 worldSmallEdge0 = Vector2.Transform(Vector2.Zero, World.Camera.GetInvertedCameraTransform(0));

                foreach (Vector2 lTile in Utility.GetTilesForZone(numTilesH, Vector2.Zero, worldBigEdge0, worldSmallEdge0, offset, World.Camera.Z))
                {
                    Vector2 lLoc0 = Vector2.Transform(lTile, World.Camera.GetCameraTransform(0));

                    // Tiles beyond the world bounds get the danger texture, and tiles past 85% of
                    // the radius get the caution texture. Interior tiles are not drawn.
                    if (lTile.Length() > World.BoundsRadius)
                        spriteBatch.Draw(mAirspaceDanger, lLoc0, null, new Color((byte)255, (byte)255, (byte)255, (byte)120), 0, origin, World.Camera.ScaleAdjustment * scale, SpriteEffects.None, 0);
                    else if (lTile.Length() > World.BoundsRadius * .85f)
                        spriteBatch.Draw(mAirspaceCaution, lLoc0, null, new Color((byte)255, (byte)255, (byte)255, (byte)70), 0, origin, World.Camera.ScaleAdjustment * scale, SpriteEffects.None, 0);
                }
            }

            // ---------------------------------------------------------------
            // HUD status of every vehicle in the world
            //

            if (Vehicle == null)
            {
                return;
            }

            if (!Vehicle.Alive || Vehicle.OwnerPlayer.IsSpectating)
            {
                foreach (Vehicle lVehicle in World.Vehicles)
                {
                    if (Vehicle.OwnerPlayer.IsSpectating)
                    {
                        if ((lVehicle.ClippingType == ClippingType.Vehicle ||
                             lVehicle.ClippingType == ClippingType.Mothership ||
                             lVehicle.ClippingType == ClippingType.Missile) &&
                            lVehicle.OwnerPlayer.Type == PlayerType.Contestant)
                        {
                            Component lComponent = lVehicle.CoreComponent;

                            if (lComponent.Alive)
                            {
                                LockOnAbleComponent lHit = DrawAndRegisterSensorTick(gameTime, spriteBatch, lComponent, lComponent.OwnerPlayer.Team.GetColor(TeamColorType.BaseColor), true);

                                if (lHit != null)
                                {
                                    mLockOnAbleHits.Add(lHit);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (lVehicle.ClippingType == ClippingType.Vehicle && 
                            lVehicle.OwnerPlayer.Type == PlayerType.Contestant)
                        {
                            Component lComponent = lVehicle.CoreComponent;

                            // Only need to show one death indicator
                            if (lComponent.Alive && 
                                lComponent != World.ClientPlayer.PrimaryVehicle.CoreComponent )
                            {
                                Vector2 fDistOffset = World.Camera.ApparentPosition - lComponent.AbsolutePosition;

                                if (fDistOffset.Length() < HUD.DeathSensorRadius)
                                {
                                    LockOnAbleComponent lHit = DrawAndRegisterSensorTick(gameTime, spriteBatch, lComponent, lComponent.OwnerPlayer.Team.GetColor(TeamColorType.BaseColor), true);

                                    if (lHit != null)
                                    {
                                        mLockOnAbleHits.Add(lHit);
                                    }
                                }
                            }
                        }
                    }                    
                }

                return;
            }

            // Holds the sensor data lock while iterating the sensor return collections.
            lock (World.ClientPlayer.PrimaryVehicle.SensorData.InstanceLock)
            {
                // ---------------------------------------------------------------
                // Sensor hit corner brackets
                //

                Component lComponent = World.ClientPlayer.PrimaryVehicle.SensorData.Me.TargetComponent;

                if (lComponent.Alive)
                {
                    LockOnAbleComponent lHit = DrawAndRegisterSensorTick(gameTime, spriteBatch, lComponent, lComponent.OwnerPlayer.Team.GetColor(TeamColorType.BaseColor), true);

                    if (lHit != null)
                    {
                        mLockOnAbleHits.Add(lHit);
                    }
                }

                // Now also show player-aligned hits, and save out their information
                // We might want to draw these before we draw the bracket so it ends up below
                // those hits
                foreach (SensorReturn lEnemy in World.ClientPlayer.Team.SensorData.KnownFriends)
                {
                    lComponent = lEnemy.TargetComponent;

                    if (lComponent.Alive &&
                        lComponent != World.ClientPlayer.PrimaryVehicle.CoreComponent)
                    {
                        LockOnAbleComponent lHit = DrawAndRegisterSensorTick(gameTime, spriteBatch, lComponent, lComponent.OwnerPlayer.Team.GetColor(TeamColorType.BaseColor), true);

                        if (lHit != null)
                        {
                            mLockOnAbleHits.Add(lHit);
                        }
                    }
                }

                foreach (SensorReturn lEnemy in World.ClientPlayer.Team.SensorData.KnownEnemies)
                {
                    lComponent = lEnemy.TargetComponent;

                    if (lComponent.Alive && lEnemy.IsConfirmed)
                    {
                        LockOnAbleComponent lHit = DrawAndRegisterSensorTick(gameTime, spriteBatch, lComponent, lComponent.OwnerPlayer.Team.GetColor(TeamColorType.BaseColor), false);

                        if (lHit != null)
                        {
                            mLockOnAbleHits.Add(lHit);
                        }
                    }
                }

                foreach (SensorReturn lEnemy in World.ClientPlayer.Team.SensorData.KnownEnemyMissiles)
                {
                    lComponent = lEnemy.TargetComponent;

                    if (lComponent.Alive && lEnemy.IsConfirmed)
                    {
                        LockOnAbleComponent lHit = DrawAndRegisterSensorTick( gameTime, spriteBatch, lComponent, lComponent.OwnerPlayer.Team.GetColor(TeamColorType.BaseColor), false);

                        if (lHit != null)
                        {
                            mLockOnAbleHits.Add(lHit);
                        }
                    }
                }

                foreach (SensorReturn lEnemy in World.ClientPlayer.Team.SensorData.KnownFriendlyMissiles)
                {
                    lComponent = lEnemy.TargetComponent;

                    if (lComponent.Alive)
                    {
                        LockOnAbleComponent lHit = DrawAndRegisterSensorTick(gameTime, spriteBatch, lComponent, lComponent.OwnerPlayer.Team.GetColor(TeamColorType.BaseColor), true);

                        if (lHit != null)
                        {
                            mLockOnAbleHits.Add(lHit);
                        }
                    }
                }
            }

            #region Draw North Blip

            // Can cause division by 0
            if (mWorld.Camera.MatchAngle && !mWorld.Camera.IsScoped)
            {
                // Big long-ass nasty calc to intersect the screen
                Vector2 lFar0 = Utility.ScreenCenter + Utility.Rotate(new Vector2(0, -100000), -mWorld.Camera.ApparentAngle + mWorld.Camera.NorthAngle);

                Vector2 lScreen0 = Utility.ScreenCenter + new Vector2( 2, -2 );

                float lLittleOffset0 = 14f;

                // Create a little box around the screen at (0,0) to (screen w,screen h)
                Vector2 lUprLeft = new Vector2(lLittleOffset0, lLittleOffset0);

                Vector2 lUprRight = new Vector2(Utility.ScreenW - lLittleOffset0, lLittleOffset0);

                Vector2 lLwrLeft = new Vector2(lLittleOffset0, Utility.ScreenH - lLittleOffset0);

                Vector2 lLwrRight = new Vector2(Utility.ScreenW - lLittleOffset0, Utility.ScreenH - lLittleOffset0);

                // Set it to the target at first
                Vector2 lIntersect = Vector2.Zero;
                
                // R , L , Up, down
                if (Utility.SegmentToSegmentIntersect(lUprLeft, lUprRight, lScreen0, lFar0, out lIntersect))
                {
                    lFar0 = lIntersect;
                }
                else if (Utility.SegmentToSegmentIntersect(lLwrLeft, lLwrRight, lScreen0, lFar0, out lIntersect))
                {
                    lFar0 = lIntersect;
                }
                else if (Utility.SegmentToSegmentIntersect(lUprLeft, lLwrLeft, lScreen0, lFar0, out lIntersect))
                {
                    lFar0 = lIntersect;
                }
                else if (Utility.SegmentToSegmentIntersect(lUprRight, lLwrRight, lScreen0, lFar0, out lIntersect))
                {
                    lFar0 = lIntersect;
                }

                // Draw the freaking blip
                spriteBatch.Draw( mNorthBlip, lFar0, null, mVehicle.OwnerPlayer.Team.GetColor(TeamColorType.BaseColor), 0, Utility.TextureCenter( mNorthBlip ), 1, SpriteEffects.None, 0);
            }

            #endregion Blip

            #region Get Best Target Alpha

            float fModalAlpha = 1;

            #endregion Modal Alpha

            #region Draw Best Target

            // Draw only from a alive player if our gun is doing shit
            if (mCurrentBestTarget != null &&
                Vehicle.AmmoManager.HasLockingWeapons &&
                mCurrentBestTarget != null &&
                !mCurrentBestTarget.IsTeammate)
            {
                // First off, draw the target hexagon to focus the players eye!!
                float lLockRadius = HUD.LockRadiusVehicle;

                // If this is a sensor hit, shrink the tick
                if (mCurrentBestTarget.IsSensorHit)
                {
                    lLockRadius = HUD.LockRadiusSensorHit;

                    // For sensor hits, the hex segments are scaled to 35/45 of vehicle size.
                    fModalAlpha = HUD.LockRadiusSensorHit / HUD.LockRadiusVehicle;
                }

                // Unreg hit
                float lOffsetBaseOut = lLockRadius * 1.6f;

                // Its gonna tween inwards to base size over time
                float lOffsetBaseIn = MathHelper.Lerp(lOffsetBaseOut, lLockRadius, mLockHexShrinkProgress);

                // Draw the actual 3 segs
                float lTilt = mLockHexTiltTheta;

                float lAlphaMod = MathHelper.Clamp(mLockHexShrinkProgress * .8f, 0, 1);

                for ( int lSeg = 0; lSeg < HUD.NumLockHexSegs; lSeg++ )
                {
                    // Set the rot angle - start from top, theta given is clockwise angle
                    float lRot0 = (lSeg) * MathHelper.TwoPi / 3;

                    lRot0 += lTilt;

                    Vector2 lLocation0 = mCurrentBestTarget.ScreenPosition;

                    lLocation0 += Vector2.Transform(new Vector2(0, -lOffsetBaseIn), Matrix.CreateRotationZ(lRot0));
                    
                    // Assemble the shading
                    float lTheta0 = lRot0 + mLockHexThrobTheta;

                    // Each segment's brightness rides its own sine phase, ranging 0.3..0.8.
                    float lMod1 = (float)((Math.Sin(lTheta0) + 1) / 2) * .5f + .3f;

                    Color lModColor0 = new Color(mCurrentBestTarget.OriginatingComponent.OwnerPlayer.Team.GetColor(TeamColorType.BaseColor), lMod1 * lAlphaMod);
                    
                    // Get up in thay!!!
                    spriteBatch.Draw(mCurrentBestTargetTexture, lLocation0, null, lModColor0, lRot0, new Vector2(64, 32), fModalAlpha, SpriteEffects.None, 0);
                }
            }

            #endregion Draw Best Target

            // ---------------------------------------------------------------
            // Active lock indicator: always, on anything actively targetted
            //

            foreach (MissileGuidance lState in World.ClientPlayer.PrimaryVehicle.PursuingGuidances)
            {
                if (lState.Alive && lState.Target != null && lState.Target.Alive)
                {
                    Vector2 lLoc0 = Vector2.Transform(lState.Target.AbsolutePosition, World.Camera.GetCameraTransform(0));

                    Color lLockColor;
                    
                    if (lState.Target is SightSpot)
                    {
                        // Show the color of the gunner for a NLOL target
                        lLockColor = GimbalGameManager.ClientOptions.HUDColor;

                        lLockColor = new Color(lLockColor, .7f);
                    }
                    else
                    {
                        lLockColor = lState.Target.OwnerPlayer.Team.GetColor(TeamColorType.BaseColor);

                        lLockColor = new Color(lLockColor, .4f);
                    }
                    
                    float lScaler0 = .4f;
                        
                    float lRotOffset0 = MathHelper.TwoPi / 3;

                    // Start pos for the ticks
                    float lTheta0 = mActiveLockTheta;
                    
                    // 3 ticks
                    Vector2 lLockTickOffset = new Vector2(30, 0);

                    Vector2 lRealLoc0 = lLoc0 + Vector2.Transform(lLockTickOffset, Matrix.CreateRotationZ(lTheta0));

                    spriteBatch.Draw(mActiveLockTickTexture, lRealLoc0, null, lLockColor, lTheta0, new Vector2(32, 32), lScaler0, SpriteEffects.None, 0);

                    lTheta0 += lRotOffset0;

                    lRealLoc0 = lLoc0 + Vector2.Transform(lLockTickOffset, Matrix.CreateRotationZ(lTheta0));

                    spriteBatch.Draw(mActiveLockTickTexture, lRealLoc0, null, lLockColor, lTheta0, new Vector2(32, 32), lScaler0, SpriteEffects.None, 0);

                    lTheta0 += lRotOffset0;

                    lRealLoc0 = lLoc0 + Vector2.Transform(lLockTickOffset, Matrix.CreateRotationZ(lTheta0));

                    spriteBatch.Draw(mActiveLockTickTexture, lRealLoc0, null, lLockColor, lTheta0, new Vector2(32, 32), lScaler0, SpriteEffects.None, 0);

                    spriteBatch.DrawString(mSmallFont, lState.ParentAttachment.StaticData.DisplayName + " closing", Utility.Snap(lLoc0 + new Vector2(40, 12)), Color.White);
                }
            }
        }

        // Yo should probably update this so your not clocking the HUD on the 
        // server, and your only calculating it from a pure update when you
        // use the update
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Camera camera, Vector2 mousePos)
        {
            // ---------------------------------------------------------------
            // Best target tick????
            //

            if (mCurrentBestTarget != null)
            {
                DrawPlayerInfo(gameTime, spriteBatch, CurrentBestTarget);
            }


#region Draw Bottom Status Bar

            if (mVehicle != null && mVehicle.CoreComponent != null && mVehicle.Alive)
            {                
                Component lComponent = mVehicle.CoreComponent;

                // Bottom right box
                Vector2 lShiftDown = new Vector2( 0, 6 );

                Vector2 lOffset = new Vector2(0, Utility.ScreenH - mHUDLowerRightTexture.Height);

                spriteBatch.Draw(mHUDLowerRightTexture, lOffset + lShiftDown, BackdropColor);

                spriteBatch.Draw(mHUDLowerRightGrubTexture, lOffset + lShiftDown, new Color(mVehicle.OwnerPlayer.Team.GetColor(TeamColorType.HUDColor), .15f));

                // Status border on the bottom right box
                spriteBatch.Draw(mHUDStatusBorderTexture, new Vector2(25, Utility.ScreenH - mHUDLowerRightTexture.Height) + lShiftDown, new Color(0, 0, 0, 30));

                if (mHaveNoAmmoTypes)
                {
                    // Just put us near the end, based on the min
                    mAmmoConnectorWidth = 130;
                }

                // mAmmoConnectorWidth comes from last frame's ammo layout, so the frame lines
                // trail an ammo change by one frame.
                int lLineLength0 = Utility.ScreenW - (int)mAmmoConnectorWidth - 26;

                int lBladeWidth = 36;

                Rectangle lLineRect = new Rectangle(mHUDLowerRightTexture.Width + (int)lShiftDown.X, Utility.ScreenH - 31 + (int)lShiftDown.Y, lLineLength0 - mHUDLowerRightTexture.Width, mHUDStretchyThinLineTexture.Height);

                spriteBatch.Draw(mHUDStretchyThinLineTexture, lLineRect, BackdropColor);

                Vector2 lRampUpPos0 = new Vector2(lLineLength0, Utility.ScreenH - 43);

                spriteBatch.Draw(mHUDLeftRampUpTexture, lRampUpPos0 + lShiftDown, BackdropColor);

                Rectangle lThickLineRectL0 = new Rectangle(lLineLength0 + mHUDLeftRampUpTexture.Width + (int)lShiftDown.X, Utility.ScreenH - 43 + (int)lShiftDown.Y, Utility.ScreenW - lLineLength0 - mHUDLeftRampUpTexture.Width - lBladeWidth, mHUDLeftStretchyThickLineTexture.Height);

                spriteBatch.Draw(mHUDLeftStretchyThickLineTexture, lThickLineRectL0, BackdropColor);

                Vector2 lLineEnd0 = new Vector2(Utility.ScreenW - lBladeWidth, Utility.ScreenH - 43);

                spriteBatch.Draw(mHUDThickLineEndCapTexture, lLineEnd0 + lShiftDown, BackdropColor);

                // No ammo status
                if (mHaveNoAmmoTypes)
                {
                    spriteBatch.DrawString(mSmallFont, "No Weapons", lRampUpPos0 + new Vector2( 43, 10 ), HUDTextColor);
                }

                // Heart beat thingy is bottom left
                spriteBatch.Draw(mHeartBeatTexture, new Vector2(92, Utility.ScreenH - 92), null, Utility.MultiplyAlpha( HeartBeatColor, mHeartBeatAlpha ), 0, new Vector2(64, 64), 1, SpriteEffects.None, 0);
                
                // Health status readout
                string lVersionStr = mVehicle.GetHealthStatusString() + " OKAY";

                Vector2 lStringPos0 = new Vector2(82, Utility.ScreenH - 51) + lShiftDown;

                spriteBatch.DrawString(mSmallFont, lVersionStr, lStringPos0 + new Vector2( 0, -1 ), HUDTextColor, 0, Vector2.Zero, 1, SpriteEffects.None, 0);

                #region status

                // Make the graphic pop!
                float lOffScreenBoundsMult = 1.0f;

                // Scale up the graphic for larger vehicles - we scale down for smaller objects
                float lBoundsWidth = mVehicle.CoreComponent.BoundingRectangle.Width;

                float lBoundsHeight = mVehicle.CoreComponent.BoundingRectangle.Height;

                if (mVehicle.HUDOuterBounds != null)
                {
                    lBoundsWidth = mVehicle.HUDOuterBounds.Width;

                    lBoundsHeight = mVehicle.HUDOuterBounds.Height;
                }

                if (lBoundsWidth * lOffScreenBoundsMult > HUD.MaxStatusGraphicDims.X)
                {
                    lOffScreenBoundsMult *= HUD.MaxStatusGraphicDims.X / (lBoundsWidth * lOffScreenBoundsMult);
                }

                if (lBoundsHeight * lOffScreenBoundsMult > HUD.MaxStatusGraphicDims.Y)
                {
                    lOffScreenBoundsMult *= HUD.MaxStatusGraphicDims.Y / (lBoundsHeight * lOffScreenBoundsMult);
                }

                // Draw and position a blueprint thats appropriate for the size of the component in box in the corner
                Vector2 lPlac = new Vector2(92, Utility.ScreenH - 102) + lShiftDown;

                lPlac += mVehicle.CoreComponent.BoundingRectangle.CenterPosition * lOffScreenBoundsMult;

                mVehicle.CoreComponent.DrawOutline(spriteBatch, Utility.Snap(lPlac), lOffScreenBoundsMult, mSystemStatusAlpha);

                #endregion status

                #region Speed

                // Backdrop
                string lSpeedStr = "Speed " + mCurrentSpeed.ToString("0") + " mph";

                DrawTheTextCenteredInABox( spriteBatch, new Vector2( 169, Utility.ScreenH - 84 ) + lShiftDown,
                                           new Vector2( 95, 2 ), BackdropColor, lSpeedStr );

                if (gameTime.TotalGameTime > mLastPollTimeS + mPollPeriodS)
                {
                    mLastPollTimeS = gameTime.TotalGameTime;

                    // Polled every 0.1 s so the number does not flicker. Physics speed is
                    // multiplied by 0.6 to give the mph readout.
                    mCurrentSpeed = mWorld.ClientPlayer.PrimaryVehicle.CoreComponent.Physics.Speed * .6f;
                }

                #endregion speed

                #region Gs

                // Backdrop
                float lCurrGs = (World.ClientPlayer.PrimaryVehicle.CoreComponent.Physics.LastKnownAcceleration.Length() * 0.00016666666f * 164.051f);

                if (gameTime.TotalGameTime > mLastPollTimeGs + mPollPeriodGs)
                {
                    mLastPollTimeGs = gameTime.TotalGameTime;

                    mCurrentGs = lCurrGs;
                }

                bool lIsPeakOn = false;

                // If our current Gs are greater than our all time peak, then we want to record a peak gs
                if (lCurrGs > mAllTimePeakGs)
                {
                    mAllTimePeakGs = lCurrGs;
                }

                // We also peak if the last recording was lower and this is above some threshold of our all time peak
                if (lCurrGs > mPeakGs && lCurrGs > mAllTimePeakGs * .8f)
                {
                    lIsPeakOn = true;

                    mPeakGs = lCurrGs;

                    mLastHoldTimeGs = gameTime.TotalGameTime;
                }

                if (gameTime.TotalGameTime > mLastHoldTimeGs + mHoldPeriodGs)
                {
                    lIsPeakOn = false;

                    mPeakGs = lCurrGs;
                }
                else
                {
                    lIsPeakOn = true;
                }

                if (lIsPeakOn)
                {
                    // Show the peak
                    string lGForceStr = "Accel " + mPeakGs.ToString("0.0") + " Gs";

                    DrawTheTextCenteredInABox(spriteBatch, new Vector2(189, Utility.ScreenH - 64) + lShiftDown ,
                                              new Vector2(95, 2), BackdropColor, lGForceStr);
                }
                else
                {
                    // Show the current
                    string lGForceStr = "Accel " + mCurrentGs.ToString("0.0") + " Gs";

                    DrawTheTextCenteredInABox(spriteBatch, new Vector2(189, Utility.ScreenH - 64) + lShiftDown,
                                              new Vector2(95, 2), BackdropColor, lGForceStr);
                }

                #endregion gs

                #region EM

                // Put out our RCS because its fuhn
                string lEmReadoutStr = "EM " + mVehicle.CoreComponent.RadarCrossSection.ToString( "0.0" ) + " kW";

                DrawTheTextCenteredInABox(spriteBatch, new Vector2(213, Utility.ScreenH - 44) + lShiftDown,
                                          new Vector2(95, 2), BackdropColor, lEmReadoutStr);

                #endregion

                // Draw it in an offset 
                DrawArrowWithTick(spriteBatch, mVehicle.CoreComponent.AbsolutePosition, null, 9);

                // Vector to home if we are outta bounds
                if (mVehicle.IsOutOfBounds)
                {
                    if (mVehicle.OwnerPlayer.Team.Mothership == null)
                    {
                        DrawArrowWithTick(spriteBatch, Vector2.Zero, mTeamIndicatorHomeTexture, HUD.ScreenBorderSize);
                    }
                    else if (mVehicle.OwnerPlayer.Team.Mothership.CoreComponent != null)
                    {
                        DrawArrowWithTick(spriteBatch, mVehicle.OwnerPlayer.Team.Mothership.CoreComponent.AbsolutePosition, null, HUD.ScreenBorderSize);
                    }
                }

                // ---------------------------------------------------------------
                // Direction indicator
                //

                if (GimbalGameManager.ClientOptions.DirectionIndicator || World.Camera.IsScoped)
                {
                    Vector2 lLoc0 = Vector2.Transform(lComponent.AbsolutePosition, World.Camera.GetCameraTransform(0));

                    float lIntAng = lComponent.AbsoluteAngle - World.Camera.Physics.Angle;

                    Color lColor0 = new Color(GimbalGameManager.ClientOptions.HUDColor, (byte)210);

                    // Dots sit along the vehicle's heading at 45% of the smaller screen side. When
                    // scoped they sit at the cursor distance instead. Both are kept at least 40 px
                    // out.
                    Vector2 lPosOut = lLoc0 + Utility.GetRadialVector( (Utility.ScreenMin / 2f) * .9f, lIntAng );

                    if (World.Camera.IsScoped)
                    {
                        lPosOut = lLoc0 + Utility.GetRadialVector( (lLoc0 - mousePos).Length(), lIntAng );
                    }

                    if ((lLoc0 - lPosOut).Length() < 40)
                    {
                        lPosOut = lLoc0 + Utility.ForceLength(lPosOut - lLoc0, 40);
                    }

                    // Ten dots are spaced at 15% of the offset on both sides, with the group
                    // shifted outward by half a step.
                    Vector2 lDotStep = (lPosOut - lLoc0) * .15f;

                    lPosOut += lDotStep * .5f;

                    for (int lI = 1; lI <= 5; lI++)
                    {
                        Vector2 lUp0post = lPosOut + lDotStep * lI;

                        Vector2 lDp0post = lPosOut - lDotStep * lI;

                        spriteBatch.Draw(mDirectionTexture, Utility.Snap(lUp0post), null, lColor0, 0, new Vector2(mDirectionTexture.Width / 2, mDirectionTexture.Height / 2), 1, SpriteEffects.None, 0);

                        spriteBatch.Draw(mDirectionTexture, Utility.Snap(lDp0post), null, lColor0, 0, new Vector2(mDirectionTexture.Width / 2, mDirectionTexture.Height / 2), 1, SpriteEffects.None, 0);
                    }

                    // Draw us in a totally different spot than the tickmarks, because they are making us all whacked
                    spriteBatch.Draw(mDirectionTexture, Utility.Snap(lPosOut), null, lColor0, 0, new Vector2(mDirectionTexture.Width / 2, mDirectionTexture.Height / 2), 1, SpriteEffects.None, 0);
                }

                // ---------------------------------------------------------------
                // First ammo position calculate
                //
                float lItemSlidePerCount = 20;
                Vector2 lAmmoBasePos = new Vector2( Utility.ScreenW - 26, Utility.ScreenH - 40 );

                Vector2 lAmmoPos = lAmmoBasePos;

                // For good measure...
                mHaveNoAmmoTypes = true;

                foreach (AmmoType ammoType in Enum.GetValues(typeof(AmmoType)))
                {
                    // SkipN/A
                    if (ammoType == AmmoType.NotApplicable)
                    {
                        continue;
                    }

                    int lAmmoCount = mVehicle.AmmoManager.GetCapacity(ammoType);

                    // Need a cap on total ammo to show
                    int lAmmoStart0 = mVehicle.AmmoManager.GetWeaponCount(ammoType);

                    // Only types with both capacity and at least one weapon are shown. Each
                    // readout shifts the next one left by its width plus 20 px.
                    if (lAmmoCount > 0 && lAmmoStart0 > 0)
                    {
                        float lPos = 0;

                        // Missile readout has several ammo per row, so need to increment differently..
                        if (AmmoManager.DisplaysAsMissiles(ammoType))
                        {
                            DrawAmmoReadoutMissilesBottomRight(spriteBatch, ammoType, lAmmoPos, out lPos);
                        }
                        else
                        {
                            DrawAmmoReadoutBulletsBottomRight(spriteBatch, ammoType, lAmmoPos, GetAmmoTexture(ammoType), out lPos);
                        }

                        lAmmoPos += new Vector2(-lPos, 0) + new Vector2(-lItemSlidePerCount, 0);

                        mHaveNoAmmoTypes = false;
                    }
                }

                // Remember how far the ammo reaches so the frame can connect to it
                mAmmoConnectorWidth = MathHelper.Clamp(Utility.ScreenW - lAmmoPos.X, 60f, float.MaxValue);

                // Draw our white and blue ball octogonal greb up close on her shit
                mVehicle.CoreComponent.DrawHUD(spriteBatch, camera, mousePos);
            }
#endregion HUD Frame

            // ---------------------------------------------------------------
            // Keep the guy in the camera spot happy on the south...
            //
            foreach (Vehicle lVehicle in World.Vehicles)
            {
                if (lVehicle.IsPrimaryVehicle)
                {
                    Component lComponent = lVehicle.CoreComponent;

                    Vector2 lSpot0 = Vector2.Transform(lComponent.AbsolutePosition, World.Camera.GetCameraTransform(0));

                    if (lComponent.OwnerPlayer != null)
                    {
                        // Draw "..." over the head of the player is typing
                        if (lComponent.OwnerPlayer.IsTyping ||
                            (lComponent.OwnerPlayer.HasChattedRecently && (lComponent.OwnerPlayer != World.ClientPlayer ) ) )
                        {
                            spriteBatch.Draw(mChatBubble, Utility.Snap(lSpot0) + new Vector2(6, -6), null, new Color(Color.White, lVehicle.RenderVisibility), 0, new Vector2(1, 21), 1, SpriteEffects.None, 0);
                        }
                        else if( lComponent.OwnerPlayer != null && lComponent.OwnerPlayer.IsBuilding )
                        {
                            spriteBatch.Draw(mBuildBubble, Utility.Snap(lSpot0) + new Vector2(6, -6), null, new Color(Color.White, lVehicle.RenderVisibility), 0, new Vector2(1, 21), 1, SpriteEffects.None, 0);
                        }
                    }
                }
            }
            
            mRedeployCheckInLabel.Draw( gameTime, spriteBatch, Vector2.Zero );

            mRedeployCountDownLabel.Draw( gameTime, spriteBatch, Vector2.Zero );
        }

        // An offscreen arrow ion front of us
        private void DrawArrowWithTick(SpriteBatch spriteBatch, Vector2 worldPos, Texture2D tickTexture, float borderSize)
        {
            // Create a little box around the screen at (0,0) to (screen w,screen h)
            Vector2 lBoxUp0 = new Vector2(borderSize, borderSize);

            Vector2 lBoxUp1 = new Vector2(Utility.ScreenW - borderSize, borderSize);

            Vector2 lBoxDn0 = new Vector2(borderSize, Utility.ScreenH - borderSize);

            Vector2 lBoxDn1 = new Vector2(Utility.ScreenW - borderSize, Utility.ScreenH - borderSize);


            // X , Y, on screen
            Vector2 lPos0 = Utility.ScreenCenter;
            
            // X, Y, off screen
            Vector2 lLoc0 = Vector2.Transform(worldPos, World.Camera.GetCameraTransform(0));

            Vector2 lDist0 = lLoc0 - lPos0;

            Vector2 lIntersect = Vector2.Zero;

            bool lIsOutOfBounds = false;

            if (Utility.SegmentToSegmentIntersect(lBoxUp0, lBoxUp1, lPos0, lLoc0, out lIntersect))
            {
                lLoc0 = lIntersect;
                lIsOutOfBounds = true;
            }
            else if (Utility.SegmentToSegmentIntersect(lBoxDn0, lBoxDn1, lPos0, lLoc0, out lIntersect))
            {
                lLoc0 = lIntersect;
                lIsOutOfBounds = true;
            }
            else if (Utility.SegmentToSegmentIntersect(lBoxUp0, lBoxDn0, lPos0, lLoc0, out lIntersect))
            {
                lLoc0 = lIntersect;
                lIsOutOfBounds = true;
            }
            else if (Utility.SegmentToSegmentIntersect(lBoxUp1, lBoxDn1, lPos0, lLoc0, out lIntersect))
            {
                lLoc0 = lIntersect;
                lIsOutOfBounds = true;
            }

            if (lIsOutOfBounds)
            {
                // Write the little tick at location
                Vector2 lTick0Off = Utility.ForceLength(-lDist0, 13);

                spriteBatch.Draw(mOffScreenArrowTexture, lLoc0 + lTick0Off, null, this.Vehicle.OwnerPlayer.Team.GetColor(TeamColorType.HUDColor), Utility.GetAngle(lDist0) - MathHelper.PiOver2, new Vector2(128, 32), 1, SpriteEffects.None, 0);
            }
        }

        /// <summary>
        /// Missile grid, three per column, capped at MaxMissilesToShow (36). maxDrawnWidth returns
        /// the width used, which the caller adds to the leftward shift.
        /// </summary>
        private void DrawAmmoReadoutMissilesBottomRight(SpriteBatch spriteBatch, AmmoType ammoType, Vector2 pos, out float maxDrawnWidth)
        {
            maxDrawnWidth = 0;

            // Shove a value on the left by the width of the backdrop beigger
            int lAmmoCount = mVehicle.AmmoManager.GetCount(ammoType);

            int lAmmoStart0 = mVehicle.AmmoManager.GetCapacity(ammoType);

            int lAmmoCap0 = Utility.Clamp(lAmmoCount, 0, HUD.MaxMissilesToShow);

            int lAmmoCap1 = Utility.Clamp(lAmmoStart0, 0, HUD.MaxMissilesToShow);

            // Base position for it all
            Vector2 lBasePos = new Vector2(mSlantyBackdrop.LeftMargin - 3, -mSlantyBackdrop.BottomMargin + 6);

            // Missiles flip rows every 3...
            int lNumRows = lAmmoCap1 / 3;

            if (lAmmoCap1 % 3 == 0)
            {
                lNumRows--;
            }

            float lWidth0 = 12 * lNumRows - 12;

            if (lWidth0 < 0)
            {
                lWidth0 = 0;
            }

            float lMyMax = lWidth0 + mSlantyBackdrop.LeftMargin + mSlantyBackdrop.RightMargin;

            lMyMax += 1;

            if (lMyMax > maxDrawnWidth)
            {
                maxDrawnWidth = lMyMax;
            }

            // Figure out the highlighted ones for lock-on-capable ammo
            int lReadyNum = mVehicle.AmmoManager.GetLockableCount(ammoType);

            // The lock colour flashes in the first half of each 0.4 s throb cycle and is dark in
            // the second half.
            float lAA = 1 - mLockThrobProgress * 2;

            lAA = MathHelper.Clamp(lAA, 0, 1);

            Color lColor0 = new Color(new Color(243, 59, 255), lAA);


            // Missiles flip rows every 3
            int lBeginPoint = lAmmoCap1 - lAmmoCap0;

            int lEndPoint = 0;

            int lRunTo = lAmmoCap1;

            Vector2 lWordSlideOffsetX = new Vector2(12, 0);

            Vector2 lWordSlideOffsetY = new Vector2(10, -10);

            // Number readout sits right of the missile grid
            Vector2 lCountSize = mMediumNumberFont.MeasureString(lAmmoCount.ToString());

            Vector2 lNumLoc = new Vector2(15 + lWidth0 + lBasePos.X, -lCountSize.Y + 3);

            lMyMax = lNumLoc.X + lCountSize.X + 8;

            if (lMyMax > maxDrawnWidth)
            {
                maxDrawnWidth = lMyMax;
            }

            Vector2 lMasterOffset = new Vector2(-maxDrawnWidth, 0);

            for (int lReadOutIndex = lEndPoint; lReadOutIndex < lRunTo; lReadOutIndex++)
            {
                Vector2 lReadPos1 = pos + lBasePos + lMasterOffset;

                // Bring it to the grid base of where we are drawing it
                lReadPos1 += new Vector2(-18, 9);

                int lXIndex = lReadOutIndex / 3;

                int lYIndex = lReadOutIndex % 3;

                lReadPos1 += lXIndex * lWordSlideOffsetX + lYIndex * lWordSlideOffsetY;

                spriteBatch.Draw(mAmmoMissileTexture, Utility.Snap(lReadPos1), null, HUD.AmmoOutColor, 0, new Vector2(8, 8), 1, SpriteEffects.None, 0);

                // The first lAmmoCap0 positions can be lit
                if (lReadOutIndex < lAmmoCount)
                {
                    spriteBatch.Draw(mAmmoMissileTexture, Utility.Snap(lReadPos1), null, HUD.AmmoColor, 0, new Vector2(8, 8), 1, SpriteEffects.None, 0);
                }

                // (lockReady + ammoCap0 === lAmmoCap1 to use a +, but lock - ammo + ammo === lock
                if (mVehicle.AmmoManager.HasLockingWeapons && mCurrentBestTarget != null && !mCurrentBestTarget.IsTeammate && lReadOutIndex + lBeginPoint >= (lAmmoCap1 - lReadyNum) && lReadOutIndex < lAmmoCap1 - lBeginPoint)
                {
                    spriteBatch.Draw(mAmmoMissileTexture, Utility.Snap(lReadPos1), null, lColor0, 0, new Vector2(8, 8), 1, SpriteEffects.None, 0);
                }
            }

            if (lAmmoCount == 0)
            {
                spriteBatch.Draw(mOutWordTexture, Utility.Snap(pos + new Vector2(-maxDrawnWidth - 9, -6)), null, HUD.AmmoColor, 0, new Vector2(0, 80), 1, SpriteEffects.None, 0);
            }
            else if (lReadyNum > 0 && mCurrentBestTarget != null && !mCurrentBestTarget.IsTeammate)
            {
                Color lColLock0 = new Color(HUD.AmmoColor, lAA);

                spriteBatch.Draw(mLockWordTexture, Utility.Snap(pos + new Vector2(-maxDrawnWidth - 9, -6)), null, lColLock0, 0, new Vector2(0, 80), 1, SpriteEffects.None, 0);
            }

            // A "+" marks more missiles than the grid can show.
            if (lAmmoCount > HUD.MaxMissilesToShow)
            {
                Vector2 lPlusLoc = new Vector2(lWidth0 + mSlantyBackdrop.LeftMargin + mSlantyBackdrop.RightMargin - 17, -34);

                spriteBatch.DrawString(mSmallFont, "+", Utility.Snap(pos + lPlusLoc + lMasterOffset), HUD.AmmoTextColor, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            }

            // Number readout
            spriteBatch.DrawString(mMediumNumberFont, lAmmoCount.ToString(), Utility.Snap(pos + lNumLoc + lMasterOffset), HUD.AmmoTextColor, 0, Vector2.Zero, 1, SpriteEffects.None, 0);

            // Label readout
            Vector2 lWordLoc = new Vector2(2, 5);

            spriteBatch.DrawString(mSmallFont, AmmoManager.GetAmmoDisplayName(ammoType), Utility.Snap(pos + lWordLoc + lMasterOffset), HUD.AmmoTextColor, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
        }

        /// <summary>
        /// A bullet-style gauge: the lit part of the texture is cut from the bottom in proportion
        /// to count/capacity. With 30/60 on a 40 px texture, the bottom 20 px are lit. Capacity
        /// must be non-zero, which the caller ensures. The integer division rounds the lit height
        /// down.
        /// </summary>
        private void DrawAmmoReadoutBulletsBottomRight(SpriteBatch spriteBatch, AmmoType ammoType, Vector2 pos, Texture2D ammoTexture, out float maxDrawnWidth)
        {
            // Shove a value on the left by the width of the backdrop beigger
            maxDrawnWidth = 0;

            int lAmmoCount = mVehicle.AmmoManager.GetCount( ammoType );

            int lAmmoStart0 = mVehicle.AmmoManager.GetCapacity(ammoType);

            // Source is the texture itself, so it ends up like little packs of ammo falling out of the sky into the player
            Vector2 lBasePos = new Vector2(2, -ammoTexture.Height);

            // Left margin is at least as large as the seg
            float lMyMax = mInfoBackdrop.LeftMargin + mInfoBackdrop.RightMargin + ammoTexture.Width;

            // Height is computed as texture height × count ÷ capacity, and the multiplication
            // happens first so the integer division does not truncate to zero.
            Rectangle lStart = new Rectangle(0, ammoTexture.Height - ammoTexture.Height * lAmmoCount / lAmmoStart0, ammoTexture.Width, ammoTexture.Height * lAmmoCount / lAmmoStart0);

            Rectangle lImmune = new Rectangle((int)pos.X + (int)lBasePos.X, (int)pos.Y + (int)lBasePos.Y + (ammoTexture.Height - ammoTexture.Height * lAmmoCount / lAmmoStart0) + 1, ammoTexture.Width, lStart.Height);

            // Tack on our widest word rendered
            Vector2 lAmmoRamaMeasure = mMediumNumberFont.MeasureString(lAmmoCount.ToString());

            Vector2 lAmmoCountOffset = new Vector2(lMyMax - 7, -lAmmoRamaMeasure.Y + 3);

            lMyMax += lAmmoRamaMeasure.X + 6;

            if (lMyMax > maxDrawnWidth)
            {
                maxDrawnWidth = lMyMax;
            }

            lMyMax = mSmallFont.MeasureString(AmmoManager.GetAmmoDisplayName(ammoType)).X;

            lMyMax += 8;

            if (lMyMax > maxDrawnWidth)
            {
                maxDrawnWidth = lMyMax;
            }

            Vector2 lWordsOffset = new Vector2(1, 5);

            Vector2 lMasterOffset = new Vector2(-maxDrawnWidth, 0);

            if (lAmmoCount == 0)
            {
                spriteBatch.Draw(mOutWordTexture, Utility.Snap(pos + new Vector2(-maxDrawnWidth - 9, -25)), null, HUD.AmmoColor, 0, new Vector2(0, 80), 1, SpriteEffects.None, 0);
            }

            // Draw outter ammo
            spriteBatch.Draw(ammoTexture, pos + lBasePos + lMasterOffset, HUD.AmmoOutColor);

            // The destination rectangle is built before the width is known, so it is shifted left
            // here.
            lImmune = new Rectangle(lImmune.X + (int)lMasterOffset.X, lImmune.Y, lImmune.Width, lImmune.Height);

            // Draw highlighted portion from its locale
            spriteBatch.Draw(ammoTexture, lImmune, lStart, HUD.AmmoColor);

            // Draw ammo readout
            spriteBatch.DrawString(mMediumNumberFont, lAmmoCount.ToString(), Utility.Snap(pos + lAmmoCountOffset + lMasterOffset), HUD.AmmoTextColor, 0, Vector2.Zero, 1, SpriteEffects.None, 0);

            // Draw ammo type
            spriteBatch.DrawString( mSmallFont, AmmoManager.GetAmmoDisplayName(ammoType), Utility.Snap(pos + lWordsOffset + lMasterOffset), HUD.AmmoTextColor, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
        }

        // The radius to determine whether we are focussing on a vehicle or not - driven off
        // of scale so its always reasonable
        private float CurrentPickScreenRadius
        {
            get
            {
                float w = .3f;   // Minimum
                float n = 1.2f * World.Camera.ScaleAdjustment;

                if (n > w)
                {
                    w = n;
                }

                float m = 4.0f;      // Forgiveness factor

                // You can be more off the target when scoped
                if (World.Camera.IsScoped)
                {
                    m *= 5.5f;
                }

                return (w) * HUD.TargetPickScreenRadius * m;
            }
        }

        private float BestTargetScale
        {
            get
            {
                float lTargetRadiusTo0 = 128;

                // Never smaller than this!
                float lAlphaMod = CurrentPickScreenRadius / lTargetRadiusTo0;

                if (mCurrentBestTarget.IsSensorHit)
                {
                    lAlphaMod = 1.5625f;
                }

                return lAlphaMod;
            }
        }

        private ScreenQuadrant BestTargetScreenQuadrant
        {
            get
            {
                float lScreenVert0 = Utility.ScreenH / 2f;

                float lScreenHorz0 = Utility.ScreenW / 2f;

                // The split point is offset by the same 2 px nudge as the tick origin.
                lScreenVert0 += 2;

                lScreenHorz0 += 2;

                // If we are locking on to our own camera spot and we are aligned, go top right
                if (World.Camera.Target == mCurrentBestTarget.OriginatingComponent && World.Camera.MatchPosition)
                {
                    return ScreenQuadrant.UpperRight;
                }
                // Other wise its based on the screen quad we are in
                else if (mCurrentBestTarget.ScreenPosition.Y < lScreenVert0)
                {
                    if (mCurrentBestTarget.ScreenPosition.X < lScreenHorz0)
                    {
                        return ScreenQuadrant.UpperLeft;
                    }
                    else
                    {
                        return ScreenQuadrant.UpperRight;
                    }
                }
                else
                {
                    if (mCurrentBestTarget.ScreenPosition.X < lScreenHorz0)
                    {
                        return ScreenQuadrant.LowerLeft;
                    }
                    else
                    {
                        return ScreenQuadrant.LowerRight;
                    }
                }
            }
        }

        private Vector2 BestTargetCornerOffset
        {
            get
            {
                float lCornerDistance = 95;

                Vector2 lBaseVal = new Vector2(-lCornerDistance, lCornerDistance) * BestTargetScale;

                switch (BestTargetScreenQuadrant)
                {
                    case ScreenQuadrant.UpperLeft:
                        return Vector2.Transform(lBaseVal, Matrix.CreateRotationZ(MathHelper.Pi + MathHelper.PiOver2));

                    case ScreenQuadrant.UpperRight:
                        return lBaseVal;

                    case ScreenQuadrant.LowerLeft:
                        return Vector2.Transform(lBaseVal, Matrix.CreateRotationZ(MathHelper.Pi));

                    case ScreenQuadrant.LowerRight:
                        return Vector2.Transform(lBaseVal, Matrix.CreateRotationZ(MathHelper.PiOver2));

                    default:
                        return lBaseVal;
                }
            }
        }

        // Es called by the vehicle when it needs the hud to display a missile showed
        public void TellHUDWeFiredAMissile()
        {
            // Uses the shared game time, since this is called outside Update.
            mLastMissileFiredTime = Utility.TempGameTime.TotalGameTime;
        }

        public void TellHUDToHeartbeat()
        {
            // Only a flag is set here. Update stamps the time, so the fade starts from that
            // frame's clock.
            mNeedHeartBeat = true;
        }

        public void RefreshSystemStatus()
        {
            mNeedRefreshSystemStatus = true;
        }

        public Component CurrentBestTarget
        {
            get
            {
                if (mCurrentBestTarget != null)
                {
                    return mCurrentBestTarget.OriginatingComponent;
                }

                return null;
            }

            // NOTE: We only will ever set current best target with LockOnAbleComponent
        }

        public Vector2 CurrentBestTargetScreenPos
        {
            get
            {
                if (mCurrentBestTarget != null)
                {
                    return mCurrentBestTarget.ScreenPosition;
                }

                return Vector2.Zero;
            }
        }

        public float HUDAmmoStartPos
        {
            get
            {
                // The screen x where the ammo readouts begin, from the last drawn layout.
                return Utility.ScreenW - mAmmoConnectorWidth;
            }
        }

        // Pick the readout texture for each ammo type
        private Texture2D GetAmmoTexture( AmmoType ammTyp )
        {
            switch (ammTyp)
            {
                case AmmoType.Bullet38mm:
                    return mAmmoBulletsTexture;
                case AmmoType.Bullet41mm:
                    return mAmmoBulletsTexture;
                case AmmoType.Flak:
                    return mAmmoBulletsTexture;
                case AmmoType.Flare:
                    return mAmmoFlaresTexture;
                case AmmoType.AirBurst:
                    return mAmmoSmallShellsTexture;
                case AmmoType.SmallBurst:
                    return mAmmoSmallShellsTexture;
                case AmmoType.PacketCharge:
                    return mAmmoPacketsTexture;
                case AmmoType.EnergyCharge:
                    return mAmmoChargesTexture;
                case AmmoType.Shell120mm:
                    return mAmmoShellsTexture;
                case AmmoType.Shell50mm:
                    return mAmmoShellsTexture;
                default:
                    return mAmmoBulletsTexture;
            }
        }

        #endregion Externs
    }
}

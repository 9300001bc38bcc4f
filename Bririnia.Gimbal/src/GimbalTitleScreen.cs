/*
 * Runs the game's title screen, with a menu panel over a drifting background scene or a flat
 * watermark, depending on a quality option. ScreenLoadContent builds the worlds, background shapes
 * and controls, then starts a background update and marquee check and loads the player's vehicle
 * preview. Every frame, ScreenInput, ScreenUpdate and ScreenDraw rebuild the GameTime from a
 * private clock that only ScreenUpdate advances, so the intro fade, 36-second scene resets and
 * 9-second camera changes all follow that clock. Menu callbacks push other screens and clear
 * mReadyForInput, so input stays ignored until a frame with nothing held down.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Bririnia.Gimbal.Parts;
using System.Net;
using UpdateGimbal;
using System.Threading;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// Screen implementation that owns two private worlds: a background world for the logo,
    /// particles and camera moves, and a ship world used only to draw the player's vehicle
    /// thumbnail inside the panel.
    /// </summary>
    public sealed class GimbalTitleScreen : IScreen
    {

        private const string MarqueeUrlFilePath = "https://store.shop.example/downloads/marquee.txt";
        private const string GimbalBuyWebpageURL = "http://www.shop.example/buy_landing.html";
        /// <summary>
        /// Public statics hold the three background colors. They are shared by every instance, and
        /// the debug color picker in ScreenInput changes them at run time, so edits last for the
        /// rest of the process.
        /// </summary>
        public static Color BGColor = new Color(131, 239, 255);
        public static Color PlusColor = new Color(0, 252, 237, 210);
        public static Color BlockColor = new Color(0, 4, 7, 255);
        /// <summary>
        /// Picks which color the debug picker edits: 0 is BGColor, 1 is PlusColor and 2 is
        /// BlockColor. Keys D1 to D3 set it.
        /// </summary>
        private int DebugColorPickerColorTypeCursor = 0;

        /// <summary>
        /// Makes the debug keys D1 to D4 fire once per press. It is set when one of them fires and
        /// cleared only on a frame where none of the four is held.
        /// </summary>
        private bool InputHaltFlag = false;
        private StretchyBox mPanel;
        private Vector2 mPanelPosition;
        /// <summary>
        /// Panel size in pixels. ScreenUpdate uses its Y (51) to anchor the panel CornerMargin
        /// pixels above the bottom edge.
        /// </summary>
        private Vector2 mPanelDimensions = new Vector2(575, 51);
        /// <summary>
        /// Start time in seconds on the private clock. It is set on the first draw after the state
        /// is Off and again at each 36-second reset, and it drives both the intro fade and the
        /// reset timing.
        /// </summary>
        private float mScreenStartTime;
        private bool mLoadIsComplete = false;
        /// <summary>
        /// False after any callback that opens another screen. ScreenInput only sets it true on a
        /// frame with no key or mouse button down, so a press that is still held does not reach the
        /// title controls.
        /// </summary>
        private bool mReadyForInput = false;

        private SpriteFont mFont = null;
        private Texture2D mBlack = null;
        private Texture2D mDarkness = null;
        private Texture2D mDemoTitle;

        /// <summary>
        /// Private clock. Only ScreenUpdate adds elapsed time to it, and all three per-frame
        /// methods build their GameTime from it.
        /// </summary>
        private TimeSpan mLocalTimer;
        /// <summary>
        /// Time of the last camera mode change. ScreenUpdate picks a new random mode once
        /// ShiftCamPeriod seconds have passed since this time.
        /// </summary>
        private TimeSpan mLastResetCamTime;

        /// <summary>
        /// Background decals (301 per population) that ScreenUpdate moves and ScreenDraw draws
        /// additively in the high-quality mode.
        /// </summary>
        private List<BaseDecal> mPlusses;
        /// <summary>
        /// Outlined background rectangles (56 per population). ScreenUpdate steps their physics and
        /// ScreenDraw draws them in BlockColor behind the decals.
        /// </summary>
        private List<TitleScreenBackgroundBlock> mBoxes;

        private World mBackgroundWorld;
        private World mShipWorld;

        private Component mTitleComponent;
        /// <summary>
        /// Attachment on the logo that the background camera follows in mode 0. The other camera
        /// modes place the camera relative to its absolute position.
        /// </summary>
        private Component mSightSpot;

        /// <summary>
        /// Copy of the player's selected vehicle for the panel thumbnail. It stays null when the
        /// vehicle cache has no entry for the current VehicleID, and ScreenDraw then draws a faded
        /// question mark.
        /// </summary>
        private Vehicle mCurrentPlayerVehicle;

        /// <summary>
        /// Length in seconds of the fade from black when the screen opens. It is also the delay
        /// before the state moves from Opening to Hold.
        /// </summary>
        private const float BlackIntroDuration = 0.4f;
        /// <summary>
        /// Every ResetPeriod seconds the background shapes are rebuilt and the camera is sent back
        /// to mode 0.
        /// </summary>
        private const float ResetPeriod = 36.0f;
        private const float ShiftCamPeriod = 9.0f;
        private const int CornerMargin = 70;
        /// <summary>
        /// Vehicle thumbnail spot, relative to the panel. The invisible hangar button and the
        /// question-mark placeholder use the same point.
        /// </summary>
        private Vector2 mRelativeVehiclePosition = new Vector2(246, 31);
        /// <summary>
        /// Largest side in pixels of the vehicle thumbnail, and the size of the invisible hangar
        /// button placed over it.
        /// </summary>
        private const float VehicleMaxSize = 110;

        /// <summary>
        /// Last camera mode applied. It starts at 1 so that the first switch to mode 0 also resets
        /// zoom and ZBallistic.
        /// </summary>
        private int mTitleCamMode = 1;

        /// <summary>
        /// Panel controls. They are drawn offset by mPanelPosition, so their positions are relative
        /// to the panel.
        /// </summary>
        private List<IGUIControl> mControls = null;
        /// <summary>
        /// Controls placed in screen coordinates (update and debug buttons). They get input before
        /// mControls and are drawn at a zero offset.
        /// </summary>
        private List<IGUIControl> mTestControls = null;
        private SimpleTextButton mPlayerNameLabelButton;
        private Label mPlayerRankLabel;
        private PlayerRank mPlayerRank;
        private Texture2D mStarTexture1;
        private Texture2D mStarTexture2;
        private Texture2D mStarTexture3;
        private Texture2D mStarTexture4;
        private Texture2D mGimbalWatermark;
        private Label mCopyrightLabel;
        /// <summary>
        /// Credits link. It is in neither control list, so ScreenInput, ScreenUpdate and ScreenDraw
        /// each handle it on their own.
        /// </summary>
        private SimpleTextButton mCreditsLabel;

        private SimpleImageButton mUpsellButton;
        private Button mUpdateButton;

        private Button mTestButtonMoney = null;
        /// <summary>
        /// No shown code assigns these two fields. ScreenUpdate checks each for null before syncing
        /// its Hide flag with debug mode.
        /// </summary>
        private Button mTestButtonDeMoney = null;

        private Button mTestButtonReport = null;

        private Button mTestButtonChat = null;

        /// <summary>
        /// Lock object that guards mCheckUpdateThreadAlive between CheckUpdate on the calling
        /// thread and CheckUpdateAsyncJob on a thread-pool thread.
        /// </summary>
        private object mCheckUpdateThreadLock = new object();
        private bool mCheckUpdateThreadAlive = false;

        /// <summary>
        /// Marquee text. ScreenLoadContent sets it empty and the background job replaces it with
        /// downloaded text. ScreenUpdate scrolls it only when it is non-empty.
        /// </summary>
        private string mMarqueeString;
        private float mMarqueeXPos;
        private SpriteFont mMarqueeFont;

        /// <summary>
        /// Screen state: Off until the first draw, then Opening during the black fade, then Hold.
        /// Exit and update requests set it back to Off.
        /// </summary>
        private GimbalTitleScreenState mState;

        /// <summary>
        /// Music cue handle. ScreenUpdate restarts it whenever it is null or stopped while music
        /// and sound are on, and stops it otherwise.
        /// </summary>
        private Cue mMusic;

        #region constructor
        /// <summary>
        /// Allocates the background world and the lists that ScreenLoadContent fills. Nothing is
        /// loaded here, so ScreenLoadContent must run before any per-frame method.
        /// </summary>
        public GimbalTitleScreen()
        {
            mState = GimbalTitleScreenState.Off;
            mBackgroundWorld = new EmptyWorld(null, Maps.Empty);
            mTestControls = new List<IGUIControl>();
            mControls = new List<IGUIControl>();
            mPlusses = new List<BaseDecal>();
            mBoxes = new List<TitleScreenBackgroundBlock>();
        }

        /// <summary>
        /// Flips debug mode and saves the options at once, so the setting persists. ScreenUpdate
        /// reads it each frame to show or hide the debug buttons.
        /// </summary>
        public void ToggleDebugMode_Callback(object sender, EventArgs e)
        {
            GimbalGameManager.ClientOptions.DebugMode = !GimbalGameManager.ClientOptions.DebugMode;
            ClientOptions.Save(GimbalGameManager.ClientOptions);
        }

        /// <summary>
        /// Opens the console screen over this one and blocks title input until every key is
        /// released.
        /// </summary>
        public void ToggleConsole_Callback(object sender, EventArgs e)
        {
            GimbalGameManager.ScreenManager.PushScreen(new ConsoleScreen());
            this.HaltInputCallback(this, new EventArgs());
        }

        /// <summary>
        /// Adds 500 to the saved money and passes the total through Utility.Clamp with bounds 1800
        /// and 2000 before saving. The value decides the rank and the upsell button's visibility.
        /// </summary>
        public void AddMoneyCallback(object sender, EventArgs e)
        {
            GimbalGameManager.ClientOptions.Money = GimbalGameManager.ClientOptions.Money + 500;
            GimbalGameManager.ClientOptions.Money = Utility.Clamp(GimbalGameManager.ClientOptions.Money, 1800, 2000);
            Console.WriteLine("new money=" + GimbalGameManager.ClientOptions.Money);
            GimbalGameManager.SoundManager.Play("win");
            ClientOptions.Save(GimbalGameManager.ClientOptions);
        }

        /// <summary>
        /// Reverses AddMoneyCallback: subtracts 500, applies the same 1800 and 2000 clamp bounds,
        /// plays the same sound and saves.
        /// </summary>
        public void RemoveMoneyCallback(object sender, EventArgs e)
        {
            GimbalGameManager.ClientOptions.Money = GimbalGameManager.ClientOptions.Money - 500;
            GimbalGameManager.ClientOptions.Money = Utility.Clamp(GimbalGameManager.ClientOptions.Money, 1800, 2000);
            Console.WriteLine("new money=" + GimbalGameManager.ClientOptions.Money);
            GimbalGameManager.SoundManager.Play("win");
            ClientOptions.Save(GimbalGameManager.ClientOptions);
        }

        public void ThrowExceptionCallback(object sender, EventArgs e)
        {
            ClientOptions clientOptions = null;
            clientOptions.Fullscreen = false;
        }

        /// <summary>
        /// Opens the bug report screen and halts title input like the other screen-opening
        /// callbacks.
        /// </summary>
        public void ReportBugCallback(object sender, EventArgs e)
        {
            GimbalGameManager.ScreenManager.PushScreen(new BugScreen());
            this.HaltInputCallback(this, new EventArgs());
        }

        /// <summary>
        /// Passes a web address to Process.Start so the system's default handler opens it, then
        /// halts input.
        /// </summary>
        public void LaunchChatCallback(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("http://qchat.rizon.net/?channels=gimbal");
            this.HaltInputCallback(this, new EventArgs());
        }

        /// <summary>
        /// Tries to open the purchase page in the default browser. If Process.Start throws, a
        /// dialog tells the player where to go instead. Input is halted on both paths.
        /// </summary>
        public void UpsellCallback(object sender, EventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(GimbalBuyWebpageURL);
            }
            catch
            {
                Dialog dialog = new Dialog("Could not load browser!\n\nPlease visit www.shop.example for details.");
                GimbalGameManager.ScreenManager.PushScreen(dialog);
            }
            this.HaltInputCallback(this, new EventArgs());

        }

        /// <summary>
        /// The menu callbacks below each push one screen on top of this one and halt input. They
        /// also clear mReadyForInput, so when control returns, nothing fires until all input is
        /// released.
        /// </summary>
        public void OnlineCombatCallback(object sender, EventArgs e)
        {
            GimbalGameManager.ScreenManager.PushScreen(new OnlineCombatScreen());
            this.HaltInputCallback(this, new EventArgs());
        }

        public void HangarCallback(object sender, EventArgs e)
        {
            GimbalGameManager.ScreenManager.PushScreen(new HangarScreen(GimbalGameManager.ClientOptions.VehicleID, false, int.MaxValue));
            this.HaltInputCallback(this, new EventArgs());
        }

        public void HostGameCallback(object sender, EventArgs e)
        {
            GimbalGameManager.ScreenManager.PushScreen(new HostGameScreen());
            this.HaltInputCallback(this, new EventArgs());
        }

        public void SettingsCallback(object sender, EventArgs e)
        {
            GimbalGameManager.ScreenManager.PushScreen(new SettingsScreen());
            this.HaltInputCallback(this, new EventArgs());
        }
        
        public void PilotCallback(object sender, EventArgs e)
        {
            GimbalGameManager.ScreenManager.PushScreen(new PilotScreen());
            this.HaltInputCallback(this, new EventArgs());
        }

        public void CreditsCallback(object sender, EventArgs e)
        {
            GimbalGameManager.ScreenManager.PushScreen(new CreditsScreen());
            this.HaltInputCallback(this, new EventArgs());
        }

        /// <summary>
        /// Setting the state to Off before giving up control means a later ScreenDraw on this
        /// instance restarts the intro fade and its start time.
        /// </summary>
        public void ExitCallback(object sender, EventArgs e)
        {
            mState = GimbalTitleScreenState.Off;
            GimbalGameManager.ScreenManager.RelinquishControl(this, false);
        }
        /// <summary>
        /// Only clears the ready flag. ScreenInput sets it again on the first frame with no key or
        /// mouse button down.
        /// </summary>
        public void HaltInputCallback(object sender, EventArgs e)
        {
            mReadyForInput = false;
        }
        #endregion

        #region IScreen members
        public bool LoadAsynchronously
        {
            get { return false; }
        }
        /// <summary>
        /// Returns a new loading screen on every read.
        /// </summary>
        public IScreen LoadingScreen
        {
            get { return new LightLoadingScreen(this); }
        }
        public bool LoadIsComplete
        {
            get { return mLoadIsComplete; }
        }
        public bool ShowsThrough
        {
            get { return false; }
        }
        public bool ShowsMouse
        {
            get { return true; }
        }

        /// <summary>
        /// Loads assets and builds the whole screen. The order matters: the logo must exist before
        /// PopulateBackgroundShapes, which places shapes around its position, and the controls must
        /// exist before CheckUpdate, whose job may unhide mUpdateButton. ScreenWakeUpDudeYoureOn
        /// runs before mLoadIsComplete is set, so the thumbnail is ready once loading reports
        /// complete.
        /// </summary>
        public void ScreenLoadContent()
        {
            mFont = Utility.LoadFont("colinsfont");
            mBlack = Utility.LoadTexture("black");
            mDarkness = Utility.LoadTexture("screendarkness");
            mDemoTitle = Utility.LoadTexture("demo_title");

            mStarTexture1 = Utility.LoadTexture("star1s");
            mStarTexture2 = Utility.LoadTexture("star2s");
            mStarTexture3 = Utility.LoadTexture("star3s");
            mStarTexture4 = Utility.LoadTexture("star4s");
            mGimbalWatermark = Utility.LoadTexture("gimbal_watermark_light");
            mMarqueeString = "";
            mMarqueeFont = Utility.LoadFont("moirebig");
            // The marquee starts just off the right edge and scrolls left from there.
            mMarqueeXPos = Utility.ScreenW;

            mPanel = new StretchyBox("window_box");
            mPanel.LoadContent();

            // The ship world draws only the vehicle thumbnail. ScreenDraw moves its camera centre
            // and zoom every frame to fit the vehicle in the panel.
            mShipWorld = new EmptyWorld(null, Maps.Empty);
            mShipWorld.Camera.ScreenCenter = Utility.ScreenCenter;
            mShipWorld.Camera.ForceZoom(1.0f);



            ////////////////
            //Background World
            mBackgroundWorld.LoadContent();
            // The background camera springs toward its target instead of snapping, and starts with
            // the same slow ZBallistic drift that camera mode 0 restores.
            mBackgroundWorld.Camera.ScreenCenter = Utility.ScreenCenter;
            mBackgroundWorld.Camera.DampingFactor = 2.0f;
            mBackgroundWorld.Camera.SpringFactor = 2.0f;
            mBackgroundWorld.Camera.ForceZoom(1.0f);
            mBackgroundWorld.Camera.ZBallistic.Velocity = new Vector2(0, -0.02f);

            //create the Title component
            Vehicle titleVehicle = new Vehicle("title component", new Player(mBackgroundWorld.TeamNature), ClippingType.HugeObject);
            // The logo is the core of a dummy vehicle owned by a new player, and it enters the
            // background world as an insignificant player, so its position anchors the whole
            // scene.
            titleVehicle.OwnerPlayer.AssignPrimaryVehicle(titleVehicle);
            mTitleComponent = new Parts.GimbalLogo();
            titleVehicle.AssignCoreComponent(mTitleComponent);
            mTitleComponent.Physics.Position = new Vector2(1910, -500);
            mBackgroundWorld.IntroduceNewPlayer(titleVehicle.OwnerPlayer, PlayerType.Insignificant);

            //create the sight spot
            mSightSpot = new Parts.SightSpot(new Vector2(100, 40));
            // The sight spot rides on the logo, so the camera in mode 0 follows the logo with a
            // fixed offset while angle matching stays off.
            mTitleComponent.AddAttachmentToThis(mSightSpot);
            mBackgroundWorld.Camera.Target = mSightSpot;
            mBackgroundWorld.Camera.MatchPosition = true;
            mBackgroundWorld.Camera.MatchAngle = false;

            PopulateBackgroundShapes();



            #region Interface objects
            // Menu buttons stack down from AnchorPos in 29-pixel steps. Relative to the panel they
            // sit at y = -29, 0, 29 and 58, with small x nudges on some.
            Vector2 AnchorPos = new Vector2(-20, -29);
            Vector2 HookPos = AnchorPos;
            Vector2 HookTrans = new Vector2(0, 29);

            Color gimbalGold = new Color(244, 232, 54);

            SimpleImageButton onlineCombat = new SimpleImageButton(HookPos, false, "online_combat", gimbalGold);
            onlineCombat.OnClick += this.OnlineCombatCallback;
            // FireOnDownClick is set on most buttons. The halt-input gate then waits for that same
            // press to be released before the title takes input again.
            onlineCombat.FireOnDownClick = true;
            this.mControls.Add(onlineCombat);
            HookPos += HookTrans;

            SimpleImageButton hostGameButton = new SimpleImageButton(HookPos + new Vector2(1, 0), false, "host_game", gimbalGold);
            hostGameButton.OnClick += this.HostGameCallback;
            this.mControls.Add(hostGameButton);
            hostGameButton.FireOnDownClick = true;
            HookPos += HookTrans;

            SimpleImageButton settingsButton = new SimpleImageButton(HookPos + new Vector2(0, 0), false, "settings", Color.Yellow);
            settingsButton.OnClick += this.SettingsCallback;
            settingsButton.FireOnDownClick = true;
            this.mControls.Add(settingsButton);
            HookPos += HookTrans;

            SimpleImageButton exitButton = new SimpleImageButton(HookPos + new Vector2(0, 0), false, "exit", Color.Yellow);
            exitButton.OnClick += this.ExitCallback;
            exitButton.SoundName = "bink_low";
            exitButton.FireOnDownClick = true;
            this.mControls.Add(exitButton);
            HookPos += HookTrans;


            //General Panel stuff
            HookPos = new Vector2(312, -6);
            HookTrans = new Vector2(0, 27);
            mPlayerNameLabelButton = new SimpleTextButton(HookPos, 310.0f, WrapMode.WindowBound, "moirebold", Color.White, Color.Yellow);
            mPlayerNameLabelButton.OnClick += this.PilotCallback;
            mPlayerNameLabelButton.Text = "Pilot: " + GimbalGameManager.ClientOptions.PlayerName;
            this.mControls.Add(mPlayerNameLabelButton);
            HookPos += HookTrans;

            mPlayerRankLabel = new Label(HookPos, 1000.0f, WrapMode.WindowBound, "colinsfont", Color.White);
            mPlayerRankLabel.Text = "";
            this.mControls.Add(mPlayerRankLabel);
            HookPos += HookTrans;

            //Hangar button section
            // invisible button over the vehicle
            InvisibleButton vehicleButton = new InvisibleButton(mRelativeVehiclePosition, new Vector2(VehicleMaxSize), true);
            vehicleButton.OnClick += this.HangarCallback;
            vehicleButton.FireOnDownClick = true;
            this.mControls.Add(vehicleButton);

            SimpleImageButton hangarButton = new SimpleImageButton(new Vector2(316, 57), false, "hangar", gimbalGold);
            hangarButton.OnClick += this.HangarCallback;
            hangarButton.FireOnDownClick = true;
            this.mControls.Add(hangarButton);
            HookPos += HookTrans;


            // The upsell button starts hidden. ScreenUpdate shows it only once money reaches 2000.
            mUpsellButton = new SimpleImageButton(AnchorPos + new Vector2(410, -55), false, "upsell_button", Color.Yellow);
            mUpsellButton.OnClick += this.UpsellCallback;
            mUpsellButton.SoundName = "bink_low";
            mUpsellButton.FireOnDownClick = true;
            mUpsellButton.Hide = true;
            this.mControls.Add(mUpsellButton);
            HookPos += HookTrans;


            
            //copyright
            mCopyrightLabel = new Label(new Vector2(Utility.ScreenW - 518, Utility.ScreenH - 25), 642.0f, WrapMode.WindowBound);
            mCopyrightLabel.Text = "Copyright 2012 brilebex LABS";
            mCreditsLabel = new SimpleTextButton(new Vector2(Utility.ScreenW - 84, Utility.ScreenH - 25), 642.0f, WrapMode.Unbounded, "colinsfont", Color.White, Color.Yellow);
            mCreditsLabel.OnClick += this.CreditsCallback;
            mCreditsLabel.Text = "Credits";
            // The low-quality background is cleared to a near-white color, and these two labels
            // are switched to black.
            if (!GimbalGameManager.ClientOptions.HighQualityTitleScreen)
            {
                mCopyrightLabel.Color = Color.Black;
                mCreditsLabel.Color = Color.Black;
            }

            //update button
            mUpdateButton = new Button(new Vector2(2, 2), new Vector2(380, 22), false, "thinbutton");
            mUpdateButton.LabelColor = Color.White;
            mUpdateButton.OnClick += this.OnUpdateButton;
            mUpdateButton.Label = "New Update Available - Update Now!";
            mUpdateButton.Hide = true;
            this.mTestControls.Add(mUpdateButton);




            //TEST buttons           
            mTestButtonReport = new Button(new Vector2(Utility.ScreenW - 266, 2), new Vector2(260, 22), false, "thinbutton");
            mTestButtonReport.LabelColor = Color.White;
            mTestButtonReport.OnClick += this.ReportBugCallback;
            mTestButtonReport.Label = "Report Bug / Suggestion";
            this.mTestControls.Add(mTestButtonReport);

            mTestButtonChat = new Button(new Vector2(Utility.ScreenW - 266, 30), new Vector2(260, 22), false, "thinbutton");
            mTestButtonChat.LabelColor = Color.White;
            mTestButtonChat.OnClick += this.LaunchChatCallback;
            mTestButtonChat.Label = "Launch Chat";
            this.mTestControls.Add(mTestButtonChat);
            #endregion

            // Starts the background job that checks for updates and downloads the marquee text. It
            // runs while the screen keeps loading.
            CheckUpdate();

            // Loads the player's vehicle thumbnail, using the shared temporary GameTime as the
            // argument.
            ScreenWakeUpDudeYoureOn(Utility.TempGameTime);

            mLoadIsComplete = true;

            // Sets the map on the shared server options to FlightTest every time the title screen
            // loads.
            ServerOptions serverOptions = GimbalGameManager.ServerOptions;
            serverOptions.Map = Maps.FlightTest;
        }

        /// <summary>
        /// 检查更新 - 使用UpdateGimbal
        /// </summary>
        public void CheckUpdate()
        {
            // Queues the job only while the alive flag is clear. The job sets the flag itself when
            // it starts, under the same lock.
            lock (mCheckUpdateThreadLock)
            {
                if (!mCheckUpdateThreadAlive)
                {
                    ThreadPool.QueueUserWorkItem(new WaitCallback(this.CheckUpdateAsyncJob));
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. If the update check is enabled and reports an update, it
        /// shows the update button, pushes a confirmation dialog wired to OnUpdateButton, halts
        /// input and returns without downloading the marquee.
        /// </summary>
        public void CheckUpdateAsyncJob(object threadContext)
        {
            lock (mCheckUpdateThreadLock)
            {
                mCheckUpdateThreadAlive = true;
            }

            // 检查是否需要更新 - 只有在配置中启用时才检查
            try
            {
                if (GimbalGameManager.ClientOptions.CheckForUpdates && UpdateGimbal.UpdateGimbal.GimbalNeedsUpdate())
                {
                    mUpdateButton.Hide = false;
                    ConfirmationDialog confirmDialog = new ConfirmationDialog(
                        "An update for Gimbal is available.\n\nGimbal will close and begin the update.", 
                        "Okay", 
                        "Cancel");
                    confirmDialog.OnAccept += this.OnUpdateButton;
                    GimbalGameManager.ScreenManager.PushScreen(confirmDialog);
                    this.HaltInputCallback(this, new EventArgs());
                    return;
                }
            }
            catch
            {
                // Any exception from the update check keeps the update button hidden, and the job
                // goes on to the marquee download.
                mUpdateButton.Hide = true;
            }

            // 获取Marquee消息
            try
            {
                using (WebClient client = new WebClient())
                {
                    // A null proxy makes WebClient connect directly instead of using the system
                    // proxy.
                    client.Proxy = null;
                    // The marquee string is replaced only on success. If the download fails it
                    // keeps its previous value, empty after load, and ScreenUpdate leaves it
                    // still.
                    mMarqueeString = client.DownloadString(MarqueeUrlFilePath);
                }
            }
            catch
            {
            }

            lock (mCheckUpdateThreadLock)
            {
                mCheckUpdateThreadAlive = false;
            }
        }

        /// <summary>
        /// Used by both the update button and the confirmation dialog. It raises the screen
        /// manager's UpdateRequested flag, sets the state to Off and hands control back.
        /// </summary>
        public void OnUpdateButton(object sender, EventArgs e)
        {
            GimbalGameManager.ScreenManager.UpdateRequested = true;
            mState = GimbalTitleScreenState.Off;
            GimbalGameManager.ScreenManager.RelinquishControl(this, false);
        }

        /// <summary>
        /// Generates the background shapes that compose the background.
        /// </summary>
        private void PopulateBackgroundShapes()
        {
            // Rebuilds both shape lists from scratch. ScreenUpdate calls it every ResetPeriod, so
            // clearing first keeps the counts at 301 decals and 56 boxes.
            mPlusses.Clear();
            mBoxes.Clear();
            IRandom tempRandom = Utility.Random;
            // The shared random source is reseeded with a fixed value, so every rebuild produces
            // the same decal layout.
            tempRandom.ReSeed(100);

            //生成背景十字星
            for (int i = 0; i <= 300; i++)
            {
                float TempRadialDistance = 2000.0f;
                Vector2 TempPosition = new Vector2(tempRandom.Next_f(200.0f, TempRadialDistance), 0);
                TempPosition = Vector2.Transform(TempPosition, Matrix.CreateRotationZ(tempRandom.Next_f(0, MathHelper.TwoPi)));
                TempPosition = TempPosition + mTitleComponent.Physics.Position;
                BaseDecal tempBlock = new BaseDecal(TempPosition, "nug");
                // The angle and drift axis are snapped to multiples of a quarter turn, so decals
                // only move along the screen axes. The angle comes from Utility.Random directly,
                // and the other values from tempRandom.
                tempBlock.Physics.Angle = (float)Utility.Random.Next_i(0, 3) * MathHelper.PiOver2;
                tempBlock.Scale = tempRandom.Next_f(0.06f, 0.4f);
                tempBlock.BlurOn = false;
                tempBlock.WanderOn = false;
                tempBlock.Color = PlusColor;
                float termSpeedLinear = 20.0f;
                // Speed is random between 0 and 20. The switch then rotates the velocity vector
                // onto one of four axis directions.
                tempBlock.Physics.Velocity = new Vector2(tempRandom.Next_f(0, termSpeedLinear), 0);
                int direction = tempRandom.Next_i(0, 3);
                switch (direction)
                {
                    case 0:
                        tempBlock.Physics.Velocity = Vector2.Transform(tempBlock.Physics.Velocity, Matrix.CreateRotationZ(0));
                        break;
                    case 1:
                        tempBlock.Physics.Velocity = Vector2.Transform(tempBlock.Physics.Velocity, Matrix.CreateRotationZ(MathHelper.PiOver2));
                        break;
                    case 2:
                        tempBlock.Physics.Velocity = Vector2.Transform(tempBlock.Physics.Velocity, Matrix.CreateRotationZ(MathHelper.Pi));
                        break;
                    case 3:
                        tempBlock.Physics.Velocity = Vector2.Transform(tempBlock.Physics.Velocity, Matrix.CreateRotationZ(3 * MathHelper.PiOver2));
                        break;
                }
                // Decals get the background world as their world but are kept in mPlusses, not in
                // the world's particle lists. ScreenUpdate and ScreenDraw handle them directly.
                tempBlock.World = mBackgroundWorld;

                mPlusses.Add(tempBlock);
            }


            int[] intTable = { 897602613, 1004107735, 599329651, 1116528234, 821551550, 1858229061, 1510040583, 1821046231, 807066248, 1348139093, 42835227, 1685230287, 86061885, 1701402366, 721418557, 1284294235, 1700122200, 1336415026, 1465968376, 2029278574, 1814838783, 1543870969, 1230078658, 982803647, 1486007549, 1441538399, 536940659, 1578808468, 1392149175, 1947974, 1808961484, 1152136147, 2029200696, 2015534867, 332074119, 371645222, 207170391, 1941413524, 1014325719, 1922951411, 240851707, 24699748, 1269399548, 542141984, 1588554732, 1696934373, 2144610663, 397838729, 1039068674, 1336674946, 609755324, 381433650, 1058819081, 1478723388, 810008495, 1753210014, 1450784915, 91288877, 1766367037, 1289025872, 853912328 };
            float[] floatTable = { 0.6706025f, 0.7999547f, 0.9577137f, 0.8234406f, 0.8137457f, 0.7442071f, 0.1257778f, 0.4626701f, 0.5955338f, 0.5651892f, 0.5648245f, 0.1773362f, 0.1031447f, 0.6815088f, 0.5752738f, 0.6278533f, 0.2997966f, 0.5897518f, 0.4134483f, 0.111326f, 0.6332323f, 0.6483997f, 0.2248879f, 0.654032f, 0.4274984f, 0.1646708f, 0.1286842f, 0.7212417f, 0.4868074f, 0.3204687f, 0.6643757f, 0.009599921f, 0.1839873f, 0.9987708f, 0.4829479f, 0.6083276f, 0.7845187f, 0.4212858f, 0.1647913f, 0.7954394f, 0.07362425f, 0.8450763f, 0.8364009f, 0.6942015f, 0.0808507f, 0.3865064f, 0.8463876f, 0.4408759f, 0.165346f, 0.5193192f, 0.4717458f, 0.5973648f, 0.430863f, 0.436505f, 0.8435827f, 0.4741688f, 0.782676f, 0.01713314f, 0.5656738f, 0.7798625f, 0.3010258f, 0.1068039f, 0.8051208f, 0.7355065f, 0.2119465f, 0.4836084f, 0.4294485f, 0.02625581f, 0.5824221f, 0.3282699f, 0.4344828f, 0.701295f, 0.100301f, 0.4740811f, 0.2234998f, 0.2248534f, 0.6646681f, 0.527025f, 0.8855831f, 0.5682518f, 0.3480136f, 0.5777031f, 0.6906226f, 0.003162131f, 0.05649111f, 0.2794025f, 0.05653837f, 0.3582648f, 0.9740468f, 0.5813856f, 0.1108811f, 0.8428298f, 0.6817376f, 0.08987067f, 0.44549f, 0.8056837f, 0.1025931f, 0.002022271f, 0.1422877f, 0.8518521f, 0.308595f, 0.7936333f, 0.3408204f, 0.09721781f, 0.7740008f, 0.2212208f, 0.2368689f, 0.7905501f, 0.6342434f, 0.7929859f, 0.4262864f, 0.1811557f, 0.3030196f, 0.2717315f, 0.07621798f, 0.9823741f, 0.5189154f, 0.3632f, 0.38067f, 0.6520534f, 0.5747974f, 0.08153506f, 0.07989945f, 0.1105983f, 0.3459913f, 0.4354153f, 0.8387705f, 0.311186f, 0.2628578f, 0.9385821f, 0.9593205f, 0.6869962f, 0.752826f, 0.3445168f, 0.320331f, 0.5927973f, 0.8887518f, 0.6635842f, 0.2643343f, 0.07049368f, 0.8308616f, 0.9258043f, 0.1599136f, 0.2035821f, 0.945395f, 0.4129633f, 0.688767f, 0.09631071f, 0.6924657f, 0.1413214f, 0.1262706f, 0.9481868f, 0.1988281f, 0.9542153f, 0.1151005f, 0.6446505f, 0.3644374f, 0.312411f, 0.3892218f, 0.03745388f, 0.1743986f, 0.04286898f, 0.7878727f, 0.7134969f, 0.9112132f, 0.8172007f, 0.009405766f, 0.9559642f, 0.4201871f, 0.2755017f, 0.6351884f, 0.1381252f, 0.8498945f, 0.2498151f, 0.8630099f, 0.5905249f, 0.6115046f, 0.2182462f, 0.3721443f, 0.6887562f, 0.9345365f, 0.5484838f, 0.6196839f, 0.5981615f, 0.5184507f, 0.5365825f, 0.1224597f, 0.308138f, 0.902526f, 0.6250906f, 0.9752702f, 0.9841554f, 0.8752649f, 0.1319156f, 0.1703064f, 0.936685f, 0.9233264f, 0.3190269f, 0.9769753f, 0.05354022f, 0.1146223f, 0.4494011f, 0.7986969f, 0.7849994f, 0.9561524f, 0.6707247f, 0.09911657f, 0.9737684f, 0.3627293f, 0.1975169f, 0.4112443f, 0.1657676f, 0.8836046f, 0.153042f, 0.3270504f, 0.139463f, 0.2248039f, 0.274545f, 0.8788545f, 0.4052668f, 0.479589f, 0.04793976f, 0.4354593f, 0.2049021f, 0.6155095f, 0.5715085f, 0.5661436f, 0.9757237f, 0.06904956f, 0.7378855f, 0.3374604f, 0.02419859f, 0.2318013f, 0.525974f, 0.001501746f, 0.8065365f, 0.6777481f, 0.7206713f, 0.004538844f, 0.4436339f, 0.7702844f, 0.9919765f, 0.8375123f, 0.364956f };
            // Boxes draw from a fixed-table random source reseeded with a constant, so their
            // sizes, places and directions repeat on every rebuild.
            tempRandom = new TableRandom(intTable, floatTable);
            tempRandom.ReSeed(109);

            // Shifts every box 100 pixels down from the logo-centred ring the decals use.
            Vector2 overlayOffsetFactor = new Vector2(0, 100);
            for (int i = 0; i <= 55; i++)
            {
                float TempRadialDistance = 2000.0f;
                TitleScreenBackgroundBlock tempBlock = new TitleScreenBackgroundBlock();
                // Width and height are each drawn from the 60 to 1000 range, and ScreenDraw
                // centres the box on its physics position.
                tempBlock.Width = tempRandom.Next_f(60, 1000);
                tempBlock.Height = tempRandom.Next_f(60, 1000);
                tempBlock.Box = new StretchyBox("basic_outline_box");
                tempBlock.Box.LoadContent();
                Vector2 TempPosition = new Vector2(tempRandom.Next_f(TempRadialDistance, 0), 0);
                TempPosition = Vector2.Transform(TempPosition, Matrix.CreateRotationZ(tempRandom.Next_f(0, MathHelper.TwoPi)));
                TempPosition = TempPosition + mTitleComponent.Physics.Position;
                TempPosition += overlayOffsetFactor;
                tempBlock.Physics = new Physics(TempPosition);
                float termSpeedLinear = 10.0f;
                // Every box moves at speed 10, in one of four axis directions picked by the
                // switch.
                tempBlock.Physics.Velocity = new Vector2(termSpeedLinear, 0);
                switch (tempRandom.Next_i(0, 3))
                {
                    case 0:
                        tempBlock.Physics.Velocity = Vector2.Transform(tempBlock.Physics.Velocity, Matrix.CreateRotationZ(0));
                        break;
                    case 1:
                        tempBlock.Physics.Velocity = Vector2.Transform(tempBlock.Physics.Velocity, Matrix.CreateRotationZ(MathHelper.PiOver2));
                        break;
                    case 2:
                        tempBlock.Physics.Velocity = Vector2.Transform(tempBlock.Physics.Velocity, Matrix.CreateRotationZ(MathHelper.Pi));
                        break;
                    case 3:
                        tempBlock.Physics.Velocity = Vector2.Transform(tempBlock.Physics.Velocity, Matrix.CreateRotationZ(3 * MathHelper.PiOver2));
                        break;
                }
                mBoxes.Add(tempBlock);
            }
            // The table source is reseeded after use. The shared Utility.Random stays on the fixed
            // seed set at the start of this method.
            tempRandom.ReSeed();
        }

        /// <summary>
        /// Handles input on the private clock. While input is halted it only waits for a frame with
        /// nothing held. Otherwise it feeds the test controls, the credits link, the console and
        /// debug toggles, the debug color picker, the panel controls and Escape, in that order.
        /// </summary>
        public void ScreenInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
        {
            // The clock is read here but not advanced. Only ScreenUpdate moves mLocalTimer
            // forward.
            gameTime = new GameTime(mLocalTimer, gameTime.ElapsedGameTime, mLocalTimer, gameTime.ElapsedGameTime);

            if (mReadyForInput == false)
            {
                if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState))
                {
                    mReadyForInput = true;
                }
            }
            else
            {
                foreach (IGUIControl control in mTestControls)
                {
                    control.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);
                }
                mCreditsLabel.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);

                // Each toggle also halts input, so a held key fires once and not again on every
                // frame until release.
                if (GimbalGameManager.ClientOptions.InputMappings.ToggleConsole.IsBeingTriggeredByInput(keyboardState, bririniaPadState, mouseState))
                {
                    this.ToggleConsole_Callback(this, new EventArgs());
                    this.HaltInputCallback(this, new EventArgs());
                }

                if (GimbalGameManager.ClientOptions.InputMappings.ToggleDebugMode.IsBeingTriggeredByInput(keyboardState, bririniaPadState, mouseState))
                {
                    this.ToggleDebugMode_Callback(this, new EventArgs());
                    this.HaltInputCallback(this, new EventArgs());
                }

                // Debug color picker. D1 to D3 choose a color, D4 dumps all three to the console,
                // and Insert/Delete, Home/End and PageUp/PageDown nudge hue, saturation and
                // lightness.
                if (GimbalGameManager.ClientOptions.DebugMode)
                {
                    if (keyboardState.IsKeyDown(Keys.D1))
                    {
                        if (InputHaltFlag == false)
                        {
                            InputHaltFlag = true;
                            DebugColorPickerColorTypeCursor = 0;
                            GimbalGameManager.ScreenManager.PushNotification(new Notification("Change BGColor. H=INS/DEL S=HOME/END L=PGUP/PGDN"));
                        }
                    }
                    else if (keyboardState.IsKeyDown(Keys.D2))
                    {
                        if (InputHaltFlag == false)
                        {
                            InputHaltFlag = true;
                            DebugColorPickerColorTypeCursor = 1;
                            GimbalGameManager.ScreenManager.PushNotification(new Notification("Change PlusColor. H=INS/DEL S=HOME/END L=PGUP/PGDN"));
                        }
                    }
                    else if (keyboardState.IsKeyDown(Keys.D3))
                    {
                        if (InputHaltFlag == false)
                        {
                            InputHaltFlag = true;
                            DebugColorPickerColorTypeCursor = 2;
                            GimbalGameManager.ScreenManager.PushNotification(new Notification("Change BlockColor. H=INS/DEL S=HOME/END L=PGUP/PGDN"));
                        }
                    }
                    else if (keyboardState.IsKeyDown(Keys.D4))
                    {
                        if (InputHaltFlag == false)
                        {
                            InputHaltFlag = true;
                            GimbalGameManager.ScreenManager.PushNotification(new Notification("Colors dumped to console."));
                            GimbalGameManager.Console.Push("BGColor=" + BGColor.ToString());
                            GimbalGameManager.Console.Push("Plusolor=" + PlusColor.ToString());
                            GimbalGameManager.Console.Push("BlockColor=" + BlockColor.ToString());
                        }
                    }
                    else
                    {
                        InputHaltFlag = false;
                    }
                    // The step scales with frame time, so a held key changes the value by 50 units
                    // per second. At 60 frames per second that is about 0.83 per frame.
                    float hslAdjust = (float)gameTime.ElapsedGameTime.TotalSeconds * 50;
                    if (keyboardState.IsKeyDown(Keys.Insert))
                    {
                        switch (DebugColorPickerColorTypeCursor)
                        {
                            case 0:
                                BGColor = HSLColor.Adjust(BGColor, hslAdjust, 0.0f, 0.0f);
                                break;
                            case 1:
                                PlusColor = HSLColor.Adjust(PlusColor, hslAdjust, 0.0f, 0.0f);
                                break;
                            case 2:
                                BlockColor = HSLColor.Adjust(BlockColor, hslAdjust, 0.0f, 0.0f);
                                break;
                        }
                    }
                    if (keyboardState.IsKeyDown(Keys.Delete))
                    {
                        switch (DebugColorPickerColorTypeCursor)
                        {
                            case 0:
                                BGColor = HSLColor.Adjust(BGColor, -hslAdjust, 0.0f, 0.0f);
                                break;
                            case 1:
                                PlusColor = HSLColor.Adjust(PlusColor, -hslAdjust, 0.0f, 0.0f);
                                break;
                            case 2:
                                BlockColor = HSLColor.Adjust(BlockColor, -hslAdjust, 0.0f, 0.0f);
                                break;
                        }
                    }
                    if (keyboardState.IsKeyDown(Keys.Home))
                    {
                        switch (DebugColorPickerColorTypeCursor)
                        {
                            case 0:
                                BGColor = HSLColor.Adjust(BGColor, 0.0f, hslAdjust, 0.0f);
                                break;
                            case 1:
                                PlusColor = HSLColor.Adjust(PlusColor, 0.0f, hslAdjust, 0.0f);
                                break;
                            case 2:
                                BlockColor = HSLColor.Adjust(BlockColor, 0.0f, hslAdjust, 0.0f);
                                break;
                        }
                    }
                    if (keyboardState.IsKeyDown(Keys.End))
                    {
                        switch (DebugColorPickerColorTypeCursor)
                        {
                            case 0:
                                BGColor = HSLColor.Adjust(BGColor, 0.0f, -hslAdjust, 0.0f);
                                break;
                            case 1:
                                PlusColor = HSLColor.Adjust(PlusColor, 0.0f, -hslAdjust, 0.0f);
                                break;
                            case 2:
                                BlockColor = HSLColor.Adjust(BlockColor, 0.0f, -hslAdjust, 0.0f);
                                break;
                        }
                    }
                    if (keyboardState.IsKeyDown(Keys.PageUp))
                    {
                        switch (DebugColorPickerColorTypeCursor)
                        {
                            case 0:
                                BGColor = HSLColor.Adjust(BGColor, 0.0f, 0.0f, hslAdjust);
                                break;
                            case 1:
                                PlusColor = HSLColor.Adjust(PlusColor, 0.0f, 0.0f, hslAdjust);
                                break;
                            case 2:
                                BlockColor = HSLColor.Adjust(BlockColor, 0.0f, 0.0f, hslAdjust);
                                break;
                        }
                    }
                    if (keyboardState.IsKeyDown(Keys.PageDown))
                    {
                        switch (DebugColorPickerColorTypeCursor)
                        {
                            case 0:
                                BGColor = HSLColor.Adjust(BGColor, 0.0f, 0.0f, -hslAdjust);
                                break;
                            case 1:
                                PlusColor = HSLColor.Adjust(PlusColor, 0.0f, 0.0f, -hslAdjust);
                                break;
                            case 2:
                                BlockColor = HSLColor.Adjust(BlockColor, 0.0f, 0.0f, -hslAdjust);
                                break;
                        }
                    }
                    // Decals copy PlusColor only when they are built, so this loop reapplies it
                    // each debug frame to show picker edits at once.
                    foreach (BaseDecal plus in mPlusses)
                    {
                        plus.Color = PlusColor;
                    }
                }

                foreach (IGUIControl control in mControls)
                {
                    control.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);
                }
                // Escape quits the whole game from the title screen, after the controls have had
                // their input.
                if (keyboardState.IsKeyDown(Keys.Escape))
                {
                    GimbalGameManager.ScreenManager.ExitGame();
                } 
            }
        }

        /// <summary>
        /// Advances the private clock, then updates music, layout, control visibility, rank text,
        /// the background simulation and timers, and the marquee. The reset and camera-shift checks
        /// compare against mScreenStartTime, which ScreenDraw sets first, so the first draw is
        /// where timing starts.
        /// </summary>
        public void ScreenUpdate(GameTime gameTime)
        {

            if (GimbalGameManager.ClientOptions.MusicOn && GimbalGameManager.ClientOptions.SoundOn)
            {
                if (mMusic == null || mMusic.IsStopped)
                {
                    mMusic = GimbalGameManager.SoundManager.PlayMusic("Composer_-_Theme_for_Gimbal");
                }
            }
            else
            {
                GimbalGameManager.SoundManager.Stop(mMusic);
            }

            mLocalTimer += gameTime.ElapsedGameTime;
            gameTime = new GameTime(mLocalTimer, gameTime.ElapsedGameTime, mLocalTimer, gameTime.ElapsedGameTime);


            // The panel sits CornerMargin pixels in from the left and bottom. With a 768-pixel
            // screen, Y = 768 - 51 - 70 = 647.
            mPanelPosition = new Vector2(CornerMargin, Utility.ScreenH - mPanelDimensions.Y - CornerMargin);

            Vector2 overlayOffsetFactor = Vector2.Zero;
            if (GimbalGameManager.ClientOptions.XResolution <= 1024)
            {
                overlayOffsetFactor = new Vector2(6, 6);
            }
            mCopyrightLabel.Position = new Vector2(Utility.ScreenW - 470, Utility.ScreenH - 25) + overlayOffsetFactor;
            mCreditsLabel.Position = new Vector2(Utility.ScreenW - 84, Utility.ScreenH - 25) + overlayOffsetFactor;
            // Visibility is set from the current state every frame, so changes to money or debug
            // mode show up on the next frame without extra calls.
            mUpsellButton.Hide = GimbalGameManager.ClientOptions.Money < 2000;
            mTestButtonReport.Hide = !GimbalGameManager.ClientOptions.DebugMode;
            mTestButtonChat.Hide = !GimbalGameManager.ClientOptions.DebugMode;
            if (mTestButtonMoney != null)
            {
                mTestButtonMoney.Hide = !GimbalGameManager.ClientOptions.DebugMode;
            }
            if (mTestButtonDeMoney != null)
            {
                mTestButtonDeMoney.Hide = !GimbalGameManager.ClientOptions.DebugMode;
            }

            foreach (IGUIControl control in mTestControls)
            {
                // Controls get the shared temporary GameTime here, while the credits link and the
                // scene get the private clock.
                control.Update(Utility.TempGameTime);
            }
            foreach (IGUIControl control in mControls)
            {
                control.Update(Utility.TempGameTime);
            }
            mCreditsLabel.Update(gameTime);

            // Rank is worked out from money each frame, and both the star row in ScreenDraw and
            // the rank label use it.
            mPlayerRank = GameLogicHandler.GetRank(GimbalGameManager.ClientOptions.Money);
            mPlayerNameLabelButton.Text = "Pilot: " + GimbalGameManager.ClientOptions.PlayerName;
            mPlayerRankLabel.Text = "Rank: " + GameLogicHandler.GetRankDisplayName(mPlayerRank);

            mTitleComponent.Update(gameTime);

            // The background world's decal lists and explosions are updated here by hand. Dead
            // entries are flushed only after the camera update, so nothing is removed while a list
            // is being walked.
            foreach (BaseDecal p in mBackgroundWorld.Particles)
            {
                p.Update(gameTime);
            }
            foreach (BaseDecal p in mBackgroundWorld.GlowyParticles)
            {
                p.Update(gameTime);
            }
            foreach (BaseDecal p in mBackgroundWorld.Trails)
            {
                p.Update(gameTime);
            }
            foreach (BaseDecal p in mBackgroundWorld.GlowyTrails)
            {
                p.Update(gameTime);
            }
            foreach (Explosion e in mBackgroundWorld.Explosions)
            {
                mBackgroundWorld.DoExplosions(e);
            }
            foreach (BaseDecal p in mPlusses)
            {
                p.Update(gameTime);
            }
            foreach (TitleScreenBackgroundBlock p in this.mBoxes)
            {
                p.Physics.Step(gameTime);
            }

            mBackgroundWorld.Camera.Update(gameTime);

            mBackgroundWorld.Particles.Flush(item => !item.Alive);
            mBackgroundWorld.GlowyParticles.Flush(item => !item.Alive);
            mBackgroundWorld.Trails.Flush(item => !item.Alive);
            mBackgroundWorld.GlowyTrails.Flush(item => !item.Alive);
            mBackgroundWorld.Explosions.Flush(item => !item.Alive);

            // After BlackIntroDuration (0.4 s) of Opening, the state moves to Hold. ScreenDraw
            // stops drawing the black overlay then.
            if ((gameTime.TotalGameTime.TotalSeconds - mScreenStartTime > BlackIntroDuration) && (mState == GimbalTitleScreenState.Opening))
            {
                mState = GimbalTitleScreenState.Hold;
            }
            // Every 36 seconds the start time and camera-shift time reset together, the shapes are
            // rebuilt from their fixed seeds, and the camera returns to following the logo.
            if (gameTime.TotalGameTime.TotalSeconds - mScreenStartTime > ResetPeriod)
            {
                mScreenStartTime = (float)gameTime.TotalGameTime.TotalSeconds;
                mLastResetCamTime = gameTime.TotalGameTime;
                PopulateBackgroundShapes();
                SetTitleCamMode(0);
            }
            // Independently, every 9 seconds since the last change, a random camera mode is picked
            // through Utility.Random.Next_i(0, 3).
            if (gameTime.TotalGameTime.TotalSeconds > (mLastResetCamTime.TotalSeconds + ShiftCamPeriod))
            {
                mLastResetCamTime = gameTime.TotalGameTime;
                SetTitleCamMode(Utility.Random.Next_i(0, 3));
            }


            // The marquee moves left at 200 pixels per second, about 3.3 per frame at 60 fps. Once
            // its whole measured width is past the left edge, it restarts at the right edge.
            if ((mMarqueeString != null) && (mMarqueeString.Length > 0))
            {
                mMarqueeXPos += (-1) * 200.0f * (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (mMarqueeXPos + mMarqueeFont.MeasureString(mMarqueeString).X < 0)
                {
                    mMarqueeXPos = Utility.ScreenW;
                }
            }
        }

        /// <summary>
        /// Applies one of four background camera behaviors. Mode 0 follows the sight spot. Modes 1
        /// to 3 detach the camera and place it near the sight spot with random zoom and offset.
        /// Values outside 0 to 3 change nothing.
        /// </summary>
        public void SetTitleCamMode(int i)
        {
            switch (i)
            {
                case 0:		// normal
                    mBackgroundWorld.Camera.Target = mSightSpot;
                    mBackgroundWorld.Camera.MatchPosition = true;
                    mBackgroundWorld.Camera.MatchAngle = true;
                    mBackgroundWorld.Camera.Physics.Angle = 0;
                    // Zoom and ZBallistic are reset only when coming from another mode, so
                    // repeated calls in mode 0 do not restart its slow drift.
                    if (mTitleCamMode != 0)
                    {
                        mBackgroundWorld.Camera.ForceZoom(1);
                        mBackgroundWorld.Camera.ZBallistic.Velocity = new Vector2(0, -0.02f);
                        mBackgroundWorld.Camera.ZBallistic.Position = Vector2.Zero;
                    }
                    mTitleCamMode = 0;
                    break;
                case 1:     // flat with random zoom and pos and angle
                    // Mode 1: zoom between 0.54 and 1.09, no zoom drift, and the camera placed up
                    // to 300 pixels across and 100 pixels up or down from the sight spot.
                    mBackgroundWorld.Camera.ForceZoom(Utility.Random.Next_f(0.54f, 1.09f));
                    mBackgroundWorld.Camera.ZBallistic.Velocity = Vector2.Zero;
                    mBackgroundWorld.Camera.ZBallistic.Position = Vector2.Zero;
                    mBackgroundWorld.Camera.Target = null;
                    mBackgroundWorld.Camera.MatchPosition = false;
                    mBackgroundWorld.Camera.MatchAngle = false;

                    mBackgroundWorld.Camera.Physics.Position = mSightSpot.AbsolutePosition;
                    mBackgroundWorld.Camera.Physics.Position += new Vector2(Utility.Random.Next_f(-300, 300), Utility.Random.Next_f(-100, 100));
                    float blockV = 0;
                    float cameraAng = 0;
                    switch (Utility.Random.Next_i(0, 3))
                    {
                        case 0:
                            blockV = 0;
                            break;
                        case 1:
                            blockV = MathHelper.PiOver2;
                            break;
                        case 2:
                            blockV = MathHelper.Pi;
                            break;
                        case 3:
                            blockV = 3 * MathHelper.PiOver2;
                            break;
                    }
                    switch (Utility.Random.Next_i(0, 2))
                    {
                        case 0:
                            blockV = 0;
                            break;
                        case 1:
                            cameraAng = MathHelper.PiOver2;
                            break;
                        case 2:
                            cameraAng = 3 * MathHelper.PiOver2;
                            break;
                    }
                    // The camera drifts at up to 100 pixels per second along the vertical axis,
                    // rotated by blockV, and its view angle is set from cameraAng.
                    mBackgroundWorld.Camera.Physics.Velocity = Vector2.Transform(new Vector2(0, Utility.Random.Next_f(-100, 100)), Matrix.CreateRotationZ(blockV));
                    mBackgroundWorld.Camera.Physics.Angle = cameraAng;
                    mTitleCamMode = 1;
                    break;
                case 2:		// superzoom
                    mBackgroundWorld.Camera.Target = null;
                    mBackgroundWorld.Camera.MatchPosition = false;
                    mBackgroundWorld.Camera.MatchAngle = false;
                    mBackgroundWorld.Camera.Physics.Angle = 0;
                    // Mode 2 is a closer still view, with zoom between 1.3 and 2, no rotation, and
                    // the same offset range as mode 1.
                    mBackgroundWorld.Camera.ForceZoom(Utility.Random.Next_f(1.3f, 2));
                    mBackgroundWorld.Camera.ZBallistic.Velocity = new Vector2(0, 0);
                    mBackgroundWorld.Camera.ZBallistic.Position = Vector2.Zero;
                    mBackgroundWorld.Camera.Physics.Position = mSightSpot.AbsolutePosition;
                    mBackgroundWorld.Camera.Physics.Position += new Vector2(Utility.Random.Next_f(-300, 300), Utility.Random.Next_f(-100, 100));
                    mTitleCamMode = 2;
                    break;
                case 3:     // superzoomshift
                    mBackgroundWorld.Camera.Target = null;
                    mBackgroundWorld.Camera.MatchPosition = false;
                    mBackgroundWorld.Camera.MatchAngle = false;
                    mBackgroundWorld.Camera.ForceZoom(Utility.Random.Next_f(1.2f, 1.8f));
                    mBackgroundWorld.Camera.ZBallistic.Velocity = new Vector2(0, 0);
                    mBackgroundWorld.Camera.ZBallistic.Position = Vector2.Zero;
                    mBackgroundWorld.Camera.Physics.Position = mSightSpot.AbsolutePosition;
                    // Mode 3 uses a wider offset, up to 1600 across and 800 up or down. Any roll
                    // value other than 1 or 2 leaves the camera upright.
                    mBackgroundWorld.Camera.Physics.Position += new Vector2(Utility.Random.Next_f(-1600, 1600), Utility.Random.Next_f(-800, 800));
                    switch (Utility.Random.Next_i(0, 9))
                    {
                        case 0:
                            mBackgroundWorld.Camera.Physics.Angle = 0;
                            break;
                        case 1:
                            mBackgroundWorld.Camera.Physics.Angle = MathHelper.PiOver2;
                            break;
                        case 2:
                            mBackgroundWorld.Camera.Physics.Angle = 3 * MathHelper.PiOver2;
                            break;
                        default:
                            mBackgroundWorld.Camera.Physics.Angle = 0;
                            break;
                    }
                    mTitleCamMode = 3;
                    break;
            }
        }

        /// <summary>
        /// Draws on the private clock. The first draw after the state is Off starts the Opening
        /// fade. The method then draws the background, panel, vehicle thumbnail, labels, rank
        /// stars, controls, marquee and, while opening, the black overlay.
        /// </summary>
        public void ScreenDraw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            gameTime = new GameTime(mLocalTimer, gameTime.ElapsedGameTime, mLocalTimer, gameTime.ElapsedGameTime);

            GraphicsDevice device = GimbalGameManager.GraphicsDevice;
            Rectangle blackRect = new Rectangle(0, 0, Utility.ScreenW, Utility.ScreenH);
            
            if (mState == GimbalTitleScreenState.Off)
            {
                mState = GimbalTitleScreenState.Opening;
                mScreenStartTime = (float)gameTime.TotalGameTime.TotalSeconds;
            }
            if (mState != GimbalTitleScreenState.Off)
            {
                #region 背景
                // High-quality path: the background world camera transform is used for every
                // batch, so boxes, decals, logo and particles move together with camera modes and
                // zoom.
                if (GimbalGameManager.ClientOptions.HighQualityTitleScreen)
                {
                    device.Clear(BGColor);
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, mBackgroundWorld.Camera.GetCameraTransform(0));
                    foreach (TitleScreenBackgroundBlock s in this.mBoxes)
                    {
                        Color MyColor = BlockColor;
                        s.Box.Draw(spriteBatch, s.Physics.Position + new Vector2(-s.Width / 2, -s.Height / 2), new Vector2(s.Width, s.Height), MyColor);
                    }
                    spriteBatch.End();
                    // Decals and glowy effects use additive blending, so overlapping shapes
                    // brighten instead of covering each other.
                    spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, mBackgroundWorld.Camera.GetCameraTransform(0));
                    foreach (BaseDecal p in mPlusses)
                    {
                        p.Draw(gameTime, spriteBatch, 0, false);
                    }
                    spriteBatch.End();
                    // Bloom components draw here, after boxes and decals and before the logo, so
                    // only the layers already drawn pass through them.
                    if (GimbalGameManager.ClientOptions.BloomOn)
                    {
                        foreach (DrawableGameComponent d in GimbalGameManager.Shaders)
                        {
                            d.Draw(gameTime);
                        }
                    }
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, mBackgroundWorld.Camera.GetCameraTransform(0));
                    mTitleComponent.Draw(gameTime, spriteBatch, 0, false);
                    // The demo title image sits at a fixed offset of (233, 142) from the logo, at
                    // half scale.
                    spriteBatch.Draw(mDemoTitle, mTitleComponent.AbsolutePosition + new Vector2(233, 142), null, Color.White, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                    foreach (BaseDecal p in mBackgroundWorld.Particles)
                    {
                        p.Draw(gameTime, spriteBatch, 0, false);
                    }
                    foreach (BaseDecal p in mBackgroundWorld.Trails)
                    {
                        p.Draw(gameTime, spriteBatch, 0, false);
                    }
                    // Trails draw in three passes with the layer argument 0, 1 and 2, so each
                    // layer of every trail finishes before the next layer starts.
                    foreach (BaseDecal p in mBackgroundWorld.Trails)
                    {
                        p.Draw(gameTime, spriteBatch, 1, false);
                    }
                    foreach (BaseDecal p in mBackgroundWorld.Trails)
                    {
                        p.Draw(gameTime, spriteBatch, 2, false);
                    }
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, mBackgroundWorld.Camera.GetCameraTransform(0));
                    foreach (BaseDecal p in mBackgroundWorld.GlowyParticles)
                    {
                        p.Draw(gameTime, spriteBatch, 0, false);
                    }
                    foreach (BaseDecal p in mBackgroundWorld.GlowyTrails)
                    {
                        p.Draw(gameTime, spriteBatch, 0, false);
                    }
                    foreach (BaseDecal p in mBackgroundWorld.GlowyTrails)
                    {
                        p.Draw(gameTime, spriteBatch, 1, false);
                    }
                    foreach (BaseDecal p in mBackgroundWorld.GlowyTrails)
                    {
                        p.Draw(gameTime, spriteBatch, 2, false);
                    }
                    spriteBatch.End();
                }
                else
                {
                    // Low-quality path: no world drawing. The watermark is drawn over a plain
                    // near-white clear.
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                    spriteBatch.GraphicsDevice.Clear(new Color(238, 242, 241));
                    // The watermark fills the screen width and keeps its aspect ratio. It is
                    // centred vertically. A 1024x256 image on a 1280-wide screen gives height 320
                    // and a top edge at ScreenH/2 - 160.
                    float aspectRatio = (float)mGimbalWatermark.Height / (float)mGimbalWatermark.Width;
                    int height = (int)(Utility.ScreenW * aspectRatio);
                    int center = height / 2;
                    Rectangle watermarkDrawRect = new Rectangle(0, (Utility.ScreenH / 2) - center, Utility.ScreenW, height);
                    spriteBatch.Draw(mGimbalWatermark, watermarkDrawRect, Color.White);
                    spriteBatch.End();
                }
                #endregion

                #region 框
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                mPanel.Draw(spriteBatch, mPanelPosition, mPanelDimensions);
                spriteBatch.End();

                //Draw the scaled vehicle in it's destination
                if (mCurrentPlayerVehicle != null)
                {
                    // The thumbnail is scaled to fit VehicleMaxSize (110) but never above 0.75. A
                    // vehicle 200 tall and 100 wide gives ratios 0.55 and 1.1, and the smaller,
                    // 0.55, wins, so its height is drawn as 110.
                    RectangleBounds stockRectBounds = mCurrentPlayerVehicle.CoreComponent.BoundingRectangle;
                    float scaleFactor = 0.75f;	//never scale up past this
                    float tempRatio = VehicleMaxSize / (float)stockRectBounds.Height;
                    float otherTempRatio = VehicleMaxSize / (float)stockRectBounds.Width;
                    if ((tempRatio < scaleFactor) || (otherTempRatio < scaleFactor))
                    {
                        if (tempRatio < otherTempRatio)			//size the lesser to the max
                        {
                            scaleFactor = tempRatio;
                        }
                        else
                        {
                            scaleFactor = otherTempRatio;
                        }
                    }
                    // The ship camera's screen centre is moved so that the vehicle's bounds
                    // centre, at the chosen scale, lands at the thumbnail spot inside the panel.
                    mShipWorld.Camera.ScreenCenter = mRelativeVehiclePosition + mPanelPosition + stockRectBounds.CenterPosition * scaleFactor;
                    mShipWorld.Camera.ForceZoomByScale(scaleFactor);

                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, mShipWorld.Camera.GetCameraTransform(0));

                    Color TintColorOne = new Color(255, 255, 255, 255);
                    Color TintColorTwo = new Color(255, 255, 255, 255);
                    Color TintColorThree = new Color(0, 0, 0, 0);
                    // Drawn through the editor draw path, with the second and third tint colors
                    // declared above.
                    mCurrentPlayerVehicle.CoreComponent.DrawAllForEditor(spriteBatch, TintColorTwo, TintColorThree, false);

                    spriteBatch.End();
                }
                else
                {
                    // With no vehicle loaded, a 30 percent opacity question mark is centred on the
                    // thumbnail spot.
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                    spriteBatch.Draw(Utility.LoadTexture("questionmark"), mRelativeVehiclePosition + mPanelPosition, null, new Color(Color.White, .3f), 0f, Utility.TextureCenter(Utility.LoadTexture("questionmark")), 1f, SpriteEffects.None, 0f);
                    spriteBatch.End();
                }



                spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                mCopyrightLabel.Draw(gameTime, spriteBatch, Vector2.Zero);
                mCreditsLabel.Draw(gameTime, spriteBatch, Vector2.Zero);

                // Rank stars run rightward from above the panel, 92 pixels apart. Each rank
                // threshold reached adds one more, so the comparisons depend on the PlayerRank
                // ordering.
                Vector2 starHookPos = mPanelPosition + new Vector2(343, -49);
                Vector2 starHook = starHookPos;
                Vector2 starHookTrans = new Vector2(92, 0);
                Vector2 starTextureCenter = new Vector2(mStarTexture1.Width / 2, mStarTexture1.Height / 2);
                if (mPlayerRank >= PlayerRank.Rookie)
                {
                    spriteBatch.Draw(mStarTexture1, starHook, null, Color.White, 0f, starTextureCenter, 1f, SpriteEffects.None, 0f);
                    starHook += starHookTrans;
                }
                if (mPlayerRank >= PlayerRank.Ace)
                {
                    spriteBatch.Draw(mStarTexture2, starHook, null, Color.White, 0f, starTextureCenter, 1f, SpriteEffects.None, 0f);
                    starHook += starHookTrans;
                }
                if (mPlayerRank >= PlayerRank.Legend)
                {
                    spriteBatch.Draw(mStarTexture3, starHook, null, Color.White, 0f, starTextureCenter, 1f, SpriteEffects.None, 0f);
                    starHook += starHookTrans;
                }
                if (mPlayerRank >= PlayerRank.Hero)
                {
                    spriteBatch.Draw(mStarTexture4, starHook, null, Color.White, 0f, starTextureCenter, 1f, SpriteEffects.None, 0f);
                    starHook += starHookTrans;
                }

                foreach (IGUIControl c in mTestControls)
                {
                    c.Draw(gameTime, spriteBatch, new Vector2(0, 0));
                }
                foreach (IGUIControl c in mControls)
                {
                    c.Draw(gameTime, spriteBatch, mPanelPosition);
                }

                // Marquee drop shadow: black text 2 pixels down and right, drawn first so the
                // white copy covers it. Both positions pass through Utility.Snap.
                spriteBatch.DrawString(mMarqueeFont, mMarqueeString, Utility.Snap(new Vector2(mMarqueeXPos, Utility.ScreenH - 270) + new Vector2(2, 2)), Color.Black);
                spriteBatch.DrawString(mMarqueeFont, mMarqueeString, Utility.Snap(new Vector2(mMarqueeXPos, Utility.ScreenH - 270)), Color.White);
                #endregion

                if (mState == GimbalTitleScreenState.Opening)
                {
                    // frac runs from 0 to 1 over the 0.4-second intro, and the Hermite curve eases
                    // the overlay opacity from 1 to 0. At 0.2 s, frac is 0.5 and the opacity is
                    // 0.5.
                    float frac = MathHelper.Clamp((float)(gameTime.TotalGameTime.TotalSeconds - mScreenStartTime) / BlackIntroDuration, 0, 1);
                    float tempOpacity = MathHelper.Hermite(1, 0, 0, 0, frac);
                    spriteBatch.Draw(mBlack, blackRect, new Color(1.0f, 1.0f, 1.0f, tempOpacity));
                }

                spriteBatch.End();
                // Background world cleanup runs after every frame's drawing, once all batches have
                // ended.
                mBackgroundWorld.DoCleanup();
            }
        }

        public void CrashCloseEverything()
        {
        }
        public string MusicTrackName
        {
            get
            {
                return "gimbal_title_track";
            }
        }
        public void StopSounds()
        {
        }

        /// <summary>
        /// Builds the thumbnail vehicle. It copies the cached blueprint for the selected VehicleID,
        /// adds it to the ship world and places its core at the negated CoM adjustment with angle
        /// 0. It then clears cached data and recalculates the editor bounds that ScreenDraw's
        /// scaling reads.
        /// </summary>
        public void ScreenWakeUpDudeYoureOn(GameTime gameTime)
        {
            Vehicle tempVehicle = GimbalGameManager.VehicleCache.GetVehicle(GimbalGameManager.ClientOptions.VehicleID);
            // With no cached vehicle for the ID, nothing changes, so the previous thumbnail or the
            // question-mark placeholder stays.
            if (tempVehicle != null)
            {
                mCurrentPlayerVehicle = tempVehicle.DuplicateMeFromBluePrints(false);
                mCurrentPlayerVehicle.IntroduceToWorld(mShipWorld);
                mCurrentPlayerVehicle.CoreComponent.Physics.Position = -mCurrentPlayerVehicle.CoreComponent.Physics.CoMAdjustment;
                mCurrentPlayerVehicle.CoreComponent.Physics.Angle = 0;
                mCurrentPlayerVehicle.CoreComponent.ClearCacheRecursive();
                mCurrentPlayerVehicle.CoreComponent.CalculateOuterBoundsForEditor();
            }
        }
        #endregion
    }
}

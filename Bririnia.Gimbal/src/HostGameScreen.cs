/*
 * Lets a player set up and start a hosted game server from one dialog. The constructor loads saved
 * options into a working copy, mTempOptions, and ScreenLoadContent builds the controls and fills
 * them from that copy. Edits flow back in three ways: per-field Enter callbacks that validate,
 * slider and budget callbacks that write directly, and a bulk SaveDataFromControls that runs
 * before each preset and before Start. Start persists the options and either restarts the running
 * game or launches a new server. A thread-pool job asks the master server for this machine's
 * address and writes it into a label.
 */
namespace Bririnia.Gimbal
{
	using Bririnia.Gimbal.Parts;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using Microsoft.Xna.Framework.Input;
	using System;
	using System.Collections.Generic;
	using System.ServiceModel;
	using System.Threading;

    /// <summary>
    /// Control positions given in ScreenLoadContent are offsets from the dialog's upper-left
    /// corner, because ScreenDraw passes mPosition to every control's Draw; changing mPosition
    /// moves the whole dialog.
    /// </summary>
    public sealed class HostGameScreen : IScreen
    {
        // load state
        private bool mLoadIsComplete;

        // input state
        private bool mReadyForInput = false;

        // shared content
        private SpriteFont mFont;
        private StretchyBox mDialogBackdrop;
        private Texture2D mBlackTexture;
        private Texture2D mHeadingTexture;

        // dimensions and layout state

        private Vector2 mPosition; // upper left corner in pixels
        private Vector2 mDimensions; // size in pixels
        /// <summary>
        /// Working options that every control and callback edits; loaded from disk in the
        /// constructor, replaced wholesale by Defaults, and written to disk only by OnStartButton.
        /// </summary>
        private ServerOptions mTempOptions;

        /// <summary>
        /// Guards mRefreshIPThreadAlive, which is read on the caller's thread in RenewIP and
        /// written on a thread-pool thread in RenewIPAsyncJob.
        /// </summary>
        private object mRefreshIPThreadLock = new object();
        /// <summary>
        /// RenewIPAsyncJob sets this when it begins and clears it when it ends; RenewIP reads it to
        /// decide whether to queue another job.
        /// </summary>
        private bool mRefreshIPThreadAlive = false;

        // controls
        private List<IGUIControl> mControls;
        private TextBox mNameTextBox;
        private Selector mMapSelector;
        private TextBox mMaxPlayersTextBox;
		private TextBox mRespawnDurationTextBox;
		private TextBox mRoundDurationTextBox;
        private TextBox mGameDurationTextBox;
        private TextBox mNumBotsATextBox;
        private TextBox mNumBotsBTextBox;
        private TextBox mNumRespawnsTextBox;
        private TextBox mPasswordTextBox;
        private CheckBox mPublishCheckBox;
        private TextBox mPortTextBox;
        private SliderHor mTeamDamageSlider;
        private Label mTeamDamageSliderLabel;
        /// <summary>
        /// Prefix for the label text; TeamDamageSliderCallback appends the rounded percentage,
        /// giving text such as "Team Damage: 50%".
        /// </summary>
        private string mTeamDamageSliderLabelString = "Team Damage: ";
        private SliderHor mCollisionDamageSlider;
        private Label mCollisionDamageSliderLabel;
        private string mCollisionDamageSliderLabelString = "Collision Damage: ";
        private CheckBox mRelictCheckBox;
        private SliderHor mAirDensitySlider;
        private Label mAirDensitySliderLabel;
        private string mAirDensitySliderLabelString = "Air Density: ";
        private Label mMoneyCapLabel;
        /// <summary>
        /// Recomputed from mTempOptions.BudgetCap on every ScreenUpdate and read by ScreenDraw to
        /// choose the stars drawn over mMoneyCapButton.
        /// </summary>
        private PlayerRank mMoneyCapRank;
        private SimpleImageButton mMoneyCapButton;
        /// <summary>
        /// Star texture that Utility.DrawStars draws on top of the budget cap button, after all
        /// controls have been drawn.
        /// </summary>
        private Texture2D mMoneyCapOverlay;
        private Label mIPLabel;
        /// <summary>
        /// Prefix joined with the address returned by the master server; the joined text is written
        /// from the thread-pool thread.
        /// </summary>
        private string mIPLabelString = "IP Address: ";

        /// <summary>
        /// Only the backdrop, layout and options are set up here; fonts, textures and controls wait
        /// for ScreenLoadContent, so mIPLabel and every other control field is null until then.
        /// </summary>
        public HostGameScreen()
        {
			mDialogBackdrop = new StretchyBox("window_box");

			mDimensions = new Vector2(774, 520);
			// Centering subtracts half the size from the screen centre; for a centre of (640, 360)
			// the corner is (640-387, 360-260) = (253, 100).
			mPosition = Utility.ScreenCenter - mDimensions / 2;
            mPosition = Utility.Snap(mPosition);

            mControls = new List<IGUIControl>();

            mTempOptions = ServerOptions.Load();
        }

        /// <summary>
        /// Queues a background lookup only when no job is marked alive. It must not run before
        /// ScreenLoadContent has created mIPLabel, because the job writes to it.
        /// </summary>
        public void RenewIP()
        {
            lock (mRefreshIPThreadLock)
            {
                if (!mRefreshIPThreadAlive) // no duplicate threads
                {
                    ThreadPool.QueueUserWorkItem(new WaitCallback(RenewIPAsyncJob));
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. Any failure of the remote call ends up as an empty label
        /// instead of an exception, because an exception left uncaught on a thread-pool thread
        /// would end the process.
        /// </summary>
        public void RenewIPAsyncJob(Object threadContext)
        {
            lock (mRefreshIPThreadLock)
            {
                mRefreshIPThreadAlive = true;
            }

            // connect to master server and get IP
            var tcpBinding = new BasicHttpBinding();
            tcpBinding.UseDefaultWebProxy = false;

            var masterClient = new MasterServiceClient(tcpBinding,
				new EndpointAddress(GimbalGameManager.ClientOptions.MasterServerUri));
			// Bounds how long GetMyIP may block; when the limit passes, the call throws and the
			// catch below clears the label.
			masterClient.InnerChannel.OperationTimeout = Utility.GetTimeSpanInSeconds(GimbalGameManager.ClientOptions.TcpTimeoutInSeconds);
			
			try
            {
                // On success the label reads the prefix followed by the returned text, for example
                // "IP Address: " plus whatever GetMyIP returns.
                string ipResult = masterClient.GetMyIP();
                mIPLabel.Text = mIPLabelString + ipResult;
            }
            catch (Exception)
            {
                // Clearing the label means no stale address from an earlier lookup stays on screen
                // after a failed one.
                mIPLabel.Text = String.Empty;
            }

            // The flag is cleared only after the label has been written, so a new RenewIP call can
            // queue a fresh lookup from this point on.
            lock (mRefreshIPThreadLock)
            {
                mRefreshIPThreadAlive = false;
            }
        }

        #region IScreen Members

        /// <summary>
        /// Tells the screen manager that ScreenLoadContent may run while a loading screen is shown;
        /// LoadIsComplete reports when it has finished.
        /// </summary>
        public bool LoadAsynchronously
		{
			get
			{
                return true;
            }
		}

        /// <summary>
        /// A new LightLoadingScreen wrapping this screen is built on every read of the property.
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
            get { return true; }
        }

        public bool ShowsMouse
        {
            get { return true; }
        }

        /// <summary>
        /// Loads assets, then builds three columns of controls by moving a cursor down each column,
        /// then fills them from mTempOptions and queues the address lookup.
        /// PopulateControlsFromData and RenewIP dereference the control fields, so they must stay
        /// after construction and before mLoadIsComplete is set.
        /// </summary>
        public void ScreenLoadContent()
        {
            mFont = Utility.LoadFont("colinsfont");
            mBlackTexture = Utility.LoadTexture("white");
			mHeadingTexture = Utility.LoadTexture("heading_host_game");
			mMoneyCapOverlay = Utility.LoadTexture("stars_scoreboard");
			mDialogBackdrop.LoadContent();

			// make controls here

			float buttonHeight = mDimensions.Y;
			float width = mDimensions.X;

			// A y offset of -13 places the instruction text slightly above the box's top edge; it
			// wraps within the dialog width minus 220, i.e. 554 pixels.
			var instructionLabel = new Label(new Vector2(250, -13),
				 mDimensions.X - 220,
				 WrapMode.MultiLine,
				 "colinsfont",
				Color.White);
			instructionLabel.Text = "Host a game server for others to join using the Internet or LAN";
			mControls.Add(instructionLabel);

			// Bottom row: Defaults at x 64, Cancel at 774-200 = 574 and Start at 774-70 = 704, all
			// at y 515.
			var defaultsButton = new Button(new Vector2(64, buttonHeight - 5),
                  new Vector2(70, 10)
                );
			defaultsButton.OnClick += new BasicEventCallback(DefaultsButtonCallback);
			defaultsButton.Label = "Defaults";
			mControls.Add(defaultsButton);

			var cancelButton = new Button(new Vector2(width - 200, buttonHeight - 5),
				new Vector2(50, 10)
				);
			cancelButton.OnClick += new BasicEventCallback(BackButtonCallback);
			cancelButton.Label = "Cancel";
			cancelButton.SoundName = "bink_low";
			mControls.Add(cancelButton);

			var chooseButton = new Button(new Vector2(width - 70, buttonHeight - 5),
				new Vector2(100, 10));
			chooseButton.OnClick += new BasicEventCallback(OnStartButton);
			chooseButton.Label = "Start";
			mControls.Add(chooseButton);

            // 
            // controls column 1
            //

            Vector2 current = new Vector2(6, 46); // cursor
            // One row step for columns 1 and 2; the fractional multiples below give uneven gaps,
            // placing column 1's rows at y 46, 112, 148, 208, 268, 328 and 394.
            Vector2 advance = new Vector2(0, 60);

            { // advance

                // Each column works on its own copy of the cursor inside a brace block, so a
                // column never inherits another column's advanced position.
                Vector2 advanced = current;

                // server name text field
                mNameTextBox = new TextBox(advanced, 415, 32);
				// The name box has no Enter callback; its text reaches mTempOptions only through
				// SaveDataFromControls.
				mNameTextBox.Label = "Server Name";
				mNameTextBox.OnTab += new BasicEventCallback(TabCallback);
				mNameTextBox.OnBackTab += new BasicEventCallback(BackTabCallback);
				mControls.Add(mNameTextBox);

				// The MOTD button sits at (445, 68), to the right of the name box on the same row.
				var motdButton = new Button(advanced +
					new Vector2(439, 22),
					new Vector2(90, 10), false, "sharpbutton");
				motdButton.LabelColor = Color.White;
				motdButton.OnClick += new BasicEventCallback(OnMOTDButton);
				motdButton.Label = "MOTD...";
				mControls.Add(motdButton);

                advanced += advance * 1.1f;

				// map selector + map rotation button
				var mapLabel = new Label(advanced, 100, WrapMode.Unbounded);
				mapLabel.Text = "Map";
				mControls.Add(mapLabel);

				// The selector starts 9 pixels past the measured width of the "Map" text, so
				// changing that text or the font shifts the selector with it.
				mMapSelector = new Selector(advanced +
					new Vector2(Utility.ColinsFont.MeasureString(mapLabel.Text).X + 9,
					-1), 250);
				mControls.Add(mMapSelector);

				var mapRotationButton = new Button(advanced +
					new Vector2(359, -2),
					new Vector2(170, 10), false, "sharpbutton");
				mapRotationButton.LabelColor = Color.White;
				mapRotationButton.OnClick += new BasicEventCallback(OnMapRotationButton);
				mapRotationButton.Label = "Map Rotation...";
				mControls.Add(mapRotationButton);
				// An empty saved rotation is replaced with ServerOptions.GetDefaultMapRotation
				// here, before the rotation screen or a server start can see it.
				if (mTempOptions.MapRotation.Count == 0)
				{
					mTempOptions.MapRotation = ServerOptions.GetDefaultMapRotation();
				}

				advanced += advance * 0.6f;

                // how many players text field
                // how many respawns

                float boxwidth = 44;

                // Row at y 148: Players at x 6, Respawn at 146, Round Length at 306 and Game
                // Length at 472; each unit label sits 56 pixels right and 26 pixels down from its
                // box.
                mMaxPlayersTextBox = new TextBox(advanced, boxwidth, 2);
                mMaxPlayersTextBox.Label = "Players";
                mMaxPlayersTextBox.OnEnter += new BasicEventCallback(MaxPlayersCallback);
				mMaxPlayersTextBox.OnTab += new BasicEventCallback(TabCallback);
				mMaxPlayersTextBox.OnBackTab += new BasicEventCallback(BackTabCallback);
				mControls.Add(mMaxPlayersTextBox);

                // Static hint text only; whether a typed value is accepted is decided by
                // MaxPlayersCallback alone.
                var maxplayerLabel = new Label(advanced +
                    new Vector2(56, 26), 100, WrapMode.Unbounded);
                maxplayerLabel.Text = "(1-64)";
                mControls.Add(maxplayerLabel);

                mRespawnDurationTextBox =
                    new TextBox(advanced + new Vector2(140, 0), boxwidth, 3);
				mRespawnDurationTextBox.Label = "Respawn";
				mRespawnDurationTextBox.OnEnter += new BasicEventCallback(RespawnDurationCallback);
				mRespawnDurationTextBox.OnTab += new BasicEventCallback(TabCallback);
				mRespawnDurationTextBox.OnBackTab += new BasicEventCallback(BackTabCallback);
				mControls.Add(mRespawnDurationTextBox);

                var respawnLabel = new Label(advanced +
                    new Vector2(196, 26), 100, WrapMode.Unbounded);
                respawnLabel.Text = "Seconds";
                mControls.Add(respawnLabel);

                mRoundDurationTextBox =
					new TextBox(advanced + new Vector2(300, 0), boxwidth, 3);
                mRoundDurationTextBox.Label = "Round Length";
                mRoundDurationTextBox.OnEnter += new BasicEventCallback(RoundDurationCallback);
                mRoundDurationTextBox.OnTab += new BasicEventCallback(TabCallback);
				mRoundDurationTextBox.OnBackTab += new BasicEventCallback(BackTabCallback);
				mControls.Add(mRoundDurationTextBox);

                var roundLabel = new Label(advanced +
                    new Vector2(356, 26), 100, WrapMode.Unbounded);
                roundLabel.Text = "Minutes";
                mControls.Add(roundLabel);

                mGameDurationTextBox =
					new TextBox(advanced + new Vector2(466, 0), boxwidth, 3);
                mGameDurationTextBox.Label = "Game Length";
                mGameDurationTextBox.OnEnter += new BasicEventCallback(GameDurationCallback);
                mGameDurationTextBox.OnTab += new BasicEventCallback(TabCallback);
                mGameDurationTextBox.OnBackTab += new BasicEventCallback(BackTabCallback);
                mControls.Add(mGameDurationTextBox);

                var gameLabel = new Label(advanced +
                    new Vector2(522, 26), 100, WrapMode.Unbounded);
                gameLabel.Text = "Minutes";
                mControls.Add(gameLabel);

                advanced += advance * 1.0f;

                // Row at y 208 holds the respawn count and the two bot counts.
                mNumRespawnsTextBox = new TextBox
                    (advanced + new Vector2(0, 0), boxwidth, 3);
                mNumRespawnsTextBox.Label = "Respawns";
                mNumRespawnsTextBox.OnEnter += new BasicEventCallback(NumRespawnsCallback);
                mNumRespawnsTextBox.OnTab += new BasicEventCallback(TabCallback);
                mNumRespawnsTextBox.OnBackTab += new BasicEventCallback(BackTabCallback);
                mControls.Add(mNumRespawnsTextBox);

                // The "Bots" label shares mNumBotsATextBox's origin and stands in for that box's
                // own label, which is set to an empty string; "vs" sits between the two bot boxes
                // at x 207.
                var botsLabel = new Label(advanced + new Vector2(143, 0),
                    100, WrapMode.Unbounded);
                botsLabel.Text = "Bots";
                mControls.Add(botsLabel);

                mNumBotsATextBox = new TextBox
                    (advanced + new Vector2(143, 0), boxwidth, 3);
                mNumBotsATextBox.Label = "";
                mNumBotsATextBox.OnEnter += new BasicEventCallback(NumBotsACallback);
                mNumBotsATextBox.OnTab += new BasicEventCallback(TabCallback);
                mNumBotsATextBox.OnBackTab += new BasicEventCallback(BackTabCallback);
                mControls.Add(mNumBotsATextBox);

                var vsLabel = new Label(advanced + new Vector2(201, 25),
                    100, WrapMode.Unbounded);
                vsLabel.Text = "vs";
                mControls.Add(vsLabel);

                mNumBotsBTextBox = new TextBox
                    (advanced + new Vector2(231, 0), boxwidth, 3);
                mNumBotsBTextBox.Label = "";
                mNumBotsBTextBox.OnEnter += new BasicEventCallback(NumBotsBCallback);
                mNumBotsBTextBox.OnTab += new BasicEventCallback(TabCallback);
                mNumBotsBTextBox.OnBackTab += new BasicEventCallback(BackTabCallback);
                mControls.Add(mNumBotsBTextBox);

                advanced += advance * 1.0f;

                // Like the name box, the password box has no Enter callback and is read only by
                // SaveDataFromControls.
                mPasswordTextBox = new TextBox
                    (advanced + new Vector2(0, 0), 241, 32);
                mPasswordTextBox.Label = "Password (Optional)";
                mPasswordTextBox.OnTab += new BasicEventCallback(TabCallback);
                mPasswordTextBox.OnBackTab += new BasicEventCallback(BackTabCallback);
                mControls.Add(mPasswordTextBox);

                advanced += advance * 1.0f;

                // Row at y 328; the typed port is checked against 0 to 65535 by PortCallback when
                // Enter is pressed.
                mPortTextBox =
					new TextBox(advanced, 70, 5);
				mPortTextBox.Label = "Network Port";
				mPortTextBox.OnEnter += new BasicEventCallback(PortCallback);
				mPortTextBox.OnTab += new BasicEventCallback(TabCallback);
				mPortTextBox.OnBackTab += new BasicEventCallback(BackTabCallback);
				mControls.Add(mPortTextBox);

				// The checkbox sits beside the port box at (168, 346); its state goes into
				// mTempOptions only through SaveDataFromControls.
				mPublishCheckBox = new CheckBox(advanced + new Vector2(162, 18));
                mPublishCheckBox.Label = "Publish\nServer";
                mControls.Add(mPublishCheckBox);

                advanced += advance * 1.1f;

                // Empty until RenewIPAsyncJob writes either the address text or an empty string
                // into it.
                mIPLabel = new Label(advanced +
                    new Vector2(0, 0), 
					mDimensions.X - 250, 
					WrapMode.MultiLine,
					"colinsfont",
					Color.White);
                mIPLabel.Text = "";
                mControls.Add(mIPLabel);
            }

            //
            // column 2
            //

            current = new Vector2(320, 246);

            { // advance

                // Column 2 starts at (320, 246) with the same 60-pixel step, giving rows at y 246,
                // 306, 366, 402 and 438.
                Vector2 advanced = current;

                // The label text is not set here; it is filled when PopulateControlsFromData calls
                // the slider callback, so it stays blank until then.
                mTeamDamageSliderLabel = new Label(advanced + new Vector2(0, 4),
					1000,
					WrapMode.Unbounded);
				mControls.Add(mTeamDamageSliderLabel);

				// Each slider is drawn 20 pixels above and 4 pixels right of its label row and is
				// 280 pixels wide.
				mTeamDamageSlider = new SliderHor(advanced + new Vector2(4, -20), 280);
				mTeamDamageSlider.NumSteps = 11;
				mTeamDamageSlider.Snap = false;
				mTeamDamageSlider.OnScroll += new BasicEventCallback(TeamDamageSliderCallback);
				mControls.Add(mTeamDamageSlider);

                advanced += advance * 1.0f;

				mCollisionDamageSliderLabel = new Label(advanced + new Vector2(0, 4),
					1000,
					WrapMode.Unbounded);
				mControls.Add(mCollisionDamageSliderLabel);

				mCollisionDamageSlider = new SliderHor(advanced + new Vector2(4, -20), 280);
				// The 31 steps are set on the same slider whose progress
				// CollisionDamageSliderCallback maps onto 0 to 300 percent.
				mCollisionDamageSlider.NumSteps = 31;
				mCollisionDamageSlider.Snap = false;
				mCollisionDamageSlider.OnScroll += new BasicEventCallback(CollisionDamageSliderCallback);
				mControls.Add(mCollisionDamageSlider);

                advanced += advance * 1.0f;

				mAirDensitySliderLabel = new Label(advanced + new Vector2(0, 4),
					1000,
					WrapMode.Unbounded);
				mControls.Add(mAirDensitySliderLabel);

				mAirDensitySlider = new SliderHor(advanced + new Vector2(4, -20), 280);
				mAirDensitySlider.NumSteps = 31;
				mAirDensitySlider.Snap = false;
				mAirDensitySlider.OnScroll += new BasicEventCallback(AirDensitySliderCallback);
				mControls.Add(mAirDensitySlider);

				advanced += advance * 0.6f;

                mRelictCheckBox = new CheckBox(advanced + new Vector2(0, 0));
                mRelictCheckBox.Label = "Relicts (Obstacles)";
                mControls.Add(mRelictCheckBox);

				advanced += advance * 0.6f;

				var carrierButton = new Button(advanced + 
					new Vector2(0, 0),
					new Vector2(180, 10), false, "sharpbutton");
				carrierButton.LabelColor = Color.White;
				carrierButton.OnClick += new BasicEventCallback(OnCarrierButton);
				carrierButton.Label = "Arm Carriers...";
				mControls.Add(carrierButton);

                // The Budget Cap label is at x 550 and its button at x 680, both on the y 441
                // line.
                mMoneyCapLabel = new Label(advanced +
					 new Vector2(230, 3),
					mDimensions.X - 250,
					WrapMode.Unbounded,
					"colinsfont",
				Color.White);
				mMoneyCapLabel.Text = "Budget Cap:";
				mControls.Add(mMoneyCapLabel);

				mMoneyCapButton = new SimpleImageButton(advanced +
					new Vector2(360, 3), false, "stars_scoreboard_backing", Color.White);
				// Each click advances BudgetCap to the next rank's money; the matching stars
				// appear through ScreenUpdate and ScreenDraw.
				mMoneyCapButton.OnClick += new BasicEventCallback(BudgetCapCallback);
				mControls.Add(mMoneyCapButton);
            }

            //
            // column 3
            //

            current = new Vector2(630, 46);
            // Column 3 uses a tighter 40-pixel step. After the 30-pixel gap below "Presets", the
            // preset buttons land at y 76, 116, 156, 196, 236 and 276.
            advance = new Vector2(0, 40);
            { // advance

                Vector2 advanced = current;
                float buttonWidth = 146;

				var presetsLabel = new Label(advanced,
					200,
					WrapMode.Unbounded);
				presetsLabel.Text = "Presets";
				mControls.Add(presetsLabel);

				advanced += advance * 0.75f;

                var modedmbutton = new Button(advanced +
                    new Vector2(0, 0), 
                    new Vector2(buttonWidth, 10), false, "sharpbutton");
                modedmbutton.LabelColor = Color.White;
                modedmbutton.OnClick += new BasicEventCallback(ModeDMButton);
                modedmbutton.Label = "Deathmatch";
                mControls.Add(modedmbutton);

                advanced += advance * 1.0f;

                var modeelimbutton = new Button(advanced +
                    new Vector2(0, 0), 
                    new Vector2(buttonWidth, 10), false, "sharpbutton");
                modeelimbutton.LabelColor = Color.White;
                modeelimbutton.OnClick += new BasicEventCallback(ModeElimButton);
                modeelimbutton.Label = "Elimination";
                mControls.Add(modeelimbutton);

				advanced += advance * 1.0f;

				var moderbutton = new Button(advanced +
					new Vector2(0, 0),
					new Vector2(buttonWidth, 10), false, "sharpbutton");
				moderbutton.LabelColor = Color.White;
				moderbutton.OnClick += new BasicEventCallback(ModeRButton);
				moderbutton.Label = "Realism";
				mControls.Add(moderbutton);

                advanced += advance * 1.0f;

				var modeescortbutton = new Button(advanced +
					new Vector2(0, 0),
					new Vector2(buttonWidth, 10), false, "sharpbutton");
				modeescortbutton.LabelColor = Color.White;
				modeescortbutton.OnClick += new BasicEventCallback(ModeEscortButton);
				modeescortbutton.Label = "Carrier Escort";
				mControls.Add(modeescortbutton);

				advanced += advance * 1.0f;

				var modebossbutton = new Button(advanced +
					new Vector2(0, 0),
					new Vector2(buttonWidth, 10), false, "sharpbutton");
				modebossbutton.LabelColor = Color.White;
				modebossbutton.OnClick += new BasicEventCallback(ModeCarrierButton);
				modebossbutton.Label = "Boss Carrier";
				mControls.Add(modebossbutton);

                advanced += advance * 1.0f;

				var modegbutton = new Button(advanced +
					new Vector2(0, 0),
					new Vector2(buttonWidth, 10), false, "sharpbutton");
				modegbutton.LabelColor = Color.White;
				modegbutton.OnClick += new BasicEventCallback(ModeGButton);
				modegbutton.Label = "Zero G";
				mControls.Add(modegbutton);

                advanced += advance * 1.0f;
            }


			// Controls are filled and the address lookup is queued only now that every control
			// field is assigned.
			PopulateControlsFromData();
			RenewIP();

            mLoadIsComplete = true;
        }

        /// <summary>
        /// Main content to data conversion, works in lockstep with SaveDataFromControls.
        /// </summary>
        public void PopulateControlsFromData()
        {
            // Runs at load, on Defaults and after every preset, so each step here must give the
            // same result when repeated.
            mNameTextBox.Text = mTempOptions.Name;

            // The guard stops repeat calls from appending the 13 map entries again; the order
            // written here is the order the selector shows.
            if (mMapSelector.Entries.Count == 0)
            {
            mMapSelector.AddSelectionEntry(new SelectionEntry(World.GetMapDisplayName(Maps.Rift), Maps.Rift));
            mMapSelector.AddSelectionEntry(new SelectionEntry(World.GetMapDisplayName(Maps.Meridian), Maps.Meridian));
            mMapSelector.AddSelectionEntry(new SelectionEntry(World.GetMapDisplayName(Maps.Glacier), Maps.Glacier));
            mMapSelector.AddSelectionEntry(new SelectionEntry(World.GetMapDisplayName(Maps.Biome), Maps.Biome));
            mMapSelector.AddSelectionEntry(new SelectionEntry(World.GetMapDisplayName(Maps.Sol), Maps.Sol));
            mMapSelector.AddSelectionEntry(new SelectionEntry(World.GetMapDisplayName(Maps.TheEdge), Maps.TheEdge));

            mMapSelector.AddSelectionEntry(new SelectionEntry(World.GetMapDisplayName(Maps.RiftMini), Maps.RiftMini));
            mMapSelector.AddSelectionEntry(new SelectionEntry(World.GetMapDisplayName(Maps.MeridianMini), Maps.MeridianMini));
            mMapSelector.AddSelectionEntry(new SelectionEntry(World.GetMapDisplayName(Maps.GlacierMini), Maps.GlacierMini));
            mMapSelector.AddSelectionEntry(new SelectionEntry(World.GetMapDisplayName(Maps.BiomeMini), Maps.BiomeMini));
            mMapSelector.AddSelectionEntry(new SelectionEntry(World.GetMapDisplayName(Maps.SolMini), Maps.SolMini));
            mMapSelector.AddSelectionEntry(new SelectionEntry(World.GetMapDisplayName(Maps.TheEdgeMini), Maps.TheEdgeMini));

			mMapSelector.AddSelectionEntry(new SelectionEntry(World.GetMapDisplayName(Maps.Fray), Maps.Fray));
            }

            // Selects the entry whose payload equals mTempOptions.Map. If no entry matches, the
            // selector keeps whatever selection it had before; payloads here are unique, so at
            // most one entry matches.
            for (int index = 0; index < mMapSelector.Entries.Count; ++index)
            {
				var entry = mMapSelector.Entries[index];
				if ((Maps)entry.Payload == mTempOptions.Map)
				{
					mMapSelector.Select(index); 
				}
            }

            mMaxPlayersTextBox.Text = mTempOptions.MaxPlayers.ToString();
            mRespawnDurationTextBox.Text = mTempOptions.RespawnDurationInSeconds.ToString();
            mRoundDurationTextBox.Text = mTempOptions.RoundDurationInMinutes.ToString();
            mGameDurationTextBox.Text = mTempOptions.GameDurationInMinutes.ToString();
            mNumBotsATextBox.Text = mTempOptions.NumBotsA.ToString();
            mNumBotsBTextBox.Text = mTempOptions.NumBotsB.ToString();
            mNumRespawnsTextBox.Text = mTempOptions.NumRespawns.ToString();
            mPasswordTextBox.Text = mTempOptions.Password.ToString();
            mPortTextBox.Text = mTempOptions.NetPort.ToString();
            mPublishCheckBox.State = mTempOptions.Publish;

            // TeamDamage is stored as a 0 to 1 fraction and used as the progress directly; 0.2
            // shows as "Team Damage: 20%".
            mTeamDamageSlider.Progress = mTempOptions.TeamDamage;
            // The callback is called directly to rebuild the label from the new progress, and it
            // also writes the value back into mTempOptions.
            TeamDamageSliderCallback(this, new ScrollBarEventArgs(mTeamDamageSlider.Progress));
            // The arguments map a 0 to 3 multiplier onto 0 to 1 progress. A collision damage of 1
            // becomes progress 1/3, the callback turns that into 100, stores 1.0 again and shows
            // "100%".
            mCollisionDamageSlider.Progress = Utility.ReRange(mTempOptions.CollisionDamage, 0, 3, 0, 1);
            CollisionDamageSliderCallback(this, new ScrollBarEventArgs(mCollisionDamageSlider.Progress));
            // An air density of 0.8 becomes progress of about 0.267, which the callback maps back
            // to 80, storing 0.8 and showing "Air Density: 80%".
            mAirDensitySlider.Progress = Utility.ReRange(mTempOptions.AirDensity, 0, 3, 0, 1);
            AirDensitySliderCallback(this, new ScrollBarEventArgs(mAirDensitySlider.Progress));

            mRelictCheckBox.State = mTempOptions.Relicts;
        }

        /// <summary>
        /// Copies back the name, the numeric fields, the map, the password, the port and both
        /// checkboxes. Bot counts and respawn count are left to their Enter callbacks, and the
        /// sliders and budget cap already write mTempOptions directly. Nothing here checks ranges
        /// or catches IntParse exceptions, so any such exception reaches the preset handler or
        /// OnStartButton that called this.
        /// </summary>
        public void SaveDataFromControls()
        {
            mTempOptions.Name = mNameTextBox.Text;

            mTempOptions.MaxPlayers = Utility.IntParse(mMaxPlayersTextBox.Text);
            mTempOptions.RespawnDurationInSeconds = Utility.IntParse(mRespawnDurationTextBox.Text);
            mTempOptions.RoundDurationInMinutes = Utility.IntParse(mRoundDurationTextBox.Text);
            mTempOptions.GameDurationInMinutes = Utility.IntParse(mGameDurationTextBox.Text);
            // The selector payloads are the Maps values added in PopulateControlsFromData, so the
            // cast recovers the chosen map.
            mTempOptions.Map = (Maps)(mMapSelector.CurrentSelection.Payload);
            mTempOptions.Password = mPasswordTextBox.Text;
            mTempOptions.NetPort = Utility.IntParse(mPortTextBox.Text);
            mTempOptions.Publish = mPublishCheckBox.State;

            mTempOptions.Relicts = mRelictCheckBox.State;
        }

        /// <summary>
        /// Every action calls this so that the keypress or click that triggered it cannot fire
        /// again on later frames; ScreenInput re-arms input only once no key or mouse button is
        /// down.
        /// </summary>
        public void HaltInputCallback(Object sender, EventArgs e)
        {
            mReadyForInput = false;
        }

        /// <summary>
        /// Validates the port on Enter. Text that fails to parse, such as "abc", and values out of
        /// range, such as 70000, both restore the saved port into the box and push an explanatory
        /// dialog. Only a value from 0 to 65535 is stored, and input is halted on every path.
        /// </summary>
        public void PortCallback(Object sender, EventArgs e)
        {
            TextBoxEventArgs eventArgs = e as TextBoxEventArgs;
            // The sender must be a TextBox; the cast throws for any other sender, even before the
            // event arguments are checked.
            TextBox box = (TextBox)sender;
            if (eventArgs != null)
            {
                int result = 0;
                try
                {
                    result = Utility.IntParse(eventArgs.Text);
                    // A parsed zero is rewritten as a plain "0", so input such as "00" displays
                    // the way it was stored.
                    if (result == 0)
                    {
                        box.Text = "0";
                    }
                }
                catch
                {
                    box.Text = mTempOptions.NetPort.ToString();
                    IScreen dialog = new Dialog("Please use a number between 0 and 65535\n for the Network Port.");
                    GimbalGameManager.ScreenManager.PushScreen(dialog);

                    HaltInputCallback(this, new EventArgs());
                    return;
                }

                if (result < 0 || result > 65535)
                {
                    box.Text = mTempOptions.NetPort.ToString();
                    IScreen dialog = new Dialog("Please use a number between 0 and 65535\n for the Network Port.");
                    GimbalGameManager.ScreenManager.PushScreen(dialog);

                    HaltInputCallback(this, new EventArgs());
                }
                else
                {
                    mTempOptions.NetPort = result;
                }
            }

            HaltInputCallback(this, new EventArgs());
        }

        /// <summary>
        /// Same pattern as PortCallback, with an inclusive range of 1 to 128, so 0 and 129 are both
        /// rejected and the box reverts to the stored player count.
        /// </summary>
        public void MaxPlayersCallback(Object sender, EventArgs e)
        {
            TextBoxEventArgs eventArgs = e as TextBoxEventArgs;
            TextBox box = (TextBox)sender;
            if (eventArgs != null)
            {
                int result = 0;
                try
                {
                    result = Utility.IntParse(eventArgs.Text);
                }
                catch
                {
                    box.Text = mTempOptions.MaxPlayers.ToString();
                    IScreen dialog = new Dialog("Please use a number between 1 and 128\nfor the number of Players.");
                    GimbalGameManager.ScreenManager.PushScreen(dialog);

                    HaltInputCallback(this, new EventArgs());
                    return;
                }

                if (result < 1 || result > 128)
                {
                    box.Text = mTempOptions.MaxPlayers.ToString();
                    IScreen dialog = new Dialog("Please use a number between 1 and 128\nfor the number of Players.");
                    GimbalGameManager.ScreenManager.PushScreen(dialog);

                    HaltInputCallback(this, new EventArgs());
                }
                else
                {
                    mTempOptions.MaxPlayers = result;
                }
            }

            HaltInputCallback(this, new EventArgs());
        }

        /// <summary>
        /// Only a lower bound applies: any whole number of 1 or more is stored, and 0 or negative
        /// values revert the box and show a dialog.
        /// </summary>
        public void RoundDurationCallback(Object sender, EventArgs e)
        {
            TextBoxEventArgs eventArgs = e as TextBoxEventArgs;
            TextBox box = (TextBox)sender;
            if (eventArgs != null)
            {
                int result = 0;
                try
                {
                    result = Utility.IntParse(eventArgs.Text);
                }
                catch
                {
                    box.Text = mTempOptions.RoundDurationInMinutes.ToString();
                    IScreen dialog = new Dialog("Please use a round number of minutes for the Round Length.");
                    GimbalGameManager.ScreenManager.PushScreen(dialog);

                    HaltInputCallback(this, new EventArgs());
                    return;
                }

                if (result < 1)
                {
					box.Text = mTempOptions.RoundDurationInMinutes.ToString();
					IScreen dialog = new Dialog("Please use a Round Length of 1 minute or longer.");
					GimbalGameManager.ScreenManager.PushScreen(dialog);

					HaltInputCallback(this, new EventArgs());
                }
                else
                {
                    mTempOptions.RoundDurationInMinutes = result;
                }
            }

            HaltInputCallback(this, new EventArgs());
        }

        /// <summary>
        /// Any value that parses is stored, including zero and negative numbers; only unparsable
        /// text is rejected.
        /// </summary>
        public void GameDurationCallback(Object sender, EventArgs e)
        {
            TextBoxEventArgs eventArgs = e as TextBoxEventArgs;
            TextBox box = (TextBox)sender;
            if (eventArgs != null)
            {
                int result = 0;
                try
                {
                    result = Utility.IntParse(eventArgs.Text);
                }
                catch
                {
                    box.Text = mTempOptions.GameDurationInMinutes.ToString();
                    IScreen dialog = new Dialog("Please use a round number of minutes for the Game Length.");
                    GimbalGameManager.ScreenManager.PushScreen(dialog);

                    HaltInputCallback(this, new EventArgs());
                    return;
                }

                mTempOptions.GameDurationInMinutes = result;
            }

            HaltInputCallback(this, new EventArgs());
        }

        /// <summary>
        /// Any value that parses is stored as NumBotsA, with no range check. This callback is the
        /// only path by which the box's value reaches mTempOptions.
        /// </summary>
        public void NumBotsACallback(Object sender, EventArgs e)
        {
            TextBoxEventArgs eventArgs = e as TextBoxEventArgs;
            TextBox box = (TextBox)sender;
            if (eventArgs != null)
            {
                int result = 0;
                try
                {
                    result = Utility.IntParse(eventArgs.Text);
                    if (result == 0)
                    {
                        box.Text = "0";
                    }
                }
                catch
                {
                    box.Text = mTempOptions.NumBotsA.ToString();
                    IScreen dialog = new Dialog("Please use a round number of bots.");
                    GimbalGameManager.ScreenManager.PushScreen(dialog);

                    HaltInputCallback(this, new EventArgs());
                    return;
                }

                mTempOptions.NumBotsA = result;
            }

            HaltInputCallback(this, new EventArgs());
        }

        /// <summary>
        /// Mirrors NumBotsACallback for the second bot count, NumBotsB.
        /// </summary>
        public void NumBotsBCallback(Object sender, EventArgs e)
        {
            TextBoxEventArgs eventArgs = e as TextBoxEventArgs;
            TextBox box = (TextBox)sender;
            if (eventArgs != null)
            {
                int result = 0;
                try
                {
                    result = Utility.IntParse(eventArgs.Text);
                    if (result == 0)
                    {
                        box.Text = "0";
                    }
                }
                catch
                {
                    box.Text = mTempOptions.NumBotsB.ToString();
                    IScreen dialog = new Dialog("Please use a round number of bots.");
                    GimbalGameManager.ScreenManager.PushScreen(dialog);

                    HaltInputCallback(this, new EventArgs());
                    return;
                }

                mTempOptions.NumBotsB = result;
            }

            HaltInputCallback(this, new EventArgs());
        }

		/// <summary>
		/// Any value that parses is stored as NumRespawns, with no range check; as with the bot
		/// counts, SaveDataFromControls never reads this box.
		/// </summary>
		public void NumRespawnsCallback(Object sender, EventArgs e)
		{
			TextBoxEventArgs eventArgs = e as TextBoxEventArgs;
			TextBox box = (TextBox)sender;
			if (eventArgs != null)
			{
				int result = 0;
				try
				{
                    result = Utility.IntParse(eventArgs.Text);
                    if (result == 0)
                    {
                        box.Text = "0";
                    }
				}
				catch
				{
					box.Text = mTempOptions.NumRespawns.ToString();
					IScreen dialog = new Dialog("Please use a round number of respawns.");
					GimbalGameManager.ScreenManager.PushScreen(dialog);

                    HaltInputCallback(this, new EventArgs());
					return;
				}

				mTempOptions.NumRespawns = result;
			}

            HaltInputCallback(this, new EventArgs());
		}

        /// <summary>
        /// Passes the whole control list, in the order ScreenLoadContent added it, to
        /// TextBox.FireUpNextTextBox along with the sender, which must be a TextBox.
        /// </summary>
        public void TabCallback(Object sender, EventArgs e)
        {
            TextBox.FireUpNextTextBox(mControls, (TextBox)sender);
            HaltInputCallback(this, new EventArgs());
        }

        /// <summary>
        /// Counterpart of TabCallback that hands the same list and sender to
        /// TextBox.FireUpPreviousTextBox.
        /// </summary>
        public void BackTabCallback(Object sender, EventArgs e)
        {
            TextBox.FireUpPreviousTextBox(mControls, (TextBox)sender);
            HaltInputCallback(this, new EventArgs());
        }

		/// <summary>
		/// Zero is accepted as a respawn duration and only negative values are rejected; the stored
		/// value is in seconds.
		/// </summary>
		public void RespawnDurationCallback(Object sender, EventArgs e)
		{
			TextBoxEventArgs eventArgs = e as TextBoxEventArgs;
			TextBox box = (TextBox)sender;
			if (eventArgs != null)
			{
				int result = 0;
				try
				{
                    result = Utility.IntParse(eventArgs.Text);
                    if (result == 0)
                    {
                        box.Text = "0";
                    }
				}
				catch
				{
					box.Text = mTempOptions.RespawnDurationInSeconds.ToString();
					IScreen dialog = new Dialog("Please use a round number of seconds for the Respawn Duration.");
					GimbalGameManager.ScreenManager.PushScreen(dialog);

                    HaltInputCallback(this, new EventArgs());
					return;
				}

				if (result < 0)
				{
					box.Text = mTempOptions.RespawnDurationInSeconds.ToString();
					IScreen dialog = new Dialog("Please use a respawn duration of 0 minutes or longer.");
					GimbalGameManager.ScreenManager.PushScreen(dialog);

                    HaltInputCallback(this, new EventArgs());
				}
				else
				{
					mTempOptions.RespawnDurationInSeconds = result;
				}
			}

            HaltInputCallback(this, new EventArgs());
		}

		/// <summary>
		/// Derives the rank from the current money via GetRank and moves one rank up, wrapping
		/// Admiral back to Ensign: Ensign to Commander, Commander to Commodore, Commodore to
		/// Captain, Captain to Admiral. A rank outside these five cases leaves BudgetCap unchanged.
		/// </summary>
		public void BudgetCapCallback(Object sender, EventArgs e)
		{
			mMoneyCapRank = GameLogicHandler.GetRank(mTempOptions.BudgetCap);
			switch (mMoneyCapRank)
			{
				case PlayerRank.Ensign:
					mTempOptions.BudgetCap = GameLogicHandler.GetMoneyForRank(PlayerRank.Commander);
					break;

				case PlayerRank.Commander:
					mTempOptions.BudgetCap = GameLogicHandler.GetMoneyForRank(PlayerRank.Commodore);
					break;

				case PlayerRank.Commodore:
					mTempOptions.BudgetCap = GameLogicHandler.GetMoneyForRank(PlayerRank.Captain);
					break;

				case PlayerRank.Captain:
					mTempOptions.BudgetCap = GameLogicHandler.GetMoneyForRank(PlayerRank.Admiral);
					break;

				case PlayerRank.Admiral:
					mTempOptions.BudgetCap = GameLogicHandler.GetMoneyForRank(PlayerRank.Ensign);
					break;
			}
		}

		/// <summary>
		/// The event arguments must be ScrollBarEventArgs or the cast throws. Progress 0.456 maps
		/// to 45.6, so TeamDamage becomes 0.456 and the "0" format rounds the label to "46%".
		/// </summary>
		public void TeamDamageSliderCallback(Object sender, EventArgs e)
		{
			ScrollBarEventArgs arg = (ScrollBarEventArgs)e;

			float td = Utility.ReRange(arg.Progress, 0, 1, 0, 100f);

			mTempOptions.TeamDamage = td / 100;
			mTeamDamageSliderLabel.Text = mTeamDamageSliderLabelString + td.ToString("0") + "%";
		}

		/// <summary>
		/// The 0 to 300 percent scale is stored as a 0 to 3 multiplier; progress 0.5 maps to 150,
		/// giving CollisionDamage 1.5 and the label "150%".
		/// </summary>
		public void CollisionDamageSliderCallback(Object sender, EventArgs e)
		{
			ScrollBarEventArgs arg = (ScrollBarEventArgs)e;

			float td = Utility.ReRange(arg.Progress, 0, 1, 0, 300f);

			mTempOptions.CollisionDamage = td / 100;
			mCollisionDamageSliderLabel.Text = mCollisionDamageSliderLabelString + td.ToString("0") + "%";
		}

		/// <summary>
		/// Same 0 to 300 percent scale as collision damage; progress 0 gives an AirDensity of 0 and
		/// the label "Air Density: 0%".
		/// </summary>
		public void AirDensitySliderCallback(Object sender, EventArgs e)
		{
			ScrollBarEventArgs arg = (ScrollBarEventArgs)e;

			float td = Utility.ReRange(arg.Progress, 0, 1, 0, 300f);

			mTempOptions.AirDensity = td / 100;
			mAirDensitySliderLabel.Text = mAirDensitySliderLabelString + td.ToString("0") + "%";
		}

		/// <summary>
		/// Replaces the working copy with a freshly constructed ServerOptions and refreshes every
		/// control; nothing is written to disk until Start. Map selector entries are kept and only
		/// the selection changes.
		/// </summary>
		public void DefaultsButtonCallback(Object sender, EventArgs e)
		{
			mTempOptions = new ServerOptions();
			PopulateControlsFromData();
		}

		/// <summary>
		/// The carrier screen receives mTempOptions, and input is halted here so the click that
		/// opened it is not read again.
		/// </summary>
		public void OnCarrierButton(Object sender, EventArgs e)
		{
			// go to carrier screen to set armaments
			IScreen carrierScreen = new CarrierScreen(mTempOptions);
			GimbalGameManager.ScreenManager.PushScreen(carrierScreen);

			HaltInputCallback(this, new EventArgs());
		}

		/// <summary>
		/// The rotation screen receives mTempOptions, and input is halted in the same way as for
		/// the carrier screen.
		/// </summary>
		public void OnMapRotationButton(Object sender, EventArgs e)
		{
			// go to map rotation screen to set maps
			IScreen mapRotationScreen = new MapRotationScreen(mTempOptions);
			GimbalGameManager.ScreenManager.PushScreen(mapRotationScreen);

			HaltInputCallback(this, new EventArgs());
		}

		/// <summary>
		/// The MOTD screen receives mTempOptions, and input is halted in the same way as for the
		/// other sub-screens.
		/// </summary>
		public void OnMOTDButton(Object sender, EventArgs e)
		{
			// go to motd set
			IScreen motdScreen = new MOTDScreen(mTempOptions);
			GimbalGameManager.ScreenManager.PushScreen(motdScreen);

			HaltInputCallback(this, new EventArgs());
		}

		/// <summary>
		/// Every preset first saves the controls so that values typed but not yet confirmed, such
		/// as the name or password, survive the repopulate that follows. Only the listed fields are
		/// overwritten. This one also sets Sol Mini as the map and replaces the whole rotation with
		/// seven maps, but leaves AirDensity as it was.
		/// </summary>
		public void ModeDMButton(object sender, EventArgs e)
		{
			SaveDataFromControls();

			mTempOptions.RespawnDurationInSeconds = 0;
			mTempOptions.NumRespawns = 999;
            // 0.1 displays as "Team Damage: 10%" once PopulateControlsFromData runs.
            mTempOptions.TeamDamage = 0.1f;
			mTempOptions.CollisionDamage = 1;
			mTempOptions.RoundDurationInMinutes = 10;
			mTempOptions.GameDurationInMinutes = 30;
			mTempOptions.CarrierArmor = 15f;
			mTempOptions.CarrierPortBow = Parts.CarrierConfig.Flak;
			mTempOptions.CarrierStarboardBow = Parts.CarrierConfig.Flak;
			mTempOptions.CarrierBow1 = Parts.CarrierConfig.Empty;
			mTempOptions.CarrierBow2 = Parts.CarrierConfig.Flak;
			mTempOptions.CarrierBow3 = Parts.CarrierConfig.Flak;
			mTempOptions.CarrierStarboard1 = Parts.CarrierConfig.Flak;
			mTempOptions.CarrierStarboard2 = Parts.CarrierConfig.Empty;
			mTempOptions.CarrierStarboard3 = Parts.CarrierConfig.Empty;
			mTempOptions.CarrierStarboard4 = Parts.CarrierConfig.Flak;
			mTempOptions.CarrierStarboard5 = Parts.CarrierConfig.Flak;
			mTempOptions.CarrierStarboard6 = Parts.CarrierConfig.Empty;
			mTempOptions.CarrierStarboard7 = Parts.CarrierConfig.Empty;
			mTempOptions.CarrierStarboard8 = Parts.CarrierConfig.Flak;
			mTempOptions.CarrierAft1 = Parts.CarrierConfig.Empty;
			mTempOptions.CarrierAft2 = Parts.CarrierConfig.Flak;
			mTempOptions.CarrierFightsCarrier = false;
			mTempOptions.CarrierPatrols = false;
			mTempOptions.Map = Maps.SolMini;
			mTempOptions.MapRotation.Clear();
			mTempOptions.MapRotation.Add(Maps.RiftMini);
			mTempOptions.MapRotation.Add(Maps.MeridianMini);
			mTempOptions.MapRotation.Add(Maps.TheEdgeMini);
			mTempOptions.MapRotation.Add(Maps.GlacierMini);
			mTempOptions.MapRotation.Add(Maps.SolMini);
			mTempOptions.MapRotation.Add(Maps.BiomeMini);
			mTempOptions.MapRotation.Add(Maps.Fray);

			PopulateControlsFromData();
		}

		/// <summary>
		/// Sets only five fields, so the result depends on earlier state: pressed after Deathmatch,
		/// Elimination keeps that preset's carrier loadout, map and rotation.
		/// </summary>
		public void ModeElimButton(object sender, EventArgs e)
		{
			SaveDataFromControls();

			mTempOptions.NumRespawns = 0;
			mTempOptions.TeamDamage = 0.2f;
			mTempOptions.RoundDurationInMinutes = 4;
			mTempOptions.GameDurationInMinutes = 30;
			mTempOptions.CarrierArmor = 15f;

			PopulateControlsFromData();
		}

		/// <summary>
		/// An air density of 0 puts that slider at its far left. All other fields keep their
		/// values, so pressing this after Realism keeps Realism's respawn settings.
		/// </summary>
		public void ModeGButton(object sender, EventArgs e)
		{
			SaveDataFromControls();

			mTempOptions.CollisionDamage = 1;
			mTempOptions.AirDensity = 0.0f;
			mTempOptions.CarrierFightsCarrier = false;
			mTempOptions.CarrierPatrols = false;

			PopulateControlsFromData();
		}

		/// <summary>
		/// A collision damage of 3 puts that slider at full (300%), and an air density of 0.8 shows
		/// as 80%; a carrier armor of 1 later gives the mothership 32000 hit points at Start.
		/// </summary>
		public void ModeRButton(object sender, EventArgs e)
		{
			SaveDataFromControls();

			mTempOptions.RespawnDurationInSeconds = 30;
			mTempOptions.NumRespawns = 2;
            mTempOptions.TeamDamage = 1f;
			mTempOptions.CollisionDamage = 3;
            mTempOptions.AirDensity = 0.8f;
			mTempOptions.RoundDurationInMinutes = 8;
			mTempOptions.GameDurationInMinutes = 30;
			mTempOptions.CarrierArmor = 1f;
			mTempOptions.CarrierFightsCarrier = true;
			mTempOptions.CarrierPatrols = true;

			PopulateControlsFromData();
		}


		/// <summary>
		/// A carrier armor of 0.5 gives the mothership 32000 × 0.5 = 16000 hit points when the game
		/// starts.
		/// </summary>
		public void ModeEscortButton(object sender, EventArgs e)
		{
			SaveDataFromControls();

		    mTempOptions.RespawnDurationInSeconds = 10;
		    mTempOptions.NumRespawns = 999;
		    mTempOptions.TeamDamage = 1f;
		    mTempOptions.RoundDurationInMinutes = 15;
		    mTempOptions.GameDurationInMinutes = 30;
		    mTempOptions.CarrierArmor = 0.5f;
		    mTempOptions.CarrierPortBow = Parts.CarrierConfig.Flak;
		    mTempOptions.CarrierStarboardBow = Parts.CarrierConfig.Flak;
		    mTempOptions.CarrierBow1 = Parts.CarrierConfig.Torpedo;
		    mTempOptions.CarrierBow2 = Parts.CarrierConfig.Empty;
		    mTempOptions.CarrierBow3 = Parts.CarrierConfig.Torpedo;
		    mTempOptions.CarrierStarboard1 = Parts.CarrierConfig.Torpedo;
		    mTempOptions.CarrierStarboard2 = Parts.CarrierConfig.Torpedo;
		    mTempOptions.CarrierStarboard3 = Parts.CarrierConfig.Empty;
		    mTempOptions.CarrierStarboard4 = Parts.CarrierConfig.Empty;
		    mTempOptions.CarrierStarboard5 = Parts.CarrierConfig.Torpedo;
		    mTempOptions.CarrierStarboard6 = Parts.CarrierConfig.Torpedo;
		    mTempOptions.CarrierStarboard7 = Parts.CarrierConfig.Empty;
		    mTempOptions.CarrierStarboard8 = Parts.CarrierConfig.Empty;
		    mTempOptions.CarrierAft1 = Parts.CarrierConfig.Empty;
		    mTempOptions.CarrierAft2 = Parts.CarrierConfig.Flak;
		    mTempOptions.CarrierFightsCarrier = true;
		    mTempOptions.CarrierPatrols = true;

		    PopulateControlsFromData();
		}

		/// <summary>
		/// Changes only the carrier armor, weapon slots and behaviour flags; an armor of 4 means
		/// 128000 mothership hit points at Start.
		/// </summary>
		public void ModeCarrierButton(object sender, EventArgs e)
		{
			SaveDataFromControls();

			mTempOptions.CarrierArmor = 4f;
			mTempOptions.CarrierPortBow = Parts.CarrierConfig.Flak;
			mTempOptions.CarrierStarboardBow = Parts.CarrierConfig.Flak;
			mTempOptions.CarrierBow1 = Parts.CarrierConfig.HeavyLaser;
			mTempOptions.CarrierBow2 = Parts.CarrierConfig.Empty;
			mTempOptions.CarrierBow3 = Parts.CarrierConfig.HeavyLaser;
			mTempOptions.CarrierStarboard1 = Parts.CarrierConfig.Cannon120mm;
			mTempOptions.CarrierStarboard2 = Parts.CarrierConfig.Cannon120mm;
			mTempOptions.CarrierStarboard3 = Parts.CarrierConfig.Cannon120mm;
			mTempOptions.CarrierStarboard4 = Parts.CarrierConfig.Cannon120mm;
			mTempOptions.CarrierStarboard5 = Parts.CarrierConfig.LRMissile;
			mTempOptions.CarrierStarboard6 = Parts.CarrierConfig.Empty;
			mTempOptions.CarrierStarboard7 = Parts.CarrierConfig.Empty;
			mTempOptions.CarrierStarboard8 = Parts.CarrierConfig.LRMissile;
			mTempOptions.CarrierAft1 = Parts.CarrierConfig.Torpedo;
			mTempOptions.CarrierAft2 = Parts.CarrierConfig.Flak;
			mTempOptions.CarrierFightsCarrier = true;
			mTempOptions.CarrierPatrols = true;

			PopulateControlsFromData();
		}

		/// <summary>
		/// Attached to the "choose a ship" dialog's OnAccept in OnStartButton. It opens the hangar
		/// with the client's vehicle and the working budget cap, which has not been saved yet.
		/// </summary>
		public void OnAcceptChoose(Object sender, EventArgs e)
		{
			var vehScreen = new HangarScreen(GimbalGameManager.ClientOptions.VehicleID, false, mTempOptions.BudgetCap);
			GimbalGameManager.ScreenManager.PushScreen(vehScreen);
		}

		/// <summary>
		/// Refuses to start without a cached vehicle for the client's vehicle ID. Otherwise it
		/// copies the controls into mTempOptions, saves it, installs it as the game manager's
		/// server options, and then either restarts the running game screen or pushes a newly
		/// launched server.
		/// </summary>
		public void OnStartButton(Object sender, EventArgs e)
        {
			Vehicle myVeh = GimbalGameManager.VehicleCache.GetVehicle(GimbalGameManager.ClientOptions.VehicleID);
			if (myVeh == null)
			{
				var chooseAlert = new Dialog("You must choose a ship first");
				chooseAlert.OnAccept += new BasicEventCallback(OnAcceptChoose);
				GimbalGameManager.ScreenManager.PushScreen(chooseAlert);
				HaltInputCallback(this, new EventArgs());
				return;
			}

            SaveDataFromControls();
            ServerOptions.Save(mTempOptions);
            GimbalGameManager.ServerOptions = mTempOptions;
			// Mothership.Data can be null; when present, its hit points scale as 32000 ×
			// CarrierArmor, so an armor of 15 gives 480000.
			if (Mothership.Data != null)
			{
				Mothership.Data.MaxHitPoints = 32000.0f * GimbalGameManager.ServerOptions.CarrierArmor;
			}
            // A game screen already on the stack is reused and restarted; otherwise a new server
            // game is launched.
            GimbalGameInstance oldGameScreen = GimbalGameManager.ScreenManager.TopMostGameScreen;
            if (oldGameScreen != null)
            {
                // cleanly close this screen and the old Game1 screen
                GimbalGameManager.ScreenManager.RelinquishControl(this, false);
                GimbalGameManager.ScreenManager.RelinquishControl(oldGameScreen, false);
				// The old game is marked not loaded and pushed back under a HeavyLoadingScreen,
				// which receives its RestartGameTypelessCallback and the new options.
				oldGameScreen.LoadIsComplete = false;

				// put a HeavyLoadingScreen overtop it in its place
				var loadingScreen = new HeavyLoadingScreen(
					oldGameScreen,
					oldGameScreen.RestartGameTypelessCallback,
					mTempOptions);
                GimbalGameManager.ScreenManager.PushScreen(oldGameScreen, loadingScreen);
            }
            else
            {
				GimbalGameManager.ScreenManager.PushScreen(GimbalGameInstance.LaunchGameServer());
            }

            HaltInputCallback(this, new EventArgs());
        }

        /// <summary>
        /// Closes without saving: the file on disk keeps its previous contents, and this screen's
        /// working copy is dropped with it.
        /// </summary>
        public void BackButtonCallback(Object sender, EventArgs e)
		{
            GimbalGameManager.ScreenManager.RelinquishControl(this, false);
		}

		/// <summary>
		/// Controls receive input in the order they were added. Escape closes the screen the same
		/// way Cancel does, without saving.
		/// </summary>
		public void ScreenInput(GameTime gameTime,
                                KeyboardState keyboardState,
                                BririniaPadState bririniaPadState,
								MouseState mouseState)
        {
            if (mReadyForInput)
            {
				foreach (IGUIControl control in mControls)
				{
					control.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);
				}

				// are they hitting escape?
				if (keyboardState.IsKeyDown(Keys.Escape))
				{
					GimbalGameManager.ScreenManager.RelinquishControl(this, false);
				}
            }
            else
            {
                // prime once a sequence has ended, ready for a new firing
                if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState) && !mReadyForInput)
                {
                    mReadyForInput = true;
                }
            }
		}

		/// <summary>
		/// Midpoint of the dialog in screen pixels: the corner plus half of 774 × 520.
		/// </summary>
		private Vector2 Center
		{
			get { return mPosition + mDimensions / 2; }
		}

        /// <summary>
        /// The rank is recalculated every frame so the stars follow BudgetCap changes made by
        /// BudgetCapCallback or by Defaults.
        /// </summary>
        public void ScreenUpdate(GameTime gameTime)
        {
			foreach (IGUIControl control in mControls)
			{
				control.Update(gameTime);
			}

			mMoneyCapRank = GameLogicHandler.GetRank(mTempOptions.BudgetCap);
        }

		/// <summary>
		/// Draw order is backdrop, heading, controls and then the budget stars, so the stars land
		/// on top of their button.
		/// </summary>
		public void ScreenDraw(GameTime gameTime, SpriteBatch spriteBatch)
        {
			spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

			mDialogBackdrop.Draw(spriteBatch, mPosition, mDimensions);
			// The heading image hangs 20 pixels left of and 25 pixels above the box corner.
			spriteBatch.Draw(mHeadingTexture, mPosition + new Vector2(-20, -25), Color.White);

			foreach (IGUIControl control in mControls)
			{
				control.Draw(gameTime, spriteBatch, mPosition);
			}

			// The button's position is relative to the dialog, so mPosition is added to get the
			// same screen spot where the button itself was drawn.
			Utility.DrawStars(mPosition + mMoneyCapButton.Position,
				spriteBatch,
				null,
				mMoneyCapOverlay,
				mMoneyCapRank);

			spriteBatch.End();
		}

        // we don't know what to do if the game crashed, let the
        // manager do it
        public void CrashCloseEverything()
        {
        }

        public string MusicTrackName
        {
            get
            {
                return null; // no music on this screen
            }
        }

        public void StopSounds()
        {
        }

        /// <summary>
        /// Nothing is reset here, so mTempOptions and the control contents stay as they were.
        /// </summary>
        public void ScreenWakeUpDudeYoureOn(GameTime gameTime)
        {
        }

	    #endregion
    }
}

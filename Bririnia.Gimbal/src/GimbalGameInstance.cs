/*
 * Creates a game session, either as a network client or as the local host. LaunchGameClient
 * connects and authenticates with a blocking request, then fetches ServerOptions, and builds the
 * instance only when both succeed; each failure disconnects, logs to the console and throws. The
 * LaunchGameServer overloads skip networking and build a host instance from a new ServerOptions
 * object. The private constructor records the network identity, subscribes input callbacks,
 * derives the periodic network send gates from the update rate, and sizes the helper threads,
 * thread gates and per-thread timing samplers from the processor count.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml.Serialization;
using System.Diagnostics;
using Bririnia.Crude;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Bririnia.Gimbal.Parts;

namespace Bririnia.Gimbal
{
	public sealed partial class GimbalGameInstance : IScreen
	{
		private const int HeartBeatIntervalInMinutes = 3;
		private const int VehicleTransferRetryPeriodInSeconds = 30;
		/// <summary>
		/// Timeout for the auth request; a null reply after it is treated as a timed-out auth.
		/// </summary>
		private const int BlockingRequestTimeoutInSeconds = 20;
		
		//adjust these if graphics are too slow
		public static float MaxUpdateRatePerSecond = 30;
		/// <summary>
		/// Both rates are read only by the constructor, as divisors of the send interval for the
		/// vehicle state gates. Changing them affects only instances built afterwards.
		/// </summary>
		public static float MinUpdateRatePerSecond = 10;
		
		private GameScreenState mGameScreenState;
		private float mScreenStartTime;
		private bool mLoadIsComplete;
		private bool mIsRunning;
		private List<IGUIControl> mControls;
		private List<IGUIControl> mControlsRemovalList;
		
		private bool mShowHUD = true;
		private HUD mHUD;
		private bool mMachinimaMode;
		
		private Chat mChat;
		
		private BonusMessageManager mMoneyMessageManager;
		private WarningMessageManager mWarningMessageManager;
		
		private ToolTipOverlay mToolTipOverlay;
		
		private World mTheWorld;
		private List<Player> mPlayers;
		
		private GameLogicHandler mGameLogicHandler;
		
		//net
		private ServerOptions mServerOptions;
		private GimbalNetHandler mNetHandler;
		private CrudeServer mNetServer;
		private CrudeClient mNetClient;
		const float DeltaDamping = 0.8f;
		private PeriodicTimeGate mNetInputGate;
		private PeriodicTimeGate mNetVehicleStateGate;
		private PeriodicTimeGate mNetVehicleFullStateGate;
		private PeriodicTimeGate mNetScoreboardGate;
		private PeriodicTimeGate mNetPersonalUpdateGate;
		private PeriodicTimeGate mNetGameStateGate;
		private PeriodicTimeGate mNetServiceVehicleTransfersGate;
		//physics frame#
		private TimeSpan mPhysicsSyncTimeStamp;
		private int mPhysicsSyncSequenceNumber;
		private bool mUsePhysicsSmoothing = true;
		
		//performance
		private RateCounter mDrawFPSCounter;
		private RateCounter mPhysicsFPSCounter;
		private RateCounter mNetworkFPSCounter;
		private PeriodicTimeGate mDrawGate;
		private string mCPUName = "Unknown CPU";
		private string mGPUName = "Unknown GPU";
		
		//Input
		private MouseState mMouseState;
		private long mFrameNumber;
		private bool mReadyForInput;
		private Vector2 mLastMousePos;
		private float mLastMousePosTime;
		private Vector2 mMouseWorldVelocity;
		private Vector2 mMouseWorldPos;
		private int mLastMouseWheel;
		private MouseState mLastMouseState;
		private KeyboardState mLastKeyboardState;
		private BririniaPadState mLastGamepadState;
		private VectorAverager mAverageMousePos = new VectorAverager(30);
		private VectorAverager mAverageRightStickPos = new VectorAverager(30);
		private Vector2 mRightStickAccumulator = Vector2.Zero;
		private TimeSpan mLastResetTime;
		private float mSavedNonScopeZoom;
		
		public const string ScreenshotFolder = "Screenshots";
		
		private float mChatWindowWidth = 500f;
		private const float ChatWindowStartPos = 330f;
		private const float ChatWindowStartHeight = 49f;
		private const float ChatWindowMinWidth = 300f;
		
		private Typey mGameChatInput;
		private Typey mTeamChatInput;
		private Typey mAdminChatInput;
		
		const float ChatSqueezeUpHeight = -45f;
		private bool mChatGotSqueezedUpByAmmo = false;
		
		private const float FadeInHoldInSeconds = 0f;
		private const float FadeInDurationInSeconds = 1f;
		
		private GameTime mLocalGameTime;
		private Vehicle mForcedClientVehiclePrototype;
		private int mAssignedPlayerID;
		
		//bounty display
		private Vector2 mMoneyMessageOrigin;
		
		//warning display
		private Vector2 mWarningMessageOrigin;
		
		//eyecandy
		private float mPlaidAngle;
		private float mPlaidSeaSickAngle;
		
		private Cue mMusic;
		private Cue mScopeHumCue;
		private Cue mWindSongCue;
		
		private Button mAdminButton;
		private Button mAdminChatButton;
		private Button mAdminKickButton;
		
		private SimpleImageButton mHangarButton;
		
		private StretchyButton mScoresButton;

		private Label mSpectatingLabel;
		
		private bool mHoveringOverAButton = false;
		
		private Object mBanListLock = new Object();
		
		private SimpleImageButton mJoinGameButton;
		private SpriteFont mGenericFont;
		private SpriteFont mSmallFont;
		private SpriteFont mMoneyFont;
		private SpriteFont mWarningFont;
		private SpriteFont mTimeFont;
		
		private Texture2D mCrossHairTexture;
		private Texture2D mVehicleHighlightTexture;
		private Texture2D mScreenDarknessTexture;
		private Texture2D mPlaidTexture;
		private Texture2D mBlackTexture;
		private Texture2D mWhiteTexture;
		private Texture2D mTeamIndicatorMothershipTexture;
		private StretchyBox mRespawnsBackdrop;
		private Texture2D mExtraShipTexture;
		private Texture2D mExtraShipPlusTexture;
			
		//threading
		private int mNumHelperThreads;
		private int mNumThreads;
		
		private Thread mMainThread;
		private Thread mHeartBeatThread;
		private int mHeartBeatWaitInSeconds;
		private List<Thread> mHelperThreads;
		
		//thread crash fix?
		private NThreadGate mThreadGateA;
		/// <summary>
		/// The constructor sizes all five gates to the helper count plus one, so the main thread
		/// counts as a member of each gate.
		/// </summary>
		private NThreadGate mThreadGateB;
		private NThreadGate mThreadGateC;
		private NThreadGate mThreadGateD;
		private NThreadGate mThreadGateE;
		
		private int mMainThreadIDA;
		private int mMainThreadIDB;
		private int mMainThreadIDC;
		private int mMainThreadIDD;
		private int mMainThreadIDE;
		
		//performance jobs
		private AbstractJob mJobFlushVehicles = new AbstractJob();
		private AbstractJob mJobFlushBullets = new AbstractJob();
		private AbstractJob mJobFlushBeams = new AbstractJob();
		private AbstractJob mJobFlushFlares = new AbstractJob();
		private AbstractJob mJobFlushExplosions = new AbstractJob();
		private AbstractJob mJobFlushParticles = new AbstractJob();
		private AbstractJob mJobFlushGlowyParticles = new AbstractJob();
		private AbstractJob mJobFlushTrails = new AbstractJob();
		private AbstractJob mJobFlushGlowyTrails = new AbstractJob();
		private AbstractJob mJobFlushBackgroundClouds = new AbstractJob();
		private AbstractJob mJobFlushBackgroundGlowyParticles = new AbstractJob();
		private AbstractJob mJobUpdateDebris = new AbstractJob();
		private AbstractJob mJobUpdateClouds = new AbstractJob();
		private AbstractJob mJobUpdateCamera = new AbstractJob();
		private AbstractJob mJobCollisions = new AbstractJob();
		private AbstractJob mJobDoom = new AbstractJob();
		private AbstractJob mJobDrop = new AbstractJob();
		private AbstractJob mJobFlushAntiAirSites = new AbstractJob();
		
		//performance sampling
		private FloatSampler[] mThreadDuration;
		private FloatSampler mDrawDuration;
		private FloatSampler mInputDuration;
		/// <summary>
		/// These arrays hold one slot per thread, main thread included. The constructor fills every
		/// slot with a Stopwatch and a FloatSampler(500).
		/// </summary>
		private Stopwatch[] mThreadStopwatches;
		private Stopwatch mDrawStopwatch;
		private Stopwatch mInputStopwatch;
		
		//net performance
		private Stopwatch mNetStopwatch;
		private FloatSampler mNetUpCounter;
		private FloatSampler mNetDownCounter;
		private int mNetUpLastBytes;
		private int mNetDownLastBytes;
		
		//temp
		private LINE mTestLine;
		private Vector2 mTestLineWorldA;
		private Vector2 mTestLineWorldB;
		private Component mMouseTouchedComponent;
		private Texture2D mNormalArrow;
		private float mLookupNormalAngle;
		
		//Tap Stuff 
		private Vector2 mTapSpotA;
		private Vector2 mTapSpotB;
		private Component mTapComponent;
		private bool mDraggingField = false;
		private int mDraggingFieldIndex = 0;
		public const float CameraZoomMin = 0.6f;
		public const float CameraZoomMax = 3f;
		
		public const float CameraScopeZoomMin = 1.3f;
		public const float CameraScopeZoomMax = 5.5f;
		
		public const float DefaultNonScopeZoom = 1.2f;
		public const float PanSensitivity = 1f;
		private bool mMouseReset = true;
		
		private bool mIsInitialPanTap = true;
		
		/// <summary>
		/// A public list with an initial capacity of 50; the capacity does not limit its size.
		/// </summary>
		public List<Feeler> mFeelers = new List<Feeler>(50);
		
		/// <summary>
		/// Returns a ready client instance or throws; it never returns null. The order is connect,
		/// then auth, then server options, and each step runs only if the one before it succeeded.
		/// </summary>
		public static GimbalGameInstance LaunchGameClient(string serverIP, int serverPort)
		{
			GimbalGameManager.Console.Push("Connecting to " + serverIP + ":" + serverPort);
			
			// The server port is given here and again to Connect below.
			CrudeClient netClient = new CrudeClient(GimbalGameManager.GameName, serverPort);
			
			// The handlers are attached before Connect, so errors and warnings raised while
			// connecting reach them too.
			netClient.HandleErrorEvent += HandleNetError;
			netClient.HandleWarningEvent += HandleNetWarning;
			
			bool connected = false;
			try
			{
				// Any exception from Connect is reported as an invalid address. A false return
				// instead falls to the final else branch and is reported as an unreachable server.
				connected = netClient.Connect(serverIP, 5);
			}
			catch(Exception)
			{
				GimbalGameManager.Console.Push("Connection failed. Invalid address.");
				throw new Exception("Invalid address.");
			}
			
			if (connected)
			{
				AuthMessageRequestData requestData =
					new AuthMessageRequestData(GimbalGameManager.GameVersion, GimbalGameManager.ClientOptions.SerialNumber,
					                           GimbalGameManager.ClientOptions.Key, GimbalGameManager.IsDemo,
					                           GimbalGameManager.ClientOptions.SavedPassword,
					                           GimbalGameManager.ClientOptions.PlayerName);
				AuthMessageRequest authRequest = new AuthMessageRequest(requestData);
				
				// Because of the "as" cast, a reply of any other type also becomes null and is
				// reported as a timeout.
				AuthMessageResponseData responseData = netClient.SendBlockingRequest(authRequest, BlockingRequestTimeoutInSeconds) as AuthMessageResponseData;
				
				if (responseData == null)
				{
					netClient.Disconnect();
					GimbalGameManager.Console.Push("Timed out on Auth.");
					throw new Exception("Timed out on Auth.");
				}
				
				// A refusal shows the server's Message on the console and uses it as the exception
				// text.
				if (responseData.Success == false)
				{
					netClient.Disconnect();
					GimbalGameManager.Console.Push("Connection refused. " + responseData.Message);
					throw new Exception(responseData.Message);
				}
				else
				{
					// The player ID is captured here because responseData is not used after the
					// next request.
					int assignedPlayerID = responseData.AssignedPlayerID;
					
					// As with auth, a null or wrongly typed reply within the 20-second wait is
					// handled as a timeout.
					ServerOptions response =  netClient.SendBlockingRequest((CrudeDataMessage)new ServerOptionsRequest(), 20) as ServerOptions;
					if (response == null) {
						netClient.Disconnect();
						GimbalGameManager.Console.Push("Timed out on ServerOptions.");
						throw new Exception("Timed out on ServerOptions.");
					}
					GimbalGameManager.Console.Push("Connected to " + serverIP + ":" + serverPort + "!");
					// A client instance is never host and has no forced vehicle prototype.
					return new GimbalGameInstance(false, netClient, response, null, assignedPlayerID);
				}
			}
			else
			{
				netClient.Disconnect();
				GimbalGameManager.Console.Push("Connection failed. Server could not be reached.");
				throw new Exception("Server could not be reached.");
			}
		}
		
		/// <summary>
		/// Builds a host with a new ServerOptions object made from the global options. The
		/// constructor's later NetUpdateRate assignment therefore lands on that new object, not on
		/// the global one.
		/// </summary>
		public static GimbalGameInstance LaunchGameServer()
		{
			return new GimbalGameInstance(true, null, new ServerOptions(GimbalGameManager.ServerOptions), null, 0);
		}
		/// <summary>
		/// The given vehicle becomes mForcedClientVehiclePrototype, and the options are wrapped in
		/// a new object in the same way.
		/// </summary>
		public static GimbalGameInstance LaunchGameServer(ServerOptions specificServerOptions, Vehicle specificVehicle)
		{
			return new GimbalGameInstance(true, null, new ServerOptions(specificServerOptions), specificVehicle, 0);
		}
		
		/// <summary>
		/// Only sets up state and objects: no network traffic is sent and no helper thread is
		/// started here. The client argument being null decides between the client and host setup
		/// paths.
		/// </summary>
		private GimbalGameInstance(bool isHost, CrudeClient client, ServerOptions serverOptions, Vehicle clientVehiclePrototype, int assignedPlayerID)
		{
			if (client != null)
			{
				mNetClient = client;
				// Uses the remote address of the client's first connection, which is the server
				// reached in LaunchGameClient.
				NetIP = client.Client.Connections[0].RemoteEndpoint.Address.ToString();
				mAssignedPlayerID = assignedPlayerID;
			}
			else
			{
				// On the host path the net update rate comes from the local client options,
				// replacing whatever the options passed in held. mAssignedPlayerID keeps its
				// default of 0.
				NetIP = "localhost";
				serverOptions.NetUpdateRate = GimbalGameManager.ClientOptions.NetUpdateRate;
			}
			
			mForcedClientVehiclePrototype = clientVehiclePrototype;
			
			IsGameHost = isHost;
			
			//local server options
			mServerOptions = serverOptions;
			
			// The screen starts Off; nothing here switches it on.
			mGameScreenState = GameScreenState.Off;
			
			mLastResetTime = new TimeSpan(0);
			mSavedNonScopeZoom = DefaultNonScopeZoom;
			
			mControls = new List<IGUIControl>();
			mControlsRemovalList = new List<IGUIControl>();
			
			Players = new List<Player>();
			OutstandingVehicleTransfers = new List<VehicleTransfer>();
			
			//additional controller/keyboard stuff
			GimbalGameManager.ClientOptions.InputMappings.ToggleDebugMode.OnTriggered += ToggleDebugMode_Callback;
			GimbalGameManager.ClientOptions.InputMappings.ToggleConsole.OnTriggered += ToggleConsole_Callback;
			GimbalGameManager.ClientOptions.InputMappings.ToggleScoreboard.OnTriggered += ToggleScoreboard_Callback;
			GimbalGameManager.ClientOptions.InputMappings.ToggleScope.OnTriggered += ToggleScope_Callback;
			GimbalGameManager.ClientOptions.InputMappings.TeamChat.OnTriggered += TeamChat_Callback;
			GimbalGameManager.ClientOptions.InputMappings.GameChat.OnTriggered += GameChat_Callback;
			GimbalGameManager.ClientOptions.InputMappings.AdminChat.OnTriggered += AdminChat_Callback;
			GimbalGameManager.ClientOptions.InputMappings.CameraMatchPosition.OnTriggered += CameraMatchPosition_Callback;
			GimbalGameManager.ClientOptions.InputMappings.CameraMatchAngle.OnTriggered += CameraMatchAngle_Callback;
			GimbalGameManager.ClientOptions.InputMappings.CameraStationary.OnTriggered += CameraStationary_Callback;
			GimbalGameManager.ClientOptions.InputMappings.CameraMachinima.OnTriggered += CameraMachinima_Callback;
			GimbalGameManager.ClientOptions.InputMappings.Suicide.OnTriggered += Suicide_Callback;
			GimbalGameManager.ClientOptions.InputMappings.ScreenShot.OnTriggered += Screenshot_Callback;
			
			Chat = new Chat();
			mToolTipOverlay = new ToolTipOverlay();
			
			//Bounty display
			mMoneyMessageOrigin = new Vector2(Utility.ScreenW - 400, Utility.ScreenH * 0.5f);
			mMoneyMessageManager = new BonusMessageManager();
			
			//warning display
			mWarningMessageOrigin = new Vector2(80, Utility.ScreenH * 0.5f);
			mWarningMessageManager = new WarningMessageManager();
			
			//tmp:
			mTestLine = new LINE("test_line", true);
			
			//performance
			mDrawFPSCounter = new RateCounter(500);
			mPhysicsFPSCounter = new RateCounter(500);
			mNetworkFPSCounter = new RateCounter(500);
			
			// A zero period is passed, so the draw gate is given no interval between draws.
			mDrawGate = new PeriodicTimeGate(Utility.GetTimeSpanInSeconds(0f));
			
			//make sure we sync at the ideal rate
			float SendInterval = 1f / this.mServerOptions.NetUpdateRate;
			mNetInputGate = new PeriodicTimeGate(Utility.GetTimeSpanInSeconds(SendInterval / 62f));
			mNetVehicleStateGate = new PeriodicTimeGate(Utility.GetTimeSpanInSeconds(SendInterval / MaxUpdateRatePerSecond));
			mNetVehicleFullStateGate = new PeriodicTimeGate(Utility.GetTimeSpanInSeconds(SendInterval / MinUpdateRatePerSecond));
			mNetScoreboardGate = new PeriodicTimeGate(Utility.GetTimeSpanInSeconds(SendInterval / 2));
			mNetPersonalUpdateGate = new PeriodicTimeGate(Utility.GetTimeSpanInSeconds(SendInterval / 2));
			mNetGameStateGate = new PeriodicTimeGate(Utility.GetTimeSpanInSeconds(SendInterval * 2));
			mNetServiceVehicleTransfersGate = new PeriodicTimeGate(Utility.GetTimeSpanInSeconds(SendInterval * 2));
			
			// With multithreading on, one helper is created per extra processor. For example, 8
			// processors give 7 helpers. A single processor gives 0 helpers, as does turning the
			// option off.
			if (GimbalGameManager.ClientOptions.Multithreading)
			{
				mNumHelperThreads = Environment.ProcessorCount - 1;
			}
			else
			{
				mNumHelperThreads = 0;
			}
			
			// The total adds the main thread. For example, 4 processors give 3 helpers, 4 threads,
			// and gates built for 4.
			mNumThreads = mNumHelperThreads + 1;
			
			//thread crash fix
			mThreadGateA = new NThreadGate(mNumHelperThreads + 1);
			mThreadGateB = new NThreadGate(mNumHelperThreads + 1);
			mThreadGateC = new NThreadGate(mNumHelperThreads + 1);
			mThreadGateD = new NThreadGate(mNumHelperThreads + 1);
			mThreadGateE = new NThreadGate(mNumHelperThreads + 1);
			
			mHelperThreads = new List<Thread>();
			
			//Start helper threads
			for (int i = 1; i <= mNumHelperThreads; i++)
			{
				// AltThreadingModel only chooses which entry method the helpers run. Every helper
				// gets the same one.
				if(GimbalGameManager.ClientOptions.AltThreadingModel)
				{
					mHelperThreads.Add(new Thread(this.DoPhysicsHelper2));
				}
				else
				{
					mHelperThreads.Add(new Thread(this.DoPhysicsHelper));
				}
				// The loop counts from 1 so that names run "Helper Thread 1" to n, while list
				// indices run from 0, hence i-1.
				mHelperThreads[i-1].Name = "Helper Thread " + i;
				// Background threads do not keep the process alive after the foreground threads
				// end.
				mHelperThreads[i-1].IsBackground = true;
			}
			
			// Whichever thread runs the constructor is recorded as the main thread. It is named
			// only when unnamed, because .NET allows a thread's Name to be set once and throws on
			// a second set.
			mMainThread = Thread.CurrentThread;
			if (String.IsNullOrEmpty(mMainThread.Name)) { mMainThread.Name = "Main Thread"; }
			
			//performance sampling
			mThreadDuration = new FloatSampler[mNumHelperThreads+1];
			mThreadStopwatches = new Stopwatch[mNumHelperThreads+1];
			mDrawDuration = new FloatSampler(100);
			mDrawStopwatch = new Stopwatch();
			mInputDuration = new FloatSampler(100);
			mInputStopwatch = new Stopwatch();
			
			mNetStopwatch = new Stopwatch();
			mNetUpCounter = new FloatSampler(100);
			mNetDownCounter = new FloatSampler(100);
			
			// Array creation leaves every slot null, so this loop must run before any per-thread
			// stopwatch or sampler is used.
			for (int i = 0; i < mThreadStopwatches.Length; i++)
			{
				mThreadStopwatches[i] = new Stopwatch();
				mThreadDuration[i] = new FloatSampler(500);
			}
			
			//tap stuff
			mMouseWorldVelocity = Vector2.Zero;
			mLastMousePos = Vector2.Zero;
		}
	}
}

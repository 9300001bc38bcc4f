/*
 * Runs the XNA game loop and exposes the shared services (screens, options, console, sound,
 * vehicle cache, tooltips, graphics) as static members for the rest of the program. The
 * constructor wires these up and, in headless mode, swaps in a DummyDeviceService that builds a
 * null-reference graphics device, so content can load without rendering hardware. LoadContent
 * stacks the opening screens, Update gathers input and advances sound, screens and console each
 * frame, and Draw hands everything to the screen manager. GetService always answers with the dummy
 * device service, which is how a ContentManager built with this game as its provider finds a
 * device in headless mode.
 */
using System;
using System.Reflection;
using Microsoft.Xna.Framework;
using System.Threading;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Bririnia.Gimbal.BloomPostprocess;

namespace Bririnia.Gimbal
{
    public sealed class GimbalGameManager : Game, IDisposable, IServiceProvider
    {
        private DummyDeviceService mDummyDeviceService;
        private static ScreenManager mScreenManager;
        private static ClientOptions mClientOptions;
        private static GameConsole mConsole;
        private static ServerOptions mServerOptions;
        private static VehicleCache mVehicleCache;
        private static ToolTipDatabase mToolTipDatabase;
        public static GraphicsDeviceManager GraphicsManager;
        public static GraphicsDevice GraphicsDevice;
        public static ContentManager ContentManager;
        public static SoundManager SoundManager;
        public static GameComponentCollection Shaders;
        /// <summary>
        /// Set in the constructor, so only the most recently constructed instance is reachable
        /// through XNAGameInstance.
        /// </summary>
        private static GimbalGameManager sXNAGameInstance;
        public static GimbalGameManager XNAGameInstance
        {
            get
            {
                return sXNAGameInstance;
            }
        }
        public static GimbalGameInstance GimbalInstance
        {
            get
            {
                // The current game instance is whatever screen sits on top of the screen manager's
                // stack.
                return mScreenManager.TopMostGameScreen;
            }
        }
        public void ResizeCallback(Object sender, EventArgs e)
        {
            // Only bloom components react to a client size change; other components are left
            // alone.
            foreach (IGameComponent comp in this.Components)
            {
                var bloomComponent = comp as BloomPostprocess.BloomComponent;
                if (bloomComponent != null)
                    bloomComponent.Resize();
            }
        }
        public GimbalGameManager()
        {
            Window.Title = "Gimbal";
            sXNAGameInstance = this;
            ContentManager = Content;
            ContentManager.RootDirectory = "Content";
            SoundManager = new SoundManager();
            try { 
                // ClientOptions is read here, so it must be assigned before the game is
                // constructed. Any exception from sound setup turns sound off instead of aborting
                // start-up.
                if(!Headless)SoundManager.InitSound();
            }
            catch (Exception)
            {
                ClientOptions.SoundOn = false;
            }
            Window.AllowUserResizing = false;
            Window.ClientSizeChanged += ResizeCallback;
            IsFixedTimeStep = false;
            IsMouseVisible = false;
            VehicleCache = new VehicleCache();
            ToolTipDatabase = ToolTipDatabase.Load();
            ScreenManager = new ScreenManager();
            if (!Headless)
            {
                BloomComponent bloom = new BloomComponent(this);
                Components.Add(bloom);
                // Bloom is only added when a real window is drawn. The arguments are passed
                // straight into BloomSettings under the name "Good".
                bloom.Settings = new BloomSettings("Good", 0.25f, 4, 1.25f, 1, 1, 1);
                bloom.Visible = true;
            }
            
            // Shaders is the same component collection as Components, so adding to either changes
            // both.
            Shaders = this.Components;
            var consoleBufferSize = ClientOptions.ConsoleBufferSize;
            Console = new GameConsole(consoleBufferSize);
            if (Headless)
            {
                Headless = true;
                mDummyDeviceService = new DummyDeviceService();
                mDummyDeviceService.CreateDevice();
                // The content manager is recreated with this game as its service provider, so it
                // resolves its graphics device through GetService and gets the dummy device.
                Content = new ContentManager(this, "Content");
                ContentManager = Content;
                GraphicsDevice = mDummyDeviceService.GraphicsDevice;
            }
            GraphicsManager = new GraphicsDeviceManager(this);
            GraphicsManager.SynchronizeWithVerticalRetrace = true;
            Console.Push(GameName + " booted.");
            Console.Push("------------------------");
            if (ClientOptions.Logging)
            {
                // Logging runs on a thread-pool thread that saves the console every 20 seconds for
                // the life of the process.
                ThreadPool.QueueUserWorkItem(SaveConsoleJob);
            }
        }
        internal static void ResetGraphics()
        {
            // Retries every 500 ms for as long as the device throws InvalidOperationException,
            // rethrows any other exception, and exits after the first successful pass. Outside
            // headless mode it does nothing.
            while (true)
            {
                try
                {
                    if (Headless)
                    {
                        Console.Push("Replacing ContentManager and GraphicsDevice.");
                        Headless = true;
                        XNAGameInstance.mDummyDeviceService = new DummyDeviceService();
                        XNAGameInstance.mDummyDeviceService.CreateDevice();
                        XNAGameInstance.Content = new ContentManager(XNAGameInstance, "Content");
                        ContentManager = XNAGameInstance.Content;
                        GraphicsDevice = XNAGameInstance.mDummyDeviceService.GraphicsDevice;
                    }
                }
                catch (InvalidOperationException)
                {
                    Console.Push("GraphicsDevice not ready. Waiting...");
                    System.Threading.Thread.Sleep(500);
                    continue;
                }
                catch (Exception)
                {
                    throw;
                }
                break;
            }
        }
        private void SaveConsoleJob(Object threadContext)
        {
            while (true)
            {
                Console.Save();
                Thread.Sleep(20000);
            }
        }
        public static ScreenManager ScreenManager
        {
            get { return mScreenManager; }
            set { mScreenManager = value; }
        }
        public static ClientOptions ClientOptions
        {
            get { return mClientOptions; }
            set { mClientOptions = value; }
        }
        public static ServerOptions ServerOptions
        {
            get { return mServerOptions; }
            set { mServerOptions = value; }
        }
        public static VehicleCache VehicleCache
        {
            get { return mVehicleCache; }
            set { mVehicleCache = value; }
        }
        public static ToolTipDatabase ToolTipDatabase
        {
            get { return mToolTipDatabase; }
            set { mToolTipDatabase = value; }
        }
        public static GameConsole Console
        {
            get { return mConsole; }
            set { mConsole = value; }
        }
        public static string GameName
        {
            get
            {
                return Assembly.GetExecutingAssembly().GetName().Name + " V" + GameVersionString;
            }
        }
        public static bool Headless { get; set; }
        public static int GameVersion
        {
            get
            {
                // Packs the version as Major * 100 + Minor, e.g. 1.5 gives 105. GameVersionString
                // pads it to three digits, so 0.7 gives 7 and then "007".
                return Assembly.GetExecutingAssembly().GetName().Version.Major * 100 +
                 Assembly.GetExecutingAssembly().GetName().Version.Minor;
            }
        }

        public static string GameVersionString
        {
            get
            {
                return GameVersion.ToString("000");
            }
        }
        public static bool IsDemo
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            if (!Headless)
            {
                // The real device only exists once the GraphicsDeviceManager has created it, so it
                // is taken here rather than in the constructor.
                GraphicsDevice = GraphicsManager.GraphicsDevice;
            }
            VehicleCache.Refresh();

            // Screens are pushed in the order title, intro, activation. The intro is skipped by
            // option, and activation is added only when the stored key fails to activate.
            ScreenManager.PushScreen(new GimbalTitleScreen());
            if (!ClientOptions.SkipIntro)
            {
                ScreenManager.PushScreen(new CgarviLinScreen());
            }
            
            Activation.Activate(ClientOptions.Key);
            if (!Activation.IsActivated)
            {
                ScreenManager.PushScreen(new ActivationScreen());
            }
            ScreenManager.ScreenLoadContent();

            // The window is treated as a Windows Forms form to enable minimise and maximise and to
            // follow its resizes.
            Form form = (Form)Form.FromHandle(this.Window.Handle);
            form.MinimizeBox = true;
            form.MaximizeBox = true;
            form.Resize += new EventHandler(On_Form_Resize);
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
            Console.Push("Unloading Content");
            SoundManager.UnloadSound();
        }

        public void On_Form_Resize(Object sender, EventArgs args)
        {
            Form form = (Form)Form.FromHandle(this.Window.Handle);
            GraphicsManager.PreferredBackBufferWidth = form.Width;
            if (GraphicsManager.IsFullScreen)
            {
                // In a window the form height includes the title bar, so the caption height is
                // subtracted. For example, a 600-high form with a 23 caption asks for a 577 back
                // buffer.
                GraphicsManager.PreferredBackBufferHeight = form.Height;
            }
            else
            {
                GraphicsManager.PreferredBackBufferHeight =
                    form.Height - SystemInformation.CaptionHeight;   
            }
        }

        protected override void OnExiting(Object sender, EventArgs args)
        {
            // Open screens are torn down before the base class raises its exit handling.
            ScreenManager.CrashCloseEverything();
            base.OnExiting(sender, args);
            return;
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            Utility.TempGameTime = gameTime;
            // Exit is checked both before and after the screen update, so a screen that asks to
            // quit during this frame stops the game without waiting a frame.
            if (ScreenManager.GameExited)
            {
                GameExit();
            }
            var keyboardState = Keyboard.GetState();
            var bririniaPadState = BririniaPad.GetState();
            var mouseState = Mouse.GetState();
            Utility.MouseX = mouseState.X;
            Utility.MouseY = mouseState.Y;
            // Input is only dispatched while the window has focus; sound, screens and console
            // still update when it does not.
            if (IsActive)
            {
                ScreenManager.ScreenInput(gameTime, keyboardState, bririniaPadState, mouseState);
            }
            
            SoundManager.Update(gameTime);
            ScreenManager.ScreenUpdate(gameTime);
            Console.Update();
            if (ScreenManager.GameExited)
            {
                GameExit();
            }
            base.Update(gameTime);
        }

        private void GameExit()
        {
            Console.Push("Gimbal shutting down.");
            if (ClientOptions.Logging)
            {
                Console.Save();
            }
            this.Exit();
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // The whole frame is drawn by the screen manager, starting from no parent.
            ScreenManager.ScreenDraw(gameTime, null);
        }


        public static BilinearField BiField
        {
            get;
            set;
        }

#region IDisposable Members

        void IDisposable.Dispose()
        {
            // Disposing only makes the mouse cursor visible again.
            IsMouseVisible = true;
        }

#endregion

#region IServiceProvider Members

        public object GetService(Type serviceType)
        {
            // The requested type is ignored. The result is null until headless mode has created
            // the dummy service.
            return mDummyDeviceService;
        }

#endregion

    }

    /// <summary>
    /// Stands in for a graphics device manager in headless mode. Its device events accept handlers
    /// but never raise them.
    /// </summary>
    public class DummyDeviceService : IGraphicsDeviceService, IGraphicsDeviceManager
    {
        private GraphicsDevice mGraphicsDevice;
        public DummyDeviceService()
        {
        }
        event EventHandler IGraphicsDeviceService.DeviceCreated
        {
            add {  }
            remove {  }
        }
        event EventHandler IGraphicsDeviceService.DeviceDisposing
        {
            add {}
            remove {}
        }
        event EventHandler IGraphicsDeviceService.DeviceReset
        {
            add { }
            remove { }
        }
        event EventHandler IGraphicsDeviceService.DeviceResetting
        {
            add  { }
            remove {}
        }

        public GraphicsDevice GraphicsDevice
        {
            get {return mGraphicsDevice;}
        }

        public bool BeginDraw()
        {
            // Returning false signals that no frame should be drawn.
            return false;
        }

        public void CreateDevice()
        {
            PresentationParameters pp = new PresentationParameters();
            pp.IsFullScreen = false;
            pp.BackBufferCount = 1;
            // A NullReference device with no window handle lets graphics objects be created while
            // nothing is actually rendered.
            mGraphicsDevice = new GraphicsDevice(GraphicsAdapter.DefaultAdapter, DeviceType.NullReference, IntPtr.Zero, pp);
        }

        public void EndDraw()
        {
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Windows.Forms;
using System.Reflection;

namespace Bririnia.Gimbal
{
    public struct DeferredSwapArgs
    {
        public IScreen CurrentScreen;
        public IScreen NewScreen;

        public DeferredSwapArgs(IScreen currentScreen, IScreen newScreen)
        {
            CurrentScreen = currentScreen;
            NewScreen = newScreen;
        }
    }

    /// <summary>
    /// The manager implements IScreen itself. Its own flags report that it is always loaded, is
    /// opaque and shows no mouse.
    /// </summary>
    public sealed class ScreenManager : IScreen
    {
        Stack<IScreen> mScreens;
        NotificationScreen mNotificationScreen;
        bool mGameExited = false;

        SpriteBatch mSpriteBatch;

        Assembly mAssembly;
        Form mForm;
        Cursor mDefaultCursor;
        Cursor mGimbalCursor;
        Cursor mGimbalDragCursor;

        Texture2D mMouseCursorTexture;
        Texture2D mMouseCursorGrabTexture;
        Texture2D mMouseCursorCrosshairTexture;

        TimeSpan? mEscDownTime = null;

        public const float PinnedInputWarningDelay = 5;
        float mPinnedInputTimer = 0;
        bool mScreenHasNoPinnedInput = false;
        IScreen mLastTopScreen;


        List<DeferredSwapArgs> mDeferredSwaps;
        List<IScreen> mDeferredRelinquishes;
        bool mDeferredClearGameChildScreens = false;

        public ScreenManager()
        {
            mScreens = new Stack<IScreen>();
            mNotificationScreen = new NotificationScreen();
            mDeferredSwaps = new List<DeferredSwapArgs>();
            mDeferredRelinquishes = new List<IScreen>();
        }

        #region Screen Manager Methods

        public bool LoadAsynchronously
        {
            get
            {
                return true;
            }
        }

        public IScreen LoadingScreen
        {
            get
            {
                return null;
            }
        }

        public bool LoadIsComplete
        {
            get
            {
                return true;
            }
        }

        public bool ShowsThrough
        {
            get
            {
                return false;
            }
        }

        public bool ShowsMouse
        {
            get
            {
                return false;
            }
        }

        private object mInstanceLock = new object();

        /// <summary>
        /// Adds a screen to the top of the stack and Loads content if necessary.
        /// If the screen is not ready and LoadAsynchronously is set, this method adds a LoadingScreen,
        /// calls LoadContent in that screen (which initializes and starts the LoadingScreen). 
        /// When the screen is subsequently updated and is ready, this method is called again, pushing the desired screen
        /// onto the stack.
        /// </summary>
        /// <param name="screen">The screen to add to the top of the stack.</param>
        public void PushScreen(IScreen screen)
        {
            IScreen loadingScreen;
            lock (mInstanceLock)
            {
                CheckAndStopSoundsUnderneaths(screen);
                if (screen.LoadAsynchronously)
                {
                    loadingScreen = screen.LoadingScreen; // Get the LoadingScreen
                    if (screen.LoadIsComplete)
                    {
                        mScreens.Push(screen);  // and Push the screen
                    }
                    else
                    {
                        loadingScreen.ScreenLoadContent(); // Initialize the LoadingScreen
                        mScreens.Push(loadingScreen); // and Push in onto the stack.
                    }
                }
                else // else if the screen does not have asynchrounous loading
                {
                    mScreens.Push(screen); // Push the screen onto the stack, then load it
                    screen.ScreenLoadContent();
                }
            }
        }

        /// <summary>
        /// Same as PushScreen, except that the caller supplies the loading screen and the screen's
        /// LoadAsynchronously is not checked.
        /// </summary>
        public void PushScreen(IScreen screen, IScreen loadingScreen)
        {
            lock (mInstanceLock)
            {
                CheckAndStopSoundsUnderneaths(screen);
                if (screen.LoadIsComplete)
                {
                    mScreens.Push(screen);  // and Push the screen
                }
                else
                {
                    loadingScreen.ScreenLoadContent(); // Initialize the LoadingScreen
                    mScreens.Push(loadingScreen); // and Push in onto the stack.
                }
            }
        }

        internal void InsertScreen(IScreen screen, IScreen aboveScreen)
        {
            IScreen loadingScreen;
            lock (mInstanceLock)
            {
                if (screen.LoadAsynchronously)
                {
                    loadingScreen = screen.LoadingScreen; // Get the LoadingScreen
                    if (screen.LoadIsComplete)
                    {
                        InsertScreenInner(screen, aboveScreen);      // and Push the screen
                    }
                    else
                    {
                        loadingScreen.ScreenLoadContent(); // Initialize the LoadingScreen
                        InsertScreenInner(loadingScreen, aboveScreen);             // and Push in onto the stack.
                    }
                }
                else // else if the screen does not have asynchrounous loading
                {
                    InsertScreenInner(screen, aboveScreen); // Push the screen onto the stack, then load it
                    screen.ScreenLoadContent();
                }
            }
        }

        private void InsertScreenInner(IScreen screen, IScreen aboveScreen)
        {
            Stack<IScreen> popped = new Stack<IScreen>();
            while (mScreens.Count > 0 && mScreens.Peek() != aboveScreen)
            {
                popped.Push(mScreens.Pop());
            }
            if (mScreens.Count > 0)
                popped.Push(mScreens.Pop());
            CheckAndStopSoundsUnderneaths(screen);
            mScreens.Push(screen);
            while (popped.Count > 0)
                mScreens.Push(popped.Pop());
        }

        /// <summary>
        /// An opaque screen hides everything beneath it, so every loaded screen's sounds are
        /// stopped.
        /// </summary>
        private void CheckAndStopSoundsUnderneaths(IScreen screen)
        {
            // If the new screen covers everything, stop all those precious sounds
            if (!screen.ShowsThrough)
            {
                StopSounds();
            }
        }

        public void PushNotification(Notification notification)
        {
            mNotificationScreen.PushNotification(notification);
        }

        /// <summary>
        /// Clear all notifications except for pinned ones.
        /// </summary>
        public void ClearNotifications()
        {
            mNotificationScreen.ClearNotifications();
        }

        /// <summary>
        /// Clear all actual game screens that aren't the main game screen.
        /// </summary>
        public void ClearMinorGameScreens()
        {
            // Rebuilds the stack without the listed screen types. The list is built from the stack
            // enumeration, top first, so pushing it from the end back to the start restores the
            // original order.
            lock (mInstanceLock)
            {
                List<IScreen> screens = new List<IScreen>(mScreens);
                screens.RemoveAll(item => (item is ScoreboardScreen) || (item is TeamScreen)
                    || (item is ControlsEditor) || (item is ServerDetailsScreen)
                    || (item is EscapeScreen) || (item is WelcomeScreen));

                mScreens.Clear();
                for (int i = screens.Count - 1; i >= 0; i--)
                {
                    mScreens.Push(screens[i]);
                }
            }
        }

        /// <summary>
        /// Pops screens off the stack until a GimbalGameInstance is on top.
        /// </summary>
        public void ClearEverythingOnTopOfGameScreen()
        {
            lock (mInstanceLock)
            {
                while(!(TopScreen is GimbalGameInstance))
                    mScreens.Pop();
            }
        }

        public IScreen TopScreen
        {
            get
            {
                return mScreens.Peek();
            }
        }

        /// <summary>
        /// Returns the top-most GimbalGameInstance on the stack, or null if there is none.
        /// </summary>
        public GimbalGameInstance TopMostGameScreen
        {
            get
            {
                foreach(IScreen screen in mScreens)
                {
                    if (screen is GimbalGameInstance)
                        return (GimbalGameInstance)screen;
                }
                return null;
            }
        }

        public void PrintScreens()
        {
            foreach (IScreen s in mScreens)
            {
                Console.WriteLine(s.ToString());
            }
        }

        public void DeferredRelinquish(IScreen currentScreen)
        {
            mDeferredRelinquishes.Add(currentScreen);
        }

        /// <summary>
        /// A screen that loads synchronously is loaded now, so it is ready when the swap runs on
        /// the next update. Asynchronous screens are left for their loading screen to handle.
        /// </summary>
        public void DeferredSwap(IScreen currentScreen, IScreen newScreen)
        {
            if (!newScreen.LoadAsynchronously &&  !newScreen.LoadIsComplete)
                newScreen.ScreenLoadContent();
            mDeferredSwaps.Add(new DeferredSwapArgs(currentScreen, newScreen));
        }



        /// <summary>
        /// This has no effect unless a game instance exists, because the clear pops down to a
        /// GimbalGameInstance.
        /// </summary>
        public void DeferredClearMinorScreens()
        {
            if (GimbalGameManager.GimbalInstance != null)
            {
                mDeferredClearGameChildScreens = true;
            }
        }

        /// <summary>
        /// Replaces currentScreen in place, keeping the order of every other screen. Screens above
        /// it are parked in PushList, newScreen takes its slot, and the rest of the stack is parked
        /// too, so rebuilding gives the original order. If currentScreen is not on the stack, the
        /// stack is rebuilt unchanged. If it appears more than once, each occurrence is replaced.
        /// </summary>
        public void SwapScreen(IScreen currentScreen, IScreen newScreen)
        {
            // Swaps a screen given the actual screen object, without
            // that nasty IndexOf.  Pop every screen off and put them
            // in this stack until encountering currentScreen, then
            // add newScreen to the Push list.
            // I put the screen's Push into the Push list instead of
            // into the actual screen manager because ScreenLoadContent
            // might call Update somehow (like in the case of popping up
            // another loader) and this tries to access mScreens but
            // it's in the middle of an iteration over the collection.

            Stack<IScreen> PushList = new Stack<IScreen>();

            while(mScreens.Count > 0)
            {
                if(currentScreen != mScreens.Peek())
                {
                    PushList.Push(mScreens.Pop());
                    continue;
                }
                // Else if we've found the screen, stop sounds, Pop it, and set the PushList to be the
                // current screens in the original order
                mScreens.Peek().StopSounds();
                mScreens.Pop();
                // The loop does not stop here, so the screens below are also parked beneath
                // newScreen and restored in order.
                PushList.Push(newScreen);
            }
            while (PushList.Count > 0)
                mScreens.Push(PushList.Pop());
        }

        public void RelinquishControl(IScreen screen)
        {
            RelinquishControl(screen, false);
        }

        /// <summary>
        /// A dirty fix 'cause I'm in a pinch.  Pass in true if it's the LoadingScreen
        /// so that I don't loop infinitely adding loaders on top of loaders.
        /// </summary>
        /// <param name="screen"></param>
        public void RelinquishControl(IScreen screen, bool isLoadScreen)
        {
            lock (mInstanceLock)
            {
                if (screen == mScreens.Peek()) 
                {
                    mScreens.Peek().StopSounds();
                    mScreens.Pop(); // Remove the screen passed in from the stack.
                }
                else
                {
                    // Drat!  Gotta do this manually too.
                    Stack<IScreen> PushList = new Stack<IScreen>();

                    while (mScreens.Count > 0)
                    {
                        if (screen != mScreens.Peek())
                        {
                            PushList.Push(mScreens.Pop());
                            continue;
                        }
                        // Else if we've found the screen, Stop sounds and don't Push it
                        // into our list"'
                        mScreens.Peek().StopSounds();
                        mScreens.Pop();
                    }
                    while (PushList.Count > 0)
                        mScreens.Push(PushList.Pop());
                }

                // If mScreens is then empty, there are no more screens, and we should exit the game.
                if (mScreens.Count == 0)
                    ExitGame();
                else
                {
                    mScreens.Peek().ScreenWakeUpDudeYoureOn(Utility.TempGameTime);

                    // This test runs on the new top screen after removal, not on the screen that
                    // was passed in.
                    if (mScreens.Peek().LoadAsynchronously && !mScreens.Peek().LoadIsComplete && !isLoadScreen)
                    {
                        IScreen loader = new HeavyLoadingScreen(mScreens.Peek());
                        loader.ScreenLoadContent();
                        mScreens.Push(loader);
                    }
                }
            }
        }

        /// <summary>
        /// When the stack is empty, Peek throws InvalidOperationException and the mouse is reported
        /// as visible.
        /// </summary>
        public bool MouseIsVisibleOnTopmostScreen
        {
            get
            {
                try
                {
                    return mScreens.Peek().ShowsMouse;
                }
                catch (InvalidOperationException)
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Called when the game should exit.
        /// </summary>
        public void ExitGame()
        {
            mGameExited = true;
        }

        public bool UpdateRequested { get; set; }

        /// <summary>
        /// Flag set when the game is over.
        /// </summary>
        public bool GameExited
        {
            get { return mGameExited; }
        }

        public MouseCursorImage MouseCursorImage { get; set; }

        /// <summary>
        /// Any value other than Grabber or Crosshair uses the plain pointer texture.
        /// </summary>
        Texture2D GetCurrentMouseCursorTexture()
        {
            switch (MouseCursorImage)
            {
                case MouseCursorImage.Grabber:
                    return mMouseCursorGrabTexture;
                case MouseCursorImage.Crosshair:
                    return mMouseCursorCrosshairTexture;
                default:
                    return mMouseCursorTexture;
            }
        }

        #endregion

        #region Screen Members

        /// <summary>
        /// Finds the game window as a Windows Forms Form so its cursor can be replaced, and records
        /// the default cursor so it can be restored.
        /// </summary>
        public void ScreenLoadContent()
        {
            mAssembly = Assembly.GetExecutingAssembly();
            mForm = (Form)Form.FromHandle(GimbalGameManager.XNAGameInstance.Window.Handle);
            mDefaultCursor = mForm.Cursor;
            mGimbalCursor = new Cursor(mAssembly.GetManifestResourceStream("Gimbal.GimbalCursor.cur"));
            mGimbalDragCursor = new Cursor(mAssembly.GetManifestResourceStream("Gimbal.GimbalDragCursor.cur"));

            mMouseCursorTexture = Utility.LoadTexture("mouse_pointer");
            mMouseCursorGrabTexture = Utility.LoadTexture("mouse_pointer_grab");
            mMouseCursorCrosshairTexture = Utility.LoadTexture("mouse_pointer_crosshair");


            // Initialize the SpriteBatch. kthx
            mSpriteBatch = new SpriteBatch(GimbalGameManager.GraphicsDevice);

            mNotificationScreen.ScreenLoadContent();

            // Only screens that load synchronously are loaded here. Asynchronous screens are
            // loaded by their loading screens.
            foreach (IScreen screen in mScreens)
            {
                if (!screen.LoadAsynchronously && !screen.LoadIsComplete) // sometimes LoadAsync screens get loaded and then pushed on top of their loading screens. lol
                    screen.ScreenLoadContent();
            }

            // Make sure load pushing is done directly after the load call for the INITIAL screen.
            if (mScreens.Count > 0)
            {
                // An asynchronous initial screen is covered by a loader straight away, before the
                // first update can reach it unloaded.
                IScreen topScreen = mScreens.Peek();
                if (topScreen.LoadAsynchronously)
                {
                    IScreen loader = new HeavyLoadingScreen(topScreen);
                    loader.ScreenLoadContent();
                    mScreens.Push(loader);
                }
            }
        }

        public void ScreenInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
        {
            // Seconds accumulate only while something is held down. Once a frame arrives with
            // nothing held, the flag stops counting until the top screen changes. After more than
            // 5 seconds, a 100 ms notification is pushed on every input frame while the keys stay
            // down.
            if (!mScreenHasNoPinnedInput && !Utility.IsNoDownKeysAtAll(keyboardState, mouseState))
            {
                mPinnedInputTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (mPinnedInputTimer > PinnedInputWarningDelay)
                {
                    string pinnedInputString = Utility.PrintDownButtons(keyboardState, mouseState, bririniaPadState);
                    if (!string.IsNullOrEmpty(pinnedInputString))
                    {
                        PushNotification(new Notification("Warning - Inputs are pinned down: " + pinnedInputString,
                            new TimeSpan(0, 0, 0, 0, 100)));
                    }
                }
            }
            else
                mScreenHasNoPinnedInput = true;

            if(mScreens.Count == 0) // Exit if for whatever reason we reached the end of the world. lol
            {
                ExitGame();
                return;
            }

            // Escape must be held for more than 3 seconds before the game exits. Releasing it
            // clears the start time, so a new press starts the count from zero.
            if (keyboardState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Escape))
            {
                // Check and see if this is the first time the
                // user has pressed escape.  Sometimes the escape
                // button gets pressed accidentally, and you don't
                // want to exit if you don't have to.
                if (!mEscDownTime.HasValue)
                {
                    mEscDownTime = gameTime.TotalGameTime;
                }

                if (gameTime.TotalGameTime > mEscDownTime + Utility.GetTimeSpanInSeconds(3))
                {
                    this.ExitGame();
                }
            }
            else
                mEscDownTime = null;

            // Update the top-most screen
            lock (mInstanceLock)
            {
                IScreen screen = mScreens.Peek();
                if (!screen.LoadAsynchronously || screen.LoadIsComplete)
                {
                    try
                    {
                        screen.ScreenInput(gameTime, keyboardState, bririniaPadState, mouseState);
                    }
                    catch (Exception e)
                    {
                        DisplayErrorScreen(screen, e);
                    }
                }
            }
        }

        

        /// <summary>
        /// Each frame, the deferred work runs first, then updates. The deferred lists are filled
        /// during input, update and draw (for example by DisplayErrorScreen), when the stack cannot
        /// be changed safely.
        /// </summary>
        public void ScreenUpdate(GameTime gameTime)
        {
            lock (mInstanceLock)
            {
                if (mScreens.Count == 0) // Exit if for whatever reason we reached the end of the world. lol
                {
                    ExitGame();
                    return;
                }

                // Has to happen before swaps!
                if (mDeferredClearGameChildScreens)
                {
                    ClearEverythingOnTopOfGameScreen();
                    mDeferredClearGameChildScreens = false;
                }

                foreach (DeferredSwapArgs swapArgs in mDeferredSwaps)
                {
                    SwapScreen(swapArgs.CurrentScreen, swapArgs.NewScreen);
                }
                mDeferredSwaps.Clear();

                // Relinquishes run after the swaps, so a screen that was swapped out this frame is
                // no longer found and is not removed twice.
                foreach (IScreen screen in mDeferredRelinquishes)
                {
                    RelinquishControl(screen, false);
                }
                mDeferredRelinquishes.Clear();

                if (mScreens.Count == 0)
                {
                    ExitGame();
                    return;
                }

                // Set the mouse visible so the Windows mouse pointer gets drawn over the screen.
                GimbalGameManager.XNAGameInstance.IsMouseVisible = MouseIsVisibleOnTopmostScreen;

                // Only Default and Grabber change the custom cursor. Crosshair leaves whichever
                // cursor was set before.
                if (GimbalGameManager.ClientOptions.UseGimbalMouse)
                {
                    if (MouseCursorImage == MouseCursorImage.Default)
                    {
                        mForm.Cursor = mGimbalCursor;
                    }
                    else if (MouseCursorImage == MouseCursorImage.Grabber)
                    {
                        mForm.Cursor = mGimbalDragCursor;
                    }
                }
                else
                {
                    mForm.Cursor = mDefaultCursor;
                }

                // Update all the screens iff they've loaded yet
                IEnumerator<IScreen> screens = mScreens.GetEnumerator();
                screens.MoveNext();
                if (screens.Current.LoadIsComplete)
                {
                    try
                    {
                        screens.Current.ScreenUpdate(gameTime);
                    }
                    catch (Exception e)
                    {
                        DisplayErrorScreen(screens.Current, e);
                    }
                }
                while (screens.Current.ShowsThrough && screens.MoveNext())
                {
                    if (screens.Current.LoadIsComplete)
                    {
                        try
                        {
                            screens.Current.ScreenUpdate(gameTime);
                        }
                        catch (Exception e)
                        {
                            DisplayErrorScreen(screens.Current, e);
                        }
                    }
                }

                mNotificationScreen.ScreenUpdate(gameTime);

                // A change of top screen restarts pinned-input detection, so keys still held from
                // the previous screen get a new 5-second grace period.
                if (mLastTopScreen != TopScreen)
                {
                    ResetPinnedInputTimer();
                }

                mLastTopScreen = TopScreen;
            }
        }

        void ResetPinnedInputTimer()
        {
            mPinnedInputTimer = 0;
            mLastTopScreen = TopScreen;
            mScreenHasNoPinnedInput = false;
        }

        /// <summary>
        /// Shows the error through the deferred lists. This method is called from inside the input,
        /// update and draw loops, where the stack cannot be changed directly. When the game screen
        /// fails, the minor screens are cleared before the swap runs, so editors and similar screens
        /// close before the dialog takes the failed screen's place.
        /// </summary>
        public void DisplayErrorScreen(IScreen negligentScreen, Exception e)
        {
            Dialog errorDialog = new Dialog("Gimbal done goofed at some point, and the error was not recoverable.\n\n" + e.Message);

            GimbalLauncher.HandleError(e, true);

            if (negligentScreen is GimbalGameInstance)
                DeferredClearMinorScreens(); // Have to do this 'cause some of these screens like editors need
            // to die before the new one is pushed.
            DeferredSwap(negligentScreen, errorDialog);
        }

        /// <summary>
        /// Only the screens visible from the top down are drawn. Pushing them onto ShowList
        /// reverses their order, so the lowest visible screen is drawn first and the top screen
        /// last. With A (shows through) over B (does not), B is drawn and then A.
        /// </summary>
        public void ScreenDraw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (mScreens.Count == 0) // Exit if for whatever reason we reached the end of the world. lol
            {
                ExitGame();
                return;
            }

            lock (mInstanceLock)
            {

                // Loop through the screens until the first screen that doesnt' show through.
                // Push these onto the stack, and then pop them off so that the screens at the top of the
                // the stack (IN the list) are drawn at the END of the list, and thus...What is shown on top.

                Stack<IScreen> ShowList = new Stack<IScreen>();

                IEnumerator<IScreen> screens = mScreens.GetEnumerator();
                screens.MoveNext();
                ShowList.Push(screens.Current);
                while (screens.Current.ShowsThrough)
                {
                    if (!screens.MoveNext())
                    {
                        break;
                    }
                    ShowList.Push(screens.Current);
                }

                // InvalidOperationException from a screen's draw is caught and does not bring up
                // the error dialog. Any other exception replaces that screen through
                // DisplayErrorScreen.
                foreach (IScreen screen in ShowList)
                {
                    if (screen.LoadIsComplete)
                    {
                        try
                        {
                            screen.ScreenDraw(gameTime, mSpriteBatch);
                        }
                        catch (InvalidOperationException invalidOperation)
                        {
                            invalidOperation.ToString();
                        }
                        catch (Exception e)
                        {
                            DisplayErrorScreen(screen, e);
                        }
                    }
                }

                // Notifications are drawn after every screen, so they always appear on top.
                mNotificationScreen.ScreenDraw(gameTime, mSpriteBatch);
            }
        }

        public string MusicTrackName
        {
            get { return null; }
        }

        /// <summary>
        /// Only loaded screens are asked to stop sounds.
        /// </summary>
        public void StopSounds()
        {
            lock (mInstanceLock)
            {
                // Iterate over all screens
                using (IEnumerator<IScreen> screens = mScreens.GetEnumerator())
                {
                    while (screens.MoveNext())
                    {
                        if (screens.Current.LoadIsComplete)
                        {
                            screens.Current.StopSounds();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Saves the console log when logging is enabled, then passes the close request to every
        /// screen, top first.
        /// </summary>
        public void CrashCloseEverything()
        {
            GimbalGameManager.Console.Push("Closing window.");
            if (GimbalGameManager.ClientOptions.Logging)
                GimbalGameManager.Console.Save();

            foreach (IScreen screen in mScreens)
                screen.CrashCloseEverything();
        }

        public void ScreenWakeUpDudeYoureOn(GameTime gameTime)
        {
        }
        


        #endregion
    }
}

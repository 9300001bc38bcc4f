/*
 * Drives joining a chosen server. On its first input frame it checks that a ship is chosen, starts
 * a background thread that connects while a Cancel dialog sits on top, then releases itself. The
 * thread checks versions and calls GimbalGameInstance.LaunchGameClient. It then swaps the top
 * dialog for a version, password or error screen, or pops it and pushes the new game.
 * mConnectionCanceled and the check that a Dialog is still on top keep the thread from changing
 * screens after the user backs out.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Threading;

namespace Bririnia.Gimbal
{
    public sealed class JoinerScreen : IScreen
    {
        private JoinGameEventArgs mJoinArguments;
        private ServerTable mServerTable;
        /// <summary>
        /// Written on the UI thread by CancelConnectionCallback and read by the connecting thread.
        /// </summary>
        private bool mConnectionCanceled;
        private Thread mConnectingThread;

        public JoinerScreen(JoinGameEventArgs joinArguments, ServerTable serverTable)
        {
            mJoinArguments = joinArguments;
            mServerTable = serverTable;
        }

        public bool LoadAsynchronously
        {
            get { return (false); }
        }

        public IScreen LoadingScreen
        {
            get { return (new LightLoadingScreen(this)); }
        }

        public bool LoadIsComplete
        {
            get { return (true); }
        }

        /// <summary>
        /// Shows through and draws nothing, so the screen beneath stays visible.
        /// </summary>
        public bool ShowsThrough
        {
            get { return (true); }
        }

        public bool ShowsMouse
        {
            get { return (true); }
        }

        /// <summary>
        /// Accept handler of the "choose a ship" dialog; opens the hangar for the configured
        /// VehicleID.
        /// </summary>
        public void OnAcceptChoose(object sender, EventArgs e)
        {
            GimbalGameManager.ScreenManager.PushScreen(new HangarScreen(GimbalGameManager.ClientOptions.VehicleID, false, int.MaxValue));
        }

        public void ScreenLoadContent()
        { 
        }

        /// <summary>
        /// The flag is set before the abort, so any part of the thread that still runs sees the
        /// cancel.
        /// </summary>
        public void CancelConnectionCallback(object sender, EventArgs e)
        {
            mConnectionCanceled = true;
            mConnectingThread.Abort();
        }

        public void ScreenInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState,
            MouseState mouseState)
        {
            // No cached vehicle for the configured ID means no ship is chosen. A dialog then
            // offers the hangar, and this screen gives up control.
            Vehicle cachedVehicle = GimbalGameManager.VehicleCache.GetVehicle(GimbalGameManager.ClientOptions.VehicleID);
            if (cachedVehicle == null)
            {
                Dialog d = new Dialog("You must choose a ship first");
                d.OnAccept += OnAcceptChoose;
                GimbalGameManager.ScreenManager.PushScreen(d);
                GimbalGameManager.ScreenManager.RelinquishControl(this, false);
                return;
            }
            // A new attempt starts only if no thread exists or the last one has stopped, so
            // repeated input frames don't start parallel connections.
            if (mConnectingThread == null || (mConnectingThread.ThreadState & ThreadState.Stopped) != 0)
            {
                Dialog d = new Dialog("Connecting to " + mJoinArguments.ServerEntry.Name + "...");
                d.ButtonLabel = "Cancel";
                d.OnAccept += CancelConnectionCallback;
                mConnectionCanceled = false;
                mConnectingThread = new Thread(ConnectAsyncJob);
                // A background thread, so it does not keep the process alive on exit.
                mConnectingThread.IsBackground = true;
                mConnectingThread.Name = "Async Connection";
                mConnectingThread.Start();
                GimbalGameManager.ScreenManager.PushScreen(d);
            }
            // This screen gives up control whether or not a new attempt started.
            GimbalGameManager.ScreenManager.RelinquishControl(this, false);
        }

        /// <summary>
        /// Runs on the connecting thread; every screen change from here goes through the shared
        /// ScreenManager.
        /// </summary>
        public void ConnectAsyncJob()
        {
            GimbalGameInstance newGame = null;
            // On a version mismatch, the top screen (the Connecting dialog) is replaced with a
            // message naming both versions.
            if (mJoinArguments.ServerEntry.Version != GimbalGameManager.GameVersion)
            {
                GimbalGameManager.ScreenManager.DeferredSwap(GimbalGameManager.ScreenManager.TopScreen, new Dialog("The server is running a different version of Gimbal.\n\nThe server is V" + mJoinArguments.ServerEntry.Version.ToString() + " and your copy is V" + GimbalGameManager.GameVersion.ToString(), 500, 500));
                return;
            }
            try
            {
                newGame = GimbalGameInstance.LaunchGameClient(mJoinArguments.IP, mJoinArguments.Port);
            }
            catch (Exception ex)
            {
                // Failures are acted on only if the user hasn't cancelled and a Dialog is still on
                // top; otherwise execution falls through with newGame still null.
                if (!mConnectionCanceled && GimbalGameManager.ScreenManager.TopScreen is Dialog)
                {
                    // A password failure is recognized only by the exact exception message and
                    // opens PasswordScreen in place of the dialog.
                    if (ex.Message == "Incorrect Password")
                    {
                        if (!mConnectionCanceled && GimbalGameManager.ScreenManager.TopScreen is Dialog)
                        {
                            PasswordScreen ps = new PasswordScreen(mJoinArguments, mServerTable);
                            GimbalGameManager.ScreenManager.DeferredSwap(GimbalGameManager.ScreenManager.TopScreen, ps);
                            return;
                        }

                    }
                    else
                    {
                        GimbalGameManager.ScreenManager.DeferredSwap(GimbalGameManager.ScreenManager.TopScreen,
                            new Dialog("Unable to connect to " + mJoinArguments.IP + "\n\n" + ex.Message, 500, 500));
                        return;
                    }
                }
            }
            // Reached on success, or on a failure skipped above. Pops the Connecting dialog, and
            // if a game was created, marks the server as a favorite with the current time, saves
            // favorites and pushes the game.
            if (!mConnectionCanceled && GimbalGameManager.ScreenManager.TopScreen is Dialog)
            {
                GimbalGameManager.ScreenManager.RelinquishControl(GimbalGameManager.ScreenManager.TopScreen, false);
                if (newGame != null)
                {
                    mJoinArguments.ServerEntry.Favorite = true;
                    mJoinArguments.ServerEntry.LastPlayed = DateTime.Now;
                    mServerTable.ServerList.SaveFavorites();
                    GimbalGameManager.ScreenManager.PushScreen(newGame);
                }
            }
        }

        public void ScreenUpdate(GameTime gameTime)
        {
        }

        public void ScreenDraw(GameTime gameTime, SpriteBatch spriteBatch)
        {
        }

        public void CrashCloseEverything()
        {
        }

        public string MusicTrackName
        {
            get { return null; }
        }

        public void StopSounds()
        { 
        }

        public void ScreenWakeUpDudeYoureOn(GameTime gameTime)
        { 
        }
    }
}

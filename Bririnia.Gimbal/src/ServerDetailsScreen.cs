/*
 * Shows a dialog with a server's settings in a wide left table and its player names in a narrow
 * right table, both filled by a thread-pool job. Loading content builds the Back button and the
 * tables, then queues the first refresh. The job either reads the settings from a game already in
 * progress or connects to the server and sends blocking requests for its options and player list.
 * It then rewrites both tables, or shows a failure or version-mismatch line instead. A
 * lock-guarded flag marks a running job, and RefreshData skips queuing while that flag is set.
 */
using System;
using System.Collections.Generic;
using Bririnia.Crude;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Threading;

namespace Bririnia.Gimbal
{
    public sealed class ServerDetailsScreen : IScreen
    {
        private const string FailureMessage = "Unable to contact server :(";

        private bool mLoadIsComplete;
        private bool mReadyForInput;
        private SpriteFont mFont;
        private StretchyBox mDialogBackdrop;
        private Texture2D mBlackTexture;
        private Texture2D mHeadingTexture;
        private Vector2 mPosition;
        private Vector2 mDimensions;
        private SimpleTable mServerOptionsTable;
        private SimpleTable mPlayersTable;
        private List<IGUIControl> mControls;
        private ServerEntry mServerEntry;
        private GimbalGameInstance mExistingGame;
        /// <summary>
        /// Set by the job while it runs and read through BusyUpdating; both sides take
        /// mRefreshJobThreadLock.
        /// </summary>
        private bool mRefreshJobThreadActive = false;
        private object mRefreshJobThreadLock = new object();

        /// <summary>
        /// Details for a server that has not been joined, so the data comes from contacting it.
        /// </summary>
        public ServerDetailsScreen(ServerEntry serverEntry)
            : this(serverEntry, null)
        {
        }

        /// <summary>
        /// The dialog is 140 px smaller than the screen on each axis and centered: on 1280×720 it
        /// is 1140×580 at (70, 70) before snapping. A non-null existingGame makes the job read its
        /// data locally instead of over the network.
        /// </summary>
        public ServerDetailsScreen(ServerEntry serverEntry, GimbalGameInstance existingGame)
        {
            mDialogBackdrop = new StretchyBox("window_box");
            mDimensions = new Vector2(Utility.ScreenW - 140, Utility.ScreenH - 140);
            mPosition = Utility.ScreenCenter;
            mPosition -= mDimensions / 2f;
            mPosition = Utility.Snap(mPosition);
            mControls = new List<IGUIControl>();
            mServerEntry = serverEntry;
            mExistingGame = existingGame;
        }

        #region IScreen Members

        /// <summary>
        /// Loads behind a LightLoadingScreen and lets the screens below show through.
        /// </summary>
        public bool LoadAsynchronously
        {
            get { return true; }
        }
        public IScreen LoadingScreen
        {
            get { return new LightLoadingScreen(this); }
        }
        public bool LoadIsComplete
        {
            get
            {
                return mLoadIsComplete;
            }
        }
        public bool ShowsThrough
        {
            get
            {
                return true;
            }
        }
        public bool ShowsMouse { get { return true; } }

        public void HaltInputCallback(object sender, EventArgs e)
        {
            mReadyForInput = false;
        }

        public void BackButtonCallback(object sender, EventArgs e)
        {
            GimbalGameManager.ScreenManager.RelinquishControl(this, false);
        }

        /// <summary>
        /// The tables must exist before RefreshData is called, because it clears them.
        /// </summary>
        public void ScreenLoadContent()
        {
            mFont = Utility.LoadFont("colinsfont");
            mBlackTexture = Utility.LoadTexture("white");
            mHeadingTexture = Utility.LoadTexture("heading_serverdetails");
            mDialogBackdrop.LoadContent();

            float width = mDimensions.X;
            float height = mDimensions.Y;
            Vector2 diag_size = new Vector2(50f, 10f);

            // Control positions are relative to the dialog's top-left, since ScreenDraw passes
            // mPosition to each control.
            Button b = new Button(new Vector2(width - 40.0f, height - 5.0f), new Vector2(50f, 10f)); ;
            b.OnClick += new BasicEventCallback(BackButtonCallback);
            b.Label = "Back";
            mControls.Add(b);

            // two tables, wide left one, narrow right one
            float central_gap = 38;
            // The right table is 320 wide with a 38 gap, and the left takes the rest. For example,
            // 1140 - 38 - 320 = 782, which puts the right table at x = -6 + 782 + 38 = 814.
            float right_width = 320;
            float left_width = width - central_gap - right_width;

            mServerOptionsTable = new SimpleTable(new Vector2(-6f, 26f),
                new Vector2(left_width, mDimensions.Y - 80.0f)); 
            mControls.Add(mServerOptionsTable);
            mPlayersTable = new SimpleTable(new Vector2(-6f+left_width+central_gap, 26.0f),
                new Vector2(right_width, mDimensions.Y - 80.0f));
            mControls.Add(mPlayersTable);

            RefreshData();

            mLoadIsComplete = true;
        }

        public bool BusyUpdating
        {
            get
            {
                lock (mRefreshJobThreadLock) { return mRefreshJobThreadActive; }
            }
        }

        /// <summary>
        /// Clears both tables and shows a placeholder only when the data must come over the
        /// network. It then queues the job unless a running job has set the busy flag.
        /// </summary>
        public void RefreshData()
        {

            mServerOptionsTable.Data.SafeClear();
            mPlayersTable.Data.SafeClear();
            if (mExistingGame == null)
            {
                mServerOptionsTable.Data.SafeAdd("Contacting server...");
                mPlayersTable.Data.SafeAdd("");
            }

            if (!this.BusyUpdating)
            {
                ThreadPool.QueueUserWorkItem(GetDetailsAsyncJob);
            }

        }

        private void HandleError(string msg)
        {
            GimbalGameManager.Console.Push("ServerDetails Net Error: " + msg);
        }

        private void HandleWarning(string msg)
        {
            GimbalGameManager.Console.Push("ServerDetails Net Warning: " + msg);
        }
        /// <summary>
        /// Runs on a thread-pool thread, alongside the update and draw calls on the game thread.
        /// </summary>
        public void GetDetailsAsyncJob(object threadContext)
        {
            // check version; if not same,
            // signal fail
            if (mServerEntry.Version != GimbalGameManager.GameVersion)
            {
                // A version mismatch ends the job here with one explanatory row. This happens
                // before the busy flag is set and before any connection is made.
                mServerOptionsTable.Data.SafeClear();
                mPlayersTable.Data.SafeClear();
                mServerOptionsTable.Data.SafeAdd("Incompatible Version. "
                    + "This server is V" + mServerEntry.Version.ToString()
                    + ". Your copy is V" + GimbalGameManager.GameVersion + ".");
                return;
            }

            lock (mRefreshJobThreadLock) { mRefreshJobThreadActive = true; }

            ServerEntry se = mServerEntry;
            ServerOptions so = null;
            List<string> plist = null;
            // A joined game already holds its options and players, so no connection is made. The
            // entry's IP, ping, counts and last-played time are refreshed from it.
            if (mExistingGame != null)
            {
                so = mExistingGame.ServerOptions;
                plist = new List<string>();
                foreach (var p in mExistingGame.Players)
                {
                    plist.Add(p.Name);
                }
                mServerEntry.IP = mExistingGame.NetIP;
                mServerEntry.PingInMS = mExistingGame.World.ClientPlayer.PingInMS;
                mServerEntry.NumPlayers = mExistingGame.Players.Count;
                mServerEntry.Humans = mExistingGame.CountHumans();
                mServerEntry.LastPlayed = DateTime.Now;
            }
            else
            {
                CrudeClient c = new CrudeClient(GimbalGameManager.GameName, se.Port);
                c.HandleErrorEvent += new HandleErrorCallback(HandleError);
                c.HandleWarningEvent += new HandleErrorCallback(HandleWarning);

                try
                {
                    // Options are requested first, and the player list only if options arrived.
                    // Any exception is swallowed, leaving so or plist null so the failure row is
                    // shown below.
                    if (c.Connect(se.IP, 2))
                    {

                        so = c.SendBlockingRequest(new ServerOptionsRequest(), 2) as ServerOptions;
                        if (so != null)
                        {
                            Console.WriteLine("got options!");
                            plist = c.SendBlockingRequest(new PlayerListRequest(), 2) as List<string>;
                        }
                        c.Disconnect();
                    }
                }
                catch (Exception)
                {
                }
                c.Disconnect();
            }


            mServerOptionsTable.Data.SafeClear();
            mPlayersTable.Data.SafeClear();

            // Both results are needed. If either is missing, only the failure message is shown and
            // the players table stays empty.
            if (so == null || plist == null)
            {
                mServerOptionsTable.Data.SafeAdd(ServerDetailsScreen.FailureMessage);
            }
            else
            {
                mServerOptionsTable.Data.SafeAdd("Name: " + so.Name);
                mServerOptionsTable.Data.SafeAdd("IP Address: " + mServerEntry.IP + ":" + so.NetPort);
                mServerOptionsTable.Data.SafeAdd("Version: Gimbal V" + mServerEntry.Version);
                mServerOptionsTable.Data.SafeAdd("Ping Time: " + mServerEntry.PingInMS + " milliseconds");
                mServerOptionsTable.Data.SafeAdd("MOTD: " + so.MOTD);
                mServerOptionsTable.Data.SafeAdd("Map: " + so.Map);
                mServerOptionsTable.Data.SafeAdd("Map Rotation: " + Utility.PrintMapRotation(so.MapRotation));
                mServerOptionsTable.Data.SafeAdd("Current Players: " + mServerEntry.NumPlayers);
                mServerOptionsTable.Data.SafeAdd("Max Players: " + so.MaxPlayers);
                mServerOptionsTable.Data.SafeAdd("Humans: " + mServerEntry.Humans);
                // The budget cap is shown together with the rank GameLogicHandler maps it to.
                mServerOptionsTable.Data.SafeAdd("Budget Cap: " + so.BudgetCap + " (" + GameLogicHandler.GetRank(so.BudgetCap) + ")");
                mServerOptionsTable.Data.SafeAdd("Respawns: " + so.NumRespawns);
                mServerOptionsTable.Data.SafeAdd("Respawn Delay: " + so.RespawnDurationInSeconds + " seconds");
                mServerOptionsTable.Data.SafeAdd("Round Length: " + so.RoundDurationInMinutes + " minutes");
                mServerOptionsTable.Data.SafeAdd("Game Length: " + so.GameDurationInMinutes + " minutes");
                mServerOptionsTable.Data.SafeAdd("Team Damage: " + Utility.PrintPercent(so.TeamDamage));
                mServerOptionsTable.Data.SafeAdd("Collision Damage: " + Utility.PrintPercent(so.CollisionDamage));
                mServerOptionsTable.Data.SafeAdd("Relicts: " + Utility.PrintYesNo(so.Relicts));
                mServerOptionsTable.Data.SafeAdd("Carrier Patrols: " + Utility.PrintYesNo(so.CarrierPatrols));
                mServerOptionsTable.Data.SafeAdd("Carrier Fights Carriers: " + Utility.PrintYesNo(so.CarrierFightsCarrier));
                mServerOptionsTable.Data.SafeAdd("Air Density: " + Utility.PrintPercent(so.AirDensity));
                // Formatted to one decimal place, so 20 shows as 20.0.
                mServerOptionsTable.Data.SafeAdd("Net Update Rate: " + so.NetUpdateRate.ToString("0.0"));
                mServerOptionsTable.Data.SafeAdd("Last Played: " + Utility.PrintDate(mServerEntry.LastPlayed));

                mPlayersTable.Data.SafeAdd("Players:");
                foreach (string s in plist)
                {
                    mPlayersTable.Data.SafeAdd(s);
                }
            }

            // Cleared last so RefreshData can queue a new job.
            lock (mRefreshJobThreadLock) { mRefreshJobThreadActive = false; }

        }
        /// <summary>
        /// Controls get input in list order, and the first one that reports handling it ends this
        /// frame's input, so Escape is checked only if no control took it. As on other screens,
        /// nothing reacts until every key and button has been released once.
        /// </summary>
        public void ScreenInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
        {
            if (mReadyForInput)
            {
                foreach (var control in mControls)
                {
                    if (control.DoInput(gameTime, keyboardState, bririniaPadState, mouseState))
                    {
                        return;
                    }
                }
                if (keyboardState.IsKeyDown(Keys.Escape))
                {
                    GimbalGameManager.ScreenManager.RelinquishControl(this, false);
                    return;
                }
            }
            else if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState))
            {
                mReadyForInput = true;
            }
        }
        /// <summary>
        /// The dialog center in screen coordinates.
        /// </summary>
        private Vector2 Center
        {
            get
            {
                return mPosition + mDimensions / 2f;
            }
        }
        public void ScreenUpdate(GameTime gameTime)
        {
            foreach (var control in mControls)
            {
                control.Update(gameTime);
            }
        }

        /// <summary>
        /// The heading sits 20 px left of and 25 px above the dialog's top-left. Controls are drawn
        /// relative to mPosition.
        /// </summary>
        public void ScreenDraw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            mDialogBackdrop.Draw(spriteBatch, mPosition, mDimensions);
            spriteBatch.Draw(mHeadingTexture, mPosition+new Vector2(-20.0f, -25.0f), Color.White);

            foreach (var control in mControls)
            {
                control.Draw(gameTime, spriteBatch, mPosition);
            }

            spriteBatch.End();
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
        #endregion
    }
}

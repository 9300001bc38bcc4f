/*
 * An in-game pause dialog drawn over the running game: a column of icon buttons, a disconnect
 * button and server info labels, all placed relative to a centred box. ScreenLoadContent builds
 * the controls once. ScreenUpdate refreshes the map, player count and address labels from the
 * current game instance each frame. ScreenInput passes input to every control. Each button
 * callback closes the dialog, opens another screen over it, or shuts the game down. Input waits on
 * mReadyForInput, which stays false until no key or button is held and is cleared again whenever
 * another screen is pushed on top.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal
{
    public sealed class EscapeScreen : IScreen
    {
        /// <summary>
        /// This is set only at the end of ScreenLoadContent, so LoadIsComplete reports true only
        /// once every control exists.
        /// </summary>
        private bool mLoadIsComplete = false;
        /// <summary>
        /// Starts false so that input already held when the screen appears is ignored until
        /// everything has been released.
        /// </summary>
        private bool mReadyForInput = false;
        private SpriteFont mFont;
        private StretchyBox mDialogBackdrop;
        private Vector2 mPosition;
        private Vector2 mDimensions;

        private Label mPlayersLabel;
        private Label mMapLabel;
        private Label mNetLabel;

        /// <summary>
        /// Every control lives here. Input, update and draw all walk this list in insertion order,
        /// and each control is drawn relative to mPosition.
        /// </summary>
        private List<IGUIControl> mControls;

        public EscapeScreen()
        {
            mDialogBackdrop = new StretchyBox("window_box");

            mDimensions = new Vector2(684f, 277f);
            // Centres the box: a screen centre of (640, 360) gives (298, 221.5) before
            // Utility.Snap is applied.
            mPosition = Utility.ScreenCenter - mDimensions / 2f;
            mPosition = Utility.Snap(mPosition);

            mControls = new List<IGUIControl>();
        }

        public bool LoadAsynchronously { get { return true; } }
        public IScreen LoadingScreen { get { return new LightLoadingScreen(this); } }
        public bool LoadIsComplete { get { return mLoadIsComplete; } }
        public bool ShowsThrough { get { return true; } }
        public bool ShowsMouse { get { return true; } }

        public void ScreenLoadContent()
        {
            mFont = Utility.LoadFont("colinsfont");
            mDialogBackdrop.LoadContent();

            // the okay button
            float w = mDimensions.X;
            float h = mDimensions.Y;
            Vector2 buttonSize = new Vector2(90f, 10f);

            // Positions are relative to the box's upper-left corner, because ScreenDraw passes
            // mPosition to every control; this button sits at (631, 272).
            Button disconnectButton = new Button(new Vector2(w - 53f, h - 5f), buttonSize);
            disconnectButton.OnClick += new BasicEventCallback(ExitButtonCallback);
            disconnectButton.Label = "Disconnect";
            mControls.Add(disconnectButton);

            // The same button and callback serve both roles; only the label changes when this
            // client hosts the game.
            if (GimbalGameManager.GimbalInstance.IsGameHost)
            {
                disconnectButton.Label = "Shut Down";
            }

            // Every icon button shares this offset, so the column starts 18 pixels left of the box
            // edge; the first gap is 59 pixels and the later gaps are 48.
            Vector2 iconOffset = new Vector2(-18f, 2f);

            SimpleImageButton resumeButton = new SimpleImageButton(iconOffset + new Vector2(0f, 0f), false,
                "esc_resume_button", new Color(255, 255, 0));
            resumeButton.OnClick += new BasicEventCallback(ResumeButtonCallback);
            mControls.Add(resumeButton);

            SimpleImageButton hangarButton = new SimpleImageButton(iconOffset + new Vector2(0f, 59f), false,
                "esc_hangar_button", new Color(255, 255, 0));
            hangarButton.OnClick += new BasicEventCallback(HangarButtonCallback);
            mControls.Add(hangarButton);

            SimpleImageButton controlsButton = new SimpleImageButton(iconOffset + new Vector2(0f, 107f), false,
                "esc_controls_button", new Color(255, 255, 0));
            controlsButton.OnClick += new BasicEventCallback(ControlsButtonCallback);
            mControls.Add(controlsButton);


            SimpleImageButton teamButton = new SimpleImageButton(iconOffset + new Vector2(0f, 155f), false,
                "esc_team_button", new Color(255, 255, 0));
            teamButton.OnClick += new BasicEventCallback(TeamButtonCallback);
            mControls.Add(teamButton);

            SimpleImageButton spectateButton = new SimpleImageButton(iconOffset + new Vector2(0f, 203f), false,
                "esc_spectate_button", new Color(255, 255, 0));
            spectateButton.OnClick += new BasicEventCallback(SpectateButtonCallback);
            mControls.Add(spectateButton);


            SimpleImageButton detailsButton = new SimpleImageButton(iconOffset + new Vector2(0f, 251f), false,
                "esc_details_button", new Color(255, 255, 0));
            detailsButton.OnClick += new BasicEventCallback(DetailsButtonCallback);
            mControls.Add(detailsButton);

            #region Labels
           
            Label headingLabel = new Label(new Vector2(187f, -27),
                100f, WrapMode.Unbounded);
            headingLabel.Color = new Color(180, 180, 180);
            headingLabel.Text = "You are Gimbaling on...";
            mControls.Add(headingLabel);

            // The server name and MOTD are read once at load; unlike the three labels below,
            // ScreenUpdate does not refresh them.
            Label serverNameLabel = new Label(new Vector2(185f, -4f),
                530f, WrapMode.WindowBound, "moirebig", new Color(15, 255, 241));
            serverNameLabel.Text = GimbalGameManager.GimbalInstance.ServerOptions.Name;
            mControls.Add(serverNameLabel);

            Label motdLabel = new Label(new Vector2(187f, 33),
                530f, WrapMode.MultiLine);
            motdLabel.Text = GimbalGameManager.GimbalInstance.ServerOptions.MOTD;
            mControls.Add(motdLabel);


            // ScreenUpdate overwrites the text set here each frame while a game instance exists.
            // These rows sit 44, 24 and 4 pixels above the bottom edge of the box.
            mMapLabel = new Label(new Vector2(187f, mDimensions.Y - 44),
               100f, WrapMode.Unbounded);
            mMapLabel.Color = new Color(180, 180, 180);
            mMapLabel.Text = "Map: Collision";
            mControls.Add(mMapLabel);

            mPlayersLabel = new Label(new Vector2(187f, mDimensions.Y - 24),
                100f, WrapMode.Unbounded);
            mPlayersLabel.Color = new Color(180, 180, 180);
            mPlayersLabel.Text = "Players: 16/24";
            mControls.Add(mPlayersLabel);

            

            mNetLabel = new Label(new Vector2(186f, mDimensions.Y - 4),
                100f, WrapMode.Unbounded);
            mNetLabel.Color = new Color(180, 180, 180);
            mNetLabel.Text = "Address: 192.168.0.1:20301";
            mControls.Add(mNetLabel);
            #endregion

            mLoadIsComplete = true;
        }


        public void ResumeButtonCallback(object sender, EventArgs e)
        {
            // Closing the dialog hands control back to the screen beneath it.
            GimbalGameManager.ScreenManager.RelinquishControl(this, false);
        }

        public void HangarButtonCallback(object sender, EventArgs e)
        {
            // The dialog closes before the hangar is pushed; the hangar gets the player's respawn
            // prototype and the server's budget cap.
            GimbalGameManager.ScreenManager.RelinquishControl(this, false);

            HangarScreen s = new HangarScreen(
                GimbalGameManager.GimbalInstance.World.ClientPlayer.RespawnPrototypeGuid,
                true,
                GimbalGameManager.GimbalInstance.ServerOptions.BudgetCap);
            
            GimbalGameManager.ScreenManager.PushScreen(s);
            // When the hangar is left, LeaveEditorOrHangarCallback turns a changed vehicle into a
            // prototype change request.
            s.OnLeave += LeaveEditorOrHangarCallback;
            // Clearing the flag makes this screen wait until all keys and buttons are released
            // before it reacts again.
            HaltInputCallback(this, new EventArgs());
        }        

        public void ControlsButtonCallback(object sender, EventArgs e)
        {
            GimbalGameManager.ScreenManager.RelinquishControl(this, false);
            GimbalGameInstance c = GimbalGameManager.GimbalInstance;
            // Without a running game instance the dialog still closes, but no editor opens.
            if (c != null)
            {
                // The editor gets the result of DuplicateMeFromBluePrints called on the cached
                // vehicle for the respawn prototype, not the cached vehicle itself.
                Vehicle v = GimbalGameManager.VehicleCache.GetVehicle(
                    c.World.ClientPlayer.RespawnPrototypeGuid).DuplicateMeFromBluePrints(false);
                ControlsEditor scr = new ControlsEditor(v);
                
                GimbalGameManager.ScreenManager.PushScreen(scr);
                scr.OnLeave += LeaveEditorOrHangarCallback;
                HaltInputCallback(this, new EventArgs());
            }
            
        }

        public void TeamButtonCallback(object sender, EventArgs e)
        {
            GimbalGameManager.ScreenManager.RelinquishControl(this, false);
            IScreen s = new TeamScreen(
                GimbalGameManager.GimbalInstance.World.ClientPlayer,
                GimbalGameManager.GimbalInstance.World,
                GimbalGameManager.GimbalInstance.GameLogicHandler,
                GimbalGameManager.GimbalInstance.ServerOptions);
            GimbalGameManager.ScreenManager.PushScreen(s);
            HaltInputCallback(this, new EventArgs());
        }

        public void SpectateButtonCallback(object sender, EventArgs e)
        {
            GimbalGameManager.ScreenManager.RelinquishControl(this, false);
            // Spectating sends a request to move to the spectator team and opens no further
            // screen.
            GimbalGameManager.GimbalInstance.GameLogicHandler.RequestTeamChange(GimbalGameManager.GimbalInstance.World.ClientPlayer,
                GimbalGameManager.GimbalInstance.World.TeamSpectators);
        }

        public void DetailsButtonCallback(object sender, EventArgs e)
        {
            // Only the ping and the version come from the live game here; the details screen also
            // receives the game instance itself.
            ServerEntry entry = new ServerEntry();

            entry.PingInMS = GimbalGameManager.GimbalInstance.World.ClientPlayer.PingInMS;

            entry.Version = GimbalGameManager.GameVersion;

            IScreen s = new ServerDetailsScreen(entry, GimbalGameManager.GimbalInstance);
            GimbalGameManager.ScreenManager.PushScreen(s);
            HaltInputCallback(this, new EventArgs());
            
        }

        public void LeaveEditorOrHangarCallback(object sender, EventArgs e)
        {
            // A direct cast: a null e becomes null and the check below catches it, while EventArgs
            // of any other type throws InvalidCastException.
            LeaveDesignerEventArgs args = (LeaveDesignerEventArgs)e;
            GimbalGameInstance c = GimbalGameManager.GimbalInstance;
            if (args != null &&
                args.VehicleChanged && 
                c != null)
            {
                // A request is sent only for a changed vehicle, and it uses the edited copy that
                // the designer hands back.
                c.RequestPrototypeChange(args.DoneEditingVehicleCopy);
            }
        }

        /// <summary>
        /// Pushes the settings screen over this dialog without closing it.
        /// </summary>
        public void SettingsButtonCallback(object sender, EventArgs e)
        {
            GimbalGameManager.ScreenManager.PushScreen(new SettingsScreen());
            HaltInputCallback(this, new EventArgs());
        }

        public void ExitButtonCallback(object sender, EventArgs e)
        {
            // A host with connected players must confirm first; ExitButtonConfirmCallback then
            // does the same close as the else branch.
            if (GimbalGameManager.GimbalInstance.IsGameHost &&
                GimbalGameManager.GimbalInstance.HasConnectedPlayers)
            {
                ConfirmationDialog c = new ConfirmationDialog(
                    "You have guests in your game.\n\nAre you sure you want to \nshut down the game?",
                    "Yes",
                    "No");
                c.OnAccept += new BasicEventCallback(ExitButtonConfirmCallback);
                GimbalGameManager.ScreenManager.PushScreen(c);
                // This dialog is not closed here; it only stops reacting until every key and
                // button has been released.
                HaltInputCallback(this, new EventArgs());
                 
            }
            else
            {
                GimbalGameManager.ScreenManager.RelinquishControl(this, false);
                GimbalGameManager.GimbalInstance.CloseGameInstance();
            }
        }

        public void HaltInputCallback(object sender, EventArgs e)
        {
            mReadyForInput = false;
        }

        public void ExitButtonConfirmCallback(object sender, EventArgs e)
        {
            GimbalGameManager.ScreenManager.RelinquishControl(this, false);
            GimbalGameManager.GimbalInstance.CloseGameInstance();
        }

        public void ScreenInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
        {
            if (mReadyForInput)
            {
                // Controls receive input before the Escape check, so a click and an Escape press
                // in the same frame both take effect.
                foreach (IGUIControl c in mControls)
                {
                    c.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);
                }

                if (keyboardState.IsKeyDown(Keys.Escape) == true)
                {
                    GimbalGameManager.ScreenManager.RelinquishControl(this, false);
                }
            }
            else
            {
                // Input resumes only once Utility.IsNoDownKeysAtAll reports true for the current
                // keyboard and mouse state.
                if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState))
                {
                    mReadyForInput = true;
                }
            }
        }

        private Vector2 Center { get { return mDimensions / 2; } }

        public void ScreenUpdate(GameTime gameTime)
        {
            if (GimbalGameManager.GimbalInstance != null)
            {
                ServerOptions opts = GimbalGameManager.GimbalInstance.ServerOptions;
                // Read every frame so the labels follow changes to the options and the player
                // list; for example, 3 players with MaxPlayers 8 shows "Players: 3/8".
                mMapLabel.Text = "Map: " + opts.Map;

                
                
                    mPlayersLabel.Text = "Players: " + GimbalGameManager.GimbalInstance.Players.Count
                        + "/" + opts.MaxPlayers;
                


                mNetLabel.Text = "Address: " + GimbalGameManager.GimbalInstance.NetIP
                    + ":" + opts.NetPort;
            }
            // Controls update even when there is no game instance; only the label refresh depends
            // on one.
            foreach (IGUIControl c in mControls)
            {
                c.Update(gameTime);
            }
        }

        public void ScreenDraw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Deferred sorting draws in call order, so the backdrop drawn first stays beneath the
            // controls.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

            mDialogBackdrop.Draw(spriteBatch, mPosition, mDimensions);

            //draw controls

            Vector2 p = mPosition;
            foreach (IGUIControl c in mControls)
            {
                // Each control receives the corner of the box and adds its own relative position
                // to it.
                c.Draw(gameTime, spriteBatch, p);
            }
            spriteBatch.End();
        }

        public void CrashCloseEverything()
        {
        }

        public string MusicTrackName { get { return null; } }

        public void StopSounds()
        {
        }

        public void ScreenWakeUpDudeYoureOn(GameTime gameTime)
        {
        }
    }
}

/*
 * Shows the online server browser as a dialog that other screens show through. Content loads
 * asynchronously behind a LightLoadingScreen. ScreenLoadContent builds the controls and sets
 * mLoadIsComplete. The ServerTable holds the selection. Join, Details and the table's own launch
 * event push a JoinerScreen or a ServerDetailsScreen over this one. Before pushing, they clear
 * mReadyForInput, so this screen ignores input until every key and mouse button is released.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal
{
    public sealed class OnlineCombatScreen : IScreen
    {
        /// <summary>
        /// Set only at the end of ScreenLoadContent, once every control exists.
        /// </summary>
        bool mLoadIsComplete;
        /// <summary>
        /// Starts false, so even a newly shown screen waits for all keys and buttons to be released
        /// before it reacts.
        /// </summary>
        bool mReadyForInput;

        SpriteFont mFont;
        StretchyBox mDialogBackdrop;
        Texture2D mBlackTexture;
        Texture2D mHeadingTexture;
        Vector2 mPosition;
        Vector2 mDimensions;

        /// <summary>
        /// Input, update and draw all visit the controls in this list order. The server table is
        /// added last, so it draws on top.
        /// </summary>
        List<IGUIControl> mControls;
        ServerTable mServerTable;
        Label mWarningLabel;
        Button mServerDetailsButton;
        Button mJoinButton;

        public OnlineCombatScreen()
        {
            mDialogBackdrop = new StretchyBox("window_box");
            // The dialog is 140 pixels smaller than the screen in each direction, and its center
            // sits on the screen center. For example, with ScreenW 1280 the width is 1140, and if
            // ScreenCenter.X is 640, X starts at 640 - 570 = 70.
            mDimensions = new Vector2(Utility.ScreenW - 140, Utility.ScreenH - 140);
            mPosition = Utility.ScreenCenter - mDimensions / 2;
            mPosition = Utility.Snap(mPosition);
            mControls = new List<IGUIControl>();
        }

        #region IScreen Members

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

        public void ScreenLoadContent()
        {
            mFont = Utility.LoadFont("colinsfont");
            mBlackTexture = Utility.LoadTexture("white");
            mHeadingTexture = Utility.LoadTexture("heading_online_combat");

            mDialogBackdrop.LoadContent();
            float width = mDimensions.X;
            float height = mDimensions.Y;
            // Positions are offsets from the dialog's upper-left corner, because Draw passes
            // mPosition to every control. This label sits just below the dialog's bottom edge.
            mWarningLabel = new Label(new Vector2(-13, height + 22), mDimensions.Y, WrapMode.MultiLine, "colinsfont", Color.White);
            mWarningLabel.Text = "";
            mControls.Add(mWarningLabel);

            // The buttons are laid out leftward from the right edge at width - 350, width - 205
            // and width - 70.
            Button backButton = new Button(new Vector2(width - 350, height - 5), new Vector2(50, 10));
            backButton.OnClick += BackButtonCallback;
            backButton.Label = "Back";
            backButton.SoundName = "bink_low";
            mControls.Add(backButton);

            mServerDetailsButton = new Button(new Vector2(width - 205, height - 5), new Vector2(70, 10));
            mServerDetailsButton.OnClick += DetailsButtonCallback;
            mServerDetailsButton.Label = "Details";
            mControls.Add(mServerDetailsButton);

            mJoinButton = new Button(new Vector2(width - 70, height - 5), new Vector2(100, 10));
            mJoinButton.OnClick += OnLaunchButton;
            mJoinButton.Label = "Join";
            mControls.Add(mJoinButton);

            // The table starts 77 pixels down and is 140 pixels shorter than the dialog, which
            // leaves room for the heading and the button row.
            mServerTable = new ServerTable(new Vector2(-6, 77), mDimensions - new Vector2(-2, 140));
            mServerTable.OnLaunch += OnLaunch;
            mServerTable.OnHaltInput += HaltInputCallback;
            mControls.Add(mServerTable);
            mLoadIsComplete = true;
        }

        public void HaltInputCallback(object sender, EventArgs e)
        {
            mReadyForInput = false;
        }

        /// <summary>
        /// Does nothing when no server is selected. Otherwise it builds the same JoinGameEventArgs
        /// that OnLaunch expects from the selected entry's IP and port.
        /// </summary>
        public void OnLaunchButton(object sender, EventArgs e)
        {
            var entry = mServerTable.CurrentSelection;
            if (entry != null)
                OnLaunch(sender, new JoinGameEventArgs(entry, entry.IP, entry.Port));
        }

        /// <summary>
        /// Casts e to JoinGameEventArgs, so any other argument type throws InvalidCastException.
        /// Input is halted after the push, so the click or key that launched the game is not acted
        /// on here when this screen is resumed.
        /// </summary>
        public void OnLaunch(object sender, EventArgs e)
        {
            GimbalGameManager.ScreenManager.PushScreen(new JoinerScreen((JoinGameEventArgs)e, mServerTable));
            HaltInputCallback(this, new EventArgs());
        }

        /// <summary>
        /// Pings the selected server through the table's ServerList. It then halts input, like the
        /// other actions.
        /// </summary>
        public void PingButtonCallback(object sender, EventArgs e)
        {
            mServerTable.ServerList.PingServer(mServerTable.CurrentSelection);
            HaltInputCallback(this, new EventArgs());
        }



        /// <summary>
        /// Passes the current selection, which can be null. The Details button is greyed out in
        /// that case.
        /// </summary>
        public void DetailsButtonCallback(object sender, EventArgs e)
        {
            ServerDetailsScreen details = new ServerDetailsScreen(mServerTable.CurrentSelection);
            GimbalGameManager.ScreenManager.PushScreen(details);
            HaltInputCallback(this, new EventArgs());
        }

        public void BackButtonCallback(object sender, EventArgs e)
        {
            GimbalGameManager.ScreenManager.RelinquishControl(this, false);
        }

        /// <summary>
        /// Controls receive input before the Escape check, so they still see the frame in which
        /// Escape closes the screen.
        /// </summary>
        public void ScreenInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
        {
            if (mReadyForInput)
            {
                foreach (IGUIControl gui in mControls)
                {
                    gui.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);
                }
                if (keyboardState.IsKeyDown(Keys.Escape))
                {
                    GimbalGameManager.ScreenManager.RelinquishControl(this, false);
                    return;
                }
            }
            else if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState) && !mReadyForInput)
            {
                mReadyForInput = true;
            }
        }

        private Vector2 Center { get { return mPosition + mDimensions / 2; } }

        public void ScreenUpdate(GameTime gameTime)
        {
            // The warning text is copied from the table every frame, so the label always follows
            // the table's current message.
            mWarningLabel.Text = mServerTable.WarningMessage;

            // Details and Join are greyed out together whenever nothing is selected.
            mServerDetailsButton.GreyOut = mServerTable.CurrentSelection == null;
            mJoinButton.GreyOut = mServerTable.CurrentSelection == null;
            foreach (IGUIControl gui in mControls)
            {
                gui.Update(gameTime);
            }
        }

        public void ScreenDraw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // The heading is drawn 20 pixels left of and 25 pixels above the dialog corner, then
            // the controls are drawn over the backdrop.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
            mDialogBackdrop.Draw(spriteBatch, mPosition, mDimensions);
            spriteBatch.Draw(mHeadingTexture, mPosition + new Vector2(-20, -25), Color.White);
            foreach (IGUIControl gui in mControls)
            {
                gui.Draw(gameTime, spriteBatch, mPosition);
            }

            spriteBatch.End();
        }

        /// <summary>
        /// These interface members do nothing for this screen, and it names no music track.
        /// </summary>
        public void CrashCloseEverything() { }

        public string MusicTrackName { get { return null; } }
        public void StopSounds() { }

        public void ScreenWakeUpDudeYoureOn(GameTime gameTime) { }
        #endregion
    }
}

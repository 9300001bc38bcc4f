/*
 * Shows the in-game scoreboard as an overlay that lets screens beneath show through. It holds a
 * scores table, a points widget, round and game time labels, and, on the host only, kick and ban
 * buttons. ScreenLoadContent builds every control into mControls, which ScreenInput, ScreenUpdate
 * and ScreenDraw walk in order. Input is gated by mReadyForInput: it starts false, is cleared when
 * a dialog opens or the table halts input, and is set again only once nothing is held.
 * ScreenUpdate tracks the table selection as mKickSubject, which the kick and ban callbacks act
 * on.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal
{
    public sealed class ScoreboardScreen : IScreen
    {
        public ScoreboardScreen( World world )
        {
            mWorld = world;

            mDialogBackdrop = new StretchyBox( "window_box" );

            // The window is 844 wide and 180 shorter than the screen, so on a 720 pixel high
            // screen it is 844 by 540. It is centered and then passed through Utility.Snap.
            mDimensions = new Vector2( 844, Utility.ScreenH - 180 );
            mPosition = Utility.ScreenCenter - mDimensions / 2;
            mPosition = Utility.Snap( mPosition );

            mControls = new List<IGUIControl>();
        }

        #region Implementation of IScreen
        public bool LoadAsynchronously { get { return true; } }
        public IScreen LoadingScreen { get { return new LightLoadingScreen( this ); } }
        public bool LoadIsComplete { get { return mLoadIsComplete; } }
        public bool ShowsThrough { get { return true; } }
        public bool ShowsMouse { get { return true; } }

        public void ScreenLoadContent()
        {
            mFont = Utility.LoadFont( "colinsfont" );

            mHeadingTexture = Utility.LoadTexture( "heading_scoreboard" );

            mDialogBackdrop.LoadContent();

            // Control positions are relative to mPosition, since ScreenDraw passes mPosition to
            // every control.
            mScoresTable = new ScoresTable( new Vector2( -6, 60 ),
                mDimensions - new Vector2( -6, 59 ), mWorld );
            mScoresTable.OnHaltInput += HaltInputCallback;
            mControls.Add( mScoresTable );

            PointsWidget dash = new PointsWidget( new Vector2( mDimensions.X + 1, -34 ), mWorld );
            mControls.Add( dash );

            // The buttons exist only on the host. On clients mKickButton and mBanButton stay null,
            // which ScreenUpdate checks before touching them.
            if ( GimbalGameManager.GimbalInstance.IsGameHost )
            {
                mKickButton = new Button( new Vector2( 78, 27 ), new Vector2( 135, 10 ), false, "sharpbutton" );
                mKickButton.LabelColor = Color.White;
                mKickButton.Label = "Kick Player";
                mKickButton.OnClick += KickButtonCallback;
                mControls.Add( mKickButton );

                mBanButton = new Button( new Vector2( 240, 27 ), new Vector2( 135, 10 ), false, "sharpbutton" );
                mBanButton.LabelColor = Color.White;
                mBanButton.Label = "Ban Player";
                mBanButton.OnClick += BanButtonCallback;
                mControls.Add( mBanButton );
            }

            // Both time labels sit 18 pixels below the window's bottom edge, one at the left and
            // one 267 pixels in from the right.
            mRoundTimeLeftLabel = new Label( new Vector2( -8, mDimensions.Y + 18 ), 200, WrapMode.Unbounded );
            mControls.Add( mRoundTimeLeftLabel );

            mGameTimeLeftLabel = new Label( new Vector2( mDimensions.X - 267, mDimensions.Y + 18 ), 200, WrapMode.Unbounded );
            mControls.Add( mGameTimeLeftLabel );

            // Set last, so LoadIsComplete reports true only after every control has been added.
            mLoadIsComplete = true;
        }

        public void HaltInputCallback( object sender, EventArgs e )
        {
            mReadyForInput = false;
        }

        public void KickButtonCallback( object sender, EventArgs e )
        {
            // Acts only when ScreenUpdate has set a kick subject; the confirmation text takes the
            // name from the table's current selection.
            if ( mKickSubject != null )
            {
                var dialog = new ConfirmationDialog( "Kick " + mScoresTable.CurrentSelection.Name + "?", "Kick", "Cancel" );
                dialog.OnAccept += AcceptKickCallback;
                GimbalGameManager.ScreenManager.PushScreen( dialog );
                // Halting input means whatever is held when the dialog opens must be released
                // before this screen reacts again.
                HaltInputCallback( this, new EventArgs() );
            }
        }

        public void AcceptKickCallback( object sender, EventArgs e )
        {
            if ( mKickSubject != null )
            {
                // Kicks whoever is the kick subject when the dialog is accepted; the subject is
                // read at that moment, not when the dialog opened.
                GimbalGameManager.GimbalInstance.KickPlayer( mKickSubject );
                HaltInputCallback( this, new EventArgs() );
            }
        }

        public void BanButtonCallback( object sender, EventArgs e )
        {
            // Opens the ban confirmation for the current kick subject and halts input.
            var dialog = new ConfirmBan( mKickSubject );
            GimbalGameManager.ScreenManager.PushScreen( dialog );
            HaltInputCallback( this, new EventArgs() );
        }

        public void ScreenInput( GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState )
        {
            // While ready, every control gets input first. Escape or the mapped scoreboard toggle
            // then hands control back through RelinquishControl.
            if ( mReadyForInput )
            {
                foreach ( IGUIControl control in mControls )
                {
                    control.DoInput( gameTime, keyboardState, bririniaPadState, mouseState );
                }

                if ( keyboardState.IsKeyDown( Keys.Escape ) ||
                    GimbalGameManager.ClientOptions.InputMappings.ToggleScoreboard.IsBeingTriggeredByInput( keyboardState, bririniaPadState, mouseState ) )
                {
                    GimbalGameManager.ScreenManager.RelinquishControl( this, false );
                }
            }
            else if ( Utility.IsNoDownKeysAtAll( keyboardState, mouseState ) )
            {
                // Input resumes only after every key and mouse button is up, so a key or click
                // still held does not act at once.
                mReadyForInput = true;
            }
        }

        private Vector2 Center
        {
            get { return mDimensions / 2; }
        }

        public void ScreenUpdate( GameTime gameTime )
        {
            foreach ( IGUIControl control in mControls )
            {
                control.Update( gameTime );
            }

            if ( GimbalGameManager.GimbalInstance != null )
            {
                // Seconds are divided by 60 before formatting, so 150 seconds left is passed as
                // 2.5 minutes.
                mRoundTimeLeftLabel.Text = "Round Time Remaining: " +
                    Utility.GetTimeStringForMinutes( GimbalGameManager.GimbalInstance.GameLogicHandler.RoundTimeLeftInSeconds / 60f );
                mGameTimeLeftLabel.Text = "Game Time Remaining: " +
                    Utility.GetTimeStringForMinutes( GimbalGameManager.GimbalInstance.GameLogicHandler.GameTimeLeftInSeconds / 60f );

                // The kick subject follows the table selection only on the host; otherwise it is
                // cleared every update.
                if ( GimbalGameManager.GimbalInstance.IsGameHost && mScoresTable.CurrentSelection != null )
                {
                    mKickSubject = mScoresTable.CurrentSelection;
                }
                else
                {
                    mKickSubject = null;
                }
            }
            // Both buttons start greyed each update. Kick is enabled only for a selected player
            // who is not the local player and whose primary vehicle is absent or not a mothership.
            // Ban additionally needs that player to have a Soul.
            if ( mKickButton != null )
            {
                mKickButton.GreyOut = true;
                mBanButton.GreyOut = true;
                if ( mKickSubject != null && !mKickSubject.IsClientPlayer )
                {
                    if ( mKickSubject.PrimaryVehicle == null || !mKickSubject.PrimaryVehicle.IsMothership )
                    {
                        mKickButton.GreyOut = false;
                        if ( mKickSubject != null && mKickSubject.Soul != null )
                        {
                            mBanButton.GreyOut = false;
                        }
                    }
                }
            }
        }

        public void ScreenDraw( GameTime gameTime, SpriteBatch spriteBatch )
        {
            // Draws in its own Begin/End pair: first the backdrop, then the heading offset up and
            // left of the window, then each control offset by mPosition.
            spriteBatch.Begin( SpriteBlendMode.AlphaBlend );
            mDialogBackdrop.Draw( spriteBatch, mPosition, mDimensions );

            spriteBatch.Draw( mHeadingTexture, mPosition + new Vector2( -20, -25 ), Color.White );

            foreach ( IGUIControl control in mControls )
            {
                control.Draw( gameTime, spriteBatch, mPosition );
            }
            spriteBatch.End();
        }

        public void CrashCloseEverything()
        {
            return;
        }

        public string MusicTrackName
        {
            get { return null; }
        }

        public void StopSounds()
        {
            return;
        }

        public void ScreenWakeUpDudeYoureOn( GameTime gameTime )
        {
            return;
        }
        #endregion

        private bool mLoadIsComplete;
        /// <summary>
        /// Starts false, so the screen ignores input until all keys and buttons have been released
        /// once.
        /// </summary>
        private bool mReadyForInput;
        private SpriteFont mFont;
        private StretchyBox mDialogBackdrop;
        private Texture2D mHeadingTexture;
        private Vector2 mPosition;
        private Vector2 mDimensions;
        private Button mKickButton;
        private Button mBanButton;
        private Player mKickSubject;
        private ScoresTable mScoresTable;
        private Label mRoundTimeLeftLabel;
        private Label mGameTimeLeftLabel;
        private World mWorld;
        private List<IGUIControl> mControls;
    }
}

/*
 * A dialog for editing the pilot's name and gender. It shows the rank and bonus count derived from
 * money and offers a reset once money reaches 6000. The constructor reloads the saved options and
 * copies them into mTempOptions, which every edit changes. Done and Enter make that copy the live
 * options and save it, while Cancel and Escape close the dialog and leave the live options
 * untouched. Each callback clears mReadyForInput, and ScreenInput resumes only after a frame with
 * no key or button held, so the press that fired a callback cannot act again.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Bririnia.Crude;

namespace Bririnia.Gimbal
{
    public sealed class PilotScreen : IScreen
    {
        /// <summary>
        /// Set at the end of ScreenLoadContent; the screen loads asynchronously behind a loading
        /// screen.
        /// </summary>
        private bool mLoadIsComplete;
        /// <summary>
        /// Input gate: cleared by HaltInputCallback and set again in ScreenInput.
        /// </summary>
        private bool mReadyForInput;

        public const int PilotNameMaxLength = 32; //server max is 32, should be synced
        private SpriteFont mFont;
        /// <summary>
        /// Color of the large "xN" bonus-count label.
        /// </summary>
        public static Color BonusCountColor = new Color(252, 0, 255);

        StretchyBox mDialogBackdrop;
        Texture2D mBlackTexture;
        Texture2D mHeadingTexture;
        Texture2D mStarsTexture;
        Texture2D mStarsBackingTexture;
        Vector2 mPosition;
        Vector2 mDimensions;
        List<IGUIControl> mControls;

        TextBox tb_name;
        Selector mGenderSelector;
        Label mPlayerRankLabel;
        PlayerRank mPlayerRank;
        Button mRedeemButton;
        Label mPlayerBonusCountLabel;

        /// <summary>
        /// Working copy of the options; nothing is saved until Done or a redeem.
        /// </summary>
        ClientOptions mTempOptions;

        public PilotScreen()
        {
            mDialogBackdrop = new StretchyBox("window_box");
            mDimensions = new Vector2(460, 204);
            // Centers the 460x204 dialog: a screen center of (400, 300) gives (170, 198) before
            // snapping.
            mPosition = Utility.ScreenCenter - mDimensions / 2;
            mPosition = Utility.Snap(mPosition);
            mControls = new List<IGUIControl>();
            // The live options are reloaded from storage each time this screen is built, and then
            // copied for editing.
            GimbalGameManager.ClientOptions = ClientOptions.Load();
            mTempOptions = new ClientOptions(GimbalGameManager.ClientOptions);
        }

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

        public void PlayerNameCallback(object sender, EventArgs e)
        {
            TextBoxEventArgs args = e as TextBoxEventArgs;
            if (args != null)
            {
                // Only TextBoxEventArgs carries text; other arguments leave the name unchanged but
                // still halt input.
                mTempOptions.PlayerName = args.Text;
            }
            HaltInputCallback(this, new EventArgs());
        }

        public void RandomizeButtonCallback(object sender, EventArgs e)
        {
            // The text box is updated too, so it shows the new name.
            mTempOptions.PlayerName = WildNamer.GetRandomName();
            tb_name.Text = mTempOptions.PlayerName;
            // Each branch is taken only if the earlier ones fail: Male 70%, Female 27%, Trans 1.5%
            // and Unknown 1.5%.
            if (Utility.Chance(0.7f))
            {
                mGenderSelector.Select(Gender.Male);
            }
            else if (Utility.Chance(0.9f))
            {
                mGenderSelector.Select(Gender.Female);
            }
            else if (Utility.Chance(0.5f))
            {
                mGenderSelector.Select(Gender.Trans);
            }
            else
            {
                mGenderSelector.Select(Gender.Unknown);
            }

            HaltInputCallback(this, new EventArgs());
        }

        public void GenderSelectorCallback(object sender, EventArgs e)
        {
            SelectorEventArgs args = (SelectorEventArgs)e;
            // The cast throws if e is not a SelectorEventArgs; the payload is the Gender stored
            // with each entry in ScreenLoadContent.
            mTempOptions.PlayerGender = (Gender)args.Entry.Payload;
            HaltInputCallback(this, new EventArgs());
        }

        public void AcceptRedeemCallback(object sender, EventArgs e)
        {
            // Resets from 6000 money up, the same range in which the button is shown.
            if (GimbalGameManager.ClientOptions.Money >= 6000)
            {
                // The check uses the live money, but the reset goes into mTempOptions, which then
                // becomes the live options and is saved at once. Any pending name or gender edits
                // are saved with it.
                mTempOptions.Money = 1800;
                // Counts resets; the label shows it only once it is above 1.
                mTempOptions.BonusCount += 1;
                mTempOptions.VehicleID = new Guid("e6753c7f-7dda-459f-9008-6a3c613e37c0"); //v.nice 
                GimbalGameManager.ClientOptions = mTempOptions;
                ClientOptions.Save(GimbalGameManager.ClientOptions);
                GimbalGameManager.ScreenManager.PushNotification(
                    new Notification("You are a fresh " + GameLogicHandler.GetRankDisplayName(PlayerRank.Ensign) + "!",
                    Utility.GetTimeSpanInSeconds(10),
                    PlayerRank.Ensign)
                );
            }
            HaltInputCallback(this, new EventArgs());
        }

        public void RedeemButtonCallback(object sender, EventArgs e)
        {
            //hahaha, no encapsulation!
            ConfirmationDialog dialog = new ConfirmationDialog(
                "You are about to exchange your \nstatus as SUPER ADMIRAL for a \nsmall number next to your rank.\n\nAre you sure you want to \nstart over?");
            // The reset happens only if the dialog raises its accept event.
            dialog.OnAccept += new BasicEventCallback(AcceptRedeemCallback);
            GimbalGameManager.ScreenManager.PushScreen(dialog);
            HaltInputCallback(this, new EventArgs());
            HaltInputCallback(this, new EventArgs());
        }

        public void HaltInputCallback(object sender, EventArgs e)
        {
            mReadyForInput = false;
        }

        public void DoneButtonCallback(object sender, EventArgs e)
        {
            // The live options and mTempOptions become the same object from here on.
            GimbalGameManager.ClientOptions = mTempOptions;
            ClientOptions.Save(GimbalGameManager.ClientOptions);
            GimbalGameManager.ScreenManager.RelinquishControl(this, false);
        }

        public void CancelButtonCallback(object sender, EventArgs e)
        {
            // Closes the dialog without copying mTempOptions back, so the edits are dropped.
            GimbalGameManager.ScreenManager.RelinquishControl(this, false);
        }

        public void ScreenLoadContent()
        {
            mFont = Utility.LoadFont("colinsfont");
            mBlackTexture = Utility.LoadTexture("white");
            mHeadingTexture = Utility.LoadTexture("heading_pilot");
            mStarsTexture = Utility.LoadTexture("stars_scoreboard");
            mStarsBackingTexture = Utility.LoadTexture("stars_scoreboard_backing");
            mDialogBackdrop.LoadContent();

            float width = mDimensions.X;
            float height = mDimensions.Y;

            // Layout is relative to mPosition: Done sits at (420, 199) and Cancel at (310, 199).
            Vector2 tinyButtonDimensions = new Vector2(50, 10);
            Vector2 smallLabelDimensions = new Vector2(90, 9);
            Vector2 doneButtonPosition = new Vector2(width - 40, height - 5);
            Vector2 cancelButtonPosition = new Vector2(doneButtonPosition.X - 110, doneButtonPosition.Y);

            Button cancelButton = new Button(cancelButtonPosition, tinyButtonDimensions);
            cancelButton.OnClick += new BasicEventCallback(CancelButtonCallback);
            cancelButton.Label = "Cancel";
            cancelButton.SoundName = "bink_low";
            mControls.Add(cancelButton);
            Button doneButton = new Button(doneButtonPosition, tinyButtonDimensions);
            doneButton.OnClick += new BasicEventCallback(DoneButtonCallback);
            doneButton.Label = "Done";
            mControls.Add(doneButton);

            float mRelativeX = 0;
            float mRelativeY = 20;

            // Starts with the saved name; the length limit is PilotNameMaxLength.
            tb_name = new TextBox(new Vector2(mRelativeX, mRelativeY), 457, PilotNameMaxLength);
            tb_name.Label = "Name";
            tb_name.OnEnter += new BasicEventCallback(PlayerNameCallback);
            tb_name.Text = mTempOptions.PlayerName;
            tb_name.FireItUp();
            mControls.Add(tb_name);

            Button randA = new Button(new Vector2(mRelativeX + 356, mRelativeY + 52), smallLabelDimensions, false, "sharpbutton");
            randA.OnClick += new BasicEventCallback(RandomizeButtonCallback);
            randA.Label = "wild name";
            randA.LabelColor = Color.White;
            mControls.Add(randA);

            mGenderSelector = new Selector(new Vector2(mRelativeX - 5, mRelativeY + 53), 120);
            mGenderSelector.AddSelectionEntry(new SelectionEntry("Male", Gender.Male));
            mGenderSelector.AddSelectionEntry(new SelectionEntry("Female", Gender.Female));
            mGenderSelector.AddSelectionEntry(new SelectionEntry("Trans", Gender.Trans));
            mGenderSelector.AddSelectionEntry(new SelectionEntry("Unknown", Gender.Unknown));
            mGenderSelector.Select(mTempOptions.PlayerGender);
            mGenderSelector.OnChange += new BasicEventCallback(GenderSelectorCallback);
            mControls.Add(mGenderSelector);

            // Empty for now; ScreenUpdate sets the rank text every frame.
            mPlayerRankLabel = new Label(new Vector2(mRelativeX, mRelativeY + 105), 1000, WrapMode.WindowBound, "colinsfont", Color.White);
            mPlayerRankLabel.Text = "";
            mControls.Add(mPlayerRankLabel);

            mRedeemButton = new Button(
                new Vector2(mRelativeX + 236, mRelativeY + 103),
                new Vector2(210, 9), false, "sharpbutton");
            mRedeemButton.OnClick += new BasicEventCallback(RedeemButtonCallback);
            mRedeemButton.Label = "Redeem/Begin Anew";
            mRedeemButton.LabelColor = Color.White;
            mControls.Add(mRedeemButton);

            mPlayerBonusCountLabel = new Label(
                new Vector2(mRelativeX, mRelativeY + 146), 1000, WrapMode.WindowBound, "moirehuge", BonusCountColor);
            mPlayerBonusCountLabel.Text = "";
            mControls.Add(mPlayerBonusCountLabel);

            // Set last, so LoadIsComplete reports true only after every control exists.
            mLoadIsComplete = true;
        }

        public void ScreenInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
        {
            if (mReadyForInput)
            {
                foreach (IGUIControl control in mControls)
                {
                    control.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);
                }
                // Keys are checked while held, not on a new press; Escape closes without saving,
                // and Enter saves as Done does.
                if (keyboardState.IsKeyDown(Keys.Escape))
                {
                    GimbalGameManager.ScreenManager.RelinquishControl(this, false);
                }
                if (keyboardState.IsKeyDown(Keys.Enter))
                {
                    DoneButtonCallback(null, null);
                }
            }
            else
            {
                // After a halt, input resumes only once nothing is held down.
                if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState))
                {
                    mReadyForInput = true;
                }
            }
        }

        private Vector2 Center
        {
            get
            {
                return mPosition + (mDimensions / 2);
            }
        }

        public void ScreenUpdate(GameTime gameTime)
        {
            foreach (IGUIControl control in mControls)
            {
                control.Update(gameTime);
            }
            // Rank comes from the live money, so it reflects the saved options, not pending edits.
            mPlayerRank = GameLogicHandler.GetRank(GimbalGameManager.ClientOptions.Money);
            mPlayerRankLabel.Text = "Rank: " + GameLogicHandler.GetRankDisplayName(mPlayerRank);
            // A BonusCount of 2 shows "x2"; 0 or 1 shows nothing.
            if (GimbalGameManager.ClientOptions.BonusCount > 1)
            {
                mPlayerBonusCountLabel.Text = "x" + GimbalGameManager.ClientOptions.BonusCount;
            }
            else
            {
                mPlayerBonusCountLabel.Text = "";
            }
            // The button is visible exactly when money is at least 6000, the same threshold the
            // redeem callback checks.
            mRedeemButton.Hide =
                !(GimbalGameManager.ClientOptions.Money >= 6000);
        }

        public void ScreenDraw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Deferred sorting draws in call order: backdrop, heading, controls, then the stars on
            // top.
            spriteBatch.Begin(
                SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
            mDialogBackdrop.Draw(spriteBatch, mPosition, mDimensions);
            spriteBatch.Draw(mHeadingTexture, mPosition + new Vector2(-20, -25), Color.White);
            foreach (IGUIControl control in mControls)
            {
                control.Draw(gameTime, spriteBatch, mPosition);
            }
            // The stars are drawn 23 pixels below the rank label, for the rank computed in
            // ScreenUpdate.
            Utility.DrawStars(mPosition + mPlayerRankLabel.Position + new Vector2(0, 23), spriteBatch, mStarsBackingTexture, mStarsTexture, mPlayerRank);
            spriteBatch.End();
        }

        public void CrashCloseEverything()
        {
        }

        /// <summary>
        /// Null means this screen asks for no music track.
        /// </summary>
        public string MusicTrackName { get { return null; } }

        public void StopSounds() { }
        public void ScreenWakeUpDudeYoureOn(GameTime gameTime) { }
    }
}

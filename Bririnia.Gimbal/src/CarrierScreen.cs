/*
 * Shows a dialog where the user picks a CarrierConfig for each of fifteen carrier mount points,
 * sets two carrier flags and picks an armor value, all stored in the ServerOptions given to the
 * constructor. The constructor only sizes and centers the dialog. ScreenLoadContent runs
 * asynchronously behind a LightLoadingScreen: it builds every control, then
 * PopulateControlsFromData fills the selectors and sets each control from the held options. Input
 * is ignored until every key and mouse button is released, then it goes to the controls in list
 * order. Done copies the selectors and checkboxes back and closes the screen; Escape closes
 * without copying them, but armor is written on every slider move.
 */
using System;
using System.Collections.Generic;
using Bririnia.Crude;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Bririnia.Gimbal.Parts;

namespace Bririnia.Gimbal
{
    public sealed class CarrierScreen : IScreen
    {
        /// <summary>
        /// Set only as the last step of ScreenLoadContent, so LoadIsComplete reports true only
        /// after every control exists and has been set from the options.
        /// </summary>
        private bool mLoadIsComplete;
        /// <summary>
        /// Starts false and is reset by HaltInputCallback. ScreenInput turns it on only in a frame
        /// with no key or mouse button down, so a press held over from the previous screen is not
        /// taken as a click or an Escape here.
        /// </summary>
        private bool mReadyForInput = false;

        private SpriteFont mFont;
        private StretchyBox mDialogBackdrop;
        private Texture2D mBlackTexture;
        private Texture2D mHeadingTexture;

        /// <summary>
        /// Top-left corner of the dialog on screen. Every control position built in
        /// ScreenLoadContent is relative to it, because ScreenDraw passes mPosition to each
        /// control's Draw.
        /// </summary>
        private Vector2 mPosition;
        private Vector2 mDimensions;

        #region Selectors
        /// <summary>
        /// One selector per mount point. Each gets the same CarrierConfig entries in the same
        /// order. The payload of the current entry is cast back to CarrierConfig in
        /// DoneButtonCallback.
        /// </summary>
        private Selector CarrierPortBowSelector;
        private Selector CarrierStarboardBowSelector;
        private Selector CarrierBow1Selector;
        private Selector CarrierBow2Selector;
        private Selector CarrierBow3Selector;
        private Selector CarrierStarboard1Selector;
        private Selector CarrierStarboard2Selector;
        private Selector CarrierStarboard3Selector;
        private Selector CarrierStarboard4Selector;
        private Selector CarrierStarboard5Selector;
        private Selector CarrierStarboard6Selector;
        private Selector CarrierStarboard7Selector;
        private Selector CarrierStarboard8Selector;
        private Selector CarrierAft1Selector;
        private Selector CarrierAft2Selector;
        #endregion

        /// <summary>
        /// Slider progress runs from 0 to 1 and is mapped by HealthSliderCallback onto 50 to 1500
        /// percent.
        /// </summary>
        private SliderHor mHealthSlider;
        private Label mHealthSliderLabel;
        /// <summary>
        /// Prefix for the slider label. The label text is this prefix plus the whole-number percent
        /// and a percent sign.
        /// </summary>
        private string mHealthSliderLabelString = "Armor: ";

        private CheckBox mPatrolCheckBox;
        private CheckBox mFightsCheckBox;

        /// <summary>
        /// Controls in the order they were added. This order sets input priority, because the first
        /// control whose DoInput returns true ends that frame's input. It also sets draw order, so
        /// later controls draw on top.
        /// </summary>
        private List<IGUIControl> mControls;

        /// <summary>
        /// Read by PopulateControlsFromData and written by DoneButtonCallback and
        /// HealthSliderCallback.
        /// </summary>
        private ServerOptions mTempOptions;

        private Texture2D mCarrierTexture;

        /// <summary>
        /// Centers a 600 by 520 dialog on Utility.ScreenCenter, then passes the corner through
        /// Utility.Snap. For example, a center of (640, 360) gives a corner of (340, 100) before
        /// snapping. No content is loaded here.
        /// </summary>
        public CarrierScreen(ServerOptions options)
        {
            mDialogBackdrop = new StretchyBox("window_box");
            mDimensions = new Vector2(600f, 520f);
            mPosition = Utility.ScreenCenter - mDimensions * 0.5f;
            mPosition = Utility.Snap(mPosition);
            mControls = new List<IGUIControl>();
            mTempOptions = options;
        }

        public bool LoadAsynchronously
        {
	        get { return true; }
        }

        public IScreen LoadingScreen
        {
	        // Each read builds a new LightLoadingScreen around this screen.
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
        /// Clears mReadyForInput, so input is ignored again until every key and mouse button has
        /// been released.
        /// </summary>
        public void HaltInputCallback(object sender, EventArgs e)
        {
            mReadyForInput = false;
        }

        /// <summary>
        /// Writes each selector's current payload into its option field and each checkbox state
        /// into its flag, then gives up control. Armor is not copied here because
        /// HealthSliderCallback has already stored it. Every selector must have a current
        /// selection. PopulateControlsFromData selects one wherever the stored option value matches
        /// an enum entry.
        /// </summary>
        public void DoneButtonCallback(object sender, EventArgs e)
        {
            mTempOptions.CarrierPortBow = (CarrierConfig)CarrierPortBowSelector.CurrentSelection.Payload;
            mTempOptions.CarrierStarboardBow = (CarrierConfig)CarrierStarboardBowSelector.CurrentSelection.Payload;
            mTempOptions.CarrierBow1 = (CarrierConfig)CarrierBow1Selector.CurrentSelection.Payload;
            mTempOptions.CarrierBow2 = (CarrierConfig)CarrierBow2Selector.CurrentSelection.Payload;
            mTempOptions.CarrierBow3 = (CarrierConfig)CarrierBow3Selector.CurrentSelection.Payload;
            mTempOptions.CarrierStarboard1 = (CarrierConfig)CarrierStarboard1Selector.CurrentSelection.Payload;
            mTempOptions.CarrierStarboard2 = (CarrierConfig)CarrierStarboard2Selector.CurrentSelection.Payload;
            mTempOptions.CarrierStarboard3 = (CarrierConfig)CarrierStarboard3Selector.CurrentSelection.Payload;
            mTempOptions.CarrierStarboard4 = (CarrierConfig)CarrierStarboard4Selector.CurrentSelection.Payload;
            mTempOptions.CarrierStarboard5 = (CarrierConfig)CarrierStarboard5Selector.CurrentSelection.Payload;
            mTempOptions.CarrierStarboard6 = (CarrierConfig)CarrierStarboard6Selector.CurrentSelection.Payload;
            mTempOptions.CarrierStarboard7 = (CarrierConfig)CarrierStarboard7Selector.CurrentSelection.Payload;
            mTempOptions.CarrierStarboard8 = (CarrierConfig)CarrierStarboard8Selector.CurrentSelection.Payload;
            mTempOptions.CarrierAft1 = (CarrierConfig)CarrierAft1Selector.CurrentSelection.Payload;
            mTempOptions.CarrierAft2 = (CarrierConfig)CarrierAft2Selector.CurrentSelection.Payload;
            mTempOptions.CarrierPatrols = mPatrolCheckBox.State;
            mTempOptions.CarrierFightsCarrier = mFightsCheckBox.State;
            // The same call the Escape key makes. Done differs from Escape only in the copying
            // above.
            GimbalGameManager.ScreenManager.RelinquishControl(this, false);
        }

        /// <summary>
        /// The cast throws InvalidCastException if the event arguments are not ScrollBarEventArgs.
        /// Progress 0 gives 50, so armor is stored as 0.5 and the label reads "Armor: 50%".
        /// Progress 1 gives 1500, so armor is 15 and the label reads "Armor: 1500%".
        /// </summary>
        public void HealthSliderCallback(object sender, EventArgs e)
        {
            ScrollBarEventArgs args = (ScrollBarEventArgs)e;
            float health = Utility.ReRange(args.Progress, 0f, 1f, 50f, 1500f);
            // The option keeps a multiplier, so the percent is divided by 100.
            mTempOptions.CarrierArmor = health / 100f;
            mHealthSliderLabel.Text = mHealthSliderLabelString + health.ToString("0") + "%";
        }

        /// <summary>
        /// Loads the textures, font and backdrop, then builds the controls in mControls order. Rows
        /// are 28 pixels apart and start at (6, 40) inside the dialog. The row for index n sits at
        /// y = 40 + 28n, so Aft 2, the fifteenth row with n = 14, is at y = 432.
        /// </summary>
        public void ScreenLoadContent()
        {
            mFont = Utility.LoadFont("colinsfont");
            mBlackTexture = Utility.LoadTexture("white");
            mHeadingTexture = Utility.LoadTexture("heading_carriers");
            mCarrierTexture = Utility.LoadTexture("carrier_outline");
            mDialogBackdrop.LoadContent();
            
            float diaWidth = mDimensions.X;
            float diaHeight = mDimensions.Y;

            Vector2 doneButtonDimensions = new Vector2(50f, 10f);
            // Placed at (560, 515) relative to the dialog, near its bottom-right corner.
            Button doneButton = new Button(new Vector2(diaWidth - 40f, diaHeight - 5f), doneButtonDimensions);
            doneButton.OnClick += DoneButtonCallback;
            doneButton.Label = "Done";
            mControls.Add(doneButton);
 
            Vector2 lineSpacing = new Vector2(0f, 28f);
            Vector2 selectorSpacer = new Vector2(6f, 40f);
            Vector2 controlPosition = selectorSpacer;
            
            float labelWidth1 = 100f;
            int selectorWidth = 200;

            Label portBowLabel = new Label(controlPosition, labelWidth1, WrapMode.Unbounded);
            portBowLabel.Text = "Port Bow";
            mControls.Add(portBowLabel);
            // Each selector starts 9 pixels right of its label's text width, measured with
            // Utility.ColinsFont, and 1 pixel higher. Because label lengths differ, the selectors
            // do not line up in one column.
            CarrierPortBowSelector = new Selector(controlPosition
                + new Vector2(Utility.ColinsFont.MeasureString(portBowLabel.Text).X + 9f, -1f), selectorWidth);
            mControls.Add(CarrierPortBowSelector);
            controlPosition += lineSpacing;

            Label starboardBowLabel = new Label(controlPosition, labelWidth1, WrapMode.Unbounded);
            starboardBowLabel.Text = "Starboard Bow";
            mControls.Add(starboardBowLabel);
            CarrierStarboardBowSelector = new Selector(controlPosition
                + new Vector2(Utility.ColinsFont.MeasureString(starboardBowLabel.Text).X + 9f, -1f), selectorWidth);
            mControls.Add(CarrierStarboardBowSelector);
            controlPosition += lineSpacing;

            Label bow1Label = new Label(controlPosition, labelWidth1, WrapMode.Unbounded);
            bow1Label.Text = "Bow 1";
            mControls.Add(bow1Label);
            CarrierBow1Selector = new Selector(controlPosition
                + new Vector2(Utility.ColinsFont.MeasureString(bow1Label.Text).X + 9f, -1f), selectorWidth);
            mControls.Add(CarrierBow1Selector);
            controlPosition += lineSpacing;

            Label bow2Label = new Label(controlPosition, labelWidth1, WrapMode.Unbounded);
            bow2Label.Text = "Bow 2";
            mControls.Add(bow2Label);
            CarrierBow2Selector = new Selector(controlPosition
                + new Vector2(Utility.ColinsFont.MeasureString(bow2Label.Text).X + 9f, -1f), selectorWidth);
            mControls.Add(CarrierBow2Selector);
            controlPosition += lineSpacing;

            Label bow3Label = new Label(controlPosition, labelWidth1, WrapMode.Unbounded);
            bow3Label.Text = "Bow 3";
            mControls.Add(bow3Label);
            CarrierBow3Selector = new Selector(controlPosition
                + new Vector2(Utility.ColinsFont.MeasureString(bow3Label.Text).X + 9f, -1f), selectorWidth);
            mControls.Add(CarrierBow3Selector);
            controlPosition += lineSpacing;

            Label starboard1Label = new Label(controlPosition, labelWidth1, WrapMode.Unbounded);
            starboard1Label.Text = "Starboard 1";
            mControls.Add(starboard1Label);
            CarrierStarboard1Selector = new Selector(controlPosition
                + new Vector2(Utility.ColinsFont.MeasureString(starboard1Label.Text).X + 9f, -1f), selectorWidth);
            mControls.Add(CarrierStarboard1Selector);
            controlPosition += lineSpacing;

            Label starboard2Label = new Label(controlPosition, labelWidth1, WrapMode.Unbounded);
            starboard2Label.Text = "Starboard 2";
            mControls.Add(starboard2Label);
            CarrierStarboard2Selector = new Selector(controlPosition
                + new Vector2(Utility.ColinsFont.MeasureString(starboard2Label.Text).X + 9f, -1f), selectorWidth);
            mControls.Add(CarrierStarboard2Selector);
            controlPosition += lineSpacing;

            Label starboard3Label = new Label(controlPosition, labelWidth1, WrapMode.Unbounded);
            starboard3Label.Text = "Starboard 3";
            mControls.Add(starboard3Label);
            CarrierStarboard3Selector = new Selector(controlPosition
                + new Vector2(Utility.ColinsFont.MeasureString(starboard3Label.Text).X + 9f, -1f), selectorWidth);
            mControls.Add(CarrierStarboard3Selector);
            controlPosition += lineSpacing;

            Label starboard4Label = new Label(controlPosition, labelWidth1, WrapMode.Unbounded);
            starboard4Label.Text = "Starboard 4";
            mControls.Add(starboard4Label);
            CarrierStarboard4Selector = new Selector(controlPosition
                + new Vector2(Utility.ColinsFont.MeasureString(starboard4Label.Text).X + 9f, -1f), selectorWidth);
            mControls.Add(CarrierStarboard4Selector);
            controlPosition += lineSpacing;

            Label starboard5Label = new Label(controlPosition, labelWidth1, WrapMode.Unbounded);
            starboard5Label.Text = "Starboard 5";
            mControls.Add(starboard5Label);
            CarrierStarboard5Selector = new Selector(controlPosition
                + new Vector2(Utility.ColinsFont.MeasureString(starboard5Label.Text).X + 9f, -1f), selectorWidth);
            mControls.Add(CarrierStarboard5Selector);
            controlPosition += lineSpacing;

            Label starboard6Label = new Label(controlPosition, labelWidth1, WrapMode.Unbounded);
            starboard6Label.Text = "Starboard 6";
            mControls.Add(starboard6Label);
            CarrierStarboard6Selector = new Selector(controlPosition
                + new Vector2(Utility.ColinsFont.MeasureString(starboard6Label.Text).X + 9f, -1f), selectorWidth);
            mControls.Add(CarrierStarboard6Selector);
            controlPosition += lineSpacing;


            Label starboard7Label = new Label(controlPosition, labelWidth1, WrapMode.Unbounded);
            starboard7Label.Text = "Starboard 7";
            mControls.Add(starboard7Label);
            CarrierStarboard7Selector = new Selector(controlPosition
                + new Vector2(Utility.ColinsFont.MeasureString(starboard7Label.Text).X + 9f, -1f), selectorWidth);
            mControls.Add(CarrierStarboard7Selector);
            controlPosition += lineSpacing;


            Label starboard8Label = new Label(controlPosition, labelWidth1, WrapMode.Unbounded);
            starboard8Label.Text = "Starboard 8";
            mControls.Add(starboard8Label);
            CarrierStarboard8Selector = new Selector(controlPosition
                + new Vector2(Utility.ColinsFont.MeasureString(starboard8Label.Text).X + 9f, -1f), selectorWidth);
            mControls.Add(CarrierStarboard8Selector);
            controlPosition += lineSpacing;


            Label aft1Label = new Label(controlPosition, labelWidth1, WrapMode.Unbounded);
            aft1Label.Text = "Aft 1";
            mControls.Add(aft1Label);
            CarrierAft1Selector = new Selector(controlPosition
                + new Vector2(Utility.ColinsFont.MeasureString(aft1Label.Text).X + 9f, -1f), selectorWidth);
            mControls.Add(CarrierAft1Selector);
            controlPosition += lineSpacing;


            Label aft2Label = new Label(controlPosition, labelWidth1, WrapMode.Unbounded);
            aft2Label.Text = "Aft 2";
            mControls.Add(aft2Label);
            CarrierAft2Selector = new Selector(controlPosition
                + new Vector2(Utility.ColinsFont.MeasureString(aft2Label.Text).X + 9f, -1f), selectorWidth);
            mControls.Add(CarrierAft2Selector);
            // A gap of 1.2 rows (33.6 pixels) moves the next row from y = 460 to y = 465.6, where
            // both checkboxes sit, with the second offset 180 pixels to the right.
            controlPosition += lineSpacing * 1.2f;

            mPatrolCheckBox = new CheckBox(controlPosition + new Vector2(0f, 0f));
            mPatrolCheckBox.Label = "Patrol Area";
            mControls.Add(mPatrolCheckBox);

            mFightsCheckBox = new CheckBox(controlPosition + new Vector2(180f, 0f));
            mFightsCheckBox.Label = "Engage Other Carriers";
            mControls.Add(mFightsCheckBox);

            // Moves down 50 pixels to y = 515.6. The armor label goes 4 pixels below that, at
            // 519.6, and the slider 20 pixels above it, at (10, 495.6).
            controlPosition += new Vector2(0f, 50f);

            mHealthSliderLabel = new Label(controlPosition + new Vector2(0f, 4f), 1000f, WrapMode.Unbounded);
            mControls.Add(mHealthSliderLabel);
            mHealthSlider = new SliderHor(controlPosition + new Vector2(4f, -20f), 342);
            // 1451 steps is 1500 − 50 + 1, so each step is one percent of armor. A page move is 50
            // steps, or 50 percent.
            mHealthSlider.NumSteps = 1451;
            mHealthSlider.StepsPerPage = 50;
            mHealthSlider.Snap = false;
            mHealthSlider.OnScroll += HealthSliderCallback;
            mControls.Add(mHealthSlider);
            controlPosition += lineSpacing;
            
            // Must run after all controls exist. It touches every selector, the slider and both
            // checkboxes, and it sets the armor label text through HealthSliderCallback.
            PopulateControlsFromData();

            mLoadIsComplete = true;
        }

        /// <summary>
        /// Appends one entry per CarrierConfig value to each selector, in Enum.GetValues order,
        /// then selects the entries that match the held options. Each call appends again, so a
        /// second call would leave every selector with each entry twice.
        /// </summary>
        public void PopulateControlsFromData()
        {
            // The same enum order goes into every selector, so an index into one selector's
            // entries points at the same config in all of them. The selection loop below depends
            // on this.
            foreach (CarrierConfig config in Enum.GetValues(typeof(CarrierConfig)))
            {
                CarrierPortBowSelector.AddSelectionEntry(
                    new SelectionEntry(Mothership.GetConfigDisplayName(config), config));
                CarrierStarboardBowSelector.AddSelectionEntry(
                    new SelectionEntry(Mothership.GetConfigDisplayName(config), config));
                CarrierBow1Selector.AddSelectionEntry(
                    new SelectionEntry(Mothership.GetConfigDisplayName(config), config));
                CarrierBow2Selector.AddSelectionEntry(
                    new SelectionEntry(Mothership.GetConfigDisplayName(config), config));
                CarrierBow3Selector.AddSelectionEntry(
                    new SelectionEntry(Mothership.GetConfigDisplayName(config), config));
                CarrierStarboard1Selector.AddSelectionEntry(
                    new SelectionEntry(Mothership.GetConfigDisplayName(config), config));
                CarrierStarboard2Selector.AddSelectionEntry(
                    new SelectionEntry(Mothership.GetConfigDisplayName(config), config));
                CarrierStarboard3Selector.AddSelectionEntry(
                    new SelectionEntry(Mothership.GetConfigDisplayName(config), config));
                CarrierStarboard4Selector.AddSelectionEntry(
                    new SelectionEntry(Mothership.GetConfigDisplayName(config), config));
                CarrierStarboard5Selector.AddSelectionEntry(
                    new SelectionEntry(Mothership.GetConfigDisplayName(config), config));
                CarrierStarboard6Selector.AddSelectionEntry(
                    new SelectionEntry(Mothership.GetConfigDisplayName(config), config));
                CarrierStarboard7Selector.AddSelectionEntry(
                    new SelectionEntry(Mothership.GetConfigDisplayName(config), config));
                CarrierStarboard8Selector.AddSelectionEntry(
                    new SelectionEntry(Mothership.GetConfigDisplayName(config), config));
                CarrierAft1Selector.AddSelectionEntry(
                    new SelectionEntry(Mothership.GetConfigDisplayName(config), config));
                CarrierAft2Selector.AddSelectionEntry(
                    new SelectionEntry(Mothership.GetConfigDisplayName(config), config));
            }
            {
	            {
                    // Only the port bow selector's entries are scanned, and each index is applied
                    // to whichever selectors' stored value matches that payload. This is correct
                    // only because every selector was filled identically above. A selector whose
                    // stored value matches no entry gets no Select call.
                    for (int i = 0; i < CarrierPortBowSelector.Entries.Count; ++i)
                    {
                        SelectionEntry entry = CarrierPortBowSelector.Entries[i];

                        if ((CarrierConfig)entry.Payload == mTempOptions.CarrierPortBow)
                            CarrierPortBowSelector.Select(i);

                        if ((CarrierConfig)entry.Payload == mTempOptions.CarrierStarboardBow)
                            CarrierStarboardBowSelector.Select(i);

                        if ((CarrierConfig)entry.Payload == mTempOptions.CarrierBow1)
                            CarrierBow1Selector.Select(i);

                        if ((CarrierConfig)entry.Payload == mTempOptions.CarrierBow2)
                            CarrierBow2Selector.Select(i);

                        if ((CarrierConfig)entry.Payload == mTempOptions.CarrierBow3)
                            CarrierBow3Selector.Select(i);

                        if ((CarrierConfig)entry.Payload == mTempOptions.CarrierStarboard1)
                            CarrierStarboard1Selector.Select(i);

                        if ((CarrierConfig)entry.Payload == mTempOptions.CarrierStarboard2)
                            CarrierStarboard2Selector.Select(i);

                        if ((CarrierConfig)entry.Payload == mTempOptions.CarrierStarboard3)
                            CarrierStarboard3Selector.Select(i);

                        if ((CarrierConfig)entry.Payload == mTempOptions.CarrierStarboard4)
                            CarrierStarboard4Selector.Select(i);

                        if ((CarrierConfig)entry.Payload == mTempOptions.CarrierStarboard5)
                            CarrierStarboard5Selector.Select(i);

                        if ((CarrierConfig)entry.Payload == mTempOptions.CarrierStarboard6)
                            CarrierStarboard6Selector.Select(i);

                        if ((CarrierConfig)entry.Payload == mTempOptions.CarrierStarboard7)
                            CarrierStarboard7Selector.Select(i);

                        if ((CarrierConfig)entry.Payload == mTempOptions.CarrierStarboard8)
                            CarrierStarboard8Selector.Select(i);

                        if ((CarrierConfig)entry.Payload == mTempOptions.CarrierAft1)
                            CarrierAft1Selector.Select(i);

                        if ((CarrierConfig)entry.Payload == mTempOptions.CarrierAft2)
                            CarrierAft2Selector.Select(i);
                    }

                    // The inverse of the slider mapping: armor 0.5 gives progress 0, and armor 15
                    // gives progress 1. Calling the callback directly sets the label text and
                    // stores armor again as derived from that progress.
                    mHealthSlider.Progress = Utility.ReRange(mTempOptions.CarrierArmor, 0.5f, 15f, 0f, 1f);
                    HealthSliderCallback(this, new ScrollBarEventArgs(mHealthSlider.Progress));

                    mPatrolCheckBox.State = mTempOptions.CarrierPatrols;
                    mFightsCheckBox.State = mTempOptions.CarrierFightsCarrier;
                }
            }
        }



        /// <summary>
        /// While not ready, the only thing this does is wait for a frame with nothing pressed. Once
        /// ready, controls get the input first, and Escape is checked only when no control reports
        /// that it handled the frame. Escape closes without copying selectors or checkboxes into
        /// the options, but any slider change has already been stored.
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
                    if (control.DoInput(gameTime, keyboardState, bririniaPadState, mouseState))
                        return;
                }

                if (keyboardState.IsKeyDown(Keys.Escape))
                {
                    GimbalGameManager.ScreenManager.RelinquishControl(this, false);
                    return;
                }
            }
            else if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState))
                mReadyForInput = true;
        }

        /// <summary>
        /// Midpoint of the dialog, derived from the same position and size ScreenDraw uses.
        /// </summary>
        private Vector2 Center
        {
            get { return mPosition + mDimensions * 0.5f; }
        }

        /// <summary>
        /// Controls are updated every frame, even while input is still held back by mReadyForInput.
        /// </summary>
        public void ScreenUpdate(GameTime gameTime)
        {
            foreach (IGUIControl control in mControls)
                control.Update(gameTime);
        }

        /// <summary>
        /// Draws back to front inside one sprite batch: backdrop, then the heading, moved 20 pixels
        /// left and 25 pixels up so it overhangs the top-left corner, then the controls, then the
        /// carrier outline at (382, 65) inside the dialog, over any control beneath it.
        /// </summary>
        public void ScreenDraw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            mDialogBackdrop.Draw(spriteBatch, mPosition, mDimensions);
            spriteBatch.Draw(mHeadingTexture, mPosition + new Vector2(-20f, -25f), Color.White);

            foreach (IGUIControl control in mControls)
                control.Draw(gameTime, spriteBatch, mPosition);

            spriteBatch.Draw(mCarrierTexture, mPosition +
		                    new Vector2(382, 65), Color.White);

            spriteBatch.End();
        }

        public void CrashCloseEverything()
        {
        }

        public string MusicTrackName
        {
            get { return null; }
        }

        /// <summary>
        /// The screen holds no sound objects of its own, so there is nothing to stop.
        /// </summary>
        public void StopSounds()
        {
        }

        /// <summary>
        /// Leaves mReadyForInput as it was, so the held-keys check runs again only if
        /// HaltInputCallback cleared it.
        /// </summary>
        public void ScreenWakeUpDudeYoureOn(GameTime gameTime)
        {
        }
    }
}

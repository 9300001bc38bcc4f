/*
 * Runs a modal screen where the player binds input to a vehicle's controllable parts. The
 * constructor places the vehicle in an empty world whose camera is aimed at the grid area, and
 * ScreenLoadContent builds the GUI controls and fills a hidden part selector. After that the
 * screen manager calls ScreenInput, ScreenUpdate and ScreenDraw each frame. Hovering sets the
 * inspected component, and clicking or stepping the selector sets the selected one. ScreenUpdate
 * points the two input pickers at that component's A and B mappings, and edits mark the vehicle
 * dirty. Done, Cancel or Escape relinquish control and raise OnLeave with a rebuilt vehicle.
 */
using Bririnia.Gimbal;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System;
using System.Collections.Generic;



//
// ControlsEditor
//
namespace Bririnia.Gimbal
{
    public sealed class ControlsEditor : IScreen
    {
        public const int NameMaxLength = 32;
        public const int DescMaxLength = 350;

        /// <summary>
        /// Centre of the vehicle grid relative to the dialog's top-left. The constructor adds
        /// mPosition to it to aim the world camera. The scroll-wheel test in ScreenInput uses it
        /// without that offset, directly against screen mouse coordinates.
        /// </summary>
        Vector2 mGridCenter = new Vector2(758, 170);

        private Vector2 mPosition;
        private Vector2 mDimensions;
        private SpriteFont mFont;

        private List<IGUIControl> mControls;

        private Texture2D mHeadingTexture;
        private StretchyBox mDialogBackdrop;
        private Texture2D mGridBackdropTexture;
        private Texture2D mSelectedOverlayDirTexture;
        /// <summary>
        /// Only Chilling and InspectingVehiclePart are assigned in this class. The draw code also
        /// tests DraggingPart and PickingLink.
        /// </summary>
        private DesignerState mState;
        private Vehicle mVehicle;
        private World mWorld;
        private Texture2D mSoftwareStandInTexture;
        private Texture2D mSoftwareStandInSelectedTexture;

        /// <summary>
        /// Component under the mouse on the latest hover pass, or null. It takes priority over the
        /// selected component for the labels and pickers.
        /// </summary>
        private Component mInspectedGridComponent;
        /// <summary>
        /// Component chosen by a click or by the part selector. The pickers edit it while nothing
        /// is hovered, and null means the vehicle has no controllable parts to show.
        /// </summary>
        private Component mSelectedGridComponent;
        /// <summary>
        /// Latched when a left press selects a part. While it is set, hover detection and Ctrl+S
        /// are skipped until the button is released.
        /// </summary>
        private bool mCaughtDownClickOnComponent;


        /// <summary>
        /// Cleared in the constructor and by a successful save, and set by picker edits and
        /// RefreshVehicle. Done, Escape and the save-failure check all branch on it.
        /// </summary>
        private bool mSaveIsDirty;
        /// <summary>
        /// Becomes true after the first successful save and is passed out in
        /// LeaveDesignerEventArgs.
        /// </summary>
        private bool mVehicleChanged;
        /// <summary>
        /// Guid reported on leave. It starts as the vehicle's guid and is reread from the vehicle
        /// after each save.
        /// </summary>
        private Guid mDoneEditingVehicleGuid;


        /// <summary>
        /// Snapshot of the vehicle's software components taken in RefreshVehicle. A list index
        /// decides the icon's screen slot through PositionForSoftware, so hit tests and drawing
        /// must use the same list.
        /// </summary>
        private List<Component> mSoftwareList;

        private bool mLoadIsComplete;
        /// <summary>
        /// Set after a successful Done-save. Every later ScreenInput call relinquishes control and
        /// fires the leave event before anything else.
        /// </summary>
        private bool mFlagForExit;
        /// <summary>
        /// Cleared by HaltInputCallback. ScreenInput sets it again only once no key or button is
        /// held, so a key used for one action is not read again on the next frame.
        /// </summary>
        private bool mReadyForInput;

        private event BasicEventCallback mOnLeaveEvent;

        /// <summary>
        /// Previous-frame states for edge-detecting arrow keys and measuring scroll-wheel deltas.
        /// They are stored only at the end of a full input pass, so frames where a control consumed
        /// input leave them unchanged.
        /// </summary>
        private MouseState mLastMouseState;
        private KeyboardState mLastKeyboardState;

        /// <summary>
        /// Mouse position mapped into world space through the inverted camera transform, used for
        /// hit-testing vehicle parts.
        /// </summary>
        private Vector2 mMouseWorldCoords;


        /// <summary>
        /// Draws the thin connector lines from a software icon to that software's position on the
        /// vehicle.
        /// </summary>
        LINE mVirtualPositionLine;



        private Label mNameLabel;
        private Label mDescLabel;


        /// <summary>
        /// Kept hidden and used only as a cursor over the parts that have function A or B. The
        /// prev/next buttons, arrow keys, O key and scroll wheel step it, and its OnChange writes
        /// mSelectedGridComponent.
        /// </summary>
        private Selector mPartSelector;

        /// <summary>
        /// Each frame ScreenUpdate rebinds these to the target component's own mappings and shows
        /// only those whose function has a description.
        /// </summary>
        private InputPicker mAPicker;
        private InputPicker mBPicker;

        private SimpleImageButton mPrevButton;
        private SimpleImageButton mNextButton;


        /// <summary>
        /// Handlers receive a LeaveDesignerEventArgs built by FireLeaveEvent.
        /// </summary>
        public event BasicEventCallback OnLeave
        {
            add { mOnLeaveEvent = value; }
            remove { mOnLeaveEvent -= value; }
        }


        /// <summary>
        /// Throws ArgumentException for a null vehicle. Otherwise it gives the vehicle a new owner
        /// on the empty world's team A. A vehicle with a core component is introduced into that
        /// world at the origin with zero angle, so the editor view shows it upright.
        /// </summary>
        public ControlsEditor(Vehicle vehicle)
            :
            base()
        {

            mDimensions = new Vector2(884, 416);
            // Centres the dialog on screen. For example, with a screen centre of (640, 360),
            // mPosition becomes (640 - 442, 360 - 208) = (198, 152).
            mPosition = Utility.ScreenCenter - mDimensions / 2f;
            mDialogBackdrop = new StretchyBox("window_box");




            if (vehicle == null)
            {
                throw new ArgumentException("Cannot pass NULL as vehicle for controls editor. We need a vehicle to edit.");
            }

            mVehicle = vehicle;
            mWorld = new EmptyWorld(null, Maps.Empty);
            mWorld.Camera.ScreenCenter = mGridCenter + mPosition;
            mWorld.Camera.ForceZoom(0.8f);
            mVehicle.OwnerPlayer = new Player(mWorld.TeamA);
            if(mVehicle.CoreComponent != null)
            {

                mVehicle.IntroduceToWorld(mWorld);
                mVehicle.CoreComponent.Physics.Position = Vector2.Zero;
                mVehicle.CoreComponent.Physics.Angle = 0;
            }

            // RefreshVehicle must run before any input because it fills mSoftwareList, which hit
            // tests and drawing index into.
            RefreshVehicle();

            // Resets the dirty flag that RefreshVehicle just set, so opening the editor alone does
            // not count as an unsaved change.
            mSaveIsDirty = false;

            if (vehicle != null)
            {
                mDoneEditingVehicleGuid = vehicle.VehicleGuid;
            }

            mVirtualPositionLine = new LINE("link_line", false);
            mVirtualPositionLine.LoadContent();

            mControls = new List<IGUIControl>();
        }






        /// <summary>
        /// Loaded in the background behind a LightLoadingScreen. ShowsThrough lets the screens
        /// below keep drawing around the dialog.
        /// </summary>
        public bool LoadAsynchronously { get { return true; } }
        public IScreen LoadingScreen { get { return new LightLoadingScreen(this); } }
        public bool LoadIsComplete { get { return mLoadIsComplete; } }
        public bool ShowsThrough { get { return true; } }
        public bool ShowsMouse { get { return true; } }


        /// <summary>
        /// Loads textures and builds every control. Positions are relative to the dialog's top-left
        /// because ScreenDraw passes mPosition as the draw offset. mLoadIsComplete is set last so
        /// the loader sees completion only after all controls exist.
        /// </summary>
        public void ScreenLoadContent()
        {
            mFont = Utility.LoadFont("colinsfont");
            mDialogBackdrop.LoadContent();


            mHeadingTexture = Utility.LoadTexture("heading_controls");
            mGridBackdropTexture = Utility.LoadTexture("controls_grid_backdrop");


            mSoftwareStandInTexture = Utility.LoadTexture("designer_software_standin");
            mSoftwareStandInSelectedTexture = Utility.LoadTexture("designer_software_standin_selected");
            mSelectedOverlayDirTexture = Utility.LoadTexture("designer_selected_dir");


            float dialog_width = mDimensions.X;
            float dialog_height = mDimensions.Y;

            Vector2 base_button_dimensions = new Vector2(50, 10);

            // With the 884x416 dialog, Cancel sits at (734, 411) and Done at (844, 411), along the
            // bottom edge.
            Button cancel_button = new Button(new Vector2(dialog_width - 150, dialog_height - 5), base_button_dimensions);
            cancel_button.OnClick += CancelButtonCallback;
            cancel_button.Label = "Cancel";
            cancel_button.SoundName = "bink_low";

            Button done_button = new Button(new Vector2(dialog_width - 40, dialog_height - 5), base_button_dimensions);
            done_button.OnClick += DoneButtonCallback;
            done_button.Label = "Done";

            mPrevButton = new SimpleImageButton(new Vector2(16, 156), true, "controls_prev", new Color(255, 255, 0));
            mPrevButton.OnClick += PrevButtonCallback;
            // Firing on the press rather than the release makes each click step the selector
            // immediately.
            mPrevButton.FireOnDownClick = true;
            mNextButton = new SimpleImageButton(new Vector2(558, 157), true, "controls_next", new Color(255, 255, 0));
            mNextButton.OnClick += NextButtonCallback;
            mNextButton.FireOnDownClick = true;


            mNameLabel = new Label(new Vector2(77, 64), 320, WrapMode.WindowBound, "moirebold", new Color(103, 230, 241));
            mNameLabel.Text = "";

            mDescLabel = new Label(new Vector2(92, 102), 420, WrapMode.MultiLine, "colinsfont", new Microsoft.Xna.Framework.Graphics.Color(255, 255, 255));
            mDescLabel.Text = "";


            mAPicker = new InputPicker(new Vector2(216, 279), true);
            // Placeholder mappings; ScreenUpdate swaps in the target component's real mappings
            // before the pickers are shown.
            mAPicker.InputMapping = new InputMapping("Function A");
            mAPicker.OnDone += InputPickerCallback;
            mBPicker = new InputPicker(new Vector2(216, 315), true);
            mBPicker.InputMapping = new InputMapping("Function B");
            mBPicker.OnDone += InputPickerCallback;




            // mSelectedGridComponent is set only through PartSelectorCallback or a click in
            // ScreenInput. If RefreshPartSelector adds no entries, it stays null and ScreenUpdate
            // shows the no-controllable-components text.
            mPartSelector = new Selector(new Vector2(400, 0), 292);
            mPartSelector.OnChange += PartSelectorCallback;
            mPartSelector.Hide = true;
            RefreshPartSelector();
            mPartSelector.Select(0);




            // ScreenInput re-sorts this list with GUIControlComparer every input pass, so both
            // input priority and draw order follow that sort rather than this insertion order.
            mControls.Add(cancel_button);
            mControls.Add(done_button);

            mControls.Add(mPrevButton);
            mControls.Add(mNextButton);

            mControls.Add(mNameLabel);
            mControls.Add(mDescLabel);

            mControls.Add(mAPicker);
            mControls.Add(mBPicker);


            mControls.Add(mPartSelector);



            mLoadIsComplete = true;
        }


        /// <summary>
        /// Suspends ScreenInput until every key and mouse button is released. Other callbacks use
        /// it after saving or opening a dialog.
        /// </summary>
        public void HaltInputCallback(object sender, EventArgs e)
        {
            mReadyForInput = false;
        }

        /// <summary>
        /// Any completed picker edit counts as an unsaved change. Halting input stops the key that
        /// was just bound from also acting as a command on the next frame.
        /// </summary>
        public void InputPickerCallback(object sender, EventArgs e)
        {
            mSaveIsDirty = true;
            HaltInputCallback(sender, e);
        }

        /// <summary>
        /// Unsaved changes go through the save-then-leave path. Otherwise the screen leaves at once
        /// without saving.
        /// </summary>
        public void DoneButtonCallback(object sender, EventArgs e)
        {
            if (mSaveIsDirty)
            {
                DoneAndAcceptSaveCallback(sender, e);
                // Runs after DoneAndAcceptSaveCallback, which may have pushed a confirmation
                // dialog, so input stays suspended until everything is released.
                HaltInputCallback(this, new EventArgs());
                return;
            }

            GimbalGameManager.ScreenManager.RelinquishControl(this, false);
            FireLeaveEvent();
        }

        public void CancelButtonCallback(object sender, EventArgs e)
        {
            GimbalGameManager.ScreenManager.RelinquishControl(this, false);
            FireLeaveEvent();
        }


        /// <summary>
        /// Tries to save, then uses mSaveIsDirty to detect failure, because SaveButtonCallback
        /// leaves it set when the save throws. On failure with a core component, a Yes/No dialog
        /// offers to leave anyway through AcceptLeaveCallback. Otherwise the screen relinquishes,
        /// sets mFlagForExit and fires the leave event.
        /// </summary>
        public void DoneAndAcceptSaveCallback(object sender, EventArgs e)
        {
            SaveButtonCallback(this, new EventArgs());
            if (mSaveIsDirty && mVehicle.CoreComponent != null)
            {
                ConfirmationDialog failedDialog = new ConfirmationDialog("Your vehicle could not be saved.\nAre you sure you want to leave?", "Yes", "No");
                failedDialog.OnAccept += new BasicEventCallback(AcceptLeaveCallback);
                GimbalGameManager.ScreenManager.PushScreen(failedDialog);
                return;
            }
            GimbalGameManager.ScreenManager.RelinquishControl(this, false);
            mFlagForExit = true;
            FireLeaveEvent();
        }

        public void AcceptLeaveCallback(object sender, EventArgs e)
        {
            GimbalGameManager.ScreenManager.RelinquishControl(this, false);
            FireLeaveEvent();
        }



        public void UnselectedCallback(object sender, EventArgs e)
        {
            mState = DesignerState.Chilling;
        }

        /// <summary>
        /// The payload is the Component that RefreshPartSelector stored in the entry.
        /// </summary>
        public void PartSelectorCallback(object sender, EventArgs e)
        {
            mSelectedGridComponent = (Component)((SelectorEventArgs)e).Entry.Payload;
        }

        public void PrevButtonCallback(object sender, EventArgs e)
        {
            mPartSelector.StepLeft();
        }
        public void NextButtonCallback(object sender, EventArgs e)
        {
            mPartSelector.StepRight();
        }

        /// <summary>
        /// Saves only a vehicle with a core component; otherwise, or when anything in the save
        /// throws, it calls AuditDesign and leaves the dirty flag set. A stock design is first
        /// renamed to whatever Utility.DodgeName returns for the names of all flyable cached
        /// vehicles. The author name and ID come from the client options.
        /// </summary>
        public void SaveButtonCallback(object sender, EventArgs e)
        {
            if (mVehicle != null && mVehicle.CoreComponent != null)
            {
                try
                {
                    if (mVehicle.IsStockDesign)
                    {
                        List<string> neighborNames = new List<string>();
                        foreach (Vehicle v in GimbalGameManager.VehicleCache.GetAllFlyableVehicles())
                        {
                            neighborNames.Add(v.VehicleName);
                        }

                        mVehicle.VehicleName = Utility.DodgeName(mVehicle.VehicleName, neighborNames);
                    }

                    mVehicle.VehicleAuthorName = GimbalGameManager.ClientOptions.PlayerName;
                    mVehicle.VehicleAuthorID = GimbalGameManager.ClientOptions.SerialNumber;
                    // Clears the cached-only mark before SaveVehicle, so the vehicle is written as
                    // a saved design.
                    mVehicle.IsCachedOnly = false;
                    GimbalGameManager.VehicleCache.SaveVehicle(mVehicle);
                    mSaveIsDirty = false;
                    mVehicleChanged = true;
                    mDoneEditingVehicleGuid = mVehicle.VehicleGuid;
                    // A successful save clears dirty, records the change and the vehicle's guid
                    // for the leave event, and halts input so a held Ctrl+S does not save again.
                    HaltInputCallback(this, new EventArgs());
                }
                catch (Exception)
                {
                    mVehicle.AuditDesign();
                }
            }
            else mVehicle.AuditDesign();
        }

        /// <summary>
        /// Re-audits the design when the vehicle has a core component and does nothing otherwise.
        /// </summary>
        public void DoneSavingCallback(object sender, EventArgs e)
        {
            if (mVehicle.CoreComponent != null)
            {
                mVehicle.AuditDesign();
            }
        }



        private void FireLeaveEvent()
        {
            if (mOnLeaveEvent != null)
            {
                // Sends the final guid, the result of mVehicle.DuplicateMeFromBluePrints(false)
                // and whether any save succeeded.
                mOnLeaveEvent(this, new LeaveDesignerEventArgs(mDoneEditingVehicleGuid, mVehicle.DuplicateMeFromBluePrints(false), mVehicleChanged));
            }
        }

        /// <summary>
        /// Recomputes the vehicle's derived state for the editor. It solidifies stats, runs one
        /// core update with a default GameTime, which has zero elapsed time, snapshots the software
        /// list and cleans up the vehicle's tooltips. It marks the save dirty, so callers that have
        /// changed nothing must clear the flag themselves.
        /// </summary>
        private void RefreshVehicle()
        {
            mVehicle.SolidifyStats();
            if (mVehicle.CoreComponent != null)
            {
                mVehicle.CoreComponent.Update(new GameTime());
            }
            mSoftwareList = mVehicle.SoftwareList;
            GimbalGameManager.ToolTipDatabase.CleanupVehicleToolTips(mVehicle);
            mSaveIsDirty = true;
        }

        /// <summary>
        /// Rebuilds the selector from FlatComponentList in that list's order. A component is listed
        /// only if it is not the core and at least one of its function descriptions is non-empty.
        /// These are the same components for which ScreenUpdate would show a picker.
        /// </summary>
        private void RefreshPartSelector()
        {
            List<Component> flatList = mVehicle.FlatComponentList;
            mPartSelector.Clear();

            foreach (Component c in flatList)
            {
                if (!c.IsCoreComponent)
                {
                    if (!String.IsNullOrEmpty(c.StaticData.DescFunctionA) ||
                        !String.IsNullOrEmpty(c.StaticData.DescFunctionB))
                    {
                        mPartSelector.AddSelectionEntry(new SelectionEntry(c.StaticData.DisplayName, c));
                    }
                }
            }
        }





        /// <summary>
        /// Runs a fixed order each frame: pending exit, then mouse-to-world mapping, GUI controls,
        /// Escape, arrow keys, hover and click, button release, Ctrl+S, the O key and the scroll
        /// wheel. The previous states are stored last. Any control that returns true from DoInput
        /// ends the pass there. While input is halted, the method only waits for all keys and
        /// buttons to be up.
        /// </summary>
        public void ScreenInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
        {
            if (mFlagForExit)
            {
                GimbalGameManager.ScreenManager.RelinquishControl(this, false);
                FireLeaveEvent();
                return;
            }

            if (mReadyForInput)
            {
                mMouseWorldCoords = Vector2.Transform(new Vector2(mouseState.X, mouseState.Y), mWorld.Camera.GetInvertedCameraTransform(0));
                // After sorting, only mControls[0] is asked whether it hogs input. A hogging
                // control receives input alone, and the rest of the pass is skipped.
                mControls.Sort(new GUIControlComparer());

                if (mControls[0].WantsToHogInput)
                {
                    mControls[0].DoInput(gameTime, keyboardState, bririniaPadState, mouseState);
                    return;
                }
                else foreach (IGUIControl c in mControls)
                    {
                        if (c.DoInput(gameTime, keyboardState, bririniaPadState, mouseState)) return;
                    }

                // Escape is checked by level, not by edge. With unsaved changes it opens a Yes/No
                // dialog and halts input, so the held key cannot open a second dialog.
                if (keyboardState.IsKeyDown(Keys.Escape))
                {
                    if (mSaveIsDirty)
                    {
                        ConfirmationDialog confirmationDialog = new ConfirmationDialog("You have unsaved changes.\nAre you sure you want to leave?", "Yes", "No");
                        confirmationDialog.OnAccept += new BasicEventCallback(AcceptLeaveCallback);
                        GimbalGameManager.ScreenManager.PushScreen(confirmationDialog);
                        HaltInputCallback(this, new EventArgs());
                        return;
                    }
                    else
                    {
                        GimbalGameManager.ScreenManager.RelinquishControl(this, false);
                        FireLeaveEvent();
                    }





                }

                // Edge detection: a step happens only on the frame the key goes from up to down,
                // so holding Up or Left steps once.
                if (mLastKeyboardState.IsKeyUp(Keys.Up) && keyboardState.IsKeyDown(Keys.Up)
                    || mLastKeyboardState.IsKeyUp(Keys.Left) && keyboardState.IsKeyDown(Keys.Left))
                {
                    mPartSelector.StepLeft();
                }

                if (mLastKeyboardState.IsKeyUp(Keys.Down) && keyboardState.IsKeyDown(Keys.Down)
                    || mLastKeyboardState.IsKeyUp(Keys.Right) && keyboardState.IsKeyDown(Keys.Right))
                {
                    mPartSelector.StepRight();
                }

                // Hover detection runs only while no click is latched. Software icons are tested
                // first in screen space. If none is hit, the core hit-tests mMouseWorldCoords,
                // also given the selected component, and writes the hit into
                // mInspectedGridComponent.
                if (mState == DesignerState.Chilling
                    || mState == DesignerState.InspectingVehiclePart)
                {
                    if (!mCaughtDownClickOnComponent)
                    {
                        Component software_contact = CheckSoftwareForMouseOver(mouseState);

                        if (software_contact == null)
                        {
                            if (mVehicle.CoreComponent != null)
                            {
                                mVehicle.CoreComponent.CheckSpotForHit(mMouseWorldCoords, mSelectedGridComponent, out mInspectedGridComponent);
                            }
                        }
                        else
                        {
                            mInspectedGridComponent = software_contact;
                        }

                        if (mInspectedGridComponent != null)
                        {
                            // Hovering a missile redirects to its ParentAttachment, so the mount
                            // rather than the missile is inspected and selected.
                            if (mInspectedGridComponent.IsMissile)
                            {
                                mInspectedGridComponent = mInspectedGridComponent.ParentAttachment;
                            }
                        }
                        if (mInspectedGridComponent != null)
                        {
                            mState = DesignerState.InspectingVehiclePart;
                            // A left press on a non-core part selects it and searches the selector
                            // entries for the same component. If the part has no entry, the
                            // selector's position stays unchanged while mSelectedGridComponent
                            // still changes.
                            if (mouseState.LeftButton == ButtonState.Pressed && !mInspectedGridComponent.IsCoreComponent)
                            {
                                mSelectedGridComponent = mInspectedGridComponent;
                                for (int i = 0; i < mPartSelector.Entries.Count; i++)
                                {
                                    SelectionEntry entry = (SelectionEntry)mPartSelector.Entries[i];
                                    if (entry.Payload == mSelectedGridComponent)
                                    {
                                        mPartSelector.Select(i);
                                        break;
                                    }
                                }
                                mCaughtDownClickOnComponent = true;
                            }
                        }
                        else mState = DesignerState.Chilling;


                    }
                }


                // Releasing the left button unlatches the click so hovering resumes on the next
                // pass.
                if (mCaughtDownClickOnComponent && mouseState.LeftButton == ButtonState.Released)
                {
                    mCaughtDownClickOnComponent = false;
                }

                if (mState == DesignerState.InspectingVehiclePart
                    || mState == DesignerState.Chilling)
                {
                    if (!mCaughtDownClickOnComponent)
                    {
                        // Ctrl+S saves only when something is dirty, but halts input either way so
                        // the held combination does not repeat each frame.
                        if (keyboardState.IsKeyDown(Keys.S))
                        {
                            if (keyboardState.IsKeyDown(Keys.LeftControl) || keyboardState.IsKeyDown(Keys.RightControl))
                            {
                                if (mSaveIsDirty)
                                {
                                    SaveButtonCallback(this, new EventArgs());
                                }
                                HaltInputCallback(this, new EventArgs());
                            }
                        }
                    }
                }


                // Unlike the arrow keys this is level-triggered, so holding O steps right once on
                // every full input pass.
                if (keyboardState.IsKeyDown(Keys.O))
                {
                    mPartSelector.StepRight();
                }


                // The scroll wheel counts only over a 512x512 square centred on mGridCenter in
                // screen coordinates. Each 120 units of wheel delta is one step: up steps left,
                // down steps right. A delta of 240 gives two steps, while a partial delta such as
                // 60 gives zero, and it is lost because the last mouse state is updated anyway.
                if (mState != DesignerState.DraggingPart)
                {
                    if (Utility.PointIsInRect(
                        new Vector2(mouseState.X, mouseState.Y),
                        mGridCenter - new Vector2(256, 256),
                        new Vector2(512, 512)))
                    {
                        if (mouseState.ScrollWheelValue > mLastMouseState.ScrollWheelValue)
                        {
                            int ticks = (mouseState.ScrollWheelValue - mLastMouseState.ScrollWheelValue) / 120;
                            for (int i = 0; i < ticks; i++)
                            {
                                mPartSelector.StepLeft();
                            }
                        }
                        else if (mouseState.ScrollWheelValue < mLastMouseState.ScrollWheelValue)
                        {
                            int ticks = (mLastMouseState.ScrollWheelValue - mouseState.ScrollWheelValue) / 120;
                            for (int i = 0; i < ticks; i++)
                            {
                                mPartSelector.StepRight();
                            }
                        }
                    }
                }


                mLastMouseState = mouseState;
                mLastKeyboardState = keyboardState;
            }

            else if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState)
               && !mReadyForInput)
            {
                mReadyForInput = true;
            }
        }


        /// <summary>
        /// Lays software icons out in rows of 17, running left and upward from an anchor at the
        /// grid centre plus (100, -175) on screen. Each step is -29 pixels. For example, index 18
        /// is row 1, column 1, so it sits at anchor + (-29, -29).
        /// </summary>
        private Vector2 PositionForSoftware(int i)
        {
            Vector2 fountain = mGridCenter + mPosition + new Vector2(100, -175);
            int per_row = 17;
            float spacing = -29;
            int row = i / per_row;
            int col = i % per_row;


            return fountain + new Vector2(col * spacing, row * spacing);
        }
        /// <summary>
        /// Hit-tests the 32x32 box at each icon's slot. With hitBuffer at 0 the box is exact, and
        /// the first icon in list order that contains the mouse wins.
        /// </summary>
        private Component CheckSoftwareForMouseOver(MouseState mouseState)
        {
            float hitBuffer = 0;
            float objectSize = 32;

            for (int i = 0; i < mSoftwareList.Count; i++)
            {
                Vector2 pos = PositionForSoftware(i);
                if (Utility.RectangleTest(pos - new Vector2(hitBuffer / 2, hitBuffer / 2),
                    new Vector2(objectSize + hitBuffer, objectSize + hitBuffer),
                    new Vector2(mouseState.X, mouseState.Y))) return mSoftwareList[i];
            }

            return null;
        }

        /// <summary>
        /// Linear search by reference that returns -99 when the component is not in mSoftwareList.
        /// </summary>
        private int GetSoftwareIndex(Component software)
        {
            for (int i = 0; i < mSoftwareList.Count; i++)
            {
                if (mSoftwareList[i] == software)
                {
                    return i;
                }
            }
            return -99;
        }


        private Vector2 Center { get { return mPosition + mDimensions / 2; } }
        /// <summary>
        /// Chooses what the labels and pickers show. A null selection shows the
        /// no-controllable-components text and greys both step buttons, even while hovering.
        /// Otherwise the inspected part wins in InspectingVehiclePart, and the selected part is
        /// used in Chilling.
        /// </summary>
        public void ScreenUpdate(GameTime gameTime)
        {

            Component targetComponent = null;

            if (mSelectedGridComponent == null)
            {
                mNameLabel.Text = "";
                mDescLabel.Text = "Your design lacks any controllable components. You should probably return to the drawing board.";
                mPrevButton.GreyOut = true;
                mNextButton.GreyOut = true;
            }
            else if (mState == DesignerState.InspectingVehiclePart)
            {
                mNameLabel.Text = mInspectedGridComponent.StaticData.DisplayName;
                mDescLabel.Text = mInspectedGridComponent.StaticData.Description;
                targetComponent = mInspectedGridComponent;
            }
            else if (mState == DesignerState.Chilling)
            {
                mNameLabel.Text = mSelectedGridComponent.StaticData.DisplayName;
                mDescLabel.Text = mSelectedGridComponent.StaticData.Description;
                targetComponent = mSelectedGridComponent;
            }

            // Pickers start hidden every frame. Each is shown only when the target's matching
            // function description is non-empty, and that description is written into the bound
            // mapping's Name.
            mAPicker.Hide = true;
            mBPicker.Hide = true;

            if (targetComponent != null)
            {
                mAPicker.InputMapping = targetComponent.InputMappingA;
                mBPicker.InputMapping = targetComponent.InputMappingB;

                if (!String.IsNullOrEmpty(targetComponent.StaticData.DescFunctionA))
                {
                    mAPicker.InputMapping.Name = targetComponent.StaticData.DescFunctionA;
                    mAPicker.Hide = false;
                }
                if (!String.IsNullOrEmpty(targetComponent.StaticData.DescFunctionB))
                {
                    mBPicker.InputMapping.Name = targetComponent.StaticData.DescFunctionB;
                    mBPicker.Hide = false;
                }


            }

            foreach (IGUIControl c in mControls)
            {
                c.Update(gameTime);
            }

            // Component caches are cleared after the controls update, which repeats every frame.
            if (mVehicle.CoreComponent != null)
            {
                mVehicle.CoreComponent.ClearCacheRecursive();
            }
            if (mSelectedGridComponent != null)
            {
                mSelectedGridComponent.ClearCacheRecursive();
            }
        }

        /// <summary>
        /// Draws four sprite batches in order. The first draws the dialog and controls in screen
        /// space, and the second draws the vehicle and part highlights through the world camera.
        /// The third draws the row of software icons in screen space. The last draws the connectors
        /// and selection overlay after mapping world positions to the screen by hand.
        /// </summary>
        public void ScreenDraw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            GraphicsDevice graphics_device = GimbalGameManager.GraphicsDevice;

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            mDialogBackdrop.Draw(spriteBatch, mPosition, mDimensions);

            spriteBatch.Draw(mHeadingTexture, mPosition + new Vector2(-20, -25), Color.White);

            if (GimbalGameManager.ClientOptions.DebugMode)
            {
                spriteBatch.DrawString(Utility.ColinsFont, mState.ToString(), new Vector2(4, 0), Color.White);
                if (mSelectedGridComponent != null)
                {
                    spriteBatch.DrawString(Utility.ColinsFont, "mSelectedGridComponent=" + mSelectedGridComponent.ToString(), new Vector2(4, 15), Color.White);
                }
                if (mInspectedGridComponent != null)
                {
                    spriteBatch.DrawString(Utility.ColinsFont, "mInspectedGridComponent=" + mInspectedGridComponent.ToString(), new Vector2(4, 30), Color.White);
                }
            }


            foreach (IGUIControl c in mControls)
            {
                // Every control except a ComponentLinker is drawn, offset by the dialog position.
                if (!(c is ComponentLinker)) c.Draw(gameTime, spriteBatch, mPosition);
            }

            spriteBatch.End();

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, mWorld.Camera.GetCameraTransform(0));

            Color underColor = new Color(255, 255, 255, 255);
            Color overColor = new Color(255, 255, 255, 255);
            Color filter = new Color(0, 0, 0, 0);

            if (mVehicle.CoreComponent != null)
            {
                mVehicle.CoreComponent.DrawAllForEditor(spriteBatch, overColor, filter, false);
            }

            // ScreenInput enters InspectingVehiclePart only with a non-null
            // mInspectedGridComponent, so the hovered part is safe to draw here with its aura on
            // top of the vehicle.
            if (mState == DesignerState.InspectingVehiclePart)
            {
                mInspectedGridComponent.DrawAura(gameTime, spriteBatch, underColor);
                mInspectedGridComponent.DrawAllForEditor(spriteBatch, overColor, filter, false);
            }

            if (mSelectedGridComponent != null)
            {
                // Dims the selected part's aura to alpha 130 while another part is being hovered.
                if (mState == DesignerState.InspectingVehiclePart)
                {
                    underColor = new Color(255, 255, 255, 130);
                }
                if (mState == DesignerState.DraggingPart)
                {
                    overColor = new Color(190, 240, 255, 110);
                    filter = new Color(0, 0, 0, 0);
                }


                mSelectedGridComponent.DrawAura(gameTime, spriteBatch, underColor);
                // A non-core selected part is redrawn through MultiplyAlpha-adjusted colours
                // (factors 0.1 and 0.6), while the core is redrawn with the plain colours.
                if (!mSelectedGridComponent.IsCoreComponent)
                {
                    mSelectedGridComponent.DrawAllForEditor(spriteBatch, Utility.MultiplyAlpha(overColor, 0.1f), Utility.MultiplyAlpha(filter, 0.6f), false);
                }
                else mSelectedGridComponent.DrawAllForEditor(spriteBatch, overColor, filter, false);
            }



            spriteBatch.End();

            //post-vehicle shit


            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            // Every software icon is drawn, except the selected one while dragging. The icon gets
            // a full highlight when it is hovered, or when it is selected while nothing is hovered
            // or a link is being picked. A selected icon gets a faint highlight, alpha 130, while
            // something else is hovered, and all others are drawn plain.
            for (int i = 0; i < mSoftwareList.Count; i++)
            {
                Component software = mSoftwareList[i];
                if (software != mSelectedGridComponent || mState != DesignerState.DraggingPart)
                {
                    if ((software == mSelectedGridComponent && (mInspectedGridComponent == null || mState == DesignerState.PickingLink)) || software == mInspectedGridComponent)
                    {
                        spriteBatch.Draw(mSoftwareStandInTexture, PositionForSoftware(i), Color.White);
                        spriteBatch.Draw(mSoftwareStandInSelectedTexture, PositionForSoftware(i), Color.White);
                    }
                    else if (software == mSelectedGridComponent)
                    {
                        spriteBatch.Draw(mSoftwareStandInTexture, PositionForSoftware(i), Color.White);
                        spriteBatch.Draw(mSoftwareStandInSelectedTexture, PositionForSoftware(i), new Color(255, 255, 255, 130));
                    }
                    else
                    {
                        spriteBatch.Draw(mSoftwareStandInTexture, PositionForSoftware(i), Color.White);
                    }

                }
            }


            spriteBatch.End();

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);


            // For the hovered software, or the selected one when nothing is hovered, draws two
            // faint lines from its world position to points (10, 4) and (26, 26) inside its icon
            // slot. It also draws a 0.3-scale icon centred on origin (16, 16) at that world
            // position.
            for (int i = 0; i < mSoftwareList.Count; i++)
            {
                Component software = mSoftwareList[i];
                if (software == mInspectedGridComponent || (software == mSelectedGridComponent && mInspectedGridComponent == null))
                {
                    Vector2 pos = Vector2.Transform(software.AbsolutePosition, mWorld.Camera.GetCameraTransform(0));
                    Vector2 pos2 = PositionForSoftware(i) + new Vector2(10, 4);
                    Vector2 pos3 = PositionForSoftware(i) + new Vector2(26, 26);

                    mVirtualPositionLine.Draw(spriteBatch, pos, pos2, 0.5f, new Color(255, 255, 255, 100));
                    mVirtualPositionLine.Draw(spriteBatch, pos, pos3, 0.5f, new Color(255, 255, 255, 100));
                    spriteBatch.Draw(mSoftwareStandInTexture, pos, null, Color.White, 0.0f, new Vector2(16, 16), 0.3f, SpriteEffects.None, 0);


                }
            }
            Color overBorderColor = new Color(3, 255, 110);
            Color underBorderColor = new Color(3, 255, 110);
            if (mSelectedGridComponent != null)
            {
                // The selected part's world position is mapped to the screen and snapped. A
                // non-software part then gets the direction overlay, rotated by its absolute angle
                // around origin (64, 64).
                Vector2 pos = Vector2.Transform(mSelectedGridComponent.AbsolutePosition, mWorld.Camera.GetCameraTransform(0));
                pos = Utility.Snap(pos);

                if (!(mSelectedGridComponent is BaseSoftwareComponent))
                {
                    spriteBatch.Draw(mSelectedOverlayDirTexture, pos, null, overBorderColor, mSelectedGridComponent.AbsoluteAngle, new Vector2(64, 64), 1f, SpriteEffects.None, 0);
                }
            }
            if (GimbalGameManager.ClientOptions.DebugMode)
            {
                // In debug mode this shows the ID of the hovered part, or else the selected part.
                if (mState == DesignerState.InspectingVehiclePart)
                {
                    spriteBatch.DrawString(Utility.ColinsFont, "Component ID:" + mInspectedGridComponent.ComponentID.ToString(), new Vector2(400, 0), Color.White);
                }
                else if (mSelectedGridComponent != null)
                {
                    spriteBatch.DrawString(Utility.ColinsFont, "Component ID:" + mSelectedGridComponent.ComponentID.ToString(), new Vector2(400, 0), Color.White);
                }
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

        public void StopSounds() { }
        public void ScreenWakeUpDudeYoureOn(GameTime gameTime) { }
    }
}

/*
 * Runs the vehicle designer, where the player drags parts from a parts bin onto a grid, mounts
 * them on a tree rooted at a core component, tunes per-part settings, and saves or flight-tests
 * the design. The vehicle lives in a private EmptyWorld whose camera maps world units onto the
 * grid. ScreenInput drives a state machine held in mState, ScreenUpdate fills labels and toggles
 * controls for the component that state points at, and ScreenDraw renders UI, parts and overlays
 * in separate sprite batches. Successful mounts, removals, moves and rotations end with
 * RefreshVehicle and RefreshPartSelector. ScreenLoadContent must run before input, update or draw,
 * since it creates every control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// For letting user compose a Vehicle out of parts.  This screen must always get INPUT FROM MOUSE.
    /// </summary>
    public sealed class DesignerScreen : IScreen
    {
        public const int MaxMissileWeapons = 6;
        public const int MaxFlareLaunchgers = 4;
        /// <summary>
        /// Alpha, out of 255, of the glow tint given to a part while it is dragged and to its
        /// mirrored preview.
        /// </summary>
        public const int DraggingOpacity = 200;

        /// <summary>
        /// Character limit handed to the name TextBox built in ScreenLoadContent; DescMaxLength
        /// plays the same role for the description box.
        /// </summary>
        public const int NameMaxLength = 16;
        public const int DescMaxLength = 260;

        /// <summary>
        /// Half-width of the square build area in world units: RectangleExceedsBounds rejects any
        /// bounding rectangle whose edge passes -112 or +112 on either axis, so a rectangle with
        /// Right at 115 fails while one spanning -112 to 112 still fits.
        /// </summary>
        public const int VehicleMaxRadius = 112;

        /// <summary>
        /// Step handed to Utility.Snap for a dragged part's position while the Snap to Grid
        /// checkbox is ticked.
        /// </summary>
        public const float SnapSize = 8f;

        /// <summary>
        /// Screen-pixel distance the mouse must exceed after pressing on a placed part before the
        /// press becomes a drag: a move of (1, 0) has length 1 and stays a click, while (1, 1) has
        /// length about 1.41 and starts dragging.
        /// </summary>
        const int DragThreshold = 1;
        /// <summary>
        /// Radar cross section is multiplied by this for the Visibility label, so a value of 16.4
        /// shows as 164.0.
        /// </summary>
        public const float RCSDisplayMultiplier = 10f;

        /// <summary>
        /// Current editor mode; ScreenInput moves between modes, and ScreenUpdate and ScreenDraw
        /// use it to choose which component to describe, highlight or draw.
        /// </summary>
        DesignerState mState;
        /// <summary>Is true when screen is completely ready.</summary>
        bool mLoadIsComplete;
        /// <summary>
        /// Input gate: HaltInputCallback clears it, and the end of ScreenInput sets it again only
        /// once no key or mouse button is held, so the click or key that closed a dialog is not
        /// read as a fresh command. It starts false, so the screen also waits for a full release
        /// when it first opens.
        /// </summary>
        bool mReadyForInput;
        /// <summary>
        /// Grid centre relative to mPosition, (753, 355); the constructor hands this plus mPosition
        /// to the world camera as its screen centre, and several hit tests build 512-pixel squares
        /// around it.
        /// </summary>
        Vector2 mGridCenter = new Vector2(128f + 625f, 75f + 280f);

        SpriteFont mFont;

        Texture2D mBlackTexture;
        Texture2D mHeadingTexture;
        Texture2D mBinBackdropTexture;
        Texture2D mDescBackdropTexture;
        Texture2D mGridBackdropTexture;
        Texture2D mCGTexture;
        Texture2D mCGTextTexture;
        Texture2D mSelectedOverlayPosTexture;
        Texture2D mSelectedOverlayDirTexture;
        Texture2D mSoftwareStandInTexture;
        Texture2D mSoftwareStandInSelectedTexture;

        /// <summary>
        /// Top-left corner of the 1024 by 768 layout, centred on the screen in the constructor;
        /// controls are drawn with it passed as their offset.
        /// </summary>
        Vector2 mPosition;
        Vector2 mDimensions;
        bool mSaveIsDirty;     //If true, will confirm before exit and confirm before new.
        bool mVehicleChanged;  //A note that will let caller know to throw away vehicle data.
        /// <summary>
        /// This is set to true if the vehicle name is changed in the editor.  Then,
        /// when save button is pressed, the old data is deleted.  This flag is cleared
        /// when the save button is pressed.
        /// </summary>
        bool mSaveNameIsDirty;
        /// <summary>
        /// Holds the previous name when the name of the vehicle is changed.
        /// </summary>
        string mSaveNameOld;   
        //if leaving for a storemode, flag raised so no dialogues can auto-fire
        bool mFlagForExit;

        /// <summary>
        /// Every GUI control of the screen. ScreenInput re-sorts the list each frame with
        /// GUIControlComparer, and ScreenDraw draws ComponentLinkers in a later pass than the rest.
        /// </summary>
        List<IGUIControl> mControls;
        /// <summary>
        /// Design being edited; ClearVehicle swaps in a fresh instance.
        /// </summary>
        Vehicle mVehicle;
        /// <summary>
        /// For testing bullets and such.
        /// </summary>
        World mWorld;

        /// <summary>
        /// When mState = InspectingVehiclePart, this is the active part.
        /// </summary>
        Component mInspectedGridComponent;
        /// <summary>
        /// this.mInspectedGridComponent gets copied to this when clicking on a vehicle part with the mouse.
        /// </summary>
        Component mSelectedGridComponent;
        /// <summary>
        /// The selection from before a drag started; restored when the drag fails.
        /// </summary>
        Component mSelectedGridComponentBeforeBinGrab;
        /// <summary>
        /// Taken from mVehicle.SoftwareList in RefreshVehicle; the index of a software part in this
        /// list picks its icon slot through PositionForSoftware, for hit testing and drawing alike.
        /// </summary>
        List<Component> mSoftwareList;

        /// <summary>
        /// Screen position where the mouse pressed on a placed part; ScreenInput measures the drag
        /// distance from it against DragThreshold.
        /// </summary>
        Vector2 mMouseGrabScreenCoords;
        Vector2 mMouseGrabWorldOffset;  //how far the red circle wants to be from the mouse cursor.
        bool mCaughtDownClickOnComponent;  //this is useful for determining whether to cancel drag

        /// <summary>
        /// Undo record taken when a placed part is pulled off the design: its former parent, its
        /// position relative to that parent, and the selector index. MountPart uses them to put the
        /// part back when it is dropped nowhere valid and to restore the selector when it is thrown
        /// away. A parts bin grab sets the parent to null.
        /// </summary>
        Component mUndoDragParent;
        Vector2 mUndoDragPos;
        int mUndoDragSelectedIndex;

        /// <summary>
        /// Part the dragged component would mount on if released now, recomputed each drag frame in
        /// ScreenInput; in PickingLink it instead holds the part under the cursor that the current
        /// linker may accept, and ScreenUpdate names it in the status line.
        /// </summary>
        Component mProspectiveMountParent;
        Component mProspectiveTouchParent;  //detects whether part is at least shoved up agains another part.
        /// <summary>
        /// Mount target for the mirrored copy in a mirror drag, searched for at the dragged point
        /// with X negated.
        /// </summary>
        Component mProspectiveMountParentMirrored;
        //when user is dragging part from parts bin
        bool mDragIsAPartsBinDrag;
        /// <summary>
        /// Set while a platform is dragged over the central 256-unit square where it could become
        /// the core. ScreenInput clears it just after checking for release and recomputes it later
        /// in the same frame, so the value MountPart sees on release is the one computed on the
        /// previous frame.
        /// </summary>
        bool mProspectiveFirstMountPossible;

        /// <summary>
        /// True while either Shift key is held; RotateSelectedPart then turns by pi/128 instead of
        /// pi/16.
        /// </summary>
        bool mFineControl;

        /// <summary>
        /// Previous frame's states, used to react to keys only on the up-to-down edge and to
        /// measure scroll wheel change. They are stored only on frames that reach the end of the
        /// ready-for-input block.
        /// </summary>
        MouseState mLastMouseState;
        KeyboardState mLastKeyboardState;

        /// <summary>
        /// One-frame status text set during input; ScreenUpdate shows it in preference to the
        /// state's normal status line and then clears it.
        /// </summary>
        string mStatusPumpedMessage;

        /// <summary>
        /// When true, ScreenUpdate greys out the flight test button every frame regardless of
        /// budget.
        /// </summary>
        bool mDisableTesting;

		/// <summary>
		/// True only while F10 is held in debug mode; ScreenDraw then clears the screen and draws
		/// the vehicle outline.
		/// </summary>
		bool mRenderOutlineMode;

        /// <summary>
        /// Raised by FireLeaveEvent when the screen gives up control.
        /// </summary>
        public event BasicEventCallback OnLeave;
        /// <summary>
        /// Line sprite connecting each highlighted software icon slot with the part's position on
        /// the grid.
        /// </summary>
        LINE mVirtualPositionLine;

        //user interface - stuff with text in it.
        Label mScreenDescLabel;
        Label mNameLabel;
        Label mPriceLabel;
        Label mHitPointsLabel;
        Label mMassLabel;
        Label mMomentLabel;
        Label mDragLabel;
        Label mRCSLabel;
        Label mThrustLabel;
        Label mDamageLabel;
        Label mTorqueLabel;
        Label mPowerLabel;
        Label mROFLabel;
        Label mAmmoTypeLabel;
        Label mMagazineSizeLabel;
        Label mDescLabel;
        Label mStatusLabel;  //bottom of screen, in-depth info ex "2 feet outside of bounds" "Move on top of the part in which you want to mount."
        TextBox mEditableName;
        TextBox mEditableDesc;
        CheckBox mMirrorCheckbox;
        CheckBox mSnapCheckbox;
        SimpleImageButton mRemoveButton;
        SimpleImageButton mCcwButton;
        SimpleImageButton mCwButton;
        SimpleImageButton mFlightTestButton;
        SimpleImageButton mSaveButton;
        Label mBudgetLabel;
        /// <summary>
        /// Drop-down of the vehicle's non-missile parts whose entry payloads are the Component
        /// objects themselves; choosing one makes it the selected grid part, and PageUp, PageDown
        /// and the scroll wheel step through it.
        /// </summary>
        Selector mPartSelector;
        PartsBin mPartsBin;  //in the upper left gui.
        ComponentStaticData mPartsBinData;  //holds onto part data when the player inspects a part in the parts bin, but have not yet grabbed it to drag.
        
        //user interface - Things for linking together objects (input pickers, turret mount picker, customize aim targets)
        Label mPickerLabel;
        InputPicker mAPicker;
        InputPicker mBPicker;
        Label mControlledByLabel;  //shown when the part is controlled by another part.
        SimpleTextButton mControlledByNameLabel;
        /// <summary>
        /// First component found to control the part being shown; clicking its name button selects
        /// it.
        /// </summary>
        Component mControlledByComponent;

        //user interface - custom controls and such.
        ComponentLinker mCurrentLinker;
        /// <summary>
        /// Mouse position converted into world units through the inverted camera transform,
        /// refreshed at the top of each frame that accepts input.
        /// </summary>
        Vector2 mMouseWorldCoords;

        /// <summary>
        /// This will be copied into "EditVehicleEventArgs" so whichever screen comes straight before
        /// this one will know where the changes to the vehicle ought to be saved.
        /// </summary>
        Guid mDoneEditingVehicleGuid;

        /// <summary>
        /// Custom per-part controls: ShowHideCustomControls reveals the ones matching the chosen
        /// part's type, RefreshCustomControls loads their values from it, and their callbacks write
        /// changes back and mark the save dirty.
        /// </summary>
        SliderHor mCustomDeflectionSlider;
        Label mCustomDeflectionSliderLabel;

        SliderHor mCustomArcSlider;
        Label mCustomArcSliderLabel;
        CheckBox mCustomAutoReturnCheckBox;

        ComponentLinker mCustomSteerersLinker;
        SliderHor mCustomTurnSpeedSlider;
        Label mCustomTurnSpeedSliderLabel;

        ComponentLinker mCustomGunsLinker;

        Label mCustomProjectileTypeLabel;
        Selector mCustomProjectilePicker;

        ComponentLinker mCustomSlavesLinker;

        Label mCustomSightTypeLabel;
        Selector mCustomSightPicker;

        /// <summary>
        /// Builds screen state around the given vehicle, or around a new one with a random unused
        /// name when vehicle is null. No controls exist yet; ScreenLoadContent creates them.
        /// </summary>
        public DesignerScreen(Vehicle vehicle, bool disableTesting)
        {
            mDimensions = new Vector2(1024f, 768f);
            mPosition = Utility.ScreenCenter - (mDimensions / 2f);
            mPosition = Utility.Snap(mPosition);

            if (vehicle == null)
            {
                mVehicle = new Vehicle(GetNewRandomUnusedShipName(), null, ClippingType.ActiveVehicle);
            }
            else
            {
                mVehicle = vehicle;
            }
            mDisableTesting = disableTesting;

            // Parts are placed and updated inside this empty world rather than any game world; its
            // camera is fixed on the grid at zoom 0.707.
            mWorld = new EmptyWorld(null, Maps.Empty);
            mWorld.Camera.ScreenCenter = mGridCenter + mPosition;
            mWorld.Camera.ForceZoom(0.707f);

            // Gives the vehicle an owner on team A of the editor world; parts bin grabs and
            // mirrored copies later get throwaway owners on the same team.
            mVehicle.OwnerPlayer = new Player(mWorld.TeamA);
            // A vehicle without a core has nothing to place in the world yet; one with a core is
            // put at the origin with zero angle before RefreshVehicle recentres it.
            if (mVehicle.CoreComponent != null)
            {
                mVehicle.IntroduceToWorld(mWorld);
                mVehicle.CoreComponent.Physics.Position = Vector2.Zero;
                mVehicle.CoreComponent.Physics.Angle = 0f;
            }


            // RefreshVehicle recomputes stats and marks the save dirty as a side effect, so the
            // flag is cleared right after; it touches no controls, which is why it can run before
            // ScreenLoadContent.
            RefreshVehicle();
            mSaveIsDirty = false;

            if (vehicle != null)
            {
                // Keeps the incoming design's id so FireLeaveEvent can report where edits belong;
                // for a new design it keeps its default value until the first save.
                mDoneEditingVehicleGuid = vehicle.VehicleGuid;
            }

            // The link line sprite loads its own content here, outside ScreenLoadContent.
            mVirtualPositionLine = new LINE("link_line", false);
            mVirtualPositionLine.LoadContent();

            // Created empty here and filled by ScreenLoadContent.
            mControls = new List<IGUIControl>();
        }

        /// <summary>
        /// Asks for asynchronous loading; LoadingScreen supplies a new LightLoadingScreen on every
        /// read, and LoadIsComplete reports the flag set at the end of ScreenLoadContent.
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
            get { return mLoadIsComplete; }
        }

        /// <summary>
        /// Both of these report true: the screen shows through to what lies beneath and wants the
        /// mouse cursor shown.
        /// </summary>
        public bool ShowsThrough
        {
            get { return true; }
        }

        public bool ShowsMouse
        {
            get { return true; }
        }

        /// <summary>
        /// Draws random names until one matches no cached vehicle, comparing case-insensitively, so
        /// a draw of "Kestrel" is rejected when "kestrel" is already cached. The loop body runs at
        /// least once, so the initial "Unnamed" is always replaced. Unlike
        /// VehicleNameConflictExists it checks every cached vehicle, not only flyable ones.
        /// </summary>
        public static string GetNewRandomUnusedShipName()
        {
            List<Vehicle> allVehicles = GimbalGameManager.VehicleCache.GetAllVehicles();
            string proposedName = "Unnamed";
            bool collide = true;
            while (collide)
            {
                proposedName = WildNamer.GetRandomShipName();
                collide = false;
                foreach (Vehicle mumble in allVehicles)
                {
                    if (string.Compare(proposedName, mumble.VehicleName, true) == 0)
                    {
                        collide = true;
                        break;
                    }
                }
            }
            return proposedName;

        }

        /// <summary>
        /// Checks a proposed name against flyable vehicles only, case-insensitively. Entries whose
        /// name equals the current vehicle's name are skipped so the design does not collide with
        /// its own saved copy; EditNameCallBack calls this before assigning the new name, so
        /// renaming "Hawk" to "HAWK" passes.
        /// </summary>
        private bool VehicleNameConflictExists(string proposedName)
        {
            List<Vehicle> allFlyableVehicles =
            GimbalGameManager.VehicleCache.GetAllFlyableVehicles();
            foreach (Vehicle mumble in allFlyableVehicles)
            {
                //don't compare the name to itself

                if (string.Compare(mumble.VehicleName, mVehicle.VehicleName, true) != 0 &&
                    string.Compare(proposedName, mumble.VehicleName, true) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Loads textures and fonts, then builds and wires every control, adding each to mControls.
        /// Positions are layout offsets from mPosition; the placeholder texts set here are
        /// overwritten by ScreenUpdate or RefreshVehicleNameAndDesc. Ends by setting
        /// mLoadIsComplete, after which input, update and draw may use the controls.
        /// </summary>
        public void ScreenLoadContent()
        {
            mFont = Utility.LoadFont("colinsfont");
            mBlackTexture = Utility.LoadTexture("white");
            mHeadingTexture = Utility.LoadTexture("heading_designer");
            mBinBackdropTexture = Utility.LoadTexture("designer_bin_backdrop");
            mDescBackdropTexture = Utility.LoadTexture("designer_desc_backdrop");
            mGridBackdropTexture = Utility.LoadTexture("designer_grid_backdrop");

            mCGTexture = Utility.LoadTexture("designer_cg_left");
            mCGTextTexture = Utility.LoadTexture("designer_cg_text");

            mSelectedOverlayPosTexture = Utility.LoadTexture("designer_selected_pos");
            mSelectedOverlayDirTexture = Utility.LoadTexture("designer_selected_dir");

            mSoftwareStandInTexture = Utility.LoadTexture("designer_software_standin");
            mSoftwareStandInSelectedTexture = Utility.LoadTexture("designer_software_standin_selected");

            mScreenDescLabel = new Label(new Vector2(327f, 24f), mDimensions.X - 320f, WrapMode.MultiLine, "colinsfont", Color.White);
            mScreenDescLabel.Text = "Drag and drop parts to build your design. Remember to assign controls and test fly your design.";
            mControls.Add(mScreenDescLabel);

            // Test and Done are built with FireOnDownClick off, unlike the editing buttons below,
            // which have it on.
            mFlightTestButton = new SimpleImageButton(new Vector2(785, 721), true, "designer_test", new Color(255, 255, 0));
            mFlightTestButton.OnClick += TestFlightButtonCallback;
            mFlightTestButton.FireOnDownClick = false;
            mControls.Add(mFlightTestButton);

            SimpleImageButton doneButton = new SimpleImageButton(new Vector2(942, 721), true, "designer_done", new Color(255, 255, 0));
            doneButton.OnClick += DoneButtonCallback;
            doneButton.FireOnDownClick = false;
            mControls.Add(doneButton);

            Vector2 topCornerImageButtons = new Vector2(502, 617);
            mRemoveButton = new SimpleImageButton(topCornerImageButtons + new Vector2(0, 0), false, "designer_remove", new Color(255, 255, 0));
            mRemoveButton.OnClick += RemoveButtonCallback;
            mRemoveButton.SoundName = "bink_low";
            mRemoveButton.FireOnDownClick = true;
            mControls.Add(mRemoveButton);

            mCcwButton = new SimpleImageButton(topCornerImageButtons + new Vector2(74, 0), false, "designer_ccw", new Color(255, 255, 0));
            mCcwButton.OnClick += CcwButtonCallback;
            mCcwButton.FireOnDownClick = true;
            // Each click of either rotate button calls RotateSelectedPart, which undoes any turn
            // that pushes the design out of bounds.
            mCcwButton.TurboRepeat = true;
            mControls.Add(mCcwButton);

            mCwButton = new SimpleImageButton(topCornerImageButtons + new Vector2(141, 0), false, "designer_cw", new Color(255, 255, 0));
            mCwButton.OnClick += CwButtonCallback;
            mCwButton.FireOnDownClick = true;
            mCwButton.TurboRepeat = true;
            mControls.Add(mCwButton);

            //will prompt if not saved.
            SimpleImageButton newButton = new SimpleImageButton(topCornerImageButtons + new Vector2(3, 74), false, "designer_new", new Color(255, 255, 0));
            // New asks to save first when there are unsaved changes; see NewButtonCallback.
            newButton.OnClick += NewButtonCallback;
            newButton.FireOnDownClick = true;
            mControls.Add(newButton);

            mSaveButton = new SimpleImageButton(topCornerImageButtons + new Vector2(63, 74), false, "designer_save", new Color(255, 255, 0));
            mSaveButton.OnClick += SaveButtonCallback;
            mSaveButton.FireOnDownClick = true;
            mControls.Add(mSaveButton);

            // The static name label and the editable name box share this corner; ScreenUpdate
            // shows the editable one only when nothing is selected or inspected in Chilling.
            mNameLabel = new Label(new Vector2(23, 297), 320f, WrapMode.WindowBound, "moirebold", new Color(103, 230, 241));
            mNameLabel.Text = "HG-22 Airstabber";
            mControls.Add(mNameLabel);

            mEditableName = new TextBox(new Vector2(17, 272f), 320f, NameMaxLength, 0, WrapMode.WindowBound, false, Utility.LoadFont("moirebold"), new Color(103, 230, 241));
            mEditableName.Text = "HG-22 Stabby";
            mEditableName.OnEnter += EditNameCallBack;
            mControls.Add(mEditableName);

            mPriceLabel = new Label(new Vector2(352, 297), 500, WrapMode.WindowBound, "moirebold", new Color(255, 255, 255));
            mPriceLabel.Text = "$350T";
            mControls.Add(mPriceLabel);

            // Left stat column: starting at y 335 and stepping 23 pixels gives durability 335,
            // mass 358, moment 381, drag 404 and visibility 427; the description then sits at 463
            // after one more step and an extra 13-pixel gap.
            Vector2 fieldStart = new Vector2(38f, 335f);

            Vector2 filler = fieldStart;
            int fillerSpace = 23;
            mHitPointsLabel = new Label(filler, 500, WrapMode.WindowBound, "colinsfont_bold", new Color(255, 255, 255));
            mHitPointsLabel.Text = "Durability: 1";
            mControls.Add(mHitPointsLabel);

            filler += new Vector2(0, fillerSpace);

            mMassLabel = new Label(filler, 500, WrapMode.WindowBound, "colinsfont_bold", new Color(255, 255, 255));
            mMassLabel.Text = "Mass: 164 Tons";
            mControls.Add(mMassLabel);

            filler += new Vector2(0, fillerSpace);

            mMomentLabel = new Label(filler, 500, WrapMode.WindowBound, "colinsfont_bold", new Color(255, 255, 255));
            mMomentLabel.Text = "Moment: 180 m4";
            mControls.Add(mMomentLabel);

            filler += new Vector2(0, fillerSpace);

            mDragLabel = new Label(filler, 500, WrapMode.WindowBound, "colinsfont_bold", new Color(255, 255, 255));
            mDragLabel.Text = "Drag: 164";
            mControls.Add(mDragLabel);

            filler += new Vector2(0, fillerSpace);

            mRCSLabel = new Label(filler, 500, WrapMode.WindowBound, "colinsfont_bold", new Color(255, 255, 255));
            mRCSLabel.Text = "Visibility: 164";
            mControls.Add(mRCSLabel);

            filler += new Vector2(0, fillerSpace);

            filler += new Vector2(0, 13f);
            mDescLabel = new Label(filler, 440, WrapMode.MultiLine, "colinsfont", new Color(255, 255, 255));
            mDescLabel.Text = "Designed for light weight, speed, and maneuverability, the SF-26 is an excellent platform for scouting and light attack.";
            mControls.Add(mDescLabel);

            // The description editor sits 6 pixels left of and 25 pixels above the static
            // description label, at (32, 438).
            mEditableDesc = new TextBox(filler + new Vector2(-6, -25), 440, DescMaxLength, 0, WrapMode.MultiLine, false, Utility.ColinsFont, Color.White);
            mEditableDesc.Text = "blah";
            mEditableDesc.OnEnter += EditDescCallBack;
            mControls.Add(mEditableDesc);

            filler += new Vector2(0, fillerSpace);

            // Right column starts at (238, 335). Thrust, damage, torque and power all share that
            // spot; ShowHideCustomLabels reveals at most one of them, since its category branches
            // exclude each other.
            filler = fieldStart + new Vector2(200f, 0);

            mThrustLabel = new Label(filler, 500, WrapMode.WindowBound, "colinsfont_bold", new Color(255, 255, 255));
            mThrustLabel.Text = "Thrust: 0";
            mControls.Add(mThrustLabel);
            mDamageLabel = new Label(filler, 500, WrapMode.WindowBound, "colinsfont_bold", new Color(255, 255, 255));
            mDamageLabel.Text = "Damage: 0";
            mControls.Add(mDamageLabel);
            mTorqueLabel = new Label(filler, 500, WrapMode.WindowBound, "colinsfont_bold", new Color(255, 255, 255));
            mTorqueLabel.Text = "Torque: 0";
            mControls.Add(mTorqueLabel);
            mPowerLabel = new Label(filler, 500, WrapMode.WindowBound, "colinsfont_bold", new Color(255, 255, 255));
            mPowerLabel.Text = "Power: 0";
            mControls.Add(mPowerLabel);

            filler += new Vector2(0f, fillerSpace);

            // Rate, ammo and magazine fill the next rows of the right column at y 358, 381 and 404
            // and appear only for weapons.
            mROFLabel = new Label(filler, 500, WrapMode.WindowBound, "colinsfont_bold", new Color(255, 255, 255));
            mROFLabel.Text = "Rate: 0";
            mControls.Add(mROFLabel);

            filler += new Vector2(0f, fillerSpace);

            mAmmoTypeLabel = new Label(filler, 500, WrapMode.WindowBound, "colinsfont_bold", new Color(255, 255, 255));
            mAmmoTypeLabel.Text = "Ammo: 0";
            mControls.Add(mAmmoTypeLabel);

            filler += new Vector2(0f, fillerSpace);

            mMagazineSizeLabel = new Label(filler, 500, WrapMode.WindowBound, "colinsfont_bold", new Color(255, 255, 255));
            mMagazineSizeLabel.Text = "Magazine: 0";
            mControls.Add(mMagazineSizeLabel);

            filler += new Vector2(0f, fillerSpace);

            /**
             * this gets left-aligned to the 'mFieldStart' position (as opposed to the field filler).
             */
            filler = new Vector2(fieldStart.X, filler.Y);

            //custom area - sliders and checkboxes and Linkers.

            mCustomArcSlider = new SliderHor(filler + new Vector2(70f, 131f), 339);
            // Custom controls are laid out from (38, 427) and share space, such as the arc slider
            // at y 558 and the deflection slider at y 582, because ShowHideCustomControls shows
            // only those matching the chosen part.
            mCustomArcSlider.OnScroll += CustomArcSliderScrollCallback;
            // 361 pairs with the 0 to 360 degree span the arc callback maps Progress onto; 46 and
            // 101 below pair the same way with 0 to 45 degrees and with 0 to 1 rotations per
            // second in hundredths.
            mCustomArcSlider.NumSteps = 361;
            mCustomArcSlider.Snap = true;
            mControls.Add(mCustomArcSlider);

            mCustomArcSliderLabel = new Label(filler + new Vector2(164f, 156f), 500, WrapMode.WindowBound);
            mCustomArcSliderLabel.Text = "Swept Arc: 190 degrees";
            mControls.Add(mCustomArcSliderLabel);

            mCustomAutoReturnCheckBox = new CheckBox(filler + new Vector2(68f, 187f));
            mCustomAutoReturnCheckBox.Label = "Auto-Return";
            mCustomAutoReturnCheckBox.OnClick += CustomAutoReturnCheckBoxCallback;
            mControls.Add(mCustomAutoReturnCheckBox);

            mCustomDeflectionSlider = new SliderHor(filler + new Vector2(70f, 155f), 339);  //45 degrees
            mCustomDeflectionSlider.OnScroll += CustomDeflectionSliderScrollCallback;
            mCustomDeflectionSlider.NumSteps = 46;
            mCustomDeflectionSlider.Snap = true;
            mControls.Add(mCustomDeflectionSlider);

            mCustomDeflectionSliderLabel = new Label(filler + new Vector2(164f, 180f), 500, WrapMode.WindowBound);
            mCustomDeflectionSliderLabel.Text = "Deflection: 45 degrees";
            mControls.Add(mCustomDeflectionSliderLabel);

            // Three linkers edit link lists of the selected part; all share LinkerStartAddCallback
            // and LinkerDoneCallback, which switch mState into and out of PickingLink.
            mCustomSteerersLinker = new ComponentLinker(filler + new Vector2(300f, 134f));
            mCustomSteerersLinker.Label = "Steering Thrusters";
            mCustomSteerersLinker.OnStartAdd += LinkerStartAddCallback;
            mCustomSteerersLinker.OnDone += LinkerDoneCallback;
            mControls.Add(mCustomSteerersLinker);

            mCustomTurnSpeedSlider = new SliderHor(filler + new Vector2(70f, 176f), 339);
            mCustomTurnSpeedSlider.OnScroll += CustomTurnSpeedSliderScrollCallback;
            mCustomTurnSpeedSlider.NumSteps = 101;
            mCustomTurnSpeedSlider.Snap = true;
            mControls.Add(mCustomTurnSpeedSlider);

            mCustomTurnSpeedSliderLabel = new Label(filler + new Vector2(164f, 201f), 500, WrapMode.WindowBound);
            mCustomTurnSpeedSliderLabel.Text = "Yaw Rate: 1 rot/sec";
            mControls.Add(mCustomTurnSpeedSliderLabel);

            mCustomGunsLinker = new ComponentLinker(filler + new Vector2(300f, 147f));
            mCustomGunsLinker.Label = "Controlled Guns";
            mCustomGunsLinker.OnStartAdd += LinkerStartAddCallback;
            mCustomGunsLinker.OnDone += LinkerDoneCallback;
            mControls.Add(mCustomGunsLinker);


            mCustomSlavesLinker = new ComponentLinker(filler + new Vector2(300f, 147f));
            mCustomSlavesLinker.Label = "Slaved Turrets";
            mCustomSlavesLinker.OnStartAdd += LinkerStartAddCallback;
            mCustomSlavesLinker.OnDone += LinkerDoneCallback;
            mControls.Add(mCustomSlavesLinker);

            // Entry payloads are AmmoType values; CustomProjectilePickerCallback casts them back
            // and RefreshCustomControls selects by the part's current AmmoType.
            mCustomProjectilePicker = new Selector(filler + new Vector2(194, 236), 231);
            mCustomProjectilePicker.OnChange += CustomProjectilePickerCallback;
            mControls.Add(mCustomProjectilePicker);
            mCustomProjectilePicker.AddSelectionEntry(new SelectionEntry("None (Direct Aim)", AmmoType.None));
            mCustomProjectilePicker.AddSelectionEntry(new SelectionEntry(AmmoManager.GetAmmoDisplayName(AmmoType.AirBurst), AmmoType.AirBurst));
            mCustomProjectilePicker.AddSelectionEntry(new SelectionEntry(AmmoManager.GetAmmoDisplayName(AmmoType.Bullet38mm), AmmoType.Bullet38mm));
            mCustomProjectilePicker.AddSelectionEntry(new SelectionEntry(AmmoManager.GetAmmoDisplayName(AmmoType.Bullet41mm), AmmoType.Bullet41mm));
            mCustomProjectilePicker.AddSelectionEntry(new SelectionEntry(AmmoManager.GetAmmoDisplayName(AmmoType.SmallBurst), AmmoType.SmallBurst));
            mCustomProjectilePicker.AddSelectionEntry(new SelectionEntry(AmmoManager.GetAmmoDisplayName(AmmoType.Shell50mm), AmmoType.Shell50mm));
            mCustomProjectilePicker.AddSelectionEntry(new SelectionEntry(AmmoManager.GetAmmoDisplayName(AmmoType.Shell120mm), AmmoType.Shell120mm));
            mCustomProjectilePicker.AddSelectionEntry(new SelectionEntry(AmmoManager.GetAmmoDisplayName(AmmoType.Flak), AmmoType.Flak));
            mCustomProjectilePicker.AddSelectionEntry(new SelectionEntry(AmmoManager.GetAmmoDisplayName(AmmoType.RailShot), AmmoType.RailShot));
            mCustomProjectilePicker.AddSelectionEntry(new SelectionEntry("Packet", AmmoType.PacketCharge));
            mCustomProjectilePicker.AddSelectionEntry(new SelectionEntry("Beam", AmmoType.EnergyCharge));
            mCustomProjectilePicker.AddSelectionEntry(new SelectionEntry(AmmoManager.GetAmmoDisplayName(AmmoType.LightMissile), AmmoType.LightMissile));
            mCustomProjectilePicker.AddSelectionEntry(new SelectionEntry(AmmoManager.GetAmmoDisplayName(AmmoType.LRMissile), AmmoType.LRMissile));

            mCustomProjectileTypeLabel = new Label(filler + new Vector2(28, 236), 500, WrapMode.WindowBound);
            mCustomProjectileTypeLabel.Text = "Projectile Type";
            mControls.Add(mCustomProjectileTypeLabel);

            // Sight styles carry GunSightType payloads read back by CustomSightPickerCallback and
            // selected by RefreshCustomControls.
            mCustomSightPicker = new Selector(filler + new Vector2(224, 200), DraggingOpacity);
            mCustomSightPicker.OnChange += CustomSightPickerCallback;
            mCustomSightPicker.AddSelectionEntry(new SelectionEntry("None", GunSightType.None));
            mCustomSightPicker.AddSelectionEntry(new SelectionEntry("Dots", GunSightType.Dots));
            mCustomSightPicker.AddSelectionEntry(new SelectionEntry("Gnats", GunSightType.Gnats));
            mCustomSightPicker.AddSelectionEntry(new SelectionEntry("Diamonds", GunSightType.Diamonds));
            mCustomSightPicker.AddSelectionEntry(new SelectionEntry("Circles", GunSightType.Circles));
            mControls.Add(mCustomSightPicker);

            mCustomSightTypeLabel = new Label(filler + new Vector2(105, 200), 500, WrapMode.WindowBound);
            mCustomSightTypeLabel.Text = "Sight Style";
            mControls.Add(mCustomSightTypeLabel);

            // Left visible here, but ScreenUpdate hides the controlled-by pair each frame unless
            // the shown part has a controller.
            mControlledByLabel = new Label(new Vector2(filler.X - 13, 653), 100, WrapMode.Unbounded);
            mControlledByLabel.Text = "Controlled by:";
            mControlledByLabel.Hide = false;
            mControls.Add(mControlledByLabel);

            mControlledByNameLabel = new SimpleTextButton(new Vector2(filler.X + 140, 653), 100, WrapMode.Unbounded, "colinsfont", Color.White, Color.Yellow);
            mControlledByNameLabel.Text = "Stabilizer Module";
            mControlledByNameLabel.Hide = false;
            mControlledByNameLabel.OnClick += OnControlledByClick;
            mControls.Add(mControlledByNameLabel);

            mPickerLabel = new Label(new Vector2(filler.X - 13, 653), 100, WrapMode.Unbounded);
            mPickerLabel.Text = "Controls";
            mPickerLabel.Hide = true;
            mControls.Add(mPickerLabel);

            // The two input pickers start with placeholder mappings; ScreenUpdate swaps in the
            // shown part's InputMappingA and InputMappingB and renames them from its function
            // descriptions.
            mAPicker = new InputPicker(new Vector2(204, 655), true);
            mAPicker.InputMapping = new InputMapping("Function A"); 
            mAPicker.OnDone += InputPickerCallback;
            mControls.Add(mAPicker);

            mBPicker = new InputPicker(new Vector2(204, 691), true);
            mBPicker.InputMapping = new InputMapping("Function B");
            mBPicker.OnDone += InputPickerCallback;
            mControls.Add(mBPicker);

            // Budget text and colour are set every frame by ScreenUpdate.
            mBudgetLabel = new Label(new Vector2(750, 657), 500, WrapMode.WindowBound, "moirebold", new Color(255, 255, 255));
            mControls.Add(mBudgetLabel);

            // Both checkboxes start unticked; ScreenInput reads mSnapCheckbox while dragging and
            // IsMirrorDragRightNow reads mMirrorCheckbox.
            mSnapCheckbox = new CheckBox(new Vector2(626, 74));
            mSnapCheckbox.State = false;
            mSnapCheckbox.Label = "Snap to Grid";
            mControls.Add(mSnapCheckbox);

            mMirrorCheckbox = new CheckBox(new Vector2(1024-211, 74));
            mMirrorCheckbox.State = false;
            mMirrorCheckbox.Label = "Mirror Placement";
            mControls.Add(mMirrorCheckbox);
            
            // Parts bin events: selecting a part inspects its static data, unselecting returns to
            // Chilling, and grabbing starts a drag of a freshly built instance.
            mPartsBin = new PartsBin(new Vector2(12, 70));  //relative to this.Position.
            mPartsBin.OnSelectedEvent += PartsBinSelectedCallback;
            mPartsBin.OnUnselectedEvent += UnselectedCallback;
            mPartsBin.OnDragGrabEvent += GrabCallback;
            mControls.Add(mPartsBin);
            
            mPartSelector = new Selector(new Vector2(716, 614), 292);
            mPartSelector.OnChange += PartSelectorCallback;
            mControls.Add(mPartSelector);
            // Needs mPartSelector to exist, so it runs only after the selector is built.
            RefreshPartSelector();

            // The status line sits below the grid, placed relative to mGridCenter.
            mStatusLabel = new Label(mGridCenter + new Vector2(-254f, 228f), 500, WrapMode.WindowBound);
            mStatusLabel.Text = "";
            mControls.Add(mStatusLabel); 

            // Replaces the placeholder name and description with the vehicle's own.
            RefreshVehicleNameAndDesc();
            
            // Start with no selected or inspected part.
            mSelectedGridComponent = null;
            mInspectedGridComponent = null;

            mLoadIsComplete = true;
        }

        /// <summary>
        /// Selects the part named on the controlled-by button; the part selector is not moved to
        /// match.
        /// </summary>
        public void OnControlledByClick(object sender, EventArgs e)
        {
            if (mControlledByComponent != null)
            {
                mSelectedGridComponent = mControlledByComponent;
            }
        }

        /// <summary>
        /// Shared by every action that opens a dialog or finishes typing: clearing mReadyForInput
        /// makes ScreenInput ignore mouse and keyboard until all keys and buttons are up, so the
        /// same press cannot trigger a second action.
        /// </summary>
        public void HaltInputCallback(object sender, EventArgs e)
        {
            mReadyForInput = false;
        }


        /// <summary>
        /// Runs when the name box commits. A name used by another flyable design is refused: the
        /// box gets its old text back and a dialog explains. Otherwise the vehicle takes the name;
        /// only when a core exists and the text actually changed, by a case-sensitive compare, is
        /// the save marked dirty and the old name remembered for SaveButtonCallback.
        /// </summary>
        public void EditNameCallBack(object sender, EventArgs e)
        {
            TextBoxEventArgs tbea = e as TextBoxEventArgs;
            if (VehicleNameConflictExists(tbea.Text))
            {
                mEditableName.Text = tbea.OldText;
                IScreen theDialog =
                    new Dialog("That name is in use by another design.\n\nPlease choose a unique name.");
                GimbalGameManager.ScreenManager.PushScreen(theDialog);
                HaltInputCallback(this, new EventArgs());
                return;
            }
            mVehicle.VehicleName = tbea.Text;

            if (mVehicle.CoreComponent != null && string.Compare(tbea.Text, tbea.OldText) != 0)
            {
                mSaveIsDirty = true;
                mSaveNameIsDirty = true;
                mSaveNameOld = tbea.OldText;
            }

            HaltInputCallback(sender, e);
        }

        /// <summary>
        /// Same pattern for the description, without a uniqueness check; unchanged text, or a
        /// design without a core, leaves the dirty flag alone.
        /// </summary>
        public void EditDescCallBack(object sender, EventArgs e)
        {
            TextBoxEventArgs tbea = e as TextBoxEventArgs;
            mVehicle.VehicleDescription = tbea.Text;

            if (mVehicle.CoreComponent != null && string.Compare(tbea.Text, tbea.OldText) != 0)
            {
                mSaveIsDirty = true;
            }

            HaltInputCallback(sender, e);
        }


        /// <summary>
        /// Any completed input binding counts as an unsaved change, even when the binding ends up
        /// the same.
        /// </summary>
        public void InputPickerCallback(object sender, EventArgs e)
        {
            mSaveIsDirty = true;

            HaltInputCallback(sender, e);
        }

        /// <summary>
        /// Closing a linker returns to Chilling and counts as an edit.
        /// </summary>
        public void LinkerDoneCallback(object sender, EventArgs e)
        {
            mState = DesignerState.Chilling;
            mSaveIsDirty = true;
            HaltInputCallback(sender, e);
        }

        /// <summary>
        /// Enters PickingLink for the linker that raised the event. The grab offset is zeroed so
        /// the pending link point tracks the cursor exactly, and mProspectiveMountParent is cleared
        /// because ScreenInput reuses it as the link candidate.
        /// </summary>
        public void LinkerStartAddCallback(object sender, EventArgs e)
        {
            mState = DesignerState.PickingLink;
            mMouseGrabWorldOffset = new Vector2(0, 0);
            mCurrentLinker = sender as ComponentLinker;
            mCurrentLinker.PotentialLinkWorldPos = mMouseWorldCoords + mMouseGrabWorldOffset;
            mCurrentLinker.PotentialLink = null;
            mProspectiveMountParent = null;
        }

        /// <summary>
        /// Writes the chosen ammo type into whichever of the three controller types the selected
        /// part is; the casts are independent, so a part matching more than one gets the value for
        /// each. The save is marked dirty even when the selection matches none.
        /// </summary>
        public void CustomProjectilePickerCallback(object sender, EventArgs e)
        {
            Parts.GimbalTargetController gtc = mSelectedGridComponent as Parts.GimbalTargetController;
            if (gtc != null)
            {
                gtc.ProjectileType = (AmmoType)((SelectorEventArgs)e).Entry.Payload;
            }

            Parts.GunAimAssist gaa = mSelectedGridComponent as Parts.GunAimAssist;
            if (gaa != null)
            {
                gaa.ProjectileType = (AmmoType)((SelectorEventArgs)e).Entry.Payload;
            }

            Parts.PointDefenseController pdc = mSelectedGridComponent as Parts.PointDefenseController;
            if (pdc != null)
            {
                pdc.ProjectileType = (AmmoType)((SelectorEventArgs)e).Entry.Payload;
            }

            mSaveIsDirty = true;
        }

        /// <summary>
        /// Sets the sight style on a selected gun; other parts are left unchanged, though the save
        /// is still marked dirty.
        /// </summary>
        public void CustomSightPickerCallback(object sender, EventArgs e)
        {
            BaseGun bg = mSelectedGridComponent as BaseGun;
            if (bg != null)
            {
                bg.SightType = (GunSightType)((SelectorEventArgs)e).Entry.Payload;
            }
            mSaveIsDirty = true;
        }
        
        /// <summary>
        /// Maps slider Progress to rotations per second and stores radians per second: Progress 0.5
        /// gives 0.5 rot/sec, stored as pi (about 3.14), and the label reads "Turn Speed: 0.50
        /// rot/sec". Parts that are not spin controllers are ignored without marking the save
        /// dirty.
        /// </summary>
        public void CustomTurnSpeedSliderScrollCallback(object sender, EventArgs e)
        {
            ScrollBarEventArgs mumble = (ScrollBarEventArgs)e;
            Parts.SpinController lc = mSelectedGridComponent as Parts.SpinController;
            if (lc == null)
            {
                return;
            }
            float rotPerSec = mumble.Progress;
            float radPerSec = rotPerSec * 2f * (float)Math.PI;

            lc.MaxAngularVelocity = radPerSec;
            mCustomTurnSpeedSliderLabel.Text = "Turn Speed: " + rotPerSec.ToString("0.00") + " rot/sec";
            mSaveIsDirty = true;

        }

        /// <summary>
        /// Maps Progress onto 0 to 45 degrees and stores radians: Progress 1 gives 45 degrees,
        /// stored as pi/4, about 0.785. Only rudders are affected.
        /// </summary>
        public void CustomDeflectionSliderScrollCallback(object sender, EventArgs e)
        {
            ScrollBarEventArgs mumble = (ScrollBarEventArgs)e;
            Parts.Rudder rb = mSelectedGridComponent as Parts.Rudder;
            if (rb == null)
            {
                return;
            }
            float degs = mumble.Progress * 45f;  //will go between 0 and 45 degrees
            float radians = degs * (float)Math.PI / 180f;

            rb.Deflection = radians;
            mCustomDeflectionSliderLabel.Text = "Deflection: " + degs.ToString("0") + " degrees";
            mSaveIsDirty = true;
        }

        /// <summary>
        /// Maps Progress onto a swept arc of 0 to 360 degrees: Progress 0.25 gives 90 degrees,
        /// stored as pi/2, about 1.571. RefreshCustomControls does the reverse, so an ArcMax of pi
        /// shows Progress 0.5 and "Swept Arc: 180 degrees".
        /// </summary>
        public void CustomArcSliderScrollCallback(object sender, EventArgs e)
        {
            ScrollBarEventArgs mumble = (ScrollBarEventArgs)e;
            BaseTurretMount mount = mSelectedGridComponent as BaseTurretMount;
            if (mount == null)
            {
                return;
            }
            float degs = mumble.Progress * 360f;  //will go between 0 and 360 degrees
            float radians = degs * (float)Math.PI / 180f;

            mount.ArcMax = radians;
            mCustomArcSliderLabel.Text = "Swept Arc: " + degs.ToString("0") + " degrees";
            mSaveIsDirty = true;
        }

        /// <summary>
        /// Copies the checkbox state into a selected turret mount's AutoReturn.
        /// </summary>
        public void CustomAutoReturnCheckBoxCallback(object sender, EventArgs e)
        {
            CheckBoxEventArgs cb = (CheckBoxEventArgs)e;
            BaseTurretMount mount = mSelectedGridComponent as BaseTurretMount;
            if (mount == null)
            {
                return;
            }
            mount.AutoReturn = cb.IsChecked;
            mSaveIsDirty = true;
        }


        /// <summary>
        /// Launches a test flight only when the design's price fits the player's money, so a price
        /// of 900 against 1000 launches while 1100 shows a dialog instead. The launched game
        /// receives the result of DuplicateMeFromBluePrints(true). Either way input halts until
        /// everything is released.
        /// </summary>
        public void TestFlightButtonCallback(object sender, EventArgs e)
        {
            if (mVehicle.Price <= GimbalGameManager.ClientOptions.Money)
            {
                GimbalGameManager.ScreenManager.PushScreen(
                    GimbalGameInstance.LaunchGameServer(FlightTestWorld.GetServerOptions(), mVehicle.DuplicateMeFromBluePrints(true)));

                HaltInputCallback(this, new EventArgs());
            }
            else
            {
                IScreen theDialog =
                    new Dialog("Unable to test this design. The cost of a test prototype exceeds your allotted budget.");
                GimbalGameManager.ScreenManager.PushScreen(theDialog);
                HaltInputCallback(this, new EventArgs());
                return;
            }
        }

        /// <summary>
        /// Leaves at once when nothing is unsaved; otherwise a confirmation dialog leaves only on
        /// Yes, through AcceptLeaveCallback.
        /// </summary>
        public void DoneButtonCallback(object sender, EventArgs e)
        {
            if (mSaveIsDirty)
            {
                IScreen theDialog =
                    new ConfirmationDialog("You have unsaved changes.\n\nAre you sure you want to leave?", "Yes", "No");
                ((ConfirmationDialog)theDialog).OnAccept += AcceptLeaveCallback;
                GimbalGameManager.ScreenManager.PushScreen(theDialog);
                HaltInputCallback(this, new EventArgs());
            }
            else
            {
                GimbalGameManager.ScreenManager.RelinquishControl(this, false);
                FireLeaveEvent();
            }
        }

        /// <summary>
        /// Saves, gives up control and fires OnLeave, then raises mFlagForExit so any later
        /// ScreenInput call skips input and relinquishes control.
        /// </summary>
        public void DoneAndAcceptSaveCallback(object sender, EventArgs e)
        {
            SaveButtonCallback(this, new EventArgs());
            GimbalGameManager.ScreenManager.RelinquishControl(this, false);
            mFlagForExit = true;
            FireLeaveEvent();
        }

        /// <summary>
        /// Leaves without saving.
        /// </summary>
        public void DoneAndRejectSaveCallback(object sender, EventArgs e)
        {
            GimbalGameManager.ScreenManager.RelinquishControl(this, false);
            FireLeaveEvent();
        }

        /// <summary>
        /// Saves the current design and then starts a new one.
        /// </summary>
        public void NewAndAcceptSaveCallback(object sender, EventArgs e)
        {
            SaveButtonCallback(this, new EventArgs());
            ClearVehicle();
        }

        /// <summary>
        /// Starts a new design, dropping unsaved changes.
        /// </summary>
        public void NewAndRejectSaveCallback(object sender, EventArgs e)
        {
            ClearVehicle();
        }

        /// <summary>
        /// Confirms leaving with unsaved changes: relinquishes control and reports to the previous
        /// screen.
        /// </summary>
        public void AcceptLeaveCallback(object sender, EventArgs e)
        {
            GimbalGameManager.ScreenManager.RelinquishControl(this, false);
            FireLeaveEvent();
        }

        /// <summary>
        /// A click on a parts bin entry keeps its static data for ScreenUpdate to show and drops
        /// any inspected grid part, so the bin part is what gets described.
        /// </summary>
        public void PartsBinSelectedCallback(object sender, EventArgs e)
        {
            mState = DesignerState.InspectingPartsBinPart;
            PartsBinSelectedEventArgs args = (PartsBinSelectedEventArgs)e;
            mPartsBinData = args.Data;
            mInspectedGridComponent = null;
        }

        /// <summary>
        /// Returns to Chilling when the bin selection is cleared.
        /// </summary>
        public void UnselectedCallback(object sender, EventArgs e)
        {
            mState = DesignerState.Chilling;
        }



        //for dragging off things in the bin
        public void GrabCallback(object sender, EventArgs e)
        {
            //player grabbed an object in the bin.

            mState = DesignerState.DraggingPart;

            // A bin grab starts a fresh drag: the current selection and selector index are saved
            // so a failed drop can restore them in ReleaseAndMountPart and MountPart.
            mSelectedGridComponentBeforeBinGrab = mSelectedGridComponent;
            mUndoDragSelectedIndex = mPartSelector.SelectedIndex;
        
            PartsBinDragGrabEventArgs args = (PartsBinDragGrabEventArgs)e;
            // Builds the grabbed part by reflection from its type's full name in this assembly,
            // then makes it the core of a throwaway vehicle owned by a throwaway player introduced
            // to the editor world as insignificant, so it can be updated and drawn while loose.
            // CreateInstance needs a public parameterless constructor, and the cast needs the type
            // to be a Component.
            Assembly assembly = Assembly.GetExecutingAssembly();
            Player debugOwner = new Player(mWorld.TeamA);
            debugOwner.AssignPrimaryVehicle(new Vehicle("Parts Bin Part", debugOwner, ClippingType.ActiveVehicle));
            debugOwner.PrimaryVehicle.AssignCoreComponent((Component)assembly.CreateInstance(args.GrabbedType.FullName));
            debugOwner.PrimaryVehicle.CoreComponent.AssignDefaultControls();
            mWorld.IntroduceNewPlayer(debugOwner, PlayerType.Insignificant);
            // Updated once with an empty GameTime before the drag begins, as RefreshVehicle also
            // does for the core.
            debugOwner.PrimaryVehicle.CoreComponent.Update(new GameTime());
            mSelectedGridComponent = debugOwner.PrimaryVehicle.CoreComponent;
            // Small fixed offset between cursor and part for bin drags, unlike the measured offset
            // used when a placed part is picked up.
            mMouseGrabWorldOffset = new Vector2(-3f, -3f);
            // No undo parent: unless it is a platform dropped while the design has no core, a bin
            // part released with no valid target is thrown away by MountPart.
            mUndoDragParent = null;
            // Marks this as a bin drag; only bin drags can be mirrored, see IsMirrorDragRightNow.
            mDragIsAPartsBinDrag = true;
        }

        /// <summary>
        /// The selector's payload is the Component itself, so choosing an entry selects that part
        /// directly.
        /// </summary>
        public void PartSelectorCallback(object sender, EventArgs e)
        {
            mSelectedGridComponent = (Component)(((SelectorEventArgs)e).Entry.Payload);
        }

        /// <summary>
        /// Removes the selected part. A non-core part first has links pointing at it cleared across
        /// the design, then is discarded, and the rebuilt selector gets its old index clamped to
        /// 1..count-1, so index 5 with four entries left selects entry 3. Removing the core clears
        /// the design's core and both part references. ScreenUpdate greys the button out for a core
        /// that still has children.
        /// </summary>
        public void RemoveButtonCallback(object sender, EventArgs e)
        {
            if (mSelectedGridComponent != null)
            {
                if (!mSelectedGridComponent.IsCoreComponent)
                {
                    ClearLinkerLinks(mSelectedGridComponent);
                    int preserveIndex = mPartSelector.SelectedIndex;
                    mSelectedGridComponent.Discard();
                    mSelectedGridComponent = null;
                    RefreshVehicle();
                    RefreshPartSelector();
                    preserveIndex = Utility.Clamp(preserveIndex, 1, mPartSelector.Entries.Count - 1);
                    mPartSelector.Select(preserveIndex);
                }
                else
                {
                    mSelectedGridComponent = null;
                    mVehicle.ClearCoreComponent();
                    mInspectedGridComponent = null;
                    RefreshVehicle();
                    RefreshPartSelector();
                }
            }
        }

        public void CwButtonCallback(object sender, EventArgs e)
        {
            RotateSelectedPart(true);
        }

        public void CcwButtonCallback(object sender, EventArgs e)
        {
            RotateSelectedPart(false);          
        }

        /// <summary>
        /// Turns the selected part by pi/16, or by pi/128 with Shift held, applying the same
        /// increment to its live angle and its BaseAngle. If the refreshed design then passes
        /// VehicleMaxRadius, the turn is undone and the refusal sound plays. Needs a core, since
        /// VehicleExceedsBounds reads it.
        /// </summary>
        public void RotateSelectedPart(bool clockwise)
        {
            float sign = clockwise ? 1f : -1f;
            float rotationIncrement = 0f;
            if (mSelectedGridComponent != null)
            {
                if (mFineControl)
                {
                    rotationIncrement = (float)Math.PI * 0.0078125f * sign; //360 / 256
                }
                else
                {
                    rotationIncrement = (float)Math.PI * 0.0625f * sign;  //360/32 = 11.25 degrees
                }
                mSelectedGridComponent.Physics.Angle += rotationIncrement;
                mSelectedGridComponent.BaseAngle += rotationIncrement;

                RefreshVehicle();
                RefreshPartSelector();

                if (VehicleExceedsBounds)
                {
                    mSelectedGridComponent.Physics.Angle += -rotationIncrement;
                    mSelectedGridComponent.BaseAngle += -rotationIncrement;
                    RefreshVehicle();
                    RefreshPartSelector();
                    GimbalGameManager.SoundManager.Play("outofammo");
                }
            }
        }

        /// <summary>
        /// Nudges the selected part and keeps the move only if the design stays in bounds and the
        /// new spot is still a valid mount on its current parent; otherwise the move is reversed
        /// and the refusal sound plays. ScreenInput calls it only for parts with a parent, in
        /// 0.5-unit steps from the arrow keys.
        /// </summary>
        public void MoveSelectedPart(Vector2 direction)
        {
            if (mSelectedGridComponent != null)
            {
                mSelectedGridComponent.Physics.Position += direction;

                RefreshVehicle();
                RefreshPartSelector();

                Component foundMountableDummy = null;
                Component foundTouchableDummy = null;
                // The part's current parent must be the mount found at the new spot; sliding over
                // onto a different part counts as a refusal, since moving never re-parents.
                bool placementTolerable =
                    mVehicle.CoreComponent.CheckSpotForMountable(mSelectedGridComponent, mSelectedGridComponent.AbsolutePosition, mSelectedGridComponent, null, out foundMountableDummy, out foundTouchableDummy) &&
                    (foundMountableDummy == mSelectedGridComponent.ParentAttachment);

                if (VehicleExceedsBounds || !placementTolerable)
                {
                    mSelectedGridComponent.Physics.Position += -direction;
                    RefreshVehicle();
                    RefreshPartSelector();
                    GimbalGameManager.SoundManager.Play("outofammo");
                }
                else
                {
                    GimbalGameManager.SoundManager.Play("bink");
                }
            }
        }

        /// <summary>
        /// Two phases. If the name changed since the last save, the vehicle's cache entry is
        /// removed first. Then author name and serial are stamped, IsCachedOnly is cleared and the
        /// vehicle is saved; on success the dirty flags reset, mVehicleChanged is raised for the
        /// caller, the id is kept for FireLeaveEvent, tooltips move from the previous id, and a
        /// dialog shows the file path. A failure in the second phase, or a design without a core,
        /// runs AuditDesign instead.
        /// </summary>
        public void SaveButtonCallback(object sender, EventArgs e)
        {
            if (mVehicle != null && mVehicle.CoreComponent != null)
            {
                try
                {
                    //do the vehicle name change thing, if applicable.
                    if (mSaveNameIsDirty)
                    {
                        //delete the old one.
                        GimbalGameManager.VehicleCache.RemoveVehicle(mVehicle);
                    }
                }
                catch (Exception sigh)
                {
                    throw sigh;
                }
            }

            if (mVehicle != null && mVehicle.CoreComponent != null)
            {
                try
                {
                    // Captured before saving so tooltips filed under the previous id can be moved
                    // to the saved vehicle afterwards.
                    Guid prevV0Guid = mVehicle.VehicleGuid;
                    mVehicle.VehicleAuthorName = GimbalGameManager.ClientOptions.PlayerName;
                    mVehicle.VehicleAuthorID = GimbalGameManager.ClientOptions.SerialNumber;
                    mVehicle.IsCachedOnly = false;

                    GimbalGameManager.VehicleCache.SaveVehicle(mVehicle);

                    mSaveIsDirty = false;
                    mVehicleChanged = true;
                    mSaveNameIsDirty = false;
                    mSaveNameOld = null;
                    mDoneEditingVehicleGuid = mVehicle.VehicleGuid;
                    
                    GimbalGameManager.ToolTipDatabase.MoveAllVehicleToolTips(prevV0Guid, mVehicle);

                    Dialog sigh = new Dialog("\"" + mVehicle.VehicleName + "\" has been\nsaved to your Hangar.\n\nFile:\n" + (mVehicle.FilePath));
                    GimbalGameManager.ScreenManager.PushScreen(sigh);
                    // AuditDesign runs only after the player dismisses the saved dialog.
                    sigh.OnAccept += DoneSavingCallback;

                    HaltInputCallback(this, new EventArgs());

                }
                catch (Exception)
                {
                    mVehicle.AuditDesign();
                }
            }
            else
            {
                mVehicle.AuditDesign();
            }
        }

        /// <summary>
        /// Audits the design after the save dialog closes, when it still has a core.
        /// </summary>
        public void DoneSavingCallback(object sender, EventArgs e)
        {
            if (mVehicle.CoreComponent != null)
            {
                mVehicle.AuditDesign();
            }
        }

        /// <summary>
        /// New with unsaved changes asks whether to save the old design first: Yes saves and
        /// clears, No just clears. Without unsaved changes it clears at once.
        /// </summary>
        public void NewButtonCallback(object sender, EventArgs e)
        {
            if (mSaveIsDirty)
            {
                IScreen theDialog =
                    new ConfirmationDialog("You have unsaved changes.\n\nSave old design?", "Yes", "No");
                ((ConfirmationDialog)theDialog).OnAccept += NewAndAcceptSaveCallback;
                ((ConfirmationDialog)theDialog).OnReject += NewAndRejectSaveCallback;

                GimbalGameManager.ScreenManager.PushScreen(theDialog);

                HaltInputCallback(this, new EventArgs());
            }
            else
            {
                ClearVehicle();
            }
        }

        /// <summary>
        /// Notifies the previous screen only when it subscribed. The arguments carry
        /// mDoneEditingVehicleGuid and mVehicleChanged, so a screen that sees a save can find the
        /// design by that id.
        /// </summary>
        private void FireLeaveEvent()
        {
            if (this.OnLeave != null)
            {
                Vehicle livingV0 = null;
                if (mVehicle.CoreComponent != null)
                {
                    mVehicle.DuplicateMeFromBluePrints(false);
                }
                OnLeave(this, new LeaveDesignerEventArgs(mDoneEditingVehicleGuid, livingV0, mVehicleChanged));

            }
        }

        /// <summary>
        /// Tells the whole part tree, through the core, to drop links to component; with no core
        /// there is nothing to notify.
        /// </summary>
        private void ClearLinkerLinks(Component component)
        {
            if (mVehicle.CoreComponent != null)
            {
                mVehicle.CoreComponent.NotifyLinkRemoval(component);
            }
        }

        /// <summary>
        /// Swaps in a new design with a random unused name, default description and fresh owner,
        /// then resets selection, state, parts bin category and name fields. mSaveIsDirty is
        /// cleared only after RefreshVehicle, which sets it.
        /// </summary>
        private void ClearVehicle()
        {
            mVehicle = new Vehicle(GetNewRandomUnusedShipName(), null, ClippingType.ActiveVehicle);
            mVehicle.DateCreated = DateTime.Now;
            mVehicle.DateModified = DateTime.Now;
            mVehicle.VehicleDescription = "No Description.";
            mVehicle.OwnerPlayer = new Player(mWorld.TeamA);
            mVehicle.HUDOuterBounds = null;
            if (mVehicle.CoreComponent != null)
            {
                mVehicle.IntroduceToWorld(mWorld);
				mVehicle.CoreComponent.Physics.Position = Vector2.Zero;
				mVehicle.CoreComponent.Physics.Angle = 0f;
            }
            RefreshVehicle();
            RefreshPartSelector();
            // Selects the first entry of the rebuilt list.
            mPartSelector.Select(0);
            mSaveIsDirty = false;

            mSelectedGridComponent = null;
            mInspectedGridComponent = null;

            mPartsBin.SelectCategory(0);

            RefreshVehicleNameAndDesc();
            mState = DesignerState.Chilling;
        }

        /// <summary>
        /// Recomputes everything derived from the part tree, in order: stats, physics, then placing
        /// the core at minus its centre-of-mass adjustment with zero angle (the point ScreenDraw
        /// lines the CG markers up with), clearing cached values, one update so child positions
        /// follow, then the editor bounds stored as HUD bounds. It marks the save dirty on every
        /// call, so callers that are not edits reset the flag afterwards.
        /// </summary>
        private void RefreshVehicle()
        {
            mVehicle.SolidifyStats();
            if (mVehicle.CoreComponent != null)
            {
                mVehicle.CoreComponent.RebuildPhysics(false);
                mVehicle.CoreComponent.Physics.Position = -mVehicle.CoreComponent.Physics.CoMAdjustment;
                mVehicle.CoreComponent.Physics.Angle = 0f;
                mVehicle.CoreComponent.ClearCacheRecursive();
                mVehicle.CoreComponent.Update(new GameTime());
                mVehicle.CoreComponent.CalculateOuterBoundsForEditor();
                mVehicle.HUDOuterBounds = mVehicle.CoreComponent.BoundingRectangle;
            }

            // Software parts are re-read here so icon slots follow the current tree.
            mSoftwareList = mVehicle.SoftwareList;
            GimbalGameManager.ToolTipDatabase.CleanupVehicleToolTips(mVehicle);
            mSaveIsDirty = true;
        }

        /// <summary>
        /// Rebuilds the selector from the flat part list, skipping missiles; ScreenInput maps a
        /// clicked missile to its parent, so the parent's entry stands for it.
        /// </summary>
        private void RefreshPartSelector()
        {
            List<Component> flatComponents = mVehicle.FlatComponentList;
            mPartSelector.Clear();
            foreach (Component component in flatComponents)
            {
                if (!component.IsMissile)
                {
                    mPartSelector.AddSelectionEntry(new SelectionEntry(component.StaticData.DisplayName, component));
                }
            }
        }

        /// <summary>
        /// True when the core's bounding rectangle passes VehicleMaxRadius; reads the core without
        /// a null check, so it is used only while a core exists.
        /// </summary>
        private bool VehicleExceedsBounds 
        {
            get
            {
                return RectangleExceedsBounds(mVehicle.CoreComponent.BoundingRectangle);
            }
        }

        /// <summary>
        /// Tests whether the core's rectangle, pushed out to include the selected part's rectangle
        /// placed at placementWorldPos, would pass the build limit; false when there is no core or
        /// no selection.
        /// </summary>
        private bool ProspectiveMountExceedsBounds(Component prospectiveMount, Vector2 placementWorldPos)
        {
            if (mVehicle.CoreComponent != null && 
                mSelectedGridComponent != null)
            {
                RectangleBounds rect = mVehicle.CoreComponent.BoundingRectangle;
                rect = rect.PushOut(mSelectedGridComponent.BoundingRectangle, placementWorldPos);
                return RectangleExceedsBounds(rect);
            }
            return false;
        }

        /// <summary>
        /// Checks each edge against the plus or minus VehicleMaxRadius square with strict
        /// comparisons: Left at -120 or Bottom at 113 fails, while a rectangle from -112 to 112 on
        /// both axes passes.
        /// </summary>
        private bool RectangleExceedsBounds(RectangleBounds rect)
        {
            int xSign = 0;
            int ySign = 0;

            return (rect.Left + xSign < -VehicleMaxRadius || rect.Right + xSign > VehicleMaxRadius ||
                rect.Top + ySign < -VehicleMaxRadius || rect.Bottom + ySign > VehicleMaxRadius);
        }

        /// <summary>
        /// Drops the dragged part. In a mirror drag a shallow duplicate is placed at the part's
        /// position with X negated, so (40, 10) becomes (-40, 10), and given its own throwaway
        /// owner in the world. MountPart runs for the original and, when mirroring, for the
        /// duplicate. Selection afterwards: the original if it mounted, the duplicate if only it
        /// mounted, otherwise the pre-drag selection. A failed original also has links to it
        /// cleared, and state returns to Chilling.
        /// </summary>
        private void ReleaseAndMountPart(Vector2 mouseWorldCoords)
        {
            Component mountThis = mSelectedGridComponent;
            Component duplicate = null;
            bool isMirror = IsMirrorDragRightNow;
            if (isMirror)
            {
                duplicate = mSelectedGridComponent.DuplicateMeShallow();
                duplicate.Physics.Position = mSelectedGridComponent.Physics.Position * new Vector2(-1, 1);
                Assembly assembly = Assembly.GetExecutingAssembly();
                Player debugOwner = new Player(mWorld.TeamA);
                debugOwner.AssignPrimaryVehicle(new Vehicle("Parts Bin Part Mirrored", debugOwner, ClippingType.ActiveVehicle));
                debugOwner.PrimaryVehicle.AssignCoreComponent(duplicate);
                mWorld.IntroduceNewPlayer(debugOwner, PlayerType.Insignificant);                
            }

            bool worked = MountPart(mSelectedGridComponent.AbsolutePosition, mProspectiveMountParent, mSelectedGridComponent);
            bool workedMirrored = false;
            if (isMirror)
            {
                // mountThis still refers to the dropped part here even if the first MountPart call
                // threw it away and set mSelectedGridComponent to null.
                workedMirrored = MountPart(mountThis.AbsolutePosition * new Vector2(-1, 1), mProspectiveMountParentMirrored, duplicate);
            }
            if (worked)
            {
                mPartSelector.Select(mSelectedGridComponent);
            }
            else if (!worked && !workedMirrored)
            {
                mPartSelector.Select(mSelectedGridComponentBeforeBinGrab);
                mSelectedGridComponent = mSelectedGridComponentBeforeBinGrab;
                mSelectedGridComponentBeforeBinGrab = null;
            }
            else
            {
                mPartSelector.Select(duplicate);
            }

            if (!worked)
            {
                ClearLinkerLinks(mountThis);
            }


            mCaughtDownClickOnComponent = false;
            mState = DesignerState.Chilling;
            mStatusLabel.Text = "";
        }

        /// <summary>
        /// Applies a drop and returns whether it placed or discarded the part; does nothing outside
        /// DraggingPart. With a mount parent, the part must pass EditorOkayToMount and is attached
        /// at placementWorldPos converted into the parent's frame. Without one, a first platform
        /// becomes the core. Otherwise the drop is undone or the part discarded, depending on where
        /// it landed.
        /// </summary>
        private bool MountPart(Vector2 placementWorldPos, Component mountParent, Component mountComponent)
        {
            if (mState == DesignerState.DraggingPart)
            {
                Vector2 placementScreenPos = Vector2.Transform(placementWorldPos, mWorld.Camera.GetCameraTransform(0f));

                if (mountParent != null)
                {
                    string reason = "";
                    if (!mountComponent.EditorOkayToMount(mountParent, out reason))
                    {
                        return false;
                    }
                    //currently dragging from the parts bin, let it go and attach.
                    Vector2 localMountPos = Vector2.Transform(placementWorldPos - mountParent.AbsolutePosition, Matrix.CreateRotationZ(-mountParent.AbsoluteAngle));

                    // Software parts sit at their parent's origin whatever the drop point.
                    if (PartsBin.IsSoftware(mountComponent))
                    {
                        localMountPos = Vector2.Zero;
                    }

                    // The local position is the world offset rotated by minus the parent's angle:
                    // a parent at (10, 0) turned pi/2, with the drop at (10, 5), gives offset (0,
                    // 5) and local position (5, 0).
                    mountComponent.Physics.Position = localMountPos;
                    // Angles become relative to the parent the same way; BaseAngle records minus
                    // the parent's absolute angle.
                    mountComponent.Physics.Angle -= mountParent.AbsoluteAngle;
                    mountComponent.BaseAngle = -mountParent.AbsoluteAngle;
                    mountParent.AddAttachmentToThis(mountComponent);
                    RefreshPartSelector();
                    RefreshVehicle();
                    GimbalGameManager.SoundManager.Play("mount");
                    // Going over budget does not block the mount; it only plays warning sounds.
                    if (mVehicle.Price > GimbalGameManager.ClientOptions.Money)
                    {
                        GimbalGameManager.SoundManager.Play("outofammo");
                        GimbalGameManager.SoundManager.PlayLater("budget_exceeded", 0.5f);
                    }
                    return true;
                }
                else if (mProspectiveFirstMountPossible)
                {
                    // First platform: it becomes the core at the origin with zero angle and enters
                    // the world.
                    mVehicle.AssignCoreComponent(mountComponent);
                    mountComponent.Physics.Position = Vector2.Zero;
                    mountComponent.Physics.Angle = 0f;
                    mVehicle.IntroduceToWorld(mWorld);
                    RefreshVehicle();
                    RefreshPartSelector();
                    mProspectiveFirstMountPossible = false;
                    GimbalGameManager.SoundManager.Play("mount");
                    return true;
                }
                else
                {
                    //currently dragging a part OUT of the design, let it go.
                    bool movedOntoRemoveButton = mRemoveButton.Hovering;
                                
                    // Hover tests decide whether the player meant to discard: with no mount parent
                    // and no first mount, a drop on the remove button or the parts bin throws the
                    // part away.
                    bool movedOntoPartsBin = mPartsBin.TestHovering(mPosition, placementScreenPos);
            

                    // A platform dropped off target while the design has no core goes back in as
                    // the core at its undo position; an attached part returns to its old parent at
                    // its old local position. Both fall through to return false, so
                    // ReleaseAndMountPart restores the earlier selection.
                    if (PartsBin.IsFuselage(mountComponent) && 
                        mVehicle.CoreComponent == null && 
                        !movedOntoRemoveButton && !movedOntoPartsBin) //the only way fuselage can have a parent is if is empty, and has zero children.
                    {
                        //grabbed up fuselage, dropped it not onto core component.
                        mountComponent.Physics.Position = mUndoDragPos;
                        mVehicle.AssignCoreComponent(mountComponent);
                    }
                    else if (mUndoDragParent != null && 
                        !movedOntoRemoveButton && 
                        !movedOntoPartsBin)
                    {
                        //undo dragging (it was previously attached)
                        mountComponent.Physics.Position = mUndoDragPos;
                        mountComponent.Physics.Angle -= mUndoDragParent.AbsoluteAngle;
                        mUndoDragParent.AddAttachmentToThis(mountComponent);
                    }
                    else  //throw to the ground
                    {
                        // Discarded: the tree is refreshed without it and the selector returns to
                        // its pre-drag index. Counts as handled.
                        mSelectedGridComponent = null; //you dropped something in the drink.
                        RefreshVehicle();
                        RefreshPartSelector();
                        mPartSelector.Select(mUndoDragSelectedIndex);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Per-frame input. Exits at once when flagged for exit and reads nothing until
        /// mReadyForInput is set. Each ready frame converts the mouse to world units, feeds
        /// PickingLink, lets GUI controls claim the input, then handles shortcuts, drag release,
        /// hover and press on parts, drag start, drag following with mount prospecting, Delete,
        /// Ctrl+S, Shift and the scroll wheel, and finally stores this frame's states.
        /// </summary>
        public void ScreenInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
        {
            // Set by DoneAndAcceptSaveCallback; once raised, input is not read again.
            if (mFlagForExit)
            {
                GimbalGameManager.ScreenManager.RelinquishControl(this, false);
                FireLeaveEvent();
                return;
            }
            //I was getting a phantom click on a control when a "stale" message from a dialog was processed.
            if (mReadyForInput)
            {
                // World coordinates of the cursor, shared by everything below in this frame.
                mMouseWorldCoords = Vector2.Transform(new Vector2(mouseState.X, mouseState.Y), mWorld.Camera.GetInvertedCameraTransform(0f));

                // While picking a link, the candidate is whatever part is under the cursor, with
                // missiles standing for their parent; it is offered to the linker only if the
                // selected part accepts it through EditorOkayToLink. The touch candidate is
                // cleared in this mode.
                if (mState == DesignerState.PickingLink)
                {
                    mCurrentLinker.PotentialLinkWorldPos = mMouseWorldCoords + mMouseGrabWorldOffset;
                    if (mVehicle.CoreComponent.CheckSpotForHit(mMouseWorldCoords, null, out mInspectedGridComponent))
                    {
                        if (mInspectedGridComponent != null && mInspectedGridComponent.IsMissile)
                        {
                            mInspectedGridComponent = mInspectedGridComponent.ParentAttachment;
                        }
                        if (mSelectedGridComponent.EditorOkayToLink(mInspectedGridComponent))
                        {
                            mProspectiveMountParent = mInspectedGridComponent;
                            mCurrentLinker.PotentialLink = mInspectedGridComponent;
                        }
                        else
                        {
                            mProspectiveMountParent = null;
                            mCurrentLinker.PotentialLink = null;
                        }
                    }
                    else
                    {
                        mProspectiveMountParent = null;
                        mCurrentLinker.PotentialLink = null;
                    }
                    mProspectiveTouchParent = null;
                }



                // GUI controls get the input first unless a part is being dragged. The sorted list
                // puts a control that hogs input at the front; if it does, only it sees this
                // frame. Otherwise the first control reporting that it handled the input ends the
                // frame. Both returns skip everything below, including storing the last key and
                // mouse states.
                if (mState != DesignerState.DraggingPart)
                {
                    //sort them.  This will promote things that want input (like open text boxes).
                    mControls.Sort(new GUIControlComparer());
                    //test controls; will only test input from one that is already "hogging" it,
                    //and only try to find a new one if they all fail.
                    if (mControls[0].WantsToHogInput) //if one is already hogging input, let it.
                    {
                        mControls[0].DoInput(gameTime, keyboardState, bririniaPadState, mouseState);
                        return;
                    }
                    else  //else, let them try to find someone who responds and wants to hog.
                    {
                        foreach (IGUIControl control in mControls)
                        {
                            if (control.DoInput(gameTime, keyboardState, bririniaPadState, mouseState))
                            {
                                return;
                            }
                        }
                    }
                }
                else //if there is a part you are grabbing in the editor, test buttons like remove etc.
                {
                    // During a drag only the remove button reads input, so its hover state is
                    // current when MountPart checks for a drop on it.
                    mRemoveButton.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);
                }



                // Key shortcuts fire only on the frame a key goes from up to down, comparing with
                // mLastKeyboardState.
                if (mLastKeyboardState.IsKeyUp(Keys.PageUp) && keyboardState.IsKeyDown(Keys.PageUp))
                {
                    mPartSelector.StepLeft();
                }
                if (mLastKeyboardState.IsKeyUp(Keys.PageDown) && keyboardState.IsKeyDown(Keys.PageDown))
                {
                    mPartSelector.StepRight();
                }
                // Arrow keys nudge the selected part by half a world unit per press; only parts
                // with a parent can be nudged this way.
                if (mSelectedGridComponent != null)
                {
                    if (mSelectedGridComponent.ParentAttachment != null)
                    {
                        float movingDistance = 0.5f;
                        if (mLastKeyboardState.IsKeyUp(Keys.Up) && keyboardState.IsKeyDown(Keys.Up))
                        {
                            MoveSelectedPart(new Vector2(0, -movingDistance));
                        }
                        if (mLastKeyboardState.IsKeyUp(Keys.Left) && keyboardState.IsKeyDown(Keys.Left))
                        {
                            MoveSelectedPart(new Vector2(-movingDistance, 0));
                        }
                        if (mLastKeyboardState.IsKeyUp(Keys.Down) && keyboardState.IsKeyDown(Keys.Down))
                        {
                            MoveSelectedPart(new Vector2(0, movingDistance));
                        }
                        if (mLastKeyboardState.IsKeyUp(Keys.Right) && keyboardState.IsKeyDown(Keys.Right))
                        {
                            MoveSelectedPart(new Vector2(movingDistance, 0));
                        }
                    }
                }

                if (GimbalGameManager.ClientOptions.DebugMode && keyboardState.IsKeyDown(Keys.F10))
                {
                    mRenderOutlineMode = true;
                }
                else
                {
                    mRenderOutlineMode = false;
                }


                // Escape uses the held state rather than an edge: with unsaved changes the
                // dialog's HaltInputCallback stops repeats, and without them the screen leaves at
                // once.
                if (keyboardState.IsKeyDown(Keys.Escape))
                {
                    if (mSaveIsDirty)
                    {
                        IScreen theDialog =
                            new ConfirmationDialog("You have unsaved changes.\nAre you sure you want to leave?", "Yes", "No");
                        ((ConfirmationDialog)theDialog).OnAccept += AcceptLeaveCallback;
                        GimbalGameManager.ScreenManager.PushScreen(theDialog);
                        HaltInputCallback(this, new EventArgs());
                        return;
                    }
                    else
                    {
                        GimbalGameManager.ScreenManager.RelinquishControl(this, false);
                        FireLeaveEvent();
                    }
                }

                // Releasing the button ends a drag. The first-mount flag is cleared here after the
                // release check and recomputed further down for the next frame.
                if (mState == DesignerState.DraggingPart)
                {
                    if (mouseState.LeftButton == ButtonState.Released)
                    {
                        ReleaseAndMountPart(mMouseWorldCoords);
                    }
                    if (mProspectiveFirstMountPossible)
                    {
                        mProspectiveFirstMountPossible = false;
                    }
                }
                else if (mState == DesignerState.Chilling || 
                    mState == DesignerState.InspectingPartsBinPart ||
                    mState == DesignerState.InspectingVehiclePart)
                {
                    // With no pending press on a part, find what is under the cursor; software
                    // icons are tested before grid parts.
                    if (!mCaughtDownClickOnComponent)
                    {
                        Component softwareComponent = CheckSoftwareForMouseOver(mouseState);
                        if (softwareComponent == null)
                        {
                            if (mVehicle.CoreComponent != null)
                            {
                                mVehicle.CoreComponent.CheckSpotForHit(mMouseWorldCoords, mSelectedGridComponent, out mInspectedGridComponent);
                            }
                        }
                        else
                        {
                            mInspectedGridComponent = softwareComponent;
                        }


                        // Missiles are not selectable on their own; a hit on one is redirected to
                        // its parent part.
                        if (mInspectedGridComponent != null && mInspectedGridComponent.IsMissile)
                        {
                            mInspectedGridComponent = mInspectedGridComponent.ParentAttachment;
                        }

                        if (mInspectedGridComponent != null)
                        {
                            // Hovering a part switches to InspectingVehiclePart; a press also
                            // selects it, syncs the selector, and records where and how far from
                            // the part the press was, ready for a possible drag.
                            mState = DesignerState.InspectingVehiclePart;

                            //if you clicked down, this is your selection.
                            if (mouseState.LeftButton == ButtonState.Pressed)
                            {
                                mSelectedGridComponent = mInspectedGridComponent;
                                // Linear search for the selector entry whose payload is the
                                // selected part.
                                for (int i = 0; i < mPartSelector.Entries.Count; i++)
                                {
                                    SelectionEntry se = mPartSelector.Entries[i];
                                    if (se.Payload == mSelectedGridComponent)
                                    {
                                        mPartSelector.Select(i);
                                        break;
                                    }
                                }
                                mMouseGrabScreenCoords = new Vector2(mouseState.X, mouseState.Y);
                                // Offset from cursor to the part's position, so a drag keeps the
                                // part at the same spot under the cursor; a part at (100, 40)
                                // pressed at (96, 44) gives (4, -4).
                                mMouseGrabWorldOffset = mSelectedGridComponent.AbsolutePosition - mMouseWorldCoords;

                                // Software is picked from its icon, not from the grid, so its
                                // offset is measured to the icon's centre: slot position plus 16
                                // for the 32-pixel icon, converted to world units.
                                if (PartsBin.IsSoftware(mSelectedGridComponent))
                                {
                                    Vector2 softwareScreenPos = PositionForSoftware(GetSoftwareIndex(mSelectedGridComponent)) + new Vector2(16, 16);
                                    Vector2 softwareWorldPos = Vector2.Transform(softwareScreenPos, mWorld.Camera.GetInvertedCameraTransform(0f));
                                    mMouseGrabWorldOffset = softwareWorldPos - mMouseWorldCoords;
                                }

                                mCaughtDownClickOnComponent = true;
                            }
                        }
                        else
                        {
                            // Nothing under the cursor: fall back to Chilling, unless a parts bin
                            // part is still being inspected.
                            if (mState != DesignerState.InspectingPartsBinPart)
                            {
                                mState = DesignerState.Chilling;
                            }

                            // A press on empty space inside the 512-pixel grid square clears the
                            // selection and points the selector at the core.
                            if (mouseState.LeftButton == ButtonState.Pressed &&
                                Utility.RectangleTest(mPosition + mGridCenter -
                                    new Vector2(256, 256),
                                    new Vector2(512, 512),
                                    new Vector2(mouseState.X, mouseState.Y)))
                            {
                                mPartSelector.Select(mVehicle.CoreComponent);
                                mSelectedGridComponent = null;
                            }
                        }
                    }
                    else if (mCaughtDownClickOnComponent)
                    {
                        // The press turns into a drag only after moving beyond DragThreshold. The
                        // undo record is taken before detaching; dragging the core empties the
                        // design's core, any other part is detached from its parent.
                        if ((mMouseGrabScreenCoords - new Vector2(mouseState.X, mouseState.Y)).Length() > DragThreshold)
                        {
                            mState = DesignerState.DraggingPart;
                            mSelectedGridComponentBeforeBinGrab = mSelectedGridComponent;
                            mUndoDragParent = mSelectedGridComponent.ParentAttachment;
                            mUndoDragPos = mSelectedGridComponent.Physics.Position;
                            mUndoDragSelectedIndex = mPartSelector.SelectedIndex;
                            if (mSelectedGridComponent.IsCoreComponent)
                            {
                                mVehicle.ClearCoreComponent();
                                mInspectedGridComponent = null;
                            }
                            else
                            {
                                mSelectedGridComponent.ReallyDetach();
                            }
                            mCaughtDownClickOnComponent = false;
                            // A part pulled from the design is never mirrored.
                            mDragIsAPartsBinDrag = false;
                        }
                    }
                }

                // Releasing without passing the threshold leaves the part selected but not
                // dragged.
                if (mCaughtDownClickOnComponent)
                {
                    if (mouseState.LeftButton == ButtonState.Released)
                    {
                        mCaughtDownClickOnComponent = false;
                    }
                }


                // Dragging: the part follows cursor plus grab offset, minus its centre-of-mass
                // adjustment rotated to its angle; snapping, when ticked, applies to the final
                // position.
                if (mState == DesignerState.DraggingPart)
                {
                    mSelectedGridComponent.Physics.Position = mMouseWorldCoords + mMouseGrabWorldOffset - Utility.Rotate(mSelectedGridComponent.Physics.CoMAdjustment, mSelectedGridComponent.AbsoluteAngle);
                    if (mSnapCheckbox.State)
                    {
                        mSelectedGridComponent.Physics.Position = Utility.Snap(mSelectedGridComponent.Physics.Position, SnapSize);
                    }
                    mSelectedGridComponent.ClearCacheRecursive();

                    // Prospective targets are recomputed from scratch each frame, starting from
                    // null.
                    Vector2 reverseSide = (mMouseWorldCoords + mMouseGrabWorldOffset);
                    Vector2 placementScreen = reverseSide*new Vector2(-1,1);
                    mProspectiveMountParent = null;
                    mProspectiveTouchParent = null;
                    mProspectiveMountParentMirrored = null;

                    // No core yet and the dragged point inside the 256-unit square around the
                    // origin: only a platform can start a design.
                    if (mVehicle.CoreComponent == null && Utility.RectangleTest(new Vector2(-128, -128), new Vector2(256, 256), reverseSide))
                    {
                        //player has something and is just getting started with it.
                        if (PartsBin.IsFuselage(mSelectedGridComponent))
                        {
                            mProspectiveFirstMountPossible = true;
                        }
                        else
                        {
                            this.mStatusPumpedMessage = "You must first choose a platform";
                        }
                    }
                    else
                    {
                        if (mVehicle.CoreComponent != null)
                        {
                            // A platform over the central square can replace the core only when
                            // the core has no children; otherwise the status line explains.
                            if (PartsBin.IsFuselage(mSelectedGridComponent))
                            {
                                if (Utility.RectangleTest(new Vector2(-128, -128), new Vector2(256, 256), reverseSide))
                                {
                                    if (mVehicle.CoreComponent.ChildAttachments.Count == 0)
                                    {
                                        mProspectiveFirstMountPossible = true;
                                    }
                                    else
                                    {
                                        mStatusPumpedMessage = "Remove all parts before replacing your platform";
                                    }
                                }
                            }
                            else if (PartsBin.IsSoftware(mSelectedGridComponent))
                            {
                                // Software finds a host through CheckSpotForMountable; mouse,
                                // target and point defense controllers search only among turret
                                // mounts. Any software that finds no host but sits in the top
                                // strip of the central square, y from -128 to -78, falls back to
                                // the core.
                                Type mustMountToType = null;
                                if (mSelectedGridComponent is Parts.GimbalMouseController ||
                                mSelectedGridComponent is Parts.GimbalTargetController ||
                                mSelectedGridComponent is Parts.PointDefenseController)
                                {
                                    mustMountToType = typeof(BaseTurretMount);
                                }
                                mVehicle.CoreComponent.CheckSpotForMountable(
                                    mSelectedGridComponent,
                                    mSelectedGridComponent.AbsolutePosition,
                                    null,  //there is no space to check.
                                    mustMountToType,
                                    out mProspectiveMountParent,
                                    out mProspectiveTouchParent);

                                if (mProspectiveMountParent == null &&
                                    Utility.RectangleTest(new Vector2(-128, -128), new Vector2(256, 50), reverseSide))
                                {
                                    mProspectiveMountParent = mVehicle.CoreComponent;
                                }
                            }
                            else
                            {
                                // Ordinary parts look for a mount at their own position and at the
                                // mirrored position with X negated; the mirrored result matters
                                // only in mirror drags.
                                Component mountableMirror = null;
                                mVehicle.CoreComponent.CheckSpotForMountable(
                                    mSelectedGridComponent,
                                    mSelectedGridComponent.AbsolutePosition,
                                    null, null,
                                    out mProspectiveMountParent,
                                    out mProspectiveTouchParent);
                                mVehicle.CoreComponent.CheckSpotForMountable(
                                    mSelectedGridComponent,
                                    mSelectedGridComponent.AbsolutePosition * new Vector2(-1, 1),
                                    null, null,
                                    out mProspectiveMountParentMirrored,
                                    out mountableMirror);
                            }

                            //if there is something where you are dragging it is an illegal spot, clear it out.
                            string reason = "";
                            string reasonMirrored = "";
                            // Candidates the part refuses through EditorOkayToMount are dropped.
                            // The main and touch checks write the same reason variable, and
                            // whatever it holds at the end goes to the status line when not empty.
                            if (mProspectiveMountParent != null && 
                                !mSelectedGridComponent.EditorOkayToMount(mProspectiveMountParent, out reason))
                            {
                                mProspectiveMountParent = null;
                            }
                            if (mProspectiveMountParentMirrored != null &&
                                !mSelectedGridComponent.EditorOkayToMount(mProspectiveMountParentMirrored, out reasonMirrored))
                            {
                                mProspectiveMountParentMirrored = null;
                            }
                            if (mProspectiveTouchParent != null &&
                                !mSelectedGridComponent.EditorOkayToMount(mProspectiveTouchParent, out reason))
                            {
                                mProspectiveTouchParent = null;
                            }

                            if (!string.IsNullOrEmpty(reason))
                            {
                                mStatusPumpedMessage = reason;
                            }

                            // When both sides have a target, the mirrored mount is cancelled if
                            // CheckSpotForHit on the part reports a hit at the mirrored point or
                            // at three times its X.
                            if (mProspectiveMountParent != null && mProspectiveMountParentMirrored != null)
                            {
                                Component catchDummyMirror = null;
                                if (mSelectedGridComponent.CheckSpotForHit(
                                    mSelectedGridComponent.AbsolutePosition * new Vector2(-1, 1),
                                    out catchDummyMirror) ||
                                    mSelectedGridComponent.CheckSpotForHit(
                                    mSelectedGridComponent.AbsolutePosition * new Vector2(3, 1),
                                    out catchDummyMirror))  //and overlapping my existing design.
                                {
                                    mProspectiveMountParentMirrored = null;
                                }

                            }
                        }

                    }
                }


                // Delete removes the inspected part, or the selection in Chilling, only when the
                // remove button is enabled and no press is pending; input then halts until keys
                // are released, so holding Delete removes one part.
                if (((mState == DesignerState.InspectingVehiclePart) ||
                    (mState == DesignerState.Chilling)) &&
                    !mRemoveButton.GreyOut && !mCaughtDownClickOnComponent)
                {
                    if (keyboardState.IsKeyDown(Keys.Delete))
                    {
                        if (mState == DesignerState.InspectingVehiclePart)
                        {
                            mSelectedGridComponent = mInspectedGridComponent;
                            mInspectedGridComponent = null;
                            RemoveButtonCallback(this, new EventArgs()); // we delete whatever is selectedGrid...
                            mState = DesignerState.Chilling;
                        }
                        else
                        {
                            RemoveButtonCallback(this, new EventArgs()); // we delete whatever is selectedGrid...
                        }
                        HaltInputCallback(this, new EventArgs());
                    }
                }

                // Ctrl+S saves when the save button is enabled; input halts either way.
                if (((mState == DesignerState.InspectingVehiclePart) ||
                    (mState == DesignerState.InspectingPartsBinPart) ||
                    (mState == DesignerState.Chilling)) &&
                    !mCaughtDownClickOnComponent)
                {
                    if (keyboardState.IsKeyDown(Keys.S))
                    {
                        if (keyboardState.IsKeyDown(Keys.RightControl) ||
                            keyboardState.IsKeyDown(Keys.LeftControl))
                        {
                            if (!mSaveButton.GreyOut)
                            {
                                SaveButtonCallback(this, new EventArgs());
                            }
                            HaltInputCallback(this, new EventArgs());
                        }
                    }
                }

                mFineControl = keyboardState.IsKeyDown(Keys.LeftShift) || keyboardState.IsKeyDown(Keys.RightShift);

                // The scroll wheel over a 512-pixel square around mGridCenter steps the selector
                // once per 120 units of wheel change: +240 steps left twice, and a change under
                // 120 does nothing.
                if ((mState != DesignerState.DraggingPart) &&
                    Utility.PointIsInRect(new Vector2(mouseState.X, mouseState.Y), this.mGridCenter - new Vector2(256, 256), new Vector2(512, 512)))
                {
                    if (mouseState.ScrollWheelValue > mLastMouseState.ScrollWheelValue)
                    {
                        int steps = (mouseState.ScrollWheelValue - mLastMouseState.ScrollWheelValue) / 120;
                        for (int i = 0; i < steps; i++)
                        {
                            mPartSelector.StepLeft();
                        }
                    }
                    else if (mouseState.ScrollWheelValue < mLastMouseState.ScrollWheelValue)
                    {
                        int steps = (mLastMouseState.ScrollWheelValue - mouseState.ScrollWheelValue) / 120;
                        for (int i = 0; i < steps; i++)
                        {
                            mPartSelector.StepRight();
                        }
                    }
                }

                // Stored only when the frame got this far, so the edge tests above compare against
                // the last fully handled frame.
                mLastKeyboardState = keyboardState;
                mLastMouseState = mouseState;

            }
            // Re-arms input once nothing is held; this check also runs on frames where input was
            // blocked.
            if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState) && !mReadyForInput)
            {

                mReadyForInput = true;
            }
        }

        /// <summary>
        /// Icon slot for the i-th software part: rows of 17 slots, 29 pixels apart, from a corner
        /// near the grid's top-left. i = 20 falls in row 1, column 3, so the slot is 87 pixels
        /// right and 29 down from that corner.
        /// </summary>
        private Vector2 PositionForSoftware(int i)
        {
            Vector2 temp = mGridCenter + mPosition 
			 + new Vector2(-248f, -247f) //far north west corner screen position
                + new Vector2(0, 0);

            int prepareForSize = 17;
            float prepareForSpacing = 29f;
            int row = i / prepareForSize;
            int column = i % prepareForSize;
            return temp 
                + (new Vector2(column * prepareForSpacing, row * prepareForSpacing));
        }

        /// <summary>
        /// Returns the first software part whose 32-pixel icon slot contains the mouse, or null;
        /// the overlap margin is zero, so each slot tests exactly its own square.
        /// </summary>
        private Component CheckSoftwareForMouseOver(MouseState mouseState)
        {
            float softwareOverlap = 0f;
            float softwareSize = 32f;
            for (int i = 0; i < mSoftwareList.Count; i++)
            {
                Vector2 temp = PositionForSoftware(i);
                if (Utility.RectangleTest(temp - new Vector2(softwareOverlap / 2f, softwareOverlap / 2f),
                    new Vector2(softwareSize + softwareOverlap, softwareSize + softwareOverlap),
                    new Vector2(mouseState.X, mouseState.Y)))
                {
                    return mSoftwareList[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Slot index of a software part in mSoftwareList, matched by reference, or -99 when
        /// absent.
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

        /// <summary>
        /// Centre of the 1024 by 768 layout in screen coordinates.
        /// </summary>
        private Vector2 Center
        {
            get
            {
                return mPosition + (mDimensions / 2f);
            }
        }

        /// <summary>
        /// Mirroring applies only to bin drags of ordinary parts with Mirror Placement ticked;
        /// platforms and software are never mirrored.
        /// </summary>
        private bool IsMirrorDragRightNow
        {
            get
            {
                return mState == DesignerState.DraggingPart &&
                    mDragIsAPartsBinDrag &&
                    mMirrorCheckbox.State && 
                    !PartsBin.IsFuselage(mSelectedGridComponent) &&
                    !PartsBin.IsSoftware(mSelectedGridComponent);
            }
        }

        

        /// <summary>
        /// Hides the category-specific stat labels, then shows the set for the part being
        /// described: the bin part while inspecting the bin, the hovered part while inspecting the
        /// grid, else the selection. Nothing shows when none applies. Propulsion, weapons, turrets
        /// and sensors are checked in that order and only the first match counts.
        /// </summary>
        private void ShowHideCustomLabels()
        {
            //hide basically everything that isn't Hit Points, Mass, Moment, and stat lines that apply.
            mThrustLabel.Hide = true;
            mDamageLabel.Hide = true;
            mROFLabel.Hide = true;
            mAmmoTypeLabel.Hide = true;
            mMagazineSizeLabel.Hide = true;
            mTorqueLabel.Hide = true;
            mPowerLabel.Hide = true;

            Component show = null;
            if (mState == DesignerState.InspectingPartsBinPart)
            {
                show = mPartsBinData.ProtoType;
            }
            else if (mState == DesignerState.InspectingVehiclePart)
            {
                show = mInspectedGridComponent;
            }
            else if (mSelectedGridComponent != null)
            {
                show = mSelectedGridComponent;
            }
            else
            {
                return;
            }

            if (PartsBin.IsType(PartsCategories.Propulsion, show))
            {
                mThrustLabel.Hide = false;
            }
            else if (PartsBin.IsType(PartsCategories.Weapons, show))
            {
                mDamageLabel.Hide = false;
                mROFLabel.Hide = false;
                mAmmoTypeLabel.Hide = false;
                mMagazineSizeLabel.Hide = false;
            }
            else if (PartsBin.IsType(PartsCategories.Turrets, show))
            {
                mTorqueLabel.Hide = false;
            }
            else if (PartsBin.IsType(PartsCategories.Sensors, show))
            {
                mPowerLabel.Hide = false;
            }
        }

        /// <summary>
        /// Hides every custom control, then reveals those matching the part's types. The checks are
        /// independent, so a part can show several groups; a point defense controller shows both
        /// the projectile picker and the guns linker.
        /// </summary>
        private void ShowHideCustomControls(Component componentOfInterest)
        {
            //hide all custom controls, then show the ones that apply.
            this.mCustomDeflectionSlider.Hide = true;
            this.mCustomDeflectionSliderLabel.Hide = true;

            this.mCustomArcSlider.Hide = true;
            this.mCustomArcSliderLabel.Hide = true;
            this.mCustomAutoReturnCheckBox.Hide = true;

            this.mCustomSteerersLinker.Hide = true;
            this.mCustomTurnSpeedSlider.Hide = true;
            this.mCustomTurnSpeedSliderLabel.Hide = true;

            this.mCustomProjectilePicker.Hide = true;
            this.mCustomProjectileTypeLabel.Hide = true;
            this.mCustomGunsLinker.Hide = true;

            this.mCustomSlavesLinker.Hide = true;

            this.mCustomSightPicker.Hide = true;
            this.mCustomSightTypeLabel.Hide = true;
            Component show = componentOfInterest;
            if (show == null)
            {
                return;
            }
            Parts.Rudder rudder = show as Parts.Rudder;
            if (rudder != null)
            {
                this.mCustomDeflectionSlider.Hide = false;
                this.mCustomDeflectionSliderLabel.Hide = false;
            }


            BaseTurretMount bm = show as BaseTurretMount;
            if (bm != null)
            {
                this.mCustomArcSlider.Hide = false;
                this.mCustomArcSliderLabel.Hide = false;
                this.mCustomAutoReturnCheckBox.Hide = false;
            }

            Parts.SpinController lc = show as Parts.SpinController;
            if (lc != null)
            {
                this.mCustomSteerersLinker.Hide = false;
                this.mCustomTurnSpeedSlider.Hide = false;
                this.mCustomTurnSpeedSliderLabel.Hide = false;
            }

            Parts.SequentialFire sc = show as Parts.SequentialFire;
            if (sc != null)
            {
                this.mCustomGunsLinker.Hide = false;
            }

            Parts.GimbalTargetController gtc = show as Parts.GimbalTargetController;
            if (gtc != null)
            {
                this.mCustomProjectilePicker.Hide = false;
                this.mCustomProjectileTypeLabel.Hide = false;
            }
            Parts.PointDefenseController pdc = show as Parts.PointDefenseController;
            if (pdc != null)
            {
                this.mCustomProjectilePicker.Hide = false;
                this.mCustomProjectileTypeLabel.Hide = false;
                this.mCustomGunsLinker.Hide = false;
            }


            Parts.TurretSlaver ts = show as Parts.TurretSlaver;
            if (ts != null)
            {
                this.mCustomSlavesLinker.Hide = false;                
            }

            Parts.GunAimAssist gaa = show as Parts.GunAimAssist;
            if (gaa != null)
            {
                this.mCustomProjectilePicker.Hide = false;
                this.mCustomProjectileTypeLabel.Hide = false;
            }

            BaseGun gun = show as BaseGun;
            if (gun != null)
            {
                this.mCustomSightPicker.Hide = false;
                this.mCustomSightTypeLabel.Hide = false;
            }
        }

        /// <summary>
        /// Copies the vehicle's name and description into the edit boxes.
        /// </summary>
        private void RefreshVehicleNameAndDesc()
        {
            mEditableName.Text = mVehicle.VehicleName;
            mEditableDesc.Text = mVehicle.VehicleDescription;
        }

        /// <summary>
        /// Loads the custom controls from the part: angles become slider Progress (a deflection of
        /// pi/8 gives 0.5), linkers get the part's link lists and the camera transform to draw
        /// links on screen, and pickers select the stored enum values. The point defense check runs
        /// after the sequential-fire check, so it sets the guns linker last when a part is both.
        /// </summary>
        private void RefreshCustomControls(Component componentOfInterest)
        {
            if (componentOfInterest == null)
            {
                return;
            }
            Parts.Rudder rudder = componentOfInterest as Parts.Rudder;
            if (rudder != null)
            {
                mCustomDeflectionSlider.Progress = (rudder.Deflection / ((float)Math.PI / 4f));
                mCustomDeflectionSliderLabel.Text = "Deflection: " + ((float)(180f / Math.PI) * rudder.Deflection).ToString("0") + " degrees";
            }

            BaseTurretMount bm = componentOfInterest as BaseTurretMount;
            if (bm != null)
            {
                mCustomArcSlider.Progress = bm.ArcMax / (2 * (float)Math.PI);
                mCustomArcSliderLabel.Text = "Swept Arc: " + ((float)(180f / Math.PI) * bm.ArcMax).ToString("0") + " degrees";
                mCustomAutoReturnCheckBox.State = bm.AutoReturn;
            }

            Parts.SpinController lc = componentOfInterest as Parts.SpinController;
            if (lc != null)
            {
                mCustomSteerersLinker.LinkList = lc.SteeringThrusters;
                mCustomSteerersLinker.WorldToScreenTransform = mWorld.Camera.GetCameraTransform(0f);
                mCustomTurnSpeedSlider.Progress = lc.MaxAngularVelocity / ((float)Math.PI * 2f);
                mCustomTurnSpeedSliderLabel.Text = "Yaw Rate: " + ((float)(1f / ((float)Math.PI * 2f)) * lc.MaxAngularVelocity).ToString("0.00") + " rot/sec";
            }

            Parts.SequentialFire sc = componentOfInterest as Parts.SequentialFire;
            if (sc != null)
            {
                mCustomGunsLinker.LinkList = sc.Guns;
                mCustomGunsLinker.WorldToScreenTransform = mWorld.Camera.GetCameraTransform(0f);
            }

            Parts.TurretSlaver ts = componentOfInterest as Parts.TurretSlaver;
            if (ts != null)
            {
                mCustomSlavesLinker.LinkList = ts.Slaves;
                mCustomSlavesLinker.WorldToScreenTransform = mWorld.Camera.GetCameraTransform(0f);
            }
                
            Parts.GimbalTargetController gtc = componentOfInterest as Parts.GimbalTargetController;
            if (gtc != null)
            {
                mCustomProjectilePicker.Select(gtc.ProjectileType);
            }
            Parts.PointDefenseController pdc = componentOfInterest as Parts.PointDefenseController;
            if (pdc != null)
            {
                mCustomProjectilePicker.Select(pdc.ProjectileType);
                mCustomGunsLinker.LinkList = pdc.Guns;
                mCustomGunsLinker.WorldToScreenTransform = mWorld.Camera.GetCameraTransform(0f);
            }

            Parts.GunAimAssist gaa = componentOfInterest as Parts.GunAimAssist;
            if (gaa != null)
            {
                mCustomProjectilePicker.Select(gaa.ProjectileType);
            }

            BaseGun gun = componentOfInterest as BaseGun;
            if (gun != null)
            {
                mCustomSightPicker.Select(gun.SightType);
            }
        }

        /// <summary>
        /// Per-frame refresh. Buttons start greyed, then the state chooses what to describe: bin
        /// data, the hovered part, the dragged part, the vehicle or the selection. The chosen part
        /// also drives the status line, the input pickers or controlled-by link, and the custom
        /// controls. Finally save, budget and flight test availability are set, controls update,
        /// and cached part values are cleared.
        /// </summary>
        public void ScreenUpdate(GameTime gameTime)
        {
            mRemoveButton.GreyOut = true;
            mCcwButton.GreyOut = true;
            mCwButton.GreyOut = true;

            ShowHideCustomLabels();

            // The part whose inputs, controller link and custom controls are shown; stays null
            // while inspecting a bin part or when the vehicle summary is shown.
            Component controller = null;

            if (mState == DesignerState.InspectingPartsBinPart)
            {
                mNameLabel.Text = mPartsBinData.DisplayName;
                mPriceLabel.Text = "$" + mPartsBinData.UnitPrice + "T";
                mHitPointsLabel.Text = "Durability: " + mPartsBinData.MaxHitPoints;
                mMassLabel.Text = "Mass: " + mPartsBinData.OriginalPhysics.Mass + " Tons";
                // Moment is shown divided by 4000, so 720000 displays as 180 m4.
                mMomentLabel.Text = "Moment: " + (mPartsBinData.OriginalPhysics.Moment / 4000f).ToString("0") + " m4";
                mDragLabel.Text = "Drag: " + mPartsBinData.ForwardAeroFactor;
                mRCSLabel.Text = "Visibility: " + (mPartsBinData.RadarCrossSection * RCSDisplayMultiplier).ToString("0.0");
                mThrustLabel.Text = "Thrust: " + mPartsBinData.EditorThrust + " tons";
                mTorqueLabel.Text = "Torque: " + mPartsBinData.EditorTorque + " ft/lbs";
                mPowerLabel.Text = "Power: " + mPartsBinData.EditorPower + " kW";
                mDamageLabel.Text = "Damage: " + mPartsBinData.EditorDamage;
                mROFLabel.Text = "Rate: " + mPartsBinData.EditorROF + " shots/sec";
                mAmmoTypeLabel.Text = "Ammo: " + AmmoManager.GetAmmoDisplayName(mPartsBinData.AmmoType);
                mMagazineSizeLabel.Text = "Magazine: " + mPartsBinData.MaxAmmo;
                mDescLabel.Text = mPartsBinData.Description;
                // Called last so a part above the player's rank has all of these texts
                // overwritten.
                TweakLabelsForRestrictedPart(mPartsBinData);
            }
            else if (mState == DesignerState.InspectingVehiclePart)
            {
                mNameLabel.Text = mInspectedGridComponent.StaticData.DisplayName;
                mPriceLabel.Text = "$" + mInspectedGridComponent.StaticData.UnitPrice + "T";
                mHitPointsLabel.Text = "Durability: " + mInspectedGridComponent.StaticData.MaxHitPoints;
                mMassLabel.Text = "Mass: " + mInspectedGridComponent.StaticData.OriginalPhysics.Mass + " Tons";
                mMomentLabel.Text = "Moment: " + (mInspectedGridComponent.StaticData.OriginalPhysics.Moment / 4000f).ToString("0") + " m4";
                mDragLabel.Text = "Drag: " + mInspectedGridComponent.StaticData.ForwardAeroFactor;
                mRCSLabel.Text = "Visibility: " + (mInspectedGridComponent.StaticData.RadarCrossSection * RCSDisplayMultiplier).ToString("0.0");
                mThrustLabel.Text = "Thrust: " + mInspectedGridComponent.StaticData.EditorThrust + " tons";
                mTorqueLabel.Text = "Torque: " + mInspectedGridComponent.StaticData.EditorTorque + " ft/lbs";
                mPowerLabel.Text = "Power: " + mInspectedGridComponent.StaticData.EditorPower + " kW";
                mDamageLabel.Text = "Damage: " + mInspectedGridComponent.StaticData.EditorDamage;
                mROFLabel.Text = "Rate: " + mInspectedGridComponent.StaticData.EditorROF + " shots/sec";

                mAmmoTypeLabel.Text = "Ammo: " + AmmoManager.GetAmmoDisplayName(mInspectedGridComponent.StaticData.AmmoType);
                mMagazineSizeLabel.Text = "Magazine: " + mInspectedGridComponent.StaticData.MaxAmmo;
                mDescLabel.Text = mInspectedGridComponent.StaticData.Description;

                if (mInspectedGridComponent != null)
                {
                    // While inspecting, a core can be removed only when it has no children and
                    // cannot be rotated; any other part can be removed and rotated.
                    if (!mInspectedGridComponent.IsCoreComponent || mInspectedGridComponent.ChildAttachments.Count == 0)
                    {
                        mRemoveButton.GreyOut = false;
                        mCcwButton.GreyOut = mInspectedGridComponent.IsCoreComponent;
                        mCwButton.GreyOut = mInspectedGridComponent.IsCoreComponent;
                    }
                }
                controller = mInspectedGridComponent;
                TweakLabelsForRestrictedPart(mInspectedGridComponent.StaticData);
            }
            else if (mState == DesignerState.DraggingPart)
            {
                mNameLabel.Text = mSelectedGridComponent.StaticData.DisplayName;
                mPriceLabel.Text = "$" + mSelectedGridComponent.StaticData.UnitPrice + "T";
                mHitPointsLabel.Text = "Durability: " + mSelectedGridComponent.StaticData.MaxHitPoints;
                mMassLabel.Text = "Mass: " + mSelectedGridComponent.StaticData.OriginalPhysics.Mass + " Tons";
                mMomentLabel.Text = "Moment: " + (mSelectedGridComponent.StaticData.OriginalPhysics.Moment / 4000f).ToString("0") + " m4";
                mDragLabel.Text = "Drag: " + mSelectedGridComponent.StaticData.ForwardAeroFactor;
                mRCSLabel.Text = "Visibility: " + (mSelectedGridComponent.StaticData.RadarCrossSection * RCSDisplayMultiplier).ToString("0.0");
                mThrustLabel.Text = "Thrust: " + mSelectedGridComponent.StaticData.EditorThrust + " tons";
                mTorqueLabel.Text = "Torque: " + mSelectedGridComponent.StaticData.EditorTorque + " ft/lbs";
                mPowerLabel.Text = "Power: " + mSelectedGridComponent.StaticData.EditorPower + " kW";
                mDamageLabel.Text = "Damage: " + mSelectedGridComponent.StaticData.EditorDamage;
                mROFLabel.Text = "Rate: " + mSelectedGridComponent.StaticData.EditorROF + " shots/sec";

                mAmmoTypeLabel.Text = "Ammo: " + AmmoManager.GetAmmoDisplayName(mSelectedGridComponent.StaticData.AmmoType);
                mMagazineSizeLabel.Text = "Magazine: " + mSelectedGridComponent.StaticData.MaxAmmo;
                mDescLabel.Text = mSelectedGridComponent.StaticData.Description;

                // All three buttons stay enabled during a drag, so the remove button can act as a
                // drop target.
                mRemoveButton.GreyOut = false;
                mCcwButton.GreyOut = false;
                mCwButton.GreyOut = false;
                controller = mSelectedGridComponent;
                TweakLabelsForRestrictedPart(mSelectedGridComponent.StaticData);
            }
            else if (mState == DesignerState.Chilling)
            {
                // With nothing selected, Chilling describes the vehicle as a whole: total price,
                // core durability, mass, moment, drag and visibility, or zeros for an empty
                // design.
                if (mSelectedGridComponent == null)
                {
                    mNameLabel.Text = mVehicle.VehicleName;
                    mPriceLabel.Text = "$" + mVehicle.Price + "T";
                    if (mVehicle.CoreComponent != null)
                    {
                        mHitPointsLabel.Text = "Durability: " + mVehicle.CoreComponent.StaticData.MaxHitPoints;
                        mMassLabel.Text = "Mass: " + mVehicle.CoreComponent.Physics.Mass + " Tons";
                        mMomentLabel.Text = "Moment: " + (mVehicle.CoreComponent.Physics.Moment / 4000f).ToString("0") + " m4";
                        // Vehicle drag comes from ForwardDrag, whereas single parts show their
                        // static aero factor.
                        mDragLabel.Text = "Drag: " + mVehicle.ForwardDrag.ToString("0");
                        mRCSLabel.Text = "Visibility: " + (mVehicle.CoreComponent.RadarCrossSection * RCSDisplayMultiplier).ToString("0.0");
                        TweakLabelsForRestrictedPart(mVehicle.CoreComponent.StaticData);
                    }
                    else
                    {
                        mHitPointsLabel.Text = "Durability: 0";
                        mMassLabel.Text = "Mass: 0 Tons";
                        mMomentLabel.Text = "Moment: 0 m4";
                        mDragLabel.Text = "Drag: 0";
                        mRCSLabel.Text = "Visibility: " + (0f).ToString("0.0");
                    }

                    // A missing description shows as empty text.
                    if (mVehicle.VehicleDescription != null)
                    {
                        mDescLabel.Text = mVehicle.VehicleDescription;
                    }
                    else
                    {
                        mDescLabel.Text = "";
                    }
                }
                else
                {
                    mNameLabel.Text = mSelectedGridComponent.StaticData.DisplayName;
                    mPriceLabel.Text = "$" + mSelectedGridComponent.StaticData.UnitPrice + "T";
                    mHitPointsLabel.Text = "Durability: " + mSelectedGridComponent.StaticData.MaxHitPoints;
                    mMassLabel.Text = "Mass: " + mSelectedGridComponent.StaticData.OriginalPhysics.Mass + " Tons";
                    mMomentLabel.Text = "Moment: " + (mSelectedGridComponent.StaticData.OriginalPhysics.Moment / 4000f).ToString("0") + " m4";
                    mDragLabel.Text = "Drag: " + mSelectedGridComponent.StaticData.ForwardAeroFactor;
                    mRCSLabel.Text = "Visibility: " + (mSelectedGridComponent.StaticData.RadarCrossSection * RCSDisplayMultiplier).ToString("0.0");
                    mThrustLabel.Text = "Thrust: " + mSelectedGridComponent.StaticData.EditorThrust + " tons";
                    mTorqueLabel.Text = "Torque: " + mSelectedGridComponent.StaticData.EditorTorque + " ft/lbs";
                    mPowerLabel.Text = "Power: " + mSelectedGridComponent.StaticData.EditorPower + " kW";
                    mDamageLabel.Text = "Damage: " + mSelectedGridComponent.StaticData.EditorDamage;
                    mROFLabel.Text = "Rate: " + mSelectedGridComponent.StaticData.EditorROF + " shots/sec";
                    mAmmoTypeLabel.Text = "Ammo: " + AmmoManager.GetAmmoDisplayName(mSelectedGridComponent.StaticData.AmmoType);
                    mMagazineSizeLabel.Text = "Magazine: " + mSelectedGridComponent.StaticData.MaxAmmo;
                    mDescLabel.Text = mSelectedGridComponent.StaticData.Description;
                    controller = mSelectedGridComponent;
                    TweakLabelsForRestrictedPart(mSelectedGridComponent.StaticData);
                }

                if (mSelectedGridComponent != null && (!mSelectedGridComponent.IsCoreComponent || mSelectedGridComponent.ChildAttachments.Count == 0))
                {
                    mRemoveButton.GreyOut = false;
                    mCcwButton.GreyOut = mSelectedGridComponent.IsCoreComponent;
                    mCwButton.GreyOut = mSelectedGridComponent.IsCoreComponent;
                }
            }
            else if (mState == DesignerState.PickingLink)
            {
                controller = mSelectedGridComponent;
            }

            // Status priority: a pumped message from this frame's input, then text for the current
            // state.
            if (!string.IsNullOrEmpty(mStatusPumpedMessage))
            {
                mStatusLabel.Text = mStatusPumpedMessage;
            }
            else if (mState == DesignerState.PickingLink)
            {
                if (mProspectiveMountParent != null)
                {
                    mStatusLabel.Text = "Add to " + mProspectiveMountParent.StaticData.DisplayName;
                }
                else
                {
                    mStatusLabel.Text = "Click a part to add it";
                }

            }
            else if (mState == DesignerState.DraggingPart)
            {
                if (mProspectiveMountParent != null)
                {
                    mStatusLabel.Text = "Mount to " + mProspectiveMountParent.StaticData.DisplayName;
                }
                else
                {
                    mStatusLabel.Text = "";
                }

            }
            else if (mState == DesignerState.InspectingVehiclePart)
            {
                // Only non-core parts have a parent to name.
                if (mInspectedGridComponent != null && !mInspectedGridComponent.IsCoreComponent)
                {
                    mStatusLabel.Text = "Mounted to " + mInspectedGridComponent.ParentAttachment.StaticData.DisplayName;
                }
                else
                {
                    mStatusLabel.Text = "";
                }
            }
            else if (mState == DesignerState.Chilling)
            {
                if (mSelectedGridComponent != null && !mSelectedGridComponent.IsCoreComponent)
                {
                    mStatusLabel.Text = "Mounted to " + mSelectedGridComponent.ParentAttachment.StaticData.DisplayName;
                }
                else
                {
                    mStatusLabel.Text = "";
                }
            }

            // Cleared so the pumped message lives for one frame.
            this.mStatusPumpedMessage = null;

            //hide by default, show if key control.
            mPickerLabel.Hide = true;
            // Pickers and the controlled-by pair start hidden each frame and are shown only for a
            // controller part.
            mAPicker.Hide = true;
            mBPicker.Hide = true;

            mControlledByLabel.Hide = true;
            mControlledByNameLabel.Hide = true;
            mControlledByComponent = null;

            if (controller != null)
            {
                // The pickers are handed the part's own InputMappingA and InputMappingB.
                mAPicker.InputMapping = controller.InputMappingA;
                mBPicker.InputMapping = controller.InputMappingB;

                // A part controlled by another shows that controller's name instead of its input
                // pickers; only the first controller found is shown.
                List<Component> control = controller.FindControllingComponents();
                if (control.Count > 0)
                {
                    mControlledByLabel.Hide = false;
                    mControlledByNameLabel.Hide = false;
                    mControlledByComponent = control[0];
                    mControlledByNameLabel.Text = control[0].StaticData.DisplayName;
                }
                else
                {

                    // Each picker appears only when the part describes that function, and takes
                    // the description as its name.
                    if (!string.IsNullOrEmpty(controller.StaticData.DescFunctionA))
                    {
                        mAPicker.InputMapping.Name = controller.StaticData.DescFunctionA;
                        mAPicker.Hide = false;
                        mPickerLabel.Hide = false;
                    }

                    if (!string.IsNullOrEmpty(controller.StaticData.DescFunctionB))
                    {
                        mBPicker.InputMapping.Name = controller.StaticData.DescFunctionB;
                        mBPicker.Hide = false;
                        mPickerLabel.Hide = false;
                    }
                }
            }
            // The editable name and description replace the static labels only when nothing is
            // selected or inspected in Chilling, which is when the vehicle itself is described.
            if (mState == DesignerState.Chilling
                && mInspectedGridComponent == null && mSelectedGridComponent == null)
            {
                mNameLabel.Hide = true;
                mDescLabel.Hide = true;
                mEditableName.Hide = false;
                mEditableDesc.Hide = false;
            }
            else
            {
                mNameLabel.Hide = false;
                mDescLabel.Hide = false;
                mEditableName.Hide = true;
                mEditableDesc.Hide = true;
            }

            // Visibility is set before values are loaded; both calls do nothing beyond hiding for
            // a null controller.
            ShowHideCustomControls(controller);
            RefreshCustomControls(controller);

            // Save needs unsaved changes and a core.
            mSaveButton.GreyOut = !mSaveIsDirty || (mVehicle.CoreComponent == null);
            // Free budget is money minus price and may go negative: 1000 against a 1200 price
            // reads "Free Budget: $-200T" in red.
            mBudgetLabel.Text = "Free Budget: $" + (GimbalGameManager.ClientOptions.Money - mVehicle.Price) + "T";
            if (mVehicle.Price <= GimbalGameManager.ClientOptions.Money)
            {
                mBudgetLabel.Color = Color.White;
            }
            else
            {
                mBudgetLabel.Color = new Color(255, 45, 29);
            }

            // Testing needs testing enabled, a price within budget, a core, and a player rank at
            // least the design's required rank.
            if (this.mDisableTesting || mVehicle.Price > GimbalGameManager.ClientOptions.Money ||
                mVehicle.CoreComponent == null ||
                mVehicle.CoreComponent.RequiredRank() > GameLogicHandler.GetRank(GimbalGameManager.ClientOptions.Money))
            {
                mFlightTestButton.GreyOut = true;
            }
            else
            {
                mFlightTestButton.GreyOut = false;
            }

            foreach (IGUIControl control in mControls)
            {
                control.Update(gameTime);
            }
            // Clears cached values on the design and on the selected part, which may be detached
            // while dragged.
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
        /// Blanks every stat of a part above the player's rank, which is derived from money, and
        /// says which rank unlocks it.
        /// </summary>
        private void TweakLabelsForRestrictedPart(ComponentStaticData data)
        {
            if (data.RequiredRank > GameLogicHandler.GetRank(GimbalGameManager.ClientOptions.Money))
            {
                mNameLabel.Text = "Restricted Part";
                mPriceLabel.Text = "";
                mHitPointsLabel.Text = "";
                mMassLabel.Text = "";
                mMomentLabel.Text = "";
                mDragLabel.Text = "";
                mRCSLabel.Text = "";
                mThrustLabel.Text = "";
                mTorqueLabel.Text = "";
                mPowerLabel.Text = "";
                mDamageLabel.Text = "";
                mROFLabel.Text = "";
                mAmmoTypeLabel.Text = "";
                mMagazineSizeLabel.Text = "";

                mThrustLabel.Text = "";
                mDamageLabel.Text = "";
                mROFLabel.Text = "";
                mAmmoTypeLabel.Text = "";
                mMagazineSizeLabel.Text = "";
                mTorqueLabel.Text = "";
                mPowerLabel.Text = "";
                mDescLabel.Text = "This part is available to " + GameLogicHandler.GetRankDisplayNamePlural(data.RequiredRank) + " and higher.";
            }
        }

        /// <summary>
        /// Formats the cursor-plus-grab-offset world point with integer parts, such as "(12,-7)".
        /// </summary>
        private string GetWorldPosString()
        {
            Vector2 worldPos = mMouseWorldCoords + mMouseGrabWorldOffset;
            return "(" + (int)worldPos.X + "," + (int)worldPos.Y + ")";
        }

        /// <summary>
        /// Draws in four sprite batches: screen-space backdrops, labels and controls; camera-space
        /// parts with auras and highlights; software icon slots and the loose software icon; then
        /// link lines, selection overlays, linkers and the debug outline. Parts are drawn under the
        /// camera transform because their positions are in world units.
        /// </summary>
        public void ScreenDraw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            GraphicsDevice device = GimbalGameManager.GraphicsDevice;
            device.Clear(new Color(8,14,17));
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
            spriteBatch.Draw(mBinBackdropTexture, mPosition + new Vector2(14, 66), Color.White);
            spriteBatch.Draw(mDescBackdropTexture, mPosition + new Vector2(14, 290), Color.White);
            spriteBatch.Draw(mGridBackdropTexture, mPosition + new Vector2(496, 98), Color.White);

			// Debug mode replaces the heading with state and reference readouts.
			if (!GimbalGameManager.ClientOptions.DebugMode) {
				  spriteBatch.Draw(mHeadingTexture, mPosition + new Vector2(20, 17), Color.White);
			}

            if (GimbalGameManager.ClientOptions.DebugMode)
            {
                spriteBatch.DrawString(Utility.ColinsFont, mState.ToString(), new Vector2(4, 0), Color.White);
                if (mSelectedGridComponent != null)
                {
                    spriteBatch.DrawString(Utility.ColinsFont, "mSelectedGridComponent=" + mSelectedGridComponent.ToString() , new Vector2(4, 15), Color.White);
                }
                if (mInspectedGridComponent != null)
                {
                    spriteBatch.DrawString(Utility.ColinsFont, "mInspectedGridComponent=" + mInspectedGridComponent.ToString(), new Vector2(4, 30), Color.White);
                }
                if (mProspectiveMountParent != null)
                {
                    spriteBatch.DrawString(Utility.ColinsFont, "mProspectiveMountParent=" + mProspectiveMountParent.ToString(), new Vector2(4, 45), Color.White);
                }
                if (mProspectiveTouchParent != null)
                {
                    spriteBatch.DrawString(Utility.ColinsFont, "mProspectiveTouchParent=" + mProspectiveTouchParent.ToString(), new Vector2(4, 60), Color.White);
                }
                if (mVehicle.CoreComponent != null)
                {
                    spriteBatch.DrawString(Utility.ColinsFont, "Vehicle Bounds=" + mVehicle.CoreComponent.BoundingRectangle.ToString(), new Vector2(4, 75), Color.White);
                    spriteBatch.DrawString(Utility.ColinsFont, "Mouse Exceeds Bounds=" + RectangleExceedsBounds(mVehicle.CoreComponent.BoundingRectangle.PushOut(mMouseWorldCoords)), new Vector2(4, 90), Color.White);
                }
            }
            mScreenDescLabel.Hide = GimbalGameManager.ClientOptions.DebugMode;
            // Linkers are skipped here and drawn in the last batch, above the parts.
            foreach (IGUIControl control in mControls)
            {
                if (!(control is ComponentLinker))
                {
                    control.Draw(gameTime, spriteBatch, mPosition);
                }
            } 

            // CG markers sit on the left, right and top grid edges in line with the core's
            // position, which RefreshVehicle sets to minus the centre-of-mass adjustment.
            if (mVehicle.CoreComponent != null)
            {
                Vector2 temp = Vector2.Transform(-mVehicle.CoreComponent.Physics.CoMAdjustment, mWorld.Camera.GetCameraTransform(0f));
                Vector2 filler = new Vector2(0f, 4);  //center relative.  These pix parts are 8 pixels long.
                const float boopDistance = 252f; //256 is actual grid reach.
                Color pastelPink = new Color(180, 255, 255, 210);

                //vertical
                Vector2 upWhere = Utility.Snap(new Vector2(temp.X, mGridCenter.Y + mPosition.Y - boopDistance));
                Vector2 leftWhere = Utility.Snap(new Vector2(mGridCenter.X + mPosition.X - boopDistance, temp.Y));
                Vector2 rightWhere = Utility.Snap(new Vector2(mGridCenter.X + mPosition.X + boopDistance, temp.Y));
                Vector2 downWhere = Utility.Snap(new Vector2(temp.X, mGridCenter.Y + mPosition.Y + boopDistance));
                spriteBatch.Draw(mCGTexture, leftWhere, null, pastelPink, 0f, filler, 1f, SpriteEffects.None, 0f);
                spriteBatch.Draw(mCGTexture, rightWhere, null, pastelPink, MathHelper.Pi, filler, 1f, SpriteEffects.None, 0f);
                spriteBatch.Draw(mCGTexture, upWhere, null, pastelPink, MathHelper.PiOver2, filler, 1f, SpriteEffects.None, 0f);
                spriteBatch.Draw(mCGTextTexture, leftWhere + new Vector2(-1,5), pastelPink);
                spriteBatch.Draw(mCGTextTexture, rightWhere + new Vector2(-12,4), pastelPink);
                spriteBatch.Draw(mCGTextTexture, upWhere + new Vector2(4,-1), pastelPink);

            }
            else
            {
                // An empty design shows a prompt above the grid centre instead.
                string sillyMessage = "  To get started, drag your\nchosen platform into this area";
                spriteBatch.DrawString(mFont, sillyMessage, Utility.CenterText(mFont, mGridCenter + mPosition + new Vector2(0, -40), sillyMessage, 1f), Color.White); 
            }
            spriteBatch.End();

            // Second batch uses the world camera transform, so parts draw at their world
            // positions.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, mWorld.Camera.GetCameraTransform(0f));

            // Glow and outline tints for the tree; the outline is visible only while dragging.
            Color whitest = new Color(255, 255, 255, 255);
            Color glowMarker = new Color(255, 255, 255, 255);
            Color outlineEffect = new Color(0, 0, 0, 0);

            if (this.mState == DesignerState.DraggingPart)
            {
                outlineEffect = new Color(0, 0, 0, 180);
            }

            if (mVehicle.CoreComponent != null)
            {
                mVehicle.CoreComponent.DrawAllForEditor(spriteBatch, glowMarker, outlineEffect, false);
            }
                       


            //always show the inspected (the one clicked on, if any)
            if (mState == DesignerState.InspectingVehiclePart)
            {
                // The hovered part gets an aura and is redrawn over the tree.
                mInspectedGridComponent.DrawAura(gameTime, spriteBatch, whitest);
                mInspectedGridComponent.DrawAllForEditor(spriteBatch, glowMarker, outlineEffect, false);
            }

            Vector2 realPositionOfSelectedNewComponent = mMouseWorldCoords + mMouseGrabWorldOffset;
            Vector2 placementScreen = Vector2.Transform(realPositionOfSelectedNewComponent, mWorld.Camera.GetCameraTransform(0f));
            // Over the remove button or parts bin the drop means discard, so the red no-mount tint
            // is suppressed there.
            bool defeatRedAuraMouse = mRemoveButton.Hovering || mPartsBin.TestHovering(mPosition, placementScreen);

            if (mSelectedGridComponent != null)
            {
                // Tints for the selected part: its aura dims while a part is hovered, and while
                // dragging it glows blue, or red when it can mount nowhere and is not over a
                // discard target.
                if (mState == DesignerState.InspectingVehiclePart)
                {
                    whitest = new Color(255, 255, 255, 130);
                }
                if (mState == DesignerState.DraggingPart)
                {
                    glowMarker = new Color(190, 240, 255, DraggingOpacity);
                    outlineEffect = new Color(0, 0, 0, 0);
                    if (mProspectiveMountParent == null &&
                        !mProspectiveFirstMountPossible &&
                        !defeatRedAuraMouse)
                    {
                        glowMarker = new Color(255, 50, 0, DraggingOpacity);
                    }
                }

                // While dragging or linking, the aura marks the target, mount first and touch
                // otherwise, instead of the selected part.
                if (mState == DesignerState.DraggingPart || mState == DesignerState.PickingLink)
                {
                    if (mProspectiveMountParent != null)
                    {
                        mProspectiveMountParent.DrawAura(gameTime, spriteBatch, whitest);
                    }
                    else if (mProspectiveTouchParent != null)
                    {
                        mProspectiveTouchParent.DrawAura(gameTime, spriteBatch, whitest);
                    }
                }
                else
                {
                    mSelectedGridComponent.DrawAura(gameTime, spriteBatch, whitest);
                }
                // A non-core selection is drawn again with a faint glow; a core, which is loose
                // while dragged, uses the full tints.
                if (!mSelectedGridComponent.IsCoreComponent)
                {
                    mSelectedGridComponent.DrawAllForEditor(spriteBatch, Utility.MultiplyAlpha(glowMarker, 0.1f), Utility.MultiplyAlpha(outlineEffect, 0.6f), false);
                }
                else
                {
                    mSelectedGridComponent.DrawAllForEditor(spriteBatch, glowMarker, outlineEffect, false);
                }
            }


            // The mirrored copy previews at negated X, blue when it has a target and red
            // otherwise.
            if (IsMirrorDragRightNow && mState == DesignerState.DraggingPart)
            {
                glowMarker = new Color(190, 240, 255, DraggingOpacity);
                whitest = new Color(0, 0, 0, 0);

                if (mProspectiveMountParentMirrored == null)
                {
                    glowMarker = new Color(255, 50, 0, 127);
                }

                mSelectedGridComponent.DrawAuraMirrored(gameTime, spriteBatch, whitest);
                mSelectedGridComponent.DrawAllForEditor(spriteBatch, glowMarker, outlineEffect, true);
            }



            spriteBatch.End();
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

            // Third batch: software icon slots. The dragged software is left out of its slot; the
            // selected or hovered one gets the highlight, at reduced alpha when it is selected
            // while another part is hovered.
            for (int i = 0; i < mSoftwareList.Count; i++)
            {
                Component soft = mSoftwareList[i];
                if (soft != mSelectedGridComponent || mState != DesignerState.DraggingPart)
                {
                    if ((soft == mSelectedGridComponent && (mInspectedGridComponent == null || mState == DesignerState.PickingLink)) ||
                        soft == mInspectedGridComponent)
                    {
                        spriteBatch.Draw(mSoftwareStandInTexture, PositionForSoftware(i), Color.White);
                        spriteBatch.Draw(mSoftwareStandInSelectedTexture, PositionForSoftware(i), Color.White);
                    }
                    else if (soft == mSelectedGridComponent)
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

            // Loose software being dragged draws a centred icon at its world position, blue when
            // it has a host or is over a discard target, red otherwise.
            if (mState == DesignerState.DraggingPart && PartsBin.IsSoftware(mSelectedGridComponent))
            {
                Vector2 screenCoords = Vector2.Transform(mSelectedGridComponent.AbsolutePosition, mWorld.Camera.GetCameraTransform(0f));
                if (mProspectiveMountParent != null || defeatRedAuraMouse)
                {
                    spriteBatch.Draw(mSoftwareStandInTexture, screenCoords + new Vector2(-16, -16), new Color(190, 240, 255, 150));
                }
                else
                {
                    spriteBatch.Draw(mSoftwareStandInTexture, screenCoords + new Vector2(-16, -16), new Color(255, 50, 0, 127));
                }
            }



            spriteBatch.End();
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

            // Fourth batch. Outside drags and linking, the highlighted software is tied by two
            // lines from its slot to a half-size icon at its position on the design.
            if (mState != DesignerState.DraggingPart && mState != DesignerState.PickingLink)
            {
                for (int i = 0; i < mSoftwareList.Count; i++)
                {
                    Component soft = mSoftwareList[i];
                    if (soft == mInspectedGridComponent ||
                        (soft == mSelectedGridComponent && mInspectedGridComponent == null))
                    {
                        Vector2 where = Vector2.Transform(soft.AbsolutePosition, mWorld.Camera.GetCameraTransform(0f));
                        Vector2 attachment = PositionForSoftware(i) + new Vector2(27, 6);
                        Vector2 mumble = PositionForSoftware(i) + new Vector2(10, 27);
                        mVirtualPositionLine.Draw(spriteBatch, where, attachment, 0.5f, new Color(255, 255, 255, 100));
                        mVirtualPositionLine.Draw(spriteBatch, where, mumble, 0.5f, new Color(255, 255, 255, 100));

                        spriteBatch.Draw(mSoftwareStandInTexture, where, null, Color.White, 0f, new Vector2(16, 16), 0.5f, SpriteEffects.None, 0f);
                    }
                }
            }

            // Green overlay by default; turns red while dragging when the part, or separately its
            // mirror, has nowhere to mount.
            Color mouseOverColor = new Color(3, 255, 110);
            Color maroonHighlight = new Color(3, 255, 110);

            if (mState == DesignerState.DraggingPart)
            {
                if (mProspectiveMountParent == null &&
                    !mProspectiveFirstMountPossible &&
                    !defeatRedAuraMouse)
                {
                    mouseOverColor = new Color(255, 60, 0, 110);
                }
                if (mProspectiveMountParentMirrored == null)
                {
                    maroonHighlight = new Color(255, 60, 0, 110);
                }


            }
            // Position marker for the selected part, plus a direction marker at its absolute angle
            // unless it is software; in a mirror drag a second position marker shows the mirrored
            // spot.
            if (mSelectedGridComponent != null)
            {
                Vector2 screenCoords = Vector2.Transform(mSelectedGridComponent.AbsolutePosition, mWorld.Camera.GetCameraTransform(0f));
                screenCoords = Utility.Snap(screenCoords);
                spriteBatch.Draw(mSelectedOverlayPosTexture, screenCoords, null, mouseOverColor, 0f, new Vector2(64, 64), 1f, SpriteEffects.None, 0f);
                if (!(mSelectedGridComponent is BaseSoftwareComponent))
                {
                    spriteBatch.Draw(mSelectedOverlayDirTexture, screenCoords, null, mouseOverColor, mSelectedGridComponent.AbsoluteAngle, new Vector2(64, 64), 1f, SpriteEffects.None, 0f);
                }

                if (IsMirrorDragRightNow && mState == DesignerState.DraggingPart)
                {
                    screenCoords = Vector2.Transform(mSelectedGridComponent.AbsolutePosition * new Vector2(-1, 1), mWorld.Camera.GetCameraTransform(0f));
                    spriteBatch.Draw(mSelectedOverlayPosTexture, screenCoords, null, maroonHighlight, 0f, new Vector2(64, 64), 1f, SpriteEffects.None, 0f);

                }
            }

            if (GimbalGameManager.ClientOptions.DebugMode)
            {
                if (mState == DesignerState.InspectingVehiclePart)
                {
                    spriteBatch.DrawString(Utility.ColinsFont, "Component ID:" + mInspectedGridComponent.ComponentID.ToString(), new Vector2(400, 0), Color.White);
                }
                else if (mSelectedGridComponent != null)
                {
                    spriteBatch.DrawString(Utility.ColinsFont, "Component ID:" + mSelectedGridComponent.ComponentID.ToString(), new Vector2(400, 0), Color.White);
                }
            }

            // Linkers last, so their link lines sit above parts and icons.
            foreach (IGUIControl control in mControls)
            {
                if (control is ComponentLinker)
                {
                    control.Draw(gameTime, spriteBatch, mPosition);

                }
            }


			// Outline view clears the screen inside this deferred batch: earlier batches are
			// wiped, while sprites already queued in this batch still draw at End. Needs a core.
			if (mRenderOutlineMode) {

			  device.Clear(new Color(0, 0, 0));
			  mVehicle.CoreComponent.DrawOutline(spriteBatch, mPosition + new Vector2(500,255), 1.1f, 1.1f);
				
			}
	
            spriteBatch.End();
        }

        /// <summary>
        /// These IScreen members do no cleanup, play no music or sounds and do nothing on wake-up.
        /// </summary>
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

/*
 * Shows a modal hangar dialog where the player browses flyable vehicle designs, sees each one's
 * price, mass, rank requirement and description, and picks one, or opens the designer, duplicates,
 * deletes or flight-tests a design. Vehicles are loaded on a thread-pool job that swaps a freshly
 * built list into mVehicles and then selects a vehicle by guid. ScreenUpdate turns the flags set
 * by button callbacks (mNeedReload, mNeedSelect) into new refreshes. ScreenInput, ScreenUpdate and
 * ScreenDraw all read the shared selection index, which CheckBounds clamps on each update. Any
 * callback that pushes another screen first drops mReadyForInput, so input resumes only after
 * every key and button is released, and confirming a design saves its guid to the client options
 * and raises OnLeave.
 */
using System;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using Bririnia;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal
{
	public sealed class HangarScreen : IScreen
	{
		// Events
		private event BasicEventCallback mOnLeaveEvent;

		/// <summary>
		/// Raised by FireLeaveEvent when the screen closes through Cancel, Confirm or Escape;
		/// adding a handler replaces any handler already stored instead of combining with it.
		/// </summary>
		public event BasicEventCallback OnLeave
		{
			add { mOnLeaveEvent = value; }
			remove { mOnLeaveEvent -= value; }
		}


		#region Private Read-Only Constants

		/// <summary>
		/// Distance in pixels between tick origins at scale 1; PositionForVehicle multiplies it by
		/// mTickScale, and AdjustTickSizeIfNeeded divides 459 by its scaled value to get the column
		/// count.
		/// </summary>
		private const int TickSpacing = 51;
		/// <summary>
		/// Width and height of a tick's hit square at scale 1, also multiplied by mTickScale in
		/// DoInputForVehicleTick.
		/// </summary>
		private const int TickSize = 64;
		private const int TickInitialMaxRows = 4;
		private const int TickInitialMaxCols = 9;

		/// <summary>
		/// Time constant of the ease in ScreenUpdate rather than a fixed duration: on each update
		/// the remaining gap to 1 shrinks by elapsed seconds divided by this value.
		/// </summary>
		private const float TransitionDurationInSeconds = 0.06f;

		private const string HeadingDelimiter = ": ";

		#endregion

		#region Fields

		// Screen Basics
		private bool mLoadIsComplete = false;
		/// <summary>
		/// Cleared by HaltInputCallback alongside each screen this class pushes; ScreenInput sets
		/// it again only once no key or mouse button is down, so the press that closes a dialog
		/// does not also act here.
		/// </summary>
		private bool mReadyForInput = false;

		// Data members
		private SpriteFont mFont = null;
		private StretchyBox mDialogBackdrop;
		private Texture2D mBlackTexture;
		private Texture2D mHeadingTexture;
		private Vector2 mPosition = new Vector2();
		private Vector2 mDimensions = new Vector2();
		private List<IGUIControl> mControls = null;

		// GUI
		private Button mDoneButton;
		private SimpleImageButton mUpButton = null;
		private SimpleImageButton mDownButton = null;
		private SimpleImageButton mEditButton = null;
		private SimpleImageButton mTestButton = null;
		private SimpleImageButton mDelButton = null;
		private SimpleImageButton mDupButton = null;
		private CheckBox mShowStolen = null;

		private Label mVehicleNameLabel = null;
		private Label mVehicleAuthorLabel = null;
		private Label mVehiclePriceLabel = null;
		private Label mVehicleRankLabel = null;
		private Label mVehicleMassLabel = null;
		private Label mVehicleDescriptionLabel = null;

		private Label mBudgetLabel = null;
		private Label mRankLabel = null;
		private Label mIndexLabel = null;
		private Label mCountLabel = null;

		// Graphics
		private Texture2D mVehicleTick = null;
		private Texture2D mVehicleTick2x = null;
		private Texture2D mVehicleTickSelected = null;

		private static Color PriceColor = new Color(255, 255, 255);
		private static Color RankColor = new Color(255, 255, 255);

		private Texture2D mStarsTexture = null;
		private Texture2D mStarsTextureSmall = null;

		private Texture2D mVehicleBackdrop = null;
		private Vector2 mVehicleBackdropPos = Vector2.Zero;

		private Texture2D mDescBackdrop = null;
		private Vector2 mDescBackdropPos = Vector2.Zero;

		private Vector2 mVehiclePosition = Vector2.Zero;

		// World State
		private List<Vehicle> mVehicles = null;
		private World mWorld = null;
		/// <summary>
		/// Index into mVehicles of the chosen design; it can briefly fall outside the list after
		/// arrow presses or a reload, and it is clamped by CheckBounds on each update and by the
		/// SelectedVehicle getter on each read.
		/// </summary>
		private int mVehicleSelectedIndex = 0;
		private int mVehicleInspectedIndex = 0;
		/// <summary>
		/// Index seen on the previous update; ScreenUpdate compares against it so that any path
		/// that changes the selection, including a click on a tick, restarts the selection-tick
		/// animation.
		/// </summary>
		private int mLastVehicleSelectedIndex = 0;
		/// <summary>
		/// Multiplier for tick size and spacing, recomputed together with mTickRows and mTickCols
		/// by AdjustTickSizeIfNeeded.
		/// </summary>
		private float mTickScale = 1.0f;
		private int mTickRows = TickInitialMaxRows;
		private int mTickCols = TickInitialMaxCols;
		private bool mInspecting = false;
		/// <summary>
		/// Runs from 0 to 1 and drives the selection tick's fade-in and shrink in ScreenDraw; it is
		/// reset to 0 whenever the selection changes.
		/// </summary>
		private float mTransitionProgress = 0;
		/// <summary>
		/// Current display rotation in radians, advanced on each update at a speed derived from the
		/// displayed vehicle's moment.
		/// </summary>
		private float mVehicleAngle = -0.1f;

		// Async
		private bool mLoadingVehicles = false;
		/// <summary>
		/// Guards mLoadingVehicles so that only one refresh job is queued at a time; the vehicle
		/// list itself is replaced by reference outside the lock.
		/// </summary>
		private object mRefreshJobThreadLock = new object();
		/// <summary>
		/// Set by callbacks that change saved designs; ScreenUpdate consumes it by starting a
		/// refresh on the next update.
		/// </summary>
		private bool mNeedReload = false;
		/// <summary>
		/// When set, the next refresh job selects mNeedSelectGuid instead of the vehicle saved in
		/// the client options, then clears the flag.
		/// </summary>
		private bool mNeedSelect = false;
		private Guid mNeedSelectGuid;

		// Input
		private KeyboardState mLastKeyboardState;

		// Global state
		private bool mDisableTesting = false;

		private int mLastMouseWheel;
		private MouseState mLastMouseState;

		// Rules
		private int mBudgetCap = int.MaxValue;

		/// <summary>
		/// Recomputed on each update as eight per second of total game time minus three, floored at
		/// zero; at 2 seconds it is 13.
		/// </summary>
		private int mTestNumVehicles = 1;

		#endregion

		#region Properties

		public bool LoadAsynchronously
		{
			get { return true; }
		}

		public IScreen LoadingScreen
		{
			// A new loading screen wrapping this screen is built on each read.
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

		private bool HasVehicles
		{
			get { return NumVehicles > 0; }
		}

		/// <summary>
		/// Clamps the index on read, so a stale index left after the list shrinks still returns a
		/// vehicle; it returns null only when the list is empty. Example: with 3 vehicles and index
		/// 5, vehicle 2 is returned.
		/// </summary>
		private Vehicle SelectedVehicle
		{
			get
			{
				if (HasVehicles) {
					return mVehicles[Utility.Clamp(mVehicleSelectedIndex, 0, mVehicles.Count - 1)];
				}
				return null;
			}
		}

		/// <summary>
		/// Same clamping as SelectedVehicle, applied to the inspected index that is used while
		/// mInspecting is set.
		/// </summary>
		private Vehicle InspectedVehicle
		{
			get
			{
				if (HasVehicles) {
					return mVehicles[Utility.Clamp(mVehicleInspectedIndex, 0, mVehicles.Count - 1)];
				}
				return null;
			}
		}

		private Vector2 Center
		{
			get { return mPosition + mDimensions / 2; }
		}


		#endregion

		#region Construction

		/// <summary>
		/// The budget cap is an upper price bound applied alongside the player's money, and
		/// disableTesting greys and blocks flight tests. The initial guid is stored as a pending
		/// selection, so the first refresh job selects that vehicle rather than the one in the
		/// client options.
		/// </summary>
		public HangarScreen(Guid initialSelectionVehicleGuid, bool disableTesting, int budgetCap)
		{
			mDisableTesting = disableTesting;
			mBudgetCap = budgetCap;

			mNeedSelect = true;
			mNeedSelectGuid = initialSelectionVehicleGuid;

			mDialogBackdrop = new StretchyBox("window_box");
			mDimensions = new Vector2(884, 628);
			// Centres the 884 by 628 dialog on screen and snaps it; every control and tick
			// position elsewhere is relative to mPosition.
			mPosition = Utility.ScreenCenter - mDimensions / 2;
			mPosition = Utility.Snap(mPosition);

			mVehicleBackdropPos = new Vector2(-23, 80);
			// Showcase point for the large rotating vehicle, relative to the dialog; the world
			// camera below is centred on it in screen coordinates.
			mVehiclePosition = mVehicleBackdropPos + new Vector2(222, 224);

			mDescBackdropPos = new Vector2(444, 135);
			// Starting wheel value; ScreenInput overwrites it on every frame that accepts input.
			mLastMouseWheel = Mouse.GetState().ScrollWheelValue;

			// A private empty world hosts the display copies of vehicles, so their components can
			// be updated and drawn without a live game.
			mWorld = new EmptyWorld(null, Maps.Empty);
			mWorld.Camera.ScreenCenter = mVehiclePosition + mPosition;
			mWorld.Camera.ForceZoom(0.75f);

			mControls = new List<IGUIControl>();
		}

		#endregion
		#region Methods

		/// <summary>
		/// Loads textures and fonts, builds each control at a position relative to the dialog, and
		/// then starts the first vehicle refresh. Load completion is reported before the vehicles
		/// arrive, and ScreenDraw shows a loading message while mLoadingVehicles is set.
		/// </summary>
		public void ScreenLoadContent()
		{
			mFont = Utility.LoadFont("colinsfont");
			mBlackTexture = Utility.LoadTexture("white");
			mHeadingTexture = Utility.LoadTexture("heading_hangar");

			mDialogBackdrop.LoadContent();

			mVehicleTick = Utility.LoadTexture("hangar_vehicle_tick");
			mVehicleTick2x = Utility.LoadTexture("hangar_vehicle_tick_2x");
			mVehicleTickSelected = Utility.LoadTexture("hangar_vehicle_tick_selected");

			mVehicleBackdrop = Utility.LoadTexture("hangar_vehicle_backdrop");
			mDescBackdrop = Utility.LoadTexture("vehicle_desc_box");

			mStarsTexture = Utility.LoadTexture("stars_medium");
			mStarsTextureSmall = Utility.LoadTexture("stars_scoreboard");

			// GUI
			float w = mDimensions.X;
			float h = mDimensions.Y;

			Label label = new Label(
				new Vector2(210, -13),
				mDimensions.X - 200,
				WrapMode.MultiLine,
				"colinsfont",
				Color.White);
			label.Text = "Choose your warship. Your design will be prepared by your navy upon deployment. Your budget cap is determined by cumulative combat performance.";
			mControls.Add(label);

			Vector2 buttonSize = new Vector2(70, 10);

			// Cancel and Confirm sit just below the dialog's bottom edge, at y = h + 1.
			Button b = new Button(new Vector2(w - 169, h + 1), buttonSize);
			b.OnClick += CancelButtonCallback;
			b.Label = "Cancel";
			b.SoundName = "bink_low";
			mControls.Add(b);

			mDoneButton = new Button(new Vector2(w - 46, h + 1), buttonSize);
			mDoneButton.OnClick += ConfirmButtonCallback;
			mDoneButton.Label = "Confirm";
			mControls.Add(mDoneButton);

			mUpButton = new SimpleImageButton(
				mVehicleBackdropPos + new Vector2(63, 384 + 0),
				true,
				"hangar_prev",
				new Color(255, 255, 0));
			mUpButton.OnClick += UpButtonCallback;
			mUpButton.FireOnDownClick = true;
			mControls.Add(mUpButton);

			mDownButton = new SimpleImageButton(
				mVehicleBackdropPos + new Vector2(384, 384 + 0),
				true,
				"hangar_next",
				new Color(255, 255, 0));
			mDownButton.OnClick += DownButtonCallback;
			mDownButton.FireOnDownClick = true;
			mControls.Add(mDownButton);

			mBudgetLabel = new Label(new Vector2(303, 600),
				500,
				WrapMode.WindowBound,
				"moirebold",
				new Color(255, 255, 255));
			mControls.Add(mBudgetLabel);

			mRankLabel = new Label(new Vector2(303, 627),
				500,
				WrapMode.WindowBound,
				"moirebold",
				new Color(255, 255, 255));
			mControls.Add(mRankLabel);

			mIndexLabel = new Label(mVehiclePosition + new Vector2(200, -200),
				500,
				WrapMode.WindowBound,
				"moirebold",
				new Color(255, 255, 255));

			mCountLabel = new Label(new Vector2(200, 40),
				500,
				WrapMode.WindowBound,
				"colinsfont",
				new Color(195, 252, 255));
			// The position given to the constructor is replaced here, so 443, 52 is where the
			// count is drawn.
			mCountLabel.Position = new Vector2(443, 52);
			mControls.Add(mCountLabel);

			mShowStolen = new CheckBox(new Vector2(745, 52));
			// Starts checked, so stolen designs are listed until the box is cleared.
			mShowStolen.State = true;
			mShowStolen.OnClick += StolenCheckboxCallback;
			mShowStolen.Label = "Show Stolen";
			mControls.Add(mShowStolen);

			// Detail labels stack downward from 444, 295: the name, then the price 29 pixels
			// lower, then rank, mass and author 23 pixels apart, then the description 33 pixels
			// below the author.
			int lineSpacing = 23;
			Vector2 linePosition = new Vector2(444, 295);
			mVehicleNameLabel = new Label(
				linePosition,
				400,
				WrapMode.WindowBound,
				"moirebold",
				new Color(105, 253, 255));
			mControls.Add(mVehicleNameLabel);

			linePosition += new Vector2(0, (float)lineSpacing + 6);
			mVehiclePriceLabel = new Label(
				linePosition,
				400,
				WrapMode.WindowBound,
				"colinsfont_bold",
				PriceColor);
			mControls.Add(mVehiclePriceLabel);

			linePosition += new Vector2(0, (float)lineSpacing);
			mVehicleRankLabel = new Label(
				linePosition,
				400,
				WrapMode.WindowBound,
				"colinsfont_bold",
				RankColor);
			mControls.Add(mVehicleRankLabel);

			linePosition += new Vector2(0, (float)lineSpacing);
			mVehicleMassLabel = new Label(
				linePosition,
				400,
				WrapMode.WindowBound,
				"colinsfont",
				Color.White);
			mControls.Add(mVehicleMassLabel);

			linePosition += new Vector2(0, (float)lineSpacing);
			mVehicleAuthorLabel = new Label(
				linePosition,
				410,
				WrapMode.WindowBound,
				"colinsfont",
				Color.White);
			mControls.Add(mVehicleAuthorLabel);

			linePosition += new Vector2(0, (float)lineSpacing + 10);
			mVehicleDescriptionLabel = new Label(
				linePosition,
				410,
				WrapMode.MultiLine,
				"colinsfont",
				Color.White);
			mControls.Add(mVehicleDescriptionLabel);


			// Toolbar buttons form two rows 59 pixels apart: test and edit above, and delete,
			// duplicate and new below.
			Vector2 toolbarPos = new Vector2(-23, 541);
			mTestButton = new SimpleImageButton(
				toolbarPos + new Vector2(0, 0),
				false,
				"hangar_test",
				Color.Yellow);
			mTestButton.OnClick += TestButtonCallback;
			mTestButton.FireOnDownClick = true;
			mControls.Add(mTestButton);

			mEditButton = new SimpleImageButton(
				toolbarPos + new Vector2(226, 0),
				false,
				"hangar_edit",
				Color.Yellow);
			mEditButton.OnClick += EditButtonCallback;
			mEditButton.FireOnDownClick = true;
			mControls.Add(mEditButton);

			mDelButton = new SimpleImageButton(
				toolbarPos + new Vector2(0, 59 + 0),
				false,
				"hangar_del",
				Color.Yellow);
			mDelButton.OnClick += DelButtonCallback;
			mDelButton.FireOnDownClick = true;
			mControls.Add(mDelButton);

			mDupButton = new SimpleImageButton(
				toolbarPos + new Vector2(97, 59 + 0),
				false,
				"hangar_dup",
				Color.Yellow);
			mDupButton.OnClick += DupButtonCallback;
			mDupButton.FireOnDownClick = true;
			mControls.Add(mDupButton);

			SimpleImageButton newButton = new SimpleImageButton(
				toolbarPos + new Vector2(226, 59 + 0),
				false,
				"hangar_new",
				Color.Yellow);
			newButton.OnClick += NewButtonCallback;
			newButton.FireOnDownClick = true;
			mControls.Add(newButton);


			// Async update
			mVehicles = new List<Vehicle>();
			StartAsyncRefresh();

			mLoadIsComplete = true;

		}

		/// <summary>
		/// If a job is already running this does nothing, so a request made mid-load is dropped
		/// rather than queued. Otherwise the list is cleared at once, which makes the screen show
		/// no vehicles until the job swaps in the new list.
		/// </summary>
		private void StartAsyncRefresh()
		{
			lock (mRefreshJobThreadLock) {
				if (!mLoadingVehicles) {
					mLoadingVehicles = true;
					mVehicles.Clear();
					ThreadPool.QueueUserWorkItem(RefreshVehiclesAsyncJob);
				}
			}
		}

		/// <summary>
		/// Runs on a thread-pool thread. It rebuilds the list, then selects either the pending
		/// guid, consuming that request, or the vehicle saved in the client options. Only after
		/// that does it clear mLoadingVehicles, so updates and draws skip rotation and the
		/// selection tick until the selection is in place.
		/// </summary>
		private void RefreshVehiclesAsyncJob(object threadContext)
		{
			lock (mRefreshJobThreadLock) {
				mLoadingVehicles = true;
			}

			RefreshVehicles();

			if (mNeedSelect) {
				mNeedSelect = false;
				SelectVehicle(mNeedSelectGuid);
			}
			else {
				SelectVehicle(GimbalGameManager.ClientOptions.VehicleID);
			}

			lock (mRefreshJobThreadLock) {
				mLoadingVehicles = false;
			}
		}

		/// <summary>
		/// Asks the cache to reload, then builds a display copy of each flyable vehicle, skipping
		/// stolen designs when the checkbox is clear. Each copy belongs to a new player on team A
		/// of the empty world and sits at the origin unrotated; its stats are fixed and its core is
		/// updated once. The finished list replaces mVehicles in one assignment, so readers see
		/// either the earlier list or the complete new one.
		/// </summary>
		private void RefreshVehicles()
		{
			GimbalGameManager.VehicleCache.Refresh();
			List<Vehicle> rawvehicles = GimbalGameManager.VehicleCache.GetAllFlyableVehicles();
			List<Vehicle> localvehicles = new List<Vehicle>();

			foreach (Vehicle vehicle in rawvehicles)
			{
				if (vehicle.IsStolenDesign && !mShowStolen.State)
				{
					continue;
				}

				Vehicle v = vehicle.DuplicateMeFromBluePrints(true);
				v.OwnerPlayer = new Player(mWorld.TeamA);
				v.IntroduceToWorld(mWorld);
				v.CoreComponent.Physics.Position = Vector2.Zero;
				v.CoreComponent.Physics.Angle = 0;
				v.SolidifyStats();
				if (v.CoreComponent != null)
					v.CoreComponent.Update(new GameTime());

				localvehicles.Add(v);
			}

			mVehicles = localvehicles;

			// The tick grid depends on the vehicle count, so it is resized as soon as the list
			// changes.
			AdjustTickSizeIfNeeded();
		}

		private int NumVehicles
		{
			get { return mVehicles.Count; }
		}

		/// <summary>
		/// Restarts the selection animation and picks the index whose guid matches. If several
		/// vehicles match, the last one wins; if none matches, the index is left as it was.
		/// </summary>
		private void SelectVehicle(Guid vehicleGuid)
		{
			mTransitionProgress = 0;
            for (int i = 0; i < mVehicles.Count; i++) {
                if (mVehicles[i].VehicleGuid == vehicleGuid) {
                    mVehicleSelectedIndex = i;
                }
            }
		}

        public void HaltInputCallback(Object sender, EventArgs e) {
            mReadyForInput = false;
        }

        /// <summary>
        /// Restarts the animation only when the move changes the index. The index may reach -1
        /// here; CheckBounds then greys Up and clamps the index back to 0.
        /// </summary>
        public void UpButtonCallback(Object sender, EventArgs e) {
            if (mVehicleSelectedIndex > 0) {
                mTransitionProgress = 0;
            }
            mVehicleSelectedIndex--;
            CheckBounds();
        }

        /// <summary>
        /// Mirror of UpButtonCallback at the top end: from the last index the index passes the end,
        /// Down is greyed, and the index is clamped back.
        /// </summary>
        public void DownButtonCallback(Object sender, EventArgs e) {
            if (mVehicleSelectedIndex < mVehicles.Count - 1) {
                mTransitionProgress = 0;
            }
            mVehicleSelectedIndex++;
            CheckBounds();
        }

        /// <summary>
        /// Stock designs are not edited in place. A copy is saved and queued for selection through
        /// the pending reload, a notice is shown, and accepting the notice runs this handler again
        /// with whatever is selected then. Otherwise the designer opens on a blueprint duplicate
        /// and reports back through LeaveEditorCallback.
        /// </summary>
        public void EditButtonCallback(Object sender, EventArgs e) {
            if (SelectedVehicle.IsStockDesign) {
                DupButtonCallback(sender, e);
                Dialog dlg = new Dialog("Gimbal has created a copy of this stock design for you to edit.");
                GimbalGameManager.ScreenManager.PushScreen(dlg);
                dlg.OnAccept += EditButtonCallback;
                HaltInputCallback(this, new EventArgs());
                return;
            }
            DesignerScreen ds = new DesignerScreen(SelectedVehicle.DuplicateMeFromBluePrints(false), mDisableTesting);
            GimbalGameManager.ScreenManager.PushScreen(ds);
            ds.OnLeave += LeaveEditorCallback;
            HaltInputCallback(this, new EventArgs());
        }

        /// <summary>
        /// Opens the designer with no vehicle, passing on this screen's testing restriction.
        /// </summary>
        public void NewButtonCallback(Object sender, EventArgs e) {
            DesignerScreen ds = new DesignerScreen(null, mDisableTesting);
            GimbalGameManager.ScreenManager.PushScreen(ds);
            ds.OnLeave += LeaveEditorCallback;
            HaltInputCallback(this, new EventArgs());
        }

        /// <summary>
        /// Always reloads after the designer closes. It reselects the edited vehicle only when the
        /// designer reports a non-empty guid; otherwise the selection follows the refresh job's
        /// usual choice.
        /// </summary>
        public void LeaveEditorCallback(Object sender, EventArgs e) {
            mNeedReload = true;
            // The event args must be LeaveDesignerEventArgs; any other type throws on this cast.
            Guid vehicleGuid = ((LeaveDesignerEventArgs)e).DoneEditingVehicleGuid;
            if (vehicleGuid != Guid.Empty) {
                mNeedSelect = true;
                mNeedSelectGuid = vehicleGuid;
            }
        }
        
        /// <summary>
        /// Only user designs can be deleted, and only after confirmation; the deletion itself
        /// happens in DelCallback.
        /// </summary>
        public void DelButtonCallback(Object sender, EventArgs e) {
            if (SelectedVehicle != null && !SelectedVehicle.IsStockDesign) {
                ConfirmationDialog conf = new ConfirmationDialog("Are you sure you want to delete\nthis design?");
                conf.OnAccept += DelCallback;
                GimbalGameManager.ScreenManager.PushScreen(conf);
                HaltInputCallback(this, new EventArgs());
            }
        }

        /// <summary>
        /// Saves a copy with a fresh guid, fresh timestamps and a name that DodgeName adjusts
        /// against the names currently listed, then requests a reload that selects the copy. No
        /// screen is pushed, yet input is halted until all keys are released.
        /// </summary>
        public void DupButtonCallback(Object sender, EventArgs e) {
            Vehicle dup = SelectedVehicle.DuplicateMeFromBluePrints(false);
            dup.VehicleGuid = System.Guid.NewGuid();
            dup.DateCreated = System.DateTime.Now;
            dup.DateModified = System.DateTime.Now;

            List<string> nameList = new List<string>();
            foreach (Vehicle veh in mVehicles) {
                nameList.Add(veh.VehicleName);
            }
            dup.VehicleName = Utility.DodgeName(dup.VehicleName, nameList);

            GimbalGameManager.VehicleCache.SaveVehicle(dup);
            mNeedReload = true;
            mNeedSelect = true;
            mNeedSelectGuid = dup.VehicleGuid;

            HaltInputCallback(this, new EventArgs());
        }

        public void TestButtonCallback(Object sender, EventArgs e) {
            // Testing needs the price to be within the player's money and testing to be enabled;
            // when testing is disabled, the budget message is still the one shown.
            if (SelectedVehicle.Price <= GimbalGameManager.ClientOptions.Money && !mDisableTesting) {
                // Pushes a flight-test game server built from a blueprint duplicate of the
                // selected design, and restarts the selection animation for when the hangar is
                // shown again.
                GimbalGameManager.ScreenManager.PushScreen(GimbalGameInstance.LaunchGameServer(FlightTestWorld.GetServerOptions(), SelectedVehicle.DuplicateMeFromBluePrints(true)));
                HaltInputCallback(this, new EventArgs());
                mTransitionProgress = 0;
            }
            else {
                Dialog ers = new Dialog("Unable to test this design. The cost of a test prototype exceeds your allotted budget.");
                GimbalGameManager.ScreenManager.PushScreen(ers);
                HaltInputCallback(this, new EventArgs());
            }
        }

        /// <summary>
        /// Runs when the delete confirmation is accepted. A failure in the cache shows the full
        /// file path and leaves the list unchanged; success rebuilds the list at once on this
        /// thread instead of through StartAsyncRefresh.
        /// </summary>
        public void DelCallback(Object sender, EventArgs e) {
            try {
                GimbalGameManager.VehicleCache.RemoveVehicle(SelectedVehicle);
            }
            catch (Exception) {
                Dialog dlg = new Dialog("Error!\n\nCould not delete file.\n\n" + Path.Combine(Directory.GetCurrentDirectory(), SelectedVehicle.FilePath), 350, 400);
                GimbalGameManager.ScreenManager.PushScreen(dlg);
                HaltInputCallback(this, new EventArgs());
                return;
            }
            RefreshVehicles();
        }

        /// <summary>
        /// Any checkbox change requests a refresh, which applies the stolen filter in
        /// RefreshVehicles; a refresh that is already running is not restarted.
        /// </summary>
        public void StolenCheckboxCallback(Object sender, EventArgs e) {
            CheckBoxEventArgs cea = e as CheckBoxEventArgs;
            if (null != cea) {
                StartAsyncRefresh();
            }
        }

        /// <summary>
        /// Greys the buttons from the unclamped index before clamping it, so a press that overshot
        /// still greys the right arrow. With no vehicles the upper bound is -1, and Utility.Clamp
        /// decides the result.
        /// </summary>
        private void CheckBounds() {
            if (mUpButton != null) {
                mUpButton.GreyOut = (mVehicleSelectedIndex <= 0);
            }
            if (mDownButton != null) {
                mDownButton.GreyOut = (mVehicleSelectedIndex >= NumVehicles - 1);
            }
            mVehicleSelectedIndex = Utility.Clamp(mVehicleSelectedIndex, 0, NumVehicles - 1);
        }

        /// <summary>
        /// Leaves without changing the saved choice; OnLeave reports vehicleChanged as false.
        /// </summary>
        public void CancelButtonCallback(Object sender, EventArgs e) {
            GimbalGameManager.ScreenManager.RelinquishControl(this, false);
            FireLeaveEvent(false);
        }

        /// <summary>
        /// The checks run in order: server budget cap, then the player's money, then the required
        /// rank against the rank derived from money. The first failure shows a dialog and keeps the
        /// screen open. On success the guid is saved to the client options, which the refresh job
        /// uses as its default selection next time.
        /// </summary>
        public void ConfirmButtonCallback(Object sender, EventArgs e) {
            if (SelectedVehicle.Price > mBudgetCap)
            {
                Dialog dlg = new Dialog("This design exceeeds the Budget Cap set by the Server.\n\nPlease choose a different design.", 350, 200);
                GimbalGameManager.ScreenManager.PushScreen(dlg);
                HaltInputCallback(this, new EventArgs());
                return;
            }

            if (SelectedVehicle.Price > GimbalGameManager.ClientOptions.Money)
            {
                Dialog dlg = new Dialog("You cannot afford this ship design.\n\nPlease choose a different design.", 350, 200);
                GimbalGameManager.ScreenManager.PushScreen(dlg);
                HaltInputCallback(this, new EventArgs());
                return;
            }

            // Ranks are compared as integers, so the enum's numeric order is the rank order.
            if ( (int)SelectedVehicle.CoreComponent.RequiredRank() > (int)GameLogicHandler.GetRank(GimbalGameManager.ClientOptions.Money))
            {
                Dialog dlg = new Dialog("This design requires a higher rank.\n\nPlease choose a different design.", 350, 200);
                GimbalGameManager.ScreenManager.PushScreen(dlg);
                HaltInputCallback(this, new EventArgs());
                return;
            }

            if (SelectedVehicle != null)
            {
                GimbalGameManager.ClientOptions.VehicleID = SelectedVehicle.VehicleGuid;
            }
            else
            {
                GimbalGameManager.ClientOptions.VehicleID = Guid.Empty;
            }
            ClientOptions.Save(GimbalGameManager.ClientOptions);


            GimbalGameManager.ScreenManager.RelinquishControl(this, false);
            FireLeaveEvent(true);
        }

		/// <summary>
		/// Raised only when a handler is set and a vehicle is selected, so leaving an empty hangar
		/// raises nothing. The args carry the guid, a blueprint duplicate and whether the choice
		/// was confirmed.
		/// </summary>
		private void FireLeaveEvent(bool vehicleChanged)
		{
            if (mOnLeaveEvent != null && SelectedVehicle != null) {
                mOnLeaveEvent(this,
                        new LeaveDesignerEventArgs(
                            SelectedVehicle.VehicleGuid,
                            SelectedVehicle.DuplicateMeFromBluePrints(false),
                            vehicleChanged));
            }
		}

		/// <summary>
		/// While not ready, each call only checks whether every key and button is up. Once ready,
		/// shortcuts fire on the frame a key goes down compared with the previous keyboard state,
		/// tick clicks are tested before the controls get input, and Escape closes the screen on
		/// any frame it is held.
		/// </summary>
		public void ScreenInput(GameTime gameTime, KeyboardState keyboardState,
			BririniaPadState bririniaPadState, MouseState mouseState)
		{
			if (mReadyForInput) { // Ignore input until the game is up or the key(s) have been released
				// Update wheel position
				mLastMouseWheel = mouseState.ScrollWheelValue;

				// Handle keyboard input
				if (keyboardState.IsKeyDown(Keys.F5) && mLastKeyboardState.IsKeyUp(Keys.F5)) {
                    // F5 keeps the current vehicle selected across the reload by queuing its guid.
                    if (SelectedVehicle != null)
                    {
                        mNeedSelect = true;
                        mNeedSelectGuid = SelectedVehicle.VehicleGuid;
                    }
					StartAsyncRefresh();
				}
				if (keyboardState.IsKeyDown(Keys.Left) && mLastKeyboardState.IsKeyUp(Keys.Left)) {
					GimbalGameManager.SoundManager.Play("bink");
					UpButtonCallback(this, new EventArgs());
				}
				if (keyboardState.IsKeyDown(Keys.Right) && mLastKeyboardState.IsKeyUp(Keys.Right)) {
					GimbalGameManager.SoundManager.Play("bink");
					DownButtonCallback(this, new EventArgs());
				}
				if (keyboardState.IsKeyDown(Keys.Delete) && mLastKeyboardState.IsKeyUp(Keys.Delete)) {
					DelButtonCallback(this, new EventArgs());
				}


				// Reset on each input frame; ScreenUpdate and ScreenDraw read it to choose between
				// the inspected vehicle and the selected one.
				mInspecting = false;
				for (int i = 0; i <= mVehicles.Count - 1; i++) {
					DoInputForVehicleTick(i, mouseState);
				}

				// Check to see that we've pressed one of the control buttons
				foreach (IGUIControl control in mControls) {
					control.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);
				}

				if (keyboardState.IsKeyDown(Keys.Escape)) {
					GimbalGameManager.ScreenManager.RelinquishControl(this, false);
					FireLeaveEvent(false);
				}

				// Stored only on frames that accept input, so the first frame after a halt
				// compares against the state from before the halt.
				mLastKeyboardState = keyboardState;
				mLastMouseState = mouseState;
			}
			else { // Set us to be ready for input the next time the screen is updated
				if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState) && !mReadyForInput) {
					mReadyForInput = true;
				}
			}
		}

		/// <summary>
		/// Tests the mouse against tick i's square at its scaled size, and a left press that began
		/// this frame selects that tick; ScreenUpdate then restarts the animation. Example: at
		/// scale 2 the square is 128 pixels wide.
		/// </summary>
		private void DoInputForVehicleTick(int i, MouseState mouseState)
		{
			Vector2 pos = PositionForVehicle(i);
			Vector2 adjx = new Vector2(0, 0);
			if (Utility.RectangleTest(pos + mPosition + adjx,
					new Vector2(TickSize * mTickScale, TickSize * mTickScale),
					new Vector2(mouseState.X, mouseState.Y))) {

				if (mouseState.LeftButton == ButtonState.Pressed && mLastMouseState.LeftButton == ButtonState.Released) {
					GimbalGameManager.SoundManager.Play("bink");
					mVehicleSelectedIndex = i;
				}
			}
		}

		/// <summary>
		/// The order on each update is a pending reload, clamping, the transition, grid size,
		/// labels and greying, rotation, and then the controls.
		/// </summary>
		public void ScreenUpdate(GameTime gameTime)
		{
			if (mNeedReload) {
				StartAsyncRefresh();
				mNeedReload = false;
			}

			CheckBounds();

			if (mVehicleSelectedIndex != mLastVehicleSelectedIndex) {
				mTransitionProgress = 0;
			}
			mLastVehicleSelectedIndex = mVehicleSelectedIndex;
			// Eases toward 1. At 60 frames per second the gap shrinks by about 0.0167 / 0.06, or
			// 0.28, of itself each frame, so from 0 it reads 0.28 and then about 0.48. The 1.00001
			// target lets the value pass 1, and the clamp holds it there.
			mTransitionProgress += (1.00001f - mTransitionProgress) / TransitionDurationInSeconds * (float)gameTime.ElapsedGameTime.TotalSeconds;
			mTransitionProgress = MathHelper.Clamp(mTransitionProgress, 0, 1);

			AdjustTickSizeIfNeeded();

			mTestNumVehicles = Utility.Clamp(-3 + (int)(gameTime.TotalGameTime.TotalSeconds * 8), 0, int.MaxValue);

			#region GUI
			// update labels

			if (GimbalGameManager.ClientOptions.DebugMode && HasVehicles) {
				SelectedVehicle.CoreComponent.CalculateOuterBoundsForEditor();
			}

			// Labels describe the inspected vehicle while inspecting, and the selected one
			// otherwise.
			Vehicle displayrefvehicle = SelectedVehicle;
			if (mInspecting) {
				displayrefvehicle = InspectedVehicle;
			}

			bool isTooMuchMoney;
			bool isTooHigh;

			if (HasVehicles) {
				if (!string.IsNullOrEmpty(displayrefvehicle.VehicleName)) {
					mVehicleNameLabel.Text = displayrefvehicle.VehicleName;
				}
				else {
					mVehicleNameLabel.Text = "Untitled Design";
				}

				mVehiclePriceLabel.Text = GenerateTextLine("Price", "$" + displayrefvehicle.Price + " Trillion");
				mVehicleRankLabel.Text = "Required Rank:";
				if (displayrefvehicle.CoreComponent.RequiredRank() == PlayerRank.Ensign) {
					mVehicleRankLabel.Text = "Required Rank: None";
				}

				mVehicleMassLabel.Text = GenerateTextLine("Mass", displayrefvehicle.CoreComponent.Physics.Mass + " Tons");
				mVehicleAuthorLabel.Text = GenerateTextLine("Author", displayrefvehicle.VehicleAuthorName);
				if (!string.IsNullOrEmpty(displayrefvehicle.VehicleDescription)) {
					mVehicleDescriptionLabel.Text = displayrefvehicle.VehicleDescription;
				}
				else {
					mVehicleDescriptionLabel.Text = "No description.";
				}

				// A design is too expensive if its price exceeds either the player's money or the
				// server cap. It is too high if its required rank is above the rank derived from
				// the player's money.
				isTooMuchMoney = displayrefvehicle.Price > GimbalGameManager.ClientOptions.Money || displayrefvehicle.Price > mBudgetCap;
				isTooHigh = displayrefvehicle.CoreComponent.RequiredRank() > GameLogicHandler.GetRank(GimbalGameManager.ClientOptions.Money);

				if (isTooMuchMoney)
				{
					mVehiclePriceLabel.Color = new Color(255, 45, 29);
				}
				else
				{
					mVehiclePriceLabel.Color = HangarScreen.PriceColor;
				}

				if (isTooHigh)
				{
					mVehicleRankLabel.Color = new Color(255, 45, 29);
				}
				else
				{
					mVehicleRankLabel.Color = HangarScreen.RankColor;
				}

				mEditButton.GreyOut = isTooHigh;
				mDelButton.GreyOut = displayrefvehicle.IsStockDesign;
				mTestButton.GreyOut = isTooMuchMoney || isTooHigh || mDisableTesting;

				mDoneButton.GreyOut = (isTooMuchMoney ? true : isTooHigh);
				mDupButton.GreyOut = false;
				mDoneButton.GreyOut = false;
			}
			else {
				mVehicleNameLabel.Text = " ";
				mVehicleAuthorLabel.Text = " ";
				mVehiclePriceLabel.Text = " ";
				mVehicleRankLabel.Text = " ";
				mVehicleMassLabel.Text = " ";
				mVehicleDescriptionLabel.Text = " ";

				mEditButton.GreyOut = true;
				mDelButton.GreyOut = true;
				mTestButton.GreyOut = true;
				mDupButton.GreyOut = true;
				mDoneButton.GreyOut = true;
			}

			// Shows the lower of money and cap; with money 50 and cap 30 it reads $30 Trillion.
			mBudgetLabel.Text = "Your Budget: $" + Utility.Min(GimbalGameManager.ClientOptions.Money, mBudgetCap) + " Trillion";

			mRankLabel.Text = "Your Rank: ";
			if (GameLogicHandler.GetRank(GimbalGameManager.ClientOptions.Money) == PlayerRank.Ensign) {
				mRankLabel.Text = "Your Rank: Rowdy Ensign";
			}

			mIndexLabel.Text = "#" + mVehicleSelectedIndex;

			if (mInspecting) {
				mIndexLabel.Text = "#" + mVehicleInspectedIndex;
			}

			mCountLabel.Text = NumVehicles + " Designs Available";
			#endregion

			// The spin speed works out to 400000 divided by the moment, in radians per second: a
			// moment of 400000 turns one radian a second, and larger moments turn slower. This is
			// skipped while loading, when the list may be empty or being replaced.
			if (!mLoadingVehicles && HasVehicles) {
				float realmoment = displayrefvehicle.CoreComponent.Physics.Moment / 4000;
				float maxrps = 0.1f / realmoment;
				float speed = maxrps * 1000;

				mVehicleAngle += (float)gameTime.ElapsedGameTime.TotalSeconds * speed;
				displayrefvehicle.CoreComponent.Physics.Angle = mVehicleAngle;
				// The core's cache is cleared after each pose change, here and in ScreenDraw,
				// before the core is drawn.
				displayrefvehicle.CoreComponent.ClearCacheRecursive();
			}

			// Update the controls and such
			foreach (IGUIControl control in mControls)
				control.Update(gameTime);
		}

		/// <summary>
		/// Example: heading Mass with text 12 Tons gives Mass: 12 Tons; null or empty text keeps
		/// the heading and gives Mass: n/a.
		/// </summary>
		private static string GenerateTextLine(string heading, string text)
		{
			if (!string.IsNullOrEmpty(text)) {
				return heading + HeadingDelimiter + text;
			}
			else {
				return heading + ": n/a";
			}
		}

		/// <summary>
		/// Starts from 2 rows by 4 columns at scale 2 and adds rows until every vehicle fits,
		/// setting the scale to 4 / rows and the columns to (int)(459 / (51 × scale)). Example with
		/// 9 vehicles: only 8 fit at first, so rows become 3, scale becomes 1.33, columns become
		/// (int)(459 / 68) = 6, and the 18 slots hold all 9.
		/// </summary>
		private void AdjustTickSizeIfNeeded()
		{
			mTickRows = 2;
			mTickCols = 4;
			mTickScale = 2;

			int NumMissed = NumVehicles - (mTickRows * mTickCols);
			while (NumMissed > 0) {
				mTickRows++;
				mTickScale = 4f / mTickRows;
				mTickCols = (int)(459f / (TickSpacing * mTickScale));
				NumMissed = NumVehicles - (mTickRows * mTickCols);
			}
		}

		/// <summary>
		/// Row-major grid starting at 437, 72 relative to the dialog. Example: index 9 with 6
		/// columns at scale 1.33 is row 1, column 3, at 437 + 204, 72 + 68.
		/// </summary>
		private Vector2 PositionForVehicle(int i)
		{
			Vector2 pos = new Vector2(437, 72);
			int row = i / mTickCols;
			int col = i % mTickCols;
			return pos + new Vector2(col * TickSpacing * mTickScale, row * TickSpacing * mTickScale);
		}

		/// <summary>
		/// Uses separate sprite batches because each thumbnail and the large view need their own
		/// camera transform. The order is frame, ticks and heading; then thumbnails; then the
		/// selection tick; then the large vehicle under the world camera; and last the controls and
		/// rank stars on top.
		/// </summary>
		public void ScreenDraw(GameTime gameTime, SpriteBatch spriteBatch)
		{
			Color panelColor = new Color(255, 255, 255, 255);
			// Transparent black, passed as the second colour to DrawAllForEditor.
			Color white = new Color(0, 0, 0, 0);

			spriteBatch.Begin(SpriteBlendMode.AlphaBlend,
				SpriteSortMode.Deferred,
				SaveStateMode.None);

			mDialogBackdrop.Draw(
				spriteBatch,
				mPosition,
				mDimensions);

			spriteBatch.Draw(mVehicleBackdrop, mPosition + mVehicleBackdropPos, Color.White);

			if (mLoadingVehicles) {
				string loadText = "Loading...";
				spriteBatch.DrawString(Utility.ColinsFont, loadText, Utility.CenterText(Utility.ColinsFont, mVehiclePosition + mPosition, loadText, 1f), Color.White);
			}
			else if (HasVehicles) {
				for (int i = 0; i <= NumVehicles - 1; i++) {
					Color tickColor = Color.White;

					if (i <= mVehicles.Count - 1) {
						// Stock designs are tinted tan and stolen ones pink; any design the player
						// cannot use because of money, the cap or rank is then darkened by half.
						if (mVehicles[i].IsStockDesign) {
							tickColor = new Color(241, 224, 167);
						}
						else if (mVehicles[i].IsStolenDesign) {
							tickColor = new Color(228, 156, 163);
						}

						if (
							(mVehicles[i].Price > GimbalGameManager.ClientOptions.Money) ||
							(mVehicles[i].Price > mBudgetCap) ||
							(mVehicles[i].CoreComponent.RequiredRank() > GameLogicHandler.GetRank(GimbalGameManager.ClientOptions.Money)))
						{
							tickColor = Utility.Darken(tickColor, 0.5f);
						}
					}

					// Above scale 1, the _2x tick texture is drawn at half the scale and numbered
					// in colinsfont; otherwise the base tick is drawn at full scale with
					// smallfont. The numbers shown are one-based.
					if (mTickScale > 1) {
						spriteBatch.Draw(mVehicleTick2x, mPosition + PositionForVehicle(i), null, tickColor, 0, new Vector2(0, 0), mTickScale / 2, SpriteEffects.None, 0);
						spriteBatch.DrawString(Utility.LoadFont("colinsfont"), (i + 1).ToString(), mPosition + PositionForVehicle(i) + new Vector2(12, 9) * mTickScale, Color.Black, 0, new Vector2(0, 0), mTickScale * 0.5f, SpriteEffects.None, 0);
					}
					else {
						spriteBatch.Draw(mVehicleTick, mPosition + PositionForVehicle(i), null, tickColor, 0, new Vector2(0, 0), mTickScale, SpriteEffects.None, 0);
						spriteBatch.DrawString(Utility.LoadFont("smallfont"), (i + 1).ToString(), mPosition + PositionForVehicle(i) + new Vector2(12, 9) * mTickScale, Color.Black, 0, new Vector2(0, 0), mTickScale, SpriteEffects.None, 0);
					}

				}
			}
			else {
				string noneText = "No Designs Found";
				spriteBatch.DrawString(Utility.ColinsFont, noneText, Utility.CenterText(Utility.ColinsFont, mVehiclePosition + mPosition, noneText, 1f), Color.White);
			}
			spriteBatch.Draw(mHeadingTexture, mPosition + new Vector2(-20,-25), Color.White);

			spriteBatch.End();

			// Each thumbnail is posed at minus its centre-of-mass adjustment with no rotation, and
			// its bounding rectangle is read in that pose. This also resets the selected vehicle's
			// pose, which the large view below sets again.
			for (int i = 0; i < NumVehicles; i++) {
				Vehicle v = mVehicles[i];
				v.CoreComponent.Physics.Position = -v.CoreComponent.Physics.CoMAdjustment;
				v.CoreComponent.Physics.Angle = 0;
				v.CoreComponent.ClearCacheRecursive();

				float desiredSize = 32f;

				RectangleBounds vehicleBounds = v.CoreComponent.BoundingRectangle;
				float scale = 1f;

				// The scale can only shrink: it becomes the smaller of 32 / height and 32 / width
				// when either is below 1. Example: bounds 64 wide and 40 tall give 0.8 and 0.5, so
				// the scale is 0.5.
				float sizeScaleW = desiredSize / vehicleBounds.Height;
				float sizeScaleH = desiredSize / vehicleBounds.Width;
				if ((sizeScaleW < scale) || (sizeScaleH < scale)) {
					if (sizeScaleW < sizeScaleH) {
						scale = sizeScaleW;
					}
					else {
						scale = sizeScaleH;
					}
				}

				Camera projectCam = new Camera();
				projectCam.ForceZoomByScale(scale * mTickScale);
				// Centres the camera on the tick's middle (32, 32 times the tick scale), offset by
				// the bounds centre times the thumbnail scale.
				projectCam.ScreenCenter = mPosition + PositionForVehicle(i) + new Vector2(32, 32) * mTickScale + (vehicleBounds.CenterPosition * scale);

				spriteBatch.Begin(SpriteBlendMode.AlphaBlend,
					SpriteSortMode.Deferred,
					SaveStateMode.None,
					projectCam.GetCameraTransform(0f));

				v.CoreComponent.DrawAllForEditor(spriteBatch, panelColor, white, false);

				spriteBatch.End();
			}

			if (!mLoadingVehicles && HasVehicles) {
				// Selection tick
				spriteBatch.Begin(SpriteBlendMode.AlphaBlend,
					SpriteSortMode.Deferred,
					SaveStateMode.None);
				// The selection tick starts at 16 times tick size and transparent at progress 0,
				// then settles to tick size and fully opaque at 1; at progress 0.5 the scale is
				// 8.5.
				float scale = 1 + (1 - mTransitionProgress) * 15;
				float alpha = mTransitionProgress;
				spriteBatch.Draw(mVehicleTickSelected, mPosition + PositionForVehicle(mVehicleSelectedIndex), null, Utility.MultiplyAlpha(Color.White, alpha), 0, new Vector2(0, 0), mTickScale * scale, SpriteEffects.None, 0);
				spriteBatch.End();
			}

			spriteBatch.Begin(SpriteBlendMode.AlphaBlend,
				SpriteSortMode.Deferred,
				SaveStateMode.None,
				mWorld.Camera.GetCameraTransform(0f));

			if (HasVehicles) {
				// Restores position zero and the current angle after the thumbnail pass zeroed
				// them, then draws the vehicle under the world camera.
				if (mInspecting && InspectedVehicle.CoreComponent != null) {
					InspectedVehicle.CoreComponent.Physics.Position = Vector2.Zero;
					InspectedVehicle.CoreComponent.Physics.Angle = mVehicleAngle;
					InspectedVehicle.CoreComponent.ClearCacheRecursive();
					InspectedVehicle.CoreComponent.DrawAllForEditor(spriteBatch, panelColor, white, false);
				}
				else if (SelectedVehicle.CoreComponent != null) {
					SelectedVehicle.CoreComponent.Physics.Position = Vector2.Zero;
					SelectedVehicle.CoreComponent.Physics.Angle = mVehicleAngle;
					SelectedVehicle.CoreComponent.ClearCacheRecursive();
					SelectedVehicle.CoreComponent.DrawAllForEditor(spriteBatch, panelColor, white, false);
				}
			}

			spriteBatch.End();

			spriteBatch.Begin(SpriteBlendMode.AlphaBlend,
				SpriteSortMode.Deferred,
				SaveStateMode.None);

			foreach (IGUIControl control in mControls)
				control.Draw(gameTime, spriteBatch, mPosition);

			// The player's rank stars sit to the right of the rank label, and the displayed
			// design's required-rank stars sit beside its own rank label.
			Utility.DrawStars(mPosition + mRankLabel.Position + new Vector2(141, -2), spriteBatch, null, mStarsTexture, GameLogicHandler.GetRank(GimbalGameManager.ClientOptions.Money));

			Vehicle displayrefvehicle2 = SelectedVehicle;
			if (mInspecting) {
				displayrefvehicle2 = InspectedVehicle;
			}
			if (displayrefvehicle2 != null) {
				Utility.DrawStars(mPosition + mVehicleRankLabel.Position + new Vector2(153, -1), spriteBatch, null, mStarsTextureSmall, displayrefvehicle2.CoreComponent.RequiredRank());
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

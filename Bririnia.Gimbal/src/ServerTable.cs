/*
 * Shows a scrollable, sortable table of game servers held in a ServerList, with header buttons for
 * sorting, check boxes that switch between all servers and the saved favorites, and buttons to
 * refresh, add a server by address, and clear or remove favorites. Each frame the host calls
 * DoInput, then Update, then Draw; Update turns the scroll bar's progress into the visible row
 * window that DoInput and Draw both read, and Draw records the screen origin that DoInput
 * hit-tests clicks against. A selection is an index into mList.Servers plus a flag. Whenever the
 * list is refiltered or refreshed, the selected server is found again by IP address. Launching a
 * server, by Enter or by double-click, is reported through OnLaunch with a JoinGameEventArgs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// Sealed GUI control that owns its ServerList and all of its child controls, forwarding input,
    /// update and draw to each child in turn.
    /// </summary>
    public sealed class ServerTable : IGUIControl
    {
        /// <summary>
        /// Backing delegate for OnLaunch; it is raised with the chosen entry, its IP and its port.
        /// </summary>
        event BasicEventCallback mOnLaunchEvent;
        /// <summary>
        /// Backing delegate for OnHaltInput, raised when the add-by-IP picker screen is pushed.
        /// </summary>
        event BasicEventCallback mOnHaltInputEvent;


        /// <summary>
        /// Gates DoInput: while false the table ignores input and only becomes ready again once no
        /// key or mouse button is down.
        /// </summary>
        private bool mReadyForInput;

        /// <summary>
        /// Screen-space top-left of the table, recomputed on every Draw and used by DoInput for
        /// click hit-testing, so it lags by one frame.
        /// </summary>
        private Vector2 mOrigin;
        private Vector2 mPosition;
        /// <summary>
        /// Width and row-snapped height of the row area; the height is rounded to a whole number of
        /// rows in the constructor.
        /// </summary>
        private Vector2 mDimensions;


        private SpriteFont mFont;
        private Color mFontColor;
        private MouseState mLastMouseState;
        private Texture2D mWhiteTexture;

        private StretchyBox mOuterBorder;

        /// <summary>
        /// Left edges of the seven columns relative to the table, built by adding up the widths
        /// below from left to right.
        /// </summary>
        private float mColumn1Pos;
        private float mColumn2Pos;
        private float mColumn3Pos;
        private float mColumn4Pos;
        private float mColumn5Pos;
        private float mColumn6Pos;
        private float mColumn7Pos;
        private float mPingColumnWidth;
        private float mIpColumnWidth;
        private float mPlayersColumnWidth;
        private float mHumansColumnWidth;
        private float mCapColumnWidth;
        private float mMapColumnWidth;
        /// <summary>
        /// Takes whatever width is left after the six fixed-width columns.
        /// </summary>
        private float mNameColumnWidth;

        private ScrollBarVert mScrollBar;

        private SimpleImageButton mSortNameButton;
        private SimpleImageButton mSortIPButton;
        private SimpleImageButton mSortPlayersButton;
        private SimpleImageButton mSortHumansButton;
        private SimpleImageButton mSortCapButton;
        private SimpleImageButton mSortMapButton;
        private SimpleImageButton mSortPingButton;

        private Button mRefreshButton;
        private Button mAddByIPButton;
        private CheckBox mAllServersCheckBox;
        private CheckBox mFavoritesCheckBox;
        private Button mClearFavoritesButton;
        private Button mRemoveFavoriteButton;

        /// <summary>
        /// Pixel height of one row; row hit-testing, window size and drawing all divide or step by
        /// this value.
        /// </summary>
        private const float mEntryHeight = 30.0f;

        /// <summary>
        /// Number of rows that fit in the table; mWindowStart and mWindowEnd bound the half-open
        /// range of list indices currently shown.
        /// </summary>
        private int mWindowRange;
        private int mWindowStart;
        private int mWindowEnd;

        /// <summary>
        /// Index into mList.Servers; it only means something while mSelected is true.
        /// </summary>
        private int mSelectedIndex;
        private bool mSelected;

        /// <summary>
        /// Set when a left click starts inside the table and cleared when the mouse is outside it;
        /// exposed as WantsToHogInput.
        /// </summary>
        private bool mCaughtDownClick;
        /// <summary>
        /// Shared by every navigation key: true while one of them is held, so a new press acts at
        /// once and a held key waits for repeat timing.
        /// </summary>
        private bool mCaughtDownKey;

        /// <summary>
        /// A held key repeats every 0.05 s, but only after the 0.5 s start delay measured from the
        /// first press.
        /// </summary>
        private TimeSpan mKeyRepeatDelay = Utility.GetTimeSpanInSeconds(0.05f);
        private TimeSpan mKeyRepeatTimeStamp;

        private TimeSpan mKeyRepeatStartDelay = Utility.GetTimeSpanInSeconds(0.5f);
        private TimeSpan mKeyRepeatStartTimeStamp;

        /// <summary>
        /// Row and time of the previous click; a second click on the same row within 0.33 s counts
        /// as a double-click.
        /// </summary>
        private int mDoubleClick_SelectedIndex;
        private TimeSpan mDoubleClick_Delay = Utility.GetTimeSpanInSeconds(0.33f);
        private TimeSpan mDoubleClick_TimeStamp;

        private Texture2D mSortAscTexture;
        private Texture2D mSortDescTexture;
        private Texture2D mHeartIconTexture;

        private Texture2D mStarsTexture;
        private Texture2D mStarsBackingTexture;

        private ServerList mList;

        public ServerTable(Vector2 pos, Vector2 dims)
        {
            // Snaps the stored position, which Draw uses; the child controls below are placed from
            // the unsnapped pos argument.
            mPosition = Utility.Snap(pos);
            mDimensions = dims;

            mFontColor = new Color(235, 229, 71);
            mFont = Utility.LoadFont("colinsfont");
            mWhiteTexture = Utility.LoadTexture("white");

            mOuterBorder = new StretchyBox("white_box");
            mOuterBorder.LoadContent();


            mSortAscTexture = Utility.LoadTexture("sort_asc");
            mSortDescTexture = Utility.LoadTexture("sort_desc");
            mHeartIconTexture = Utility.LoadTexture("heart_icon");

            mStarsTexture = Utility.LoadTexture("stars_scoreboard");
            mStarsBackingTexture = Utility.LoadTexture("stars_scoreboard_backing");

            // The list reports errors and listing completion through events, so both handlers are
            // attached before favorites load and the first renewal starts.
            mList = new ServerList();
            mList.OnError += OnErrorCallback;
            mList.OnListingComplete += OnListingCompleteCallback;
            mList.LoadFavorites();

            // Rounds the requested height to whole rows, e.g. 400 / 30 = 13.33, which gives 13
            // rows and a height of 390.
            mWindowRange = (int)Math.Round(mDimensions.Y / mEntryHeight);
            float newHeight = mWindowRange * mEntryHeight;
            mDimensions = new Vector2(mDimensions.X, newHeight);
            mWindowStart = 0;
            mWindowEnd = mWindowStart + mWindowRange;

            // The scroll bar sits 7 px right of the table and is 6 px taller, starting 3 px above
            // it.
            mScrollBar = new ScrollBarVert(pos + new Vector2(mDimensions.X + 7, -3), (int)mDimensions.Y + 6);


            mRefreshButton = new Button(pos + new Vector2(mDimensions.X - 181, -66), new Vector2(160, 10), false, "sharpbutton");
            mRefreshButton.OnClick += RefreshCallback;
            mRefreshButton.Label = "Refresh Listing";
            mRefreshButton.LabelColor = Color.White;

            mAddByIPButton = new Button(pos + new Vector2(mDimensions.X - 319, -66), new Vector2(110, 10), false, "sharpbutton");
            mAddByIPButton.OnClick += AddByIPCallback;
            mAddByIPButton.Label = "Add By IP";
            mAddByIPButton.LabelColor = Color.White;


            mPingColumnWidth = 64;
            mIpColumnWidth = 150;
            mPlayersColumnWidth = 108;
            mHumansColumnWidth = 108;
            mCapColumnWidth = 90;
            mMapColumnWidth = 140;
            // With a table 900 px wide the name column gets 900 - 140 - 108 - 108 - 90 - 150 - 64
            // = 240 px.
            mNameColumnWidth = mDimensions.X - mMapColumnWidth - mPlayersColumnWidth - mHumansColumnWidth - mCapColumnWidth - mIpColumnWidth - mPingColumnWidth;

            // For that 900 px example the column starts come out as 0, 240, 380, 488, 596, 686 and
            // 836.
            mColumn1Pos = 0;
            mColumn2Pos = mColumn1Pos + mNameColumnWidth;
            mColumn3Pos = mColumn2Pos + mMapColumnWidth;
            mColumn4Pos = mColumn3Pos + mPlayersColumnWidth;
            mColumn5Pos = mColumn4Pos + mHumansColumnWidth;
            mColumn6Pos = mColumn5Pos + mCapColumnWidth;
            mColumn7Pos = mColumn6Pos + mIpColumnWidth;

            // Each header button is inset 2 px on the left and shortened by 4 px so the divider
            // lines between columns stay visible.
            const float borderSizeRight = 4;
            const float borderSizeLeft = 2;
            const float arrowOverhang = 5;

            // The outermost header buttons (name and ping) are widened by the arrow overhang, and
            // the name button is also shifted 5 px left.
            mSortNameButton = new SimpleImageButton(pos + new Vector2(mColumn1Pos + borderSizeLeft - arrowOverhang, -30), new Vector2(mNameColumnWidth - borderSizeRight + arrowOverhang, 23), false, "grey_heading_bg", Color.White);
            mSortMapButton = new SimpleImageButton(pos + new Vector2(mColumn2Pos + borderSizeLeft, -30), new Vector2(mMapColumnWidth - borderSizeRight, 23), false, "grey_heading_bg", Color.White);
            mSortPlayersButton = new SimpleImageButton(pos + new Vector2(mColumn3Pos + borderSizeLeft, -30), new Vector2(mPlayersColumnWidth - borderSizeRight, 23), false, "grey_heading_bg", Color.White);
            mSortHumansButton = new SimpleImageButton(pos + new Vector2(mColumn4Pos + borderSizeLeft, -30), new Vector2(mHumansColumnWidth - borderSizeRight, 23), false, "grey_heading_bg", Color.White);
            mSortCapButton = new SimpleImageButton(pos + new Vector2(mColumn5Pos + borderSizeLeft, -30), new Vector2(mCapColumnWidth - borderSizeRight, 23), false, "grey_heading_bg", Color.White);
            mSortIPButton = new SimpleImageButton(pos + new Vector2(mColumn6Pos + borderSizeLeft, -30), new Vector2(mIpColumnWidth - borderSizeRight, 23), false, "grey_heading_bg", Color.White);
            mSortPingButton = new SimpleImageButton(pos + new Vector2(mColumn7Pos + borderSizeLeft, -30), new Vector2(mPingColumnWidth - borderSizeRight + arrowOverhang, 23), false, "grey_heading_bg", Color.White);

            mSortNameButton.OnClick += SortNameButton_OnClick;
            mSortMapButton.OnClick += SortMapButton_OnClick;
            mSortPlayersButton.OnClick += SortPlayersButton_OnClick;
            mSortHumansButton.OnClick += SortHumansButton_OnClick;
            mSortCapButton.OnClick += SortCapButton_OnClick;
            mSortIPButton.OnClick += SortIPButton_OnClick;
            mSortPingButton.OnClick += SortPingButton_OnClick;

            mAllServersCheckBox = new CheckBox(pos + new Vector2(mDimensions.X - 640, -58));
            // The table starts in the all-servers view, so only this box is checked; the two boxes
            // are kept mutually exclusive by their handlers.
            mAllServersCheckBox.State = true;
            mAllServersCheckBox.OnClick += AllServersCheckBox_Onclick;
            mAllServersCheckBox.Label = "All Servers";

            mFavoritesCheckBox = new CheckBox(pos + new Vector2(mDimensions.X - 494, -58));
            mFavoritesCheckBox.OnClick += FavoritesCheckBox_Onclick;
            mFavoritesCheckBox.Label = "My Servers";

            mClearFavoritesButton = new Button(pos + new Vector2(-3, mDimensions.Y + 12), new Vector2(240, 10), false, "sharpbutton");
            mClearFavoritesButton.OnClick += ClearFavoritesCallback;
            mClearFavoritesButton.Label = "Clear All \"My Servers\"";
            mClearFavoritesButton.LabelColor = Color.White;

            mRemoveFavoriteButton = new Button(pos + new Vector2(-3, mDimensions.Y + 12 + 33), new Vector2(240, 10), false, "sharpbutton");
            mRemoveFavoriteButton.OnClick += RemoveCallback;
            mRemoveFavoriteButton.Label = "Remove Selected";
            mRemoveFavoriteButton.LabelColor = Color.White;



            // Selects the first row when favorites have already loaded entries, so Enter and
            // Remove work at once.
            if (mList.Servers.Count > 0)
            {
                mSelectedIndex = 0;
                mSelected = true;
            }

            // Starts fetching the server listing; results arrive later through
            // OnListingCompleteCallback.
            RenewListingCatchErrors();
        }

        public Vector2 Position
        {
            get { return mPosition; }
        }

        /// <summary>
        /// Shows the failing exception's message as the warning; the direct cast means e must be a
        /// System.IO.ErrorEventArgs or this throws InvalidCastException.
        /// </summary>
        public void OnErrorCallback(object sender, EventArgs e)
        {
            System.IO.ErrorEventArgs ee = (System.IO.ErrorEventArgs)e;

            WarningMessage = ee.GetException().Message;
        }
        /// <summary>
        /// Once a listing arrives, selects the first row if nothing was selected and there is at
        /// least one server; an existing selection is left as is.
        /// </summary>
        public void OnListingCompleteCallback(object sender, EventArgs e)
        {
            if (!mSelected && mList.Servers.Count > 0)
            {
                mSelected = true;
                mSelectedIndex = 0;
            }

        }

        private ServerList List
        {
            get { return mList; }
        }

        /// <summary>
        /// Clears the old warning before renewing, so only errors reported after this call are
        /// shown.
        /// </summary>
        private void RenewListingCatchErrors()
        {
            WarningMessage = string.Empty;

            mList.RenewListing();
        }

        /// <summary>
        /// Clearing favorites can leave the index pointing past the list, so the selection is
        /// dropped.
        /// </summary>
        private void ClearFavoritesCallback(object sender, EventArgs e)
        {
            mList.ClearFavorites();

            mSelected = false;
        }

        /// <summary>
        /// Removes the selected server from the favorites and keeps the index inside the shorter
        /// list, e.g. with 3 servers and index 2, one removal leaves 2 servers and index 1.
        /// </summary>
        private void RemoveCallback(object sender, EventArgs e)
        {
            if (mSelected)
            {
                mList.RemoveFavorite(mList.Servers[mSelectedIndex]);
                // Once the list is empty nothing is selected, whatever value the clamp below
                // leaves in the index.
                if (mList.Servers.Count <= 0)
                {
                    mSelected = false;
                }
                mSelectedIndex = Utility.Clamp(mSelectedIndex, 0, mList.Servers.Count - 1);
            }
        }



        /// <summary>
        /// Keeps the selection across a refresh by remembering the selected entry and finding it
        /// again by IP afterwards, since the renewed list can hold entries in a different order.
        /// </summary>
        private void RefreshCallback(object sender, EventArgs e)
        {
            ServerList oldList = mList;
            ServerEntry oldSelectedEntry = null;

            if (mSelected)
            {
                // The entry is captured before renewal because mSelectedIndex may refer to a
                // different server afterwards.
                oldSelectedEntry = mList.Servers[mSelectedIndex];
            }

            RenewListingCatchErrors();
            mList.LoadFavorites();
            mList.FilterFavorites = oldList.FilterFavorites;

            if (mSelected)
            {

                // The selection is dropped unless the remembered IP is still present; the loop has
                // no break, so if the IP occurs more than once the last match wins.
                mSelected = false;
                for (int i = 0; i < mList.Servers.Count; i++)
                {
                    if ((oldSelectedEntry != null) && (mList.Servers[i].IP == oldSelectedEntry.IP))
                    {
                        mSelected = true;
                        mSelectedIndex = i;
                    }
                }
            }
        }

        /// <summary>
        /// Opens the IP picker on top of the current screen and stops this table from reacting
        /// until the picker finishes.
        /// </summary>
        private void AddByIPCallback(object sender, EventArgs e)
        {
            IPPicker ipPicker = new IPPicker();
            GimbalGameManager.ScreenManager.PushScreen(ipPicker);

            ipPicker.OnFinished += AddByIPDoneCallback;

            // Turning input off here keeps the click that opened the picker from reaching the
            // table; input resumes only after every key and button is released.
            mReadyForInput = false;

            // Invoked directly with no null check, so an OnHaltInput subscriber must be attached
            // before this button is clicked.
            mOnHaltInputEvent(this, null);
        }

        /// <summary>
        /// Called when the picker closes: switches to the favorites view and, if an address came
        /// back, adds it as a favorite stamped with the current game version, selects the first row
        /// and pings it.
        /// </summary>
        private void AddByIPDoneCallback(object sender, EventArgs e)
        {
            mAllServersCheckBox.State = false;
            mFavoritesCheckBox.State = true;
            // Setting the filter directly does not raise the check boxes' click handlers, so both
            // boxes are updated by hand above to match.
            ServerList.FilterFavorites = true;

            // The event args are checked with as rather than cast, so a picker that closes without
            // an address only changes the view.
            IPPickerEventArgs ipEventArg = e as IPPickerEventArgs;
            if (ipEventArg != null)
            {
                ServerEntry temp = new ServerEntry(ipEventArg.IPAddress, ipEventArg.Port);
                temp.Favorite = true;
                temp.Version = GimbalGameManager.GameVersion;
                mList.InsertFavorite(temp);

                mSelected = true;
                mSelectedIndex = 0;

                mList.PingServer(temp);
            }

            // Held again so keys still down from the picker screen, such as Enter, do not act on
            // the table.
            mReadyForInput = false;
        }


        /// <summary>
        /// Gets the server list associated with this server table
        /// </summary>
        public ServerList ServerList
        {
            get { return mList; }
        }

        /// <summary>
        /// Each header toggles its column: if the list is already sorted ascending on it, the order
        /// becomes descending; from any other mode, including descending, it becomes ascending.
        /// </summary>
        private void SortNameButton_OnClick(object sender, EventArgs e)
        {
            if (mList.SortMode == ServerListSortMode.NameAsc)
                mList.Sort(ServerListSortMode.NameDesc);
            else
                mList.Sort(ServerListSortMode.NameAsc);
        }
        private void SortMapButton_OnClick(object sender, EventArgs e)
        {
            if (mList.SortMode == ServerListSortMode.MapAsc)
                mList.Sort(ServerListSortMode.MapDesc);
            else
                mList.Sort(ServerListSortMode.MapAsc);
        }
        private void SortPlayersButton_OnClick(object sender, EventArgs e)
        {
            if (mList.SortMode == ServerListSortMode.PlayersAsc)
                mList.Sort(ServerListSortMode.PlayersDesc);
            else
                mList.Sort(ServerListSortMode.PlayersAsc);
        }
        private void SortHumansButton_OnClick(object sender, EventArgs e)
        {
            if (mList.SortMode == ServerListSortMode.HumansAsc)
                mList.Sort(ServerListSortMode.HumansDesc);
            else
                mList.Sort(ServerListSortMode.HumansAsc);
        }
        private void SortCapButton_OnClick(object sender, EventArgs e)
        {
            if (mList.SortMode == ServerListSortMode.CapAsc)
                mList.Sort(ServerListSortMode.CapDesc);
            else
                mList.Sort(ServerListSortMode.CapAsc);
        }
        private void SortIPButton_OnClick(object sender, EventArgs e)
        {
            if (mList.SortMode == ServerListSortMode.IPAsc)
                mList.Sort(ServerListSortMode.IPDesc);
            else
                mList.Sort(ServerListSortMode.IPAsc);
        }
        private void SortPingButton_OnClick(object sender, EventArgs e)
        {
            if (mList.SortMode == ServerListSortMode.PingAsc)
                mList.Sort(ServerListSortMode.PingDesc);
            else
                mList.Sort(ServerListSortMode.PingAsc);
        }

        /// <summary>
        /// Shows all servers again and keeps the same server selected by finding its IP in the
        /// unfiltered list.
        /// </summary>
        public void AllServersCheckBox_Onclick(object sender, EventArgs e)
        {
            mFavoritesCheckBox.State = false;

            ServerEntry oldEntry = null;
            if (mSelected)
            {
                // The count is checked before indexing so a stale selection on an empty list does
                // not throw.
                if (mList.Servers.Count > 0)
                {
                    oldEntry = mList.Servers[mSelectedIndex];
                }
            }

            // Changing the filter changes mList.Servers, so the selected entry is read before this
            // line and looked up again after it.
            ServerList.FilterFavorites = false;

            if (mSelected)
            {
                mSelected = false;
                for (int i = 0; i < mList.Servers.Count; i++)
                {
                    if ((oldEntry != null) && (mList.Servers[i].IP == oldEntry.IP))
                    {
                        mSelected = true;
                        mSelectedIndex = i;
                    }
                }
            }
        }
        /// <summary>
        /// Shows only favorites; a selected server that is not a favorite is no longer in the list,
        /// so the loop finds no match and the selection is cleared.
        /// </summary>
        public void FavoritesCheckBox_Onclick(object sender, EventArgs e)
        {
            mAllServersCheckBox.State = false;

            ServerEntry oldEntry = null;
            if (mSelected)
            {
                oldEntry = mList.Servers[mSelectedIndex];
            }

            ServerList.FilterFavorites = true;

            if (mSelected)
            {
                mSelected = false;
                for (int i = 0; i < mList.Servers.Count; i++)
                {
                    if ((oldEntry != null) && (mList.Servers[i].IP == oldEntry.IP))
                    {
                        mSelected = true;
                        mSelectedIndex = i;
                    }
                }
            }
        }

        /// <summary>
        /// True from a left click inside the table until the mouse leaves the table area, not only
        /// while the button is held.
        /// </summary>
        public bool WantsToHogInput
        {
            get { return mCaughtDownClick; }
        }

        #region IGUIControl Members

        /// <summary>
        /// Gets whether this control is being hovered over by the mouse
        /// </summary>
        public bool Hovering
        {
            // Always false; this control never reports hover.
            get { return false; }
        }

        /// <summary>
        /// Gets or sets whether this control should be visible/active
        /// </summary>
        public bool Hide
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets whether this control should be greyed out or not
        /// </summary>
        public bool GreyOut
        {
            get;
            set;
        }

        public event BasicEventCallback OnLaunch
        {
            add { mOnLaunchEvent += value; }
            remove { mOnLaunchEvent -= value; }
        }

        public event BasicEventCallback OnHaltInput
        {
            add { mOnHaltInputEvent += value; }
            remove { mOnHaltInputEvent -= value; }
        }

        public string WarningMessage
        {
            get;
            set;
        }

        /// <summary>
        /// Handles one frame of input: first the child controls, then keyboard navigation, then the
        /// mouse wheel and clicks on rows. It returns true while a click caught inside the table is
        /// still in effect.
        /// </summary>
        public bool DoInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
        {
            if (mReadyForInput && !Hide)
            {
                // Children get the same input states first, so their click handlers can change the
                // list or selection before the keys below are read.
                mScrollBar.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);

                mRefreshButton.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);
                mAddByIPButton.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);

                mSortNameButton.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);
                mSortMapButton.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);
                mSortPlayersButton.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);
                mSortHumansButton.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);
                mSortCapButton.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);
                mSortIPButton.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);
                mSortPingButton.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);

                mAllServersCheckBox.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);
                mFavoritesCheckBox.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);
                mClearFavoritesButton.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);
                mRemoveFavoriteButton.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);


                // Only one navigation key acts per frame, checked in the order Down, Up, PageDown,
                // PageUp, Enter, Delete.
                if (keyboardState.IsKeyDown(Keys.Down))
                {
                    // A first press acts at once; a held key acts again only when 0.05 s has
                    // passed since the last step and 0.5 s since the first press, e.g. pressed at
                    // 0 s it next steps just after 0.5 s and then about every 0.05 s.
                    if (!mCaughtDownKey || (((gameTime.TotalGameTime > mKeyRepeatTimeStamp + mKeyRepeatDelay) && (gameTime.TotalGameTime > mKeyRepeatStartTimeStamp + mKeyRepeatStartDelay))))
                    {
                        mKeyRepeatTimeStamp = gameTime.TotalGameTime;
                        if (!mCaughtDownKey)
                        {
                            mKeyRepeatStartTimeStamp = gameTime.TotalGameTime;
                        }
                        // With nothing selected, any arrow or page key selects the first row, if
                        // there is one, instead of moving.
                        if (!mSelected)
                        {
                            mSelectedIndex = 0;
                            mSelected = mList.Servers.Count > 0;
                        }
                        else
                        {
                            if (mSelectedIndex < mList.Servers.Count - 1)
                            {
                                mSelectedIndex++;
                                // Scrolls one step once the selection comes within 3 rows of the
                                // window's end, e.g. with a window of 0 to 13 a move to index 11
                                // scrolls.
                                if (mSelectedIndex > mWindowEnd - 3)
                                {
                                    mScrollBar.StepDown();
                                }
                            }
                        }
                        mCaughtDownKey = true;
                    }
                }
                else if (keyboardState.IsKeyDown(Keys.Up))
                {
                    if (!mCaughtDownKey || (((gameTime.TotalGameTime > mKeyRepeatTimeStamp + mKeyRepeatDelay) && (gameTime.TotalGameTime > mKeyRepeatStartTimeStamp + mKeyRepeatStartDelay))))
                    {
                        mKeyRepeatTimeStamp = gameTime.TotalGameTime;
                        if (!mCaughtDownKey)
                        {
                            mKeyRepeatStartTimeStamp = gameTime.TotalGameTime;
                        }
                        if (!mSelected)
                        {
                            mSelectedIndex = 0;
                            mSelected = mList.Servers.Count > 0;
                        }
                        else
                        {
                            if (mSelectedIndex > 0)
                            {
                                mSelectedIndex--;
                                // Mirror of the Down case: scrolls up once the selection comes
                                // within 2 rows of the window's start.
                                if (mSelectedIndex < mWindowStart + 2)
                                {
                                    mScrollBar.StepUp();
                                }
                            }
                        }
                        mCaughtDownKey = true;
                    }
                }
                else if (keyboardState.IsKeyDown(Keys.PageDown))
                {
                    if (!mCaughtDownKey || (((gameTime.TotalGameTime > mKeyRepeatTimeStamp + mKeyRepeatDelay) && (gameTime.TotalGameTime > mKeyRepeatStartTimeStamp + mKeyRepeatStartDelay))))
                    {
                        mKeyRepeatTimeStamp = gameTime.TotalGameTime;
                        if (!mCaughtDownKey)
                        {
                            mKeyRepeatStartTimeStamp = gameTime.TotalGameTime;
                        }
                        if (!mSelected)
                        {
                            mSelectedIndex = 0;
                            mSelected = mList.Servers.Count > 0;
                        }
                        else
                        {
                            if (mSelectedIndex < mList.Servers.Count - 1)
                            {
                                // Moves mWindowRange + 1 rows, clamping at each step. Each step
                                // that lands near the bottom edge steps the scroll bar a row.
                                for (int i = 0; i <= mWindowRange; i++)
                                {
                                    mSelectedIndex++;
                                    mSelectedIndex = Utility.Clamp(mSelectedIndex, 0, mList.Servers.Count - 1);
                                    if (mSelectedIndex > mWindowEnd - 3)
                                    {
                                        mScrollBar.StepDown();
                                    }
                                }
                            }
                        }
                        mCaughtDownKey = true;
                    }
                }
                else if (keyboardState.IsKeyDown(Keys.PageUp))
                {
                    if (!mCaughtDownKey || (((gameTime.TotalGameTime > mKeyRepeatTimeStamp + mKeyRepeatDelay) && (gameTime.TotalGameTime > mKeyRepeatStartTimeStamp + mKeyRepeatStartDelay))))
                    {
                        mKeyRepeatTimeStamp = gameTime.TotalGameTime;
                        if (!mCaughtDownKey)
                        {
                            mKeyRepeatStartTimeStamp = gameTime.TotalGameTime;
                        }
                        if (!mSelected)
                        {
                            mSelectedIndex = 0;
                            mSelected = mList.Servers.Count > 0;
                        }
                        else
                        {
                            if (mSelectedIndex > 0)
                            {
                                // Moves up mWindowRange + 1 rows one at a time, clamping at 0 each
                                // step and scrolling whenever the selection nears the top edge.
                                for (int i = 0; i <= mWindowRange; i++)
                                {
                                    mSelectedIndex--;
                                    mSelectedIndex = Utility.Clamp(mSelectedIndex, 0, mList.Servers.Count);
                                    if (mSelectedIndex < mWindowStart + 2)
                                    {
                                        mScrollBar.StepUp();
                                    }
                                }
                            }
                        }
                        mCaughtDownKey = true;
                    }
                }

                //Act on pressing enter
                else if (keyboardState.IsKeyDown(Keys.Enter))
                {
                    // Enter launches only on a fresh press. mCaughtDownKey is set here, so
                    // holding Enter launches once until release, and a held arrow key blocks
                    // Enter.
                    if (!mCaughtDownKey)
                    {
                        if (mSelected)
                        {
                            ServerEntry entry = mList.Servers[mSelectedIndex];
                            mOnLaunchEvent(this, new JoinGameEventArgs(entry, entry.IP, entry.Port));
                        }
                        mCaughtDownKey = true;
                    }
                }

                //Act on pressing remove
                else if (keyboardState.IsKeyDown(Keys.Delete))
                {
                    // Delete removes the selection only in the favorites view; in the all-servers
                    // view the press is swallowed.
                    if (!mCaughtDownKey)
                    {
                        if (mSelected && mList.FilterFavorites)
                        {
                            RemoveCallback(this, new EventArgs() );
                        }
                        mCaughtDownKey = true;
                    }
                }

                else
                {
                    // Reached only when none of the handled keys is down, which is what makes the
                    // next press count as a fresh one.
                    mCaughtDownKey = false;
                }

                Vector2 mousePos = new Vector2((float)mouseState.X, (float)mouseState.Y);

                //Perform scrolling up
                if (mouseState.ScrollWheelValue > mLastMouseState.ScrollWheelValue)
                {
                    // The wheel value changes by 120 per notch, so a change of 240 gives 2 steps;
                    // a change smaller than 120 gives 0 steps and is dropped, because the last
                    // state is replaced every frame.
                    int numSteps = (mouseState.ScrollWheelValue - mLastMouseState.ScrollWheelValue) / 120;
                    for (int i = 0; i < numSteps; i++)
                    {
                        mScrollBar.StepUp();
                    }
                }
                //Perform scrolling down
                else if (mouseState.ScrollWheelValue < mLastMouseState.ScrollWheelValue)
                {
                    int numSteps = (mLastMouseState.ScrollWheelValue - mouseState.ScrollWheelValue) / 120;
                    for (int i = 0; i < numSteps; i++)
                    {
                        mScrollBar.StepDown();
                    }
                }

                // Hit-tests against mOrigin from the previous Draw, so clicks are only placed
                // correctly once Draw has run at least once.
                if (Utility.PointIsInRect(mousePos, mOrigin, mDimensions))
                {
                    // Acts only on the frame the button goes down, not while it is held.
                    if (mouseState.LeftButton == ButtonState.Pressed && mLastMouseState.LeftButton == ButtonState.Released)
                    {
                        mCaughtDownClick = true;

                        //Set the selection based on the index
                        float relativeMousePosY = mouseState.Y - mOrigin.Y;
                        // Converts the click height to a row, e.g. 95 px below the top gives row
                        // 3, plus mWindowStart.
                        mSelectedIndex = ((int)(relativeMousePosY / mEntryHeight)) + mWindowStart;

                        // Clicking below the last listed server gives an index at or past
                        // mWindowEnd, which Update clamps to the list count, so the click clears
                        // the selection.
                        if (mSelectedIndex >= mWindowStart && mSelectedIndex < mWindowEnd && mList.Servers.Count > 0)
                            mSelected = true;
                        else
                        {
                            mSelected = false;
                        }
                        
                        //Handle server connect
                        if (mOnLaunchEvent != null)
                        {
                            // A second click on the same selected row within 0.33 s launches that
                            // server; any other click starts a new double-click window from this
                            // row and time.
                            if (mSelected && (mSelectedIndex == mDoubleClick_SelectedIndex) && gameTime.TotalGameTime < mDoubleClick_TimeStamp + mDoubleClick_Delay)
                            {
                                ServerEntry entry = mList.Servers[mSelectedIndex];
                                mOnLaunchEvent(this, new JoinGameEventArgs(entry, entry.IP, entry.Port));
                            }
                            else
                            {
                                mDoubleClick_SelectedIndex = mSelectedIndex;
                                mDoubleClick_TimeStamp = gameTime.TotalGameTime;
                            }
                        }

                    }
                }
                else
                {
                    // Leaving the table area releases the caught click, so WantsToHogInput turns
                    // false.
                    mCaughtDownClick = false;
                }
                
                // Saved every active frame so the next frame can detect wheel changes and fresh
                // button presses.
                mLastMouseState = mouseState;
                return mCaughtDownClick;
            }

            // Also updated while input is off, so wheel movement made while inactive is not
            // replayed once input resumes.
            mLastMouseState = mouseState;

            if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState))
            {
                mReadyForInput = true;
            }

            return false;
        }

        /// <summary>
        /// Returns the selected server, or null when nothing is selected.
        /// </summary>
        public ServerEntry CurrentSelection
        {
            get
            {
                if (mSelected) return mList.Servers[mSelectedIndex];
                else return null;
            }
        }

        /// <summary>
        /// Updates the child controls, then resizes the scroll bar to the current list and derives
        /// the visible row window from its progress.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            mScrollBar.Update(gameTime);
            mRefreshButton.Update(gameTime);
            mAddByIPButton.Update(gameTime);
            mSortNameButton.Update(gameTime);
            mSortMapButton.Update(gameTime);
            mSortPlayersButton.Update(gameTime);
            mSortHumansButton.Update(gameTime);
            mSortCapButton.Update(gameTime);
            mSortIPButton.Update(gameTime);
            mSortPingButton.Update(gameTime);
            mAllServersCheckBox.Update(gameTime);
            mFavoritesCheckBox.Update(gameTime);
            mClearFavoritesButton.Update(gameTime);
            mRemoveFavoriteButton.Update(gameTime);

            // The Remove button only shows in the favorites view with a row selected.
            mRemoveFavoriteButton.Hide = !mSelected || !mFavoritesCheckBox.State;

            // One scroll step per row beyond a full page, e.g. 20 servers with 13 visible rows
            // gives 8 steps; a page step is a quarter of that but never below 3.
            mScrollBar.NumSteps = mList.Servers.Count - mWindowRange + 1;
            mScrollBar.StepsPerPage = Utility.Clamp(mScrollBar.NumSteps / 4, 3, int.MaxValue);

            // The 0.001 keeps full progress from reaching NumSteps, e.g. progress 1.0 over 8 steps
            // gives 7.992, so the window starts at 7 and shows rows 7 to 19; Math.Max keeps the
            // start at 0 when there are fewer servers than rows.
            mWindowStart = Math.Max(0, (int)((mScrollBar.SmoothProgress - 0.001f) * mScrollBar.NumSteps));
            mWindowEnd = mWindowStart + mWindowRange;
            // The end is clamped to the list size, so Draw and click hit-testing never go past the
            // last server.
            mWindowEnd = Utility.Clamp(mWindowEnd, 0, mList.Servers.Count);
        }

        /// <summary>
        /// Draws the child controls, border, headings, sort arrow and column dividers, then the
        /// visible rows with alternating shading, highlighting the selected row.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 upperLeftCorner)
        {
            // The origin is stored before the Hide check, so DoInput's hit-test stays in step even
            // while the table is hidden.
            mOrigin = upperLeftCorner + mPosition;

            if (Hide)
            {
                return;
            }

            // The scroll bar is only drawn when there is more than one step, that is when the list
            // overflows the visible rows.
            if (mScrollBar.NumSteps > 1)
            {
                mScrollBar.Draw(gameTime, spriteBatch, upperLeftCorner);
            }

            mRefreshButton.Draw(gameTime, spriteBatch, upperLeftCorner);
            mAddByIPButton.Draw(gameTime, spriteBatch, upperLeftCorner);

            mSortNameButton.Draw(gameTime, spriteBatch, upperLeftCorner);
            mSortMapButton.Draw(gameTime, spriteBatch, upperLeftCorner);
            mSortPlayersButton.Draw(gameTime, spriteBatch, upperLeftCorner);
            mSortHumansButton.Draw(gameTime, spriteBatch, upperLeftCorner);
            mSortCapButton.Draw(gameTime, spriteBatch, upperLeftCorner);
            mSortIPButton.Draw(gameTime, spriteBatch, upperLeftCorner);
            mSortPingButton.Draw(gameTime, spriteBatch, upperLeftCorner);

            mAllServersCheckBox.Draw(gameTime, spriteBatch, upperLeftCorner);
            mFavoritesCheckBox.Draw(gameTime, spriteBatch, upperLeftCorner);
            mClearFavoritesButton.Draw(gameTime, spriteBatch, upperLeftCorner);

            mRemoveFavoriteButton.Draw(gameTime, spriteBatch, upperLeftCorner);


            Vector2 outerBorderPos = new Vector2(0, 0);
            mOuterBorder.Draw(spriteBatch, mOrigin + outerBorderPos, mDimensions);

            // Headings sit 30 px above the rows, in the same band as the header buttons, and 4 px
            // in from each column's left edge.
            Vector2 headingPos = new Vector2(4, -30);

            spriteBatch.DrawString(Utility.ColinsFont, "Server Name", mOrigin + headingPos + new Vector2(mColumn1Pos, 0), Color.White);
            spriteBatch.DrawString(Utility.ColinsFont, "Map", mOrigin + headingPos + new Vector2(mColumn2Pos, 0), Color.White);
            spriteBatch.DrawString(Utility.ColinsFont, "Players", mOrigin + headingPos + new Vector2(mColumn3Pos, 0), Color.White);
            spriteBatch.DrawString(Utility.ColinsFont, "Humans", mOrigin + headingPos + new Vector2(mColumn4Pos, 0), Color.White);
            spriteBatch.DrawString(Utility.ColinsFont, "Cap", mOrigin + headingPos + new Vector2(mColumn5Pos, 0), Color.White);
            spriteBatch.DrawString(Utility.ColinsFont, "IP Address", mOrigin + headingPos + new Vector2(mColumn6Pos, 0), Color.White);
            spriteBatch.DrawString(Utility.ColinsFont, "Ping", mOrigin + headingPos + new Vector2(mColumn7Pos, 0), Color.White);

            // The arrow goes 25 px left of the next column's start, at the right end of the sorted
            // column; Ping is the last column, so its arrow is placed from the table's width
            // instead.
            switch (mList.SortMode)
            {
                    //Ascending Server Name
                case ServerListSortMode.NameAsc: spriteBatch.Draw(mSortAscTexture, mOrigin + new Vector2(mColumn2Pos - 25, -30), Color.White); break;

                    //Descending Server Name
                case ServerListSortMode.NameDesc: spriteBatch.Draw(mSortDescTexture, mOrigin + new Vector2(mColumn2Pos - 25, -30), Color.White); break;

                    //Ascending Mapname
                case ServerListSortMode.MapAsc: spriteBatch.Draw(mSortAscTexture, mOrigin + new Vector2(mColumn3Pos - 25, -30), Color.White); break;

                    //Descending Mapname
                case ServerListSortMode.MapDesc: spriteBatch.Draw(mSortDescTexture, mOrigin + new Vector2(mColumn3Pos - 25, -30), Color.White); break;

                    //Ascending Number of Players
                case ServerListSortMode.PlayersAsc: spriteBatch.Draw(mSortAscTexture, mOrigin + new Vector2(mColumn4Pos - 25, -30), Color.White); break;

                    //Descending Number of Players
                case ServerListSortMode.PlayersDesc: spriteBatch.Draw(mSortDescTexture, mOrigin + new Vector2(mColumn4Pos - 25, -30), Color.White); break;

                    //Ascending Number of Humans
                case ServerListSortMode.HumansAsc: spriteBatch.Draw(mSortAscTexture, mOrigin + new Vector2(mColumn5Pos - 25, -30), Color.White); break;

                    //Descending Number of Humans
                case ServerListSortMode.HumansDesc: spriteBatch.Draw(mSortDescTexture, mOrigin + new Vector2(mColumn5Pos - 25, -30), Color.White); break;

                    //Ascending Cap
                case ServerListSortMode.CapAsc: spriteBatch.Draw(mSortAscTexture, mOrigin + new Vector2(mColumn6Pos - 25, -30), Color.White); break;

                    //Descending Cap
                case ServerListSortMode.CapDesc: spriteBatch.Draw(mSortDescTexture, mOrigin + new Vector2(mColumn6Pos - 25, -30), Color.White); break;

                    //Ascending IP
                case ServerListSortMode.IPAsc: spriteBatch.Draw(mSortAscTexture, mOrigin + new Vector2(mColumn7Pos - 25, -30), Color.White); break;

                    //Descending IP
                case ServerListSortMode.IPDesc: spriteBatch.Draw(mSortDescTexture, mOrigin + new Vector2(mColumn7Pos - 25, -30), Color.White); break;

                    //Ascending Ping
                case ServerListSortMode.PingAsc: spriteBatch.Draw(mSortAscTexture, mOrigin + new Vector2(mDimensions.X - 20, -30), Color.White); break;

                    //Descending Ping
                case ServerListSortMode.PingDesc: spriteBatch.Draw(mSortDescTexture, mOrigin + new Vector2(mDimensions.X - 20, -30), Color.White); break;

                case ServerListSortMode.Default: break;
            }

            // Draws 1 px vertical dividers at each column start except the first, over the full
            // row area.
            spriteBatch.Draw(mWhiteTexture, new Rectangle((int)(mOrigin + new Vector2(mColumn2Pos, 0)).X, (int)mOrigin.Y, 1, (int)mDimensions.Y), Color.White);
            spriteBatch.Draw(mWhiteTexture, new Rectangle((int)(mOrigin + new Vector2(mColumn3Pos, 0)).X, (int)mOrigin.Y, 1, (int)mDimensions.Y), Color.White);
            spriteBatch.Draw(mWhiteTexture, new Rectangle((int)(mOrigin + new Vector2(mColumn4Pos, 0)).X, (int)mOrigin.Y, 1, (int)mDimensions.Y), Color.White);
            spriteBatch.Draw(mWhiteTexture, new Rectangle((int)(mOrigin + new Vector2(mColumn5Pos, 0)).X, (int)mOrigin.Y, 1, (int)mDimensions.Y), Color.White);
            spriteBatch.Draw(mWhiteTexture, new Rectangle((int)(mOrigin + new Vector2(mColumn6Pos, 0)).X, (int)mOrigin.Y, 1, (int)mDimensions.Y), Color.White);
            spriteBatch.Draw(mWhiteTexture, new Rectangle((int)(mOrigin + new Vector2(mColumn7Pos, 0)).X, (int)mOrigin.Y, 1, (int)mDimensions.Y), Color.White);

            // The first row's text starts 4 px down; the row backgrounds are drawn 4 px above yPos
            // so they begin at the table's top edge.
            float yPos = 4;
            // Shading is tied to the parity of the first visible index, so each server keeps its
            // shade as the window scrolls.
            bool doubleEntryLight = (mWindowStart % 2) == 0;

            // With no servers, the single message depends on whether the list is still being
            // fetched.
            if (mList.Servers.Count == 0)
            {
                if (mList.BusyUpdating)
                {
                    spriteBatch.DrawString(Utility.ColinsFont, "Refreshing...", mOrigin + new Vector2(mColumn1Pos + 4, yPos), Color.White);
                }
                else
                {
                    spriteBatch.DrawString(Utility.ColinsFont, "No Servers Found.", mOrigin + new Vector2(mColumn1Pos + 4, yPos), Color.White);
                }
            }
            else
            {
                for (int i = mWindowStart; i < mWindowEnd; i++)
                {
                    ServerEntry listing = mList.Servers[i];

                    // The selected row gets a brighter overlay in place of its normal stripe
                    // shade.
                    if (mSelected && (i == mSelectedIndex))
                    {
                        spriteBatch.Draw(mWhiteTexture, new Rectangle((int)(mOrigin.X + mColumn1Pos), (int)(mOrigin.Y + yPos) - 4, (int)mDimensions.X, (int)mEntryHeight), new Color(200, 200, 200, 120));
                    }
                    else
                    {
                        if (doubleEntryLight)
                            spriteBatch.Draw(mWhiteTexture, new Rectangle((int)(mOrigin.X + mColumn1Pos), (int)(mOrigin.Y + yPos) - 4, (int)mDimensions.X, (int)mEntryHeight), new Color(150, 150, 150, 30));
                        else
                            spriteBatch.Draw(mWhiteTexture, new Rectangle((int)(mOrigin.X + mColumn1Pos), (int)(mOrigin.Y + yPos) - 4, (int)mDimensions.X, (int)mEntryHeight), new Color(0, 0, 0, 60));
                    }

                    // Flips every row, so the next row gets the other stripe shade.
                    doubleEntryLight = !doubleEntryLight;

                    float letterPad = 20.0f;
                    Color textColor = Color.White;
                    // Servers running a different game version are listed in grey text.
                    if (listing.Version != GimbalGameManager.GameVersion)
                    {
                        textColor = new Color(190, 190, 190);
                    }

                    // The name column is shortened by this 25 px pad whether or not a heart is
                    // drawn, so names line up in one column.
                    float favsIconPad = 25;
                    if (listing.Favorite)
                    {
                        spriteBatch.Draw(mHeartIconTexture, mOrigin + new Vector2(mColumn1Pos + 4.0f, yPos + 3.0f), new Color(255, 255, 255, 255));
                    }

                    // Each text box is given its column width less a 20 px pad, which keeps text
                    // clear of the next divider.
                    TextBoxSlidingWindow box0 = new TextBoxSlidingWindow(Utility.ColinsFont, textColor, mNameColumnWidth - letterPad - favsIconPad);

                    TextBoxSlidingWindow box1 = new TextBoxSlidingWindow(Utility.ColinsFont, textColor, mMapColumnWidth - letterPad);
                    TextBoxSlidingWindow box2 = new TextBoxSlidingWindow(Utility.ColinsFont, textColor, mPlayersColumnWidth - letterPad);
                    TextBoxSlidingWindow box3 = new TextBoxSlidingWindow(Utility.ColinsFont, textColor, mHumansColumnWidth - letterPad);
                    TextBoxSlidingWindow box5 = new TextBoxSlidingWindow(Utility.ColinsFont, textColor, mIpColumnWidth - letterPad);
                    TextBoxSlidingWindow box6 = new TextBoxSlidingWindow(Utility.ColinsFont, textColor, mPingColumnWidth - letterPad);

                    box0.Draw(spriteBatch, listing.Name, mOrigin + new Vector2(mColumn1Pos + 4.0f + favsIconPad, yPos), 0, "");
                    box1.Draw(spriteBatch, listing.MapName, mOrigin + new Vector2(mColumn2Pos + 4, yPos), 0, "");
                    box2.Draw(spriteBatch, listing.NumPlayers.ToString() + "/" + listing.MaxPlayers, mOrigin + new Vector2(mColumn3Pos + 4, yPos), 0, "");
                    box3.Draw(spriteBatch, listing.Humans.ToString(), mOrigin + new Vector2(mColumn4Pos + 4, yPos), 0, "");
                    box5.Draw(spriteBatch, listing.IP, mOrigin + new Vector2(mColumn6Pos + 4, yPos), 0, "");
                    box6.Draw(spriteBatch, listing.PingInMS.ToString(), mOrigin + new Vector2(mColumn7Pos + 4, yPos), 0, "");

                    // The Cap column shows stars for the rank derived from the server's cap
                    // instead of text, which is why it has no text box.
                    Utility.DrawStars(mOrigin + new Vector2(mColumn5Pos + 4, yPos), spriteBatch, mStarsBackingTexture, mStarsTexture, GameLogicHandler.GetRank(listing.Cap));
                    

                    // Moves down one row height for the next visible server.
                    yPos += mEntryHeight;
                }
            }
        }

        #endregion
    }
}

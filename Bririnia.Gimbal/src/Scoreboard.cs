/*
 * Shows a scrollable scoreboard of teams and their players and lets the user pick one row by
 * keyboard or mouse. Update rebuilds the row list from the World on each call: a heading row per
 * team, followed by that team's players sorted with ScoresSortComparer. Update also turns the
 * scroll bar position into the window of visible rows. Draw renders that window and records the
 * table's screen origin, which DoInput then uses to hit-test clicks while it moves the selection
 * and the scroll bar. Update must run before Draw, because Draw indexes the list with the window
 * bounds Update computes. The selection is held only as an index into the rebuilt list and is read
 * through CurrentSelection.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using Bririnia.Gimbal;

namespace Bririnia.Gimbal
{
	/// <summary>
	/// Row-based scoreboard control whose rows are ScoresTableEntry objects; the visible slice runs
	/// from mWindowStart up to, but not including, mWindowEnd.
	/// </summary>
	public sealed class ScoresTable : IGUIControl
	{
		/// <summary>
		/// Lays out a fixed grid from dims: the height is cut down to a whole number of 30-pixel
		/// rows, and the name column takes whatever width the five fixed columns leave.
		/// </summary>
		public ScoresTable(Vector2 pos, Vector2 dims, World world)
		{
            mWorld = world;
			mPosition = Utility.Snap(pos);
			mDimensions = dims;

            mFontColor = new Color(235, 229, 71);
            mFont = Utility.LoadFont("colinsfont");
            mSmallFont = Utility.LoadFont("smallfont");

            mWhiteTexture = Utility.LoadTexture("white");
            mStarsTexture = Utility.LoadTexture("stars_scoreboard");
            mStarsBackingTexture = Utility.LoadTexture("stars_scoreboard_backing");

			mOuterBorder = new StretchyBox("white_box");
			mOuterBorder.LoadContent();

            mSortAscTexture = Utility.LoadTexture("sort_asc");
            mSortDescTexture = Utility.LoadTexture("sort_desc");

            mDemoLabel = Utility.LoadTexture("demo_scoreboard");

            mList = new List<ScoresTableEntry>();

            // mEntryHeight is set by its field initializer, which runs before this body. Example:
            // a dims.Y of 400 gives 400 / 30 = 13.33, rounded to 13 rows, and the height becomes
            // 13 * 30 = 390 so no partial row is drawn.
            mWindowRange = (int)Math.Round(mDimensions.Y / mEntryHeight);
            float height = mWindowRange * mEntryHeight;
            mDimensions = new Vector2(mDimensions.X, height);

			mWindowStart = 0;
			mWindowEnd = mWindowStart + mWindowRange;

			// The scroll bar sits 7 pixels right of the table, starts 3 pixels above it and is 6
			// pixels taller, so it overhangs the table by 3 pixels at each end.
			mScrollBar = new ScrollBarVert(pos + new Vector2(mDimensions.X + 7, -3), (int)mDimensions.Y + 6);

            mConditionColumnWidth = 115;
            mFragsColumnWidth = 80;
            mDeathsColumnWidth = 80;
            mBudgetColumnWidth = 110;
            mPingColumnWidth = 60;

            // Example: a width of 700 leaves 700 - 115 - 80 - 80 - 110 - 60 = 255 pixels for
            // names.
            mNameColumnWidth = mDimensions.X - mConditionColumnWidth - mFragsColumnWidth - mDeathsColumnWidth - mBudgetColumnWidth - mPingColumnWidth;

            // Column positions are cumulative left edges relative to the table origin; Draw uses
            // them for header titles, cell text and the divider lines at columns 2 to 6.
            mColumn1Pos = 0;
            mColumn2Pos = mColumn1Pos + mNameColumnWidth;
            mColumn3Pos = mColumn2Pos + mConditionColumnWidth;
            mColumn4Pos = mColumn3Pos + mFragsColumnWidth;
            mColumn5Pos = mColumn4Pos + mDeathsColumnWidth;
            mColumn6Pos = mColumn5Pos + mBudgetColumnWidth;

            // Pixel tweaks for the header buttons: each button is shifted 2 right and made 4
            // narrower than its column, leaving gaps at the dividers, but the first is moved 3
            // left and made 1 wider than its column, and the last is made 1 wider.
            float widthSubber = 4;
            float heightSubber = 2;
            float heightPlus = 5;

            // Header buttons fill the 23-pixel strip 30 pixels above the table, the same band
            // where Draw writes the column titles.
            mSortNameButton = new SimpleImageButton(pos + new Vector2(mColumn1Pos + heightSubber - heightPlus, -30), new Vector2(mNameColumnWidth - widthSubber + heightPlus, 23), false, "grey_heading_bg", Color.White);
            mSortConditionButton = new SimpleImageButton(pos + new Vector2(mColumn2Pos + heightSubber, -30), new Vector2(mConditionColumnWidth - widthSubber, 23), false, "grey_heading_bg", Color.White);
            mSortFragsButton = new SimpleImageButton(pos + new Vector2(mColumn3Pos + heightSubber, -30), new Vector2(mFragsColumnWidth - widthSubber, 23), false, "grey_heading_bg", Color.White);
            mSortDeathsButton = new SimpleImageButton(pos + new Vector2(mColumn4Pos + heightSubber, -30), new Vector2(mDeathsColumnWidth - widthSubber, 23), false, "grey_heading_bg", Color.White);
            mSortBudgetButton = new SimpleImageButton(pos + new Vector2(mColumn5Pos + heightSubber, -30), new Vector2(mBudgetColumnWidth - widthSubber, 23), false, "grey_heading_bg", Color.White);
            mSortPingButton = new SimpleImageButton(pos + new Vector2(mColumn6Pos + heightSubber, -30), new Vector2(mPingColumnWidth - widthSubber + heightPlus, 23), false, "grey_heading_bg", Color.White);
		}


		public Vector2 Position
		{
			get { return mPosition; }
		}

		/// <summary>
		/// True from a left press inside the table until the pointer leaves the table, so it stays
		/// set after the button is released for as long as the pointer remains inside.
		/// </summary>
		public bool WantsToHogInput
		{
			get { return mCaughtDownClick; }
		}

		public bool Hovering
		{
			get { return false; }
		}

		public bool Hide { get; set; }

		public bool GreyOut { get; set; }

		public event BasicEventCallback OnHaltInput;

		/// <summary>
		/// Returns mCaughtDownClick as it stands after handling this frame. While hidden or not yet
		/// ready, it only records the mouse state and returns false, so no keys, wheel or clicks
		/// are handled.
		/// </summary>
		public bool DoInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
		{
			// mReadyForInput starts false and is set only in the else branch once no key or button
			// is down, so anything held when the control first gets DoInput is ignored until
			// everything is released.
			if (mReadyForInput && !Hide)
			{
				mScrollBar.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);

                mSortNameButton.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);
                mSortConditionButton.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);
                mSortFragsButton.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);
                mSortDeathsButton.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);
                mSortBudgetButton.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);
                mSortPingButton.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);

				// The keys are checked in the order Down, Up, PageDown, PageUp, so only the first
				// one held is handled. All four share one repeat state, and mCaughtDownKey is
				// cleared only when none of them is down.
				if (keyboardState.IsKeyDown(Keys.Down))
				{
					// A new press acts at once. While the key is held, it acts again only after
					// 0.5 s have passed since the press and 0.05 s since the last move, so there
					// is a half-second pause and then about 20 moves a second, frame rate
					// permitting.
					if (!mCaughtDownKey || (gameTime.TotalGameTime > mKeyRepeatTimeStamp + mKeyRepeatDelay && gameTime.TotalGameTime > mKeyRepeatStartTimeStamp + mKeyRepeatStartDelay))
					{
						mKeyRepeatTimeStamp = gameTime.TotalGameTime;
						if (!mCaughtDownKey)
						{
							mKeyRepeatStartTimeStamp = gameTime.TotalGameTime;
						}

						// With nothing selected, the first press of any navigation key selects row
						// 0 instead of moving.
						if (mSelected == false)
						{
							mSelectedIndex = 0;
							mSelected = true;
						}
						else if (mSelectedIndex < mList.Count - 1)
						{
							mSelectedIndex++;

							// Scrolls once the selection reaches the last two visible rows.
							// Example: with window 0 to 13, moving to index 11 gives 11 > 10 and
							// steps the bar down. The window itself is only recomputed from the
							// bar in the next Update.
							if (mSelectedIndex > mWindowEnd - 3)
							{
								mScrollBar.StepDown();
							}
						}

						mCaughtDownKey = true;
					}
				}
				else if (keyboardState.IsKeyDown(Keys.Up))
				{
					if (!mCaughtDownKey || (gameTime.TotalGameTime > mKeyRepeatTimeStamp + mKeyRepeatDelay && gameTime.TotalGameTime > mKeyRepeatStartTimeStamp + mKeyRepeatStartDelay))
					{
						mKeyRepeatTimeStamp = gameTime.TotalGameTime;
						if (!mCaughtDownKey)
						{
							mKeyRepeatStartTimeStamp = gameTime.TotalGameTime;
						}

						if (mSelected == false)
						{
							mSelectedIndex = 0;
							mSelected = true;
						}
						else if (mSelectedIndex > 0)
						{
							mSelectedIndex--;

							// Mirrors the Down case by scrolling once the selection is in the
							// first two visible rows. Example: start 5 and index 6 gives 6 < 7.
							if (mSelectedIndex < mWindowStart + 2)
							{
								mScrollBar.StepUp();
							}
						}

						mCaughtDownKey = true;
					}
				}
				else if (keyboardState.IsKeyDown(Keys.PageDown))
				{
					if (!mCaughtDownKey || (gameTime.TotalGameTime > mKeyRepeatTimeStamp + mKeyRepeatDelay && gameTime.TotalGameTime > mKeyRepeatStartTimeStamp + mKeyRepeatStartDelay))
					{
						mKeyRepeatTimeStamp = gameTime.TotalGameTime;
						if (!mCaughtDownKey)
						{
							mKeyRepeatStartTimeStamp = gameTime.TotalGameTime;
						}

						if (mSelected == false)
						{
							mSelectedIndex = 0;
							mSelected = true;
						}
						else if (mSelectedIndex < mList.Count - 1)
						{
                            // The loop runs mWindowRange + 1 times, moving one row at a time. Each
                            // step clamps the index to the last entry, so a page move stops at the
                            // end of the list, and steps the scroll bar a row while near the bottom edge.
                            for (int i = 0; i <= mWindowRange; i++)
                            {
                                mSelectedIndex++;
                                mSelectedIndex = Utility.Clamp(mSelectedIndex, 0, mList.Count - 1);

                                // mWindowEnd does not change inside this loop, so once the index
                                // passes the threshold, every remaining iteration steps the bar
                                // again.
                                if (mSelectedIndex > mWindowEnd - 3)
                                {
                                    mScrollBar.StepDown();
                                }
                            }
						}

						mCaughtDownKey = true;
					}
				}
				else if (keyboardState.IsKeyDown(Keys.PageUp))
				{
					if (!mCaughtDownKey || (gameTime.TotalGameTime > mKeyRepeatTimeStamp + mKeyRepeatDelay && gameTime.TotalGameTime > mKeyRepeatStartTimeStamp + mKeyRepeatStartDelay))
					{
						mKeyRepeatTimeStamp = gameTime.TotalGameTime;
						if (!mCaughtDownKey)
						{
							mKeyRepeatStartTimeStamp = gameTime.TotalGameTime;
						}

						if (mSelected == false)
						{
							mSelectedIndex = 0;
							mSelected = true;
						}
						else if (mSelectedIndex > 0)
						{
							// Moves up to mWindowRange + 1 rows, and the clamp stops the index at
							// 0. As in PageDown, mWindowStart stays fixed during the loop, so each
							// iteration below the threshold steps the bar up again.
							for (int i = 0; i <= mWindowRange; i++)
                            {
                                mSelectedIndex--;
                                mSelectedIndex = Utility.Clamp(mSelectedIndex, 0, mList.Count);

                                if (mSelectedIndex < mWindowStart + 2)
                                {
                                    mScrollBar.StepUp();
                                }
                            }
						}

						mCaughtDownKey = true;
					}
				}
				else
				{
					// Releasing all four navigation keys makes the next press act immediately.
					mCaughtDownKey = false;
				}

				Vector2 mouse = new Vector2(mouseState.X, mouseState.Y);

				// The wheel scrolls whether or not the pointer is over the table. ScrollWheelValue
				// is cumulative, so the change since the last frame is split into steps of 120: a
				// change of 240 gives two steps and a change under 120 gives none. Wheel up steps
				// the bar up.
				if (mouseState.ScrollWheelValue > mLastMouseState.ScrollWheelValue)
				{
					int delta = (mouseState.ScrollWheelValue - mLastMouseState.ScrollWheelValue) / 120;

					for (int i = 0; i < delta; i++)
					{
						mScrollBar.StepUp();
					}
				}
				else if (mouseState.ScrollWheelValue < mLastMouseState.ScrollWheelValue)
				{
					int delta = (mLastMouseState.ScrollWheelValue - mouseState.ScrollWheelValue) / 120;

					for (int i = 0; i < delta; i++)
					{
						mScrollBar.StepDown();
					}
				}
				// mOrigin is the screen position recorded by the last Draw, so clicks are tested
				// against where the table was last drawn.
				if (Utility.PointIsInRect(mouse, mOrigin, mDimensions))
				{
					// Only the frame in which the left button goes down counts, found by comparing
					// with the previous mouse state.
					if (mouseState.LeftButton == ButtonState.Pressed && mLastMouseState.LeftButton == ButtonState.Released)
					{
						mCaughtDownClick = true;
						float scroll = mouseState.Y - mOrigin.Y;
						// Example: a click 95 pixels below the top with mWindowStart at 5 gives
						// (int)(95 / 30) + 5 = 3 + 5, which is row 8.
						mSelectedIndex = (int)(scroll / mEntryHeight) + mWindowStart;

						// A click below the last row still computes an index. The selection is
						// kept only if that index is at least mWindowStart and below mWindowEnd and
						// the list is not empty.
						if (mSelectedIndex >= mWindowStart && mSelectedIndex < mWindowEnd && mList.Count > 0)
						{
							mSelected = true;
						}
						else
						{
							mSelected = false;
						}
					}
				}
				else
				{
					mCaughtDownClick = false;
				}
			}
			else
			{
				// The mouse state is kept even while input is ignored, so a button already held is
				// not seen as a new press once input resumes.
				mLastMouseState = mouseState;

				// Check if we're ready for input again...
				if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState))
				{
					mReadyForInput = true;
				}

				return false;
			}

			mLastMouseState = mouseState;

			return mCaughtDownClick;
		}

        /// <summary>
        /// Returns null when nothing is selected or when the selected row is a team heading,
        /// because heading entries carry no Player. The index refers to the list built by the last
        /// Update, so after a rebuild it may point at a different player.
        /// </summary>
        public Player CurrentSelection
        {
            get
            {
                if (mSelected == true)
                {
                    return mList[mSelectedIndex].Player;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Rebuilds the rows: for each team, a heading entry and then its non-mothership players,
        /// sorted. Spectators come last, with a heading only when there are any, and their players
        /// are added without the mothership filter.
        /// </summary>
        public void Update(GameTime gameTime)
		{
            mList.Clear();

            foreach (Team t in mWorld.GetAllTeams())
            {
                mList.Add(new ScoresTableEntry(t));

                List<ScoresTableEntry> pList = new List<ScoresTableEntry>();

                foreach (Player p in t.Players)
                {
                    if (!p.PrimaryVehicle.IsMothership)
                    {
                        pList.Add(new ScoresTableEntry(p));
                    }
                }

                pList.Sort(new ScoresSortComparer());
                mList.AddRange(pList);
            }

            Team spectators = mWorld.TeamSpectators;

            if (spectators.Players.Count > 0)
            {
                mList.Add(new ScoresTableEntry(spectators));

                List<ScoresTableEntry> pList = new List<ScoresTableEntry>();

                foreach (Player p in spectators.Players)
                {
                    pList.Add(new ScoresTableEntry(p));
                }

                pList.Sort(new ScoresSortComparer());
                mList.AddRange(pList);
            }

            // Set up default selection..

            for (int i = 0; i < mList.Count; i++)
            {
                // Picks the client player's row once: only while nothing is selected and only the
                // first time it is found, guarded by mWeAppliedTheDefaultPlayerSelection.
                if (mSelected == false && mList[i].Player == mWorld.ClientPlayer && mWeAppliedTheDefaultPlayerSelection == false)
                {
                    mSelectedIndex = i;
                    mSelected = true;
                    mWeAppliedTheDefaultPlayerSelection = true;
                }
            }

            // A non-empty list always leaves a row selected, so a deselecting click only lasts
            // until the next Update.
            if (mList.Count > 0)
            {
                mSelected = true;
            }
            else
            {
                mSelected = false;
            }

            // Keeps the index inside the rebuilt list, which may have shrunk since the last call.
            mSelectedIndex = Utility.Clamp(mSelectedIndex, 0, mList.Count - 1);

			mScrollBar.Update(gameTime);

            mSortNameButton.Update(gameTime);
            mSortConditionButton.Update(gameTime);
            mSortFragsButton.Update(gameTime);
            mSortDeathsButton.Update(gameTime);
            mSortBudgetButton.Update(gameTime);
            mSortPingButton.Update(gameTime);

			// One step per possible window start. Example: 20 rows with a 13-row window gives 20 -
			// 13 + 1 = 8 steps, and StepsPerPage = max(8 / 4, 3) = 3. With no more rows than the
			// window holds, the count is 1 or less, and Draw then leaves the bar out.
			mScrollBar.NumSteps = mList.Count - mWindowRange + 1;
			mScrollBar.StepsPerPage = Utility.Clamp(mScrollBar.NumSteps / 4, 3, int.MaxValue);

			// The 0.001 offset keeps a progress of 1 from giving a start past the last full
			// window. Example: with 8 steps, 0.999 * 8 = 7.99 truncates to 7, and 7 + 13 = 20 ends
			// at the last row.
			mWindowStart = (int)((mScrollBar.SmoothProgress - 0.001f) * mScrollBar.NumSteps);

			mWindowEnd = mWindowStart + mWindowRange;
			// Clamping to the list size keeps Draw from indexing past the end when there are fewer
			// rows than the window holds.
			mWindowEnd = Utility.Clamp(mWindowEnd, 0, mList.Count);
        }

		/// <summary>
		/// Draws the header, the dividers and the visible rows, reading mWindowStart, mWindowEnd
		/// and mList as Update left them.
		/// </summary>
		public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 upperLeftCorner)
		{
			// Set before the Hide check so that DoInput still has the current origin while the
			// table is hidden.
			mOrigin = upperLeftCorner + mPosition;

			if (Hide)
			{
				return;
			}

			// The scroll bar is drawn only when there is more than one window position.
			if (mScrollBar.NumSteps > 1)
			{
				mScrollBar.Draw(gameTime, spriteBatch, upperLeftCorner);
			}

            // Buttons are drawn before the column titles so the text lands on top of them.
            mSortNameButton.Draw(gameTime, spriteBatch, upperLeftCorner);
            mSortConditionButton.Draw(gameTime, spriteBatch, upperLeftCorner);
            mSortFragsButton.Draw(gameTime, spriteBatch, upperLeftCorner);
            mSortDeathsButton.Draw(gameTime, spriteBatch, upperLeftCorner);
            mSortBudgetButton.Draw(gameTime, spriteBatch, upperLeftCorner);
            mSortPingButton.Draw(gameTime, spriteBatch, upperLeftCorner);

			Vector2 borderInset = new Vector2(0, 0);

			mOuterBorder.Draw(spriteBatch, mOrigin + borderInset, mDimensions);

            Vector2 columnInset = new Vector2(4, -30);

            spriteBatch.DrawString(Utility.ColinsFont, "Name", mOrigin + columnInset + new Vector2(mColumn1Pos, 0), Color.White);
            spriteBatch.DrawString(Utility.ColinsFont, "Condition", mOrigin + columnInset + new Vector2(mColumn2Pos, 0), Color.White);
            spriteBatch.DrawString(Utility.ColinsFont, "Frags", mOrigin + columnInset + new Vector2(mColumn3Pos, 0), Color.White);
            spriteBatch.DrawString(Utility.ColinsFont, "Deaths", mOrigin + columnInset + new Vector2(mColumn4Pos, 0), Color.White);
            spriteBatch.DrawString(Utility.ColinsFont, "Rank", mOrigin + columnInset + new Vector2(mColumn5Pos, 0), Color.White);
            spriteBatch.DrawString(Utility.ColinsFont, "Ping", mOrigin + columnInset + new Vector2(mColumn6Pos, 0), Color.White);

            // One-pixel vertical dividers on the left edges of columns 2 to 6, each the full table
            // height.
            spriteBatch.Draw(mWhiteTexture, new Rectangle((int)(mOrigin + new Vector2(mColumn2Pos, 0)).X, (int)mOrigin.Y, 1, (int)mDimensions.Y), Color.White);
            spriteBatch.Draw(mWhiteTexture, new Rectangle((int)(mOrigin + new Vector2(mColumn3Pos, 0)).X, (int)mOrigin.Y, 1, (int)mDimensions.Y), Color.White);
            spriteBatch.Draw(mWhiteTexture, new Rectangle((int)(mOrigin + new Vector2(mColumn4Pos, 0)).X, (int)mOrigin.Y, 1, (int)mDimensions.Y), Color.White);
            spriteBatch.Draw(mWhiteTexture, new Rectangle((int)(mOrigin + new Vector2(mColumn5Pos, 0)).X, (int)mOrigin.Y, 1, (int)mDimensions.Y), Color.White);
            spriteBatch.Draw(mWhiteTexture, new Rectangle((int)(mOrigin + new Vector2(mColumn6Pos, 0)).X, (int)mOrigin.Y, 1, (int)mDimensions.Y), Color.White);

            // Vertical offset of the current row's text from the table top. Each row background is
            // drawn 4 pixels higher, so the first row starts exactly at the top edge.
            float heightPlus = 4;

			// Stripe shading follows the parity of the absolute row index, so each row keeps its
			// shade as the window scrolls: even rows get the grey tint and odd rows the dark one.
			bool flip = mWindowStart % 2 == 0;

            if (mList.Count == 0)
            {
                spriteBatch.DrawString(Utility.ColinsFont, "No Players Found.", mOrigin + new Vector2(mColumn1Pos + 4, heightPlus), Color.White);
                return;
            }

			for (int i = mWindowStart; i < mWindowEnd; i++)
			{
                ScoresTableEntry cur = mList[i];

				if (mSelected == true && i == mSelectedIndex)
				{
					spriteBatch.Draw(mWhiteTexture, new Rectangle((int)(mOrigin.X + mColumn1Pos), (int)(mOrigin.Y + heightPlus) - 4, (int)mDimensions.X, (int)mEntryHeight), new Color(200, 200, 200, 120));
				}
				else if (flip)
				{
					spriteBatch.Draw(mWhiteTexture, new Rectangle((int)(mOrigin.X + mColumn1Pos), (int)(mOrigin.Y + heightPlus) - 4, (int)mDimensions.X, (int)mEntryHeight), new Color(150, 150, 150, 30));
				}
				else
				{
					spriteBatch.Draw(mWhiteTexture, new Rectangle((int)(mOrigin.X + mColumn1Pos), (int)(mOrigin.Y + heightPlus) - 4, (int)mDimensions.X, (int)mEntryHeight), new Color(0, 0, 0, 60));
				}

                // Flip toggles for the selected row too, so the stripes stay in step around the
                // selection.
                flip = !flip;

                float buffer = 20;

                Color c = cur.Color;

                // New renderers are made for every row on every Draw, each given a width 20 pixels
                // less than its column.
                ITextRenderer textBoxCondition = new TextBoxSlidingWindow(Utility.ColinsFont, c, mConditionColumnWidth - buffer);
                ITextRenderer textBoxFrags = new TextBoxSlidingWindow(Utility.ColinsFont, c, mFragsColumnWidth - buffer);
                ITextRenderer textBoxDeaths = new TextBoxSlidingWindow(Utility.ColinsFont, c, mDeathsColumnWidth - buffer);
                ITextRenderer textBoxBudget = new TextBoxSlidingWindow(mSmallFont, PilotScreen.BonusCountColor, mBudgetColumnWidth - buffer);
                ITextRenderer textBoxPing = new TextBoxSlidingWindow(Utility.ColinsFont, c, mPingColumnWidth - buffer);

                // Heading rows show only the team name in bold and the team's round frags.
                if (cur.IsTeamHeading)
                {
                    ITextRenderer textBoxName = new TextBoxSlidingWindow(Utility.ColinsFontBold, c, mNameColumnWidth - buffer);

                    textBoxName.Draw(spriteBatch, cur.Team.DisplayName, mOrigin + new Vector2(mColumn1Pos + 4, heightPlus), 0, "");
                    textBoxFrags.Draw(spriteBatch, cur.Team.RoundFrags.ToString(), mOrigin + new Vector2(mColumn3Pos + 4, heightPlus) + new Vector2(6, 0), 0, "");
                }
                else
                {
                    ITextRenderer textBoxName = new TextBoxSlidingWindow(Utility.ColinsFont, c, mNameColumnWidth - buffer);

                    // Example: a Condition of 0.756 is shown as "76%".
                    string cond = (cur.Player.Condition * 100).ToString("0") + "%";

                    if (!cur.Player.PrimaryVehicle.Alive)
                    {
                        if (cur.Player.IsEliminated)
                        {
                            cond = "Eliminated";
                        }
                        else
                        {
                            cond = "Dead";
                        }
                    }
                    else if (cur.Player.Team != mWorld.ClientPlayer.Team && mWorld.ClientPlayer.Team.Num != TeamNum.Spectators)
                    {
                        // Alive players on another team read "Well" instead of a percentage unless
                        // the client player is a spectator, so teammates and spectators see the
                        // real value.
                        cond = "Well";
                    }

                    string debug = "";

                    // " (You)" is assigned after " (Bot)", so for the client player it replaces
                    // that tag; debug mode then appends the player ID in brackets.
                    if (cur.Player.IsBot)
                    {
                        debug = " (Bot)";
                    }
                    if (cur.Player.IsClientPlayer)
                    {
                        debug = " (You)";
                    }
                    if (GimbalGameManager.ClientOptions.DebugMode)
                    {
                        debug += " [" + cur.Player.PlayerID + "]";
                    }

                    // The two leading spaces indent player names under their team heading.
                    textBoxName.Draw(spriteBatch, "  " + cur.Player.Name + debug, mOrigin + new Vector2(mColumn1Pos + 4, heightPlus), 0, "");
                    textBoxCondition.Draw(spriteBatch, cond, mOrigin + new Vector2(mColumn2Pos + 4, heightPlus), 0, "");
                    textBoxFrags.Draw(spriteBatch, cur.Player.Frags.ToString(), mOrigin + new Vector2(mColumn3Pos + 4, heightPlus) + new Vector2(6, 0), 0, "");
                    textBoxDeaths.Draw(spriteBatch, cur.Player.Deaths.ToString(), mOrigin + new Vector2(mColumn4Pos + 4, heightPlus) + new Vector2(6, 0), 0, "");

                    // Rank stars, the demo label and ping are skipped for mothership rows, which
                    // Update only lets into the spectator section.
                    if (!cur.Player.PrimaryVehicle.IsMothership)
                    {
                        Utility.DrawStars(mOrigin + new Vector2(mColumn5Pos + 4, heightPlus), spriteBatch, mStarsBackingTexture, mStarsTexture, cur.Player.Rank);

                        if (cur.Player.IsDemo)
                        {
                            spriteBatch.Draw(mDemoLabel, mOrigin + new Vector2(mColumn5Pos + 29, heightPlus+4), Color.White);
                        }

                        textBoxPing.Draw(spriteBatch, cur.Player.PingInMS.ToString(), mOrigin + new Vector2(mColumn6Pos + 4, heightPlus), 0, "");
                    }
                    // A bonus count is shown only when above 1, as for example "x3", in the small
                    // font 80 pixels into the rank column and 9 pixels lower.
                    if (cur.Player.BonusCount > 1)
                    {
                        textBoxBudget.Draw(spriteBatch, "x" + cur.Player.BonusCount.ToString(), mOrigin + new Vector2(mColumn5Pos + 4 + 74, heightPlus + 9) + new Vector2(6, 0), 0, "");
                    }
                }
                
				heightPlus += mEntryHeight;
			}
		}

		#region private fields...
		private Vector2 mOrigin;
        private Vector2 mPosition;
		private Vector2 mDimensions;
        
		private SpriteFont mFont;
        private SpriteFont mSmallFont;
		private Color mFontColor;
		
		private MouseState mLastMouseState;
		private Texture2D mWhiteTexture, mStarsTexture, mStarsBackingTexture;

		private StretchyBox mOuterBorder;
		
		/// <summary>
		/// Row height in pixels, shared by layout, click hit-testing and drawing.
		/// </summary>
		private float mEntryHeight = 30;

        float mColumn1Pos;
        float mColumn2Pos;
        float mColumn3Pos;
        float mColumn4Pos;
        float mColumn5Pos;
        float mColumn6Pos;

        float mNameColumnWidth;
        float mConditionColumnWidth;
        float mFragsColumnWidth;
        float mDeathsColumnWidth;
        float mBudgetColumnWidth;
        float mPingColumnWidth;

		private ScrollBarVert mScrollBar;

        private SimpleImageButton mSortNameButton;
        private SimpleImageButton mSortConditionButton;
        private SimpleImageButton mSortFragsButton;
        private SimpleImageButton mSortDeathsButton;
        private SimpleImageButton mSortBudgetButton;
        private SimpleImageButton mSortPingButton;

		/// <summary>
		/// Stays false until DoInput sees no key or button down; nothing shown sets it back.
		/// </summary>
		private bool mReadyForInput = false;

		/// <summary>
		/// Number of rows the table shows, fixed in the constructor.
		/// </summary>
		private int mWindowRange;
		/// <summary>
		/// First visible row index, computed in Update from the scroll bar.
		/// </summary>
		private int mWindowStart;
		/// <summary>
		/// One past the last visible row; never above mList.Count after Update.
		/// </summary>
		private int mWindowEnd;

		/// <summary>
		/// Index into mList, meaningful only while mSelected is true.
		/// </summary>
		private int mSelectedIndex;
		private bool mSelected;

		private bool mWeAppliedTheDefaultPlayerSelection = false;
		
		private bool mCaughtDownClick = false;
		private bool mCaughtDownKey = false;
		private TimeSpan mKeyRepeatTimeStamp = TimeSpan.Zero;
		private TimeSpan mKeyRepeatStartTimeStamp = TimeSpan.Zero;

		/// <summary>
		/// Repeat interval and initial hold delay for the navigation keys.
		/// </summary>
		private TimeSpan mKeyRepeatDelay = Utility.GetTimeSpanInSeconds(0.05f);
		private TimeSpan mKeyRepeatStartDelay = Utility.GetTimeSpanInSeconds(0.5f);
		private TimeSpan mDoubleClick_Delay = Utility.GetTimeSpanInSeconds(0.33f);

        private Texture2D mSortAscTexture;
        private Texture2D mSortDescTexture;
        private Texture2D mDemoLabel;

		// This is cleared and re-populated every time Update() is called.
		private List<ScoresTableEntry> mList;
        private World mWorld;

		#endregion
	}

    /// <summary>
    /// Orders player entries with motherships first, then more frags first, then by PlayerID
    /// compared as text. Text order puts ID 10 before ID 9, since "1" precedes "9". Only player
    /// entries may be passed, because it reads Player without a null check, and Update passes only
    /// those.
    /// </summary>
    public sealed class ScoresSortComparer : System.Collections.Generic.IComparer<ScoresTableEntry>
    {
        public int Compare(ScoresTableEntry a, ScoresTableEntry b)
        {
            // Reference equality, so two distinct entries for the same player are not treated as
            // equal here.
            if (a == b)
            {
                return 0;
            }

            if (a.Player.PrimaryVehicle.IsMothership)
            {
                return -1;
            }
            if (b.Player.PrimaryVehicle.IsMothership)
            {
                return 1;
            }
            else if (a.Player.Frags > b.Player.Frags)
            {
                return -1;
            }
            else if (b.Player.Frags > a.Player.Frags)
            {
                return 1;
            }
            else
            {
                return String.Compare(a.Player.PlayerID.ToString(), b.Player.PlayerID.ToString());
            }
        }
    }

    /// <summary>
    /// One scoreboard row: either a team heading built from a Team or a player row built from a
    /// Player, with each constructor setting only its own property.
    /// </summary>
    public sealed class ScoresTableEntry
    {
        public ScoresTableEntry(Player player)
        {
            Player = player;
        }
        public ScoresTableEntry(Team team)
        {
            Team = team;
        }

        public Player Player { get; private set; }

        public Team Team { get; private set; }

        /// <summary>
        /// True only for entries built from a Team.
        /// </summary>
        public bool IsTeamHeading
        {
            get
            {
                return (Team != null && Player == null);
            }
        }


        /// <summary>
        /// Headings use their team's HUD colour and player rows use the HUD colour of the player's
        /// current team, read afresh on each access.
        /// </summary>
        public Color Color
        {
            get
            {
                if (IsTeamHeading)
                {
                    return Team.GetColor(TeamColorType.HUDColor);
                }
                else
                {
                    return Player.Team.GetColor(TeamColorType.HUDColor);
                }
            }
        }
    }
}

/*
 * A modal team-picker dialog centred on the screen. It shows one tab per team in a row, a
 * spectator tab and an Auto Select bar beneath them, and a Cancel button. Each frame, ScreenInput
 * hit-tests the mouse through GetHoverTab, which sets mHoverTeam and mHoverAuto, and ScreenDraw
 * reads both to highlight the hovered box. Input is ignored until every key and button has been
 * released once. A click counts only on the frame the left button goes from released to pressed.
 * Choosing a team either asks the logic handler for the change and closes the screen, or pushes a
 * budget-cap dialog.
 */
using System;
using System.Collections.Generic;
using Bririnia.Crude;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Bririnia.Gimbal
{
	public sealed class TeamScreen : IScreen
	{
		#region Static Fields

		/// <summary>
		/// TabMargin serves both as the horizontal gap between team tabs and as their top offset
		/// inside the dialog.
		/// </summary>
		private const float TabMargin = 40;
		private const float TabHeight = 90;
		private const float SpectatorTabHeight = 73;

		#endregion
		#region Fields

		private bool mLoadIsComplete;
		/// <summary>
		/// Starts false and turns true only once nothing is held down. It is cleared again whenever
		/// a dialog is pushed, so a held click or key is not read twice.
		/// </summary>
		private bool mReadyForInput;
		/// <summary>
		/// Holds the previous frame's mouse state, used to detect the press edge of a click.
		/// </summary>
		private MouseState mLastMouseState;

		private SpriteFont mFont;
		private SpriteFont mTeamFont;

		private StretchyBox mDialogBackdrop, mTeamTabBox;
		private Texture2D mHeadingTexture;

		private Vector2 mPosition;
		private Vector2 mDimensions;

		private List<IGUIControl> mControls;

		private Player mPlayer;
		private World mWorld;
		private GameLogicHandler mLogicHandler;
		private ServerOptions mServerOptions;

		private List<Team> mTeams;
		private Team mHoverTeam;

		private Vector2 mTeamTabDims;

		/// <summary>
		/// Set as a side effect of GetHoverTab; it is true only when the cursor is over the Auto
		/// Select bar.
		/// </summary>
		private bool mHoverAuto;

		#endregion
		#region Constructors
		public TeamScreen(Player player, World world, GameLogicHandler logicHandler, ServerOptions serverOptions)
		{
			mDialogBackdrop = new StretchyBox("window_box");
			mDimensions = new Vector2(684, 232);
			// The top-left is the screen centre minus half the dialog size (342, 116), so the
			// 684×232 box ends up centred, then snapped.
			mPosition = Utility.ScreenCenter;
			mPosition -= Center;
			mPosition = Utility.Snap(mPosition);
			mControls = new List<IGUIControl>();

			mTeamTabBox = new StretchyBox("team_tab");

			mPlayer = player;
			mWorld = world;
			mLogicHandler = logicHandler;
			mServerOptions = serverOptions;

			mTeams = new List<Team>();
			
			mTeams.AddRange(mWorld.GetAllTeams());

			// The code requires GetAllTeams to return at least two teams.
			Team t1 = mTeams[0];
			Team t2 = mTeams[1];

			// Swaps the first two teams when both have motherships and the first team's lies
			// farther right, so the left tab matches the left carrier.
			if (t1.Mothership != null && t2.Mothership != null && t1.Mothership.CoreComponent.AbsolutePosition.X > t2.Mothership.CoreComponent.AbsolutePosition.X)
			{
				mTeams[0] = t2;
				mTeams[1] = t1;
			}

			int noOfTeams = mWorld.GetAllTeams().Count;
			// With the count clamped to at least 2, two teams give one 40-pixel gap and tabs (684
			// − 40) / 2 = 322 wide. Three teams give (684 − 80) / 3 ≈ 201.3.
			noOfTeams = Utility.Clamp(noOfTeams, 2, int.MaxValue);
			int gaps = noOfTeams - 1;
			float gapSpace = gaps * TabMargin;
			mTeamTabDims = new Vector2((mDimensions.X - gapSpace) / noOfTeams, TabHeight);
		}
		#endregion
		#region IScreen

		public bool LoadAsynchronously { get { return true; } }
		public IScreen LoadingScreen { get { return new LightLoadingScreen(this); } }
		public bool LoadIsComplete { get { return mLoadIsComplete; } }
		public bool ShowsThrough { get { return true; } }

		public bool ShowsMouse { get { return true; } }

		public void ScreenLoadContent()
		{
			mFont = Utility.LoadFont("colinsfont");
			mTeamFont = Utility.LoadFont("moirebold");
			mHeadingTexture = Utility.LoadTexture("heading_team");
			mDialogBackdrop.LoadContent();
			mTeamTabBox.LoadContent();

			float width = mDimensions.X;
			float height = mDimensions.Y;
			Vector2 normalButtonDimensions = new Vector2(60, 10);

			// Coordinates are relative to the dialog's top-left, because ScreenDraw passes
			// mPosition to every control. The button sits just below the box at its right edge.
			Button closeButton = new Button(new Vector2(width - 50, height + 1), normalButtonDimensions);
			closeButton.OnClick += new BasicEventCallback(CancelButtonCallback);
			closeButton.Label = "Cancel";
			closeButton.SoundName = "bink_low";
			mControls.Add(closeButton);
			
			// Set last, so LoadIsComplete reports true only after every asset and control exists;
			// the screen loads asynchronously behind a LightLoadingScreen.
			mLoadIsComplete = true;
		}

		public void CancelButtonCallback(object sender, EventArgs e)
		{
			GimbalGameManager.ScreenManager.RelinquishControl(this, false);
		}

		public void OnAcceptChoose(object sender, EventArgs e)
		{
			// Accepting either budget dialog opens the hangar. Input is then blocked until
			// everything is released again.
			GimbalGameManager.GimbalInstance.HangarButtonCallback(this, new EventArgs());
			mReadyForInput = false;
		}

		private void HandleSelection(Team team)
		{
			// The demo cap of 2000 is checked before the server's cap. Moving to Spectators
			// bypasses both. For example, in the demo a 2500 prototype triggers the demo dialog
			// even if the server's cap is 5000.
			if (GimbalGameManager.IsDemo && mWorld.ClientPlayer.RespawnPrototype.Price > 2000 && team.Num != TeamNum.Spectators)
			{
				Dialog dialog = new Dialog("Your Budget cap is $"
					+ 2000 + "T.");
	            dialog.OnAccept += new BasicEventCallback(OnAcceptChoose);
				GimbalGameManager.ScreenManager.PushScreen(dialog);
				mReadyForInput = false;
			}
			else if(mWorld.ClientPlayer.RespawnPrototype.Price > mServerOptions.BudgetCap && team.Num != TeamNum.Spectators)
			{
				Dialog dialog = new Dialog("The server has imposed a Budget Cap of $"
					+ mServerOptions.BudgetCap + "T.");
	            dialog.OnAccept += new BasicEventCallback(OnAcceptChoose);
				GimbalGameManager.ScreenManager.PushScreen(dialog);
				mReadyForInput = false;
			}
			else
			{
				// This is the only branch that requests a change; it then closes the screen the
				// same way Cancel does.
				mLogicHandler.RequestTeamChange(mPlayer, team);
				CancelButtonCallback(this, new EventArgs());
			}

			// The sound plays in all three branches.
			GimbalGameManager.SoundManager.Play("bink");
		}

		public void ScreenInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState
			bririniaPadState, MouseState mouseState)
		{
			if (mReadyForInput)
			{
				foreach (IGUIControl button in mControls)
				{
					button.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);
				}

				if (keyboardState.IsKeyDown(Keys.Escape))
				{
					GimbalGameManager.ScreenManager.RelinquishControl(this, false);
				}

				Vector2 mousePos = new Vector2(mouseState.X, mouseState.Y);
				// GetHoverTab must run before the Auto Select check below, because it is what sets
				// mHoverAuto for this frame.
				mHoverTeam = GetHoverTab(mousePos);

                if (mHoverTeam != null && mLastMouseState.LeftButton == ButtonState.Released
                    && mouseState.LeftButton == ButtonState.Pressed)
                {
                    // Change team
					HandleSelection(mHoverTeam);
                }

				if (mHoverAuto && mLastMouseState.LeftButton == ButtonState.Released
                    && mouseState.LeftButton == ButtonState.Pressed)
                {
					// The starting Spectators value is always replaced. The team with fewer
					// players wins. On equal counts, mTeams[1] is chosen only if mTeams[0] has
					// more points; otherwise mTeams[0] is chosen. For example, 3 players against 3
					// with scores 10 and 5 picks mTeams[1].
					Team team = mWorld.TeamSpectators;

					if (mTeams[0].Players.Count > mTeams[1].Players.Count)
					{
						team = mTeams[1];
					}
					else if (mTeams[0].Players.Count < mTeams[1].Players.Count)
					{
						team = mTeams[0];
					}
					else if (mTeams[0].Points > mTeams[1].Points)
					{
						team = mTeams[1];
					}
					else
					{
						team = mTeams[0];
					}

					HandleSelection(team);
                }

				// This is updated only while input is accepted.
				mLastMouseState = mouseState;
				return;
			}

			// Readiness is granted only once no key or button is down, so the press that opened
			// the screen cannot select anything.
			if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState))
			{
				mReadyForInput = true;
			}
		}

		/// <summary>
		/// Mirrors ScreenDraw's layout. Tab i sits at x = i × (width + 40), y = 40; with 322-wide
		/// tabs, tab 1 starts at x = 362. The spectator box is at (0, 170), 73 high. The Auto
		/// Select bar is at (width + 40, 170) and is width − 138 wide. Team tabs take priority, and
		/// null is returned whenever no team box is hit.
		/// </summary>
		private Team GetHoverTab(Vector2 mousePos)
		{
			// Cleared at the start, so it stays false whenever a team or spectator tab matches
			// first.
			mHoverAuto = false;

			for (int i = 0; i < mTeams.Count; ++i)
			{
				Team team = mTeams[i];
				Vector2 offset = new Vector2(i * (mTeamTabDims.X + TabMargin), TabMargin);

				if (Utility.RectangleTest(offset + mPosition, mTeamTabDims, mousePos, 10))
				{
					return team;
				}
			}

			Team spectators = mWorld.TeamSpectators;
			Vector2 specOffset = new Vector2(0, 170);
			
			if (Utility.RectangleTest(specOffset + mPosition, 
				new Vector2(mTeamTabDims.X, SpectatorTabHeight), mousePos, 10))
			{
				return spectators;
			}

			Vector2 autoOffset = new Vector2(mTeamTabDims.X + TabMargin, 170);

			mHoverAuto = Utility.RectangleTest(autoOffset + mPosition, 
				new Vector2(mTeamTabDims.X - 138, SpectatorTabHeight), mousePos, 10);
			return null;
		}

		private Vector2 Center { get { return mDimensions / 2; } }

		public void ScreenUpdate(GameTime gameTime)
		{
			foreach (IGUIControl button in mControls)
			{
				button.Update(gameTime);
			}
		}

		public void ScreenDraw(GameTime gameTime, SpriteBatch spriteBatch)
		{
			spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

			mDialogBackdrop.Draw(spriteBatch, mPosition, mDimensions);
			spriteBatch.Draw(mHeadingTexture, mPosition + new Vector2(-20, -25), Color.White);

			Vector2 hangarPos = mPosition;

			for (int i = 0; i < mControls.Count; ++i)
			{
				mControls[i].Draw(gameTime, spriteBatch, hangarPos);
			}

			for (int i = 0; i < mTeams.Count; ++i)
			{
				Team team = mTeams[i];
				Vector2 offset = new Vector2(i * (mTeamTabDims.X + TabMargin), TabMargin);

				// Tabs use the team's HUD colour at 0.3 alpha, raised to 0.5 while hovered.
				Color backClr = new Color(team.GetColor(TeamColorType.HUDColor), 0.3f);

				if (team == mHoverTeam)
				{
					backClr = new Color(team.GetColor(TeamColorType.HUDColor), 0.5f);
				}

				mTeamTabBox.Draw(spriteBatch, offset + mPosition, mTeamTabDims, backClr);
				offset += new Vector2(5, 0);
				spriteBatch.DrawString(mTeamFont, team.DisplayName, offset + new Vector2(0, -2) + mPosition, team.GetColor(TeamColorType.HUDColor));

				spriteBatch.DrawString(mFont, "Players: " + team.CountPlayers(), offset + new Vector2(2, 22)
					+ mPosition, team.GetColor(TeamColorType.HUDColor));

				spriteBatch.DrawString(mFont, "Score: " + team.Points, offset + new Vector2(2, 40)
					+ mPosition, team.GetColor(TeamColorType.HUDColor));

				spriteBatch.DrawString(mFont, "Budget: " + team.TotalMoney + "T", offset + new Vector2(130, 22)
					+ mPosition, team.GetColor(TeamColorType.HUDColor));

				String joinStr = "Join Them";

				if (team == mPlayer.Team)
				{
					joinStr = "(Current Team)";
				}

				// Right-aligns the label inside the tab. Since offset was already moved 5 right,
				// the text ends 5 pixels left of the tab's right edge, and its bottom sits 4
				// pixels below the tab.
				Vector2 joinOff =  -mTeamFont.MeasureString(joinStr) + new Vector2(-10, 4);

				spriteBatch.DrawString(mTeamFont, joinStr, offset + mTeamTabDims + joinOff
					+ mPosition, team.GetColor(TeamColorType.HUDColor));
			}

			// Do the spectator box now.

			Team spectators = mWorld.TeamSpectators;

			Vector2 specOffset = new Vector2(0, 170);

			Color specBackClr = new Color(spectators.GetColor(TeamColorType.HUDColor), 0.3f);

			if (spectators == mHoverTeam)
			{
				specBackClr = new Color(spectators.GetColor(TeamColorType.HUDColor), 0.5f);
			}

			mTeamTabBox.Draw(spriteBatch, specOffset + mPosition, 
				new Vector2(mTeamTabDims.X, SpectatorTabHeight), specBackClr);
			specOffset += new Vector2(5, 0);
			spriteBatch.DrawString(mTeamFont, spectators.DisplayName, specOffset + new Vector2(0, -2) + mPosition, spectators.GetColor(TeamColorType.HUDColor));

			spriteBatch.DrawString(mFont, "Players: " + spectators.Players.Count, specOffset + new Vector2(2, 22)
				+ mPosition, spectators.GetColor(TeamColorType.HUDColor));

			String specJoinStr = "Join Them";

			if (spectators == mPlayer.Team)
			{
				specJoinStr = "(Current Team)";
			}

			Vector2 specJoinOff =  -mTeamFont.MeasureString(specJoinStr) + new Vector2(-10, 4);

			spriteBatch.DrawString(mTeamFont, specJoinStr, specOffset + new Vector2(mTeamTabDims.X, SpectatorTabHeight) + specJoinOff
				+ mPosition, spectators.GetColor(TeamColorType.HUDColor));

			// Do the Auto Select Bar.

			Vector2 autoSelOffset = new Vector2(mTeamTabDims.X + TabMargin, 170);

			// The Auto Select bar is dark grey, brightened to a lighter grey while hovered.
			Color autoSelBackClr = new Color(new Color((byte)50, (byte)50, (byte)50), 0.5f);

			if (mHoverAuto)
			{
				autoSelBackClr = new Color(new Color((byte)100, (byte)100, (byte)100), 0.5f);
			}

			mTeamTabBox.Draw(spriteBatch, autoSelOffset + mPosition,
				new Vector2(mTeamTabDims.X - 138, SpectatorTabHeight), autoSelBackClr);
			autoSelOffset += new Vector2(5, 0);
			spriteBatch.DrawString(mTeamFont, "Auto Select", autoSelOffset + new Vector2(20, 21) + mPosition, new Color((byte)220, (byte)220, (byte)220));
			spriteBatch.End();
		}

		public void CrashCloseEverything()
		{
			
		}

		public string MusicTrackName { get { return null; } }
		public void StopSounds() { ; }

		public void ScreenWakeUpDudeYoureOn(GameTime gameTime)
		{


		}

		#endregion
	}
}

/*
 * Shows control hints as two columns of boxed labels, each with a tab showing its first input
 * binding: game-control hints on the left and the player vehicle's component hints on the right.
 * RefreshToolTips rebuilds both lists from the tooltip database. Update advances each hint's
 * ToolTipCommon fade state every frame and drops hints that have finished fading out, and Draw
 * lays out the rest. A leaving hint slides off its screen edge while its row shrinks, so the hints
 * below it move up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal
{
	public sealed class ToolTipOverlay
	{
		/// <summary>
		/// A column starts at 25% of screen height and stops adding rows once the next row would
		/// start at or below 75%.
		/// </summary>
		private const float StartHeightScreenPercentage = 0.25f;
		private const float CapHeightScreenPercentage = 0.75f;
		private const int ItemWidth = 400;
		private const int Step = 40;
		private const int Margin = 30;

		private SpriteFont mFont;
		private SpriteFont mBoldFont;
		private StretchyBox mBox;

		private List<GameToolTip> mGameToolTips;
		private List<VehicleToolTip> mVehicleToolTips;

		private bool mHide;

		static Color BackdropColor = new Color(0, 0, 0, 128);
		static Color HighlightBackdropColor = BackdropColor.Brighten(0.4f);
		static Color TabColor = new Color(13, 176, 113);
		static Color HighlightTabColor = TabColor.Brighten(0.4f);

		public ToolTipOverlay()
		{
			mFont = Utility.LoadFont("colinsfont");
			mBoldFont = Utility.LoadFont("colinsfont_bold");
			mBox = new StretchyBox("fourpx_round_box");
			mBox.LoadContent();
			mGameToolTips = new List<GameToolTip>();
			mVehicleToolTips = new List<VehicleToolTip>();
			RefreshDisplay();
		}

		public bool Hide
		{
			get
			{
				return mHide;
			}
			set
			{
				// Showing the overlay again restarts the fade-in of every hint not already
				// leaving; hiding it drops hints that have finished leaving.
				if (Hide && !value) { RefreshDisplay(); }
				if (!Hide)
				{
					if (value) { CleanupFinishedToolTips(); }
				}
				mHide = value;
			}
		}

		private void RefreshDisplay()
		{
			foreach (GameToolTip gameTip in mGameToolTips)
			{
				gameTip.Common.ResetDisplay();
			}
			foreach (VehicleToolTip vehicleTip in mVehicleToolTips)
			{
				vehicleTip.Common.ResetDisplay();
			}
		}

		public void RefreshToolTips(Vehicle playerVehicle)
		{
			// Both lists are rebuilt from scratch, so the fade states held by the old hint objects
			// are discarded.
			mGameToolTips.Clear();
			mVehicleToolTips.Clear();
			foreach (GameControlsToolTipID gameControlsTipID in new GameControlsToolTipID[]
				{
				GameControlsToolTipID.ToggleScope, GameControlsToolTipID.CameraMatchAngle, GameControlsToolTipID.CameraStationary,
				GameControlsToolTipID.CameraMatchPosition, GameControlsToolTipID.ZoomIn, GameControlsToolTipID.ZoomOut,
				GameControlsToolTipID.ToggleScoreboard, GameControlsToolTipID.GameChat, GameControlsToolTipID.TeamChat,
				GameControlsToolTipID.Suicide
				})
			{
				if (GimbalGameManager.ToolTipDatabase.IsActive(gameControlsTipID))
				{
					mGameToolTips.Add(new GameToolTip(gameControlsTipID, GimbalGameManager.ClientOptions.InputMappings.GetInputMapping(gameControlsTipID)));
				}
			}
			List<Component> flatComponents = new List<Component>();
			playerVehicle.CoreComponent.MakeFlatComponentList(flatComponents);
			foreach (Component comp in flatComponents)
			{
				// A component gets a hint only if the database marks it active, its first mapping
				// has at least one binding, and no other component controls it.
				if (GimbalGameManager.ToolTipDatabase.IsActive(playerVehicle.VehicleGuid, comp.ComponentID))
				{
					if (comp.InputMappingA.Bindings.Count > 0)
					{
						if (comp.FindControllingComponents().Count <= 0)
						{
							mVehicleToolTips.Add(new VehicleToolTip(comp, comp.InputMappingA));
						}
					}
				}
			}
		}

		public void HandleInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
		{
		}

		public void ClearToolTip(Guid shipGuid, int componentID)
		{
			// Does nothing while hidden, or when no hint matches the vehicle and component.
			if (!Hide)
			{
				VehicleToolTip tip = FindToolTip(shipGuid, componentID);
				if (tip != null) { tip.Clear(); }
			}
		}

		public void ClearToolTip(GameControlsToolTipID toolTipID)
		{
			if (!Hide)
			{
				GameToolTip tip = FindToolTip(toolTipID);
				if (tip != null) { tip.Clear(); }
			}
		}

		public VehicleToolTip FindToolTip(Guid shipGuid, int componentID)
		{
			// Linear search that returns the first hint matching both the vehicle and the
			// component, or null if none does.
			foreach (VehicleToolTip tip in mVehicleToolTips)
			{
				if (tip.VehicleGuid == shipGuid && tip.ComponentID == componentID) { return tip; }
			}
			return null;
		}

		public GameToolTip FindToolTip(GameControlsToolTipID tipID)
		{
			foreach (GameToolTip tip in mGameToolTips)
			{
				if (tip.TipID == tipID) { return tip; }
			}
			return null;
		}

		public void Update(GameTime gameTime)
		{
			List<ToolTipCommon> allItems = new List<ToolTipCommon>();
			foreach (GameToolTip gameTip in mGameToolTips)
			{
				allItems.Add(gameTip.Common);
			}
			foreach (VehicleToolTip vehicleTip in mVehicleToolTips)
			{
				allItems.Add(vehicleTip.Common);
			}
			foreach (ToolTipCommon tip in allItems)
			{
				// Both fades add elapsed seconds, so each fade lasts one second, about 60 frames
				// at 60 fps; a settled hint is held at 0.
				if (tip.IsFadingIn) { tip.Progress += (float)gameTime.ElapsedGameTime.TotalSeconds; }
				else if (tip.IsFadingOut) { tip.Progress += (float)gameTime.ElapsedGameTime.TotalSeconds; }
				else { tip.Progress = 0; }
				// Only a finished fade-in is reset here; a finished fade-out keeps Progress at 1
				// or more, so CleanupFinishedToolTips removes it.
				if (tip.Progress >= 1f && tip.IsFadingIn)
				{
					tip.Progress = 0;
					tip.IsFadingIn = false;
				}
			}
			CleanupFinishedToolTips();
		}

		private void CleanupFinishedToolTips()
		{
			mGameToolTips.RemoveAll(item => item.Common.IsFadingOut && item.Common.Progress >= 1f);
			mVehicleToolTips.RemoveAll(item => item.Common.IsFadingOut && item.Common.Progress >= 1f);
		}

		public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
		{
			if (!Hide)
			{
				Vector2 labelMargin = new Vector2(0, 3);
				float labelHeight = 18;
				Vector2 boldLabelMargin = new Vector2(0, 7);
				float boldLabelHeight = 9;
				float tabMarginSide = 6;
				float tabMarginBottom = 4;
				// On a 720-pixel-high screen the left column starts at (30, 180) with rows 40
				// apart, so at most nine rows (y 180 to 500) fit before the 540 cap.
				Vector2 start = new Vector2(Margin, (int)(Utility.ScreenH * StartHeightScreenPercentage));
				Vector2 pos = start;
				for (int index = 0; index < mGameToolTips.Count; ++index)
				{
					GameToolTip tip = mGameToolTips[index];
					// A hint with no bindings takes no row, because its tab would show the first
					// binding.
					if (tip.Common.InputMapping.Bindings.Count > 0)
					{
						if (pos.Y >= Utility.ScreenH * CapHeightScreenPercentage) { break; }
						Vector2 modPos = pos;
						// A leaving hint slides left by up to ItemWidth, following Curve_RampUp of
						// its progress.
						if (tip.Common.IsFadingOut) { modPos += new Vector2(Utility.Curve_RampUp(tip.Common.Progress) * -ItemWidth, 0); }
						Color backdropColor = BackdropColor.MultiplyAlpha(tip.Common.Alpha);
						if (tip.Common.IsFadingOut) { backdropColor = HighlightBackdropColor.MultiplyAlpha(tip.Common.Alpha); }
						mBox.Draw(spriteBatch, modPos + labelMargin, new Vector2(ItemWidth, labelHeight), backdropColor);
						spriteBatch.DrawString(mFont, tip.Common.InputMapping.Name, (modPos).Snap(), new Color(Color.White, tip.Common.Alpha));
						string bindingText = tip.Common.InputMapping.Bindings[0].ToString();
						float bindingTextWidth = mBoldFont.MeasureString(bindingText).X;
						// The binding text ends 10 pixels short of the label box's right edge, and
						// its tab box ends 4 pixels short.
						Vector2 tabPos = modPos + new Vector2(ItemWidth - bindingTextWidth - tabMarginSide - tabMarginBottom, 0);
						Color tabColor = TabColor.MultiplyAlpha(tip.Common.Alpha);
						if (tip.Common.IsFadingOut) { tabColor = HighlightTabColor.MultiplyAlpha(tip.Common.Alpha); }
						mBox.Draw(spriteBatch, tabPos + boldLabelMargin + new Vector2(-tabMarginSide, 0), new Vector2(bindingTextWidth + tabMarginSide + tabMarginSide, boldLabelHeight), tabColor);
						spriteBatch.DrawString(mBoldFont, bindingText, (tabPos).Snap(), new Color(Color.White, tip.Common.Alpha));
						// A leaving hint's row height shrinks from 40 toward 0 as it slides out,
						// which pulls the later rows up.
						if (!tip.Common.IsFadingOut) { pos += new Vector2(0, Step); }
						else { pos += new Vector2(0, Step * (1f - Utility.Curve_RampUp(tip.Common.Progress))); }
					}
				}
				// The vehicle column mirrors the game column at the right edge, ItemWidth plus
				// Margin in from it, and its leaving hints slide right instead of left.
				start = new Vector2(Utility.ScreenW - ItemWidth - Margin, (int)(Utility.ScreenH * StartHeightScreenPercentage));
				pos = start;
				for (int index = 0; index < mVehicleToolTips.Count; ++index)
				{
					VehicleToolTip tip = mVehicleToolTips[index];
					if (tip.Common.InputMapping.Bindings.Count > 0)
					{
						if (pos.Y >= Utility.ScreenH * CapHeightScreenPercentage) { break; }
						Vector2 modPos = pos;
						if (tip.Common.IsFadingOut) { modPos += new Vector2(Utility.Curve_RampUp(tip.Common.Progress) * ItemWidth, 0); }
						Color backdropColor = BackdropColor.MultiplyAlpha(tip.Common.Alpha);
						if (tip.Common.IsFadingOut) { backdropColor = HighlightBackdropColor.MultiplyAlpha(tip.Common.Alpha); }
						mBox.Draw(spriteBatch, modPos + labelMargin, new Vector2(ItemWidth, labelHeight), backdropColor);
						// Vehicle labels put the component's name in front of the mapping name.
						spriteBatch.DrawString(mFont, tip.ComponentName + " " + tip.Common.InputMapping.Name, (modPos).Snap(), new Color(Color.White, tip.Common.Alpha));
						string bindingText = tip.Common.InputMapping.Bindings[0].ToString();
						float bindingTextWidth = mBoldFont.MeasureString(bindingText).X;
						Vector2 tabPos = modPos + new Vector2(ItemWidth - bindingTextWidth - tabMarginSide - tabMarginBottom, 0);
						Color tabColor = TabColor.MultiplyAlpha(tip.Common.Alpha);
						if(tip.Common.IsFadingOut){tabColor = HighlightTabColor.MultiplyAlpha(tip.Common.Alpha);}
						mBox.Draw(spriteBatch, tabPos + boldLabelMargin + new Vector2(-tabMarginSide, 0), new Vector2(bindingTextWidth + tabMarginSide + tabMarginSide, boldLabelHeight), tabColor);
						spriteBatch.DrawString(mBoldFont, bindingText, (tabPos).Snap(), new Color(Color.White, tip.Common.Alpha));
						if (!tip.Common.IsFadingOut) { pos += new Vector2(0, Step); }
						else { pos += new Vector2(0, Step * (1f - Utility.Curve_RampUp(tip.Common.Progress))); }
					}
				}
			}

		}
	}

	/// <summary>
	/// Fade state shared by both kinds of hint: a new instance starts fading in at progress 0, and
	/// Progress counts seconds within the current fade.
	/// </summary>
	public sealed class ToolTipCommon
	{
		public bool IsFadingOut;
		public bool IsFadingIn = true;
		public string Label;
		public float Progress;
		public InputMapping InputMapping;

		public void ResetDisplay()
		{
			// A hint that is already leaving is not brought back.
			if (!IsFadingOut)
			{
				IsFadingIn = true;
				IsFadingOut = false;
				Progress = 0;
			}
		}

		public void SendAway()
		{
			// The sound plays and the fade-out starts only once; later calls while the hint is
			// leaving are ignored.
			if (!IsFadingOut)
			{
				GimbalGameManager.SoundManager.Play("bink");
				IsFadingOut = true;
				IsFadingIn = false;
				Progress = 0;
			}
		}

		public float Alpha
		{
			get
			{
				// Only fade-in changes alpha, along a Hermite curve; fading out keeps alpha at 1
				// and shows only as sliding in Draw.
				if (IsFadingIn) { return Utility.Curve_HermiteUp(Progress); }
				return 1;
			}
		}
	}
}

/*
 * Handles one frame of player input for the game screen and encodes and decodes chat messages for
 * the network. ScreenInput receives the frame's keyboard, pad and mouse states and waits until
 * every key is released before acting on them. It then handles Escape, gives each GUI control a
 * chance to consume the input, and updates zoom, the cursor, the player's input data, scoped
 * panning, spectator camera movement, HUD input and cursor hit-testing. Host debug hotkeys run
 * last. At the end it stores the states as last frame's for edge detection and records how long
 * the method took. ChatSay sends chat through the host's own handler or over the network client,
 * using EncodeChatData, and DecodeChatData reverses that mapping.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Bririnia;
using Bririnia.Crude;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Bririnia.Gimbal {
	public sealed partial class GimbalGameInstance : IScreen {
		public void ScreenInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState) {
			// The stopwatch times this call, and every exit that reaches the bookkeeping packs the
			// elapsed milliseconds into mInputDuration.
			mInputStopwatch.Reset();
			mInputStopwatch.Start();

			KeyboardState = keyboardState;
			BririniaPadState = bririniaPadState;
			MouseState = mouseState;

			// While another screen covers this one, ResetInput is called every frame, but
			// processing carries on below.
			if (GimbalGameManager.ScreenManager.TopScreen != this) {
				ResetInput();
			}

			// Cleared every frame and set again only if a visible control reports that it is
			// hovered.
			mHoveringOverAButton = false;

			// Input is locked out until a frame has no keys down. During lockout the last states
			// and wheel value still track the device, so the first ready frame compares against a
			// real previous state. Because of this, a key held across the lockout, such as Escape
			// after leaving the escape screen, does not count as a new press, and wheel movement
			// during lockout does not zoom.
			if (!mReadyForInput) {
				if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState)) {
					mReadyForInput = true;
				}
				mLastMouseWheel = mouseState.ScrollWheelValue;
				mMouseState = mouseState;

				mLastMouseState = mouseState;
				mLastKeyboardState = keyboardState;
				mLastGamepadState = bririniaPadState;
				mInputStopwatch.Stop();
				mInputDuration.PackNewValue((float)(new TimeSpan(mInputStopwatch.ElapsedTicks).TotalMilliseconds));
				return;
			}
			
			mMouseState = mouseState;

			// Escape fires only on the up-to-down edge, and only while none of the three chat
			// inputs is in mControls.
			if ((!mControls.Contains(mGameChatInput)) &&
			    (!mControls.Contains(mTeamChatInput)) &&
			    (!mControls.Contains(mAdminChatInput)) &&
			    (mLastKeyboardState.IsKeyUp(Keys.Escape)) &&
			    (keyboardState.IsKeyDown(Keys.Escape))) {
				// In a FlightTestWorld, Escape closes the instance. Otherwise the escape screen is
				// pushed, input is locked until all keys are released, and any scope is dropped.
				if (World is FlightTestWorld) {
					CloseGameInstance();
					return;
				} else {
					EscapeScreen es = new EscapeScreen();
					GimbalGameManager.ScreenManager.PushScreen(es);
					DisableInputUntilReady();
					DeScope();
					return;
				}
			}

			// Controls get the input in list order. When DoInput returns true the method returns
			// at once, so the later controls, the removal list and the last-state bookkeeping at
			// the end are all skipped for that frame.
			foreach (IGUIControl control in mControls) {
				if (control.Hide == false) {
					if (control.Hovering) {
						mHoveringOverAButton = true;
					}				
				}
				if (control.DoInput(gameTime, keyboardState, bririniaPadState, mouseState)) {
					return;
				}
			}
			// Removals are deferred to this point because removing from mControls inside the
			// foreach above would change the collection while it is being enumerated.
			foreach (IGUIControl control in mControlsRemovalList) {
				mControls.Remove(control);
			}
			mControlsRemovalList.Clear();

			// If the ready flag was cleared since the first check, nothing past the GUI controls
			// runs this frame.
			if (!mReadyForInput) {
				return;
			}

			GimbalGameManager.ClientOptions.InputMappings.UpdateInput(keyboardState, bririniaPadState, mouseState);

			// Held zoom keys scale by elapsed seconds, so the zoom rate does not depend on frame
			// rate. At 60 fps each frame changes Zoom by DefaultNonScopeZoom / 60.
			if (GimbalGameManager.ClientOptions.InputMappings.ZoomIn.IsTriggered) {
				ToolTipOverlay.ClearToolTip(GameControlsToolTipID.ZoomIn);
				World.Camera.Zoom -= DefaultNonScopeZoom * (float)gameTime.ElapsedGameTime.TotalSeconds;
			}
			if (GimbalGameManager.ClientOptions.InputMappings.ZoomOut.IsTriggered) {
				ToolTipOverlay.ClearToolTip(GameControlsToolTipID.ZoomOut);
				World.Camera.Zoom += DefaultNonScopeZoom * (float)gameTime.ElapsedGameTime.TotalSeconds;
			}
			
			{
				// The delta is last minus current, so a rising wheel value zooms in. Each frame
				// with any movement adds a fixed step of 0.24, however far the wheel turned. For
				// example, last 120 and now 240 gives a delta of -120, so Zoom drops by 0.24.
				int mouseWheelDelta = mLastMouseWheel - mouseState.ScrollWheelValue;
				if (mouseWheelDelta > 0) {
					World.Camera.Zoom += 0.24f;
				} else if (mouseWheelDelta < 0) {
					World.Camera.Zoom -= 0.24f;
				}
				mLastMouseWheel = mouseState.ScrollWheelValue;

				// Zoom is clamped everywhere except in debug mode. Spectators get the widest
				// range, scoped views use the scope range, and the normal view is capped at 3.
				if (!GimbalGameManager.ClientOptions.DebugMode) {
					if (World.ClientPlayer.IsSpectating) {
						World.Camera.Zoom = MathHelper.Clamp(World.Camera.Zoom, CameraZoomMin, CameraScopeZoomMax);
					} else if (World.Camera.IsScoped) {
						World.Camera.Zoom = MathHelper.Clamp(World.Camera.Zoom, CameraScopeZoomMin, CameraScopeZoomMax);
					} else {
						World.Camera.Zoom = MathHelper.Clamp(World.Camera.Zoom, CameraZoomMin, 3f);
					}
				}
			}
			
			// Right-stick cursor emulation negates the stick's Y and accumulates fractional pixels
			// at 1.5 × ScreenMin per real-time second at full deflection. Each loop moves the OS
			// cursor one pixel per whole unit and keeps the remainder. For example, with ScreenMin
			// 720, full right deflection and a 1/60 s frame, the accumulator gains 18 and the X
			// loop moves the cursor 17 or 18 pixels, leaving at most 1 behind.
			if (GimbalGameManager.ClientOptions.RightThumbstickIsMouse && bririniaPadState.RightStickDeflection != Vector2.Zero) {
				Vector2 rightStick = bririniaPadState.RightStickDeflection * new Vector2(1f, -1f);
				mRightStickAccumulator += rightStick * 1.5f * Utility.ScreenMin * (float)gameTime.ElapsedRealTime.TotalSeconds;
				while (mRightStickAccumulator.X > 1f) {
					MouseState curState = Microsoft.Xna.Framework.Input.Mouse.GetState();
					Microsoft.Xna.Framework.Input.Mouse.SetPosition(curState.X + 1, Microsoft.Xna.Framework.Input.Mouse.GetState().Y);
					mRightStickAccumulator += new Vector2(-1f, 0f);
				}
				while (mRightStickAccumulator.X < -1f) {
					MouseState curState = Microsoft.Xna.Framework.Input.Mouse.GetState();
					Microsoft.Xna.Framework.Input.Mouse.SetPosition(curState.X - 1, Microsoft.Xna.Framework.Input.Mouse.GetState().Y);
					mRightStickAccumulator += new Vector2(1f, 0f);
				}
				while (mRightStickAccumulator.Y > 1f) {
					MouseState curState = Microsoft.Xna.Framework.Input.Mouse.GetState();
					Microsoft.Xna.Framework.Input.Mouse.SetPosition(curState.X, Microsoft.Xna.Framework.Input.Mouse.GetState().Y + 1);
					mRightStickAccumulator += new Vector2(0f, -1f);
				}
				while (mRightStickAccumulator.Y < -1f) {
					MouseState curState = Microsoft.Xna.Framework.Input.Mouse.GetState();
					Microsoft.Xna.Framework.Input.Mouse.SetPosition(curState.X, Microsoft.Xna.Framework.Input.Mouse.GetState().Y - 1);
					mRightStickAccumulator += new Vector2(0f, 1f);
				}
				// mMouseState is refreshed so the world position below uses the moved cursor. The
				// mouseState parameter still holds the position from before the move.
				mMouseState = Microsoft.Xna.Framework.Input.Mouse.GetState();
			}

			Vector2 worldMousePos, screenMousePos = new Vector2(mMouseState.X, mMouseState.Y);
			// Screen pixels are mapped into world space through the inverse of the camera
			// transform.
			worldMousePos = Vector2.Transform(new Vector2(mMouseState.X, mMouseState.Y), World.Camera.GetInvertedCameraTransform(0f));
			mMouseWorldPos = worldMousePos;

			{
				// Velocity is the world-space displacement divided by the game seconds since the
				// previous time this block ran.
				float curTime = (float)gameTime.TotalGameTime.TotalSeconds;
				float timeDelta = curTime - mLastMousePosTime;
				Vector2 deltaMousePos = worldMousePos - mLastMousePos;

				mMouseWorldVelocity = deltaMousePos / timeDelta;

				mLastMousePos = worldMousePos;
				mLastMousePosTime = curTime;
			}

			// The player's input mouse state zeroes position and wheel and keeps only the buttons.
			// Aim travels separately, as MouseOffsetFromVehicleInWorldCoords.
			MouseState inputMouseState = new MouseState(
				0, 
				0,
				0,
				MouseState.LeftButton,
				MouseState.MiddleButton,
				MouseState.RightButton,
				mouseState.XButton1, 
				mouseState.XButton2);
			// Only game and team chat mark the player as typing; an open admin chat does not.
			World.ClientPlayer.IsTyping = (mControls.Contains(mGameChatInput) || mControls.Contains(mTeamChatInput));
			World.ClientPlayer.Soul.InputData = new InputTrio(KeyboardState, BririniaPadState, inputMouseState);
			World.ClientPlayer.Soul.InputData.IsTyping = World.ClientPlayer.IsTyping;
			if (World.ClientPlayer.PrimaryVehicle != null) {
				// Aim is stored as an offset from the cockpit. TargetData carries true and 0 when
				// there is no best target, and otherwise false and the target vehicle's world ID.
				World.ClientPlayer.Soul.MouseOffsetFromVehicleInWorldCoords = worldMousePos - World.ClientPlayer.PrimaryVehicle.CoreComponent.AbsoluteCockpitPosition;
				if (World.ClientPlayer.PrimaryVehicle.CurrentBestTarget == null) {
					World.ClientPlayer.Soul.TargetData = new TargetData(true, 0);
				} else {
					World.ClientPlayer.Soul.TargetData = new TargetData(false,World.ClientPlayer.PrimaryVehicle.CurrentBestTarget.OwnerVehicle.VehicleWorldID);
				}
			}
			
			// The averaging window holds about 50 ms of frames, computed as 1 + 50 / frame
			// milliseconds. At 16.67 ms per frame that gives 1 + 3 = 4 samples.
			mAverageMousePos.Resize(1 + (int)(50f / gameTime.ElapsedGameTime.TotalMilliseconds));
			mAverageMousePos.PackNewValue(screenMousePos);
			

			// While scoped, the cursor is snapped back to the screen center every frame, and the
			// averaged offset from center pans the camera. On the first scoped frame the average
			// is reset to the center and no pan happens, so wherever the cursor was before scoping
			// does not jerk the camera. Leaving scope re-arms this first-frame handling.
			if (World.Camera.IsScoped) {
				Vector2 mouseMove = mAverageMousePos.GetAverage() - Utility.ScreenCenter;
				if (mIsInitialPanTap) {
					mAverageMousePos.Clear();
					mAverageMousePos.PackNewValue(Utility.ScreenCenter);
					Microsoft.Xna.Framework.Input.Mouse.SetPosition((int)Utility.ScreenCenter.X,
						(int)Utility.ScreenCenter.Y);
					mIsInitialPanTap = false;
				} else {
					mIsInitialPanTap = false;
					Microsoft.Xna.Framework.Input.Mouse.SetPosition(Utility.ScreenW / 2, Utility.ScreenH / 2);
					Vector2 deltaCameraPan = mouseMove;
					// The factor 800 / 800 equals 1, so the averaged offset is passed unchanged.
					World.Camera.Pan3(deltaCameraPan * (800.0f / 800.0f));
				}
			} else {
				mIsInitialPanTap = true;
			}
			
			// In fullscreen a cursor outside the screen is pushed back to the nearest edge. Each
			// SetPosition fixes one axis, using this frame's sampled position for the other.
			if (GimbalGameManager.GraphicsManager.IsFullScreen) {
				if (screenMousePos.X < 0) {
					Microsoft.Xna.Framework.Input.Mouse.SetPosition(0, (int)screenMousePos.Y);
				}
				if (screenMousePos.Y < 0) {
					Microsoft.Xna.Framework.Input.Mouse.SetPosition((int)screenMousePos.X, 0);
				}
				if (screenMousePos.X > Utility.ScreenW) {
					Microsoft.Xna.Framework.Input.Mouse.SetPosition(Utility.ScreenW, (int)screenMousePos.Y);
				}
				if (screenMousePos.Y > Utility.ScreenH) {
					Microsoft.Xna.Framework.Input.Mouse.SetPosition((int)screenMousePos.X, Utility.ScreenH);
				}
			}
			
			// Free spectator movement runs only when the camera has no target and is not tweening.
			// panSpeed turns 500 units per second into this frame's step.
			if (IsSpectating) {
				if (World.Camera.Target == null && !World.Camera.IsTweening) {
					float panSpeed = 500f * (float)gameTime.ElapsedGameTime.TotalSeconds;
					if (mMachinimaMode == true) {
						float flyMod = 1000f;
						// In machinima mode the keys add acceleration rotated by the camera's
						// apparent angle, so movement is relative to the view rather than the
						// screen.
						if (keyboardState.IsKeyDown(Keys.Up) || keyboardState.IsKeyDown(Keys.W)) {
							World.Camera.Physics.Acceleration += Utility.Rotate(new Vector2(0f, -1f) * flyMod, World.Camera.ApparentAngle);
						}
						if (keyboardState.IsKeyDown(Keys.Down) || keyboardState.IsKeyDown(Keys.S)) {
							World.Camera.Physics.Acceleration += Utility.Rotate(new Vector2(0f, +1f) * flyMod, World.Camera.ApparentAngle);
						}
						if (keyboardState.IsKeyDown(Keys.Left) || keyboardState.IsKeyDown(Keys.A)) {
							World.Camera.Physics.Acceleration += Utility.Rotate(new Vector2(-1f, 0f) * flyMod, World.Camera.ApparentAngle);
						}
						if (keyboardState.IsKeyDown(Keys.Right) || keyboardState.IsKeyDown(Keys.D)) {
							World.Camera.Physics.Acceleration += Utility.Rotate(new Vector2(+1f, 0f) * flyMod, World.Camera.ApparentAngle);
						}
						
						float flyRotationSpeed = 1f;
						if (keyboardState.IsKeyDown(Keys.Right) || keyboardState.IsKeyDown(Keys.OemComma)) {
							World.Camera.Physics.AngularAcceleration +=	-flyRotationSpeed;
						}
						if (keyboardState.IsKeyDown(Keys.Right) || keyboardState.IsKeyDown(Keys.OemPeriod)) {
							World.Camera.Physics.AngularAcceleration +=	flyRotationSpeed;
						}
					} else {
						if (keyboardState.IsKeyDown(Keys.Up) || keyboardState.IsKeyDown(Keys.W)) {
							World.Camera.Pan4(new Vector2(0f, -1f) * panSpeed);
						}
						if (keyboardState.IsKeyDown(Keys.Down) || keyboardState.IsKeyDown(Keys.S)) {
							World.Camera.Pan4(new Vector2(0f, +1f) * panSpeed);
						}
						if (keyboardState.IsKeyDown(Keys.Left) || keyboardState.IsKeyDown(Keys.A)) {
							World.Camera.Pan4(new Vector2(-1f, 0f) * panSpeed);
						}
						if (keyboardState.IsKeyDown(Keys.Right) || keyboardState.IsKeyDown(Keys.D)) {
							World.Camera.Pan4(new Vector2(+1f, 0f) * panSpeed);
						}
					}

					// Edge scrolling: a cursor within 8 px inside any edge pans toward itself,
					// unless it is more than 35 px outside the screen on any axis. For example, X
					// = 5 pans, while X = -40 does not, because the inner check rejects it.
					float borderSize = 8f;
					float ignoreBorderSize = 35f;
					if ((screenMousePos.X < borderSize && screenMousePos.X > -ignoreBorderSize)
					    || (screenMousePos.Y < borderSize && screenMousePos.Y > -ignoreBorderSize)
					    || (screenMousePos.X > Utility.ScreenW - borderSize && screenMousePos.X < Utility.ScreenW + ignoreBorderSize)
					    || (screenMousePos.Y > Utility.ScreenH - borderSize && screenMousePos.Y < Utility.ScreenH + ignoreBorderSize)
					    ) {
						if (screenMousePos.X > -ignoreBorderSize
						    && screenMousePos.Y > -ignoreBorderSize
						    && screenMousePos.X < Utility.ScreenW + ignoreBorderSize
						    && screenMousePos.Y < Utility.ScreenH + ignoreBorderSize) {
							// The pan direction is the normalized vector from the camera's
							// position to the cursor's world position.
							Vector2 movement = Utility.SafeNormalize(worldMousePos - World.Camera.ApparentPosition);
							World.Camera.Pan4(movement * panSpeed);
						}
					}
				}
				
				// On a left-button press edge, the camera tweens to the clicked point if there is
				// no HUD target or it already follows that target. Otherwise it tweens to the HUD
				// target.
				if (IsSpectating && mLastMouseState.LeftButton == ButtonState.Released &&
				    mouseState.LeftButton == ButtonState.Pressed) {
					if (HUD.CurrentBestTarget == null || World.Camera.Target == HUD.CurrentBestTarget) {
						World.Camera.TweenToPosition(worldMousePos, 0.3f);
					} else if (HUD.CurrentBestTarget != World.Camera.Target) {
						World.Camera.TweenToTarget(HUD.CurrentBestTarget, 0.3f);
					}
				}
			}

			HUD.ApplyInputs(keyboardState, bririniaPadState, mouseState);
			
			// Hit-testing tries the player's own vehicle first, then each vehicle in
			// World.Vehicles until one reports a hit. The result in mMouseTouchedComponent feeds
			// the D, F and comma hotkeys and the debug normal readout.
			World.ClientPlayer.PrimaryVehicle.CoreComponent.CheckSpotForHit(worldMousePos, null, out mMouseTouchedComponent);
			if (mMouseTouchedComponent == null) {
				foreach (Vehicle v in World.Vehicles) {
					v.CoreComponent.CheckSpotForHit(worldMousePos, null, out mMouseTouchedComponent);
					if (mMouseTouchedComponent != null) {
						break;
					}
				}
			}

			// The host debug hotkeys form an else-if chain, so only the first held key in the
			// chain acts each frame. F1–F4, C, D and F act every frame they are held, with D and F
			// limited by a cooldown. Keys guarded by mMouseReset fire once, then need a frame with
			// none of the chain's keys down, which reaches the final else, before they can fire
			// again.
			if (IsGameHost && GimbalGameManager.ClientOptions.DebugMode) {
				if (IsGameHost && keyboardState.IsKeyDown(Keys.F1)) {
					ReloadGame();
				} else if (IsGameHost && keyboardState.IsKeyDown(Keys.F2)) {
					GameLogicHandler.RoundTimeLeftInSeconds = 1f;
				} else if (IsGameHost && keyboardState.IsKeyDown(Keys.F3)) {
					GameLogicHandler.GameTimeLeftInSeconds = 1f;
				} else if (IsGameHost && keyboardState.IsKeyDown(Keys.F4)) {
					ResetRound();
				} else if (IsGameHost && keyboardState.IsKeyDown(Keys.F8)) {
					if (mMouseReset) {
						mMouseReset = false;
						World.ReloadVehicle(World.ClientPlayer.PrimaryVehicle);
					}
				} else if (IsGameHost && keyboardState.IsKeyDown(Keys.F9)) {
					if (mMouseReset) {
						mMouseReset = false;
						World.ResupplyVehicle(World.ClientPlayer.PrimaryVehicle);
					}
				} else if (IsGameHost && keyboardState.IsKeyDown(Keys.F12)) {
					// TimeSpan ticks are 100 ns, so 2,000,000 ticks gives a 0.2 s cooldown between
					// vehicle swaps.
					if (gameTime.TotalGameTime > mLastResetTime + new TimeSpan(2000000L)) {
						mLastResetTime = gameTime.TotalGameTime;
						int vehicleNum = 0;
						Vehicle curVehicle = World.ClientPlayer.PrimaryVehicle;
						// If the own vehicle's best target belongs to another vehicle, control
						// moves there. The camera follows it, ClientPlayer switches, the Soul
						// moves to the new owner, and the old owner's Soul is nulled.
						if (World.ClientPlayer.PrimaryVehicle.CurrentBestTarget != null &&
						    World.ClientPlayer.PrimaryVehicle.CurrentBestTarget.OwnerVehicle != curVehicle) {
							Vehicle targetToServe = World.ClientPlayer.PrimaryVehicle.CurrentBestTarget.OwnerVehicle;
							World.Camera.Target = targetToServe.CoreComponent;
							World.Camera.PanReset();
							World.ClientPlayer = targetToServe.OwnerPlayer;
							targetToServe.OwnerPlayer.Soul = curVehicle.OwnerPlayer.Soul;
							curVehicle.OwnerPlayer.Soul = null;
							World.ClientPlayer.AssignPrimaryVehicle(targetToServe);
							HUD.RefreshSystemStatus();
						} else
							if (World.Vehicles.Count >= 1) {
							if (World.Vehicles.Count == 1) {
								vehicleNum = 0;
							} else {
								// Indices are drawn again until they differ from the current
								// vehicle. With exactly one vehicle, index 0 is used even if it is
								// the current one.
								vehicleNum = Utility.Random.Next_i(0, World.Vehicles.Count - 1);
								while (World.Vehicles[vehicleNum] == curVehicle) {
									vehicleNum = Utility.Random.Next_i(0, World.Vehicles.Count - 1);
								}
							}
							World.Camera.Target = World.Vehicles[vehicleNum].CoreComponent;
							World.Camera.PanReset();
							World.SetClientPlayer(World.Vehicles[vehicleNum].OwnerPlayer);
							World.ClientPlayer = World.Vehicles[vehicleNum].OwnerPlayer;
							World.Vehicles[vehicleNum].OwnerPlayer.Soul = curVehicle.OwnerPlayer.Soul;
							curVehicle.OwnerPlayer.Soul = null;
							HUD.RefreshSystemStatus();
						}
					}
				} else if (IsGameHost && keyboardState.IsKeyDown(Keys.A)) {
					if (mMouseReset) {
						mMouseReset = false;
						World.FireAntiAir(World.ClientPlayer.PrimaryVehicle);
					}
				} else if (IsGameHost && keyboardState.IsKeyDown(Keys.B)) {
					if (mMouseReset) {
						mMouseReset = false;
						World.ClientPlayer.Soul.Bojangles = !World.ClientPlayer.Soul.Bojangles;
						GimbalGameManager.ScreenManager.PushNotification(new Notification("Bojangles=" + World.ClientPlayer.Soul.Bojangles.ToString()));
					}
				} else if (keyboardState.IsKeyDown(Keys.OemOpenBrackets)) {
					if (mMouseReset) {
						mMouseReset = false;
						World.TeamA.CarrierFlightZone.Add(mMouseWorldPos);
					}
				} else if (keyboardState.IsKeyDown(Keys.OemCloseBrackets)) {
					if (mMouseReset) {
						mMouseReset = false;
						World.TeamA.CarrierFlightZone = new Polygon();
					}
				} else if (keyboardState.IsKeyDown(Keys.C)) {
					World.ClientPlayer.PrimaryVehicle.ClearedForClipping = false;
				} else if (IsGameHost && keyboardState.IsKeyDown(Keys.D)) {
					// D damages the component under the cursor by MaxHitPoints × DeltaDamping. It
					// shares mLastResetTime with F12 and F, using a 0.3 s cooldown here.
					if (mMouseTouchedComponent != null && gameTime.TotalGameTime > mLastResetTime + Utility.GetTimeSpanInSeconds(0.3f)) {
						mMouseTouchedComponent.TryDoDamage(mMouseTouchedComponent.StaticData.MaxHitPoints * DeltaDamping, World.ClientPlayer, mMouseWorldPos,  World.ClientPlayer.PrimaryVehicle.CoreComponent, false);
						mLastResetTime = gameTime.TotalGameTime;
					}
				} else if (IsGameHost && keyboardState.IsKeyDown(Keys.F)) {
					if (mMouseTouchedComponent != null && gameTime.TotalGameTime > mLastResetTime + Utility.GetTimeSpanInSeconds(0.3f)) {
						mMouseTouchedComponent.Detach();
						mLastResetTime = gameTime.TotalGameTime;
					}
				} else if (keyboardState.IsKeyDown(Keys.OemComma)) {
					if (mMouseReset) {
						// Comma records points for the impulse keys. With a component under the
						// cursor, that component becomes mTapComponent and mTapSpotB is the cursor
						// in its local coordinates. Without one, mTapSpotA is set either from the
						// raw world position, or in mTapComponent's local space if a component was
						// already tapped.
						mMouseReset = false;
						if (mMouseTouchedComponent != null) {
							mTapSpotB = Vector2.Transform(mMouseWorldPos, mMouseTouchedComponent.WorldToLocalTransform());
							if (mTapComponent == null) {
								mTapSpotA = Vector2.Transform(mTapSpotB, mMouseTouchedComponent.WorldToLocalTransform());
							}
							mTapComponent = mMouseTouchedComponent;
						} else if (mTapComponent == null) {
							mTapSpotA = mMouseWorldPos;
						} else {
							mTapSpotA = Vector2.Transform(mMouseWorldPos, mTapComponent.WorldToLocalTransform());
						}
					}
				} else if (keyboardState.IsKeyDown(Keys.OemPeriod)) {
					if (mMouseReset) {
						mMouseReset = false;
						
						if (mTapComponent != null) {
							// Period pushes mTapComponent along the direction from A to B, scaled
							// by its mass times 100, applied at B.
							mTapComponent.ApplyInstantaneousImpulse(Utility.SafeNormalize(mTapSpotB - mTapSpotA)  * mTapComponent.Physics.Mass * 100, mTapSpotB);
						}
					}
				} else if (keyboardState.IsKeyDown(Keys.OemQuestion)) {
					if (mMouseReset) {
						mMouseReset = false;
						
						if (mTapComponent != null) {
							mTapComponent.ApplyInstantaneousImpulse(Utility.SafeNormalize(-mTapSpotA)  * 1000000, Vector2.Zero);
						}
					}
				} else {
					// Any frame with none of the chain's keys down re-arms the one-shot latch.
					mMouseReset = true;
				}
			}

			if (GimbalGameManager.ClientOptions.DebugMode) {
				if (GimbalGameManager.BiField != null) {
					if (mDraggingField) {
						GimbalGameManager.BiField.SetDataPoint(mDraggingFieldIndex, mMouseWorldPos);
						if (mLastMouseState.LeftButton == ButtonState.Pressed &&
						    mouseState.LeftButton == ButtonState.Released) {
							mDraggingField = false;
						}
					}
					// On a left press, the nearest BiField point is found by linear search. It is
					// grabbed only if it lies within 30 / ScaleAdjustment world units, so the grab
					// radius follows the camera scale. While dragging, the point follows the
					// cursor until the button is released.
					if (!mDraggingField && mLastMouseState.LeftButton == ButtonState.Released &&
					    mouseState.LeftButton == ButtonState.Pressed) {
						float min = float.MaxValue;
						int mind = 0;
						for (int i = 0; i < GimbalGameManager.BiField.Count; i++) {
							float dist = (mMouseWorldPos - GimbalGameManager.BiField[i]).Length();
							if (dist < min) {
								min = dist;
								mind = i;
							}
						}
						if (min < 30f / World.Camera.ScaleAdjustment) {
							mDraggingFieldIndex = mind;
							mDraggingField = true;
						}
					}
				}
				
				// A right-button press sets both test-line ends at the cursor, and holding the
				// button moves only end B.
				if (mLastMouseState.RightButton == ButtonState.Released &&
				    mouseState.RightButton == ButtonState.Pressed) {
					mTestLineWorldA = mMouseWorldPos;
					mTestLineWorldB = mMouseWorldPos;
				} else if (mouseState.RightButton == ButtonState.Pressed) {
					mTestLineWorldB = mMouseWorldPos;
				}
				
				// The normal angle is read from the component under the cursor, falling back to
				// the player's own core component.
				Component reportingComponent;
				if (mMouseTouchedComponent != null) {
					reportingComponent = mMouseTouchedComponent;
				} else {
					reportingComponent = World.ClientPlayer.PrimaryVehicle.CoreComponent;
				}
				byte durp;
				mLookupNormalAngle = Utility.GetAngle(reportingComponent.LookupNormal(worldMousePos, out durp));
			}

			// These become next frame's previous states for edge detection. Every early return
			// after the lockout branch skips this step.
			mLastMouseState = mouseState;
			mLastKeyboardState = keyboardState;
			mLastGamepadState = bririniaPadState;
			mInputStopwatch.Stop();
			mInputDuration.PackNewValue((float)(new TimeSpan(mInputStopwatch.ElapsedTicks).TotalMilliseconds));
		}

		/// <summary>
		/// The host routes its own message straight into HandleChatNetMessage with a null sender. A
		/// client shows game or team chat locally and then sends it, so any other message type is
		/// dropped on a client.
		/// </summary>
		public void ChatSay(ChatMessage msg) {
			if (IsGameHost) {
				ChatNetMessageData data = EncodeChatData(msg);
				HandleChatNetMessage(data, null);
			} else {
				if (msg.MessageType == MessageType.GameChat ||
				    msg.MessageType == MessageType.TeamChat) {
					mChat.Say(msg);
					mNetClient.SendMessage(new ChatNetMessage(EncodeChatData(msg)));
				}
			}
		}
		
		/// <summary>
		/// A message without a source player is encoded as ID 0 with TeamNum.None, and
		/// DecodeChatData reads ID 0 as no player.
		/// </summary>
		ChatNetMessageData EncodeChatData(ChatMessage msg) {
			ChatNetMessageData data = new ChatNetMessageData();
			if (msg.SourcePlayer != null) {
				data.SourcePlayerID = msg.SourcePlayer.PlayerID;
				data.SourceTeamNum = msg.SourcePlayer.Team.Num;
			} else {
				data.SourcePlayerID = 0;
				data.SourceTeamNum = TeamNum.None;
			}
			data.MessageType = msg.MessageType;
			data.Message = msg.Text;
			return data;
		}
		
		/// <summary>
		/// The sender is looked up among players first and then among vehicles, so p stays null for
		/// ID 0 or an unknown ID. The fourth constructor argument is whether the sender is the
		/// local client player.
		/// </summary>
		ChatMessage DecodeChatData(ChatNetMessageData data) {
			Player p = null;
			if (data.SourcePlayerID != 0) {
				p = GetPlayerByIDFromPlayers(data.SourcePlayerID);
				if (p == null) {
					p = GetPlayerByIDFromVehicles(data.SourcePlayerID);
				}
			}
			return new ChatMessage(p, data.Message, data.MessageType, p == World.ClientPlayer) {
				SourceTeam = World.ResolveTeam(data.SourceTeamNum),
			};
		}

		/// <summary>
		/// This only toggles when the camera is scoped, so calling it while unscoped does nothing.
		/// </summary>
		void DeScope() {
			if (World.Camera.IsScoped) {
				ToggleScope_Callback(this, new EventArgs());
			}
		}

		/// <summary>
		/// Returns false when there is no client player instead of dereferencing it.
		/// </summary>
		public bool IsSpectating {
			get {
				if (World.ClientPlayer == null) {
					return false;
				}
				return World.ClientPlayer.IsSpectating;
			}
		}
	}
}

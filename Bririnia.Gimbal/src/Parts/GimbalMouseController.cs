/*
 * Turns mouse input into aiming for the turret mount it sits on. ApplyInputs stores the mouse
 * world position and records that a command arrived. Update, on the game host only, turns that
 * point into a target angle in the mount parent's frame and assigns it to the mount. FunctionA
 * switches the module on and FunctionB off, and DeltaAngle reports the mount's angle difference as
 * read in the last aiming pass.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Runtime.Serialization;

namespace Bririnia.Gimbal.Parts
{
	[Serializable]
	public sealed class GimbalMouseController : BaseSoftwareComponent, IDeserializationCallback
	{
		private static ComponentStaticData Data;
		/// <summary>
		/// These fields are not serialized, so after deserialization no aiming happens until
		/// ApplyInputs runs again.
		/// </summary>
		[NonSerialized]
		private float mDeltaAngle;
		[NonSerialized]
		Vector2 mMouseWorldPos;
		[NonSerialized]
		bool mMouseHasBeenCommanded;

		public GimbalMouseController() { }

		protected override Component GetNewInstance() { return new GimbalMouseController(); }

		protected override void InstantiateMembers()
		{
			base.InstantiateMembers();
		}

		// Actually it doesn't fire - it's a remote control!
		protected override ComponentStaticData ComponentLevelStaticData { get { return Data; } }

		public float DeltaAngle { get { return mDeltaAngle; } }

		/// <summary>
		/// Only a BaseTurretMount parent is accepted; any other parent returns false with a message
		/// for the editor.
		/// </summary>
		public override bool EditorOkayToMount(Component proposedParent, out string msg)
		{
			if (proposedParent is BaseTurretMount)
			{
				msg = "";
				return true;
			}
			else
			{
				msg = "Must be mounted to a Turret Base";
				return false;
			}
		}

		protected override void LoadStaticData()
		{
			Data = new ComponentStaticData(this);
			ComponentLevelStaticData.DisplayName = "Mouse Targeter";
			ComponentLevelStaticData.Description = "When installed on a turret, this module will aim the turret at your mouse reticle. Add a gun to create a mouse aimed turret.\n\nMount this directly to the turret you wish to control.";
			ComponentLevelStaticData.UnitPrice = 110;

			ComponentLevelStaticData.OriginalPhysics = new Physics();
			ComponentLevelStaticData.MaxHitPoints = 2000f;
			ComponentLevelStaticData.OriginalPhysics.Mass = 1f;
			ComponentLevelStaticData.OriginalPhysics.Moment = 4000;
			ComponentLevelStaticData.RadarCrossSection = 0f;
			ComponentLevelStaticData.ForwardAeroFactor = 1;
			ComponentLevelStaticData.SideAeroFactor = 1;
			ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(32, 32);
			ComponentLevelStaticData.NoImage = true;
			base.LoadStaticData();
		}

		public override void ApplyInputs(Microsoft.Xna.Framework.Input.KeyboardState inKeys, BririniaPadState inButtons, Vector2 mouseWorldPosition, MouseState inMouse)
		{
			mMouseWorldPos = mouseWorldPosition;
			// Each input replaces the stored point outright, discarding the drift Update adds
			// between inputs.
			mMouseHasBeenCommanded = true;
			base.ApplyInputs(inKeys, inButtons, mouseWorldPosition, inMouse);
		}

		internal override void VirtualAudit()
		{
			if (!(mParentAttachment is BaseTurretMount))
				GimbalGameManager.ScreenManager.PushNotification(new Notification("Warning: " + this.StaticData.DisplayName + " is not mounted to a gimbal."));

		}

		public override void Update(GameTime gameTime)
		{
			// A and B act as on/off latches: A turns the module on, B turns it off, and if both
			// are set in one frame B wins because it is checked second.
			if (FunctionA)
				Active = true;
			if (FunctionB)
				Active = false;

			if (!Active)
			{
				FunctionA = false;
				FunctionB = false;
				base.Update(gameTime);
				return;
			}

			// The mount is driven only on the host, only after some input has arrived, and only
			// when the parent really is a BaseTurretMount.
			if (World.IsGameHost && mMouseHasBeenCommanded && mParentAttachment is BaseTurretMount)
			{
				BaseTurretMount tur = mParentAttachment as BaseTurretMount;
				tur.AutoReturn = true;

				// Target
				// mMouseWorldPosition is an input from the remote controller
				mMouseWorldPos += ParentAttachment.AbsoluteVelocity * (float)gameTime.ElapsedGameTime.TotalSeconds;

				// tur is actually the turret base here...
				Vector2 toTargetUnit = tur.AbsolutePosition - mMouseWorldPos;
				// The stored point was just advanced by the parent's velocity times the frame
				// time, e.g. (120,0) over 1/60 s adds (2,0), and it keeps accumulating until
				// ApplyInputs overwrites it. A zero difference is skipped, leaving the previous
				// target angle in place.
				if (toTargetUnit.LengthSquared() > 0)
				{
					toTargetUnit = Utility.SafeNormalize(toTargetUnit);
					Vector2 myForward = Vector2.Transform(tur.Physics.Forward, Matrix.CreateRotationZ(tur.AbsoluteAngle));
					myForward = Utility.SafeNormalize(myForward);
				
					float baseAng = 0;
					// Without a parent for the mount, the angle is measured in world space.
					if (tur.ParentAttachment != null) baseAng = tur.ParentAttachment.AbsoluteAngle;

					// The target in the parent attachment's space:
					Vector2 targetAngleDirection = Vector2.Transform(toTargetUnit, Matrix.CreateRotationZ(-baseAng));

					// The angle runs from UnitY to the difference vector after it is rotated into
					// the mount parent's frame, so it is relative to the hull rather than the
					// world.
					float targetAngle = Utility.FindAngleBetweenTwoVectors(Vector2.UnitY, targetAngleDirection);
					mDeltaAngle = tur.DeltaAngle; // for debugging

					// Assert aiming
					tur.TargetAngle = targetAngle;
				}
			}
			base.Update(gameTime);

		}

		public override List<Component> GetControlledComponents()
		{
			// The list holds the parent attachment whatever its type, and holds null when there is
			// none.
			return new List<Component>() { mParentAttachment };
		}


	}
}

/*
 * Provides a software aim assist that predicts where to shoot at the owner vehicle's current best
 * target. While active, each Update looks up the projectile speed for the selected ammo type and
 * appends one predicted intercept point to mRecentTargets. With no target, Update trims that list
 * by one entry per update. DrawHUD averages the stored points and draws a crosshair there, three
 * dots leading from the target, and the ammo name. Update writes the samples and DrawHUD only
 * reads them. Only mProjectileType survives serialization and duplication; textures, font and the
 * sample list are recreated in InstantiateMembers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal.Parts
{
	[Serializable]
	public sealed class GunAimAssist : BaseSoftwareComponent, IDeserializationCallback
	{
		private static ComponentStaticData Data;
		[NonSerialized]
		private const int MaxSamples = 3;

		/// <summary>
		/// Ammo type that drives both the speed lookup and the HUD label. It is serialized and
		/// copied by DuplicateSpecialCharacteristics.
		/// </summary>
		private AmmoType mProjectileType;

		[NonSerialized]
		private List<Vector2> mRecentTargets;
		[NonSerialized]
		private Texture2D mTargetTexture;
		[NonSerialized]
		private Texture2D mDotTexture;
		[NonSerialized]
		private Vector2 mCurrentWorldMousePos;
		[NonSerialized]
		private SpriteFont mAimerFont;
		[NonSerialized]
		private float mTheta = 0;
		[NonSerialized]
		private float mProjectileSpeed;

		public GunAimAssist()
			: base()
		{

		}

		protected override Component GetNewInstance()
		{
			return new GunAimAssist();
		}

		public override void DuplicateSpecialCharacteristics(Component newComponent)
		{
			// The as cast gives null for any other component type, so the copy is skipped. The
			// base copy still runs.
			GunAimAssist gun = newComponent as GunAimAssist;
			if (gun != null)
			{
				gun.mProjectileType = this.mProjectileType;
			}
			base.DuplicateSpecialCharacteristics(newComponent);
		}

		protected override void InstantiateMembers()
		{
			base.InstantiateMembers();
			mTargetTexture = Utility.LoadTexture("gunaim_crosshair");
			mDotTexture = Utility.LoadTexture("gunaim_dot");
			mRecentTargets = new List<Vector2>();
			mAimerFont = Utility.LoadFont("colinsfont");
		}

		protected override ComponentStaticData ComponentLevelStaticData
		{
			get { return Data; }
		}
		protected override void LoadStaticData()
		{
			Data = new ComponentStaticData(this);
			ComponentLevelStaticData.DisplayName = "Robo-Sight";
			ComponentLevelStaticData.Description = "The Robo-Sight will provide automatic target cueing based on the relative velocity of your target and your ammunition type. Reliable aiming has never been easier.";
			ComponentLevelStaticData.UnitPrice = 130;
			ComponentLevelStaticData.RequiredRank = PlayerRank.Commander;


			ComponentLevelStaticData.OriginalPhysics = new Physics();
			ComponentLevelStaticData.MaxHitPoints = 5;
			ComponentLevelStaticData.OriginalPhysics.Mass = 1f;
			ComponentLevelStaticData.OriginalPhysics.Moment = 4000f;
			ComponentLevelStaticData.RadarCrossSection = 0.00f;
			ComponentLevelStaticData.ForwardAeroFactor = 1f;
			ComponentLevelStaticData.SideAeroFactor = 1f;
			ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(64 / 2, 64 / 2);
			ComponentLevelStaticData.NoImage = true;
			base.LoadStaticData();

		}

		public AmmoType ProjectileType
		{
			get { return mProjectileType; }
			set { mProjectileType = value; }
		}

		public override void DrawHUD(SpriteBatch spriteBatch, Camera camera, Vector2 mouse)
		{
			base.DrawHUD(spriteBatch, camera, mouse);

			// Stores the mouse position mapped into world space through the inverted camera
			// transform.
			mCurrentWorldMousePos = Vector2.Transform(mouse, camera.GetInvertedCameraTransform(0));
			// Draws only if the parent attachment exists and is alive, the best target exists and
			// belongs to another team, and at least one sample has been collected.
			if (this.mParentAttachment != null && this.mParentAttachment.Alive && this.OwnerVehicle.CurrentBestTarget != null && this.OwnerVehicle.CurrentBestTarget.OwnerPlayer.Team != this.OwnerPlayer.Team && this.mRecentTargets.Count > 0)
			{
				Vector2 suggestedTarget = Vector2.Zero;
				foreach (Vector2 past in this.mRecentTargets)
				{
					suggestedTarget += past;
				}
				// Averaging the samples smooths frame-to-frame jitter in the prediction. The
				// list is not empty here, as the check above requires at least one sample.
				suggestedTarget = suggestedTarget / (float)this.mRecentTargets.Count;
				{
					float scale = 1;
					// The target and the averaged aim point go through the same camera transform,
					// so the dots and crosshair line up in screen space.
					Vector2 targetScreenPos = Vector2.Transform(this.OwnerVehicle.CurrentBestTarget.AbsolutePosition, camera.GetCameraTransform(0));
					{
						Vector2 aimScreenPos = Vector2.Transform(suggestedTarget, camera.GetCameraTransform(0));
						Color grey = GimbalGameManager.ClientOptions.HUDColor.Brighten(0.5f);
						// The dots sit at 25%, 50% and 75% of the way from the target to the aim
						// point, centered on their texture. Target (100,100) and aim (200,100)
						// give dots at x = 125, 150 and 175.
						spriteBatch.Draw(this.mDotTexture, Utility.Lerp(targetScreenPos, aimScreenPos, 0.25f).Snap(), null, grey, 0, new Vector2(this.mDotTexture.Width / 2, this.mDotTexture.Height / 2), scale, SpriteEffects.None, 0);
						spriteBatch.Draw(this.mDotTexture, Utility.Lerp(targetScreenPos, aimScreenPos, 0.50f).Snap(), null, grey, 0, new Vector2(this.mDotTexture.Width / 2, this.mDotTexture.Height / 2), scale, SpriteEffects.None, 0);
						spriteBatch.Draw(this.mDotTexture, Utility.Lerp(targetScreenPos, aimScreenPos, 0.75f).Snap(), null, grey, 0, new Vector2(this.mDotTexture.Width / 2, this.mDotTexture.Height / 2), scale, SpriteEffects.None, 0);
						spriteBatch.Draw(this.mTargetTexture, aimScreenPos.Snap(), null, grey, 0, new Vector2(this.mTargetTexture.Width / 2, this.mTargetTexture.Height / 2), scale, SpriteEffects.None, 0);
						// The label is drawn 11 pixels right and 5 down from the crosshair center.
						spriteBatch.DrawString(this.mAimerFont, AmmoManager.GetAmmoDisplayName(this.mProjectileType), aimScreenPos.Snap() + new Vector2(11, 5), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
					}
				}
			}
		}

		/// <summary>
		/// Writes the result to mProjectileSpeed, which the trajectory call reads, so it must run
		/// first each update. Bombs and mines use half of this component's own absolute speed; for
		/// example, a speed of 400 gives 200. Unlisted types get 100000, the same as EnergyCharge.
		/// </summary>
		private void CalculateProjectileSpeed()
		{
			switch (this.mProjectileType)
			{
				case AmmoType.AirBurst:
					mProjectileSpeed = 3120;
					break;
				case AmmoType.Bullet38mm:
					mProjectileSpeed = 2960;
					break;
				case AmmoType.Bullet41mm:
					mProjectileSpeed = 3280;
					break;
				case AmmoType.EnergyCharge:
					mProjectileSpeed = 100000;
					break;
				case AmmoType.Flak:
					mProjectileSpeed = 1984;
					break;
				case AmmoType.PacketCharge:
					mProjectileSpeed = 1280;
					break;
				case AmmoType.Shell120mm:
					mProjectileSpeed = 3280;
					break;
				case AmmoType.Shell50mm:
					mProjectileSpeed = 3440;
					break;
				case AmmoType.RailShot:
					mProjectileSpeed = 17600;
					break;
				case AmmoType.SmallBurst:
					mProjectileSpeed = 2880;
					break;
				case AmmoType.LightMissile:
					mProjectileSpeed = 5000;
					break;
				case AmmoType.LRMissile:
					mProjectileSpeed = 5000;
					break;
				case AmmoType.Torpedo:
					mProjectileSpeed = 800;
					break;
				case AmmoType.Bomb:
					mProjectileSpeed = this.AbsoluteVelocity.Length() / 2;
					break;
				case AmmoType.Mine:
					mProjectileSpeed = this.AbsoluteVelocity.Length() / 2;
					break;
				default:
					mProjectileSpeed = 100000;
					break;
			}
		}

		public override void Update(GameTime gameTime)
		{
			// FunctionA latches the assist on. FunctionB is checked afterwards, so if both are set
			// in the same update, the assist ends up off.
			if (this.FunctionA)
			{
				this.Active = true;
			}
			if (this.FunctionB)
			{
				this.Active = false;
				this.FunctionA = false;
				this.FunctionB = false;
			}
			// While inactive, both flags are cleared every update so a press does not carry over.
			// Stored samples are left as they are.
			if (!this.Active)
			{
				this.FunctionA = false;
				this.FunctionB = false;
				base.Update(gameTime);
				return;
			}

			mTheta += (float)gameTime.ElapsedGameTime.TotalSeconds * 1;
			// Trace: at Count 3 nothing is removed and the add makes 4; at Count 4 one is removed
			// and the add restores 4.
			if (mRecentTargets.Count > MaxSamples)
			{
				mRecentTargets.RemoveAt(0);
			}
			Component target = this.OwnerVehicle.CurrentBestTarget;
			if (target == null)
			{
				// Without a target, one sample is dropped per update, so the HUD marker fades out
				// over a few frames instead of vanishing at once.
				if (mRecentTargets.Count > 0)
				{
					mRecentTargets.RemoveAt(0);
				}
				base.Update(gameTime);
				return;
			}
			this.CalculateProjectileSpeed();
			// Prediction inputs are the parent attachment's position, this component's absolute
			// velocity, the target's physics position and velocity, and the looked-up speed. The
			// constant 0.1f / 0.02f evaluates to 5.
			mRecentTargets.Add(DeadReckoing.CalculateTrajectory(this.mParentAttachment.AbsolutePosition, this.AbsoluteVelocity, target.Physics.Position, target.Physics.Velocity, this.mProjectileSpeed, float.MaxValue, 0.1f / 0.02f, 250));



			base.Update(gameTime);
		}

		public override List<Component> GetControlledComponents()
		{
			// Returns a new empty list: this component drives no others.
			return new List<Component>();
		}
	}
}

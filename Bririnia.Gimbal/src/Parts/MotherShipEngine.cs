/*
 * A thruster part for the mothership. It swaps in a cubic spooler when members are created, fills
 * one static stats record shared by every instance, and sets full thrust on initialize. Each
 * update while alive, it tints a glowing nozzle decal with the team trail colour and fades it with
 * output.
 */
using System;
using System.Runtime.Serialization;
using Bririnia.Gimbal;
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal.Parts
{
	///<summary>Represents a mothership engine</summary>
	[System.Serializable]
	public sealed class MothershipEngine : BaseThruster, IDeserializationCallback
	{
		// Constructors
		/// <summary>Makes a new mothership engine</summary>
		public MothershipEngine() : base() { }
		public MothershipEngine(Vector2 inPos) : base(inPos) { }
		protected override Component GetNewInstance()
		{
			return new MothershipEngine();
		}


		//Special
		protected override void InstantiateMembers()
		{
			base.InstantiateMembers();
			// The spooler is created after the base members, so it replaces whatever the base set.
			mSpooler = new CubicSpooler(0.65f,0.55f,true);
		}
		private const float MaxThrust = 400000;
		private static ComponentStaticData Data;
		[System.NonSerialized]
		private BaseDecal mNozzleGlow;
		protected override ComponentStaticData ComponentLevelStaticData{get{return Data;}}
		public override void Initialize()
		{
			base.Initialize();
			// This is set after base.Initialize, so the 400000 value is what remains in place.
			mThrust = MaxThrust;
		}
		public override void VirtualBuildDecals()
		{
			// Update reads mNozzleGlow while the engine is alive, so decals must be built before
			// that.
			mNozzleGlow = new BaseDecal(-30, 0f, "mothership_nozzleglow");
			mNozzleGlow.IsGlowy = true;
			AddGlowyDecalToThis(mNozzleGlow);
		}
		protected override void LoadStaticData()
		{
			Data = new ComponentStaticData(this);
			ComponentLevelStaticData.OriginalPhysics = new Physics();
			
			ComponentLevelStaticData.DisplayName = "Mothership Engine";
			ComponentLevelStaticData.Description = "This only goes on the mothership.";
			ComponentLevelStaticData.DescFunctionA = "Forward";
			ComponentLevelStaticData.DescFunctionB = "Reverse";
			ComponentLevelStaticData.UnitPrice = 9999;
			// This rounds to 6400.
			ComponentLevelStaticData.EditorThrust = (int)Math.Round(6400.000303983688);
			ComponentLevelStaticData.MaxHitPoints = 1400f;
			ComponentLevelStaticData.OriginalPhysics.Mass = 60;
			ComponentLevelStaticData.OriginalPhysics.Moment = 240000f;
			ComponentLevelStaticData.MaxFuel = 0f;
			ComponentLevelStaticData.RadarCrossSection = 0.2f;
			ComponentLevelStaticData.ForwardAeroFactor = 13f;
			ComponentLevelStaticData.SideAeroFactor = 13f;
			
			
			ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(24, 24);
			ComponentLevelStaticData.NoImage = true;
			// The base load runs last, after every field above has been filled in.
			base.LoadStaticData();
		}
		public override void Update(GameTime gameTime)
		{
			if(!Alive)
			{
				// A dead engine clears both inputs before the base update runs.
				FunctionA = false;
				FunctionB = false;
				base.Update(gameTime);
				return;
			}
			mNozzleGlow.Color = this.OwnerPlayer.Team.GetColor(TeamColorType.TrailStartColor);
			// With AbsOutput 0, alpha equals ThrustSpriteFollowAngleFactor; higher output raises
			// it, capped at 1.
			mNozzleGlow.Alpha = MathHelper.Clamp((this.AbsOutput+ThrustSpriteFollowAngleFactor), ThrustSpriteFollowAngleFactor, 1f);
			base.Update(gameTime);
		}
	}
}

/*
 * Defines the square platform airframe part. It fills one static ComponentStaticData shared by
 * every Platform7 with a name, a price, a Commodore rank requirement, hit points, a fixed mass and
 * moment, radar and drag factors, and an image center of mass, then loads its texture.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
namespace Bririnia.Gimbal.Parts
{
	[Serializable()]
	public sealed class Platform7 : Component
	{
		static ComponentStaticData Data;

		public Platform7() {}
		
		public Platform7(Vector2 inPos) : base(inPos) {}

		public Platform7(Vector2 inPos, float inAng) : base(inPos, inAng) {}

		protected override Component GetNewInstance ()
		{
			// Gives the base class a blank instance of this exact type.
			return new Platform7();
		}
			
		protected override ComponentStaticData ComponentLevelStaticData {
			get { return Data; }
		}
		
		protected override void LoadStaticData ()
		{
			// Assigned first because ComponentLevelStaticData reads it back; the base
			// LoadStaticData runs last, after the texture is loaded.
			Data = new ComponentStaticData(this);
			
			ComponentLevelStaticData.DisplayName = "Square Platform";
			ComponentLevelStaticData.Description = "Use platforms to expand your airframe.";
			
			ComponentLevelStaticData.UnitPrice = 46;
			ComponentLevelStaticData.RequiredRank = PlayerRank.Commodore;
			
			ComponentLevelStaticData.OriginalPhysics = new Physics();
			ComponentLevelStaticData.MaxHitPoints = 70;
			ComponentLevelStaticData.OriginalPhysics.Mass = 22;
			ComponentLevelStaticData.OriginalPhysics.Moment = 96000;
			ComponentLevelStaticData.RadarCrossSection = 0.5f;
			ComponentLevelStaticData.ForwardAeroFactor = 6;
			ComponentLevelStaticData.SideAeroFactor = 6;
			
			ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(31.5f, 31.5f);
			
			LoadBaseTexture("platform_seven");
			
			base.LoadStaticData();
		}
	}
}

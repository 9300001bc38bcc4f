/*
 * Defines the truss part, a light Commodore-rank piece with fixed mass 3 and moment 48000, 16 hit
 * points, and low radar and drag values. All Truss1 objects share one static data block.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
namespace Bririnia.Gimbal.Parts
{
	[Serializable()]
	public sealed class Truss1 : Component
	{
		static ComponentStaticData Data;

		public Truss1() {}
		
		public Truss1(Vector2 inPos) : base(inPos) {}

		public Truss1(Vector2 inPos, float inAng) : base(inPos, inAng) {}

		protected override Component GetNewInstance ()
		{
			// Blank instance of this type for the base class.
			return new Truss1();
		}
			
		protected override ComponentStaticData ComponentLevelStaticData {
			get { return Data; }
		}
		
		protected override void LoadStaticData ()
		{
			// Must be set before the property assignments below read it back through
			// ComponentLevelStaticData.
			Data = new ComponentStaticData(this);
			
			ComponentLevelStaticData.DisplayName = "Truss";
			ComponentLevelStaticData.Description = "Use trusses as a lightweight way to place equipment farther outboard.";
			
			ComponentLevelStaticData.UnitPrice = 38;
			ComponentLevelStaticData.RequiredRank = PlayerRank.Commodore;
			
			ComponentLevelStaticData.OriginalPhysics = new Physics();
			ComponentLevelStaticData.MaxHitPoints = 16;
			ComponentLevelStaticData.OriginalPhysics.Mass = 3;
			ComponentLevelStaticData.OriginalPhysics.Moment = 48000;
			ComponentLevelStaticData.RadarCrossSection = 0.1f;
			ComponentLevelStaticData.ForwardAeroFactor = 2;
			ComponentLevelStaticData.SideAeroFactor = 2;
			
			ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(32, 38);
			
			LoadBaseTexture("truss_one");
			
			// Base setup runs after the texture is loaded and all values are set.
			base.LoadStaticData();
		}
	}
}

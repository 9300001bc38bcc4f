/*
 * Defines a relict half-circle hull piece with very high hit points and drag, tripled scale, and
 * TooHugeToCollide set. All instances share one static data block.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Bririnia.Gimbal.Parts
{
	[Serializable()]
	public sealed class RelictCircleHalf : Component
	{
		static ComponentStaticData Data;
		
		public RelictCircleHalf() {}
		
		public RelictCircleHalf(Vector2 inPos) : base(inPos) {}
		
		protected override Component GetNewInstance ()
		{
			// Fresh instance of this exact type for the base class.
			return new RelictCircleHalf();
		}

		protected override ComponentStaticData ComponentLevelStaticData {
			get { return Data; }
		}
		
		protected override void LoadStaticData ()
		{
			// Assigned before the property writes below, which all read it.
			Data = new ComponentStaticData(this);
			
			ComponentLevelStaticData.DisplayName = "Relict";
			ComponentLevelStaticData.Description = "";
			
			ComponentLevelStaticData.UnitPrice = 1;
			
			ComponentLevelStaticData.OriginalPhysics = new Physics();
			ComponentLevelStaticData.MaxHitPoints = 20000f;
			ComponentLevelStaticData.RadarCrossSection = 3f;
			ComponentLevelStaticData.ForwardAeroFactor = 100;
			ComponentLevelStaticData.SideAeroFactor = 100;
			ComponentLevelStaticData.TooHugeToCollide = true;
			
			ComponentLevelStaticData.Scale = 3;
			ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(256f, 62f);
			ComponentLevelStaticData.FireEffectFrequency = 1000000f;
			
			LoadBaseTexture("rel_circles_half");
			
			// Mass and moment are never set explicitly; DeriveMassAndMomentFromImage runs last,
			// after these densities, the texture and the base setup are in place.
			ComponentLevelStaticData.Density = 2f;
			ComponentLevelStaticData.MomentDensity = 1f;
			
			base.LoadStaticData();
			DeriveMassAndMomentFromImage();
		}

	}
}

/*
 * Defines a relict wing piece set up like the half-circle relict but bigger. It has 100000 hit
 * points, drag factors of 300, image center (1208, 174), scale 3 and TooHugeToCollide set.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Bririnia.Gimbal.Parts
{
	[Serializable()]
	public sealed class RelictWing1 : Component
	{
		static ComponentStaticData Data;
		
		public RelictWing1() {}
		
		public RelictWing1(Vector2 inPos) : base(inPos) {}
		
		protected override Component GetNewInstance ()
		{
			// Blank copy of this type for the base class.
			return new RelictWing1();
		}

		protected override ComponentStaticData ComponentLevelStaticData {
			get { return Data; }
		}
		
		protected override void LoadStaticData ()
		{
			// Set first, since every ComponentLevelStaticData line reads this field.
			Data = new ComponentStaticData(this);
			
			ComponentLevelStaticData.DisplayName = "Relict";
			ComponentLevelStaticData.Description = "";
			
			ComponentLevelStaticData.UnitPrice = 1;
			
			ComponentLevelStaticData.OriginalPhysics = new Physics();
			ComponentLevelStaticData.MaxHitPoints = 100000f;
			ComponentLevelStaticData.RadarCrossSection = 3f;
			ComponentLevelStaticData.ForwardAeroFactor = 300;
			ComponentLevelStaticData.SideAeroFactor = 300;
			ComponentLevelStaticData.TooHugeToCollide = true;
			
                        ComponentLevelStaticData.Scale = 3;
			ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(1208f, 174f);
			ComponentLevelStaticData.FireEffectFrequency = 1000000f;
			
			LoadBaseTexture("rel_wing_1");
			
			// Mass and moment aren't assigned here; they are left to DeriveMassAndMomentFromImage,
			// called last once these densities and the texture are set.
			ComponentLevelStaticData.Density = 2f;
			ComponentLevelStaticData.MomentDensity = 1f;
			
			base.LoadStaticData();
			DeriveMassAndMomentFromImage();
		}

	}
}

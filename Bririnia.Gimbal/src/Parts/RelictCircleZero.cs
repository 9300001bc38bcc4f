/*
 * Defines two large relict pieces, a circle and a medium square, that follow one pattern. Each
 * class fills its own static ComponentStaticData once, with huge hit points, a threefold scale and
 * TooHugeToCollide set. Neither sets Mass or Moment on OriginalPhysics. Instead both end with
 * DeriveMassAndMomentFromImage, after Density and MomentDensity are set and base.LoadStaticData
 * has run.
 */
using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal.Parts
{
	[Serializable]
	public sealed class RelictCircleZero : Component
	{
		static ComponentStaticData Data;

		public RelictCircleZero() : base() { }
		public RelictCircleZero(Vector2 inPos) : base(inPos) { }

		protected override Component GetNewInstance()
		{
			return new RelictCircleZero();
		}

		protected override ComponentStaticData ComponentLevelStaticData
		{
			get
			{
				return RelictCircleZero.Data;
			}
		}

		protected override void LoadStaticData()
		{
			// Assigned before anything else, because ComponentLevelStaticData returns this field
			// and every setting below goes through it.
			RelictCircleZero.Data = new ComponentStaticData(this);

			ComponentLevelStaticData.DisplayName = "Relict";
			ComponentLevelStaticData.Description = "";
			ComponentLevelStaticData.UnitPrice = 1;
			ComponentLevelStaticData.OriginalPhysics = new Physics();
			
			ComponentLevelStaticData.MaxHitPoints = 100000f;
			ComponentLevelStaticData.RadarCrossSection = 3.0f;
			ComponentLevelStaticData.ForwardAeroFactor = 100f;
			ComponentLevelStaticData.SideAeroFactor = 100f;
			ComponentLevelStaticData.TooHugeToCollide = true;
			ComponentLevelStaticData.Scale = 3;

			// The centre of mass is given in image coordinates: 256,256 here and 192,192 for the
			// square.
			ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(256f, 256f);
			ComponentLevelStaticData.FireEffectFrequency = 1000000f;

			LoadBaseTexture("rel_circles_zero");


			ComponentLevelStaticData.Density = 2;
			ComponentLevelStaticData.MomentDensity = 1;

			base.LoadStaticData();

			// Runs last, after the texture is loaded and the base class has processed the static
			// data.
			DeriveMassAndMomentFromImage();
		}
	}

	[Serializable]
	public sealed class RelictSquareMedium : Component
	{
		static ComponentStaticData Data;

		public RelictSquareMedium() : base() { }
		public RelictSquareMedium(Vector2 inPos) : base(inPos) { }

		protected override Component GetNewInstance()
		{
			return new RelictSquareMedium();
		}

		protected override ComponentStaticData ComponentLevelStaticData
		{
			get
			{
				return RelictSquareMedium.Data;
			}
		}

		protected override void LoadStaticData()
		{
			// Same order as the circle: Data comes first, since ComponentLevelStaticData reads it.
			RelictSquareMedium.Data = new ComponentStaticData(this);

			ComponentLevelStaticData.DisplayName = "Relict";
			ComponentLevelStaticData.Description = "";
			ComponentLevelStaticData.UnitPrice = 1;
			ComponentLevelStaticData.OriginalPhysics = new Physics();
			
			// Half the circle's hit points; the other combat and aero settings match it.
			ComponentLevelStaticData.MaxHitPoints = 50000f;
			ComponentLevelStaticData.RadarCrossSection = 3.0f;
			ComponentLevelStaticData.ForwardAeroFactor = 100f;
			ComponentLevelStaticData.SideAeroFactor = 100f;
			ComponentLevelStaticData.TooHugeToCollide = true;
			ComponentLevelStaticData.Scale = 3;

			ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(192f, 192f);
			ComponentLevelStaticData.FireEffectFrequency = 1000000f;

			LoadBaseTexture("rel_square_medium");

			ComponentLevelStaticData.Density = 2;
			ComponentLevelStaticData.MomentDensity = 1;

			base.LoadStaticData();

			DeriveMassAndMomentFromImage();
		}
	}
}

/*
 * Defines a very large, tough, non-colliding triangular component. All of its settings live in one
 * static ComponentStaticData shared by every instance, filled in by LoadStaticData. No mass or
 * moment is set directly; they come from DeriveMassAndMomentFromImage.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal.Parts
{
	[Serializable]
	public sealed class RelictTriangleBig : Component
	{
		private static ComponentStaticData Data;

		public RelictTriangleBig()
		{
		}

		public RelictTriangleBig(Vector2 inPos)
			: base(inPos)
		{
		}

		protected override Component GetNewInstance()
		{
			return new RelictTriangleBig();
		}

		protected override ComponentStaticData ComponentLevelStaticData
		{
			get { return Data; }
		}

		protected override void LoadStaticData()
		{
			Data = new ComponentStaticData(this);
			ComponentLevelStaticData.DisplayName = "Relict";
			ComponentLevelStaticData.Description = "";
			ComponentLevelStaticData.UnitPrice = 1;
			ComponentLevelStaticData.OriginalPhysics = new Physics();
			ComponentLevelStaticData.MaxHitPoints = 120000f;
			ComponentLevelStaticData.RadarCrossSection = 3f;
			ComponentLevelStaticData.ForwardAeroFactor = 100f;
			ComponentLevelStaticData.SideAeroFactor = 100f;
			ComponentLevelStaticData.TooHugeToCollide = true;
			ComponentLevelStaticData.Scale = 3;
			// Places the centre of mass at half of 2048 and 2560, which is (1024, 1280).
			ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(2048 / 2, 2560 / 2);
			ComponentLevelStaticData.FireEffectFrequency = 1000000;
			LoadBaseTexture("rel_triangle_big");
			ComponentLevelStaticData.Density = 2;
			ComponentLevelStaticData.MomentDensity = 1;
			base.LoadStaticData();
			// Runs last, after the texture and densities are set and the base setup is done.
			DeriveMassAndMomentFromImage();
		}
	}
}

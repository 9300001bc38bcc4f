using System;

using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal.Parts
{
	[Serializable]
	public sealed class RelictAmeobaFour : Component
	{
		#region Variables

		private static ComponentStaticData Data;

		#endregion
		#region Construction

		public RelictAmeobaFour()
		{
		}

		public RelictAmeobaFour(Vector2 inPos)
			: base(inPos)
		{
		}

		protected override Component GetNewInstance()
		{
			return new RelictAmeobaFour();
		}

		#endregion
		#region Base Class Methods

		protected override ComponentStaticData ComponentLevelStaticData
		{
			get
			{
				return Data;
			}
		}

		/// <summary>
		/// This method is overriden for all derived classes. This faster than caching calling GetType() and
		/// storing it in a Hashtable.
		/// The structure of this data classes in very uniform; the top of this method is always the same.
		/// </summary>
		protected override void LoadStaticData()
		{
			// Data must be assigned before any ComponentLevelStaticData access below, because that
			// property only returns this static field.
			Data = new ComponentStaticData(this); // All ComponentStaticData objects are identical initially

			// Default Data
			ComponentLevelStaticData.DisplayName = "Relict";
			ComponentLevelStaticData.Description = "";

			// Taken Out Of The Store:
			ComponentLevelStaticData.UnitPrice = 1;

			ComponentLevelStaticData.OriginalPhysics = new Physics();

			ComponentLevelStaticData.MaxHitPoints = 100000;

			ComponentLevelStaticData.RadarCrossSection = 3;

			ComponentLevelStaticData.ForwardAeroFactor = 100;
			ComponentLevelStaticData.SideAeroFactor = 100;
			ComponentLevelStaticData.TooHugeToCollide = true;
			ComponentLevelStaticData.Scale = 3;

			ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(450, 530); 
			ComponentLevelStaticData.FireEffectFrequency = 1000000f;
			LoadBaseTexture("rel_ameoba_4");
			ComponentLevelStaticData.Density = 2f;
			ComponentLevelStaticData.MomentDensity = 1f;
			base.LoadStaticData();
			// No Mass or Moment is set here; they are left to DeriveMassAndMomentFromImage, which
			// runs last, after Density, MomentDensity and the texture are set and
			// base.LoadStaticData has run.
			DeriveMassAndMomentFromImage();
		}

		#endregion
	}
}

using System;
using Microsoft.Xna.Framework;


namespace Bririnia.Gimbal.Parts
{
	[Serializable]
	public sealed class Gib2 : Component
	{
		#region Variables

		private static ComponentStaticData Data;

		#endregion
		#region Construction

		public Gib2()
		{
		}

		public Gib2(Vector2 inPos)
			: base(inPos)
		{
		}

        public Gib2(Vector2 inPos, float inAng)
            : base(inPos, inAng)
        {
        }

		protected override Component GetNewInstance()
		{
			return new Gib2();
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
			// Data must be assigned first, because every ComponentLevelStaticData access below
			// reads this static field.
			Data = new ComponentStaticData(this); // All ComponentStaticData objects are identical initially

			// Default Data
			ComponentLevelStaticData.DisplayName = "Gib";
			ComponentLevelStaticData.Description = "";

			// Taken Out Of The Store:
			ComponentLevelStaticData.UnitPrice = 1;

			ComponentLevelStaticData.OriginalPhysics = new Physics();

			ComponentLevelStaticData.MaxHitPoints = 20;
            // Mass and Moment are fixed numbers here rather than derived from the image, so
            // replacing the Gib2 texture leaves the physics unchanged.
            ComponentLevelStaticData.OriginalPhysics.Mass = 20;
            ComponentLevelStaticData.OriginalPhysics.Moment = 80000;
			ComponentLevelStaticData.RadarCrossSection = 0;

			ComponentLevelStaticData.ForwardAeroFactor = 4;
			ComponentLevelStaticData.SideAeroFactor = 4;

			ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(16, 16);
			LoadBaseTexture("Gib2");
			base.LoadStaticData();
		}

		#endregion
	}
}

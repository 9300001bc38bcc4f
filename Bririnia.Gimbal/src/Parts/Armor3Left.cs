using System;
using Microsoft.Xna.Framework;


namespace Bririnia.Gimbal.Parts
{
	[Serializable]
	public sealed class Armor3Left : Component
	{
		#region Variables

		private static ComponentStaticData Data;

		#endregion
		#region Construction

		public Armor3Left()
		{
		}

		public Armor3Left(Vector2 inPos)
			: base(inPos)
		{
		}

        public Armor3Left(Vector2 inPos, float inAng)
            : base(inPos, inAng)
        {
        }

		protected override Component GetNewInstance()
		{
			// Uses the parameterless constructor, so the new instance carries no position or
			// angle.
			return new Armor3Left();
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
			ComponentLevelStaticData.DisplayName = "Type-M Ceramic Armor";
			ComponentLevelStaticData.Description = "Mount armor to the exterior of your vehicle for enhanced survivability, at cost of maneuverability.";

			// Taken Out Of The Store:
			ComponentLevelStaticData.UnitPrice = 130;
			ComponentLevelStaticData.RequiredRank = PlayerRank.Commodore;

			ComponentLevelStaticData.OriginalPhysics = new Physics();

			ComponentLevelStaticData.MaxHitPoints = 520;
			ComponentLevelStaticData.OriginalPhysics.Mass = 40;
			// Mass and Moment are fixed here rather than derived from the image, so the texture
			// does not change them.
			ComponentLevelStaticData.OriginalPhysics.Moment = 240000;

			ComponentLevelStaticData.RadarCrossSection = 0.6f;

			ComponentLevelStaticData.ForwardAeroFactor = 10;
			ComponentLevelStaticData.SideAeroFactor = 10;
			ComponentLevelStaticData.AblationFactor = 0.5f;

			ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(43, 32);

			LoadBaseTexture("armor_3_left");

			// base.LoadStaticData runs last, after every field is set and the texture is loaded,
			// as in the other parts.
			base.LoadStaticData();
		}

		#endregion
	}
}

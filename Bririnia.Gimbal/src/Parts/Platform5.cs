/*
 * Point platform airframe part with no behaviour of its own. It exists to supply shared static
 * data: name, description, price, rank requirement, hit points, mass, moment, radar and aero
 * factors, image centre of mass and texture. The base Component reads these values through
 * ComponentLevelStaticData.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal.Parts
{
	[Serializable]
	public sealed class Platform5 : Component
	{
		/// <summary>
		/// Static, so one record is shared by every Platform5 and is replaced each time
		/// LoadStaticData runs.
		/// </summary>
		private static ComponentStaticData Data;

		public Platform5()
		{
		}
		public Platform5( Vector2 inPos )
			: base( inPos )
		{
		}
		public Platform5( Vector2 inPos, float inAng )
			: base( inPos, inAng )
		{
		}

		protected override Component GetNewInstance()
		{
			return new Platform5();
		}

		protected override ComponentStaticData ComponentLevelStaticData
		{
			get
			{
				return Data;
			}
		}

		protected override void LoadStaticData()
		{
			// Assigned before any setter below, since they all write through
			// ComponentLevelStaticData.
			Data = new ComponentStaticData( this );
			ComponentLevelStaticData.DisplayName = "Point Platform";
			ComponentLevelStaticData.Description = "Use platforms to expand your airframe.";

			ComponentLevelStaticData.UnitPrice = 36;
			ComponentLevelStaticData.RequiredRank = PlayerRank.Commander;

			ComponentLevelStaticData.OriginalPhysics = new Physics();
			ComponentLevelStaticData.MaxHitPoints = 35;
			ComponentLevelStaticData.OriginalPhysics.Mass = 14;
			ComponentLevelStaticData.OriginalPhysics.Moment = 104000;
			ComponentLevelStaticData.RadarCrossSection = 0.3f;
			ComponentLevelStaticData.ForwardAeroFactor = 3.0f;
			ComponentLevelStaticData.SideAeroFactor = 3.0f;
			ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2( 31.5f, 35 );
			
			LoadBaseTexture( "platform_five" );

			base.LoadStaticData();
		}
	}
}

/*
 * Left wing platform part that only carries data. Its LoadStaticData fills the record shared by
 * all instances with display text, price, rank, hit points, mass, moment, radar and aero factors,
 * image centre of mass and texture; the base class reads it through ComponentLevelStaticData.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal.Parts
{
	[Serializable]
	public sealed class Wing1Left : Component
	{
		/// <summary>
		/// Static: every Wing1Left reads the same record, and each LoadStaticData call replaces it.
		/// </summary>
		private static ComponentStaticData Data;

		public Wing1Left()
		{
		}

		public Wing1Left( Vector2 inPos )
			: base( inPos )
		{
		}

		public Wing1Left( Vector2 inPos, float inAng )
			: base( inPos, inAng )
		{
		}

		protected override Component GetNewInstance()
		{
			return new Wing1Left();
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
			// Assigned before the setters, which all reach it through ComponentLevelStaticData.
			Data = new ComponentStaticData( this );
			ComponentLevelStaticData.DisplayName = "Wing Platform";
			ComponentLevelStaticData.Description = "Use platforms to expand your airframe.";
			ComponentLevelStaticData.UnitPrice = 90;
			ComponentLevelStaticData.RequiredRank = PlayerRank.Captain;

			ComponentLevelStaticData.OriginalPhysics = new Physics();
			ComponentLevelStaticData.MaxHitPoints = 90;
			ComponentLevelStaticData.OriginalPhysics.Mass = 24;
			ComponentLevelStaticData.OriginalPhysics.Moment = 240000;
			ComponentLevelStaticData.RadarCrossSection = 0.7f;
			ComponentLevelStaticData.ForwardAeroFactor = 5.0f;
			ComponentLevelStaticData.SideAeroFactor = 5.0f;
			ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2( 78, 35 );


			LoadBaseTexture( "wing_big_left" );

			base.LoadStaticData();
		}
	}
}

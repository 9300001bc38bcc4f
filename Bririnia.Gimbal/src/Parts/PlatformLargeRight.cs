/*
 * Large right-hand platform part defined only by data. LoadStaticData builds the static record
 * that every instance shares, setting display text, cost, rank, hit points, mass, moment, radar
 * and aero factors, image centre of mass and texture, then hands off to the base class.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal.Parts
{
	[Serializable]
	public sealed class PlatformLargeRight : Component
	{
		/// <summary>
		/// Single record for all PlatformLargeRight instances; ComponentLevelStaticData returns it
		/// to the base class.
		/// </summary>
		private static ComponentStaticData Data;

		public PlatformLargeRight()
		{
		}

		public PlatformLargeRight( Vector2 inPos )
			: base( inPos )
		{
		}

		public PlatformLargeRight( Vector2 inPos, float inAng )
			: base( inPos, inAng )
		{
		}

		protected override Component GetNewInstance()
		{
			return new PlatformLargeRight();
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
			// Must come first: every later setter writes through ComponentLevelStaticData, which
			// returns this field.
			Data = new ComponentStaticData( this );
			ComponentLevelStaticData.DisplayName = "Platform Type W";
			ComponentLevelStaticData.Description = "Use platforms to expand your airframe.";
			ComponentLevelStaticData.UnitPrice = 120;
			ComponentLevelStaticData.RequiredRank = PlayerRank.Captain;

			ComponentLevelStaticData.OriginalPhysics = new Physics();
			ComponentLevelStaticData.MaxHitPoints = 140;
			ComponentLevelStaticData.OriginalPhysics.Mass = 50;
			ComponentLevelStaticData.OriginalPhysics.Moment = 360000;
			ComponentLevelStaticData.RadarCrossSection = 0.9f;
			ComponentLevelStaticData.ForwardAeroFactor = 8.0f;
			ComponentLevelStaticData.SideAeroFactor = 8.0f;
			ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2( 21, 61 );

			LoadBaseTexture( "platform_large_right" );

			base.LoadStaticData();
		}
	}
}

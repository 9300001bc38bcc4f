/*
 * Defines a small debris component whose per-type settings live in one static ComponentStaticData
 * shared by every Gib4. LoadStaticData fills that object with name, price, hit points, mass,
 * moment, aero factors and texture, then calls the base implementation. GetNewInstance returns a
 * fresh, empty Gib4 to the base class.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal.Parts
{
	[Serializable]
	public sealed class Gib4 : Component
	{
		private static ComponentStaticData Data;
		
		public Gib4()
		{
		}
		
		public Gib4(Vector2 inPos) : base(inPos)
		{
		}
		
		public Gib4(Vector2 inPos, float inAng) : base(inPos, inAng)
		{
		}

        protected override Component GetNewInstance()
		{
			return new Gib4();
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
			// Data must be assigned first, because the lines below reach it through
			// ComponentLevelStaticData, which returns Data.
			Data = new ComponentStaticData(this);

			ComponentLevelStaticData.DisplayName = "Gib";
			ComponentLevelStaticData.Description = "";
			ComponentLevelStaticData.UnitPrice = 1;
			ComponentLevelStaticData.OriginalPhysics = new Physics();
			ComponentLevelStaticData.MaxHitPoints = 20;
			ComponentLevelStaticData.OriginalPhysics.Mass = 20;
			// The moment is the mass times 4000, so 20 × 4000 = 80000.
			ComponentLevelStaticData.OriginalPhysics.Moment = 20 * 4000;
			ComponentLevelStaticData.RadarCrossSection = 0;
			ComponentLevelStaticData.ForwardAeroFactor = 4;
			ComponentLevelStaticData.SideAeroFactor = 4;
			ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(16, 16);
			LoadBaseTexture("Gib4");

            // The base call comes last, after every field and the texture are set.
            base.LoadStaticData();
        }
	}
}

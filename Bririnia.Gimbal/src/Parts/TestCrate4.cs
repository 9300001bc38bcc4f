/*
 * Defines a large test crate that can be shot, with fixed hit points, drag, radar signature and
 * fire-effect frequency, flagged as too huge to collide. Its mass and moment come from its image,
 * and FunctionA destroys it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal.Parts
{
	[Serializable]
	public sealed class TestCrate4 : Component
	{
		private static ComponentStaticData Data;
		public TestCrate4() { }
		public TestCrate4(Vector2 inPos) : base(inPos) { }

		protected override Component GetNewInstance() { return new TestCrate4(); }

		protected override ComponentStaticData ComponentLevelStaticData { get { return Data; } }
		protected override void LoadStaticData()
		{
			// Data must be assigned first, because every ComponentLevelStaticData access below
			// reads it.
			Data = new ComponentStaticData(this);
			ComponentLevelStaticData.DisplayName = "Test Crate 4";
			ComponentLevelStaticData.Description = "You can shoot it if you want.";
			ComponentLevelStaticData.UnitPrice = 2500;

			ComponentLevelStaticData.OriginalPhysics = new Physics();
			ComponentLevelStaticData.MaxHitPoints = 2400f;
			ComponentLevelStaticData.RadarCrossSection = 40f;
			ComponentLevelStaticData.ForwardAeroFactor = 1000f;
			ComponentLevelStaticData.SideAeroFactor = 500f;
			ComponentLevelStaticData.TooHugeToCollide = true;
			ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(512, 256);
			ComponentLevelStaticData.FireEffectFrequency = 20000;
			
			LoadBaseTexture("testcrate_for");
			base.LoadStaticData();

			// Mass and moment are not set above; they are derived from the loaded image after the
			// base setup has run.
			DeriveMassAndMomentFromImage();
		}

		public override void Update(GameTime gameTime)
		{
			// Destroy is called before the base update on every frame FunctionA is held.
			if (FunctionA)
				Destroy();
			base.Update(gameTime);
		}
		
	}
}

/*
 * Defines a large relict body as a Component whose instances all share one static data block.
 * LoadStaticData fills that block with fixed display, hit point, radar and aerodynamic values,
 * marks the body too huge to collide, loads its texture and densities, and then derives mass and
 * moment from the image.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal.Parts
{
    /// <summary>
    /// Relict that's almost as big as the big small gray planet.
    /// </summary>
	[System.Serializable()]
	public sealed class RelictAmeobaOne : Component
	{
        /// <summary>
        /// Static, so every RelictAmeobaOne shares it; ComponentLevelStaticData returns it, and it
        /// stays null until LoadStaticData assigns it.
        /// </summary>
        private static ComponentStaticData Data;

		public RelictAmeobaOne()
		{}

        public RelictAmeobaOne(Vector2 inPos)
			: base(inPos)
		{ }

		protected override Component GetNewInstance()
		{
			return new RelictAmeobaOne();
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

            ComponentLevelStaticData.MaxHitPoints = 100000f;

            ComponentLevelStaticData.RadarCrossSection = 3f;

            ComponentLevelStaticData.ForwardAeroFactor = 100f;
            ComponentLevelStaticData.SideAeroFactor = 100f;

            ComponentLevelStaticData.TooHugeToCollide = true;

            ComponentLevelStaticData.Scale = 3f;

            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(238f, 263f);
            ComponentLevelStaticData.FireEffectFrequency = 1000000f;

            LoadBaseTexture("rel_ameoba_1");

            ComponentLevelStaticData.Density = 2f;
            ComponentLevelStaticData.MomentDensity = 1f;

            // Mass and moment are not given as numbers here, unlike the hit points; they come from
            // the image call below, after the texture and density values have been set.
            base.LoadStaticData();

            DeriveMassAndMomentFromImage();
        }
	}
}

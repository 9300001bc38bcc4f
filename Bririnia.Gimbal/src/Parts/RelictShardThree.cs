/*
 * Defines a relict shard body as a Component whose instances all share one static data block.
 * LoadStaticData fills it like RelictAmeobaOne does, but with scale 4, no explicit image center of
 * mass and its own texture, then derives mass and moment from the image.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal.Parts
{
    /// <summary>
    /// Some relict shards are much longer than others, indicating that perhaps
    /// such larger shards existed before a relict pair impact.
    /// </summary>
	[System.Serializable()]
	public sealed class RelictShardThree : Component
	{
        /// <summary>
        /// Static, so every RelictShardThree shares it; ComponentLevelStaticData returns it, and it
        /// stays null until LoadStaticData assigns it.
        /// </summary>
        private static ComponentStaticData Data;

		public RelictShardThree()
		{}

        public RelictShardThree(Vector2 inPos)
			: base(inPos)
		{ }

		protected override Component GetNewInstance()
		{
			return new RelictShardThree();
		}

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }

        protected override void LoadStaticData()
        {
            // Data is created first because every ComponentLevelStaticData line below writes
            // through the property that returns it.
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

            ComponentLevelStaticData.Scale = 4f;

            ComponentLevelStaticData.FireEffectFrequency = 1000000f;

            LoadBaseTexture("rel_shard_3");

            ComponentLevelStaticData.Density = 2f;
            ComponentLevelStaticData.MomentDensity = 1f;

            base.LoadStaticData();

            DeriveMassAndMomentFromImage();
        }
	}
}

/*
 * Defines a buildable span part whose per-type settings live in one static ComponentStaticData
 * shared by every instance. LoadStaticData fills that object with text, price, rank, hit points,
 * physics and aero values, loads the texture, and only then calls the base version.
 */
using System;


namespace Bririnia.Gimbal.Parts
{
    [System.Serializable()]
    public sealed class Platform4 : Component
    {
        /// <summary>
        /// Shared by all Platform4 instances and null until LoadStaticData assigns it.
        /// </summary>
        private static ComponentStaticData Data;


		public Platform4()
		{ }

		public Platform4(Microsoft.Xna.Framework.Vector2 inPos)
            : base(inPos)
        { }

        public Platform4(Microsoft.Xna.Framework.Vector2 inPos, float inAng)
            : base(inPos, inAng)
        { }

        protected override Component GetNewInstance()
        { return new Platform4(); }


        protected override ComponentStaticData ComponentLevelStaticData { get { return Data; } }

        protected override void LoadStaticData()
        {
            // ComponentLevelStaticData returns Data, so this must run before any of the writes
            // below.
            Data = new ComponentStaticData(this);

            this.ComponentLevelStaticData.DisplayName = "Span";
            this.ComponentLevelStaticData.Description = "Use spans to expand your airframe.";

			// Physics is created here so that Mass, Moment and ImageCenterOfMass below have an
			// object to write into.
			this.ComponentLevelStaticData.OriginalPhysics = new Physics();

            this.ComponentLevelStaticData.UnitPrice = 60;
            this.ComponentLevelStaticData.RequiredRank = PlayerRank.Commodore;
            this.ComponentLevelStaticData.MaxHitPoints = 90f;
            this.ComponentLevelStaticData.OriginalPhysics.Mass = 24f;
            this.ComponentLevelStaticData.OriginalPhysics.Moment = 200000f;
            this.ComponentLevelStaticData.RadarCrossSection = 0.6f;
			this.ComponentLevelStaticData.ForwardAeroFactor = 8f;
			this.ComponentLevelStaticData.SideAeroFactor = 8f;

            this.ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Microsoft.Xna.Framework.Vector2(32f,
                63.5f);


            LoadBaseTexture("platform_for");

            // Runs last, after the texture and every value above are set.
            base.LoadStaticData();
        }
    }
}

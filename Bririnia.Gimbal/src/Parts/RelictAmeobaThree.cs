/*
 * Defines a large scenery part whose settings live in one static ComponentStaticData.
 * LoadStaticData sets very high hit points and drag, marks it too large to collide and scales it
 * by 3, then sets Density and MomentDensity. Mass and moment are not set directly; after the base
 * call, DeriveMassAndMomentFromImage computes them.
 */
using System;


namespace Bririnia.Gimbal.Parts
{
    [System.Serializable()]
    public sealed class RelictAmeobaThree : Component
    {
        private static ComponentStaticData Data;

		public RelictAmeobaThree()
		{ }

		public RelictAmeobaThree(Microsoft.Xna.Framework.Vector2 inPos)
            : base(inPos)
        { }

        protected override Component GetNewInstance()
        { return new RelictAmeobaThree(); }


        protected override ComponentStaticData ComponentLevelStaticData { get { return Data; } }

        protected override void LoadStaticData()
        {
            // Must come first, because ComponentLevelStaticData returns Data.
            Data = new ComponentStaticData(this);

            this.ComponentLevelStaticData.DisplayName = "Relict";
            this.ComponentLevelStaticData.Description = "";

			this.ComponentLevelStaticData.OriginalPhysics = new Physics();

            this.ComponentLevelStaticData.UnitPrice = 1;
            this.ComponentLevelStaticData.MaxHitPoints = 100000f;
            this.ComponentLevelStaticData.RadarCrossSection = 3f;
			this.ComponentLevelStaticData.ForwardAeroFactor = 100f;
			this.ComponentLevelStaticData.SideAeroFactor = 100f;
            // Marked too large to take part in collisions.
            this.ComponentLevelStaticData.TooHugeToCollide = true;
            this.ComponentLevelStaticData.Scale = 3f;

            this.ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Microsoft.Xna.Framework.Vector2(442f,
                476f);

            // Set very high for the fire effect, unlike the other values in this part.
            this.ComponentLevelStaticData.FireEffectFrequency = 1000000f;

            LoadBaseTexture("rel_ameoba_3");

            // These two values feed DeriveMassAndMomentFromImage below in place of set Mass and
            // Moment.
            this.ComponentLevelStaticData.Density = 2f;
            this.ComponentLevelStaticData.MomentDensity = 1f;

            base.LoadStaticData();

            // Called after base.LoadStaticData, with the texture and densities already in place.
            DeriveMassAndMomentFromImage();

        }
    }
}

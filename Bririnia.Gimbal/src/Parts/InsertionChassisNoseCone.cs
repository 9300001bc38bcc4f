using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal.Parts
{
    #region "InsertionChassisNoseCone"

    /// <summary>
    /// A non-purchasable nose cone that shows a glow and a mach wave and blocks the vehicle's
    /// control inputs while it is present.
    /// </summary>
    [Serializable]
    public sealed class InsertionChassisNoseCone : Component
    {
        public InsertionChassisNoseCone()
        {
        }
        public InsertionChassisNoseCone(Vector2 inPos)
            : base(inPos)
        {
        }



        /// <summary>
        /// The base decals are built first, then the mach wave and a non-wandering glow flare at
        /// the part's center.
        /// </summary>
        public override void VirtualBuildDecals()
        {
            base.VirtualBuildDecals();
            MachWave mw = new MachWave(new Vector2(0, -2));
            AddDecalToThis(mw);
            // The flare fades from a warm yellow to a fully transparent orange.
            Spark flare = new Spark(new Vector2(0f, 0), "insertionchassis_glow", 6f, new Color(255, 238, 145, 170), new Color(174, 94, 0, 0));
            flare.Scale = 1;
            flare.WanderOn = false;
            AddGlowyShortLivedDecalToThis(flare);
        }
        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            base.Update(gameTime);
        }



        /// <summary>
        /// This is used by the auto-assignment system to assign and activate this component to new empty instances
        /// of vehicles.  This should not have any weapons on it, because that would mess up important security
        /// measures with the auto-assignment and weapons control.
        /// </summary>
        /// <returns>An empty instance of a new component of this type.</returns>
        protected override Component GetNewInstance()
        {
            return new InsertionChassisNoseCone();
        }

        /// <summary>
        /// Static data shared by all nose cone instances, set once in LoadStaticData.
        /// </summary>
        static ComponentStaticData Data;
        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }
        /// <summary>
        /// Always true, so any vehicle carrying this part has its inputs blocked.
        /// </summary>
        public override bool BlockInputs
        {
            get { return true; }
        }
        protected override void LoadStaticData()
        {
            // Must be assigned before the setters below, which reach it through
            // ComponentLevelStaticData.
            Data = new ComponentStaticData(this);

            ComponentLevelStaticData.DisplayName = "Insertion Chassis Nose Cone";
            ComponentLevelStaticData.Description = ""; //Not for sale.
            ComponentLevelStaticData.UnitPrice = 1; //Not for sale.

            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.MaxHitPoints = 2400;
            ComponentLevelStaticData.OriginalPhysics.Mass = 100;
            ComponentLevelStaticData.OriginalPhysics.Moment = 480000;
            ComponentLevelStaticData.RadarCrossSection = .7f;
            ComponentLevelStaticData.ForwardAeroFactor = 1;
            ComponentLevelStaticData.SideAeroFactor = 1;

            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(64, 64); // Image center of mass is different from vehicle center of mass;
            // Much larger than the 300 default used by other parts.
            ComponentLevelStaticData.FireEffectFrequency = 500000;


            LoadBaseTexture("insertionchassis_nosecone");
            base.LoadStaticData();
        }
    }

    #endregion
}

/*
 * Defines the insertion chassis hinge part in the same pattern as the other parts shown. Its
 * constructors pass an optional position and angle to the base, and LoadStaticData fills one
 * static data block that every instance shares and reads back through ComponentLevelStaticData.
 */
using System;
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class InsertionChassisHinge : Component
    {
        //==========================================================================================================
        // Static Data
        //==========================================================================================================
        static ComponentStaticData Data;

        public InsertionChassisHinge()
            : base()
        { }
        public InsertionChassisHinge(Vector2 inPos)
            : base(inPos)
        { }
        public InsertionChassisHinge(Vector2 inPos, float inAng)
            : base(inPos, inAng)
        { }

        protected override Component GetNewInstance()
        {
            return new InsertionChassisHinge();
        }

        /// <summary>
        /// Adds nothing to the base step, which it only forwards to.
        /// </summary>
        protected override void InstantiateMembers()
        {
            base.InstantiateMembers();
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }

        protected override void LoadStaticData()
        {
            // Assigned before the lines below, which all reach it through the
            // ComponentLevelStaticData getter; OriginalPhysics must likewise exist before its Mass
            // and Moment are set.
            Data = new ComponentStaticData(this);

            ComponentLevelStaticData.DisplayName = "Insertion Chassis Hinge";
            // The description is empty and the unit price is 1.
            ComponentLevelStaticData.Description = "";
            ComponentLevelStaticData.UnitPrice = 1;
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.MaxHitPoints = 800;
            ComponentLevelStaticData.OriginalPhysics.Mass = 5;
            ComponentLevelStaticData.OriginalPhysics.Moment = 12000;
            ComponentLevelStaticData.RadarCrossSection = .03f;
            ComponentLevelStaticData.ForwardAeroFactor = 1;
            ComponentLevelStaticData.SideAeroFactor = 1;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(16.0f, 16.0f);
            ComponentLevelStaticData.FireEffectFrequency = 500000;
            

            LoadBaseTexture("gimbal_wun");

            // The base step runs last, after the fields and texture are set.
            base.LoadStaticData();
        }
    }
}

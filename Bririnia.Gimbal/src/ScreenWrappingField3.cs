namespace Bririnia.Gimbal
{
    using System.Collections.Generic;

    using Microsoft.Xna.Framework;

    /// <summary>
    /// A square field of decals that wraps around as the camera moves
    /// </summary>
    public sealed class ScreenWrappingField3
    {
        private World mWorld;
        private List<BaseDecal> mObjects;
        private float mSize;
        private int mTesselateStartX;
        private int mTesselateEndX;
        private int mTesselateStartY;
        private int mTesselateEndY;

        public ScreenWrappingField3(World world, float size)
        {
            mObjects = new List<BaseDecal>();
            mSize = size;
            mWorld = world;

            // The tessellation zone is square, matching the field size.
            TesselateDims = new Vector2(size, size);
        }

        public void RegisterObjectInField(BaseDecal item)
        {
            mObjects.Add(item);
            item.On = true;
            // assign this particle a random position on this field
            item.Physics.Position = new Vector2(Utility.Random.Next_f(0.0f, mSize), Utility.Random.Next_f(0.0f, mSize));
        }

        public float Size
        {
            get { return mSize; }
        }

        /// <summary>
        /// The four zone coordinates, see below
        /// </summary>
        public int TesselateStartX
        {
            get { return mTesselateStartX; }
            private set { mTesselateStartX = value; }
        }
        public int TesselateEndX
        {
            get { return mTesselateEndX; }
            private set { mTesselateEndX = value; }
        }
        public int TesselateStartY
        {
            get { return mTesselateStartY; }
            private set { mTesselateStartY = value; }
        }
        public int TesselateEndY
        {
            get { return mTesselateEndY; }
            private set { mTesselateEndY = value; }
        }

        /// <summary>
        /// The dimensions of this tesselation zone
        /// </summary>
        public Vector2 TesselateDims { get; private set; }

        /// <summary>
        /// Updates the particles in this field. This assumes that all particles in this field are to either be drawn or
        /// are supposed to drift around within this field. Dead particles will no longer be in the field so we dont care.
        /// </summary>
        internal void Update(GameTime gameTime)
        {
            Vector2 gimbalCenter = mWorld.Camera.ApparentPosition;

            // Zone bounds are recomputed every frame from the camera and written straight into the
            // backing fields.
            Utility.GetZone(mSize, mWorld.Camera.ApparentPosition, mWorld.Camera.ScreenRadiusInWorldTerms, 0.0f, mWorld.Camera.Z, out mTesselateStartX, out mTesselateEndX, out mTesselateStartY, out mTesselateEndY);

            foreach (BaseDecal item in mObjects)
            {
                // Wrapping keeps drifting particles within the field's square of side mSize.
                item.Physics.Position = Utility.VectorWrap(item.Physics.Position, mSize);
            }
        }
    }
}

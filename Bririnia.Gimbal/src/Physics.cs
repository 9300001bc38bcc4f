using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal
{
    #region Physics Class
    /// <summary>
    /// Implements 2D Rigid Body Physics.
    /// </summary>
    [Serializable]
    public sealed class Physics : IHandSerialized
    {
        /// <summary>
        /// Writes the position and angle to the stream.
        /// </summary>
        /// <param name="s"></param>
        public void HandSerialize(System.IO.Stream s)
        {
            Utility.StreamWrite(mPosition, s);
            Utility.StreamWrite(mAngle, s);
        }
        /// <summary>
        /// Reads the position and angle from the stream.
        /// </summary>
        /// <param name="s"></param>
        public void HandDeserialize(System.IO.Stream s)
        {
            mPosition = Utility.StreamReadVector2(s);
            mAngle = Utility.StreamReadFloat(s);
        }

        /// <summary>
        /// Returns true if the two objects are within the specified distance of each other.
        /// </summary>
        /// <param name="A"></param>
        /// <param name="B"></param>
        /// <param name="distance"></param>
        /// <returns></returns>
        public static bool DistanceCollisionCheck(Physics A, Physics B, float distance)
        {
            if ((A.Position - B.Position).Length() < distance)
                return true;

            return false;
        }
        /// <summary>
        /// Returns true if the point B is within the specified distance of A.
        /// </summary>
        /// <param name="A"></param>
        /// <param name="B"></param>
        /// <param name="distance"></param>
        /// <returns></returns>
        public static bool DistanceCollisionCheck(Vector2 A, Vector2 B, float distance)
        {
            if ((A-B).Length() < distance)
                return true;

            return false;
        }
        // Used for detailed texture-to-texture collisions.

        /// <summary>
        /// Checks if A's OUTLINE is intersecting B's filled shape. Useful to check if a ball has collided with a star, for example.
        /// </summary>
        /// <param name="transformA"></param>
        /// <param name="dimsB"></param>
        /// <param name="dataA"></param>
        /// <param name="transformB"></param>
        /// <param name="dimsA"></param>
        /// <param name="dataB"></param>
        /// <returns></returns>
        public static bool IntersectPixelsOutlineToShape2(Matrix transformA, int widthA, int heightA, Vector2 comA, float innerRadiusA, List<Coord> dataA, Matrix transformB, int widthB, int heightB, Vector2 comB, float innerRadiusB, bool[] dataB, out Vector2 contactPoint)
        {
            if ((dataA == null) || (dataB == null))
            {
                contactPoint = Vector2.Zero;
                return false;
            }

            // Maps A's local pixel space into B's local pixel space, so each outline pixel of A
            // can be looked up directly in B's mask.
            Matrix transformAToB = transformA * Matrix.Invert(transformB);
            float widthOfB = widthB;
            float heightOfB = heightB;
            // Moving one pixel along A's X or Y axis moves by these vectors in B's space, so each
            // outline pixel is found by adding steps instead of doing a full matrix transform.
            Vector2 xStep = Vector2.TransformNormal(Vector2.UnitX, transformAToB);
            Vector2 yStep = Vector2.TransformNormal(Vector2.UnitY, transformAToB);
            // This is A's local origin as seen in B's space. The outline pixels are offset from
            // here.
            Vector2 positionInB = Vector2.Transform(Vector2.Zero, transformAToB);

            Vector2 tempPositionInB;
            int row;
            int column;

            // startY and endY clamp a band around A's centre of mass to [0, heightA]. The outline
            // loop below never reads them, so every Coord in dataA is tested.
            int startY = (int)(comA.Y - innerRadiusA - 1);
            if (startY < 0)
                startY = 0;
            int endY = (int)(comA.Y + innerRadiusA + 1);
            if (endY > heightA)
                endY = heightA;

            int contacts = 0;
            contactPoint = Vector2.Zero;

            // dataA holds only outline pixels, so the cost grows with the outline length rather
            // than with A's area. X is used as the column step and Y as the row step.
            foreach (Coord testCoord in dataA)
            {
                row = testCoord.X;
                column = testCoord.Y;
                {
                    tempPositionInB = positionInB + xStep * row + yStep * column;
                    // Points that fall outside B's bitmap are skipped, so an outline that only
                    // partly overlaps B never indexes dataB out of range.
                    if (0f <= tempPositionInB.X && tempPositionInB.X < widthOfB &&
                        0f <= tempPositionInB.Y && tempPositionInB.Y < heightOfB)
                    {
                        // dataB is row-major: index = x + y * widthB. With widthB = 32, the pixel
                        // (3, 2) is at 67.
                        if (dataB[(int)tempPositionInB.X + (int)tempPositionInB.Y * widthB])
                        {
                            contacts++;
                            float W = 1f;
                            float k = (float)(contacts - 1.0f);
                            // Running mean of the world-space hit points. With W = 1 and k = n - 1
                            // this is (p + mean * (n - 1)) / n. For hits at (0,0) and (4,2) the
                            // result is (2,1).
                            contactPoint = (Vector2.Transform(new Vector2(tempPositionInB.X,tempPositionInB.Y),transformB) * W + contactPoint * k) / (float)contacts;
                        }
                    }
                }
            }

            // contactPoint is only meaningful when this returns true. On no contact it is always
            // zero.
            if (contacts == 0)
            {
                contactPoint = Vector2.Zero;
                return false;
            }

            return true;
        }

        /// <summary>
        /// True if you'd like to use the clock time method for applying dt.
        /// </summary>
        public bool UseClockTime
        {
            get { return this.mUseClockTime; }
            set { this.mUseClockTime = value; }
        }

        // used for terrain texture collision

        /// <summary>
        /// Returns true if the pixel at 'testCoord' is set in the data.
        /// </summary>
        /// <param name="widthA"></param>
        /// <param name="heightA"></param>
        /// <param name="data"></param>
        /// <param name="testCoord"></param>
        /// <returns></returns>
        public static bool IntersectPixels(int widthA, int heightA, bool[] data, Coord testCoord)
        {
            if (data == null)
                return false;

            int row = (int)testCoord.X;
            int column = (int)testCoord.Y;
            // Coordinates outside the bitmap count as empty rather than throwing.
            if (row < 0 || row >= widthA || column < 0 || column >= heightA)
                return false;

            if (data[row + column * widthA])
                return true;

            return false;
        }

        /// <summary>
        /// Returns true if the world point lies on a set pixel of A.
        /// </summary>
        /// <param name="transformA"></param>
        /// <param name="widthA"></param>
        /// <param name="heightA"></param>
        /// <param name="comA"></param>
        /// <param name="dataA"></param>
        /// <param name="pointB"></param>
        /// <returns></returns>
        public static bool IntersectPixels(Matrix transformA, int widthA, int heightA, Vector2 comA, bool[] dataA, Vector2 pointB)
        {
            if (dataA == null)
                return false;

            // Moves the world point into A's pixel space. The cast to int below truncates toward
            // zero, so -0.5 becomes row 0 and still counts as inside.
            Matrix inverse = Matrix.Invert(transformA);
            Vector2 localPos = Vector2.Transform(pointB,inverse);

            int row = (int)localPos.X;
            int column = (int)localPos.Y;
            if (row >= 0 && row < widthA && column >= 0 && column < heightA)
            {
                if (dataA[row + column * widthA])
                    return true;
            }
            return false;
        }

        /// <summary>
        /// First pass check to see if the object is close enough to the point to hit. If this check fails, a normal terrain collision check shouldn't be done on the specified point.
        /// </summary>
        /// <param name="A"></param>
        /// <param name="point"></param>
        /// <param name="distance"></param>
        /// <returns></returns>
        public static bool FirstPassCollisionCheck(Physics A, Vector2 point, float distance)
        {
            if ((A.Position - point).Length() < distance)
                return true;

            return false;
        }

        /// <summary>
        /// Inputs me as moving you as static. Asks, "How fast am I approaching him?".
        /// </summary>
        /// <param name="me"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        public static float ClosingSpeed(Physics me, Vector2 targetPos)
        {
            Vector2 direction = targetPos - me.Position;
            // SafeNormalize is used because the two positions can coincide, which gives a zero
            // direction.
            direction = Utility.SafeNormalize(direction);

            return Vector2.Dot(me.Velocity, direction);
        }
        public static float ClosingSpeed(Physics me, Physics target)
        {
            Vector2 direction = target.Position - me.Position;
            direction = Utility.SafeNormalize(direction);

            float mySpeed = Vector2.Dot(me.Velocity, direction);
            Vector2 opposite = direction * -1;
            float theirSpeed = Vector2.Dot(target.Velocity, opposite);

            return mySpeed + theirSpeed;
        }

        /// <summary>
        /// All physics members are initialized to zero.
        /// </summary>
        public Physics()
        {
            // Mass and Moment start at 1, not 0. The Apply* methods ignore input when mass or
            // moment is at or below zero.
            mPosition = new Vector2();
            mVelocity = new Vector2();
            mAcceleration = new Vector2();
            mLastAcceleration = new Vector2();
            mMass = 1;
            mMoment = 1;
            mAngle = 0;
            mAngularVelocity = 0;
            mAngularAcceleration = 0;
            mAcceleration = Vector2.Zero;
            mLastAcceleration = Vector2.Zero;
            // Forward points up the screen (negative Y), which is the direction at angle 0.
            mForward = Vector2.UnitY * -1;
        }

        /// <summary>
        /// Position set to input, all other values initialized to zero.
        /// </summary>
        /// <param name="inVect"></param>
        public Physics(Vector2 inVect)
        {
            // This constructor leaves velocity, angle and the angular terms at their default of
            // zero, but sets Mass and Moment to 1 like the other constructor.
            this.mPosition = inVect;
            this.mForward = Vector2.UnitY * -1;
            this.mAcceleration = Vector2.Zero;
            this.mLastAcceleration = Vector2.Zero;
            mMass = 1;
            mMoment = 1;
        }

        /// <summary>
        /// Creates a copy of the object passed in.
        /// </summary>
        /// <param name="obj"></param>
        public Physics(Physics inObj)
        {
            // Z, UseClockTime, LastPosition and the pending translation are not copied.
            this.Mass = inObj.Mass;
            this.Moment = inObj.Moment;
            this.mForward = inObj.mForward;
            // The fields are written directly rather than through the Position setter, which would
            // also overwrite LastPosition.
            this.mPosition = inObj.Position;
            this.mVelocity = inObj.Velocity;
            this.ImageCenterOfMass = inObj.ImageCenterOfMass;
            this.CoMAdjustment = inObj.CoMAdjustment;
            this.mAngle = inObj.Angle;
            this.AngularVelocity = inObj.AngularVelocity;
            this.mAcceleration = inObj.mAcceleration;
            this.mLastAcceleration = inObj.mLastAcceleration;
            this.mLastAngularAcceleration = inObj.mLastAngularAcceleration;
        }

        /// <summary>
        /// Returns the 2D vector that describes the position in X and Y.
        /// </summary>
        public Vector2 Position { get { return mPosition; }
            set 
            { 
                this.mPosition = value;
                // Setting Position also resets LastPosition, so ApparentVelocity becomes zero
                // after a teleport.
                this.mLastPosition = value;
            }
        }
        /// <summary>
        /// In Backwards Step mode, this is the last physics position.
        /// </summary>
        public Vector2 LastPosition
        {
            get { return this.mLastPosition; }
            set { this.mLastPosition = value; }
        }
        /// <summary>
        /// Calculated in Backwards Step Mode as the difference in current and last position.
        /// NOT very useful in forwards step mode.
        /// </summary>
        public Vector2 ApparentVelocity
        {
            // Last minus current, so this points opposite to the direction of motion in forward
            // stepping.
            get { return (this.mLastPosition - this.mPosition); }
        }
        /// <summary>
        /// Returns the X value of the Position member.
        /// </summary>
        public float X
        {
            get { return this.mPosition.X; }
            set { this.mPosition.X = value; }
        }
        /// <summary>
        /// Returns the Y value of the Position member.
        /// </summary>
        public float Y
        {
            get { return this.mPosition.Y; }
            set { this.mPosition.Y = value; }
        }
        /// <summary>
        /// Used for rendering Z order. Doesn't affect physics at all.
        /// </summary>
        public float Z
        {
            get { return this.mZ; }
            set { this.mZ = value; }
        }
        /// <summary>
        /// Returns the Forward member, the direction the physics object points when it has a zero angle. There should never be a need to modify Forward from game logic.
        /// </summary>
        public Vector2 Forward
        {
            get { return this.mForward; }
        }
        /// <summary>
        /// Returns the CenterOfMass of the associated image, should sometimes be equal to the amount that was passed into the associated ImageManager's SetTexture function.
        /// </summary>
        public Vector2 ImageCenterOfMass
        {
            get { return this.mCenterOfMass; }
            set { this.mCenterOfMass = value; }
        }
        /// <summary>
        /// CoMAdjustment is an internal value that is supposed to describe the amount in pixels the CoM was adjusted from the top left corner. You shouldn't need to use this, but maybe it could be set from the Editor somehow?
        /// </summary>
        public Vector2 CoMAdjustment
        {
            get { return this.mCoMAdjustment; }
            set { this.mCoMAdjustment = value; }
        }
        /// <summary>
        /// Returns the angle of the object in radians.
        /// </summary>
        public float Angle
        {
            get { return this.mAngle; }
            set { this.mAngle = value; }
        }
        /// <summary>
        /// The last known accleration of the object.
        /// </summary>
        public Vector2 LastKnownAcceleration
        {
            get
            {
                return this.mLastAcceleration;
            }
            set
            {
                mLastAcceleration = value;
            }
        }
        /// <summary>
        /// The last known angular acceleration of the object.
        /// </summary>
        public float LastKnownAngularAcceleration
        {
            get
            {
                return this.mLastAngularAcceleration;
            }
            set
            {
                this.mLastAngularAcceleration = value;
            }
        }
        /// <summary>
        /// Returns the combination of Forward vector transformed by the angle member.
        /// </summary>
        public Vector2 Direction
        {
            get { return Vector2.Transform(Forward, Matrix.CreateRotationZ(Angle)); }
        }
        /// <summary>
        /// Returns the AngularVelocity member in radians per second.
        /// </summary>
        public float AngularVelocity
        {
            get { return this.mAngularVelocity; }
            set { this.mAngularVelocity = value; }
        }
        /// <summary>
        /// Returns velocity member, the vector that describes the objects velocity in pixels per second.
        /// </summary>
        public Vector2 Velocity
        {
            get { return this.mVelocity; }
            set { this.mVelocity = value; }
        }
        /// <summary>
        /// Returns the vector describing the acceleration of the object in pixels per second squared.
        /// </summary>
        public Vector2 Acceleration
        {
            get { return this.mAcceleration; }
            set { this.mAcceleration = value; }
        }
        /// <summary>
        /// Returns the objects current angular acceleration in radians per second squared.
        /// </summary>
        public float AngularAcceleration
        {
            get { return this.mAngularAcceleration; }
            set { this.mAngularAcceleration = value; }
        }
        /// <summary>
        /// Returns the magnitude of the velocity vector.
        /// </summary>
        public float Speed
        {
            get { return this.mVelocity.Length(); }
        }
        /// <summary>
        /// Returns the Mass of the object.
        /// </summary>
        public float Mass
        {
            get { return this.mMass; }
            set { this.mMass = value; }
        }
        /// <summary>
        /// Returns the moment (difficulty to turn) of the object.
        /// </summary>
        public float Moment
        {
            get { return this.mMoment; }
            set { this.mMoment = value; }
        }
        /// <summary>
        /// Adds to the next frame update. Useful for simultaneous forces.
        /// </summary>
        /// <param name="impulse"></param>
        /// <param name="offset">Offset from centroid.</param>
        public void ApplyImpulseForceUntilNextFrameUpdate(Vector2 impulse, Vector2 offset)
        {
            if (mMass <= 0)
                return;

            // Accumulates until Step runs, then Step zeroes it. Several calls in one frame
            // therefore add up.
            mAcceleration += impulse / mMass;

            float inducedAngularAcceleration = 0f;
            if (offset != Vector2.Zero)
            {
                // The Z part of offset x impulse is the 2D torque, offset.X * impulse.Y - offset.Y
                // * impulse.X, divided by the moment.
                inducedAngularAcceleration = Vector3.Cross(new Vector3(offset, 0), new Vector3(impulse, 0)).Z / mMoment;
                mAngularAcceleration += inducedAngularAcceleration;
            }
        }

        public void ApplyInstantaneousTranslation(Vector2 translation)
        {
            // Added to the position once in the next Step and then cleared. It does not change
            // velocity.
            mPendingTranslation += translation;
        }
        /// <summary>
        /// Adds to the next frame update. Useful for simultaneous torques.
        /// </summary>
        /// <param name="torque"></param>
        public void ApplyTorqueUntilNextFrameUpdate(float torque)
        {
            if (mMoment <= 0)
                return;

            mAngularAcceleration += torque / mMoment;
        }
        /// <summary>
        /// Apply a torque to the object immediately.
        /// </summary>
        /// <param name="torque"></param>
        public void ApplyInstantaneousTorque(float torque)
        {
            if (mMoment <= 0)
                return;

            mAngularVelocity += torque / mMoment;
        }
        /// <summary>
        /// Applies the specified impulse force to the object's velocity member.
        /// </summary>
        /// <param name="impulse">Impulse.</param>
        /// <param name="offset">Offset from CoM.</param>
        public void ApplyInstantaneousImpulse(Vector2 impulse, Vector2 offset)
        {
            if (mMass <= 0)
                return;

            mVelocity += impulse / mMass;

            float inducedAngularVelocity = 0f;
            if (offset != Vector2.Zero)
            {
                inducedAngularVelocity = Vector3.Cross(new Vector3(offset, 0), new Vector3(impulse, 0)).Z / mMoment;
                mAngularVelocity += inducedAngularVelocity;
            }
        }

        /// <summary>
        /// Advances position, velocity and angle by one frame.
        /// </summary>
        /// <param name="gameTime"></param>
        public void Step(GameTime gameTime)
        {
            // Scaled by Camera.TimeMultiplier so slow-motion affects the physics too.
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds * Camera.TimeMultiplier;

            // A long frame is capped at 0.2 s so that integration errors do not compound during
            // slowdown.
            if (dt > MaxDeltaTimeStep)
                dt = MaxDeltaTimeStep;

            Vector2 newVelocity = mVelocity + mAcceleration * dt;
            Vector2 downrange = newVelocity;
            downrange = Utility.SafeNormalize(downrange);

            // Only the part of acceleration along the new direction of motion is compared with
            // MaxAccel. When over the cap, the whole vector is rescaled to MaxAccel and the new
            // velocity is recomputed.
            if (Vector2.Dot(mAcceleration, downrange) > MaxAccel)
            {
                mAcceleration = Utility.SafeNormalize(mAcceleration);
                mAcceleration *= MaxAccel;
                newVelocity = mVelocity + mAcceleration * dt;
            }

            // LastPosition is captured before moving, so ApparentVelocity reflects this step.
            mLastPosition = mPosition;
            // Uses the old velocity with the half-a-t-squared term: x += v*dt + a*dt^2/2.
            mPosition += mVelocity * dt + mAcceleration * (dt * dt) / 2;
            if (mPendingTranslation != Vector2.Zero)
            {
                mPosition += mPendingTranslation;
                mPendingTranslation = Vector2.Zero;
            }
            // The velocity is updated only after the position, so the position used the old
            // velocity.
            mVelocity = newVelocity;

            mAngle += mAngularVelocity * dt + mAngularAcceleration * (dt * dt) / 2;
            mAngularVelocity += mAngularAcceleration * dt;

            // The last accelerations are kept for queries before the forces are cleared for the
            // next frame.
            mLastAcceleration = mAcceleration;
            mLastAngularAcceleration = mAngularAcceleration;

            // Forces act only for one frame. Callers must reapply them every frame.
            mAcceleration = Vector2.Zero;
            mAngularAcceleration = 0f;


            // Angular velocity is clamped to +/-25 rad/s after integration.
            mAngle = Utility.TrimAngle(mAngle);
            mAngularVelocity = MathHelper.Clamp(mAngularVelocity, -25f, 25f);

            // The squared length is compared with MaxSpeedSquared (100000^2) to avoid a square
            // root.
            if (this.mVelocity.LengthSquared() > Physics.MaxSpeedSquared)
            {
                this.mVelocity = Utility.SafeNormalize(mVelocity);
                this.mVelocity *= MaxSpeed;
            }
        }

        internal void StepBack( GameTime gameTime)
        {
          
            // A negative dt runs the motion backwards. This uses velocity only, without
            // acceleration or the time multiplier.
            float dt = -(float)gameTime.ElapsedGameTime.TotalSeconds;



            // LastPosition is captured before moving, so ApparentVelocity reflects this step.
            this.mLastPosition = this.mPosition;
            this.mPosition += this.Velocity * dt ; 
            this.Angle += this.AngularVelocity * dt ; 
        }

        /// <summary>
        /// X and Y
        /// </summary>
        private Vector2 mPosition;
        /// <summary>
        /// Radians
        /// </summary>
        private float mAngle;
        /// <summary>
        /// For rendering order, does nothing physics-wise, default value is 0.
        /// </summary>
        [NonSerialized]
        private float mZ;
        /// <summary>
        /// Custom picture offset (in pixels). This gets reset every time a new image is loaded into this object.
        /// </summary>
        [NonSerialized]
        private Vector2 mCenterOfMass;
        /// <summary>
        /// Get this in pixels.
        /// </summary>
        [NonSerialized]
        private Vector2 mCoMAdjustment;
        /// <summary>
        /// Mass of the object.
        /// </summary>
        [NonSerialized]
        private float mMass;
        /// <summary>
        /// Moment of the object.
        /// </summary>
        [NonSerialized]
        private float mMoment;
        /// <summary>
        /// A unit vector representing the direction of the object when it's at 0 radians.
        /// </summary>
        [NonSerialized]
        private Vector2 mForward;
        /// <summary>
        /// Where this object once was.
        /// </summary>
        [NonSerialized]
        private Vector2 mLastPosition;
        /// <summary>
        /// Pixels Per Second.
        /// </summary>
        [NonSerialized]
        private Vector2 mVelocity;
        /// <summary>
        /// Pixels per Second Per Second.
        /// </summary>
        [NonSerialized]
        private Vector2 mAcceleration;
        /// <summary>
        /// The most recent known value for acceleration.
        /// </summary>
        [NonSerialized]
        private Vector2 mLastAcceleration;
        /// <summary>
        /// Not used for integration. For querying from things like shadows.
        /// </summary>
        [NonSerialized]
        private float mLastAngularAcceleration;

        [NonSerialized]
        private Vector2 mPendingTranslation;

        /// <summary>
        /// Radians Per Second.
        /// </summary>
        [NonSerialized]
        private float mAngularVelocity;

        /// <summary>
        /// Radians Per Second Per Second.
        /// </summary>
        [NonSerialized]
        private float mAngularAcceleration;

        [NonSerialized]
        private bool mUseClockTime;

        /// <summary>
        /// Physics Limiting Value: The maximum amount of time that can pass between two consecutive applications of physical laws. Because, all things considered, the physics engine isn't perfectly stable (it's a little bit naive), errors in physics calculations can compound quite severely if game slowdown occurs.
        /// </summary>
        public const float MaxDeltaTimeStep = 0.2f;
        /// <summary>
        /// Physics Limiting Value: Speed cap for velocity vector.
        /// </summary>
        public const float MaxSpeed = 100000f;
        /// <summary>
        /// Optimization for MaxSpeed
        /// </summary>
        public const float MaxSpeedSquared = 1.0e10f;
        /// <summary>
        /// Physics Limiting Value: Acceleration cap for acceleration vector.
        /// </summary>
        public const float MaxAccel = 40000f;
        /// <summary>
        /// Optimization for MaxAccel.
        /// </summary>
        public const float MaxAccelSquared = 1.6e9f;
        /// <summary>
        /// Physics Value: Torque = I / MomentMultiplier
        /// </summary>
        public const float MomentMultiplier = 4000f;
        /// <summary>
        /// Physics Value: The maximum speed that any sort of speed-related effects will be applied to (flaring, etc.)
        /// </summary>
        public const float SpeedOfSound = 1100f;
        public const float MilesToPixels = 6000;
        public const float PixelsToMiles = 1f / MilesToPixels;
        /// <summary>
        /// Pixels per second times 3600 gives pixels per hour, and times 1/6000 gives mph. So 6000
        /// px/s is 3600 mph.
        /// </summary>
        public const float PixelsPerSecondToMph = 3600f * PixelsToMiles;
        public const float MphToPixelsPerSecond = 1 / PixelsPerSecondToMph;
        public const float ThrustToTons = 32f / 2000;
        public const float TorqueToHP = 1000;
        /// <summary>
        /// Used for determining explosive radius from warhead.
        /// </summary>
        public const float RangeToPower = .01f;
        public const float RadiansToDegrees = 180f / (float)Math.PI;
        public const float RadiansToRotations = 1 / (2f * (float)Math.PI);
        public const float RotationsToRadians = 2f * (float)Math.PI;
        public const float DegreesToRadians = (float)Math.PI / 180f;
    }
    #endregion
}

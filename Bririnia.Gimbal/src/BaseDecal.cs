/*
 * A drawable world object built around a Physics body. Constructors load an optional texture and
 * centre the origin on it. Update steps the physics unless static, adds a random wander impulse
 * when enabled, and refreshes a cached in-view flag on a timer. Draw renders the whole texture
 * using that flag, the color and a zoom-adjusted scale. When ParentAttachment is set, position,
 * angle, World and OwnerVehicle are read through the parent, and the Physics position becomes an
 * offset in the parent's rotated frame.
 */
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;


namespace Bririnia.Gimbal
{
	#region BaseDecal

	[Serializable()]
	public class BaseDecal : IGameObject
	{
		#region data

		/// <summary>
		/// The NonSerialized fields come back null or false after deserialization, including mOn
		/// and mAlive, so a restored decal neither updates nor draws until they are set again.
		/// </summary>
		[NonSerialized()]
		protected Texture2D mBaseTexture;
		[NonSerialized()]
		protected World mWorld;
		protected Component mParentAttachment;

		protected Vector2 mCenter;

		/// <summary>
		/// Holds position, angle and velocity; for attached decals the position and angle are
		/// relative to the parent.
		/// </summary>
		protected Physics mPhysics;

		protected float mWanderBoost = 1f;

		[NonSerialized()]
		private bool mOn;
		[NonSerialized()]
		private bool mAlive;
		private Vector2 mScale;
		protected float mAlpha;
		protected Color mColor;
		protected bool mBlurOn;
		protected bool mWanderOn;

		private float mFudgeScaleWithZoomFactor;
		protected bool mIsGlowy;
		protected bool mIsStatic;
		protected int mTextureHash;
		private string mTextureName;
		[NonSerialized()]
		protected bool mIsInViewFrustumCached = true;
		[NonSerialized()]
		protected TimeSpan mInViewUpdatePeriod = Utility.GetTimeSpanInSeconds(0.2f);
		[NonSerialized()]
		protected TimeSpan mLastInViewUpdate;

		protected int mPerformanceCost;

		private Vehicle mOwnerVehicle;

		public string OriginStack;

		#endregion
		#region constructors

		public BaseDecal(Vector2 inPos)
		{
			mPhysics = new Physics(inPos);
			On = true;
			mAlive = true;
			mCenter = Vector2.Zero;
			mAlpha = 1f;
			Scale = 1f;
			mColor = new Color(255, 255, 255, (byte)(255f * mAlpha));

			// A random offset on the first check time spreads the frustum tests of decals created
			// together across frames. Other constructors leave this at zero, so their first check
			// comes on the first Update after one period.
			mLastInViewUpdate = Utility.TempGameTime.TotalGameTime + Utility.GetRandomTimeSpan(mInViewUpdatePeriod);

			AssignOriginStack();
		}

		private void AssignOriginStack()
		{
		}

		public BaseDecal(Vector2 inPos, string textureName)
		{
			mPhysics = new Physics(inPos);
			mBaseTexture = Utility.LoadTexture(textureName);
			// textureName must not be null, since GetHashCode is called on it.
			mTextureHash = textureName.GetHashCode();
			mTextureName = textureName;

			On = true;
			mAlive = true;
			if (mBaseTexture != null)
			{
				// Integer division happens before the cast: a 65-pixel width gives origin 32.
				mCenter = new Vector2( (float)(mBaseTexture.Width/2), (float)(mBaseTexture.Height/2) );
			}
			mAlpha = 1f;
			Scale = 1f;
			mColor = new Color(255, 255, 255, (byte)(255f * mAlpha));

			AssignOriginStack();
		}

		public BaseDecal(float x, float y, string textureName)
		{
			mPhysics = new Physics(new Vector2(x, y));
			mBaseTexture = Utility.LoadTexture(textureName);
			mTextureHash = textureName.GetHashCode();
			mTextureName = textureName;

			On = true;
			mAlive = true;
			if (mBaseTexture != null)
			{
				mCenter = new Vector2((float)(mBaseTexture.Width / 2), (float)(mBaseTexture.Height / 2));
			}
			mAlpha = 1f;
			Scale = 1f;
			mColor = new Color(255, 255, 255, (byte)(255f * mAlpha));

			AssignOriginStack();
		}

		public BaseDecal(float x, float y, float angle, string textureName)
		{
			mPhysics = new Physics(new Vector2(x, y));
			mPhysics.Angle = angle;
			mBaseTexture = Utility.LoadTexture(textureName);
			mTextureHash = textureName.GetHashCode();
			mTextureName = textureName;

			On = true;
			mAlive = true;
			if ( mBaseTexture != null )
			{
				mCenter = new Vector2( (float)(mBaseTexture.Width/2), (float)(mBaseTexture.Height/2) );
			}
			mAlpha = 1f;
			Scale = 1f;
			mColor = new Color(255, 255, 255, (byte)(255f * mAlpha));

			AssignOriginStack();
		}

		public BaseDecal(float x, float y)
		{
			mPhysics = new Physics(new Vector2(x,y));
			On = true;
			mAlive = true;
			mCenter = new Vector2(0f,0f);
			mAlpha = 1f;
			Scale = 1f;
			mColor = new Color(255, 255, 255, (byte)(255f * mAlpha));

			AssignOriginStack();
		}
		#endregion
		#region accessors

		public World World
		{
			get
			{
				if (ParentAttachment == null)
				{
					return mWorld;
				}
				else
				{
					return mParentAttachment.World;
				}
			}
			// Ignored while attached, because the getter reads the world from the parent.
			set
			{
				if (ParentAttachment == null)
				{
					mWorld = value;
				}
			}
		}


		public string TextureName
		{
			get
			{
				return mTextureName;
			}
			private set
			{
				mTextureName = value;
			}
		}

		public int PerformanceCost
		{
			get
			{
				return mPerformanceCost;
			}
		}

		#endregion
		#region methods

		public virtual void Destroy()
		{
			Alive = false;
			On = false;
			StopSounds();
		}

		/// <summary>
		/// Pulls a glowy decal out of the world's glowy particle list, then stops sounds; Destroy
		/// by contrast only flags the decal.
		/// </summary>
		public virtual void CleanUpAfterSelf()
		{
			if (IsGlowy)
			{
				World.GlowyParticles.SafeRemove(this);
			}

			StopSounds();
		}

		/// <summary>
		/// subclasses may override.
		/// </summary>
		public virtual void StopSounds()
		{
		}

		public bool IsStatic
		{
			get
			{
				return mIsStatic;
			}
			set
			{
				mIsStatic = value;
			}
		}

		public virtual void Update(GameTime gameTime)
		{
			if (On)
			{

				if ( !mIsStatic )
				{
					if (WanderOn)
					{
						// A random impulse sized from 600 × WanderBoost, applied until the next
						// frame update.
						mPhysics.ApplyImpulseForceUntilNextFrameUpdate(
							(Utility.GetRandomRadialVelocity(600f * WanderBoost)),
							Vector2.Zero);
					}
					mPhysics.Step(gameTime);
				}

				// The frustum result is refreshed at most once per mInViewUpdatePeriod; between
				// refreshes Draw uses the cached value.
				if (gameTime.TotalGameTime > mLastInViewUpdate + mInViewUpdatePeriod)
				{
					mIsInViewFrustumCached = World.Camera.GetIsInViewFrustum(AbsolutePosition, 1000f);

					mLastInViewUpdate = gameTime.TotalGameTime;
				}
			}
		}

		public bool IsInViewFrustum
		{
			get
			{
				return mIsInViewFrustumCached;
			}
			set
			{
				mIsInViewFrustumCached = value;
			}
		}

		public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch, int iteration = 0, bool isGlowyDraw = true)
		{
			if (mBaseTexture != null)
			{
				// A glowy decal draws only in the glow pass; a non-glowy one draws whenever
				// called.
				if (!IsGlowy || isGlowyDraw)
				{
					if (mOn && mAlive && IsInViewFrustum)
					{
						Vector2 finalScale = mScale * World.Camera.ZoomScaleFudge(FudgeScaleWithZoomFactor);
						if (OwnerVehicle == null)
						{
							spriteBatch.Draw
								(
									mBaseTexture,
									AbsolutePosition,
									null,
									mColor,
									AbsoluteAngle,
									mCenter,
									finalScale,
									SpriteEffects.None,
									0f
								);
						}
						else
						{
							// Owned decals have their alpha multiplied by the vehicle's
							// RenderVisibility.
							spriteBatch.Draw
								(
									mBaseTexture,
									AbsolutePosition,
									null,
									Utility.MultiplyAlpha(mColor, OwnerVehicle.RenderVisibility),
									AbsoluteAngle,
									mCenter,
									finalScale,
									SpriteEffects.None,
									0f
								);
						}
					}
				}
			}
		}

		public int TextureHash
		{
			get
			{
				return mTextureHash;
			}
		}

		public Physics Physics
		{
			get
			{
				return mPhysics;
			}
			set
			{
				mPhysics = value;
			}
		}


		public Vector2 DeltaCameraVelocity
		{
			get
			{
				// Velocity as seen from the camera: own velocity minus the camera's apparent
				// velocity, plus the swinging velocity caused by camera rotation about its world
				// position, plus an outward term from zooming.
				Vector2 deltaLinearVel = mPhysics.Velocity - World.Camera.ApparentVelocity;

				Vector2 centerOfRotationOffset = mPhysics.Position - World.Camera.WorldPosition;
				Vector2 deltaOffset = Utility.GetSwingingVelocity(centerOfRotationOffset, -World.Camera.ApparentAngularVelocity);

				Vector2 objectOffsetFromCam = mPhysics.Position - World.Camera.WorldPositionWithPan;

				// note: this is a hack approximation. technically, we should be multiplying the zoom derivative
				//	by the offsetVector to get the resultant velocity from the zoom itself. but that would change with distance and
				//	looked crappy. so I picked some factor that gets multiplied by the particle's distance from cam center..
				//	should be proportional and decent.
				float zoomComponentA = 8f;
				// Example: an object 100 units right of the panned camera centre with zoom delta
				// 0.01 gets zoomMotion (1, 0), which becomes (8, 0) after the factor below.
				Vector2 zoomMotion = (objectOffsetFromCam) * Math.Abs(World.Camera.InstantaneousZoomDelta);

				if (World.Camera.IsScoped)
				{
					// Only the linear part is halved while scoped; the rotation and zoom terms are
					// unaffected.
					deltaLinearVel *= 0.5f;
				}

				return deltaLinearVel + deltaOffset*(1f) + zoomMotion*(zoomComponentA);
			}

		}

		public bool BlurOn
		{
			get
			{
				return mBlurOn;
			}
			set
			{
				mBlurOn = value;
				// Setting true has no effect while motion blur is disabled in client options.
				if (!GimbalGameManager.ClientOptions.MotionBlur)
				{
					mBlurOn = false;
				}
			}
		}

		public bool WanderOn
		{
			get
			{
				return mWanderOn;
			}
			set
			{
				mWanderOn = value;
			}
		}

		public float WanderBoost
		{
			get
			{
				return mWanderBoost;
			}
			set
			{
				mWanderBoost = value;
			}
		}

		public bool IsGlowy
		{
			get
			{
				return mIsGlowy;
			}
			set
			{
				mIsGlowy = value;
			}
		}

		public virtual float FudgeScaleWithZoomFactor
		{
			get
			{
				return mFudgeScaleWithZoomFactor;
			}
			set
			{
				mFudgeScaleWithZoomFactor = value;
			}
		}

		public Vehicle OwnerVehicle
		{
			get
			{
				if (mParentAttachment == null)
				{
					return mOwnerVehicle;
				}
				else
				{
					return mParentAttachment.OwnerVehicle;
				}
			}
			set
			{
				mOwnerVehicle = value;
			}
		}

		public bool On
		{
			get
			{
				return mOn;
			}
			set
			{
				mOn = value;
			}
		}
		public bool Alive
		{
			get
			{
				return mAlive;
			}
			set
			{
				mAlive = value;
			}
		}
		public virtual float Scale
		{
			get
			{
				// Averages the axes: ScaleV (1, 3) reads as 2, while the setter makes both axes
				// equal.
				return ( mScale.X + mScale.Y)/2f;
			}
			set
			{
				mScale = new Vector2(value, value);
			}
		}

		public virtual Vector2 ScaleV
		{
			get
			{
				return mScale;
			}
			set
			{
				mScale = value;
			}
		}

		public float Alpha
		{
			get
			{
				return mAlpha;
			}
			set
			{
				// Alpha and the color's A byte are kept in sync: Alpha 0.5 stores A = 127 after
				// the truncating cast.
				mAlpha = value;
				mColor = new Color( mColor.R, mColor.G, mColor.B, (byte)(255f*mAlpha));
			}
		}

		public Color Color
		{
			get
			{
				return mColor;
			}
			set
			{
				mColor = value;
				// The reverse direction: A = 128 reads back as Alpha ≈ 0.502.
				mAlpha = (float)value.A / 255f;
			}
		}

		public virtual Vector2 LastAbsolutePosition
		{
			get
			{
				if (mParentAttachment == null)
				{
					return mPhysics.LastPosition;
				}
				else
				{
					// Combines the parent's previous position with this decal's current local
					// offset.
					return mParentAttachment.LastAbsolutePosition +
						Vector2.Transform(mPhysics.Position, Matrix.CreateRotationZ(mParentAttachment.AbsoluteAngle));
				}
			}
		}

		public Vector2 UnitDirection
		{
			get
			{
                Vector2 unitDirection = Physics.Forward;
				return Vector2.Transform(unitDirection, Matrix.CreateRotationZ(AbsoluteAngle));
			}
		}

		public virtual Vector2 AbsolutePosition
		{
			get
			{
				if (mParentAttachment == null)
				{
					return mPhysics.Position;
				}
				else
				{
					// The local offset is rotated by the parent's absolute angle: a parent at (10,
					// 0) with angle π/2 and a local offset of (5, 0) gives (10, 5).
					return mParentAttachment.AbsolutePosition +
						Vector2.Transform(mPhysics.Position, Matrix.CreateRotationZ(mParentAttachment.AbsoluteAngle));
				}
			}
		}

		public virtual float AbsoluteAngle
		{
			get
			{
				if (mParentAttachment == null)
				{
					return mPhysics.Angle;
				}
				else
				{
					// Angles add along the parent link.
					return mParentAttachment.AbsoluteAngle + mPhysics.Angle;
				}
			}
		}

		public virtual void UpdateLocalDecals()
		{
		}

		#endregion
		#region parent stuff

		public Component ParentAttachment
		{
			get
			{
				return mParentAttachment;
			}
			set
			{
				mParentAttachment = value;
			}
		}

		internal virtual void IntroduceToWorld(World world)
		{
		}

		internal virtual void VirtualBuildDecals()
		{
		}

		#endregion

		public override string ToString()
		{
			// Null for decals built without a texture name.
			return mTextureName;
		}
	}
	#endregion
}

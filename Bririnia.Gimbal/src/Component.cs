/*
 * Defines the abstract base for every part that can sit in a vehicle's tree of attachments: a part
 * with no parent is the core, and every other part hangs from a parent's child list. Per-type
 * static data (base texture, hit mask, outline, normals, glow textures, mass and moment) is read
 * from a saved cache or generated once from the base image, while each instance keeps its own
 * physics, hit points, decals and input mappings. Forces, torque and mass are passed up the parent
 * links to the core, whose Physics stands for the combined rigid body. Absolute position, angle
 * and transforms are cached per part, rebuilt from the parent chain after ClearCache. Update,
 * drawing, input, collision tests, damage and destruction recurse from the core down the child
 * lists. Most removal is deferred: Destroy and Detach only mark and queue the part, and the later
 * ReallyDestroy or ReallyDetach splits subtrees off as new vehicles and, on the host, broadcasts
 * the change.
 */
namespace Bririnia.Gimbal
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Linq;
    using System.Threading;

    using System.Runtime.Serialization;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;

    using Bririnia.Gimbal.Parts;

    /// <summary>
    /// Runtime serialization writes only the fields not marked NonSerialized: parent and child
    /// links, input mappings, base angle, physics, ID, bounds, radii and the running cross-section.
    /// Everything else (hit points, caches, locks, sounds, decals) comes back at its default and
    /// has to be rebuilt, and OnDeserialization restores only the instance lock. HandSerialize and
    /// HandDeserialize are a separate, explicit stream format for the same tree.
    /// </summary>
    [Serializable()]
    public abstract class Component : 
        IGameObject, 
        IDeserializationCallback,
        IHandSerialized
    {
        /// <summary>
        /// One lock shared by every component type and instance, so at most one lazy static-data
        /// load in StaticData runs at a time.
        /// </summary>
        protected static object mLoadLock = new object();
        /// <summary>
        /// Alpha threshold for solid pixels: WhittleHitArea and GenerateOutlineTexture count a
        /// pixel as solid only at alpha 200 or more, so a pixel at alpha 150 is drawn but never
        /// collides. The fire, white, underglow and radius passes look at any nonzero alpha
        /// instead.
        /// </summary>
        private const int ImageCollisionMinAlpha = 200;
        [NonSerialized]
        protected bool mAlive = true;
        [NonSerialized]
        protected bool mActive = true;
        [NonSerialized]
        protected Color mRenderColor = Color.White;
        /// <summary>
        /// Vehicle link read only while this part is a core; OwnerVehicle on an attached part walks
        /// up to the root instead, though the setter and the attach methods still write this field
        /// on every part.
        /// </summary>
        [NonSerialized]
        private Vehicle mOwnerVehicle;
        /// <summary>
        /// World on a core falls back to this field only when the core has no vehicle; Discard,
        /// ReallyDestroy and the IntroduceToWorld methods store it for that case.
        /// </summary>
        [NonSerialized]
        private World mWorld;
        /// <summary>
        /// Per-instance multipliers on the static side and forward aero factors in DoAirPhysics;
        /// both start at 1, leaving drag unchanged.
        /// </summary>
        [NonSerialized]
        protected float mSideAeroMultiplier = 1f;
        [NonSerialized]
        protected float mForwardAeroMultiplier = 1f;
        /// <summary>
        /// Null exactly when this part is the core; every absolute coordinate, force and mass query
        /// climbs through this link to the root.
        /// </summary>
        protected Component mParentAttachment;
        /// <summary>
        /// Children in attachment order. Draw and Update walk it forwards, so a later child is
        /// drawn over an earlier one, while the hit and mount searches walk it backwards so the
        /// topmost part is tested first.
        /// </summary>
        protected List<Component> mChildAttachments;
        /// <summary>
        /// Separate locks guard removal (Destroy, Detach), the component ID, the two decal lists,
        /// the start of destruction and the queues of pending attachments. They are NonSerialized,
        /// and only mInstanceLock is recreated after runtime deserialization.
        /// </summary>
        [NonSerialized]
        protected object mRemoveLock = new object();
        [NonSerialized]
        protected object mInstanceLock = new object();
        [NonSerialized]
        protected object mDecalsLock = new object();
        [NonSerialized]
        protected object mShortLivedDecalsLock = new object();
        [NonSerialized]
        protected object mDeathLock = new object();
        [NonSerialized]
        private object mSafeAddLock = new object();
        /// <summary>
        /// Two input mappings that feed FunctionA and FunctionB through ApplyInputs; the
        /// constructor names them generically and IntroduceToWorld renames them from the static
        /// descriptions.
        /// </summary>
        private InputMapping mInputMappingA;
        private InputMapping mInputMappingB;
        /// <summary>
        /// Stored trimmed through Utility.TrimAngle by the BaseAngle setter; this class only
        /// stores, copies and serializes it.
        /// </summary>
        private float mBaseAngle;
        /// <summary>
        /// For the core, Position is the world position of the combined centre of mass and
        /// CoMAdjustment is the offset from there to the core's own image centre. For an attached
        /// part, Position, Angle and Velocity are relative to the parent's frame, and Mass, Moment
        /// and CoMAdjustment describe the part together with everything hanging below it.
        /// </summary>
        protected Physics mPhysics;
        /// <summary>
        /// Read and written only under mInstanceLock through the ComponentID property.
        /// </summary>
        protected int mComponentID;
        /// <summary>
        /// Axis-aligned extents of this part and its subtree relative to AbsolutePosition; rebuilt
        /// by the two bounds passes at the end of the class and checked against the editor build
        /// square in CheckSpotForMountable.
        /// </summary>
        private RectangleBounds mBoundingRectangle;
        /// <summary>
        /// Radius around AbsolutePosition enclosing this part and all its descendants. Every
        /// broad-phase circle test uses it, so it has to be recomputed from the root after any
        /// attach or detach.
        /// </summary>
        protected float mOuterRadius;
        /// <summary>
        /// Running total raised in AddAttachmentToThis and lowered in RemoveMassUpTree.
        /// </summary>
        protected float mRadarCrossSection;
        [NonSerialized]
        protected List<BaseDecal> mDecals;
        [NonSerialized]
        protected List<BaseDecal> mShortLivedDecals;
        /// <summary>
        /// Time since construction, summed in Update; it ramps the drone cue volume from 0 to full
        /// over the first second.
        /// </summary>
        [NonSerialized]
        protected TimeSpan mAge;
        /// <summary>
        /// Dirty flags for the cached values further down. ClearCache sets them all, which Update
        /// does for each part every frame after the physics step, and each getter recomputes its
        /// value on the first read after that.
        /// </summary>
        [NonSerialized]
        protected bool mCachedAbsolutePositionDirty = true;
        [NonSerialized]
        protected bool mCachedAbsoluteAngleDirty = true;
        [NonSerialized]
        protected bool mCachedAbsoluteMassDirty = true;
        [NonSerialized]
        protected bool mCachedAbsoluteVelocityDirty = true;
        [NonSerialized]
        protected bool mCachedAbsoluteDirectionDirty = true;
        [NonSerialized]
        protected bool mCachedRadarCrossSectionDirty = true;
        [NonSerialized]
        protected bool mCachedLocalToWorldDirty = true;
        [NonSerialized]
        protected bool mCachedWorldToLocalDirty = true;
        [NonSerialized]
        protected bool mCachedImageToWorldDirty = true;
        [NonSerialized]
        protected bool mCachedWorldToImageDirty = true;
        /// <summary>
        /// Debug collision flags shown by the marker colour in Draw: Contact is set by a pixel hit,
        /// Close by a passing circle test.
        /// </summary>
        [NonSerialized]
        protected bool mContact;
        [NonSerialized]
        protected bool mClose;
        /// <summary>
        /// Set by Destroy and Detach until ReallyDestroy or ReallyDetach runs. While either is set,
        /// Update skips the physics step, and the part is passed over by recursive chance
        /// destruction and as a listener in link notification.
        /// </summary>
        [NonSerialized]
        protected bool mPendingDestruction;
        [NonSerialized]
        protected bool mPendingDetachment;
        /// <summary>
        /// Set when StartDestructionSequence knocks this part off instead of destroying it;
        /// ReallyDetach consumes it to attach the destructor parts.
        /// </summary>
        [NonSerialized]
        private bool mWantToAttachDestructorsUponDetach;
        /// <summary>
        /// True when attached through AddAttachmentToThisNoPhysics, so detaching must not remove
        /// mass or recompute moments that were never added.
        /// </summary>
        [NonSerialized]
        protected bool mAttachedNoPhysics;

        /// <summary>
        /// Last part-frame velocity DoAirPhysics used for drag, after the overspeed scaling.
        /// </summary>
        [NonSerialized]
        protected Vector2 mAirVelocity;

        [NonSerialized]
        protected float mHitPoints;

        [NonSerialized]
        protected float mFuel;

        /// <summary>
        /// Set when the part was attached while no vehicle was known, so its ammo contribution
        /// waits for IntroduceToWorld.
        /// </summary>
        [NonSerialized]
        protected bool mStillNeedToContributeAmmo;

        /// <summary>
        /// Once set, this part is left out of network deltas and destruction broadcasts, and
        /// TryDoDamage and DoDamage apply damage to it even off the host.
        /// </summary>
        [NonSerialized]
        private bool mDeSynchedFromNetwork;

        /// <summary>
        /// Attachments queued by SafeAddAttachmentToThis and its no-physics twin; Update drains
        /// them under mSafeAddLock, so the child list is changed during Update rather than by the
        /// caller.
        /// </summary>
        [NonSerialized]
        protected List<Component> mChildAttachmentsSafeAddList;

        [NonSerialized]
        protected List<Component> mChildAttachmentsSafeAddNoPhysicsList;

        /// <summary>
        /// Frustum result read through IsInViewFrustum. Only the core's copy is refreshed and read,
        /// and it starts true so a new part draws until its first check.
        /// </summary>
        [NonSerialized]
        protected bool mIsInViewFrustumCached = true;

        /// <summary>
        /// Minimum time between frustum checks; at zero the check runs in every Update in which
        /// total game time has advanced.
        /// </summary>
        [NonSerialized]
        protected TimeSpan mInViewUpdatePeriod = Utility.GetTimeSpanInSeconds(0f);

        /// <summary>
        /// Current on/off state of the part's two functions. The FunctionA/B setters also mark the
        /// value forced, which ApplyInputs on the host honours once.
        /// </summary>
        [NonSerialized]
        private bool mFunctionA;

        [NonSerialized]
        private bool mFunctionB;

        [NonSerialized]
        private bool mFunctionAWasForced;

        [NonSerialized]
        private bool mFunctionBWasForced;

        /// <summary>
        /// The function values of the previous two frames, shifted at the end of Update;
        /// AnyComponentsHaveFunctionChanges compares them.
        /// </summary>
        [NonSerialized]
        private bool mFunctionA_Last1;

        [NonSerialized]
        private bool mFunctionA_Last2;

        [NonSerialized]
        private bool mFunctionB_Last1;

        [NonSerialized]
        private bool mFunctionB_Last2;

        /// <summary>
        /// When true, ReallyDestroy desynchronises each child before splitting it off, and Destroy
        /// queues this part before its children roll their chances instead of after.
        /// </summary>
        public static bool DesynchDestroyedComponents = true;

        [NonSerialized]
        protected Cue mDeathSoundCue;

        [NonSerialized]
        protected Cue mDeathSoundCue2;

        [NonSerialized]
        protected Cue mCueDrone;

        [NonSerialized]
        protected AudioEmitter mDroneEmitter;

        [NonSerialized]
        protected Texture2D mMarkerTexture;

        [NonSerialized]
        protected Texture2D mCoMTexture;

        [NonSerialized]
        protected LINE mCoMLine = null;

        /// <summary>
        /// Optional projectile whose Physics Update keeps equal to this part's, letting
        /// CenterSweptCollisionCheck treat the part's centre as a moving point.
        /// </summary>
        [NonSerialized]
        private BaseProjectile mCenterSweepingProjectile = null;

        /// <summary>
        /// Long-lived fire decal started by DoDamage when the core falls to critical health; a
        /// non-null value means one already burns.
        /// </summary>
        [NonSerialized]
        protected FireEmitter mLowHealthFire;

        /// <summary>
        /// Cached results of the absolute getters and transform methods, valid only while the
        /// matching dirty flag is false.
        /// </summary>
        [NonSerialized]
        protected Vector2 mCachedAbsolutePosition;

        [NonSerialized]
        protected float mCachedAbsoluteAngle;

        [NonSerialized]
        protected float mCachedAbsoluteMass;

        [NonSerialized]
        protected Vector2 mCachedAbsoluteVelocity;

        [NonSerialized]
        protected Vector2 mCachedAbsoluteDirection;

        [NonSerialized]
        protected float mCachedRadarCrossSection;

        [NonSerialized]
        protected Matrix mCachedLocalToWorld;

        [NonSerialized]
        protected Matrix mCachedWorldToLocal;

        [NonSerialized]
        protected Matrix mCachedImageToWorld;

        [NonSerialized]
        protected Matrix mCachedWorldToImage;

        [NonSerialized]
        protected TimeSpan mLastInViewUpdate;

        [NonSerialized]
        private AudioEmitter mSoundEmitter;

        [NonSerialized]
        public SpriteFont mGenericFont;

        /// <summary>
        /// Last snapshot made by AddDeltaDataToList, the base for deciding what to send. It starts
        /// as a blank snapshot and is null after runtime deserialization, which the checks there
        /// treat as everything changed.
        /// </summary>
        [NonSerialized]
        private ComponentDeltaData mNetDeltaData = new ComponentDeltaData();

        /// <summary>
        /// Per-type static data returned by the concrete class. StaticData wraps it with the lazy
        /// load, while the generation methods here use it directly because they run inside that
        /// load.
        /// </summary>
        protected abstract ComponentStaticData ComponentLevelStaticData { get; }


        #region IDs

        /// <summary>
        /// Both accessors take mInstanceLock; AssignComponentID sets 0 when the part has no
        /// vehicle.
        /// </summary>
        public int ComponentID 
        { 
            get 
            {
                int retVal;

                lock (this.mInstanceLock)
                {
                    retVal = this.mComponentID; 
                }

                return retVal;
            } 
            private set 
            {
                lock (this.mInstanceLock) 
                { 
                    this.mComponentID = value; 
                } 
            }
        }

        /// <summary>
        /// IDs come from the owning vehicle, which is given each part of the subtree in pre-order;
        /// without a vehicle only this part is set to 0 and its children keep whatever they had.
        /// </summary>
        public void AssignComponentID()
        {
            if (this.OwnerVehicle != null)
            {
                this.OwnerVehicle.AssignComponentID(this);

                if (this.mChildAttachments != null)
                {
                    foreach (Component comp in this.mChildAttachments)
                    {
                        comp.AssignComponentID();
                    }
                }
            }
            else
            {
                this.ForceComponentID(0);
            }
        }

        public void ForceComponentID(int id)
        {
            this.ComponentID = id;
        }

        /// <summary>
        /// Depth-first, pre-order search of the other tree for the first part whose ID equals
        /// componentOfInterest's. Identity is by ID alone, so duplicate IDs resolve to the earliest
        /// part in that order, and null means none matched.
        /// </summary>
        protected static Component FindEquivalentComponentFromAnotherComponentTree(
            Component componentOfInterest,
            Component otherComponentTree)
        {
            if (componentOfInterest.ComponentID == otherComponentTree.ComponentID)
            {
                return otherComponentTree;
            }

            foreach (Component child in otherComponentTree.mChildAttachments)
            {
                Component found = FindEquivalentComponentFromAnotherComponentTree(componentOfInterest, child);

                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        /// <summary>
        /// Same depth-first ID search rooted at this part: this part when its own ID matches, else
        /// the first matching descendant, else null.
        /// </summary>
        public Component ResolveIDReferenceAll(int id)
        {
            if (this.ComponentID == id)
            {
                return this;
            }

            foreach (Component child in this.mChildAttachments)
            {
                Component found = child.ResolveIDReferenceAll(id);

                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        /// <summary>
        /// Same search and result as ResolveIDReferenceAll.
        /// </summary>
        public Component ResolveIDReference(int id)
        {
            if (this.ComponentID == id)
            {
                return this;
            }

            foreach (Component child in this.mChildAttachments)
            {
                Component found = child.ResolveIDReference(id);

                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        #endregion

        #region Static Data

        /// <summary>
        /// Loads the base image into the static data and records its name, name hash and size. The
        /// size fields are only written when the load returns a texture, so otherwise they keep
        /// earlier values.
        /// </summary>
        protected void LoadBaseTexture(string textureName)
        {
            ComponentStaticData csd = this.ComponentLevelStaticData;

            csd.BaseTexture = Utility.LoadTexture(textureName);
            csd.BaseTextureName = textureName;
            csd.TextureHash = textureName.GetHashCode();
            if (csd.BaseTexture != null)
            {
                csd.BaseTextureWidth = csd.BaseTexture.Width;
                csd.BaseTextureHeight = csd.BaseTexture.Height;
            }
        }


        /// <summary>
        /// Writes pose, base angle, both input mappings, then the child count followed by each
        /// child's full type name and its own data, depth-first; HandDeserialize must read in
        /// exactly this order. The position written is Position plus the unrotated CoMAdjustment.
        /// </summary>
        public virtual void HandSerialize(System.IO.Stream s)
        {
            Utility.StreamWrite(Physics.Position + Physics.CoMAdjustment, s);
            Utility.StreamWrite(Physics.Angle, s);
            Utility.StreamWrite(mBaseAngle, s);
            mInputMappingA.HandSerialize(s);
            mInputMappingB.HandSerialize(s);
            Utility.StreamWrite(mChildAttachments.Count, s);
            foreach (Component comp in mChildAttachments)
            {
                Utility.StreamWrite(comp.GetType().FullName, s);
                comp.HandSerialize(s);
            }
        }


        /// <summary>
        /// Reads back what HandSerialize wrote, in the same order, replacing the child list with
        /// freshly constructed parts. Child types are looked up by full name only in the executing
        /// assembly; an empty, unknown, abstract or non-Component name throws
        /// SerializationException and stops the read part-way. Each child is built through its
        /// parameterless constructor, which runs InstantiateMembers and Initialize, then
        /// overwritten from the stream. The list is filled directly, without going through the
        /// attach methods.
        /// </summary>
        public virtual void HandDeserialize(System.IO.Stream s)
        {
            this.mPhysics.Position = Utility.StreamReadVector2(s);
            this.Physics.Angle = Utility.StreamReadFloat(s);
            mBaseAngle = Utility.StreamReadFloat(s);
            mInputMappingA = new InputMapping();
            mInputMappingA.HandDeserialize(s);
            mInputMappingB = new InputMapping();
            mInputMappingB.HandDeserialize(s);

            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();

            int count = Utility.StreamReadInt(s);
            mChildAttachments = new List<Component>();
            for (int i = 0; i < count; i++)
            {
                string compType = Utility.StreamReadString(s);
                Type type = string.IsNullOrEmpty(compType) ? null : assembly.GetType(compType, false);

                if (type == null || type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
                {
                    throw new SerializationException("Unknown component type [" + compType + "]");
                }

                Component comp = (Component)Activator.CreateInstance(type);
                comp.HandDeserialize(s);
                mChildAttachments.Add(comp);
            }
        }
      
        /// <summary>
        /// Double-checked lazy load. Once LoadIsComplete is set the data is returned without
        /// locking; otherwise the thread takes the shared mLoadLock, checks again, runs
        /// LoadStaticData and marks the data complete, so a second thread arriving meanwhile waits
        /// and then skips the load. ComponentLevelStaticData must already return an object, since
        /// LoadStaticData reads its flags.
        /// </summary>
        public ComponentStaticData StaticData
        {
            get
            {
                ComponentStaticData staticData = this.ComponentLevelStaticData;

                if (staticData == null || (staticData != null && !staticData.LoadIsComplete))
                {
                    lock (mLoadLock)
                    {
                        if (this.ComponentLevelStaticData == null || (staticData != null && !staticData.LoadIsComplete))
                        {
                            Thread.MemoryBarrier();

                            this.LoadStaticData();
                        }

                        this.ComponentLevelStaticData.LoadIsComplete = true;

                        return this.ComponentLevelStaticData;
                    }
                }
                else
                {
                    return staticData;
                }
            }
        }

        /// <summary>
        /// Does nothing for NoImage or NoClip parts. It first tries to read processed image data
        /// saved earlier; any exception counts as a miss and regenerates everything from the base
        /// texture, ProcessImageStaticData before GenerateNormals because normals need the hit mask
        /// and inner radius, then tries to save the result, ignoring failure. Regeneration needs a
        /// graphics device, so a headless run throws instead.
        /// </summary>
        protected virtual void LoadStaticData()
        {
            ComponentStaticData csd = this.ComponentLevelStaticData;

            if (!csd.NoImage && !csd.NoClip)
            {
                bool crack = false;

                try
                {
                    ComponentStaticData.LoadImageProcessing(csd);
                    GimbalGameManager.Console.Push("Loaded [" + csd.DisplayName + "]");
                }
                catch (Exception)
                {
                    crack = true;
                    GimbalGameManager.Console.Push("Component data miss. Generating Data for [" + csd.DisplayName + "]");

                    if (GimbalGameManager.Headless)
                    {
                        throw new Exception("ERROR: Can't generate component data without a rendering device. Please run Gimbal.exe to generate data.");
                    }

                    this.ProcessImageStaticData();
                    this.GenerateNormals();
                    GimbalGameManager.Console.Push("Done for " + csd.DisplayName);
                }

                if (crack)
                {
                    try
                    {
                        ComponentStaticData.SaveImageProcessing(csd);
                    }
                    catch { } //ultimately, we don't really care
                }
            }
        }
        /// <summary>
        /// Centre of mass of the solid pixels as a running mean: at count n the sum becomes
        /// sum·(n−1)/n + p/n. The starting image centre gets weight 0 at the first hit, so it
        /// survives only when no pixel is solid. Example: hits at (2,0) then (4,0) give (2,0), then
        /// (2,0)·0.5 + (4,0)·0.5 = (3,0). Throws when the hit mask has not been generated.
        /// </summary>
        protected void DeriveCenterOfMassFromImage()
        {
            ComponentStaticData csd = this.ComponentLevelStaticData;
            
            int width = this.ComponentLevelStaticData.BaseTextureWidth;
            int height = this.ComponentLevelStaticData.BaseTextureHeight;
            
            int count = 0;
            Vector2 sum = new Vector2(width / 2, height / 2);
            
            if (this.ComponentLevelStaticData.HitArea != null)
            {
                bool[] hitArea = this.ComponentLevelStaticData.HitArea;

                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        int offset = x + y * width;

                        if (hitArea[offset])
                        {
                            count++;
                            sum = sum * ((float)(count - 1f) / count) + new Vector2(x, y) * (1f / count);
                        }
                    }
                }
            }
            else
            {
                throw new ArgumentNullException("Don't have an image to generate data from");
            }
            csd.OriginalPhysics.ImageCenterOfMass = sum;
        }
        /// <summary>
        /// Every solid pixel gets the same mass, 0.1·Scale²·Density, and adds mass·r² to the
        /// moment, r being its distance from the image centre of mass in world units (pixels times
        /// Scale); the moment total is then multiplied by MomentDensity. Example: Scale 1 and
        /// Density 10 give 1 per pixel, and a pixel 3 units out adds 9 before that factor. The
        /// centre of mass is derived first because r depends on it.
        /// </summary>
        protected void DeriveMassAndMomentFromImage()
        {
            ComponentStaticData csd = this.ComponentLevelStaticData;
            
            this.DeriveCenterOfMassFromImage();
            
            int width = this.ComponentLevelStaticData.BaseTextureWidth;
            int height = this.ComponentLevelStaticData.BaseTextureHeight;
            
            float partialMass = 0.1f * csd.Scale * csd.Scale * csd.Density;
            float mass = 0;
            float moment = 0;
            
            if (ComponentLevelStaticData.HitArea != null)
            {
                bool[] hitArea = this.ComponentLevelStaticData.HitArea;

                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        int offset = x + y * width;

                        if (hitArea[offset])
                        {
                            Vector2 localPrinciple = (new Vector2(x, y) - csd.OriginalPhysics.ImageCenterOfMass) * csd.Scale;

                            mass += partialMass;
                            moment += partialMass * localPrinciple.LengthSquared();
                        }
                    }
                }
            }
            else
            {
                throw new ArgumentNullException("Don't have an image to generate data from");
            }
            csd.OriginalPhysics.Mass = mass;
            csd.OriginalPhysics.Moment = moment * csd.MomentDensity;
        }
        /// <summary>
        /// Builds the derived images and masks from the base texture in a fixed order: fire-effect
        /// points; the outline and underglow textures, unless NoUnderglow is set or the part is too
        /// huge to collide while it has a texture; the white silhouette; then, for collidable
        /// parts, the hit mask and outline, the inner radius and the optional companion images
        /// named with _nomount, _landing and _outline suffixes. A missing companion leaves its
        /// field as it was, and a loaded _outline image replaces the list WhittleHitArea built.
        /// </summary>
        private void ProcessImageStaticData()
        {
            ComponentStaticData csd = this.ComponentLevelStaticData;
            
            int width = csd.BaseTextureWidth;
            int height = csd.BaseTextureHeight;
            Color[] inputData = Utility.GetTextureData(csd.BaseTexture);
            
            this.GenerateFireEffectArea(inputData, width, height);
            if (!csd.NoUnderglow)
            {
                if (!csd.TooHugeToCollide || csd.BaseTexture == null)
                {
                    this.GenerateOutlineTexture(inputData, width, height);
                    this.GenerateUnderglow(inputData, width, height);
                }
            }
            this.GenerateWhiteTexture(inputData, width, height);
            
            if (!csd.NoClip)
            {
                this.WhittleHitArea(inputData, width, height);
                this.CalculateInnerRadiusForThis();
                try
                {
                    csd.NoMountTexture = Utility.LoadTexture(csd.BaseTextureName + "_nomount");
                    Component.GenerateAreaFromImage(csd.NoMountTexture, out csd.NoMountArea);
                }
                catch { } //ultimately, we don't really care

                try
                {
                    Component.GenerateAreaFromImage(Utility.LoadTexture(csd.BaseTextureName + "_landing"), out csd.LandingArea);
                }
                catch { } //ultimately, we don't really care

                try
                {
                    csd.OutlineList = GenerateListFromImage(Utility.LoadTexture(csd.BaseTextureName + "_outline"));
                }
                catch { } //ultimately, we don't really care
            }
        }
        /// <summary>
        /// Turns an image into a row-major mask (offset x + y·width) in which every pixel with
        /// nonzero alpha is true; a null image yields a null mask.
        /// </summary>
        private static void GenerateAreaFromImage(Texture2D inImage, out bool[] outAreaData)
        {
            if (inImage != null)
            {
                Color[] data = Utility.GetTextureData(inImage);
                outAreaData = new bool[inImage.Width * inImage.Height];

                for (int y = 0; y < inImage.Height; y++)
                {
                    for (int x = 0; x < inImage.Width; x++)
                    {
                        int offset = x + y * inImage.Width;
                        
                        outAreaData[offset] = !(data[offset].A == 0);
                    }
                }
            }
            else
            {
                outAreaData = null;
            }
        }
        /// <summary>
        /// Lists the coordinates of every pixel with nonzero alpha, row by row; a null image yields
        /// null rather than an empty list.
        /// </summary>
        private static List<Coord> GenerateListFromImage(Texture2D inImage)
        {
            List<Coord> outAreaData = null;

            if (inImage != null)
            {
                Color[] data = Utility.GetTextureData(inImage);
                outAreaData = new List<Coord>();

                for (int y = 0; y < inImage.Height; y++)
                {
                    for (int x = 0; x < inImage.Width; x++)
                    {
                        int offset = x + y * inImage.Width;

                        if (data[offset].A != 0)
                        {
                            outAreaData.Add(new Coord(x, y));
                        }
                    }
                }
            }
            return outAreaData;
        }
        #endregion

        #region Collision

        /// <summary>
        /// Only the core holds a refreshed value; an attached part returns its root's, so a whole
        /// tree is culled or drawn together.
        /// </summary>
        public bool IsInViewFrustum
        {
            get { return this.IsCoreComponent ? mIsInViewFrustumCached : this.RootParentAttachment.IsInViewFrustum; }
            private set { this.mIsInViewFrustumCached = value; }
        }

        /// <summary>
        /// Tests b as a moving point: when b carries a centre-sweeping projectile, whose path from
        /// last to current position follows b because they share Physics, that path is swept
        /// against a's tree. It reports the struck part of a and b itself; with no projectile or on
        /// a miss all outputs are reset.
        /// </summary>
        internal static bool CenterSweptCollisionCheck(
            Component a,
            Component b,
            GameTime gameTime,
            out Vector2 contactPoint,
            out Component affectedComponent,
            out Component otherAffectedComponent)
        {
            if (b.mCenterSweepingProjectile != null)
            {
                if (Component.CollisionCheckProjectileFast(a, b.mCenterSweepingProjectile, gameTime, out affectedComponent, out contactPoint))
                {
                    otherAffectedComponent = b;

                    return true;
                }
            }

            contactPoint = Vector2.Zero;
            affectedComponent = null;
            otherAffectedComponent = null;

            return false;
        }

        /// <summary>
        /// Checks two trees: a circle pretest on outer radii, then A's own part against every part
        /// of B through ComponentTreeCollisionCheckInner, then each child of A recursively, each
        /// with its own circle pretest. The first hit wins; on a miss the outputs are zero and
        /// null.
        /// </summary>
        internal static bool ComponentTreeCollisionCheck(
            Component A,
            Component B,
            out Vector2 contactPoint,
            out Component affectedComponent,
            out Component otherAffectedComponent)
        {
            if (Component.FirstPassCircleToCircleCollisionCheck(A, B))
            {
                if (Component.ComponentTreeCollisionCheckInner(A, B, out contactPoint, out affectedComponent, out otherAffectedComponent))
                {
                    return true;
                }
                else
                {
                    if (A.mChildAttachments != null)
                    {
                        foreach (Component aChild in A.mChildAttachments)
                        {
                            if (Component.ComponentTreeCollisionCheck(aChild, B, out contactPoint, out affectedComponent, out otherAffectedComponent))
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            contactPoint = Vector2.Zero;
            affectedComponent = null;
            otherAffectedComponent = null;
            
            return false;
        }

        /// <summary>
        /// Gathers the parts whose outer circle the segment touches. An outer radius covers the
        /// whole subtree, so a missed circle prunes all descendants. NoClip parts are not collected
        /// but their children are still searched, and missile children are skipped with their
        /// subtrees.
        /// </summary>
        internal static void RecursiveFindComponentsSweptByLine(
           Component testComponent,
           Vector2 a,
           Vector2 b,
           List<Component> potentialComponentsList)
        {
            if (Utility.SegmentToCircleDetect(a, b, testComponent.AbsolutePosition, testComponent.OuterRadius))
            {
                if (!testComponent.StaticData.NoClip)
                {
                    potentialComponentsList.Add(testComponent);
                }

                foreach (Component child in testComponent.mChildAttachments)
                {
                    if (!child.IsMissile)
                    {
                        RecursiveFindComponentsSweptByLine(child, a, b, potentialComponentsList);
                    }
                }
            }
        }

        /// <summary>
        /// Counts hits instead of stopping at the first. The segment is sampled at steps+1 evenly
        /// spaced points from a to b inclusive, steps being length/frequency rounded down but at
        /// least 1, and every (point, candidate) pair landing on a solid pixel adds one. Example:
        /// length 10 with frequency 3 gives 3 steps and samples at 0, 1/3, 2/3 and the end.
        /// </summary>
        internal static int CollisionCheckSweptLineScore(
            Component testComponent,
            Vector2 a,
            Vector2 b,
            float frequency)
        {
            int score = 0;
            List<Component> potentialComponentsList = new List<Component>();

            RecursiveFindComponentsSweptByLine(testComponent, a, b, potentialComponentsList);
            if (potentialComponentsList.Count > 0)
            {
                Vector2 path = b - a;
                int steps = (int)(path.Length() / frequency);

                if (steps == 0)
                {
                    steps = 1;
                }

                for (int i = 0; i <= steps; i++)
                {
                    Vector2 stepPos = a + path * (((float)i) / steps);

                    foreach (Component potentialComponent in potentialComponentsList)
                    {
                        Component temp = null;

                        if (Component.ComponentTreeCollisionCheckInner(
                                potentialComponent,
                                stepPos,
                        out temp))
                        {
                            score++;
                        }
                    }
                }
            }

            return score;
        }

        /// <summary>
        /// Finds the first solid pixel along a→b. Sample spacing is testComponent's Scale/0.8,
        /// about 1.25 image pixels, so thin parts are not stepped over: length 100 at Scale 0.5
        /// gives 160 steps. Samples run from a towards b and candidates in pre-order, so the result
        /// is the earliest sample and, at that sample, the first candidate hit.
        /// </summary>
        internal static bool CollisionCheckSweptLineIterative(
          Component testComponent,
          Vector2 a,
          Vector2 b,
          out Component affectedComponent,
          out Vector2 impactPosition)
        {
            List<Component> potentialComponentsList = new List<Component>();

            RecursiveFindComponentsSweptByLine(testComponent, a, b, potentialComponentsList);
            if (potentialComponentsList.Count > 0)
            {
                // Throws when candidates exist and either endpoint is exactly the zero vector.
                if (a == Vector2.Zero || b == Vector2.Zero)
                {
                    throw new Exception("well well well what the flip");
                }

                Vector2 path = b - a;
                int steps = (int)(path.Length() * 0.8f / testComponent.Scale);

                if (steps == 0)
                {
                    steps = 1;
                }

                for (int i = 0; i <= steps; i++)
                {
                    Vector2 stepPos = a + path * (((float)i) / steps);

                    foreach (Component potentialComponent in potentialComponentsList)
                    {
                        if (Component.ComponentTreeCollisionCheckInner(
                                potentialComponent,
                                stepPos,
                        out affectedComponent))
                        {
                            impactPosition = stepPos;
                            return true;
                        }
                    }
                }
            }
            affectedComponent = null;
            impactPosition = Vector2.Zero;

            return false;
        }

        /// <summary>
        /// Returns a world-space surface normal for a point on this part and the stored pointyness
        /// byte. The point is converted into image pixels; inside the image the normal byte at that
        /// pixel is decoded and rotated by AbsoluteAngle. Outside the image the direction from
        /// AbsolutePosition to the point is returned, and with no normal map (0,−1) is returned;
        /// both give pointyness 0.
        /// </summary>
        public Vector2 LookupNormal(Vector2 spotToCheckInWorldCoords, out byte pointynessComparator)
        {
            ComponentStaticData csd = this.StaticData;
            pointynessComparator = 0;

            if (csd.NormalMap != null)
            {
                Vector2 worldToImageSpot = Vector2.Transform(spotToCheckInWorldCoords, this.WorldToImageTransform());
                
                if (Utility.PointIsInRect(
                    worldToImageSpot,
                    Vector2.Zero,
                    new Vector2(this.StaticData.BaseTextureWidth, this.StaticData.BaseTextureHeight)))
                {
                    int offset = (int)worldToImageSpot.X + (int)worldToImageSpot.Y * this.StaticData.BaseTextureWidth;

                    // Guards offsets at the image's far edge or past either map's length,
                    // answering (0,−1).
                    if (offset < 0 || offset > this.StaticData.PointynessMap.Length - 1 || offset > this.StaticData.NormalMap.Length - 1)
                    {
                        pointynessComparator = 0;
                        
                        return new Vector2(0f, -1f);
                    }
                    pointynessComparator = this.StaticData.PointynessMap[offset];

                    Vector2 out1 = Utility.ByteToNormal(this.StaticData.NormalMap[offset]);
                    
                    return Utility.Rotate(out1, this.AbsoluteAngle);
                }
                else
                {
                    pointynessComparator = 0;
                    
                    return Utility.SafeNormalize(spotToCheckInWorldCoords - this.AbsolutePosition);
                }
            }
            else
            {
                pointynessComparator = 0;
                
                return new Vector2(0f, -1f);
            }
        }
        /// <summary>
        /// Precomputes a normal byte and a pointyness byte for every pixel by calling GetNormal,
        /// skipped for NoClip parts or with no texture. Progress is printed every height/99 rows: a
        /// height of 396 prints at rows 0, 4, 8 and so on, while under 99 rows nothing prints until
        /// the final 100%.
        /// </summary>
        private void GenerateNormals()
        {

            ComponentStaticData csd = this.ComponentLevelStaticData;
            
            if (csd.BaseTexture != null && !csd.NoClip)
            {
                int width = csd.BaseTexture.Width;
                int height = csd.BaseTexture.Height;
                
                csd.NormalMap = new byte[width * height];
                csd.PointynessMap = new byte[width * height];
                
                int onePercent = height / 99;

                for (int y = 0; y < height; y++)
                {
                    if (onePercent != 0 && y % onePercent == 0)
                    {
                        GimbalGameManager.Console.Push((100 * y / height).ToString() + "%");
                    }

                    for (int x = 0; x < width; x++)
                    {
                        int offset = x + (y * width);
                        byte comparator = 0;

                        Coord spotToCheck = new Coord(x, y);
                        
                        csd.NormalMap[offset] = this.GetNormal(
                            spotToCheck, 
                            csd.HitArea, 
                            out comparator
                        );
                        csd.PointynessMap[offset] = comparator;
                    }
                }
                GimbalGameManager.Console.Push("100%");
            }
        }


        /// <summary>
        /// Estimates an outward normal by casting 64 rays on growing rings until some ray end falls
        /// on the other side of the shape edge from the start pixel. Ring radii go 5, 12.5, 23.75,
        /// 40.625… because the step grows by half each ring, and no new ring starts once the radius
        /// reaches half of InnerRadius. With no crossing, the direction from the image centre is
        /// used. Pointyness is the fraction of the 64 rays that crossed on the last ring, mapped to
        /// a byte.
        /// </summary>
        public byte GetNormal(Coord spotToCheck, bool[] hitArea, out byte pointynessComparator)
        {
            ComponentStaticData csd = this.ComponentLevelStaticData;

            bool crack = false;

            int steps = 64;
            float ringStep = 5; //this could be tuned I suppose

            int width = csd.BaseTexture.Width;
            int height = csd.BaseTexture.Height;

            bool spotIsInside = Physics.IntersectPixels(width, height, hitArea, spotToCheck);

            Vector2 sumVector = new Vector2(0f, 0f); //sum all of the collision vectors from this point
            int collisionsFound = 0;
            float radius = 0;

            while (!crack && radius < csd.InnerRadius / 2)
            {
                radius += ringStep;
                ringStep *= 1.50f;

                // Each ring starts a fresh sum, so only the first ring with a crossing contributes
                // to the normal.
                sumVector = new Vector2(0f, 0f);
                collisionsFound = 0;

                // 64 angles from −π up to, but not including, π.
                for (float theta = -(2f * (float)Math.PI / 2f); theta < 2f * (float)Math.PI / 2f; theta += 2f * (float)Math.PI / steps)
                {
                    Vector2 direction = new Vector2(0f, -radius);
                    direction = Utility.Rotate(direction, theta);

                    Coord rayEnd = new Coord(direction);

                    // A ray counts when its end lies on the opposite side, solid versus empty,
                    // from the start pixel.
                    if ((spotIsInside && !Physics.IntersectPixels(width, height, hitArea, spotToCheck + rayEnd)) ||
                        (!spotIsInside && Physics.IntersectPixels(width, height, hitArea, spotToCheck + rayEnd)))
                    {
                        crack = true;
                        sumVector += direction;
                        collisionsFound++;
                    }
                }
            }

            // For an inside pixel the crossing rays already point outward; for an outside pixel
            // they point at the shape, so the sum is negated.
            if (!spotIsInside)
            {
                sumVector *= -1;
            }

            if (!crack)
            {
                sumVector = spotToCheck.ToVector() - new Vector2(width / 2f, height / 2f);
            }

            pointynessComparator = Utility.RangeToByte((float)collisionsFound / (float)steps);

            return Utility.NormalToByte(Utility.SafeNormalize(sumVector));
        }


        /// <summary>
        /// Returns the topmost part of this subtree under a world point. Children are tried last to
        /// first and all before this part, matching Draw, where a parent is drawn before its
        /// children and a later child over an earlier one; this part's own pixel mask is tested
        /// last.
        /// </summary>
        public bool CheckSpotForHit(Vector2 spotToCheckInWorldCoords, out Component touchedComponent)
        {
            if (this.mChildAttachments != null)
            {
                for (int i = this.mChildAttachments.Count - 1; i >= 0; i--)
                {
                    Component comp = this.mChildAttachments[i];

                    if (comp.CheckSpotForHit(spotToCheckInWorldCoords, out touchedComponent))
                    {
                        return true;
                    }
                }
            }

            if (Physics.IntersectPixels(
                this.ImageToWorldTransform(),
                this.Width, this.Height,
                this.StaticData.OriginalPhysics.ImageCenterOfMass,
                this.StaticData.HitArea,
                spotToCheckInWorldCoords)
                )
            {
                touchedComponent = this;
                return true;
            }

            touchedComponent = null;
            return false;
        }

        /// <summary>
        /// Same search, except that when preferredComponent is reached and the point is on its own
        /// pixels it is returned ahead of its own children. A preferred core gets no such priority.
        /// </summary>
        public bool CheckSpotForHit(Vector2 spotToCheckInWorldCoords, Component preferredComponent, out Component touchedComponent)
        {
            touchedComponent = null;

            if (preferredComponent == this && !this.IsCoreComponent)
            {
                if (Physics.IntersectPixels(
                    this.ImageToWorldTransform(),
                    this.Width, this.Height,
                    this.StaticData.OriginalPhysics.ImageCenterOfMass,
                    this.StaticData.HitArea,
                    spotToCheckInWorldCoords)
                    )
                {
                    touchedComponent = this;
                    return true;
                }
            }

            if (this.mChildAttachments != null)
            {
                for (int i = this.mChildAttachments.Count - 1; i >= 0; i--)
                {
                    Component comp = this.mChildAttachments[i];

                    if (comp.CheckSpotForHit(spotToCheckInWorldCoords, preferredComponent, out touchedComponent))
                    {
                        return true;
                    }
                }
            }
            
            if (Physics.IntersectPixels(
                this.ImageToWorldTransform(),
                this.Width, this.Height,
                this.StaticData.OriginalPhysics.ImageCenterOfMass,
                this.StaticData.HitArea,
                spotToCheckInWorldCoords)
                )
            {
                touchedComponent = this;
                return true;
            }

            touchedComponent = null;
            return false;
        }
        
        /// <summary>
        /// Looks for the part a new component could be mounted on at a world point. The point plus
        /// the mounting part's bounding rectangle must fit inside the square from −112 to 112, or
        /// nothing is offered. A part of preferredType wins outright when hit outside its no-mount
        /// mask; otherwise children are searched last to first, then this part. Landing on a
        /// no-mount mask sets touchPick without mountPick, and a child reporting that stops the
        /// search with false so a part underneath cannot be chosen.
        /// </summary>
        public bool CheckSpotForMountable(
            Component mountingComponent,
            Vector2 spotToCheckInWorldCoords,
            Component ignoreComponent,
            Type preferredType,
            out Component mountPick, out Component touchPick)
        {
            mountPick = null;
            touchPick = null;

            if (spotToCheckInWorldCoords.X + mountingComponent.BoundingRectangle.Left < -112 ||
                spotToCheckInWorldCoords.X + mountingComponent.BoundingRectangle.Right > 112 ||
                spotToCheckInWorldCoords.Y + mountingComponent.BoundingRectangle.Top < -112 ||
                spotToCheckInWorldCoords.Y + mountingComponent.BoundingRectangle.Bottom > 112)
            {
                return false;
            }

            if (preferredType != null && preferredType.IsInstanceOfType(this))
            {
                if (Physics.IntersectPixels(
                    this.ImageToWorldTransform(),
                    this.Width, this.Height,
                    this.StaticData.OriginalPhysics.ImageCenterOfMass,
                    this.StaticData.HitArea,
                    spotToCheckInWorldCoords)
                    )
                {
                    if (!Physics.IntersectPixels(
                        this.ImageToWorldTransform(),
                        this.Width, this.Height,
                        this.StaticData.OriginalPhysics.ImageCenterOfMass,
                        this.StaticData.NoMountArea,
                        spotToCheckInWorldCoords)
                        )
                    {
                        mountPick = this;
                        touchPick = this;
                        return true;
                    }
                }
            }

            if (this.mChildAttachments != null)
            {
                for (int i = this.mChildAttachments.Count - 1; i >= 0; i--)
                {
                    Component comp = this.mChildAttachments[i];
                    if (comp.CheckSpotForMountable(mountingComponent, spotToCheckInWorldCoords, ignoreComponent, preferredType, out mountPick, out touchPick))
                    {
                        return true;
                    }
                    else if (touchPick != null)
                    {
                        return false; //bail early due to component blocking someone else's mountability
                    }
                }
            }
            
            // Only this part's own test honours ignoreComponent; its children were already
            // searched above.
            if (this != ignoreComponent)
            {
                if (Physics.IntersectPixels(
                    this.ImageToWorldTransform(),
                    this.Width, this.Height,
                    this.StaticData.OriginalPhysics.ImageCenterOfMass,
                    this.StaticData.HitArea,
                    spotToCheckInWorldCoords)
                    )
                {
                    if (Physics.IntersectPixels(
                        this.ImageToWorldTransform(),
                        this.Width, this.Height,
                        this.StaticData.OriginalPhysics.ImageCenterOfMass,
                        this.StaticData.NoMountArea,
                        spotToCheckInWorldCoords)
                        )
                    {
                        touchPick = this;
                        return false;
                    }

                    mountPick = this;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when the world point lies on the landing mask generated from the _landing image.
        /// </summary>
        public bool CheckSpotForDockable(Vector2 spotToCheckInWorldCoords)
        {
            return Physics.IntersectPixels(
                this.ImageToWorldTransform(),
                this.Width, this.Height,
                this.StaticData.OriginalPhysics.ImageCenterOfMass,
                this.StaticData.LandingArea,
                spotToCheckInWorldCoords)
            ;
        }
        /// <summary>
        /// Cheap gate before the sweep: the distance from a's centre to the projectile's current
        /// position must be under a's outer radius plus the distance the projectile moves this
        /// frame. Example: radius 50, speed 600 and a 1/60 s frame allow up to 60 units.
        /// </summary>
        internal static bool CollisionCheckProjectileFast(
            Component a,
            BaseProjectile b,
            GameTime gameTime,
            out Component affectedComponent,
            out Vector2 impactPosition)
        {
            Vector2 lastPositionOfProjectile = b.Physics.LastPosition;
            Vector2 positionOfProjectile = b.Physics.Position;
            float circleTocircleDistance = (a.AbsolutePosition - b.Physics.Position).Length();

            if (circleTocircleDistance < a.OuterRadius + b.Physics.Speed * (float)gameTime.ElapsedGameTime.TotalSeconds)
            {
                return CollisionCheckSweptLineIterative(
                    a,
                    lastPositionOfProjectile,
                    positionOfProjectile,
                    out affectedComponent,
                    out impactPosition);
            }

            affectedComponent = null;
            impactPosition = Vector2.Zero;
            return false;
        }

        /// <summary>
        /// Scores how much of a ray crosses a's solid pixels, sampling only a window twice the
        /// outer radius long, centred where a's centre projects onto the ray, clamped to end no
        /// later than the ray, and starting at the ray start when that start is inside the circle.
        /// Spacing is the full ray length over numTests: a 1000-unit ray, 100 tests and radius 50
        /// space samples 10 apart, 11 in the window. Scores 0 when the centre is behind the start
        /// and the start is outside.
        /// </summary>
        internal static int CollisionCheckRayScore(
            Component a,
            Vector2 rayStart,
            Vector2 rayEnd,
            int numTests)
        {
            Vector2 endToCircle = a.AbsolutePosition - rayStart;
            float rayDist = (rayEnd - rayStart).Length();
            bool inside = endToCircle.Length() < a.OuterRadius;
            Vector2 rayVec = rayEnd - rayStart;

            rayVec = Utility.SafeNormalize(rayVec);
            float projCircleOntoLine = Vector2.Dot(a.AbsolutePosition - rayStart, rayVec);
            if (projCircleOntoLine > 0f || inside)
            {
                if (projCircleOntoLine > rayDist - a.OuterRadius)
                {
                    projCircleOntoLine = rayDist - a.OuterRadius;
                }

                Vector2 sweepStartPos = rayStart + projCircleOntoLine * rayVec;
                Vector2 addAmount = rayVec * a.OuterRadius;
                Vector2 startScanPos = sweepStartPos - addAmount;
                Vector2 endScanPos = sweepStartPos + addAmount;

                if (inside)
                {
                    startScanPos = rayStart;
                }

                float frequency = rayDist / numTests;

                return CollisionCheckSweptLineScore(a, startScanPos, endScanPos, frequency);
            }

            return 0;
        }

        /// <summary>
        /// Same windowing for a beam, but the window is clamped by BeamRange instead of the segment
        /// length and the result is the first hit from CollisionCheckSweptLineIterative. The ray
        /// starts at the beam's Physics position, and a beam whose start and end points coincide
        /// never hits.
        /// </summary>
        internal static bool CollisionCheckBeamFast(
            Component a,
            BaseLaserBeam b,
            out Component affectedComponent,
            out Vector2 impactPosition)
        {
            if (b.BeamStartPoint == b.BeamEndPoint)
            {
                affectedComponent = null;
                impactPosition = Vector2.Zero;
                return false;
            }

            Vector2 rayStart = b.Physics.Position;
            Vector2 rayEnd = b.BeamEndPoint;
            Vector2 endToCircle = a.AbsolutePosition - rayStart;
            bool inside = endToCircle.Length() < a.OuterRadius;
            Vector2 rayVec = rayEnd - rayStart;

            rayVec = Utility.SafeNormalize(rayVec);
            float projCircleOntoLine = Vector2.Dot(a.AbsolutePosition - rayStart, rayVec);

            if (projCircleOntoLine > 0f || inside)
            {
                if (projCircleOntoLine > b.BeamRange - a.OuterRadius)
                {
                    projCircleOntoLine = b.BeamRange - a.OuterRadius;
                }

                Vector2 sweepStartPos = rayStart + projCircleOntoLine * rayVec;
                Vector2 addAmount = rayVec * a.OuterRadius;
                Vector2 startScanPos = sweepStartPos - addAmount;
                Vector2 endScanPos = sweepStartPos + addAmount;

                if (inside)
                {
                    startScanPos = rayStart;
                }

                return CollisionCheckSweptLineIterative(
                    a,
                    startScanPos,
                    endScanPos,
                    out affectedComponent,
                    out impactPosition);
            }

            affectedComponent = null;
            impactPosition = Vector2.Zero;
            return false;
        }

        /// <summary>
        /// Tests part A against part B and, before that, against each of B's children recursively,
        /// unless B is a missile, whose children are skipped. A hit in B's subtree is reported with
        /// affectedComponent set to A and otherAffectedComponent left at the B-side part found. The
        /// pixel test needs both hit masks and a passing inner-circle test, and both parts'
        /// OwnerVehicle must be set.
        /// </summary>
        private static bool ComponentTreeCollisionCheckInner(
            Component A, 
            Component B,
            out Vector2 contactPoint,
            out Component affectedComponent, 
            out Component otherAffectedComponent)
        {
            if (B.mChildAttachments != null)
            {
                foreach (Component bChild in B.mChildAttachments)
                {
                    if (!B.IsMissile)
                    {
                        if (ComponentTreeCollisionCheckInner(A, bChild, out contactPoint, out affectedComponent, out otherAffectedComponent))
                        {
                            affectedComponent = A;
                            return true;
                        }
                    }
                }
            }

            if (A.HitArea != null && B.HitArea != null)
            {
                if (Component.SecondPassCollisionCheck(A, B))
                {
                    // Each side that is not a HugeObject has its outline tested against the other
                    // side's mask; when both are huge, both directions are tried.
                    if (A.OwnerVehicle.ClippingType != ClippingType.HugeObject &&
                        Physics.IntersectPixelsOutlineToShape2(
                            A.ImageToWorldTransform(), A.Width, A.Height, A.StaticData.OriginalPhysics.ImageCenterOfMass, A.InnerRadius, A.StaticData.OutlineList,
                            B.ImageToWorldTransform(), B.Width, B.Height, B.StaticData.OriginalPhysics.ImageCenterOfMass, B.InnerRadius, B.HitArea,
                            out contactPoint) ||
                            (B.OwnerVehicle.ClippingType != ClippingType.HugeObject &&
                        Physics.IntersectPixelsOutlineToShape2(
                            B.ImageToWorldTransform(), B.Width, B.Height, B.StaticData.OriginalPhysics.ImageCenterOfMass, B.InnerRadius, B.StaticData.OutlineList,
                            A.ImageToWorldTransform(), A.Width, A.Height, A.StaticData.OriginalPhysics.ImageCenterOfMass, A.InnerRadius, A.HitArea,
                            out contactPoint)) ||
                            (A.OwnerVehicle.ClippingType == ClippingType.HugeObject &&
                        B.OwnerVehicle.ClippingType == ClippingType.HugeObject &&
                        Physics.IntersectPixelsOutlineToShape2(
                            A.ImageToWorldTransform(), A.Width, A.Height, A.StaticData.OriginalPhysics.ImageCenterOfMass, A.InnerRadius, A.StaticData.OutlineList,
                            B.ImageToWorldTransform(), B.Width, B.Height, B.StaticData.OriginalPhysics.ImageCenterOfMass, B.InnerRadius, B.HitArea,
                            out contactPoint)) ||
                            (A.OwnerVehicle.ClippingType == ClippingType.HugeObject &&
                            B.OwnerVehicle.ClippingType == ClippingType.HugeObject &&
                        Physics.IntersectPixelsOutlineToShape2(
                            B.ImageToWorldTransform(), B.Width, B.Height, B.StaticData.OriginalPhysics.ImageCenterOfMass, B.InnerRadius, B.StaticData.OutlineList,
                            A.ImageToWorldTransform(), A.Width, A.Height, A.StaticData.OriginalPhysics.ImageCenterOfMass, A.InnerRadius, A.HitArea,
                            out contactPoint))
                    )
                    {
                        // Contact feeds Draw's debug colouring.
                        A.Contact = true;
                        B.Contact = true;
                        affectedComponent = A;
                        otherAffectedComponent = B;
                        return true;
                    }
                    else
                    {
                        contactPoint = Vector2.Zero;
                        affectedComponent = null;
                        otherAffectedComponent = null;
                        return false;
                    }
                }
            }

            contactPoint = Vector2.Zero;
            affectedComponent = null;
            otherAffectedComponent = null;
            return false;                
        }

        /// <summary>
        /// Point test against one part: it needs a hit mask and positive hit points, so a part
        /// already at zero is passed through, then the inner circle, then the pixel mask.
        /// </summary>
        private static bool ComponentTreeCollisionCheckInner(
            Component a,
            Vector2 bPointPos,
            out Component affectedComponent)
        {
            if (a.HitArea != null && a.HitPoints > 0)
            {
                if (Component.SecondPassCollisionCheck(a, bPointPos))
                {
                    if (Physics.IntersectPixels(
                        a.ImageToWorldTransform(),
                        a.Width, a.Height,
                        a.StaticData.OriginalPhysics.ImageCenterOfMass,
                        a.HitArea,
                        bPointPos)
                        )
                    {
                        affectedComponent = a;
                        return true;
                    }

                    affectedComponent = null;
                    return false;
                }
            }
            
            affectedComponent = null;
            return false;
        }

        #endregion

        #region Drawing

        /// <summary>
        /// Draws this subtree in one pass: a debug overlay, then the sprite, the children, the
        /// decals and the short-lived decals, then more debug detail, everything after the overlay
        /// gated by the root's frustum flag. With RenderVisibility at 1 or more the sprite draws
        /// normally, between 0 and 1 a tinted silhouette fades in ahead of it, and at 0 only the
        /// sprite is skipped while children and decals are still visited.
        /// </summary>
        public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch, int iteration, bool isGlowyDraw)
        {
            if (GimbalGameManager.ClientOptions.DebugMode)
            {
                // Marker colour priority: blue while the vehicle is not cleared for clipping, then
                // red on contact, yellow when close, faint white otherwise.
                Color color;

                if (!this.OwnerVehicle.ClearedForClipping)
                {
                    color = new Color(0, 0, 255, 255);
                }
                else if (this.mContact)
                {
                    color = new Color(255, 0, 0, 255);
                }
                else if (this.mClose)
                {
                    color = new Color(255, 255, 0, 150);
                }
                else
                {
                    color = new Color(255, 255, 255, 50);
                }
                
                // The marker scale is radius/128, so the same sprite grows with the outer radius
                // here and with the inner radius below.
                float outerRadiusScaleFudge = this.mOuterRadius / 128;
                Vector2 markerOrigin = new Vector2((int)(this.mMarkerTexture.Width / 2), (int)(this.mMarkerTexture.Height / 2));
                
                spriteBatch.Draw(
                    this.mMarkerTexture,
                    this.AbsolutePosition,
                    null,
                    color,
                    this.AbsoluteAngle,
                    markerOrigin,
                    outerRadiusScaleFudge,
                    SpriteEffects.None,
                    0
                );
                
                float innerRadiusScaleFudge = this.StaticData.InnerRadius / 128;
                spriteBatch.Draw(
                    this.mMarkerTexture,
                    this.AbsolutePosition,
                    null,
                    color,
                    this.AbsoluteAngle,
                    markerOrigin,
                    innerRadiusScaleFudge,
                    SpriteEffects.None,
                    0
                );

                if (IsCoreComponent)
                {
                    spriteBatch.DrawString(
                        this.mGenericFont,
                        "VehicleID=" + this.OwnerVehicle.VehicleWorldID,
                        AbsolutePosition + new Vector2(100, -100),
                        Color.Blue,
                        0f,
                        Vector2.Zero,
                        2f,
                        SpriteEffects.None,
                        0
                    );
                    spriteBatch.DrawString(
                        this.mGenericFont,
                        "clip=" + this.OwnerVehicle.ClearedForClipping.ToString(),
                        AbsolutePosition + new Vector2(100, -70),
                        Color.Blue,
                        0f,
                        Vector2.Zero,
                        2f,
                        SpriteEffects.None,
                        0
                    );
                    spriteBatch.DrawString(
                        this.mGenericFont,
                        "state=" + this.OwnerVehicle.BehaviorState.ToString(),
                        AbsolutePosition + new Vector2(100, -40),
                        Color.Blue,
                        0f,
                        Vector2.Zero,
                        2f,
                        SpriteEffects.None,
                        0
                    );
                }
            }

            if (this.IsInViewFrustum)
            {
                if (this.Alive && this.StaticData.BaseTexture != null)
                {
                    if (OwnerVehicle == null)
                    {
                        spriteBatch.Draw(
                            this.StaticData.BaseTexture,
                            this.AbsolutePosition,
                            null,
                            this.mRenderColor,
                            this.AbsoluteAngle,
                            this.StaticData.OriginalPhysics.ImageCenterOfMass,
                            this.StaticData.Scale,
                            SpriteEffects.None,
                            0f
                        );
                    }
                    else
                    {
                        if (OwnerVehicle.RenderVisibility >= 1f)
                        {
                            spriteBatch.Draw(
                                this.StaticData.BaseTexture,
                                this.AbsolutePosition,
                                null,
                                this.mRenderColor,
                                this.AbsoluteAngle,
                                this.StaticData.OriginalPhysics.ImageCenterOfMass,
                                this.StaticData.Scale,
                                SpriteEffects.None,
                                0f
                            );
                        }
                        else if (OwnerVehicle.RenderVisibility > 0f)
                        {
                            // The silhouette alpha is three times the visibility, capped at 1:
                            // visibility 0.2 draws the world-colour silhouette at 0.6 and the
                            // sprite at 0.2.
                            float lightScaler = OwnerVehicle.RenderVisibility * 3;

                            lightScaler = MathHelper.Clamp(lightScaler, 0f, 1f);

                            spriteBatch.Draw(
                                    this.StaticData.WhiteTexture,
                                    this.AbsolutePosition,
                                    null,
                                    new Color(this.World.AverageColor, lightScaler),
                                    this.AbsoluteAngle,
                                    this.StaticData.OriginalPhysics.ImageCenterOfMass,
                                    this.StaticData.Scale,
                                    SpriteEffects.None,
                                    0f
                            );
                            spriteBatch.Draw(
                                this.StaticData.BaseTexture,
                                this.AbsolutePosition,
                                null,
                                new Color(this.mRenderColor, OwnerVehicle.RenderVisibility),
                                this.AbsoluteAngle,
                                this.StaticData.OriginalPhysics.ImageCenterOfMass,
                                this.StaticData.Scale,
                                SpriteEffects.None,
                                0f
                            );
                        }
                    }
                }

                if (this.mChildAttachments != null)
                {
                    foreach (Component child in this.mChildAttachments)
                    {
                        child.Draw(gameTime, spriteBatch, iteration, isGlowyDraw);
                    }
                }

                if (this.mDecals != null)
                {
                    foreach (BaseDecal decal in this.mDecals)
                    {
                        decal.Draw(gameTime, spriteBatch, iteration, isGlowyDraw);
                    }
                }

                if (this.mShortLivedDecals != null)
                {
                    foreach (BaseDecal decal in this.mShortLivedDecals)
                    {
                        decal.Draw(gameTime, spriteBatch, iteration, isGlowyDraw);
                    }
                }

                if (GimbalGameManager.ClientOptions.DebugMode)
                {
                    // Debug text anchors at the bounding rectangle's bottom-right corner, rotated
                    // with the part.
                    Vector2 pos = this.AbsolutePosition + Vector2.Transform(this.BoundingRectangle.BottomRightPosition, Matrix.CreateRotationZ(this.AbsoluteAngle));

                    if (this.IsCoreComponent)
                    {
                        spriteBatch.DrawString(
                            this.mGenericFont,
                            "m=" + string.Format("{0:0.#}", this.Physics.Mass),
                            pos + new Vector2(0, 0),
                            Color.White,
                            0f,
                            Vector2.Zero,
                            1f,
                            SpriteEffects.None,
                            0
                        );
                        // The moment is printed divided by 4000, and the centre of mass below as
                        // the negated CoMAdjustment, that is the combined centre relative to the
                        // core's image centre in the core's frame.
                        spriteBatch.DrawString(
                            this.mGenericFont,
                            "i=" + string.Format("{0:0.#}", this.Physics.Moment / 4000f),
                            pos + new Vector2(0, 12),
                            Color.White,
                            0f,
                            Vector2.Zero,
                            1f,
                            SpriteEffects.None,
                            0
                        );
                        spriteBatch.DrawString(
                            this.mGenericFont,
                            "com=(" + string.Format("{0:0.#}", -this.Physics.CoMAdjustment.X) + "," + string.Format("{0:0.#}", -this.Physics.CoMAdjustment.Y) + ")",
                            pos + new Vector2(0, 24),
                            Color.White,
                            0f,
                            Vector2.Zero,
                            1f,
                            SpriteEffects.None,
                            0
                        );
                        spriteBatch.DrawString(
                            this.mGenericFont,
                            "rcs=" + string.Format("{0:0.##}", this.RadarCrossSection),
                            pos + new Vector2(0, 36),
                            Color.White,
                            0f,
                            Vector2.Zero,
                            1f,
                            SpriteEffects.None,
                            0
                        );
                        spriteBatch.DrawString(
                            this.mGenericFont,
                            "$" + string.Format("{0:0}", OwnerVehicle.Price),
                            pos + new Vector2(0, 48),
                            Color.White,
                            0f,
                            Vector2.Zero,
                            1f,
                            SpriteEffects.None,
                            0
                        );
                    }

                    // Marks the subassembly centre of mass at AbsolutePosition minus the rotated
                    // CoMAdjustment, which for the core is exactly Physics.Position, and joins it
                    // to the part's centre with a line.
                    Vector2 comOffsetReal = Vector2.Transform(this.Physics.CoMAdjustment, Matrix.CreateRotationZ(this.AbsoluteAngle));
                    Vector2 markerOrigin = new Vector2((int)(this.mCoMTexture.Width / 2), (int)(this.mCoMTexture.Height / 2));
                    float scale = .25f;

                    if (this.IsCoreComponent)
                    {
                        scale = 0.6f;
                    }

                    spriteBatch.Draw(
                       this.mCoMTexture,
                       this.AbsolutePosition - comOffsetReal,
                       null,
                       Color.Green,
                       this.AbsoluteAngle,
                       markerOrigin,
                       scale,
                       SpriteEffects.None,
                       0
                   );
                    this.mCoMLine.Draw(spriteBatch, this.AbsolutePosition, this.AbsolutePosition - comOffsetReal, 0.2f, 1f);

                    if (this.IsCoreComponent)
                    {
                        Vector2 tl = Vector2.Transform(this.BoundingRectangle.TopLeftPosition, Matrix.CreateRotationZ(this.AbsoluteAngle));
                        Vector2 tr = Vector2.Transform(this.BoundingRectangle.TopRightPosition, Matrix.CreateRotationZ(this.AbsoluteAngle));
                        Vector2 bl = Vector2.Transform(this.BoundingRectangle.BottomLeftPosition, Matrix.CreateRotationZ(this.AbsoluteAngle));
                        Vector2 br = Vector2.Transform(this.BoundingRectangle.BottomRightPosition, Matrix.CreateRotationZ(this.AbsoluteAngle));

                        this.mCoMLine.Draw(spriteBatch, this.AbsolutePosition + tl, this.AbsolutePosition + tr, 0.2f, 1f);
                        this.mCoMLine.Draw(spriteBatch, this.AbsolutePosition + bl, this.AbsolutePosition + br, 0.2f, 1f);

                        this.mCoMLine.Draw(spriteBatch, this.AbsolutePosition + tl, this.AbsolutePosition + bl, 0.2f, 1f);
                        this.mCoMLine.Draw(spriteBatch, this.AbsolutePosition + tr, this.AbsolutePosition + br, 0.2f, 1f);
                    }

                    // Debug dots over the fire-effect points and the outline pixels, mapped from
                    // image to world coordinates.
                    if (this.IsCoreComponent && this.StaticData.FireEffectsAreaList != null)
                    {
                        foreach (Coord spark in this.StaticData.FireEffectsAreaList)
                        {
                            Vector2 pos3 = new Vector2(spark.X, spark.Y);
                            pos3 = Vector2.Transform(pos3, this.ImageToWorldTransform());
                            Vector2 comMarkerOrigin = new Vector2((int)(this.mCoMTexture.Width / 2), (int)(this.mCoMTexture.Height / 2));

                            spriteBatch.Draw(
                               this.mCoMTexture,
                               pos3,
                               null,
                               new Color(255, 255, 0, 80),
                               this.AbsoluteAngle,
                               comMarkerOrigin,
                               .2f,
                               SpriteEffects.None,
                               0
                           );
                        }
                    }

                    if (this.IsCoreComponent && this.StaticData.OutlineList != null)
                    {
                        foreach (Coord spark in this.StaticData.OutlineList)
                        {
                            Vector2 pos3 = new Vector2(spark.X, spark.Y);
                            pos3 = Vector2.Transform(pos3, this.ImageToWorldTransform());
                            Vector2 comMarkerOrigin = new Vector2((int)(this.mCoMTexture.Width / 2), (int)(this.mCoMTexture.Height / 2));

                            spriteBatch.Draw(
                               this.mCoMTexture,
                               pos3,
                               null,
                               new Color(0, 0, 255, 90),
                               this.AbsoluteAngle,
                               comMarkerOrigin,
                               .12f,
                               SpriteEffects.None,
                               0
                           );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Editor drawing at scale 1 rather than the static Scale. Mirroring negates only the X of
        /// the position, not the sprite, and a colour with zero alpha skips its layer, so the base
        /// image and the no-mount image can be shown independently.
        /// </summary>
        public virtual void DrawForEditor(SpriteBatch spriteBatch, Color color, Color noMountAreaColor, bool mirror)
        {
            Vector2 mirrorMultiplier = new Vector2(1f, 1f);

            if (mirror)
            {
                mirrorMultiplier = new Vector2(-1f, 1f);
            }

            if (this.StaticData.BaseTexture != null && color.A != 0)
            {
                spriteBatch.Draw(
                    this.StaticData.BaseTexture,
                    this.AbsolutePosition * mirrorMultiplier,
                    null,
                    color,
                    this.AbsoluteAngle,
                    this.StaticData.OriginalPhysics.ImageCenterOfMass,
                    1.0f,
                    SpriteEffects.None,
                    0f
                );
            }
            if (this.StaticData.NoMountTexture != null && noMountAreaColor.A != 0)
            {
                spriteBatch.Draw(
                    this.StaticData.NoMountTexture,
                    this.AbsolutePosition * mirrorMultiplier,
                    null,
                    noMountAreaColor,
                    this.AbsoluteAngle,
                    this.StaticData.OriginalPhysics.ImageCenterOfMass,
                    1.0f,
                    SpriteEffects.None,
                    0
                );
            }

            // In debug mode the ID is printed on every non-software part.
            if (GimbalGameManager.ClientOptions.DebugMode && !(this is BaseSoftwareComponent))
            {
                spriteBatch.DrawString(Utility.LoadFont("smallfont"), this.ComponentID.ToString(), this.AbsolutePosition, Color.White);
            }
        }

        /// <summary>
        /// Draws this part and then its subtree for the editor; the debug box uses the bounding
        /// rectangle without rotation.
        /// </summary>
        public void DrawAllForEditor(SpriteBatch spriteBatch, Color color, Color noMountAreaColor, bool mirror)
        {
            this.DrawForEditor(spriteBatch, color, noMountAreaColor, mirror);

            if (this.mChildAttachments != null)
            {
                foreach (Component child in mChildAttachments)
                {
                    child.DrawAllForEditor(spriteBatch, color, noMountAreaColor, mirror);
                }
            }

            if (GimbalGameManager.ClientOptions.DebugMode)
            {
                Vector2 tl = this.BoundingRectangle.TopLeftPosition;
                Vector2 tr = this.BoundingRectangle.TopRightPosition;
                Vector2 bl = this.BoundingRectangle.BottomLeftPosition;
                Vector2 br = this.BoundingRectangle.BottomRightPosition;

                this.mCoMLine.Draw(spriteBatch, this.AbsolutePosition + tl, this.AbsolutePosition + tr, 0.2f, 1f);
                this.mCoMLine.Draw(spriteBatch, this.AbsolutePosition + bl, this.AbsolutePosition + br, 0.2f, 1f);

                this.mCoMLine.Draw(spriteBatch, this.AbsolutePosition + tl, this.AbsolutePosition + bl, 0.2f, 1f);
                this.mCoMLine.Draw(spriteBatch, this.AbsolutePosition + tr, this.AbsolutePosition + br, 0.2f, 1f);
            }
        }
        /// <summary>
        /// Underglow is drawn only for thrusters and the core, and only while the tree is in view
        /// and the part is alive; children are still visited when this part draws none. Alpha is a
        /// small base value scaled by the camera zoom fudge and, for the client's own team, by
        /// RenderVisibility; the other team's tint is a warmer colour with a slightly higher base
        /// alpha that replaces the colour built before it.
        /// </summary>
        public virtual void DrawUnderglow(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (this.IsInViewFrustum)
            {
                if (this.Alive && this.StaticData.UnderglowTexture != null)
                {
                    float scaleFudge = 0.7f * this.World.Camera.ZoomScaleFudge(0.1f);
                    
                    if (this is BaseThruster)
                    {
                        Color useThisColor = new Color(new Color(230, 250, 255), 0.0666f * scaleFudge);
                        useThisColor = Utility.MultiplyAlpha(useThisColor, OwnerVehicle.RenderVisibility);

                        if (this.World.ClientPlayer.Team != this.OwnerPlayer.Team)
                        {
                            useThisColor = new Color(new Color(255, 220, 170), 0.0862f * scaleFudge);
                        }

                        spriteBatch.Draw(
                            StaticData.UnderglowTexture,
                            AbsolutePosition,
                            null,
                            useThisColor,
                            AbsoluteAngle,
                            StaticData.OriginalPhysics.ImageCenterOfMass,
                            1.0f,
                            SpriteEffects.None,
                            0f
                        );
                    }
                    else if (this.IsCoreComponent)
                    {
                        Color useThisColor = new Color(new Color(230, 250, 255), 0.047f * scaleFudge);
                        useThisColor = Utility.MultiplyAlpha(useThisColor, OwnerVehicle.RenderVisibility);

                        if (this.World.ClientPlayer.Team != this.OwnerPlayer.Team)
                        {
                            useThisColor = new Color(new Color(255, 220, 170), 0.0627f * scaleFudge);
                        }

                        spriteBatch.Draw(
                            StaticData.UnderglowTexture,
                            AbsolutePosition,
                            null,
                            useThisColor,
                            AbsoluteAngle,
                            StaticData.OriginalPhysics.ImageCenterOfMass,
                            1.0f,
                            SpriteEffects.None,
                            0f
                        );
                    }
                }

                if (this.mChildAttachments != null)
                {
                    foreach (Component child in this.mChildAttachments)
                    {
                        child.DrawUnderglow(gameTime, spriteBatch);
                    }
                }
            }
        }

        /// <summary>
        /// Draws the underglow texture tinted with the caller's colour, with no team or visibility
        /// handling, and does not recurse.
        /// </summary>
        public virtual void DrawAura(
           GameTime gameTime,
           SpriteBatch spriteBatch,
           Color auraColor)
        {
            if (this.IsInViewFrustum && this.Alive)
            {
                if (this.StaticData.UnderglowTexture != null)
                {
                    spriteBatch.Draw(
                        StaticData.UnderglowTexture,
                        AbsolutePosition,
                        null,
                        auraColor,
                        AbsoluteAngle,
                        StaticData.OriginalPhysics.ImageCenterOfMass,
                        1.0f,
                        SpriteEffects.None,
                        0f
                    );
                }
            }
        }
        
        /// <summary>
        /// Same as DrawAura with the X position negated.
        /// </summary>
        public virtual void DrawAuraMirrored(
            GameTime gameTime,
            SpriteBatch spriteBatch,
            Color auraColor)
        {
            if (this.IsInViewFrustum && this.Alive)
            {
                if (this.StaticData.UnderglowTexture != null)
                {
                    spriteBatch.Draw(
                        StaticData.UnderglowTexture,
                        AbsolutePosition * new Vector2(-1f, 1f),
                        null,
                        auraColor,
                        AbsoluteAngle,
                        StaticData.OriginalPhysics.ImageCenterOfMass,
                        1.0f,
                        SpriteEffects.None,
                        0f
                    );
                }
            }
        }

        /// <summary>
        /// Draws this part's HUD outline and then its subtree's, placed relative to the root and
        /// turned by TotalAngle, which leaves out the core's own rotation so the outline stays in
        /// the ship's frame. The colour is a greyscale of the hit-point ratio with the caller's
        /// alpha applied.
        /// </summary>
        public virtual void DrawOutline(SpriteBatch spriteBatch, Vector2 screenPos, float scale, float alpha)
        {
            Color hardcodedHealthColor = Utility.GetHealthColorGreyscale(this.mHitPoints / this.StaticData.MaxHitPoints);
            
            if (this.StaticData.HUDOutlineTexture != null)
            {
                float ang = TotalAngle;
                Vector2 pos = screenPos + GetTotalOffsetFromParent(RootParentAttachment) * scale;

                spriteBatch.Draw(
                    StaticData.HUDOutlineTexture,
                    pos,
                    null,
                    Utility.MultiplyAlpha(hardcodedHealthColor, alpha),
                    ang,
                    StaticData.OriginalPhysics.ImageCenterOfMass,
                    scale,
                    SpriteEffects.None,
                    0f
                );
            }

            if (this.mChildAttachments != null)
            {
                foreach (Component child in this.mChildAttachments)
                {
                    child.DrawOutline(spriteBatch, screenPos, scale, alpha);
                }
            }
        }

        /// <summary>
        /// The base only forwards to children; subclasses add their own HUD.
        /// </summary>
        public virtual void DrawHUD(SpriteBatch spriteBatch, Camera camera, Vector2 mouse)
        {
            if (this.mChildAttachments != null)
            {
                foreach (Component child in this.mChildAttachments)
                {
                    child.DrawHUD(spriteBatch, camera, mouse);
                }
            }
        }
        #endregion

        #region Generate StaticData

        /// <summary>
        /// Builds the hit mask and two pixel lists from the texture colours. Solid pixels for which
        /// Utility.ImageCheckForAlphaR1 reports true go into the outline list, and those with x+y
        /// odd also go into the cheap list, a checkerboard half: (1,0) is kept, (1,1) is not.
        /// </summary>
        private void WhittleHitArea(Color[] inTextureData, int width, int height)
        {
            ComponentStaticData csd = this.ComponentLevelStaticData;

            csd.CheapHitAreaList = new List<Coord>();
            csd.OutlineList = new List<Coord>();
            csd.HitArea = new bool[width * height];

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int offset = x + y * width;
                    
                    if (inTextureData[offset].A >= Component.ImageCollisionMinAlpha)
                    {
                        csd.HitArea[offset] = true;
                        
                        bool oddity = false;
                        
                        if ((x + y) % 2 != 0)
                        {
                            oddity = true;
                        }

                        if (Utility.ImageCheckForAlphaR1(inTextureData, x, y, width, height))
                        {
                            if (oddity)
                            {
                                csd.CheapHitAreaList.Add(new Coord(x, y));
                            }
                            
                            csd.OutlineList.Add(new Coord(x, y));
                        }
                    }
                    else
                    {
                        csd.HitArea[offset] = false;
                    }
                }
            }
        }

        /// <summary>
        /// Searches rings of radius 1 up to radius around a pixel, about 4π·r samples per ring, for
        /// a fully transparent pixel, and returns white whose alpha is 255 minus 255·(r−1)/radius
        /// for the ring found: with radius 3, ring 1 gives 255, ring 2 gives 170, ring 3 gives 85.
        /// Sample coordinates are clamped to at least 1 and the lookup index uses fieldY−1. With no
        /// transparent pixel it returns transparent black.
        /// </summary>
        private static Color PixelProxCheck(Color[] inTextureData, int textureWidth, int x, int y, int radius)
        {
            for (int curRadius = 1; curRadius <= radius; curRadius++)
            {
                float circleCount = 4 * MathHelper.Pi * curRadius;
                float theta;

                for (theta = 0; theta <= MathHelper.TwoPi; theta += MathHelper.TwoPi / circleCount)
                {
                    Vector2 newDot = Utility.Rotate(new Vector2(0, curRadius * -1), theta);
                    int fieldX = Utility.Clamp((int)newDot.X + x, 1, int.MaxValue);
                    int fieldY = Utility.Clamp((int)newDot.Y + y, 1, int.MaxValue);

                    if (inTextureData[fieldX + (fieldY - 1) * textureWidth].A == 0)
                    {
                        byte markerAlpha = (byte)(255 - ((255 * (curRadius - 1)) / radius));

                        return new Color(255, 255, 255, markerAlpha);
                    }
                }
            }
            return new Color(0, 0, 0, 0);
        }
        /// <summary>
        /// Builds the HUD outline texture: solid pixels near the edge get white whose alpha falls
        /// with the distance to the nearest transparent pixel, 255 next to one, 240 diagonal, 120
        /// two straight, 100 a knight's move, 40 two diagonal, 20 three away, otherwise
        /// transparent. The loops skip a 3-pixel border so every lookup up to 3 away stays in the
        /// array; the border and non-solid pixels stay transparent. The texture and its colour
        /// array are both kept in static data.
        /// </summary>
        private void GenerateOutlineTexture(Color[] inTextureData, int width, int height)
        {
            ComponentStaticData csd = this.ComponentLevelStaticData;

            Color[] outTextureData = new Color[width * height];

            for (int y = 3; y < height - 3; y++)
            {
                for (int x = 3; x < width - 3; x++)
                {
                    int offset = x + (y * width);

                    if (inTextureData[offset].A >= Component.ImageCollisionMinAlpha)
                    {
                        outTextureData[offset] = Component.PixelProxCheck(inTextureData, width, x, y, 3);

                        if (inTextureData[(x + 1) + (y * width)].A == 0 ||
                            inTextureData[(x - 1) + (y * width)].A == 0 ||
                            inTextureData[x + ((y + 1) * width)].A == 0 ||
                            inTextureData[x + ((y - 1) * width)].A == 0
                           )
                        {
                            outTextureData[offset] = new Color(255, 255, 255, 255);
                        }
                        else if (inTextureData[(x + 1) + ((y + 1) * width)].A == 0 ||
                            inTextureData[(x + 1) + ((y - 1) * width)].A == 0 ||
                            inTextureData[(x - 1) + ((y + 1) * width)].A == 0 ||
                            inTextureData[(x - 1) + ((y - 1) * width)].A == 0)
                        {
                            outTextureData[offset] = new Color(255, 255, 255, 240);
                        }
                        else if (inTextureData[(x + 2) + (y * width)].A == 0 ||
                            inTextureData[(x - 2) + (y * width)].A == 0 ||
                            inTextureData[x + ((y + 2) * width)].A == 0 ||
                            inTextureData[x + ((y - 2) * width)].A == 0)
                        {
                            outTextureData[offset] = new Color(255, 255, 255, 120);
                        }
                        else if (
                            inTextureData[(x - 1) + ((y + 2) * width)].A == 0 ||
                            inTextureData[(x + 1) + ((y + 2) * width)].A == 0 ||
                            inTextureData[(x - 1) + ((y - 2) * width)].A == 0 ||
                            inTextureData[(x + 1) + ((y - 2) * width)].A == 0 ||
                            inTextureData[(x + 2) + ((y + 1) * width)].A == 0 ||
                            inTextureData[(x - 2) + ((y + 1) * width)].A == 0 ||
                            inTextureData[(x + 2) + ((y - 1) * width)].A == 0 ||
                            inTextureData[(x - 2) + ((y - 1) * width)].A == 0)
                        {
                            outTextureData[offset] = new Color(255, 255, 255, 100);
                        }
                        
                        else if (
                            inTextureData[(x + 2) + ((y + 2) * width)].A == 0 ||
                            inTextureData[(x + 2) + ((y - 2) * width)].A == 0 ||
                            inTextureData[(x - 2) + ((y + 2) * width)].A == 0 ||
                            inTextureData[(x - 2) + ((y - 2) * width)].A == 0)
                        {
                            outTextureData[offset] = new Color(255, 255, 255, 40);
                        }

                        else if (
                            inTextureData[(x - 1) + ((y + 3) * width)].A == 0 ||
                            inTextureData[x + ((y + 3) * width)].A == 0 ||
                            inTextureData[(x + 1) + ((y + 3) * width)].A == 0 ||
                            inTextureData[(x - 1) + ((y - 3) * width)].A == 0 ||
                            inTextureData[x + ((y - 3) * width)].A == 0 ||
                            inTextureData[(x + 1) + ((y - 3) * width)].A == 0 ||
                            inTextureData[(x + 3) + ((y - 1) * width)].A == 0 ||
                            inTextureData[(x + 3) + (y * width)].A == 0 ||
                            inTextureData[(x + 3) + ((y + 1) * width)].A == 0 ||
                            inTextureData[(x - 3) + ((y - 1) * width)].A == 0 ||
                            inTextureData[(x - 3) + (y * width)].A == 0 ||
                            inTextureData[(x - 3) + ((y + 1) * width)].A == 0
                            )
                        {
                            outTextureData[offset] = new Color(255, 255, 255, 20);
                        }
                        else
                        {
                            outTextureData[offset] = new Color(0, 0, 0, 0);
                        }
                    }
                }
            }
            csd.HUDOutlineTexture = Utility.LoadTexture(outTextureData, width, height);
            csd.HUDOutlineTextureSerialized = outTextureData;
        }
        /// <summary>
        /// Picks random pixels with nonzero alpha as fire and debris spots, keeping a pixel when a
        /// random integer is divisible by FireEffectFrequency, about one pixel in that many: 1000
        /// visible pixels at frequency 50 give about 20 points. The picks differ between
        /// generations.
        /// </summary>
        private void GenerateFireEffectArea(Color[] inTextureData, int width, int height)
        {
            ComponentStaticData csd = this.ComponentLevelStaticData;
            
            csd.FireEffectsAreaList = new List<Coord>();
            
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int offset = x + (y * width);
                    
                    if (inTextureData[offset].A != 0)
                    {
                        if (Utility.Random.Next_i() % csd.FireEffectFrequency == 0)
                        {
                            csd.FireEffectsAreaList.Add(new Coord(x, y));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds the glow that surrounds the shape: each transparent pixel gets white whose alpha
        /// depends on how near a visible pixel is, 255 when adjacent or diagonal, 225 two straight,
        /// 200 a knight's move, 90 two diagonal, otherwise nothing. Solid pixels stay transparent,
        /// so the glow lies only outside the shape.
        /// </summary>
        private void GenerateUnderglow(Color[] inTextureData, int width, int height)
        {
            ComponentStaticData csd = this.ComponentLevelStaticData;
            Color[] outTextureData = new Color[width * height];

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int offset = x + (y * width);
                    
                    // Neighbour offsets shrink at the image border so lookups stay in range; at x
                    // = 0 the left offsets become 0 and the test reads the pixel itself, which is
                    // transparent in this branch and adds nothing.
                    int vertTop = -1;
                    int vertBot = 1;
                    int horiLeft = -1;
                    int horiRght = 1;
                    int longVertTop = -2;
                    int longVertBot = 2;
                    int longHoriLeft = -2;
                    int longHoriRght = 2;

                    if (y == 0)
                    {
                        vertTop = 0;
                        longVertTop = 0;
                    }
                    else if (y == 1)
                    {
                        longVertTop = -1;
                    }
                    if (y == height - 1)
                    {
                        vertBot = 0;
                        longVertBot = 0;
                    }
                    else if (y == height - 2)
                    {
                        longVertBot = 1;
                    }
                    if (x == 0)
                    {
                        horiLeft = 0;
                        longHoriLeft = 0;
                    }
                    else if (x == 1)
                    {
                        longHoriLeft = -1;
                    }
                    if (x == width - 1)
                    {
                        horiRght = 0;
                        longHoriRght = 0;
                    }
                    else if (x == width - 2)
                    {
                        longHoriRght = 1;
                    }
                    if (inTextureData[offset].A == 0)
                    {
                        if (inTextureData[(x + horiRght) + (y * width)].A != 0 ||
                            inTextureData[(x + horiLeft) + (y * width)].A != 0 ||
                            inTextureData[x + ((y + vertBot) * width)].A != 0 ||
                            inTextureData[x + ((y + vertTop) * width)].A != 0)
                        {
                            outTextureData[offset] = new Color(255, 255, 255, 255);
                        }
                        else if (inTextureData[(x + horiRght) + ((y + vertBot) * width)].A != 0 ||
                            inTextureData[(x + horiRght) + ((y + vertTop) * width)].A != 0 ||
                            inTextureData[(x + horiLeft) + ((y + vertBot) * width)].A != 0 ||
                            inTextureData[(x + horiLeft) + ((y + vertTop) * width)].A != 0)
                        {
                            outTextureData[offset] = new Color(255, 255, 255, 255);
                        }
                        else if (inTextureData[(x + longHoriRght) + (y * width)].A != 0 ||
                            inTextureData[(x + longHoriLeft) + (y * width)].A != 0 ||
                            inTextureData[x + ((y + longVertBot) * width)].A != 0 ||
                            inTextureData[x + ((y + longVertTop) * width)].A != 0)
                        {
                            outTextureData[offset] = new Color(255, 255, 255, 225);
                        }
                        else if (inTextureData[(x + horiLeft) + ((y + longVertBot) * width)].A != 0 ||
                            inTextureData[(x + horiRght) + ((y + longVertBot) * width)].A != 0 ||
                            inTextureData[(x + horiLeft) + ((y + longVertTop) * width)].A != 0 ||
                            inTextureData[(x + horiRght) + ((y + longVertTop) * width)].A != 0 ||
                            inTextureData[(x + longHoriRght) + ((y + vertBot) * width)].A != 0 ||
                            inTextureData[(x + longHoriLeft) + ((y + vertBot) * width)].A != 0 ||
                            inTextureData[(x + longHoriRght) + ((y + vertTop) * width)].A != 0 ||
                            inTextureData[(x + longHoriLeft) + ((y + vertTop) * width)].A != 0)
                        {
                            outTextureData[offset] = new Color(255, 255, 255, 200);
                        }
                        else if (
                            inTextureData[(x + longHoriRght) + ((y + longVertBot) * width)].A != 0 ||
                            inTextureData[(x + longHoriRght) + ((y + longVertTop) * width)].A != 0 ||
                            inTextureData[(x + longHoriLeft) + ((y + longVertBot) * width)].A != 0 ||
                            inTextureData[(x + longHoriLeft) + ((y + longVertTop) * width)].A != 0)
                        {
                            outTextureData[offset] = new Color(255, 255, 255, 90);
                        }
                        else
                        {
                            outTextureData[offset] = new Color(0, 0, 0, 0);
                        }
                    }
                }
            }
            csd.UnderglowTexture = Utility.LoadTexture(outTextureData, width, height);
            csd.UnderglowTextureSerialized = outTextureData;
        }
        /// <summary>
        /// White silhouette carrying the base image's alpha, used for the fade-in in Draw; a
        /// 2-pixel border is left transparent.
        /// </summary>
        private void GenerateWhiteTexture(Color[] inTextureData, int width, int height)
        {
            ComponentStaticData csd = this.ComponentLevelStaticData;
            
            Color[] outTextureData = new Color[width * height];
            
            for (int y = 2; y < height - 2; y++)
            {
                for (int x = 2; x < width - 2; x++)
                {
                    int offset = x + (y * width);
                    outTextureData[offset] = new Color(Color.White, inTextureData[offset].A);
                }
            }
            csd.WhiteTexture = Utility.LoadTexture(outTextureData, width, height);
            csd.WhiteTextureSerialized = outTextureData;
        }
        #endregion

        #region Initializers
        /// <summary>
        /// Allocates each instance's lists, physics, input mappings, sound emitters and debug
        /// assets. The constructor calls it before Initialize, which writes into Physics, so
        /// overrides should keep calling the base. Both emitters use (0,0,−1) as up, and the drone
        /// emitter has no Doppler.
        /// </summary>
        protected virtual void InstantiateMembers()
        {
            this.mChildAttachments = new List<Component>();
            this.mChildAttachmentsSafeAddList = new List<Component>();
            this.mChildAttachmentsSafeAddNoPhysicsList = new List<Component>();
            this.mDecals = new List<BaseDecal>();
            this.mShortLivedDecals = new List<BaseDecal>();
            this.mPhysics = new Physics(Vector2.Zero);
            this.mInputMappingA = new InputMapping("Function A");
            this.mInputMappingB = new InputMapping("Function B");
            
            //generate sound emitter
            this.mSoundEmitter = new AudioEmitter();
            this.mSoundEmitter.DopplerScale = 0.1f;
            this.mSoundEmitter.Up = new Vector3(0f, 0f, -1f);
          
            //generate drone sounds
            this.mDroneEmitter = new AudioEmitter();
            this.mDroneEmitter.Up = new Vector3(0f, 0f, -1f);
            this.mDroneEmitter.DopplerScale = 0f;
            
            this.mGenericFont = Utility.LoadFont("colinsfont");
            this.mMarkerTexture = Utility.LoadTexture("centerdirmaker4");
            this.mCoMTexture = Utility.LoadTexture("com");
            this.mCoMLine = new LINE("test_line", true);
            this.mCoMLine.LoadContent();
        }

        /// <summary>
        /// The shorter constructors chain to the full one with zero position and angle.
        /// </summary>
        public Component() : this(Vector2.Zero, 0f)
        {
        }

        public Component(Vector2 inPos) : this(inPos, 0f)
        {
        }

        /// <summary>
        /// Order matters: members first, then Initialize, which reads StaticData (triggering the
        /// lazy load) and zeroes the pose, and only after that the requested position and angle,
        /// which Initialize would otherwise overwrite. Radii are computed last from the loaded
        /// static data.
        /// </summary>
        public Component(Vector2 inPos, float inAng)
        {
            this.BoundingRectangle = new RectangleBounds();
            this.InstantiateMembers();
            this.Initialize();
            this.Physics.Position = inPos;
            this.Physics.LastPosition = inPos;
            this.Physics.Angle = inAng;
            this.Physics.Mass = this.StaticData.OriginalPhysics.Mass;
            this.Physics.Moment = this.StaticData.OriginalPhysics.Moment;
            this.Physics.CoMAdjustment = Vector2.Zero;
           
            this.CalculateOuterRadiiAndBoundsDownTree();
        }
        #endregion

        #region Cloning
        /// <summary>
        /// Pairs each part of this tree with the part of the archetype tree that has the same ID,
        /// null when none, and lets the subclass repoint its references from the originals to the
        /// clones.
        /// </summary>
        public void FixReferencesDownTree(Component archetypeCoreComponent)
        {
            this.FixMyReferences(Component.FindEquivalentComponentFromAnotherComponentTree(this, archetypeCoreComponent));

            foreach (Component child in this.ChildAttachments)
            {
                child.FixReferencesDownTree(archetypeCoreComponent);
            }
        }

        protected virtual void FixMyReferences(Component originalComponentFromAnotherTree)
        {
            ;
        }

        /// <summary>
        /// Clones this part and, through DuplicateGeneralCharacteristics, every child that is not a
        /// virtual build, without touching a vehicle or references.
        /// </summary>
        public Component DuplicateMeShallow()
        {
            Component comp = this.GetNewInstance();

            this.DuplicateGeneralCharacteristics(comp, true);
            this.DuplicateSpecialCharacteristics(comp);

            return comp;
        }

        /// <summary>
        /// Clones from a blueprint. A core is handed to the new vehicle before its children are
        /// cloned and attached under it, and only a core runs FixReferencesDownTree, once for the
        /// whole cloned tree after every part exists.
        /// </summary>
        public Component DuplicateMeFromBluePrints(Vehicle newOwnerVehicle, bool skipVirtualBuilds)
        {
            Component newComponent = this.GetNewInstance();

            if (this.IsCoreComponent && newOwnerVehicle != null)
            {
                newOwnerVehicle.AssignCoreComponent(newComponent);
            }

            this.DuplicateGeneralCharacteristics(newComponent, skipVirtualBuilds);
            this.DuplicateSpecialCharacteristics(newComponent);

            if (this.IsCoreComponent)
            {
                newComponent.FixReferencesDownTree(this);
            }

            return newComponent;
        }

        protected abstract Component GetNewInstance();

        /// <summary>
        /// Copies pose, base angle, ID and input mappings, then clones each child with its whole
        /// subtree before attaching it, so the child's mass already covers its descendants when
        /// AddAttachmentToThis adds it up the tree. Children attach with noPositionAdjust so the
        /// clone's core does not shift, and without new IDs so the copied ones stay. Virtual-build
        /// children are dropped when skipVirtualBuilds is set.
        /// </summary>
        public void DuplicateGeneralCharacteristics(Component newComponent, bool skipVirtualBuilds)
        {
            newComponent.Physics.Position = this.Physics.Position;
            newComponent.Physics.Angle = this.Physics.Angle;
            newComponent.BaseAngle = this.BaseAngle;
            newComponent.ForceComponentID(this.ComponentID);

            newComponent.mInputMappingA = new InputMapping(this.mInputMappingA);
            newComponent.mInputMappingB = new InputMapping(this.mInputMappingB);

            foreach (Component child in this.mChildAttachments)
            {
                if (child.StaticData.VirtualBuildOnly && skipVirtualBuilds)
                {
                    //skip
                }
                else
                {
                    Component childClone = child.DuplicateMeFromBluePrints(null, skipVirtualBuilds);
                    
                    newComponent.AddAttachmentToThis(childClone, true, false);
                }
            }
        }

        /// <summary>
        /// Hook for subclasses to copy their own fields to a clone.
        /// </summary>
        public virtual void DuplicateSpecialCharacteristics(Component newComponent)
        {
            ;
        }

        /// <summary>
        /// Hooks for subclasses to create parts and decals that are not in the blueprint;
        /// IntroduceToWorld and RebuildRecursive call them.
        /// </summary>
        public virtual void VirtualBuildComponents()
        {
            ;
        }

        public virtual void VirtualBuildDecals()
        {
            ;
        }


        /// <summary>
        /// Launch hooks for parts that fire themselves; no-ops here.
        /// </summary>
        public virtual void Launch(float flareAttraction)
        {
            //Nothing
        }

        public virtual void ClientLaunch(float flareAttraction, Component target, bool hasTargetLocation, Vector2 targetLocation)
        {
            //Nothing
        }

        #endregion

        #region Initializers

        /// <summary>
        /// Resets hit points and fuel to their maxima and physics to the static mass and moment at
        /// the origin, with no motion and no centre-of-mass offset.
        /// </summary>
        public virtual void Initialize()
        {
            this.HitPoints = this.StaticData.MaxHitPoints;
            this.Fuel = this.StaticData.MaxFuel;
            this.Physics.Position = Vector2.Zero;
            this.Physics.LastPosition = Vector2.Zero;
            this.Physics.Velocity = Vector2.Zero;
            this.Physics.Angle = 0f;
            this.Physics.AngularVelocity = 0f;
            this.Physics.Mass = this.StaticData.OriginalPhysics.Mass;
            this.Physics.Moment = this.StaticData.OriginalPhysics.Moment;
            this.Physics.CoMAdjustment = Vector2.Zero;
        }

        //this is where non serialized componenent loading goes
        public virtual void InitializeNonSerializedData()
        {
            ;
        }
        #endregion

        #region General Attributes

        /// <summary>
        /// Null when the part has no vehicle.
        /// </summary>
        public Player OwnerPlayer
        {
            get { return this.OwnerVehicle == null ? null : this.OwnerVehicle.OwnerPlayer; }
        }

        /// <summary>
        /// The getter uses the stored vehicle only on a core, so an attached part reports its
        /// root's. The setter always stores, which takes effect once the part becomes a core.
        /// </summary>
        public Vehicle OwnerVehicle 
        { 
            get { return this.IsCoreComponent ? this.mOwnerVehicle : this.RootParentAttachment.OwnerVehicle; }
            set { this.mOwnerVehicle = value;} 
        }

        /// <summary>
        /// Attached parts ask the root; a core asks its vehicle, or uses its own stored world when
        /// it has none.
        /// </summary>
        public World World 
        { 
            get 
            {
                return this.IsCoreComponent ? 
                    (this.OwnerVehicle == null ? this.mWorld : this.OwnerVehicle.World) : 
                    this.RootParentAttachment.World;
            } 
        }
        
        public string DisplayName { get { return this.StaticData.DisplayName; } }
        
        public float HitPoints { get { return this.mHitPoints; } set { this.mHitPoints = value; } }
        
        public float Fuel { get { return this.mFuel; } set { this.mFuel = value; } }

        public Physics Physics { get { return this.mPhysics; } private set { this.mPhysics = value; } }

        public Physics OriginalPhysics { get { return this.StaticData.OriginalPhysics; } }

        /// <summary>
        /// Cached until ClearCache; computed as this part's static cross-section plus its
        /// children's, recursively, except below a part that blocks radar cross-section.
        /// </summary>
        public float RadarCrossSection 
        { 
            get 
            {
                if (this.mCachedRadarCrossSectionDirty)
                {
                    this.mCachedRadarCrossSection = this.ComputeRCS();
                    this.mCachedRadarCrossSectionDirty = false;
                }
                return this.mCachedRadarCrossSection; 
            } 
        }
        
        virtual protected float ComputeRCS()
        {
            float RCS = this.StaticData.RadarCrossSection;

            if (this.mChildAttachments != null && !this.BlockRadarCrossSection)
            {
                foreach (Component child in this.mChildAttachments)
                {
                    RCS += child.ComputeRCS();
                }
            }
            
            return RCS;
        }
        
        public virtual bool CanLockTarget { get { return false; } }

        public virtual bool IsMissile { get { return false; } }

        public virtual bool IsMotherShip { get { return this is Mothership; } }

        /// <summary>
        /// The core is the part with no parent; most tree-wide queries are answered there.
        /// </summary>
        public bool IsCoreComponent { get { return this.mParentAttachment == null; } }

        /// <summary>
        /// Physics.Direction rotated into world space by AbsoluteAngle.
        /// </summary>
        public Vector2 UnitDirection
        {
            get
            {
                Vector2 preRot = this.Physics.Direction;
                return Vector2.Transform(preRot, Matrix.CreateRotationZ(this.AbsoluteAngle));
            }
        }

        /// <summary>
        /// Editor veto hooks; the base accepts every parent and link.
        /// </summary>
        public virtual bool EditorOkayToMount(Component proposedParent, out string msg)
        {
            msg = "";

            return true;
        }

        public virtual bool EditorOkayToLink(Component proposedParent)
        {
            return true;
        }


        /// <summary>
        /// Hooks for subclasses that hold references to other parts.
        /// </summary>
        protected virtual void VirtualNotifyRemoval(Component removedComponent)
        {
            ;
        }

        protected virtual void VirtualRemoveAllLinks()
        {
            ;
        }

        /// <summary>
        /// Tells this part about removedComponent and each part below it, then has every child that
        /// is not pending do the same recursively; called on the root, every remaining part hears
        /// about every removed part. A removed part that is still pending is passed over as a
        /// listener.
        /// </summary>
        internal void NotifyLinkRemoval(Component removedComponent)
        {
            VirtualNotifyRemoval(removedComponent);
            
            foreach (Component child in removedComponent.mChildAttachments)
            {
                NotifyLinkRemoval(child);
            }

            foreach (Component stay in mChildAttachments)
            {
                if (!stay.IsPending)
                {
                    stay.NotifyLinkRemoval(removedComponent);
                }
            }
        }

        /// <summary>
        /// Has every part in the subtree drop its links, parent first.
        /// </summary>
        internal void RemoveAllLinks()
        {
            VirtualRemoveAllLinks();
            foreach (Component child in mChildAttachments)
            {
                child.RemoveAllLinks();
            }
        }
        #endregion

        #region Absolute Coords & Cache

        /// <summary>
        /// Core: Physics.Position (the combined centre of mass) plus CoMAdjustment rotated by the
        /// core angle, which gives the core's image centre. Attached part: the parent's absolute
        /// position plus this Position rotated by the parent's absolute angle; a parent at (100,0)
        /// turned π/2 puts a child at (10,0) at (100,10). Cached until ClearCache.
        /// </summary>
        public Vector2 AbsolutePosition 
        { 
            get 
            {
                if (mCachedAbsolutePositionDirty)
                {
                    if (this.IsCoreComponent)
                    {
                        mCachedAbsolutePosition = mPhysics.Position + Vector2.Transform(mPhysics.CoMAdjustment, Matrix.CreateRotationZ(mPhysics.Angle));
                    }
                    else
                    {
                        mCachedAbsolutePosition = mParentAttachment.AbsolutePosition + Vector2.Transform(mPhysics.Position, Matrix.CreateRotationZ(mParentAttachment.AbsoluteAngle));
                    }
                    mCachedAbsolutePositionDirty = false;
                }
                return mCachedAbsolutePosition;
            }
        }

        /// <summary>
        /// Camera focus point: the static focal offset rotated with the part.
        /// </summary>
        public Vector2 AbsoluteCockpitPosition
        {
            get
            {
                return AbsolutePosition + Vector2.Transform(this.StaticData.CameraFocalOffset, Matrix.CreateRotationZ(AbsoluteAngle));
            }
        }
        
        /// <summary>
        /// World velocity from translation only: each level adds its own Velocity rotated by the
        /// parent's absolute angle; the spin of the core is not included here (see
        /// GetSwingingVelocity).
        /// </summary>
        public Vector2 AbsoluteVelocity 
        { 
            get 
            {
                if (mCachedAbsoluteVelocityDirty)
                {
                    if (IsCoreComponent)
                    {
                        mCachedAbsoluteVelocity = mPhysics.Velocity;
                    }
                    else
                    {
                        mCachedAbsoluteVelocity = mParentAttachment.AbsoluteVelocity + Vector2.Transform(mPhysics.Velocity, Matrix.CreateRotationZ(mParentAttachment.AbsoluteAngle));
                    }
                    mCachedAbsoluteVelocityDirty = false;
                }
                return mCachedAbsoluteVelocity;
            }
        }

        /// <summary>
        /// Uses the raw Physics.Velocity, which is parent-relative for an attached part.
        /// </summary>
        public Vector2 DeltaCameraVelocity
        {
            get
            {
                return this.mPhysics.Velocity - World.Camera.ApparentVelocity;
            }
        }

        /// <summary>
        /// The part's Forward vector in world space, cached until ClearCache.
        /// </summary>
        public Vector2 AbsoluteDirection 
        {
            get
            {
                if (this.mCachedAbsoluteDirectionDirty)
                {
                    this.mCachedAbsoluteDirection = Vector2.Transform(this.Physics.Forward, Matrix.CreateRotationZ(this.AbsoluteAngle));
                    this.mCachedAbsoluteDirectionDirty = false;
                }
                return this.mCachedAbsoluteDirection;
            }
        }

        /// <summary>
        /// Sum of Angle from the core down to this part, cached until ClearCache.
        /// </summary>
        public float AbsoluteAngle 
        { 
            get 
            {
                if (mCachedAbsoluteAngleDirty)
                {
                    if (IsCoreComponent)
                    {
                        mCachedAbsoluteAngle = mPhysics.Angle;
                    }
                    else
                    {
                        mCachedAbsoluteAngle = mParentAttachment.AbsoluteAngle + mPhysics.Angle;
                    }
                    mCachedAbsoluteAngleDirty = false;
                }
                return mCachedAbsoluteAngle;
            }
        }

        /// <summary>
        /// Sum of the angles of the ancestors between the core and this part, the core's excluded:
        /// core→A(a)→B(b)→C gives C a+b, B a and A 0.
        /// </summary>
        public float MountAngle
        {
            get
            {
                if (this.IsCoreComponent)
                {
                    return 0f;
                }
                else if (this.mParentAttachment.IsCoreComponent)
                {
                    return 0f;
                }
                else
                {
                    return this.mParentAttachment.MountAngle + this.mParentAttachment.Physics.Angle;
                }
            }
        }

        /// <summary>
        /// Uncached sum of angular velocities up to the core.
        /// </summary>
        public float AbsoluteAngularVelocity 
        { 
            get 
            {
                if (IsCoreComponent)
                {
                    return this.mPhysics.AngularVelocity;
                }
                else
                {
                    return this.mParentAttachment.AbsoluteAngularVelocity + this.mPhysics.AngularVelocity;
                }
            }
        }

        /// <summary>
        /// Every part reports the core's Physics.Mass, the mass of the whole assembly, by walking
        /// up through the cached parent values.
        /// </summary>
        public float AbsoluteMass
        {
            get
            {
                if (this.mCachedAbsoluteMassDirty)
                {
                    if (this.mParentAttachment != null)
                    {
                        this.mCachedAbsoluteMass = this.mParentAttachment.AbsoluteMass;
                    }
                    else
                    {
                        this.mCachedAbsoluteMass = this.mPhysics.Mass;
                    }
                    this.mCachedAbsoluteMassDirty = false;
                }
                return this.mCachedAbsoluteMass;
            }
        }

        /// <summary>
        /// Maps image pixels to world: shift by the image centre of mass, scale by Scale, then
        /// apply LocalToWorldTransform (row vectors, leftmost matrix applied first).
        /// </summary>
        public Matrix ImageToWorldTransform()
        {
            if (mCachedImageToWorldDirty)
            {
                mCachedImageToWorld = 
                    Matrix.CreateTranslation(new Vector3(-this.OriginalPhysics.ImageCenterOfMass, 0f)) *
                    Matrix.CreateScale(this.Scale) *
                    LocalToWorldTransform();
                mCachedImageToWorldDirty = false;
            }
            return mCachedImageToWorld;
        }
        /// <summary>
        /// Local frame of the part. For the core: shift by CoMAdjustment, rotate by Angle, move to
        /// Position, which puts the image centre where AbsolutePosition says. For an attached part:
        /// rotate, translate by Position, then apply the parent's transform.
        /// </summary>
        public Matrix LocalToWorldTransform()
        {
            if (mCachedLocalToWorldDirty)
            {
                if (mParentAttachment == null)
                {
                    mCachedLocalToWorld =
                        Matrix.CreateTranslation(new Vector3(mPhysics.CoMAdjustment, 0f)) *
                        Matrix.CreateRotationZ(mPhysics.Angle) *
                        Matrix.CreateTranslation(new Vector3(mPhysics.Position, 0f));
                }
                else
                {
                    mCachedLocalToWorld =
                        Matrix.CreateRotationZ(mPhysics.Angle) *
                        Matrix.CreateTranslation(new Vector3(mPhysics.Position, 0f)) *
                        ParentAttachment.LocalToWorldTransform();
                }
                mCachedLocalToWorldDirty = true;
            }
            return mCachedLocalToWorld;
        }
        /// <summary>
        /// Inverse of LocalToWorldTransform.
        /// </summary>
        public Matrix WorldToLocalTransform()
        {
            if (mCachedWorldToLocalDirty)
            {
                mCachedWorldToLocal = Matrix.Invert(this.LocalToWorldTransform());
                mCachedWorldToLocalDirty = true;
            }
            return mCachedWorldToLocal;
        }

        /// <summary>
        /// Inverse of ImageToWorldTransform; LookupNormal uses it to turn a world point into a
        /// pixel.
        /// </summary>
        public Matrix WorldToImageTransform()
        {
            if (mCachedWorldToImageDirty)
            {
                mCachedWorldToImage = Matrix.Invert(this.ImageToWorldTransform());
                mCachedWorldToImageDirty = true;
            }
            return mCachedWorldToImage;
        }

        /// <summary>
        /// Inverts the local transform on every call.
        /// </summary>
        public Vector2 GetLocalCoordFromWorld(Vector2 worldPosition)
        {
            return Vector2.Transform(worldPosition, Matrix.Invert(this.LocalToWorldTransform()));
        }

        public float Scale
        {
            get
            {
                return this.StaticData.Scale;
            }
        }
        
        /// <summary>
        /// Like AbsoluteAngle but the core counts as 0, giving this part's angle in the core's
        /// frame.
        /// </summary>
        public float TotalAngle
        {
            get
            {
                if (this.IsCoreComponent)
                {
                    return 0f;
                }
                else
                {
                    return this.mParentAttachment.TotalAngle + this.mPhysics.Angle;
                }
            }
        }

        /// <summary>
        /// Velocity of this part in its own frame plus the swing from the core's spin at this
        /// subassembly's centre of mass, with that offset measured from the combined centre of mass
        /// and rotated by TotalAngle.
        /// </summary>
        public Vector2 SubAssemblyTotalVelocity
        {
            get
            {
                Vector2 offsetFromCorePosForSwingingVelocity = GetSubassemblyCoMOffsetFromCoM(this.RootParentAttachment);
                offsetFromCorePosForSwingingVelocity = Vector2.Transform(offsetFromCorePosForSwingingVelocity, Matrix.CreateRotationZ(TotalAngle));

                Vector2 totalVelocityRelativeToMothership = Vector2.Transform(this.AbsoluteVelocity, Matrix.CreateRotationZ(-AbsoluteAngle));
                Vector2 swingingVelocity = Utility.GetSwingingVelocity(offsetFromCorePosForSwingingVelocity, this.RootParentAttachment.Physics.AngularVelocity);

                return totalVelocityRelativeToMothership + swingingVelocity;
            }
        }

        /// <summary>
        /// World velocity of a world point carried by this part: AbsoluteVelocity plus the swing
        /// from AbsoluteAngularVelocity about this part's centre of mass, which is AbsolutePosition
        /// minus the rotated CoMAdjustment; for the core that centre is Physics.Position.
        /// </summary>
        internal Vector2 GetSwingingVelocity(Vector2 spotWorldPos)
        {
            Vector2 cachedOffsetFromCorePosForSwingingVelocity = spotWorldPos - this.AbsolutePosition + Utility.Rotate(this.Physics.CoMAdjustment, this.AbsoluteAngle);
            Vector2 swingingVelocity = Utility.GetSwingingVelocity(cachedOffsetFromCorePosForSwingingVelocity, AbsoluteAngularVelocity);
            
            return this.AbsoluteVelocity + swingingVelocity;
        }

        /// <summary>
        /// World velocity of this part's position under the core's translation and spin, rotated
        /// into this part's frame; DoAirPhysics uses it so drag acts along the part's own axes.
        /// </summary>
        public Vector2 TotalVelocity
        {
            get
            {
                return Utility.Rotate(this.RootParentAttachment.GetSwingingVelocity(AbsolutePosition), -this.AbsoluteAngle);
            }
        }

        /// <summary>
        /// Passes a force up to the core: each attached part rotates the impulse and offset by its
        /// own angle, adds its Position to the offset and hands both to its parent. The core
        /// rotates by its angle and adds CoMAdjustment, so the offset ends up relative to the
        /// combined centre of mass. Example with zero angles: offset (0,1) on a child at (10,0)
        /// becomes (10,1), and with CoMAdjustment (−2,0) the core applies it at (8,1).
        /// </summary>
        public void ApplyImpulseForceUntilNextFrameUpdate(Vector2 inImpulse, Vector2 inOffset)
        {
            Utility.Nan(inImpulse);

            if (this.IsCoreComponent)
            {
                Vector2 directedImpulse = Vector2.Transform(inImpulse, Matrix.CreateRotationZ(this.mPhysics.Angle));
                Vector2 directedOffset = Vector2.Transform(inOffset + this.Physics.CoMAdjustment, Matrix.CreateRotationZ(this.mPhysics.Angle));
                
                this.mPhysics.ApplyImpulseForceUntilNextFrameUpdate(directedImpulse, directedOffset);
            }
            else
            {
                Vector2 directedImpulse = Vector2.Transform(inImpulse, Matrix.CreateRotationZ(this.mPhysics.Angle));
                Vector2 directedOffset = Vector2.Transform(inOffset, Matrix.CreateRotationZ(this.mPhysics.Angle));
                
                directedOffset = directedOffset + this.mPhysics.Position;
                mParentAttachment.ApplyImpulseForceUntilNextFrameUpdate(directedImpulse, directedOffset);
            }
        }

        /// <summary>
        /// Translation is rotated through every level's angle, with no offset added, and applied to
        /// the core.
        /// </summary>
        public void ApplyInstantaneousTranslation(Vector2 translation)
        {
            if (this.IsCoreComponent)
            {
                Vector2 newPositionAdjustment = Vector2.Transform(translation, Matrix.CreateRotationZ(this.mPhysics.Angle));
                this.mPhysics.ApplyInstantaneousTranslation(newPositionAdjustment);
            }
            else
            {
                Vector2 newPositionAdjustment = Vector2.Transform(translation, Matrix.CreateRotationZ(this.mPhysics.Angle));
                mParentAttachment.ApplyInstantaneousTranslation(newPositionAdjustment);
            }
        }

        /// <summary>
        /// Torque is the same in any frame, so it is passed unchanged to the core.
        /// </summary>
        public void ApplyTorqueUntilNextFrameUpdate(float torque)
        {
            if (this.IsCoreComponent)
            {
                mPhysics.ApplyTorqueUntilNextFrameUpdate(torque);
            }
            else
            {
                mParentAttachment.ApplyTorqueUntilNextFrameUpdate(torque);
            }
        }

        /// <summary>
        /// Same unchanged pass-up for an instantaneous torque.
        /// </summary>
        public void ApplyInstantaneousTorque(float torque)
        {
            if (this.IsCoreComponent)
            {
                mPhysics.ApplyInstantaneousTorque(torque);
            }
            else
            {
                mParentAttachment.ApplyInstantaneousTorque(torque);
            }
        }

        /// <summary>
        /// Same chain as ApplyImpulseForceUntilNextFrameUpdate, for an impulse applied at once.
        /// </summary>
        public void ApplyInstantaneousImpulse(Vector2 inImpulse, Vector2 inOffset)
        {
            if (this.IsCoreComponent)
            {
                Vector2 directedImpulse = Vector2.Transform(inImpulse, Matrix.CreateRotationZ(this.mPhysics.Angle));
                Vector2 directedOffset = Vector2.Transform(inOffset + this.Physics.CoMAdjustment, Matrix.CreateRotationZ(this.mPhysics.Angle));
                
                mPhysics.ApplyInstantaneousImpulse(directedImpulse, directedOffset);
            }
            else
            {
                Vector2 directedImpulse = Vector2.Transform(inImpulse, Matrix.CreateRotationZ(this.mPhysics.Angle));
                Vector2 directedOffset = Vector2.Transform(inOffset, Matrix.CreateRotationZ(this.mPhysics.Angle));
                
                directedOffset = directedOffset + this.mPhysics.Position;
                
                mParentAttachment.ApplyInstantaneousImpulse(directedImpulse, directedOffset);
            }
        }

        #endregion

        #region Frame Updater

        /// <summary>
        /// Drops queued attachments that Update has not attached yet.
        /// </summary>
        private void ClearPendings()
        {
            lock (this.mSafeAddLock)
            {
                this.mChildAttachmentsSafeAddList.Clear();
                this.mChildAttachmentsSafeAddNoPhysicsList.Clear();
            }
        }

        /// <summary>
        /// Per-frame step for this part, then its decals and its children, parent before child.
        /// Queued attachments are attached first; the core applies spin drag and aero, attached
        /// parts aero unless the parent blocks it; physics steps unless the part is pending; then
        /// the cache is cleared so absolute values are rebuilt from the new state. Render colour,
        /// sounds and the function history follow.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
            // A non-core part whose root is itself means the parent links form a cycle.
            if (this.mParentAttachment != null && this.RootParentAttachment == this)
            {
                throw new Exception();
            }

            this.mAge += gameTime.ElapsedGameTime;
            
            // Queued parts are introduced to the world and attached with full physics, the
            // no-physics queue without; the lock keeps SafeAdd callers out while the queues are
            // drained.
            lock (this.mSafeAddLock)
            {
                foreach (Component aGun in this.mChildAttachmentsSafeAddList)
                {
                    aGun.IntroduceToWorld(this.World); //run these here instead of safe add so that downstream components get access to upstream's ID's
                    this.AddAttachmentToThis(aGun);
                }
                this.mChildAttachmentsSafeAddList.Clear();

                foreach (Component aGun in this.mChildAttachmentsSafeAddNoPhysicsList)
                {
                    this.AddAttachmentToThisNoPhysics(aGun);
                }
                this.mChildAttachmentsSafeAddNoPhysicsList.Clear();
            }

            if (this.CanLockTarget)
            {
                this.OwnerVehicle.HasLockingWeapons = true;
            }

            if (this.World != null)
            {
                if (!(this is BaseSoftwareComponent))
                {
                    if (!this.OwnerVehicle.IsOnInsertionVehicle)
                    {
                        if (this.IsCoreComponent)
                        {
                            // Spin drag: ReRange takes mass from 200..100000 onto 0.1..0.01,
                            // applied as −ω·factor·moment, so a light craft loses spin
                            // proportionally faster.
                            float angularDragFactor = Utility.ReRange(this.Physics.Mass, 200, 100000, 0.1f, 0.01f);

                            //do moment of inertia drag
                            if (this.Physics.AngularVelocity != 0f)
                            {
                                this.ApplyTorqueUntilNextFrameUpdate((-this.Physics.AngularVelocity * angularDragFactor) * this.Physics.Moment);
                            }

                            this.DoAirPhysics(gameTime);
                        }
                        else if (!this.mParentAttachment.BlockAero)
                        {
                            this.DoAirPhysics(gameTime);
                        }
                    }
                }
            }

            // Pending parts keep their pose until ReallyDestroy or ReallyDetach runs.
            if (!this.mPendingDestruction && !this.mPendingDetachment)
            {
                this.mPhysics.Step(gameTime);
            }
            // Clearing after the step makes the next absolute queries use the new pose.
            this.ClearCache();

            if (this.IsCoreComponent)
            {
                if (gameTime.TotalGameTime > this.mLastInViewUpdate + this.mInViewUpdatePeriod)
                {
                    // A vehicle with zero render visibility counts as out of view without asking
                    // the camera.
                    if (this.OwnerVehicle == null || this.OwnerVehicle.RenderVisibility > 0f)//we only care about looking up stuff that people might actually get to see
                    {
                        this.mIsInViewFrustumCached = this.World.Camera.GetIsInViewFrustum(this.AbsolutePosition, this.OuterRadius);
                    }
                    else
                    {
                        this.mIsInViewFrustumCached = false;
                    }

                    this.mLastInViewUpdate = gameTime.TotalGameTime;
                }
            }

            {//render coloration stuff do be here
                // Damage darkens the sprite: ratio 1 − hp/max (0 when above max), darkened by
                // ratio·0.4, so 25 of 100 hit points darkens by 0.3. Huge objects start from the
                // world's low ambient light instead of the high one.
                float hitPointRatio = 0;

                if (this.HitPoints <= this.StaticData.MaxHitPoints)
                {
                    hitPointRatio = 1f - (this.HitPoints / this.StaticData.MaxHitPoints);
                }
                this.mRenderColor = Utility.Darken(World.AmbientLightingHigh, hitPointRatio * 0.4f);

                if (OwnerVehicle.ClippingType == ClippingType.HugeObject)
                {
                    this.mRenderColor = Utility.Darken(World.AmbientLightingLow, hitPointRatio * 0.4f);
                }
            }

            // Shares this part's Physics object, so the projectile moves with the part.
            if (this.mCenterSweepingProjectile != null)
            {
                this.CenterSweepingProjectile.Physics = this.Physics;
            }

            this.UpdateSoundEmitter();
            
            #region Drone Sounds
            // A drone cue is restarted whenever it is missing or stopped, at volume 0, then
            // followed in 3D with volume equal to the part's age in seconds capped at 1: at 0.5 s
            // old it plays at half volume.
            if (this.Alive && GimbalGameManager.ClientOptions.SoundOn && !string.IsNullOrEmpty(this.StaticData.DroneSound))
            {
                
                this.mDroneEmitter.Forward = new Vector3(this.AbsoluteDirection, 0f);
                this.mDroneEmitter.Position = this.World.Camera.GetAdjustedSoundPosition(this.AbsolutePosition);
                this.mDroneEmitter.Velocity = Vector3.Zero;

                if (this.mCueDrone == null || this.mCueDrone.IsStopped)
                {
                    this.mCueDrone = GimbalGameManager.SoundManager.Play3D(this.StaticData.DroneSound, this.World.Camera.Sound3DListener, this.mDroneEmitter);
                    this.mCueDrone.SetVariable("volume", 0f);
                }
                else
                {
                    this.mCueDrone.Apply3D(this.World.Camera.Sound3DListener, this.mDroneEmitter);
                    this.mCueDrone.SetVariable("volume", MathHelper.Clamp((float)this.mAge.TotalSeconds, 0f, 1f));
                }
            }
            #endregion

            if (this.mDecals != null)
            {
                foreach (BaseDecal decal in this.mDecals)
                {
                    decal.Update(gameTime);
                }
            }

            // Short-lived decals that report not alive are removed after updating, under their
            // lock.
            lock (this.mShortLivedDecalsLock)
            {
                if (this.mShortLivedDecals != null)
                {
                    foreach (BaseDecal shortLivedDecal in this.mShortLivedDecals)
                    {
                        shortLivedDecal.Update(gameTime);
                    }
                    this.mShortLivedDecals.RemoveAll(item => item.Alive == false);
                }
            }

            if (this.mChildAttachments != null)
            {
                foreach (Component child in this.mChildAttachments)
                {
                    child.Update(gameTime);
                }
            }

            // Shifts the history so Last1 holds this frame's values and Last2 the previous
            // frame's.
            this.mFunctionA_Last2 = this.mFunctionA_Last1;
            this.mFunctionB_Last2 = this.mFunctionB_Last1;
            this.mFunctionA_Last1 = this.mFunctionA;
            this.mFunctionB_Last1 = this.mFunctionB;
        }

        /// <summary>
        /// Keeps the general sound emitter at the part's camera-adjusted position, direction and
        /// velocity.
        /// </summary>
        protected void UpdateSoundEmitter()
        {
            this.mSoundEmitter.Forward = new Vector3(this.AbsoluteDirection, 0f);
            this.mSoundEmitter.Position = this.World.Camera.GetAdjustedSoundPosition(this.AbsolutePosition);
            this.mSoundEmitter.Velocity = new Vector3(this.AbsoluteVelocity, 0f);
        }

        /// <summary>
        /// Applies per-axis drag in the part's frame. Above 1800 the velocity is inflated by
        /// 0.8·(speed−1800)/1800 first: 2700 becomes 3780. Side drag is −vX times the side aero
        /// factor, its multiplier, air density, and 1.3 when the owner's Bojangles flag is set;
        /// forward drag uses vY and the forward factors. Insertion vehicles use density 1.7. On the
        /// host both are jittered by a random factor whose spread ReRange grows from 0 at speed
        /// 1400 to ±0.5 at 8800. Forces act at local (0,1) and feed the vehicle's wind sound.
        /// </summary>
        private void DoAirPhysics(GameTime gameTime)
        {
            Vector2 total = this.TotalVelocity;
            
            float cap = 1800f;
            float mag = total.Length();
            
            if (mag > cap)
            {
                float overspeedFactor = 0.8f * ((mag - cap) / cap);

                total *= 1f + overspeedFactor;
            }

            mAirVelocity = total;
            
            float bojanglesAirResistanceFactor = this.OwnerPlayer.Bojangles ? 1.3f: 1f;
            
            float worldAirDensity = this.World.AirDensity;
            if (OwnerVehicle.IsInsertionVehicle)
            {
                worldAirDensity = 1.7f;
            }
            float horizontalAeroDrag = -total.X * this.StaticData.SideAeroFactor * this.mSideAeroMultiplier * worldAirDensity * bojanglesAirResistanceFactor;
            Vector2 horizontalAeroDirection = new Vector2(1f, 0f);

            float verticalAeroDrag = -total.Y * this.StaticData.ForwardAeroFactor * this.mForwardAeroMultiplier * worldAirDensity * bojanglesAirResistanceFactor;
            Vector2 verticalAeroDirection = new Vector2(0f, 1f);
            
            if (this.World.IsGameHost)
            {
                float scaleFudge = Utility.ReRange(this.TotalVelocity.Length(), 1400f, 8800f, 0f, 0.5f);
                float randomMultiplier = Utility.Random.Next_f(1f - scaleFudge, 1f + scaleFudge);

                horizontalAeroDrag *= randomMultiplier;
                verticalAeroDrag *= randomMultiplier;
            }

            Vector2 referencePoint = new Vector2(0f, 1f);

            if (horizontalAeroDrag != 0f)
            {
                this.ApplyImpulseForceUntilNextFrameUpdate(horizontalAeroDirection * horizontalAeroDrag, referencePoint);
                this.OwnerVehicle.SoundAddWind(horizontalAeroDrag);
            }
            if (verticalAeroDrag != 0f)
            {
                this.ApplyImpulseForceUntilNextFrameUpdate(verticalAeroDirection * verticalAeroDrag, referencePoint);
                this.OwnerVehicle.SoundAddWind(verticalAeroDrag * 2);
            }
        }

        #endregion

        #region Last Position Info
        /// <summary>
        /// Previous-frame counterpart of AbsolutePosition, built from LastPosition but with the
        /// current angles.
        /// </summary>
        public Vector2 LastAbsolutePosition
        {
            get
            {
                if (this.IsCoreComponent)
                {
                    return this.mPhysics.LastPosition + Vector2.Transform(this.mPhysics.CoMAdjustment, Matrix.CreateRotationZ(this.mPhysics.Angle));
                }
                else
                {
                    return this.mParentAttachment.LastAbsolutePosition + Vector2.Transform(this.mPhysics.LastPosition, Matrix.CreateRotationZ(this.mParentAttachment.AbsoluteAngle));
                }
            }
        }
        #endregion
        
        #region Convenience

        public int TextureHash { get { return this.StaticData.TextureHash; } }
        
        /// <summary>
        /// Setting these writes into StaticData, not into this instance.
        /// </summary>
        public bool[] HitArea { get { return this.StaticData.HitArea; } set { this.StaticData.HitArea = value; } }
        
        public List<Coord> CheapHitAreaList { get { return this.StaticData.CheapHitAreaList; } set { this.StaticData.CheapHitAreaList = value; } }
        
        public InputMapping InputMappingA { get { return this.mInputMappingA; } }
        
        public InputMapping InputMappingB { get { return this.mInputMappingB; } }
        
        public void UnBindA() 
        {
            this.mInputMappingA.UnBind();
        }
        
        public void UnBindB()
        {
            this.mInputMappingB.UnBind();
        }
        
        public void BindA(Binding binding, bool replaceAll) 
        {
            this.mInputMappingA.Bind(binding, replaceAll);
        }
        
        public void BindB(Binding binding, bool replaceAll)
        {
            this.mInputMappingB.Bind(binding, replaceAll);
        }
        
        public void BindA(Binding binding) 
        {
            this.mInputMappingA.Bind(binding, true);
        }
        
        public void BindB(Binding binding)
        {
            this.mInputMappingB.Bind(binding, true);
        }

        /// <summary>
        /// Setting through the property marks the value forced; see ApplyInputs.
        /// </summary>
        public bool FunctionA
        {
            get { return this.mFunctionA; }
            set { this.mFunctionA = value; this.mFunctionAWasForced = true; }
        }

        public bool FunctionB
        {
            get { return this.mFunctionB; }
            set { this.mFunctionB = value; this.mFunctionBWasForced = true; }
        }
        
        public float BaseAngle 
        { 
            get { return this.mBaseAngle; } 
            set { this.mBaseAngle = Utility.TrimAngle(value); } 
        }

        public int Width { get { return this.StaticData.BaseTextureWidth; } }
        
        public int Height { get { return this.StaticData.BaseTextureHeight; } }
        
        public Vector2 SpriteCenter { get { return new Vector2(this.Width / 2f, this.Height / 2f); } }
        
        public bool Alive { get { return this.mAlive; } set { this.mAlive = value; } }

        public bool Active { get { return this.mActive; } set { this.mActive = value; } }

        public bool Contact { get { return this.mContact; } set { this.mContact = value; } }

        public bool Close { get { return this.mClose; } set { this.mClose = value; } }

        public float OuterRadius { get { return this.mOuterRadius; } }

        public RectangleBounds BoundingRectangle 
        { 
            get { return this.mBoundingRectangle; } 
            set { this.mBoundingRectangle = value; } 
        }

        public float InnerRadius { get { return this.StaticData.InnerRadius; } }

        protected BaseProjectile CenterSweepingProjectile { get { return this.mCenterSweepingProjectile; } set { this.mCenterSweepingProjectile = value; } }

        public virtual bool BlockComponentListing { get { return false; } }

        public virtual bool BlockInputs { get { return false; } }
        
        public virtual bool BlockRadarCrossSection { get { return false; } }
        
        public virtual bool BlockAero { get { return false; } }
        
        public virtual bool BlockExplosionDamageToChildren { get { return false; } }
        #endregion

        #region Interaction Functions


        /// <summary>
        /// Updates both mappings and clears this part's tooltip on a fresh press of A, without
        /// changing the function flags; children are visited unless BlockInputs is set.
        /// </summary>
        public void ApplyInputsJustForToolTips(KeyboardState inKeys, BririniaPadState inButtons, Vector2 mouseWorldPos, MouseState inMouse)
        {
            bool hadInputA = this.mInputMappingA.IsTriggered;
            
            this.mInputMappingA.UpdateInput(inKeys, inButtons, inMouse);
            this.mInputMappingB.UpdateInput(inKeys, inButtons, inMouse);
            
            if (!hadInputA && this.mInputMappingA.IsTriggered)
            {
                GimbalGameManager.GimbalInstance.ToolTipOverlay.ClearToolTip(OwnerVehicle.VehicleGuid, ComponentID);
            }
            
            if (!this.BlockInputs)
            {
                if (this.mChildAttachments != null)
                {
                    foreach (Component child in this.mChildAttachments)
                    {
                        child.ApplyInputsJustForToolTips(inKeys, inButtons, mouseWorldPos, inMouse);
                    }
                }
            }
        }

        /// <summary>
        /// Reads input into both mappings, and a fresh press of A clears the tooltip. Only the host
        /// turns input into function state: if the function was set through the property since the
        /// last call, the forced value is ORed with the input, else input alone decides. Forced
        /// flags clear on every machine. Example: AI sets FunctionA true with no key held; the host
        /// keeps it on for this call, and on the next call without forcing it goes off.
        /// </summary>
        public virtual void ApplyInputs(KeyboardState inKeys, BririniaPadState inButtons, Vector2 mouseWorldPos, MouseState inMouse)
        {
            bool hadInputA = this.mInputMappingA.IsTriggered;
            
            this.mInputMappingA.UpdateInput(inKeys, inButtons, inMouse);
            this.mInputMappingB.UpdateInput(inKeys, inButtons, inMouse);
            
            if (!hadInputA && this.mInputMappingA.IsTriggered)
            {
                GimbalGameManager.GimbalInstance.ToolTipOverlay.ClearToolTip(OwnerVehicle.VehicleGuid, ComponentID);
            }
            
            if (this.World.IsGameHost)
            {
                if (this.mFunctionAWasForced)
                {
                    this.mFunctionA = this.mInputMappingA.IsTriggered || this.mFunctionA;
                }
                else
                {
                    this.mFunctionA = this.mInputMappingA.IsTriggered;
                }

                if (this.mFunctionBWasForced)
                {
                    this.mFunctionB = this.mInputMappingB.IsTriggered || this.mFunctionB;
                }
                else
                {
                    this.mFunctionB = this.mInputMappingB.IsTriggered;
                }
            }
            this.mFunctionAWasForced = false;
            this.mFunctionBWasForced = false;

            // BlockInputs stops input reaching the children, not this part.
            if (!this.BlockInputs)
            {
                if (this.mChildAttachments != null)
                {
                    foreach (Component child in this.mChildAttachments)
                    {
                        child.ApplyInputs(inKeys, inButtons, mouseWorldPos, inMouse);
                    }
                }
            }
        }

        public bool AttachedNoPhysics { get { return this.mAttachedNoPhysics; } set { this.mAttachedNoPhysics = value; } }

        /// <summary>
        /// Parallel-axis sum of moments for originator's subtree: originator starts from its own
        /// original moment, and every descendant adds its original moment plus mass·d², d being its
        /// distance from originator's combined centre of mass (its offset from originator plus
        /// CoMAdjustment). Example: a part of mass 10 and moment 5 sitting 3 units from that centre
        /// adds 5 + 90. CoMAdjustment has to be current first.
        /// </summary>
        public void CalculateMomentsForOriginatorDownTree(Component originator)
        {
            if (this == originator)
            {
                originator.Physics.Moment = originator.OriginalPhysics.Moment;
            }
            else
            {
                //add a cumulative inverse angle 
                Vector2 posOffset = this.GetTotalOffsetFromParent(originator);
                posOffset += originator.Physics.CoMAdjustment;
                float length = posOffset.Length();

                float newMoment = this.OriginalPhysics.Moment + originator.Physics.Moment;
                newMoment += (this.OriginalPhysics.Mass * length * length);
                originator.Physics.Moment = newMoment;
                
            }
            if (mChildAttachments != null)
            {
                foreach (Component child in mChildAttachments)
                {
                    child.CalculateMomentsForOriginatorDownTree(originator);
                }
            }
        }

        /// <summary>
        /// Recomputes the moment of every part in the subtree, each over its own descendants, but
        /// does not descend into stoppingPoint, whose subtree is already right; null recomputes
        /// everything. stoppingPoint is still counted inside its ancestors' sums.
        /// </summary>
        public void CalculateMomentsDownTreeUntilStoppoingPoint(Component stoppingPoint)
        {
            this.CalculateMomentsForOriginatorDownTree(this);

            if (mChildAttachments != null)
            {
                foreach (Component child in mChildAttachments)
                {
                    if (child != stoppingPoint)
                    {
                        child.CalculateMomentsDownTreeUntilStoppoingPoint(stoppingPoint);
                    }
                }
            }
        }

        /// <summary>
        /// Adds newComponent's subassembly mass to this part and every ancestor up to the core,
        /// moving each CoMAdjustment by m/M′ of the offset. Example: mass 30 with CoMAdjustment 0
        /// gains a mass-10 child at (4,0): M′ = 40, offset (−4,0), CoMAdjustment (−1,0), so the
        /// combined centre sits 1 unit toward the child, as 10·4/40 gives.
        /// </summary>
        public void AddMassNewComponentUpTree(Component newComponent)
        {
            Vector2 c2 = this.Physics.CoMAdjustment;

            float newMass = this.Physics.Mass + newComponent.Physics.Mass;
            
            this.Physics.Mass = newMass;

            // Offset from the new part's centre of mass back to this part's old combined centre,
            // in this part's frame.
            Vector2 offset = -newComponent.GetTotalOffsetFromParent(this);
            offset += -c2;
            offset += Vector2.Transform(newComponent.Physics.CoMAdjustment, Matrix.CreateRotationZ(newComponent.GetTotalAngle(this)));

            Vector2 xx = (newComponent.Physics.Mass / newMass) * offset;
            Vector2 comAdjust = this.Physics.CoMAdjustment + xx;

            this.Physics.CoMAdjustment = comAdjust;

            if (!this.IsCoreComponent)
            {
                this.mParentAttachment.AddMassNewComponentUpTree(newComponent);
            }
        }

        /// <summary>
        /// Queues for Update instead of attaching now; the vehicle is set immediately so
        /// OwnerVehicle works before the attach. This no-physics queue skips mass and radius
        /// updates; the other queue also introduces the part to the world when attaching.
        /// </summary>
        public void SafeAddAttachmentToThisNoPhysics(Component newComponent)
        {
            newComponent.OwnerVehicle = this.OwnerVehicle;
            lock (this.mSafeAddLock)
            {
                this.mChildAttachmentsSafeAddNoPhysicsList.Add(newComponent);
            }
        }

        public void SafeAddAttachmentToThis(Component newComponent)
        {
            newComponent.OwnerVehicle = this.OwnerVehicle;
            lock (this.mSafeAddLock)
            {
                this.mChildAttachmentsSafeAddList.Add(newComponent);
            }
        }

        /// <summary>
        /// Links without touching mass, moments, radii or position. Ammo is contributed now when
        /// the vehicle is known, else later in IntroduceToWorld, and CustomAddLogic runs before the
        /// subtree gets its IDs.
        /// </summary>
        public void AddAttachmentToThisNoPhysics(Component newComponent)
        {
            newComponent.mOwnerVehicle = this.mOwnerVehicle;
            newComponent.mParentAttachment = this;
            newComponent.AttachedNoPhysics = true;
            
            this.mChildAttachments.Add(newComponent);

            if (newComponent.mOwnerVehicle != null)
            {
                newComponent.ContributeAmmo();
                newComponent.mStillNeedToContributeAmmo = false;
            }
            else
            {
                newComponent.mStillNeedToContributeAmmo = true;
            }
            newComponent.CustomAddLogic();
            newComponent.AssignComponentID();
        }

        public void AddAttachmentToThis(Component newComponent)
        {
            this.AddAttachmentToThis(newComponent, false);
        }

        public void AddAttachmentToThis(Component newComponent, bool noPositionAdjust)
        {
            AddAttachmentToThis(newComponent, noPositionAdjust, true);
        }

        /// <summary>
        /// Full attach. Throws when newComponent is already this part's child. It links and lists
        /// the part, optionally assigns IDs, adds its mass up the tree, shifts the core so its
        /// image centre stays put (unless noPositionAdjust), then recomputes moments, skipping the
        /// new subtree, and all radii and bounds from the root. Mass must come before moments,
        /// which read CoMAdjustment; ammo and CustomAddLogic come last.
        /// </summary>
        public void AddAttachmentToThis(Component newComponent, bool noPositionAdjust, bool assignIDs)
        {
            if (newComponent.mParentAttachment != null && ChildAttachments.Contains(newComponent) && newComponent.ParentAttachment == this)
            {
                throw new Exception("Can't add a component to the same parent twice.");
            }

            newComponent.mOwnerVehicle = this.mOwnerVehicle;
            newComponent.mParentAttachment = this;
            newComponent.AttachedNoPhysics = false;
            
            this.mChildAttachments.Add(newComponent);
            if (assignIDs)
            {
                newComponent.AssignComponentID();
            }

            Vector2 oldCOM = this.RootParentAttachment.Physics.CoMAdjustment;

            this.AddMassNewComponentUpTree(newComponent);

            // New Position = old + rotate(oldCoM − newCoM), which keeps Position +
            // rotate(CoMAdjustment), the core's image centre, unchanged.
            if (!noPositionAdjust)
            {
                RootParentAttachment.Physics.Position += Vector2.Transform(
                    -RootParentAttachment.Physics.CoMAdjustment + oldCOM,
                    Matrix.CreateRotationZ(RootParentAttachment.Physics.Angle));
            }

            RootParentAttachment.CalculateMomentsDownTreeUntilStoppoingPoint(newComponent);
            RootParentAttachment.CalculateOuterRadiiAndBoundsDownTree();

            this.mRadarCrossSection += newComponent.RadarCrossSection;

            if (newComponent.mOwnerVehicle != null)
            {
                newComponent.ContributeAmmo();
                newComponent.mStillNeedToContributeAmmo = false;
            }
            else
            {
                newComponent.mStillNeedToContributeAmmo = true;
            }

            newComponent.CustomAddLogic();
        }
        
        /// <summary>
        /// Rebuilds mass, centre of mass and moments of this subtree from the original values, then
        /// shifts the core to keep its image centre in place unless noPositionAdjust.
        /// </summary>
        public void RebuildPhysics(bool noPositionAdjust)
        {
            Vector2 oldCOM = this.RootParentAttachment.Physics.CoMAdjustment;
            this.ClearPhysicsRecursive();
            this.RebuildPhysicsRecursive(noPositionAdjust);
            
            this.RootParentAttachment.CalculateMomentsDownTreeUntilStoppoingPoint(null);
            if (!noPositionAdjust)
            {
                RootParentAttachment.Physics.Position += Vector2.Transform(
                    -RootParentAttachment.Physics.CoMAdjustment + oldCOM,
                    Matrix.CreateRotationZ(RootParentAttachment.Physics.Angle));
            }
        }
        /// <summary>
        /// Adds each child, at its reset own-only mass, to this part and all ancestors, then
        /// recurses so the child's own children are added to it and upward; each part thus receives
        /// every descendant's mass exactly once.
        /// </summary>
        public void RebuildPhysicsRecursive(bool noPositionAdjust)
        {
            if (mChildAttachments != null)
            {
                foreach (Component child in this.mChildAttachments)
                {
                    this.AddMassNewComponentUpTree(child);
                    child.RebuildPhysicsRecursive(noPositionAdjust);
                }
            }
        }
        /// <summary>
        /// Resets this subtree to its original mass and moment with no CoMAdjustment.
        /// </summary>
        public void ClearPhysicsRecursive()
        {
            this.Physics.CoMAdjustment = Vector2.Zero;
            this.Physics.Mass = this.OriginalPhysics.Mass;
            this.Physics.Moment = this.OriginalPhysics.Moment;

            if (this.mChildAttachments != null)
            {
                foreach (Component child in this.mChildAttachments)
                {
                    child.ClearPhysicsRecursive();
                }
            }
        }


        #region Delete Me
        
        /// <summary>
        /// Inverse of AddMassNewComponentUpTree at every level up to the core: the mass is
        /// subtracted and CoMAdjustment moves back by m/M′ of the offset. Reversing the earlier
        /// example, mass 40 with (−1,0) losing the mass-10 part at (4,0) gives M′ = 30, offset
        /// (−3,0) and CoMAdjustment 0 again. It also lowers the running cross-section.
        /// </summary>
        private void RemoveMassUpTree(Component removeComponent)
        {
            Vector2 c2 = this.Physics.CoMAdjustment;

            float newMass = this.Physics.Mass - removeComponent.Physics.Mass;
            
            this.Physics.Mass = newMass;
            
            Vector2 offset = -removeComponent.GetTotalOffsetFromParent(this);
            offset += -c2;
            offset += Vector2.Transform(removeComponent.Physics.CoMAdjustment, Matrix.CreateRotationZ(removeComponent.GetTotalAngle(this)));

            Vector2 xx = (removeComponent.Physics.Mass / newMass) * offset ;
            Vector2 comAdjust = this.Physics.CoMAdjustment - xx;

            this.Physics.CoMAdjustment = comAdjust;
            
            this.mRadarCrossSection -= removeComponent.RadarCrossSection;

            if (!this.IsCoreComponent)
            {
                this.mParentAttachment.RemoveMassUpTree(removeComponent);
            }
        }

        #endregion
        #endregion

        #region Destructors
        //these functions handle the instance when a random loose attachment should blow off. 
        //in downstream components, you may add unique behavior for handling destroyed things

        private void RecursivelyChanceDestroy()
        {
            // Gives each non-pending part of this subtree an independent roll of its
            // ChanceOfDestructionWithParent to be queued for destruction; a failed roll still lets
            // its children roll, while a pending part ends the descent.
            if (!IsPending)
            {
                if (Utility.Chance(StaticData.ChanceOfDestructionWithParent))
                {
                    if (!World.DoomedComponents.Contains(this) && !World.DroppingComponents.Contains(this))
                    {
                        World.DoomedComponents.SafeAdd(this);
                        mPendingDestruction = true;
                    }
                }
                foreach (Component child in mChildAttachments)
                {
                    child.RecursivelyChanceDestroy();
                }
            }
        }


        /// <summary>
        /// Under mRemoveLock, queues this part for ReallyDestroy unless it is pending or already
        /// queued to die or drop, and lets each child subtree roll RecursivelyChanceDestroy; the
        /// static flag only moves those rolls before or after this part is queued.
        /// </summary>
        public void Destroy()
        {
            lock (this.mRemoveLock)
            {
                if (!IsPending)
                {
                    if (!DesynchDestroyedComponents)
                    {
                        foreach (Component child in this.mChildAttachments)
                        {
                            child.RecursivelyChanceDestroy();
                        }
                    }
                   
                    if (!World.DoomedComponents.Contains(this) && !World.DroppingComponents.Contains(this))
                    {
                        mPendingDestruction = true;
                        World.DoomedComponents.SafeAdd(this);
                    }
                    
                    if (DesynchDestroyedComponents)
                    {
                        foreach (Component child in this.mChildAttachments)
                        {
                            child.RecursivelyChanceDestroy();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pending means queued to be destroyed or detached.
        /// </summary>
        public bool IsPending
        {
            get
            {
                return (mPendingDestruction || mPendingDetachment);
            }
        }

        /// <summary>
        /// Queues this part on the world's dropping list for a later ReallyDetach unless it is
        /// already pending or queued.
        /// </summary>
        public void Detach()
        {
            lock (this.mRemoveLock)
            {
                if (!IsPending)
                {
                    if (!World.DoomedComponents.Contains(this) && !World.DroppingComponents.Contains(this))
                    {
                        mPendingDetachment = true;
                        World.DroppingComponents.SafeAdd(this);
                    }
                }
            }
        }

        /// <summary>
        /// Turns a loose piece into burning debris: each part in it gets a 10% chance to switch on,
        /// a TimedTurnOffer is added for 1.5 s, and a SelfDestruct is added in both branches, after
        /// 0.3–2 s with fire and vapour (60%) or after 0.5–3 s, with vapour in 80% of those cases.
        /// The helpers attach without physics so the debris keeps its mass.
        /// </summary>
        public void AttachDestructors()
        {
            TurnOnRandomlyRecursive(0.1f);

            Component turnOff = new TimedTurnOffer(Utility.GetTimeSpanInSeconds(1.5f));
            AddAttachmentToThisNoPhysics(turnOff);

            if (Utility.Chance(0.6f))
            {
                FireEmitter fireOne = new FireEmitter(new TimeSpan(0, 0, 2), 0.3f, 0f, 10f, false);
                this.AddShortLivedDecalToThis(fireOne, false);

                VaporEmitter vapeOne = new VaporEmitter(1.8f, 5f, 0f, 10);
                vapeOne.Vapate(new TimeSpan(0, 0, 1));
                this.AddShortLivedDecalToThis(vapeOne, false);


                Component destroyer = new SelfDestruct(
                        Utility.GetTimeSpanInSeconds(Utility.Random.Next_f(0.3f, 2f)));
                AddAttachmentToThisNoPhysics(destroyer);
            }
            else
            {
                if (Utility.Chance(0.8f))
                {
                    VaporEmitter vapeTwo = new VaporEmitter(1.2f, 2f, 0f, 10);
                    vapeTwo.Vapate(new TimeSpan(0, 0, 2));
                    AddShortLivedDecalToThis(vapeTwo, false);
                }

                Component destroyer = new SelfDestruct(
                    Utility.GetTimeSpanInSeconds(Utility.Random.Next_f(0.5f, 3f)));
                AddAttachmentToThisNoPhysics(destroyer);
            }
        }

        /// <summary>
        /// Carries out a queued detach: the part and its subtree become a new vehicle in the world,
        /// and the host broadcasts the new trajectory. The IDs for that message are read first,
        /// before the split changes them.
        /// </summary>
        public void ReallyDetach()
        {
            int ownerVehicleID = 0;
            int componentID = 0;
            
            if (World.IsGameHost && OwnerVehicle != null)
            {
                ownerVehicleID = OwnerVehicle.VehicleWorldID;
                componentID = ComponentID;
            }

            if (this.mWantToAttachDestructorsUponDetach)
            {
                AttachDestructors();
                this.mWantToAttachDestructorsUponDetach = false;
            }

            // Notification runs while the part is still attached and pending, so it is passed over
            // as a listener but its subtree is reported.
            RootParentAttachment.NotifyLinkRemoval(this);

            // The new vehicle is flotsam unless the old one was an insertion chassis; a missile
            // becomes a missile vehicle either way.
            Vehicle newVehicleWithDetachedComp = new Vehicle("Some stuff that was detached", OwnerPlayer, ClippingType.Flotsam);
            
            if (this.OwnerVehicle.ClippingType == ClippingType.InsertionChassis)
            {
                newVehicleWithDetachedComp.ClippingType = ClippingType.InsertionChassis;
            }

            if (this.IsMissile)
            {
                newVehicleWithDetachedComp.ClippingType = ClippingType.Missile;
            }

            newVehicleWithDetachedComp.World = World;
            
            if (OwnerVehicle != null && Alive) //awkward situation in which the owner vehicle is held until destruction
            {
                newVehicleWithDetachedComp.InheritAmmo(OwnerVehicle);
            }

            // Ammo leaves the old vehicle's count before the part leaves the tree.
            UnContributeAmmoForWholeSubtree();
            // Keeps the world velocity, undamped.
            DetachThisAttachment(true, false);
            
            newVehicleWithDetachedComp.AssignCoreComponent(this);
            World.Vehicles.SafeAdd(newVehicleWithDetachedComp);
            newVehicleWithDetachedComp.IntroduceToWorldNoBuild(World);
            newVehicleWithDetachedComp.VehicleWorldID = World.GetNewWorldID();
           
            mPendingDetachment = false;

            if (this.World.IsGameHost && !DeSynchedFromNetwork)
            {
                DestructionData dd = new DestructionData();
                dd.VehicleID = ownerVehicleID;
                dd.ComponentID = componentID;
                dd.DestructionType = DestructionType.DetachWithTrajectory;
                // After AssignCoreComponent this part is a core, so OwnerVehicle is the new
                // vehicle and Physics holds world values.
                dd.TrajectoryNewVehicleID = this.OwnerVehicle.VehicleWorldID;
                dd.TrajectoryPosition = this.Physics.Position;
                dd.TrajectoryVelocity = this.Physics.Velocity;
                dd.TrajectoryAngle = this.Physics.Angle;
                dd.TrajectoryAngularVelocity = this.Physics.AngularVelocity;

                if (GimbalGameManager.ClientOptions.DebugMode)
                {
                    GimbalGameManager.Console.Push("DetachWithTrajectory. " + this.ToString() +
                        " Dest Veh=" + dd.VehicleID + " Comp=" + dd.ComponentID + " NewVeh=" + dd.TrajectoryNewVehicleID);
                }

                World.GimbalGameInstance.BroadcastDestructionMessage(dd);
            }
        }

        /// <summary>
        /// Cuts this part loose at its current world pose. Pose, velocity (its own, rotated, plus
        /// the root's swing at this point) and angular velocity are captured first; then mass is
        /// removed up the tree, unless attached without physics, and the old core shifted to keep
        /// its image centre. Position becomes the old absolute position minus the rotated
        /// CoMAdjustment, so as a core its AbsolutePosition is unchanged; Angle has to be set first
        /// because that rotation reads it.
        /// </summary>
        private void DetachThisAttachment(bool useVeclocity, bool dampenVelocity)
        {
            if (this.IsCoreComponent)
            {
                return;
            }

            Component parent = mParentAttachment;
            float origAng = AbsoluteAngle;
            Vector2 origPos = AbsolutePosition;
            Vector2 origVelocity = Utility.Rotate(mPhysics.Velocity, AbsoluteAngle) + RootParentAttachment.GetSwingingVelocity(AbsolutePosition);
            float origAngularVelocity = AbsoluteAngularVelocity;

            if (!IsCoreComponent && !mAttachedNoPhysics)
            {
                Vector2 oldCOM = RootParentAttachment.Physics.CoMAdjustment;
                mParentAttachment.RemoveMassUpTree(this);
                RootParentAttachment.Physics.Position += Vector2.Transform(
                    -RootParentAttachment.Physics.CoMAdjustment + oldCOM,
                    Matrix.CreateRotationZ(RootParentAttachment.Physics.Angle));
            }
            
            this.Physics.AngularVelocity = origAngularVelocity;
            
            if (useVeclocity)
            {
                this.Physics.Velocity = origVelocity;
                if (dampenVelocity)
                {
                    // Damped velocity is capped at 330.
                    this.Physics.Velocity = Utility.ReignLength(this.Physics.Velocity, 330f);
                }
            }
                        
            this.Physics.Position = origPos;         //be really careful to use this sequence of calls,         
            this.Physics.Angle = origAng;            //because getting velocities right during 
            this.Physics.Position -= Vector2.Transform(Physics.CoMAdjustment, Matrix.CreateRotationZ(Physics.Angle)); //detach is super tricky
            
            this.mParentAttachment.ChildAttachments.Remove(this);
            this.mParentAttachment = null;

            // Moments, radii and bounds of the remaining tree are rebuilt from the old root.
            if (!mAttachedNoPhysics)
            {
                parent.RootParentAttachment.CalculateMomentsDownTreeUntilStoppoingPoint(null);
                parent.RootParentAttachment.CalculateOuterRadiiAndBoundsDownTree();
            }

            // A piece of a desynchronised tree stays desynchronised.
            if (parent.DeSynchedFromNetwork)
            {
                this.DeSynchFromNetwork();
            }
        }

        /// <summary>
        /// Iterates over a copy because Discard removes each child from the list.
        /// </summary>
        public void DiscardChildren()
        {
            List<Component> children = new List<Component>(this.ChildAttachments);
            foreach (Component component in children)
            {
                component.Discard();
            }
        }

        /// <summary>
        /// Silently removes a live attached part with its subtree, without a debris vehicle: mass
        /// is removed and the core kept in place, the link is cut, the vehicle and world are kept
        /// in its own fields, the pose is set in world terms as in DetachThisAttachment, and the
        /// part is marked dead. Every part passed in, live or not, is then cleaned up and
        /// desynchronised.
        /// </summary>
        public void Discard()
        {
            Component parent = mParentAttachment;
            if (!IsCoreComponent && Alive)
            {
                Vehicle lastVehicle = OwnerVehicle;
                Vector2 origPos = this.AbsolutePosition;
                float origAng = this.AbsoluteAngle;

                Vector2 oldCOM = this.RootParentAttachment.Physics.CoMAdjustment;
                
                this.mParentAttachment.RemoveMassUpTree(this);
                this.RootParentAttachment.Physics.Position += Vector2.Transform(
                    -RootParentAttachment.Physics.CoMAdjustment + oldCOM,
                    Matrix.CreateRotationZ(RootParentAttachment.Physics.Angle));

                this.mParentAttachment.ChildAttachments.Remove(this);
                this.mParentAttachment = null;
                this.OwnerVehicle = lastVehicle;

                parent.RootParentAttachment.CalculateMomentsDownTreeUntilStoppoingPoint(null);
                parent.RootParentAttachment.CalculateOuterRadiiAndBoundsDownTree();
                this.mPhysics.Position = origPos;
                this.mPhysics.Angle = origAng;
                this.Physics.Position -= Vector2.Transform(Physics.CoMAdjustment, Matrix.CreateRotationZ(Physics.Angle));
                this.mWorld = parent.World;
                this.Alive = false;
            }
            this.CleanUpAfterSelf();
            this.DeSynchFromNetwork();
        }

        /// <summary>
        /// Hooks: DeathLogic runs at the start of ReallyDestroy, OnHarm at the start of DoDamage.
        /// </summary>
        public virtual void DeathLogic()
        {
            ;
        }

        public virtual void OnHarm()
        {
            ;
        }

        /// <summary>
        /// Contributes or withdraws ammo for every part in the subtree.
        /// </summary>
        public void ContributeAmmoForWholeSubtree()
        {
            this.ContributeAmmo();

            foreach (Component child in this.mChildAttachments)
            {
                child.ContributeAmmoForWholeSubtree();
            }
        }

        public void UnContributeAmmoForWholeSubtree()
        {
            this.UnContributeAmmo();

            foreach (Component child in this.mChildAttachments)
            {
                child.UnContributeAmmoForWholeSubtree();
            }
        }

        public virtual void ContributeAmmo()
        {
            ;
        }

        public virtual void UnContributeAmmo()
        {
            ;
        }

        public virtual void CustomAddLogic()
        {
            ;
        }

        /// <summary>
        /// Destroys the short-lived decals and forgets the low-health fire; the decals stay listed
        /// until Update removes those that report not alive.
        /// </summary>
        public void ClearShortLivedDecals()
        {
            this.mLowHealthFire = null;

            if (this.mShortLivedDecals != null)
            {
                foreach (BaseDecal decal in this.mShortLivedDecals)
                {
                    decal.CleanUpAfterSelf();
                    decal.Destroy();
                }
            }
        }

        /// <summary>
        /// Clears queued attachments, cleans up the children first, destroys the fire and both
        /// decal lists and stops this part's sounds; the lists themselves are not emptied here.
        /// </summary>
        public virtual void CleanUpAfterSelf()
        {
            ClearPendings();

            foreach (Component child in mChildAttachments)
            {
                child.CleanUpAfterSelf();
            }

            if (this.mLowHealthFire != null)
            {
                this.mLowHealthFire.Destroy();
            }

            if (this.mDecals != null)
            {
                foreach (BaseDecal decal in this.mDecals)
                {
                    decal.CleanUpAfterSelf();
                    decal.Destroy();
                }
            }

            if (mShortLivedDecals != null)
            {
                foreach (BaseDecal decal in mShortLivedDecals)
                {
                    decal.CleanUpAfterSelf();
                    decal.Destroy();
                }
            }

            StopSounds();
        }

        /// <summary>
        /// Heavier parts sound lower and louder: ReRange takes mass 0..800 onto pitch 1.3..0.7 and
        /// volume 0.27..2. The local player's own vehicle hears it unpositioned unless the part is
        /// a missile; everything else plays in 3D. The core of the player's primary vehicle also
        /// plays a death note.
        /// </summary>
        private void PlayDeathSound()
        {
            if(this.OwnerVehicle != null && GimbalGameManager.ClientOptions.SoundOn)
            {
                float pitch = Utility.ReRange(this.Physics.Mass, 0f, 800, 1.3f, 0.7f);
                float volume = Utility.ReRange(this.Physics.Mass, 0f, 800, 0.27f, 2f);

                if (this.OwnerVehicle == this.World.ClientPlayer.PrimaryVehicle && !IsMissile)
                {
                    this.mDeathSoundCue = GimbalGameManager.SoundManager.Play("deep_hit");
                    this.mDeathSoundCue.SetVariable("volume", volume);
                    this.mDeathSoundCue.SetVariable("pitch", pitch);
                }
                else
                {
                    this.mDeathSoundCue = GimbalGameManager.SoundManager.Play3D("deep_hit", this.World.Camera.Sound3DListener, SoundEmitter, volume);
                    this.mDeathSoundCue.SetVariable("pitch", pitch);
                }

                if (this == this.World.ClientPlayer.PrimaryVehicle.CoreComponent)
                {
                    GimbalGameManager.SoundManager.Play("death_note");
                }
            }
        }

        /// <summary>
        /// Carries out a queued destruction. Hooks, cleanup, ammo withdrawal and link notification
        /// come first. Each collidable child is then split off as a new flotsam vehicle with damped
        /// velocity, an outward push and destructors, the host broadcasting each, and
        /// non-collidable children are discarded. The part is then cut from its parent, emptied and
        /// marked dead, leaves wound decals and a random torque on the parent, spawns explosion
        /// effects, and the host broadcasts BlowUp.
        /// </summary>
        public void ReallyDestroy()
        {
            int ownerVehicleID = 0;
            int componentID = 0;

            if (this.World.IsGameHost && this.OwnerVehicle != null)
            {
                ownerVehicleID = this.OwnerVehicle.VehicleWorldID;
                componentID = this.ComponentID;
            }

            // Stores the resolved world now, so World still resolves once the part is unlinked.
            this.mWorld = this.World;
            this.DeathLogic();
            this.ClearPendings();
            this.CleanUpAfterSelf();
            this.UnContributeAmmoForWholeSubtree();
            this.RootParentAttachment.NotifyLinkRemoval(this);

            if (IsCoreComponent)
            {
                OwnerVehicle.StopSounds();
            }

            this.PlayDeathSound();

            Component oldParent = mParentAttachment;
            Vector2 origPos = this.Physics.Position;

            if (this.mChildAttachments != null)
            {
                // Iterates over a copy because detaching and discarding change the child list.
                foreach (Component child in this.mChildAttachments.ToArray())
                {
                    if (DesynchDestroyedComponents)
                    {
                        child.DeSynchFromNetwork();
                    }

                    if (child.HitArea != null && !child.StaticData.NoClip)
                    {
                        int childComponentID = 0;
                        
                        if (World.IsGameHost)
                        {
                            childComponentID = child.ComponentID;
                        }
                        
                        Vehicle newVehicleWithDetachedComp = new Vehicle("Some shit that blew off a ship", OwnerPlayer, ClippingType.Flotsam);
                        newVehicleWithDetachedComp.World = this.World;
                        
                        newVehicleWithDetachedComp.InheritAmmo(OwnerVehicle); //OwnerVehicle is a bit different (won't stop being the host's vehicle)
                        
                        // Offset from this part's centre of mass to the child's subassembly
                        // centre, in world axes; SendOffFlaming caps it at 200 and adds it to the
                        // velocity, so an offset of (50,0) adds 50 and (500,0) adds 200.
                        Vector2 originalAbsPos = child.GetSubassemblyCoMOffsetFromCoM(this);
                        originalAbsPos = Vector2.Transform(originalAbsPos, Matrix.CreateRotationZ(AbsoluteAngle));

                        //note that any velocity adjust here MIGHT be overwritten in the forced sync packet later
                       
                        child.DetachThisAttachment(true, true);
                        newVehicleWithDetachedComp.AssignCoreComponent(child);
                        World.Vehicles.SafeAdd(newVehicleWithDetachedComp);
                        newVehicleWithDetachedComp.IntroduceToWorldNoBuild(World);
                        newVehicleWithDetachedComp.VehicleWorldID = World.GetNewWorldID();
                        
                        //note, if the parent is already killed, it can mess up my worldspace calculations
                        SendOffFlaming(child, originalAbsPos);
                        child.AttachDestructors();

                        // With DesynchDestroyedComponents set, the child was desynchronised above
                        // and nothing is broadcast for it.
                        if (World.IsGameHost && !child.DeSynchedFromNetwork)
                        {
                            DestructionData dd = new DestructionData();
                            dd.VehicleID = ownerVehicleID;
                            dd.ComponentID = childComponentID;
                            dd.DestructionType = DestructionType.DetachWithTrajectory;
                            dd.TrajectoryNewVehicleID = child.OwnerVehicle.VehicleWorldID;
                            dd.TrajectoryPosition = child.Physics.Position;
                            dd.TrajectoryVelocity = child.Physics.Velocity;
                            dd.TrajectoryAngle = child.Physics.Angle;
                            dd.TrajectoryAngularVelocity = child.Physics.AngularVelocity;

                            if (GimbalGameManager.ClientOptions.DebugMode)
                            {
                                GimbalGameManager.Console.Push("DetachWithTrajectory. " + child.ToString() +
                                    " Dest Veh=" + dd.VehicleID + " Comp=" + dd.ComponentID + " NewVeh=" + dd.TrajectoryNewVehicleID);
                            }
                            
                            World.GimbalGameInstance.BroadcastDestructionMessage(dd);
                        }
                    }
                    else
                    {
                        child.Discard();
                    }
                }
            }

            // A part that had a parent is cut loose with damped velocity.
            if (this != oldParent && oldParent != null)
            {
                DetachThisAttachment(true, true);
            }

            mChildAttachments.Clear();

            if (this.mDecals != null)
            {
                this.mDecals.Clear();
            }

            if (this.mShortLivedDecals != null)
            {
                this.mShortLivedDecals.Clear();
            }

            this.mAlive = false;

            if (this.World.Camera.Target == this)
            {
                this.World.Camera.ThrowCameraFromDyingComponent(this);
            }

            // Wound effects go on the old parent at this part's former Position, which is
            // expressed relative to that parent; software parts and parts without a mask leave
            // none.
            if (!(this is BaseSoftwareComponent) && this.HitArea != null && oldParent != null) //i kind of hate this hack, what i'm trying to do is discard software parts silently
            {
                FireEmitter oneShotFireAmbiance = new FireEmitter(new TimeSpan(0, 0, 1), 0.3f, origPos.X, origPos.Y, false);
                oldParent.AddShortLivedDecalToThis(oneShotFireAmbiance, false);

                VaporEmitter vapeNonstop = new VaporEmitter(0.8f, 2f, origPos.X, origPos.Y);
                vapeNonstop.Vapate(new TimeSpan(0, 0, 2));
                oldParent.AddShortLivedDecalToThis(vapeNonstop, false);

                Spark burnChar = new Spark(origPos, "wound1", 60, new Color(255, 255, 255), new Color(255, 255, 255, 0));
                burnChar.Scale = 0.5f;
                burnChar.WanderOn = false;

                oldParent.AddShortLivedDecalToThis(burnChar, false);

                Spark burnCharGlow = new Spark(origPos, "wound2", 20, new Color(255, 255, 255), new Color(255, 255, 255, 0));
                burnCharGlow.Scale = 0.5f;
                burnCharGlow.WanderOn = false;
                oldParent.AddGlowyShortLivedDecalToThis(burnCharGlow);

                oldParent.ApplyInstantaneousTorque(Utility.Random.Next_f(-2000000f, 2000000f));
            }
            this.DoExplosionEffects();

            if (this.World.IsGameHost && !DeSynchedFromNetwork)
            {
                DestructionData dd = new DestructionData();
                dd.VehicleID = ownerVehicleID;
                dd.ComponentID = componentID;
                dd.DestructionType = DestructionType.BlowUp;

                if (GimbalGameManager.ClientOptions.DebugMode)
                {
                    GimbalGameManager.Console.Push("BlowUp. " + this.ToString() +
                        " Dest Veh=" + dd.VehicleID + " Comp=" + dd.ComponentID);
                }
                
                World.GimbalGameInstance.BroadcastDestructionMessage(dd);
            }
        }

        /// <summary>
        /// Explosion particles scaled by mass: q = mass/80 capped at 20 (mass 400 gives 5) sizes
        /// the shake and flashes, and the softer 10·atan(q/10) (about 4.6 for q = 5, below 15.71
        /// for any q) sizes the shockwave. Then, per fire-effect point: random debris chunks,
        /// smoke, hot sparks, occasional fireballs with smoke, and a flash. An empty point list
        /// gives a 30% chance of one chunk instead. Software parts and parts without a mask produce
        /// nothing.
        /// </summary>
        protected virtual void DoExplosionEffects()
        {
            if (!(this is BaseSoftwareComponent) && this.HitArea != null) //i kind of hate this hack, what i'm trying to do is discard software parts silently
            {
                Vector2 origPos = AbsolutePosition;
                float explodeOMeterQuick = OriginalPhysics.Mass / 80;
                if (explodeOMeterQuick > 20f)
                {
                    explodeOMeterQuick = 20f;
                }

                World.Camera.ExplosiveShake(origPos, 1600f, explodeOMeterQuick * 4f);
                float explodeOMeter = (float)Math.Atan(explodeOMeterQuick / 10f) * 10f;

                SpriteProperties sp1 = new SpriteProperties();
                sp1.Color = new Color(255, 255, 255, 130);
                sp1.Scale = new Vector2(0.1f + (0.2f * explodeOMeter), 0.1f + 0.2f * explodeOMeter);

                SpriteProperties sp2 = new SpriteProperties();
                sp2.Color = new Color(255, 255, 255, 0);
                sp2.Scale = new Vector2(0.3f + (1.0f * explodeOMeter), 0.3f + 1.0f * explodeOMeter);
                BaseDecal newDecal = new TransitionSprite(
                    origPos,
                    "shockwave",
                    0.4f + (explodeOMeter * 0.1f),
                    sp1,
                    sp2);
                newDecal.IsGlowy = true;
                World.IntroduceNewParticle(newDecal);

                //vroom flash
                Spark explosionFlash = new Spark(origPos, "flash", 0.1f, new Color(255, 255, 255, 250), new Color(255, 255, 255, 0));
                explosionFlash.IsGlowy = true;
                explosionFlash.Scale = 1.0f * explodeOMeterQuick;
                explosionFlash.FudgeScaleWithZoomFactor = 0.1f;

                World.IntroduceNewParticle(explosionFlash);

                Spark explosionFlashGlow = new Spark(origPos, "flash", 1.5f, new Color(255, 255, 255, 40), new Color(128, 0, 0, 0));
                explosionFlashGlow.IsGlowy = true;
                explosionFlashGlow.Scale = 1.5f * explodeOMeterQuick;
                explosionFlashGlow.FudgeScaleWithZoomFactor = 0.1f;

                World.IntroduceNewParticle(explosionFlashGlow);

                //dirt cloud
                SpriteProperties firstFrame = new SpriteProperties();
                firstFrame.Color = new Color(255, 255, 200, 40);
                firstFrame.Scale = new Vector2(1f, 1f) * 1f * explodeOMeterQuick;
                SpriteProperties lastFrame = new SpriteProperties();
                lastFrame.Color = new Color(255, 255, 200, 0);
                lastFrame.Scale = new Vector2(1f, 1f) * 0.3f * explodeOMeterQuick;

                TransitionSprite dirtCloud = new TransitionSprite(
                    origPos,
                    "engine_flare",
                    0.7f, //seconds
                    firstFrame,
                    lastFrame);
                dirtCloud.FudgeScaleWithZoomFactor = 0.1f;
                dirtCloud.IsGlowy = true;
                World.IntroduceNewParticle(dirtCloud);
            
                if (this.StaticData.FireEffectsAreaList != null)
                {
                    if (this.StaticData.FireEffectsAreaList.Count == 0)
                    {
                        //this is post writing hackfix put in to make sure that engines and gun bases that only stay
                        //attached because of their gun/engines always have an explosion
                        if (Utility.Chance(0.3f))
                        {
                            FallingSprite debrisChunk = World.GetChunk(origPos);
                            float velocity = Utility.Random.Next_f() * 150f + 10f;
                            debrisChunk.Scale = Utility.Random.Next_f(1f, 2.5f);
                            float pushOutAng = Utility.GetRandomAngle();
                            debrisChunk.Physics.Angle = Utility.GetRandomAngle();
                            debrisChunk.Physics.AngularVelocity = (Utility.Random.Next_f() * 20 - 10);
                            debrisChunk.Physics.Velocity = Vector2.Transform(
                                new Vector2(velocity, 0f),
                                Matrix.CreateRotationZ(pushOutAng));
                            World.IntroduceNewParticle(debrisChunk);
                        }
                    }
                    else
                    {
                        foreach (Coord spark in this.StaticData.FireEffectsAreaList)
                        {
                            Vector2 pos = new Vector2(spark.X, spark.Y);
                            pos = Vector2.Transform(pos, this.ImageToWorldTransform());

                            if (Utility.Chance(0.3f))
                            {
                                FallingSprite debrisChunk = World.GetChunk(pos);
                                float velocity = Utility.Random.Next_f(40f, 240f);
                                debrisChunk.Scale = Utility.Random.Next_f(1f, 2.5f);
                                float pushOutAng = Utility.GetRandomAngle();
                                debrisChunk.Physics.Angle = Utility.GetRandomAngle();
                                debrisChunk.Physics.AngularVelocity = (Utility.Random.Next_f() * 20 - 10);
                                debrisChunk.Physics.Velocity = Vector2.Transform(
                                    new Vector2(velocity, 0f),
                                    Matrix.CreateRotationZ(pushOutAng));
                                World.IntroduceNewParticle(debrisChunk);
                            }

                            float smokeLife = Utility.Random.Next_f() * 4.0f + 4.0f;
                            Spark smokePuff = new Spark(
                                pos,
                                "smoke",
                                smokeLife,
                                new Color(100, 100, 100, 255),
                                new Color(100, 100, 100, 0));
                            float velocity2 = Utility.Random.Next_f() * 30f;
                            float ang = Utility.GetRandomAngle();
                            smokePuff.Physics.Angle = ang;
                            smokePuff.Physics.Velocity = Vector2.Transform(
                                new Vector2(velocity2, 0f),
                                Matrix.CreateRotationZ(ang)
                            );
                            smokePuff.Physics.Velocity += this.AbsoluteVelocity * 0.1f;
                            smokePuff.Scale = Utility.Random.Next_f() * 2f + 1f;
                            World.IntroduceNewParticle(smokePuff);

                            if (GimbalGameManager.ClientOptions.ShowParticles)
                            {
                                for (int i = 0; i < 2; i++)
                                {
                                    float redhot = 2.0f + Utility.Random.Next_f() * 3f;
                                    Spark redHot = new Spark(
                                        pos,
                                        "particle",
                                        redhot,
                                        new Color(255, 255, 255, 255),
                                        new Color(200, 100, 100, 0));
                                    redHot.IsGlowy = true;
                                    redHot.BlurOn = true;
                                    float redVel = Utility.Random.Next_f() * 80f;
                                    float ang2 = Utility.GetRandomAngle();
                                    redHot.Physics.Velocity = Vector2.Transform(
                                        new Vector2(redVel, 0f),
                                        Matrix.CreateRotationZ(ang2)
                                    );

                                    redHot.FudgeScaleWithZoomFactor = 0.3f;
                                    redHot.Scale = Utility.Random.Next_f(0.3f, 0.7f);

                                    if (this is Mothership)
                                    {
                                        redHot.Scale *= 1.5f;
                                    }

                                    World.IntroduceNewParticle(redHot, true);
                                }
                            }

                            //an effect shared by both the side effects list and the width effects
                            float explosionSize = Utility.Random.Next_f(0.8f, 1.2f);

                            if (this is Mothership)
                            {
                                explosionSize *= 2f;
                            }

                            if (Utility.Chance(0.16f))
                            {
                                float age = Utility.Random.Next_f(1.5f, 3.5f);
                                float myScale = explosionSize;
                                // Parts with fewer than 8 fire points scale fireballs by 0.5 +
                                // clamp(q,0,2)/3, at most about 1.17.
                                if (this.StaticData.FireEffectsAreaList.Count < 8)
                                {
                                    myScale *= (0.5f + (MathHelper.Clamp(explodeOMeterQuick, 0f, 2f) / 3));
                                }

                                SpriteProperties firstFrameA = new SpriteProperties();
                                firstFrameA.Color = new Color(255, 255, 255, 120);
                                firstFrameA.Scale = new Vector2(1f, 1f) * 1f * myScale;
                                SpriteProperties lastFrameA = new SpriteProperties();
                                lastFrameA.Color = new Color(200, 150, 150, 0);
                                lastFrameA.Scale = new Vector2(1f, 1f) * 2.5f * myScale;

                                TransitionSprite fireballA = null;

                                // Chooses one of three fireball sprites.
                                int dice = Utility.Random.Next_i(0, 2);
                                Vector2 posLocal = pos;
                                switch (dice)
                                {
                                    case 0:
                                        fireballA = new TransitionSprite(
                                            posLocal,
                                            "fireball_a",
                                            age, //seconds
                                            firstFrameA,
                                            lastFrameA);
                                        break;
                                    case 1:
                                        fireballA = new TransitionSprite(
                                            posLocal,
                                            "fireball_b",
                                            age, //seconds
                                            firstFrameA,
                                            lastFrameA);
                                        break;
                                    case 2:
                                        fireballA = new TransitionSprite(
                                            posLocal,
                                            "fireball_c",
                                            age, //seconds
                                            firstFrameA,
                                            lastFrameA);
                                        break;
                                }

                                fireballA.BoostCurve = true;
                                float fireballAVel = Utility.Random.Next_f() * 60f * myScale;
                                float angA = Utility.GetRandomAngle();
                                fireballA.Physics.Velocity = Vector2.Transform(
                                    new Vector2(fireballAVel, 0f),
                                    Matrix.CreateRotationZ(angA)
                                );

                                fireballA.IsGlowy = true;
                                fireballA.BlurOn = false;
                                fireballA.FudgeScaleWithZoomFactor = 0.05f;
                                fireballA.Physics.Angle = Utility.GetRandomAngle();
                                fireballA.Physics.AngularVelocity = Utility.GetRandomInterval(-0.7f, 0.7f);
                                fireballA.Scale = Utility.Random.Next_f() * 0.8f;

                                World.IntroduceNewParticle(fireballA, true);

                                float smokeAge = Utility.Random.Next_f(2.0f, 6.0f);
                                float smokeScale = explosionSize;
                                if (this.StaticData.FireEffectsAreaList.Count < 8)
                                {
                                    smokeScale *= (0.5f + (MathHelper.Clamp(explodeOMeterQuick, 0f, 2f) / 3));
                                }

                                SpriteProperties firstFrame1 = new SpriteProperties();
                                firstFrame1.Color = new Color(30, 30, 30, 60);
                                firstFrame1.Scale = new Vector2(1f, 1f) * 1.3f * smokeScale;
                                SpriteProperties lastFrame1 = new SpriteProperties();
                                lastFrame1.Color = new Color(30, 30, 30, 0);
                                lastFrame1.Scale = new Vector2(1f, 1f) * 4.5f * smokeScale;

                                TransitionSprite fireball1 = new TransitionSprite(
                                    pos,
                                    "smoke_A",
                                    smokeAge, //seconds
                                    firstFrame1,
                                    lastFrame1);
                                float fireball1Vel = Utility.Random.Next_f() * 6f * smokeScale;
                                float ag = Utility.GetRandomAngle();
                                fireball1.Physics.Velocity = Vector2.Transform(
                                    new Vector2(fireball1Vel, 0f),
                                    Matrix.CreateRotationZ(ag)
                                );

                                fireball1.BlurOn = false;
                                fireball1.FudgeScaleWithZoomFactor = 0.05f;
                                fireball1.Physics.Angle = Utility.GetRandomAngle();
                                fireball1.Physics.AngularVelocity = Utility.GetRandomInterval(-0.7f, 0.7f);
                                fireball1.Scale = Utility.Random.Next_f() * 0.8f;

                                World.IntroduceNewParticle(fireball1);
                            }
                            
                            SpriteProperties firstFrame2 = new SpriteProperties();
                            firstFrame2.Color = new Color(255, 234, 89, 30);
                            firstFrame2.Scale = new Vector2(0.1f, 0.1f);
                            SpriteProperties lastFrame2 = new SpriteProperties();
                            lastFrame2.Color = new Color(255, 151, 255, 0);
                            lastFrame2.Scale = new Vector2(0.3f, 0.3f);
                            float age2 = 1.5f;
                            BaseDecal greenHot = new TransitionSprite(
                                pos,
                                "flash",
                                age2, //seconds
                                firstFrame2,
                                lastFrame2);
                            greenHot.IsGlowy = true;
                            greenHot.FudgeScaleWithZoomFactor = 0.1f;
                            World.IntroduceNewParticle(greenHot);
                        } //ends pos foreach
                    } //ends fun else
                }
            }
        }

        /// <summary>
        /// Plays the death sound and flings the part: a random kick of up to 120 in a random
        /// direction, up to ±4.3 extra spin, and the outward offset capped at 200 added to the
        /// velocity.
        /// </summary>
        private static void SendOffFlaming(Component component, Vector2 originalAbsPos)
        {
            component.PlayDeathSound();

            float velocity2 = Utility.Random.Next_f() * 120f;
            float rot = Utility.GetRandomAngle();
            component.Physics.Velocity += Vector2.Transform(new Vector2(velocity2, 0f), Matrix.CreateRotationZ(rot));
            component.Physics.AngularVelocity += Utility.GetRandomInterval(-4.3f, 4.3f); 
            Vector2 rerangeComponentVelOmniDirectional = Utility.CapLength((originalAbsPos * 1f), 200);
            component.Physics.Velocity += rerangeComponentVelOmniDirectional;
        }

        /// <summary>
        /// Collects IDs in pre-order; only ignoreComponent's own ID is left out, and its
        /// descendants are still listed.
        /// </summary>
        public void MakeComponentIDList(List<int> list, Component ignoreComponent)
        {
            if (this != ignoreComponent)
            {
                list.Add(this.ComponentID);
            }

            if (this.mChildAttachments != null)
            {
                foreach (Component child in this.mChildAttachments)
                {
                    child.MakeComponentIDList(list, ignoreComponent);
                }
            }
        }

        /// <summary>
        /// Pre-order list of every part in the subtree.
        /// </summary>
        public void MakeFlatComponentList(List<Component> list)
        {
            list.Add(this);

            if (this.mChildAttachments != null)
            {
                foreach (Component child in this.mChildAttachments)
                {
                    child.MakeFlatComponentList(list);
                }
            }
        }

        /// <summary>
        /// Collects software parts; a part that blocks listing is still collected itself but hides
        /// its children.
        /// </summary>
        public void MakeSoftwareList(List<Component> list)
        {
            if (this is BaseSoftwareComponent)
            {
                list.Add(this);
            }

            if (this.mChildAttachments != null && !this.BlockComponentListing)
            {
                foreach (Component child in this.mChildAttachments)
                {
                    child.MakeSoftwareList(list);
                }
            }
        }
        #endregion

        #region Toggles
        /// <summary>
        /// Going through the FunctionA/B properties marks both forced; on the host the next
        /// ApplyInputs ORs a forced false with the input, so a held key still switches a function
        /// on.
        /// </summary>
        public void TurnOffAndDeactivate()
        {
            this.FunctionA = false;
            this.FunctionB = false;
            this.Active = false;
            this.StopSounds();
        }

        /// <summary>
        /// Also stops this part's sounds; does not recurse.
        /// </summary>
        public void TurnOff()
        {
            this.FunctionA = false;
            this.FunctionB = false;
            this.StopSounds();
        }

        public void TurnOffFunctions()
        {
            this.FunctionA = false;
            this.FunctionB = false;
        }

        /// <summary>
        /// TurnOff applied to every part of the subtree, parent first.
        /// </summary>
        public void TurnOffRecursive()
        {
            this.TurnOff();
            if (mChildAttachments != null)
            {
                foreach (Component child in this.mChildAttachments)
                {
                    child.TurnOffRecursive();
                }
            }
        }

        public void TurnOnRecursive()
        {
            this.TurnOn();
            
            if (this.mChildAttachments != null)
            {
                foreach (Component child in this.mChildAttachments)
                {
                    child.TurnOnRecursive();
                }
            }
        }

        //Just some state space for remembering booolean state
        public bool FuncAWasOn { get; set; }
        /// <summary>
        /// Scratch space that RememberFunctionsRecursive and TurnOffFunctionsRecursive fill with
        /// the function values at that moment.
        /// </summary>
        public bool FuncBWasOn { get; set; }

        public void RememberFunctionsRecursive()
        {
            FuncAWasOn = FunctionA;
            FuncBWasOn = FunctionB;

            if (mChildAttachments != null)
            {
                foreach (Component child in this.mChildAttachments)
                {
                    child.RememberFunctionsRecursive();
                }
            }
        }

        /// <summary>
        /// Saves, then clears, both functions on every part of the subtree.
        /// </summary>
        public void TurnOffFunctionsRecursive()
        {
            FuncAWasOn = FunctionA;
            FuncBWasOn = FunctionB;

            this.TurnOffFunctions();

            if (this.mChildAttachments != null)
            {
                foreach (Component child in this.mChildAttachments)
                {
                    child.TurnOffFunctionsRecursive();
                }
            }
        }


        /// <summary>
        /// Chance of switching each part on: the base probability, doubled when both functions are
        /// on, halved for thrusters, zero for sensors, with each child starting again from the
        /// base. TurnOn recurses, so a part that turns on switches its whole subtree on before the
        /// children roll for themselves. Children of missiles are not visited. Example: base 0.1
        /// for a thruster with both functions on stays 0.1.
        /// </summary>
        public void TurnOnRandomlyRecursive(float probabilityOfOn)
        {
            float probability = probabilityOfOn;

            if (this.FunctionA == true && this.FunctionB == true)
            {
                probability *= 2f;
            }

            if (this is BaseThruster)
            {
                probability *= 0.5f;
            }

            if (this is BaseSensor)
            {
                probability = 0f;
            }

            if (Utility.Chance(probability))
            {
                this.TurnOn();
            }
            else
            {
                this.TurnOff();
            }

            if (this.mChildAttachments != null && !IsMissile)
            {
                foreach (Component child in this.mChildAttachments)
                {
                    child.TurnOnRandomlyRecursive(probabilityOfOn);
                }
            }
        }

        /// <summary>
        /// Sets A on, B off and Active for this part and, recursively, its whole subtree.
        /// </summary>
        public void TurnOn()
        {
            this.FunctionA = true;
            this.FunctionB = false;
            this.Active = true;

            if (this.mChildAttachments != null)
            {
                foreach (Component child in this.mChildAttachments)
                {
                    child.TurnOn();
                }
            }
        }

        /// <summary>
        /// Hook for a part's own sounds; StopSoundsDownTree adds the drone cue, the low-health
        /// fire, the decals and the children.
        /// </summary>
        public virtual void StopSounds()
        {
            ;
        }

        public virtual void StopSoundsDownTree()
        {
            StopSounds();

            if (this.mCueDrone != null)
            {
                GimbalGameManager.SoundManager.Stop(this.mCueDrone);
            }

            if (this.mLowHealthFire != null)
            {
                this.mLowHealthFire.StopSounds();
            }

            if (this.mDecals != null)
            {
                foreach (BaseDecal decal in this.mDecals)
                {
                    decal.StopSounds();
                }
            }

            if (this.mShortLivedDecals != null)
            {
                foreach (BaseDecal decal in this.mShortLivedDecals)
                {
                    decal.StopSounds();
                }
            }

            if (this.mChildAttachments != null)
            {
                foreach (Component child in this.mChildAttachments)
                {
                    child.StopSoundsDownTree();
                }
            }
        }

        public AudioEmitter SoundEmitter
        {
            get
            {
                return this.mSoundEmitter;
            }
        }
        #endregion

        #region Damage
        /// <summary>
        /// Effects show on every machine; hit points change only on the host or for a
        /// desynchronised part.
        /// </summary>
        public void TryDoDamage(float dmg, Player killer, Vector2 worldPosition, Component murderWeapon, bool isCollision)
        {
            DoDamageEffects(dmg, killer, worldPosition, murderWeapon, isCollision);

            if (this.World.IsGameHost || DeSynchedFromNetwork) //desynch means remote
            {
                this.DoDamage(dmg, killer, worldPosition, murderWeapon, isCollision);
            }
        }


        /// <summary>
        /// shake camera, particles, sounds, etc
        /// </summary>
        /// <param name="dmg"></param>
        /// <param name="killer"></param>
        /// <param name="worldPosition"></param>
        /// <param name="murderWeapon"></param>
        /// <param name="isCollision"></param>
        public virtual void DoDamageEffects(float dmg, Player killer, Vector2 worldPosition, Component murderWeapon, bool isCollision)
        {
        }

        /// <summary>
        /// On the host or for a desynchronised part, damage is cut to 80% when the killer has the
        /// Bojangles flag and scaled by the server's team-damage option when a teammate other than
        /// the owner hits. At zero or below the destruction sequence starts, and collision overkill
        /// beyond 10 passes to the parent as collision damage: hp 5 taking 30 leaves −25, so the
        /// parent takes 15. Elsewhere the raw amount is subtracted. A core at critical health gets
        /// one long-lived fire.
        /// </summary>
        public virtual void DoDamage(float dmg, Player killer, Vector2 worldPosition, Component murderWeapon, bool isCollision)
        {
            this.OnHarm();

            if (this.OwnerPlayer.IsClientPlayer && this.OwnerVehicle == this.OwnerPlayer.PrimaryVehicle)
            {
                GimbalGameManager.GimbalInstance.HUD.RefreshSystemStatus();
                GimbalGameManager.GimbalInstance.HUD.TellHUDToHeartbeat();
            }

            if (this.World.IsGameHost || DeSynchedFromNetwork)
            {
                float damageFactor = killer.Bojangles ? 0.8f : 1f;

                if (this.OwnerPlayer.Team == killer.Team && this.OwnerPlayer != killer)
                {
                    this.mHitPoints -= dmg * World.HostServerOptions.TeamDamage * damageFactor;
                }
                else
                {
                    this.mHitPoints -= dmg * damageFactor;
                }
                if (this.mHitPoints <= 0)
                {
                    if (isCollision)
                    {
                        float overkill = -this.mHitPoints;
                        float friendlyFire = 10f;
                        if (overkill > friendlyFire && this.mParentAttachment != null)
                        {
                            this.mParentAttachment.DoDamage(overkill - friendlyFire, killer, worldPosition, murderWeapon, true);
                        }
                    }
                    StartDestructionSequence(killer, murderWeapon, isCollision);
                }
            }
            else
            {
                this.mHitPoints -= dmg;
            }

            if (this.IsCriticalHealth && this.IsCoreComponent && !this.mPendingDestruction)
            {
                if (this.mLowHealthFire == null && this.StaticData.FireEffectsAreaList != null)
                {
                    if (this.StaticData.FireEffectsAreaList.Count >= 1)
                    {
                        // Picks a random fire-effect point.
                        int fireSpotIndex = Utility.Random.Next_i(1, this.StaticData.FireEffectsAreaList.Count) - 1;

                        Vector2 pos = new Vector2(this.StaticData.FireEffectsAreaList[fireSpotIndex].X, this.StaticData.FireEffectsAreaList[fireSpotIndex].Y);
                        pos = Vector2.Transform(pos, this.ImageToWorldTransform());

                        // Converted from world into an offset in the part's own, unrotated frame
                        // around AbsolutePosition.
                        Vector2 localFireSpot = Vector2.Transform(pos - this.AbsolutePosition, Matrix.CreateRotationZ(-this.AbsoluteAngle));

                        this.mLowHealthFire = new FireEmitter(new TimeSpan(0, 10, 0), 0.25f, localFireSpot.X, localFireSpot.Y, true);
                        this.AddShortLivedDecalToThis(this.mLowHealthFire, false);

                        Spark burnCharGlow = new Spark(localFireSpot, "burninghole", float.MaxValue, Color.White, new Color(255, 180, 0, 0));
                        burnCharGlow.Physics.Angle = Utility.GetRandomAngle();
                        burnCharGlow.Scale = 1f;
                        burnCharGlow.WanderOn = false;
                        this.AddGlowyShortLivedDecalToThis(burnCharGlow);
                    }
                }
            }
        }

        /// <summary>
        /// Runs once per part, guarded by a second check under mDeathLock. An attached part has a
        /// 20% chance to be knocked off instead: hit points reset to 10–50% of maximum, a fling is
        /// added to its parent-relative velocity, which DetachThisAttachment later carries into
        /// world velocity, a detach is queued and destructors are requested. Otherwise hit points
        /// go to 0 and Destroy queues it. The core of a primary vehicle reports a kill on the host;
        /// every other part calls NotifyLoss.
        /// </summary>
        private void StartDestructionSequence(Player killer, Component murderWeapon, bool isCollision)
        {
            if (!this.mPendingDestruction)
            {
                lock (this.mDeathLock)
                {
                    if (!this.mPendingDestruction) //need to do a double check because two threads managed to collide on a high priority missile for some stupid reason
                    {                              //i see no reason to lock every time a thruster takes damage, so we wrapped the memory barrier in a dirty 2x bookends
                        Thread.MemoryBarrier();

                        if (!this.IsCoreComponent && Utility.Chance(0.2f))
                        {
                            this.mHitPoints = Utility.Random.Next_f(this.StaticData.MaxHitPoints / 10f, this.StaticData.MaxHitPoints / 2f);
                            Vector2 originalAbsPos = GetSubassemblyCoMOffsetFromCoM(this.ParentAttachment);
                            originalAbsPos = Vector2.Transform(originalAbsPos, Matrix.CreateRotationZ(-AbsoluteAngle));

                            this.Detach();

                            SendOffFlaming(this, originalAbsPos);
                            this.mWantToAttachDestructorsUponDetach = true;
                        }
                        else
                        {
                            this.mHitPoints = 0;
                            this.Destroy();
                        }

                        if (this.IsCoreComponent && this.OwnerVehicle.IsPrimaryVehicle)
                        {
                            if (this.World.IsGameHost)
                            {
                                GimbalGameManager.GimbalInstance.GameLogicHandler.KillHappened(killer, this, murderWeapon, isCollision);
                            }
                        }
                        else
                        {
                            this.NotifyLoss();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Warns the owner about a lost part of their primary vehicle, adding "assembly" when it
        /// had children.
        /// </summary>
        private void NotifyLoss()
        {
            if (!this.IsCoreComponent && this.OwnerVehicle.IsPrimaryVehicle)
            {
                string warningText = "Lost " + this.DisplayName;
                
                if (ChildAttachments.Count > 0)
                {
                    warningText += " assembly";
                }
                warningText += "!";
                
                this.OwnerPlayer.PushWarningNotification(new WarningMessage(warningText, Utility.TempGameTime));
            }
        }

        /// <summary>
        /// Contact damage goes to the victim as collision damage credited to this part's owner.
        /// </summary>
        public virtual void DoContactDamage(GameTime gameTime, Component victim, Vector2 worldPosition, float suggestedDamageAmount)
        {
            victim.TryDoDamage(suggestedDamageAmount, OwnerPlayer, worldPosition, this, true);
        }
        #endregion

        #region Misc
        /// <summary>
        /// Below 30% of maximum hit points.
        /// </summary>
        public bool IsCriticalHealth
        {
            get
            {
                return (this.HitPoints < this.StaticData.MaxHitPoints * 0.3f);
            }
        }

        /// <summary>
        /// Number of links up to the core, which has depth 0.
        /// </summary>
        public int Depth 
        {
            get 
            {
                return this.IsCoreComponent ? 0 : 1 + this.mParentAttachment.Depth; 
            }
        }

        /// <summary>
        /// Height of the subtree below this part: 0 for a leaf, 1 when all children are leaves.
        /// </summary>
        public int ChildrenMaxDepth
        {
            get
            {
                if (this.ChildAttachments != null && this.ChildAttachments.Count > 0)
                {
                    int maxDepth = 0;

                    foreach (Component child in this.ChildAttachments)
                    {
                        int myDepth = child.ChildrenMaxDepth;

                        if (myDepth > maxDepth)
                        {
                            maxDepth = myDepth;
                        }
                    }

                    return maxDepth + 1;
                }
                else
                {
                    return 0;
                }
            }
        }
        /// <summary>
        /// True when the part sits on the positive X side of its parent's frame.
        /// </summary>
        public bool IsMirror
        {
            get
            {
                return this.Physics.Position.X > 0f;
            }
        }
        
        public List<Component> ChildAttachments 
        {
            get
            {
                return mChildAttachments;
            }
        }

        /// <summary>
        /// Every descendant in pre-order, except that a part blocking explosion damage keeps its
        /// own children out while still being listed by its parent.
        /// </summary>
        public List<Component> AllChildAttachmentsForPurposesOfExplodingThem
        {
            get
            {
                List<Component> list = new List<Component>();
                GetAllChildAttachmentsForPurposesOfExplodingThem(list);
                return list;
            }
        }

        private void GetAllChildAttachmentsForPurposesOfExplodingThem(List<Component> retList)
        {
            if (mChildAttachments != null && !BlockExplosionDamageToChildren)
            {
                foreach (Component child in this.mChildAttachments)
                {
                    retList.Add(child);
                    child.GetAllChildAttachmentsForPurposesOfExplodingThem(retList);
                }
            }
        }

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
        /// <summary>
        /// Walks up on every call; nothing is cached.
        /// </summary>
        public Component RootParentAttachment
        {
            get
            {
                return this.IsCoreComponent ? this : this.mParentAttachment.RootParentAttachment;
            }
        }
        public bool TooHugeToCollide
        {
            get
            {
                return this.StaticData.TooHugeToCollide;
            }
        }

        public void AddGlowyDecalToThis(BaseDecal decal)
        {
            this.AddDecalToThis(decal, true);
        }

        public void AddDecalToThis(BaseDecal decal)
        {
            this.AddDecalToThis(decal, false);
        }

        /// <summary>
        /// Under mDecalsLock, creates the list on first use, links the decal to this part and
        /// registers it with the world.
        /// </summary>
        private void AddDecalToThis(BaseDecal decal, bool isGlowy)
        {
            lock (this.mDecalsLock)
            {
                if (this.mDecals == null)
                {
                    this.mDecals = new List<BaseDecal>();
                }

                decal.IsGlowy = isGlowy;
                decal.ParentAttachment = this;
                this.mDecals.Add(decal);
                this.World.IntroduceNewParticle(decal);
                decal.UpdateLocalDecals();
            }
        }

        public void AddGlowyShortLivedDecalToThis(BaseDecal decal)
        {
            this.AddShortLivedDecalToThis(decal, true);
        }

        public void AddShortLivedDecalToThis(BaseDecal decal)
        {
            this.AddShortLivedDecalToThis(decal, false);
        }

        /// <summary>
        /// Adds the decal only if the summed PerformanceCost of the short-lived decals plus its own
        /// stays within the client's budget, otherwise destroys it: with a budget of 100, existing
        /// 90 and a new 15, it is dropped. Decals that died but were not yet removed by Update
        /// still count.
        /// </summary>
        protected void AddShortLivedDecalToThis(BaseDecal decal, bool isGlowy)
        {
            lock (this.mShortLivedDecalsLock)
            {
                if (this.mShortLivedDecals == null)
                {
                    this.mShortLivedDecals = new List<BaseDecal>();
                }

                int total = 0;

                foreach (BaseDecal d in this.mShortLivedDecals)
                {
                    total += d.PerformanceCost;
                }

                if (total + decal.PerformanceCost <= GimbalGameManager.ClientOptions.MaxDecalsPerformanceCost)
                {
                    decal.IsGlowy = isGlowy;
                    decal.ParentAttachment = this;
                    this.mShortLivedDecals.Add(decal);
                    this.World.IntroduceNewParticle(decal);
                    decal.UpdateLocalDecals();
                }
                else
                {
                    decal.Destroy();
                }
            }
        }

        public List<BaseDecal> Decals
        {
            get
            {
                return this.mDecals;
            }
        }
        #endregion

        #region Cache
        /// <summary>
        /// ClearCache for every part of the subtree.
        /// </summary>
        public void ClearCacheRecursive()
        {
            this.ClearCache();

            if (this.mChildAttachments != null)
            {
                foreach (Component child in this.mChildAttachments)
                {
                    child.ClearCacheRecursive();
                }
            }
        }

        /// <summary>
        /// Marks every cached value dirty; the next read of each rebuilds it from current physics
        /// and the parent chain.
        /// </summary>
        public void ClearCache()
        {
            this.mCachedAbsolutePositionDirty = true;
            this.mCachedAbsoluteVelocityDirty = true;
            this.mCachedAbsoluteAngleDirty = true;
            this.mCachedAbsoluteMassDirty = true;
            this.mCachedAbsoluteDirectionDirty = true;
            this.mCachedRadarCrossSectionDirty = true;
            this.mCachedWorldToLocalDirty = true;
            this.mCachedLocalToWorldDirty = true;
            this.mCachedWorldToImageDirty = true;
            this.mCachedImageToWorldDirty = true;
        }

        /// <summary>
        /// Sum of Angle from this part up to, but excluding, referencePoint, which must be this
        /// part or one of its ancestors.
        /// </summary>
        public float GetTotalAngle(Component referencePoint)
        {
            if (this == referencePoint)
            {
                return 0f;
            }
            else
            {
                return mParentAttachment.GetTotalAngle(referencePoint) + mPhysics.Angle;
            }
        }

        /// <summary>
        /// As GetTotalOffsetFromParent, but starting from referencePoint's CoMAdjustment instead of
        /// zero.
        /// </summary>
        public Vector2 GetTotalOffsetFromCoM(Component referencePoint)
        {
            if (this == referencePoint)
            {
                return Physics.CoMAdjustment;
            }
            else
            {
                return mParentAttachment.GetTotalOffsetFromCoM(referencePoint) +
                    Vector2.Transform(mPhysics.Position, Matrix.CreateRotationZ(mParentAttachment.GetTotalAngle(referencePoint)));
            }
        }

        /// <summary>
        /// This part's position in referencePoint's frame: each level's Position rotated by its
        /// parent's angle relative to the reference. Reference → A at (10,0) turned π/2 → B at
        /// (5,0) puts B at (10,5).
        /// </summary>
        public Vector2 GetTotalOffsetFromParent(Component referencePoint)
        {
            if (this == referencePoint)
            {
                return Vector2.Zero;
            }
            else
            {
                return mParentAttachment.GetTotalOffsetFromParent(referencePoint) +
                    Vector2.Transform(mPhysics.Position, Matrix.CreateRotationZ(mParentAttachment.GetTotalAngle(referencePoint)));
            }
        }

        /// <summary>
        /// Vector from referencePoint's combined centre of mass to this subassembly's centre of
        /// mass, in the reference frame: origin offset, plus the reference's CoMAdjustment, minus
        /// this part's rotated CoMAdjustment, each CoMAdjustment being origin minus centre.
        /// </summary>
        public Vector2 GetSubassemblyCoMOffsetFromCoM(Component referencePoint)
        {
            return GetTotalOffsetFromParent(referencePoint) + referencePoint.Physics.CoMAdjustment - Vector2.Transform(this.Physics.CoMAdjustment, Matrix.CreateRotationZ(GetTotalAngle(referencePoint)));
        }

        /// <summary>
        /// Finds the image's inner radius and inner bounding rectangle: the farthest pixel with
        /// nonzero alpha from the image centre of mass, in world units (times Scale) and at least
        /// 1, and the extents of those pixels around that centre. Throws when the rectangle reports
        /// IsZero. The outer radius is raised to the inner radius when smaller.
        /// </summary>
        public void CalculateInnerRadiusForThis()
        {
            ComponentStaticData csd = this.ComponentLevelStaticData;
            csd.InnerRadius = 1f;
            csd.InnerBoundingRectangle = new RectangleBounds();

            Vector2 pos = csd.OriginalPhysics.ImageCenterOfMass;
            Color[] inTextureData = Utility.GetTextureData(csd.BaseTexture);
            int height = csd.BaseTexture.Height;
            int width = csd.BaseTexture.Width;
            float imageToWorldScale = csd.Scale;

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Color c = inTextureData[x + y * width];
                    if (c.A != 0)
                    {
                        Vector2 offset = new Vector2(x, y);
                        float temp = (pos - offset).Length() * imageToWorldScale;

                        if (temp > csd.InnerRadius)
                        {
                            csd.InnerRadius = temp;
                        }
                        Vector2 diff = (offset - pos) * imageToWorldScale;

                        if (diff.X < csd.InnerBoundingRectangle.Left)
                        {
                            csd.InnerBoundingRectangle.Left = diff.X;
                        }
                        
                        if (diff.X > csd.InnerBoundingRectangle.Right)
                        {
                            csd.InnerBoundingRectangle.Right = diff.X;
                        }
                        
                        if (diff.Y < csd.InnerBoundingRectangle.Top)
                        {
                            csd.InnerBoundingRectangle.Top = diff.Y;
                        }
                        
                        if (diff.Y > csd.InnerBoundingRectangle.Bottom)
                        {
                            csd.InnerBoundingRectangle.Bottom = diff.Y;
                        }
                    }
                }
            }

            if (csd.InnerBoundingRectangle.IsZero)
            {
                throw new Exception("WHY is this bounding rectangle zero?");
            }
            if (csd.InnerRadius > this.mOuterRadius) //in case there is something bigger than an engine.. it happens.
            {
                this.mOuterRadius = csd.InnerRadius;
            }
        }


        /// <summary>
        /// Editor path: clears caches, recomputes radii, then bounds from outline pixels in world
        /// axes.
        /// </summary>
        public void CalculateOuterBoundsForEditor()
        {
            ClearCacheRecursive();
            CalculateOuterRadiiDownTree();
            CalculateOuterBoundsDownTree(this);
        }

        /// <summary>
        /// Runs the radius and bounds pass and ignores the returned values.
        /// </summary>
        public void CalculateOuterRadiiAndBoundsDownTree()
        {
            float localRadius = 0f;
            RectangleBounds localBounds = new RectangleBounds();

            this.CalculateOuterRadiiDownTree(out localRadius, out localBounds);
        }

        /// <summary>
        /// Outer radius = max(own inner radius, |child Position| + child's outer radius for each
        /// child), recursively: inner 20 with a child 30 away whose outer radius is 15 gives 45.
        /// </summary>
        public float CalculateOuterRadiiDownTree()
        {
            this.mOuterRadius = this.StaticData.InnerRadius;

            if (this.mChildAttachments != null)
            {
                foreach (Component child in this.mChildAttachments)
                {
                    Vector2 offset = child.Physics.Position;
                    float trans = offset.Length();
                    float childInner = child.CalculateOuterRadiiDownTree();

                    float outerRadius = trans + childInner;

                    if (outerRadius > this.mOuterRadius)
                    {
                        this.mOuterRadius = outerRadius;
                    }
                }
            }
            return this.mOuterRadius;
        }

        /// <summary>
        /// Pushes the world-space outline pixels of subjectComponent and every part below it,
        /// measured from subject's AbsolutePosition, into subject's bounding rectangle; each child
        /// also rebuilds its own. The bounds are in world axes, so they depend on the current
        /// angles.
        /// </summary>
        public void CalculateOuterBoundsDownTree(Component subjectComponent)
        {
            if (this == subjectComponent)
            {
                subjectComponent.BoundingRectangle = new RectangleBounds();

                if (subjectComponent.StaticData.OutlineList != null)
                {
                    foreach (Coord spot in subjectComponent.StaticData.OutlineList)
                    {
                        Vector2 pos = new Vector2(spot.X, spot.Y);
                        Vector2 worldPos = Vector2.Transform(pos, subjectComponent.ImageToWorldTransform());
                        Vector2 offset = worldPos - subjectComponent.AbsolutePosition;

                        subjectComponent.BoundingRectangle.PushOut(offset);
                        subjectComponent.BoundingRectangle = subjectComponent.BoundingRectangle.PushOut(offset);
                    }
                }
            }

            if (this.mChildAttachments != null)
            {
                foreach (Component child in this.mChildAttachments)
                {
                    child.CalculateOuterBoundsDownTree(child);
                    child.CalculateOuterBoundsDownTree(subjectComponent);

                    if (child.StaticData.OutlineList != null)
                    {
                        foreach (Coord spot in child.StaticData.OutlineList)
                        {
                            Vector2 pos = new Vector2(spot.X, spot.Y);
                            Vector2 worldPos = Vector2.Transform(pos, child.ImageToWorldTransform());
                            Vector2 offset = worldPos - subjectComponent.AbsolutePosition;

                            subjectComponent.BoundingRectangle = subjectComponent.BoundingRectangle.PushOut(offset);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Outer radius as in the other overload, plus a bounding rectangle starting from the
        /// static inner rectangle and widened by each child's rectangle translated by the child's
        /// Position without rotation: own Right 10 and a child at (15,0) spanning −5..5 make Right
        /// 20. Each widening builds a new rectangle rather than editing the one taken from static
        /// data.
        /// </summary>
        public void CalculateOuterRadiiDownTree(out float localRadius, out RectangleBounds localBounds)
        {
            this.mOuterRadius = this.StaticData.InnerRadius;
            this.BoundingRectangle = this.StaticData.InnerBoundingRectangle;

            if (this.mChildAttachments != null)
            {
                foreach (Component child in this.mChildAttachments)
                {
                    Vector2 offset = child.Physics.Position;
                    float trans = offset.Length();
                    float childOuter = 0f;
                    RectangleBounds childBounds = new RectangleBounds(0f, 0f, 0f, 0f);

                    child.CalculateOuterRadiiDownTree(out childOuter, out childBounds);
                    
                    float outerRadius = trans + childOuter;

                    if (outerRadius > this.mOuterRadius)
                    {
                        this.mOuterRadius = outerRadius;
                    }

                    RectangleBounds translatedChildBounds = childBounds.Translate(offset);

                    if (translatedChildBounds.Left < this.BoundingRectangle.Left)
                    {
                        this.BoundingRectangle = new RectangleBounds(
                            translatedChildBounds.Left,
                            this.BoundingRectangle.Right,
                            this.BoundingRectangle.Top,
                            this.BoundingRectangle.Bottom);
                    }

                    if (translatedChildBounds.Right > this.BoundingRectangle.Right)
                    {
                        this.BoundingRectangle = new RectangleBounds(
                            this.BoundingRectangle.Left,
                            translatedChildBounds.Right,
                            this.BoundingRectangle.Top,
                            this.BoundingRectangle.Bottom);
                    }

                    if (translatedChildBounds.Top < this.BoundingRectangle.Top)
                    {
                        this.BoundingRectangle = new RectangleBounds(
                            this.BoundingRectangle.Left,
                            this.BoundingRectangle.Right,
                            translatedChildBounds.Top,
                            this.BoundingRectangle.Bottom);
                    }

                    if (translatedChildBounds.Bottom > this.BoundingRectangle.Bottom)
                    {
                        this.BoundingRectangle = new RectangleBounds(
                            this.BoundingRectangle.Left,
                            this.BoundingRectangle.Right,
                            this.BoundingRectangle.Top,
                            translatedChildBounds.Bottom);
                    }
                }
            }
            localRadius = this.mOuterRadius;

            if (this.BoundingRectangle == null)
            {
                localBounds = new RectangleBounds();
            }
            else
            {
                localBounds = this.BoundingRectangle;
            }
        }

        /// <summary>
        /// Broad phase on outer radii with squared distances; the inequality is strict, so circles
        /// that just touch do not count. Sets A.Close for debug colouring.
        /// </summary>
        internal static bool FirstPassCircleToCircleCollisionCheck(Component A, Component B)
        {
            Vector2 delta = A.AbsolutePosition - B.AbsolutePosition;

            if (delta.X * delta.X + delta.Y * delta.Y < (A.OuterRadius + B.OuterRadius) * (A.OuterRadius + B.OuterRadius))
            {
                A.Close = true;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Same, with the sum of radii enlarged by extraBufferDistance.
        /// </summary>
        internal static bool FirstPassCircleToCircleCollisionCheck(Component A, Component B, float extraBufferDistance)
        {
            Vector2 delta = A.AbsolutePosition - B.AbsolutePosition;

            if (delta.X * delta.X + delta.Y * delta.Y < (A.OuterRadius + B.OuterRadius + extraBufferDistance) * (A.OuterRadius + B.OuterRadius + extraBufferDistance))
            {
                A.Close = true;

                return true;
            }

            return false;
        }

        //Radius polygon test of a component against a point
        internal static bool FirstPassCollisionCheck(Component A, Vector2 BPos)
        {
            // Point strictly inside A's outer circle.
            Vector2 delta = A.AbsolutePosition - BPos;

            if (delta.X * delta.X + delta.Y * delta.Y < A.OuterRadius * A.OuterRadius)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Narrower test on inner radii before the pixel test; also sets A.Close.
        /// </summary>
        internal static bool SecondPassCollisionCheck(Component A, Component B)
        {
            Vector2 delta = A.AbsolutePosition - B.AbsolutePosition;

            if (delta.X * delta.X + delta.Y * delta.Y < (A.InnerRadius + B.InnerRadius) * (A.InnerRadius + B.InnerRadius))
            {
                A.Close = true;

                return true;
            }

            return false;
        }
        /// <summary>
        /// Point strictly inside A's inner circle.
        /// </summary>
        internal static bool SecondPassCollisionCheck(Component A, Vector2 BPos)
        {
            Vector2 delta = A.AbsolutePosition - BPos;

            if (delta.X * delta.X + delta.Y * delta.Y < A.InnerRadius * A.InnerRadius)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets Position (parent-relative, or the combined centre for a core) and invalidates only
        /// the cached absolute position.
        /// </summary>
        public void SetPosition(Vector2 newPos)
        {
            this.Physics.Position = newPos;
            this.mCachedAbsolutePositionDirty = true;
        }
        #endregion

        #region Weapon Reporting
        /// <summary>
        /// Reporting hooks; the base reports no ammo.
        /// </summary>
        internal virtual void ReportMissileCounts(out AmmoType ammoType, out int count, out int capacity)
        {
            ammoType = AmmoType.None;
            count = 0;
            capacity = 0;
        }

        internal virtual void ReportLockableCounts(out AmmoType ammoType, out int count)
        {
            ammoType = AmmoType.None;
            count = 0;
        }
        #endregion

        #region Health Status
        /// <summary>
        /// Health of a subassembly as a hit-point ratio averaged with maximum hit points as
        /// weights. Software parts, missiles and virtual builds return weight 0, leaving their
        /// subtrees out. Example: a part at 50/100 with one child at 300/300 gives weight 400,
        /// status 0.5·100/400 + 1·300/400 = 0.875, and 350 hit points.
        /// </summary>
        internal void GetHealthStatus(out float status, out float hitPointCount, out float weight)
        {
            if ((this is BaseSoftwareComponent) || IsMissile || StaticData.VirtualBuildOnly)
            {
                status = 0f;
                hitPointCount = 0f;
                weight = 0f;
            }
            else
            {
                float hitpointratio = HitPoints / StaticData.MaxHitPoints;
                float accumulatedChildWeight = 0f;
                float accumulatedChildRatio = 0f;
                float accumulatedChildHitPointCount = 0f;

                foreach (Component child in mChildAttachments)
                {
                    float childWeight = 0f;
                    float childHitPoints = 0f;
                    float childSubAssemblyRatio = 0f;

                    child.GetHealthStatus(out childSubAssemblyRatio, out childHitPoints, out childWeight);
                    if (childWeight > 0f)
                    {
                        float newTotalWeight = childWeight + accumulatedChildWeight;
                        float childWeighingRatio = childWeight / newTotalWeight;
                        float accumulationWeighingRatio = accumulatedChildWeight / newTotalWeight;

                        // Running weighted mean, folding in one child at a time.
                        accumulatedChildRatio = accumulatedChildRatio * accumulationWeighingRatio + childSubAssemblyRatio * childWeighingRatio;
                        accumulatedChildWeight = newTotalWeight;
                        accumulatedChildHitPointCount += childHitPoints;
                    }
                }
                float newTotalWeightTwo = StaticData.MaxHitPoints + accumulatedChildWeight;
                float weighingRatioLocal = StaticData.MaxHitPoints / newTotalWeightTwo;
                float accumulationWeighingRatioLocal = accumulatedChildWeight / newTotalWeightTwo;
                
                accumulatedChildRatio = accumulatedChildRatio * accumulationWeighingRatioLocal + hitpointratio * weighingRatioLocal;
                accumulatedChildWeight = newTotalWeightTwo;
                accumulatedChildHitPointCount += HitPoints;


                status = accumulatedChildRatio;
                hitPointCount = accumulatedChildHitPointCount;
                weight = accumulatedChildWeight;
            }
        }
        #endregion

        #region Report Score

        /// <summary>
        /// Sum of unit prices, leaving out missiles and everything under them.
        /// </summary>
        internal int GetPriceRecursive()
        {
            int price = 0;

            if (!this.IsMissile)
            {
                price += this.StaticData.UnitPrice;

                foreach (Component child in this.mChildAttachments)
                {
                    price += child.GetPriceRecursive();
                }
            }

            return price;
        }

        /// <summary>
        /// Forward drag for a design: each part's (side, forward) aero factors rotated by
        /// −AbsoluteAngle, taking the absolute forward component; at angle 0 that is the forward
        /// factor, at π/2 the side factor. Missiles and their subtrees are skipped.
        /// </summary>
        internal float GetForwardDragRecursive()
        {
            float drag = 0;

            this.ClearCache();
            if (!this.IsMissile)
            {
                Vector2 scaleFactors = new Vector2(this.StaticData.SideAeroFactor, this.StaticData.ForwardAeroFactor);

                scaleFactors = Vector2.Transform(scaleFactors, Matrix.CreateRotationZ(-this.AbsoluteAngle));

                float verticalScaleFactorAdjusted = Math.Abs(scaleFactors.Y);

                drag += verticalScaleFactorAdjusted;

                foreach (Component child in this.mChildAttachments)
                {
                    drag += child.GetForwardDragRecursive();
                }
            }

            return drag;
        }
        #endregion

        #region Reload Repair and Rebuild Clone
        /// <summary>
        /// Reactivates and refuels every part; prototype is passed through for overrides.
        /// </summary>
        public virtual void ReloadAndRefuelRecursive(Component prototype)
        {
            this.mActive = true;
            this.mFuel = this.StaticData.MaxFuel;

            foreach (Component child in this.mChildAttachments)
            {
                child.ReloadAndRefuelRecursive(prototype);
            }
        }

        /// <summary>
        /// Restores maximum hit points and removes damage decals across the subtree.
        /// </summary>
        public virtual void RepairRecursive()
        {
            mHitPoints = StaticData.MaxHitPoints;
            ClearShortLivedDecals();

            foreach (Component child in mChildAttachments)
            {
                child.RepairRecursive();
            }
        }

        /// <summary>
        /// Restores missing parts from a prototype tree. Each non-virtual prototype child is
        /// matched by ID anywhere in this subtree; a match is rebuilt recursively, while a missing
        /// part is cloned from the blueprint, introduced, attached with position adjustment, built,
        /// and given the prototype's IDs throughout its subtree.
        /// </summary>
        public virtual void RebuildRecursive(Component protoType) 
        {
            foreach (Component protoChild in protoType.mChildAttachments)
            {
                if (!protoChild.StaticData.VirtualBuildOnly)
                {
                    Component existingComponentMatch = FindEquivalentComponentFromAnotherComponentTree(protoChild, this);

                    if (existingComponentMatch == null)
                    {
                        existingComponentMatch = protoChild.DuplicateMeFromBluePrints(OwnerVehicle, true);
                        existingComponentMatch.IntroduceToWorldNoBuild(World);
                        AddAttachmentToThis(existingComponentMatch);

                        existingComponentMatch.VirtualBuildDecalsRecursive();
                        existingComponentMatch.VirtualBuildComponentsRecursive();
                        existingComponentMatch.ForceComponentID(protoChild.ComponentID);
                        ForceComponentIDsRecursivelyFromPrototype(existingComponentMatch, protoChild);
                    }
                    else
                    {
                        existingComponentMatch.RebuildRecursive(protoChild);
                    }
                }
            }
        }
        
        /// <summary>
        /// Copies IDs where type and Position match, and walks children pairwise by index only
        /// while the child counts agree.
        /// </summary>
        private static void ForceComponentIDsRecursivelyFromPrototype(Component subject, Component prototype)
        {
            if (subject.GetType() == prototype.GetType() && subject.Physics.Position == prototype.Physics.Position)
            {
                subject.ForceComponentID(prototype.ComponentID);
            }
            
            if (subject.ChildAttachments.Count == prototype.ChildAttachments.Count)
            {
                for (int i = 0; i < subject.ChildAttachments.Count; i++)
                {
                    ForceComponentIDsRecursivelyFromPrototype(subject.ChildAttachments[i], prototype.ChildAttachments[i]);
                }
            }
        }

        #region Sorters

        /// <summary>
        /// Orders children by ascending ID, which changes draw order and hit-search priority.
        /// </summary>
        internal void SortChildren()
        {
            this.PrintChildrenIDList();
            this.mChildAttachments.Sort(delegate(Component x, Component y)
            {
                return x.ComponentID.CompareTo(y.ComponentID);
            }
            );
            this.PrintChildrenIDList();
        }

        /// <summary>
        /// Space-separated child IDs with a trailing space, or an empty string.
        /// </summary>
        internal string PrintChildrenIDList()
        {
            StringBuilder sb = new StringBuilder();

            if (this.mChildAttachments != null)
            {
                foreach (Component child in this.mChildAttachments)
                {
                    sb.Append(child.ComponentID.ToString());
                    sb.Append(" ");
                }
            }

            return sb.ToString();
        }
        #endregion
        #endregion

        #region Serialization, Cloning, and IDs

        internal void IntroduceToWorld(World world)
        {
            this.IntroduceToWorld(world, true);
        }

        /// <summary>
        /// Stores the world only for a core without a vehicle, runs virtual builds when asked, adds
        /// any ammo deferred at attach time, recurses into children and decals, and names both
        /// mappings from the static descriptions.
        /// </summary>
        internal void IntroduceToWorld(World world, bool virtualBuilds)
        {
            if (OwnerVehicle == null && IsCoreComponent)
            {
                this.mWorld = world;
            }

            if (virtualBuilds)
            {
                this.VirtualBuildComponents();
            }

            this.VirtualBuildDecals();
            if (mStillNeedToContributeAmmo) //this needs for singularity cloning
            {
                mStillNeedToContributeAmmo = false;
                ContributeAmmo();
            }

            foreach (Component child in this.mChildAttachments)
            {
                child.IntroduceToWorld(world, virtualBuilds);
            }

            foreach (BaseDecal decal in this.mDecals)
            {
                decal.IntroduceToWorld(world);
            }

            this.InputMappingA.Name = this.StaticData.DescFunctionA;
            this.InputMappingB.Name = this.StaticData.DescFunctionB;
        }

        /// <summary>
        /// Runs the virtual-build hook on every part, parent first.
        /// </summary>
        public void VirtualBuildComponentsRecursive()
        {
            this.VirtualBuildComponents();

            foreach (Component child in this.mChildAttachments)
            {
                child.VirtualBuildComponentsRecursive();
            }
        }

        /// <summary>
        /// Same for the decal hook.
        /// </summary>
        public void VirtualBuildDecalsRecursive()
        {
            this.VirtualBuildDecals();

            foreach (Component child in this.mChildAttachments)
            {
                child.VirtualBuildDecalsRecursive();
            }
        }

        /// <summary>
        /// Only stores the world: no builds, ammo or recursion.
        /// </summary>
        internal void IntroduceToWorldNoBuild(World world)
        {
            this.mWorld = world;
        }

        /// <summary>
        /// Indented listing of the subtree, two spaces per level of Depth, which counts from the
        /// root rather than from this part.
        /// </summary>
        public string PrintComponentTree()
        {
            StringBuilder sb = new StringBuilder();

            this.PrintComponentTreeRecursive(sb);

            return sb.ToString();
        }

        internal void PrintComponentTreeRecursive(StringBuilder sb)
        {
            for (int i = 0; i < this.Depth; i++)
            {
                sb.Append("  ");
            }
            sb.Append(this.ToString());
            sb.Append(Environment.NewLine);

            foreach (Component child in this.ChildAttachments)
            {
                child.PrintComponentTreeRecursive(sb);
            }
        }

        /// <summary>
        /// Display name and ID, as used in the debug console messages.
        /// </summary>
        public override string ToString()
        {
            return this.StaticData.DisplayName + " [" + this.ComponentID + "]";
        }

        /// <summary>
        /// Restores the lock ComponentID needs, since NonSerialized fields come back null after
        /// runtime deserialization.
        /// </summary>
        public void OnDeserialization(object sender)
        {
            this.mInstanceLock = new object();
        }

        #endregion

        #region Blueprint Audit
        /// <summary>
        /// Blueprint checks that stop at missiles, virtual builds and their subtrees; the weapon
        /// check below stops only at virtual builds, so missiles are searched too.
        /// </summary>
        internal bool AuditHasSensor()
        {
            if (this.IsMissile || this.StaticData.VirtualBuildOnly)
            {
                return false;
            }

            if (this is BaseSensor)
            {
                return true;
            }

            foreach (Component child in ChildAttachments)
            {
                if (child.AuditHasSensor())
                {
                    return true;
                }
            }

            return false;
        }

        internal bool AuditHasThrusters()
        {
            if (this.IsMissile || this.StaticData.VirtualBuildOnly)
            {
                return false;
            }

            if (this is BaseThruster)
            {
                return true;
            }

            foreach (Component child in ChildAttachments)
            {
                if (child.AuditHasThrusters())
                {
                    return true;
                }
            }

            return false;
        }

        internal bool AuditHasWeapons()
        {
            if (this.StaticData.VirtualBuildOnly)
            {
                return false;
            }

            if (this is BaseGun)
            {
                return true;
            }

            foreach (Component child in ChildAttachments)
            {
                if (child.AuditHasWeapons())
                {
                    return true;
                }
            }

            return false;
        }

        internal virtual void VirtualAudit()
        {
            ;
        }

        /// <summary>
        /// Runs the audit hook on every part, parent first.
        /// </summary>
        internal void AuditRecursive()
        {
            this.VirtualAudit();

            foreach (Component child in ChildAttachments)
            {
                child.AuditRecursive();
            }
        }
        #endregion


        /// <summary>
        /// True when any SpinController in subject's subtree lists this part among its steering
        /// thrusters.
        /// </summary>
        protected bool RecursiveSpinControllerIsBoundToThis(Component subject)
        {
            SpinController spinController = subject as SpinController;

            if (spinController != null)
            {
                foreach (Component bound in spinController.SteeringThrusters)
                {
                    if (bound == this)
                    {
                        return true;
                    }
                }
            }

            foreach (Component childPart in subject.ChildAttachments)
            {
                if (RecursiveSpinControllerIsBoundToThis(childPart))
                {
                    return true;
                }
            }

            return false;
        }

        internal virtual void AssignDefaultControls()
        {
            ;
        }

        /// <summary>
        /// Pixel coordinates relative to the image centre of mass, unscaled; ImageMir negates X for
        /// the mirrored side.
        /// </summary>
        protected Vector2 ImagePos(int x, int y)
        {
            return new Vector2(x, y) - this.StaticData.OriginalPhysics.ImageCenterOfMass;
        }

        protected Vector2 ImageMir(int x, int y)
        {
            return (new Vector2(x, y) - this.StaticData.OriginalPhysics.ImageCenterOfMass) * new Vector2(-1f, 1f);
        }

        /// <summary>
        /// Adds a glowing red blinking decal at an image pixel, with a 3 s period per the Blinky
        /// settings.
        /// </summary>
        protected void EasyAddBlinky(int x, int y)
        {
            Vector2 xx = this.ImagePos(x, y);
            Blinky blinky = new Blinky(xx.X, xx.Y, "particle");
            blinky.Scale = 0.15f;
            blinky.Color = Color.Red;
            blinky.SetBlinkPeriod(3f);
            blinky.SetBlinkOnTime(0f);
            blinky.SetBlinkOffTime(1.3f);

            this.AddGlowyDecalToThis(blinky);
        }

        /// <summary>
        /// Adds network deltas for this subtree. Timed turn-offs, self-destructs, flares and
        /// missiles are skipped but their children visited, and desynchronised parts send nothing.
        /// A snapshot is sent when a function is on or changed, the angle changed (not for
        /// sensors), or target angle or hit points changed; Has flags mark the changed fields, and
        /// guns include their random cursor when a function flipped. The snapshot becomes the
        /// comparison base even when not sent.
        /// </summary>
        public void AddDeltaDataToList(List<ComponentDeltaData> list)
        {
            if (!(this is TimedTurnOffer) && !(this is SelfDestruct) && !(this is Flare) && !this.IsMissile)
            {
                if (this.DeSynchedFromNetwork == false)
                {
                    ComponentDeltaData cdd = new ComponentDeltaData();
                    cdd.ComponentID = this.ComponentID;
                    cdd.FunctionA = this.FunctionA;
                    cdd.FunctionB = this.FunctionB;
                    cdd.Angle = this.Physics.Angle;
                    cdd.HitPoints = this.HitPoints;
                    
                    BaseTurretMount mount = this as BaseTurretMount;
                    
                    if (mount != null)
                    {
                        // The turret target angle is clamped to half the arc on either side.
                        cdd.TargetAngle = MathHelper.Clamp(mount.TargetAngle, -mount.ArcMax / 2f, mount.ArcMax / 2f);
                    }
                    
                    BaseGun gun = this as BaseGun;
                    
                    if (gun != null)
                    {
                        cdd.RandomCursor = gun.NetSyncedRandomishCursorNetworkedValue;
                    }

                    if (mNetDeltaData == null ||
                        cdd.FunctionA ||
                        cdd.FunctionB ||
                        cdd.FunctionA != mNetDeltaData.FunctionA ||
                        cdd.FunctionB != mNetDeltaData.FunctionB ||
                        (cdd.Angle != mNetDeltaData.Angle && !(this is BaseSensor)) ||
                        (cdd.TargetAngle != mNetDeltaData.TargetAngle ||
                        cdd.HitPoints != mNetDeltaData.HitPoints))
                    {
                        cdd.HasAngle = (mNetDeltaData == null || cdd.Angle != mNetDeltaData.Angle) && !(this is BaseSensor);
                        cdd.HasTargetAngle = mNetDeltaData == null || !(cdd.TargetAngle == mNetDeltaData.TargetAngle);
                        cdd.HasHitPoints = mNetDeltaData == null || !(cdd.HitPoints == mNetDeltaData.HitPoints);

                        cdd.HasRandomCursor = (gun != null) && (
                            mNetDeltaData == null ||
                            cdd.FunctionA != mNetDeltaData.FunctionA ||
                            cdd.FunctionB != mNetDeltaData.FunctionB
                        );
                        
                        list.Add(cdd);
                    }
                    this.mNetDeltaData = cdd;
                }
            }
            if (this.ChildAttachments != null)
            {
                foreach (Component child in this.ChildAttachments)
                {
                    child.AddDeltaDataToList(list);
                }
            }
        }

        public bool DeSynchedFromNetwork
        {
            get
            {
                return mDeSynchedFromNetwork;
            }
            set
            {
                mDeSynchedFromNetwork = value;
            }
        }

        public void DeSynchFromNetwork()
        {
            this.DeSynchedFromNetwork = true;
        }

        /// <summary>
        /// Highest required rank in the subtree, never below Ensign, comparing enum values.
        /// </summary>
        public PlayerRank RequiredRank()
        {
            PlayerRank sum = PlayerRank.Ensign;

            if (this.ChildAttachments != null)
            {
                foreach (Component child in this.ChildAttachments)
                {
                    PlayerRank childRequirement = child.RequiredRank();
                    if (childRequirement > sum)
                    {
                        sum = childRequirement;
                    }
                }
            }

            if (sum > this.StaticData.RequiredRank)
            {
                return sum;
            }
            else
            {
                return this.StaticData.RequiredRank;
            }
        }

        /// <summary>
        /// True when any part's functions differ between the last two frames of Update's history;
        /// stops at the first.
        /// </summary>
        public bool AnyComponentsHaveFunctionChanges()
        {
            if (this.mFunctionA_Last1 != this.mFunctionA_Last2 || this.mFunctionB_Last1 != this.mFunctionB_Last2)
            {
                return true;
            }
            else
            {
                if (this.mChildAttachments != null)
                {
                    foreach (Component child in this.ChildAttachments)
                    {
                        if (child.AnyComponentsHaveFunctionChanges())
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Collects every sensor in the subtree, pre-order.
        /// </summary>
        public void AddSensorsRecursive(List<BaseSensor> sensorList)
        {
            BaseSensor s =this as BaseSensor;

            if (s != null)
            {
                sensorList.Add(s);
            }

            if (this.mChildAttachments != null)
            {
                foreach (Component child in this.ChildAttachments)
                {
                    child.AddSensorsRecursive(sensorList);
                }
            }
        }

        /// <summary>
        /// Counts flare launchers in the subtree.
        /// </summary>
        internal int CountFlareLaunchers()
        {
            int count = 0;

            if (this is FlareLauncher)
            {
                count++;
            }

            if (this.mChildAttachments != null)
            {
                foreach (Component child in this.ChildAttachments)
                {
                    count += child.CountFlareLaunchers();
                }
            }

            return count;
        }

        /// <summary>
        /// Counts parts of the listed launcher types in the subtree.
        /// </summary>
        internal int CountMissileWeapons()
        {
            int count = 0;

            if ((this is LightMissileLauncher) ||
                (this is LRMissileLauncher) ||
                (this is TorpedoLauncher) ||
                (this is MineLayer) ||
                (this is FinBombLauncher) ||
                (this is BisonLauncher))
            {
                count++;
            }

            if (this.mChildAttachments != null)
            {
                foreach (Component child in this.ChildAttachments)
                {
                    count += child.CountMissileWeapons();
                }
            }

            return count;
        }

        /// <summary>
        /// Lists the software parts of this tree, subject to BlockComponentListing, whose
        /// controlled components include this part, one entry per occurrence in a controlled list.
        /// </summary>
        internal List<Component> FindControllingComponents()
        {
            List<Component> controllers = new List<Component>();
            List<Component> software = new List<Component>();
            this.RootParentAttachment.MakeSoftwareList(software);

            foreach (Component c in software)
            {
                BaseSoftwareComponent bsc = c as BaseSoftwareComponent;

                if (bsc != null)
                {
                    List<Component> controlled = bsc.GetControlledComponents();

                    foreach (Component controlee in controlled)
                    {
                        if(controlee == this)
                        {
                            controllers.Add(bsc);
                        }
                    }
                }
            }

            return controllers;
        }
    }
}

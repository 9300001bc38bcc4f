/*
 * Holds the data shared by every instance of one component class: shop and editor text, physics
 * tuning, textures, and data derived from the component's image, such as hit masks, outline
 * coordinates and normal and pointiness maps. A component class creates one instance in its
 * LoadStaticData through the Component constructor, fills in the tunable fields and keeps it in a
 * static field. The image-derived fields are written by Write into a compressed cache file named
 * after the base texture, and are read back by Read through LoadImageProcessing. Fields marked
 * NonSerialized are left out of .NET binary serialization; the cache file layout is set only by
 * Write and Read.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Bririnia.Gimbal.Parts;

namespace Bririnia.Gimbal
{
    #region "ComponentStaticData"

    [Serializable]
	public sealed class ComponentStaticData
	{
        #region "Creation"

        public ComponentStaticData()
        {
        }
        /// <summary>
        /// Records the creating component both as the runtime Type and as the ProtoType. In the
        /// parts shown, the caller is a component's LoadStaticData, which then sets the remaining
        /// fields on this object.
        /// </summary>
        public ComponentStaticData(Component creator)
        {
            Type = creator.GetType();
            ProtoType = creator;
        }

        #endregion



        #region "Save/Load"

        static readonly object FileLock = new object();
        /// <summary>
        /// Written as the first int of every cache file. Read throws unless the file's first int
        /// equals this value, so a file written with an older field layout is rejected only if this
        /// number was changed along with the layout.
        /// </summary>
        const int FileVersion = 1;
        const string FileExt = ".csd";
        const string ContentDir = "Cache";

        /// <summary>
        /// Serializes the image-derived fields into memory with Write, compresses the bytes and
        /// stores them as Cache/&lt;BaseTextureName&gt;.csd, creating the Cache folder if needed.
        /// BaseTextureName must be set, because it forms the file name; two components with the
        /// same texture name share one file.
        /// </summary>
        public static void SaveImageProcessing(ComponentStaticData data)
        {
            Utility.DirExistsElseCreate(ContentDir);
            string file = System.IO.Path.Combine(ContentDir, data.BaseTextureName + FileExt);
            
            byte[] buffer;
            using (System.IO.MemoryStream s = new System.IO.MemoryStream())
            {
                ComponentStaticData.Write(data, s);
                // GetBuffer returns the stream's whole internal array, which can be longer than
                // the bytes Write produced, so unused trailing bytes are compressed and saved too.
                // Read consumes exactly the listed fields and stops after PointynessMap, so those
                // extra bytes are ignored on load.
                buffer = s.GetBuffer();
                s.Close();
            }
            Utility.WriteBytesToFile(file, Utility.Compress(buffer));

            GC.Collect();
            GC.Collect();
        }
        /// <summary>
        /// Mirrors SaveImageProcessing: it reads and decompresses
        /// Cache/&lt;BaseTextureName&gt;.csd, then fills data through Read, which also rebuilds the
        /// three textures. A file written with a different FileVersion makes Read throw.
        /// </summary>
        public static void LoadImageProcessing(ComponentStaticData data)
        {
            Utility.DirExistsElseCreate(ContentDir);
            string file = System.IO.Path.Combine(ContentDir, data.BaseTextureName + FileExt);

            byte[] buffer = Utility.Decompress(Utility.ReadBytesFromFile(file));
            using (System.IO.MemoryStream s = new System.IO.MemoryStream(buffer))
            {
                ComponentStaticData.Read(data, s);
                s.Close();
            }

            GC.Collect();
            GC.Collect();
        }

        /// <summary>
        /// Stores the processed image data given in data in the stream outStream.
        /// Use Read for reading the data back.
        /// </summary>
        public static void Write(ComponentStaticData data, System.IO.Stream outStream)
        {
            // The order of these calls is the file layout, with the version first. Read must
            // consume the same fields in the same order, because the stream carries no field
            // names; swapping two entries here without the same swap in Read would load values
            // into the wrong fields.
            Utility.StreamWrite(FileVersion, outStream);
            Utility.StreamWrite(data.BaseTextureWidth, outStream);
            Utility.StreamWrite(data.BaseTextureHeight, outStream);
            Utility.StreamWrite(data.WhiteTextureSerialized, outStream);            
            Utility.StreamWrite(data.UnderglowTextureSerialized, outStream);
            Utility.StreamWrite(data.HUDOutlineTextureSerialized, outStream);
            Utility.StreamWrite(data.TextureHash, outStream);   
            Utility.StreamWrite(data.HitArea, outStream);
            Utility.StreamWrite(data.NoMountArea, outStream);
            Utility.StreamWrite(data.LandingArea, outStream);
            Utility.StreamWrite(data.OutlineList, outStream);
            Utility.StreamWrite(data.CheapHitAreaList, outStream);
            Utility.StreamWrite(data.FireEffectsAreaList, outStream);
            Utility.StreamWrite(data.InnerRadius, outStream);         
            Utility.StreamWrite(data.InnerBoundingRectangle, outStream);
            Utility.StreamWrite(data.NormalMap, outStream);
            Utility.StreamWrite(data.PointynessMap, outStream);
        }
        /// <summary>
        /// Reads processed image data stored with Write.  Use this function after loading the texture.
        /// </summary>
        public static void Read(ComponentStaticData data, System.IO.Stream inStream)
        {
            // Checked before anything else is read, so a mismatched file throws without changing
            // any field of data.
            int version = Utility.StreamReadInt(inStream);
            if (version != FileVersion)
            {
                throw new Exception("Wrong version for component static data file.");
            }

            data.BaseTextureWidth = Utility.StreamReadInt(inStream);
            data.BaseTextureHeight = Utility.StreamReadInt(inStream);
            data.WhiteTextureSerialized = Utility.StreamReadTextureData(inStream);
            // Each texture is rebuilt from its Color array with the width and height read just
            // above. Those two ints must therefore come before the texture data in the stream.
            data.WhiteTexture = Utility.LoadTexture(data.WhiteTextureSerialized, data.BaseTextureWidth, data.BaseTextureHeight);
            data.UnderglowTextureSerialized = Utility.StreamReadTextureData(inStream);
            data.UnderglowTexture = Utility.LoadTexture(data.UnderglowTextureSerialized, data.BaseTextureWidth, data.BaseTextureHeight);
            data.HUDOutlineTextureSerialized = Utility.StreamReadTextureData(inStream);
            data.HUDOutlineTexture = Utility.LoadTexture(data.HUDOutlineTextureSerialized, data.BaseTextureWidth, data.BaseTextureHeight);
            data.TextureHash = Utility.StreamReadInt(inStream);         
            data.HitArea = Utility.StreamReadBoolArray(inStream);
            data.NoMountArea = Utility.StreamReadBoolArray(inStream);
            data.LandingArea = Utility.StreamReadBoolArray(inStream);
            data.OutlineList = Utility.StreamReadCoordList(inStream);
            data.CheapHitAreaList = Utility.StreamReadCoordList(inStream);
            data.FireEffectsAreaList = Utility.StreamReadCoordList(inStream);
            data.InnerRadius = Utility.StreamReadFloat(inStream);    
            data.InnerBoundingRectangle = Utility.StreamReadRectangleBounds(inStream);
            data.NormalMap = Utility.StreamReadByteArray(inStream);
            data.PointynessMap = Utility.StreamReadByteArray(inStream);
        }

        #endregion



        #region "Cache and Static Data"

        // LOAD
        [NonSerialized]
        public bool LoadIsComplete = false;

        // Type
        [NonSerialized]
        public Type Type;
        /// <summary>
        /// The component instance that built this data, set by the constructor that takes a
        /// Component.
        /// </summary>
        [NonSerialized]
        public Component ProtoType;
        [NonSerialized]
        public bool VirtualBuildOnly = false;

        // INFO
        [NonSerialized]
        public string DisplayName = "Unnamed Component";
        [NonSerialized]
        public string ShortDisplayName = "";
        [NonSerialized]
        public string Description = "";
        [NonSerialized]
        public int UnitPrice = 1;
        [NonSerialized]
        public string DescFunctionA = "";
        [NonSerialized]
        public string DescFunctionB = "";

        // PHYSICS
        [NonSerialized]
        public float MaxHitPoints = 1;
        [NonSerialized]
        public float MaxFuel = 0;
        [NonSerialized]
        public int MaxAmmo = 0;
        [NonSerialized]
        public AmmoType AmmoType = AmmoType.Bullet38mm;
        [NonSerialized]
        public int EditorThrust = 0;
        [NonSerialized]
        public int EditorDamage = 0;
        [NonSerialized]
        public float EditorROF = 0;
        [NonSerialized]
        public int EditorTorque = 0;
        [NonSerialized]
        public int EditorPower = 0;
        [NonSerialized]
        public float RadarCrossSection = 1;
        [NonSerialized]
        public float ForwardAeroFactor = 0;
        [NonSerialized]
        public float SideAeroFactor = 0;
        [NonSerialized]
        public float RCSBoostOnUsage = 0;
        [NonSerialized]
        public float ProjectileSpread = .04f;
        [NonSerialized]
        public float ChanceOfDestructionWithParent = .3f;
        [NonSerialized]
        public float FireEffectFrequency = 300;

        // GRAPHICS
        [NonSerialized]
        public float Scale = 1;
        [NonSerialized]
        public bool NoClip = false;
        [NonSerialized]
        public bool NoImage = false;
        [NonSerialized]
        public bool VaporizeChildrenOnDeath = false;
        [NonSerialized]
        public bool TooHugeToCollide = false;
        [NonSerialized]
        public bool NoUnderglow = false;
        
        [NonSerialized]
        public PlayerRank RequiredRank = PlayerRank.Recruit;

        // SOUND
        [NonSerialized]
        public string DroneSound;

        // TEXTURES
        [NonSerialized]
        public Texture2D BaseTexture;
        [NonSerialized]
        public string BaseTextureName;
        [NonSerialized]
        public Texture2D NoMountTexture;

        // PROCESSED IMAGE DATA
        public int BaseTextureWidth;
        public int BaseTextureHeight;
        [NonSerialized]
        public Texture2D WhiteTexture;
        /// <summary>
        /// For each of the three processed textures, the cache file stores the Color array and not
        /// the Texture2D. Read restores the array first and then creates the texture from it.
        /// </summary>
        public Color[] WhiteTextureSerialized;
        [NonSerialized]
        public Texture2D UnderglowTexture;
        public Color[] UnderglowTextureSerialized;
        [NonSerialized]
        public Texture2D HUDOutlineTexture;
        public Color[] HUDOutlineTextureSerialized;
        public int TextureHash;
        public bool[] HitArea;
        public bool[] NoMountArea;
        public bool[] LandingArea;
        public List<Coord> OutlineList;
        public List<Coord> CheapHitAreaList;
        public List<Coord> FireEffectsAreaList;
        public float InnerRadius;
        /// <summary>
        /// Starts as a new RectangleBounds, so it is never null on a freshly built object; Read
        /// replaces it with the value from the file.
        /// </summary>
        public RectangleBounds InnerBoundingRectangle = new RectangleBounds();     
        /// <summary>
        /// Not part of the cache file, so loading leaves it at zero unless other code sets it.
        /// </summary>
        [NonSerialized]
        public Vector2 CameraFocalOffset = Vector2.Zero;
        public byte[] NormalMap;
        public byte[] PointynessMap;

        // PHYSICS
        [NonSerialized]
        public float Density = 1;
        [NonSerialized]
        public float MomentDensity = 1;
        [NonSerialized]
        public float AblationFactor = 1;
        /// <summary>
        /// In the parts shown, LoadStaticData replaces this with a new Physics and then sets its
        /// mass, moment and image centre of mass.
        /// </summary>
        [NonSerialized]
        public Physics OriginalPhysics = new Physics();

        #endregion      
    }

    #endregion
}

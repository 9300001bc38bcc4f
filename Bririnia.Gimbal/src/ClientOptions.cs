/*
 * Holds every player setting as public fields that XmlSerializer writes to and reads from
 * ClientOptions.xml. The parameterless constructor gives every field a value: ResetToDefaults sets
 * the settings-screen values and the constructor sets the identity, network and debug values after
 * it. Load depends on that constructor, because XmlSerializer builds the object with it before
 * filling in what the file holds. The copy constructor makes a separate snapshot, so NeedsRestart
 * can compare the old options with the edited ones. Save, SaveAsync and Load share one static
 * lock, so they do not touch the file at the same time.
 */
using System;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// The player's own settings, kept in ClientOptions.xml beside the game the way ServerOptions
    /// keeps ServerOptions.xml.
    /// </summary>
    [Serializable]
    public sealed class ClientOptions
    {
        #region Attributes
        /// <summary>
        /// Serves both new players and XmlSerializer, so a field missing from a loaded file keeps
        /// the value set here. A file without PlayerName, for example, gets a random name.
        /// </summary>
        public ClientOptions()
        {
            // Covers the display, sound, input and quality settings; the lines below set the
            // fields it leaves alone.
            ResetToDefaults();
            DebugMode = false;
            Money = GameLogicHandler.StartingMoneys;
            BonusCount = 0;
            VehicleID = new Guid("e6753c7f-7dda-459f-9008-6a3c613e37c0");
            PlayerName = WildNamer.GetRandomName();
            PlayerGender = Gender.Unknown;
            // Random.Next returns 0 up to int.MaxValue - 1, so the serial always falls in the
            // lower half of the uint range.
            SerialNumber = (uint)new Random().Next();
            Key = String.Empty;
            SavedPassword = String.Empty;
            CameraMode = CameraMode.MatchAngle;
            MasterServerUri = "http://127.0.0.1:11620/MasterService";
            ErrKeeperUri = "http://127.0.0.1:11620/ErrKeeperService";
            TcpTimeoutInSeconds = 10f;
            ConsoleBufferSize = 500;
            MaxDecalsPerformanceCost = 100;
        }

        /// <summary>
        /// Copies each field by name, so any new field must be added here too, or the copy gets the
        /// type's default for it.
        /// </summary>
        public ClientOptions(ClientOptions copySource)
        {
            // A new mappings object built from the source's, not the source's own reference.
            InputMappings = new GimbalGameInputMappings(copySource.InputMappings);
            DebugMode = copySource.DebugMode;
            SoundOn = copySource.SoundOn;
            MusicOn = copySource.MusicOn;
            Money = copySource.Money;
            BonusCount = copySource.BonusCount;
            VehicleID = copySource.VehicleID;
            PlayerName = copySource.PlayerName;
            PlayerGender = copySource.PlayerGender;
            SerialNumber = copySource.SerialNumber;
            Key = copySource.Key;
            SavedPassword = copySource.SavedPassword;
            XResolution = copySource.XResolution;
            YResolution = copySource.YResolution;
            Fullscreen = copySource.Fullscreen;
            VSync = copySource.VSync;
            HUDColor = copySource.HUDColor;
            CameraMode = copySource.CameraMode;
            MasterServerUri = copySource.MasterServerUri;
            ErrKeeperUri = copySource.ErrKeeperUri;
            TcpTimeoutInSeconds = copySource.TcpTimeoutInSeconds;
            NetUpdateRate = copySource.NetUpdateRate;
            Logging = copySource.Logging;
            ConsoleBufferSize = copySource.ConsoleBufferSize;
            CheckForUpdates = copySource.CheckForUpdates;
            SkipIntro = copySource.SkipIntro;
            ToolTips = copySource.ToolTips;
            ShowFrameRate = copySource.ShowFrameRate;
            Multithreading = copySource.Multithreading;
            AltThreadingModel = copySource.AltThreadingModel;
            HighQualityBackgrounds = copySource.HighQualityBackgrounds;
            HighQualityTitleScreen = copySource.HighQualityTitleScreen;
            ShowParticles = copySource.ShowParticles;
            ShowTrails = copySource.ShowTrails;
            FlamesOn = copySource.FlamesOn;
            MotionBlur = copySource.MotionBlur;
            BloomOn = copySource.BloomOn;
            BackgroundDustOn = copySource.BackgroundDustOn;
            TextureSortingOn = copySource.TextureSortingOn;
            MaxDecalsPerformanceCost = copySource.MaxDecalsPerformanceCost;
            UseGimbalMouse = copySource.UseGimbalMouse;
            DirectionIndicator = copySource.DirectionIndicator;
            RightThumbstickIsMouse = copySource.RightThumbstickIsMouse;
        }

        /// <summary>
        /// Puts back the settings the settings screens show; the pilot's name, money, vehicle,
        /// serial number and key stay as they are.
        /// </summary>
        public void ResetToDefaults()
        {
            // Besides the fields the summary names, DebugMode, BonusCount, PlayerGender,
            // SavedPassword, CameraMode, both service addresses, TcpTimeoutInSeconds,
            // ConsoleBufferSize and MaxDecalsPerformanceCost are also left untouched.
            InputMappings = new GimbalGameInputMappings();
            SoundOn = true;
            MusicOn = true;
            XResolution = 1280;
            YResolution = 800;
            Fullscreen = false;
            VSync = false;
            HUDColor = new Color(255, 243, 107);
            NetUpdateRate = 1.0f;
            Logging = false;
            CheckForUpdates = true;
            SkipIntro = false;
            ToolTips = true;
            ShowFrameRate = false;
            Multithreading = true;
            AltThreadingModel = false;
            HighQualityBackgrounds = true;
            HighQualityTitleScreen = true;
            ShowParticles = true;
            ShowTrails = true;
            FlamesOn = true;
            MotionBlur = true;
            BloomOn = true;
            BackgroundDustOn = true;
            TextureSortingOn = true;
            UseGimbalMouse = true;
            DirectionIndicator = true;
            RightThumbstickIsMouse = false;
        }

        public GimbalGameInputMappings InputMappings;
        public bool DebugMode;
        public bool SoundOn;
        public bool MusicOn;
        public int Money;
        public int BonusCount;
        public Guid VehicleID;
        public string PlayerName;
        public Gender PlayerGender;
        public uint SerialNumber;
        public string Key;
        public string SavedPassword;
        /// <summary>
        /// These four resolution and display fields are the only ones NeedsRestart compares.
        /// </summary>
        public int XResolution;
        public int YResolution;
        public bool Fullscreen;
        public bool VSync;
        public Color HUDColor;
        public CameraMode CameraMode;
        public string MasterServerUri;
        public string ErrKeeperUri;
        public float TcpTimeoutInSeconds;
        public float NetUpdateRate;
        public bool Logging;
        public int ConsoleBufferSize;
        public bool CheckForUpdates;
        public bool SkipIntro;
        public bool ToolTips;
        public bool ShowFrameRate;
        public bool Multithreading;
        public bool AltThreadingModel;
        public bool HighQualityBackgrounds;
        public bool HighQualityTitleScreen;
        public bool ShowParticles;
        public bool ShowTrails;
        public bool FlamesOn;
        public bool MotionBlur;
        public bool BloomOn;
        public bool BackgroundDustOn;
        public bool TextureSortingOn;
        public int MaxDecalsPerformanceCost;
        public bool UseGimbalMouse;
        public bool DirectionIndicator;
        public bool RightThumbstickIsMouse;
        #endregion

        #region Statics
        /// <summary>
        /// A relative path, so the file is created and read in the process's current directory.
        /// Changing this static field moves every later save and load.
        /// </summary>
        public static string FileName = "ClientOptions.xml";
        /// <summary>
        /// Shared by Save and Load, so a pool-thread save from SaveAsync cannot write while another
        /// save or a load has the file open.
        /// </summary>
        private static object sFileLock = new object();

        /// <summary>
        /// True when a change can only take effect once the graphics device is set up again.
        /// </summary>
        public static bool NeedsRestart(ClientOptions oldOptions, ClientOptions newOptions)
        {
            // Changing 1280x800 to 1920x1080, or toggling Fullscreen or VSync, gives true.
            // Changing only BloomOn or HUDColor gives false, since no other field is compared.
            return oldOptions.XResolution != newOptions.XResolution
                || oldOptions.YResolution != newOptions.YResolution
                || oldOptions.Fullscreen != newOptions.Fullscreen
                || oldOptions.VSync != newOptions.VSync;
        }

        public static void Save(ClientOptions options)
        {
            lock (sFileLock)
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ClientOptions));
                // StreamWriter creates or truncates the file. A serializer failure part way
                // through can leave an incomplete file, which Load then fails to parse and
                // replaces with defaults.
                TextWriter writer = new StreamWriter(FileName);
                try
                {
                    serializer.Serialize(writer, options);
                }
                finally
                {
                    // Closes the file even when Serialize throws, and the exception still reaches
                    // the caller.
                    writer.Close();
                }
            }
        }

        /// <summary>
        /// Saves on a pool thread, for callers that must not wait on the disk.
        /// </summary>
        public static void SaveAsync(ClientOptions options)
        {
            // Any exception from Save is caught and dropped on the pool thread, so the caller gets
            // no sign of a failed write. The work item holds the caller's own object, so changes
            // made to it before the item runs are saved as well.
            ThreadPool.QueueUserWorkItem(delegate { try { Save(options); } catch (Exception) { } });
        }

        /// <summary>
        /// On any read or parse failure, the defaults are written out and returned.
        /// </summary>
        public static ClientOptions Load()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ClientOptions));
            ClientOptions values = null;
            // Only the read is under the lock; the fallback Save below takes the lock again on its
            // own.
            lock (sFileLock)
            {
                TextReader reader = null;
                try
                {
                    reader = new StreamReader(FileName);
                    values = (ClientOptions)serializer.Deserialize(reader);
                    reader.Close();
                }
                catch (Exception)
                {
                    // reader is still null when the StreamReader constructor itself failed, for
                    // example when the file does not exist.
                    if (reader != null) reader.Close();
                    values = null;
                }
            }
            // A missing, unreadable or malformed file all end up here. The defaults are written
            // back so the next load finds a valid file, and any exception from that Save
            // propagates out of Load.
            if (values == null)
            {
                values = new ClientOptions();
                Save(values);
            }
            return values;
        }
        #endregion
    }
}

/*
 * Holds one set of game server settings and moves them between memory, an XML file and compressed
 * XML bytes. The parameterless constructor supplies the defaults, which XmlSerializer also relies
 * on when it builds an instance. The copy constructor duplicates a settings object. Load reads the
 * settings file and, on any failure, writes and returns the defaults; SerializeToBytes and
 * DerializeFromBytes wrap the same XML in Utility's compression for transfer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Bririnia.Gimbal.Parts;

namespace Bririnia.Gimbal
{
  [Serializable]
  public sealed class ServerOptions
  {
    #region Attributes
    /// <summary>
    /// XmlSerializer calls this constructor before filling fields, so any field missing from a
    /// stored document keeps the value set here.
    /// </summary>
    public ServerOptions()
    {
      Name = "Player Server";
      MOTD = "Have fun!";
      Map = Maps.Rift;
      MaxPlayers = 16;
      RespawnDurationInSeconds = 10;
      RoundDurationInMinutes = 6;
      GameDurationInMinutes = 30;
      // The default rotation starts empty; GetDefaultMapRotation supplies a full list separately.
      MapRotation = new List<Maps>();
      Password = String.Empty;
      Publish = true;
      NetPort = 11611;
      TeamDamage = 0.5f;
      CollisionDamage = 1.0f;
      Relicts = true;
      NumBotsA = 3;
      NumBotsB = 3;
      NumRespawns = 3;
      AirDensity = 1.0f;
      BudgetCap = 6000;
      NetUpdateRate = 1.0f;

      // Two starboard slots, 1 and 5, start as MiniGun; every other carrier slot starts as Empty.
      CarrierPortBow = CarrierConfig.Empty;
      CarrierStarboardBow = CarrierConfig.Empty;
      CarrierBow1 = CarrierConfig.Empty;
      CarrierBow2 = CarrierConfig.Empty;
      CarrierBow3 = CarrierConfig.Empty;
      CarrierStarboard1 = CarrierConfig.MiniGun;
      CarrierStarboard2 = CarrierConfig.Empty;
      CarrierStarboard3 = CarrierConfig.Empty;
      CarrierStarboard4 = CarrierConfig.Empty;
      CarrierStarboard5 = CarrierConfig.MiniGun;
      CarrierStarboard6 = CarrierConfig.Empty;
      CarrierStarboard7 = CarrierConfig.Empty;
      CarrierStarboard8 = CarrierConfig.Empty;
      CarrierAft1 = CarrierConfig.Empty;
      CarrierAft2 = CarrierConfig.Empty;
      CarrierArmor = 1.0f;
      CarrierPatrols = true;
      CarrierFightsCarrier = false;
    }

    /// <summary>
    /// Copies every field from the source. MapRotation gets its own new list, so adding or removing
    /// maps on the copy leaves the source unchanged.
    /// </summary>
    public ServerOptions(ServerOptions copySource)
    {
      Name = copySource.Name;
      MOTD = copySource.MOTD;
      Map = copySource.Map;
      MaxPlayers = copySource.MaxPlayers;
      RespawnDurationInSeconds = copySource.RespawnDurationInSeconds;
      RoundDurationInMinutes = copySource.RoundDurationInMinutes;
      GameDurationInMinutes = copySource.GameDurationInMinutes;
      MapRotation = new List<Maps>();
      foreach (Maps map in copySource.MapRotation)
      {
        MapRotation.Add(map);
      }
      Password = copySource.Password;
      Publish = copySource.Publish;
      NetPort = copySource.NetPort;
      TeamDamage = copySource.TeamDamage;
      CollisionDamage = copySource.CollisionDamage;
      Relicts = copySource.Relicts;
      NumBotsA = copySource.NumBotsA;
      NumBotsB = copySource.NumBotsB;
      NumRespawns = copySource.NumRespawns;
      AirDensity = copySource.AirDensity;
      BudgetCap = copySource.BudgetCap;
      NetUpdateRate = copySource.NetUpdateRate;

      CarrierPortBow = copySource.CarrierPortBow;
      CarrierStarboardBow = copySource.CarrierStarboardBow;
      CarrierBow1 = copySource.CarrierBow1;
      CarrierBow2 = copySource.CarrierBow2;
      CarrierBow3 = copySource.CarrierBow3;
      CarrierStarboard1 = copySource.CarrierStarboard1;
      CarrierStarboard2 = copySource.CarrierStarboard2;
      CarrierStarboard3 = copySource.CarrierStarboard3;
      CarrierStarboard4 = copySource.CarrierStarboard4;
      CarrierStarboard5 = copySource.CarrierStarboard5;
      CarrierStarboard6 = copySource.CarrierStarboard6;
      CarrierStarboard7 = copySource.CarrierStarboard7;
      CarrierStarboard8 = copySource.CarrierStarboard8;
      CarrierAft1 = copySource.CarrierAft1;
      CarrierAft2 = copySource.CarrierAft2;
      CarrierArmor = copySource.CarrierArmor;
      CarrierPatrols = copySource.CarrierPatrols;
      CarrierFightsCarrier = copySource.CarrierFightsCarrier;
    }

    public string Name;
    public string MOTD;
    public Maps Map;
    public int MaxPlayers;
    public int RespawnDurationInSeconds;
    public int RoundDurationInMinutes;
    public int GameDurationInMinutes;
    public List<Maps> MapRotation;
    public string Password;
    public bool Publish;
    public int NetPort;
    public float TeamDamage;
    public float CollisionDamage;
    public bool Relicts;
    public int NumBotsA;
    public int NumBotsB;
    public int NumRespawns;
    public float AirDensity;
    public float NetUpdateRate;
    public int BudgetCap;
    public CarrierConfig CarrierPortBow;
    public CarrierConfig CarrierStarboardBow;
    public CarrierConfig CarrierBow1;
    public CarrierConfig CarrierBow2;
    public CarrierConfig CarrierBow3;
    public CarrierConfig CarrierStarboard1;
    public CarrierConfig CarrierStarboard2;
    public CarrierConfig CarrierStarboard3;
    public CarrierConfig CarrierStarboard4;
    public CarrierConfig CarrierStarboard5;
    public CarrierConfig CarrierStarboard6;
    public CarrierConfig CarrierStarboard7;
    public CarrierConfig CarrierStarboard8;
    public CarrierConfig CarrierAft1;
    public CarrierConfig CarrierAft2;
    public float CarrierArmor;
    public bool CarrierPatrols;
    public bool CarrierFightsCarrier;
    #endregion

    #region Statics
    /// <summary>
    /// A relative path, so it resolves against the process's current directory at the time Save or
    /// Load runs.
    /// </summary>
    public static string FileName = "ServerOptions.xml";

    /// <summary>
    /// Returns the XML text of the settings, built in memory without compression.
    /// </summary>
    private static String Serialize(ServerOptions options)
    {
      XmlSerializer serializer = new XmlSerializer(typeof(ServerOptions));
      TextWriter writer = new StringWriter();
      serializer.Serialize(writer, options);
      writer.Close();

      return writer.ToString();
    }

    #region MapRotation

    /// <summary>
    /// Returns a new 13-entry list on each call, so callers may change it freely.
    /// </summary>
    public static List<Maps> GetDefaultMapRotation()
    {
      return new List<Maps>() { Maps.Rift, Maps.Meridian, Maps.TheEdge, Maps.Glacier, Maps.Sol, Maps.Biome, Maps.RiftMini, Maps.MeridianMini, Maps.TheEdgeMini, Maps.GlacierMini, Maps.SolMini, Maps.BiomeMini, Maps.Fray };
    }

    #endregion

    #region Serialization Helpers

    /// <summary>
    /// Serializes to XML in a memory stream and then compresses the bytes with Utility.Compress.
    /// DerializeFromBytes undoes both steps.
    /// </summary>
    public static byte[] SerializeToBytes(ServerOptions options)
    {
      MemoryStream memStream = null;
      byte[] bytes;
      try
      {
        memStream = new MemoryStream();
        XmlSerializer serializer = new XmlSerializer(typeof(ServerOptions));
        serializer.Serialize(memStream, options);
        bytes = memStream.ToArray();
      }
      finally
      {
        // The stream is closed even if serialization throws, and the exception still reaches the
        // caller.
        if (memStream != null)
          memStream.Close();
      }
      return Bririnia.Gimbal.Utility.Compress(bytes);
    }

    /// <summary>
    /// Decompresses first, then parses the XML with restricted reader settings.
    /// </summary>
    public static ServerOptions DerializeFromBytes(byte[] dataBytes)
    {
      byte[] decompressed = Bririnia.Gimbal.Utility.Decompress(dataBytes);
      MemoryStream memStream = new MemoryStream(decompressed);
      XmlSerializer serializer = new XmlSerializer(typeof(ServerOptions));
      XmlReaderSettings settings = new XmlReaderSettings();
      // With DTD processing prohibited, a document that contains a DTD makes the reader throw, and
      // no external resources are resolved.
      settings.DtdProcessing = DtdProcessing.Prohibit;
      settings.XmlResolver = null;
      ServerOptions options = (ServerOptions)serializer.Deserialize(XmlReader.Create(memStream, settings));
      // A null result becomes an exception, so callers either get an object or a throw.
      if (options != null)
        return options;

      throw new Exception("Problem deserializing server options. Might be incompatible version.");
    }

    #endregion
    #region Saves / Loads

    /// <summary>
    /// Overwrites the settings file with the XML form of the given options.
    /// </summary>
    public static void Save(ServerOptions options)
    {
      XmlSerializer serializer = new XmlSerializer(typeof(ServerOptions));
      TextWriter writer = new StreamWriter(FileName);
      serializer.Serialize(writer, options);
      writer.Close();
    }

    /// <summary>
    /// Reads the settings file; any failure there, such as a missing file or malformed XML, falls
    /// through to the catch block.
    /// </summary>
    public static ServerOptions Load()
    {
      XmlSerializer serializer = new XmlSerializer(typeof(ServerOptions));
      ServerOptions values = null;
      TextReader reader = null;
      try
      {
        reader = new StreamReader(FileName);
        values = (ServerOptions)serializer.Deserialize(reader);
        reader.Close();
      }
      catch (Exception)
      {
        // The reader is closed before Save runs, and the defaults are then written to the same
        // file, replacing whatever was there.
        if (reader != null) reader.Close();
        values = new ServerOptions();
        Save(values);
      }
      return values;
    }

    #endregion
    #endregion
  }
}

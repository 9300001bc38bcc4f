/*
 * Stores vehicle designs as PNG cards whose text metadata holds the vehicle's compressed,
 * base64-encoded and tagged binary serialization. Saving renders a 256x256 card showing the
 * background, the vehicle, its name and its price, and writes it as a PNG. It then decodes that
 * PNG and writes it again with the tagged data string added at the metadata query path. Loading
 * reads that query, strips the tags, decodes the string and deserializes it through a binder that
 * limits which types may be built. Directory scans flag stock and stolen results, move methods
 * relocate files and update FilePath, and one static lock serializes scans with saves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Microsoft.Xna.Framework;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.Graphics;


namespace Bririnia.Gimbal
{
	/// <summary>
	/// Saves vehicles to an image file.
	/// </summary>
	public sealed class BitmapVehicleSerializer
	{	
		/// <summary>
		/// RemoveDataTags cuts exactly these lengths from the ends without checking that the prefix
		/// and suffix are actually present.
		/// </summary>
		const string EncodingStringPrefix = "[GimbalShipData:V001[";
		const string EncodingStringSuffix = "]]";
		const string HangarDir = "Hangar";
		const string StockHangarDir = "Content";
		const string StolenHangarDir = "Stolen";
		const string CacheHangarDir = "VehicleCache";
		/// <summary>
		/// Metadata query under which the tagged data string is written and read back.
		/// </summary>
		const string ImageMetaDataPath = "/Text/Description"; 
		const string ImageFileExt = ".png";
		static Color BluePrintsNameColor = new Color(63,230,255);
		static Color BluePrintsPriceColor = new Color(238,210,24);
		static Color BluePrintsShadowColor = new Color(29,23,33);
		/// <summary>
		/// Held by ReadAllVehiclesFromDirectory and the inner SaveVehicle, so a scan and a save in
		/// this process never run at the same time.
		/// </summary>
		static object FileLock = new object();
		
		
		/// <summary>
		/// Creates the directory if needed and then tries every .png in it; a file that fails to
		/// load is skipped, so an empty directory yields an empty list rather than an error.
		/// </summary>
		private static List<Vehicle> ReadAllVehiclesFromDirectory(string sourceDirectory)
		{
			lock (FileLock)
			{
				List<Vehicle> result = new List<Vehicle>();
				
				
				Utility.DirExistsElseCreate(sourceDirectory);
				// Directory names are relative, so they resolve against the process working
				// directory.
				List<string> fileList = new List<string>(Directory.GetFiles(sourceDirectory, "*" + ImageFileExt));
				foreach (string file in fileList)
				{
					// LoadVehicleFromStorage throws whenever it could not produce a vehicle, so
					// one unreadable or foreign PNG is simply left out of the result.
					try
					{
						Vehicle v = LoadVehicleFromStorage(file);
						v.FilePath = file;
						if (v != null)
						{
							result.Add(v);
						}
					}
					catch (System.NotSupportedException)
					{
						continue;
					}
					catch (System.FormatException)
					{
						continue;
					}
					catch (Exception)
					{
						continue;
					}
				}
			
				// Orders by DateModified ascending, so the oldest saved design comes first.
				result.Sort(delegate(Vehicle a, Vehicle b)
				{
					return a.DateModified.CompareTo(b.DateModified);
				});
				return result;
			}
		}

		/// <summary>
		/// The flag is set after loading, so it depends on which directory the file sits in, not on
		/// stored data.
		/// </summary>
		public static List<Vehicle> ReadAllStockVehicles()
		{
			List<Vehicle> result = ReadAllVehiclesFromDirectory(StockHangarDir);
			foreach (Vehicle v in result)
			{
				v.IsStockDesign = true;
			}
			return result;
		}
		public static List<Vehicle> ReadAllStolenVehicles()
		{
			List<Vehicle> result = ReadAllVehiclesFromDirectory(StolenHangarDir);
			foreach (Vehicle v in result)
			{
				v.IsStolenDesign = true;
			}
			return result;
		}
		
		public static List<Vehicle> ReadAllHangarVehicles()
		{
			return ReadAllVehiclesFromDirectory(HangarDir);
		}

		/// <summary>
		/// Results are concatenated as stock, then stolen, then hangar; each block keeps its own
		/// date order and the whole list is not sorted again.
		/// </summary>
		public static List<Vehicle> GetAllStoredVehicles()
		{
			List<Vehicle> result = ReadAllStockVehicles();
			result.AddRange(ReadAllStolenVehicles());
			result.AddRange(ReadAllHangarVehicles());
			return result;
		}

		/// <summary>
		/// Loads and deserializes every stored file on each call, then returns the first Guid match
		/// in stock, stolen, hangar order, or null when none matches.
		/// </summary>
		public static Vehicle GetVehicle(Guid vehicleID)
		{
			List<Vehicle> everything = GetAllStoredVehicles();
			foreach (Vehicle v in everything)
			{
				if (v.VehicleGuid == vehicleID)
				{
					return v;
				}
			}
			return null;
		}

		/// <summary>
		/// Uses the same full scan as GetVehicle, keyed by the id held in the client options.
		/// </summary>
		public static Vehicle GetClientVehicleFast()
		{
			return GetVehicle(GimbalGameManager.ClientOptions.VehicleID);
		}

		/// <summary>
		/// The file is renamed to its Guid inside the cache directory; any file already there is
		/// deleted first because File.Move throws when the destination exists.
		/// </summary>
		internal static void RemoveVehicle(Vehicle removalVehicle)
		{
			Utility.DirExistsElseCreate(CacheHangarDir);
			string newPath = Path.Combine(CacheHangarDir, removalVehicle.VehicleGuid.ToString() + ImageFileExt);
			if (Utility.FileExists(newPath))
			{
				File.Delete(newPath);
			}
			File.Move(removalVehicle.FilePath, newPath);
			removalVehicle.FilePath = newPath;
		}
		/// <summary>
		/// The target name comes from the sanitized vehicle name, so a second stolen vehicle with
		/// the same name replaces the first file.
		/// </summary>
		internal static void MoveToStolen(Vehicle stolenVehicle)
		{
			Utility.DirExistsElseCreate(StolenHangarDir);
			string newPath = Path.Combine(StolenHangarDir, Utility.SanitizeFilename(stolenVehicle.VehicleName) + ImageFileExt);
			if (Utility.FileExists(newPath))
			{
				File.Delete(newPath);
			}
			File.Move(stolenVehicle.FilePath, newPath);
			stolenVehicle.FilePath = newPath;
		}
		
		
		/// <summary>
		/// Produces the payload that SaveVehicle embeds: BinaryFormatter output passed through
		/// Utility.Compress, which DeserializeVehicle reverses.
		/// </summary>
		public static byte[] SerializeVehicle(Vehicle vehicle)
		{
			MemoryStream ms = null;
			byte[] shipData;
			try
			{
				ms = new MemoryStream();
				BinaryFormatter formatter = new BinaryFormatter();
				formatter.Serialize(ms, vehicle);
				shipData = ms.ToArray();
			}
			finally
			{
				if (ms != null)
				{
					ms.Close();
				}
			}
			return Utility.Compress(shipData);
		}
		
		/// <summary>
		/// Every deserialization failure, including a type the binder rejects, is swallowed and
		/// reported as one generic exception; a failure inside Decompress is not caught here.
		/// </summary>
		public static Vehicle DeserializeVehicle(byte[] dataBytes)
		{
			byte[] unCompressedData = Utility.Decompress(dataBytes);
			MemoryStream ms = new MemoryStream(unCompressedData);
			BinaryFormatter formatter = new BinaryFormatter();
			formatter.Binder = new VehicleTypesBinder();
			Vehicle rv = null;
			try
			{
				rv = (Vehicle)formatter.Deserialize(ms);
			}
			catch 
			{
			}
			if(rv != null)
			{
				return rv;
			}
			throw new Exception("Problem deserializing ship. Might be incompatible vehicle data.");
		}

		/// <summary>
		/// Vehicle data comes from image files and from other players, so the formatter may build
		/// only what a vehicle is made of: the game's and XNA's types, lists and arrays of them,
		/// and Guids.
		/// </summary>
		sealed class VehicleTypesBinder : SerializationBinder
		{
			/// <summary>
			/// Resolves the assembly-qualified name and throws for anything unresolved or outside
			/// the allowed set, which aborts the whole Deserialize call.
			/// </summary>
			public override Type BindToType(string assemblyName, string typeName)
			{
				Type type = Type.GetType(typeName + ", " + assemblyName);
				if (type == null || !IsVehicleType(type))
				{
					throw new SerializationException("Not a vehicle type: " + typeName);
				}
				return type;
			}

			/// <summary>
			/// Example: List&lt;Vector2&gt; is generic, its argument Vector2 lives in the XNA
			/// assembly, and its definition List&lt;&gt; is allowed, so it passes;
			/// Dictionary&lt;string,int&gt; fails because string is neither primitive, Guid nor in
			/// either assembly.
			/// </summary>
			static bool IsVehicleType(Type type)
			{
				if (type.IsArray)
				{
					return IsVehicleType(type.GetElementType());
				}
				if (type.IsGenericType)
				{
					foreach (Type argument in type.GetGenericArguments())
					{
						if (!IsVehicleType(argument))
						{
							return false;
						}
					}
					type = type.GetGenericTypeDefinition();
				}
				return type.Assembly == typeof(Vehicle).Assembly || type.Assembly == typeof(Vector2).Assembly
					|| type == typeof(List<>) || type == typeof(Guid) || type.IsPrimitive;
			}
		}

		/// <summary>
		/// Hand-written format with the same compression; the save and load paths in this class use
		/// the BinaryFormatter pair instead.
		/// </summary>
		public static byte[] SerializeVehicle2(Vehicle vehicle)
		{
			MemoryStream ms = new MemoryStream();
			vehicle.HandSerialize(ms);

			return Utility.Compress(ms.ToArray());
		}
				
		public static Vehicle DeserializeVehicle2(byte[] dataBytes)
		{
			MemoryStream ms = new MemoryStream(Utility.Decompress(dataBytes));
			// An empty vehicle that HandDeserialize fills from the stream.
			Vehicle v = new Vehicle("", null, ClippingType.ActiveVehicle);
			v.HandDeserialize(ms);
			return v;
		}
		
		/// <summary>
		/// Picks the folder: hangar by default, stolen when IsStolenDesign, and cache named by Guid
		/// when IsCachedOnly, which overrides stolen; the bool is passed on as forceNewGuid.
		/// </summary>
		public static Vehicle SaveVehicle(Vehicle vehicle, bool CreateImageFromRealBitmap)
		{
			string filename = Utility.SanitizeFilename(vehicle.VehicleName);
			string dir = HangarDir;
			if (vehicle.IsStolenDesign)
			{
				dir = StolenHangarDir;
			}
			if (vehicle.IsCachedOnly)
			{
				dir = CacheHangarDir;
				filename = vehicle.VehicleGuid.ToString();
			}
			string fullPath = Path.Combine(dir, filename + ImageFileExt);
			
			// We will try this like 15 times in case the file is held open by another thread for reading briefly.
			// This is not as bad as file locking because if our access fails, we can just report and continue.
			return TrySaveVehicle(vehicle, fullPath, CreateImageFromRealBitmap);
		}

		/// <summary>
		/// Makes up to 15 attempts, logging each exception and sleeping 100 ms between them;
		/// returns null when every attempt fails.
		/// </summary>
		private static Vehicle TrySaveVehicle(Vehicle vehicle, string fullPath, bool forceNewGuid)
		{
			Vehicle v = null;
			bool written = false;
			for (int x = 0; !written && x < 15; x++)
			{
				try
				{
					v = SaveVehicle(vehicle, fullPath, forceNewGuid);
					written = true;
				}
				catch (Exception e)
				{
					GimbalGameManager.Console.Push("Error saving vehicle: " + e.ToString());
					System.Threading.Thread.Sleep(100);
				}
			}
			GimbalGameManager.Console.Push("Saved vehicle: " + fullPath);
			
			return v;
		}

		
		
		/// <summary>
		/// Guid, date and FilePath are set before serializing so the embedded data carries them.
		/// The PNG is written once from the render, then decoded and rewritten with frame,
		/// thumbnail, color contexts and cloned metadata plus the data query.
		/// </summary>
		static Vehicle SaveVehicle(Vehicle vehicle, string fullPath, bool forceNewGuid)
		{
			lock (FileLock)
			{
				Guid oldVehicleGuid = vehicle.VehicleGuid;
				if (forceNewGuid == true)
				{
					vehicle.VehicleGuid = Guid.NewGuid();
				}
				
				vehicle.DateModified = DateTime.Now;
				vehicle.FilePath = fullPath;
				Utility.DirExistsElseCreate(Path.GetDirectoryName(fullPath));
				byte[] serialized = SerializeVehicle(vehicle);
				
				string encryptedSerializedData = AddDataTags(Utility.StringEncodeBytes64(serialized));
				
				Texture2D thumbnail = RenderThumbnail(vehicle);
				thumbnail.Save(fullPath, ImageFileFormat.Png);
				
				// The decoder reads the copy returned by ReadEntireStreamIntoMemory, and the same
				// path is then recreated with FileMode.Create to receive the re-encoded image.
				Stream imageFilestream = Utility.ReadEntireStreamIntoMemory(new FileStream(fullPath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite));
				
				PngBitmapDecoder decoder = new PngBitmapDecoder(imageFilestream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
				BitmapFrame frame = decoder.Frames[0];
				BitmapSource thumbnail2 = decoder.Frames[0].Thumbnail;
				ReadOnlyCollection<System.Windows.Media.ColorContext> colorContext = decoder.Frames[0].ColorContexts;

				// Metadata from a decoder is frozen in WPF, so a clone is needed before SetQuery
				// can add the data string.
				BitmapMetadata metadata = (BitmapMetadata)decoder.Frames[0].Metadata.Clone();

				metadata.SetQuery(ImageMetaDataPath, encryptedSerializedData);
				FileStream fileout = new FileStream(fullPath, FileMode.Create);

				PngBitmapEncoder encoder = new PngBitmapEncoder();
				encoder.Frames.Add(BitmapFrame.Create(frame, thumbnail2, metadata, colorContext));
				encoder.Save(fileout);
				fileout.Flush();
				fileout.Close();

				// When a new Guid replaces the one selected in the client options, the selection
				// and the saved options follow it to the new id.
				if (forceNewGuid)
				{
					if (GimbalGameManager.ClientOptions.VehicleID == oldVehicleGuid)
					{
						GimbalGameManager.ClientOptions.VehicleID = vehicle.VehicleGuid;
						ClientOptions.Save(GimbalGameManager.ClientOptions);
					}
				}
				imageFilestream.Close();
				return vehicle;
			}
		}

		/// <summary>
		/// A PNG with no data string at the query leaves rv null; that case and any exception are
		/// logged, then surface as one generic exception to the caller.
		/// </summary>
		private static Vehicle LoadVehicleFromStorage(string fileName)
		{
			Vehicle rv = null;
			MemoryStream ms = null;
			try
			{
				Stream imageFilestream = Utility.ReadEntireStreamIntoMemory(new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read));
				
								
				PngBitmapDecoder decoder = new PngBitmapDecoder(imageFilestream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
							
				BitmapMetadata metadata = decoder.Frames[0].Metadata as BitmapMetadata;
				
				// The query result is cast with as, so a value that isn't a string is treated like
				// a missing one.
				string encryptedSerializedData = metadata.GetQuery(ImageMetaDataPath) as string;
				if (encryptedSerializedData != null)
				{
					encryptedSerializedData = RemoveDataTags(encryptedSerializedData);
					rv = DeserializeVehicle(Utility.StringDecodeBytes64(encryptedSerializedData));
				}
				imageFilestream.Close();
			}
			catch (Exception e)
			{
				GimbalGameManager.Console.Push("Error loading vehicle: " + e.ToString());
			}
			finally
			{
				if (ms != null)
				{
					ms.Close();
				}
			}
			if (rv == null)
			{
				GimbalGameManager.Console.Push("Could not load requested vehicle, filename=" + fileName);
				throw new Exception("Could not load requested vehicle, filename=" + fileName);
			}
			return rv;
		}

		/// <summary>
		/// Updates Price from the recursive component price, supplies an empty world and an owner
		/// when missing, and poses the core at the origin at a fixed angle for a 256x256 card.
		/// </summary>
		static Texture2D RenderThumbnail(Vehicle vehicle)
		{
			vehicle.Price = vehicle.CoreComponent.GetPriceRecursive();
			if (vehicle.World == null)
			{
				vehicle.World = new EmptyWorld(null, Maps.Empty);
				vehicle.IntroduceToWorld(vehicle.World);
			}
			if (vehicle.OwnerPlayer == null)
			{
				vehicle.OwnerPlayer = new Player(vehicle.World.TeamA);
			}
			Vector2 oldPosition = vehicle.CoreComponent.Physics.Position;
			float oldAngle = vehicle.CoreComponent.Physics.Angle;
			vehicle.CoreComponent.Physics.Position = new Vector2(0,0);
			vehicle.CoreComponent.Physics.Angle = -0.4636476f;
			Camera c = new Camera();
			// The camera centre matches the middle of the 256x256 target, so the core at the
			// origin is drawn mid-card.
			c.ScreenCenter = new Vector2(128,128);
			c.Physics.Position = new Vector2(0,0);
			c.ForceZoom(0.9f);
			vehicle.CoreComponent.ClearCacheRecursive();


			if (GimbalGameManager.Headless == false)
			{
				RenderTarget2D renderTarget = new RenderTarget2D(GimbalGameManager.GraphicsDevice, 256, 256, 1, SurfaceFormat.Color, RenderTargetUsage.PreserveContents);
				GimbalGameManager.GraphicsDevice.SetRenderTarget(0, renderTarget);
				SpriteBatch sb = new SpriteBatch(GimbalGameManager.GraphicsDevice);


				sb.Begin();
				sb.GraphicsDevice.Clear(new Color(183, 183, 127));
				sb.Draw(Utility.LoadTexture("hangar_bg"), Vector2.Zero, Color.White);
				sb.End();


				// The camera transform applies only to the vehicle pass; the plain passes before
				// and after draw background, foreground and text in screen pixels.
				sb.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, c.GetCameraTransform(0));
				vehicle.CoreComponent.Draw(Utility.TempGameTime, sb, 0, false);
				sb.End();
				sb.Begin(); //everything else on top of it.
				sb.Draw(Utility.LoadTexture("hangar_fg"), Vector2.Zero, Color.White);
				// Four copies offset one pixel diagonally in shadow colour, then the coloured text
				// on top, give an outline.
				sb.DrawString(Utility.LoadFont("MoireBig"), vehicle.VehicleName, new Vector2(9, 5) + new Vector2(1, 1), BluePrintsShadowColor);
				sb.DrawString(Utility.LoadFont("MoireBig"), vehicle.VehicleName, new Vector2(9, 5) + new Vector2(-1, 1), BluePrintsShadowColor);
				sb.DrawString(Utility.LoadFont("MoireBig"), vehicle.VehicleName, new Vector2(9, 5) + new Vector2(-1, -1), BluePrintsShadowColor);
				sb.DrawString(Utility.LoadFont("MoireBig"), vehicle.VehicleName, new Vector2(9, 5) + new Vector2(1, -1), BluePrintsShadowColor);
				sb.DrawString(Utility.LoadFont("MoireBig"), vehicle.VehicleName, new Vector2(9, 5), BluePrintsNameColor);

				// Right-aligned with an 8-pixel margin: for a text width of 40 the x position is
				// 256 - 8 - 40 = 208.
				string priceText = "$" + vehicle.Price;
				float dim = Utility.LoadFont("MoireBold").MeasureString(priceText).X;
				sb.DrawString(Utility.LoadFont("MoireBold"), priceText, new Vector2(256f-8f-dim, 209) + new Vector2(1, 1), BluePrintsShadowColor);
				sb.DrawString(Utility.LoadFont("MoireBold"), priceText, new Vector2(256f-8f-dim, 209) + new Vector2(-1, 1), BluePrintsShadowColor);
				sb.DrawString(Utility.LoadFont("MoireBold"), priceText, new Vector2(256f-8f-dim, 209) + new Vector2(-1, -1), BluePrintsShadowColor);
				sb.DrawString(Utility.LoadFont("MoireBold"), priceText, new Vector2(256f-8f-dim, 209) + new Vector2(1, -1), BluePrintsShadowColor);
				sb.DrawString(Utility.LoadFont("MoireBold"), priceText, new Vector2(256f-8f-dim, 209), BluePrintsPriceColor);

				sb.End();
				GimbalGameManager.GraphicsDevice.SetRenderTarget(0, null);
				vehicle.CoreComponent.Physics.Position = oldPosition;
				vehicle.CoreComponent.Physics.Angle = oldAngle;
				return renderTarget.GetTexture();

			}
			else
			{
				return new Texture2D(GimbalGameManager.GraphicsDevice,256,256);
			}
		}

		/// <summary>Caller is responsible for disposal!</summary>
		public static Texture2D RenderBuiltImage(Vehicle vehicle, float scale)
		{
			
			
			// Renders to a 512x512 target centred at 256,256 with zoom 1/sqrt(scale); scale 4
			// gives zoom 0.5. Each call attaches the vehicle to a new empty world and a new owner,
			// which remain set afterwards.
			Vector2 oldPosition = vehicle.CoreComponent.Physics.Position;
			float oldAngle = vehicle.CoreComponent.Physics.Angle;
			vehicle.CoreComponent.Physics.Position = new Vector2(0, 0);
			vehicle.CoreComponent.Physics.Angle = 0;
			Camera c = new Camera();
			c.ScreenCenter = new Vector2(512 * 0.5f, 512 * 0.5f);
			c.Physics.Position = new Vector2(0, 0);
			c.ForceZoom(1f / (float)Math.Sqrt(scale));
			vehicle.CoreComponent.ClearCacheRecursive();
			vehicle.CoreComponent.Alive = true;
			
			World world = new EmptyWorld(null, Maps.Empty);
			world.Camera = c;
			vehicle.OwnerPlayer = new Player(world.TeamA);

			if (vehicle.CoreComponent != null)
			{
				vehicle.IntroduceToWorld(world);
				vehicle.CoreComponent.Physics.Position = Vector2.Zero;
				vehicle.CoreComponent.Physics.Angle = 0;
			}

			// Stats are fixed and one Update runs with a default GameTime so the drawing reflects
			// the current build.
			vehicle.SolidifyStats();
			if (vehicle.CoreComponent != null)
			{
				vehicle.CoreComponent.Update(new GameTime());
			}
			vehicle.CoreComponent.Alive = true;
			RenderTarget2D renderTarget = new RenderTarget2D(GimbalGameManager.GraphicsDevice, 512, 512, 1, SurfaceFormat.Color, RenderTargetUsage.PreserveContents);
			GimbalGameManager.GraphicsDevice.SetRenderTarget(0, renderTarget);
			SpriteBatch sb = new SpriteBatch(GimbalGameManager.GraphicsDevice);
			sb.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, c.GetCameraTransform(0));
			// A transparent clear leaves only the vehicle's pixels opaque.
			sb.GraphicsDevice.Clear(new Color(0, 0, 0, 0));
			vehicle.CoreComponent.Draw(Utility.TempGameTime, sb, 0, false);
			sb.End();
			GimbalGameManager.GraphicsDevice.SetRenderTarget(0, null);
			vehicle.CoreComponent.Physics.Position = oldPosition;
			vehicle.CoreComponent.Physics.Angle = oldAngle;
			
			return renderTarget.GetTexture();	
		}
		
		static string AddDataTags(string inData)
		{
			return EncodingStringPrefix + inData + EncodingStringSuffix;
		}
		
		/// <summary>
		/// Example: "[GimbalShipData:V001[abc]]" loses the 21-character prefix and 2-character
		/// suffix, leaving "abc".
		/// </summary>
		static string RemoveDataTags(string inData)
		{
			string tmp = inData.Remove(0,EncodingStringPrefix.Length);
			return tmp.Remove(tmp.Length - EncodingStringSuffix.Length,EncodingStringSuffix.Length);
		}

		/// <summary>
		/// Passes the relative hangar directory name to explorer as its argument.
		/// </summary>
		internal static void OpenHangarDirExplorerWindow()
		{
			System.Diagnostics.Process p = new System.Diagnostics.Process();
			p.StartInfo = new System.Diagnostics.ProcessStartInfo();
			p.StartInfo.FileName = "explorer.exe";
			p.StartInfo.Arguments = HangarDir; 
			p.Start();
		}
	}
}

/*
 * Keeps the client's license settings (key, machine name, server address, port, timeout) as a
 * lazily loaded singleton stored in LicenseSettings.xml under the global config folder. Load
 * either reads the XML or builds defaults and writes them back through Update. After either path
 * it recomputes ProductType and HardwareId from the running product, so these two values come from
 * the machine, not from the file.
 */
using BridaNex;
using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace LanraNo
{
	public class LicenseSettings
	{

		private static string s_filePath = "";
		private static string lanraNoFolder;
		private static LicenseSettings s_instance = null;
		public string FileVersion = "";
		public int TimeoutInSeconds = 30;
		public string LicenseKey;
		public string MachineName;
		public string ServerAddress;
		public int ServerPort;

		[NonSerialized]
		public string HardwareId;

		[NonSerialized]
		public string ProductType;

		public LicenseSettings()
		{

		}

		public static string FilePath
		{
			get
			{
				if (string.IsNullOrWhiteSpace(s_filePath))
				{
					s_filePath = Path.Combine(LanraNoFolder, "LicenseSettings.xml");
				}
				return s_filePath;
			}
			set
			{
				s_filePath = value;
			}
		}

		public static string LanraNoFolder
		{
			get
			{
				if (string.IsNullOrWhiteSpace(lanraNoFolder))
				{
					lanraNoFolder = Helper.GetConfigGlobalFolder();
				}
				return lanraNoFolder;
			}
		}

		public static LicenseSettings Instance
		{
			get
			{
				if (s_instance == null)
				{
					Load();
				}

				return s_instance;
			}
			set
			{
				s_instance = value;
			}
		}

		/// <summary>
		/// Runs on first Instance access. A missing or unreadable file leads to defaults, and only
		/// then is the file rewritten, so a valid existing file is left untouched.
		/// </summary>
		public static void Load()
		{
			bool isUpdate = false;
			try
			{
				XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(LicenseSettings));

				if (System.IO.File.Exists(FilePath))
				{
					using (System.IO.StreamReader rdr = new System.IO.StreamReader(FilePath))
					{
						Instance = (LicenseSettings)serializer.Deserialize(rdr);

					}
				}
				else
				{
					isUpdate = true;
					InitializeDefault();
				}

			}
			catch (Exception ex)
			{
				isUpdate = true;
				InitializeDefault();
				LicenseHelper.LogErrorMessage("Error occurred during LicenseSettings Load\n" + ex.Message);
			}
			finally
			{
				// Runs after success or failure; by this point s_instance has been set by
				// deserialization or InitializeDefault. SELLARIOPlusThree is folded into
				// SELLARIOPlus before the hardware ID is derived.
				Instance.ProductType = Helper.GetProductName().ToString();
				if (Instance.ProductType == Helper.Product.SELLARIOPlusThree.ToString())
				{
					Instance.ProductType = Helper.Product.SELLARIOPlus.ToString();
				}
				Instance.HardwareId = LicenseHelper.GetHardwareID(Instance.ProductType);
			}

			if (isUpdate)
			{
				Update();
			}
		}

		/// <summary>
		/// Stamps the assembly's file version and overwrites the file. If the attribute is absent,
		/// the cast yields null, reading Version throws, and the catch logs and returns false.
		/// </summary>
		public static bool Update()
		{
			try
			{
				AssemblyFileVersionAttribute fileVersion = (AssemblyFileVersionAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyFileVersionAttribute));
				s_instance.FileVersion = fileVersion.Version;

				XmlSerializer serializer = new XmlSerializer(typeof(LicenseSettings));
				using (System.IO.Stream file = System.IO.File.Create(FilePath))
				{
                    serializer.Serialize(file, s_instance);


                }

                return true;
			}
			catch (Exception ex)
			{
				LicenseHelper.LogErrorMessage("Error occurred during LicenseSettings Update\n" + ex.Message);
			}

			return false;
		}

		/// <summary>
		/// Passes false to GetLicenseKey so no key file is created here. The server address comes
		/// from app settings when present, with a built-in default otherwise, and the port is 443.
		/// </summary>
		private static void InitializeDefault()
		{
			Instance = new LicenseSettings()
			{
				LicenseKey = LicenseHelper.GetLicenseKey(false),
				MachineName = LicenseHelper.GetMachineName(),

				ServerAddress = System.Configuration.ConfigurationManager.AppSettings["LicenseServerAddress"] ?? "licensing.vendor.example",
				ServerPort = 443
			};
		}
	}
}

/*
 * Derives a per-machine hardware ID, keeps the license key in a text file under the folder given
 * by BridaNex.Helper.GetConfigGlobalFolder, reads license details back out of license files, turns
 * validation codes into text and writes an error log. GetHardwareID mixes the product name with
 * network adapter data on macOS, or with processor, BIOS and network adapter data from WMI
 * elsewhere, then hashes the result with MD5 and formats it as eight dash-separated groups.
 * GetLicenseKey falls back to TrialLicenseKey and can seed the key file with it. Several methods
 * catch their own exceptions and return an empty string, false, null or the trial key instead of
 * throwing, most of them logging through LogErrorMessage.
 */
using System;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

namespace LanraNo
{
	public class LicenseHelper
	{
		/// <summary>
		/// Fallback key returned by GetLicenseKey when no key file can be read, and compared
		/// against in LicenseDetail.GetStatusMessage to choose the wording of the prompt.
		/// </summary>
		public static readonly string TrialLicenseKey = "6D7B-89A8-6782-8256-0515-B38C-C90C-BDA2";

		private static string licenseKeyPath = null;

		private static string lanraNoFolder;

		public static int MessageLength = 200;

		/// <summary>
		/// Computed on first use from LanraNoFolder and cached; it is recomputed only while the
		/// cached value is null or blank.
		/// </summary>
		public static string LicenseKeyPath
		{
			get
			{
				if (string.IsNullOrWhiteSpace(licenseKeyPath))
				{
					licenseKeyPath = Path.Combine(LanraNoFolder, "licenseKey.txt");
				}
				return licenseKeyPath;
			}
		}
		/// <summary>
		/// Cached after the first non-blank answer, so a blank result from the helper is asked for
		/// again on the next access.
		/// </summary>
		public static string LanraNoFolder
		{
			get
			{
				if (string.IsNullOrWhiteSpace(lanraNoFolder))
				{
					lanraNoFolder = BridaNex.Helper.GetConfigGlobalFolder();
				}
				return lanraNoFolder;
			}
		}

		/// <summary>
		/// Builds a seed string from the product name plus hardware values, hashes it, and returns
		/// the formatted hash; any exception anywhere, including a missing MAC address on macOS,
		/// yields an empty string, so callers must treat empty as failure.
		/// </summary>
		public static string GetHardwareID(string productname)
		{
			string hardwareid = string.Empty;
			try
			{
				StringBuilder inputforid = new StringBuilder();
				// Ensure every - product related computer is licensed according to number of supported clients.
				// The subscription is specific to the computer rather than the product.
				inputforid.Append(string.Format("SELLARIO {0} Subscription", productname));

				// On macOS only the first Ethernet, GigabitEthernet or FastEthernetFx interface
				// counts, in the order the framework lists them; its address is appended without a
				// separator.
				if (BridaNex.Helper.PlatFormID == PlatformID.MacOSX)
				{
					string macAddresses = string.Empty;
					//techinet.microsoft.com/en-us/library/system.net.networkinformation.networkinterfacetype.aspx
					NetworkInterfaceType networkAdapterType;
					foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
					{
						// https://docs.microsoft.com/en-us/dotnet/api/system.net.networkinformation.networkinterfacetype
						networkAdapterType = nic.NetworkInterfaceType;
						if (networkAdapterType == NetworkInterfaceType.Ethernet ||
							networkAdapterType == NetworkInterfaceType.GigabitEthernet ||
							networkAdapterType == NetworkInterfaceType.FastEthernetFx)
						{
							macAddresses = nic.GetPhysicalAddress().ToString();
							break;
						}
					}
					// Reached when no interface matched or the matching one reported an empty
					// address; the throw lands in the outer catch, which returns an empty ID.
					if (macAddresses == string.Empty)
					{
						throw new Exception("Failed to get mac address");
					}
					inputforid.Append(macAddresses);

				}
				else
				{
					string LMachine = "root\\CIMV2";
					string qProcessor = "SELECT * FROM Win32_PROCESSOR";
					string qBIOS = "SELECT * FROM Win32_BIOS";
					string qNetwork = "SELECT * FROM Win32_NetworkAdapter";


					ManagementObjectSearcher managementObjectSearcher
						= new ManagementObjectSearcher(LMachine, qProcessor);

					object objectInfo;
					ManagementObjectCollection processorCollection
						= managementObjectSearcher.Get();
					// Each processor appends four values, each prefixed with a colon; a null
					// property becomes an empty string through Convert.ToString, so the colon is
					// still written and the later values keep their positions. A machine reporting
					// two processors adds eight segments.
					foreach (ManagementObject managementObject in processorCollection)
					{
						objectInfo = managementObject["Architecture"];
						inputforid.Append(string.Format(":{0}", Convert.ToString(objectInfo)));

						objectInfo = managementObject["Caption"];
						inputforid.Append(string.Format(":{0}", Convert.ToString(objectInfo)));

						objectInfo = managementObject["Family"];
						inputforid.Append(string.Format(":{0}", Convert.ToString(objectInfo)));

						objectInfo = managementObject["ProcessorId"];
						inputforid.Append(string.Format(":{0}", Convert.ToString(objectInfo)));

						//On an Asus, labelled "System manufacturer" which makes it useless for us since this is
						//a verrrrry common brand and it also takes several seconds to query so we don't do this.
					}

					// The BIOS query has its own try so a failure only drops the manufacturer from
					// the seed and is logged, while the ID is still produced.
					try
					{
						//Changed because the WMI Query barfs if our manufacturer is unknown.
						ManagementObjectSearcher managementObjectSearcherBIOS
						= new ManagementObjectSearcher(LMachine, qBIOS);

						foreach (ManagementObject managementObject in managementObjectSearcherBIOS.Get())
						{
							if (managementObject != null)
							{
								objectInfo = managementObject["Manufacturer"];

								if (objectInfo != null)
								{
									inputforid.Append(string.Format(":{0}", Convert.ToString(objectInfo)));
								}
							}
						}
					}
					catch (Exception ex)
					{
						LogErrorMessage("Error on " + qBIOS + " " + ex.Message);
					}



					bool acceptableMacAddress = false;
					ManagementObjectSearcher managementObjectSearcherNetwork
						= new ManagementObjectSearcher(LMachine, qNetwork);

					// New method to ensure if we are not using a virtual machine or equivalent.
					// To not get the same as another computer with a charm on it,
					// we ensure it's an eithernet device that is "physically" installed.

					// This is pretty clunky becuase the properties are not strongly typed and the 
					// early check wasn't working.  The WMI queries needs to be improved maybe?
					// https://msdn.microsoft.com/en-us/library/windows/desktop/ms494332(v=vs.85).aspx

					foreach (ManagementObject managementObject in managementObjectSearcherNetwork.Get())
					{
						// Takes the first adapter that has a MAC address, reports PhysicalAdapter
						// as true and has the AdapterType text "Ethernet 802.3", in the order WMI
						// returns them; the break keeps any later adapters out of the seed.
						PropertyData MacAddressProperty = managementObject.Properties["MacAddress"];

						if (MacAddressProperty != null
							&& MacAddressProperty.Value != null)
						{

							PropertyData PhysicalAdapterProperty = managementObject.Properties["PhysicalAdapter"];

							if ((PhysicalAdapterProperty != null
							&& PhysicalAdapterProperty.Value != null
							&& Convert.ToBoolean(PhysicalAdapterProperty.Value)))
							{

								PropertyData AdapterTypeProperty = managementObject.Properties["AdapterType"];

								if (AdapterTypeProperty != null
									&& AdapterTypeProperty.Value != null
									&& AdapterTypeProperty.Value.ToString() == "Ethernet 802.3")
								{

									inputforid.Append(string.Format(":{0}", MacAddressProperty.Value.ToString()));
									acceptableMacAddress = true;
									break;
								}
							}
						}
					}
					// Without a qualifying adapter the ID is still returned, built from the
					// processor and BIOS values alone, so it can differ from one built on the same
					// machine when such an adapter is present.
					if (!acceptableMacAddress)
					{
						LogErrorMessage("Mac address is not used for hardware id");
					}

				}

				MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
				// Encoding.ASCII turns every non-ASCII character into a question mark, so values
				// differing only in such characters give the same hash.
				byte[] inputBytes = Encoding.ASCII.GetBytes(inputforid.ToString());
				// MD5 gives 16 bytes, which BitConverter renders as 47 characters like "AB-CD-…";
				// removing the dashes leaves 32 hex digits, cut into eight groups of four to form
				// a 39-character ID like "ABCD-EF01-…".
				hardwareid = BitConverter.ToString(md5.ComputeHash(inputBytes));
				// Format it
				hardwareid = hardwareid.Replace("-", "");
				//remove dash
				hardwareid = string.Format("{0}-{1}-{2}-{3}-{4}-{5}-{6}-{7}",
					hardwareid.Substring(0, 4),
					hardwareid.Substring(4, 4),
					hardwareid.Substring(8, 4),
					hardwareid.Substring(12, 4),
					hardwareid.Substring(16, 4),
					hardwareid.Substring(20, 4),
					hardwareid.Substring(24, 4),
					hardwareid.Substring(28, 4));
			}
			catch (Exception ex)
			{
				hardwareid = string.Empty;
				LogErrorMessage(ex.ToString());
			}

			return hardwareid;
		}

		/// <summary>
		/// Overwrites the key file with the given text; returns false and logs when the write
		/// fails.
		/// </summary>
		public static bool UpdateLicenseKey(string licenseKey)
		{
			try
			{
				File.WriteAllText(LicenseKeyPath, licenseKey);
				return true;
			}
			catch (Exception ex)
			{
				LogErrorMessage(ex.ToString());
				return false;
			}
		}

		/// <summary>
		/// Returns the key file's contents, or TrialLicenseKey when the file is missing or
		/// unreadable; with updateTextFile true a missing file is first created holding the trial
		/// key.
		/// </summary>
		public static string GetLicenseKey(bool updateTextFile = true)
		{
			try
			{
				bool fileExists = File.Exists(LicenseKeyPath);

				// fileExists is captured before the write, so on that first run the trial key is
				// returned directly rather than read back from the new file.
				if (!fileExists & updateTextFile)
				{
					UpdateLicenseKey(TrialLicenseKey);
				}

				return fileExists ? File.ReadAllText(LicenseKeyPath) : TrialLicenseKey;
			}
			catch (Exception ex)
			{
				LogErrorMessage(ex.ToString());
				return TrialLicenseKey;
			}
		}

		/// <summary>
		/// Returns an empty string, after logging, if the machine name cannot be read.
		/// </summary>
		public static string GetMachineName()
		{
			try
			{
				return Environment.MachineName;
			}
			catch (Exception ex)
			{
				LogErrorMessage(ex.ToString());
				return "";
			}
		}

		/// <summary>
		/// Expects the file to hold base64 text of a BinaryFormatter-serialized License whose
		/// LicenseInfo is itself base64 text of a serialized LicenseDetail; a null from either
		/// step, or any exception, gives null.
		/// </summary>
		public static LicenseDetail GetLicenseDetailFromFile(string licenseFilePath)
		{
			LicenseDetail licenseDetail = null;
			try
			{
				License license = License.GetLicenseString(File.ReadAllText(licenseFilePath));
				if (license != null)
				{
					string signedInfo = license.Signature;
					licenseDetail = LicenseDetail.GetLicenseDetailString(license.LicenseInfo);
				}
			}
			catch (Exception)
			{
				licenseDetail = null;
			}

			return licenseDetail;
		}

		/// <summary>
		/// Same nesting as GetLicenseDetailFromFile but read through the protobuf format, so the
		/// two accept different file formats.
		/// </summary>
		public static LicenseDetail ReadLicenseDetailFromFile(string licenseFilePath)
		{
			LicenseDetail licenseDetail = null;
			try
			{
				License license = License.DeSerializeLicense(File.ReadAllText(licenseFilePath));
				if (license != null)
				{
					string signedInfo = license.Signature;
					licenseDetail = LicenseDetail.DeSerializeLicenseDetail(license.LicenseInfo);
				}
			}
			catch (Exception)
			{
				licenseDetail = null;
			}

			return licenseDetail;
		}

		/// <summary>
		/// Any code without a case here, including unknown values, gives "Unknown Error".
		/// </summary>
		public static string GetLicenseValidationMessage(int validationCode)
		{
			string licenseMessage = string.Empty;
			switch (validationCode)
			{
				case (int)LicenseCode.Valid:
					licenseMessage = "License Validated Successfully";
					break;
				case (int)LicenseCode.NoLicenseFile:
					licenseMessage = "License file doesn't exist";
					break;
				case (int)LicenseCode.NoPublicKey:
					licenseMessage = "License file public key doesn't exist";
					break;
				case (int)LicenseCode.CorruptedLicenseFile:
					licenseMessage = "License file is corrupted";
					break;
				case (int)LicenseCode.FileInvalidForComputer:
					licenseMessage = "License file is not valid for this computer";
					break;
				case (int)LicenseCode.KeyNotMatchingToFile:
					licenseMessage = "License Key doesn't match with the license file";
					break;
				case (int)LicenseCode.Deactivated:
					licenseMessage = "The license has been deactivated";
					break;
				case (int)LicenseCode.Expired:
					licenseMessage = "The license has now expired";
					break;
				case (int)LicenseCode.ValidDue:
					licenseMessage = "The license needs online checking on next use";
					break;
				case (int)LicenseCode.ValidOverDue:
					licenseMessage = "The license hasn't been checked online";
					break;
				case (int)LicenseCode.FailedToConnect:
					licenseMessage = "Failed to contact SELLARIO license server";
					break;
				case (int)LicenseCode.Invalid:
					licenseMessage = "Invalid license file";
					break;
				case (int)LicenseCode.InvalidHardwareId:
					licenseMessage = "Invalid Hardware Id";
					break;
				default:
					licenseMessage = "Unknown Error";
					break;
			}
			return licenseMessage;
		}

		/// <summary>
		/// Creates the "Temp Files" folder if needed and overwrites licenseStatus.txt; it has no
		/// catch, so I/O errors reach the caller.
		/// </summary>
		public static void WriteLicenseStatus(string statusMessage)
		{
			Directory.CreateDirectory(Path.Combine(BridaNex.Helper.GetConfigGlobalSettingsFolder(), "Temp Files"));
			File.WriteAllText(Path.Combine(BridaNex.Helper.GetConfigGlobalSettingsFolder(), "Temp Files", "licenseStatus.txt"), statusMessage);
		}


		/// <summary>
		/// Writes one line of local time and message to LanraNoErrorLog.txt in the temp folder,
		/// creating folder and file as needed; it has no catch, so an I/O failure here escapes even
		/// from the catch blocks that call it.
		/// </summary>
		public static void LogErrorMessage(string message)
		{
			string log = string.Format("{0} : {1}", DateTime.Now, message);
			string logFolderPath = BridaNex.Helper.GetTempFolder();

			Directory.CreateDirectory(logFolderPath);

			string logFile = Path.Combine(logFolderPath, "LanraNoErrorLog.txt");

			if (!File.Exists(logFile))
			{
				using (StreamWriter sw = File.CreateText(logFile))
				{
					sw.WriteLine(log);
				}
			}
			else
			{
				using (StreamWriter sw = File.AppendText(logFile))
				{
					sw.WriteLine(log);
				}
			}
		}
	}
}

/*
 * Defines the license payloads and their encodings. License pairs a LicenseInfo string with a
 * Signature and can be encoded either through BinaryFormatterHelper or ProtoBufHelper, each
 * wrapped in base64; LicenseHelper's readers expect LicenseInfo to hold a LicenseDetail encoded
 * the same way. LicenseDetail carries the key, hardware ID, dates and features, plus client-side
 * state such as StatusCode, which drives its status message, validity checks and feature lookups.
 * LicenseDetails is a lazily loaded singleton list of LicenseDetail objects kept in an XML file.
 */
using ProtoBuf;
using SerializationHelper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace LanraNo
{
    /// <summary>
    /// The License Object that has to be transferred using the stream. License object is the licence file.
    /// </summary>
    [Serializable]
    [ProtoContract]
    public class License
    {
        /// <summary>
        /// ProtoMember numbers identify fields in the protobuf encoding; renumbering them stops
        /// existing encoded licenses from reading back correctly.
        /// </summary>
        [ProtoMember(1)]
        public string LicenseInfo { get; set; }
        [ProtoMember(2)]
        public string Signature { get; set; }

        public License()
        {
        }

        public License(string LicenseInfo, string Signature)
        {
            this.LicenseInfo = LicenseInfo;
            this.Signature = Signature;
        }

        /// <summary>
        /// Pairs with GetLicenseString; returns an empty string when serialization fails or yields
        /// null.
        /// </summary>
        public string GetLicenseBinary()
        {
            try
            {
                var stream = BinaryFormatterHelper.Serialize(this);
                if (stream != null)
                {
                    return Convert.ToBase64String(stream);
                }
            }
            catch (Exception)
            {
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns null when the text is not valid base64, deserialization fails, or the result is
        /// not a License.
        /// </summary>
        public static License GetLicenseString(string licenseBinary)
        {
            try
            {
                return BinaryFormatterHelper.DeSerialize(Convert.FromBase64String(licenseBinary)) as License;
            }
            catch
            {

            }
            return null;
        }

        /// <summary>
        /// Pairs with DeSerializeLicense; returns an empty string on null output or any exception.
        /// </summary>
        public string SerializeLicense()
        {
            try
            {
                var stream = ProtoBufHelper.Serialize(this);
                if (stream != null)
                {
                    return Convert.ToBase64String(stream);
                }
            }
            catch (Exception)
            {
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns null on bad base64 or any protobuf failure.
        /// </summary>
        public static License DeSerializeLicense(string licenseBinary)
        {
            try
            {
                return ProtoBufHelper.DeSerialize<License>(Convert.FromBase64String(licenseBinary));
            }
            catch
            {

            }
            return null;
        }
    }


    /// <summary>
    /// Process-wide list of license details persisted as XML through Save and Load.
    /// </summary>
    public class LicenseDetails
    {
        /// <summary>
        /// A relative name, so the file is resolved against the process's current working
        /// directory.
        /// </summary>
        static string filePath = "LicenseDetails.xml";

        /// <summary>
        /// First access runs Load; if that leaves nothing, an empty instance is created, and the
        /// list is always made non-null before returning. Load assigns through the setter, so the
        /// getter does not recurse.
        /// </summary>
        public static LicenseDetails Instance
        {
            get
            {
                if (instance == null)
                {
                    Load();
                    if (instance == null)
                    {
                        instance = new LicenseDetails();
                    }
                }

                if (instance.LicenseDetailList == null)
                {
                    instance.LicenseDetailList = new List<LicenseDetail>();
                }

                return instance;
            }
            set
            {
                instance = value;
            }
        }

        static LicenseDetails instance = null;

        public List<LicenseDetail> LicenseDetailList { get; set; }

        /// <summary>
        /// Serializes Instance, loading or creating it first if needed, and overwrites the file;
        /// errors go only to the console.
        /// </summary>
        public static void Save()
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(LicenseDetails));
                using (Stream file = File.Create(filePath))
                {
                    serializer.Serialize(file, Instance);
                }
            }

            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// A missing or malformed file is reported on the console and leaves the current instance
        /// unchanged.
        /// </summary>
        public static void Load()
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(LicenseDetails));
                using (StreamReader rdr = new StreamReader(filePath))
                {
                    Instance = (LicenseDetails)serializer.Deserialize(rdr);

                }


            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
    }


    /// <summary>
    /// Copied as it is from the server
    /// </summary>
    [Serializable]
    [ProtoContract]
    public class LicenseDetail
    {
        /// <summary>
        /// ProductType falls back to this value on any instance built with the parameterless
        /// constructor and never assigned one.
        /// </summary>
        private string productType = "Sketchup";

        [ProtoMember(1)]
        public string LicenseKey { get; set; }
        [ProtoMember(2)]
        public string HardwareID { get; set; }
        [ProtoMember(3)]
        public string CompanyName { get; set; }
        [ProtoMember(4)]
        public LicenseType LicenseExpiryType { get; set; }
        [ProtoMember(5)]
        public DateTime ActivationTime { get; set; }
        [ProtoMember(6)]
        public int OfflineDays { get; set; }
        [ProtoMember(7)]
        public DateTime ExpiryDate { get; set; }
        [ProtoMember(8)]
        public string ValidationMessage { get; set; } //produced by the server
        [ProtoMember(9)]
        public string MachineName { get; set; }
        [ProtoMember(10)]
        //Only present in obsolete client license version to give new client back compatibility for a while - not needed
        //when all clients have version 2.2.0.0 or greater.
        public string ProductType { get { return productType; } set { productType = value; } }
        /// <summary>
        /// Travels in the protobuf encoding only: XmlIgnore keeps it out of the XML, and its
        /// NonSerialized backing field keeps it out of the BinaryFormatter encoding. It defaults to
        /// 1.
        /// </summary>
        [ProtoMember(11), XmlIgnore]

        //Only present in obsolete client license version to give new client back compatibility for a while- not needed
        //when all clients have version 2.2.0.0 or greater.
        public int ValidationCode
        {
            get { return validationCode; }
            set { validationCode = value; }
        }

        
        /// <summary>
        /// Read by HasFeature; excluded from XML, and a null set means no features.
        /// </summary>
        [ProtoMember(12), XmlIgnore]
        public HashSet<string> Features { get; set; }

        /// <summary>
        /// NonSerialized fields are skipped by BinaryFormatter and, having no ProtoMember, by
        /// protobuf too; the public LastAccessedDate, LastSwitchedDate and SoftwareVersion
        /// properties still appear in the XML written by LicenseDetails. softwareVersion lacks the
        /// attribute, so BinaryFormatter does carry it.
        /// </summary>
        [NonSerialized]
        //Updated only in client
        int validationCode = 1;
        //produced by the client
        [NonSerialized]
        DateTime lastAccessedDate;
        [NonSerialized]
        DateTime lastSwitchedDate;
        [NonSerialized]
        LicenseCode statusCode;
        string softwareVersion;

        public DateTime LastAccessedDate
        {
            get { return lastAccessedDate; }
            set { lastAccessedDate = value; }
        }
        public DateTime LastSwitchedDate
        {
            get { return lastSwitchedDate; }
            set { lastSwitchedDate = value; }
        }

        /// <summary>
        /// Held only in memory and set by client code; GetStatusMessage, IsValid and HasFeature all
        /// depend on it.
        /// </summary>
        [XmlIgnore]
        public LicenseCode StatusCode
        {
            get { return statusCode; }
            set { statusCode = value; }
        }
        public string SoftwareVersion
        {
            get { return softwareVersion; }
            set { softwareVersion = value; }
        }

        public LicenseDetail()
        {

        }

        /// <summary>
        /// LastAccessedDate starts equal to the activation time; StatusCode keeps its default until
        /// set.
        /// </summary>
        public LicenseDetail(string licenseKey, string hardwareID, string companyName,
            LicenseType licenseExpiryType, DateTime activationTime, int offlineDays, DateTime expiryDate,
            string _productType)
        {
            LicenseKey = licenseKey;
            HardwareID = hardwareID;
            CompanyName = companyName;
            LicenseExpiryType = licenseExpiryType;
            ActivationTime = activationTime;
            OfflineDays = offlineDays;
            ExpiryDate = expiryDate;
            LastAccessedDate = activationTime;
            ProductType = _productType;
        }

        /// <summary>
        /// The prompt says "Check" for the trial key and "Activate" otherwise, so the trial key
        /// with NoLicenseFile gives "License file doesn't exist. Press Check to revalidate".
        /// </summary>
        public string GetStatusMessage()
        {
            string action = (LicenseKey == LicenseHelper.TrialLicenseKey) ? "Check" : "Activate";
            string actionMessage = "Press " + action + " to revalidate";

            switch (statusCode)
            {
                case LicenseCode.Valid:
                    return "License Validated Successfully.";
                case LicenseCode.ValidDue:
                    return "The license is valid but it needs revalidation on next use.";
                case LicenseCode.ValidOverDue:
                    return "The license was valid but it must be revalidated before next use.";
                case LicenseCode.NoLicenseFile:
                    return "License file doesn't exist. " + actionMessage;
                case LicenseCode.NoPublicKey:
                    return "License file public key doesn't exist.\nPlease update the software to get it.";
                case LicenseCode.CorruptedLicenseFile:
                    return "License file is corrupted.";
                case LicenseCode.FileInvalidForComputer:
                    return "License file is not valid for this computer.\n" + actionMessage + ".";
                case LicenseCode.KeyNotMatchingToFile:
                    return "License Key doesn't match with the license file.\n" + actionMessage + ".";
                case LicenseCode.Deactivated:
                    return "The license has been deactivated from this computer.";
                case LicenseCode.Expired:
                    return string.Format("The license expired on {0:dd MMM yyyy}.\nPlease contact technical support.", ExpiryDate);
                case LicenseCode.ExpiredTrial:
                    return string.Format("The Trial license expired on {0:dd MMM yyyy}.\nIf you have a subscription, Update license key and Activate", ExpiryDate);
                case LicenseCode.InvalidHardwareId:
                    return "Invalid Hardware Id";
                case LicenseCode.FailedToConnect:
                    return "Failed to connect to SELLARIO license server.\nPlease contact technical support.";
                case LicenseCode.Invalid:
                    // Returns the server-supplied text, which can be null.
                    return ValidationMessage;
                default:
                    return "Unknown Error";
            }

        }

        /// <summary>
        /// Valid and ValidDue always count; ValidOverDue counts only when includeOverDueLicenses is
        /// true.
        /// </summary>
        public bool IsValid(bool includeOverDueLicenses = false)
        {
            if (includeOverDueLicenses)
            {
                return StatusCode == LicenseCode.Valid || StatusCode == LicenseCode.ValidDue || StatusCode == LicenseCode.ValidOverDue;
            }
            else
            {
                return StatusCode == LicenseCode.Valid || StatusCode == LicenseCode.ValidDue;
            }
        }

        /// <summary>
        /// Uses the lenient validity check, so an overdue license still exposes its features; names
        /// match ignoring case, so "export" finds "Export".
        /// </summary>
        public bool HasFeature(string featureName)
        {
            if (!IsValid(true) || Features == null)
                return false;

            return Features.Contains(featureName, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Copies only the listed properties; ValidationMessage, MachineName, Features, StatusCode
        /// and SoftwareVersion are left at their defaults and ValidationCode returns to 1.
        /// </summary>
        public LicenseDetail Clone()
        {
            return new LicenseDetail()
            {
                LicenseKey = LicenseKey,
                HardwareID = HardwareID,
                ProductType = ProductType,
                LicenseExpiryType = LicenseExpiryType,
                ActivationTime = ActivationTime,
                OfflineDays = OfflineDays,
                ExpiryDate = ExpiryDate,
                LastAccessedDate = LastAccessedDate,
                LastSwitchedDate = LastSwitchedDate,
                CompanyName = CompanyName
            };
        }

        /// <summary>
        /// Protobuf counterpart of DeSerializeLicenseDetail; returns an empty string on failure.
        /// </summary>
        public string SerializeLicenseDetail()
        {
            try
            {
                var stream = ProtoBufHelper.Serialize(this);
                if (stream != null)
                {
                    return Convert.ToBase64String(stream);
                }
            }
            catch (Exception)
            {
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns null on bad base64 or any protobuf failure.
        /// </summary>
        public static LicenseDetail DeSerializeLicenseDetail(string licenseDetailBinary)
        {
            try
            {
                return ProtoBufHelper.DeSerialize<LicenseDetail>(Convert.FromBase64String(licenseDetailBinary));
            }
            catch
            {

            }
            return null;
        }

        /// <summary>
        /// BinaryFormatter reader used by LicenseHelper.GetLicenseDetailFromFile; null on failure
        /// or when the object is not a LicenseDetail.
        /// </summary>
        public static LicenseDetail GetLicenseDetailString(string licenseInfoBinary)
        {
            try
            {
                return BinaryFormatterHelper.DeSerialize(Convert.FromBase64String(licenseInfoBinary)) as LicenseDetail;
            }
            catch
            {

            }
            return null;
        }
    }

}

/*
 * Keeps one process-wide CloudSettings instance backed by an XML file at FilePath. The first read
 * of Instance calls Load. Load deserializes the file, falls back to fresh defaults on any error,
 * and for the SOLO product then overrides four network ports whichever branch ran. Update stamps
 * the running file version on the current instance and writes it back.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using BridaNex;

namespace DrasaVan.BusinessLayer.Settings
{
    public sealed class CloudSettings
    {
        private static string filePath = "";

        public string FileVersion = "1.0.7.0";
        public Config Config;

        /// <summary>
        /// set by user to read from non-default locations
        /// <remarks>cannot expose as a field to set in the SettingsSection</remarks>
        /// </summary>
        public static string FilePath
        {
            get
            {
                // A blank or whitespace value, including one assigned through the setter, is
                // replaced by the default path on the next read.
                if (string.IsNullOrWhiteSpace(filePath)) filePath = Helper.GetCloudConfigPath();
                return filePath;
            }
            set { filePath = value; }
        }

        private static CloudSettings instance = null;

        public static CloudSettings Instance
        {
            get
            {
                if (instance == null) { Load(); }
                return instance;
            }
            // Assigning null makes the next read load from the file again.
            set { instance = value; }
        }

        private CloudSettings()
        {
            if (Config == null) Config = new Config();
        }

        public static void Load()
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(CloudSettings));
                using (var stream = new StreamReader(FilePath))
                {
                    instance = (CloudSettings)serializer.Deserialize(stream);
                }
            }
            catch (Exception)
            {
                // Any failure (missing file, bad XML, bad path) gives defaults, and Update then
                // writes those defaults to disk only when no file exists there yet.
                instance = new CloudSettings();
                if (!File.Exists(FilePath)) Update();
            }
            finally
            {
                // Runs after either branch, so for SOLO these ports replace whatever the file
                // held, but only in memory. In the fallback branch, Update has already written the
                // default ports to disk.
                if (Helper.GetProductName() == Helper.Product.SOLO)
                {
                    instance.Config.Network.LocalPortGPU = "4510";
                    instance.Config.Network.LocalPortRay = "4511";
                    instance.Config.Network.ServicePortRast = "4513";
                    instance.Config.Network.ServicePortRay = "4514";
                }
            }
        }

        /// <summary>
        /// Needs instance to be set; with a null instance the exception is caught and logged, and
        /// nothing is written.
        /// </summary>
        public static void Update()
        {
            try
            {
                instance.FileVersion = Helper.GetFileVersion();
                XmlSerializer xmlSerializer = new XmlSerializer(instance.GetType());
                // File.Create replaces any existing content at the path.
                using (Stream stream = File.Create(FilePath))
                {
                    xmlSerializer.Serialize(stream, instance);
                }
            }
            catch (Exception ex)
            {
                Helper.Logger.Log("Cloud Settings Update Error: {0}, \nSource: {1}", ex.Message, ex.Source);
            }
        }
    }
}

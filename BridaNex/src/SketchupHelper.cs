namespace BridaNex
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows;
    using System.Xml.Serialization;

    /// <summary>
    /// The Sketchup helper.
    /// </summary>
    internal class SketchupHelper : Helper
    {
        /// <summary>
        /// Gets the ProviderConfigFolder.
        /// </summary>
        protected override string ProviderConfigFolder => "DaylightForSketchup";

        /// <summary>
        /// Gets the Config folder that includes the Config mbc settings, Hardwarelock info and market settings etc.
        /// </summary>
        protected override string GetConfigGlobalSettingsFolder1()
        {
            // The Sketchup config lives in a Config subfolder of its own product folder.
            return Path.Combine(ProgramDataFolder, SellarioSoftwareFolder, this.ProviderConfigFolder, "Config");
        }

        /// <summary>
        /// Gets the DAL provider name..
        /// </summary>
        protected override string GetDalProvider1()
        {
            return "Sketchup";
        }

        /// <summary>
        /// Gets the Name of the installed product.
        /// </summary>
        protected override Helper.Product GetProductName1()
        {
            return Helper.Product.Sketchup;
        }

        /// <summary>
        /// Gets Product name as string.
        /// </summary>
        protected override string GetProductNameStr()
        {
            return "Sketchup";
        }

        /// <summary>
        /// Gets the installation folder.
        /// </summary>
        protected override string GetInstallationFolder1()
        {
            return Path.Combine(ProgramDataFolder, SellarioSoftwareFolder, this.ProviderConfigFolder);
        }

        /// <summary>
        /// Determines whether [is folder copy required for changes] [the specified name].
        /// </summary>
        /// <param name="folder">The folder.</param>
        /// <returns>true or false.</returns>
        protected override bool IsFolderCopyRequired(string folder)
        {
            // Unlike Revit, Components is skipped here and Resources and Parameters are copied.
            var systemFolders = new HashSet<string>() { "TempDlls", "Components", "RadianceSetup" };
            return !systemFolders.Contains(folder);
        }

        /// <summary>
        /// Determines whether [is file copy required for changes] [the specified name].
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>true or false.</returns>
        protected override bool IsFileCopyRequired(string fileName)
        {
            // Adds hardwareid.txt and the Sketchup key file to the files kept out of the copy.
            var specialFileNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "install.log", "companycode.txt", "hardwareid.txt", "licensekey.txt", "licensesettings.xml", "sketchuppublickey.xml", "licensestatus.txt", "dllnames.txt", "productnames.txt", "newSELLARIODaylightInstallation" };
            if (specialFileNames.Contains(fileName)
                || fileName.EndsWith(".license", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            return true;
        }
    }
}

#define TRACE
namespace BridaNex
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Newtonsoft.Json;
    using System.Windows;
    using System.Xml.Serialization;
    /// <summary>
    /// The Revit helper.
    /// </summary>
    internal class RevitHelper : Helper
    {
        /// <summary>
        /// Represents the _knowledgeBaseUrls.
        /// </summary>
        private Dictionary<HelpSections, string> _knowledgeBaseUrls;

        /// <summary>
        /// Gets the ProviderConfigFolder.
        /// </summary>
        protected override string ProviderConfigFolder => "DaylightForRevit";

        /// <summary>
        /// Gets the DAL provider name..
        /// </summary>
        protected override string GetDalProvider1()
        {
            return "Revit";
        }

        /// <summary>
        /// Gets the Name of the installed product.
        /// </summary>
        protected override Helper.Product GetProductName1()
        {
            return Helper.Product.Revit;
        }

        /// <summary>
        /// Gets Product name as string.
        /// </summary>
        protected override string GetProductNameStr()
        {
            return "Revit";
        }

        /// <summary>
        /// Gets the installation folder.
        /// </summary>
        protected override string GetInstallationFolder1()
        {
            // Revit installs into the plug-in bundle folder under ProgramData rather than the
            // shared folder used by the Sketchup helper.
            return Path.Combine(ProgramDataFolder, "Autodesk", "ApplicationPlugins", "ZallaRiaBrirolia.bundle", "Contents", "Brirolia");
        }

        /// <summary>
        /// Gets the knowledge base urls.
        /// </summary>
        protected override Dictionary<HelpSections, string> KnowledgeBaseUrl
        {
            get
            {
                // Built once on first access and reused; the values are path fragments to which
                // the base class presumably adds a host.
                if (_knowledgeBaseUrls == null)
                {
                    this._knowledgeBaseUrls = new Dictionary<HelpSections, string>()
                    {
                        { HelpSections.Main, "daylight-for-revit-kb/" },
                        { HelpSections.License, "license-instructions-autocad/" },
                        { HelpSections.Registration, "revit-registration/" },
                        { HelpSections.Calculation, "revit-calculation-faqs/" },
                        { HelpSections.Label, "label-faqs/" },
                        { HelpSections.Report, "report-faqs/" },
                        { HelpSections.Legend, "legend-settings/" },
                        { HelpSections.Material, "revit-material-settings/" },
                        { HelpSections.DF, "daylight-factor/" },
                        { HelpSections.CBDM, "climate-based-calculations/" },
                        { HelpSections.SE, "sunlight-exposure-calculation/" },
                        { HelpSections.View, "view-calculation/" },
                        { HelpSections.Facade, "revit-facade-analysis/" },
                        { HelpSections.Render, "rendering/" },
                        { HelpSections.Glare, "glare-analysis/" }
                    };
                }

                return this._knowledgeBaseUrls;
            }
        }

        /// <summary>
        /// Determines whether [is folder copy required for changes] [the specified name].
        /// </summary>
        /// <param name="folder">The folder.</param>
        /// <returns>true or false.</returns>
        protected override bool IsFolderCopyRequired(string folder)
        {
            // These folders are not copied when changes are applied; the check is case-sensitive.
            var systemFolders = new HashSet<string>() { "TempDlls", "Resources", "Parameters" , "RadianceSetup"};
            return !systemFolders.Contains(folder);
        }

        /// <summary>
        /// Determines whether [is file copy required for changes] [the specified name].
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>true or false.</returns>
        protected override bool IsFileCopyRequired(string fileName)
        {
            // Licence, registration and install-state files are never copied, so local settings
            // survive; the match ignores case.
            var specialFileNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "install.log", "companycode.txt", "licensekey.txt", "licensesettings.xml", "revitpublickey.xml", "licensestatus.txt", "dllnames.txt", "productnames.txt", "newSELLARIODaylightInstallation" };
            if (specialFileNames.Contains(fileName)
                || fileName.EndsWith(".license", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            return true;
        }
    }
}

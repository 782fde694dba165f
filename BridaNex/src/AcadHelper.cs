/*
 * Supplies the AutoCAD-specific values that this class overrides on Helper: the provider config
 * folder name, the DAL provider and product identifiers, the plugin bundle install path, relative
 * knowledge-base paths for each help section, and filters that decide which folders and files
 * count as needing a copy.
 */
using System.Collections.Generic;
using System.IO;

namespace BridaNex
{



    internal class AcadHelper : Helper
    {
        protected override string ProviderConfigFolder { get { return "DaylightForAutocad"; } }
        /// <summary>
        /// Cache for KnowledgeBaseUrl; it stays null until that property is first read.
        /// </summary>
        Dictionary<HelpSections, string> _knowledgeBaseUrls;

         
        protected override string GetDalProvider1() => "Acad";
       protected override Product GetProductName1() => Product.Acad;
        protected override string GetProductNameStr() => "Autocad";

        /// <summary>
        /// The install path is built under ProgramFilesFolder as
        /// Autodesk\ApplicationPlugins\Brirolia.bundle\Contents.
        /// </summary>
        protected override string GetInstallationFolder1()=>Path.Combine(ProgramFilesFolder, "Autodesk", "ApplicationPlugins", "Brirolia.bundle", "Contents");

        /// <summary>
        /// Built on first read and reused afterwards. Values are relative paths ending in a slash,
        /// not full URLs. A section not listed here has no entry, so indexing it throws
        /// KeyNotFoundException.
        /// </summary>
        protected override Dictionary<HelpSections, string> KnowledgeBaseUrl
        { get
            {
                if (_knowledgeBaseUrls == null)
                {
                    _knowledgeBaseUrls = new Dictionary<HelpSections, string>()
                    {
                        [HelpSections.Main] = "daylight-for-autocad-kb/",
                        [HelpSections.License] = "license-instructions-autocad/",
                        [HelpSections.Registration] = "autocad-register-by-model-instructions/",
                        [HelpSections.Calculation] = "autocad-calculation-faqs/",
                        [HelpSections.Label] = "label-faqs/",
                        [HelpSections.Report] = "report-faqs/",
                        [HelpSections.Legend] = "legend-settings/",
                        [HelpSections.Material] = "autocad-material-settings/",
                        [HelpSections.DF]="daylight-factor/",
                        [HelpSections.CBDM]="climate-based-calculations/",
                        [HelpSections.SE]="sunlight-exposure-calculation/",
                        [HelpSections.View]="view-calculation/",
                        [HelpSections.Cutback]="autocad-cutback-instructions/",
                        [HelpSections.Facade]="autocad-facade-analysis/",
                        [HelpSections.Render]="rendering/",
                        [HelpSections.Glare]="glare-analysis/",
                    };
                }
                return _knowledgeBaseUrls;
            }
        }

      
        /// <summary>
        /// Uses the default case-sensitive comparer, unlike the file check. For example,
        /// "Resources" returns false but "resources" returns true.
        /// </summary>
        protected override bool IsFolderCopyRequired(string folder)
        {
            return !new HashSet<string>() { "TempDlls", "Resources", "DESkey Drivers" }.Contains(folder);
        }

        /// <summary>
        /// Compares the bare name ignoring case, so it expects a file name rather than a path:
        /// "LicenseKey.TXT" and "user.LICENSE" both return false. A null name passes Contains and
        /// then throws NullReferenceException at EndsWith.
        /// </summary>
        protected override bool IsFileCopyRequired(string fileName)
        {
            HashSet<string> hashSet = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase) {
                "install.log", "companycode.txt", "licensekey.txt", "licensesettings.xml", "acadpublickey.xml", "licensestatus.txt", "dllnames.txt", "productnames.txt", "newSELLARIODaylightInstallation" };
            if (hashSet.Contains(fileName) || fileName.EndsWith(".license", System.StringComparison.OrdinalIgnoreCase))
                return false;
            return true;
        }
    }
}

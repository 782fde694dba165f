/*
 * Supplies Grasshopper-specific values to Helper. Both the install folder and the global config
 * folder sit under ProgramDataFolder, SellarioSoftwareFolder and DaylightForGH, with the config in
 * its "Config" subfolder.
 */
using System.Collections.Generic;
using System.IO;

namespace BridaNex
{
 


    internal class GrasshopperHelper : Helper
    {
        protected override string ProviderConfigFolder { get { return "DaylightForGH"; } }
        protected override string GetConfigGlobalSettingsFolder1()
        {
            return Path.Combine(ProgramDataFolder, SellarioSoftwareFolder, ProviderConfigFolder, "Config");
        }
        
        protected override string GetDalProvider1() => "GH";
        protected override Product GetProductName1() => Product.Grasshopper;
        protected override string GetProductNameStr() => "Grasshopper";

        protected override string GetInstallationFolder1()
        {
            return Path.Combine(ProgramDataFolder, SellarioSoftwareFolder, ProviderConfigFolder);
        }

        /// <summary>
        /// Returns false only for the exact, case-sensitive names "TempDlls" and "Resources".
        /// </summary>
        protected override bool IsFolderCopyRequired(string folder)
        {
            return !new HashSet<string>() { "TempDlls", "Resources" }.Contains(folder);
        }
    }
}

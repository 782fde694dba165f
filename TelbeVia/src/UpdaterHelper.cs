/*
 * Checks for and installs plugin file updates from a download site for one host application chosen
 * at construction. The constructor maps the app name to a remote folder and to per-user and
 * machine-wide config folders, and creates their temp download folders; every later call builds on
 * those paths. A typical flow fetches the dllnames.txt list with GetDllNames, which parses each
 * entry, resolves its local path and flags files that are missing or older. The result is then
 * reported through CheckForUpdates or GetMessageForVersionAvailability, and the Update overloads
 * do the downloading. Update(string, string) may first replace and launch the updater executable
 * itself before downloading the rest, and progress and errors reach the caller through the Notify
 * event while failures are also appended to a per-app log file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using System.IO.Compression;
using Microsoft.Win32;
using BridaNex;

namespace TelbeVia
{
    public class UpdateHelper
    {
        
        /// <summary>
        /// Raised for permission warnings, per-file progress ("start", "right", "wrong"), a final
        /// "refresh" and errors; every raise site checks for a null subscriber list first.
        /// </summary>
        public delegate void NotifiedHandler(object sender, EventArgsString args);
        public event NotifiedHandler Notify;

        /// <summary>
        /// Read once from the app config's appSettings, with a built-in fallback base address; the
        /// product folder, the updater product list and all file URIs are built by appending to it.
        /// </summary>
        private static readonly string DownloadWebsiteUrl = System.Configuration.ConfigurationManager.AppSettings["DownloadWebsiteUrl"] ?? "https://downloads.updates.example/";
        private string sellarioSoftwareFolder = "SELLARIO Software";
        /// <summary>
        /// Lower-cased app name; the constructor rewrites "acad" to "autocad", so later comparisons
        /// only ever see the canonical names.
        /// </summary>
        private string AppName = string.Empty;
        /// <summary>
        /// Remote folder for this app's files, made of the base address plus the provider folder
        /// name plus "Dlls", except for one app that uses a fixed folder name.
        /// </summary>
        private string FtpProductFolderUri = string.Empty;
        /// <summary>
        /// ConfigFolder is per-user and GlobalConfigFolder is machine-wide; the company code file
        /// and GlobalTempDllDir live under the global one, while TempDllDir and the error log live
        /// under the per-user one.
        /// </summary>
        private string ConfigFolder = string.Empty;
        private string GlobalConfigFolder = string.Empty;

        public string ProgramDataFolder = string.Empty;    //same for all users
        public string UserAppDataFolder = string.Empty;    //different for each user
        /// <summary>
        /// Per-user download folder; its parent "Temp Files" folder is where LogErrorMessage writes
        /// the error log.
        /// </summary>
        public string TempDllDir = string.Empty;
        public string GlobalTempDllDir = string.Empty;
        /// <summary>
        /// File whose assembly version marks the current release in the release notes after
        /// Update(string, string) has run.
        /// </summary>
        public string UIDllName = string.Empty;


        /// <summary>
        /// Xbox serves as a "not yet read" marker, because the getter replaces it with the real
        /// platform on first access.
        /// </summary>
        private static PlatformID platformId = PlatformID.Xbox;

        public static PlatformID PlatFormID
        {
            get
            {
                // Reads the OS platform once; any Unix report is stored as MacOSX, so every later
                // MacOSX check also holds on any other Unix system.
                if (platformId == PlatformID.Xbox)
                {
                    OperatingSystem os = Environment.OSVersion;
                    platformId = os.Platform;
                    if (platformId == PlatformID.Unix) platformId = PlatformID.MacOSX;
                }
                return platformId;
            }
        }

        /// <summary>
        /// Maps each accepted lower-case app name to its provider folder name; two aliases share
        /// one folder.
        /// </summary>
        Dictionary<string, string> providerConfigFolders;
        /// <summary>
        /// Maps company code aliases to the code used as the remote folder name; lookups ignore
        /// case, and several aliases can map to one code.
        /// </summary>
        Dictionary<string, string> companyCodes;

        public UpdateHelper(string appName)
        {
            providerConfigFolders = new Dictionary<string, string>()
            {
                {"acad", "DaylightForAutocad" },
                {"autocad", "DaylightForAutocad" },
                {"revit", "DaylightForRevit" },
                {"sketchup", "DaylightForSketchup" },
                {"grasshopper", "Grasshopper Daylight" },
                {"rxs", "RXS" },
            };

            // On macOS both folders sit under Library/Application Support, the machine-wide one
            // under the root and the per-user one under the home folder; elsewhere the common and
            // roaming application data folders are used.
            if (PlatFormID == PlatformID.MacOSX)
            { 
                ProgramDataFolder = Path.Combine("/Library", "Application Support");
                UserAppDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Library", "Application Support");
            }
            else
            {
                ProgramDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                UserAppDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            }
            AppName = appName.ToLower();

            // Indexing the dictionary means a name outside its keys throws KeyNotFoundException
            // here, so the constructor accepts only those six names, in any letter case.
            string configProvder = providerConfigFolders[AppName];
            if (AppName == "autocad" || AppName == "acad")
            {
                // Normalised after the lookup so both aliases share one folder set and one
                // wildcard token in ReplaceWildCardOnPath.
                AppName = "autocad";
                UIDllName = "ZENVELOR.dll";
                FtpProductFolderUri = DownloadWebsiteUrl + configProvder + "Dlls";
                GlobalConfigFolder = Path.Combine(ProgramDataFolder, sellarioSoftwareFolder, configProvder);
                ConfigFolder = Path.Combine(UserAppDataFolder, sellarioSoftwareFolder, configProvder);
            }
            else if (AppName == "sketchup")
            {
                UIDllName = "SELLARIOSketchupUI.exe";
                FtpProductFolderUri = DownloadWebsiteUrl + configProvder + "Dlls";
                // For this app the machine-wide config sits in a Config subfolder while the
                // per-user one does not.
                GlobalConfigFolder = Path.Combine(ProgramDataFolder, sellarioSoftwareFolder, configProvder, "Config");
                ConfigFolder = Path.Combine(UserAppDataFolder, sellarioSoftwareFolder, configProvder);
                
            }
            else if (AppName == "grasshopper")
            {
                UIDllName = "ZENVELOR.dll";
                // Fixed remote folder name here rather than the provider folder name plus "Dlls".
                FtpProductFolderUri = DownloadWebsiteUrl + "DaylightForGrasshopperDlls";
                GlobalConfigFolder = Path.Combine(ProgramDataFolder, sellarioSoftwareFolder, configProvder, "Config");
                ConfigFolder = Path.Combine(UserAppDataFolder, sellarioSoftwareFolder, configProvder);
            }
            else if (AppName == "revit")
            {
                UIDllName = "ZENVELOR.dll";
                FtpProductFolderUri = DownloadWebsiteUrl + configProvder + "Dlls";
                GlobalConfigFolder = Path.Combine(ProgramDataFolder, sellarioSoftwareFolder, configProvder);
                ConfigFolder = Path.Combine(UserAppDataFolder, sellarioSoftwareFolder, configProvder);
            }
            else if (AppName == "rxs")
            {
                UIDllName = "RXS.dvb";
                FtpProductFolderUri = DownloadWebsiteUrl + configProvder + "Dlls";
                GlobalConfigFolder = Path.Combine(ProgramDataFolder, sellarioSoftwareFolder, configProvder,"Config");
                ConfigFolder = Path.Combine(UserAppDataFolder, sellarioSoftwareFolder, configProvder);
            }

            companyCodes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                {"Beta", "Beta"},
                {"MBSI", "MBSI"},
                {"BRADENO", "BRADENO"},
                {"Galvevio", "Galvevio"},
                {"OBVAREN", "ElmeVex"},
                {"ElmeVex", "ElmeVex"},
                {"SelneVo", "SelneVo"},
                {"Qualavik", "SelneVo"},
            };

            // Both temp folders are created up front so downloads and the error log can write into
            // them; exceptions from CreateDirectory escape the constructor.
            TempDllDir = Path.Combine(ConfigFolder , "Temp Files", "TempDlls");
            GlobalTempDllDir = Path.Combine(GlobalConfigFolder, "Temp Files", "TempDlls");
            Directory.CreateDirectory(TempDllDir);
            Directory.CreateDirectory(GlobalTempDllDir);
        }

        /// <summary>
        /// Returns the install location per app: one under Program Files, one under an application
        /// plugins folder in ProgramData, the rest under the shared software folder in ProgramData;
        /// any other name gives an empty string.
        /// </summary>
        public string GetProviderInstallFolder()
        {
            if(AppName== "autocad")
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Autodesk", "ApplicationPlugins", "Brirolia.bundle", "Contents");
            else if (AppName == "sketchup")
                return Path.Combine(ProgramDataFolder,sellarioSoftwareFolder, "DaylightForSketchup");
            else if (AppName == "grasshopper")
                return Path.Combine(ProgramDataFolder, sellarioSoftwareFolder, "Grasshopper Daylight");
            else if (AppName == "revit")
                return Path.Combine(ProgramDataFolder, "Autodesk", "ApplicationPlugins", "ZallaRiaBrirolia.bundle", "Contents");
            else if (AppName == "rxs")
                return Path.Combine(ProgramDataFolder, sellarioSoftwareFolder, "RXS");

            else return string.Empty;


        }

        /// <summary>
        /// Builds the remote folder for one product version and optional company code, joined with
        /// double slashes. For example, version "5.0" with a blank code gives FtpProductFolderUri +
        /// "//5.0"; a known alias is first swapped for its canonical code, and an unknown code is
        /// appended unchanged as a third segment.
        /// </summary>
        public string GetFtpDllfolderUri(string productVersion, string companyCode)
        {
            if (string.IsNullOrWhiteSpace(companyCode))
            {
                return string.Format("{0}//{1}", FtpProductFolderUri, productVersion);
            }
            else
            {
                if (companyCodes.ContainsKey(companyCode))
                {
                    companyCode = companyCodes[companyCode];
                }

                return string.Format("{0}//{1}//{2}", FtpProductFolderUri, productVersion, companyCode);
            }
        }

        /// <summary>
        /// Reads the machine-wide product list from the base address's Updater folder into the
        /// system temp folder.
        /// </summary>
        public static Dictionary<string, bool> GetAllProducts()
        {
            string uriFolder = string.Format("{0}//{1}", DownloadWebsiteUrl, "Updater");
            return GetProducts(uriFolder, "productslist.txt", Path.GetTempPath());
        }

        /// <summary>
        /// Reads this app's productnames.txt; callers take its first key as the default product
        /// version when none is given.
        /// </summary>
        public Dictionary<string, bool> GetProductNames()
        {
            return GetProducts(FtpProductFolderUri, "productnames.txt",GlobalTempDllDir);
        }

        /// <summary>
        /// Downloads filename from uriFolder into downloadTempFolder, overwriting any earlier copy,
        /// then parses one "name,flag" entry per non-blank line. For example "6.0,true" yields key
        /// "6.0" with true, and "6.0" alone yields false. A repeated name makes Dictionary.Add
        /// throw, a flag that is not a boolean makes Convert.ToBoolean throw, and download errors
        /// also reach the caller through the rethrow.
        /// </summary>
        static Dictionary<string, bool> GetProducts(string uriFolder, string filename, string downloadTempFolder)
        {
            Dictionary<string, bool> dicProducts = new Dictionary<string, bool>();
            string productnamesUri = string.Format("{0}//{1}", uriFolder, filename);
            string productnamesPath = Path.Combine(downloadTempFolder, filename);
            Uri productNamesWebUri = new Uri(productnamesUri);
        
            try
            {
                using (var webClient = new MyWebClient())
                {                    
                    webClient.DownloadFile(productNamesWebUri, productnamesPath);
                    if (File.Exists(productnamesPath))
                    {
                        using (StreamReader sr = new StreamReader(productnamesPath))
                        {
                            string line;
                            while ((line = sr.ReadLine()) != null)
                            {
                                if (!string.IsNullOrWhiteSpace(line))
                                {
                                    var vals = line.Split(new char[] {','});
                                    dicProducts.Add(vals[0], vals.Length > 1 ? Convert.ToBoolean(vals[1]) : false);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dicProducts;
        }

        /// <summary>
        /// Parses a downloaded list where each non-blank line is colon-separated: name, path,
        /// unique folder path, download-only-if-missing flag, force-version-check flag and version.
        /// Missing trailing fields default to empty or false, and unparsable flags stay false.
        /// </summary>
        public List<DLLDetails> ParseDllNames(string dllNamesPath, string productVersion)
        {
            var dlls = new List<DLLDetails>();
            if (File.Exists(dllNamesPath))
            {
                using (StreamReader sr = new StreamReader(dllNamesPath))
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        if (!string.IsNullOrWhiteSpace(line))
                        {
                            var values = line.Split(':');
                            string name = values[0];
                            string path = values.Length > 1 ? values[1] : string.Empty;
                            string uniqueFolderPath = values.Length > 2 ? values[2] : string.Empty;
                            bool downloadOnlyIfMissing = false;
                            if (values.Length > 3)
                            {
                                bool.TryParse(values[3], out downloadOnlyIfMissing);
                            }

                            bool forceCheckVersion=false;
                            if(values.Length > 4)
                            {
                                bool.TryParse(values[4], out forceCheckVersion);
                            }

                            // Expands the version wildcard and folder tokens before DLLDetails is
                            // built, so FullPath points at the real local file.
                            path = ReplaceWildCardOnPath(path, false, productVersion);
                            var dll = new DLLDetails(name, path, uniqueFolderPath, downloadOnlyIfMissing,forceCheckVersion);
                            if (values.Length > 5) dll.Version = values[5];
                            // A file that exists and is marked download-only-if-missing is left
                            // out of the result entirely, so it is neither reported nor downloaded
                            // again.
                            if (File.Exists(dll.FullPath))
                            {
                                if (dll.DownloadOnlyIfMissing)
                                {
                                    continue;
                                }
                                else if ((dll.Name.StartsWith("SELLARIO") || dll.ForceCheckVersion) && !string.IsNullOrWhiteSpace(dll.Version))
                                {
                                    //check for latest version
                                    try
                                    {
                                        AssemblyName assName = AssemblyName.GetAssemblyName(dll.FullPath);
                                        Version version = assName.Version;
                                        Version latestVersion = new Version(dll.Version);
                                        dll.NewVersionAvailable = (latestVersion > version);
                                    }
                                    catch (Exception)
                                    {
                                        // A file that is not a readable assembly, or a version
                                        // string that fails to parse, counts as outdated, so it
                                        // gets downloaded.
                                        dll.NewVersionAvailable = true;
                                    }
                                }
                            }
                            else
                                dll.IsDeleted = true;
                            // Every entry not skipped above is kept, whether current, outdated or
                            // missing (IsDeleted); Update later downloads every entry in the
                            // returned list.
                            dlls.Add(dll);
                        }
                    }
                }
            }
            return dlls;
        }

        /// <summary>
        /// Fetches dllnames.txt for the version and company code into the machine-wide temp folder
        /// and parses it. Any failure, including a download error, yields an empty list, which
        /// callers read as nothing found.
        /// </summary>
        public List<DLLDetails> GetDllNames(string productVersion, string companyCode)
        {
            string dllnamesPath = Path.Combine(GlobalTempDllDir, "dllnames.txt");
            Uri dllNamesWebUri = new Uri(GetFtpDllfolderUri(productVersion, companyCode) + "//dllnames.txt");
            try
            {
                // The old copy is removed first; if it cannot be deleted it is renamed to .bak,
                // and if that also fails the outer catch returns an empty list.
                if (File.Exists(dllnamesPath))
                {
                    try
                    {
                        File.Delete(dllnamesPath);
                    }
                    catch (Exception)
                    {
                        File.Move(dllnamesPath, dllnamesPath + ".bak");
                    }
                }

                using (var webClient = new MyWebClient())
                {
                    webClient.DownloadFile(dllNamesWebUri, dllnamesPath);
                }

                return ParseDllNames(dllnamesPath, productVersion);
            }
            catch (Exception)
            {
                return new List<DLLDetails>();
            }

        }

        /// <summary>
        /// Builds a user-facing message in which newer versions take precedence over missing files,
        /// and an empty string means nothing to report. With one outdated file its name is added,
        /// e.g. "1.3 (name)"; with several, only the first one's version is shown. Missing files
        /// give either the single name or a count.
        /// </summary>
        public string GetMessageForVersionAvailability(List<DLLDetails> dlls)
        {
            string message = string.Empty;
            try
            {
                if (dlls.Count > 0)
                {
                    var dllsWithNewVersions = dlls.Where(d => d.NewVersionAvailable).ToList();
                    if (dllsWithNewVersions!=null && dllsWithNewVersions.Count > 0)
                    {
                        string newVeriosn = string.Empty;
                        if(dllsWithNewVersions.Count==1)
                        {
                            newVeriosn = string.Format("{0} ({1})", dllsWithNewVersions.First().Version, dllsWithNewVersions.First().Name);
                        }
                        else
                        {
                            newVeriosn = dllsWithNewVersions.First().Version;
                        }
                        message = string.Format("A New Update {0} is available to download.", newVeriosn);
                    }
                    else
                    {
                        var dllsWithIsDeleted = dlls.Where(d => d.IsDeleted).ToList();
                        if (dllsWithIsDeleted!=null && dllsWithIsDeleted.Count>0)
                        {
                            string deleteText = string.Empty;
                            if (dllsWithIsDeleted.Count == 1)
                            {
                                deleteText = string.Format("{0} is missing", dllsWithIsDeleted.First().Name);
                            }
                            else
                            {
                                deleteText = string.Format("{0} files are missing", dllsWithIsDeleted.Count);
                            }
                            message = string.Format("{0} from the plugin folder.\nPlease Update to get the missing files.", deleteText);
                        }
                    }
                }
            }
            catch
            {
                // Any exception, such as one from a null list, turns into a fixed error text
                // instead of escaping.
                message = "Error occurred when checking for updates. Check log file for details";
            }
            return message;

        }

        /// <summary>
        /// Resolves placeholders in a listed path. The "{appname version}" token takes the product
        /// version, prefixed for AppName "sketchup"; then a leading %ProgramFiles%,
        /// %AppData%\Roaming or %ProgramData% becomes the matching local folder. For example, for
        /// AppName "rxs" with version "2020", "%ProgramData%\X\{rxs version}\a.dll" becomes
        /// ProgramDataFolder + "\X\2020\a.dll".
        /// </summary>
        string ReplaceWildCardOnPath(string dllPath, bool is32Bit, string version)
        {
            // is32Bit picks the x86 Program Files folder; ParseDllNames passes false.
            string programFiles = is32Bit ? Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) : Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            var wildCard = "{" + AppName + " version}";
            if (dllPath.Contains(wildCard))
            {
                if (AppName == "sketchup")
                {
                    version = "Sketchup " + version;
                }
                dllPath = dllPath.Replace(wildCard, version);
            }

            if (dllPath.StartsWith("%ProgramFiles%"))
            {
                dllPath = dllPath.Replace("%ProgramFiles%", programFiles);
            }
            else if (dllPath.StartsWith("%AppData%"))
            {
                // Only the whole "%AppData%\Roaming" token is replaced, so a path starting with a
                // bare %AppData% keeps the token.
                dllPath = dllPath.Replace("%AppData%\\Roaming", UserAppDataFolder);
            }
            else if (dllPath.StartsWith("%ProgramData%"))
            {
                // On macOS that extra segment after %ProgramData% is dropped, so the path lands
                // directly under the machine-wide Application Support folder.
                if(dllPath.StartsWith("%ProgramData%\\SketchUp") && PlatFormID == PlatformID.MacOSX)
                {
                    dllPath = dllPath.Replace("%ProgramData%\\SketchUp", "%ProgramData%");
                }
                dllPath = dllPath.Replace("%ProgramData%", ProgramDataFolder);
            }

            // Listed paths use backslashes; on macOS they are switched to forward slashes after
            // expansion.
            if(PlatFormID == PlatformID.MacOSX)
            {
                dllPath = dllPath.Replace("\\","/");
            }

            return dllPath;
        }

        /// <summary>
        /// Returns 0 with latestVersionStr set when a listed file has a newer version, 1 when none
        /// is newer but a file is missing, and -1 when all are current or the list is empty, which
        /// also covers a failed download. A blank productVersion falls back to the first product
        /// name from productnames.txt.
        /// </summary>
        public int CheckForUpdates(string productVersion,string companyCode, out string latestVersionStr)
        {
            latestVersionStr = "";
            if (string.IsNullOrWhiteSpace(productVersion))
            {
                var allProductNames = this.GetProductNames();
                productVersion = allProductNames.Count > 0 ? allProductNames.Keys.ElementAt(0) : "";
            }

            var dlls = GetDllNames(productVersion, companyCode);
            if (dlls.Count > 0)
            {
                var newDll = dlls.FirstOrDefault(a => a.NewVersionAvailable);
                if (newDll != null)
                {
                    latestVersionStr = newDll.Version.ToString();
                    return 0;
                }
                else
                {
                    newDll = dlls.FirstOrDefault(a => a.IsDeleted);
                    if (newDll != null)
                    {
                        return 1;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Downloads Releasenotes.txt for the version and company code into the per-user temp
        /// folder and returns its lines unchanged, blank lines included; errors propagate to the
        /// caller.
        /// </summary>
        public List<string> GetReleaseNotes(string productVersion, string companyCode)
        {
            List<string> notes = new List<string>();
            string releasenotesPath = Path.Combine(TempDllDir, "Releasenotes.txt");

            try
            {
                if (string.IsNullOrWhiteSpace(productVersion))
                {
                    var allProductNames = this.GetProductNames();
                    productVersion = allProductNames.Count > 0 ? allProductNames.Keys.ElementAt(0) : "";
                }

                using (var webClient = new MyWebClient())
                {
                    webClient.DownloadFile(GetFtpDllfolderUri(productVersion, companyCode) + "//Releasenotes.txt", releasenotesPath);
                    if (File.Exists(releasenotesPath))
                    {
                        using (StreamReader sr = new StreamReader(releasenotesPath))
                        {
                            string line;
                            while ((line = sr.ReadLine()) != null)
                            {
                                notes.Add(line);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return notes;

        }

        /// <summary>
        /// Delegates to GetCompanyCode, so the code comes from companyCode.txt in the machine-wide
        /// config folder.
        /// </summary>
        public string GetCompanyCodeFromRegistry()
        {
            return GetCompanyCode();
        }

        /// <summary>
        /// Reads and trims companyCode.txt; a missing file, a read error, blank text, or "default"
        /// in any case all return an empty string, which GetFtpDllfolderUri treats as no company
        /// folder.
        /// </summary>
        public string GetCompanyCode()
        {
            var companyCode = string.Empty;
            try
            {
                string companyCodePath = Path.Combine(GlobalConfigFolder, "companyCode.txt");
                if (File.Exists(companyCodePath))
                {
                    string text = File.ReadAllText(companyCodePath);
                    companyCode = text.Trim();

                }
            }
            catch (Exception ex)
            {
                LogErrorMessage("Could not get company code used on last update" + ex.Message);
                companyCode = string.Empty;
            }

            companyCode = string.IsNullOrWhiteSpace(companyCode) || companyCode.ToLower() == "default" ? string.Empty : companyCode;
            return companyCode;
        }

        /// <summary>
        /// Delegates to SaveCompanyCode, which writes the same text file that GetCompanyCode reads.
        /// </summary>
        public void AddCompanyCodeToRegistry(string companyCode)
        {
            SaveCompanyCode(companyCode);
        }

        /// <summary>
        /// An empty code is stored as "Default", which GetCompanyCode maps back to empty; a write
        /// failure is reported through Notify rather than thrown.
        /// </summary>
        public void SaveCompanyCode(string companyCode)
        {

            if (companyCode == string.Empty)
            {
                companyCode = "Default";
            }
            try
            {
                string companyCodePath = Path.Combine(GlobalConfigFolder, "companyCode.txt");
                File.WriteAllText(companyCodePath, companyCode);
            }
            catch (Exception ex)
            {
                EventArgsString eventArgs = new EventArgsString();
                eventArgs.Message = "Could not save company code used on current update" + ex.Message;
                if (Notify != null)
                {
                    Notify(this, eventArgs);
                }
            }
        }

        /// <summary>
        /// Decides whether the updater executable should be replaced. When the listed file is the
        /// running assembly, it needs NewVersionAvailable plus a higher major, or the same major
        /// with a higher minor; otherwise only a higher major counts. Example: running 2.3 at the
        /// listed path with listed 2.5 flagged newer gives true, while the same versions at another
        /// path give false.
        /// </summary>
        public bool IsNewUpdaterAvailable(DLLDetails updaterDll)
        {
            try
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                Version localVersion = assembly.GetName().Version;
                // Throws for a null entry or an unparsable version; the exception is rethrown, and
                // Update(string, string) swallows it and goes on with the normal update.
                Version dllVersion = new Version(updaterDll.Version);

                if (assembly.Location.Equals(updaterDll.FullPath, StringComparison.OrdinalIgnoreCase))
                {
                    if (updaterDll.NewVersionAvailable && (localVersion.Major < dllVersion.Major || (localVersion.Major == dllVersion.Major && localVersion.Minor < dllVersion.Minor)))
                    {
                        return true;
                    }
                }
                else
                {
                    if (localVersion.Major < dllVersion.Major)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return false;
        }

        /// <summary>
        /// Tests access by writing and then deleting a probe file in the folder; any failure
        /// returns false and is logged, with a separate text for access denial.
        /// </summary>
        public bool CheckWritePermissions(string folderPath)
        {
            try
            {
                string fileName = Path.Combine(folderPath, "sellarioTest.txt");
                File.WriteAllText(fileName, "sellario write permission test");
                File.Delete(fileName);
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                LogErrorMessage("No Write permission for " + folderPath);
                return false;
            }
            catch (Exception)
            {
                LogErrorMessage("Error when checking write permission for " + folderPath);
                return false;
            }
        }

        /// <summary>
        /// Appends to SELLARIO{AppName}UpdateErrorLog.txt in the parent of TempDllDir, the per-user
        /// "Temp Files" folder; e.g. AppName "rxs" gives SELLARIOrxsUpdateErrorLog.txt. Every
        /// failure is swallowed so logging never breaks an update.
        /// </summary>
        public void LogErrorMessage(string errorMessage)
        {
            try
            {
                string errorPath = Path.Combine(Directory.GetParent(TempDllDir).FullName, string.Format("SELLARIO{0}UpdateErrorLog.txt", AppName));
                using (StreamWriter sw = File.AppendText(errorPath))
                {
                    sw.WriteLine(errorMessage);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Hands the same log path to Process.Start so the system opens it; failures, including a
        /// missing log, are ignored.
        /// </summary>
        public void OpenLogFile()
        {
            try
            {
                string errorPath = Path.Combine(Directory.GetParent(TempDllDir).FullName, string.Format("SELLARIO{0}UpdateErrorLog.txt", AppName));
                System.Diagnostics.Process.Start(errorPath);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Downloads every listed file in order and reports progress through Notify. It returns
        /// true when a folder lacked write permission or a download failed with an access-denied
        /// message, and false otherwise; a failed file does not stop the rest.
        /// </summary>
        public bool Update(List<DLLDetails> dllDetails, string productVersion, string companyCode, bool is32Bit)
        {
            bool retryNotRequired = false;
            string dllfolderInProgramData = string.Empty;
            string dllfolderinProgramFiles = string.Empty;
            // Records the folder of the first entry whose path contains both "programdata" and
            // "sellario software", and of the first containing "program files", ignoring case;
            // these are the folders checked for write access, and the first is also stamped with
            // the update time.
            foreach (var dll in dllDetails)
            {
                string localFP = dll.FullPath;
                if (dllfolderInProgramData == string.Empty)
                {
                    if (localFP.IndexOf("programdata", StringComparison.OrdinalIgnoreCase) >= 0 && (localFP.IndexOf("sellario software", StringComparison.OrdinalIgnoreCase) >= 0))
                    {
                        dllfolderInProgramData = dll.Folder;
                    }
                }
                if (dllfolderinProgramFiles == string.Empty)
                {
                    if (localFP.IndexOf("program files", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        dllfolderinProgramFiles = dll.Folder;
                    }
                }
            }

            // One event object is reused for every notification, so fields set for one event stay
            // on later ones unless overwritten.
            EventArgsString ea = new EventArgsString();
            if (dllfolderinProgramFiles != string.Empty && !CheckWritePermissions(dllfolderinProgramFiles))
            {
                retryNotRequired = true;
                ea.Message = "No write permission for folder " + dllfolderinProgramFiles + ".\nSome files may not be updated correctly";
                if (Notify != null)
                {
                    Notify(this, ea);
                }
            }

            // The ProgramData folder is probed only if it already exists, while the Program Files
            // folder is probed regardless.
            if (dllfolderInProgramData != string.Empty && Directory.Exists(dllfolderInProgramData) && !CheckWritePermissions(dllfolderInProgramData))
            {
                retryNotRequired = true;
                ea.Message = "No write permission for folder " + dllfolderInProgramData + ".\nSome files may not be updated correctly";
                if (Notify != null)
                {
                    Notify(this, ea);
                }
            }

            for (int i = 0; i < dllDetails.Count; i++)
            {
                string name = dllDetails[i].Name;

                // Each file sends "start" and then "right" or "wrong" with DllIndex set to its
                // list position, so the subscriber can mark the matching row.
                ea.DllIndex = i;
                ea.Command = "dll";
                ea.Message = name;

                try
                {
                    ea.Arguments = "start";
                    if (Notify != null)
                    {
                        Notify(this, ea);
                    }

                    Update(dllDetails[i], productVersion, companyCode, is32Bit);

                    ea.Arguments = "right";
                    if (Notify != null)
                    {
                        Notify(this, ea);
                    }
                }
                catch (Exception ex)
                {
                    string errorMessage = "\nFailed to update " + name + ". Error: " + ex.Message;
                    LogErrorMessage(errorMessage); //critical
                    //backupfile or requires admin update
                    if (ex.Message != null && ex.Message.ToLower().Contains("access to the path"))
                    {
                        // Access-denied text is matched in the message because the single-file
                        // Update rethrows only the message text, not the original exception type.
                        retryNotRequired = true;
                    }
                    ea.Arguments = "wrong";
                    ea.Message = errorMessage;
                    if (Notify != null)
                    {
                        Notify(this, ea);
                    }
                }
            }

            // A closing "refresh" follows all files regardless of failures.
            ea.Command = "dll";
            ea.Arguments = "refresh";
            if (Notify != null)
            {
                Notify(this, ea);
            }

            // The last update time is written only when a ProgramData folder was found among the
            // entries.
            if (dllfolderInProgramData != string.Empty)
            {
                WriteLastUpdateTime(dllfolderInProgramData);
            }

            return retryNotRequired;
        }

        /// <summary>
        /// Downloads one listed file to its FullPath. Any existing file is first moved to a .bak
        /// copy so that on failure RollBackFile can put it back, and a downloaded .zip is then
        /// unpacked into its own folder. Failures are logged and rethrown as a plain Exception
        /// carrying only the message, and IsUpdated ends true only on success.
        /// </summary>
        public void Update(DLLDetails dllDetail, string productVersion, string companyCode, bool is32Bit)
        {
            dllDetail.IsUpdated = false;
            string name = dllDetail.Name;
            string dllFolderInFtp = GetFtpDllfolderUri(productVersion, companyCode);
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new Exception("dll name is null");
            }
            // A download-only-if-missing file that already exists counts as updated without any
            // download.
            if (dllDetail.DownloadOnlyIfMissing && File.Exists(dllDetail.FullPath))
            {
                dllDetail.IsUpdated = true;
                return;
            }

            using (var webClient = new MyWebClient())
            {
                Uri ftpUri = new Uri(string.Format("{0}//{1}", dllFolderInFtp, name));
                // The target folder is created first so the download can write into a folder that
                // did not exist yet.
                Directory.CreateDirectory(dllDetail.Folder);
                string localFileFullPath = dllDetail.FullPath;
                bool isInUse = false;
                bool UnauthorizedAccessException = false;
                string backupFileName = string.Format("{0}.bak", localFileFullPath);
                try
                {
                    bool fileExists = false;
                    // Opening the existing file tests whether another process holds it; an
                    // IOException marks it as in use, and an access denial marks it as not
                    // movable.
                    try
                    {
                        fileExists = File.Exists(localFileFullPath);
                        if (fileExists)
                        {
                            using (FileStream fs = new FileStream(localFileFullPath, FileMode.Open))
                            {
                            }
                        }
                    }
                    catch (IOException)
                    {
                        isInUse = true;
                    }
                    catch (UnauthorizedAccessException)
                    {
                        UnauthorizedAccessException = true;
                    }
                    catch (Exception)
                    {

                    }

                    // The current file is moved aside to .bak, deleting any earlier backup first;
                    // if the move fails, the download still goes ahead over the original path.
                    if (fileExists && !UnauthorizedAccessException)
                    {
                        try
                        {
                            File.Delete(backupFileName);
                            File.Move(localFileFullPath, backupFileName);
                        }
                        catch (Exception ex)
                        {
                            UnauthorizedAccessException = true;
                            LogErrorMessage("Failed to rename " + backupFileName + "\n" + ex.Message);
                        }
                    }
                    webClient.DownloadFile(ftpUri, localFileFullPath);

                    // After a successful download the backup is deleted only when the file was not
                    // found in use; otherwise the .bak copy is left in place.
                    if (!isInUse)
                    {
                        try
                        {
                            File.Delete(backupFileName);
                        }
                        catch { }
                    }
                    try
                    {
                        // Zip entries are extracted beside the archive, overwriting existing
                        // files. The trailing separator on targetDir makes the prefix check exact,
                        // so "C:\A\" does not match "C:\AB\x"; an entry resolving outside the
                        // folder aborts the unzip.
                        if (localFileFullPath.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
                        {
                            string targetDir = Directory.GetParent(localFileFullPath).FullName;
                            if (!targetDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                            {
                                targetDir = targetDir + Path.DirectorySeparatorChar;
                            }
                            using (ZipArchive archive = ZipFile.OpenRead(localFileFullPath))
                            {
                                foreach (var ent in archive.Entries)
                                {
                                    string full = Path.GetFullPath(Path.Combine(targetDir, ent.FullName));
                                    if (!full.StartsWith(targetDir, StringComparison.OrdinalIgnoreCase))
                                    {
                                        throw new IOException(string.Format("Entry {0} is outside of the target folder", ent.FullName));
                                    }
                                    string dir = Path.GetDirectoryName(full);
                                    Directory.CreateDirectory(dir);

                                    // Directory entries have an empty Name and only get their
                                    // folder created.
                                    if (ent.Name != "")
                                        ent.ExtractToFile(full, true);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Wraps unzip errors with the archive path; the outer catch then logs the
                        // error and restores the backup.
                        throw new Exception(string.Format("{0} file could not be unzipped\n.{1}", localFileFullPath, ex.Message));
                    }
                    dllDetail.IsUpdated = true;

                }
                catch (WebException ex)
                {
                    // A WebException is rethrown with only its inner exception's message, which is
                    // empty when there is none.
                    string inner = ex.InnerException != null ? ex.InnerException.Message : "";
                    LogErrorMessage(inner + ex.Message + ex.StackTrace);
                    RollBackFile(isInUse, backupFileName, localFileFullPath);
                    throw new Exception(inner);
                }
                catch (Exception ex)
                {
                    LogErrorMessage(ex.Message);
                    RollBackFile(isInUse, backupFileName, localFileFullPath);
                    throw new Exception(ex.Message);
                }

                // Guards against a download that left no file behind, restoring the backup before
                // failing.
                if (!File.Exists(localFileFullPath))
                {
                    RollBackFile(isInUse, backupFileName, localFileFullPath);
                    throw new Exception("Failed to download " + name);
                }
            }
        }

        /// <summary>
        /// Moves the .bak copy back to the file path when one exists; errors are ignored.
        /// </summary>
        void RollBackFile(bool isInUse, string backupFileName, string downloadedFile)
        {
            try
            {
                if (File.Exists(backupFileName))
                {
                    File.Move(backupFileName, downloadedFile);
                }
            }
            catch { }
        }

        /// <summary>
        /// Writes the current local time, in the current culture's default format, to
        /// lastUpdateTime.txt in the folder's "Temp Files" subfolder. For AppName "sketchup" the
        /// stamp goes under a Config subfolder: "A\Config\Sub" becomes "A\Config\Temp Files" and
        /// "A" becomes "A\Config\Temp Files", while a folder already ending in Config keeps the
        /// plain "Temp Files" path.
        /// </summary>
        void WriteLastUpdateTime(string dllFolder)
        {
            bool isWritten = false;
            try
            {
                string lastUpdateTimeFolder = Path.Combine(dllFolder, "Temp Files");
                if (AppName == "sketchup" && !dllFolder.EndsWith("Config"))
                {
                    if (dllFolder.Contains("Config"))
                    {
                        // IndexOf finds the first "Config", and len - 1 also drops the separator
                        // before it.
                        int len = dllFolder.IndexOf("Config");
                        dllFolder = dllFolder.Substring(0, len - 1);
                        lastUpdateTimeFolder = Path.Combine(dllFolder, "Config", "Temp Files");
                    }
                    else
                    {
                        lastUpdateTimeFolder = Path.Combine(dllFolder, "Config", "Temp Files");
                    }
                }


                Directory.CreateDirectory(lastUpdateTimeFolder);
                string lastUpdateTimePath = Path.Combine(lastUpdateTimeFolder, "lastUpdateTime.txt");
                File.WriteAllText(lastUpdateTimePath, DateTime.Now.ToString());
                isWritten = true;
            }
            catch (Exception ex)
            {
                LogErrorMessage(ex.Message);
            }

            // When the stamp cannot be written, the per-user stamp at the matching roaming AppData
            // path is deleted instead, found by swapping the common application data prefix for
            // the roaming one.
            if (!isWritten) //in case it was a global update
            {
                try
                {
                    string appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    string programDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                    dllFolder = dllFolder.Replace(programDataFolder, appDataFolder);
                    string lastUpdateTimePath = Path.Combine(dllFolder, "Temp Files", "lastUpdateTime.Txt");
                    if (File.Exists(lastUpdateTimePath))
                    {
                        File.Delete(lastUpdateTimePath);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Runs a full update for a product version and company code, filling in the first product
        /// name when the version is blank. If the list names TelbeVia.exe and IsNewUpdaterAvailable
        /// approves it, that file is downloaded, the company code is saved, and the new executable
        /// is started with "update", the app name, the version and the code as quoted arguments; an
        /// exit code of 0 ends this call. Otherwise all listed files are downloaded and the release
        /// notes line for the UI file's assembly version is marked. Errors and an empty list are
        /// reported through Notify with "wrong".
        /// </summary>
        public void Update(string productVersion, string companyCode)
        {
            bool retryNotRequired = false;
            EventArgsString ea = new EventArgsString();
            try
            {
                if (string.IsNullOrWhiteSpace(productVersion))
                {
                    var allProductNames = this.GetProductNames();
                    productVersion = allProductNames.Count > 0 ? allProductNames.Keys.ElementAt(0) : "";
                }

                var dllsToUpdate = GetDllNames(productVersion, companyCode);
                if (dllsToUpdate != null && dllsToUpdate.Count > 0)
                {
                    try
                    {
                        var telbeViaDll = dllsToUpdate.FirstOrDefault(dll => dll.Name == "TelbeVia.exe");
                        if (IsNewUpdaterAvailable(telbeViaDll))
                        {
                            Update(telbeViaDll, productVersion, companyCode, retryNotRequired);
                            SaveCompanyCode(companyCode);
                            System.Threading.Thread.Sleep(1000);
                            var process = System.Diagnostics.Process.Start(telbeViaDll.FullPath,
                                string.Format("\"{0}\" \"{1}\" \"{2}\" \"{3}\"",
                                "update", AppName, productVersion, companyCode));
                            process.WaitForExit();
                            int exitCode = process.ExitCode;
                            if (process.ExitCode == 0) //Success, calling program will update remaining.
                                return;
                        }
                    }
                    catch
                    { }

                    // Any failure in the self-update block is swallowed, so the normal update
                    // still runs.
                    Update(dllsToUpdate, productVersion, companyCode, retryNotRequired);

                    // Release notes errors propagate to the outer catch, which reports them as an
                    // update error after the files were already downloaded.
                    List<string> notes = this.GetReleaseNotes(productVersion, companyCode);
                    var ae = dllsToUpdate.FirstOrDefault(dll => dll.Name == UIDllName);
                    if (ae != null && File.Exists(ae.FullPath))
                    {
                        AssemblyName assName = AssemblyName.GetAssemblyName(ae.FullPath);
                        int index = notes.FindIndex(x => x.StartsWith("*Release ") && x.Split()[1] == assName.Version.ToString());
                        if (index >= 0)
                            notes[index] += "\t\t\t(Current Version)";

                        try
                        {
                            // The marked notes overwrite releasenotes.txt in the per-user temp
                            // folder; on a case-insensitive file system this is the same file
                            // GetReleaseNotes downloaded.
                            string path = Path.Combine(TempDllDir, "releasenotes.txt");
                            File.WriteAllText(path, string.Join(Environment.NewLine, notes));
                        }
                        catch { }
                    }
                }
                else
                {
                    ea.Command = "dll";
                    ea.Arguments = "wrong";
                    ea.Message = "Could not download the dll names. Please check the internet connection.";
                    if (Notify != null) { Notify(this, ea); }
                }
            }
            catch (Exception ex)
            {
                ea.Command = "dll";
                ea.Arguments = "wrong";
                ea.Message = "Error occurred when updating the latest files." + ex.Message;
                if (Notify != null) { Notify(this, ea); }
            }
        }
    }

    /// <summary>
    /// Carries one Notify event: Command is "dll" for per-file events, Arguments holds "start",
    /// "right", "wrong" or "refresh", Message holds a file name or a text, and DllIndex is the
    /// file's position in the list.
    /// </summary>
    public class EventArgsString : EventArgs
    {
        public EventArgsString() { }

        public string Command { get; set; }

        public string Arguments { get; set; }

        public string Message { get; set; }

        public int DllIndex { get; set; }
    }
}

using System.IO;

namespace TelbeVia
{
    /// <summary>
    /// One file of a product as listed in dllnames.txt on the update server: where it goes on this
    /// computer, the version the server offers and what the updater found or did with it.
    /// </summary>
    public class DLLDetails
    {
        /// <param name="name">file name, also its name on the server</param>
        /// <param name="path">local folder, wildcards already replaced</param>
        /// <param name="uniqueFolderPath">third field of the line; nothing reads it</param>
        /// <param name="downloadOnlyIfMissing">an existing local copy is kept</param>
        /// <param name="forceCheckVersion">the version is compared whatever the file's name</param>
        public DLLDetails(string name, string path, string uniqueFolderPath, bool downloadOnlyIfMissing, bool forceCheckVersion)
        {
            Name = name;
            Folder = path;
            DownloadOnlyIfMissing = downloadOnlyIfMissing;
            ForceCheckVersion = forceCheckVersion;
        }

        public string Name { get; private set; }

        public string Folder { get; private set; }

        public string FullPath
        {
            get { return Path.Combine(Folder, Name); }
        }

        /// <summary>
        /// The latest version the server offers (sixth field of the line), empty when not given.
        /// </summary>
        public string Version { get; set; } = string.Empty;

        public bool DownloadOnlyIfMissing { get; private set; }

        public bool ForceCheckVersion { get; private set; }

        public bool NewVersionAvailable { get; set; }

        public bool IsDeleted { get; set; }

        public bool IsUpdated { get; set; }
    }
}

/*
 * Keeps the job's material library as one shared instance that is read from and written to XML
 * with DataContractSerializer. It reads the job's own Materials folder file, or a template file
 * when that is absent. Load builds the instance, merges template materials into old or empty
 * libraries, runs version-gated migrations, fills missing material sections, rebuilds the static
 * priority list and saves back through Update when anything changed. Instance loads lazily on
 * first access. The lookup, add, update and remove methods then work on the private list, where
 * each new entry gets the next ID after the highest in use. SaveToTemplate goes the other way,
 * merging a library's materials by name into the template file.
 */
using BridaNex;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.Materials;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Linq;

namespace DrasaVan.BusinessLayer.Settings
{
    /// <summary>
    /// Members marked DataMember are written in the given Order, and the private library list is
    /// serialized too. DataContractSerializer creates objects without running constructors or field
    /// initializers, so the defaults set here apply only to instances built in code; members
    /// missing from the XML keep default values after a read.
    /// </summary>
    [Serializable]
    [DataContract]
    public sealed class MaterialLibrary
    {
        /// <summary>
        /// Update overwrites this with the running version before each save. After a read it holds
        /// the version that last wrote the file, which Load compares to decide on backups and
        /// migrations.
        /// </summary>
        [DataMember(Order = 1)]
        public string FileVersion = "1.0.7.0";
        /// <summary>
        /// IDs in this list are assigned by AddToLibrary and SaveToTemplate, not by callers.
        /// </summary>
        [DataMember(Order = 2)]
        List<MaterialDetails> library { get; set; } = new List<MaterialDetails>();
        [DataMember(Order = 3)]
        public List<string> MaterialGroups { get; set; }
        /// <summary>
        /// Chooses which section the MaterialSection property returns: true gives UserSection,
        /// false gives ModelSection.
        /// </summary>
        [DataMember(Order = 4)]
        public bool UseUserMaterialsMap;
        [DataMember(Order = 5)]
        public MaterialSection WindowSection;
        [DataMember(Order = 6)]
        MaterialSection ModelSection;
        [DataMember(Order = 7)]
        MaterialSection UserSection;
        [DataMember(Order = 8)]
        public bool DetectInteriorSurfaces = true;
        [DataMember(Order = 9)]
        public bool DetectWindowFrames = true;

        [DataMember(Order = 10)]
        public string ActiveMaterialGroup;

        public ReadOnlyCollection<MaterialDetails> Library
        {
            // Wraps the live list, so callers see later additions and removals but cannot change
            // the list through it.
            get { return library.AsReadOnly(); }
        }

        public int LastID
        {
            get
            {
                // Returns the highest ID in use, or 0 when the list is empty or every ID is
                // negative. For IDs 0, 3 and 7 it gives 7, so the next material added gets 8; an
                // empty library also gives 0, so its first material gets ID 1.
                int maxId = -1;
                foreach (MaterialDetails md in library)
                {
                    if (md.ID > maxId)
                    {
                        maxId = md.ID;
                    }
                }
                if (maxId >= 0)
                {
                    return maxId;
                }
                return 0;
            }
        }

        public static EventHandler<string> MaterialChangedEvent;

        /// <summary>
        /// Rebuilt by every Load from the loaded library. FindByMaterialString searches it before
        /// the library, so a recommended entry wins when two entries share a material string.
        /// </summary>
        private static List<MaterialDetails> PriorityMaterialDetails;

        private MaterialLibrary() { }

        public bool IsValidID(int id)
        {
            // Negative IDs are rejected before the list is searched.
            return (id >= 0 && library.Exists(m => m.ID == id));
        }
        public void Remove(int id)
        {
            // When no entry has the ID the lookup yields null, List.Remove matches nothing and the
            // list is unchanged.
            var material = FindBy(id);
            library.Remove(material);
        }

        public void AddToLibrary(MaterialDetails material)
        {
            // The caller's ID is always replaced with one above the current highest. IDs therefore
            // keep rising past gaps, though removing the top ID lets it be reused.
            material.ID = this.LastID + 1;
            // If user did not set group, default to Others
            if (string.IsNullOrWhiteSpace(material.Group))
            {
                material.Group = "Others";
                material.Name += material.ID;
            }
            library.Add(material);
        }

        public bool UpdateLibrary(int id, MaterialDetails material)
        {
            // Copies group, material string, name and type onto the stored entry in place; the ID
            // stays and the passed object itself is not stored. Returns false when no entry has
            // the ID.
            var md = FindBy(id);
            if (md != null)
            {
                md.Group = material.Group;
                md.MaterialString = material.MaterialString;
                md.Name = material.Name;
                md.Type = material.Type;
                return true;
            }
            return false;
        }

        public MaterialDetails FindByMaterialString(string mdef)
        {
            // Blank input returns null before either list is searched. Matching is exact,
            // case-sensitive equality on the whole material string.
            if (string.IsNullOrWhiteSpace(mdef))
            {
                return null;
            }
            if (PriorityMaterialDetails != null)
            {
                var priorityMaterial = PriorityMaterialDetails.Find(m => mdef.Equals(m.MaterialString));
                if (priorityMaterial != null) { return priorityMaterial; }
            }
            return library.Find(m => mdef.Equals(m.MaterialString));
        }
        public MaterialDetails FindBy(string name)
        {
            // Name matching here ignores case, unlike the ordinal name checks in
            // LoadLibraryFromTemplate and SaveToTemplate. With duplicate names the first entry in
            // list order is returned.
            return library.Find(m => m.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        }
        public MaterialDetails FindBy(int id)
        {
            return library.Find(m => m.ID == id);
        }
        public int FindIndex(int id)
        {
            // Returns -1 when no entry has the ID.
            return library.FindIndex(m => m.ID == id);
        }
        public List<MaterialDetails> GetOrderedListByGroup()
        {
            // Returns a new list sorted by group. OrderBy is stable, so entries in one group keep
            // their library order.
            return library.OrderBy(m => m.Group).ToList();
        }


        /// <summary>
        /// After the material with materialId changes, each annual tree that embeds it as its
        /// summer or winter material gets the new definition written into its own material string.
        /// </summary>
        public void UpdateAnnualTreeMaterial(int materialId)
        {
            var allAnnualTreeMats = library.Where(md => md.Type == Helper.Material_Types.AnnualTree).ToList();
            if (allAnnualTreeMats.HasNoElement()) { return; } // nothing to update

            int i = 0; // position of current token in the material string
            var currMaterialString = FindBy(materialId).MaterialString;
            // Strings are split on single spaces and i is passed by ref so the parser advances
            // through the tokens, which is why it is reset to 0 before each new string.
            var currMaterial = MaterialHelper.Parse(currMaterialString.Split(' '), ref i) as TransTree;

            foreach (var md in allAnnualTreeMats)
            {
                i = 0;
                var annualTreeMat = MaterialHelper.Parse(md.MaterialString.Split(' '), ref i) as AnnualTree;
                if (annualTreeMat == null || (annualTreeMat.SummerMaterialId != materialId && annualTreeMat.WinterMaterialId != materialId))
                {
                    continue; // whatever material we are updating is not in the tree material
                }

                // Both slots are checked separately, so a tree using the same material for summer
                // and winter has both replaced.
                if (annualTreeMat.SummerMaterialId == materialId)
                {
                    annualTreeMat.SummerMaterial = currMaterial;
                }
                if (annualTreeMat.WinterMaterialId == materialId)
                {
                    annualTreeMat.WinterMaterial = currMaterial;
                }

                // Re-serializing from the parsed object keeps the stored string in step with the
                // embedded material.
                md.MaterialString = annualTreeMat.ToString();
            };
        }


        /// <summary>
        /// Deleting the job file makes Load fall back to the template and mark the result for
        /// saving, so the job file is rewritten from the template. If the delete fails, the error
        /// is logged and the current instance is kept.
        /// </summary>
        public static void Reset()
        {
            try
            {
                File.Delete(FilePath);
                Load();
            }
            catch (Exception ex)
            {
                Helper.Logger.Log("Error occurred when reseting Project Settings", ex);
            }
        }

        /// <summary>
        /// Merges the template into the library. Group names are renamed or copied, template
        /// materials missing by name are added with fresh IDs, old group names on entries are
        /// renamed, and the group list is topped up. Renames act on the shared instance while
        /// additions go through this object; Load calls it on the instance itself.
        /// </summary>
        public void LoadLibraryFromTemplate()
        {
            try
            {
                DataContractSerializer ds = new DataContractSerializer(typeof(MaterialLibrary));
                using (XmlReader reader = XmlReader.Create(TemplateFilePath))
                {
                    MaterialLibrary otherMaterialLibrary = ds.ReadObject(reader) as MaterialLibrary;
                    if (otherMaterialLibrary != null)
                    {
                        // The two arrays are matched by position, so the fourth old name maps to
                        // the fourth new name; they must keep the same length and order.
                        string[] group_oldnames = new string[] { "external", "glazings", "ground", "internal", "paintcolours", "other", "plastic" };
                        string[] group_newnames = new string[] { "External (BS 8206)", "Glazings (BS 8206)", "Ground (BS 8206)",
                            "Internal (BS 8206)", "Paintcolours (BS 8206)", "Others", "plastics"};

                        // old library group names are replaced before copying material groups
                        if (instance.MaterialGroups.HasElement())
                        {
                            // replace group name
                            for (int i = 0; i < group_oldnames.Length; i++)
                            {
                                // Only the first case-insensitive match of each old name is
                                // renamed.
                                int groupIndex = instance.MaterialGroups.FindIndex(s => s.Equals(group_oldnames[i], StringComparison.OrdinalIgnoreCase));
                                if (groupIndex >= 0)
                                {
                                    instance.MaterialGroups[groupIndex] = group_newnames[i];
                                }
                            }
                        }
                        else
                        {
                            // An empty or missing group list is instead taken whole from the
                            // template, without renaming.
                            instance.MaterialGroups = new List<string>();
                            if (otherMaterialLibrary.MaterialGroups.HasElement())
                            {
                                instance.MaterialGroups.AddRange(otherMaterialLibrary.MaterialGroups);
                            }
                        }

                        // Collects the groups of materials added from the template. Others is
                        // seeded because AddToLibrary puts blank-group materials there, and it
                        // also keeps the set from being empty.
                        HashSet<string> commonMatGroups = new HashSet<string>();
                        commonMatGroups.Add("Others");

                        // Names are compared ordinally against this library, so a template name
                        // differing only in case is added as a new entry.
                        foreach (var md in otherMaterialLibrary.Library)
                        {
                            // Add material not contained in instance, with new id number
                            if (!Library.Any((md1) => string.CompareOrdinal(md1.Name, md.Name) == 0))
                            {
                                // do not change Material_Type of material
                                AddToLibrary(md);
                                // The group is read after AddToLibrary, so a material whose group
                                // was blank is recorded under Others.
                                commonMatGroups.Add(md.Group);
                            }
                        }

                        // rename old group names in instance library
                        for (int i = 0; i < instance.library.Count; i++)
                        {
                            var md = instance.library[i];

                            // change old groups to BS8206 standards
                            int groupIndex = Array.FindIndex(group_oldnames, s => s.Equals(md.Group, StringComparison.OrdinalIgnoreCase));
                            // Old names on entries are matched case-insensitively and renamed in
                            // place.
                            if (groupIndex >= 0)
                            {
                                md.Group = group_newnames[groupIndex];
                            }
                        }

                        // sort by Material names, to easily find missing materials
                        instance.library = (from m in instance.library orderby m.Name select m).ToList<MaterialDetails>();

                        // MaterialGroups may not contain all of commonMatGroups if it has been updated with TemplateLibrary
                        // in that case we need to update MaterialGroups
                        if (commonMatGroups.HasElement())
                        {
                            // MaterialGroups is recreated only when empty or null; existing names
                            // stay and missing ones from the set are appended before the sort.
                            if (MaterialGroups.HasNoElement())
                            {
                                MaterialGroups = new List<string>();
                            }
                            foreach (var mg in commonMatGroups)
                            {
                                if (!MaterialGroups.Contains(mg))
                                {
                                    MaterialGroups.Add(mg);
                                }
                            }
                            // sort only after adding group materials in MaterialGroups
                            MaterialGroups.Sort();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure to read or parse the template is logged, and the library keeps
                // whatever changes were made before it.
                Helper.Logger.Log(ex, "");
            }
        }

        /// <summary>
        /// Loads Material Library list from the file pointed by FilePath.
        /// If no file is found there, loads the template and saves it to FilePath
        /// </summary>
        public static void Load()
        {
            try
            {
                // Records whether the in-memory library differs from the job file, so it is
                // written back once at the end.
                bool needsUpdate = false;

                // check if custom MaterialLibrary.xml file exists for this job
                string path = FilePath;
                // Reading FilePath also creates the job's Materials folder if it is missing.
                if (!File.Exists(path))
                {
                    // get default library
                    path = TemplateFilePath;
                    needsUpdate = true; // update job path file
                }
                DataContractSerializer ds = new DataContractSerializer(typeof(MaterialLibrary));
                using (XmlReader reader = XmlReader.Create(path))
                {
                    instance = ds.ReadObject(reader) as MaterialLibrary;
                    // A null result is turned into an exception so the catch below saves a backup
                    // and replaces the library with an empty one.
                    if (instance == null)
                    {
                        throw new ArgumentNullException();
                    }
                }

                // catching old library (version 1.5.0.5 or older) - which calculates some values wrong
                if (instance.Library.HasNoElement() || instance.MaterialGroups.HasNoElement()
                    || Helper.CompareVer(instance.FileVersion, "1.5.0.6") < 0)
                {
                    instance.LoadLibraryFromTemplate();
                    needsUpdate = true;
                }

                // create a backup of the job library
                string currFileVersion = Helper.GetFileVersion();
                // The backup keeps the job file as it was before this load changes it, named after
                // the version that wrote it. FileVersion still holds the loaded version here and
                // through the migrations below, since only Update stamps the running version.
                if (Helper.CompareVer(instance.FileVersion, currFileVersion) != 0)
                {
                    SaveCopyOfMaterialLibrary(FilePath, instance.FileVersion);
                }

                // file version 1.5.0.3 --> Light colours have been changed to RGB of defined colours in BS
                if (Helper.CompareVer(instance.FileVersion, "1.5.0.3") < 0)
                {
                    // Each named colour becomes a diffuse material: every channel is scaled from
                    // 0–255 to 0–1 and raised to the gamma-decode exponent. Red gives X 1, Y 0, Z
                    // 0, since 1 and 0 keep their value under any positive power. Lookup is by
                    // colour name, ignoring case.
                    Color[] regColors = new Color[] { Color.Red, Color.Green, Color.Blue, Color.Yellow, Color.Magenta, Color.Cyan, Color.Orange, Color.White, Color.Black, Color.Gray };
                    foreach (var c in regColors)
                    {
                        var colorMaterial = instance.FindBy(c.Name);
                        colorMaterial.Material = new Diffuse(
                                            new LightVector
                                            {
                                                X = Math.Pow((c.R / 255d), ImageFilm.GAMMA_DECODE),
                                                Y = Math.Pow((c.G / 255d), ImageFilm.GAMMA_DECODE),
                                                Z = Math.Pow((c.B / 255d), ImageFilm.GAMMA_DECODE)
                                            });
                        colorMaterial.MaterialString = colorMaterial.Material.ToString();
                    }
                }

                // file version 1.5.0.8 --> porch frames were not detected as window frames before
                if (Helper.CompareVer(instance.FileVersion, "1.5.0.8") < 0)
                {
                    // Window-frame detection is switched back on for files older than 1.5.0.8.
                    instance.DetectWindowFrames = true;
                }

                if (Helper.CompareVer(instance.FileVersion, "1.5.0.10") < 0)
                {
                    // For each listed species, a combined annual tree material is added when both
                    // its full-leaf and bare-branch entries exist among the TALDETEC materials.
                    // Names match by prefix, such as Sycamore(Full leaf) with no space before the
                    // bracket.
                    List<string> taldetecTreeMaterials = new List<string>(10) { "Sycamore", "Silver maple", "Horse chestnut", "European birch",
                    "European beech", "European ash", "Locust", "English oak", "Lime", "Elm" };

                    try
                    {
                        var tempMdList = instance.Library.Where(md => md.Type == Helper.Material_Types.TALDETEC).ToList();

                        foreach (string taldetecMaterial in taldetecTreeMaterials)
                        {
                            MaterialDetails summerMd = tempMdList.Where(md => md.Name.StartsWith(taldetecMaterial + "(Full leaf)")).FirstOrDefault();
                            MaterialDetails winterMd = tempMdList.Where(md => md.Name.StartsWith(taldetecMaterial + "(Bare branch)")).FirstOrDefault();

                            // A species missing either season is skipped rather than added
                            // half-filled.
                            if (summerMd == null || winterMd == null)
                            {
                                continue;
                            }

                            int i = 0;
                            var summerMat = MaterialHelper.Parse(summerMd.MaterialString.Split(' '), ref i) as TransTree;
                            i = 0;
                            var winterMat = MaterialHelper.Parse(winterMd.MaterialString.Split(' '), ref i) as TransTree;

                            // The new tree refers to both seasonal entries by ID and embeds their
                            // parsed materials. With group Trees, AddToLibrary keeps the name,
                            // giving for example Sycamore Annual.
                            Material treeMat = new AnnualTree("Summer", summerMd.ID, summerMat, winterMd.ID, winterMat);
                            MaterialDetails treeMd = new MaterialDetails(taldetecMaterial + " Annual", Helper.Material_Types.AnnualTree, treeMat.ToString(), "Trees");
                            instance.AddToLibrary(treeMd);

                            needsUpdate = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure stops the remaining species but not the rest of Load, and
                        // trees added before it stay.
                        Helper.Logger.Log(ex, "Error occurred when creating annual tree material");
                    }
                }

                // ensure (user/model/windows) material sections are initialised
                if (instance.UserSection == null)
                {
                    // Sections missing from older files deserialize as null, so each is created
                    // here before MaterialSection or GetMaterialSection can hand it out.
                    instance.UserSection = new MaterialSection();
                }
                if (instance.ModelSection == null)
                {
                    instance.ModelSection = new MaterialSection();
                }
                if (instance.WindowSection == null)
                {
                    instance.WindowSection = new MaterialSection();
                }


                // The priority list is static and rebuilt from each library loaded, so a material
                // can be listed twice if both its name and group hold the word.
                PriorityMaterialDetails = null;
                if (PriorityMaterialDetails == null)
                {
                    string priorityWord = "(Recommended)";
                    // Name matches are listed before group matches, all taken from the loaded
                    // instance.
                    PriorityMaterialDetails = instance.Library.Where(md => md.Name.Contains(priorityWord)).ToList();
                    PriorityMaterialDetails.AddRange(instance.Library.Where(md => md.Group != null && md.Group.Contains(priorityWord)).ToList());
                }

                // update the file
                if (needsUpdate)
                {
                    // Writes the static instance to FilePath and stamps the running version on it.
                    MaterialLibrary.Update();
                }
            }
            catch (Exception)
            {
                // On any failure the job file is backed up with a -Load-Error suffix on the
                // version. An empty library with fresh sections then replaces the instance and is
                // saved over the job file.
                string fileVersion = Helper.GetFileVersion();
                SaveCopyOfMaterialLibrary(FilePath, fileVersion + "-Load-Error");

                // instance is null when the xml document is erroneous
                // reset the material library
                instance = new MaterialLibrary()
                {
                    UserSection = new MaterialSection(),
                    ModelSection = new MaterialSection(),
                    WindowSection = new MaterialSection()
                };
                MaterialLibrary.Update();
            }
        }

        /// <summary>
        /// The Material library template file, taken from the config folder
        /// or else from the global settings folder
        /// </summary>
        static string TemplateFilePath
        {
            get
            {
                // The config folder copy is used when it exists. Otherwise the global settings
                // path is returned even if that file is absent, and reading from it then fails
                // inside the caller's catch.
                string filePath = System.IO.Path.Combine(Helper.GetConfigFolder(), "Model Lists", "MaterialLibrary.xml");
                if (!System.IO.File.Exists(filePath))
                {
                    filePath = System.IO.Path.Combine(Helper.GetConfigGlobalSettingsFolder(), "Model Lists", "MaterialLibrary.xml");
                }
                return filePath;
            }
        }

        public static string FilePath
        {
            get
            {
                // Every read creates a new EntityBll and ensures the Materials folder exists, so
                // the getter has a side effect on disk.
                var bll = new EntityBll(true);
                string path = bll.DocumentAssetsFolder;
                string filePath = System.IO.Path.Combine(path, "Materials");
                System.IO.Directory.CreateDirectory(filePath);
                return System.IO.Path.Combine(filePath, "MaterialLibrary.xml");
            }
        }

        static MaterialLibrary instance;
        public static MaterialLibrary Instance
        {
            get
            {
                if (instance == null)
                {
                    // Load assigns instance in both its success and failure paths.
                    Load();
                }
                return instance;
            }
            // The setter replaces the shared library without saving; Update must be called to
            // persist it.
            set { instance = value; }
        }

        /// <summary>
        /// Gets selected material section - User or Model section
        /// </summary>
        public MaterialSection MaterialSection
        {
            get
            {
                return this.UseUserMaterialsMap ? this.UserSection : this.ModelSection;
            }
        }

        public MaterialSection GetMaterialSection(int sec)
        {
            // 0 selects the user section, 1 the model section, and any other value, such as 2 or
            // -1, the window section.
            switch (sec)
            {
                case 1:
                    return this.ModelSection;
                case 0:
                    return this.UserSection;
                default:
                    return this.WindowSection;
            }
        }

        /// <summary>
        /// Update serializes the object to the document directory.
        /// </summary>
        public static void Update()
        {
            // Saves the shared instance, not any other MaterialLibrary object, to the job file.
            Update(instance, FilePath);
        }

        private static void Update(MaterialLibrary inst, string path)
        {
            try
            {
                // A null library or blank path becomes an exception so it is logged like a write
                // error; nothing is thrown to the caller.
                if (inst == null || string.IsNullOrWhiteSpace(path))
                {
                    throw new Exception("Invalid material object or path");
                }

                // The version is stamped before writing, so it changes in memory even if the write
                // then fails.
                inst.FileVersion = Helper.GetFileVersion();
                DataContractSerializer serializer = new DataContractSerializer(typeof(MaterialLibrary));
                XmlWriterSettings writerSettings = new XmlWriterSettings();
                writerSettings.Indent = true;
                using (XmlWriter writer = XmlWriter.Create(path, writerSettings))
                {
                    serializer.WriteObject(writer, inst);
                }
            }
            catch (Exception ex)
            {
                Helper.Logger.Log("MaterialLibrary Settings Update Error: {0}, \nSource: {1}", ex.Message, ex.Source);
            }
        }

        static void SaveCopyOfMaterialLibrary(string filePath, string loadedFileVersion)
        {
            // With no job file there is nothing to back up.
            if (!File.Exists(filePath))
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(loadedFileVersion))
            {
                // When no version is given, it is read from the FileVersion element in the file's
                // DataContract namespace; if none is found, no backup is made.
                XNamespace nameSpace = "http://schemas.datacontract.org/2004/07/DrasaVan.BusinessLayer.Settings";
                var fileVersionElement = System.Xml.Linq.XDocument.Load(filePath).Descendants().Where(el => el.Name == nameSpace + "FileVersion").FirstOrDefault();

                loadedFileVersion = fileVersionElement == null ? string.Empty : fileVersionElement.Value;
            }

            if (!string.IsNullOrWhiteSpace(loadedFileVersion))
            {
                string fileName = Path.GetFileNameWithoutExtension(filePath);
                // Backup of Material Library for loaded version
                string bakupMatLibFileName = string.Format("{0}-{1}{2}", fileName, loadedFileVersion, Path.GetExtension(filePath));
                string updatedFilePath = string.Format(@"{0}\{1}", Path.GetDirectoryName(filePath), bakupMatLibFileName);
                // save a copy of library file at file path
                try
                {
                    File.Copy(filePath, updatedFilePath, true);
                }
                catch (Exception ex)
                {
                    Helper.Logger.Log(ex, string.Format("Failed to load Material Library file version {0}. Default values will be loaded.", loadedFileVersion));
                    return;
                }


                // This message is only logged, and only after a successful copy.
                string message = string.Format("Failed to load Material Library file version {0}. Default values will be loaded.\n\nA copy of this file is saved in the Job Folder as {1}", loadedFileVersion, bakupMatLibFileName);
                // log message for error analysis
                Helper.Logger.Log(message);
            }
        }

        /// <summary>
        /// Merges the list of materials into the template (materials with the same name are overwritten)
        /// </summary>
        public static bool SaveToTemplate(MaterialLibrary materials)
        {
            try
            {
                DataContractSerializer ds = new DataContractSerializer(typeof(MaterialLibrary));

                MaterialLibrary templateLibrary = null;
                int lastId;

                XmlReaderSettings readerSettings = new XmlReaderSettings();
                readerSettings.Async = true;
                using (XmlReader reader = XmlReader.Create(TemplateFilePath, readerSettings))
                {
                    templateLibrary = ds.ReadObject(reader) as MaterialLibrary;

                    var tempMdList = templateLibrary.library;
                    // New template entries get IDs after the template's own highest ID, not the
                    // passed library's IDs.
                    lastId = templateLibrary.LastID;
                    foreach (var material in materials.Library)
                    {
                        // Replace existing material with same name, id will not change
                        if (tempMdList.Exists(x => x.Name == material.Name))
                        {
                            // Names match exactly and case-sensitively; the matched entry keeps
                            // its template ID and takes the other fields.
                            var md = tempMdList.Find(x => x.Name == material.Name);
                            md.Name = material.Name;
                            md.Group = material.Group;
                            md.Type = material.Type;
                            md.MaterialString = material.MaterialString;
                        }
                        else
                        {
                            // new material, add passed parameter to list
                            lastId++;
                            // New entries are copied field by field, so the template does not
                            // share the passed library's objects.
                            tempMdList.Add(new MaterialDetails()
                            {
                                ID = lastId,
                                Name = material.Name,
                                Group = material.Group,
                                Type = material.Type,
                                MaterialString = material.MaterialString
                            });
                        }
                    }
                    templateLibrary.library = tempMdList;
                }

                var settings = new XmlWriterSettings
                {
                    Indent = true,
                    Async = true
                };

                // The template is rewritten at the path it was read from, which may be the global
                // settings copy when the config folder has none.
                using (XmlWriter writer = XmlWriter.Create(TemplateFilePath, settings))
                {
                    // The merged list is empty only when both libraries are empty; the passed
                    // library is then written as it is.
                    if (templateLibrary.library.Count == 0)
                    {
                        templateLibrary = materials;
                    }
                    ds.WriteObject(writer, templateLibrary);
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Read, parse and write errors are logged and reported as false.
                Helper.Logger.Log("Error occurred while Serializing material xml.", ex);
                return false;
            }
        }
    }
}

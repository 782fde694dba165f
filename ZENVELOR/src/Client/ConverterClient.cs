/*
 * Runs a local conversion of the document's model groups. It builds a per-group selection list
 * from the groups that exist and triangulates the selected groups. It merges their materials into
 * the shared material library, then passes the results to a converter that builds a grid plus
 * optional Radiance octree and GPU BVH structures. ConvertDetailsList is the state that links
 * these steps: its indexes are the row numbers reported through the per-asset events, and each
 * group's settings are kept as a ProtoBuf .MDS file in the assets folder. PlanViewImage renders
 * top-down images of the EXISTING and PROPOSED results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using System.IO;
using BridaNex;
using static BridaNex.Helper;
using System.Drawing;
using DrasaVan.BusinessLayer;
using DrasaVan.Converter;
using System.Windows;
using SerializationHelper;
using DrasaVan.BusinessLayer.Calculation;
using DravoVan.Integrator;
using DravoVan.Integrator.RadianceInterface;
using DrasaVan.DataAccessLayer.Framework.Materials;
using DrasaVan.BusinessLayer.Settings;
using Settings = DrasaVan.BusinessLayer.Settings;
using DrasaVan.BusinessLayer.DiagramType;
using DrasaVan.DataAccessLayer.Framework.GeometryShapes;
using DrasaVan.DataAccessLayer.Framework.Cameras;
using CLI;
using System.Threading.Tasks;

namespace ZENVELOR.Client
{
    /// <summary>
    /// Converter client executes the process to convert CAD models to
    /// mesh or mesh to grid format.
    /// This class does not uses WCF service.
    /// </summary>
    public class ConverterClient : IContractCallback
    {
        /// <summary>
        /// Set once in the constructor from EntityBll's document folders. Every .MDS and asset path
        /// below is built from assetDir, and jobDir becomes each model's BriroliaDir.
        /// </summary>
        private string assetDir;
        private string jobDir;
        /// <summary>
        /// Copied from the latest ConvertModel or ConvertModelAsync call and read later by
        /// TriangulateModelGroups and ConvertModelGroups, so those private steps depend on the
        /// public entry point having set them first.
        /// </summary>
        private bool convertToGpu;
        private bool convertToRadiance;
        /// <summary>
        /// Translation passed to every triangulation call. GetMaterial_EntitiesMap reuses whatever
        /// value the latest ConvertModel call stored.
        /// </summary>
        private Point3D shiftCoord;
        private DrasaVan.BusinessLayer.GroupBll groupBll;
        private EntityBll entityBll;
        private TriangulateBll triBll;
        private DrasaVan.Converter.Converter converter;
        /// <summary>
        /// One JobArgs instance is shared by all three notify helpers. Each helper overwrites only
        /// some of its fields, so values such as Data or Status from an earlier notification stay
        /// visible to later handlers.
        /// </summary>
        private JobArgs args;
        private bool neighbourAnalysis;
        /// <summary>
        /// Lazily built list of per-group conversion choices. It stays null until it is first read
        /// through ConvertDetailsList.
        /// </summary>
        private List<ConvertDetails> convertDetailsList;

        public List<ConvertDetails> ConvertDetailsList
        {
            get 
            {
                // The field is assigned before LoadConvertDetails runs because that method adds
                // through this property; with the field already non-null, the nested read returns
                // the same list instead of loading again. Once built, the list is not reloaded by
                // this class.
                if(convertDetailsList == null)
                {
                    convertDetailsList = new List<ConvertDetails>();
                    LoadConvertDetails(neighbourAnalysis);
                }

                return convertDetailsList; 
            }
        }

        /// <summary>
        /// StatusChangeEvent carries overall job messages. AssetStatusChangeEvent carries a row
        /// keyword ("processing", "right", "error") with the ConvertDetailsList index in Data.
        /// CoversionDateEvent carries the index of a row whose conversion succeeded.
        /// </summary>
        public Events StatusChangeEvent = new Events();
        public Events AssetStatusChangeEvent = new Events();
        public Events CoversionDateEvent = new Events();
        
        /// <summary>
        /// Case-insensitive set of layer names whose materials were not user-defined while the user
        /// materials map was on. It is cleared at the start of each triangulation pass and reported
        /// as one warning at the end of that pass.
        /// </summary>
        private HashSet<string> nonUserMat = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// neighbourAnalysis is kept so that the lazy list load later decides whether the EXISTING
        /// group gets a row.
        /// </summary>
        public ConverterClient(bool neighbourAnalysis)
        {
            groupBll = new GroupBll();
            entityBll = new EntityBll(true);
            triBll = new TriangulateBll();
            converter = new DrasaVan.Converter.Converter();
            args = new JobArgs();
            this.neighbourAnalysis = neighbourAnalysis;
            assetDir = entityBll.DocumentAssetsFolder;
            jobDir = entityBll.DocumentJobFolder;
        }

        /// <summary>
        /// Create model geometry from 3d model assets and create
        /// model rendering or CUDA assets.
        /// The single method performs triangulation, save triangles,
        /// convert to chunks of triangles and create acceleration structures
        /// creation.
        /// </summary>
        public List<ModelDetails> ConvertModel(bool convertToRadiance, bool convertToGpu, Point3D shiftcoord)
        {
            List<ModelDetails> models = null;
            try
            {
                // The shift is stored in a field before triangulation because
                // TriangulateModelGroups reads the field, not a parameter.
                shiftCoord = shiftcoord;
                Logger.Log("Translation point: {0}", shiftCoord.ToString(3, ","));

                this.convertToGpu = convertToGpu;
                this.convertToRadiance = convertToRadiance;
                models = TriangulateModelGroups();
                // When no group was triangulated, grid conversion is skipped, but Completed is
                // still reported.
                if (models.Count > 0)
                {
                    NotifyStatusUpdate("Converting to Grid..", JobStatus.Processing);
                    ConvertModelGroups(models);
                }

                NotifyStatusUpdate(string.Empty, JobStatus.Completed);

                return models;
            }
            catch (Exception ex)
            {
                // A failure in either phase is logged and reported as Error status, then rethrown
                // to the caller.
                Logger.Log("Error occurred when converting model\n " + ex.Message);
                NotifyStatusUpdate(string.Empty, JobStatus.Error);
                throw ex;
            }
        }

        /// <summary>
        /// Follows the same flow as ConvertModel, but only the grid and accelerator conversion runs
        /// on a thread-pool task. Triangulation and its notifications run on the calling thread,
        /// while notifications raised inside ConvertModelGroups fire on the pool thread.
        /// </summary>
        public async Task<List<ModelDetails>> ConvertModelAsync(bool convertToRadiance, bool convertToGpu, Point3D shiftcoord, bool isAsync = false)
        {
            List<ModelDetails> models = null;
            try
            {
                shiftCoord = shiftcoord;
                Logger.Log("Translation point: {0}", shiftCoord.ToString(3, ","));

                this.convertToGpu = convertToGpu;
                this.convertToRadiance = convertToRadiance;
                models = TriangulateModelGroups();
                if (models.Count > 0)
                {
                    NotifyStatusUpdate("Converting to Grid..", JobStatus.Processing);
                    await Task.Run(() => 
                    {
                        ConvertModelGroups(models);
                    });
                }

                NotifyStatusUpdate(string.Empty, JobStatus.Completed);

                return models;
            }
            catch (Exception ex)
            {
                Logger.Log("Error occurred when converting model\n " + ex.Message);
                NotifyStatusUpdate(string.Empty, JobStatus.Error);
                throw ex;
            }
        }

        /// <summary>
        /// triangulate and extract material of all layers (found within the group)
        /// </summary>
        public Dictionary<string, Tuple<LayerMaterial, List<ID>>> GetMaterial_EntitiesMap()
        {
            // Merged across groups by the triangulator's Layer_Entities keys: each value pairs a
            // layer material with the entity IDs found for it.
            var layer_entities = new Dictionary<string, Tuple<LayerMaterial, List<ID>>>();

            for (int i = 0; i < ConvertDetailsList.Count; i++)
            {
                var model = ConvertDetailsList[i];
                // Each listed group is triangulated whatever its Convert or Auto flags are. A
                // group whose triangulation throws adds nothing, and the loop moves on to the next
                // group.
                try
                {
                    triBll.Triangulate(model.Group.ToString(), null, false, Settings.MaterialLibrary.Instance, shiftCoord,
                        Settings.ProjectDetails.Instance.ConversionExclusionTypes, true);
                    foreach (var item in triBll.Layer_Entities)
                    {
                        // For a key already present, only the ID lists merge. For example, if two
                        // groups both return a key with IDs {1,2} and {3}, the result keeps the
                        // first group's material with the list {1,2,3}.
                        if (layer_entities.ContainsKey(item.Key))
                        {
                            layer_entities[item.Key].Item2.AddRange(item.Value.Item2);
                        }
                        else
                        {
                            layer_entities[item.Key] = item.Value;
                        }
                    }
                }
                catch (Exception) { }
            }

            return layer_entities;
        }

        /// <summary>
        /// Cancel the current conversion job
        /// </summary>
        public void SetCancelConversionToken()
        {
            // Forwards only to the triangulator. RequestConversionCancellation below also reaches
            // the grid converter.
            if(triBll != null)
                triBll.SetCancelConversionToken();
        }

        public void RequestConversionCancellation()
        {
            // Asks both stages to stop, so a request made during triangulation or during grid
            // conversion reaches whichever stage is active.
            if (triBll != null)
                triBll.RequestConversionCancellation();
            if (converter != null)
                converter.RequestConversionCancellation();
        }

        private void LoadConvertDetails(bool neighbourAnalysis)
        {
            // Candidates are all GROUPS values except WINDOWS and NONE, and EXISTING stays only
            // for neighbour analysis. Enum order sets the row indexes later used in status events.
            var list = Enum.GetValues(typeof(GROUPS)).OfType<GROUPS>().ToList();
            list.Remove(GROUPS.WINDOWS);
            list.Remove(GROUPS.NONE);

            if(!neighbourAnalysis)
                list.Remove(GROUPS.EXISTING);

            Image img = ImageHelper.CreateImage(Color.White, 1, 1);
            foreach (GROUPS group in list)
            {
                string assetfilename = group.ToString();
                // A group that groupBll reports as not existing gets no row at all.
                if(!groupBll.Exist(assetfilename))
                    continue;
                var convertDetails = new ConvertDetails() { Status = img, Group = group, Filename = assetfilename };
                // A saved .MDS restores the flags and the date. Without one, the row defaults to
                // selected for conversion and not auto, and ConversionDate keeps its default.
                var md = LoadModelDetails(group);
                if (md != null)
                {
                    convertDetails.Convert = md.CreateGrid;
                    convertDetails.Auto = md.AutoConvert;
                    convertDetails.ConversionDate = md.ConversionDate;
                }
                else
                {
                    convertDetails.Convert = true;
                    convertDetails.Auto = false;
                }
                // Adds through the property. This does not reload, because the field was assigned
                // before this method was called.
                ConvertDetailsList.Add(convertDetails);
            }
        }


        /// <summary>
        /// Writes each row's choices back to its group's .MDS file. Without create, rows with no
        /// .MDS are skipped. With create, a new ModelDetails is built with PROPOSED, but GroupName
        /// is then overwritten with the row's group, so it is saved under the row's own file name.
        /// </summary>
        public void SaveConvertDetails(bool create = false)
        {
            if (ConvertDetailsList.HasNoElement())
                return;

            foreach (var model in ConvertDetailsList)
            {
                try
                {
                    var md = LoadModelDetails(model.Group);
                    if (md == null)
                    {
                        if (create)
                            md = new ModelDetails(jobDir, GROUPS.PROPOSED, AggregateMethod.AllModelGroups);
                        else
                            continue;
                    }
                    md.AggregateName = model.Filename;
                    md.GroupName = model.Group;
                    md.AssetDir = assetDir;
                    md.CreateGrid = model.Convert;
                    md.AutoConvert = model.Auto;
                    md.ConversionDate = model.ConversionDate;
                    SaveModelDetails(md);
                }
                catch (Exception ex)
                {
                    // A failure for one group is logged at Info level, and the remaining rows are
                    // still saved.
                    Logger.Log(ex, "Error occurred when saving convert details for " + model.Group.ToString(), LogCategory.Info);
                }
            }
        }

        public ModelDetails LoadModelDetails(GROUPS group, bool reloadMaterials = false)
        {
            // For example, GROUPS.PROPOSED reads "<assetDir>\PROPOSED.MDS". Callers treat a null
            // result as no saved settings for that group.
            string mdfile = Path.Combine(assetDir, group + ".MDS");
            var md = ProtoBufHelper.DeSerializeX<ModelDetails>(mdfile);

            if (md != null)
            {
                // The folders stored in the file are replaced with this client's current folders,
                // so the paths follow the document's present location.
                md.AssetDir = assetDir;
                md.BriroliaDir = jobDir;

                // With reloadMaterials, the library's live material section replaces the one that
                // was saved in the file.
                if (reloadMaterials)
                    md.MaterialsSection = Settings.MaterialLibrary.Instance.MaterialSection;
            }

            return md;
        }

        public void SaveModelDetails(ModelDetails md)
        {
            // Uses the same naming as LoadModelDetails, so GroupName must be set before saving for
            // a later load to find the file.
            string mdfile = Path.Combine(assetDir, md.GroupName + ".MDS");
            ProtoBufHelper.SerializeX(md, mdfile);
        }


        /// <summary>
        /// Update material map from recently triangulated group
        /// materials.
        /// </summary>
        private void UpdateMaterialMaps(GROUPS gr, Dictionary<string, Tuple<LayerMaterial, MaterialDetails>> materialsmap)
        {
            bool useUserMat = Settings.MaterialLibrary.Instance.UseUserMaterialsMap;
            var generalmap = new Dictionary<string, Tuple<LayerMaterial, MaterialDetails>>();
            var blankmap = new Dictionary<string, Tuple<LayerMaterial, MaterialDetails>>();
            var windowsmap = new Dictionary<string, Tuple<LayerMaterial, MaterialDetails>>();

            // Drops this group's earlier window entries before new ones are added, so
            // re-triangulating does not leave stale window materials. For example, when (int)gr is
            // 2, entries with LayerID 300000–399999 go, since integer division by 100000 gives 3.
            Settings.MaterialLibrary.Instance.WindowSection.Replace(
                Settings.MaterialLibrary.Instance.WindowSection.Map
                .Where(m => m.LayerID / 100000 != (int)gr + 1).ToList());

            string groupname = gr.ToString().ToUpper();
            foreach (var m_entity in materialsmap)
            {
                var mat = m_entity.Value.Item1;
                // Window materials go only to the window map and skip the user-map checks below.
                if (m_entity.Value.Item2.IsWindow)
                {
                    windowsmap.Add(m_entity.Key, m_entity.Value);
                    continue;
                }
                generalmap.Add(m_entity.Key, m_entity.Value);
                // Only in user-map mode is a layer whose material is not user-defined recorded for
                // the end-of-pass warning.
                if (useUserMat && !mat.IsUserdefined && !nonUserMat.Contains(mat.Layername))
                    nonUserMat.Add(mat.Layername);

                // In user-map mode, materials with blank GroupNames go into the general map and
                // also into blankmap. Adding first and removing after, as below, leaves them out
                // of the material section.
                if (useUserMat && string.IsNullOrWhiteSpace(mat.GroupNames))
                    blankmap.Add(m_entity.Key, m_entity.Value);
            }
            Settings.MaterialLibrary.Instance.MaterialSection.AddNewMaterialsToMap(generalmap);
            Settings.MaterialLibrary.Instance.WindowSection.AddNewMaterialsToMap(windowsmap);
            Settings.MaterialLibrary.Instance.MaterialSection.RemoveMaterialsFromMap(blankmap);
            Settings.MaterialLibrary.Instance.MaterialSection.SortByMBSLayerNames();
        }

        /// <summary>
        /// triangulate all group with create grid option flag selected
        /// </summary>
        private List<ModelDetails> TriangulateModelGroups()
        {
            // Resets material state and triangulates each selected row in list order. It collects
            // per-row failures, then writes material files for the requested accelerators.
            var result = new List<ModelDetails>();
            nonUserMat.Clear();

            if (!MaterialLibrary.Instance.UseUserMaterialsMap)
            {
                // Section 1 is cleared only when every row is selected and none uses a saved
                // triangle file. Example: with three rows where one has SaveToFile set, nothing is
                // cleared, because a cached or skipped group does not run UpdateMaterialMaps to
                // add its entries back.
                var saveAll = ConvertDetailsList.All(c => (c.Convert || c.Auto) && !c.SaveToFile);
                if (saveAll) 
                {
                    MaterialLibrary.Instance.GetMaterialSection(1).Clear();   // DB index = 1 for SELLARIO user materail name; = 0 for Radiance name
                }
            }
            else if (!File.Exists(Settings.MaterialLibrary.FilePath))
            {
                // In user-map mode, the section is emptied only when the library file is missing
                // on disk.
                Settings.MaterialLibrary.Instance.MaterialSection.Clear();
            }

            var errMsg = "";

            for (int i = 0; i < ConvertDetailsList.Count; i++)
            {
                // Set to false for every group triangulated in this loop.
                bool triangulateWindows = false;
                var convertDetails = ConvertDetailsList[i];
                try
                {
                    // Rows that are neither Convert nor Auto are skipped and receive no status
                    // event.
                    if (!convertDetails.Convert && !convertDetails.Auto)
                        continue;

                    // PROPOSED can be rebuilt from layer settings first, so the triangulation
                    // below sees the new group membership.
                    if (convertDetails.Group == GROUPS.PROPOSED)
                    {

                        if (Settings.Settings.Instance.ConfigSection.Calculation.CreateProposedFromLayer)
                            CreateProposedGroupFromLayer();
                    } 

                    NotifyStatusUpdate(string.Format("Converting to {0} triangles", convertDetails.Group), JobStatus.Starting);
                    // i is the row index in ConvertDetailsList, which is the index the asset
                    // events report.
                    NotifyAssetStatusUpdate(i, "processing", "");

                    var md = TriangulateModelGroup(convertDetails.Group, convertDetails.Filename,
                        Settings.Settings.Instance.ConfigSection.Calculation.AssetsTrianglesFormat, triangulateWindows, convertDetails.SaveToFile);

                    if (md != null)
                    {
                        result.Add(md);
                        NotifyAssetStatusUpdate(i, "right", "");
                    }
                    else
                    {
                        NotifyAssetStatusUpdate(i, "error", "Cannot convert model group");
                        NotifyStatusUpdate(string.Empty, JobStatus.Starting);
                    }
                }
                catch (Exception ex)
                {
                    NotifyAssetStatusUpdate(i, "error", ex.Message);
                    // A failing row is marked as an error and its message is kept while the other
                    // rows continue. After the loop, all messages are thrown together, which skips
                    // MaterialLibrary.Update and material saving.
                    errMsg += ex.Message + Environment.NewLine;
                }
            }

            if (!string.IsNullOrWhiteSpace(errMsg))
            {
                throw new Exception(errMsg);
            }

            // Saves the library after every group's material maps have been merged.
            MaterialLibrary.Update();

            var accCreateList = new List<IAcceleraterCreater>();
            
            if (result.HasElement())
            {
                if (convertToRadiance && result.HasElement()) 
                    accCreateList.Add(new RadOctreeAcceleraterCreater());
                if (convertToGpu)
                    accCreateList.Add(new BVHAcceleraterCreater());
            }

            // Material files are written once per requested accelerator, using the first
            // triangulated model as the target. The grid creator is not part of this list.
            foreach (var accCreater in accCreateList)
            {
                accCreater.SaveModelMaterials(result[0],
                    Settings.MaterialLibrary.Instance.MaterialSection,
                    Settings.MaterialLibrary.Instance.UseUserMaterialsMap);

                accCreater.SaveWindowMaterials(result[0],
                    Settings.MaterialLibrary.Instance.WindowSection,
                    Settings.MaterialLibrary.Instance.UseUserMaterialsMap);
            }

            if (nonUserMat.Count > 0)
            {
                // Lists each recorded layer on its own line, then names the product whose colours
                // set the default diffuse reflectivity.
                Logger.Log(string.Format("No user-defined material found for below layers:{1}{0}." +
                                         "{1}Diffuse material with reflectivity derived from {2} color is used. Use Material Dialogue to override the default values.",
                    string.Join(Environment.NewLine, nonUserMat), Environment.NewLine, BridaNex.Helper.GetProductName()), LogCategory.Warning);
            }

            return result;
        }

        /// <summary>
        /// triangulate group and check conversion is required
        /// </summary>
        private ModelDetails TriangulateModelGroup(GROUPS group, string assetFilename,
            AssetsFormat triFileformat, bool triangulateWindows, bool saveToFile)
        {
            /// used for CUDA CPU calculation assets
            string assetfilepath = Path.Combine(assetDir, string.Format("{0}.{1}", assetFilename, triFileformat));

            // Starts from saved details when present, so stored fields such as Entities carry
            // over; otherwise a fresh one is built. The asset path joins the file name with the
            // format's enum name, so PROPOSED with AssetsFormat.Protobuf gives "PROPOSED.Protobuf"
            // in the assets folder.
            var md = LoadModelDetails(group);
            if (md == null)
                md = new ModelDetails(jobDir, group, AggregateMethod.AllModelGroups);
            string filename = group.ToString();
            int tricount = 0;
            if (triFileformat == AssetsFormat.Protobuf)
            { 
                // A cached triangle file is read only when the row asks for file saving and the
                // file exists.
                if(saveToFile && File.Exists(assetfilepath))
                    md.Entities = ProtoBufHelper.DeSerialize<List<LEntity>>(assetfilepath);
                
                // Triangulation runs only when neither the cache nor the .MDS supplied entities.
                // Materials are merged only then, so a cached group adds no material entries in
                // this pass.
                if (md.Entities.HasNoElement()) 
                { 
                    md.Entities = triBll.Triangulate(filename, null, triangulateWindows,
                        Settings.MaterialLibrary.Instance, shiftCoord, Settings.ProjectDetails.Instance.ConversionExclusionTypes);
                    UpdateMaterialMaps(group, triBll.MaterialMaps);
                    tricount = md.Entities.Count;
                    // Any old cache file is removed before the optional rewrite; File.Delete does
                    // not throw for a missing file.
                    File.Delete(assetfilepath);
                    if (saveToFile)
                        ProtoBufHelper.Serialize(md.Entities, assetfilepath);
                }

                tricount = md.Entities.Count;
            }
            else
            {
                // For other formats, the asset path goes to the triangulator and md.Entities is
                // left as it is. tricount stays 0, so OctreeDepth below is 0 for these formats.
                triBll.Triangulate(filename, assetfilepath, triangulateWindows,
                    Settings.MaterialLibrary.Instance, shiftCoord, Settings.ProjectDetails.Instance.ConversionExclusionTypes);
                UpdateMaterialMaps(group, triBll.MaterialMaps);
            }

            // These fields are refreshed from the current project settings on every conversion,
            // overriding values loaded from the .MDS.
            md.BriroliaDir = jobDir;
            md.AssetDir = assetDir;
            md.AggregateName = filename;
            md.GroupName = group;
            md.Color = Color.Green;
            // CreateGrid is forced to true here, whatever the row's Convert flag was.
            md.CreateGrid = true;
            md.AggregateType = AggregateMethod.AllModelGroups;
            md.CellDimension = Settings.ProjectDetails.Instance.cubeSize;

            md.DetectCubeSize = Settings.ProjectDetails.Instance.AutoCubeSize;
            md.GroundReflectivity = Settings.ProjectDetails.Instance.GroundReflectivity;
            md.Skytype = Settings.ProjectDetails.Instance.DaylightFactorSkyType;
            md.TregenzaSkySubDivision = Settings.ProjectDetails.Instance.ClimateDaylighting.TregenzaSkySubDivision;
            // For example, with a limit of 500000, 600000 triangles give depth 1 and 400000 give
            // 0; a count equal to the limit also gives 1.
            md.OctreeDepth = tricount >= Settings.Settings.Instance.ConfigSection.Calculation.TriangleLimitToUseNestedGrid ? 1 : 0;

            md.UseMaterialMap = Settings.MaterialLibrary.Instance.UseUserMaterialsMap;
            // Taken from the library after UpdateMaterialMaps ran for this group, so they include
            // its newly merged materials.
            md.MaterialsSection = Settings.MaterialLibrary.Instance.MaterialSection;
            md.WindowMaterialsSection = Settings.MaterialLibrary.Instance.WindowSection;

            md.LocationInfo = Settings.ProjectDetails.Instance.WeatherInfo.LocationInfo;
            md.LocalTime = Settings.ProjectDetails.Instance.LocalDateTime;

            return md;
        }

        private void CreateProposedGroupFromLayer()
        {
            NotifyStatusUpdate("Creating PROPOSED Group from layer.", JobStatus.Starting);
            string proposedGroup = "PROPOSED";
            string deFilename = "ProposedGroupLayer";
            // FileDir must be set before Load so the settings come from this document's settings
            // folder. The layers are those listed under "ProposedGroupLayer".
            LayerGroupSettings.FileDir = entityBll.DocumentSettingsFolder;
            LayerGroupSettings.Load();

            var entlist = new List<ID>();
            var includeList = LayerGroupSettings.Instance.GetLayersForGroup(deFilename);

            if (includeList.HasElement())
            {
                foreach (var inlayer in includeList)
                {
                    var ents = entityBll.GetEntitiesByLayer(inlayer);

                    // A layer that returns null adds no entities.
                    if (ents != null)
                    {
                        foreach (var ent in ents)
                        {
                            entlist.Add(ent);
                        }
                    }
                }

                if (entlist.Count > 0)
                {
                    // PROPOSED is replaced, deleted then re-added, only when at least one entity
                    // was found. Otherwise the existing group is left unchanged and a message is
                    // logged.
                    groupBll.Delete(proposedGroup);
                    groupBll.Add(proposedGroup, entlist, false);
                }
                else
                {
                    Logger.Log("No entities found for " + proposedGroup + ".");
                }
            }
            else
            {
                Logger.Log("Layer not set for " + proposedGroup + ".");
            }
        }

        private void ConvertModelGroups(List<ModelDetails> modelDetails)
        {
            var modelDetailsmap = new Dictionary<GROUPS, ModelDetails>();
            foreach (var md in modelDetails)
            {
                // Add throws if two models share a group name. Each comes from a distinct row's
                // enum value.
                modelDetailsmap.Add(md.GroupName, md);
                // Rows are matched by group. A model with no matching row gets no event.
                var index = ConvertDetailsList.FindIndex(dtls => dtls.Group == md.GroupName);
                if(index != -1)
                    NotifyAssetStatusUpdate(index, "processing", "");
            }

            // The grid creator is always included; Radiance and BVH creators are added per the
            // stored flags.
            var accCreateList = new List<IAcceleraterCreater>()
            {
                new GridAcceleraterCreater()
            };

            if(convertToRadiance)
                accCreateList.Add(new RadOctreeAcceleraterCreater());

            if (convertToGpu) 
            { 
                accCreateList.Add(new BVHAcceleraterCreater());
                // When GPU output is requested, the CUDA log is opened in the job folder before
                // conversion starts.
                CLI.Helper.OpenLogfile(Path.Combine(jobDir, "SELLARIOCudaLog.txt"));
            }

            // The creators are registered with the converter before conversion so a later
            // RequestConversionCancellation can reach them.
            converter.SetCancelConversionToken(accCreateList);
            
            // One success flag covers the whole batch, so every matched row gets the same status.
            // On success, a date event with Running status is sent as well.
            var success = converter.ConvertModel(accCreateList, modelDetailsmap, convertToGpu);

            foreach (var md in modelDetails)
            {
                var index = ConvertDetailsList.FindIndex(dtls => dtls.Group == md.GroupName);
                if(index != -1)
                {
                    var status = "error";
                    if (success)
                    {
                        status = "right";
                        NotifyConversionDate(index, JobStatus.Running);
                    }

                    NotifyAssetStatusUpdate(index, status, "");
                }
            }

            // The models passed in come from rows that never include WINDOWS, so this key can
            // exist only if the converter added it. It is then appended to the caller's list, so
            // ConvertModel also returns it.
            if(modelDetailsmap.ContainsKey(GROUPS.WINDOWS))
            {
                modelDetails.Add(modelDetailsmap[GROUPS.WINDOWS]);
            }
        }

        private void CheckAndAddModelDetails(GROUPS gr, Dictionary<GROUPS, ModelDetails> modelDetailGroups)
        {
            // A group with no .MDS adds nothing. A group with an .MDS but no asset file throws and
            // asks for that group to be converted first. A duplicate group makes Add throw.
            var md = LoadModelDetails(gr);
            if (md != null)
            {
                if (!File.Exists(md.AssetFilePath))
                {
                    throw new Exception(string.Format("{0} group exists but triangles could not be loaded.\nConvert {0} group first and try again", gr));
                }

                modelDetailGroups.Add(gr, md);
            }
        }

        /// <summary>
        /// Render plan view images of first and new group
        /// </summary>
        public void PlanViewImage(List<ModelDetails> mds, bool radianceImage)
        {
            // mapDrive keeps the first drive mapping so the finally block can undo it even if a
            // render throws. It is recorded only on the first Radiance iteration, and only when
            // MapDrive reports isMapped as false.
            int mapCount = 0;
            string mapDrive = "";

            try
            {
            foreach (var md in mds)
            {
                // Only EXISTING and PROPOSED models are rendered; other groups are passed over.
                if (md.GroupName == GROUPS.EXISTING || md.GroupName == GROUPS.PROPOSED)
                {
                    NotifyStatusUpdate(string.Format("rendering {0} planview image", md.GroupName), JobStatus.Starting);
                    // The library's live material settings override the ones stored in md.
                    md.UseMaterialMap = MaterialLibrary.Instance.UseUserMaterialsMap;
                    md.MaterialsSection = MaterialLibrary.Instance.MaterialSection;
                    var accBll = new AccelerateBll();
                    // The flag selects the Radiance integrator or the path tracer, with fixed sky
                    // subdivision, image mode and shading.
                    var path = IntegratorFactory.Create(
                        radianceImage ? RaytracingMethod.Radiance : RaytracingMethod.Path, 
                        skysubdiv: 1,
                        imagemode: ImageMode.Even, 
                        shadingMode: ShadingMode.LightShadingNoMaterialColour);
                    var filename = string.Format("{0}-Planview.png", md.GroupName);
                    var file = Path.Combine(entityBll.DocumentAssetsFolder, filename);
                    path.RenderBackface = true;
                    path.PixelSamples = 2;
                    path.ImageFilm = new ImageFilm(600, 600);
                    path.Scene = accBll.LoadScene(md, false);
                    // 15° gives sin≈0.259 and cos≈0.966, so sunDir ≈ (0, -0.259, 0.966): tilted
                    // 15° from +Z toward -Y.
                    var lightInc = BridaNex.Helper.ToRadian(15.0);
                    var sunDir = new LightVector(0.0, -Math.Sin(lightInc), Math.Cos(lightInc));
                    var lightWatts = SunLocation.GetSolarRadiance(sunDir);
                    Sphere sphere = new Sphere(sunDir * 1.496e+11, 6.957e+08)
                    {
                        Mesh = new LightMesh()
                    };
                    sphere.Mesh.Materials.Add(0, new Diffuse(LightVector.Zero));
                    // The same radiance value drives both the emissive sphere and the
                    // DirectionalLight set below.
                    sphere.Material.Emission = new LightVector(lightWatts);
                    path.Scene.Sun = new DirectionalLight(sphere, sunDir, lightWatts);

                    accBll.EnableDefaultLight(path.Scene, 1.0, 1.0);
                    // An orthographic camera above the scene (z 200) looks at the origin and is
                    // fitted to the scene bounding box at 600x600. Vertical FoV is copied from
                    // horizontal to match the square image.
                    path.Scene.Camera = Camera.Create(CameraType.Orthogonal, path.Scene.BoundingBox, new LightVector(0.0, 0, 200), LightVector.Zero,
                        path.ImageFilm.Width, path.ImageFilm.Height, 40, 0, true);
                    path.Scene.Camera.VerticalFoV = path.Scene.Camera.HorizontalFoV;

                    string lightsString = string.Empty;
                    if (radianceImage)
                    {
                        bool isMapped = false;
                        // The job folder is mapped to a drive letter, and the Radiance model info
                        // below is built on that letter.
                        string driveLetter = BridaNex.Helper.MapDrive(jobDir, out isMapped);
                        if (mapCount == 0 && !isMapped)
                        {
                            mapDrive = driveLetter;
                        }
                        mapCount++;

                        var rad = (Radiance)path;
                        rad.ModelInfo = new ModelDetails(driveLetter, md.GroupName, AggregateMethod.SingleGroup);
                        // Captured before "Sunny" is appended, so movedOctFile keeps the plain
                        // aggregate path while lightsString names the Sunny variant.
                        var movedOctFile = rad.ModelInfo.AggregateFilePathRelative;
                        rad.ModelInfo.AggregateName = rad.ModelInfo.AggregateName + "Sunny";
                        lightsString = rad.ModelInfo.AggregateFilePathRelative;

                        rad.DeleteResources = true;
                        var sunFile = Path.Combine(rad.ModelInfo.SkyFolder, "dummySun.rad");
                        var lines = new List<string>()
                        {
                            "void light bright  0  0  3  1000 1000 1000",
                            string.Format("bright source sun1  0  0  4  {0}  5", sunDir.ToString())
                        };
                        // Writes the two-line light source description into the model's sky
                        // folder.
                        File.WriteAllLines(sunFile, lines.ToArray());
                        // oconv runs in the model's job folder. The window material file is passed
                        // only when it exists; otherwise an empty string fills its slot.
                        new OconvCommand(string.Empty, BridaNex.Helper.GetRelativePath(rad.ModelInfo.BriroliaDir, sunFile),
                            new string[] { 
                                rad.ModelInfo.MaterialRadFilepathRelative,
                                (File.Exists(rad.ModelInfo.MaterialWindowRadFilepath))? rad.ModelInfo.MaterialWindowRadFilepathRelative : string.Empty
                            },
                            lightsString,
                            false,
                            movedOctFile).Run(rad.ModelInfo.BriroliaDir, false);
                        var rpictcomm = new RpictCommand(path.Scene.Camera, path.ImageFilm.Width, path.ImageFilm.Height,
                            Path.Combine(rad.ModelInfo.AssetDirRelative, filename), lightsString,
                            "", 1, 0, 0, 0.3, 16, 0, 0, 0.15, 8, 0, 0.5, 0.5, 0.25, 0, 128, 0.85, false, 0.5, 2, 0);
                        // The rpict command is registered on the integrator, keyed by its command
                        // name, so the Radiance render uses this camera, size and output file.
                        rad.CommandsOptions.Add(rpictcomm.CommandName, rpictcomm);
                    }

                    path.RenderParallel(new Random());
                    if (!radianceImage)
                    {
                        // Only the path tracer saves its image here, as a PNG in the assets
                        // folder. Either branch then opens the file with FileHelper.StartProcess.
                        path.ImageFilm.GetImage(path.PixelSamples, false, 1).Save(file);
                        System.Threading.Thread.Sleep(500);
                    }
                    FileHelper.StartProcess(file);
                    // The Sunny file is removed after rendering, but only when its name contains
                    // "Sunny" and it exists.
                    if (radianceImage && lightsString.Contains("Sunny") && File.Exists(lightsString))
                    {
                        File.Delete(lightsString);
                    }
                }
            }
            }
            finally
            {
            if (radianceImage && !string.IsNullOrWhiteSpace(mapDrive))
            {
                // Runs in finally, so the recorded mapping is released whether or not rendering
                // succeeded.
                BridaNex.Helper.UnMapDrive(mapDrive);
            }
            }

            // Clears the status message; the status falls back to the default Starting.
            NotifyStatusUpdate("");
        }

        private void NotifyStatusUpdate(string msg, JobStatus status = JobStatus.Starting)
        {
            // Only Message and Status change; Data and other fields keep earlier values.
            args.Message = msg;
            args.Status = status;
            StatusChangeEvent.OnNotify(this, args);
        }

        private void NotifyAssetStatusUpdate(int index, string status, string toolTipMsg, bool showMessage = false)
        {
            // Message carries the row keyword and ErrorMessage the tooltip text, so handlers must
            // read them that way for this event.
            args.Data = index;
            args.Message = status;
            args.ErrorMessage = toolTipMsg;
            args.DisplayPopupMessage = showMessage;
            AssetStatusChangeEvent.OnNotify(this, args);
        }

        private void NotifyConversionDate(int index, JobStatus status = JobStatus.Starting)
        {
            // Sets Data to the row index and changes Status; the Message left by the previous
            // notification is not cleared.
            args.Data = index;
            args.Status = status;
            CoversionDateEvent.OnNotify(this, args);
        }

        /// <summary>
        /// The IContractCallback members below do nothing; the Begin methods return null, and the
        /// End methods have empty bodies.
        /// </summary>
        public IAsyncResult BeginOnTaskCompleted(ServiceDetails serviceDetails, AsyncCallback callback, object asyncState)
        {
            return null;
        }

        public void EndOnTaskCompleted(IAsyncResult result)
        {
        }

        public IAsyncResult BeginOnTaskRunning(object input, AsyncCallback callback, object asyncState)
        {
            return null;
        }

        public void EndOnTaskRunning(IAsyncResult result)
        {
        }

        public IAsyncResult BeginOnTaskError(object input, AsyncCallback callback, object asyncState)
        {
            return null;
        }

        public void EndOnTaskError(IAsyncResult result)
        {
        }
    }
}

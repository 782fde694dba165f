/*
 * Holds floor-filter options and per-category layer lists as a lazily loaded singleton, stored as
 * FloorFilter.xml in the BridaNex config folder through XmlSerializer. The first read of Instance
 * calls Load, which deserializes the file or, on any failure, falls back to Reset, which builds
 * defaults and writes them back through Update. Update stamps the current version and overwrites
 * the file, and reports a failure with a message box instead of throwing. GetLayerNamesForCategory
 * maps a category name to one LayersBySpace set and merges its shared layers with its model-space
 * or paper-space list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace IxdaTia
{
    [Serializable]
    public class FloorFilterSettings
    {

        /// <summary>
        /// New objects take currentVersion here; a deserialized file replaces it with the stored
        /// value until Update stamps it again.
        /// </summary>
        public int Version = currentVersion;

        [NonSerialized]
        static int currentVersion = 3;

        public bool IsRoomLayerOld;
        public bool AllowMultiFloorSelect;
        public bool HideResultLabels;
        public bool MatchFullName;
        public bool IsSectionStyleOld = true;
        public string SectionLayerPrefix = "SECTION";
        static FloorFilterSettings instance = null;
        /// <summary>
        /// The first get with no instance runs Load, which sets instance either from the file or,
        /// on failure, from defaults. The setter replaces the instance without saving it.
        /// </summary>
        public static FloorFilterSettings Instance
        {
            get
            {
                if (instance == null)
                {
                    FloorFilterSettings.Load();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        public LayersBySpace ContourLayers;
        public LayersBySpace ExistingLayers;
        public LayersBySpace ProposedLayers;
        public LayersBySpace WindowMapLayers;

        /// <summary>
        /// These defaults serve both new settings and Reset; Contours is the only default set with
        /// model-space or paper-space entries.
        /// </summary>
        public FloorFilterSettings()
        {
            ContourLayers = new LayersBySpace
            {
                AllSpacesLayers = new List<string>
                {
                    "_ROOMAREA",
                    "_ROOM_LABEL",
                    "_WINDOW_LABEL",
                    "_AMENITYAREA",
                    "_AMENITY_LABEL",
                    "_WALL",
                    "_PLANS"
                },
                ModelSpaceLayers = new List<string> { "_WINDOWS" },
                PaperSpaceLayers = new List<string> { "3D_PROPOSED_BUILDING" }
            };

            ExistingLayers = new LayersBySpace
            {
                AllSpacesLayers = new List<string> { "3D_EXISTING_BUILDING", "3D_EXISTING_SURROUNDING" },
                ModelSpaceLayers = new List<string>(),
                PaperSpaceLayers = new List<string>()
            };

            ProposedLayers = new LayersBySpace
            {
                AllSpacesLayers = new List<string> { "3D_PROPOSED_BUILDING", "3D_EXISTING_SURROUNDING", "3D_DAYLIGHT_ENVELOPE", "3D_ROL_ENVELOPE" },
                ModelSpaceLayers = new List<string>(),
                PaperSpaceLayers = new List<string>()
            };

            WindowMapLayers = new LayersBySpace
            {
                AllSpacesLayers = new List<string> { "WINDOW_LABEL", "3D_EXISTING_SURROUNDING" },
                ModelSpaceLayers = new List<string>(),
                PaperSpaceLayers = new List<string>()
            };

        }




        public static void Load()
        {
            try
            {
                var serializer = new XmlSerializer(typeof(FloorFilterSettings));
                using (var fileStream = new StreamReader(System.IO.Path.Combine(BridaNex.Helper.GetConfigFolder(), "FloorFilter.xml")))
                {
                    instance = (FloorFilterSettings)serializer.Deserialize(fileStream);
                }
            }
            catch (Exception)
            {
                // Any error, including a missing or malformed file, replaces the stored settings
                // with defaults and rewrites the file.
                Reset();
            }
        }

        // Resets to default values
        public static void Reset()
        {
            instance = new FloorFilterSettings();
            Update();
        }

        public static void Update()
        {
            try
            {
                instance.Version = currentVersion;
                var file = System.IO.Path.Combine(BridaNex.Helper.GetConfigFolder(), "FloorFilter.xml");
                var serializer = new XmlSerializer(typeof(FloorFilterSettings));
                using (var stream = File.Create(file))
                {
                    serializer.Serialize(stream, instance);
                }
            }
            catch (Exception)
            {
                // Save errors are shown and swallowed, so callers such as Reset carry on with the
                // in-memory instance.
                MessageBox.Show("Failed to Save Floor Filter Settings");
            }
        }

        /// <summary>
        /// Category names must match exactly, including case; an unknown category leaves
        /// layersBySpace null, which yields an empty list.
        /// </summary>
        public static List<string> GetLayerNamesForCategory(string category, bool isModelSpace)
        {
            LayersBySpace layersBySpace = null;
            if (category == "Contours") { layersBySpace = Instance.ContourLayers; }
            else if (category == "Existing") { layersBySpace = Instance.ExistingLayers; }
            else if (category == "Proposed") { layersBySpace = Instance.ProposedLayers; }
            else if (category == "WindowMap") { layersBySpace = Instance.WindowMapLayers; }
            return GetLayers(isModelSpace, layersBySpace);
        }

        /// <summary>
        /// Builds a new list on each call, with the shared layers first and then the space-specific
        /// ones; with default settings, Contours in model space gives the seven shared names plus
        /// _WINDOWS, eight in all, and in paper space the seven plus 3D_PROPOSED_BUILDING.
        /// </summary>
        private static List<string> GetLayers(bool isModelSpace, LayersBySpace layersBySpace)
        {
            var layers = new List<string>();
            if (layersBySpace == null)
            {
                return layers;
            }

            // Always add AllSpacesLayers if it contains any layers
            if (layersBySpace.AllSpacesLayers?.Count > 0)
            {
                layers.AddRange(layersBySpace.AllSpacesLayers);
            }

            // Add model or paper layers only if the respective layers list contains any layers
            if (isModelSpace)
            {
                if (layersBySpace.ModelSpaceLayers?.Count > 0)
                {
                    layers.AddRange(layersBySpace.ModelSpaceLayers);
                }
            }
            else
            {
                if (layersBySpace.PaperSpaceLayers?.Count > 0)
                {
                    layers.AddRange(layersBySpace.PaperSpaceLayers);
                }
            }

            return layers;
        }
    }

    /// <summary>
    /// Layer names split into those used in every space and those used only in model space or only
    /// in paper space; GetLayers treats a null or empty list as contributing nothing.
    /// </summary>
    [Serializable]
    public class LayersBySpace
    {
        public List<string> AllSpacesLayers;
        public List<string> ModelSpaceLayers;
        public List<string> PaperSpaceLayers;
    }
}

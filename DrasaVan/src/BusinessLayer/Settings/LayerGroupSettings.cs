/*
 * Keeps named lists of layer names as one shared settings object stored in LayerGroupSettings.xml
 * under FileDir. Instance loads it on first use. A missing file gives a default with one group,
 * "ProposedGroupLayer" holding "3D_PROPOSED_BUILDINGS", which is then written out. A file that
 * fails to load is replaced by defaults in memory only. GetLayersForGroup and SetLayersForGroup
 * work on the shared object, whatever instance they are called on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using BridaNex;

namespace DrasaVan.BusinessLayer.Settings
{
    [Serializable]
    public class LayerGroupSettings
    {
        public LayerGroupSettings() 
        {
            
        }

        public static string FileDir = "";
        public static string FilePath
        {
            // With FileDir left empty, Path.Combine gives the bare file name, resolved against the
            // current directory. FileDir has to be set before Instance is first read for the file
            // to be found under it.
            get { return Path.Combine(FileDir, "LayerGroupSettings.xml"); }
        }
        private static LayerGroupSettings s_instance = null;
        public static LayerGroupSettings Instance
        {
            get
            {
                if (s_instance == null)
                    Load();

                return s_instance;
            }
            set { s_instance = value; }
        }

        public List<LayersGroup> LayersGroups { get; set; }
        public string FileVersion = "";

        public static void Load()
        {
            bool isDefaultLoading = false;

            try
            {
                XmlSerializer xs = new XmlSerializer(typeof(LayerGroupSettings));

                if (File.Exists(FilePath) == false)
                {
                    InitializeDefault();
                    isDefaultLoading = true;
                }
                else
                {
                using (var s = new StreamReader(FilePath))
                {
                    Instance = (LayerGroupSettings)xs.Deserialize(s);
                }

                }

            }
            catch (Exception e)
            {
                Helper.Logger.Log(e.Message);
                // isDefaultLoading stays false here, so the file that failed to load is not
                // overwritten.
                InitializeDefault();
            }

            if (isDefaultLoading)
                Update();
        }

        public static void Update()
        {
            try
            {
                s_instance.FileVersion = Helper.GetFileVersion();
                // Creates the folder and any missing parent folders; with FileDir empty, the file
                // goes to the current directory.
                if (!string.IsNullOrEmpty(FileDir))
                    Directory.CreateDirectory(FileDir);
                XmlSerializer ser = new XmlSerializer(typeof(LayerGroupSettings));

                using (Stream s = File.Create(FilePath))
                {
                    ser.Serialize(s, s_instance);
                }
            }
            catch (Exception e)
            {
                Helper.Logger.Log(e.Message);
            }
        }

        public List<string> GetLayersForGroup(string groupName)
        {
            try
            {
                LayersGroup group = s_instance.LayersGroups.Where(x => x.GroupName == groupName).FirstOrDefault();
                // Matches names exactly and takes the first of any duplicates; an unknown name
                // gives null. The stored list itself is returned, so changes to it change the
                // settings.
                return group?.Layers;
            }
            catch (Exception e)
            {
                Helper.Logger.Log(e.Message);
            }
            return null;
        }

        public void SetLayersForGroup(string groupName, List<string> layers)
        {
            try
            {
                LayersGroup group = s_instance.LayersGroups.Where(x => x.GroupName == groupName).FirstOrDefault();
                if (group != null)
                {
                    // Changes stay in memory until Update writes them.
                    group.Layers = layers;
                }
                else
                {
                    group = new LayersGroup() { GroupName = groupName, Layers = layers };
                    s_instance.LayersGroups.Add(group);
                }
            }
            catch (Exception e)
            {
                Helper.Logger.Log(e.Message);
            }
        }


        private static void InitializeDefault()
        {
            Instance = new LayerGroupSettings();
            // s_instance is already set by the line above, so this getter does not call Load
            // again.
            Instance.LayersGroups = new List<LayersGroup>();

            LayersGroup proposedLayers = new LayersGroup() { GroupName = "ProposedGroupLayer", Layers = new List<string>() { "3D_PROPOSED_BUILDINGS" } };
            Instance.LayersGroups.Add(proposedLayers);
        }
    }

    [Serializable]
    public class LayersGroup
    {
        public string GroupName { get; set; }
        public List<string> Layers { get; set; }
    }
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using BridaNex;
using DrasaVan.DataAccessLayer.Framework.Materials;

namespace DrasaVan.BusinessLayer.Settings
{
    /// <summary>
    /// Maps drawing layer names to materials in the library. Layer IDs are kept stable across
    /// edits: a layer that is removed and later re-added gets its old ID back through
    /// DeletedLayers.
    /// </summary>
    [Serializable]
    [DataContract]
    public class MaterialSection
    {
        /// <summary>
        /// Key - layer name;
        /// Value - last layer ID;
        /// </summary>
        [DataMember(Order = 1)]
        Dictionary<string, int> DeletedLayers;

        /// <summary>
        /// Gets the ID of the last layer material in the map. Returns 0 when map is empty;
        /// </summary>
        public int LastID
        {
            get
            {
                // Starts below zero so that an empty map and an empty DeletedLayers give 0, and
                // the first Add then assigns ID 1.
                int lastID = -1;
                foreach(LayerMaterial maplyr in map)
                {
                    if (maplyr.LayerID > lastID)
                        lastID = maplyr.LayerID; 
                }
                // Deleted IDs count toward the maximum so a new layer never reuses an ID still
                // reserved for a removed layer. Example: map IDs {1,2} and deleted {5} give 5, so
                // the next new layer gets 6.
                if (DeletedLayers != null)
                {
                    foreach (int id in DeletedLayers.Values)
                    {
                        if (id > lastID)
                            lastID = id;
                    }
                }

                return lastID < 0 ? 0 : lastID;
            }
        }

        [DataMember(Order = 2)]
        /// <summary>The current map.</summary>
        List<LayerMaterial> map { get; set; } = new List<LayerMaterial>();

        /// <summary>
        /// The serializer rebuilds the dictionary with the default, case-sensitive comparer.
        /// Rewrapping it restores the case-insensitive lookup that Add and Replace rely on, so
        /// "Trees" and "TREES" stay the same layer.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
	    {
		    if(DeletedLayers != null) 
            {
                DeletedLayers = new Dictionary<string,int>( DeletedLayers, StringComparer.OrdinalIgnoreCase ); 
            }
	    }
        /// <summary>Gets the current layer-material map.</summary>
        /// <value>The map.</value>
        public ReadOnlyCollection<LayerMaterial> Map
        {
            // A read-only view, so callers can't change the map without going through Add or
            // Replace, which keep the IDs consistent.
            get { return this.map.AsReadOnly(); }
        }

        /// <summary>
        /// Keys are compared ignoring case. Only the first entry for a layer name is kept, and
        /// layers whose MaterialID is not found in the library are left out.
        /// </summary>
        public Dictionary<string, Tuple<LayerMaterial, MaterialDetails>> ToDictionary()
        {
            Dictionary<string, Tuple<LayerMaterial, MaterialDetails>> materialDetailByLayerName =
                        new Dictionary<string, Tuple<LayerMaterial, MaterialDetails>>(StringComparer.OrdinalIgnoreCase);
            foreach (LayerMaterial maplyr in this.map)
            {
                MaterialDetails currentMat = MaterialLibrary.Instance.FindBy(maplyr.MaterialID);
                if (currentMat != null && !materialDetailByLayerName.ContainsKey(maplyr.Layername))
                {
                    //The new dictionary returned contains cloned MaterialDetails to avoid library modification;
                    materialDetailByLayerName.Add(maplyr.Layername, new Tuple<LayerMaterial, MaterialDetails>(maplyr, Helper.CloneObject<MaterialDetails>(currentMat)));
                }
            }
            return materialDetailByLayerName;
        }

        /// <summary>
        /// Returned if any layer material within the map contains the id passed in.
        /// </summary>
        public bool IsValidID(int id)
        {
            // Negative IDs are never valid. Replace uses a negative LayerID to mean "not yet
            // assigned".
            return id >=0 && this.map.Exists(lyr => lyr.LayerID == id);
        }

        /// <summary>
        /// Any failure, such as a material missing from the library, is swallowed and reported as
        /// false.
        /// </summary>
        public bool HasAnnualTreeMaterial()
        {
            try
            {
                foreach (var layer in this.map)
                {                    
                    if (MaterialLibrary.Instance.FindBy(layer.MaterialID).Type ==  Helper.Material_Types.AnnualTree)
                    {
                        return true;
                    }
                }
            }
            catch (Exception) { }
            
            return false;
        }


        /// <summary>
        /// Builds a new section in which every annual-tree material string has the opposite
        /// season's name replaced by the requested one. Example: "Summer" turns "...Winter..." into
        /// "...Summer...". Only "Summer" and "Winter" are accepted. Any other value throws inside
        /// the try, gets logged, and this section is returned unchanged.
        /// </summary>
        public MaterialSection GetSeasonMaterialSection(string materialSeason)
        {
            try
            {
                Dictionary<string, string> seasonDictionary = new Dictionary<string, string>(){{"Summer", "Winter"}, {"Winter", "Summer"}};

                MaterialSection materialSectionForInput = new MaterialSection();

                // ToDictionary clones the details, so editing MaterialString here does not change
                // the library's own entries.
                var materialDetailByLayerName = this.ToDictionary().ToDictionary(
                    p => p.Key,
                    p => new Tuple<LayerMaterial, MaterialDetails>(Helper.CloneObject<LayerMaterial>(p.Value.Item1), p.Value.Item2),
                    StringComparer.OrdinalIgnoreCase);

                foreach (var materialName in materialDetailByLayerName)
                {                    
                    if (materialName.Value.Item2.Type ==  Helper.Material_Types.AnnualTree)
                    {
                        materialName.Value.Item2.MaterialString =
                            materialName.Value.Item2.MaterialString.Replace(
                                seasonDictionary[materialSeason],
                                materialSeason);
                    }
                }
                // Through AddNewMaterialsToMap, each edited string is looked up in the library, or
                // added to it if it is new.
                materialSectionForInput.AddNewMaterialsToMap(materialDetailByLayerName);

                return materialSectionForInput;
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(
                    ex,
                    "Error Occurred when getting material for " + materialSeason + " season",
                    LogCategory.Info);
            }
            // Reached only after an exception. The caller then receives this same instance, not a
            // copy.
            return this;
        }

        /// <summary>
        /// Assigns lyrmat.LayerID and appends it to the map, mutating the object the caller passed
        /// in. A layer name that was previously deleted takes back its old ID, and the name is
        /// removed from the deleted set. Any other name gets the highest known ID plus 1.
        /// </summary>
        public void Add(LayerMaterial lyrmat)
        {
            if (this.DeletedLayers == null)
            {
                this.DeletedLayers = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            }
            int previousLayerID;
            if (this.DeletedLayers.TryGetValue(lyrmat.Layername, out previousLayerID))
            {
                lyrmat.LayerID = previousLayerID;
                this.DeletedLayers.Remove(lyrmat.Layername);
            }
            else
            {
                lyrmat.LayerID = this.LastID + 1;
            }
            this.map.Add(lyrmat);            
        }
        /// <summary>
        /// Forgets the deleted-layer IDs as well, so IDs restart from 1 after a clear.
        /// </summary>
        public void Clear()
        {
            this.map = new List<LayerMaterial>();
            this.DeletedLayers = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        }

        //Replaces the map from the user, remembering the IDs of the removed layers. This does not modify the material library;
        public void Replace(List<LayerMaterial> newLayerMaterials)
        {
            if (this.DeletedLayers == null)
            {
                this.DeletedLayers = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            }
            foreach (var lm in this.map)
            {
                if (!newLayerMaterials.Any(k => k.Layername.Equals(lm.Layername, StringComparison.OrdinalIgnoreCase)))
                {
                    if (!this.DeletedLayers.ContainsKey(lm.Layername))
                    {
                        this.DeletedLayers.Add(lm.Layername, lm.LayerID);
                    }
                }
            }

            // The deletions must be recorded before the map is rebuilt. Otherwise Add could not
            // restore old IDs or compute LastID over the removed layers.
            this.map = newLayerMaterials.Where(nm => nm.LayerID >= 0).ToList();
            foreach (var nm in newLayerMaterials)
            {
                // Entries with a negative ID get an ID assigned through Add. Entries with a
                // non-negative ID are kept exactly as given and not checked for duplicates.
                if (nm.LayerID < 0)
                {
                    this.Add(nm);
                }
            }
            this.map = new List<LayerMaterial>(newLayerMaterials);
        }
        /// <summary>
        /// Adds materials from the given dictionary to the map, this also adds them to the material library. If MaterialDetails
        /// already existed in the library (by string or by id), the LayerMaterial MaterialID will be modified.
        /// If more than one Layer defines the same material , the Layer with the lowest ID will prevail, and the other layer MaterialID will be modified
        /// to point to this first layer
        /// </summary>
        /// <param name="materialDetailsByLayerName"></param>
        public void AddNewMaterialsToMap(Dictionary<string, Tuple<LayerMaterial, MaterialDetails>> materialDetailsByLayerName)
        {
            // This snapshot is taken before anything is added, so incoming entries for layers
            // already in the map are skipped rather than replaced.
            var previousDetails = this.ToDictionary();
            if (this.DeletedLayers == null)
            {
                this.DeletedLayers = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            }
            //Add materials from the user to the map;
            foreach (var lyrMatPair in materialDetailsByLayerName)
            {
                if (!previousDetails.ContainsKey(lyrMatPair.Key))
                {
                    Tuple<LayerMaterial, MaterialDetails> lyrMatData = lyrMatPair.Value;
                    MaterialDetails detailsToAdd = lyrMatData.Item2;
                    MaterialDetails found = null;
                    //The user might have changed the ID in the material details, this needs to be checked carefully, this is allowing the user
                    //to be specific when wanting to modify a given existing material
                    if (detailsToAdd.ID > 0)
                    {
                        found = MaterialLibrary.Instance.FindBy(detailsToAdd.ID);
                        if (found != null && !found.MaterialString.Equals(detailsToAdd.MaterialString, StringComparison.OrdinalIgnoreCase))
                        {
                            //Not found my id, reset to null until we try to found it by string;
                            found = null;
                        }
                    }
                    if (found == null)
                    {
                        found = MaterialLibrary.Instance.FindByMaterialString(detailsToAdd.MaterialString);
                    }
                    //If not null use the found material details to replace the detailsToAdd variable, this is done to keep the same IDs;
                    if (found != null)
                    {
                        detailsToAdd = found;
                    }
                    else //Add the new material to the library;
                    {
                        MaterialLibrary.Instance.AddToLibrary(detailsToAdd);
                    }
                    // The layer points at the library's ID, whether the material was found there
                    // or newly added.
                    lyrMatData.Item1.MaterialID = detailsToAdd.ID;
                    this.map.Add(lyrMatData.Item1);
                    // The layer is active again, so its reserved ID is released. This path keeps
                    // the incoming LayerID and does not assign one.
                    if (this.DeletedLayers.ContainsKey(lyrMatPair.Key))
                    {
                        this.DeletedLayers.Remove(lyrMatPair.Key);
                    }
                }
            }            
        }
        /// <summary>
        /// Only layers currently mapped to a library material are considered. Removal uses
        /// LayerMaterial equality on the passed Item1, not the layer name.
        /// </summary>
        public void RemoveMaterialsFromMap(Dictionary<string, Tuple<LayerMaterial, MaterialDetails>> materialDetailsByLayerName)
        {
            var previousDetails = this.ToDictionary();

            foreach (var pair in materialDetailsByLayerName)
            {
                //check for existing materials in the layer and materials strings
                if (previousDetails.ContainsKey(pair.Key))
                {
                    this.map.Remove(pair.Value.Item1);
                }
            }
        }
        /// <summary>
        /// Layers whose names start with "MBS_" or "3D_" come first, since true sorts before false
        /// in descending order. Each group is then ordered by name.
        /// </summary>
        public void SortByMBSLayerNames()
        {
            this.map = this.map.OrderByDescending(lm => lm.Layername.StartsWith("MBS_", StringComparison.OrdinalIgnoreCase) || lm.Layername.StartsWith("3D_", StringComparison.OrdinalIgnoreCase)).ThenBy(lm => lm.Layername).ToList();
        }
        /// <summary>
        /// Use this method to automatically create a valid material map based on an existing list of layer names and materials strings
        /// </summary>
        /// <param name="materialInfo"></param>
        public void CreateMaterialMap(List<TagKeyValue<string, string>> materialInfo)
        {
            // Only the map is cleared. DeletedLayers is kept, so reserved IDs are still respected
            // by Add.
            this.map.Clear();
            for (int i = 0; i < materialInfo.Count; i++)
            {
                var kvp = materialInfo[i];
                int valuePosition = 0;
                var lMat = MaterialHelper.ParseParams(kvp.Value, ref valuePosition);
                // Add the layer material to the map;
                var matID = i;
                string uniqueName = lMat.Name + matID;
                // lMat.Name must parse as a Material_Types member, otherwise Enum.Parse throws and
                // the map is left partly built.
                MaterialDetails details = new MaterialDetails(uniqueName, (Helper.Material_Types)Enum.Parse(typeof(Helper.Material_Types), lMat.Name), kvp.Value, "Others");
                //Make sure material names are unique;
                while (MaterialLibrary.Instance.FindBy(uniqueName) != null)
                {
                    matID++;
                    uniqueName = lMat.Name + matID;
                }
                details.Name = uniqueName;
                
                //Almost all the time materials with the same materials strings will have different names. The idea is to try creating a material map with 
                //just a few materials so the layers could use the same material, without running into memory problems.
                var existingMatDetails = MaterialLibrary.Instance.FindByMaterialString(details.MaterialString);
                // An existing material with the same string is reused, and the generated unique
                // name is then discarded.
                if (existingMatDetails != null)
                {
                    details = existingMatDetails;
                }
                else
                {
                    MaterialLibrary.Instance.AddToLibrary(details);
                }

                var lyrMat = new LayerMaterial(kvp.Key, details.ID, false);
                this.Add(lyrMat);
            }
        }        
    }
}

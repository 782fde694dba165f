/*
 * Runs triangulation through a data-access service that DataLayerFactory creates by the name
 * "Triangulate", and turns its failures into user messages and logs. Each triangulating entry
 * point first builds a material map, then calls Initialize on the data layer, and only then asks
 * it to triangulate. The data layer records failures in FailedIdsByErrorTypes. From those, the
 * class builds a message, logs the handle ids and, when selection was by handle id, creates a
 * group of the failed entities. A separate flood-fill over LightTriangle lists collects
 * neighbouring triangles by shared vertices, and FindWindowTriangles must run before
 * FindNearbyTriangles.
 */
using BridaNex;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using TriangleNet.Geometry;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Entity = DrasaVan.DataAccessLayer.Framework.Entity;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework.Materials;

namespace DrasaVan.BusinessLayer
{
    public class TriangulateBll : EntityBll
    {
        /// <summary>
        /// Indices into the triangle list passed to FindNearbyTriangles; it only ever grows, so
        /// results build up across calls on the same instance.
        /// </summary>
        private HashSet<int> NeighbourTriangles { get; set; }
        /// <summary>
        /// Set through an "as" cast in the constructor, so it is null if the factory returns
        /// something that is not an ITriangulateDal; only the two cancellation methods check for
        /// that.
        /// </summary>
        private ITriangulateDal triDal;
        /// <summary>
        /// Filled by FindWindowTriangles; FindNearbyTriangles reads it and throws if it was never
        /// filled.
        /// </summary>
        private List<LightTriangle> winsTriangles;
        private GroupBll groupBll;
        /// <summary>
        /// Replaced on every Triangulate call with a map built from the material library, or with
        /// an empty map when the library is null.
        /// </summary>
        public Dictionary<string, Tuple<LayerMaterial, MaterialDetails>> MaterialMaps;
        public TriangulateBll() : base(true)
        {
            triDal = DataLayerFactory.CreateDalInstance("Triangulate") as ITriangulateDal;
            groupBll = new GroupBll();
            NeighbourTriangles = new HashSet<int>();
        }

        public Dictionary<string, Tuple<LayerMaterial, List<DataAccessLayer.Framework.ID>>> Layer_Entities
        {
            // Passes through to the data layer's per-layer map, so it reflects whatever the last
            // triangulation filled in.
            get { return triDal.Layer_Entities; }
        }


        /// <summary>
        /// determines whether error occured during triangulation
        /// </summary>
        public bool TriangulationErrorOccured()
        {

            // A key whose id list is empty does not count, so the result is true only when at
            // least one error type actually holds failed ids.
            if (triDal.FailedIdsByErrorTypes.HasElement())
            {

                return triDal.FailedIdsByErrorTypes.Any(kvp => kvp.Value.HasElement());

            }
            return false;
        }

        /// <summary>
        /// set cancel conversion to false. It should be called before triangulate to
        /// unset the flag that might been set in previous cancellation
        /// </summary>
        public void SetCancelConversionToken()
        {
            // The null check protects against a failed cast in the constructor; when triDal is
            // null the call does nothing.
            if (triDal != null)
            {
                triDal.SetCancelConversionToken();
            }
        }

        /// <summary>
        /// cancel the conversion by setting the cancel conversion flag any loop that 
        /// might be set and checked will be cancelled
        /// </summary>
        public void RequestConversionCancellation()
        {
            if (triDal != null)
            {
                triDal.CancelConversion();
            }
        }

        /// <summary>
        /// triangulates a Group of entities and writes log to a file
        /// </summary>
        public List<DataAccessLayer.Framework.LEntity> Triangulate(string groupname, string filename, bool triangulateWindows,
            MaterialLibrary material_lib, DataAccessLayer.Framework.Point3D shiftCoord = null, List<string> conversionExclusionTypes = null,
            bool load_MaterialEntitiesMap = false)
        {
            // The log writer stays null when no filename is given, and the data layer receives
            // null in that case.
            StreamWriter fw = null;
            try
            {
                if (!string.IsNullOrWhiteSpace(filename))
                {
                    if (File.Exists(filename))
                        File.Delete(filename);
                    // Uses a 64 KB buffer with AutoFlush off, so the log is only guaranteed on
                    // disk after the Flush in the finally block, which runs even when
                    // triangulation throws.
                    fw = new StreamWriter(filename, false, Encoding.UTF8, 65536);
                    fw.AutoFlush = false;
                }
                MaterialMaps = material_lib.MaterialSection.ToDictionary();
                foreach (var kvp in MaterialMaps)
                {
                    var layerMat = kvp.Value.Item1;
                    // The containment test upper-cases both strings, which makes it
                    // case-insensitive to match the IgnoreCase replacement below.
                    if (layerMat.GroupNames != null && layerMat.GroupNames.ToUpper().Contains(groupname.ToUpper()))
                    {
                        // Removes every occurrence of the group name from the list, ignoring case;
                        // for example, "WallsROOF" with group "roof" becomes "Walls". The name is
                        // escaped, so regex characters in it are matched literally.
                        layerMat.GroupNames = Regex.Replace(layerMat.GroupNames, Regex.Escape(groupname), "", RegexOptions.IgnoreCase);
                    }
                }
                // Initialize must come before Triangulate, because it hands the data layer the
                // shift, the material map and the detection flags for this run.
                triDal.Initialize(shiftCoord, MaterialMaps, material_lib.UseUserMaterialsMap, material_lib.DetectInteriorSurfaces, material_lib.DetectWindowFrames,
                    material_lib.MaterialSection.LastID);

                var ents = triDal.Triangulate(groupname, fw, triangulateWindows, conversionExclusionTypes, load_MaterialEntitiesMap);
                var failedGroupName = groupname + "_TriangulationErrors";
                // Any error group from an earlier run is deleted before the error check.
                // GetTriangulationErrorMessage then recreates it only if this run failed again and
                // selection was by handle id.
                groupBll.Delete(failedGroupName);

                if (this.TriangulationErrorOccured())
                {
                    // Returns the triangulated entities only when no error type holds ids;
                    // otherwise it throws with a message prefixed by the group name.
                    throw new Exception(groupname + " group: " + GetTriangulationErrorMessage(triDal.FailedIdsByErrorTypes, failedGroupName));
                }

                return ents;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (fw != null)
                {
                    fw.Flush();
                    fw.Close();
                }
            }
        }

        /// <summary>
        /// triangulateSelection of entities. material map set to null if not needed
        /// </summary>
        public List<LEntity> Triangulate<T>(T[] ents, string filename, MaterialLibrary material_lib, 
            DataAccessLayer.Framework.Point3D shiftCoord = null,  bool triangulatePoly = false,
            bool loadMaterialEntitiesMap=false)

        {
            StreamWriter fw = null;
            try
            {
                if (!string.IsNullOrWhiteSpace(filename))
                {
                    if (File.Exists(filename))
                        File.Delete(filename);
                    fw = File.CreateText(filename);
                }

                // With no material library, these defaults mean no user map, no interior-surface
                // or window-frame detection, and a last layer id of -1.
                var useUserMaterialsMap = false;
                var lastLayerId = -1;
                var detectInteriorSurfaces = false;
                var detectWindowFrames = false;
                if (material_lib != null)
                {
                    MaterialMaps = material_lib.MaterialSection.ToDictionary();
                    useUserMaterialsMap = material_lib.UseUserMaterialsMap;
                    lastLayerId = material_lib.MaterialSection.LastID;
                    detectInteriorSurfaces = material_lib.DetectInteriorSurfaces;
                    detectWindowFrames = material_lib.DetectWindowFrames;
                }
                else
                {
                    MaterialMaps = new Dictionary<string, Tuple<LayerMaterial, MaterialDetails>>();
                }

                triDal.Initialize(shiftCoord, MaterialMaps, useUserMaterialsMap, detectInteriorSurfaces, detectWindowFrames, lastLayerId);


                return triDal.Triangulate<T>(ents, triangulatePoly, loadMaterialEntitiesMap, Helper.GROUPS.R);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (fw != null)
                    fw.Close();
            }

        }

        /// <summary>
        /// call the dal service to triangulateSelection a polyline entity
        /// </summary>
        /// <param name="face">if a face represent a polylin or part of polyline we use this
        /// param to retrieve the polyline triangles</param>
        /// <param name="shiftCoord">shift the coordinates</param>
        /// <param name="isWindow">to be setted as window</param>
        public List<LEntity> TriangulatePolyline(DataAccessLayer.Framework.ID entId, Face face,
            DataAccessLayer.Framework.Point3D shiftCoord, bool isWindow)
        {
            return triDal.TriangulatePolyline(entId, face, shiftCoord, isWindow);
        }

        /// <summary>
        /// triangulate from the autocad command line
        /// </summary>
        public List<LEntity> TriangulateFromCommand(bool draw)
        {
            List<LEntity> entities = null;
            try
            {

                // Uses a zero shift, a null material map, all detection flags off and a last layer
                // id of -1, because command-line runs have no material library.
                triDal.Initialize(DataAccessLayer.Framework.Point3D.Zero, null, false, false, false, -1);
                var ids = GetEntitiesFromCommand("\nSelect entities", FilterType.Face);
                entities = triDal.Triangulate(ids, false, false, Helper.GROUPS.R);
                if (draw)
                {
                    // The Cast assumes every returned entity is a LightTriangle and throws
                    // InvalidCastException if one is not.
                    this.InsertTriangles(entities.Cast<LightTriangle>().ToArray(), "Triangles");
                }



            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // With an empty group name no error group is created, so the effect of this call
                // is to log the failed handle ids; the returned message is discarded.
                if (draw && this.TriangulationErrorOccured())
                {
                    GetTriangulationErrorMessage(triDal.FailedIdsByErrorTypes, "");
                }



            }

            return entities;


        }


        /// <summary>
        /// gets the triangulation error message for the failed triangulation
        /// </summary>
        public string GetTriangulationErrorMessage(Dictionary<Helper.TriangulationErrorType, List<DataAccessLayer.Framework.ID>> failedIdsByErrorTypes, string errorGroupName)
        {
            var errorMessage = "Cannot triangulate some of the objects\n";
            // Chooses the plural form and verb together: a count of 3 gives "s are" ("3 Xrefs
            // are"), and a count of 1 gives " is" ("1 Xref is").
            Func<int, string> pluralize = count => count > 1 ? "s are" : " is";

            if (failedIdsByErrorTypes.HasElement())
            {
                var failedIds = new List<DataAccessLayer.Framework.ID>();
                foreach (var kvp in failedIdsByErrorTypes)
                {
                    if (kvp.Value.HasElement())
                    {
                        var objectCount = kvp.Value.Count;
                        // Ids are gathered for every key with ids, including error types that have
                        // no message branch below, so those still reach the group and the log.
                        kvp.Value.ForEach(id => failedIds.Add(id));
                        if (kvp.Key == Helper.TriangulationErrorType.error)
                        {
                            var err = string.Format("{0} object", objectCount) + (objectCount > 1 ? "s" : "");
                            errorMessage += err + " failed to triangulate.\n";
                        }
                        else if (kvp.Key == Helper.TriangulationErrorType.invalid)
                        {
                            var err = string.Format("{0} Xref{1}", objectCount, pluralize(objectCount));
                            errorMessage += err +
                            " in the group but not loaded. Load the Xref Or Remove it from the groupand try again\n";
                        }
                        else if (kvp.Key == Helper.TriangulationErrorType.hidden)
                        {
                            var err = string.Format("{0} object{1}", objectCount, pluralize(objectCount));
                            errorMessage += err + " hidden. End object isolation and try again\n";
                        }
                        else if (kvp.Key == Helper.TriangulationErrorType.Cad_Reference_Not_Loaded)
                        {
                            var err = string.Format("{0} Cad link{1}", objectCount, pluralize(objectCount));
                            errorMessage += err + " in the group but not loaded.\n";
                            errorMessage += "Reload the Cad link Or Remove it from the group and try again\n";
                        }
                        else if (kvp.Key == Helper.TriangulationErrorType.RevitLink_Not_Loaded)
                        {
                            var err = string.Format("{0} Revit link{1}", objectCount, pluralize(objectCount));
                            errorMessage += err + " in the group but not loaded.\n";
                            errorMessage += "Reload the Revit link Or Remove it from the group and try again\n";
                        }
                    }
                }

                //now create an error group for the entities that were failed and notify
                if (failedIds.HasElement())
                {
                    //create the new group only when we are executing select by handle ID. 
                    //it is not necessary to create the new group when the ids are selected 
                    //in memory
                    if (!string.IsNullOrWhiteSpace(errorGroupName) && triDal.MessageForSelectById.Contains("SelectByHandleId"))
                    {
                        groupBll.Add(errorGroupName, failedIds, false);
                    }

                    var count = 0;
                    var sb = "";
                    foreach (var id in failedIds)
                    {
                        sb += id.HandleId + ", ";
                        // The counter is incremented before the test, so a line break follows
                        // every 11th id rather than every 10th.
                        if (++count > 10)
                        {
                            count = 0;
                            sb += "\n";
                        }

                    }

                    Helper.Logger.Log("The objects with the below ids failed to triangulate");
                    Helper.Logger.Log(sb);
                    if (triDal.MessageForSelectById.Contains("SelectByHandleId"))
                    {
                        // This hint is added only under the SelectByHandleId condition, so it does
                        // not point to a group when none was created through handle-id selection.
                        errorMessage += "Please check the " + errorGroupName + " group to highlight the objects. ";
                    }
                    errorMessage += "Check the log file for the ids.\n";
                }

            }

            return errorMessage;

        }

        /// <summary>
        /// Treats any triangle whose EntityType is -1 or greater as a window triangle, and replaces
        /// the previous list on each call.
        /// </summary>
        public void FindWindowTriangles(List<LightTriangle> tris)
        {
            winsTriangles = new List<LightTriangle>();
            foreach (var item in tris)
            {
                if (item.EntityType >= -1)
                    winsTriangles.Add(item);
            };
        }
        /// <summary>
        /// Grows NeighbourTriangles from the seed by shared vertices, a breadth-style fill that
        /// uses the set itself as the work queue. The loop bound is re-read on each pass, so
        /// indices added during the loop are visited too.
        /// </summary>
        public void FindNearbyTriangles(int seedIndex, List<LightTriangle> tris)
        {

            // An out-of-range seed, or an empty window list, returns without even adding the seed.
            if (seedIndex < 0 || seedIndex >= tris.Count)
                return;


            if (winsTriangles.Count == 0)
                return;

            NeighbourTriangles.Add(seedIndex);
            for (int i = 0; i < NeighbourTriangles.Count; i++)
            {
                // ElementAt walks the set from the start each time, and each vertex search below
                // scans the whole list, so the cost grows roughly quadratically with the number of
                // triangles.
                seedIndex = NeighbourTriangles.ElementAt(i);
                var seed = tris[seedIndex];


                var share_ModelWindowVertex = false;
                foreach (var winTriangle in winsTriangles)
                {
                    if (ShareCommonVertices(seed, winTriangle))
                    {
                        share_ModelWindowVertex = true;
                        break;
                    }
                }

                // A triangle that shares a vertex with any window triangle is kept but not
                // expanded, so the fill stops at the window boundary. A seed that is itself a
                // window triangle shares vertices with itself, so only the seed is added.
                if (!share_ModelWindowVertex)
                {
                    FindNearbyTriangle(seed.P0, seedIndex, tris);
                    FindNearbyTriangle(seed.P1, seedIndex, tris);
                    FindNearbyTriangle(seed.P2, seedIndex, tris);
                }
            }
        }

        /// <summary>
        /// Adds every other triangle not already in the set that has v as one of its corners, with
        /// equality decided by LightVector's == operator.
        /// </summary>
        void FindNearbyTriangle(LightVector v, int currentindex, List<LightTriangle> tris)
        {

            for (int t = 0; t < tris.Count; t++)
            {
                var tri = tris[t];
                if (t != currentindex && !NeighbourTriangles.Contains(t))
                {
                    if (v == tri.P0 || v == tri.P1 || v == tri.P2)
                    {
                        NeighbourTriangles.Add(t);
                    }
                }
            }

        }
        /// <summary>
        /// Checks all nine corner pairs and returns true on the first match, so touching at a
        /// single vertex is enough.
        /// </summary>
        bool ShareCommonVertices(LightTriangle t1, LightTriangle t2)
        {
            if (t1.P0 == t2.P0 || t1.P0 == t2.P1 || t1.P0 == t2.P2)
                return true;

            if (t1.P1 == t2.P0 || t1.P1 == t2.P1 || t1.P1 == t2.P2)
                return true;
            if (t1.P2 == t2.P0 || t1.P2 == t2.P1 || t1.P2 == t2.P2)
                return true;

            return false;
        }


    }

}

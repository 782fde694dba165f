/*
 * Builds acceleration structures for the PROPOSED and EXISTING groups of a model. Each group's
 * triangles are taken from memory or parsed from its assets. SURROUNDING or PVH context triangles
 * are appended after them, their materials are merged into one shared table, and a bounding box is
 * computed before every accelerator creator runs on that list. With convertToGpu, a combined
 * EXISTING-plus-PROPOSED model is also built through the first BVH creator and stored under
 * COMBINED. SetCancelConversionToken must register the creators before
 * RequestConversionCancellation can abort them, and ConvertModel clears that registration when it
 * finishes. The class also writes protobuf octree files and checks a text file for an oconv header
 * line.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;
using BridaNex;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.AccelerateDataStructure;
using DrasaVan.DataAccessLayer.Framework.Materials;
using AggregateMethod = BridaNex.Helper.AggregateMethod;
using GROUPS = BridaNex.Helper.GROUPS;
using Logger = BridaNex.Helper.Logger;
using ProtoBufHelper = SerializationHelper.ProtoBufHelper;

#endregion

namespace DrasaVan.Converter
{
    /// <summary>
    /// Converter Class
    /// </summary>
    public class Converter
    {
        /// <summary>
        /// Index in the list handed to the creators where the group's own triangles end and the
        /// appended context triangles begin, or -1 when nothing is appended. It is reset for each
        /// group in ConvertModel, so afterwards it holds only the last group's value.
        /// </summary>
        int nTi = -1;
        #region Non Public Methods

        /// <summary>
        /// Creators that RequestConversionCancellation aborts. The field is set by
        /// SetCancelConversionToken and cleared in ConvertModel's finally block.
        /// </summary>
        private List<IAcceleraterCreater> currentAcceleratorCreators;
        #endregion

        /// <summary>
        /// Sets the cancel conversion token.
        /// </summary>
        /// <param name="acceleratorCreators">The accelerator creators.</param>
        public void SetCancelConversionToken(List<IAcceleraterCreater> acceleratorCreators)
        {
            // ConvertModel does not register its own argument here, so call this with the same
            // list before converting if the run must be cancellable.
            this.currentAcceleratorCreators = acceleratorCreators;
        }

        /// <summary>
        /// Requests the conversion cancellation.
        /// </summary>
        public void RequestConversionCancellation()
        {
            // Read once into a local so the loop works on one list, even if ConvertModel's finally
            // block clears the field meanwhile.
            var creators = this.currentAcceleratorCreators;
            if (creators.HasElement<IAcceleraterCreater>())
            {
                foreach (var acceleratorCreator in creators)
                {
                    // This only sets the flag; nothing here waits for the creators to stop.
                    acceleratorCreator.Abort = true;
                }
            }
        }

        /// <summary>
        /// Converts the model.
        /// </summary>
        /// <param name="acceleratorCreators">The accelerator creators.</param>
        /// <param name="modelDetails">The model details.</param>
        /// <param name="convertToGpu">if set to <c>true</c> the combined model is created as well.</param>
        /// <returns><c>true</c> if all accelerators were created; otherwise, <c>false</c>.</returns>
        public bool ConvertModel(List<IAcceleraterCreater> acceleratorCreators, Dictionary<GROUPS, ModelDetails> modelDetails, bool convertToGpu = false)
        {
            // Stays true only if every creator returns a model for every processed group; the
            // combined build does not change it.
            bool result = true;
            try
            {
                if (modelDetails == null)
                {
                    Logger.Log("modelDetails is null", LogCategory.Error);
                    return false;
                }
                List<LEntity> surroundingEntities = null;
                Dictionary<int, Material> surroundingMaterials = null;
                // The SURROUNDING triangles are later appended to each processed group. If the
                // group is missing or yields no triangles, isSurroundingValid stays false.
                if (modelDetails.ContainsKey(GROUPS.SURROUNDING))
                {
                    var surroundingModelDetails = modelDetails[GROUPS.SURROUNDING];
                    // Entities held in memory take priority; the asset file (text triangles, as
                    // for the PHN and OSR groups below) is read only when the list is empty.
                    surroundingEntities = surroundingModelDetails.Entities.HasElement() ? surroundingModelDetails.Entities : new GridAcceleraterCreater().ParseTriangles(surroundingModelDetails);
                    // Only the first entity's mesh is used as the source of the material table.
                    if (surroundingEntities.HasElement() && surroundingEntities[0].Mesh != null)
                    {
                        // A null mesh on the first entity leaves surroundingMaterials null, which
                        // skips the surrounding material merge in the group loop.
                        surroundingMaterials = ProtoBufHelper.DeSerialize<Dictionary<int, Material>>(ProtoBufHelper.Serialize(surroundingEntities[0].Mesh.Materials));
                    }
                }
                var isSurroundingValid = surroundingEntities.HasElement();

                List<LEntity> pFrontAndBackFaceTriangles = null;
                Dictionary<int, Material> foImplicitMaterials = null;
                // PVH triangles are folded into the surrounding list when one exists; otherwise
                // they are appended to each group directly in the else branch below.
                if (modelDetails.ContainsKey(GROUPS.PVH))
                {
                    var implicitModelDetails = modelDetails[GROUPS.PVH];
                    pFrontAndBackFaceTriangles =
                        implicitModelDetails.Entities.HasElement()
                            ? implicitModelDetails.Entities
                            : new GridAcceleraterCreater().ParseTriangles(implicitModelDetails);

                    if (pFrontAndBackFaceTriangles.HasElement())
                    {
                        // A null first mesh leaves foImplicitMaterials null, so no PVH materials
                        // are merged on either path.
                        foImplicitMaterials = pFrontAndBackFaceTriangles[0].Mesh == null ? null :
                            ProtoBufHelper.DeSerialize<Dictionary<int, Material>>(
                                ProtoBufHelper.Serialize(pFrontAndBackFaceTriangles[0].Mesh.Materials));

                        if (isSurroundingValid)
                        {
                            // PVH triangles are moved into the surrounding mesh
                            var ms = surroundingEntities[0].Mesh;
                            // New vertices go after the existing ones, so each copied triangle
                            // gets three fresh indices. With 100 vertices, the first triangle gets
                            // 100, 101 and 102, and the next gets 103, 104 and 105.
                            var index = ms.Vertices.Count;
                            var pvhSurroundingTris = new List<LEntity>();
                            foreach (var lEntity in pFrontAndBackFaceTriangles)
                            {
                                // Entities that are not LightTriangle are skipped and never reach
                                // the surrounding list.
                                var lTri = lEntity as LightTriangle;
                                if (lTri != null)
                                {
                                    ms.Vertices.Add(lTri.P0);
                                    ms.Vertices.Add(lTri.P1);
                                    ms.Vertices.Add(lTri.P2);
                                    // The copy points at the surrounding mesh but keeps its own
                                    // material index, so that index must resolve in the merged
                                    // table built just below.
                                    var t = new LightTriangle(index, index + 1, index + 2, ms, lTri.MaterialIndex);
                                    index += 3;
                                    t.Tag = lTri.Tag;
                                    pvhSurroundingTris.Add(t);
                                }
                            }
                            surroundingEntities.AddRange(pvhSurroundingTris);

                            if (foImplicitMaterials.HasElement())
                            {
                                if (surroundingMaterials.HasNoElement())
                                {
                                    surroundingMaterials = new Dictionary<int, Material>();
                                }
                                // When a key clashes, the surrounding material wins; PVH materials
                                // only fill keys that are missing.
                                foreach (var m in foImplicitMaterials)
                                {
                                    if (!surroundingMaterials.ContainsKey(m.Key))
                                        surroundingMaterials.Add(m.Key, m.Value);
                                }
                            }
                        }
                    }
                }

                ModelDetails combinedModel = null;
                List<LEntity> lightConvertedEntities = null;
                // Only PROPOSED and EXISTING are converted. The combined model is built only if
                // this enumeration reaches PROPOSED before EXISTING, because
                // lightConvertedEntities is captured at PROPOSED.
                foreach (var currentModelDetailKvp in modelDetails)
                {
                    var currentModelDetail = currentModelDetailKvp.Value;
                    if (currentModelDetail.GroupName == GROUPS.PROPOSED || currentModelDetail.GroupName == GROUPS.EXISTING)
                    {
                        Logger.Log($"{currentModelDetail.AggregateName} {(isSurroundingValid ? "SURROUNDING" : string.Empty)}");

                        List<LEntity> tris;
                        // When the entities are in memory, tris is the group's own Entities list,
                        // so the AddRange calls below grow that list too.
                        tris = currentModelDetail.Entities.HasElement()
                            ? currentModelDetail.Entities
                            : new GridAcceleraterCreater().ParseTriangles(currentModelDetail);
                        if (tris.HasNoElement())
                        {
                            Logger.Log("No triangle is extracted for " + currentModelDetail.AggregateName, LogCategory.Error);
                            // Returning here stops the whole conversion and leaves later groups
                            // unconverted; the finally block still clears the registered creators.
                            return false;
                        }
                        if (convertToGpu && currentModelDetail.GroupName == GROUPS.PROPOSED)
                        {
                            // The snapshot is taken before anything is appended, so it holds only
                            // PROPOSED's own triangles for the combined build.
                            lightConvertedEntities = new List<LEntity>(tris);
                        }

                        nTi = -1;
                        if (isSurroundingValid)                        
                        {
                            // EC Tris = TRIS [IMP TRIS + SUR TRIS]

                            var phnMaterials = tris[0].Mesh.Materials;

                            // With 500 own triangles, nTi is 500, and the appended triangles
                            // occupy index 500 onward.
                            nTi = tris.Count;
                            // Any PVH triangles already sit inside surroundingEntities, so they
                            // are appended only once.
                            tris.AddRange(surroundingEntities);
                            if (surroundingMaterials != null)
                            {
                                // The group's materials win on a clash. Afterwards the group mesh
                                // and the first surrounding mesh share one dictionary, so the
                                // appended triangles' material indices resolve through the same
                                // table.
                                foreach (var srMaterial in surroundingMaterials)
                                {
                                    if (!phnMaterials.ContainsKey(srMaterial.Key))
                                        phnMaterials.Add(srMaterial.Key, srMaterial.Value);
                                }
                                surroundingEntities[0].Mesh.Materials = phnMaterials;
                            }
                        }
                        else 
                        {
                            // Without a surrounding group, PVH triangles are appended with their
                            // own meshes, again after the group's triangles.
                            if (pFrontAndBackFaceTriangles.HasElement())
                            {
                                // EC Tris = TRIS [IMP TRIS + SUR TRIS]

                                var phnMaterials = tris[0].Mesh.Materials;
                                nTi = tris.Count;
                                tris.AddRange(pFrontAndBackFaceTriangles);
                                if (pFrontAndBackFaceTriangles[0].Mesh != null && foImplicitMaterials.HasElement())
                                {
                                    // As in the surrounding case, group materials win on a clash,
                                    // and the PVH mesh is switched to the group's table.
                                    foreach (var m in foImplicitMaterials)
                                    {
                                        if (!phnMaterials.ContainsKey(m.Key))
                                            phnMaterials.Add(m.Key, m.Value);
                                    }
                                    pFrontAndBackFaceTriangles[0].Mesh.Materials = phnMaterials;
                                }
                            }
                        }
                        var bbox = tris[0].GetBBox();
                        var lockObj = new object();
                        // Each worker widens its own box, starting from the seed, over its share
                        // of indices, and the final delegate merges the partial boxes under the
                        // lock. Seeding with tris[0]'s box does not change the result, because
                        // that triangle is part of the union anyway.
                        Parallel.For(0, tris.Count, () => bbox, (i, loop, bb) =>
                        {
                            bb = LBBox.Surround(bb, tris[i].GetBBox());
                            return bb;
                        },
                            x =>
                            {
                                lock (lockObj)
                                {
                                    bbox = LBBox.Surround(bbox, x);
                                }
                            }
                        );
                        // The stored box covers the appended context triangles as well as the
                        // group's own; for PROPOSED it is read again by the combined step.
                        currentModelDetail.BoundingBox = new BoundingBox(Point3D.FromLightVector(bbox.Extends[0]), Point3D.FromLightVector(bbox.Extends[1]));

                        foreach (var acceleratorCreator in acceleratorCreators)
                        {
                            // Every creator gets the same list, box and nTi. One failing creator
                            // makes result false, but the remaining creators still run.
                            var model = acceleratorCreator.Create(tris, bbox, currentModelDetail, nTi);
                            result &= model != null;
                        }

                        if (convertToGpu && currentModelDetail.GroupName == GROUPS.EXISTING && lightConvertedEntities != null)
                        {
                            // Only the first BVH creator builds the combined model; if there is
                            // none, no combined model is made.
                            var slcr = acceleratorCreators.Where(ac => ac.AggregateType == AggregateMethod.BVH).FirstOrDefault();
                            if (slcr != null && modelDetails.ContainsKey(GROUPS.PROPOSED))
                            {
                                // PROPOSED's box was stored when that group was processed earlier
                                // in this loop and includes whatever was appended to it.
                                var bottomLeft = modelDetails[GROUPS.PROPOSED].BoundingBox.BottomLeft.ToLightVector();
                                var topRight = modelDetails[GROUPS.PROPOSED].BoundingBox.TopRight.ToLightVector();
                                var phnBBox = new LBBox(bottomLeft, topRight);

                                var phnSurroundingBBox = LBBox.Surround(bbox, phnBBox);

                                var srMaterials = tris[0].Mesh.Materials;

                                // pm0 marks where the PROPOSED triangles start. With 400 EXISTING
                                // triangles and 300 appended context triangles, nTi is 400, pm0 is
                                // 700, and PROPOSED occupies index 700 onward.
                                var pm0 = tris.Count;

                                tris.AddRange(lightConvertedEntities);
                                // EXISTING materials win on a clash, and the PROPOSED mesh is then
                                // switched to this shared table.
                                foreach (var rpMaterial in lightConvertedEntities[0].Mesh.Materials)
                                {
                                    if (!srMaterials.ContainsKey(rpMaterial.Key))
                                        srMaterials.Add(rpMaterial.Key, rpMaterial.Value);
                                }
                                lightConvertedEntities[0].Mesh.Materials = srMaterials;

                                // Cloned from the EXISTING details and then renamed, so every
                                // other setting comes from that group.
                                combinedModel = currentModelDetail.Clone();
                                combinedModel.GroupName = GROUPS.COMBINED;
                                combinedModel.AggregateName = GROUPS.COMBINED.ToString();
                                combinedModel.BoundingBox = new BoundingBox(Point3D.FromLightVector(phnSurroundingBBox.Extends[0]),
                                    Point3D.FromLightVector(phnSurroundingBBox.Extends[1]));
                                slcr.CreateCombined(tris, phnSurroundingBBox, combinedModel, nTi, pm0);
                            }
                        }
                    }
                }

                if (combinedModel != null)
                {
                    // Added after the loop, because changing the dictionary while it is being
                    // enumerated would throw.
                    modelDetails[GROUPS.COMBINED] = combinedModel;
                }
            }
            catch (FaultException fe)
            {
                // Only FaultException is caught here; any other exception propagates after the
                // finally block runs. The stack trace is added only when the fault carries an
                // ExceptionDetail.
                string msg = "FaultException: " + fe.Message;
                MessageFault messageFault = fe.CreateMessageFault();
                if (messageFault.HasDetail)
                {
                    ExceptionDetail exceptionDetail = messageFault.GetDetail<ExceptionDetail>();
                    msg = msg + "\n\nStack Trace: " + exceptionDetail.StackTrace;
                }
                Logger.Log(msg, LogCategory.Error);
                result = false;
            }
            finally
            {
                // Runs on every exit, so a later cancellation request does not touch these
                // creators.
                this.currentAcceleratorCreators = null;
            }
            return result;
        }

        /// <summary>
        /// Creates the oct tree.
        /// </summary>
        /// <param name="shapes">The shapes.</param>
        /// <param name="celldimension">The celldimension.</param>
        /// <param name="documentAssetsFolder">The document assets folder.</param>
        /// <param name="octreeFileName">Name of the octree file.</param>
        /// <returns><c>true</c> if the octree was created; otherwise, <c>false</c>.</returns>
        public bool CreateOctree(List<LEntity> shapes, double celldimension, string documentAssetsFolder, string octreeFileName)
        {
            try
            {
                // An empty list throws here; like any other failure, the exception is logged and
                // rethrown.
                var bbox = shapes[0].GetBBox();
                for (int i = 0; i < shapes.Count; i++)
                {
                    // Null boxes are skipped, but the first shape's box seeds the union without a
                    // null check.
                    LBBox box = shapes[i].GetBBox();
                    if (box != null)
                    {
                        bbox = LBBox.Surround(bbox, box);
                    }
                }
                Octree oct = new Octree(bbox, shapes, celldimension);
                if (oct != null)
                {
                    // With a blank folder, the octree is built but not saved, and the method still
                    // returns true.
                    if (!string.IsNullOrWhiteSpace(documentAssetsFolder))
                    {
                        string docAssetsFolder = Path.Combine(documentAssetsFolder, "content");
                        Directory.CreateDirectory(docAssetsFolder);
                        // The file is written to the folder's content subfolder with the name
                        // uppercased, so "level1" becomes LEVEL1.OCT; any existing file is deleted
                        // first.
                        string path = Path.Combine(docAssetsFolder, octreeFileName.ToUpper() + ".OCT");
                        if (File.Exists(path))
                        {
                            File.Delete(path);
                        }
                        ProtoBufHelper.Serialize(oct, path);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
                throw ex;
            }
            return true;
        }

        /// <summary>
        /// Determines whether [is valid radiance octree] [the specified filename].
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <returns>
        ///   <c>true</c> if [is valid radiance octree] [the specified filename]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsValidRadianceOctree(string filename)
        {
            // Missing or empty files fail before any reading.
            if (!File.Exists(filename))
            {
                return false;
            }
            FileInfo fi = new FileInfo(filename);
            if (fi.Length == 0)
            {
                return false;
            }
            using (StreamReader reader = new StreamReader(filename))
            {
                string line = string.Empty;
                int fallbackCount = 10;
                // Reads until a line starts with "oconv" in any case, but reads at most 10 lines.
                // If none of the first 10 lines matches, line holds the 10th line, which must then
                // contain "assets" itself. A file shorter than that leaves line null, which fails.
                while ((line = reader.ReadLine()) != null && line.ToLower().StartsWith("oconv") == false && (--fallbackCount > 0))
                {

                }
                // Find something like "assets\\Base_Level_-_5460366.MAT"
                if (line == null || line.ToLower().IndexOf("assets") == -1)
                {
                    return false;
                }
            }
            return true;
        }
    }
}

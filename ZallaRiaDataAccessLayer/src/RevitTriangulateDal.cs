/*
 * Converts Revit elements into triangles tagged with layer materials, either for all entity ids of
 * a group, for a given array of ids, or for one registered outline. A run begins with StartRun,
 * which resets the static state: the output list, the shared LightMesh, the vertex index map, the
 * layer entities and a fresh set of per-kind DALs. Each element goes through TriangulateObjType,
 * which picks a DAL by element type; that DAL walks the geometry, meshes each face, resolves its
 * layer through SetMaterial into the material map and passes the mesh to GetTrianglesFromMesh.
 * GetTrianglesFromMesh either writes text lines or adds deduplicated vertices and triangles to the
 * shared mesh. Because the state is static, every per-kind DAL writes into the same output, and
 * switching hostDocument and geometryTransform for a linked element affects them all until the
 * loop restores the host values.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using BridaNex;
using static BridaNex.Helper;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.Materials;
using ZallaRia.DataAccessLayer.Wrapper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

using Face = Autodesk.Revit.DB.Face;
using Material = Autodesk.Revit.DB.Material;
using Mesh = Autodesk.Revit.DB.Mesh;
using FrameworkMaterial = DrasaVan.DataAccessLayer.Framework.Materials.Material;

namespace ZallaRia.DataAccessLayer
{
    /// <summary>
    /// Turns the elements of a group into triangles with materials for the calculations. Each kind
    /// of element is handed to the triangulate DAL made for it; the run state is shared by all of
    /// them, so a linked model can switch the document and transform for the elements inside it.
    /// </summary>
    class RevitTriangulateDal : RevitBaseDal, ITriangulateDal
    {
        /// <summary>
        /// Holds the layer value passed as the second LayerMaterial argument when
        /// GetMaterialFromEntity builds a new layer.
        /// </summary>
        protected static class Layer
        {
            /// <summary>No material id assigned.</summary>
            public const int NA = 0;
        }

        #region Run state shared by every triangulate DAL
        /// <summary>
        /// The document that materials are looked up in: the link's document while a linked element
        /// is processed, the host document otherwise.
        /// </summary>
        protected static Document hostDocument;
        /// <summary>
        /// Applied by TransformGeometryElement; while it is the identity, geometry is used as it
        /// comes.
        /// </summary>
        protected static Transform geometryTransform = Transform.Identity;
        /// <summary>
        /// -1 means the element is in the host model; otherwise it holds the link instance id that
        /// AddFailedId and LoadLayerEntities store as NativeObject, so a linked element can be told
        /// apart from a host element with the same id.
        /// </summary>
        protected static long linkedModelElementId = -1;
        protected static int nestedLevelIndex;
        protected static ICollection<ElementId> idsToTriangulate = new List<ElementId>();
        protected static ICollection<ElementId> idsToTriangulateLinkedModel = new List<ElementId>();
        /// <summary>
        /// Compared ignoring case; TriangulateObjType skips any element whose category name is in
        /// this set, whether the element is in the host or in a link.
        /// </summary>
        protected static HashSet<string> categoriesToExcludeFromRevitLink = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        protected static Dictionary<string, long> uniqueWindowIdsInGroup = new Dictionary<string, long>();
        /// <summary>
        /// Keyed by lower-cased layer name and filled on demand by SetMaterial, so each name maps
        /// to one material and one layer id; StartRun does not clear it, so it carries over between
        /// runs.
        /// </summary>
        protected static Dictionary<string, Tuple<LayerMaterial, MaterialDetails>> _materialsMap = new Dictionary<string, Tuple<LayerMaterial, MaterialDetails>>();
        /// <summary>
        /// The last layer id handed out; GetMaterialFromEntity pre-increments it, so a value of 5
        /// gives the next new layer id 6.
        /// </summary>
        protected static int lastLayerID = -1;
        protected static bool _useMaterialMap;
        protected static bool _detectInteriorSurfaces;
        protected static bool _detectWindowFrames;
        protected static bool _loadLayerEntities;
        /// <summary>
        /// Passed to Face.Triangulate, where Revit expects a value from 0 to 1 and a higher value
        /// gives more triangles.
        /// </summary>
        protected static double faceTriangulationLevelOfDetail = 0.5;

        /// <summary>
        /// Subtracted from every vertex before rounding, so output coordinates are relative to this
        /// point.
        /// </summary>
        private static Point3D shift = Point3D.Zero;
        /// <summary>
        /// When set, triangles are written as text lines and the tris list stays empty.
        /// </summary>
        private static StreamWriter writer;
        private static List<LEntity> tris;
        private static LightMesh mesh;
        /// <summary>
        /// Maps each rounded vertex to its index in the shared mesh, so triangles that share a
        /// corner share one vertex.
        /// </summary>
        private static Dictionary<LightVector, int> uniqueVertices;
        /// <summary>
        /// Written as the element number of each text line; it is incremented after an element is
        /// triangulated, so the first element's lines carry 0.
        /// </summary>
        private static int entCount;
        /// <summary>
        /// Entity type stamped on every triangle of the current run.
        /// </summary>
        private static int groupEntityType = -2;
        private static string groupName = string.Empty;
        private static Dictionary<string, Tuple<LayerMaterial, List<ID>>> layerEntities = new Dictionary<string, Tuple<LayerMaterial, List<ID>>>();
        private static Dictionary<TriangulationErrorType, List<ID>> failedIds;
        private CancellationTokenSource conversionCancellationToken;
        /// <summary>
        /// Recreated by StartRun; each instance inherits the static state above, so they all write
        /// into the same output.
        /// </summary>
        private static Dictionary<string, RevitTriangulateDal> dalsByKind;
        #endregion

        public Dictionary<string, Tuple<LayerMaterial, List<ID>>> Layer_Entities => layerEntities;

        public string MessageForSelectById => "Use the Revit Select by ID tool to check the object";

        public Dictionary<TriangulationErrorType, List<ID>> FailedIdsByErrorTypes { get => failedIds; set => failedIds = value; }

        /// <summary>
        /// Has to be called before CancelConversion, which cancels the source created here.
        /// </summary>
        public void SetCancelConversionToken()
        {
            conversionCancellationToken = new CancellationTokenSource();
        }

        public void CancelConversion() => conversionCancellationToken.Cancel();

        /// <summary>
        /// Null arguments fall back to a zero shift and an empty map. The failure lists are
        /// recreated with one empty list per error type, so failures from earlier runs are dropped.
        /// </summary>
        public void Initialize(Point3D ShiftCoordinate, Dictionary<string, Tuple<LayerMaterial, MaterialDetails>> MaterialsMap,
            bool useMaterialMap, bool detectInteriorSurfaces, bool detectWindowFrames, int lastMaterialLayerID)
        {
            shift = ShiftCoordinate ?? Point3D.Zero;
            _materialsMap = MaterialsMap ?? new Dictionary<string, Tuple<LayerMaterial, MaterialDetails>>();
            _useMaterialMap = useMaterialMap;
            _detectInteriorSurfaces = detectInteriorSurfaces;
            _detectWindowFrames = detectWindowFrames;
            lastLayerID = lastMaterialLayerID;
            failedIds = new Dictionary<TriangulationErrorType, List<ID>>();
            foreach (TriangulationErrorType t in Enum.GetValues(typeof(TriangulationErrorType)))
                failedIds[t] = new List<ID>();
        }

        /// <summary>
        /// Returns the collected triangles. When a writer is given, triangles go to it as lines and
        /// the returned list is empty. A group with no ids throws before any state is reset.
        /// </summary>
        public List<LEntity> Triangulate(string groupname, StreamWriter sw, bool triangulateWindows, List<string> conversionExclusionTypes = null, bool loadMaterialEntitiesMap = false)
        {
            var ids = new RevitGroupDal().SelectEntityIds(groupname);
            if (ids.HasNoElement())
                throw new Exception("No objects to triangulate for " + groupname + " group.");

            // As in the other hosts, the group sets the entity type: -3 proposed, -8 existing, -2 the rest.
            groupEntityType = groupname == GROUPS.PROPOSED.ToString() ? -3 : groupname == GROUPS.EXISTING.ToString() ? -8 : -2;
            StartRun(groupname, sw, loadMaterialEntitiesMap, conversionExclusionTypes);
            idsToTriangulate = ids.Select(id => id.SessionId as ElementId).Where(id => id != null).ToList();

            foreach (var id in ids)
            {
                // Checked between elements, so the element already in progress finishes before the
                // cancellation takes effect.
                if (conversionCancellationToken != null && conversionCancellationToken.IsCancellationRequested)
                    throw new OperationCanceledException("Conversion cancellation requested by the user");
                var elementId = id.SessionId as ElementId;
                if (elementId == null) continue;
                Element element = null;
                // Entities registered in a link carry the link instance id; their triangles are
                // made in the link's document and placed by the link's transform.
                if (id.NativeObject is long linkId && linkId > 0)
                {
                    var link = document.GetElement(RevitVersionHandler.CreateElementId(linkId)) as RevitLinkInstance;
                    var linkDoc = link?.GetLinkDocument();
                    element = linkDoc?.GetElement(elementId);
                    // A missing link or an unloaded link gives a null document; the element is
                    // skipped, and no link state has been set yet.
                    if (element == null) continue;
                    hostDocument = linkDoc;
                    linkedModelElementId = linkId;
                    geometryTransform = link.GetTotalTransform();
                }
                else
                    element = document.GetElement(elementId);

                if (element != null)
                {
                    TriangulateObjType(element);
                    // Counted even when its DAL failed, because TriangulateObjType catches the
                    // error and only records the id.
                    entCount++;
                }
                // The host document, id and transform are restored after every element, so a
                // linked element's document and transform do not carry over to the next one.
                hostDocument = document;
                linkedModelElementId = -1;
                geometryTransform = Transform.Identity;
            }
            return tris;
        }

        /// <summary>
        /// Uses the host document only. A null or empty array returns null rather than an empty
        /// list, and entries that are not ID or carry no ElementId are dropped. The group name goes
        /// to StartRun, which parses it as a GROUPS value to set the window id base.
        /// </summary>
        public List<LEntity> Triangulate<T>(T[] entIds, bool triangulatePoly, bool loadMaterialEntitiesMap = false, GROUPS group = GROUPS.BOTH)
        {
            if (entIds.HasNoElement())
                return null;
            // The entity type is -2 whatever group is passed.
            groupEntityType = -2;
            StartRun(group.ToString(), null, loadMaterialEntitiesMap, null);
            var elementIds = entIds.Select(e => (e as ID)?.SessionId as ElementId).Where(id => id != null).ToList();
            idsToTriangulate = elementIds;
            foreach (var elementId in elementIds)
            {
                var element = document.GetElement(elementId);
                if (element == null) continue;
                TriangulateObjType(element);
                entCount++;
            }
            return tris;
        }

        /// <summary>
        /// The triangles of a registered face (room or window outline), made from its outline as a
        /// planar Revit face.
        /// </summary>
        public List<LEntity> TriangulatePolyline(ID entId, DrasaVan.DataAccessLayer.Framework.Face face, Point3D shiftCoord, bool isWindow)
        {
            // Does not go through StartRun. It resets only the output, the mesh, the vertex map
            // and the shift, and it clears the writer so triangles collect in tris. On any
            // exception it logs and returns whatever was collected so far.
            try
            {
                writer = null;
                tris = new List<LEntity>();
                mesh = new LightMesh();
                uniqueVertices = new Dictionary<LightVector, int>();
                shift = shiftCoord ?? Point3D.Zero;
                // Fewer than three vertices cannot form a face, so an empty list is returned.
                if (face == null || face.Vertecies.HasNoElement() || face.Vertecies.Count < 3)
                    return tris;
                var points = face.Vertecies.Select(p => p.ToLocal()).ToList();
                var loop = new CurveLoop();
                for (int i = 0; i < points.Count; i++)
                {
                    var next = points[(i + 1) % points.Count];
                    // Zero-length edges, such as a closing vertex that repeats the first one, are
                    // left out, because Line.CreateBound rejects points that are too close
                    // together.
                    if (points[i].DistanceTo(next) > 1e-6)
                        loop.Append(Autodesk.Revit.DB.Line.CreateBound(points[i], next));
                }
                var normal = face.Normal.ToLocal();
                // A thin 0.01 extrusion along the normal turns the outline into a solid whose
                // faces Revit can triangulate; only the face lying on the outline is used below.
                var solid = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { loop }, normal, 0.01);
                // Triangles are marked -1 for a window outline and -2 otherwise. No layer is set,
                // so GetTrianglesFromMesh gives them no material index.
                var options = new ElementTriangulationOptions { EntityType = isWindow ? -1 : -2 };
                foreach (Face f in solid.Faces)
                {
                    // The face the outline lies on is the one looking against the extrusion.
                    if (!f.ComputeNormal(UV.Zero).IsAlmostEqualTo(-normal.Normalize(), 1e-6))
                        continue;
                    var m = f.Triangulate(faceTriangulationLevelOfDetail);
                    GetTrianglesFromMesh(m, options);
                    // Triangles keep the winding of the registered outline.
                    for (int i = 0; i < tris.Count; i++)
                    {
                        // Reversing the vertex order, for example (a, b, c) to (c, b, a), flips
                        // each triangle from facing against the outline normal to facing along it.
                        var v = ((LightTriangle)tris[i]).GetVertexIndices();
                        tris[i] = new LightTriangle(v[2], v[1], v[0], tris[i].Mesh, tris[i].MaterialIndex) { Tag = tris[i].Tag, EntityType = tris[i].EntityType };
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
            }
            return tris;
        }

        #region Element dispatch
        /// <summary>
        /// Material map and layer id counter are kept; everything else tied to one run starts
        /// empty, with host document and identity transform.
        /// </summary>
        private void StartRun(string groupname, StreamWriter sw, bool loadMaterialEntitiesMap, List<string> exclusions)
        {
            groupName = groupname ?? string.Empty;
            writer = sw;
            tris = new List<LEntity>();
            mesh = new LightMesh();
            uniqueVertices = new Dictionary<LightVector, int>();
            entCount = 0;
            hostDocument = document;
            geometryTransform = Transform.Identity;
            linkedModelElementId = -1;
            nestedLevelIndex = 0;
            idsToTriangulateLinkedModel = new List<ElementId>();
            uniqueWindowIdsInGroup = new Dictionary<string, long>();
            _loadLayerEntities = loadMaterialEntitiesMap;
            layerEntities = new Dictionary<string, Tuple<LayerMaterial, List<ID>>>();
            categoriesToExcludeFromRevitLink = new HashSet<string>(exclusions ?? new List<string>(), StringComparer.OrdinalIgnoreCase);
            // A run started without Initialize gets it called here with the current option values.
            if (failedIds == null)
                Initialize(shift, _materialsMap, _useMaterialMap, _detectInteriorSurfaces, _detectWindowFrames, lastLayerID);
            // The window DAL reads the registered windows of the links, which listing the windows gathers.
            new RevitWindowDal().GetAllRevitWindows(IncludeRegisteredEntitiesOnLinkedModels);
            dalsByKind = new Dictionary<string, RevitTriangulateDal>
            {
                { "Wall", new RevitWallTriangulateDal() },
                { "Floor", new RevitCeilingFloorTriangulateDal(false) },
                { "Roof", new RevitCeilingFloorTriangulateDal(true) },
                { "Link", new RevitLinkTriangulateDal() },
                { "Dwg", new RevitDwgTriangulateDal() },
                { "Topography", new RevitTopographyTriangulateDal() },
                // Window layer ids from (group + 1) x 100000, as AcadTriangulateDal; ConverterClient drops that block.
                { "Window", new RevitWindowTriangulateDal { WindowId = ((int)Enum.Parse(typeof(GROUPS), groupName) + 1) * 100000 } },
                { "UnRegisteredWindow", new RevitUnRegisteredWindowTriangulateDal() },
                { "Family", new RevitLowDetailTriangulateDal() },
                { "Other", new RevitTriangulateDal() },
            };
        }

        /// <summary>
        /// Only family instances whose category id is in the supported window categories count as
        /// windows.
        /// </summary>
        private static bool IsWindowCategory(Element element) =>
            element is FamilyInstance && element.Category != null
            && RevitHelper.SupportedWindowCategories.Contains(RevitVersionHandler.GetElementIdAsLongValue(element.Category.Id));

        /// <summary>
        /// Hands the element to the triangulate DAL of its kind. Window-like family instances that
        /// carry a window registration become glazing; other window-like ones keep only their
        /// transparent main face.
        /// </summary>
        protected void TriangulateObjType(Element element)
        {
            // Because && binds tighter than ||, this skips a null element, or one with no category
            // unless it is a link instance.
            if (element == null || element.Category == null && !(element is RevitLinkInstance))
                return;
            if (element.Category != null && categoriesToExcludeFromRevitLink.Contains(element.Category.Name))
                return;

            var options = new ElementTriangulationOptions
            {
                Element = element,
                EntityType = groupEntityType,
                CategoryName = element.Category?.Name ?? string.Empty,
            };

            RevitTriangulateDal dal;
            // The window check has to come before the generic FamilyInstance branch, because
            // window families are family instances too.
            if (element is Wall) dal = dalsByKind["Wall"];
            else if (element is Floor || element is Ceiling) dal = dalsByKind["Floor"];
            else if (element is RoofBase) dal = dalsByKind["Roof"];
            else if (element is RevitLinkInstance) dal = dalsByKind["Link"];
            else if (element is ImportInstance) dal = dalsByKind["Dwg"];
            else if (element is TopographySurface) dal = dalsByKind["Topography"];
            else if (IsWindowCategory(element))
            {
                var windowDal = (RevitWindowTriangulateDal)dalsByKind["Window"];
                dal = windowDal.IsEntityWindowType(element) ? windowDal : dalsByKind["UnRegisteredWindow"];
            }
            else if (element is FamilyInstance) dal = dalsByKind["Family"];
            else dal = dalsByKind["Other"];

            // A failing element is recorded and the run goes on with the next one. Only a
            // "Duplicate windows" error is rethrown, and that ends the whole conversion.
            try
            {
                dal.Triangulate(element, options);
            }
            catch (Exception ex)
            {
                AddFailedId(TriangulationErrorType.error, element.Id);
                Logger.Log(ex, $"Failed to triangulate element {RevitVersionHandler.GetElementIdAsLongValue(element.Id)}");
                // A duplicate window id stops the conversion, as in the other hosts.
                if (ex.Message.StartsWith("Duplicate windows"))
                    throw;
            }
        }

        /// <summary>
        /// The failed id of a linked element carries the link instance id as NativeObject, so it
        /// can be found in the link.
        /// </summary>
        protected void AddFailedId(TriangulationErrorType errorType, ElementId id)
        {
            if (!failedIds.ContainsKey(errorType))
                failedIds[errorType] = new List<ID>();
            var wrapped = WrapEntity.WrapId(id);
            if (linkedModelElementId != -1)
                wrapped.NativeObject = linkedModelElementId;
            failedIds[errorType].Add(wrapped);
        }
        #endregion

        #region Geometry
        protected virtual void Triangulate(Element element, ElementTriangulationOptions elementTriOptions)
        {
            // Fine detail with references computed; the geometry is moved into host coordinates
            // before it is walked.
            var options = new Options { ComputeReferences = true, DetailLevel = ViewDetailLevel.Fine };
            var geometry = element.get_Geometry(options);
            if (geometry == null)
                return;
            TriangulateGeometry(TransformGeometryElement(geometry), elementTriOptions);
        }

        private void TriangulateGeometry(GeometryElement geometry, ElementTriangulationOptions elementTriOptions)
        {
            // Solids, instances (recursively) and meshes are triangulated; other geometry objects
            // are passed over.
            foreach (GeometryObject obj in geometry)
            {
                if (obj is Solid solid)
                    TriangulateSolidByFace(solid, elementTriOptions);
                else if (obj is GeometryInstance instance)
                    TriangulateGeometry(instance.GetInstanceGeometry(), elementTriOptions);
                else if (obj is Mesh m)
                {
                    // A mesh takes its own material, as a face does; one without takes the category's layer, as a face without does.
                    SetMaterial(hostDocument.GetElement(m.MaterialElementId) as Material, elementTriOptions);
                    GetTrianglesFromMesh(m, elementTriOptions);
                }
            }
        }

        /// <summary>The geometry in host model coordinates: elements of a link are moved by the link's transform.</summary>
        protected GeometryElement TransformGeometryElement(GeometryElement geometryElement)
        {
            // Outside a link the transform is the identity, so the geometry is returned as it is.
            if (geometryElement == null || geometryTransform == null || geometryTransform.IsIdentity)
                return geometryElement;
            return geometryElement.GetTransformed(geometryTransform);
        }

        protected virtual void TriangulateSolidByFace(Solid solid, ElementTriangulationOptions elementTriOptions)
        {
            if (solid.Faces.Size == 0)
                return;
            foreach (Face face in solid.Faces)
            {
                Mesh m = face.Triangulate(faceTriangulationLevelOfDetail);
                // Faces that yield no triangles are skipped before a material is set for them.
                if (m == null || m.NumTriangles <= 0)
                    continue;
                SetFaceMaterial(face, elementTriOptions);
                GetTrianglesFromMesh(m, elementTriOptions);
            }
        }

        /// <summary>
        /// Adds the mesh triangles, in world metres as the registered faces are and less the shift, to
        /// the run's output: a line each to the writer when there is one, otherwise triangles of the
        /// shared light mesh.
        /// </summary>
        protected virtual void GetTrianglesFromMesh(Mesh mesh, ElementTriangulationOptions elementTriOptions)
        {
            // Set by SetFaceMaterial or SetMaterial before this call; it is null for outlines from
            // TriangulatePolyline.
            var layer = elementTriOptions.LayerMaterial;
            for (int i = 0; i < mesh.NumTriangles; i++)
            {
                MeshTriangle triangle = mesh.get_Triangle(i);
                for (int v = 0; v < 3; v++)
                {
                    // Coordinates are rounded to six decimals after the shift, so equal corners
                    // compare equal for deduplication; for example, X 10.5 with shift X 10 gives
                    // 0.5.
                    var p = triangle.get_Vertex(v).ToWorldPoint();
                    elementTriOptions.TriangleVertices[v] = new LightVector(
                        Math.Round(p.X - shift.X, 6, MidpointRounding.AwayFromZero),
                        Math.Round(p.Y - shift.Y, 6, MidpointRounding.AwayFromZero),
                        Math.Round(p.Z - shift.Z, 6, MidpointRounding.AwayFromZero));
                }
                var t = elementTriOptions.TriangleVertices;
                if (writer != null)
                {
                    // Nine coordinates, then element number, layer id (-1 without a layer),
                    // material string and tag, using the invariant culture so decimals always use
                    // a dot.
                    writer.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F6} {1:F6} {2:F6} {3:F6} {4:F6} {5:F6} {6:F6} {7:F6} {8:F6} {9} {10} {11} {12}",
                        t[0].X, t[0].Y, t[0].Z, t[1].X, t[1].Y, t[1].Z, t[2].X, t[2].Y, t[2].Z, entCount,
                        layer?.Item1.LayerID ?? -1, layer?.Item2.MaterialString ?? string.Empty, elementTriOptions.Tag));
                    continue;
                }
                int[] idx = new int[3];
                for (int v = 0; v < 3; v++)
                {
                    // New vertices are appended to the shared mesh, and their index is the mesh
                    // count minus one.
                    if (!uniqueVertices.TryGetValue(t[v], out idx[v]))
                    {
                        RevitTriangulateDal.mesh.Vertices.Add(t[v]);
                        uniqueVertices.Add(t[v], idx[v] = RevitTriangulateDal.mesh.Vertices.Count - 1);
                    }
                }
                var lightTriangle = new LightTriangle(idx[0], idx[1], idx[2], RevitTriangulateDal.mesh, 0);
                // Triangles smaller than 0.0001 in area are dropped.
                if (lightTriangle.Area() < 0.0001)
                    continue;
                if (layer != null)
                {
                    // Each layer id is registered in the mesh once, parsing the material from its
                    // string when the details have no material object yet.
                    if (!RevitTriangulateDal.mesh.Materials.ContainsKey(layer.Item1.LayerID))
                    {
                        if (layer.Item2.Material == null)
                        {
                            int index = 0;
                            layer.Item2.Material = MaterialHelper.Parse(layer.Item2.MaterialString.Split(' '), ref index);
                        }
                        RevitTriangulateDal.mesh.Materials.Add(layer.Item1.LayerID, layer.Item2.Material);
                    }
                    lightTriangle.MaterialIndex = layer.Item1.LayerID;
                }
                lightTriangle.Tag = elementTriOptions.Tag;
                lightTriangle.EntityType = elementTriOptions.EntityType;
                tris.Add(lightTriangle);
            }
        }
        #endregion

        #region Materials
        /// <summary>
        /// Looked up in hostDocument, so faces of a linked element resolve their materials in the
        /// link's document.
        /// </summary>
        protected virtual Material GetFaceMaterial(Face face)
        {
            return hostDocument.GetElement(face.MaterialElementId) as Material;
        }

        protected void SetFaceMaterial(Face face, ElementTriangulationOptions elementTriOptions)
        {
            SetMaterial(GetFaceMaterial(face), elementTriOptions);
            // Layer entities are gathered only when the run asked for them.
            if (_loadLayerEntities)
                LoadLayerEntities(elementTriOptions, face);
        }

        /// <summary>
        /// The layer of a face is its material's name, or its category's name when it has no
        /// material. With the user's material map on, a layer found there keeps the user's
        /// material; otherwise the material is made from the Revit material and kept in the map.
        /// </summary>
        protected virtual void SetMaterial(Material faceMaterial, ElementTriangulationOptions elementTriOptions)
        {
            // For example, a face with material "Concrete" gives layer "concrete"; a face without
            // a material in category "Walls" gives "walls", subject to CreateLayerName, which
            // subclasses can override.
            string layerName = CreateLayerName(faceMaterial?.Name ?? elementTriOptions.CategoryName, elementTriOptions.CategoryName).ToLower();
            // On a miss, a new material with a new layer id is built and stored, so later faces
            // with the same name reuse it.
            if (!_materialsMap.TryGetValue(layerName, out elementTriOptions.LayerMaterial))
            {
                elementTriOptions.LayerMaterial = GetMaterialFromEntity(faceMaterial, layerName);
                _materialsMap.Add(layerName, elementTriOptions.LayerMaterial);
            }
            // The category is overwritten on each use, so a shared layer carries the category of
            // the face seen most recently.
            elementTriOptions.LayerMaterial.Item1.Category = elementTriOptions.CategoryName;
            SetLayerMaterialGroupName(elementTriOptions);
        }

        /// <summary>
        /// The base version keeps the name unchanged; overrides can combine it with the category.
        /// </summary>
        protected virtual string CreateLayerName(string layerName, string categoryName)
        {
            return layerName;
        }

        /// <summary>
        /// A material for the calculations from a Revit material: glass when it is transparent,
        /// otherwise diffuse with the material colour as reflectance. A blank name takes the next
        /// layer id as name.
        /// </summary>
        protected Tuple<LayerMaterial, MaterialDetails> GetMaterialFromEntity(Material faceMaterial, string matName)
        {
            var details = new MaterialDetails();
            // Revit transparency runs from 0 to 100, so a value of 40 gives ThinGlass a first
            // argument of 0.4, with 1.52 as the second.
            if (faceMaterial != null && faceMaterial.Transparency > 0)
            {
                details.Material = new ThinGlass(faceMaterial.Transparency / 100.0, 1.52);
                details.Type = Material_Types.GLASS;
            }
            else
            {
                var color = faceMaterial?.Color;
                // A missing or invalid colour gives a uniform 0.5; otherwise each channel is
                // scaled to 0 to 1 and raised to GAMMA_DECODE, for example (128 / 255) ^
                // GAMMA_DECODE for a red value of 128.
                var reflectance = color == null || !color.IsValid ? new LightVector(0.5)
                    : new LightVector(Math.Pow(color.Red / 255.0, ImageFilm.GAMMA_DECODE), Math.Pow(color.Green / 255.0, ImageFilm.GAMMA_DECODE), Math.Pow(color.Blue / 255.0, ImageFilm.GAMMA_DECODE));
                details.Material = new Diffuse(reflectance);
                details.Type = Material_Types.Diffuse;
            }
            details.MaterialString = details.Material.ToString();
            details.Name = string.IsNullOrWhiteSpace(matName) ? details.Type.ToString() : matName;
            // Every call takes a new id; a blank name also uses that id as the layer name.
            int layerId = ++lastLayerID;
            return new Tuple<LayerMaterial, MaterialDetails>(new LayerMaterial(string.IsNullOrWhiteSpace(matName) ? layerId.ToString() : matName, Layer.NA) { LayerID = layerId }, details);
        }

        /// <summary>A material made for one element (window glass): kept with the others under its layer name.</summary>
        protected void SetNonMapMaterial(Tuple<LayerMaterial, MaterialDetails> material)
        {
            // The first material stored under a layer name is kept; a later one with the same name
            // only gets the group name added.
            if (!_materialsMap.ContainsKey(material.Item1.Layername))
                _materialsMap.Add(material.Item1.Layername, material);
            AddGroupName(material.Item1);
        }

        protected void SetLayerMaterialGroupName(ElementTriangulationOptions elementTriOptions)
        {
            AddGroupName(elementTriOptions.LayerMaterial.Item1);
        }

        private static void AddGroupName(LayerMaterial layerMaterial)
        {
            // Group names are upper-cased and joined with spaces; for example, PROPOSED followed
            // by EXISTING gives "PROPOSED EXISTING".
            var name = groupName.ToUpper();
            if (string.IsNullOrWhiteSpace(layerMaterial.GroupNames))
                layerMaterial.GroupNames = name;
            else if (!layerMaterial.GroupNames.ToUpper().Contains(name))
                layerMaterial.GroupNames += " " + name;
        }

        protected void LoadLayerEntities(ElementTriangulationOptions elementTriOptions, Face face)
        {
            var layer = elementTriOptions.LayerMaterial;
            if (layer == null || elementTriOptions.Element == null)
                return;
            // One entry per layer name, created on the first face that uses it.
            if (!layerEntities.TryGetValue(layer.Item1.Layername, out var entry))
                layerEntities[layer.Item1.Layername] = entry = new Tuple<LayerMaterial, List<ID>>(layer.Item1, new List<ID>());
            var id = WrapEntity.WrapId(elementTriOptions.Element.Id);
            if (linkedModelElementId != -1)
                id.NativeObject = linkedModelElementId;
            // Every face of an element calls this, so an id with the same link is added only once
            // per layer.
            if (!entry.Item2.Any(i => i.SerializableId == id.SerializableId && Equals(i.NativeObject, id.NativeObject)))
                entry.Item2.Add(id);
        }
        #endregion
    }
}

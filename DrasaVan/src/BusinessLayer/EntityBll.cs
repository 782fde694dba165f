/*
 * Gives the rest of the program entity, layer, view, selection and parameter operations, and most
 * of them hand the work to one IEntityDal. That instance is made lazily through DataLayerFactory
 * and is also stored as the base class's baseDal. Methods that take an entity ID usually check it
 * with the base class's ReloadId first. When ReloadId reports false they return null, false,
 * string.Empty or nothing, and the data layer is not called. Layer-changing methods check or
 * validate the layer name before going on. Data-layer errors raised through DALError go to
 * EntityEvents_DALError from construction until finalization.
 */
using BridaNex;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.Cameras;
using DrasaVan.DataAccessLayer.Framework.Materials;
using static DrasaVan.Notification.Events;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace DrasaVan.BusinessLayer
{
    public class EntityBll : BllBase
    {
        #region fields
        /// <summary>
        /// Backing field for EntityDal; stays null until the property is first read, and several
        /// members read it directly instead of through the property.
        /// </summary>
        private IEntityDal entDal;
        #endregion

        #region properties
        /// <summary>
        /// Creates the data-access object on first access with the factory key "Entity" and also
        /// assigns it to the base class's baseDal, so base-class operations share the same
        /// instance. If the factory result is not an IEntityDal, the `as` cast yields null, baseDal
        /// is left unchanged and creation is tried again on the next read.
        /// </summary>
        protected IEntityDal EntityDal
        {
            get
            {
                if (entDal == null)
                {
                    entDal = DataLayerFactory.CreateDalInstance("Entity") as IEntityDal;
                    if (entDal != null)
                        baseDal = entDal;
                }

                return entDal;
            }
        }
        #endregion

        #region construtors
        /// <summary>
        /// With createDataAccessObj set to false nothing is created or subscribed. Members that
        /// read entDal directly then see null until something reads EntityDal.
        /// </summary>
        public EntityBll(bool createDataAccessObj = true)
        {
            if (createDataAccessObj)
            {
                var buffer = EntityDal; // bind the base Data Access Layer so that it could be reused through API layer
                // The handler is attached only after EntityDal has been forced into existence on
                // the line above; a null data-access object would make this line throw.
                EntityDal.EntityEvents.DALError += EntityEvents_DALError;
            }
        }

        /// <summary>
        /// Detaches the DALError handler only when a data-access object was actually created,
        /// matching the subscription made in the constructor.
        /// </summary>
        ~EntityBll()
        {
            if (entDal != null)
            {
                EntityDal.EntityEvents.DALError -= EntityEvents_DALError;
            }
        }
        #endregion

        #region public methods
        /// <summary>
        /// Reads the field entDal directly rather than the property, so it relies on the
        /// data-access object already existing, for example from the constructor.
        /// </summary>
        public void SetApplicationObject(object value)
        {
            entDal.SetApplicationObject(value);
        }

        /// <summary>
        /// Copies the two linked-model flags from the ProjectDetails singleton into the data layer;
        /// uses entDal directly, so the data-access object must already exist.
        /// </summary>
        public void SetLinkedModelOptions()
        {
            var includeEnts = ProjectDetails.Instance.IncludeEntitiesFromLinks;
            var includeLinks = ProjectDetails.Instance.SelectEntitiesFromLinks;
            entDal.SetLinkedModelOptions(includeEnts, includeLinks);
        }

        public ID[] GetAllEntities()
        {
            return EntityDal.SelectAllEntities();
        }

        /// <summary>
        /// Returns null when the layer does not exist, without querying entities; conn is used only
        /// for that existence check and is not passed to SelectEntitiesByLayer.
        /// </summary>
        public ID[] GetEntitiesByLayer(string layerName, IConnectionDal conn = null)
        {
            if (!LayerExist(layerName, conn))
                return null;

            return EntityDal.SelectEntitiesByLayer(layerName);
        }

        public void DeleteEntitiesByName(string name, bool matchFullName, string categoryName)
        {
            EntityDal.DeleteEntitiesByName(name, matchFullName, categoryName);
        }

        public void DeleteEntitiesByNames(List<string> names, bool matchFullName, string categoryName)
        {
            EntityDal.DeleteEntitiesByNames(names, matchFullName, categoryName);
        }

        /// <summary>
        /// Matches layer names by case-insensitive substring: name "Wall" is lowered to "wall" and
        /// matches "EXT_WALLS". The ids of every matching layer are gathered into one array. The
        /// method returns null, not an empty array, when nothing matches, and a null name throws at
        /// ToLower.
        /// </summary>
        public ID[] GetEntitiesContainingLayerName(string name, IConnectionDal conn = null)
        {
            var layersname = GetAllLayerNames(conn);
            var ids = new List<ID>();
            name = name.ToLower();
            foreach (var layername in layersname)
            {
                if (layername.ToLower().Contains(name))
                {
                    // Goes through GetEntitiesByLayer, so each matching layer's existence is
                    // checked again before its entities are read.
                    var layerids = GetEntitiesByLayer(layername, conn);
                    if (!(layerids.HasNoElement()))
                        ids.AddRange(layerids.ToList());
                }
            }
            if (ids.Count == 0)
                return null;

            return ids.ToArray();
        }

        /// <summary>
        /// Returns string.Empty instead of null when ReloadId rejects the id, so callers can treat
        /// the result as text without a null check.
        /// </summary>
        public string GetEntityLayername(ID entid, IConnectionDal conn = null)
        {
            if (!ReloadId(entid))
                return string.Empty;

            return EntityDal.SelectEntityLayername(entid, conn);
        }

        /// <summary>
        /// Passes the last translation point from DocumentUserData, or null when DocumentUserData
        /// is null, so the data layer can offset the cameras; reads entDal directly.
        /// </summary>
        public List<Camera> GetAllCameras(int width, int height)
        {
            return entDal.GetAllCameras(width, height, DocumentUserData?.LastTranslationPoint);
        }

        public Face GetFaceBy(ID id, IConnectionDal conn = null)
        {
            if (!ReloadId(id))
                return null;

            return EntityDal.SelectFaceBy(id, conn);
        }

        public List<Face> GetFacesBy(ID[] ids, IConnectionDal conn = null)
        {
            //sometimes the initial id might be incorrect, like the polygon has been deleted by the user.
            //so we need to reload the poly id to get the valid values
            //below we skip any invalid id
            var validIds = new List<ID>();
            foreach (var id in ids)
            {
                if (ReloadId(id))
                    validIds.Add(id);
            }
            // An empty validIds list still reaches SelectFacesBy; entDal is read directly, so the
            // data-access object must already exist.
            return entDal.SelectFacesBy(validIds, conn);
        }

        public Block GetBlockById(ID blockID)
        {
            if (!ReloadId(blockID))
                return null;

            return EntityDal.GetBlockById(blockID);
        }

        public Point3D GetEntitySampleCoordinate(ID id)
        {
            if (!ReloadId(id))
                return null;

            return EntityDal.GetEntitySampleCoordinate(id);
        }

        /// <summary>
        /// Returns null here; as a virtual method a derived class can supply a model sample point.
        /// </summary>
        public virtual Point3D GetModelSampleCoordinate()
        {
            return null;
        }

        /// <summary>
        /// Returns null here; a derived class can override it to supply the model's minimum corner.
        /// </summary>
        public virtual Point3D GetModelMinCoordinate()
        {
            return null;
        }

        public Face GetSolidBy(ID id)
        {
            if (!ReloadId(id))
                return null;

            return EntityDal.SelectSolidBy(id);
        }

        public Face[] GetSolidsBy(string groupname)
        {
            return EntityDal.SelectSolidsBy(groupname);
        }

        public bool IsCertainEntity(ID id, string type)
        {
            if (!ReloadId(id))
                return false;
            return EntityDal.IsCertainType(id, type);
        }

        /// <summary>
        /// A stale polyline id reports false, the same as a polyline that does not self-intersect,
        /// so callers cannot tell the two apart from the result.
        /// </summary>
        public bool IsSelfIntersect(ID polyId, Point3D shift)
        {
            if (!ReloadId(polyId))
                return false;

            return EntityDal.IsSelfIntersect(polyId, shift);
        }

        public bool IsRegistered(ID id, IConnectionDal conn = null)
        {
            if (!ReloadId(id))
                return false;

            return EntityDal.IsRegistered(id, conn);
        }

        public bool IsRegistered(ID id, string name, IConnectionDal conn = null)
        {
            if (!ReloadId(id))
                return false;

            return EntityDal.IsRegistered(id, name, conn);
        }

        /// <summary>
        /// Returns string.Empty when the id is rejected, as GetEntityLayername does.
        /// </summary>
        public string GetXdataByAppName(ID id, string appName, IConnectionDal conn)
        {
            if (!ReloadId(id))
                return string.Empty;

            return EntityDal.GetXdataByAppName(id, appName, conn);
        }
        /// <summary>
        /// Orders windows along the outline of referenceFace. Each window goes to the edge nearest
        /// its centre in plan, the edges are walked in their stored order, and within an edge
        /// windows are ordered by plan distance from the edge's start point. Example: a 4-edge face
        /// with window A near edge 2, window B near edge 0 and window C near edge 0 but farther
        /// from its start than B gives B, C, A. Items whose runtime type is not exactly Window or
        /// Face are left out of the result.
        /// </summary>
        public List<T> SortWindowsByRectangularPolyline<T>(Face referenceFace, List<T> windows)
        {
            // With a null reference face or null list, the input list is returned unchanged and
            // unsorted.
            if (referenceFace == null || windows == null)
                return windows;

            // One bucket per edge, indexed like referenceFace.Edges, so an edge's position decides
            // where its windows appear in the output.
            var windowsCollection = new List<T>[referenceFace.Edges.Count];
            //if the drawn polyline is holding window as well, then the following code would maintain the sorting for windows in case the polyline isn't rectangular
            //we have this condition -> for polyline having 10 vertices and 1 window, if we divide it up based onclosest edge, 9 list would be empty.
            //that causes problem on porting to speckle
            for (int e = 0; e < referenceFace.Edges.Count; e++)
            {
                windowsCollection[e] = new List<T>();
            }
            for (int w = 0; w < windows.Count; w++)
            {
                Face windowFace = null;
                var win = windows[w];

                // GetType is compared for equality, so a subclass of Window or Face does not match
                // and that item gets no face.
                if (win.GetType() == typeof(Window))
                    windowFace = ((Window)(object)win).Face;
                else if (win.GetType() == typeof(Face))
                    windowFace = (Face)(object)win;
                if (windowFace != null)
                {
                    int index = -1;
                    double dist = 0;
                    // A new Point3D is built from the centre coordinates and used as the start of
                    // the plan-distance calculation against each edge.
                    var windowCenter = new Point3D(windowFace.Centre.X, windowFace.Centre.Y, windowFace.Centre.Z);
                    for (int e = 0; e < referenceFace.Edges.Count; e++)
                    {
                        var edge = referenceFace.Edges[e];
                        var edgeStartPoint = edge.StartPoint;
                        var edgeEndPoint = edge.EndPoint;
                        var d = windowCenter.ToLightVector().ShortestDistanceToLine2D(edgeStartPoint.ToLightVector(), edgeEndPoint.ToLightVector());
                        // The first edge always seeds the minimum. After that a strictly smaller
                        // distance is required, so when two edges are equally close the window
                        // stays with the lower edge index.
                        if (e == 0 || d < dist)
                        {
                            dist = d;
                            index = e;
                        }
                    }
                    // The index is -1 only when the face has no edges, and then the loop above
                    // never runs.
                    if (index != -1)
                        windowsCollection[index].Add(win);
                }
            }

            var sortedWindows = new List<T>();

            for (int e = 0; e < referenceFace.Edges.Count; e++)
            {
                var windowsList = windowsCollection[e];

                // Pairs each window with its distance from this edge's start point so the list can
                // be sorted by the number and then stripped back to the windows.
                var windowDistFromStPointOfEdgeList = new List<KeyValuePair<T, double>>();
                for (int w = 0; w < windowsList.Count; w++)
                {
                    Face windowFace = null;
                    var win = windowsList[w];

                    if (win.GetType() == typeof(Window))
                        windowFace = ((Window)(object)win).Face;
                    else if (win.GetType() == typeof(Face))
                        windowFace = (Face)(object)win;

                    if (windowFace != null)
                    {
                        // The distance is taken in plan from the window centre to the edge's
                        // start point, as the edge was picked in plan: the outline lies at its own
                        // height, so on an upper floor a 3D distance would order by window height.
                        // For example, centres 1 and 4 units from the start come out in that order.
                        var dist = windowFace.Centre.ToLightVector().Distance2DTo(referenceFace.Edges[e].StartPoint.X, referenceFace.Edges[e].StartPoint.Y);
                        var windowDistFromStPoint = new KeyValuePair<T, double>((T)((object)win), dist);
                        windowDistFromStPointOfEdgeList.Add(windowDistFromStPoint);
                    }
                }

                // Edges without windows add nothing to the output, so a 10-vertex outline with one
                // window yields a one-item list rather than ten groups.
                if (windowDistFromStPointOfEdgeList.Count == 0)
                    continue;

                // List.Sort is not stable, so two windows at exactly the same distance from the
                // start point may come out in either order.
                windowDistFromStPointOfEdgeList.Sort((firstPair, nextPair) =>
                {
                    return firstPair.Value.CompareTo(nextPair.Value);
                });

                foreach (var win in windowDistFromStPointOfEdgeList)
                    sortedWindows.Add(win.Key);

            }

            return sortedWindows;//these windows are now sorted as per how they are drawn, i.e. the windows stored in collection windows is not sorted
        }

        /// <summary>
        /// A null entity returns a null id without calling the data layer.
        /// </summary>
        public ID InsertEntity(object entity, string space)
        {
            if (entity == null)
                return null;

            return EntityDal.InsertEntity(entity, space);
        }

        public void DeleteEntity(ID id, IConnectionDal conn = null)
        {
            if (!ReloadId(id))
                return;

            EntityDal.DeleteEntity(id, conn);
        }

        /// <summary>
        /// ReloadId on the array gives the ids passed on to the data layer; when that result has no
        /// element, nothing is deleted.
        /// </summary>
        public void DeleteEntity(ID[] ids, IConnectionDal conn = null)
        {
            var entIds = ReloadId(ids);
            if (entIds.HasNoElement())
                return;

            EntityDal.DeleteEntity(entIds, conn);
        }

        /// <summary>
        /// Returns null when no id survives ReloadId, so callers get no hatch id rather than an
        /// exception.
        /// </summary>
        public ID HatchEntity(ID[] ids, string layer, string pattern, int color, double scale, double angle, double z, IConnectionDal conn = null)
        {
            var entIds = ReloadId(ids);
            if (entIds.HasElement())
                return EntityDal.HatchEntity(entIds, layer, pattern, color, scale, angle, z, conn);

            return null;
        }

        public void ChangeEntityVisibility(ID id, bool visibility)
        {
            if (!ReloadId(id))
                return;

            EntityDal.ChangeEntityVisibilty(id, visibility);
        }

        /// <summary>
        /// Calls the data layer only when the reloaded id set has an element; otherwise it does
        /// nothing.
        /// </summary>
        public void ChangeEntityVisibility(ID[] ents, bool visibility)
        {
            var entIds = ReloadId(ents);
            if (entIds.HasElement())
                EntityDal.ChangeEntityVisibilty(entIds, visibility);
        }

        /// <summary>
        /// Returns null for input that HasNoElement reports as empty, before the data layer is
        /// asked to move anything.
        /// </summary>
        public List<Point3D> Move(List<Point3D> pnts, CoordinateSystem fromUCS, CoordinateSystem toUCS)
        {
            if (pnts.HasNoElement())
                return null;

            return EntityDal.Move(pnts, fromUCS, toUCS);
        }

        public void InsertBlock(Block block, string blockPath)
        {
            EntityDal.InsertBlock(block, blockPath);
        }

        public ID InsertPoint(Point3D p, string layer, IConnectionDal conn)
        {
            return EntityDal.InsertPoint(p, layer, conn);
        }

        public List<ID> InsertPoints(List<Point3D> pnts, string layer = "")
        {
            return EntityDal.InsertPoints(pnts, layer);
        }

        public bool UpdatePoint(ID pid, Point3D p, string layer, IConnectionDal conn)
        {
            if (!ReloadId(pid))
                return false;

            return EntityDal.UpdatePoint(pid, p, layer, conn);
        }

        public List<ID> InsertLines(List<Line> lines, string layer = "")
        {
            return EntityDal.InsertLines(lines, layer);
        }

        public object CreatePolyline(Face face)
        {
            return EntityDal.CreatePolyline(face);
        }

        public object CreatePolyline(List<Point3D> vertecies)
        {
            return EntityDal.CreatePolyline(vertecies);
        }

        public ID ConvertPolyToSolid(Face face, IConnectionDal conn, string layer, SolidColour solidColour, double height)
        {
            return EntityDal.ConvertPolyToSolid(face, conn, layer, solidColour, height);
        }

        public void BooleanOperation(ID leftOperand, ID rightOperand, Helper.BooleanOperation operation, bool retainInterference, string layername, IConnectionDal conn = null)
        {
            if (!ReloadId(leftOperand) || !ReloadId(rightOperand))
                return;

            EntityDal.BooleanOperation(leftOperand, rightOperand, operation, retainInterference, layername, conn);
        }

        /// <summary>
        /// Reads entDal directly, so the data-access object must already exist.
        /// </summary>
        public ID InsertSolid(Point3D p, Face face)
        {
            return entDal.InsertSolid(p, face);
        }

        /// <summary>
        /// A null face returns a null id without calling the data layer.
        /// </summary>
        public ID InsertFace(Face face, IConnectionDal conn = null, bool convertToSurface = false)
        {
            if (face == null)
                return null;

            return EntityDal.InsertFace(face, conn, convertToSurface);
        }

        public void InsertFace(Face[] faces, IConnectionDal conn = null, bool convertToSurface = false, Block groupInBlock = null)
        {
            if (faces.HasNoElement())
                return;

            EntityDal.InsertFace(faces, conn, convertToSurface, groupInBlock);
        }

        public bool UpdateFace(ID id, List<Point3D> vertecies, Vector normal, double elevation, string layername, Color c, bool closed, IConnectionDal conn = null)
        {
            if (!ReloadId(id))
                return false;

            return EntityDal.UpdateFace(id, vertecies, normal, elevation, layername, c, closed, conn);
        }

        /// <summary>
        /// Makes sure the target layer exists in yellow before inserting. CreateLayer throws for a
        /// blank or invalid layer name, so nothing is inserted in that case.
        /// </summary>
        public void InsertTriangles(LightTriangle[] tris, string layername, ID materialID = null, Point3D shiftCoord = null)
        {
            CreateLayer(layername, Color.Yellow, false, false, false, null);
            EntityDal.InsertTriangles(tris, layername, materialID, shiftCoord);
        }

        /// <summary>
        /// Same pattern as InsertTriangles but with a white layer; the layer call runs first, so an
        /// invalid name stops the cell insert.
        /// </summary>
        public void InsertCells(List<int> cellIds, int resX, int resY, Point3D stPoint, double dim, string layername, Point3D shiftCoord = null)
        {
            CreateLayer(layername, Color.White, false, false, false, null);
            EntityDal.InsertCells(cellIds, resX, resY, stPoint, dim, layername, shiftCoord);
        }

        /// <summary>
        /// The layer check comes before the id check, and a missing layer is logged and ignored
        /// rather than thrown. The target layer must therefore be created first, as
        /// UpdateLabelLayers does.
        /// </summary>
        public void UpdateEntityLayer(ID id, string newLayerName, IConnectionDal conn = null)
        {
            if (LayerExist(newLayerName, conn))
            {
                if (!ReloadId(id))
                    return;

                EntityDal.UpdateEntityLayer(id, newLayerName, conn);
            }
            else
            {
                Helper.Logger.Log(string.Format("{0}", newLayerName) + " must exist before upating entity layer to it");
                return;
            }
        }

        /// <summary>
        /// Moves an entity's label texts onto per-label layers named prefix_value_Label. Example:
        /// prefix "L1", entType "Room", calcTypes [Area] gives "L1_Room_Label" for the text under
        /// key "Ref" and "L1_Area_Label" for the text under key "Area". Any exception is logged and
        /// replaced by one naming the entity's UniqueId.
        /// </summary>
        public void UpdateLabelLayers(ComputableEntity ent, string entType, string newLayerPrefix, List<Helper.CalculationType> calcTypes, IConnectionDal conn = null)
        {
            try
            {
                if (ent.TextsId.HasNoElement())
                    return;
                // Keys are the TextsId keys to look up and values are the layer-name parts. A calc
                // type listed twice, or one whose name is "Ref", makes Add throw, which surfaces
                // as the "cannot update label layers" exception.
                var specialElements = new Dictionary<string, string>();
                specialElements.Add("Ref", entType);
                foreach (var calcType in calcTypes)
                {
                    var ct = calcType.ToString();
                    specialElements.Add(ct, ct);
                }
                foreach (var item in specialElements)
                {
                    var key = item.Key;
                    var newLayername = string.Format("{0}_{1}_Label", newLayerPrefix, item.Value);
                    // The layer is created for every key even when the entity has no text under
                    // it, so empty label layers can appear.
                    CreateLayer(newLayername, Color.White, false, false, false, conn);
                    if (ent.TextsId.HasElement() && ent.TextsId.ContainsKey(key))
                    {

                        var id = ent.TextsId[key];
                        if (ReloadId(id))
                            UpdateEntityLayer(id, newLayername, conn);

                    }
                }
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
                throw new Exception(string.Format("{0}: cannot update label layers", ent.UniqueId));
            }
        }

        /// <summary>
        /// Unlike most id-taking methods, this one passes the id to the data layer without a
        /// ReloadId check.
        /// </summary>
        public void ChangeColor(ID id, Color c, IConnectionDal conn = null)
        {
            EntityDal.SetColor(id, c, conn);
        }

        public void HighLight(ID id)
        {
            if (!ReloadId(id))
                return;

            EntityDal.Highlight(id);
        }

        public void HighLight(ID[] ids)
        {
            var entIds = ReloadId(ids);
            if (entIds.HasNoElement())
                return;

            EntityDal.Highlight(entIds);
        }

        public void UnHighLight(ID id)
        {
            if (!ReloadId(id))
                return;

            EntityDal.UnHighlight(id);
        }

        public void UnHighLight(ID[] ids)
        {
            var entIds = ReloadId(ids);
            if (entIds.HasElement())
                EntityDal.UnHighlight(entIds);
        }

        public void UnHighLight()
        {
            EntityDal.UnHighlight();
        }

        /// <summary>
        /// Skips a null entity or one without a face, then goes through the single-id overload,
        /// which reloads the face id.
        /// </summary>
        public void HighLight(ComputableEntity entity)
        {
            if (entity == null || entity.Face == null)
                return;

            HighLight(entity.Face.Id);
        }

        /// <summary>
        /// Collects face ids, skipping null items, faces and ids, then calls the array overload.
        /// That overload reloads the ids and does nothing when none remain, which covers an empty
        /// list.
        /// </summary>
        public void HighLight(List<ComputableEntity> entities)
        {
            if (entities == null)
                return;

            var ids = new List<ID>();
            foreach (var item in entities)
            {
                if (item == null || item.Face == null || item.Face.Id == null)
                    continue;

                ids.Add(item.Face.Id);
            }
            HighLight(ids.ToArray());
        }

        public void UnHighLight(ComputableEntity entity)
        {
            if (entity == null || entity.Face == null)
                return;

            UnHighLight(entity.Face.Id);
        }

        public void UnHighLight(List<ComputableEntity> entities)
        {
            if (entities == null)
                return;

            var ids = new List<ID>();
            foreach (var item in entities)
            {
                if (item == null || item.Face == null || item.Face.Id == null)
                    continue;

                ids.Add(item.Face.Id);
            }
            UnHighLight(ids.ToArray());
        }

        /// <summary>
        /// Reads entDal directly after the emptiness check, so the data-access object must already
        /// exist.
        /// </summary>
        public void DeleteImagesReference(List<string> imagesname, IConnectionDal conn)
        {
            if (imagesname.HasNoElement())
                return;

            entDal.DeleteImagesReference(imagesname, conn);
        }

        public bool LayerExist(string name, IConnectionDal conn = null)
        {
            return EntityDal.LayerExist(name, conn);
        }

        public List<string> GetAllLayerNames(IConnectionDal conn = null)
        {
            return EntityDal.SelectAllLayerNames(conn);
        }

        public bool GetLayerInfo(string layerName, out bool frozen, out bool hidden, out bool locked, out bool off)
        {
            return EntityDal.GetLayerInfo(layerName, out frozen, out hidden, out locked, out off);
        }

        public void DeleteLayerFilter(string layerFilterName)
        {
            EntityDal.DeleteLayerFilter(layerFilterName);
        }

        public void CreateLayerFilter(string layerFilterName, string filterExpression)
        {
            EntityDal.CreateLayerFilter(layerFilterName, filterExpression);
        }

        public void SetLayerCurrent(string layerName, IConnectionDal conn = null)
        {
            EntityDal.SetLayerCurrent(layerName, conn);
        }

        /// <summary>
        /// Validates in a fixed order, blank name first and then invalid characters. Both failures
        /// put the message in the shared ErrorArg, raise OnError and then throw. The data layer
        /// takes updateIfExists before conn, an order that differs from this method's parameters.
        /// </summary>
        public bool CreateLayer(string name, Color color, bool frozen = false, bool hidden = false, bool locked = false, IConnectionDal conn = null, bool updateIfExists = false, int transparency = 0)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                ErrorArg.ErrorMessage = string.Format("Layer name is blank.");
                OnError(this, ErrorArg);
                throw new Exception(ErrorArg.ErrorMessage);
            }

            char invalidChar;
            // HasInvalidLayerChars reports the offending character through invalidChar, which is
            // only meaningful when it returns true.
            if (HasInvalidLayerChars(name, out invalidChar))
            {
                ErrorArg.ErrorMessage = string.Format("Layer name contains invalid character:{0}", invalidChar);
                OnError(this, ErrorArg);
                throw new Exception(ErrorArg.ErrorMessage);
            }

            return EntityDal.CreateLayer(name, color, frozen, hidden, locked, updateIfExists, conn, transparency);
        }

        public void UpdateLayer(string layerName, Color color, bool frozen, bool hidden, bool locked, bool off, IConnectionDal conn = null)
        {
            try
            {
                // A missing layer makes this a silent no-op. The existence check uses the same
                // connection, conn.
                if (!LayerExist(layerName, conn))
                    return;

                EntityDal.UpdateLayer(layerName, color, frozen, hidden, locked, off, conn);
            }
            catch (Exception ex)
            {
                // Only the message is carried into the new exception; the original exception type
                // and stack trace are not.
                throw new Exception(ex.Message);
            }
        }

        public void DeleteLayer(string name, IConnectionDal conn = null)
        {
            EntityDal.DeleteLayer(name, conn);
        }

        /// <summary>
        /// A list that HasNoElement reports as empty returns before any data-layer call.
        /// </summary>
        public void DeleteLayer(List<string> names, IConnectionDal conn = null)
        {
            if (names.HasNoElement())
                return;

            EntityDal.DeleteLayer(names, conn);
        }

        public ID GetSolidFaceFromCommand(string msg, out string status)
        {
            return EntityDal.SelectSolidFaceFromCommand(msg, out status);
        }

        public ID[] GetSolidFacesFromCommand(string msg)
        {
            return EntityDal.SelectSolidFacesFromCommand(msg);
        }

        public ID GetEntityFromCommand(string msg, FilterType filterType, out string status, HashSet<string> exclusionTypes = null)
        {
            return EntityDal.SelectEntityFromCommand(msg, filterType, out status, exclusionTypes);
        }

        public ID[] GetEntitiesFromCommand(string msg, FilterType filterType, HashSet<string> exclusionTypes = null)
        {
            return EntityDal.SelectEntitiesFromCommand(msg, filterType, exclusionTypes);
        }

        public Face GetFaceFromCommand(string msg, out string status)
        {
            return EntityDal.SelectFaceFromCommand(msg, out status);
        }

        public Face GetFace2DFromCommand(string msg, out string status)
        {
            return EntityDal.SelectFace2DFromCommand(msg, out status);
        }

        public Point3D GetPointFromCommand(string msg)
        {
            return EntityDal.SelectPoint(msg);
        }

        public List<Point3D> GetPointsFromCommand(string msg, int numberOfPoints = -1)
        {
            return EntityDal.SelectPoints(msg, numberOfPoints);
        }

        /// <summary>
        /// The chosen option is lowercased, so callers should compare it against lowercase option
        /// text.
        /// </summary>
        public string GetUserOptions(string msg, params string[] options)
        {
            return EntityDal.GetUserOptions(msg, options).ToLower();
        }

        public ID[] GetPreSelectedEntity(FilterType filterType)
        {
            return EntityDal.GetPreSelectedEntity(filterType);
        }

        public bool IsPromptedForSelection { get { return EntityDal.IsPromptedForSelection; } }

        /// <summary>
        /// A non-empty command name is returned as is and an empty one becomes string.Empty;
        /// cmd.Length needs a non-null result from the data layer.
        /// </summary>
        public string GetActiveCommand()
        {
            var cmd = EntityDal.ActiveCommand();
            if (cmd.Length != 0)
                return cmd;
            return string.Empty;
        }

        public void SendCommand(params string[] commands)
        {
            EntityDal.SendCommand(commands);
        }

        public void SaveAs(string fullpath)
        {
            EntityDal.SaveAs(fullpath);
        }

        public object Open(string fullpath)
        {
            return EntityDal.Open(fullpath);
        }

        /// <summary>
        /// Null points are replaced with new Point3D objects before the call, and because both are
        /// ref parameters the caller's variables end up pointing at the objects the data layer
        /// filled.
        /// </summary>
        public void GetModelExtent(ref Point3D min, ref Point3D max)
        {
            if (min == null)
                min = new Point3D();
            if (max == null)
                max = new Point3D();

            EntityDal.GetModelExtent(min, max);
        }

        public void GetModelExtent(string filepath, Point3D min, Point3D max)
        {
            if (min == null)
                min = new Point3D();
            if (max == null)
                max = new Point3D();

            EntityDal.GetModelExtent(filepath, min, max);
        }

        public Color GetColorByDialogue(out string colorMethod, out int colorIndex)
        {
            return EntityDal.GetColorByDialogue(out colorMethod, out colorIndex);
        }



        public Camera GetCameraFromView(Helper.CameraType type, LBBox bbox, int width, int height, double aHorizontalFoV, Point3D modelOffset, double aperture, LightVector viewPosition, ref LightVector lookAt)
        {
            return EntityDal.CreateCameraFromView(type, bbox, width, height, aHorizontalFoV, modelOffset, aperture, viewPosition, ref lookAt);
        }

        public CoordinateSystem GetUCS()
        {
            return EntityDal.GetUCS();
        }

        /// <summary>
        /// A null coordinate system is ignored and the current UCS stays in place.
        /// </summary>
        public void SetUCS(CoordinateSystem ucs)
        {
            if (ucs != null)
                EntityDal.SetUCS(ucs);
        }

        public void SetUCSToWorld()
        {
            EntityDal.SetUCSToWorld();
        }

        /// <summary>
        /// Convert.ToBoolean turns the data layer's result into a bool for callers.
        /// </summary>
        public bool IsModified()
        {
            return Convert.ToBoolean(EntityDal.IsModified());
        }

        public void RefreshScreen()
        {
            EntityDal.RefreshScreen();
        }

        public void DisplayMessage(string msg)
        {
            EntityDal.DisplayMessage(msg);
        }

        public List<MaterialParameters> GetAllMaterials()
        {
            return EntityDal.SelectAllMaterials();
        }

        /// <summary>
        /// A null material returns a null id; reads entDal directly, so the data-access object must
        /// already exist.
        /// </summary>
        public ID AddMaterial(MaterialParameters material)
        {
            if (material == null)
                return null;

            return entDal.InsertMaterial(material);
        }

        /// <summary>
        /// A null face returns null; the lookup itself uses entDal directly.
        /// </summary>
        public MaterialParameters GetFaceMaterial(Face face)
        {
            if (face == null)
                return null;

            return entDal.SelectFaceMaterial(face);
        }

        public void Changeto3DView()
        {
            EntityDal.ChangeTo3DView();
        }

        public void ChangeViewDisplayStyle(string displayStyleName)
        {
            EntityDal.ChangeViewDisplayStyle(displayStyleName);
        }

        public MBSView GetViewForEntity(ComputableEntity entity)
        {
            return EntityDal.GetViewForEntity(entity);
        }

        public void SetActivePlanView(MBSView mbsView)
        {
            EntityDal.SetActivePlanView(mbsView); 
        }

        public void ShowSelectedResults(Helper.ResultType type, Dictionary<string, bool> resultsVisibility)
        {
            EntityDal.ShowSelectedResults(type, resultsVisibility);
        }
        public bool CheckXrefsStatus()
        {
            return EntityDal.CheckXrefsStatus();
        }

        /// <summary>
        /// Fetches the building and floor sort lists only when the cached base-class lists are
        /// empty, so later calls reuse them. Both lookups are rebuilt on every call and assigned to
        /// static ComputableEntity fields, so they are shared by all ComputableEntity instances.
        /// The method is virtual, so a derived class can replace it.
        /// </summary>
        public virtual void PrepareSortParameters(int sortByAttributeOrderIndex = 0)
        {
            try
            {
                if (BuildingIdsSortRef.HasNoElement())
                    BuildingIdsSortRef = GetParameterList(Helper.ParameterMapName.BuildingName);
                ComputableEntity.BuildingIdsSortRef = CreateDictionaryWithIndexesFromList(BuildingIdsSortRef);

                if (FloorIdsSortRef.HasNoElement())
                    FloorIdsSortRef = GetParameterList(Helper.ParameterMapName.FloorIdsSortRef);
                ComputableEntity.FloorIdsSortRef = CreateDictionaryWithIndexesFromList(FloorIdsSortRef);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public Dictionary<string, double> GetParameterMap(Helper.ParameterMapName parameterName)
        {
            return EntityDal.GetParameterMap(parameterName);
        }

        public Dictionary<string, double> GetDefaultParameterMap(Helper.ParameterMapName parameterName)
        {
            return EntityDal.GetDefaultParameterMap(parameterName);
        }

        public bool DeleteParameterMap(Helper.ParameterMapName parameterName)
        {
            return EntityDal.DeleteParameterMap(parameterName);
        }

        public bool UpdateParameterMap(Helper.ParameterMapName parameterName, Dictionary<string, double> parametersMap)
        {
            return EntityDal.UpdateParameterMap(parameterName, parametersMap);
        }

        public List<string> GetParameterList(Helper.ParameterMapName parameterName)
        {
            return EntityDal.GetParameterList(parameterName);
        }

        public List<string> GetDefaultParameterList(Helper.ParameterMapName parameterName)
        {
            return EntityDal.GetDefaultParameterList(parameterName);
        }

        public bool UpdateParameterList(Helper.ParameterMapName parameterName, List<string> parameterList)
        {
            return EntityDal.UpdateParameterList(parameterName, parameterList);

        }

        public bool DeleteParameterList(Helper.ParameterMapName parameterName)
        {
            return EntityDal.DeleteParameterList(parameterName);
        }


        /// <summary>
        /// Reads entDal directly, so the data-access object must exist before this property is
        /// used.
        /// </summary>
        public HashSet<Helper.CalculationType> SupportedLegendCalcTypes => entDal.SupportedLegendCalcTypes;

        #endregion
    }
}

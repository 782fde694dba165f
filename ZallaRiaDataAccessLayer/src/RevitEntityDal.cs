/*
 * Implements the entity data-access interface on a Revit document. Calculation points and lines
 * become model curves in the active view, and triangle meshes become DirectShapes; polygon faces
 * go to RevitHelper. Elements are deleted by id or by name within a category, and the UI selection
 * serves both for picking faces and points and for highlighting. Window, room and amenity picks
 * and listings go to per-type DALs created on first use, and named lists and number maps are kept
 * in DataStorage elements with text-file defaults. The methods that change the document open no
 * transaction themselves, and Revit accepts changes only inside one, so callers must have one
 * open.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.ExtensibleStorage;
using BridaNex;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.Cameras;
using DrasaVan.DataAccessLayer.Framework.Materials;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Drawing;
using ZallaRia.DataAccessLayer.Wrapper;
using Line = DrasaVan.DataAccessLayer.Framework.Line;
using XYZ = Autodesk.Revit.DB.XYZ;
using Face = DrasaVan.DataAccessLayer.Framework.Face;
using Plane = Autodesk.Revit.DB.Plane;
using Color = System.Drawing.Color;
using Entity = Autodesk.Revit.DB.ExtensibleStorage.Entity;
using Material = Autodesk.Revit.DB.Material;

namespace ZallaRia.DataAccessLayer
{
    class RevitEntityDal : RevitBaseDal, IEntityDal
    {
        #region Private Properties
        /// <summary>
        /// Static, so every instance shares it; the constructor fills it only while it is still
        /// null, so the first RevitEntityDal built sets it. This red setting colours point circles
        /// whose layer has no known prefix, every line drawn by InsertLines and plan-view circles
        /// that UpdatePoint creates.
        /// </summary>
        static OverrideGraphicSettings lineSettings;
        /// <summary>
        /// Colour override for circles on layers starting with "VSC". It is red like lineSettings
        /// but a separate object, so either can be changed alone.
        /// </summary>
        static OverrideGraphicSettings vscLineSettings;
        /// <summary>
        /// Green override for points on layers starting with "APSH", which InsertPoint also draws
        /// at 1.2 times the base radius.
        /// </summary>
        static OverrideGraphicSettings apshLineSettings;
        /// <summary>
        /// Blue override for points on layers starting with "SE", which are drawn at 1.4 times the
        /// base radius.
        /// </summary>
        static OverrideGraphicSettings seLineSettings;
        /// <summary>
        /// Per-instance helper for schema entities of linked-model elements. UpdateSolidOrText
        /// loads a link's stored entities from it and writes a changed one back through it instead
        /// of calling SetEntity on the linked element.
        /// </summary>
        protected RevitLinkedEntityDal revitLinkedEntityDal;
        /// <summary>
        /// Maps a building or link identifier plus a project elevation to a plan view name.
        /// GetViewForEntity and GetPlanView turn that name into a floor plan view.
        /// </summary>
        protected RevitPlanViewDal planViewDal;
        /// <summary>
        /// Backing field for revitWindowDal; it stays null until the property is first read.
        /// </summary>
        RevitBaseDal _revitWindowDal;
        RevitBaseDal _revitRoomDal;
        RevitBaseDal _revitAmenityDal;

        /// <summary>
        /// Window DAL created by CreateComputableEntityDal on first read and then reused, so an
        /// instance that never touches windows never builds it. Window selection, listing and name
        /// queries below go through it; the room and amenity properties that follow work the same
        /// way.
        /// </summary>
        RevitBaseDal revitWindowDal
        {
            get
            {
                if (_revitWindowDal == null)
                    _revitWindowDal = CreateComputableEntityDal(Helper.EntityType.Window);
                return _revitWindowDal;
            }
        }

        /// <summary>
        /// Room counterpart of revitWindowDal, built on first read with the Room entity type.
        /// </summary>
        RevitBaseDal revitRoomDal
        {
            get
            {
                if (_revitRoomDal == null)
                    _revitRoomDal = CreateComputableEntityDal(Helper.EntityType.Room);
                return _revitRoomDal;
            }
        }

        /// <summary>
        /// Amenity counterpart of revitWindowDal, built on first read with the Amenity entity type.
        /// </summary>
        RevitBaseDal revitAmenityDal
        {
            get
            {
                if (_revitAmenityDal == null)
                    _revitAmenityDal = CreateComputableEntityDal(Helper.EntityType.Amenity);
                return _revitAmenityDal;
            }
        }
        #endregion

        /// <summary>
        /// Fixed at true in this Revit implementation, whatever the document state.
        /// </summary>
        public bool IsPromptedForSelection
        {
            get { return true; }
        }

        #region Constructor
        /// <summary>
        /// The null checks let only the first instance build the four shared override settings;
        /// later instances reuse them. The linked-entity and plan-view DALs are new for each
        /// instance.
        /// </summary>
        public RevitEntityDal() : base()
        {
            if (lineSettings == null)
                lineSettings = CreateSellarioLineSettings(Color.Red);
            if (vscLineSettings == null)
                vscLineSettings = CreateSellarioLineSettings(Color.Red);
            if (apshLineSettings == null)
                apshLineSettings = CreateSellarioLineSettings(Color.Green);
            if (seLineSettings == null)
                seLineSettings = CreateSellarioLineSettings(Color.Blue);

            revitLinkedEntityDal = new RevitLinkedEntityDal();
            planViewDal = new RevitPlanViewDal();
        }
        #endregion
        #region IEntityDal

        #region Public Methods

        public string ActiveCommand()
        {
            throw new System.NotImplementedException();
        }

        public void BooleanOperation(ID leftOperand, ID rightOperand, Helper.BooleanOperation boolOperation, bool retainInterference, string layername)
        {
            throw new System.NotImplementedException();
        }

        public void ChangeEntityVisibilty(ID id, bool visible)
        {
            throw new System.NotImplementedException();
        }

        public void ChangeEntityVisibilty(ID[] ids, bool visible)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Creates a material named after the colour, for example Color.Red gives
        /// "SELLARIO_Red_Material", with the colour's red, green and blue bytes as reflectance. It
        /// then inserts the face on the given layer with that material through the protected
        /// InsertFace. Any exception goes to HandleException and null is returned.
        /// </summary>
        public ID ConvertPolyToSolid(Face face, IConnectionDal conn, string layerName, SolidColour solidColour, double height)
        {
            ID id = null;
            var colorName = solidColour.Colour;
            try
            {
                // create the Revit material.
                var matParams = new MaterialParameters() { Name = string.Format("SELLARIO_{0}_Material", colorName.Name), Reflectance = new LightVector(colorName.R, colorName.G, colorName.B) };
                var material = RevitHelper.CreateMaterial(document, matParams);

                // create a face in revit with the given face par
                id = InsertFace(face, layerName, material.Id);
            }
            catch (Exception ex)
            {
                HandleException(ex, operationMode: Helper.OperationMode.DAL);
            }
            return id;
        }

        /// <summary>
        /// Turns a Revit view into a camera and reports the chosen target through lookAt. Elevation
        /// and plan-type views give null and leave lookAt at zero. Revit's ViewDirection points
        /// from the scene toward the viewer, so its negation is the direction the camera looks
        /// along.
        /// </summary>
        private Camera CreateCameraFromView(View view, Helper.CameraType type, LBBox bbox, int width, int height, double aHorizontalFoV, Point3D modelOffset, double aperture, ref LightVector lookAt)
        {
            lookAt = LightVector.Zero;
            if (view.ViewType == ViewType.Elevation
                || view.ViewType == ViewType.FloorPlan
                || view.ViewType == ViewType.AreaPlan
                || view.ViewType == ViewType.CeilingPlan
                || view.ViewType == ViewType.EngineeringPlan)
                return null;

            // A view looking straight down has ViewDirection equal to +Z. That value is replaced
            // by (0, -0.0001, 1), so the camera direction is not exactly vertical.
            XYZ viewDirection = view.ViewDirection;
            // normalized view is always point downwards in revit. so point4 x axis up.
            if (viewDirection.IsAlmostEqualTo(XYZ.BasisZ))
                viewDirection = new XYZ(0, -0.0001, 1);
            // Negating ViewDirection gives the viewing direction, which is normalised so that
            // scaling by a distance below places points correctly.
            LightVector viewYAxis = (-viewDirection.ToWorldVectorLV());
            viewYAxis.Normalize();
            LightVector viewPosition = view.Origin.ToWorldPointLV();

            // When a model offset is given, the camera position is moved back by it.
            if (modelOffset != null)
                viewPosition -= modelOffset.ToLightVector();

            // The ground plane z = 0 is intersected with a ray from the camera along the view
            // direction, 1e10 units long, to pick a distance for the look-at point.
            DrasaVan.DataAccessLayer.Framework.Plane surfacePlane = new DrasaVan.DataAccessLayer.Framework.Plane(LightVector.Zero, new LightVector(0, 0, 1));
            LightVector surfacePoint = LightVector.Zero;
            int numberOfIntersectionPoints = surfacePlane.Intersect(new LightRay(viewPosition, viewPosition + viewYAxis * 1e10, 0), ref surfacePoint);
            // On a single hit, the ground point is raised by 1 and the look-at point lies along
            // the view direction at the camera's distance to that raised point. A camera at (0, 0,
            // 10) looking almost straight down hits near (0, 0, 0), which is raised to z = 1 at
            // distance about 9, so lookAt is about (0, 0, 1). With no hit, for example when
            // looking up, lookAt sits 10 units ahead.
            if (numberOfIntersectionPoints == 1)
            {
                surfacePoint.Z++;
                // Lookat point
                lookAt = viewPosition + viewYAxis * viewPosition.DistanceTo(surfacePoint);
            }
            else
                lookAt = viewPosition + viewYAxis * 10;

            // The camera takes the view's name, so each camera can be matched to the Revit view it
            // came from.
            var camera = Camera.Create(type, bbox, viewPosition, lookAt, width, height, aHorizontalFoV, aperture);
            camera.Name = view.Name;
            return camera;
        }

        /// <summary>
        /// Works from the document's default 3D view found by RevitHelper.GetDefault3dView, not
        /// from the active view. The camera and lookAt come from the private overload.
        /// </summary>
        public Camera CreateCameraFromView(Helper.CameraType type, LBBox bbox, int width, int height, double aHorizontalFoV, Point3D modelOffset, double aperture, LightVector viewPosition, ref LightVector lookAt)
        {
            var currentView = RevitHelper.GetDefault3dView(document);
            return CreateCameraFromView(currentView, type, bbox, width, height, aHorizontalFoV, modelOffset, aperture, ref lookAt);
        }

        /// <summary>
        /// Builds one perspective camera per 3D view, each with a 45 degree horizontal field of
        /// view, no bounding box and aperture 0. View templates are skipped, since they hold view
        /// settings rather than a viewpoint.
        /// </summary>
        public List<Camera> GetAllCameras(int width, int height, Point3D modelOffset)
        {
            var result = new List<Camera>();
            const double aHorizontalFoV = 45;
            var allViews = new FilteredElementCollector(document).OfClass(typeof(View3D)).ToList();
            foreach (View3D view in allViews)
            {
                if (view.IsTemplate) continue;
                LightVector lookAt = LightVector.Zero;
                LightVector upDir = new LightVector(0, 1, 0);
                // A view the private overload rejects comes back null and is left out of the list.
                var cam = CreateCameraFromView(view, Helper.CameraType.Perspective, null, width, height, aHorizontalFoV, modelOffset, 0, ref upDir);
                if (cam != null)
                    result.Add(cam);
            }
            return result;
        }

        /// <summary>
        /// Reports success without changing the document.
        /// </summary>
        public bool CreateLayer(string name, Color color, bool frozen, bool hidden, bool locked, bool updateIfExists, IConnectionDal conn, int transparency = 0)
        {
            return true;
        }

        public void CreateLayerFilter(string layerFilterName, string filterExpression)
        {
            throw new NotImplementedException();
        }

        public object CreatePolyline(Face face)
        {
            throw new NotImplementedException();
        }

        public object CreatePolyline(List<Point3D> vertecies)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Does nothing when SessionId is not a Revit ElementId. Document.Delete returns every id
        /// it removed, dependants included, so a count of zero means nothing went. That case is
        /// raised as an exception and, like any other failure here, is passed to HandleException
        /// instead of reaching the caller.
        /// </summary>
        public void DeleteEntity(ID id, IConnectionDal conn)
        {
            try
            {
                var revitId = id.SessionId as Autodesk.Revit.DB.ElementId;
                if (revitId == null)
                    return;

                if (document.Delete(revitId).Count == 0)
                    throw new Exception("Deleting the element in revit failed");
            }
            catch (Exception ex)
            {
                HandleException(ex, operationMode: Helper.OperationMode.DAL);
            }
        }

        /// <summary>
        /// Removes all given ids with a single Document.Delete call. The result counts every
        /// element removed, dependants included, so it can be larger than revitIds.Count. When
        /// Revit throws, 0 is returned and nothing is reported.
        /// </summary>
        int DeleteEntities(List<ElementId> revitIds)
        {
            try
            {
                return document.Delete(revitIds).Count;
            }
            catch (Exception ex)
            {

            }
            return 0;
        }

        /// <summary>
        /// Ids whose SessionId is not an ElementId, or whose element is no longer in the document,
        /// are dropped first. Only ids that still resolve take part in the one batched delete.
        /// </summary>
        public void DeleteEntity(ID[] ids, IConnectionDal conn)
        {
            var revitIds = new List<ElementId>();
            foreach (var id in ids)
            {
                var revitId = id.SessionId as ElementId;
                if (revitId == null)
                    continue;
                var element = document.GetElement(revitId);
                if (element == null)
                    continue;

                revitIds.Add(revitId);
            }
            DeleteEntities(revitIds);
        }

        /// <summary>
        /// Here a "layer" is every non-type element whose Name equals the given name, ignoring
        /// case, and all of them are removed in one batch. DirectShapes from InsertTriangles carry
        /// their layer name as Name, so they are found this way.
        /// </summary>
        public void DeleteLayer(string name, IConnectionDal conn)
        {
            var collector = new FilteredElementCollector(document).WhereElementIsNotElementType().Where(e => e.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
            if (collector == null || collector.Count() == 0)
                return;
            var ids = new List<ElementId>();
            foreach (var entity in collector)
                ids.Add(entity.Id);

            if (ids.HasElement())
                DeleteEntities(ids);
        }

        public void DeleteLayer(List<string> names, IConnectionDal conn)
        {
            // The name match ignores case, so "SELLARIO_Face" and "sellario_face" both match.
            var nameSet = new HashSet<string>(names, StringComparer.OrdinalIgnoreCase);
            // Reads the name and id of every non-type element once, then keeps those whose name is
            // in the set. The cost is one pass over the document, however many names are given.
            var elementsWithName = new FilteredElementCollector(document).WhereElementIsNotElementType().ToElements().Select(e => new KeyValuePair<string, ElementId>(e.Name, e.Id)).ToList();
            if (elementsWithName.HasNoElement())
                return;

            var ids = new List<ElementId>();
            foreach (var ekvp in elementsWithName)
            {
                if (nameSet.Contains(ekvp.Key))
                    ids.Add(ekvp.Value);
            }

            if (ids.HasElement())
                DeleteEntities(ids);
        }

        public void DeleteLayerFilter(string layerFilterName)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Writes the message into the host's status bar. Helper.FindWindowEx looks for a child
        /// window of class msctls_statusbar32 under this process's main window, and when one is
        /// found its text is replaced. If none is found, the message is dropped without error.
        /// </summary>
        public void DisplayMessage(string message)
        {
            IntPtr w = Helper.FindWindowEx(Process.GetCurrentProcess().MainWindowHandle, IntPtr.Zero, "msctls_statusbar32", "");
            if (w != IntPtr.Zero)
            {
                Helper.SetWindowText(w, message);
            }
        }

        public Block GetBlockById(ID blockID)
        {
            throw new System.NotImplementedException();
        }

        public Color GetColorByDialogue(out string colorMethod, out int colorIndex)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Returns the centre of the element's bounding box as a world point. A link instance is
        /// measured in the active view; other elements use their model box. A box from (0, 0, 0) to
        /// (10, 4, 3) gives (5, 2, 1.5) before the world conversion. Null comes back for an id that
        /// no longer resolves or an element without a box.
        /// </summary>
        public Point3D GetEntitySampleCoordinate(ID id)
        {
            var element = document.GetElement(RevitHelper.ReloadId(id));
            if (element == null)
                return null;

            BoundingBoxXYZ bbox = null;
            if (element is RevitLinkInstance)
                bbox = element.get_BoundingBox(document.ActiveView);
            else
                bbox = element.get_BoundingBox(null);

            if (bbox != null)
                return ((bbox.Min + bbox.Max) * 0.5).ToWorldPoint();

            return null;
        }

        /// <summary>
        /// Layers are matched to Revit categories by lower-cased name. All four outputs start as
        /// true; when a category matches, only locked is replaced, by the category's IsReadOnly,
        /// and true is returned. With no match every output stays true and false is returned.
        /// </summary>
        public bool GetLayerInfo(string layerName, out bool frozen, out bool hidden, out bool locked, out bool off)
        {
            var result = false;
            frozen = hidden = locked = off = true;
            var categories = document.Settings.Categories;
            layerName = layerName.ToLower();
            foreach (Category category in categories)
            {
                if (category.Name.ToLower() == layerName)
                {
                    locked = category.IsReadOnly;
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// The model extent is the union of the bounding boxes of all walls. It is written into the
        /// caller's min and max objects, which must not be null, since the fallback also writes
        /// into them.
        /// </summary>
        public void GetModelExtent(Point3D min, Point3D max)
        {
            try
            {
                // The first wall seeds the box and each further wall widens it through
                // LBBox.Surround. With no walls, ElementAt(0) throws, so an empty model ends in
                // the catch block.
                var allWalls = new FilteredElementCollector(document).OfClass(typeof(Wall));
                BoundingBoxXYZ bbox0 = (allWalls.ElementAt(0) as Wall).get_BoundingBox(null);
                LightVector min1 = bbox0.Min.ToLightVector();
                LightVector max1 = bbox0.Max.ToLightVector();
                LBBox bbox = new LBBox(min1, max1);

                var count = allWalls.Count();
                for (int i = 1; i < count; i++)
                {
                    BoundingBoxXYZ bboxN = (allWalls.ElementAt(i) as Wall).get_BoundingBox(null);
                    min1 = bboxN.Min.ToLightVector();
                    max1 = bboxN.Max.ToLightVector();
                    var newbbox = new LBBox(min1, max1);
                    bbox = LBBox.Surround(bbox, newbbox);
                }

                // Extends[0] and Extends[1] are used as the minimum and maximum corners. They are
                // converted to Revit points and then to world coordinates, and copied field by
                // field, because the caller keeps its own objects.
                var minn = bbox.Extends[0].ToXYZ();
                var maxx = bbox.Extends[1].ToXYZ();
                var minnWorld = minn.ToWorldPoint();
                var maxxWorld = maxx.ToWorldPoint();
                min.X = minnWorld.X;
                min.Y = minnWorld.Y;
                min.Z = minnWorld.Z;

                max.X = maxxWorld.X;
                max.Y = maxxWorld.Y;
                max.Z = maxxWorld.Z;
            }
            catch (Exception ex)
            {
                // Any failure, including a model with no walls or a wall without a bounding box,
                // gives a fixed box from 0 to 100 on each axis.
                min.X = min.Y = min.Z = 0;
                max.X = max.Y = max.Z = 100;
            }
        }

        public void GetModelExtent(string filename, Point3D min, Point3D max)
        {
            throw new System.NotImplementedException();
        }

        public Face GetOffset(Face f, double offset)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Always returns a default CoordinateSystem.
        /// </summary>
        public CoordinateSystem GetUCS()
        {
            return new CoordinateSystem();
        }

        /// <summary>
        /// Shows a Revit TaskDialog with one command link for each of the first four options;
        /// further options are not offered. It returns the text of the chosen option, or
        /// string.Empty when the dialog closes without a link being chosen.
        /// </summary>
        public string GetUserOptions(string message, string[] options)
        {
            string result = string.Empty;
            TaskDialog mainDialog = new TaskDialog("User Options");
            mainDialog.MainInstruction = message;
            if (options.Length > 0)
                mainDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, options[0]);

            if (options.Length > 1)
                mainDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, options[1]);

            if (options.Length > 2)
            {
                mainDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink3, options[2]);
                if (options.Length > 3)
                    mainDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink4, options[3]);
            }

            TaskDialogResult tResult = mainDialog.Show();

            if (TaskDialogResult.CommandLink1 == tResult)
                result = options[0];
            else if (TaskDialogResult.CommandLink2 == tResult)
                result = options[1];
            else if (TaskDialogResult.CommandLink3 == tResult)
                result = options[2];
            else if (TaskDialogResult.CommandLink4 == tResult)
                result = options[3];

            return result;
        }

        public string GetXdataByAppName(ID id, string appName, IConnectionDal conn)
        {
            throw new NotImplementedException();
        }

        public ID HatchEntity(ID[] ids, string layer, string pattern, int color, double scale, double angle, double z, IConnectionDal conn)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Selects one element in the UI and records it in highlightedElments. A null id is ignored
        /// and other errors go to HandleException.
        /// </summary>
        public void Highlight(ID id)
        {
            try
            {
                if (id == null)
                    return;

                ElementId revitId = null;
                var nativeObject = id.NativeObject;
                // When NativeObject holds a long other than -1, that number becomes the ElementId
                // to select; elsewhere in this class such a long names the link instance of a
                // linked element, so a linked element is highlighted through its link instance.
                // Otherwise SessionId is used.
                if (nativeObject is long && ((long)nativeObject) != -1)
                    revitId = RevitVersionHandler.CreateElementId(nativeObject);
                else
                    revitId = id.SessionId as Autodesk.Revit.DB.ElementId;

                if (revitId == null)
                    return;

                // SetElementIds replaces the whole current selection with this one element, while
                // highlightedElments only gains the id. Ids from earlier calls therefore stay
                // recorded until an UnHighlight removes them.
                uiDocument.Selection.SetElementIds(new List<ElementId>() { revitId });
                highlightedElments.Add(revitId);
            }
            catch (Exception ex)
            {
                HandleException(ex, operationMode: Helper.OperationMode.DAL);
            }
        }

        /// <summary>
        /// Resolves ids the same way as the single overload but collects them in a set, so
        /// duplicates collapse. The selection and highlightedElments are both replaced by that set;
        /// when no id resolves, neither changes.
        /// </summary>
        public void Highlight(ID[] ids)
        {
            try
            {
                var revitIds = new HashSet<ElementId>();
                foreach (var id in ids)
                {
                    if (id == null) continue;

                    ElementId revitId = null;
                    var nativeObject = id.NativeObject;
                    if (nativeObject is long && ((long)nativeObject) != -1)
                        revitId = RevitVersionHandler.CreateElementId(nativeObject);
                    else
                        revitId = id.SessionId as Autodesk.Revit.DB.ElementId;

                    if (revitId == null) continue;

                    revitIds.Add(revitId);
                }

                if (revitIds.Count != 0)
                {
                    uiDocument.Selection.SetElementIds(revitIds);
                    highlightedElments = revitIds;
                }
            }
            catch (Exception ex)
            {
                HandleException(ex, operationMode: Helper.OperationMode.DAL);
            }
        }

        public void InsertCells(List<int> cellIds, int resX, int resY, Point3D stPoint, double dim, string layername, Point3D shiftCoord)
        {
            throw new NotImplementedException();
        }

        public ID InsertEntity(object entity, string space)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Inserts one face and returns its wrapped id, or null after HandleException when anything
        /// throws.
        /// </summary>
        public ID InsertFace(Face sellarioFace, IConnectionDal conn, bool convertToSurface)
        {
            ID id = null;
            try
            {
                // A face with no layer name goes on the "SELLARIO_Face" layer.
                var layerName = string.IsNullOrWhiteSpace(sellarioFace.LayerName) ? "SELLARIO_Face" : sellarioFace.LayerName;

                id = InsertFace(sellarioFace, layerName, RevitHelper.ReloadId(sellarioFace.MaterialID));
            }
            catch (Exception ex)
            {
                HandleException(ex, operationMode: Helper.OperationMode.DAL);
            }

            return id;
        }

        /// <summary>
        /// Each face goes through the single-face overload on its own and becomes its own element.
        /// A failed face is handled there, so the rest are still inserted.
        /// </summary>
        public void InsertFace(Face[] faces, IConnectionDal conn, bool convertToSurface, Block groupInBlock)
        {
            foreach (var face in faces)
            {
                this.InsertFace(face, conn, false);
            }
        }

        /// <summary>
        /// Draws a calculation point as a full-circle model curve in the active view, coloured by a
        /// shared override. The layer prefix picks size and colour: "VSC" 0.1 m red, "APSH" 0.12 m
        /// green, "SE" 0.14 m blue, and anything else or no layer 0.1 m with lineSettings. For
        /// "APSH Calculation Points" the radius is 0.1 × 1.2 = 0.12 m. Prefix tests are
        /// case-sensitive and tried in that order.
        /// </summary>
        public ID InsertPoint(Point3D p, string layer, IConnectionDal conn)
        {
            ID id = null;
            try
            {
                const double ptScale = 0.1;
                double radius = 0.1; OverrideGraphicSettings settings = lineSettings;

                // check to what analysis type the calc point belongs
                if (!string.IsNullOrWhiteSpace(layer))
                {
                    if (layer.StartsWith("VSC"))
                    {
                        radius = ptScale * 1;
                        settings = vscLineSettings;
                    }
                    else if (layer.StartsWith("APSH"))
                    {
                        radius = ptScale * 1.2;
                        settings = apshLineSettings;
                    }
                    else if (layer.StartsWith("SE"))
                    {
                        radius = ptScale * 1.4;
                        settings = seLineSettings;
                    }
                }

                SketchPlane sp = null;
                // The radius is given in metres and converted with MeterToFoot, because Revit
                // measures lengths in feet internally.
                Arc arc = CreateCircle(p, BridaNex.Helper.MeterToFoot(radius), out sp);
                //reusable circles
                ModelCurve mc = document.Create.NewModelCurve(arc, sp);
                // The override is set on the active view only, so the colour shows there and not
                // in other views.
                document.ActiveView.SetElementOverrides(mc.Id, settings);

                // model curve created fo point
                id = mc.Id.WrapId();

                // update: for window normals, when views are selected, the model curves is added as detail curves
                // so calc layer entities cannot be hidden. So create model sketch as well
                var window = p.Tag as Window;
                // The extra circle is drawn only for points tagged with a Window, on a layer
                // ending in "CALCULATION POINTS" in any case, while a floor plan is active.
                if (window != null && !string.IsNullOrWhiteSpace(layer) && layer.ToUpper().EndsWith("CALCULATION POINTS"))
                {
                    if (document.ActiveView.ViewType == ViewType.FloorPlan)
                    {
                        var currentView = document.ActiveView;
                        // The copy's height is the level's project elevation plus the plan's
                        // cut-plane offset minus 0.1 ft, which puts it just under the cut plane; x
                        // and y come from the original point. With a level at 30 ft and a cut
                        // offset of 4 ft, the copy sits at 33.9 ft.
                        var planViewRange = (currentView as ViewPlan).GetViewRange();
                        var planViewRangeOffset = planViewRange.GetOffset(PlanViewPlane.CutPlane);
                        var projectedZ = currentView.GenLevel.ProjectElevation + planViewRangeOffset - 0.1;
                        var pt = p.ToLocal();
                        var newPt = new XYZ(pt.X, pt.Y, projectedZ);
                        var worldPt = newPt.ToWorldPoint();
                        SketchPlane newsp = null;

                        var newArc = CreateCircle(worldPt, BridaNex.Helper.MeterToFoot(radius), out newsp);
                        ModelCurve newmc = document.Create.NewModelCurve(newArc, newsp);
                        document.ActiveView.SetElementOverrides(newmc.Id, settings);

                        // model curve created fo point
                        var newid = newmc.Id.WrapId();
                        // The copy's id is stored in the window's CalcPointId under this layer,
                        // replacing any earlier one, so UpdatePoint can move it later. It also
                        // travels back in id.NativeObject, where InsertPoints looks for it.
                        window.CalcPointId[layer] = newid;

                        id.NativeObject = newid;
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex, operationMode: Helper.OperationMode.DAL);
            }
            return id;
        }

        /// <summary>
        /// Inserts each point through InsertPoint and collects the returned ids. When a point also
        /// got a plan-view copy, that id is taken from NativeObject and added right after, so one
        /// point can give two ids. A point that fails gives null and is skipped.
        /// </summary>
        public List<ID> InsertPoints(List<Point3D> pnts, string layer)
        {
            var result = new List<ID>();
            try
            {
                foreach (var p in pnts)
                {
                    var id = InsertPoint(p, layer, null);
                    if (id != null)
                    {
                        result.Add(id);
                        var secondId = id.NativeObject as ID;
                        if (secondId != null)
                            result.Add(secondId);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex, operationMode: Helper.OperationMode.DAL);
            }

            return result;
        }

        public void InsertTriangles(LightTriangle[] tris, string layername, ID materialID, Point3D shiftCoord)
        {
            try
            {
                TessellatedShapeBuilder shapeBuilder = null;
                // A material id that does not resolve falls back to InvalidElementId, so the faces
                // are built with no assigned material.
                Autodesk.Revit.DB.ElementId matId = RevitHelper.ReloadId(materialID);
                if (matId == null)
                    matId = Autodesk.Revit.DB.ElementId.InvalidElementId;
                // The triangles lie near the origin by the shift (the translation point); it is added back.
                var shift = (shiftCoord ?? Point3D.Zero).ToLightVector();
                // Runs one past the last triangle so the final partial batch gets flushed. A new
                // DirectShape is built every 10000 triangles; with 25000 triangles the flushes
                // happen at i = 10000, 20000 and 25000, giving three elements. An empty array goes
                // straight to i == 0 == Length, which only opens a builder and then stops.
                for (int i = 0; i <= tris.Length; i++)
                {
                    if (i % 10000 == 0 || i == tris.Length)
                    {
                        if (i > 0)
                        {
                            // The batch is closed, built and wrapped in a new Generic Models
                            // DirectShape named after the layer. DeleteEntitiesByName(s) with
                            // "Generic Models" and the solid-result visibility switch later match
                            // on that Name.
                            shapeBuilder.CloseConnectedFaceSet();
                            shapeBuilder.Build();
                            TessellatedShapeBuilderResult result = shapeBuilder.GetBuildResult();
                            DirectShape ds = DirectShape.CreateElement(document, new ElementId(BuiltInCategory.OST_GenericModel));
                            ds.Name = layername;
                            ds.SetShape(result.GetGeometricalObjects());
                            if (i == tris.Length)
                                break;
                        }
                        // Every batch starts with a fresh builder, and OpenConnectedFaceSet(true)
                        // declares the batch's faces as one closed set.
                        shapeBuilder = new TessellatedShapeBuilder();
                        shapeBuilder.OpenConnectedFaceSet(true);
                    }
                    if (i == tris.Length)
                        break;
                    var tr = tris[i];
                    // Each vertex gets the shift added back before it is converted to local Revit
                    // coordinates, and every face carries the same material id.
                    TessellatedFace tessFace = new TessellatedFace(new List<XYZ>(3) { (tr.P0 + shift).ToLocalPoint(), (tr.P1 + shift).ToLocalPoint(), (tr.P2 + shift).ToLocalPoint() }, matId);
                    shapeBuilder.AddFace(tessFace);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex, operationMode: Helper.OperationMode.DAL);
            }
        }

        public bool IsCertainType(ID id, string type)
        {
            throw new System.NotImplementedException();
        }

        public int IsModified()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// True when the element carries an entity of any of the three registration schemas,
        /// checked with the inherited HasSchema in the order window, room, amenity. SessionId is
        /// cast straight to ElementId, so it must hold one.
        /// </summary>
        public bool IsRegistered(ID id, IConnectionDal conn)
        {
            var element = document.GetElement((ElementId)id.SessionId);
            Entity ent = null;

            // check for all schemas, return true if found
            if (HasSchema(element, winSchemaGuid, ref ent))
                return true;

            if (HasSchema(element, roomSchemaGuid, ref ent))
                return true;

            if (HasSchema(element, amnSchemaGuid, ref ent))
                return true;

            return false;
        }

        public bool IsRegistered(ID id, string name, IConnectionDal conn)
        {
            var element = document.GetElement((ElementId)id.SessionId);
            // Lower-casing first makes the kind case-insensitive, so "Window" and "WINDOW" both
            // select the window schema test.
            name = name.ToLower();
            Entity ent = null;

            // "element" only checks that the element exists, in its link for a linked member. Other
            // names test their own schema, and unknown names return false.
            if (name == "element")
                return (id.NativeObject is long link && link != -1 ? (document.GetElement(RevitVersionHandler.CreateElementId(link)) as RevitLinkInstance)?.GetLinkDocument()?.GetElement((ElementId)id.SessionId) : element) != null;
            if (name == "window")
                return HasSchema(element, winSchemaGuid, ref ent);
            if (name == "room")
                return HasSchema(element, roomSchemaGuid, ref ent);
            if (name == "amenity")
                return HasSchema(element, amnSchemaGuid, ref ent);

            return false;
        }

        public bool IsSelfIntersect(ID polyId, Point3D shift)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// The three special selection names are matched exactly as written, so "AllWindows" is
        /// accepted here but "allwindows" is not. Any other name counts as existing when a Revit
        /// category has that name, ignoring case.
        /// </summary>
        public bool LayerExist(string name, IConnectionDal conn)
        {
            var specialLayers = new List<string>() { "Amenities", "AllRooms", "AllWindows" };
            if (specialLayers.Contains(name))
                return true;

            var category = document.Settings.Categories.Cast<Category>().Where(c => c.Name.Equals(name, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
            return category != null;
        }

        public List<Point3D> Move(List<Point3D> pnts, CoordinateSystem fromUCS, CoordinateSystem toUCS)
        {
            // for revit no need to implement, as it returns just local points
            return pnts;
        }

        public object Open(string fullpath)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Regenerate makes Revit bring the model up to date with the changes made so far.
        /// </summary>
        public void RefreshScreen()
        {
            document.Regenerate();
        }

        public void SaveAs(string fullpath)
        {
            throw new System.NotImplementedException();
        }

        public Face Scale(Face f, double scale)
        {
            throw new System.NotImplementedException();
        }

        public ID[] SelectAllEntities()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Lists element types that are not FamilySymbol, which leaves system family types, sorted
        /// by name.
        /// </summary>
        ICollection<ElementType> SelectAllSysFamily()
        {
            var familyCollector = new FilteredElementCollector(document).OfClass(typeof(ElementType));
            return familyCollector.Cast<ElementType>().Where(e => !(e is FamilySymbol)).OrderBy(f => f.Name).ToList();
        }

        /// <summary>
        /// Gives one entry per Revit category in the form "name#type", for example "Walls#Model",
        /// so callers can tell model categories from annotation categories.
        /// </summary>
        public List<string> SelectAllLayerNames(IConnectionDal conn)
        {
            var ids = new List<string>();
            var categories = document.Settings.Categories;
            foreach (Category category in categories)
            {
                ids.Add(string.Format("{0}#{1}", category.Name, category.CategoryType));
            }
            return ids;
        }

        /// <summary>
        /// Maps a category label to a built-in category. Any other label, including null, leaves
        /// INVALID, which makes every non-type element a candidate. No view filter is set, so the
        /// whole document is searched, and the matches are removed in one batch.
        /// </summary>
        public void DeleteEntitiesByNames(List<string> names, bool matchFullName, string categoryName)
        {
            var viewFilter = ElementId.InvalidElementId;
            var bltIdCategoryName = BuiltInCategory.INVALID;
            if (categoryName == "Generic Models")
                bltIdCategoryName = BuiltInCategory.OST_GenericModel;
            else if (categoryName == "Materials")
                bltIdCategoryName = BuiltInCategory.OST_Materials;
            else if (categoryName == "AppearanceAssets")
                bltIdCategoryName = BuiltInCategory.OST_AppearanceAssets;
            else if (categoryName == "SELLARIORoomTags")
                bltIdCategoryName = BuiltInCategory.OST_RoomTags;
            else if (categoryName == "SELLARIOWindowTags")
                bltIdCategoryName = BuiltInCategory.OST_WindowTags;
            else if (categoryName == "Text Notes")
                bltIdCategoryName = BuiltInCategory.OST_TextNotes;
            var ids = FilterEntitiesByNames(names, matchFullName, bltIdCategoryName, viewFilter);
            if (ids.HasElement())
                DeleteEntities(ids);
        }

        public void DeleteEntitiesByName(string name, bool matchFullName, string categoryName)
        {
            // This label pair acts as a command rather than a name: it runs the purge of stored
            // linked-model data and deletes nothing by name.
            if (name == "PurgeLinkedModelRegs" && categoryName == "LinkedModel")
            {
                PurgeOrphanedLinkedModelData();
                return;
            }

            var viewFilter = ElementId.InvalidElementId;
            // Uses the same label-to-category mapping as DeleteEntitiesByNames, then applies the
            // single-name filter.
            var bltIdCategoryName = BuiltInCategory.INVALID;
            if (categoryName == "Generic Models")
                bltIdCategoryName = BuiltInCategory.OST_GenericModel;
            else if (categoryName == "Materials")
                bltIdCategoryName = BuiltInCategory.OST_Materials;
            else if (categoryName == "AppearanceAssets")
                bltIdCategoryName = BuiltInCategory.OST_AppearanceAssets;
            else if (categoryName == "SELLARIORoomTags")
                bltIdCategoryName = BuiltInCategory.OST_RoomTags;
            else if (categoryName == "SELLARIOWindowTags")
                bltIdCategoryName = BuiltInCategory.OST_WindowTags;
            else if (categoryName == "Text Notes")
                bltIdCategoryName = BuiltInCategory.OST_TextNotes;
            var ids = FilterEntitiesByName(name, matchFullName, bltIdCategoryName, viewFilter);
            if (ids.HasElement())
                DeleteEntities(ids);
        }

        /// <summary>
        /// Deletes linked-model registration data whose link no longer exists. Each DataStorage
        /// with a non-blank name and a valid linked-model entity is keyed by its name, which is
        /// compared with current link instance ids written as decimal numbers. With storages named
        /// "12345" and "67890" and only link instance 12345 present, "67890" is deleted and the
        /// status bar reports 1 found and 1 deleted.
        /// </summary>
        private void PurgeOrphanedLinkedModelData()
        {
            Schema linkedModelSchema = null;
            try
            {
                // The linked-model schema is built from its own guid together with the window,
                // room and amenity schema guids.
                if (linkedModelSchema == null)
                    linkedModelSchema = RevitSchemaHelper.CreateLinkedModelSchema(linkedModelSchemaGuid, winSchemaGuid, roomSchemaGuid, amnSchemaGuid);

                var dataStorageFilter = new FilteredElementCollector(document).OfClass(typeof(DataStorage));
                if (dataStorageFilter == null)
                    return;

                var registeredItems = new Dictionary<string, DataStorage>();
                foreach (DataStorage ds in dataStorageFilter)
                {
                    if (!string.IsNullOrWhiteSpace(ds.Name))
                    {
                        var ent = ds.GetEntity(linkedModelSchema);
                        // When two storages share a name, the later one replaces the earlier one
                        // in the dictionary, so only the later one can be deleted.
                        if (ent.IsValid())
                            registeredItems[ds.Name] = ds;
                    }
                }

                if (registeredItems.Count > 0)
                {
                    var instanceFilter = new FilteredElementCollector(document).OfCategory(BuiltInCategory.OST_RvtLinks).WhereElementIsNotElementType();
                    var linkedInstanceNames = new HashSet<string>();
                    using (var instances = instanceFilter as FilteredElementCollector)
                    {
                        foreach (RevitLinkInstance li in instances.ToElements())
                        {
                            var longValue = RevitVersionHandler.GetElementIdAsLongValue(li.Id);
                            linkedInstanceNames.Add(longValue.ToString());
                        }
                    }

                    // The set difference leaves the names of storages that match no link instance,
                    // and those are removed. When no storage was registered at all, no message is
                    // shown.
                    var orphanedDataStorages = new HashSet<string>(registeredItems.Keys);
                    orphanedDataStorages.ExceptWith(linkedInstanceNames);

                    if (orphanedDataStorages.Count > 0)
                    {
                        this.DisplayMessage($"Found {orphanedDataStorages.Count} Orphaned Linked Model data...");
                        foreach (var orphanedKey in orphanedDataStorages)
                            document.Delete(registeredItems[orphanedKey].Id);
                        this.DisplayMessage($"Deleted {orphanedDataStorages.Count} Orphaned Linked Model data");
                    }
                    else
                        this.DisplayMessage("No Orphaned Linked Model data found.");
                }
            }
            catch (Exception ex)
            {
                // Failures are not rethrown: the status bar points to the log and the exception is
                // logged under "PurgeLinkedModelRegs".
                this.DisplayMessage("Error occurred. Check log for detail");
                Helper.Logger.Log(ex, "PurgeLinkedModelRegs");
            }
        }

        /// <summary>
        /// Returns the ids of non-type elements whose name matches any of the given names, ignoring
        /// case. With a valid view id only elements visible in that view are searched; otherwise
        /// the whole document is. Null comes back when the collector or the list of named elements
        /// is empty; an empty list comes back when elements exist but none match.
        /// </summary>
        List<ElementId> FilterEntitiesByNames(List<string> names, bool matchFullName, BuiltInCategory category, ElementId viewIdToFilter)
        {
            FilteredElementCollector collector = null;

            if (viewIdToFilter != Autodesk.Revit.DB.ElementId.InvalidElementId)
                collector = new FilteredElementCollector(document, viewIdToFilter).WhereElementIsNotElementType();
            else
                collector = new FilteredElementCollector(document).WhereElementIsNotElementType();

            if (category != BuiltInCategory.INVALID)
            {
                // Materials, appearance assets and window tags are chosen by class instead of by
                // OfCategory. For window tags that means every IndependentTag, whatever it tags.
                if (category == BuiltInCategory.OST_Materials)
                    collector = collector.OfClass(typeof(Material));
                else if (category == BuiltInCategory.OST_AppearanceAssets)
                    collector = collector.OfClass(typeof(AppearanceAssetElement));
                else if (category == BuiltInCategory.OST_WindowTags)
                    collector = collector.OfClass(typeof(IndependentTag));
                else
                    collector = collector.OfCategory(category);
            }

            if (collector == null || collector.Count() == 0)
            {
                return null;
            }

            // Graphics styles are left out, and so are elements with a blank name.
            var isNotGraphicsStyle = new Func<Element, bool>(e => !(e is GraphicsStyle));
            var kvps = collector.ToElements().Where(e => isNotGraphicsStyle(e)).Select(e => new KeyValuePair<string, ElementId>(e.Name, e.Id)).Where(kvp => !string.IsNullOrWhiteSpace(kvp.Key)).ToList();
            if (kvps.HasNoElement())
            {
                return null;
            }

            var ids = new List<ElementId>();
            var nameSet = new HashSet<string>(names, StringComparer.OrdinalIgnoreCase);
            foreach (var kvp in kvps)
            {
                // Full-name mode needs equality ignoring case; otherwise a given name may appear
                // anywhere in the element name. For names ["VSC"], an element named "Results VSC
                // F01" matches only in partial mode, while one named "vsc" matches in both modes.
                if (matchFullName)
                {
                    if (nameSet.Contains(kvp.Key))
                        ids.Add(kvp.Value);
                }
                else
                {
                    if (nameSet.Any(n => kvp.Key.IndexOf(n, StringComparison.OrdinalIgnoreCase) >= 0))
                        ids.Add(kvp.Value);
                }
            }
            return ids;
        }

        /// <summary>
        /// Single-name version of FilterEntitiesByNames, with the same view scoping and class
        /// rules. It returns null instead of an empty list when nothing matches.
        /// </summary>
        List<ElementId> FilterEntitiesByName(string name, bool matchFullName, BuiltInCategory category, ElementId viewIdToFilter)
        {
            var ids = new List<ElementId>();
            FilteredElementCollector collector = null;

            if (viewIdToFilter != Autodesk.Revit.DB.ElementId.InvalidElementId)
                collector = new FilteredElementCollector(document, viewIdToFilter).WhereElementIsNotElementType();
            else
                collector = new FilteredElementCollector(document).WhereElementIsNotElementType();

            if (category != BuiltInCategory.INVALID)
            {
                if (category == BuiltInCategory.OST_Materials)
                    collector = collector.OfClass(typeof(Material));
                else if (category == BuiltInCategory.OST_AppearanceAssets)
                    collector = collector.OfClass(typeof(AppearanceAssetElement));
                else if (category == BuiltInCategory.OST_WindowTags)
                    collector = collector.OfClass(typeof(IndependentTag));
                else
                    collector = collector.OfCategory(category);
            }

            if (collector == null || collector.Count() == 0)
            {
                return null;
            }

            // extract A
            var isNotGraphicsStyle = new Func<Element, bool>(e => !(e is GraphicsStyle));

            // extract B
            var MatchesNameRule = new Func<string, bool>(name1 =>
                                                              matchFullName
                                                              ? name1.Equals(name, StringComparison.OrdinalIgnoreCase)
                                                              : (name1.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0)
                                                         );

            // Graphics styles are dropped and each remaining name is tested once with
            // MatchesNameRule: equality ignoring case in full-name mode, otherwise a
            // case-insensitive substring test. So "sellario" matches "SELLARIO_Face" only in
            // partial mode.
            IEnumerable<Element> allElements = collector.ToElements().Where(e => isNotGraphicsStyle(e) && MatchesNameRule(e.Name));

            if (allElements == null || allElements.Count() == 0)
            {
                return null;
            }

            foreach (var element in allElements)
            {
                ids.Add(element.Id);
            }

            return ids;
        }

        /// <summary>
        /// Lets the user pick one face. The result wraps the owning element's id, holds the Revit
        /// face in NativeObject (null when the reference is not a face) and the stable reference
        /// string in HandleId, from which Revit can rebuild the reference later. Status becomes
        /// "ok" only on that path.
        /// </summary>
        public ID SelectSolidFaceFromCommand(string msg, out string status)
        {
            status = "";
            try
            {
                var reference = uiDocument.Selection.PickObject(ObjectType.Face, msg);
                if (reference != null)
                {
                    Element elem = document.GetElement(reference.ElementId);

                    if (elem == null)
                        return null;

                    var face = elem.GetGeometryObjectFromReference(reference) as Autodesk.Revit.DB.Face;

                    var faceId = elem.Id.WrapId();
                    faceId.NativeObject = face;
                    faceId.HandleId = reference.ConvertToStableRepresentation(document);
                    status = "ok";
                    return faceId;
                }
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException ocex)
            { }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException ioex)
            {
                // An InvalidOperationException from the pick is turned into a plain Exception with
                // a message for the user. A cancel or any other error leaves status as first set
                // and returns null.
                throw new Exception("Another selection is still active. Cancel that and try again");
            }
            catch (Exception ex)
            { }
            return null;
        }

        /// <summary>
        /// Multi-face version of SelectSolidFaceFromCommand; picked faces whose element cannot be
        /// found are skipped. The list is filled only after PickObjects returns, so a cancelled
        /// pick gives an empty array.
        /// </summary>
        public ID[] SelectSolidFacesFromCommand(string msg = "Select Faces")
        {
            var acceptedRevitReferences = new List<ID>();
            try
            {
                var references = uiDocument.Selection.PickObjects(ObjectType.Face, msg);
                if (references.Count > 0)
                {
                    foreach (var reference in references)
                    {
                        var elem = document.GetElement(reference.ElementId);

                        if (elem == null)
                            continue;
                        var face = elem.GetGeometryObjectFromReference(reference) as Autodesk.Revit.DB.Face;

                        // accepted
                        var faceId = elem.Id.WrapId();
                        faceId.NativeObject = face;
                        faceId.HandleId = reference.ConvertToStableRepresentation(document);
                        acceptedRevitReferences.Add(faceId);
                    }
                }
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException ocex)
            {

            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException ioex)
            {
                throw new Exception("Another selection is still active. Cancel that and try again");
            }
            catch (Exception ex)
            {

            }

            return acceptedRevitReferences.ToArray();
        }

        public DrasaVan.DataAccessLayer.Framework.ID SelectEntityFromCommand(string msg, FilterType filterType, out string status, HashSet<string> exclusionTypes)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// This method is used in selecting entities from revit by layername. For specially named layer, like AllWindows
        /// returns all windows in the status bar.
        /// </summary>
        /// <param name="layerName"></param>
        /// <returns></returns>
        public ID[] SelectEntitiesByLayer(string layerName)
        {
            // Lower-casing makes the special names case-insensitive, so "AllRooms" becomes
            // "allrooms". The lowered name is what the chosen DAL, or the inherited
            // GetAllEntities, receives.
            layerName = layerName.ToLower();
            if (layerName == "windows" || layerName == "allwindows")
                return revitWindowDal.GetAllEntities(layerName);
            else if (layerName == "rooms" || layerName == "allrooms")
                return revitRoomDal.GetAllEntities(layerName);
            else if (layerName == "amenities" || layerName == "allamenities")
                return revitAmenityDal.GetAllEntities(layerName);

            return GetAllEntities(layerName);
        }

        public ID[] SelectEntitiesFromCommand(string msg, FilterType filterType, HashSet<string> exclusionTypes)
        {
            // Window, room and amenity picks go to their lazily created DALs; any other filter
            // type uses the inherited GetPickedEntities.
            if (filterType == FilterType.Window)
                return revitWindowDal.GetPickedEntities(msg, filterType, exclusionTypes);
            else if (filterType == FilterType.Room)
                return revitRoomDal.GetPickedEntities(msg, filterType, exclusionTypes);
            else if (filterType == FilterType.Amenity)
                return revitAmenityDal.GetPickedEntities(msg, filterType, exclusionTypes);

            return GetPickedEntities(msg, filterType, exclusionTypes);
        }

        public ID[] GetPreSelectedEntity(FilterType filterType)
        {
            // Same dispatch as SelectEntitiesFromCommand, applied to GetPreSelectedEntities.
            if (filterType == FilterType.Window)
                return revitWindowDal.GetPreSelectedEntities(filterType);
            else if (filterType == FilterType.Room)
                return revitRoomDal.GetPreSelectedEntities(filterType);
            else if (filterType == FilterType.Amenity)
                return revitAmenityDal.GetPreSelectedEntities(filterType);

            return GetPreSelectedEntities(filterType);
        }

        public string SelectEntityLayername(ID entid, IConnectionDal conn)
        {
            // checking if this done for window family ot face... (a linked window in its link)
            var element = entid.NativeObject is long link && link != -1 ? (document.GetElement(RevitVersionHandler.CreateElementId(link)) as RevitLinkInstance)?.GetLinkDocument()?.GetElement((ElementId)entid.SessionId) : document.GetElement((ElementId)entid.SessionId);
            // For a family instance, the "layer" is the family name of its type. Other elements,
            // or an element that cannot be found, give null.
            if (element is FamilyInstance)
            {
                var winFamily = element as FamilyInstance;

                // check first if this is a win..
                if (winFamily == null)
                    return null;

                return winFamily.Symbol.FamilyName;
            }
            return null;
        }

        public Face SelectFace2DFromCommand(string msg, out string status)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Picks one face and converts it with WrapEntity.WrapFace under the identity transform,
        /// keeping the Revit face in NativeObject and the stable reference in HandleId. Nothing is
        /// caught here, so a cancelled pick reaches the caller as Revit's exception.
        /// </summary>
        public Face SelectFaceFromCommand(string msg, out string status)
        {
            status = "";
            var reference = uiDocument.Selection.PickObject(ObjectType.Face, msg);
            if (reference != null)
            {
                var elem = document.GetElement(reference);
                var face = elem.GetGeometryObjectFromReference(reference) as Autodesk.Revit.DB.Face;
                if (face == null)
                    return null;

                // convert to sellario
                status = "ok";
                var sellarioFace = WrapEntity.WrapFace(face, reference.ElementId, Transform.Identity);
                sellarioFace.Id.NativeObject = face;
                sellarioFace.Id.HandleId = reference.ConvertToStableRepresentation(document);
                return sellarioFace;
            }
            return null;
        }

        /// <summary>
        /// Picks a point on the active work plane and returns it in world coordinates. Any
        /// exception, such as a cancel, gives null.
        /// </summary>
        public Point3D SelectPoint(string msg)
        {
            Point3D point = null;
            try
            {
                var pt = uiDocument.Selection.PickPoint(msg);
                if (pt != null)
                    point = pt.ToWorldPoint();
            }
            catch { }

            return point;
        }

        /// <summary>
        /// Asks for points one at a time and numbers each prompt, so with numberOfPoints 3 the
        /// prompts end in "Pick Point 1", "Pick Point 2" and "Pick Point 3". An exception such as a
        /// cancel stops the loop and keeps the points picked so far. The do-while asks at least
        /// once, even when numberOfPoints is 0 or less.
        /// </summary>
        public List<Point3D> SelectPoints(string msg, int numberOfPoints)
        {
            var points = new List<Point3D>();
            XYZ pt = null;
            var i = 0;
            do
            {
                try
                {
                    var ptmsg = $"{msg} .Pick Point {i + 1}";
                    pt = uiDocument.Selection.PickPoint(ptmsg);
                    if (pt != null)
                        points.Add(pt.ToWorldPoint());
                }
                catch (Exception ex)
                {
                    break;
                }
            }
            while (++i < numberOfPoints && pt != null);

            return points;
        }

        public Face SelectFaceBy(ID id, IConnectionDal conn)
        {
            throw new NotImplementedException();
        }

        public Face SelectSolidBy(ID id)
        {
            throw new NotImplementedException();
        }

        public Face[] SelectSolidsBy(string groupName)
        {
            throw new NotImplementedException();
        }

        public void SendCommand(params string[] commands)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Paints the face found by GetFaceFromElement with the material whose id comes from
        /// id.NativeObject. If that id does not resolve or Paint throws, any paint already on the
        /// face is removed. Nothing happens when no face is found.
        /// </summary>
        public void SetColor(ID id, Color color, IConnectionDal conn)
        {
            var revitID = (ElementId)id.SessionId;
            var element = document.GetElement(revitID);
            var f = GetFaceFromElement(id, element);

            if (f != null)
            {
                bool colored = false;
                try
                {
                    var colorId = RevitHelper.ReloadId(id.NativeObject as ID);
                    if (colorId != null)
                    {
                        document.Paint(revitID, f, colorId);
                        colored = true;
                    }
                }
                catch
                {
                    colored = false;
                }

                if (!colored)
                    document.RemovePaint(revitID, f);
            }
        }

        /// <summary>
        /// Each id is painted separately through the single-id overload.
        /// </summary>
        public void SetColor(ID[] ids, Color color, IConnectionDal conn)
        {
            foreach (var id in ids)
            {
                this.SetColor(id, color, conn);
            }
        }

        public void SetLayerCurrent(string layerName, IConnectionDal conn)
        {
            throw new NotImplementedException();
        }

        public void SetUCS(CoordinateSystem ucs)
        {
            throw new NotImplementedException();
        }

        public void SetUCSToWorld()
        {

        }

        /// <summary>
        /// Takes one element out of the UI selection if it is there, and drops it from
        /// highlightedElments. A null id, or a SessionId that is not an ElementId, changes nothing.
        /// </summary>
        public void UnHighlight(ID id)
        {
            try
            {
                var revitId = id?.SessionId as ElementId;
                if (revitId == null)
                    return;
                var selectedElementIds = uiDocument.Selection.GetElementIds();
                if (selectedElementIds.Count > 0 && selectedElementIds.Contains(revitId))
                {
                    selectedElementIds.Remove(revitId);
                    uiDocument.Selection.SetElementIds(selectedElementIds);
                }

                highlightedElments.Remove(revitId);
            }
            catch (Exception ex)
            {
                HandleException(ex, operationMode: Helper.OperationMode.DAL);
            }
        }

        public void UnHighlight(ID[] ids)
        {
            try
            {
                // When nothing is selected the method returns at once, so in that case
                // highlightedElments keeps these ids.
                var selectedElementIds = uiDocument.Selection.GetElementIds();
                if (selectedElementIds.Count == 0)
                    return;

                foreach (var id in ids)
                {
                    var revitId = id?.SessionId as ElementId;
                    if (revitId == null)
                        continue;
                    if (selectedElementIds.Contains(revitId))
                        selectedElementIds.Remove(revitId);

                    highlightedElments.Remove(revitId);
                }

                // The selection is written back once after all removals, not once per id.
                uiDocument.Selection.SetElementIds(selectedElementIds);
            }
            catch (Exception ex)
            {
                HandleException(ex, operationMode: Helper.OperationMode.DAL);
            }
        }

        public void UnHighlight()
        {
            // Clears both the UI selection and highlightedElments, but only while an active view
            // exists.
            if (uiDocument.ActiveView != null)
            {
                uiDocument.Selection.SetElementIds(new List<ElementId>());
                highlightedElments.Clear();
            }
        }

        public void UpdateEntityLayer(ID id, string newLayerName, IConnectionDal conn)
        {
            throw new NotImplementedException();
        }

        public bool UpdateFace(ID id, List<Point3D> vertecies, DrasaVan.DataAccessLayer.Framework.Vector normal, double elevation, string layername, Color c, bool closed, IConnectionDal conn)
        {
            throw new NotImplementedException();
        }

        public void UpdateLayer(string layerName, Color color, bool frozen, bool hidden, bool locked, bool off, IConnectionDal conn)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Moves a calculation point circle to p. The model curve stored under pid is reused when
        /// it resolves, and a new one is created otherwise. Returns true on every path that does
        /// not throw; nothing is caught here.
        /// </summary>
        public bool UpdatePoint(ID pid, Point3D p, string layer, IConnectionDal conn)
        {
            var mc = document.GetElement((ElementId)pid.SessionId) as ModelCurve;
            SketchPlane sp = null;

            // Uses the same base radius and prefix factors as InsertPoint: 0.1 m, 0.12 m for
            // "APSH" and 0.14 m for "SE", with "VSC" getting the base size.
            double radius = 0.1;
            if (!string.IsNullOrWhiteSpace(layer))
            {
                if (layer.StartsWith("APSH"))
                    radius = 0.1 * 1.2;
                else if (layer.StartsWith("SE"))
                    radius = 0.1 * 1.4;
            }
            Arc arc = CreateCircle(p, BridaNex.Helper.MeterToFoot(radius), out sp);
            if (mc == null)
            {
                //reusable circles
                mc = document.Create.NewModelCurve(arc, sp);
            }
            // An existing curve is reused and moved, so its id stays stable for callers that hold
            // it. The radius follows the layer prefix, as in InsertPoint.
            mc.SetSketchPlaneAndCurve(sp, arc);

            var window = p.Tag as Window;
            // A window's plan copy follows the rules of InsertPoint. In a floor plan it is moved
            // to the new point at cut-plane height, or created with the red lineSettings and
            // stored in CalcPointId; outside a floor plan an existing copy is deleted.
            if (window != null && !string.IsNullOrWhiteSpace(layer) && layer.ToUpper().EndsWith("CALCULATION POINTS"))
            {
                ElementId oldModelCurveId = ElementId.InvalidElementId;
                ModelCurve newMC = null;
                if (window.CalcPointId.ContainsKey(layer))
                {
                    oldModelCurveId = (ElementId)window.CalcPointId[layer].SessionId;
                    newMC = document.GetElement(oldModelCurveId) as ModelCurve;
                }
                if (document.ActiveView.ViewType == ViewType.FloorPlan)
                {
                    var currentView = document.ActiveView;
                    var planViewRange = (currentView as ViewPlan).GetViewRange();
                    var planViewRangeOffset = planViewRange.GetOffset(PlanViewPlane.CutPlane);
                    // Height is the level's project elevation plus the cut-plane offset minus 0.1
                    // ft, as in InsertPoint.
                    var projectedZ = currentView.GenLevel.ProjectElevation + planViewRangeOffset - 0.1;
                    var pt = p.ToLocal();
                    var newPt = new XYZ(pt.X, pt.Y, projectedZ);
                    var worldPt = newPt.ToWorldPoint();
                    SketchPlane newsp = null;
                    var newArc = CreateCircle(worldPt, BridaNex.Helper.MeterToFoot(radius), out newsp);
                    if (newMC != null)
                    {
                        newMC.SetSketchPlaneAndCurve(newsp, newArc);
                    }
                    else
                    {
                        //reusable circles
                        newMC = document.Create.NewModelCurve(newArc, newsp);
                        document.ActiveView.SetElementOverrides(newMC.Id, lineSettings);

                        // model curve created fo point
                        var newid = newMC.Id.WrapId();
                        window.CalcPointId[layer] = newid;
                    }
                }
                else if (newMC != null)
                    document.Delete(oldModelCurveId);
            }

            return true;
        }

        /// <summary>
        /// Draws each line as a model curve in the active view with the red lineSettings override
        /// and returns the ids in order; an empty list returns at once. A failed line is handled
        /// and the next one is still tried.
        /// </summary>
        public List<ID> InsertLines(List<Line> lines, string layer)
        {
            var ids = new List<ID>();
            if (lines.HasNoElement())
                return ids;

            foreach (var l in lines)
            {
                try
                {
                    SketchPlane sp = null;

                    // based on the line create the model line
                    Autodesk.Revit.DB.Line line = CreateLine(l.StartPoint.ToLocal(), l.EndPoint.ToLocal(), out sp);
                    ModelCurve modelLine = document.Create.NewModelCurve(line, sp);
                    document.ActiveView.SetElementOverrides(modelLine.Id, lineSettings);
                    ids.Add(modelLine.Id.WrapId());

                    // Window normals get a flat copy in a floor plan: both ends are moved to
                    // cut-plane height (level elevation plus cut offset minus 0.1 ft), and the
                    // copy's id follows the original's. The layer name match ignores case.
                    if (l.Tag is Window && !string.IsNullOrWhiteSpace(layer) && layer.ToUpper().Equals("WINDOWNORMALS"))
                    {
                        if (document.ActiveView.ViewType == ViewType.FloorPlan)
                        {
                            var currentView = document.ActiveView;
                            var planViewRange = (currentView as ViewPlan).GetViewRange();
                            var planViewRangeOffset = planViewRange.GetOffset(PlanViewPlane.CutPlane);
                            var projectedZ = currentView.GenLevel.ProjectElevation + planViewRangeOffset - 0.1;
                            var pt = l.StartPoint.ToLocal();
                            var newPt = new XYZ(pt.X, pt.Y, projectedZ);
                            var projectedPt = l.EndPoint.ToLocal();
                            var newProjectedPt = new XYZ(projectedPt.X, projectedPt.Y, projectedZ);
                            SketchPlane newsp = null;

                            var newLine = CreateLine(newPt, newProjectedPt, out newsp);
                            ModelCurve newmodelLine = document.Create.NewModelCurve(newLine, newsp);
                            document.ActiveView.SetElementOverrides(newmodelLine.Id, lineSettings);

                            // model curve created fo point
                            ids.Add(newmodelLine.Id.WrapId());
                        }
                    }
                }
                catch (Exception ex)
                {
                    HandleException(ex, operationMode: Helper.OperationMode.DAL);
                }
            }
            return ids;
        }

        public ID InsertSolid(Point3D p, Face face)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Lists every material as MaterialParameters with its element id as a decimal string, or
        /// returns null when the document has none. Opaque materials take each colour byte divided
        /// by 255 as reflectance, so red 255 gives 1.0. Materials with any transparency take
        /// Transparency/100 as transmittance, 80 giving 0.8, and a refractive index of 1.52; their
        /// reflectance is not set from the colour.
        /// </summary>
        public List<MaterialParameters> SelectAllMaterials()
        {
            List<MaterialParameters> result = null;
            var collector = new FilteredElementCollector(document).OfClass(typeof(Material));
            if (collector == null || collector.Count() == 0)
                return result;

            result = new List<MaterialParameters>();
            foreach (Material m in collector)
            {
                var matParam = new MaterialParameters();
                matParam.Name = m.Name;
                matParam.id = RevitVersionHandler.GetElementIdAsLongValue(m.Id).ToString();

                if (m.Transparency == 0)
                {
                    matParam.Reflectance = new LightVector((double)m.Color.Red / 255, (double)m.Color.Green / 255, (double)m.Color.Blue / 255);
                }
                else
                {
                    matParam.Transmittance = new LightVector(m.Transparency / 100.0);
                    matParam.RefractiveIndex = 1.52;
                }
                result.Add(matParam);
            }
            return result;
        }

        /// <summary>
        /// Creates the material through RevitHelper.CreateMaterial and returns its wrapped id with
        /// the Material in NativeObject. On failure HandleException runs and null is returned.
        /// </summary>
        public ID InsertMaterial(MaterialParameters matParams)
        {
            try
            {
                var material = RevitHelper.CreateMaterial(document, matParams);
                var matId = material.Id.WrapId();
                matId.NativeObject = material;
                return matId;
            }
            catch (Exception ex)
            {
                HandleException(ex, operationMode: Helper.OperationMode.DAL);
            }
            return null;
        }

        /// <summary>
        /// Reads the material of a face. The id field carries the element's category name, and each
        /// colour byte is divided by 255 and raised to ImageFilm.GAMMA_DECODE, unlike the linear
        /// values of SelectAllMaterials. Any failure, including a face with no material, returns
        /// null.
        /// </summary>
        public MaterialParameters SelectFaceMaterial(Face face)
        {
            try
            {
                var revitId = face.Id.SessionId as ElementId;
                var element = document.GetElement(revitId);
                var f = GetFaceFromElement(face.Id, element);
                if (f != null)
                {
                    var material = document.GetElement(f.MaterialElementId) as Material;
                    var matParam = new MaterialParameters() { Name = material.Name, id = element.Category.Name };
                    matParam.Reflectance.X = Math.Pow(material.Color.Red / 255.0, ImageFilm.GAMMA_DECODE);
                    matParam.Reflectance.Y = Math.Pow(material.Color.Green / 255.0, ImageFilm.GAMMA_DECODE);
                    matParam.Reflectance.Z = Math.Pow(material.Color.Blue / 255.0, ImageFilm.GAMMA_DECODE);
                    return matParam;
                }
            }
            catch (Exception ex)
            { }
            return null;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Makes a bound line from start to end in local coordinates and a new sketch plane through
        /// the start point. The plane's normal is axis1 from LightVector.CreateAxis on the line
        /// direction, and NewModelCurve needs the curve to lie in that plane.
        /// </summary>
        Autodesk.Revit.DB.Line CreateLine(XYZ startPtLocal, XYZ endPtLocal, out SketchPlane sketchPlane)
        {
            // get the normal and apply to the new plane
            LightVector axis1, axis2;
            LightVector.CreateAxis((endPtLocal - startPtLocal).ToLightVector(), out axis1, out axis2);
            var newPlane = Plane.CreateByNormalAndOrigin(axis1.ToXYZ(), startPtLocal);

            // set the new sketch plane based on the plane
            sketchPlane = SketchPlane.Create(document, newPlane);
            return Autodesk.Revit.DB.Line.CreateBound(startPtLocal, endPtLocal);
        }

        /// <summary>
        /// Makes a full circle, parameters 0 to 2π, of the given radius in feet around point1. A
        /// copy of point1 is offset by the radius along x; axis1 from CreateAxis on that offset
        /// becomes the plane normal, and the same plane serves both the arc and its new sketch
        /// plane.
        /// </summary>
        Arc CreateCircle(Point3D point1, double radius, out SketchPlane sketchPlane)
        {
            var point2 = point1.Clone() as Point3D;
            point2.Extent(new DrasaVan.DataAccessLayer.Framework.Vector(1, 0, 0), radius);
            var center = point1.ToLocal();
            LightVector axis1, axis2;
            LightVector.CreateAxis((point2.ToLocal() - center).ToLightVector(), out axis1, out axis2);
            var circlePlane = Plane.CreateByNormalAndOrigin(axis1.ToXYZ(), center);
            sketchPlane = SketchPlane.Create(document, circlePlane);

            double startParameter = 0; // default
            double endParameter = Math.PI * 2; // default
            return Arc.Create(circlePlane, radius, startParameter, endParameter);
        }

        /// <summary>
        /// Builds a line override that sets the given colour and line weight 3 on projection lines;
        /// nothing else in the view graphics is changed.
        /// </summary>
        OverrideGraphicSettings CreateSellarioLineSettings(Color color)
        {
            var ogs = new OverrideGraphicSettings();
            ogs.SetProjectionLineColor(new Autodesk.Revit.DB.Color(color.R, color.G, color.B));
            ogs.SetProjectionLineWeight(3);
            return ogs;
        }

        /// <summary>
        /// Sends a face to RevitHelper in local coordinates. A closed face leaves out its last
        /// vertex, so 5 vertices give 4 points. With inner faces, the outer loop comes first and
        /// each hole follows after being made clockwise, and InsertFaceWithHoles builds the result;
        /// without holes, InsertFace also receives the face normal.
        /// </summary>
        protected ID InsertFace(Face face, string layerName, ElementId materialId)
        {
            var points = new List<XYZ>(3);
            // RemoveRedundantVertices works on the face itself, so the caller's face is changed.
            face.RemoveRedundantVertices();
            int count = face.Closed ? face.Vertecies.Count - 1 : face.Vertecies.Count;
            for (int i = 0; i < count; i++)
                points.Add(face.Vertecies[i].ToLocal());

            if (face.InnerFaces.HasElement())
            {
                IList<IList<XYZ>> innerLoops = new List<IList<XYZ>>() { points };
                foreach (var ifce in face.InnerFaces)
                {
                    ifce.RemoveRedundantVertices();
                    ifce.MakeClockWise();
                    count = ifce.Closed ? ifce.Vertecies.Count - 1 : ifce.Vertecies.Count;
                    var innerPoints = new List<XYZ>();
                    for (int i = 0; i < count; i++)
                        innerPoints.Add(ifce.Vertecies[i].ToLocal()); // already reversed.. no need to reverse it again!
                    innerLoops.Add(innerPoints);
                }
                return RevitHelper.InsertFaceWithHoles(document, innerLoops, layerName, materialId);
            }
            else
            {
                var normal = face.Normal.ToLocal();
                return RevitHelper.InsertFace(document, points, layerName, materialId, normal);
            }
        }


        #endregion
        #endregion

        #region SELLARIO Methods
        public void ChangeViewDisplayStyle(string displayStyleName)
        {
            // Display style names map to codes through DisplayStyleCodes, and an unknown name uses
            // code 4. The parameter is written only when the view's current style differs.
            var code = DisplayStyleCodes.ContainsKey(displayStyleName) ? DisplayStyleCodes[displayStyleName] : 4;
            if ((int)document.ActiveView.DisplayStyle != code)
                document.ActiveView.get_Parameter(BuiltInParameter.MODEL_GRAPHICS_STYLE).Set(code);
        }

        /// <summary>
        /// A non-template 3D view that is already active stays active; otherwise the document's
        /// default 3D view is made active.
        /// </summary>
        public void ChangeTo3DView()
        {
            View3D to3DTemplate = null;
            var currentView = document.ActiveView;
            // if we are in 3D and its not a template, set it
            if (currentView.ViewType == ViewType.ThreeD && !currentView.IsTemplate)
                to3DTemplate = currentView as View3D;
            else
            {
                to3DTemplate = RevitHelper.GetDefault3dView(uiDocument.Document);
                uiDocument.ActiveView = to3DTemplate;
            }
        }

        /// <summary>
        /// Finds the floor plan view to show an amenity, window or room in, wrapped in an MBSView,
        /// or returns null. For an entity from a linked model, its elevation is moved into host
        /// coordinates, and planViewDal, keyed by the link id and that elevation, gives the host
        /// plan view name.
        /// </summary>
        public MBSView GetViewForEntity(ComputableEntity entity)
        {
            View view = null;
            MBSView sellarioView = null;
            Autodesk.Revit.DB.Architecture.Room room = null;
            XYZ pivot = null;
            // Amenities start from the view of their FloorName level. A linked amenity then
            // prefers the plan from planViewDal; if there is none and no FloorName view was found
            // either, the level at its transformed centre is used. A host amenity uses the level
            // name read from the element.
            if (entity is Amenity)
            {
                view = RevitHelper.GetFloorPlanViewFromLevelName(document, entity.FloorName);
                var id = RevitHelper.ReloadId(entity.Id);
                if (id != null)
                {
                    var element = GetComputableEntityElement(id, entity.LinkedModelId, linkedModelAmenitiesById);
                    if (element != null)
                    {
                        pivot = element.GetElementCentreLight();
                        var levelName = RevitAmenityHelper.GetAmenityLevelName(element);
                        if (entity.IsFromLinkedModel)
                        {
                            var linkedModelId = entity.LinkedModelId.ToString();
                            // Only the height of (0, 0, z) is passed through the link transform:
                            // for a link moved up by 3 ft, z = 10 becomes 13.
                            var prjElevation = pivot.Z;
                            var transform = GetLinkedModelTransform(element, entity.LinkedModelId, Helper.EntityType.Amenity);
                            if (transform != null)
                            {
                                var geomPoint = new XYZ(0, 0, prjElevation);
                                prjElevation = transform.OfPoint(geomPoint).Z;
                            }

                            var hostPlanViewName = planViewDal.GetPlanViewNameForInstance(linkedModelId, prjElevation);
                            if (!string.IsNullOrWhiteSpace(hostPlanViewName))
                            {
                                var hostView = RevitHelper.GetFloorPlanViewFromLevelName(document, hostPlanViewName);
                                if (hostView != null)
                                    view = hostView;
                            }
                            else
                            {
                                if (view == null)
                                {
                                    var ctrInHost = element.GetElementCentreLight();
                                    var ctrInHostTranformed = transform == null ? ctrInHost : transform.OfPoint(ctrInHost);
                                    var level = RevitHelper.GetLevelForPoint(document, ctrInHostTranformed);
                                    view = RevitHelper.GetFloorPlanViewFromLevelName(document, level);
                                }
                            }
                        }
                        else
                        {
                            view = RevitHelper.GetFloorPlanViewFromLevelName(element.Document, levelName);
                        }
                    }
                }
            }
            else if (entity is Window)
            {
                var id = RevitHelper.ReloadId(entity.Id);
                if (id != null)
                {
                    var element = GetComputableEntityElement(id, entity.LinkedModelId, linkedModelWindowsById);
                    if (element != null)
                    {
                        pivot = element.GetElementCentreLight();
                        var levelName = RevitWindowHelper.GetWindowLevelName(element);
                        var prjElevation = pivot.Z;
                        if (entity.IsFromLinkedModel)
                        {
                            var linkedModelId = entity.LinkedModelId.ToString();
                            var transform = GetLinkedModelTransform(element, entity.LinkedModelId, Helper.EntityType.Window);
                            if (transform != null)
                            {
                                var geomPoint = new XYZ(0, 0, prjElevation);
                                prjElevation = transform.OfPoint(geomPoint).Z;
                            }
                            var hostPlanViewName = planViewDal.GetPlanViewNameForInstance(linkedModelId, prjElevation);
                            if (!string.IsNullOrWhiteSpace(hostPlanViewName))
                            {
                                var hostView = RevitHelper.GetFloorPlanViewFromLevelName(document, hostPlanViewName);
                                if (hostView != null)
                                    view = hostView;
                            }
                        }
                        else
                        {
                            // A host window first tries the plan registered for its building at
                            // its centre's elevation, then the view of its own level.
                            view = GetPlanView(entity.BuildingName, prjElevation);

                            if (view == null)
                                view = RevitHelper.GetFloorPlanViewFromLevelName(element.Document, levelName);
                        }
                    }
                }

            }
            else if (entity is Room)
            {
                var id = RevitHelper.ReloadId(entity.Id);
                if (id != null)
                {
                    // Rooms use their level's project elevation instead of the element centre, and
                    // a room without a level gives no view.
                    room = GetComputableEntityElement(id, entity.LinkedModelId, linkedModelRoomsById) as Autodesk.Revit.DB.Architecture.Room;
                    if (room != null && room.LevelId != null)
                    {
                        if (entity.IsFromLinkedModel)
                        {
                            var linkedModelId = entity.LinkedModelId.ToString();
                            var prjElevation = room.Level.ProjectElevation;
                            var transform = GetLinkedModelTransform(room, entity.LinkedModelId, Helper.EntityType.Room);

                            if (transform != null)
                            {
                                var geomPoint = new XYZ(0, 0, prjElevation);
                                prjElevation = transform.OfPoint(geomPoint).Z;
                            }

                            var hostPlanViewName = planViewDal.GetPlanViewNameForInstance(linkedModelId, prjElevation);
                            if (!string.IsNullOrWhiteSpace(hostPlanViewName))
                            {
                                var hostView = RevitHelper.GetFloorPlanViewFromLevelName(document, hostPlanViewName);
                                if (hostView != null)
                                    view = hostView;
                            }
                            else
                            {
                                // With no registered host plan, a linked room falls back to its
                                // FloorName view, then to the level at its transformed location
                                // point.
                                view = RevitHelper.GetFloorPlanViewFromLevelName(document, entity.FloorName);
                                if (view == null)
                                {
                                    var roomcenter = room.Location as LocationPoint;
                                    if (roomcenter != null)
                                    {
                                        var ctrInHost = transform == null ? roomcenter.Point : transform.OfPoint(roomcenter.Point);
                                        var level = RevitHelper.GetLevelForPoint(document, ctrInHost);
                                        view = RevitHelper.GetFloorPlanViewFromLevelName(document, level);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A host room tries its building's registered plan at its level
                            // elevation, then the plan for its level id.
                            view = GetPlanView(entity.BuildingName, room.Level.ProjectElevation);

                            if (view == null)
                            {
                                var levelName = RevitRoomHelper.GetRoomLevelName(room);
                                view = RevitHelper.GetFloorPlanViewFromLevelId(room.Document, room.LevelId, levelName);
                            }
                        }
                    }
                }
            }

            if (view != null)
            {
                // The wrapper's Name is the name of the view's generated level, not the view name.
                sellarioView = new MBSView()
                {
                    Id = view.Id.WrapId(),
                    Name = view.GenLevel.Name,
                    NativeObject = view
                };
            }
            return sellarioView;
        }

        /// <summary>
        /// Makes the view held in NativeObject active. Nothing happens when the wrapper or its view
        /// is missing.
        /// </summary>
        public void SetActivePlanView(MBSView sellarioView)
        {
            if (sellarioView != null)
            {
                var plan = sellarioView.NativeObject as View;
                if (plan != null)
                {
                    uiDocument.ActiveView = plan;
                }
            }
        }

        /// <summary>
        /// Looks up the plan view name registered for the building at that elevation and returns
        /// the floor plan for that level name, or null when none is registered.
        /// </summary>
        View GetPlanView(string buildingName, double projectElevation)
        {
            var viewName = planViewDal.GetPlanViewNameForInstance(buildingName, projectElevation);
            if (!string.IsNullOrWhiteSpace(viewName))
            {
                return RevitHelper.GetFloorPlanViewFromLevelName(document, viewName);
            }

            return null;
        }

        /// <summary>
        /// Analysis results are shown or hidden as spatial field result schemas; solid and text
        /// results as Generic Models or Text Notes elements in the active view. Other result types
        /// do nothing.
        /// </summary>
        public void ShowSelectedResults(Helper.ResultType type, Dictionary<string, bool> resultsVisibility)
        {
            if (type == Helper.ResultType.Analysis)
            {
                ShowSelectedAnalysisResults(resultsVisibility);
            }
            else if (type == Helper.ResultType.Solid || type == Helper.ResultType.Text)
            {
                var category = type == Helper.ResultType.Solid ? BuiltInCategory.OST_GenericModel : BuiltInCategory.OST_TextNotes;
                ShowSelectedSolid_Text_Results(resultsVisibility, category);
            }
        }

        void ShowSelectedAnalysisResults(Dictionary<string, bool> resultsVisibility)
        {
            if (resultsVisibility.HasNoElement())
                return;

            // When the active view has no field manager, one is created with a single measurement.
            // It has no registered results yet, so nothing is switched in that case.
            var analysisManager = SpatialFieldManager.GetSpatialFieldManager(document.ActiveView);
            if (analysisManager == null)
                analysisManager = SpatialFieldManager.CreateSpatialFieldManager(document.ActiveView, 1);
            var allschemas = analysisManager.GetRegisteredResults();
            foreach (var id in allschemas)
            {
                var schema = analysisManager.GetResultSchema(id);
                if (schema == null)
                    continue;
                foreach (var kvp in resultsVisibility)
                {
                    // A key matches a schema with the same name, ignoring case. A key starting
                    // with "_" also matches any schema whose name contains it, so "_VSC" matches
                    // "Results_VSC_F01". The first matching key decides that schema's visibility.
                    if (schema.Name.Equals(kvp.Key, StringComparison.OrdinalIgnoreCase) || (kvp.Key.StartsWith("_") && schema.Name.ToUpper().Contains(kvp.Key.ToUpper())))
                    {
                        schema.IsVisible = kvp.Value;
                        analysisManager.SetResultSchema(id, schema);
                        break;
                    }
                }
            }
        }

        void ShowSelectedSolid_Text_Results(Dictionary<string, bool> solid_TextResultsVisibility, BuiltInCategory category)
        {
            if (solid_TextResultsVisibility.HasNoElement())
                return;

            var matchFullName = true;
            var currentView = document.ActiveView;
            var viewId = currentView.Id;

            // Names are split by the requested state. Enabled names are searched in the whole
            // document, because elements hidden in a view do not appear in a collector scoped to
            // that view, and are then unhidden. Disabled names are searched among elements visible
            // in the active view and hidden there.
            var enabledElementNames = solid_TextResultsVisibility.Where(kvp => kvp.Value).Select(kvp => kvp.Key).ToList();
            var disabledElementNames = solid_TextResultsVisibility.Where(kvp => !kvp.Value).Select(kvp => kvp.Key).ToList();

            var ids = FilterEntitiesByNames(enabledElementNames, matchFullName, category, ElementId.InvalidElementId);
            var disabledIds = FilterEntitiesByNames(disabledElementNames, matchFullName, category, viewId);

            if (ids.HasElement())
                currentView.UnhideElements(ids);

            if (disabledIds.HasElement())
                currentView.HideElements(disabledIds);
        }

        /// <summary>
        /// Writes the ids of an entity's result text or solids into its registration schema entity.
        /// Host elements get the entity back through SetEntity. For linked elements it is saved
        /// through revitLinkedEntityDal under the element's id, since elements of a linked document
        /// cannot be changed from the host.
        /// </summary>
        protected void UpdateSolidOrText(ComputableEntity entity, string type)
        {
            try
            {
                var id = RevitHelper.ReloadId(entity.Id);
                if (id == null)
                    return;

                // Only rooms and windows get past this check.
                if (!(entity is Room) && !(entity is Window))
                    return;

                Element elem = null;
                Schema schema = null;

                if (entity.IsFromLinkedModel)
                {
                    // For a linked entity the registration schema is obtained from
                    // RevitSchemaHelper by name and guid, and the element comes from the matching
                    // linked-model cache.
                    if (entity is Amenity)
                    {
                        schema = RevitSchemaHelper.CreateSchema("AMENITY", amnSchemaGuid);
                        elem = GetComputableEntityElement(id, entity.LinkedModelId, linkedModelAmenitiesById);
                    }
                    else if (entity is Room)
                    {
                        schema = RevitSchemaHelper.CreateSchema("ROOM", roomSchemaGuid);
                        elem = GetComputableEntityElement(id, entity.LinkedModelId, linkedModelRoomsById);
                    }
                    else if (entity is Window)
                    {
                        schema = RevitSchemaHelper.CreateSchema("WINDOW", winSchemaGuid);
                        elem = GetComputableEntityElement(id, entity.LinkedModelId, linkedModelWindowsById);
                    }
                }
                else
                {
                    elem = document.GetElement(id);
                }

                if (elem == null)
                    return;

                Entity schemaEnt = null;
                if (entity is Amenity)
                {
                    // For a linked entity, the link's stored entities, keyed by element id, are
                    // loaded first from the matching DataStorage, so the schema entity can be
                    // found among them.
                    Dictionary<long, Entity> linkedElements = null;
                    if (entity.LinkedModelId != -1)
                        linkedElements = revitLinkedEntityDal.GetLinkedModelEntities(linkedAmenityDS, entity.LinkedModelId);
                    schemaEnt = GetComputableEntitySchemaEntity(elem, schema, amnSchemaGuid, entity.LinkedModelId, linkedElements);
                }
                else if (entity is Room)
                {
                    Dictionary<long, Entity> linkedElements = null;
                    if (entity.LinkedModelId != -1)
                        linkedElements = revitLinkedEntityDal.GetLinkedModelEntities(linkedRoomDS, entity.LinkedModelId);
                    var room = elem as Autodesk.Revit.DB.Architecture.Room;
                    schemaEnt = GetComputableEntitySchemaEntity(room, schema, roomSchemaGuid, entity.LinkedModelId, linkedElements);
                }
                else if (entity is Window)
                {
                    Dictionary<long, Entity> linkedElements = null;
                    if (entity.LinkedModelId != -1)
                        linkedElements = revitLinkedEntityDal.GetLinkedModelEntities(linkedWindowDS, entity.LinkedModelId);
                    schemaEnt = GetComputableEntitySchemaEntity(elem, schema, winSchemaGuid, entity.LinkedModelId, linkedElements);
                }

                if (schemaEnt == null)
                    return;

                // A type of "text" writes the text ids; any other type writes the solid ids.
                if (type == "text")
                    wrapper.WriteTextIDs(entity, schemaEnt);
                else
                    wrapper.WriteSolidIDs(entity, schemaEnt);

                if (entity.IsFromLinkedModel)
                {
                    if (entity is Amenity)
                    {
                        var changedElementId = RevitVersionHandler.GetElementIdAsLongValue(id);
                        revitLinkedEntityDal.UpdateLinkedModelEntity(linkedAmenityDS, entity.LinkedModelId, schemaEnt, changedElementId);
                    }
                    else if (entity is Room)
                    {
                        var changedElementId = RevitVersionHandler.GetElementIdAsLongValue(id);
                        revitLinkedEntityDal.UpdateLinkedModelEntity(linkedRoomDS, entity.LinkedModelId, schemaEnt, changedElementId);
                    }
                    else if (entity is Window)
                    {
                        var changedElementId = RevitVersionHandler.GetElementIdAsLongValue(id);
                        revitLinkedEntityDal.UpdateLinkedModelEntity(linkedWindowDS, entity.LinkedModelId, schemaEnt, changedElementId);
                    }
                }
                else
                    elem.SetEntity(schemaEnt);
            }
            catch (Exception ex)
            {
                HandleException(ex, operationMode: Helper.OperationMode.DAL);
            }
        }

        #endregion

        #region Parameter Methods
        public void InsertBlock(Block block, string blockPath)
        {
            throw new NotImplementedException();
        }

        public void BooleanOperation(ID leftOperand, ID rightOperand, Helper.BooleanOperation boolOperation, bool retainInterference, string layername, IConnectionDal conn)
        {
            throw new NotImplementedException();
        }

        public bool CheckXrefsStatus()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns the required ADF for a room type from the RoomType parameter map, or -1 for a
        /// blank or unknown type. The map is loaded once and cached; UpdateParameterMap clears the
        /// cache when the RoomType map changes.
        /// </summary>
        protected double GetRequiredADFValue(string roomType)
        {
            if (string.IsNullOrWhiteSpace(roomType))
                return -1;

            // The load runs only while the cache is null, so a failed load is tried again on the
            // next call.
            if (cachedRoomTypeSortRef == null)
            {
                try
                {
                    cachedRoomTypeSortRef = GetParameterMap(Helper.ParameterMapName.RoomType);
                }
                catch (Exception ex)
                { }
            }

            // If loading the map threw, the cache is still null and -1 is returned.
            if (cachedRoomTypeSortRef != null && cachedRoomTypeSortRef.ContainsKey(roomType))
                return cachedRoomTypeSortRef[roomType];

            return -1;
        }

        /// <summary>
        /// Adds one "key,value" line to dict. Double quotes are stripped from the key and both
        /// parts are trimmed, so "Bedroom", 1.5 gives Bedroom → 1.5. Lines without a comma, with a
        /// key already present or with a value that does not parse are ignored, and fields after
        /// the second are not read. double.TryParse follows the current culture.
        /// </summary>
        void ParseCommaSeparatedValues(string line, Dictionary<string, double> dict)
        {
            if (string.IsNullOrWhiteSpace(line))
                return;

            line = line.Trim();

            var sections = line.Split(',');

            if (sections.Length > 1)
            {
                var key = sections[0].Replace("\"", "").Trim();
                if (dict.ContainsKey(key)) return;
                {
                    double value;
                    if (double.TryParse(sections[1].Trim(), out value))
                        dict.Add(key, value);
                }
            }
        }

        /// <summary>
        /// Reads a line whose first space-separated token is the value and whose remainder is the
        /// name. "0.68 Clear Float" gives " Clear Float", with its leading space, mapped to 0.68,
        /// and "0.68" alone becomes "0.68 No Name". A line that starts with a space or with a
        /// non-numeric token is ignored, and a name already present keeps its value.
        /// </summary>
        void ParseGlazingTransmittanceValues(string line, Dictionary<string, double> dict)
        {
            if (string.IsNullOrWhiteSpace(line))
                return;

            var sections = line.Split(' ');
            if (sections.Length == 0)
                return;

            var transField = sections[0];
            var transFieldName = line.Trim();
            double value;
            if (double.TryParse(transField, out value))
            {
                if (transFieldName.StartsWith(transField))
                    transFieldName = transFieldName.Substring(transField.Length);
                if (string.IsNullOrWhiteSpace(transFieldName))
                    transFieldName = $"{value} No Name";
                if (!dict.ContainsKey(transFieldName))
                    dict.Add(transFieldName, value);
            }
        }

        /// <summary>
        /// Gives the text file behind a parameter list. Room type, property type and glass
        /// transmittance take their path from the settings register; the other lists live under
        /// "Model Lists" in the user config folder. Names with no file mapping give string.Empty.
        /// </summary>
        protected string PrepareParameterTextFilePath(Helper.ParameterMapName parameterName, bool copyFromDefault)
        {
            var filePath = string.Empty;
            var fileName = string.Empty;
            var modelListFolderPath = Path.Combine(Helper.GetConfigFolder(), "Model Lists");
            var configModelListFolderPath = Path.Combine(Helper.GetConfigGlobalSettingsFolder(), "Model Lists");
            switch (parameterName)
            {
                case Helper.ParameterMapName.BuildingName:
                    fileName = "BuildingList.txt";
                    break;
                case Helper.ParameterMapName.LevelName:
                    fileName = "FloorList.txt";
                    break;
                case Helper.ParameterMapName.RoomName:
                    fileName = "RoomList.txt";
                    break;
                case Helper.ParameterMapName.WindowName:
                    fileName = "WindowList.txt";
                    break;
                case Helper.ParameterMapName.AmenityName:
                    fileName = "AmenityList.txt";
                    break;
                case Helper.ParameterMapName.RoomDescription:
                    fileName = "RoomDesc.txt";
                    break;
                case Helper.ParameterMapName.WindowDescription:
                    fileName = "WindowDesc.txt";
                    break;
                case Helper.ParameterMapName.AmenityDescription:
                    fileName = "AmenityDesc.txt";
                    break;
                case Helper.ParameterMapName.RoomType:
                    fileName = "RoomType.txt";
                    filePath = DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Register.GetFileLocation("Room Type");
                    break;
                case Helper.ParameterMapName.PropertyType:
                    fileName = "PropertyType.txt";
                    filePath = DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Register.GetFileLocation("Property Type");
                    break;
                case Helper.ParameterMapName.GlassTransmittance:
                    fileName = "GlassTransmittance.txt";
                    filePath = DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Register.GetFileLocation("Glass Transmittance");
                    break;
                default:
                    break;
            }

            if (fileName == string.Empty)
                return string.Empty;

            if (filePath == string.Empty)
                filePath = Path.Combine(modelListFolderPath, fileName);

            // restore the file if does not exist
            if (copyFromDefault && !File.Exists(filePath))
            {
                // get the default txt file
                try
                {
                    // With copyFromDefault, a missing file is copied from the "Model Lists" folder
                    // of the global settings. A failed copy is handled and the path is still
                    // returned.
                    File.Copy(Path.Combine(configModelListFolderPath, fileName), filePath, true);
                }
                catch (Exception ex)
                {
                    HandleException(ex, operationMode: Helper.OperationMode.DAL);
                }

                // or create a new blank file.for Amenity so user can start
                if (parameterName == Helper.ParameterMapName.AmenityDescription)
                {
                    // When the amenity description file still does not exist, a starter file with
                    // the lines "Amenity" and "Garden" is written.
                    if (!File.Exists(filePath))
                    {
                        try
                        {
                            var newLines = new List<string>() { "Amenity", "Garden" };
                            File.WriteAllLines(filePath, newLines);
                        }
                        catch
                        { }
                    }
                }
            }

            return filePath;
        }
        /// <summary>
        /// Stores a parameter map in a DataStorage found by the inherited SelectDSByName. An
        /// existing valid entity is overwritten in place; otherwise a new DataStorage is created
        /// with a ParameterList entity whose Parameter1 field holds the parameter name. Returns
        /// false only when something throws.
        /// </summary>
        public bool UpdateParameterMap(Helper.ParameterMapName parameterName, Dictionary<string, double> parameterMap)
        {
            var dsName = "ParameterList";
            Schema schema = null;
            try
            {
                var ds = SelectDSByName(dsName, parameterName.ToString(), parameterListSchemaGuid, ref schema);
                var result = false;
                if (ds != null)
                {
                    var ent = ds.GetEntity(schema);
                    if (ent.IsValid())
                    {
                        IDictionary<string, double> doubleMap = parameterMap;
                        RevitVersionHandler?.SetEntityDoubleMap(ent, doubleMap);
                        ds.SetEntity(ent);
                        result = true;
                    }
                }
                if (!result)
                {
                    ds = DataStorage.Create(document);
                    schema = RevitSchemaHelper.CreateSchema("ParameterList", parameterListSchemaGuid);
                    var ent = new Entity(schema);
                    ent.Set("Parameter1", parameterName.ToString());
                    IDictionary<string, double> doubleMap = parameterMap;
                    RevitVersionHandler?.SetEntityDoubleMap(ent, doubleMap);
                    ds.SetEntity(ent);
                }
                // A registration reads the required ADF of its room type from this map (GetRequiredADFValue).
                if (parameterName == Helper.ParameterMapName.RoomType)
                    cachedRoomTypeSortRef = null;
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Removes the stored map's DataStorage. It returns true also when none exists, and false
        /// when the lookup or delete throws. Afterwards GetParameterMap falls back to the text
        /// file.
        /// </summary>
        public bool DeleteParameterMap(Helper.ParameterMapName parameterName)
        {
            var dsName = "ParameterList";
            Schema schema = null;
            try
            {
                var ds = SelectDSByName(dsName, parameterName.ToString(), parameterListSchemaGuid, ref schema);
                if (ds != null)
                {
                    document.Delete(ds.Id);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns a case-insensitive copy of the stored map, so lookups such as
        /// GetRequiredADFValue ignore case. Null comes back when no valid storage exists or
        /// anything throws.
        /// </summary>
        Dictionary<string, double> GetParameterDoubleMap(Helper.ParameterMapName parameterName)
        {
            var dsName = "ParameterList";
            Schema schema = null;
            try
            {
                var ds = SelectDSByName(dsName, parameterName.ToString(), parameterListSchemaGuid, ref schema);
                if (ds != null)
                {
                    var ent = ds.GetEntity(schema);
                    if (ent.IsValid())
                    {
                        return new Dictionary<string, double>(RevitVersionHandler?.GetEntityDoubleMap(ent), StringComparer.OrdinalIgnoreCase);
                    }
                }
            }
            catch (Exception ex)
            {

            }
            return null;
        }

        /// <summary>
        /// A non-empty stored map wins; otherwise the defaults are read from the text file.
        /// </summary>
        public Dictionary<string, double> GetParameterMap(Helper.ParameterMapName parameterName)
        {
            var dataStorageMap = GetParameterDoubleMap(parameterName);
            if (dataStorageMap.HasElement())
                return dataStorageMap;

            return GetDefaultParameterMap(parameterName);
        }

        public Dictionary<string, double> GetDefaultParameterMap(Helper.ParameterMapName parameterName)
        {
            var path = PrepareParameterTextFilePath(parameterName, true);
            // Glass transmittance files are space-separated and all others comma-separated.
            var delimitor = parameterName == Helper.ParameterMapName.GlassTransmittance ? ' ' : ',';
            var map = FileHelper.GetParametersMapFromFile(path, delimitor);
            try
            { // backward compatibility: add type that does not exist.
                // Room types present in the model but missing from the file are added with 1.5, so
                // every room type has a value. Errors in this step are ignored and the map read
                // from the file is returned.
                if (parameterName == Helper.ParameterMapName.RoomType)
                {
                    var allRTypes = GetAllRoomTypes();
                    foreach (var rtype in allRTypes)
                    {
                        if (!map.ContainsKey(rtype))
                        {
                            map[rtype] = 1.5; // default...
                        }
                    }
                }
            }
            catch { }
            return map;
        }

        /// <summary>
        /// Stored lists come back ordered by their values, which UpdateParameterList sets to each
        /// item's position, so the saved order is kept: stored {B: 0, A: 1} gives [B, A].
        /// </summary>
        public List<string> GetParameterList(Helper.ParameterMapName parameterName)
        {
            switch (parameterName)
            {
                case Helper.ParameterMapName.BuildingName:
                case Helper.ParameterMapName.RoomDescription:
                case Helper.ParameterMapName.WindowDescription:
                case Helper.ParameterMapName.AmenityDescription:
                    var dataStorageMap = GetParameterDoubleMap(parameterName);
                    if (dataStorageMap.HasElement())
                    {
                        return dataStorageMap.OrderBy(kvp => kvp.Value).Select(kvp => kvp.Key).ToList();
                    }

                    return GetDefaultParameterList(parameterName);
                case Helper.ParameterMapName.LevelName:
                    // Level names come from the model; when there are none, a single default "F01"
                    // is offered.
                    var allLevelNames = GetAllLevelNames();
                    if (allLevelNames.HasNoElement())
                        return new List<string>() { "F01" };
                    return allLevelNames.ToList();
                case Helper.ParameterMapName.RoomName:
                    return revitRoomDal.GetAllNamesFromEntities();
                case Helper.ParameterMapName.AmenityName:
                    return revitAmenityDal.GetAllNamesFromEntities();
                case Helper.ParameterMapName.WindowName:
                    // Reading window names can take a while, so a status message is shown while
                    // the window cache is empty and is overwritten afterwards.
                    if (cachedAllWindows.HasNoElement())
                    {
                        DisplayMessage("Getting list of window names. Please wait...");
                    }
                    var windownames = revitWindowDal.GetAllNamesFromEntities();
                    DisplayMessage("");
                    return windownames;
                default:
                    return new List<string>();
            }
        }

        /// <summary>
        /// Reads the list from its text file, which is restored from the defaults first when
        /// missing, and passes InvalidLayerChars to FileHelper.
        /// </summary>
        public List<string> GetDefaultParameterList(Helper.ParameterMapName parameterName)
        {
            return FileHelper.GetParameterListFromFile(PrepareParameterTextFilePath(parameterName, true), InvalidLayerChars);
        }

        /// <summary>
        /// Turns the list into a map from item to position, so GetParameterList can restore the
        /// order. Duplicates, compared ignoring case, keep their first position and use up no
        /// number: ["A", "b", "a", "C"] gives A: 0, b: 1, C: 2. An empty list stores nothing and
        /// returns false.
        /// </summary>
        public bool UpdateParameterList(Helper.ParameterMapName parameterName, List<string> parameterList)
        {
            if (parameterList.HasElement())
            {
                var counter = 0;
                var newMap = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);
                foreach (var param in parameterList)
                {
                    if (!newMap.ContainsKey(param))
                        newMap[param] = counter++;
                }
                return UpdateParameterMap(parameterName, newMap);
            }
            return false;
        }

        /// <summary>
        /// Lists use the same storage as maps, so deleting a list deletes its map.
        /// </summary>
        public bool DeleteParameterList(Helper.ParameterMapName parameterName)
        {
            return DeleteParameterMap(parameterName);
        }

        #endregion

        #region Not Implemented Methods
        public void DeleteImagesReference(List<string> imagespaths, IConnectionDal conn)
        {
            throw new NotImplementedException();
        }

        public List<Face> SelectFacesBy(List<ID> ids, IConnectionDal conn)
        {
            throw new NotImplementedException();
        }
        #endregion

        /// <summary>
        /// A new set is built on each read, so callers may change it freely. It holds the 15
        /// calculation types for which this implementation supports legends.
        /// </summary>
        public HashSet<Helper.CalculationType> SupportedLegendCalcTypes
        {
            get
            {
                return new HashSet<Helper.CalculationType>()
                {
                    Helper.CalculationType.VSC
                    ,Helper.CalculationType.ROL
                    , Helper.CalculationType.DD
                    , Helper.CalculationType.AMENITY

                    , Helper.CalculationType.PointInTime
                    , Helper.CalculationType.APSH
                    , Helper.CalculationType.DF
                    , Helper.CalculationType.SDA
                    , Helper.CalculationType.ASE

                    , Helper.CalculationType.View
                    , Helper.CalculationType.SE

                    , Helper.CalculationType.UDI
                    , Helper.CalculationType.SGA
                    , Helper.CalculationType.DI
                    , Helper.CalculationType.ROLDF
                };
            }
        }
    }
}

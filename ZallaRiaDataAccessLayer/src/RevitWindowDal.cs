/*
 * Reads and writes window records that live as extensible-storage entities on Revit family
 * instances: windows, doors, curtain panels and generic models that carry glazing. Host-model
 * elements hold their entity directly, while windows in linked models keep theirs in a separate
 * linked-entity store keyed by the link instance id. GetAllRevitWindows fills a shared static
 * cache keyed by document: -1 for the host, otherwise the link instance id. Most select methods
 * walk that cache, pair each element with its entity through IsWindowRegistered and wrap the pair
 * with the WrapWindow wrapper. Insert, Update, Delete and WriteResults write entities back to the
 * element or to the linked store, and the geometry methods split glazing at a horizontal height.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI.Selection;
using BridaNex;
using ZallaRia.DataAccessLayer.Wrapper;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Point3D = DrasaVan.DataAccessLayer.Framework.Point3D;
using Face = DrasaVan.DataAccessLayer.Framework.Face;
using Line = DrasaVan.DataAccessLayer.Framework.Line;
using Plane = DrasaVan.DataAccessLayer.Framework.Plane;
using Entity = Autodesk.Revit.DB.ExtensibleStorage.Entity;
using Helper = BridaNex.Helper;
using Curve = Autodesk.Revit.DB.Curve;

namespace ZallaRia.DataAccessLayer
{
    /// <summary>
    /// Provides an interface that implements Window Dal.
    /// </summary>
    internal class RevitWindowDal : RevitEntityDal, IWindowDal
    {
        /// <summary>
        /// Display names keyed by built-in category id as a long. GetWindowCategory builds this
        /// once per instance on first use, so a new DAL instance starts with it null.
        /// </summary>
        private Dictionary<long, string> categoriesById;
        /// <summary>
        /// Limits GetDependentElements in AddWindowsToCache to FamilyInstance ids. This is how
        /// instances nested inside a glazed host are found and later kept out of the cache as
        /// separate windows.
        /// </summary>
        private readonly ElementClassFilter windowElementFilter = new ElementClassFilter(typeof(FamilyInstance));

        public RevitWindowDal()
        {
            // The wrapper is built from the inherited document and window schema guid. Every wrap,
            // write and schema check in this class goes through it, so it must exist before any
            // other member is called.
            wrapper = new WrapWindow(document, winSchemaGuid);
        }

        /// <summary>
        /// This function calculates the shortest equivalent bounding box for Window faces of a view. It is used when windows have extrusions and the bounding box is skewed.
        /// </summary>
        /// <param name="wins">The list of Windows for which shortest bounding box require to be calculated.</param>
        public void CalcMinBoundingBox(List<Window> wins)
        {
            // Each face gets its own frame: origin at vertex 0, x along the edge from vertex 0 to
            // vertex 1, z along the face normal, and y = normal × x. The minimum box is then taken
            // in that frame, so it lines up with the face's first edge rather than the world axes,
            // which is what keeps it tight for skewed faces.
            foreach (var w in wins)
            {
                var centre = w.Face.Vertecies[0].ToLightVector();
                var horz = (w.Face.Vertecies[1] - w.Face.Vertecies[0]).ToLightVector();
                horz.Normalize();
                var normal = w.Face.Normal.ToLightVector();
                // The cross product is normalized again because horz and the normal are not
                // guaranteed to be exactly perpendicular. Their cross product then has length
                // sin(angle), not 1, and ToLocal/ToWorld would scale the vertical axis.
                var vert = normal.Cross(horz);
                vert.Normalize();

                var localFB = new List<Point3D>();
                foreach (var v in w.Face.Vertecies)
                {
                    var localV = v.ToLightVector().ToLocal(horz, vert, normal, centre);
                    localFB.Add(new Point3D(localV.X, localV.Y, localV.Z));
                }

                // The origin is vertex 0, so a planar face's local Z is close to zero for every
                // vertex. Reusing vertex 0's Z for all box corners puts the rebuilt corners back
                // on the face plane when they are mapped to world space.
                double z = localFB[0].Z;

                // The box comes from the local points, so its corners are in face coordinates.
                // They are mapped back to world space one by one below. Later code reads corners 0
                // to 3, so at least four corners are expected.
                var bb = BoundingBox.Create2D(localFB);
                var newcorners = new List<Point3D>();
                foreach (var c in bb.Corners)
                {
                    c.Z = z;
                    var wv = c.ToLightVector().ToWorld(horz, vert, normal, centre);
                    newcorners.Add(new Point3D(wv.X, wv.Y, wv.Z));
                }
                // Horizontal faces keep the box's own corner order. Vertical faces get their
                // corners reordered into a loop that starts at a bottom corner and goes up, across
                // and down.
                if (w.Face.IsHorizontal())
                    w.Face.BoundingBoxMin = new BoundingBox(newcorners);
                else
                {
                    // LINQ OrderBy is a stable sort, so the two lower corners come first in their
                    // original order and the two upper ones follow. For a vertical rectangle, [0]
                    // and [1] are bottom corners and [2] and [3] are top corners.
                    newcorners = newcorners.OrderBy(p => p.Z).ToList();
                    w.Face.BoundingBoxMin = new BoundingBox();
                    w.Face.BoundingBoxMin.Corners = new List<Point3D>(); ;
                    w.Face.BoundingBoxMin.Corners.Add(newcorners[0]);

                    // The top corner nearer to [0] is the one directly above it and is added next.
                    // Example: A(0,0,0), B(2,0,0), C(0,0,1), D(2,0,1) sorted as A,B,C,D gives
                    // d1=|AC|=1 and d2=|AD|=√5, so the loop is A,C,D,B.
                    var d1 = newcorners[0].DistanceTo(newcorners[2]);
                    var d2 = newcorners[0].DistanceTo(newcorners[3]);
                    if (d1 < d2)
                    {
                        w.Face.BoundingBoxMin.Corners.Add(newcorners[2]);
                        w.Face.BoundingBoxMin.Corners.Add(newcorners[3]);
                    }
                    else
                    {
                        w.Face.BoundingBoxMin.Corners.Add(newcorners[3]);
                        w.Face.BoundingBoxMin.Corners.Add(newcorners[2]);
                    }
                    w.Face.BoundingBoxMin.Corners.Add(newcorners[1]);

                }
            }
        }

        /// <summary>
        /// Deletes the Window from Revit Environment.
        /// </summary>
        /// <param name="w">An instance of the Window to be deleted from Revit.</param>
        /// <param name="conn">An instance <see cref="IConnectionDal" /> through which to delete the Window in a transactional operation. This
        /// argument is optional and should be passed <c>null</c> if it is not required.</param>
        public bool Delete(Window w, IConnectionDal conn = null)
        {
            // The stored id is resolved to a Revit element. For a linked window GetWindowElement
            // looks it up through the linked-window cache. If no element is found the method
            // returns false and changes nothing.
            var elementId = RevitHelper.ReloadId(w.Id);

            var element = GetWindowElement(elementId, w.LinkedModelId);

            if (element == null)
                return false;

            // DeleteEntity needs a Schema object. If the wrapper has none yet, it is created from
            // the wrapper's schema name and the window guid.
            if (wrapper.Schema == null)
                wrapper.Schema = RevitSchemaHelper.CreateSchema(wrapper.SchemaName, winSchemaGuid);

            // A linked window's entity is not on the element itself. Only its record is removed
            // from the linked store, keyed by the link instance id and the element id as a long.
            // Any exception there turns into a false result.
            if (w.IsFromLinkedModel)
            {
                try
                {
                    long elementIdLong = RevitBaseDal.RevitVersionHandler.GetElementIdAsLongValue(elementId);
                    revitLinkedEntityDal.DeleteFromLinkedModelEntities(linkedWindowDS, w.LinkedModelId, elementIdLong);
                    return true;
                }
                catch (Exception) { return false; }
            }
            else
            {
                // Before the host entity is deleted, the shared parameters are reset on the
                // element: names become empty and the numeric values become -1. Pane details are
                // then cleared. The method returns whatever DeleteEntity reports.
                w.BuildingName = w.FloorName = "";
                w.GlazingTransmitance = w.GlazeMulitplier = w.SunOffset = w.SEOffset = w.ADFOffset = w.VSCOffset = -1;
                wrapper.SaveSharedParameters(element, w);
                wrapper.ClearPaneDetails(element, w);
                return element.DeleteEntity(wrapper.Schema);
            }
        }

        /// <summary>
        /// This function inserts a window glazing according to height for distinction between below and above glazing areas for solar benefit calculation.
        /// </summary>
        /// <param name="w">The window instance to distinguish the glazing area according to height.</param>
        /// <param name="wph">Window placement height</param>
        /// <returns>The ids of the inserted glazing faces.</returns>
        public List<ID> InsertWindowGlazingFaces(Window w, double wph)
        {
            // The face normal becomes the axis that RevitHelper.GetElementGlazingFaces uses to
            // pick glazing faces. For a host window the identity transform below leaves it
            // unchanged.
            XYZ rotationalAxis = w.Face.Normal.ToLocal();

            Element element = GetWindowElement(RevitHelper.ReloadId(w.Id), w.LinkedModelId);
            FamilyInstance instance = element as FamilyInstance;
            Transform transform = instance.GetTransform();
            // A linked window's glazing is in the link's document and coordinates: its materials are
            // read there, the axis is taken into them and the glazing points out of them, as its
            // registered face (WrapWindow.WrapFace).
            Transform linkTransform = GetLinkedModelTransform(element, w.LinkedModelId) ?? Transform.Identity;
            rotationalAxis = linkTransform.Inverse.OfVector(rotationalAxis);
            Options geometryOptions = document.Application.Create.NewGeometryOptions();
            element.get_Geometry(geometryOptions);

            // This plane at height wph with an upward normal is the cut line. Glazing entirely on
            // one side is inserted whole, and glazing that crosses it is split into a below part
            // and an above part.
            Plane horizontalPlane = new Plane(new LightVector(0, 0, wph), new LightVector(0, 0, 1));
            LightVector xyzIntersect = new LightVector();
            List<LightVector> isectXYZ = new List<LightVector>();
            // Each item pairs a Revit face (Item1) with a transform (Item2). Points are mapped by
            // Item2 and then by the link transform, so every collected point is in host
            // coordinates.
            var glazingFaces = RevitHelper.GetElementGlazingFaces(element.Document, instance, rotationalAxis);

            List<ID> ids = new List<ID>();
            // Fixed text height used for every area label inserted by this method.
            double textHeight = 0.007;
            var textDal = new RevitTextDal();
            foreach (var glazingFace in glazingFaces)
            {
                // Each edge loop of a glazing face is handled as its own polygon, so a face with
                // several loops can produce several inserted faces and labels.
                foreach (CurveLoop curveLoop in glazingFace.Item1.GetEdgesAsCurveLoops())
                {
                    List<XYZ> worldCoordDoubles = new List<XYZ>();
                    try
                    {
                        foreach (Curve curve in curveLoop)
                        {
                            // For straight edges only the start point is taken. The next curve in
                            // the loop starts where this one ends, so the polygon is listed once
                            // without repeated corners.
                            if (curve is Autodesk.Revit.DB.Line)
                            {
                                XYZ face_pt = linkTransform.OfPoint(glazingFace.Item2.OfPoint(curve.GetEndPoint(0)));
                                worldCoordDoubles.Add(face_pt);
                            }
                            else
                            {
                                // Curved edges are sampled at 20 evenly spaced parameters with
                                // both ends included. A bound curve is evaluated on the normalized
                                // range 0..1, and an unbound one on its raw parameter from 0 to
                                // 2π. For example, j=10 evaluates at 10/19 ≈ 0.526 of the range.
                                bool endpointsAnglesSpecified = curve.IsBound;
                                double startAngle = endpointsAnglesSpecified ? 0 : 0;
                                double endAngle = endpointsAnglesSpecified ? 1 : 2 * Math.PI;
                                int Npts = 20;
                                for (int j = 0; j < Npts; j++)
                                {
                                    double angle = (((double)j / (Npts - 1)) * (endAngle - startAngle)) + startAngle;
                                    XYZ face_pt = linkTransform.OfPoint(glazingFace.Item2.OfPoint(curve.Evaluate(angle, endpointsAnglesSpecified)));
                                    worldCoordDoubles.Add(face_pt);
                                }
                            }
                        }
                    }
                    catch
                    { }
                    // If a curve throws, the empty catch keeps whatever points were already
                    // gathered. A loop with no points at all is skipped.
                    if (worldCoordDoubles.HasNoElement())
                        continue;

                    List<Point3D> worldCoordVertices = new List<Point3D>();
                    worldCoordDoubles.ForEach(v => worldCoordVertices.Add(v.ToWorldPoint()));

                    // These general tags stay in use when a face is inserted whole because it lies
                    // above the plane. Only faces wholly below switch to the below tags.
                    string tagFace = "SELLARIO_GlazingFace";
                    string tagFaceAreaLayer = "SELLARIO_GlazingArea";

                    bool isBelow = false;

                    // A vertex counts as below when it is less than the tolerance above wph, and
                    // as above when it is less than the tolerance below wph. Suppose wph=1.0 and
                    // the tolerance were 0.01. A face spanning z 0.995 to 2.0 is then treated as
                    // wholly above, while one spanning 0.5 to 1.5 falls through to the split.
                    if (worldCoordVertices.All(v => (v.Z - Window.BelowAreaTolerance) < wph))
                    {
                        tagFace = "SELLARIO_BelowGlazingFace";
                        tagFaceAreaLayer = "SELLARIO_BelowGlazingArea";
                        isBelow = true;
                    }
                    else if (worldCoordVertices.All(v => (v.Z + Window.BelowAreaTolerance) > wph))
                    {
                        // isBelow here only means "insert the face whole". It is also set for
                        // faces wholly above the plane, which keep the general tags.
                        isBelow = true;
                    }

                    // The normal, area and centre are computed here because the inserted face's
                    // orientation and its area label depend on them.
                    var windowFace = new Face(worldCoordVertices);
                    windowFace.CalcNormal();
                    windowFace.CalculateArea();
                    windowFace.CalculateCenter();

                    if (isBelow)
                    {
                        List<XYZ> xyzPoints = new List<XYZ>();
                        // When the face is marked Closed, its last vertex is left out of the
                        // points handed to RevitHelper.InsertFace.
                        int count = windowFace.Closed ? windowFace.Vertecies.Count - 1 : windowFace.Vertecies.Count;
                        for (int i = 0; i < count; i++)
                        {
                            xyzPoints.Add(windowFace.Vertecies[i].ToLocal());
                        }
                        ID newElementId = null;
                        try
                        {
                            // A failed insert is swallowed. The id stays null, so no label is
                            // written and nothing is added to the returned ids.
                            newElementId = RevitHelper.InsertFace(document, xyzPoints, tagFace, null, windowFace.Normal.ToLocal());
                        }
                        catch (Exception)
                        {
                        }
                        if (!ID.IsNull(newElementId))
                        {
                            // The label is the area to two decimals, placed at the face centre,
                            // oriented by the face normal and put on the tag's area layer.
                            Text areaTextBelow = new Text(windowFace.Area.ToString("F2"), windowFace.Centre, windowFace.Normal);
                            areaTextBelow.LayerName = tagFaceAreaLayer;
                            areaTextBelow.Height = textHeight;
                            textDal.Insert(areaTextBelow);

                            ids.Add(newElementId);
                        }
                    }
                    else
                    {
                        // For a face that crosses the plane, each crossing edge gives its lower
                        // endpoint to the below list, its upper endpoint to the above list, and
                        // the crossing point to both. dist keeps only the last crossing's distance
                        // to its lower endpoint.
                        isectXYZ.Clear();
                        double dist = 0;
                        List<Point3D> belowFacePoints = new List<Point3D>();
                        List<Point3D> aboveFacePoints = new List<Point3D>();
                        foreach (var line in windowFace.Edges)
                        {
                            if (horizontalPlane.Intersect(line, out xyzIntersect))
                            {
                                // If the crossing is higher than the start point, the start point
                                // is the lower end of that edge. Otherwise the end point is.
                                if (xyzIntersect.Z > line.StartPoint.Z)
                                {
                                    dist = xyzIntersect.DistanceTo(line.StartPoint.ToLightVector());
                                    belowFacePoints.Add(line.StartPoint);
                                    aboveFacePoints.Add(line.EndPoint);
                                }
                                else
                                {
                                    dist = xyzIntersect.DistanceTo(line.EndPoint.ToLightVector());
                                    belowFacePoints.Add(line.EndPoint);
                                    aboveFacePoints.Add(line.StartPoint);
                                }
                                Point3D k = new Point3D(xyzIntersect.X, xyzIntersect.Y, xyzIntersect.Z);
                                belowFacePoints.Add(k);
                                aboveFacePoints.Add(k);

                                isectXYZ.Add(xyzIntersect);
                            }
                        }

                        // Two crossings are needed. The below area is estimated as a rectangle:
                        // dist times the span between the first two crossings. Example: a 2-wide,
                        // 3-tall rectangle from z=0 with wph=1 gives dist 1 and span 2, so the
                        // below area is 2 and the above label reads 6−2=4.
                        if (isectXYZ.Count >= 2)
                        {
                            double windowBelowFaceArea = dist * isectXYZ[0].DistanceTo(isectXYZ[1]);
                            // An estimate larger than the whole face is treated as unusable. This
                            // loop is then skipped and neither half is inserted.
                            if (windowBelowFaceArea > windowFace.Area)
                                continue;

                            List<XYZ> xyzPoints = new List<XYZ>();
                            belowFacePoints.ForEach(point => xyzPoints.Add(point.ToXYZ()));

                            // The collected points go through RevitHelper.CreateRectangle, and its
                            // result replaces them before the below face is built.
                            xyzPoints = RevitHelper.CreateRectangle(xyzPoints);

                            belowFacePoints.Clear();
                            xyzPoints.ForEach(xyz => belowFacePoints.Add(xyz.ToPoint3D()));

                            Face belowFace = new Face(belowFacePoints);
                            belowFace.CalcNormal();
                            belowFace.CalculateArea();
                            belowFace.CalculateCenter();

                            List<XYZ> xyzBelowPoints = new List<XYZ>();
                            int count = belowFace.Closed ? belowFace.Vertecies.Count - 1 : belowFace.Vertecies.Count;
                            for (int i = 0; i < count; i++)
                            {
                                xyzBelowPoints.Add(belowFace.Vertecies[i].ToLocal());
                            }

                            ID belowElementId = null;
                            try
                            {
                                // Both halves are inserted with the original face's normal, not
                                // their own, so they face the same way as the glazing they came
                                // from.
                                belowElementId = RevitHelper.InsertFace(document, xyzBelowPoints, "SELLARIO_BelowGlazingFace", null, windowFace.Normal.ToLocal());
                            }
                            catch (Exception)
                            {
                            }
                            if (!ID.IsNull(belowElementId))
                            {
                                Text areaTextBelow = new Text(windowBelowFaceArea.ToString("F2"), belowFace.Centre, belowFace.Normal);
                                areaTextBelow.LayerName = "SELLARIO_BelowGlazingArea";
                                areaTextBelow.Height = textHeight;
                                textDal.Insert(areaTextBelow);

                                ids.Add(belowElementId);

                            }

                            // The same point list is reused for the above half after clearing, so
                            // the below points must already have been copied into belowFace.
                            xyzPoints.Clear();
                            aboveFacePoints.ForEach(point => xyzPoints.Add(point.ToXYZ()));

                            xyzPoints = RevitHelper.CreateRectangle(xyzPoints);

                            aboveFacePoints.Clear();
                            xyzPoints.ForEach(xyz => aboveFacePoints.Add(xyz.ToPoint3D()));

                            Face aboveFace = new Face(aboveFacePoints);
                            List<XYZ> xyzAbovePoints = new List<XYZ>();
                            count = aboveFace.Closed ? aboveFace.Vertecies.Count - 1 : aboveFace.Vertecies.Count;
                            for (int i = 0; i < count; i++)
                            {
                                xyzAbovePoints.Add(aboveFace.Vertecies[i].ToLocal());
                            }

                            ID aboveElementId = null;
                            try
                            {
                                aboveElementId = RevitHelper.InsertFace(document, xyzAbovePoints, "SELLARIO_AboveGlazingFace", null, windowFace.Normal.ToLocal());
                            }
                            catch (Exception)
                            {
                            }
                            if (!ID.IsNull(aboveElementId))
                            {
                                // The above label is not measured on its own. It is the whole face
                                // area minus the below estimate, so the two labels always add up
                                // to the face area.
                                Text areaTextAbove = new Text((windowFace.Area - windowBelowFaceArea).ToString("F2"), aboveFace.Centre, aboveFace.Normal);
                                areaTextAbove.LayerName = "SELLARIO_AboveGlazingArea";
                                areaTextAbove.Height = textHeight;
                                textDal.Insert(areaTextAbove);
                                ids.Add(aboveElementId);
                            }

                        }
                    }
                }
            }
            // Holds the ids of every face inserted, both whole faces and split halves. The area
            // labels written through RevitTextDal are not included.
            return ids;
        }

        /// <summary>
        /// Returns the below area from the below center to upper center of the given window.
        /// </summary>
        /// <param name="w">The window to be cut.</param>
        /// <param name="z">The Z coordinate passed on to later determine the line to be cutted.</param>
        public double GetBelowArea(Window w, double z, Point3D shift)
        {
            // Follows the same face and point pipeline as InsertWindowGlazingFaces but inserts
            // nothing. It only adds up the glazing area that lies below height z.
            XYZ rotationalAxis = w.Face.Normal.ToLocal();

            Element element = GetWindowElement(RevitHelper.ReloadId(w.Id), w.LinkedModelId);
            FamilyInstance instance = element as FamilyInstance;
            Transform transform = instance.GetTransform();
            // A linked window's glazing is in the link's document and coordinates: its materials are
            // read there, the axis is taken into them and the glazing points out of them, as its
            // registered face (WrapWindow.WrapFace).
            Transform linkTransform = GetLinkedModelTransform(element, w.LinkedModelId) ?? Transform.Identity;
            rotationalAxis = linkTransform.Inverse.OfVector(rotationalAxis);
            Options geometryOptions = document.Application.Create.NewGeometryOptions();
            element.get_Geometry(geometryOptions);

            Plane horizontalPlane = new Plane(new LightVector(0, 0, z), new LightVector(0, 0, 1));
            LightVector xyzIntersect = new LightVector();
            List<LightVector> isectXYZ = new List<LightVector>();
            // Accumulates over every loop of every glazing face of the window.
            double belowArea = 0;
            var glazingFaces = RevitHelper.GetElementGlazingFaces(element.Document, instance, rotationalAxis);
            foreach (var glazingFace in glazingFaces)
            {
                foreach (CurveLoop curveLoop in glazingFace.Item1.GetEdgesAsCurveLoops())
                {
                    List<XYZ> worldCoordDoubles = new List<XYZ>();
                    try
                    {
                        foreach (Curve curve in curveLoop)
                        {
                            if (curve is Autodesk.Revit.DB.Line)
                            {
                                XYZ face_pt = linkTransform.OfPoint(glazingFace.Item2.OfPoint(curve.GetEndPoint(0)));
                                worldCoordDoubles.Add(face_pt);
                            }
                            else
                            {
                                bool endpointsAnglesSpecified = curve.IsBound;
                                double startAngle = endpointsAnglesSpecified ? 0 : 0;
                                double endAngle = endpointsAnglesSpecified ? 1 : 2 * Math.PI;
                                int Npts = 20;
                                for (int j = 0; j < Npts; j++)
                                {
                                    double angle = (((double)j / (Npts - 1)) * (endAngle - startAngle)) + startAngle;
                                    XYZ face_pt = linkTransform.OfPoint(glazingFace.Item2.OfPoint(curve.Evaluate(angle, endpointsAnglesSpecified)));
                                    worldCoordDoubles.Add(face_pt);
                                }
                            }
                        }
                    }
                    catch
                    { }
                    if (worldCoordDoubles.HasNoElement())
                        continue;

                    List<Point3D> worldCoordVertices = new List<Point3D>();
                    worldCoordDoubles.ForEach(v => worldCoordVertices.Add(v.ToWorldPoint()));

                    bool isBelow = false;

                    // Wholly below, within the tolerance, adds the face's full area. Wholly above
                    // contributes nothing and skips the area calculation.
                    if (worldCoordVertices.All(v => (v.Z - Window.BelowAreaTolerance) < z))
                    {
                        isBelow = true;
                    }
                    else if (worldCoordVertices.All(v => (v.Z + Window.BelowAreaTolerance) > z))
                        continue;

                    var windowFace = new Face(worldCoordVertices);
                    windowFace.CalcNormal();
                    windowFace.CalculateArea();
                    windowFace.CalculateCenter();

                    if (isBelow)
                        belowArea += windowFace.Area;
                    else
                    {
                        isectXYZ.Clear();
                        double dist = 0;

                        List<Point3D> belowFacePoints = new List<Point3D>();
                        List<Point3D> aboveFacePoints = new List<Point3D>();
                        foreach (var line in windowFace.Edges)
                        {
                            if (horizontalPlane.Intersect(line, out xyzIntersect))
                            {
                                if (xyzIntersect.Z > line.StartPoint.Z)
                                {
                                    dist = xyzIntersect.DistanceTo(line.StartPoint.ToLightVector());
                                    belowFacePoints.Add(line.StartPoint);
                                    aboveFacePoints.Add(line.EndPoint);
                                }
                                else
                                {
                                    dist = xyzIntersect.DistanceTo(line.EndPoint.ToLightVector());
                                    belowFacePoints.Add(line.EndPoint);
                                    aboveFacePoints.Add(line.StartPoint);
                                }
                                Point3D k = new Point3D(xyzIntersect.X, xyzIntersect.Y, xyzIntersect.Z);
                                belowFacePoints.Add(k);
                                aboveFacePoints.Add(k);

                                isectXYZ.Add(xyzIntersect);
                            }
                        }
                        if (isectXYZ.Count >= 2)
                        {
                            // The same rectangle estimate as in InsertWindowGlazingFaces: dist
                            // from the last crossing times the span between the first two
                            // crossings. An estimate larger than the face adds nothing for that
                            // loop.
                            double windowBelowFaceArea = dist * isectXYZ[0].DistanceTo(isectXYZ[1]);
                            if (windowBelowFaceArea > windowFace.Area)
                                continue;
                            belowArea += windowBelowFaceArea;
                        }

                    }
                }
                // Checked after each glazing face. Once the running total exceeds the window's
                // stored Area, the method throws instead of returning a value.
                if (belowArea > w.Area)
                    throw new Exception("Error! The below area is coming bigger than the window face area.");
            }
            return belowArea;
        }

        public bool GetBelowUpperCenter(Window w, double z)
        {
            // Unlike the other methods, this resolves the element by casting the face id's
            // SessionId rather than through RevitHelper.ReloadId.
            Element element = GetWindowElement((ElementId)w.Face.Id.SessionId, w.LinkedModelId);
            element.get_Geometry(document.Application.Create.NewGeometryOptions());
            // Elements that are not family instances use the identity transform, so their faces
            // stay in document coordinates.
            Transform transform = element is FamilyInstance ? (element as FamilyInstance).GetTransform() : Transform.Identity;

            // A clone is used so that w.Face is never changed. Only the copy's vertices and normal
            // are moved into the instance's own coordinates.
            Face faceBefore = Helper.CloneObject<Face>(w.Face);
            for (int i = 0; i < faceBefore.Vertecies.Count; i++)
            {
                var point = faceBefore.Vertecies[i];
                faceBefore.Vertecies[i] = transform.Inverse.OfPoint(point.ToLocal()).ToPoint3D();
            }
            faceBefore.Normal = transform.Inverse.OfVector(w.Face.Normal.ToLocal()).ToVector();

            // The copy is turned about Z by the angle from GetXY90AngleFrom. The check below then
            // expects the normal to lie along Y, so the glazing ends up in the XZ plane.
            double angle = faceBefore.Normal.GetXY90AngleFrom();
            faceBefore.rotateZ(angle);

            //The case when after rotation glazing face normal is oriented somewhat to X or Y axis. We dont want too much deviation in horizontalness of the normal.
            if (!(faceBefore.Normal.X > -DrasaVan.DataAccessLayer.Framework.Entity.Tolerance && faceBefore.Normal.X < DrasaVan.DataAccessLayer.Framework.Entity.Tolerance && faceBefore.Normal.Z > -DrasaVan.DataAccessLayer.Framework.Entity.Tolerance && faceBefore.Normal.Z < DrasaVan.DataAccessLayer.Framework.Entity.Tolerance))
            {
                return false;
            }

            // The cut height is carried into instance coordinates the same way the face was.
            // Turning about Z keeps heights unchanged, so the plane needs no turning.
            var fp1 = new Point3D(0, 0, z);
            //Converting Z-level of point from Document coordinate system to Model coordinate system.
            var newFp1 = transform.Inverse.OfPoint(fp1.ToLocal());
            Plane horizontalPlane = new Plane(newFp1.ToLightVector(), new LightVector(0, 0, 1));
            List<Point3D> intersections = new List<Point3D>();
            // The four bounding-box edges 0→1, 1→2, 2→3 and 3→0 are tested against the plane. Only
            // corners 0 to 3 are read, so a box with more corners has its extra corners ignored.
            for (int i = 0; i < faceBefore.BoundingBox.Corners.Count; i++)
            {
                Line line = null;
                Point3D start = faceBefore.BoundingBox.Corners[i];
                Point3D end = null;
                if (i == 3)
                {
                    end = faceBefore.BoundingBox.Corners[0];
                }
                else
                {
                    end = faceBefore.BoundingBox.Corners[i + 1];
                }

                line = new Line(start, end);
                LightVector temp = new LightVector();
                if (horizontalPlane.Intersect(line, out temp))
                {
                    intersections.Add(new Point3D(temp.X, temp.Y, temp.Z));
                }
            }
            //Bounding box corners did not intersect horizontal plane.
            if (intersections.Count < 2)
            {
                return false;

            }
            intersections.OrderBy(p => p.X).ToList();
            List<Point3D> bpoints = new List<Point3D>();
            // The below quadrilateral is corner 0, the first crossing, the last crossing and
            // corner 3. The above one is the first crossing, corners 1 and 2, and the last
            // crossing.
            bpoints.Insert(0, faceBefore.BoundingBox.Corners[0]);
            bpoints.Insert(1, intersections[0]);
            bpoints.Insert(2, intersections[intersections.Count - 1]);
            bpoints.Insert(3, faceBefore.BoundingBox.Corners[3]);

            Face belowFace = new Face(bpoints);
            // Each centre is turned back by −angle and then mapped by the instance transform into
            // document coordinates before it is stored on w.
            belowFace.Centre.rotateZ(-angle);
            //Converting the below center from Model coordinate system to Document coordinate system
            w.BelowCenter = transform.OfPoint(belowFace.Centre.ToXYZ()).ToWorldPoint();

            List<Point3D> apoints = new List<Point3D>();
            apoints.Insert(0, intersections[0]);
            apoints.Insert(1, faceBefore.BoundingBox.Corners[1]);
            apoints.Insert(2, faceBefore.BoundingBox.Corners[2]);
            apoints.Insert(3, intersections[intersections.Count - 1]);

            Face aboveFace = new Face(apoints);
            aboveFace.Centre.rotateZ(-angle);
            //Converting the above center from Model coordinate system to Document coordinate system
            w.UpperCenter = transform.OfPoint(aboveFace.Centre.ToXYZ()).ToWorldPoint();
            return true;
        }

        public bool Insert(Window w, IConnectionDal conn = null)
        {
            try
            {
                ElementId elementId = RevitHelper.ReloadId(w.Id);

                Element element = GetWindowElement(elementId, w.LinkedModelId);

                if (element == null)
                    return false;

                // The static offset flag is set just before WrapFace, as Update does. The wrapped
                // face's Tag is then read below for the offset keys.
                RevitWindowHelper.calculateOffsets = true;
                Transform linkTransform = GetLinkedModelTransform(element, w.LinkedModelId);
                w.Face = wrapper.WrapFace(element, linkTransform);

                if (w.Face == null)
                    throw new Exception(string.Format("Could not determine face for Window {0}.", w.Name));

                // A non-empty Mark parameter always wins as the window name. Otherwise a name is
                // generated below.
                string winMark = RevitParamHelper.GetBuiltInParameterValue<string>(element, BuiltInParameter.ALL_MODEL_MARK, "");

                if (!string.IsNullOrWhiteSpace(winMark))
                    w.Name = winMark;
                else
                {
                    // Generated names are the unmarked prefix plus the next counter value. Up to
                    // 400 tries are made until UniqueId is not among the registered names. If
                    // every try collides, the method throws.
                    var wasRenamed = false;
                    try
                    {
                        var namesList = SelectNamesBy("-1", "-1", "-1");
                        string unmarkedWinPrefix = RevitWindowHelper.GetUnMarkedWindowNamePrefix(element);
                        for (int i = 0; i < 400; ++i)
                        {
                            w.Name = string.Format("{0}{1}", unmarkedWinPrefix, GetLastNameCounter(BridaNex.Helper.EntityType.Window));
                            if (!namesList.Contains(w.UniqueId))
                            {
                                wasRenamed = true;
                                break;
                            }
                        }

                        if (!wasRenamed)
                            throw new Exception("Window name " + w.UniqueId + " is already registered. Please try another combination");

                        // Only host elements get the generated name written back into their Mark
                        // parameter. A linked element keeps its Mark.
                        if (!w.IsFromLinkedModel)
                            RevitParamHelper.SetBuiltInParameterForElement(element, BuiltInParameter.ALL_MODEL_MARK, w.Name);
                    }
                    catch { if (!wasRenamed) throw; }
                }

                w.FloorName = RevitWindowHelper.GetWindowLevelName(element);

                // The face Tag must be a dictionary holding all four keys. A missing key throws
                // and ends in the outer catch with false. SunOffset and SEOffset both take the
                // apshOffset value.
                Dictionary<string, double> props = (Dictionary<string, double>)w.Face.Tag;
                w.VSCOffset = props["vscOffset"];
                w.ADFOffset = props["adfOffset"];
                w.SunOffset = w.SEOffset = props["apshOffset"];
                w.Area = props["glazedArea"];
                w.SunlightSummerExisting = w.SunlightSummerProposed = w.SunlightWinterExisting = w.SunlightWinterProposed = -1;
                w.FamilyWidePaneInfo = true;

                // The entity is filled from w and the element, and then the element id as a long
                // is stored in Parameter1 as text.
                Entity schemaEntity = CreateSchemaEntity();
                wrapper.Write(w, element, schemaEntity);

                long elementIdLong = RevitBaseDal.RevitVersionHandler.GetElementIdAsLongValue(elementId);
                schemaEntity.Set("Parameter1", string.Format("{0}", elementIdLong));

                //Write the Entity only after the parameters are populated on the Element.
                //in rare case, on 2017 if the Element doesn't bear the schema and gets the schemaEntity followed by adding the parameters,
                //the SetEntity fails saying that the object is read only.
                //In all other 'Insert' methods, SetEntity is called at the end
                if (w.IsFromLinkedModel)
                    revitLinkedEntityDal.AppendToLinkedModelEntities(linkedWindowDS, w.LinkedModelId, new List<Entity>() { schemaEntity });
                else
                    element.SetEntity(schemaEntity);

                // Any cached WindowsWithRoomLink value is dropped after each successful insert.
                if (RevitWindowHelper.WindowsWithRoomLink != null)
                    RevitWindowHelper.WindowsWithRoomLink = null;

                return true;
            }
            catch (Exception ex)
            {
                HandleException(ex);
                return false;
            }
        }

        public DrasaVan.DataAccessLayer.Framework.Window Reload(Window window)
        {
            // The linked model id is placed in NativeObject because SelectBy(ID) reads a long
            // there to decide which link to look in.
            window.Face.Id.NativeObject = window.LinkedModelId;
            return SelectBy(window.Face.Id);
        }

        public List<Window> Reload(List<Window> windows)
        {
            List<Window> reloaded = new List<Window>();
            // Windows that no longer resolve or are no longer registered are dropped. The result
            // can therefore be shorter than the input, and its positions need not match.
            for (int i = 0; i < windows.Count; i++)
            {
                Window w = windows[i];
                w.Face.Id.NativeObject = w.LinkedModelId;
                var result = SelectBy(w.Face.Id);
                if (result != null)
                    reloaded.Add(result);
            }

            return reloaded;
        }

        public List<Window> SelectAll()
        {
            List<string> concernedWindows = new List<string>();
            List<Window> windows = new List<Window>();
            // Walks the cached windows group by group. Each link's entity map is fetched once per
            // group, and elements with no window entity are skipped.
            var cachedWindows = GetAllRevitWindows(IncludeRegisteredEntitiesOnLinkedModels);

            if (wrapper.Schema == null)
                return windows;

            foreach (var winRevitElementsByLinkedModelId in cachedWindows)
            {
                long linkedModelElementId = winRevitElementsByLinkedModelId.Key;
                List<Element> windowElements = winRevitElementsByLinkedModelId.Value;

                Dictionary<long, Entity> windowSchemaEntitiesMap = null;
                if (linkedModelElementId != -1)
                {
                    windowSchemaEntitiesMap = revitLinkedEntityDal.GetLinkedModelEntities(linkedWindowDS, linkedModelElementId);
                }

                foreach (Element el in windowElements)
                {
                    Entity schemaEntity = null;
                    if (!IsWindowRegistered(el, wrapper.Schema, ref schemaEntity, linkedModelElementId, windowSchemaEntitiesMap))
                        continue;

                    try
                    {
                        Window w = SelectBy(el, linkedModelElementId, schemaEntity);
                        if (w != null)
                            windows.Add(w);
                    }
                    catch (RegisteredEntityException reException) { concernedWindows.Add(string.IsNullOrWhiteSpace(reException.UniqueId) ? "unnamed window" : reException.UniqueId); }
                    catch (Exception ex) { concernedWindows.Add("unnamed window: " + ex.Message); }
                }
            }

            // Every failure is gathered and reported once at the end as a single message with one
            // line per window, so one bad window does not stop the rest.
            if (concernedWindows.Count > 0)
                HandleException(new Exception(string.Join(Environment.NewLine, concernedWindows.ToArray())));

            return windows;
        }

        /// <summary>
        /// Select Window entity with its Revit Element and Revit Linked Model Element.
        /// </summary>
        /// <param name="element">The Window element to select the entity for.</param>
        /// <param name="linkedModelElementId">Element id of the Revit Linked Model Instance Element</param>
        /// <param name="schemaEntity">Schema entity of the Window Element</param>
        private Window SelectBy(Element element, long linkedModelElementId, Entity schemaEntity)
        {
            // Wrap errors are reported here and null is returned, so callers of this overload get
            // null rather than an exception.
            if (element == null)
                return null;

            Window retVal = null;
            try
            {
                retVal = wrapper.Wrap(element, linkedModelElementId, schemaEntity) as Window;
            }
            catch (RegisteredEntityException reException) { HandleException(new Exception(string.Format("{0} {1}", string.IsNullOrWhiteSpace(reException.UniqueId) ? "unnamed window" : reException.UniqueId, reException.Message))); }
            catch (Exception e) { HandleException(e); }
            return retVal;
        }

        /// <summary>
        /// Selects the Window(s) of the specified group.
        /// </summary>
        /// <param name="groupId">The Group to filter the window for.</param>
        /// <returns>The list of Window(s) selected.</returns>
        public List<Window> SelectBy(string groupId)
        {
            // The group's entity ids come from the group DAL created through DataLayerFactory, and
            // each id is then selected like any other.
            IGroupDal gDal = DataLayerFactory.CreateDalInstance("Group") as IGroupDal;
            ID[] entities = gDal.SelectEntityIds(groupId);
            return SelectBy(entities, true);
        }

        /// <summary>
        /// Creates the collection of Window entities from the specified list of ids.
        /// </summary>
        /// <param name="ids">The list of Window ids to create Window entities for.</param>
        /// <param name="loadTexts">A flag value indicating whether the associated Text entities of the Window are to be loaded.</param>
        /// <returns>The list of Window entities.</returns>
        public List<Window> SelectBy(ID[] ids, bool loadTexts)
        {
            // Ids that do not resolve give null and are left out. Exceptions are collected and
            // reported together after the loop.
            List<Window> windows = new List<Window>();
            List<string> concernedWindows = new List<string>();
            foreach (ID id in ids)
            {
                try
                {
                    Window w = SelectBy(id);
                    if (w != null)
                        windows.Add(w);
                }
                catch (RegisteredEntityException reException) { concernedWindows.Add(string.IsNullOrWhiteSpace(reException.UniqueId) ? "unnamed window" : reException.UniqueId); }
                catch (Exception ex) { concernedWindows.Add("unnamed window: " + ex.Message); }
            }

            if (concernedWindows.Count > 0)
                HandleException(new Exception(string.Join(Environment.NewLine, concernedWindows.ToArray())));

            return windows;
        }

        public Window SelectBy(ID id, IConnectionDal conn = null)
        {
            if (ID.IsNull(id))
                return null;

            // A long in NativeObject marks a linked window and gives its link instance id.
            // Anything else is treated as a host window (-1).
            long linkedModelElementId = -1;
            if(id.NativeObject is long)
                linkedModelElementId = (long)id.NativeObject;

            ElementId elementId = RevitHelper.ReloadId(id);
            if (elementId == null)
                return null;

            Element element = GetWindowElement(elementId, linkedModelElementId);
            if (element == null)
                return null;

            Dictionary<long, Entity> windowSchemaEntitiesMap = null;
            if (linkedModelElementId != -1)
            {
                windowSchemaEntitiesMap = revitLinkedEntityDal.GetLinkedModelEntities(linkedWindowDS, linkedModelElementId);
            }

            Entity schemaEntity = null;
            if (!IsWindowRegistered(element, wrapper.Schema, ref schemaEntity, linkedModelElementId, windowSchemaEntitiesMap))
                return null;

            // Unlike the private overload, exceptions from Wrap are not caught here and reach the
            // caller.
            return wrapper.Wrap(element, linkedModelElementId, schemaEntity) as Window;
        }

        public Window SelectBy(string buildingId, string floorId, string winId, IConnectionDal conn = null)
        {
            var cachedWindows = GetAllRevitWindows(IncludeRegisteredEntitiesOnLinkedModels);
            if (cachedWindows.HasNoElement())
                return null;

            if (wrapper.Schema == null)
                return null;

            // Matching is case-insensitive against the building, floor and window parts from
            // WrapName. The first match across all documents is returned.
            buildingId = buildingId.ToLower();
            floorId = floorId.ToLower();
            winId = winId.ToLower();

            foreach (var winRevitElementsByLinkedModelId in cachedWindows)
            {
                long linkedModelElementId = winRevitElementsByLinkedModelId.Key;
                List<Element> windowElements = winRevitElementsByLinkedModelId.Value;

                Dictionary<long, Entity> windowSchemaEntitiesMap = null;
                if (linkedModelElementId != -1)
                {
                    windowSchemaEntitiesMap = revitLinkedEntityDal.GetLinkedModelEntities(linkedWindowDS, linkedModelElementId);
                }

                foreach (Element el in windowElements)
                {
                    Entity schemaEntity = null;
                    if (!IsWindowRegistered(el, wrapper.Schema, ref schemaEntity, linkedModelElementId, windowSchemaEntitiesMap))
                        continue;

                    var names = wrapper.WrapName(el, schemaEntity, Helper.EntityType.Window);
                    if (names[0].ToLower() == buildingId && names[1].ToLower() == floorId && names[2].ToLower() == winId)
                        return SelectBy(el, linkedModelElementId, schemaEntity);
                }
            }
            return null;
        }

        public List<Window> SelectWindowsFromCommand(string msg, bool loadTexts = false)
        {
            List<Window> windows = new List<Window>();

            ISelectionFilterDal filter = null;
            Dictionary<long, List<Element>> elementMap = null;
            // In linked mode picks are collected through the link selection filter, otherwise from
            // the host model. Either way the result is grouped by link instance id.
            if (EnableSelectEntitiesOnLinkedModels)
            {
                filter = new LinkedModelWindowSelectionFilter(document);
                elementMap = PickObjectsFromLinkedModel(uiDocument.Selection, filter, msg);
            }
            else
            {
                filter = new WindowSelectionFilter(document);
                elementMap = PickObjectsFromHostModel(uiDocument.Selection, filter, msg);
            }

            // Returns null, not an empty list, when nothing was picked.
            if (elementMap.HasNoElement())
                return null;

            if (EnableSelectEntitiesOnLinkedModels && linkedModelWindowsById == null) //Executed when you are picking a Window before clicking on some entity (Slab, Wall etc) button.
                GetAllRevitWindows(IncludeRegisteredEntitiesOnLinkedModels);

            List<string> concernedWindows = new List<string>();
            foreach (var elementsByLinkedModelElementId in elementMap)
            {
                var linkedModelElementId = elementsByLinkedModelElementId.Key;
                List<Element> elements = elementsByLinkedModelElementId.Value;

                Dictionary<long, Entity> windowSchemaEntitiesMap = null;
                if (EnableSelectEntitiesOnLinkedModels && linkedModelElementId != -1)
                {
                    windowSchemaEntitiesMap = revitLinkedEntityDal.GetLinkedModelEntities(linkedWindowDS, linkedModelElementId);
                }

                foreach (var element in elements)
                {
                    try
                    {
                        Entity schemaEntity = null;
                        if (!IsWindowRegistered(element, wrapper.Schema, ref schemaEntity, linkedModelElementId, windowSchemaEntitiesMap))
                            continue;

                        var window = SelectBy(element, linkedModelElementId, schemaEntity);
                        if (window == null)
                            continue;

                        windows.Add(window);
                    }
                    catch (RegisteredEntityException reException) { concernedWindows.Add(string.IsNullOrWhiteSpace(reException.UniqueId) ? "unnamed window" : reException.UniqueId); }
                    catch (Exception ex) { concernedWindows.Add("unnamed window: " + ex.Message); }
                }
            }


            if (concernedWindows.Count > 0)
                HandleException(new Exception(string.Join(Environment.NewLine, concernedWindows.ToArray())));

            return windows;
        }

        public Window SelectWindowFromCommand(string msg, bool loadTexts = false)
        {
            Reference reference;

            ISelectionFilterDal filter;
            if (EnableSelectEntitiesOnLinkedModels)
            {
                filter = new LinkedModelWindowSelectionFilter(document);
                // A single pick. In linked mode the reference points at a link instance and an
                // element inside that link.
                reference = uiDocument.Selection.PickObject(ObjectType.LinkedElement, (ISelectionFilter)filter, msg);
            }
            else
            {
                filter = new WindowSelectionFilter(document);
                reference = uiDocument.Selection.PickObject(ObjectType.Element, (ISelectionFilter)filter, msg);
            }

            if (reference == null)
                return null;

            string concernedWindow;
            try
            {
                Element element = null;
                long linkedModelElementId = -1;
                Dictionary<long, Entity> windowSchemaEntitiesMap = null;
                if (EnableSelectEntitiesOnLinkedModels)
                {
                    ElementId selectedLinkInstanceId = reference.ElementId;
                    ElementId linkedElementId = reference.LinkedElementId;
                    // Both the link instance id and the linked element id must be valid, or the
                    // pick is ignored and null is returned.
                    if (selectedLinkInstanceId == ElementId.InvalidElementId || reference.LinkedElementId == ElementId.InvalidElementId)
                        return null;

                    if (linkedModelWindowsById == null)
                        GetAllRevitWindows(IncludeRegisteredEntitiesOnLinkedModels);

                    // The element is read from the link's own document, found through the
                    // RevitLinkInstance the user clicked.
                    element = (document.GetElement(selectedLinkInstanceId) as RevitLinkInstance).GetLinkDocument().GetElement(linkedElementId);
                    linkedModelElementId = RevitBaseDal.RevitVersionHandler.GetElementIdAsLongValue(selectedLinkInstanceId);
                    windowSchemaEntitiesMap = revitLinkedEntityDal.GetLinkedModelEntities(linkedWindowDS, linkedModelElementId);
                }
                else
                {
                    element = document.GetElement(reference.ElementId);
                }

                if (element == null)
                    return null;

                Entity schemaEntity = null;
                if (!IsWindowRegistered(element, wrapper.Schema, ref schemaEntity, linkedModelElementId, windowSchemaEntitiesMap))
                    return null;

                return SelectBy(element, linkedModelElementId, schemaEntity);
            }
            catch (RegisteredEntityException reException) { concernedWindow = string.IsNullOrWhiteSpace(reException.UniqueId) ? "unnamed window" : reException.UniqueId; }
            catch (Exception ex) { concernedWindow = "unnamed window: " + ex.Message; }

            // Any failure is reported as one message, and null is returned.
            if (!string.IsNullOrWhiteSpace(concernedWindow))
                HandleException(new Exception(concernedWindow));

            return null;
        }

        public Window SelectLucky()
        {
            // Returns the first registered window found. If the cache is empty, only the first
            // FamilyInstance of the Windows category in the host document is tried, under key -1,
            // and the cache itself is not filled.
            var cachedWindows = RevitBaseDal.cachedAllWindows;
            if (cachedWindows.HasNoElement())
            {
                var anyFIElement = new FilteredElementCollector(document).OfCategory(BuiltInCategory.OST_Windows).Where(x => x is FamilyInstance).FirstOrDefault();
                if (anyFIElement == null)
                    return null;
                cachedWindows = new Dictionary<long, List<Element>> { { -1, new List<Element> { anyFIElement } } };
            }

            if (cachedWindows.HasNoElement())
                return null;

            if (wrapper.Schema == null)
                return null;

            foreach (var winRevitElementsByLinkedModelId in cachedWindows)
            {
                long linkedModelElementId = winRevitElementsByLinkedModelId.Key;
                List<Element> windowElements = winRevitElementsByLinkedModelId.Value;

                Dictionary<long, Entity> windowSchemaEntitiesMap = null;
                if (linkedModelElementId != -1)
                {
                    windowSchemaEntitiesMap = revitLinkedEntityDal.GetLinkedModelEntities(linkedWindowDS, linkedModelElementId);
                }

                foreach (Element el in windowElements)
                {
                    Entity schemaEntity = null;
                    if (!IsWindowRegistered(el, wrapper.Schema, ref schemaEntity, linkedModelElementId, windowSchemaEntitiesMap))
                        continue;

                    var win = SelectBy(el, linkedModelElementId, schemaEntity);
                    if (win != null)
                        return win;
                }
            }
            return null;
        }

        public List<Window> SelectWindowsBy(string buildingId, string floorId, string winId, IConnectionDal conn)
        {
            List<Window> retVal = new List<Window>();
            buildingId = buildingId.ToLower();
            floorId = floorId.ToLower();
            winId = winId.ToLower();

            // "-1" acts as a wildcard for each part. With all three wildcards and links included,
            // the cache is cleared so it is rebuilt with fresh elements.
            if (IncludeRegisteredEntitiesOnLinkedModels && buildingId == "-1" && floorId == "-1" && winId == "-1")
                RevitBaseDal.cachedAllWindows = null;

            var cachedWindows = GetAllRevitWindows(IncludeRegisteredEntitiesOnLinkedModels);
            // Returns null, not an empty list, when there are no cached windows or no schema.
            if (cachedWindows.HasNoElement() || wrapper.Schema == null)
                return null;

            List<string> concernedWindows = new List<string>();
            foreach (var winRevitElementsByLinkedModelId in cachedWindows)
            {
                long linkedModelElementId = winRevitElementsByLinkedModelId.Key;
                List<Element> windowElements = winRevitElementsByLinkedModelId.Value;

                Dictionary<long, Entity> windowSchemaEntitiesMap = null;
                if (linkedModelElementId != -1)
                {
                    windowSchemaEntitiesMap = revitLinkedEntityDal.GetLinkedModelEntities(linkedWindowDS, linkedModelElementId);
                }

                foreach (Element el in windowElements)
                {
                    Entity schemaEntity = null;
                    if (!IsWindowRegistered(el, wrapper.Schema, ref schemaEntity, linkedModelElementId, windowSchemaEntitiesMap))
                        continue;

                    bool canProcess = false;
                    if (!(buildingId == "-1" && floorId == "-1" && winId == "-1"))
                    {
                        // Each part must either be the wildcard or equal the window's name part,
                        // ignoring case. For example, ("b1","-1","-1") keeps every window in
                        // building B1.
                        string[] names = wrapper.WrapName(el, schemaEntity, Helper.EntityType.Window);
                        if (buildingId == "-1" || buildingId == names[0].ToLower())
                            if (floorId == "-1" || floorId == names[1].ToLower())
                                if (winId == "-1" || winId == names[2].ToLower())
                                    canProcess = true;
                    }
                    else
                        canProcess = true;

                    if (canProcess)
                    {
                        try
                        {
                            Window w = SelectBy(el, linkedModelElementId, schemaEntity);
                            if (w != null)
                                retVal.Add(w);
                        }
                        catch (RegisteredEntityException reException) { concernedWindows.Add(string.IsNullOrWhiteSpace(reException.UniqueId) ? "unnamed window" : reException.UniqueId); }
                        catch (Exception ex) { concernedWindows.Add("unnamed window: " + ex.Message); }
                    }
                }
            }

            if (concernedWindows.Count > 0)
                HandleException(new Exception(string.Join(Environment.NewLine, concernedWindows.ToArray())));

            return retVal;
        }

        public void Update(Window w, IConnectionDal conn = null)
        {
            ElementId elementId = RevitHelper.ReloadId(w.Id);

            Element element = GetWindowElement(elementId, w.LinkedModelId);

            if (element == null)
                return;

            // Offsets are recomputed from the face only when the window asks for it. Otherwise the
            // values already on w are written as they are.
            if (w.RecalculateOffsets)
            {
                RevitWindowHelper.calculateOffsets = true;
                Transform linkTransform = GetLinkedModelTransform(element, w.LinkedModelId);
                Dictionary<string, double> props = (Dictionary<string, double>)wrapper.WrapFace(element, linkTransform).Tag;
                w.VSCOffset = props["vscOffset"];
                w.ADFOffset = props["adfOffset"];
                w.SunOffset = w.SEOffset = props["apshOffset"];
            }

            string winMark = RevitParamHelper.GetBuiltInParameterValue<string>(element, BuiltInParameter.ALL_MODEL_MARK, "");
            if (!string.IsNullOrWhiteSpace(winMark))
                w.Name = winMark;

            Dictionary<long, Entity> windowSchemaEntitiesMap = null;
            if (w.IsFromLinkedModel)
            {
                windowSchemaEntitiesMap = revitLinkedEntityDal.GetLinkedModelEntities(linkedWindowDS, w.LinkedModelId);
            }
            // The entity comes from the element for host windows, or from the link's entity map
            // for linked ones. It is written from w and stored back in the same place it came
            // from.
            Entity schemaEntity = GetComputableEntitySchemaEntity(element, wrapper.Schema, winSchemaGuid, w.LinkedModelId, windowSchemaEntitiesMap);

            wrapper.Write(w, element, schemaEntity);

            if (w.IsFromLinkedModel)
            {
                long elementIdLong = RevitBaseDal.RevitVersionHandler.GetElementIdAsLongValue(elementId);
                revitLinkedEntityDal.UpdateLinkedModelEntity(linkedWindowDS, w.LinkedModelId, schemaEntity, elementIdLong);
            }
            else
                element.SetEntity(schemaEntity);

            // OverrideFloorName is a one-shot flag. When set, FloorName is kept for this update
            // and the flag is cleared. Otherwise FloorName is refreshed from the element's level.
            if (w.OverrideFloorName)
                w.OverrideFloorName = false;
            else
                w.FloorName = RevitWindowHelper.GetWindowLevelName(element);

            EntityArgs.Type = "LABEL";
            OnEntityUpdated(w, EntityArgs);
        }

        public ID[] GetPreSelected()
        {
            return GetPreSelectedEntities(FilterType.Window);
        }

        public void WriteResult(Window win, Helper.CalculationType calcType, Helper.Regulations regulation)
        {
            WriteResults(new List<Window> { win }, calcType, regulation, false);
        }

        public bool SpinWindows(List<Window> wins)
        {
            throw new NotImplementedException();
        }

        public void WriteResults(List<Window> wins, Helper.CalculationType calcType, Helper.Regulations regulation, bool notifyEntityUpdated)
        {
            try
            {
                // Entity maps are loaded once per link in linkedModelWindowsById. Windows whose
                // LinkedModelId is not there fall back to a lookup for each window.
                Dictionary<long, Dictionary<long, Entity>> windowsSchemaEntitiesMapByLinkedModelId = new Dictionary<long, Dictionary<long, Entity>>();
                foreach (var item in linkedModelWindowsById)
                    windowsSchemaEntitiesMapByLinkedModelId[item.Key] = revitLinkedEntityDal.GetLinkedModelEntities(linkedWindowDS, item.Key);

                foreach (Window w in wins)
                {
                    try
                    {
                        Dictionary<long, Entity> windowSchemaEntitiesMap = null;
                        if (windowsSchemaEntitiesMapByLinkedModelId.ContainsKey(w.LinkedModelId))
                            windowSchemaEntitiesMap = windowsSchemaEntitiesMapByLinkedModelId[w.LinkedModelId];
                        else
                            windowSchemaEntitiesMap = revitLinkedEntityDal.GetLinkedModelEntities(linkedWindowDS, w.LinkedModelId);
                        // A failure for one window is reported and the loop moves on, so the
                        // remaining windows still get their results.
                        WriteResult(w, calcType, regulation, windowSchemaEntitiesMap);
                    }
                    catch (Exception exception) { HandleException(exception); }
                }

                // A single update event covers the whole list, carrying the entity type and the
                // calculation type as its method.
                if (notifyEntityUpdated)
                {
                    EntityArgs.Type = Helper.EntityType.Window.ToString();
                    EntityArgs.Method = calcType.ToString();
                    OnEntityUpdated(wins, EntityArgs);
                }
            }
            catch (Exception exception) { HandleException(exception); }
        }

        private void WriteResult(Window win, Helper.CalculationType calcType, Helper.Regulations regulation, Dictionary<long, Entity> entitiesMap)
        {
            // Uses the face's id rather than the window's id. If either the element or its entity
            // is missing, the method returns without writing.
            ElementId elementId = RevitHelper.ReloadId(win.Face.Id);

            Element element = GetWindowElement(elementId, win.LinkedModelId);
            if (element == null)
                return;

            Entity entity = GetComputableEntitySchemaEntity(element, wrapper.Schema, winSchemaGuid, win.LinkedModelId, entitiesMap);

            if (entity == null)
                return;

            wrapper.WriteResults(win, entity, calcType, regulation);

            if (win.IsFromLinkedModel)
            {
                long elementIdLong = RevitBaseDal.RevitVersionHandler.GetElementIdAsLongValue(element.Id);
                revitLinkedEntityDal.UpdateLinkedModelEntity(linkedWindowDS, win.LinkedModelId, entity, elementIdLong);
            }
            else
                element.SetEntity(entity);
        }

        /// <summary>
        /// Selects the distinct list of Window Names .
        /// </summary>
        /// <param name="buildingId">The building to filter the Window Names </param>
        /// <param name="floorId">The floor to filter the Window Names </param>
        /// <param name="winId">The window to filter the Window Names </param>
        /// <returns>The distinct list of Window Names </returns>
        public HashSet<string> SelectNamesBy(string buildingId, string floorId, string winId)
        {
            // The names are kept in a case-insensitive set in the form building_floor_window. For
            // example, parts B1, L2 and W3 give "B1_L2_W3", and "b1_l2_w3" would count as the same
            // name.
            HashSet<string> uniqueNamesList = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var cachedWindows = GetAllRevitWindows(IncludeRegisteredEntitiesOnLinkedModels);
            if (cachedWindows.HasNoElement() || wrapper.Schema == null)
                return uniqueNamesList;

            buildingId = buildingId.ToLower();
            floorId = floorId.ToLower();
            winId = winId.ToLower();

            foreach (var winRevitElementsByLinkedModelId in cachedWindows)
            {
                long linkedModelElementId = winRevitElementsByLinkedModelId.Key;
                List<Element> windowElements = winRevitElementsByLinkedModelId.Value;

                Dictionary<long, Entity> windowSchemaEntitiesMap = null;
                if (linkedModelElementId != -1)
                {
                    windowSchemaEntitiesMap = revitLinkedEntityDal.GetLinkedModelEntities(linkedWindowDS, linkedModelElementId);
                }

                foreach (Element el in windowElements)
                {
                    try
                    {
                        Entity schemaEntity = null;
                        if (!IsWindowRegistered(el, wrapper.Schema, ref schemaEntity, linkedModelElementId, windowSchemaEntitiesMap))
                            continue;

                        bool canProcess = false;
                        string[] names = wrapper.WrapName(el, schemaEntity, Helper.EntityType.Window);

                        if (buildingId == "-1" || buildingId == names[0].ToLower())
                            if (floorId == "-1" || floorId == names[1].ToLower())
                                if (winId == "-1" || winId == names[2].ToLower())
                                    canProcess = true;
                        if (!canProcess)
                            continue;

                        uniqueNamesList.Add(string.Format("{0}_{1}_{2}", names[0], names[1], names[2]));
                    }
                    catch (Exception) { } //catch any unregistered ex
                }
            }
            return uniqueNamesList;
        }

        public override ID[] GetAllEntities(string layerName)
        {
            // For the layer "windows", registered elements are skipped so only unregistered ones
            // are returned. For any other layer name, every cached window is returned.
            bool foundRegisteredWindows = layerName == "windows";

            List<ID> ids = new List<ID>();
            // The cache is cleared first so the list reflects the current model.
            RevitBaseDal.cachedAllWindows = null;

            Schema schema = RevitSchemaHelper.CreateSchema("WINDOW", winSchemaGuid);
            var allWindows = GetAllRevitWindows(IncludeRegisteredEntitiesOnLinkedModels);
            foreach (var elementByLinkedModelId in allWindows)
            {
                var linkedModelElementId = elementByLinkedModelId.Key;
                var elements = elementByLinkedModelId.Value;

                Dictionary<long, Entity> entityMap = null;
                if (linkedModelElementId != -1)
                {
                    entityMap = revitLinkedEntityDal.GetLinkedModelEntities(linkedWindowDS, linkedModelElementId);
                }

                foreach (var windowElement in elements)
                {
                    Entity schemaEntity = null;
                    if (IsWindowRegistered(windowElement, schema, ref schemaEntity, linkedModelElementId, entityMap) && foundRegisteredWindows)
                        continue; //Don't create base entity if you're looking for all registered ones and we already have it.

                    // Each entry gets a new Window filled from the element: floor, Mark or prefix
                    // name, category description, design option, and phase name in FamilyName.
                    ID id = WrapEntity.WrapId(windowElement.Id);
                    Window w = new Window();
                    SetLinkedModelInfo(windowElement, linkedModelElementId, w);
                    w.FloorName = RevitWindowHelper.GetWindowLevelName(windowElement);
                    w.Name = RevitParamHelper.GetBuiltInParameterValue<string>(windowElement, BuiltInParameter.ALL_MODEL_MARK, "");
                    if (string.IsNullOrWhiteSpace(w.Name))
                    {
                        w.Name = RevitWindowHelper.GetUnMarkedWindowNamePrefix(windowElement);
                        // WindowAttribute is set only when the name is the generated prefix
                        // because no Mark exists.
                        w.WindowAttribute = true;
                    }
                    w.Description = GetWindowCategory(windowElement as FamilyInstance);
                    w.DesignOptionName = WrapEntity.GetDesignOptionName(windowElement.DesignOption);
                    w.FamilyName = GetWindowPhaseName(windowElement, linkedModelElementId);

                    id.NativeObject = w;
                    ids.Add(id);
                }
            }

            return ids.ToArray();
        }

        public override ID[] GetPickedEntities(string msg, FilterType filterType, HashSet<string> exclusionTypes)
        {
            ISelectionFilterDal filter = null;
            Dictionary<long, List<Element>> elementMap = null;
            // Only picked elements that are not yet registered are returned. Registered ones are
            // left for the select methods.
            Schema schema = RevitSchemaHelper.CreateSchema("WINDOW", winSchemaGuid);

            if (EnableSelectEntitiesOnLinkedModels)
            {
                filter = new LinkedModelWindowSelectionFilter(document);
                elementMap = PickObjectsFromLinkedModel(uiDocument.Selection, filter, msg);
            }
            else
            {
                filter = CreateSelectionFilterDalInstance(filterType, exclusionTypes);
                elementMap = PickObjectsFromHostModel(uiDocument.Selection, filter, msg);
            }

            if (elementMap.HasNoElement())
                return null;

            List<ID> ids = new List<ID>();
            foreach (var item in elementMap)
            {
                var linkedModelElementId = item.Key;

                Dictionary<long, Entity> entitiesMap = null;
                if (EnableSelectEntitiesOnLinkedModels && linkedModelElementId != -1)
                {
                    entitiesMap = revitLinkedEntityDal.GetLinkedModelEntities(linkedWindowDS, linkedModelElementId);
                }

                foreach (Element windowElement in item.Value)
                {
                    ID id = WrapEntity.WrapId(windowElement.Id);
                    if (id == null)
                        continue;

                    Entity schemaEntity = null;
                    if (IsWindowRegistered(windowElement, schema, ref schemaEntity, linkedModelElementId, entitiesMap))
                        continue; //leave registered ones for select.

                    Window w = new Window();
                    // Makes sure the link's windows are in the linked cache. If the cache is empty
                    // it is rebuilt entirely, and if only this link is missing, just that link is
                    // added.
                    if (EnableSelectEntitiesOnLinkedModels && linkedModelElementId != -1)
                    {
                        if (linkedModelWindowsById.HasNoElement())
                        {
                            RevitBaseDal.cachedAllWindows = null;
                            GetAllRevitWindows(true);
                        }
                        else if (!linkedModelWindowsById.ContainsKey(linkedModelElementId))
                            AddLinkInstanceWindowsToCache(linkedModelElementId);
                    }

                    SetLinkedModelInfo(windowElement, linkedModelElementId, w);
                    w.FloorName = RevitWindowHelper.GetWindowLevelName(windowElement);
                    w.Name = RevitParamHelper.GetBuiltInParameterValue<string>(windowElement, BuiltInParameter.ALL_MODEL_MARK, "");
                    if (string.IsNullOrWhiteSpace(w.Name))
                    {
                        w.Name = RevitWindowHelper.GetUnMarkedWindowNamePrefix(windowElement);
                        w.WindowAttribute = true;
                    }
                    w.Description = GetWindowCategory(windowElement as FamilyInstance);
                    w.DesignOptionName = WrapEntity.GetDesignOptionName(windowElement.DesignOption);
                    w.FamilyName = GetWindowPhaseName(windowElement, linkedModelElementId);

                    id.NativeObject = w;
                    ids.Add(id);
                }
            }

            return ids.ToArray();
        }

        public Dictionary<long, List<Element>> GetAllRevitWindows(bool getWindowsFromLinks)
        {
            // The cache is reused unless reading some element's Id throws, which marks an element
            // that is no longer valid. When reused, getWindowsFromLinks is not checked again.
            if (RevitBaseDal.cachedAllWindows.HasElement())
            {
                bool invalidElementsFound = false;
                foreach (var windowsIdPairList in RevitBaseDal.cachedAllWindows)
                {
                    foreach (var windowElement in windowsIdPairList.Value)
                    {
                        try //an exception may be thrown if the element is no more a valid element
                        {
                            if (windowElement.Id != null)
                                continue;
                        }
                        catch (Exception)
                        {
                            invalidElementsFound = true;
                            break;
                        }
                    }
                    if (invalidElementsFound)
                        break;
                }

                if (!invalidElementsFound)
                    return RevitBaseDal.cachedAllWindows;
            }

            // All three static caches are replaced together, and the host document is added first
            // under the invalid-id key.
            RevitBaseDal.cachedAllWindows = new Dictionary<long, List<Element>>();
            RevitBaseDal.cachedNestedChildWindowIds = new Dictionary<long, List<long>>();
            RevitBaseDal.linkedModelWindowsById = new Dictionary<long, LinkedModelInfo>();
            AddWindowsToCache(document, ElementId.InvalidElementId);

            if (getWindowsFromLinks)
            {
                // Each link instance with a loaded document is added under its own instance id.
                // Links whose document is not loaded are skipped.
                using (FilteredElementCollector linkElementCollector = new FilteredElementCollector(document).OfCategory(BuiltInCategory.OST_RvtLinks).WhereElementIsNotElementType())
                {
                    foreach (RevitLinkInstance instance in linkElementCollector.ToElements())
                    {
                        Document d = instance.GetLinkDocument();
                        if (d != null)
                        {
                            AddWindowsToCache(d, instance.Id);
                        }
                    }
                }
            }

            // Nested child instances are removed from each document's list, so a window is listed
            // only through its top-level host instance.
            if (RevitBaseDal.cachedNestedChildWindowIds.HasElement())
            {
                foreach (var item in RevitBaseDal.cachedAllWindows)
                {
                    var cachedNestedChildWindowIdsCurrentDoc = RevitBaseDal.cachedNestedChildWindowIds[item.Key];
                    if (cachedNestedChildWindowIdsCurrentDoc.HasElement())
                    {
                        item.Value.RemoveAll(e => cachedNestedChildWindowIdsCurrentDoc.Contains(RevitBaseDal.RevitVersionHandler.GetElementIdAsLongValue(e.Id)));
                    }
                }
            }

            return RevitBaseDal.cachedAllWindows;
        }

        public override List<string> GetAllNamesFromEntities()
        {
            // Schema.Lookup does not create the schema. With no schema, no window can be
            // registered, so an empty list is returned.
            Schema schema = Schema.Lookup(winSchemaGuid);
            HashSet<string> names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            if (schema == null)
                return names.ToList();

            WrapEntity w = new WrapWindow(document, winSchemaGuid);
            var allWindows = GetAllRevitWindows(IncludeRegisteredEntitiesOnLinkedModels);
            foreach (var winDataPerLinkedModel in allWindows)
            {
                var linkedModelElementId = winDataPerLinkedModel.Key;
                List<Element> windowElements = winDataPerLinkedModel.Value;

                Dictionary<long, Entity> entityMap = null;
                if (linkedModelElementId != -1)
                {
                    entityMap = revitLinkedEntityDal.GetLinkedModelEntities(linkedWindowDS, linkedModelElementId);
                }

                foreach (Element windowElement in windowElements)
                {
                    try
                    {
                        Entity schemaEntity = null;
                        if (!IsWindowRegistered(windowElement, w.Schema, ref schemaEntity, linkedModelElementId, entityMap))
                            continue;

                        string name = w.WrapEntityName(windowElement, schemaEntity, Helper.EntityType.Window);
                        if (string.IsNullOrWhiteSpace(name))
                            continue;

                        names.Add(name);
                    }
                    catch { } //Don't throw unregistered ex
                }
            }
            // The case-insensitive set removes duplicate names before they are sorted by the
            // alphanumeric rule.
            return Helper.SortByAlphaNumericRule(names);
        }
        public bool IsWindowRegistered(Element element, Schema schema, ref Entity schemaEntity, long linkedModelElementId, Dictionary<long, Entity> entitiesMap)
        {
            // Host elements carry their entity, found through HasSchema. Linked elements are found
            // in the link's map by their own element id. On false, schemaEntity is only changed if
            // HasSchema changes it.
            long intId = RevitBaseDal.RevitVersionHandler.GetElementIdAsLongValue(element.Id);
            if (linkedModelElementId == -1)
            {
                if (HasSchema(element, winSchemaGuid, ref schemaEntity, schema))
                    return true;
            }
            else if (entitiesMap.HasElement() && entitiesMap.ContainsKey(intId))
            {
                schemaEntity = entitiesMap[intId];
                return true;
            }
            return false;
        }
        public Element GetWindowElement(ElementId elementId, long linkedModelElementId)
        {
            // As for rooms: the linked windows' cache emptied by a view of another document is filled again.
            if (linkedModelElementId != -1 && linkedModelWindowsById.HasNoElement())
                GetAllRevitWindows(true);
            // Resolution is handed to the base with the linked-window cache, so linked ids are
            // looked up in their link's document.
            return GetComputableEntityElement(elementId, linkedModelElementId, linkedModelWindowsById);
        }

        private void AddWindowsToCache(Document elementDocument, ElementId documentElementId)
        {
            try
            {
                LinkedModelInfo linkedModelInfo = null;
                // The document's key is its instance id as a long. Any earlier lists under that
                // key are replaced with empty ones.
                long elementIdLong = RevitBaseDal.RevitVersionHandler.GetElementIdAsLongValue(documentElementId);
                RevitBaseDal.cachedAllWindows[elementIdLong] = new List<Element>();
                RevitBaseDal.cachedNestedChildWindowIds[elementIdLong] = new List<long>();

                if (documentElementId != ElementId.InvalidElementId)
                {
                    string docTitle = elementDocument.Title;
                    // For example, the title "Tower.rvt" becomes "Tower", and titles without that
                    // ending are kept as they are.
                    if (docTitle.ToLower().EndsWith(".rvt"))
                        docTitle = Path.GetFileNameWithoutExtension(docTitle);
                    linkedModelInfo = new LinkedModelInfo()
                    {
                        FileName = docTitle,
                        ElementId = elementIdLong,
                        Document = elementDocument,
                        ModelElementInHost = document.GetElement(documentElementId)
                    };
                    linkedModelInfo.Mark = RevitParamHelper.GetBuiltInParameterValue<string>(linkedModelInfo.ModelElementInHost, BuiltInParameter.ALL_MODEL_MARK, "");
                }

                // Candidates come from four categories. Elements that are not family instances, or
                // that have no category, are skipped.
                ElementMulticategoryFilter multipleCategoryFilter = new ElementMulticategoryFilter(new List<BuiltInCategory>() { BuiltInCategory.OST_Windows, BuiltInCategory.OST_Doors, BuiltInCategory.OST_CurtainWallPanels, BuiltInCategory.OST_GenericModel });
                FilteredElementCollector winPanels = new FilteredElementCollector(elementDocument).WhereElementIsNotElementType().WherePasses(multipleCategoryFilter);
                long curtainPanelCategoryId = (long)BuiltInCategory.OST_CurtainWallPanels;

                foreach (Element ele in winPanels)
                {
                    FamilyInstance instance = ele as FamilyInstance;

                    if (instance == null || ele.Category == null || ele.Category.Id == null)
                        continue;

                    // Non-panel instances need glazing somewhere in their nested families. Their
                    // nested FamilyInstances are recorded as children, and an instance already
                    // recorded as a child is not added. Children met before their parent are
                    // removed later.
                    if (RevitBaseDal.RevitVersionHandler.GetElementIdAsLongValue(ele.Category.Id) != curtainPanelCategoryId)
                    {
                        if (RevitHelper.IsGlazingPresentRecursive(instance, elementDocument))
                        {
                            var allDependentElements = ele.GetDependentElements(windowElementFilter);
                            long currentCurtainPanelId = RevitBaseDal.RevitVersionHandler.GetElementIdAsLongValue(ele.Id);
                            foreach (ElementId depElementId in allDependentElements)
                            {
                                long depElementIdLong = RevitBaseDal.RevitVersionHandler.GetElementIdAsLongValue(depElementId);
                                if (depElementIdLong != currentCurtainPanelId)
                                    RevitBaseDal.cachedNestedChildWindowIds[elementIdLong].Add(depElementIdLong);
                            }

                            if (!RevitBaseDal.cachedNestedChildWindowIds[elementIdLong].Contains(currentCurtainPanelId))
                            {
                                RevitBaseDal.cachedAllWindows[elementIdLong].Add(ele);
                                if (linkedModelInfo != null)
                                    linkedModelInfo.LinkedEntities.Add(currentCurtainPanelId);
                            }
                        }
                    }
                    else if (RevitHelper.IsGlazingPresent(instance, elementDocument))
                    {
                        RevitBaseDal.cachedAllWindows[elementIdLong].Add(ele);
                        long eleId = RevitBaseDal.RevitVersionHandler.GetElementIdAsLongValue(ele.Id);
                        if (linkedModelInfo != null)
                            linkedModelInfo.LinkedEntities.Add(eleId);
                    }
                }

                if (linkedModelInfo != null)
                    RevitBaseDal.linkedModelWindowsById[elementIdLong] = linkedModelInfo;
            }
            catch (Exception ex)
            {
                // Errors are logged, and any lists already filled for this document stay in the
                // cache.
                Helper.Logger.Log(ex, "Error occurred on AddWindowsToCache");
            }
        }

        private void AddLinkInstanceWindowsToCache(long linkedModelElementId)
        {
            try
            {
                // Only the link instance with the matching id is added. The nested-child removal
                // then runs again over every cached document.
                using (FilteredElementCollector linkElementCollector = new FilteredElementCollector(document).OfCategory(BuiltInCategory.OST_RvtLinks).WhereElementIsNotElementType())
                {
                    foreach (RevitLinkInstance instance in linkElementCollector.ToElements())
                    {
                        Document d = instance.GetLinkDocument();
                        if (d != null)
                        {
                            if (RevitBaseDal.RevitVersionHandler.GetElementIdAsLongValue(instance.Id) != linkedModelElementId)
                                continue;

                            AddWindowsToCache(d, instance.Id);
                            if (RevitBaseDal.cachedNestedChildWindowIds.HasNoElement())
                                break;
                            foreach (var item in RevitBaseDal.cachedAllWindows)
                            {
                                var cachedNestedChildWindowIdsCurrentDoc = RevitBaseDal.cachedNestedChildWindowIds[item.Key];
                                if (cachedNestedChildWindowIdsCurrentDoc.HasElement())
                                {
                                    item.Value.RemoveAll(e => cachedNestedChildWindowIdsCurrentDoc.Contains(RevitBaseDal.RevitVersionHandler.GetElementIdAsLongValue(e.Id)));
                                }
                            }

                            break;
                        }
                    }
                }
            }
            catch { }
        }

        private string GetWindowCategory(FamilyInstance winInstance)
        {
            if (winInstance == null || winInstance.Category == null)
                return "Unknown";

            // Built once per DAL instance, the first time a category name is needed.
            if (categoriesById == null)
            {
                categoriesById = new Dictionary<long, string>
                {
                    { (long)BuiltInCategory.OST_Windows, "Window" },
                    { (long)BuiltInCategory.OST_Doors, "Door" },
                    { (long)BuiltInCategory.OST_CurtainWallPanels, "Curtain Panel" },
                    { (long)BuiltInCategory.OST_GenericModel, "Generic Model" }
                };
            }

            // A roof host takes priority, so a window in a roof reads "Roof Light" whatever its
            // category.
            if (winInstance.Host is RoofBase)
                return "Roof Light";

            long catId = RevitBaseDal.RevitVersionHandler.GetElementIdAsLongValue(winInstance.Category.Id);
            if (categoriesById.ContainsKey(catId))
                return categoriesById[catId];

            return "Unknown";
        }

        private string GetWindowPhaseName(Element winElement, long linkedModelElementId)
        {
            if (winElement == null || winElement.Id == ElementId.InvalidElementId)
                return "None";

            Phase phase = null;
            if (winElement.CreatedPhaseId != ElementId.InvalidElementId)
            {
                // For a linked window, the phase is read from the link's document only if the
                // element is listed in that link's entities. Otherwise, for that link, the result
                // is "None".
                long winDesignOptionId = RevitBaseDal.RevitVersionHandler.GetElementIdAsLongValue(winElement.Id);
                if (linkedModelWindowsById.HasElement() && linkedModelWindowsById.ContainsKey(linkedModelElementId))
                {
                    var linkedModelInfo = linkedModelWindowsById[linkedModelElementId];
                    if (linkedModelInfo.LinkedEntities.Contains(winDesignOptionId))
                        phase = linkedModelInfo.Document.GetElement(winElement.CreatedPhaseId) as Phase;
                }
                else
                    phase = document.GetElement(winElement.CreatedPhaseId) as Phase;
            }
            if (phase == null)
                return "None";

            return phase.Name;
        }
    }
}

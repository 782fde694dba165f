/*
 * Derives geometric data for Revit rooms: heights found by casting a ray upward from the room's
 * location, the room solid's surface area and its downward-facing face, boundary point loops
 * raised by the room's base offset, an offset copy of a face, level names, and which room a window
 * opening belongs to. Point loops are returned as dictionaries keyed "Outer", then "Inner1",
 * "Inner2" and so on, the shape that GetRoomFaceVertices and GetOffsetFace share. Each loop drops
 * the last tessellated point of every curve so that points shared by consecutive curves are not
 * repeated. Most methods report failure with a value rather than an exception: -1, 0, null, false
 * or "NotPlaced".
 */
using System;
using System.Collections.Generic;

using BridaNex;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

using DrasaVan.DataAccessLayer.Framework;
using ZallaRia.DataAccessLayer.Wrapper;

using Face = Autodesk.Revit.DB.Face;
using Room = Autodesk.Revit.DB.Architecture.Room;
using Curve = Autodesk.Revit.DB.Curve;

namespace ZallaRia.DataAccessLayer
{
    /// <summary>
    /// Holds only static methods and no fields, so no state is shared between calls.
    /// </summary>
    static class RevitRoomHelper
    {
        /// <summary>
        /// Casts a ray straight up from the room's location point and returns the distance to the
        /// first face of the given category, in metres. When nothing is hit it falls back in a
        /// chain: ceilings, then floors, then roofs, so a ceiling query can return the height of a
        /// floor or roof above. Returns 0 when the chain ends without a hit, which is also the
        /// result for a roof query or any other category that misses. Returns -1 when any step
        /// throws, for example when the room's Location is not a LocationPoint.
        /// </summary>
        public static double GetRoomCeilingHeightIntersect(Document doc, Room revitRoom, BuiltInCategory category)
        {
            try
            {
                double distanceAbove = 0.001;
                LocationPoint locationPt = revitRoom.Location as LocationPoint;
                XYZ Z = XYZ.BasisZ;

                XYZ pointOfint = locationPt.Point;
                // Worked example: a location Z of 10 ft with a BaseOffset of 0.5 ft starts the ray
                // at Z 10.5 ft.
                if (revitRoom.BaseOffset!=0) //Making sure it is not uinsg outdated room height
                {
                    pointOfint = new XYZ(pointOfint.X, pointOfint.Y, pointOfint.Z + revitRoom.BaseOffset);
                }

                ReferenceWithContext rwc = RevitHelper.GetFirstElementFromPoint(doc,
                    pointOfint, Z, category, FindReferenceTarget.Face, distanceAbove);

                // Proximity is the hit distance in Revit's internal feet, and it passes through
                // Helper.FootToMeter before it is returned.
                if(rwc!=null)
                    return Helper.FootToMeter(rwc.Proximity);

                // The recursion is at most three calls deep, because a roof query that misses
                // reaches the return 0 below.
                if (category == BuiltInCategory.OST_Ceilings)
                    return GetRoomCeilingHeightIntersect(doc, revitRoom, BuiltInCategory.OST_Floors);
                else if (category == BuiltInCategory.OST_Floors)
                    return GetRoomCeilingHeightIntersect(doc, revitRoom, BuiltInCategory.OST_Roofs);
                return 0;
            }
            catch(Exception)
            {
                //Error intersectring floor to celing
                return -1;
            }
        }

        /// <summary>
        /// Returns the SurfaceArea of the first Solid in the room's geometry, in internal square
        /// feet with no conversion. Returns -1 when the room is null or its geometry holds no
        /// Solid.
        /// </summary>
        public static double GetRoomSurfaceArea(Room revitRoom)
        {
            double area = -1;
            if (revitRoom != null)
            {
                Options opt = new Options();
                opt.ComputeReferences = true;
                // Only the first Solid counts; any later solids are never looked at.
                foreach (GeometryObject go in revitRoom.get_Geometry(opt))
                {
                    if (go is Solid roomSolid)
                    {
                        return roomSolid.SurfaceArea;
                    }
                }
            }
            return area;
        }

        /// <summary>
        /// Scans every Solid in the room geometry for a face whose normal points straight down,
        /// with X and Y within Entity.Tolerance of zero and negative Z, and returns the first
        /// match. Returns null when the room is null or no face matches.
        /// </summary>
        public static Face GetRoomFace(Room revitRoom)
        {
            if (revitRoom != null)
            {
                Options opt = new Options();
                opt.ComputeReferences = true;
                foreach (GeometryObject go in revitRoom.get_Geometry(opt))
                {
                    if (go is Solid roomSolid)
                    {
                        foreach (Face rface in roomSolid.Faces)
                        {
                            // The normal is sampled only at parameter (0.5, 0.5), so a curved face
                            // is judged by that single point.
                            XYZ n = rface.ComputeNormal(new UV(0.5, 0.5));
                            if (Math.Abs(n.X) < Entity.Tolerance && Math.Abs(n.Y) < Entity.Tolerance && n.Z < 0)
                            {
                                return rface;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Offsets the face's first outer loop and each inner loop by the absolute offset with
        /// CurveLoop.CreateViaOffset about the Z axis. It returns the resulting vertex loops, keyed
        /// as in GetRoomFaceVertices, together with a tessellated face built from them; that face
        /// is built when returnRevitFace is true or when any offset outer curve is 0.5 ft or
        /// shorter. If that path throws, the method retries with the wrapper Face.Offset2D and
        /// shortCurveTolerance, where the face is built only on request. The face is null when it
        /// is not built or when every attempt fails, and the dictionary can then be empty or partly
        /// filled.
        /// </summary>
        public static Tuple<Face, Dictionary<string, List<XYZ>>> GetOffsetFace(Face rface, double offset, double shortCurveTolerance, bool returnRevitFace, string roomName)
        {
            Face outFace = null;
            IList<IList<XYZ>> faceLoops = new List<IList<XYZ>>();
            Dictionary<string, List<XYZ>> cleanedXYZList = new Dictionary<string, List<XYZ>>();

            // The sign is dropped, so -0.3 and 0.3 produce the same first-path result.
            offset = Math.Abs(offset);
            bool hasCurveLessThanHalfMetres = false;
            // Only curves of the offset outer loop are compared against this limit; inner-loop
            // curves never set the flag.
            double curveLimit = 0.5;//In Feet; about 152 mm
            try
            {
                // Only the first entry of outerLoops is offset. An empty list throws here and
                // sends the call to the fallback below.
                RevitHelper.GetFaceLoops(rface, out List<CurveLoop> outerLoops, out List<CurveLoop> innerLoops,
                    out List<double> totalOuterArea, out List<double> totalInnerArea);

                CurveLoop offsetCurveLoops = CurveLoop.CreateViaOffset(outerLoops[0], offset, XYZ.BasisZ);
                List<XYZ> verticesList = new List<XYZ>();
                foreach (Curve curve in offsetCurveLoops)
                {
                    if (curve.Length <= curveLimit)
                        hasCurveLessThanHalfMetres = true;
                    IList<XYZ> xyzOnCurves = curve.Tessellate();
                    // Stopping at Count - 1 skips each curve's end point, which is also the next
                    // curve's start; for example, a line tessellates to 2 points and contributes
                    // only its start.
                    for (int i = 0; i < xyzOnCurves.Count - 1; i++)
                    {
                        verticesList.Add(xyzOnCurves[i]);
                    }
                }
                cleanedXYZList["Outer"] = verticesList;
                faceLoops.Add(verticesList);

                if (innerLoops.HasElement())
                {
                    // Inner keys count from 1 in loop order, so the second inner loop becomes
                    // "Inner2".
                    int index = 1;
                    foreach (CurveLoop curveLoop in innerLoops)
                    {
                        CurveLoop cloop = CurveLoop.CreateViaOffset(curveLoop, offset, XYZ.BasisZ);
                        List<XYZ> vList = new List<XYZ>();
                        foreach (Curve curve in cloop)
                        {
                            IList<XYZ> xyzOnCurves = curve.Tessellate();
                            for (int i = 0; i < xyzOnCurves.Count - 1; i++)
                            {
                                vList.Add(xyzOnCurves[i]);
                            }
                        }
                        cleanedXYZList[$"Inner{index}"] = vList;
                        faceLoops.Add(vList);
                        index++;
                    }
                }

                // A face is produced whenever a short curve exists, even with returnRevitFace
                // false, so callers can get a non-null face without asking for one.
                if (hasCurveLessThanHalfMetres || returnRevitFace)
                {
                    TessellatedShapeBuilder builder = new TessellatedShapeBuilder();
                    builder.OpenConnectedFaceSet(true);
                    builder.AddFace(new TessellatedFace(faceLoops, ElementId.InvalidElementId));
                    builder.CloseConnectedFaceSet();
                    builder.Build();
                    TessellatedShapeBuilderResult roomFace = builder.GetBuildResult();
                    var geom = roomFace.GetGeometricalObjects();
                    // Only the first face of the first built object is used. A result that is not
                    // a Solid makes this line throw, which also leads to the fallback.
                    if (geom.HasElement())
                        outFace = (geom[0] as Solid).Faces[0];
                }
            }
            catch (Exception)
            {
                // The fallback works from the face's own edge loops instead of the CurveLoops used
                // above, and treats the first edge loop as the outer one.
                Helper.Logger.Log($"Cannot offset face for {roomName}. Attempting to offset face with ClipperLib method...");
                //Attemtpting with ClipperLib method
                try
                {
                    // Partial results from the failed path are cleared so that loops from the two
                    // methods are never mixed.
                    cleanedXYZList.Clear();
                    faceLoops.Clear();
                    EdgeArrayArray faceEdgeArrays = rface.EdgeLoops;
                    List<EdgeArray> edgeArrayList = new List<EdgeArray>();
                    foreach (EdgeArray edgeA in faceEdgeArrays)
                    {
                        edgeArrayList.Add(edgeA);
                    }
                    DrasaVan.DataAccessLayer.Framework.Face face = WrapEntity.WrapFace(edgeArrayList[0], Transform.Identity, false);
                    // The wrapper face takes its Normal from the Revit face sampled at (0.5, 0.5).
                    face.Normal = rface.ComputeNormal(new UV(0.5, 0.5)).ToVector();
                    // The outer loop is offset by -offset, while the inner loops below use
                    // +offset. A result with fewer than 3 vertices counts as a failure.
                    DrasaVan.DataAccessLayer.Framework.Face offsetFace = face.Offset2D(-offset, shortCurveTolerance);
                    if (offsetFace != null && offsetFace.Vertecies.Count > 2)
                    {
                        List<XYZ> vertices = new List<XYZ>();
                        foreach (Point3D po in offsetFace.Vertecies)
                        {
                            vertices.Add(po.ToXYZ());
                        }
                        cleanedXYZList["Outer"] = vertices;
                        faceLoops.Add(vertices);
                        if (edgeArrayList.Count > 1)
                        {
                            // Inner keys use the edge-loop index i, so when one inner offset
                            // returns null its key is skipped and the numbering has a gap, for
                            // example "Inner1" then "Inner3".
                            for (int i = 1; i < edgeArrayList.Count; i++)
                            {
                                DrasaVan.DataAccessLayer.Framework.Face face1 = WrapEntity.WrapFace(edgeArrayList[i], Transform.Identity, false);
                                face1.Normal = rface.ComputeNormal(new UV(0.5, 0.5)).ToVector();
                                DrasaVan.DataAccessLayer.Framework.Face offsetFace1 = face1.Offset2D(offset, shortCurveTolerance);
                                if (offsetFace1 != null)
                                {
                                    List<XYZ> vertices1 = new List<XYZ>();
                                    foreach (Point3D po1 in offsetFace1.Vertecies)
                                    {
                                        vertices1.Add(po1.ToXYZ());
                                    }
                                    cleanedXYZList[$"Inner{i}"] = vertices1;
                                    faceLoops.Add(vertices1);
                                }
                            }

                        }
                        // Unlike the first path, short curves do not force a face here; only
                        // returnRevitFace does.
                        if (returnRevitFace)
                        {
                            TessellatedShapeBuilder builder = new TessellatedShapeBuilder();
                            builder.OpenConnectedFaceSet(true);
                            builder.AddFace(new TessellatedFace(faceLoops, ElementId.InvalidElementId));
                            builder.CloseConnectedFaceSet();
                            builder.Build();
                            TessellatedShapeBuilderResult roomFace = builder.GetBuildResult();
                            var geom = roomFace.GetGeometricalObjects();
                            if (geom.HasElement())
                            {
                                Solid solid = (geom[0] as Solid);
                                if (solid != null)
                                    outFace = solid.Faces[0];
                            }
                        }
                        Helper.Logger.Log($"Successfully Offset room face for {roomName}, offset: {offset}, with ClipperLib method.");
                    }
                    else
                    {
                        Helper.Logger.Log($"Cannot offset room face for {roomName}, offset: {offset}, with ClipperLib method.");
                        outFace = null;
                    }
                }
                catch (Exception)
                {
                    Helper.Logger.Log($"Cannot offset room face for {roomName}, offset:  {offset}, with ClipperLib method.");
                    outFace = null;
                }
            }

            // Returned as a pair so that callers still receive the vertex loops when outFace is
            // null.
            return Tuple.Create(outFace, cleanedXYZList);
        }


        /// <summary>
        /// Returns the points of each boundary segment but its end point (an arc tessellated). The first loop is keyed "Outer"
        /// and the rest "Inner1", "Inner2" and so on. The dictionary is empty when the room is null
        /// or unbounded.
        /// </summary>
        public static Dictionary<string, List<XYZ>> GetRoomFaceVertices(Room revitRoom)
        {
            Dictionary<string, List<XYZ>> retList = new Dictionary<string, List<XYZ>>();
            if (revitRoom != null)
            {
                // Default SpatialElementBoundaryOptions are used.
                IList<IList<BoundarySegment>> boundarySegList = revitRoom.GetBoundarySegments(new SpatialElementBoundaryOptions());
                if (boundarySegList != null)
                {
                    int loopCount = 0;
                    foreach (var geomSegList in boundarySegList)
                    {
                        //Face Loop
                        List<XYZ> pointList = new List<XYZ>();
                        foreach (var geomSeg in geomSegList)
                        {
                            IList<XYZ> xyzOnCurve = geomSeg.GetCurve().Tessellate();
                            for (int i = 0; i < xyzOnCurve.Count - 1; i++)
                                pointList.Add(xyzOnCurve[i]);
                        }
                        string keyString = loopCount == 0 ? "Outer" : $"Inner{loopCount}";
                        retList[keyString] = pointList;
                        loopCount++;
                    }
                }
            }
            // The base offset is applied after all loops are collected, to every point of every
            // loop: a BaseOffset of 0.5 ft raises each Z by 0.5 ft. The keys are copied into a
            // list first so that the dictionary can be written while they are iterated.
            if (revitRoom != null && revitRoom.BaseOffset != 0)
            {
                foreach (string key in new List<string>(retList.Keys))
                {
                    List<XYZ> innerPtLst = new List<XYZ>();
                    foreach (XYZ pt in retList[key])
                    {
                        innerPtLst.Add(new XYZ(pt.X, pt.Y, pt.Z + revitRoom.BaseOffset));
                    }
                    retList[key] = innerPtLst;
                }
            }
            return retList;
        }

        /// <summary>
        /// Returns the fixed prefix "R" for any room; the argument is never read.
        /// </summary>
        public static string GetUnMarkedRoomNamePrefix(Room revitRoom)
        {
            return "R";
        }


        /// <summary>
        /// Extension method that returns the room's Level name when it has one. Otherwise it asks
        /// RevitHelper.GetLevelForPoint using the location point. It returns "NotPlaced" when the
        /// room is null or has neither a level nor a LocationPoint.
        /// </summary>
        public static string GetRoomLevelName(this Room revitRoom)
        {
            if (revitRoom != null)
            {
                if (revitRoom.Level != null)
                    return revitRoom.Level.Name;
                else
                {
                    if (revitRoom.Location is LocationPoint loc)
                    {
                        return RevitHelper.GetLevelForPoint(revitRoom.Document, loc.Point);
                    }
                }
            }
            // not placed
            return "NotPlaced";
        }

        /// <summary>
        /// Probes a single point near the window, first in the phase the window was created in and
        /// then in each other phase in document order. Returns the first room found, or null.
        /// </summary>
        public static Room GetRoomFromPoint(this Document document, Element winElement, XYZ centre, XYZ windowOrientation)
        {
            Phase ph = document.GetElement(winElement.CreatedPhaseId) as Phase;
            // Multiplying by the negated tolerance puts the probe on the side opposite
            // windowOrientation: an orientation of (1,0,0) with tolerance t gives centre minus
            // (t,0,0).
            XYZ locPt = centre + windowOrientation * -RevitHelper.WindowDetectTolerance;
            Room room = document.GetRoomAtPoint(locPt, ph);
            if (room == null)
            {
                //try all phases
                foreach (Phase p in document.Phases)
                {
                    // The creation phase is skipped because it was already tried above.
                    if (p.Id != ph.Id)
                    {
                        room = document.GetRoomAtPoint(locPt, p);
                        if (room != null)
                            break;
                    }
                }
            }
            return room;
        }

        /// <summary>
        /// Fills in centre and orientation when they are null and writes them back through ref, so
        /// a caller can pass the same values to later calls for other rooms. It then tests one
        /// point on each side of the centre, a tolerance step along and against the orientation.
        /// Any exception yields false.
        /// </summary>
        public static bool IsWindowPointInRoom(Document document, Element winElement, Room revitRoom, ref XYZ centre, ref XYZ orientation)
        {
            try
            {
                if (centre == null)
                {
                    //find window centre
                    centre = RevitHelper.GetElementCentreLight(winElement);
                }
                if (orientation == null)
                {
                    //find window orientation
                    orientation = RevitWindowHelper.GetWindowNormal(document, winElement, centre);
                }
                XYZ outSidePoint = centre + orientation * -RevitHelper.WindowDetectTolerance;
                XYZ insidePoint = centre + orientation * RevitHelper.WindowDetectTolerance;
                // Either side counts, so the result does not depend on which way the orientation
                // points.
                return revitRoom.IsPointInRoom(outSidePoint) || revitRoom.IsPointInRoom(insidePoint);
            }
            catch (Exception)
            {
                // unable to find
                return false;
            }
        }
    }
}

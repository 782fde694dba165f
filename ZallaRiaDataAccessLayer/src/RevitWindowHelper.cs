/*
 * Builds per-model lookup tables that group Revit windows by the rooms they link to or, when no
 * room is linked, by building and floor. It also derives window geometry: a level name, a facing
 * normal, a four-corner outline, the total glazed area and depth offsets relative to the host wall
 * or roof. GetWindowFaceVertices is the main geometry entry point. For roof-hosted windows it
 * first tries the host opening, and otherwise, or if that yields nothing, it boxes the glazing
 * faces; both routes get their facing direction from GetWindowNormal or GetWindowOrientation. The
 * two static tables are built once and reused until ResetCachedValues clears them. The static
 * calculateOffsets flag must be set before each GetWindowFaceVertices call that should write
 * offsets, because that call always clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BridaNex;
using DrasaVan.BusinessLayer.Settings;
using Framework = DrasaVan.DataAccessLayer.Framework;
using Helper = BridaNex.Helper;
using Autodesk.Revit.DB.IFC;

namespace ZallaRia.DataAccessLayer
{
    static class RevitWindowHelper
    {
        /// <summary>
        /// Per model id, maps each room's ElementId to the ids of the windows whose FromRoom or
        /// ToRoom is that room; null until CreateWindowRoomLinksLookupTable runs and again after
        /// ResetCachedValues.
        /// </summary>
        public static Dictionary<long, Dictionary<ElementId, List<ElementId>>> WindowsWithRoomLink;
        /// <summary>
        /// Per model id, groups windows that have no room link, or are not family instances, under
        /// a case-insensitive "building_floor" key, each entry carrying the matched Level or null.
        /// </summary>
        public static Dictionary<long, Dictionary<string, List<ElementDetails>>> BuildingWindowsWithoutRoomLink;
        /// <summary>
        /// One-shot switch read by GetWindowFaceVertices: when true, that call fetches the host
        /// thickness and writes vscOffset, adfOffset and apshOffset, and its finally block sets the
        /// flag back to false whatever the outcome.
        /// </summary>
        public static bool calculateOffsets = false;

        /// <summary>
        /// Nulling both tables lets the next CreateWindowRoomLinksLookupTable call rebuild them;
        /// without it the early return keeps serving the first build.
        /// </summary>
        public static void ResetCachedValues()
        {
            WindowsWithRoomLink = null;
            BuildingWindowsWithoutRoomLink = null;
        }

        /// <summary>
        /// Fills both lookup tables from (element, building name, floor name) tuples grouped by
        /// model id. A window with a FromRoom or ToRoom is listed under each distinct linked room,
        /// and any other element is grouped by building and floor. Per-window exceptions are
        /// swallowed, so a failing element is simply absent from both tables.
        /// </summary>
        public static void CreateWindowRoomLinksLookupTable(Dictionary<long, List<Level>> allLevelsByModelId, Dictionary<long, List<Tuple<Element, string, string>>> windowTuplesByModel)
        {
            // Built once: if the tables already exist, the arguments are ignored even when they
            // differ from the first call's.
            if (WindowsWithRoomLink != null) return;

            WindowsWithRoomLink = new Dictionary<long, Dictionary<ElementId, List<ElementId>>>();
            BuildingWindowsWithoutRoomLink = new Dictionary<long, Dictionary<string, List<ElementDetails>>>();

            foreach (var linksByRoomTriple in windowTuplesByModel)
            {
                var modelId = linksByRoomTriple.Key;
                var windowTriples = linksByRoomTriple.Value;
                var windowsWithRoomLink = new Dictionary<ElementId, List<ElementId>>();
                var windowsWithoutRoomLink = new Dictionary<string, List<ElementDetails>>(StringComparer.OrdinalIgnoreCase);

                for (var index = 0; index < windowTriples.Count; index++)
                {
                    try
                    {
                        var winElement = windowTriples[index].Item1;
                        var buildingName = windowTriples[index].Item2;
                        var floorName = windowTriples[index].Item3;
                        var winFamilyInstance = winElement as FamilyInstance;

                        // A FamilyInstance with at least one room side goes to the room table;
                        // non-family elements and instances with neither room fall through to the
                        // building/floor grouping.
                        if (winFamilyInstance != null && (winFamilyInstance.FromRoom != null || winFamilyInstance.ToRoom != null))
                        {
                            if (winFamilyInstance.ToRoom != null)
                            {
                                if (windowsWithRoomLink.ContainsKey(winFamilyInstance.ToRoom.Id))
                                    windowsWithRoomLink[winFamilyInstance.ToRoom.Id].Add(winFamilyInstance.Id);
                                else
                                    windowsWithRoomLink[winFamilyInstance.ToRoom.Id] = new List<ElementId> { winFamilyInstance.Id };
                            }

                            // The FromRoom entry is skipped when there is no FromRoom or when it
                            // is the same room as ToRoom, compared by long id, so a window
                            // reporting room 42 on both sides appears once in room 42's list
                            // rather than twice.
                            if (winFamilyInstance.FromRoom == null ||
                                (winFamilyInstance.ToRoom != null && RevitBaseDal.RevitVersionHandler.GetElementIdAsLongValue(winFamilyInstance.ToRoom.Id) == RevitBaseDal.RevitVersionHandler.GetElementIdAsLongValue(winFamilyInstance.FromRoom.Id)))
                                continue;

                            if (windowsWithRoomLink.ContainsKey(winFamilyInstance.FromRoom.Id))
                                windowsWithRoomLink[winFamilyInstance.FromRoom.Id].Add(winFamilyInstance.Id);
                            else
                                windowsWithRoomLink[winFamilyInstance.FromRoom.Id] = new List<ElementId> { winFamilyInstance.Id };
                        }
                        else
                        {
                            List<ElementDetails> elementDetails = null;
                            // If the model has no level list, this window is skipped; the model
                            // and any later models are still stored in both tables.
                            if (!allLevelsByModelId.ContainsKey(modelId))
                                continue;

                            // The level name is lower-cased but floorName is compared as given
                            // with case-sensitive Equals, so a floor name containing capitals
                            // matches no level and the entry carries a null Level.
                            var level = allLevelsByModelId[modelId].Where(l => l.Name.ToLower().Equals(floorName)).FirstOrDefault();
                            // Example: building "A" and floor "level 1" give the key "A_level 1";
                            // the table's OrdinalIgnoreCase comparer treats "a_LEVEL 1" as the
                            // same key.
                            var buildingLevelKey = $"{buildingName}_{floorName}";

                            if (windowsWithoutRoomLink.ContainsKey(buildingLevelKey))
                            {
                                elementDetails = windowsWithoutRoomLink[buildingLevelKey];
                                if (elementDetails == null) elementDetails = new List<ElementDetails>();
                                elementDetails.Add(new ElementDetails(winElement, null, null, level));
                            }
                            else windowsWithoutRoomLink.Add(buildingLevelKey, new List<ElementDetails> { new ElementDetails(winElement, null, null, level) });
                        }
                    }
                    catch (Exception) { }
                }

                // Stored after the loop for every model in the input, so a model whose tuple list
                // is empty still gets two empty tables.
                WindowsWithRoomLink[modelId] = windowsWithRoomLink;
                BuildingWindowsWithoutRoomLink[modelId] = windowsWithoutRoomLink;
            }
        }

        /// <summary>
        /// Picks a name prefix by category: "D" for doors, "CP" for curtain wall panels and "W" for
        /// everything else, including an element whose category lookup throws, such as one with a
        /// null Category.
        /// </summary>
        public static string GetUnMarkedWindowNamePrefix(Element winElement)
        {
            var prefix = "W";
            try
            {
                var categoryId2 = RevitBaseDal.RevitVersionHandler.GetElementIdAsLongValue(winElement.Category.Id);
                if (categoryId2 == (int)BuiltInCategory.OST_Doors) prefix = "D";
                else if (categoryId2 == (int)BuiltInCategory.OST_CurtainWallPanels) prefix = "CP";
            }
            catch
            {
            }

            return prefix;
        }

        /// <summary>
        /// Extension that names the level an element belongs to, falling back to
        /// RevitHelper.GetLevelForPoint at the element centre when the element has no usable level.
        /// A null Category throws here, as this method has no catch.
        /// </summary>
        public static string GetWindowLevelName(this Element winElement)
        {
            string levelName;
            var windowCenter = winElement.GetElementCentreLight();
            var categoryId = RevitBaseDal.RevitVersionHandler.GetElementIdAsLongValue(winElement.Category.Id);

            // For these categories the assigned level is trusted only if the centre lies less than
            // 6.5 above it in Revit's internal feet. A level at elevation 10 with a centre at Z 18
            // fails 18 < 16.5, so the element is named after the level found at its centre rather
            // than the one it is hosted on.
            if (categoryId == (int)BuiltInCategory.OST_CurtainWallPanels || categoryId == (int)BuiltInCategory.OST_Windows ||
                categoryId == (int)BuiltInCategory.OST_Doors || categoryId == (int)BuiltInCategory.OST_GenericModel)
            {
                Level winLevel = null;
                if (winElement.LevelId != ElementId.InvalidElementId)
                    winLevel = winElement.Document.GetElement(winElement.LevelId) as Level;

                if (winLevel != null && windowCenter.Z < winLevel.ProjectElevation + 6.5)
                    levelName = winLevel.Name;
                else
                    levelName = RevitHelper.GetLevelForPoint(winElement.Document, windowCenter);
            }
            else
            {
                Level winLevel = null;
                if (winElement.LevelId != ElementId.InvalidElementId)
                    winLevel = winElement.Document.GetElement(winElement.LevelId) as Level;

                // Other categories use their assigned level whatever its height.
                if (winLevel != null)
                    levelName = winLevel.Name;
                else
                    levelName = RevitHelper.GetLevelForPoint(winElement.Document, windowCenter);
            }

            return levelName;
        }

        /// <summary>
        /// Returns the direction an element faces. Family instances use FacingOrientation or their
        /// largest glazing face's normal, and walls use their Orientation; any other element
        /// returns basis-Y with no room check. When AutoCorrectWindowOrientation is on, the result
        /// is reversed only if no room is found along it but one is found along the reverse.
        /// </summary>
        public static XYZ GetWindowNormal(Document document, Element winElement, XYZ centre = null)
        {
            var normal = XYZ.BasisY;
            if (centre == null)
                centre = winElement.GetElementCentreLight();

            var winFamilyInstance = winElement as FamilyInstance;
            if (winFamilyInstance != null)
            {
                var faceTuples = RevitHelper.GetElementGlazingFaces(document, winFamilyInstance, null, false);
                // The largest glazing face by area stands for the window; starting from
                // double.MinValue lets any face, even one of zero area, replace the null.
                Face biggestGlazingFace = null;
                var biggestArea = double.MinValue;
                foreach (var tuple in faceTuples)
                {
                    if (tuple.Item1.Area > biggestArea)
                    {
                        biggestArea = tuple.Item1.Area;
                        biggestGlazingFace = tuple.Item1;
                    }
                }

                normal = winFamilyInstance.FacingOrientation;
                if (biggestGlazingFace != null)
                {
                    // The face normal at UV (0,0) is in family coordinates, so it is mapped into
                    // the model by the instance transform before comparing.
                    var tentativeOrientation = biggestGlazingFace.ComputeNormal(UV.Zero);
                    tentativeOrientation = winFamilyInstance.GetTransform().OfVector(tentativeOrientation);
                    // The glazing normal overrides FacingOrientation only when the two are not
                    // parallel in either sense; it is then turned to point upward or level, so a
                    // glazing normal of (0,0.6,-0.8) is reported as (0,-0.6,0.8).
                    if (!normal.IsAlmostEqualTo(tentativeOrientation) && !normal.IsAlmostEqualTo(-tentativeOrientation))
                        normal = tentativeOrientation.Z < 0 ? -tentativeOrientation : tentativeOrientation;
                }
            }
            else
            {
                var winWall = winElement as Wall;
                if (winWall != null)
                {
                    normal = winWall.Orientation;
                }
                else
                {
                    return normal;
                }
            }

            // centre can be null here only if GetElementCentreLight returned null; either that or
            // the project setting being off skips the room checks.
            if (centre == null || !ProjectDetails.Instance.AutoCorrectWindowOrientation)
                return normal;

            // If the normal already points into a room it is kept, so the flip below is tried only
            // when that direction finds none.
            if (document.GetRoomFromPoint(winElement, centre, normal) != null)
                return normal;

            var flippedNormal = -normal;
            if (document.GetRoomFromPoint(winElement, centre, flippedNormal) != null)
                return flippedNormal;

            // With no room in either direction the unflipped normal stands.
            return normal;
        }

        /// <summary>
        /// Same facing logic as GetWindowNormal, always probed from the element centre, but it also
        /// reports through isFlipped whether the room check reversed the direction.
        /// GetWindowFaceFromWallCutout relies on that flag to decide whether to shift the cutout.
        /// </summary>
        public static XYZ GetWindowOrientation(Document document, Element winElement, out bool isFlipped)
        {
            isFlipped = false;
            var normal = XYZ.BasisY;
            var centre = winElement.GetElementCentreLight();

            var winFamilyInstance = winElement as FamilyInstance;
            if (winFamilyInstance != null)
            {
                var faceTuples = RevitHelper.GetElementGlazingFaces(document, winFamilyInstance, null, false);
                Face biggestGlazingFace = null;
                var biggestArea = double.MinValue;
                foreach (var tuple in faceTuples)
                {
                    if (tuple.Item1.Area > biggestArea)
                    {
                        biggestArea = tuple.Item1.Area;
                        biggestGlazingFace = tuple.Item1;
                    }
                }

                normal = winFamilyInstance.FacingOrientation;
                if (biggestGlazingFace != null)
                {
                    var tentativeOrientation = biggestGlazingFace.ComputeNormal(UV.Zero);
                    var tentativeOrientationTransformed = winFamilyInstance.GetTransform().OfVector(tentativeOrientation);
                    if (!normal.IsAlmostEqualTo(tentativeOrientationTransformed) && !normal.IsAlmostEqualTo(-tentativeOrientationTransformed))
                        normal = tentativeOrientationTransformed.Z < 0 ? -tentativeOrientationTransformed : tentativeOrientationTransformed;
                }
            }
            else
            {
                var winWall = winElement as Wall;
                if (winWall != null)
                {
                    normal = winWall.Orientation;
                }
                else
                {
                    // isFlipped stays false on every early return, including this one for element
                    // types other than family instances and walls.
                    return normal;
                }
            }

            if (centre == null || !ProjectDetails.Instance.AutoCorrectWindowOrientation)
                return normal;

            if (document.GetRoomFromPoint(winElement, centre, normal) != null)
                return normal;

            var flippedNormal = -normal;
            if (document.GetRoomFromPoint(winElement, centre, flippedNormal) != null)
            {
                normal = flippedNormal;
                isFlipped = true;
            }

            return normal;
        }

        /// <summary>
        /// Computes a window's outline in model coordinates. It writes area and offset values into
        /// windowGlazingParameters, returns the facing normal through normal and appends each
        /// glazing face with its transform to panelFacesByTransform. Returns null if any step
        /// throws; keys written before the failure stay in the dictionary.
        /// </summary>
        public static List<XYZ> GetWindowFaceVertices(Document document, Element winElement, Dictionary<string, double> windowGlazingParameters,
            List<Tuple<Face, Transform>> panelFacesByTransform, out XYZ normal)
        {
            List<XYZ> faceVertices = null;
            List<Tuple<Face, Transform, bool>> facesByTransform = null;
            var adfOffset = 0.0;
            normal = XYZ.Zero;
            var wallThickness = 0.0;
            // Thickness in metres, fetched up front only when offsets are wanted; it stays 0
            // otherwise, and also for hosts below the 0.0999 m cut-off in GetHostWallThickness.
            if (calculateOffsets)
                wallThickness = GetHostWallThickness(winElement);

            try
            {
                // A non-FamilyInstance element leaves this null, so the Host access below throws
                // and the outer catch returns null.
                var winFamilyInstance = winElement as FamilyInstance;

                var winCategoryId = RevitBaseDal.RevitVersionHandler.GetElementIdAsLongValue(winElement.Category.Id);
                // Roof-hosted windows try the host opening outline first; all other windows, and
                // roof windows where that finds nothing, use the glazing-face bounding box below.
                if (winFamilyInstance.Host is RoofBase) // Roof Windows
                {
                    faceVertices = GetFaceVerticesFromHostWall(document, winFamilyInstance, out normal, out facesByTransform);

                    // faceVertices is not null only when the outline of the window is correctly retrieved (normally as plain rectangle).
                    try
                    {
                        XYZ glazingNormal;
                        List<Tuple<Face, Transform, bool>> facesByTransform2;
                        // A second outline from the glazing faces only supplies glazedAreaByBB,
                        // the area of that bounding rectangle; a failure here is ignored and the
                        // key is left unset.
                        var vertices2 = GetFaceVerticesFromGlazedFaces(document, winFamilyInstance, out glazingNormal, out facesByTransform2);
                        if (vertices2.HasElement())
                        {
                            var xyPoints = new List<Framework.Point3D>();
                            foreach (var xyzPoint in vertices2)
                            {
                                xyPoints.Add(xyzPoint.ToWorldPoint());
                            }

                            var face = new Framework.Face(xyPoints);
                            face.Normal = glazingNormal.ToWorldVector();
                            face.CalculateArea(false);

                            windowGlazingParameters["glazedAreaByBB"] = face.Area;
                        }
                    }
                    catch { }

                    if (calculateOffsets)
                    {
                        try
                        {
                            // The offset is the signed distance from the plane through the first
                            // glazing-face vertex, with the opening's normal, to the first outline
                            // corner, converted from feet to metres. If the host route found no
                            // outline, the indexing here throws and the catch writes the
                            // thickness-based defaults.
                            var refPoint = facesByTransform[0].Item1.GetFaceVertices(winFamilyInstance.GetTransform())[0];
                            var wallVerticesPlane = new Framework.Plane(refPoint.ToLightVector(), normal.ToLightVector());
                            var closestPoint = faceVertices[0];
                            adfOffset = wallVerticesPlane.SignedDistanceTo(closestPoint.ToLightVector());
                            adfOffset *= Helper.FootToMeter(1);
                            if (adfOffset < 0) windowGlazingParameters["vscOffset"] = adfOffset;

                            // Inside this branch the host is a roof, so adfOffset is stored as the
                            // offset when it is negative and as 0 otherwise, while apshOffset
                            // takes the full thickness.
                            if (winFamilyInstance.Host is RoofBase)
                                windowGlazingParameters["adfOffset"] = adfOffset < 0 ? adfOffset : 0;
                            else if (adfOffset < 0)
                                windowGlazingParameters["adfOffset"] = adfOffset / 2;
                            else
                                windowGlazingParameters["adfOffset"] = wallThickness / 2; // 50% of host wall width (simplified)

                            windowGlazingParameters["apshOffset"] = wallThickness;
                        }
                        catch (Exception ex)
                        {
                            Helper.Logger.Log(ex, "Failed to get calculation offsets for the window.", LogCategory.Error);
                            adfOffset = wallThickness / 2; //50% of host wall width (simplified)
                            windowGlazingParameters["adfOffset"] = adfOffset;
                            windowGlazingParameters["apshOffset"] = wallThickness;
                        }
                    }
                }

                // Reached for all non-roof windows and for roof windows whose opening outline was
                // not found; normal and facesByTransform are then replaced by the glazing-face
                // results.
                if (faceVertices.HasNoElement())
                {
                    faceVertices = GetFaceVerticesFromGlazedFaces(document, winFamilyInstance, out normal, out facesByTransform);

                    if (calculateOffsets && faceVertices.HasElement()) // faceVertices is not null only when the outline of the window is correctly retrieved (normally as plain rectangle).
                    {
                        // ADF offset needs to be calculated independent from VSC since windows in Revit can have random offset from host.
                        if (winCategoryId == (int)BuiltInCategory.OST_Windows || winCategoryId == (int)BuiltInCategory.OST_GenericModel)
                        {
                            var hostWall = winFamilyInstance.Host as Wall;
                            if (hostWall != null)
                            {
                                try
                                {
                                    // A normal on the same side as the wall's Orientation means
                                    // the glazing faces the exterior, so the distance is measured
                                    // from the exterior side face; otherwise it is measured from
                                    // the interior one.
                                    var isExternalFace = normal.DotProduct(hostWall.Orientation) > 0;
                                    var shellLayerType = isExternalFace ? ShellLayerType.Exterior : ShellLayerType.Interior;
                                    var faceRefs = HostObjectUtils.GetSideFaces(hostWall, shellLayerType);
                                    var wallFace = document.GetElement(faceRefs[0]).GetGeometryObjectFromReference(faceRefs[0]) as Face;
                                    if (wallFace != null)
                                    {
                                        // The point at parameter (0.5,0.5) of the side face and
                                        // the wall's Orientation define the reference plane; only
                                        // the first outline corner is measured against it.
                                        var refPointOnSideFace = wallFace.Evaluate(new UV(0.5, 0.5));
                                        var wallFacePlane = new Framework.Plane(refPointOnSideFace.ToLightVector(), hostWall.Orientation.ToLightVector());
                                        var closestPoint = faceVertices[0];
                                        adfOffset = wallFacePlane.SignedDistanceTo(closestPoint.ToLightVector());
                                        adfOffset *= Helper.FootToMeter(1);
                                        // Negating for interior faces gives the sign one meaning
                                        // on both sides: negative when the corner lies behind the
                                        // chosen face, inside the wall, and positive when it
                                        // stands proud of it.
                                        if (!isExternalFace) adfOffset *= -1;
                                        if (adfOffset < 0) windowGlazingParameters["vscOffset"] = adfOffset;

                                        // Example with a 0.3 m wall: a corner 0.1 m behind the
                                        // face gives vscOffset -0.1, adfOffset -0.1 + 0.15 = 0.05
                                        // and apshOffset 0.2. A corner 0.04 m proud gives no
                                        // vscOffset, adfOffset 0.02 and apshOffset 0.34.
                                        if (adfOffset <= 0)
                                            windowGlazingParameters["adfOffset"] = adfOffset + wallThickness / 2; // 50% of host wall width (simplified)
                                        else
                                            windowGlazingParameters["adfOffset"] = adfOffset / 2;

                                        windowGlazingParameters["apshOffset"] = adfOffset + wallThickness;
                                    }
                                    else
                                    {
                                        Helper.Logger.Log("Failed to get calculation offsets for the window.");
                                        adfOffset = wallThickness / 2; //50% of host wall width (simplified)
                                        windowGlazingParameters["adfOffset"] = adfOffset;
                                        windowGlazingParameters["apshOffset"] = wallThickness;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Helper.Logger.Log(ex, "Failed to get calculation offsets for the window.", LogCategory.Error);
                                    adfOffset = wallThickness / 2; //50% of host wall width (simplified)
                                    windowGlazingParameters["adfOffset"] = adfOffset;
                                    windowGlazingParameters["apshOffset"] = wallThickness;
                                }
                            }
                        }
                    }
                }

                // Glazed area from whichever face set was assigned last: the host-route glazing
                // faces for a roof window whose outline was found, otherwise those from the
                // glazing-face fallback.
                windowGlazingParameters["glazedArea"] = GetTotalGlazedArea(facesByTransform);
            }
            catch (Exception)
            {
                // Any exception discards the outline, but facesByTransform, as far as it was
                // filled, is still copied out below.
                faceVertices = null;
            }
            finally
            {
                // Cleared on every path, exceptions included, so each call that needs offsets must
                // set calculateOffsets again first.
                if (calculateOffsets)
                    calculateOffsets = false;
            }

            if (facesByTransform.HasElement())
                foreach (var faceTuple in facesByTransform)
                {
                    // The third tuple item is dropped; callers receive only the face and its
                    // transform.
                    panelFacesByTransform.Add(Tuple.Create(faceTuple.Item1, faceTuple.Item2));
                }

            return faceVertices;
        }

        /// <summary>
        /// Outline from the host's own opening. Four or more host faces generated by the window go
        /// through the bounding-box method; a wall host with fewer uses the IFC wall cutout, and
        /// any other host with fewer returns null. Glazing faces are fetched only when an outline
        /// was found, so facesByTransform stays null on failure.
        /// </summary>
        static List<XYZ> GetFaceVerticesFromHostWall(Document document, FamilyInstance winInstance, out XYZ normal, out List<Tuple<Face, Transform, bool>> facesByTransform)
        {
            normal = XYZ.Zero;
            facesByTransform = null;
            List<XYZ> faceVertices = null;

            var planarFaces = GetHostOpeningPlanarFaces(winInstance.Host, winInstance.Id);
            if (planarFaces.Count >= 4)
                faceVertices = GetWindowFaceFromOpeningFaces(planarFaces, winInstance, document, out normal);
            else if (winInstance.Host is Wall)
            {
                faceVertices = GetWindowFaceFromWallCutout(document, winInstance, out normal);
            }

            if (faceVertices.HasElement())
                facesByTransform = RevitHelper.GetElementGlazingFaces(document, winInstance, normal, true);

            return faceVertices;
        }

        /// <summary>
        /// Builds the outline from the IFC exporter's cutout loop for the window in its wall. Only
        /// a loop of exactly four straight edges is accepted, and each edge's start point becomes a
        /// vertex; anything else, a non-wall host or an exception returns null.
        /// </summary>
        static List<XYZ> GetWindowFaceFromWallCutout(Document document, FamilyInstance winInstance, out XYZ normal)
        {
            normal = XYZ.Zero;
            try
            {
                var winHost = winInstance.Host as Wall;
                var winOrientationIsFlipped = false;
                normal = GetWindowOrientation(document, winInstance, out winOrientationIsFlipped);
                // When the room check did not flip the normal, the loop is moved by the wall's
                // Width along the normal, in internal feet; when it did flip, the loop is used
                // where it is.
                var transForFlip = winOrientationIsFlipped ? Transform.Identity : Transform.CreateTranslation(winHost.Width * normal);

                XYZ position;
                var wallOpeningLoop = ExporterIFCUtils.GetInstanceCutoutFromWall(document, winHost, winInstance, out position);
                if (wallOpeningLoop.Count() == 4 && wallOpeningLoop.All(x => x is Line))
                {
                    var vertices = new List<XYZ>();
                    foreach (var curve in wallOpeningLoop)
                    {
                        vertices.Add(curve.CreateTransformed(transForFlip).GetEndPoint(0));
                    }

                    return vertices;
                }
            }
            catch (Exception) { }

            return null;
        }

        /// <summary>
        /// Collects every face of the host's solid geometry that Revit reports as generated by the
        /// given opening element. Non-solid geometry objects are skipped, and faces of any surface
        /// type are kept.
        /// </summary>
        static List<Face> GetHostOpeningPlanarFaces(Element host, ElementId openingId)
        {
            var faces = new List<Face>();
            var solids = new List<Solid>();

            var revitVersionHandler = RevitBaseDal.RevitVersionHandler;

            Options op = revitVersionHandler.GetApplicationFromDocument(host.Document).Create.NewGeometryOptions();

            if (op != null)
            {
                GeometryElement ge = host.get_Geometry(op);

                if (ge != null)
                {
                    foreach (GeometryObject obj in ge)
                    {
                        if (obj is Solid)
                        {
                            solids.Add(obj as Solid);
                        }
                    }
                }

                foreach (var solid in solids)
                {
                    foreach (Face f in solid.Faces)
                    {
                        if (host.GetGeneratingElementIds(f).Any(x => x == openingId))
                        {
                            faces.Add(f);
                        }
                    }
                }
            }

            return faces;
        }

        //Gets a bound box from the faces and then all the corners. Also, gets the normal of the bound box based 
        // on the external normal of their corresponding wall polygon
        static List<XYZ> GetWindowFaceFromOpeningFaces(List<Face> faces, FamilyInstance winInstance, Document document, out XYZ normal)
        {
            normal = XYZ.Zero;

            var openingFaceVertices = new List<XYZ>();
            var faceVertices = new HashSet<XYZ>(new XYZEqualityComparer());
            var boundBoxFaceVertices = new List<XYZ>();

            var winTransform = winInstance.GetTransform();
            if (winTransform == null) return null;
            // Vertices are taken into the instance's local frame so the bounding box aligns with
            // the family's axes rather than the model's.
            faces.ForEach(f => openingFaceVertices.AddRange(f.GetFaceVertices(winTransform.Inverse)));

            var boundingBox = openingFaceVertices.GetBoundingBox();
            boundBoxFaceVertices.Add(new XYZ(boundingBox.Min.X, boundingBox.Min.Y, boundingBox.Min.Z));
            boundBoxFaceVertices.Add(new XYZ(boundingBox.Max.X, boundingBox.Min.Y, boundingBox.Min.Z));
            boundBoxFaceVertices.Add(new XYZ(boundingBox.Max.X, boundingBox.Max.Y, boundingBox.Min.Z));
            boundBoxFaceVertices.Add(new XYZ(boundingBox.Min.X, boundingBox.Max.Y, boundingBox.Min.Z));
            boundBoxFaceVertices.Add(new XYZ(boundingBox.Min.X, boundingBox.Min.Y, boundingBox.Max.Z));
            boundBoxFaceVertices.Add(new XYZ(boundingBox.Max.X, boundingBox.Min.Y, boundingBox.Max.Z));
            boundBoxFaceVertices.Add(new XYZ(boundingBox.Max.X, boundingBox.Max.Y, boundingBox.Max.Z));
            boundBoxFaceVertices.Add(new XYZ(boundingBox.Min.X, boundingBox.Max.Y, boundingBox.Max.Z));

            // The centre is mapped back to model space for the room probe in GetWindowNormal,
            // while the returned normal is mapped into local space for the corner test.
            var center = (boundingBox.Min + boundingBox.Max) * 0.5;

            normal = GetWindowNormal(document, winInstance, winTransform.OfPoint(center));
            var winNormalLocal = winTransform.Inverse.OfVector(normal); // local normal

            for (int i = 0; i < boundBoxFaceVertices.Count; i++)
            {
                var pt = boundBoxFaceVertices[i];
                // Keeps the box corners on the normal's side of the centre. With a local normal of
                // (0,1,0), exactly the four Max.Y corners pass; a normal oblique to the local axes
                // can let more through, and a box with no depth along the normal gives dot
                // products of 0 and keeps none.
                if ((pt - center).Normalize().DotProduct(winNormalLocal) > 0)
                    faceVertices.Add(pt);
            }
            
            // The HashSet with XYZEqualityComparer drops coincident corners before counting, so
            // exactly four distinct corners are needed; any other count returns null.
            if (faceVertices.Count == 4)
                return RevitHelper.CreateRectangle(faceVertices.ToList()).GetTransformedPoints(winTransform);

            return null;
        }

        /// <summary>
        /// Outline from the glazing itself: the normal comes from GetWindowNormal at the element
        /// centre, and the glazing faces are fetched against that normal before being reduced to
        /// one rectangle.
        /// </summary>
        static List<XYZ> GetFaceVerticesFromGlazedFaces(Document document, FamilyInstance winFamilyInstance, out XYZ normal,
            out List<Tuple<Face, Transform, bool>> facesByTransform)
        {
            normal = GetWindowNormal(document, winFamilyInstance);
            facesByTransform = RevitHelper.GetElementGlazingFaces(document, winFamilyInstance, normal, true);
            return GetSingleFaceVerticesFromFaces(facesByTransform, winFamilyInstance, normal);
        }

        /// <summary>
        /// Reduces glazing faces to an outline in model space. A single face with a single edge
        /// loop returns that loop's vertices directly. Otherwise the vertices of all faces are
        /// boxed in the instance's local frame, and the box side facing the orientation becomes a
        /// rectangle.
        /// </summary>
        static List<XYZ> GetSingleFaceVerticesFromFaces(List<Tuple<Face, Transform, bool>> facesByTransform, FamilyInstance winFamilyInstance, XYZ orientation)
        {
            if (facesByTransform.Count == 1)
            {
                var faceTuple = facesByTransform.First();
                var loopVertices = faceTuple.Item1.GetAllFaceVertices(faceTuple.Item2);
                if (loopVertices.Count == 1)
                    return loopVertices.First();
            }

            var vertices = new List<XYZ>();
            var instTransform = winFamilyInstance.GetTransform();
            foreach (var faceTuple in facesByTransform)
            {
                // Faces flagged in Item3 are brought into the local frame by applying their own
                // transform and then undoing the instance transform; unflagged faces use their
                // vertices with the identity transform.
                var transform = faceTuple.Item3 ? instTransform.Inverse * faceTuple.Item2 : Transform.Identity;
                var faceVertices = faceTuple.Item1.GetFaceVertices(transform);
                vertices.AddRange(faceVertices);
            }
            var orientationLocal = instTransform.Inverse.OfVector(orientation);
            var boundingBox = vertices.GetBoundingBox();
            // Deduplication matters: a box with zero depth along one axis collapses its eight
            // corners to four, which then go straight to CreateRectangle.
            var faceVertices1 = new HashSet<XYZ>(new XYZEqualityComparer())
            {
                new XYZ(boundingBox.Min.X, boundingBox.Min.Y, boundingBox.Min.Z),
                new XYZ(boundingBox.Max.X, boundingBox.Min.Y, boundingBox.Min.Z),
                new XYZ(boundingBox.Max.X, boundingBox.Max.Y, boundingBox.Min.Z),
                new XYZ(boundingBox.Min.X, boundingBox.Max.Y, boundingBox.Min.Z),
                new XYZ(boundingBox.Min.X, boundingBox.Min.Y, boundingBox.Max.Z),
                new XYZ(boundingBox.Max.X, boundingBox.Min.Y, boundingBox.Max.Z),
                new XYZ(boundingBox.Max.X, boundingBox.Max.Y, boundingBox.Max.Z),
                new XYZ(boundingBox.Min.X, boundingBox.Max.Y, boundingBox.Max.Z)
            };

            var tentativeRect = new List<XYZ>();
            if (faceVertices1.Count > 4)
            {
                var extraOffset = Framework.Entity.Tolerance;
                // The stricter 0.1 threshold applies when the local and model orientations
                // coincide. Example: a 1 × 0.2 × 2 box with orientation (0,1,0) gives each front
                // corner a normalised dot of 0.1 / √(0.25 + 0.01 + 1) ≈ 0.089, below 0.1, so no
                // corner passes and GetBoundingBoxFront supplies the rectangle.
                if (orientationLocal.IsAlmostEqualTo(orientation)) extraOffset = 0.1; // to solve precision issue

                var center = (boundingBox.Min + boundingBox.Max) * 0.5;
                foreach (var pt in faceVertices1)
                {
                    if ((pt - center).Normalize().DotProduct(orientationLocal) > extraOffset)
                        tentativeRect.Add(pt);
                }

                // If the threshold removes too many corners, the front of the box along the
                // orientation is used instead (GetBoundingBoxFront takes the side at the minimum
                // depth along its direction, so it is handed the reversed orientation).
                if (tentativeRect.Count < 4)
                    tentativeRect = vertices.GetBoundingBoxFront(-orientationLocal);
            }
            else
            {
                // Four or fewer distinct corners are passed on unfiltered.
                foreach (var p in faceVertices1)
                {
                    tentativeRect.Add(p);
                }
            }

            // The rectangle is built in local coordinates and mapped back to the model by the
            // instance transform.
            return RevitHelper.CreateRectangle(tentativeRect).GetTransformedPoints(instTransform);
        }

        /// <summary>
        /// Sums glazing area over all faces; a null or empty list gives 0.
        /// </summary>
        static double GetTotalGlazedArea(List<Tuple<Face, Transform, bool>> facesByTransform)
        {
            var totalGlazingArea = 0.0;
            if (facesByTransform.HasElement())
            {
                // Areas in square feet are scaled by the square of the foot-to-metre factor.
                var feetToMeterFactor = Helper.FootToMeter(1) * Helper.FootToMeter(1);
                foreach (var glazingTuple in facesByTransform)
                {
                    // A face with one edge loop uses its own area; faces with several loops have
                    // each loop rebuilt as a polygon, the largest counted and the others, as
                    // holes, subtracted.
                    if (glazingTuple.Item1.EdgeLoops.Size == 1)
                    {
                        totalGlazingArea += glazingTuple.Item1.Area * feetToMeterFactor;
                    }
                    else
                    {
                        var curveLoops = glazingTuple.Item1.GetEdgesAsCurveLoops();
                        var loopAreas = new List<double>();
                        foreach (var curveLoop in curveLoops)
                        {
                            var vertices = new List<XYZ>();
                            try
                            {
                                foreach (var curve in curveLoop)
                                {
                                    if (curve is Line)
                                    {
                                        var transformedCurve = glazingTuple.Item2.OfPoint(curve.GetEndPoint(0));
                                        vertices.Add(transformedCurve);
                                    }
                                    else // Get 20 points for curved arcs
                                    {
                                        // Non-line curves are sampled at 20 evenly spaced
                                        // parameters. A bound curve uses i/19 over the normalised
                                        // range 0..1, so points 0 and 19 are its two ends; an
                                        // unbound one uses i/19 × 2π around the full circle.
                                        var isBound = curve.IsBound;
                                        var span = 20.0;
                                        var paramRange = isBound ? 1 : 2 * Math.PI;
                                        for (var i = 0; i < span; i++)
                                        {
                                            var param = (double)i / (span - 1) * paramRange;
                                            var transformedPt = glazingTuple.Item2.OfPoint(curve.Evaluate(param, isBound));
                                            vertices.Add(transformedPt);
                                        }
                                    }
                                }
                            }
                            catch { }

                            if (!vertices.HasNoElement())
                            {
                                var worldCoordVertices = new List<Framework.Point3D>();
                                vertices.ForEach(v => worldCoordVertices.Add(v.ToWorldPoint()));

                                var glazingFace = new Framework.Face(worldCoordVertices);
                                glazingFace.CalcNormal();
                                glazingFace.CalculateArea(false);
                                glazingFace.CalculateCenter();

                                loopAreas.Add(glazingFace.Area);
                            }
                        }

                        if (loopAreas.Count > 0)
                            totalGlazingArea += 2 * loopAreas.Max() - loopAreas.Sum();
                    }
                }
            }

            return totalGlazingArea;
        }

        /// <summary>
        /// Thickness of the element's host in metres. A wall host gives its Width, a roof host a
        /// built-in parameter read with 0.0 as default, and a wall passed directly its own Width;
        /// other elements give 0.
        /// </summary>
        public static double GetHostWallThickness(Element winElement)
        {
            var wallThickness = 0.0;
            var winFamilyInstance = winElement as FamilyInstance;
            if (winFamilyInstance != null)
            {
                if (winFamilyInstance.Host is Wall)
                    wallThickness = ((Wall)winFamilyInstance.Host).Width;
                else if (winFamilyInstance.Host is RoofBase)
                    wallThickness = winFamilyInstance.Host.GetBuiltInParameterValue((BuiltInParameter)(-1001601), 0.0);
            }
            else if (winElement is Wall)
                wallThickness = ((Wall)winElement).Width;

            wallThickness *= Helper.FootToMeter(1); // in meters
            // Anything below 0.0999 m, such as a 0.3 ft host (0.09144 m), counts as 0, which makes
            // the thickness-based offsets 0 as well.
            if (wallThickness < 0.0999) // weird case for windows directly attached/pasted to the host wall by users
                wallThickness = 0.0;
            return wallThickness;
        }
    }
}

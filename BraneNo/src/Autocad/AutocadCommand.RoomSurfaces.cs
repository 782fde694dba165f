/*
 * These are AutoCAD commands that derive window and room surfaces from drawing geometry.
 * SolidWindowFace loads the existing-scene model into the calculation engine and explodes each
 * selected 3D solid. It then stores as a window face the first of the solid's two largest faces
 * whose upward ray hits nothing in that scene. ExtractRoomSurfaces offers a save first, then
 * ExtractRoomSurfacesStep2 takes over: it explodes the non-room selection through Explode and
 * triangulates it into an acceleration grid. Next it casts rays from points just inside each
 * registered room's perimeter and appends a wall, floor or ceiling layer name to the tag of each
 * shape a ray hits, before moving the tagged entities onto those layers. SubDMeshFromSurface
 * builds square meshes from picked corners, and SELLARIOSetup opens a project setup dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Customization;
using ZENVELOR;
using ZENVELOR.UIBase;
using Autodesk.AutoCAD.DatabaseServices;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.ApplicationServices;
using System.Drawing;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer;
using System.IO;
using BridaNex;
using DrasaVan.Converter;
using DrasaVan.BusinessLayer.Calculation;
using Autodesk.AutoCAD.Geometry;
using System.Windows;
using DrasaVan.BusinessLayer.RegisterBlls;
using DrasaVan.BusinessLayer.Settings;
using static BridaNex.Helper;
using System.Windows.Media;
using System.Windows.Forms;
using System.Windows.Controls;
using ZENVELOR.CommonForms.ViewModel;
using DrasaVan;
using DrasaVan.BusinessLayer;
using AccelerateDataStructure = DrasaVan.DataAccessLayer.Framework.AccelerateDataStructure;

namespace BraneNo.Autocad
{
    public partial class AutocadCommand
    {
        /// <summary>
        /// Turns each selected 3D solid into a closed window face on the window register's default
        /// layer. All faces are inserted inside one transaction, which is committed after every
        /// solid has been handled.
        /// </summary>
        [CommandMethod("SolidWindowFace")]
        public void GetSolidWindowFace()
        {
            try
            {
                ZENVELORBase uiBase = InitializeUIBase();
                PromptSelectionResult prompt = acCurEd.GetSelection();
                if (prompt.Status != PromptStatus.OK)
                {
                    acCurEd.WriteMessage("no entity has been selected.");
                    return;
                }
                ObjectId[] objIds = prompt.Value.GetObjectIds();
                if (objIds.HasNoElement())
                {
                    acCurEd.WriteMessage("no entity has been selected.");
                    return;
                }
                ModelDetails modelDetails;
                LightVector centreOffset;
                // The calculator only hosts the model that LoadModel loads. LoadModel also returns
                // centreOffset, which is later subtracted from face centroids so that they line up
                // with the scene used for tracing.
                var calculator = CalculationFactory.CreateCalculation(RenderingMethod.Basic, CalculationType.UTSI, Regulations.BR209_HEM, 800, 640, RaytracingMethod.GridAccelerator);
                LoadModel(calculator, uiBase.EntityBll.DocumentJobFolder, out centreOffset, out modelDetails, uiBase, false, GROUPS.EXISTING);

                // The scene is chosen from the group that modelDetails reports, not from the
                // EXISTING group passed to LoadModel.
                var calculateIntersect = (modelDetails.GroupName == GROUPS.PROPOSED) ? CalculationBll.ProposedScene : CalculationBll.ExistingScene;
                var winregbll = WindowRegisterBll.GetInstance();
                // The target layer is created in cyan before any face is inserted onto it.
                uiBase.EntityBll.CreateLayer(winregbll.DefaultRegLayer, System.Drawing.Color.Cyan, false, false, false, null);
                // The data layer is given the same AutoCAD transaction, so InsertFace writes are
                // committed or dropped together with it.
                IConnectionDal dal = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;
                {
                    using (Transaction txn = acCurDb.TransactionManager.StartTransaction())
                    {
                        dal.CurrentTransaction = txn;
                        foreach (ObjectId id in objIds)
                        {
                            // Selected objects that are not 3D solids are skipped without a
                            // message.
                            Solid3d solid = txn.GetObject(id, OpenMode.ForRead) as Solid3d;
                            if (solid == null)
                                continue;
                            DBObjectCollection listFaces = new DBObjectCollection();
                            solid.Explode(listFaces);
                            if (listFaces.Count == 0)
                                continue;
                            int faceidx = -1;
                            DrasaVan.DataAccessLayer.Framework.Face window = null;
                            // The exploded pieces are copied into an array so that Array.Sort can
                            // order them; the comparator treats every piece as a Region.
                            DBObject[] res = new DBObject[listFaces.Count];
                            for (int i = 0; i < listFaces.Count; i++)
                            {
                                res[i] = listFaces[i];
                            }
                            // Negating CompareTo sorts by descending area, so areas 2, 8 and 5
                            // become 8, 5, 2 and the largest faces are tried first.
                            Array.Sort(res, (x, y) => {
                                Autodesk.AutoCAD.DatabaseServices.Region regionx = x as Autodesk.AutoCAD.DatabaseServices.Region;
                                Autodesk.AutoCAD.DatabaseServices.Region regionY = y as Autodesk.AutoCAD.DatabaseServices.Region;
                                return regionx.Area.CompareTo(regionY.Area) * -1;
                            });
                            // Only the two largest faces are candidates. A solid that explodes
                            // into a single piece is tested on that one alone.
                            for (int i = 0; i < 2; i++)
                            {
                                if (i >= res.Length)
                                    break;
                                Autodesk.AutoCAD.DatabaseServices.Region region = res[i] as Autodesk.AutoCAD.DatabaseServices.Region;
                                 var points = new List<DrasaVan.DataAccessLayer.Framework.Point3D>();
                                 // Vertices are read from the first loop of the first edge only;
                                 // both breaks leave after one pass, and that loop serves as the
                                 // face outline.
                                 using (var br = new Autodesk.AutoCAD.BoundaryRepresentation.Brep(region))
                                 {
                                     foreach (var cedg in br.Edges)
                                     {
                                         foreach (var ledg in cedg.Loops)
                                         {
                                             foreach (var v in ledg.Vertices)
                                             {
                                                 points.Add(new DrasaVan.DataAccessLayer.Framework.Point3D(v.Point.X, v.Point.Y, v.Point.Z));
                                             }
                                             break;
                                         }
                                         break; // we only need 1 basis edge
                                     }
                                 }
                                var pntFaces = new DrasaVan.DataAccessLayer.Framework.Face(points);
                                pntFaces.Normal = new DrasaVan.DataAccessLayer.Framework.Vector(region.Normal.X, region.Normal.Y, region.Normal.Z);

                                // The centroid is shifted by the negated centreOffset into scene
                                // coordinates and extended along the face normal by 1. A vertical
                                // ray is then cast from there.
                                var centroid = pntFaces.CalculateCentriod();
                                centroid.Transfer(-centreOffset.X, -centreOffset.Y, -centreOffset.Z);
                                centroid.Extent(pntFaces.Normal,1);
                                var ray = new LightRay(centroid.ToLightVector(), new LightVector(0, 0, 1));
                                var r = calculateIntersect.TraceFirst(ray);
                                // A null intersection means nothing lies above this face. The
                                // first such face in largest-first order is taken as the window,
                                // and the search stops.
                                if (ISect.IsNull(r))
                                {
                                    faceidx = i;
                                    window = pntFaces;
                                    break;
                                }
                            }
                            if (faceidx != -1)
                            {
                                // WorldToPlane for the face normal maps the first vertex so that
                                // its Z is the plane's offset along that normal. For example, with
                                // normal (0,0,1) and vertex (2,3,7), the elevation becomes 7.
                                Autodesk.AutoCAD.Geometry.Matrix3d mat =Autodesk.AutoCAD.Geometry.Matrix3d.WorldToPlane(new Vector3d( window.Normal.X, window.Normal.Y, window.Normal.Z));
                                Autodesk.AutoCAD.Geometry.Point3d pnt = new Autodesk.AutoCAD.Geometry.Point3d(window.Vertecies[0].X, window.Vertecies[0].Y, window.Vertecies[0].Z).TransformBy(mat);
                                window.Elevation = pnt.Z ;
                                window.Closed = true;
                                window.LayerName = winregbll.DefaultRegLayer;
                                uiBase.EntityBll.InsertFace(window, dal, false);
                            }
                            else
                            {
                                // Neither candidate face had a clear view upward, so nothing is
                                // inserted for this solid.
                                acCurEd.WriteMessage("couldn't find the correct face orientation on the solid.");
                            }
                        }
                        // The single commit covers every solid. An exception before it disposes
                        // the transaction uncommitted, so none of the faces are kept.
                        txn.Commit();
                    }
                }
            }
            catch (System.Exception ex)
            {
               acCurEd.WriteMessage(ex.Message);
            }
            
        }
        /// <summary>
        /// Builds the requested number of square SubD meshes, each from a picked corner and a side
        /// length, and adds them to model space.
        /// </summary>
        [CommandMethod("SubDMeshFromSurface")]
        public void SubDMeshFromSurface()
        {
            double count = 0;
            PromptResult prompt = acCurEd.GetString("count: ");
            if (prompt.Status != PromptStatus.OK)
                return;
            // double.Parse throws on non-numeric text. The loop runs while i < count, so 2.5 gives
            // three prompts (i = 0, 1, 2).
            count = double.Parse(prompt.StringResult);
            // Every mesh from this run is added in one transaction, which is committed once after
            // the loop.
            using (Transaction txn = acCurDb.TransactionManager.StartTransaction())
            {
                for (int i = 0; i < count; i++)
                {
                    SubDMesh mesh;
                    PromptPointResult prPoint1 = acCurEd.GetPoint("Enter left corner of SubDMesh:");
                    // A cancelled point prompt skips only this iteration; the loop still
                    // continues.
                    if (prPoint1.Status == PromptStatus.OK)
                    {
                        // The picked corner is in UCS; the square is built at its world position.
                        Autodesk.AutoCAD.Geometry.Point3d point1 = prPoint1.Value.TransformBy(acCurEd.CurrentUserCoordinateSystem);
                        PromptDistanceOptions prDistOptsLen = new PromptDistanceOptions("\nEnter SubDMesh length:");
                        prDistOptsLen.UseBasePoint = true;
                        // The base point stays in UCS because GetDistance measures from UCS input.
                        prDistOptsLen.BasePoint = prPoint1.Value;
                        PromptDoubleResult prDistResLen = acCurEd.GetDistance(prDistOptsLen);
                        if (prDistResLen.Status == PromptStatus.OK)
                        {
                            // The square lies in the XY plane at the corner's Z. For example,
                            // corner (1,2,3) with length 4 gives vertices (1,2), (5,2), (5,6) and
                            // (1,6) at elevation 3.
                            Polyline pLine = new Polyline(4);
                            pLine.Closed = true;
                            double X0 = point1.X, Y0 = point1.Y, Z0 = point1.Z;
                            pLine.AddVertexAt(0, new Point2d(X0, Y0), 0, 0, 0);
                            pLine.AddVertexAt(1, new Point2d(X0 + prDistResLen.Value, Y0), 0, 0, 0);
                            pLine.AddVertexAt(2, new Point2d(X0 + prDistResLen.Value, Y0 + prDistResLen.Value), 0, 0, 0);
                            pLine.AddVertexAt(3, new Point2d(X0, Y0 + prDistResLen.Value), 0, 0, 0);
                            pLine.Elevation = Z0;
                            Surface simpleSurface = Surface.CreateFrom(pLine);

                            Autodesk.AutoCAD.DatabaseServices.Face face = new Autodesk.AutoCAD.DatabaseServices.Face(point1,
                                                 new Autodesk.AutoCAD.Geometry.Point3d(X0 + prDistResLen.Value, Y0, Z0),
                                                 new Autodesk.AutoCAD.Geometry.Point3d(X0 + prDistResLen.Value, Y0 + prDistResLen.Value, Z0),
                                                 new Autodesk.AutoCAD.Geometry.Point3d(X0, Y0 + prDistResLen.Value, Z0), true, true, true, true);
                            mesh = Autodesk.AutoCAD.DatabaseServices.SubDMesh.CreateFrom(simpleSurface);
                            // Model space is opened for write each time a mesh is appended.
                            BlockTableRecord btr = (BlockTableRecord)txn.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(acCurDb), OpenMode.ForWrite);
                            btr.AppendEntity(mesh);
                            txn.AddNewlyCreatedDBObject(mesh, true);
                            // The surface and face never join the database, so they are disposed
                            // here. The mesh is owned by the database once AddNewlyCreatedDBObject
                            // has been called.
                            simpleSurface.Dispose();
                            face.Dispose();
                        }
                    }
                }
                txn.Commit();
            }
        }
        /// <summary>
        /// Entry point that asks whether to save before the selected geometry is exploded.
        /// </summary>
        [CommandMethod("ExtractRoomSurfaces")]
        public void ExtractRoomSurfaces()
        {
            ZENVELORBase uiBase = InitializeUIBase();
            string userOption = uiBase.EntityBll.GetUserOptions("\nDo you wish to save a copy of this drawing before exploding?", new string[] {"Yes","No" });
            // For an answer starting with "y", it queues a quick save followed by the
            // extractroomsurfaces command and returns without extracting. Any other answer runs
            // the extraction directly with saveCopy false.
            if (userOption.StartsWith("y"))
            {
                uiBase.EntityBll.SendCommand("._qsave syncCommandComplete extractroomsurfaces ");
                return;
            }
            ExtractRoomSurfacesStep2(false);
        }
        /// <summary>
        /// Tags grid shapes around each registered room with wall, floor or ceiling layer names,
        /// then moves the tagged entities onto those layers in one data-layer transaction.
        /// </summary>
        public void ExtractRoomSurfacesStep2(bool saveCopy)
        {
            try
            {
                var uiBase = InitializeUIBase();
                if (saveCopy)
                {
                    string dwg = Path.GetFileNameWithoutExtension(uiBase.EntityBll.DocumentFilePath);
                    // The copy is named after the drawing plus a day-month-year-hour-minute-second
                    // stamp. It is written to the drawing's folder, and an existing file with that
                    // name is overwritten.
                    string path = Path.Combine(uiBase.EntityBll.DocumentFolderPath, string.Format("{0}_{1:dd-MM-yyyy-HH-mm-ss}.dwg", dwg, DateTime.Now));
                    File.Copy(uiBase.EntityBll.DocumentFilePath, path, true);
                    acCurEd.WriteMessage("Saved a copy to " + path);
                }
                // The suffix prefixes all three layer names and also names the layer filter
                // created at the end.
                string suffix = uiBase.EntityBll.GetUserOptions(string.Format("\nInput suffix for internal layers: Press Esc or Enter to use default (3d_Internal)"), null);
                if (string.IsNullOrWhiteSpace(suffix))
                {
                    suffix = "3d_Internal";
                }
                // Request for objects to be selected in the drawing area
                PromptSelectionOptions options = new PromptSelectionOptions();
                options.MessageForAdding = "select buildings, rooms and windows";
                PromptSelectionResult prompt = acCurEd.GetSelection(options);
                if (prompt.Status != PromptStatus.OK)
                {
                    acCurEd.WriteMessage("no entity has been selected.");
                    return;
                }
                ObjectId[] objIds = prompt.Value.GetObjectIds();
                if (objIds.HasNoElement())
                {
                    acCurEd.WriteMessage("no entity has been selected.");
                    return;
                }
                FacadeBll facadeBll = new FacadeBll();
                // filter selection
                List<ID> rmids = new List<ID>();
                List<ObjectId> oids = objIds.ToList();
                // Registered rooms are moved from the selection into rmids. Decrementing i after
                // RemoveAt keeps the loop from skipping the element that slid into the removed
                // slot.
                for (int i = 0; i < oids.Count; i++)
                {
                    ID id = new ID(oids[i]);
                    if (uiBase.EntityBll.IsRegistered(id, "room"))
                    {
                        rmids.Add(id);
                        oids.RemoveAt(i);
                        i--;
                    }
                }
                // Extraction needs at least one room and at least one other object to act as
                // surrounding geometry.
                if (rmids.HasNoElement())
                {
                    acCurEd.WriteMessage("no windows or rooms has been selected.");
                    return;
                }
                objIds = oids.ToArray();
                if (objIds.HasNoElement())
                {
                    acCurEd.WriteMessage("no object has been selected.");
                    return;
                }
                // Explode replaces compound entities with their pieces. The returned IDs are what
                // gets triangulated.
                var ids = Explode(objIds, uiBase);
                var lShapes = new TriangulateBll().Triangulate<ID>(ids.ToArray(), null, null);
                // The triangulated shapes are keyed under the lowercased PROPOSED group name, and
                // the grid is built for that group.
                Dictionary<string, List<LEntity>> shapes = new Dictionary<string, List<LEntity>>() {
                    { GROUPS.PROPOSED.ToString().ToLower(), lShapes }
                };
                var grid = AccelerateBll.CreateModelGrid(null, shapes, GROUPS.PROPOSED, null, 0, 0d);
                if (grid == null)
                {
                    acCurEd.WriteMessage("cannot create grid");
                    return;
                }
                var bari = 0.5;
                // tol is sin(1.5°), about 0.026. A normal component inside ±tol counts as zero, so
                // a normal within 1.5° of horizontal marks a wall and one within 1.5° of vertical
                // marks a floor or ceiling.
                var tol = Math.Sin(Helper.ToRadian(1.5));
                // Casts the ray against obj and, on a hit, appends "#" and a layer name to the tag
                // of the shape actually hit. For example, tag "A1" becomes "A1#3d_Internal_Walls".
                // It returns true only when the ray is visible and an intersection came back.
                Func<LightRay, LEntity, bool> setSurfaceLayer = (ray, obj) =>
                {
                    ISect sect = null;
                    if (grid.IsVisibile(ray, obj, null,true, out sect)&& sect !=null)
                    {
                        var n = sect.Normal;
                        // A near-zero Z normal, for example (0.6, 0.8, 0.01), is classed as a
                        // wall.
                        if (n.Z > -tol && n.Z < tol)
                        {
                            sect.Thing.Tag = string.Format("{0}#{1}", sect.Thing.Tag, suffix + "_Walls");
                        }
                        else if (n.X > -tol && n.X < tol && n.Y > -tol && n.Y < tol)
                        {
                            // A horizontal surface below the room's sample point (the ray heads
                            // down) is a floor, and one above it is a ceiling, whichever way it faces.
                            var t = ray.Dir.Z < 0;
                            sect.Thing.Tag = string.Format("{0}#{1}", sect.Thing.Tag, t ? suffix + "_Floors" : suffix + "_Ceilings");
                        }
                        else
                        {
                            // Sloped surfaces, for example one with normal (0.5, 0, 0.87), fall
                            // through to ceilings.
                            sect.Thing.Tag = string.Format("{0}#{1}", sect.Thing.Tag, suffix + "_Ceilings");
                        }
                        return true;
                    }
                    return false;
                };
                // unit pads the room box by 0.6 on every side in the overlap test below.
                var unit = 0.6;
                foreach (var rmid in rmids)
                {
                    Room room = null;
                    try
                    {
                        room = uiBase.RoomBll.GetBy(rmid);
                        room.Face.RemoveRedundantVertices();
                        var perimeterGps = new List<GridPoint>();
                        // The perimeter grid points built from the room's vertices are passed to
                        // OffsetPointFromPrimeter for each vertex.
                        room.Face.Vertecies.ForEach(p => {
                            perimeterGps.Add(new GridPoint(p.ToLightVector(), LightVector.One, null));
                        });
                        // The sign of the 0.3 offset follows the face winding, which the method
                        // uses to place each sample point on the room's inner side.
                        var dist = room.Face.IsClockWise ? 0.3 : -0.3;
                        var maxZ = double.MinValue;
                        var pnts = new List<LightVector>();
                        // Each sample point is raised to half the clear height above it. For
                        // example, a ray hitting geometry 2.8 above lifts the point by 1.4; with
                        // no hit, half of CeilingHeight is used. maxZ keeps the tallest height
                        // found.
                        for (int i = 0; i < room.Face.Vertecies.Count; i++)
                        {
                            var pnt = room.OffsetPointFromPrimeter(i, dist, perimeterGps);
                            var ray = new LightRay(pnt, new LightVector(0, 0, 1),0.01);
                            var res = grid.TraceFirst(ray);
                            if (!ISect.IsNull(res))
                            {
                                pnt.Z += res.Dist * 0.5;
                                if (res.Dist > maxZ)
                                    maxZ = res.Dist;
                            }
                            else
                            {
                                pnt.Z += room.CeilingHeight * 0.5;
                                if (room.CeilingHeight > maxZ)
                                    maxZ = room.CeilingHeight;
                            }
                            pnts.Add(pnt);
                        }
                        // The room's 2D box is raised at the top by maxZ, so a face box whose top
                        // Z is 0 with maxZ 2.8 ends at 2.8.
                        var bbox = new LBBox(room.Face.BoundingBox.BottomLeft.ToLightVector(), room.Face.BoundingBox.TopRight.ToLightVector());
                        bbox.Extends[1].Z = bbox.Extends[1].Z + maxZ;
                        // Every sample point is tested against every shape in the grid.
                        for (int i = 0; i < pnts.Count; i++)
                        {
                            var pStart = pnts[i];
                            for (int j = 0; j < grid.Shapes.Length; j++)
                            {
                                try
                                {
                                    if (grid.Shapes[j] is AccelerateDataStructure.Grid)
                                        continue;
                                    var obj = grid.Shapes[j];
                                    if (string.IsNullOrWhiteSpace(obj.Tag))
                                    {
                                        acCurEd.WriteMessage("\nunexpected triangle with no handle id");
                                        continue;
                                    }
                                    var tkns = obj.Tag.Split('#');
                                    // Shapes with a non-negative EntityType are skipped, and so
                                    // are shapes whose tag already carries a layer after "#", so
                                    // they are not aimed at again.
                                    if (obj.EntityType >= 0)
                                        continue;
                                    if (tkns.Length > 1)
                                        continue;
                                    bool validVoxel = false;
                                    // Axis-aligned overlap test between the shape's box and the
                                    // padded room box. Shapes outside it are never cast at.
                                    if ((obj.BoundingBox.Extends[0].X <= bbox.Extends[1].X + unit && obj.BoundingBox.Extends[1].X >= bbox.Extends[0].X - unit)
                                        && (obj.BoundingBox.Extends[0].Y <= bbox.Extends[1].Y + unit && obj.BoundingBox.Extends[1].Y >= bbox.Extends[0].Y - unit)
                                        && (obj.BoundingBox.Extends[0].Z <= bbox.Extends[1].Z + unit && obj.BoundingBox.Extends[1].Z >= bbox.Extends[0].Z - unit))
                                    {
                                        // The first ray aims at the centre of the shape's bounding
                                        // box.
                                        var pEnd = (obj.BoundingBox.Extends[0] + obj.BoundingBox.Extends[1]) * 0.5;
                                        var dir = pEnd - pStart;
                                        dir.Normalize();
                                        LightRay ray = new LightRay(pStart, dir, 0);
                                        validVoxel = setSurfaceLayer(ray, obj);
                                    }
                                    else
                                        continue;
                                    // If the centre ray gives no hit, the triangle is split by
                                    // TrianglesBarycentre with bari. Each resulting quad centre is
                                    // tried as a target in turn.
                                    if (!validVoxel)
                                    {
                                        var poly = obj as LightTriangle;
                                        List<DrasaVan.DataAccessLayer.Framework.Point3D> trianglePoints = new List<DrasaVan.DataAccessLayer.Framework.Point3D>();
                                        trianglePoints.Add(new DrasaVan.DataAccessLayer.Framework.Point3D(poly.P0.X, poly.P0.Y, poly.P0.Z));
                                        trianglePoints.Add(new DrasaVan.DataAccessLayer.Framework.Point3D(poly.P1.X, poly.P1.Y, poly.P1.Z));
                                        trianglePoints.Add(new DrasaVan.DataAccessLayer.Framework.Point3D(poly.P2.X, poly.P2.Y, poly.P2.Z));
                                        var quads = facadeBll.TrianglesBarycentre(trianglePoints, bari);
                                        if (quads.HasElement())
                                        {
                                            validVoxel = false;
                                            foreach (var q in quads)
                                            {
                                                var pEnd = q.Face.Centre.ToLightVector();
                                                var dir = pEnd - pStart;
                                                dir.Normalize();
                                                LightRay ray = new LightRay(pStart, dir, 0);
                                                // The assignment records the result, and the first
                                                // quad that gives a hit stops the search.
                                                if (validVoxel = setSurfaceLayer(ray, obj))
                                                    break;
                                            }
                                        }
                                    }
                                }
                                catch
                                {
                                    // A failure on one shape is reported, and the loop moves on to
                                    // the next shape.
                                    acCurEd.WriteMessage("\nfailed to intersect tri " + room.UniqueId);
                                }
                            }
                        }
                    }
                    catch
                    {
                        // A failure anywhere in a room is reported when the room was loaded, and
                        // processing continues with the next room.
                        if (room != null)
                            acCurEd.WriteMessage("\ncannot extract surfaces for room " + room.UniqueId);
                    }
                   
                }
                // The ceiling layer is yellow, the wall layer magenta and the floor layer green.
                System.Drawing.Color ceilingC = System.Drawing.Color.FromArgb(255, 255, 255, 0);
                System.Drawing.Color wallC = System.Drawing.Color.FromArgb(255, 255, 0, 255);
                System.Drawing.Color floorC = System.Drawing.Color.FromArgb(255, 0, 255, 0);
                uiBase.EntityBll.CreateLayer(suffix + "_Ceilings", ceilingC, false, false, false, null);
                uiBase.EntityBll.CreateLayer(suffix + "_Walls", wallC, false, false, false, null);
                uiBase.EntityBll.CreateLayer(suffix + "_Floors", floorC, false, false, false, null);
                // The filter is deleted and recreated so it matches every layer named with the
                // suffix plus an underscore, for example "*3d_Internal_*".
                uiBase.EntityBll.DeleteLayerFilter(suffix);
                uiBase.EntityBll.CreateLayerFilter(suffix, "NAME==\"*" + suffix + "_*\"");
                try
                {
                    // All layer changes share one connection transaction, which is committed after
                    // the loop.
                    conn.StartTransaction();
                    // move every tagged shape onto its surface layer
                    for (int i = 0; i < grid.Shapes.Length; i++)
                    {
                        var shape = grid.Shapes[i];
                        if (shape is AccelerateDataStructure.Grid)
                            continue;
                        if (string.IsNullOrWhiteSpace(shape.Tag))
                            continue;
                        // v[0] is the entity ID and v[1] the first layer appended to the tag. Any
                        // later suffixes are ignored.
                        var v = shape.Tag.Split('#');
                        if (v.Length == 1)
                            continue;
                        uiBase.EntityBll.UpdateEntityLayer(new ID(v[0]), v[1], conn);
                    }
                    conn.CommitTransaction();
                    acCurEd.WriteMessage("extract room surfaces is complete");

                }
                catch
                {
                    acCurEd.WriteMessage("failed to update entities layers");
                }
                finally
                {
                    // The connection is disposed in the finally block whether or not the commit
                    // succeeded.
                    if (conn != null)
                        conn.Dispose(false);
                }
            }
            catch (System.Exception)
            {
                // Errors outside the inner handlers propagate to the caller unchanged.
                throw;
            }
        }
        public static bool firstTime = true;
        #region Setup
        /// <summary>
        /// Opens the project setup window; any exception is reported on the command line instead of
        /// propagating.
        /// </summary>
        [CommandMethod("SELLARIOSetup")]
        public void Setup()
        {
            try
            {
                var uiBase = InitializeUIBase();
                ZENVELOR.CommonForms.View.ProjectSetup setupDialog = new ZENVELOR.CommonForms.View.ProjectSetup(uiBase);
                ShowWpfWindow(setupDialog, "ProjectStartupSetup");
            }
            catch (System.Exception ex)
            {
                acCurEd.WriteMessage(ex.Message);
            }
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Collects the IDs to triangulate. Regions and faces are kept, and so are lines and
        /// polylines with positive thickness. Flat polylines are kept only when registered as
        /// windows, while points and text are dropped. Anything else is exploded into model space,
        /// and its pieces replace it. An exception stops the loop before the commit, but the IDs
        /// gathered so far are still returned.
        /// </summary>
        private List<ID> Explode(ObjectId[] ids, ZENVELORBase uiBase)
        {
            List<ID> res = new List<ID>();
            try
            {
                using (Transaction txn = acCurDb.TransactionManager.StartTransaction())
                {
                    for (int i = 0; i < ids.Length; i++)
                    {
                        // Entities are opened for write because exploded originals are erased
                        // later in the loop.
                        Autodesk.AutoCAD.DatabaseServices.Entity ent = txn.GetObject(ids[i], OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.Entity;
                        if (ent == null)
                        {
                            acCurEd.WriteMessage(string.Format("\nobject {0} is not derived from Entity type", ent.GetType().ToString()));
                            continue;
                        }
                        ID id = new ID(ids[i]);
                        if (ent is Autodesk.AutoCAD.DatabaseServices.Region || ent is Autodesk.AutoCAD.DatabaseServices.Face  )
                        {
                            res.Add(id);
                            continue;
                        }
                        if (ent is Autodesk.AutoCAD.DatabaseServices.Line)
                        {
                            var l = ent as Autodesk.AutoCAD.DatabaseServices.Line;
                            // A line with zero thickness has no extruded surface to triangulate,
                            // so it is dropped.
                            if (l.Thickness  <= 0)
                                continue;
                            res.Add(id);
                            continue;
                        }
                        if (ent is Autodesk.AutoCAD.DatabaseServices.Polyline)
                        {
                            var pol = ent as Autodesk.AutoCAD.DatabaseServices.Polyline;
                            if (pol.Thickness <= 0)
                            {
                                if( uiBase.EntityBll.IsRegistered(id, "window"))
                                {
                                    res.Add(id);
                                }
                                continue;
                            }
                            res.Add(id);
                            continue;
                        }
                        if (ent is Autodesk.AutoCAD.DatabaseServices.DBPoint || ent is Autodesk.AutoCAD.DatabaseServices.DBText)
                            continue;
                        DBObjectCollection objs = new DBObjectCollection();
                        try
                        {
                            // An entity that cannot be exploded is reported and left out of the
                            // result.
                            ent.Explode(objs);
                        }
                        catch
                        {
                            acCurEd.WriteMessage(string.Format("\nfailed to explode object {0}", ent.GetType().ToString()));
                            continue;
                        }
                        if (objs.Count == 0)
                        {
                            // When an explode yields nothing, the original entity is kept as-is.
                            acCurEd.WriteMessage(string.Format("\nno explode object {0}", i));
                            res.Add(id);
                            continue;
                        }
                        foreach (DBObject o in objs)
                        {
                            // Each piece is inserted into model space, and the ID it gets there
                            // replaces the original's. Pieces that fail to insert are skipped.
                            var oid = uiBase.EntityBll.InsertEntity(o, "Model");
                            if (oid == null)
                            {
                                acCurEd.WriteMessage(string.Format("\ncannot insert exploded object {0}", i));
                                continue;
                            }
                            res.Add(oid);
                        }
                        // The original is erased only after all of its pieces have been handled.
                        ent.Erase();
                        ent.Dispose();
                    }
                    // One commit covers every erase performed in this loop.
                    txn.Commit();
                }
            }
            catch (System.Exception ex)
            {
                acCurEd.WriteMessage(ex.Message);
            }
            return res;
        }
        #endregion
    }
}

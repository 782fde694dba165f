/*
 * Three AutoCAD commands that turn drawing geometry into Face and point records written through
 * EntityBll. PentagonBarycentric stores a unit regular pentagon as a face and lays a grid over it.
 * It then maps each grid point onto a picked five-vertex polyline with Wachspress-style area
 * weights, storing each mapped point next to its grid point. SolidBiggestFace and RegSolidFace
 * each build a Face from a solid face: the vertices of the first Brep loop reached, the region's
 * normal, and the plane's elevation along that normal, all on the default register layer. Both
 * commands give one drawing transaction to the data-layer connection before inserting, and commit
 * it once after every selected item is handled.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.BoundaryRepresentation;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using BridaNex;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.RegisterBlls;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Color = Autodesk.AutoCAD.Colors.Color;
using Region = Autodesk.AutoCAD.DatabaseServices.Region;
using Face = DrasaVan.DataAccessLayer.Framework.Face;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;

namespace BraneNo.Autocad
{
    public partial class AutocadCommand
    {
        #region
        /// <summary>
        /// Command that maps sample points of a reference pentagon onto a user-picked pentagon.
        /// Vertex k of the picked polyline is paired with reference vertex k, so the result depends
        /// on the polyline's start vertex and direction.
        /// </summary>
        [CommandMethod("PentagonBarycentric")]
        public void Barycentric()
        {
            try
            {
                // Unit-radius regular pentagon centred on the origin, with vertex 0 at the top and
                // the rest going clockwise. It is symmetric about the Y axis, which the mirrored
                // -alpha samples below rely on.
                List<Point3D> standardVrtxs = new List<Point3D>
                {
                    new Point3D(0, 1, 0),
                    new Point3D(Math.Cos(Helper.ToRadian(18)), Math.Sin(Helper.ToRadian(18)), 0),
                    new Point3D(Math.Cos(Helper.ToRadian(54)), -Math.Sin(Helper.ToRadian(54)), 0),
                    new Point3D(-Math.Cos(Helper.ToRadian(54)), -Math.Sin(Helper.ToRadian(54)), 0),
                    new Point3D(-Math.Cos(Helper.ToRadian(18)), Math.Sin(Helper.ToRadian(18)), 0)
                };


                // The reference pentagon is stored as a closed face with a +Z normal, and its
                // vertices later give the edge lines that clip the sample grid.
                var face = new Face(standardVrtxs)
                {
                    Normal = new Vector(0,0,1),
                    Closed = true
                };
                var ent = new EntityBll();
                // Called without a connection, so this insert does not join any drawing
                // transaction.
                ent.InsertFace(face);

                // Triangle area as half the length of the cross product of two edge vectors. It is
                // 0 for collinear points.
                Func<LightVector, LightVector, LightVector, double> area = delegate (LightVector v0, LightVector v1, LightVector v2)
                {
                    var cross = (v1 - v0).Cross(v2 - v1);
                    return Math.Sqrt(cross.Dot(cross)) * 0.5;
                };
                // Wachspress weight of the middle vertex v1: the area of the corner triangle (v0,
                // v1, v2) divided by the product of the areas that x forms with the two edges
                // meeting at v1.
                Func<LightVector, LightVector, LightVector, LightVector, double> weight = delegate (LightVector v0, LightVector v1, LightVector v2, LightVector x)
                {
                    return area(v0, v1, v2) / (area(x, v1, v2) * area(x, v0, v1));
                };
                // Normalised weight of vertex index at point x. Neighbours wrap around the list,
                // so for index 0 the previous vertex is the last one, and for the last index the
                // next is vertex 0.
                Func<LightVector, int, double> barycentric = delegate (LightVector x, int index)
                 {
                     LightVector v0 = LightVector.Zero;
                     if (index == 0)
                     {
                         v0 = standardVrtxs[standardVrtxs.Count - 1].ToLightVector();
                     }
                     else
                     {
                         v0 = standardVrtxs[index - 1].ToLightVector();
                     }
                     LightVector v1 = standardVrtxs[index].ToLightVector();
                     LightVector v2 = LightVector.Zero;
                     if (index == standardVrtxs.Count - 1)
                     {
                         v2 = standardVrtxs[0].ToLightVector();
                     }
                     else
                     {
                         v2 = standardVrtxs[index + 1].ToLightVector();
                     }
                     // Numerator for the requested vertex. The loop below sums the same weight for
                     // every vertex, so all coordinates at one x add up to 1.
                     double up = weight(v0, v1, v2, x);
                     double down = 0;
                     // v0, v1 and v2 are reused here. Each pass rebuilds the same cyclic triple as
                     // above for vertex i.
                     for (int i = 0; i < standardVrtxs.Count; i++)
                     {
                         if (i == 0)
                         {
                             v0 = standardVrtxs[standardVrtxs.Count - 1].ToLightVector();
                         }
                         else
                         {
                             v0 = standardVrtxs[i - 1].ToLightVector();
                         }
                         v1 = standardVrtxs[i].ToLightVector();
                         if (i == standardVrtxs.Count - 1)
                         {
                             v2 = standardVrtxs[0].ToLightVector();
                         }
                         else
                         {
                             v2 = standardVrtxs[i + 1].ToLightVector();
                         }
                         down += weight(v0, v1, v2, x);
                     }
                     // Example: at the centre x = (0,0), all five weights are equal by symmetry,
                     // so each coordinate is 0.2 and the mapped point is the average of the picked
                     // vertices.
                     return up / down;
                 };

                List<LightVector> pentaVrtxs = new List<LightVector>();
                Polyline polyline = null;
                // Only the first selected object is read. Anything that is not a Polyline ends the
                // command silently.
                PromptSelectionResult psr = acCurEd.GetSelection(new PromptSelectionOptions());
                if (psr.Status != PromptStatus.OK)
                {
                    return;
                }
                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {
                    polyline = trans.GetObject(psr.Value[0].ObjectId, OpenMode.ForRead) as Polyline;
                    if (polyline == null)
                    {
                        return;
                    }
                    // Unique vertices are gathered in polyline order. A closing vertex that
                    // repeats the first within 1E-5 on every axis is dropped, so a pentagon drawn
                    // with five or six points both give five.
                    for (int i = 0; i < polyline.NumberOfVertices; i++)
                    {
                        Point3d tempVrtx = polyline.GetPoint3dAt(i);
                        bool isContains = false;
                        for (int j = 0; j < pentaVrtxs.Count; j++)
                        {
                            LightVector temp = pentaVrtxs[j];
                            if (Math.Abs(tempVrtx.X - temp.X) < 1E-5 &&
                                Math.Abs(tempVrtx.Y - temp.Y) < 1E-5 &&
                                Math.Abs(tempVrtx.Z - temp.Z) < 1E-5)
                            {
                                isContains = true;
                                break;
                            }
                        }
                        if (!isContains)
                        {
                            pentaVrtxs.Add(new LightVector(tempVrtx.X, tempVrtx.Y, tempVrtx.Z));
                        }
                    }
                }
                // A wrong count is reported and ends the command. The weights always come from
                // the five reference vertices, so each picked vertex must match one of them.
                if (pentaVrtxs.Count != 5)
                {
                    acCurEd.WriteMessage("wrong number of vertices:" + pentaVrtxs.Count.ToString());
                    return;
                }
                List<Point3D> interpolatedPts = new List<Point3D>();
                // The grid step is 1/5, so alpha and beta take 0, 0.2, 0.4, 0.6 and 0.8. 1.0 is
                // never reached.
                int numVrtxsOnX = 5, numVrtsOnY = 5;
                double deltaAlpha = 1.0 / numVrtxsOnX;
                double deltaBeta = 1.0 / numVrtsOnY;
                double alpha = 0, beta = 0;
                for (int i = 0; i < numVrtxsOnX; i++)
                {
                    alpha = i * deltaAlpha;
                    for (int j = 0; j < numVrtsOnY; j++)
                    {
                        beta = j * deltaBeta;
                        // x0 and b0 are the slope and intercept of the line through reference
                        // vertices 0 and 1 (the upper-right edge), and x1 and b1 are those of the
                        // line through vertices 1 and 2 (the right edge).
                        double x0 = (face.Vertecies[1].Y - face.Vertecies[0].Y) / (face.Vertecies[1].X - face.Vertecies[0].X);
                        double b0 = face.Vertecies[0].Y - x0 * face.Vertecies[0].X;
                        double x1 = (face.Vertecies[2].Y - face.Vertecies[1].Y) / (face.Vertecies[2].X - face.Vertecies[1].X);
                        double b1 = face.Vertecies[1].Y - x1 * face.Vertecies[1].X;
                        double interBeta0 = x0 * alpha + b0;
                        double interBeta1 = x1 * alpha + b1;
                        // Beta only grows within the inner loop, so once it passes the upper edge
                        // no later j can be inside. Example: alpha = 0.8 gives interBeta0 ≈ 1 -
                        // 0.7265*0.8 ≈ 0.419, so beta 0, 0.2 and 0.4 are kept and 0.6 breaks.
                        if(beta > interBeta0)
                        {
                            break;
                        }
                        // Points below the right edge's line are outside the pentagon. For alpha
                        // up to 0.8, interBeta1 ≤ about -0.156, so no non-negative beta is skipped
                        // here.
                        if (beta < interBeta1)
                        {
                            continue;
                        }
                        // Each mapped point is the weighted sum of the picked vertices, with
                        // weights taken at the grid point on the reference pentagon.
                        LightVector x = new LightVector(alpha, beta, 0);
                        LightVector currentPt = LightVector.Zero;
                        for (int k = 0; k < pentaVrtxs.Count; k++)
                        {
                            currentPt += pentaVrtxs[k] * barycentric(x, k);
                        }
                        interpolatedPts.Add(new Point3D(currentPt.X, currentPt.Y, currentPt.Z));
                        // Each mapped point is followed by its source grid point, lifted to the
                        // mapped point's Z, so the two are stored as consecutive pairs.
                        interpolatedPts.Add(new Point3D(alpha, beta, currentPt.Z));  
                        // The same sample mirrored to the left half of the reference pentagon.
                        x = new LightVector(-alpha, beta, 0);
                        currentPt = LightVector.Zero;
                        for (int k = 0; k < pentaVrtxs.Count; k++)
                        {
                            currentPt += pentaVrtxs[k] * barycentric(x, k);
                        }
                        interpolatedPts.Add(new Point3D(currentPt.X, currentPt.Y, currentPt.Z));
                        interpolatedPts.Add(new Point3D(-alpha, beta, currentPt.Z));

                    }
                }
                for (int i = 0; i < numVrtxsOnX; i++)
                {
                    alpha = i * deltaAlpha;
                    for (int j = 0; j < numVrtsOnY; j++)
                    {
                        // The second pass covers the lower half, with beta going 0, -0.2, … -0.8.
                        beta = j * -deltaBeta;
                        double x1 = (face.Vertecies[2].Y - face.Vertecies[1].Y) / (face.Vertecies[2].X - face.Vertecies[1].X);
                        double b1 = face.Vertecies[1].Y - x1 * face.Vertecies[1].X;
                        double interBeta1 = x1 * alpha + b1;

                        // For alpha up to vertex 2's X (≈ 0.588), the only limit is the bottom
                        // edge at vertex 2's Y (≈ -0.809), so all five beta rows pass.
                        if (alpha <= face.Vertecies[2].X && beta >= face.Vertecies[2].Y)
                        {
                            LightVector x = new LightVector(alpha, beta, 0);
                            LightVector currentPt = LightVector.Zero;
                            for (int k = 0; k < pentaVrtxs.Count; k++)
                            {
                                currentPt += pentaVrtxs[k] * barycentric(x, k);
                            }
                            interpolatedPts.Add(new Point3D(currentPt.X, currentPt.Y, currentPt.Z));

                            interpolatedPts.Add(new Point3D(alpha, beta, currentPt.Z));
                            x = new LightVector(-alpha, beta, 0);
                            currentPt = LightVector.Zero;
                            for (int k = 0; k < pentaVrtxs.Count; k++)
                            {
                                currentPt += pentaVrtxs[k] * barycentric(x, k);
                            }
                            interpolatedPts.Add(new Point3D(currentPt.X, currentPt.Y, currentPt.Z));
                            interpolatedPts.Add(new Point3D(-alpha, beta, currentPt.Z));
                        }
                        else if (alpha > face.Vertecies[2].X && beta >= interBeta1)
                        {
                            // Right of vertex 2, points must lie above the right edge's line.
                            // Example: alpha = 0.6 gives interBeta1 ≈ 3.078*0.6 - 2.618 ≈ -0.771,
                            // so beta down to -0.6 is kept and -0.8 is not.
                            LightVector x = new LightVector(alpha, beta, 0);
                            LightVector currentPt = LightVector.Zero;
                            for (int k = 0; k < pentaVrtxs.Count; k++)
                            {
                                currentPt += pentaVrtxs[k] * barycentric(x, k);
                            }
                            interpolatedPts.Add(new Point3D(currentPt.X, currentPt.Y, currentPt.Z));

                            interpolatedPts.Add(new Point3D(alpha, beta, currentPt.Z));
                            x = new LightVector(-alpha, beta, 0);
                            currentPt = LightVector.Zero;
                            for (int k = 0; k < pentaVrtxs.Count; k++)
                            {
                                currentPt += pentaVrtxs[k] * barycentric(x, k);
                            }
                            interpolatedPts.Add(new Point3D(currentPt.X, currentPt.Y, currentPt.Z));
                            interpolatedPts.Add(new Point3D(-alpha, beta, currentPt.Z));
                        }

                    }
                }
                // All pairs from both passes are stored in one call.
                ent.InsertPoints(interpolatedPts);
            }
            catch (System.Exception ex)
            {
                // Any failure, including a throw from the data layer, is reported on the command
                // line instead of escaping the command.
                acCurEd.WriteMessage(ex.Message);
            }
        }

        #endregion

        #region
        /// <summary>
        /// Command that stores the largest planar face of each selected solid as a Face on the
        /// default register layer.
        /// </summary>
        [CommandMethod("SolidBiggestFace")]
        public void GetSolidBiggestFace()
        {
            // select a solid object
            try
            {
                PromptSelectionResult res = acCurEd.GetSelection();
                if (res.Status != PromptStatus.OK)
                {
                    acCurEd.WriteMessage("no entity has been selected.");
                    return;
                }

                // The object ids must be non-empty before any layer or connection is created.
                ObjectId[] objectIds = res.Value.GetObjectIds();
                if (objectIds.HasNoElement())
                {
                    acCurEd.WriteMessage("no entity has been selected.");
                    return;
                }

                WindowRegisterBll regStorage = WindowRegisterBll.GetInstance();
                EntityBll entBll = new EntityBll();
                // The target layer is created first so every stored face can be placed on it.
                entBll.CreateLayer(regStorage.DefaultRegLayer, System.Drawing.Color.Cyan);
                // The connection is created once and shared by every insert in the loop below.
                IConnectionDal conn = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;
                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {
                    // Binding the connection to this transaction makes each InsertFace run inside
                    // it, and the single Commit below ends it. An exception skips the Commit, and
                    // disposing an uncommitted AutoCAD transaction aborts it.
                    conn.CurrentTransaction = trans;
                    foreach (var objid in objectIds)
                    {
                        // Selected objects that are not solids are skipped without a message.
                        Solid3d solid = trans.GetObject(objid, OpenMode.ForRead) as Solid3d;
                        if(solid == null)
                        {
                            continue;
                        }
                        var edges = new DBObjectCollection();
                        // Exploding a solid fills the collection with its parts and leaves the
                        // solid itself in the drawing. Only the Region parts are compared below.
                        solid.Explode(edges);
                        if(edges.Count == 0)
                        {
                            continue;
                        }
                        Region bigFace = null;
                        // Starting at Double.MinValue lets the first region always win. When areas
                        // are equal, the earlier region is kept.
                        double maxArea = Double.MinValue;
                        List<Point3D> vertices;
                        Face face;
                        foreach (Entity item in edges)
                        {
                            var region = item as Region;
                            if(region == null)
                            {
                                continue;
                            }
                            if(region.Area > maxArea)
                            {
                                maxArea = region.Area;
                                bigFace = region;
                            }
                        }
                        if(bigFace == null)
                        {
                            continue;
                        }

                        vertices = new List<Point3D>();
                        // The Brep gives the region's topology. The two breaks mean only the
                        // vertices of the first loop found on the first edge are read.
                        using (Brep brep = new Brep(bigFace))
                        {
                            foreach (var edge in brep.Edges)
                            {
                                foreach (var loop in edge.Loops)
                                {
                                    foreach (var vertex in loop.Vertices)
                                    {
                                        vertices.Add(new Point3D(vertex.Point.X, vertex.Point.Y, vertex.Point.Z));
                                    }
                                    //all vertices of the face
                                    break;
                                }
                                break;
                            }
                        }
                        face = new Face(vertices);
                        face.Normal = new Vector(bigFace.Normal.X, bigFace.Normal.Y, bigFace.Normal.Z);
                        // WorldToPlane maps world coordinates into the plane whose normal is the
                        // face normal. The Z of any point on the face is then its offset along
                        // that normal, and that offset is stored as the elevation.
                        Matrix3d wcs2Ucs = Matrix3d.WorldToPlane(new Vector3d(face.Normal.X, face.Normal.Y, face.Normal.Z));
                        var pt = new Point3d(face.Vertecies[0].X, face.Vertecies[0].Y, face.Vertecies[0].Z).TransformBy(wcs2Ucs);
                        face.Elevation = pt.Z;
                        face.Closed = true;
                        face.LayerName = regStorage.DefaultRegLayer; 
                        entBll.InsertFace(face, conn);
                    }
                    // Committed once, after every selected solid has been handled.
                    trans.Commit();
                }
            }
            catch (System.Exception ex)
            {
                acCurEd.WriteMessage(ex.Message);
            }
        }

        #endregion
        #region
        /// <summary>
        /// Command that stores each solid face the user picks as a Face on the default register
        /// layer.
        /// </summary>
        [CommandMethod("RegSolidFace")]
        public void RegisterSolidFace()
        {
            try
            {
                SubentityType expectedType = SubentityType.Face;

                // select a solid     
                PromptSelectionOptions pso = new PromptSelectionOptions();
                pso.MessageForAdding = "\nSelect solid face";
                // Sub-selection lets the user pick individual faces of a solid, and those faces
                // come back as subentities of the selected object.
                pso.ForceSubSelections = true;
                PromptSelectionResult psr = acCurEd.GetSelection(pso);

                // Value is checked rather than Status, so cancelling or an empty pick ends the
                // command quietly.
                if (psr.Value == null || psr.Value.Count == 0)
                {
                    return;
                }

                WindowRegisterBll regStorage = WindowRegisterBll.GetInstance();
                EntityBll entBll = new EntityBll();
                entBll.CreateLayer(regStorage.DefaultRegLayer, System.Drawing.Color.Cyan);
                IConnectionDal conn = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;
                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {
                    // Each picked face is stored: the faces picked on one solid come as that item's subentities.
                    foreach (var (item, subObj) in psr.Value.Cast<SelectedObject>().SelectMany(o => o.GetSubentities().DefaultIfEmpty().Select(s => (o, s))))
                    {
                        // The class is tested against Solid3d before the object is opened, so
                        // non-solids are reported and skipped.
                        if (!item.ObjectId.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(Solid3d))))
                        {
                            acCurEd.WriteMessage("\nYou didn't select a solid, please try again...");
                            continue;
                        }


                        // get the solid
                        Solid3d solid = trans.GetObject(item.ObjectId, OpenMode.ForRead) as Solid3d;

                        // Picked edges and vertices are rejected, so only face subentities go on.
                        if (expectedType != subObj.FullSubentityPath.SubentId.Type)
                        {
                            acCurEd.WriteMessage("\nInvalid Subentity Type: " + subObj.FullSubentityPath.SubentId.Type.ToString() + ", please try again...");
                            continue;
                        }
                        SubentityId subentId = subObj.FullSubentityPath.SubentId;
                        // The path is rebuilt from the solid's own id and the picked subentity id,
                        // then used to get that face as a separate Region entity. The using block
                        // disposes that entity.
                        FullSubentityPath subEntPath = new FullSubentityPath(new ObjectId[] { solid.ObjectId }, subentId);
                        using (Entity subEnt = solid.GetSubentity(subEntPath))
                        {
                            Region currFace = subEnt as Region;
                            if (currFace == null)
                            {
                                continue;
                            }
                            List<Point3D> vertices;
                            // As in SolidBiggestFace, only the first loop found on the first edge
                            // gives the vertices.
                            using (Brep brep = new Brep(currFace))
                            {
                                vertices = new List<Point3D>();
                                foreach (var edge in brep.Edges)
                                {
                                    foreach (var loop in edge.Loops)
                                    {
                                        foreach (var vertex in loop.Vertices)
                                        {
                                            vertices.Add(new Point3D(vertex.Point.X, vertex.Point.Y, vertex.Point.Z));
                                        }
                                        //all vertices of the face
                                        break;
                                    }
                                    break;
                                }
                            }
                            var face = new Face(vertices);
                            face.Normal = new Vector(currFace.Normal.X, currFace.Normal.Y, currFace.Normal.Z);
                            Matrix3d wcs2Ucs = Matrix3d.WorldToPlane(new Vector3d(face.Normal.X, face.Normal.Y, face.Normal.Z));
                            // The first vertex is moved into the face's plane system, and its Z
                            // becomes the plane elevation along the normal.
                            var pt = new Point3d(face.Vertecies[0].X, face.Vertecies[0].Y, face.Vertecies[0].Z).TransformBy(wcs2Ucs);
                            face.Elevation = pt.Z;
                            face.Closed = true;
                            face.LayerName = regStorage.DefaultRegLayer;
                            // Set on every pass, so each insert runs inside the one drawing
                            // transaction committed below.
                            conn.CurrentTransaction = trans;
                            entBll.InsertFace(face, conn);
                        }
                    }
                    // A single commit covers every face stored in the loop.
                    trans.Commit();
                }
            }
            catch (System.Exception ex)
            {
                acCurEd.WriteMessage(ex.Message);
            }
        }
        #endregion
    }
}

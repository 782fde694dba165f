/*
 * Creates and edits AutoCAD geometry for the data layer: points, lines, polylines, extruded solids
 * and solid subtraction in the drawing's model space, plus polylines that exist only in memory.
 * Framework types (Point3D, Line, Face) are turned into AutoCAD entities, appended to the
 * model-space block table record, and returned as wrapped IDs. Methods that take an IConnectionDal
 * work in that connection's transaction, and most of them call StartNewConnection first and end
 * the connection in finally only if they opened it. InsertPoints and InsertLines start and commit
 * their own transaction. Every write runs under a document lock, and failures are reported through
 * OnErrorOccured.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using BrameRo.DataAccessLayer;
using BridaNex;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using static BridaNex.Helper;
using Color = System.Drawing.Color;
using Entity = DrasaVan.DataAccessLayer.Framework.Entity;
using Exception = System.Exception;
using Face = DrasaVan.DataAccessLayer.Framework.Face;
using ID = DrasaVan.DataAccessLayer.Framework.ID;
using Line = DrasaVan.DataAccessLayer.Framework.Line;
using Solid3d = Autodesk.AutoCAD.DatabaseServices.Solid3d;

namespace BrameRo.DataAccessLayer
{
    internal partial class AcadEntityDal : AcadBaseDal, IEntityDal
    {
        /// <summary>
        /// Adds one DBPoint to model space in the connection's transaction and does not commit it.
        /// If StartNewConnection opened the connection, the finally block ends it; a connection the
        /// caller supplied is left open for the caller to finish. Returns null when any step
        /// throws, and also when model space can't be opened as a BlockTableRecord.
        /// </summary>
        public ID InsertPoint(Point3D p, string layername, IConnectionDal conn)
        {
            ID id = null;

            var isNewConnMade = StartNewConnection(ref conn);

            try
            {

                using (acCurDoc.LockDocument())
                {
                    var trans = (Transaction)conn.CurrentTransaction;

                    using (var pt = new DBPoint(new Point3d(p.X, p.Y, p.Z)))
                    {
                        pt.Layer = layername;
                        var col = ((Entity)p).Color;
                        // An empty framework colour becomes ByLayer (colour index 256); any other
                        // colour is copied as RGB and its alpha is dropped. For example,
                        // Color.FromArgb(128, 255, 0, 0) gives FromRgb(255, 0, 0). The same rule
                        // is repeated for every entity below.
                        pt.Color = col == Color.Empty ? Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByLayer, 256) : Autodesk.AutoCAD.Colors.Color.FromRgb(col.R, col.G, col.B);

                        //************************************open the Block table for read
                        var acBlkTbl = trans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                        var acBlkTblRec = trans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                        if (acBlkTblRec != null)
                        {
                            // The entity has to be appended to the block table record before
                            // AddNewlyCreatedDBObject, so that the transaction can track the new
                            // object.
                            id = Wrapper.WrapId(acBlkTblRec.AppendEntity(pt));
                            trans.AddNewlyCreatedDBObject(pt, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                OnErrorOccured(ex);
                return null;
            }
            finally
            {
                if (isNewConnMade)
                    EndNewConnection(conn);
            }
           
            return id;
        }

        /// <summary>
        /// Returns an empty list for null or empty input without touching the drawing. A null or
        /// whitespace layer puts the points on layer "0".
        /// </summary>
        public List<ID> InsertPoints(List<Point3D> pnts, string layer)
        {
            List<ID> ids = new List<ID>();

            if (pnts.HasNoElement()) return ids;

            try
            {
                using (acCurDoc.LockDocument())
                {

                    using (var trans = acCurDb.TransactionManager.StartTransaction())
                    {
                        // All points share one transaction and one commit, so an exception on any
                        // point discards every point, and no ids are returned.
                        foreach (var p in pnts)
                        {
                            //************************************open the Block table for read
                            var acBlkTbl = trans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                            // Model space is looked up again for each point. The objects come from
                            // the same transaction, so each lookup returns the record that is
                            // already open.
                            var acBlkTblRec = trans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                            var pt = new DBPoint(new Point3d(p.X, p.Y, p.Z));

                            if (acBlkTblRec != null)
                            {
                                var id = Wrapper.WrapId(acBlkTblRec.AppendEntity(pt));

                                ids.Add(id);
                                trans.AddNewlyCreatedDBObject(pt, true);
                            }

                            // Colour and layer are set after AddNewlyCreatedDBObject. That still
                            // takes effect, because the commit below writes all changes made
                            // inside the transaction.
                            var col = ((Entity)p).Color;
                            pt.Color = col == Color.Empty ? Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByLayer, 256) : Autodesk.AutoCAD.Colors.Color.FromRgb(col.R, col.G, col.B);
                            pt.Layer = string.IsNullOrWhiteSpace(layer) ? "0" : layer;
                        }

                        trans.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                OnErrorOccured(ex);
                ids.Clear();
            }

            return ids;
        }

        /// <summary>
        /// Moves an existing DBPoint and recolours it inside the caller's transaction. conn must
        /// hold an open transaction, because no connection is started here and nothing is
        /// committed. Returns false when the id does not open as a DBPoint or when any call throws.
        /// </summary>
        public bool UpdatePoint(ID pid, Point3D p, string layer, IConnectionDal conn)
        {
            using (acCurDoc.LockDocument())
            {
                try
                {
                    var pt =
                        ((Transaction)conn.CurrentTransaction).GetObject((ObjectId)pid.SessionId, OpenMode.ForWrite) as DBPoint;

                    if (pt == null) return false;

                    pt.Position = new Point3d(p.X, p.Y, p.Z);
                    var col = ((Entity)p).Color;
                    pt.Color = col == Color.Empty
                        ? Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByLayer, 256)
                        : Autodesk.AutoCAD.Colors.Color.FromRgb(col.R, col.G, col.B);
                }
                catch (Exception ex)
                {
                    OnErrorOccured(ex);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Works like InsertPoints but creates AutoCAD Line entities from each line's start and end
        /// point. Everything goes into one self-committed transaction, so if one line fails, every
        /// line is dropped and an empty list is returned.
        /// </summary>
        public List<ID> InsertLines(List<Line> lines, string layer)
        {
            List<ID> ids = new List<ID>();

            if (lines.HasNoElement()) return ids;

            try
            {
                using (acCurDoc.LockDocument())
                {

                    using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                    {
                        foreach (var l in lines)
                        {
                            //************************************open the Block table for read
                            var acBlkTbl = trans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                            var acBlkTblRec = trans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                            var ln = new Autodesk.AutoCAD.DatabaseServices.Line(new Point3d(l.StartPoint.X, l.StartPoint.Y, l.StartPoint.Z), new Point3d(l.EndPoint.X, l.EndPoint.Y, l.EndPoint.Z));
                            ids.Add(Wrapper.WrapId(acBlkTblRec.AppendEntity(ln)));
                            trans.AddNewlyCreatedDBObject(ln, true);
                            var col = ((Entity) l).Color;
                            ln.Color = col == Color.Empty ? Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByLayer, 256) : Autodesk.AutoCAD.Colors.Color.FromRgb(col.R, col.G, col.B);
                            ln.Layer = string.IsNullOrWhiteSpace(layer) ? "0" : layer;
                        }

                        trans.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                OnErrorOccured(ex);
                ids.Clear();
            }

            return ids;
        }

        /// <summary>
        /// Builds a lightweight polyline that is not added to any database; the caller owns the
        /// object and must dispose it or append it. The polyline's normal comes from the face, and
        /// each vertex is mapped into that plane's coordinates.
        /// </summary>
        public object CreatePolyline(Face face)
        {
            Polyline pls = null;

            try
            {
                pls = new Polyline();
                var normal = new Autodesk.AutoCAD.Geometry.Vector3d(face.Normal.X, face.Normal.Y, face.Normal.Z);
                pls.Normal = normal;

                // WorldToPlane maps world coordinates into the plane with this normal. After the
                // mapping, X and Y are the 2D vertex and Z is the plane's distance along the
                // normal.
                var tf = Autodesk.AutoCAD.Geometry.Matrix3d.WorldToPlane(normal);
                // Bulges are used only when there is one bulge per vertex. For example, 4 vertices
                // with 3 bulges give all straight segments (bulge 0).
                var isBulgeAvail = face.Bulges.HasElement() && face.Vertecies.Count == face.Bulges.Count;

                for (var idx = 0; idx < face.Vertecies.Count; idx++)
                {
                    var p3 = new Point3d(face.Vertecies[idx].X, face.Vertecies[idx].Y, face.Vertecies[idx].Z);
                    var newpnt = p3.TransformBy(tf);

                    pls.AddVertexAt(idx, new Point2d(newpnt.X, newpnt.Y), isBulgeAvail ? face.Bulges[idx] : 0, 0, 0);

                    // Elevation is overwritten for every vertex, so the last vertex's plane Z
                    // wins. This matches every vertex only when the face is planar.
                    pls.Elevation = newpnt.Z;
                }

                pls.Color = ((Entity)face).Color == Color.Empty
                    ? Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByLayer, 256)
                    : Autodesk.AutoCAD.Colors.Color.FromRgb(((Entity)face).Color.R, ((Entity)face).Color.G, ((Entity)face).Color.B);

                // With a blank LayerName, the polyline keeps the default layer that a new Polyline
                // gets.
                if (!string.IsNullOrWhiteSpace(face.LayerName)) pls.Layer = face.LayerName;

                pls.Closed = face.Closed;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return pls;
        }

        /// <summary>
        /// Builds an in-memory polyline from the X and Y of each point; Z is ignored. An empty list
        /// makes vertecies[0] throw, and that exception goes to the caller.
        /// </summary>
        public object CreatePolyline(List<Point3D> vertecies)
        {
            Autodesk.AutoCAD.DatabaseServices.Polyline pls = null;
            try
            {
                pls = new Polyline();
                for (int i = 0; i < vertecies.Count; i++)
                    pls.AddVertexAt(i, new Point2d(vertecies[i].X, vertecies[i].Y), 0, 0, 0);

                // The polyline is marked closed when the first and last points are Equal. The
                // repeated end point stays in the polyline as a vertex.
                pls.Closed = vertecies[0].Equal(vertecies[vertecies.Count - 1]) ? true : false;
            }

            catch (Exception ex)
            {
                throw ex;
            }

            return pls;
        }

        /// <summary>
        /// Extrudes a closed polyline, read from the connection's transaction, into a Solid3d and
        /// appends the solid to model space. Returns null when conn is null or when any step fails.
        /// The polyline is cloned, so the original entity in the drawing is never changed.
        /// </summary>
        public ID ConvertPolyToSolid(Face face, IConnectionDal conn, string layer,
            SolidColour solidColour, double height)
        {
            ID id = null;
            if (conn == null) return id;

            try
            {
                using (acCurDoc.LockDocument())
                {
                    var trans = (Transaction)conn.CurrentTransaction; ;
                    using (var pls =
                         (Polyline)((RXObject)(trans.GetObject((ObjectId)face.Id.SessionId, OpenMode.ForRead) as Polyline)).
                             Clone())
                    {
                        // The ECS is captured before the translation. Its Z axis is the polyline's
                        // normal, and it sets the extrusion direction, so a negative height
                        // extrudes to the opposite side of the plane.
                        var matOCSTOWCS = pls.Ecs;
                        var origin = new Autodesk.AutoCAD.Geometry.Vector3d(pls.StartPoint.X, pls.StartPoint.Y, pls.StartPoint.Z);

                        //Translate to Orgin
                        pls.TransformBy(
                            Autodesk.AutoCAD.Geometry.Matrix3d.Displacement(
                                -origin));

                        // The clone is moved so that its start point sits at the origin before the
                        // extrusion, and the solid is moved back by the same vector afterwards.
                        using (var objCol = new DBObjectCollection())
                        {
                            // An open polyline gets its start point appended as a final vertex, so
                            // that the exploded curves form a loop that CreateFromCurves can turn
                            // into a region. Nothing is appended if the first and last points are
                            // already equal.
                            if (!pls.Closed)
                            {
                                int n = pls.NumberOfVertices;
                                if (n >= 2)
                                {
                                    Point2d p1 = pls.GetPoint2dAt(0);
                                    Point2d p2 = pls.GetPoint2dAt(n - 1);

                                    if (!p1.Equals(p2))
                                    {
                                        pls.AddVertexAt(n, p1, 0, 0, 0);
                                    }
                                }
                                // This message is kept in ErrorArgs. If a later step throws, the
                                // catch below reports it instead of the exception's own message,
                                // because only an empty message is replaced.
                                ErrorArgs.ErrorMessage = "Solid cannot be added for open Polylines";
                            }

                            pls.Explode(objCol);

                            // Only the first region is extruded. The exploded curves and any
                            // further regions are disposed, because the region now holds the
                            // geometry and the rest are never added to the database.
                            using (var reg = Autodesk.AutoCAD.DatabaseServices.Region.CreateFromCurves(objCol))
                            using (var r = (Autodesk.AutoCAD.DatabaseServices.Region)reg[0])
                            using (var solid = new Autodesk.AutoCAD.DatabaseServices.Solid3d())
                            {
                                foreach (DBObject curve in objCol) curve.Dispose();
                                for (var i = 1; i < reg.Count; i++) reg[i].Dispose();
                                solid.RecordHistory = true;
                                solid.CreateExtrudedSolid(r, matOCSTOWCS.CoordinateSystem3d.Zaxis * height, swOp);
                                solid.Color = solidColour.Colour == Color.Empty ? Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByLayer, 256) : Autodesk.AutoCAD.Colors.Color.FromRgb(solidColour.Colour.R, solidColour.Colour.G, solidColour.Colour.B);
                                solid.Layer = layer;
                                //Translate back to the plane it was
                                solid.TransformBy(
                                    Autodesk.AutoCAD.Geometry.Matrix3d.Displacement(
                                        origin));


                                // The XData tags the solid under the application name "BRIROLIA"
                                // with its kind, file version and colour display name; the 1001
                                // group must come first and name a registered application.
                                using (var resbufXdata = new ResultBuffer())
                                {
                                    resbufXdata.Add(new TypedValue(1001, "BRIROLIA"));
                                    resbufXdata.Add(new TypedValue(1000, "MBSSOLID"));
                                    resbufXdata.Add(new TypedValue(1000, Helper.GetFileVersion()));
                                    resbufXdata.Add(new TypedValue(1000, solidColour.DisplayName));
                                    solid.XData = resbufXdata;

                                }

                                // The solid is appended only after it has been moved back and
                                // tagged, so that the stored entity already has its final position
                                // and XData.
                                var acBlkTbl = trans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                                var acBlkTblRec = trans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                                if (acBlkTblRec != null)
                                {
                                    id = Wrapper.WrapId(acBlkTblRec.AppendEntity(solid));
                                    trans.AddNewlyCreatedDBObject(solid, true);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are reported through the shared ErrorArgs object, which is filled in
                // here from the exception, instead of through the single-argument OnErrorOccured
                // overload used elsewhere.
                ErrorArgs.Details = ex.StackTrace;
                if (string.IsNullOrEmpty(ErrorArgs.ErrorMessage))
                    ErrorArgs.ErrorMessage = ex.Message;
                ErrorArgs.Source = ex.Source;
                OnErrorOccured(this, ErrorArgs);
            }


            return id;
        }

        /// <summary>
        /// Scales a face about its centre, taking the first vertex's Z as the height of the base
        /// point, and returns the result as a new Face. With scale 2, centre (0,0) and a vertex at
        /// (1,1,5), that vertex moves to (2,2,5). Returns null on any error.
        /// </summary>
        public Face Scale(Face f, double scale)
        {
            try
            {
                using (var poly = (Autodesk.AutoCAD.DatabaseServices.Polyline)CreatePolyline(f))
                {
                    if (poly == null) return null;
                    poly.TransformBy(Autodesk.AutoCAD.Geometry.Matrix3d.Scaling(scale, new Point3d(f.Centre.X, f.Centre.Y, f.Vertecies[0].Z)));

                    return Wrapper.WrapFace(poly);
                }
            }
            catch (Exception e)
            {
                OnErrorOccured(e);
            }


            return null;
        }

        /// <summary>
        /// Offsets the face's outline by the given distance and returns the result only when
        /// AutoCAD produces exactly one polyline. If the offset splits the shape into several
        /// curves, or produces none, the method returns null.
        /// </summary>
        public Face GetOffset(Face f, double offset)
        {
            try
            {
                using (var poly = (Autodesk.AutoCAD.DatabaseServices.Polyline)CreatePolyline(f))
                {
                    var offsetCurves = poly.GetOffsetCurves(offset);
                    try
                    {
                        if (offsetCurves.Count == 1)
                        {
                            using (var offsetPoly = offsetCurves[0] as Autodesk.AutoCAD.DatabaseServices.Polyline)
                            {
                                if (offsetPoly != null)
                                    return Wrapper.WrapFace(offsetPoly);
                            }
                        }
                    }
                    finally
                    {
                        // The finally block disposes every curve that GetOffsetCurves produced,
                        // including the extra curves when there are several. The first curve was
                        // already disposed by its using block, so IsDisposed lets it be skipped.
                        foreach (DBObject c in offsetCurves)
                            if (!c.IsDisposed) c.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                OnErrorOccured(e);
            }


            return null;
        }

        #region Boolean Operations

        /// <summary>
        ///     Subtract Two Solids
        /// </summary>
        private void SubtractOperation(ID leftOperand, ID rightOperand, bool retainInterference, string layername, IConnectionDal conn)
        {
            // Subtracts the right solid from the left one in place, using a clone of the right
            // solid so that the right solid itself survives. If either id does not open as a
            // Solid3d, or the two solids don't interfere, the method returns without changing
            // anything; the finally block still ends a connection it started.
            bool isNewConnMade = false;
            try
            {
                using (acCurDoc.LockDocument())
                {
                    isNewConnMade = StartNewConnection(ref conn);
                    var trans = (Transaction)conn.CurrentTransaction;

                    var acBlkTbl = trans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                    var acBlkTblRec = trans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;


                    var solid1 = trans.GetObject((ObjectId)leftOperand.SessionId, OpenMode.ForWrite) as Solid3d;
                    var solid2 = trans.GetObject((ObjectId)rightOperand.SessionId, OpenMode.ForWrite) as Solid3d;


                    if (solid1 == null || solid2 == null) return;

                    if (!solid1.CheckInterference(solid2)) return;

                    var isBooleAndPerform = false;
                    // With retainInterference, the clones are intersected, and the shared volume
                    // stays in the drawing as a new solid on layername with ByLayer colour. The
                    // second clone is erased once it has been used.
                    if (retainInterference)
                    {
                        Solid3d solid1Clone = null;
                        Solid3d solid2Clone = null;

                        try
                        {
                            solid1Clone = ((RXObject)solid1).Clone() as Solid3d;
                            solid2Clone = ((RXObject)solid2).Clone() as Solid3d;

                            acBlkTblRec.AppendEntity(solid1Clone);
                            trans.AddNewlyCreatedDBObject(solid1Clone, true);

                            acBlkTblRec.AppendEntity(solid2Clone);
                            trans.AddNewlyCreatedDBObject(solid2Clone, true);

                            solid1Clone.BooleanOperation(BooleanOperationType.BoolIntersect, solid2Clone);

                            solid1Clone.Layer = layername;
                            solid1Clone.ColorIndex = 256;

                            // This is true when the intersection's volume equals the left solid's
                            // volume, which means the left solid lies wholly inside the right one
                            // and the subtraction would leave it empty.
                            isBooleAndPerform = Entity.IsEqual(solid1Clone.MassProperties.Volume,
                                solid1.MassProperties.Volume);
                        }
                        catch (Exception ex)
                        {
                            // If the intersection fails, its clone is erased, so that no partial
                            // result stays in model space.
                            if (solid1Clone != null && !solid1Clone.ObjectId.IsNull)
                                solid1Clone.Erase();
                            OnErrorOccured(ex);
                        }
                        finally
                        {
                            if (solid1Clone != null)
                                solid1Clone.Dispose();
                            if (solid2Clone != null)
                            {
                                solid2Clone.Erase();
                                solid2Clone.Dispose();
                            }
                        }
                    }

                    Solid3d intersectSolid = null;
                    try
                    {
                        // A clone of the right solid is consumed by the subtraction. The clone is
                        // then erased in finally, so the only lasting change is to the left solid.
                        intersectSolid = ((RXObject)solid2).Clone() as Solid3d;

                        acBlkTblRec.AppendEntity(intersectSolid);
                        trans.AddNewlyCreatedDBObject(intersectSolid, true);

                        solid1.BooleanOperation(BooleanOperationType.BoolSubtract, intersectSolid);
                    }
                    catch (Exception ex)
                    {
                        // A failed subtraction is ignored unless the left solid lay wholly inside
                        // the right one. In that case an ArithmeticException is thrown, which the
                        // outer catch reports and rethrows.
                        if (isBooleAndPerform) throw new ArithmeticException();
                    }
                    finally
                    {
                        if (intersectSolid != null)
                        {
                            intersectSolid.Erase();
                            intersectSolid.Dispose();
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                OnErrorOccured(ex);
                // Unlike most methods here, this one rethrows after reporting, so the caller of
                // BooleanOperation sees the failure.
                throw ex;
            }
            finally
            {
                if (isNewConnMade)
                    EndNewConnection(conn);
            }
        }

        /// <summary>
        /// Dispatches on boolOperation; Subtract goes to SubtractOperation, which uses conn in the
        /// same way. With conn left at its null default, the work runs on whatever connection
        /// StartNewConnection supplies.
        /// </summary>
        public void BooleanOperation(ID leftOperand, ID rightOperand, Helper.BooleanOperation boolOperation, bool retainInterference, string layername, IConnectionDal conn = null)
        {
            switch (boolOperation)
            {
                case Helper.BooleanOperation.Subtract:
                    SubtractOperation(leftOperand, rightOperand, retainInterference, layername, conn);
                    break;
                case Helper.BooleanOperation.Union:
                    break;
                case Helper.BooleanOperation.Intersect:
                    break;

                default:
                    return;
            }
        }
        #endregion

        /// <summary>
        /// Appends a face to model space as a polyline, or as the entity returned by CreateRegion
        /// when convertToSurface is set. Returns null on any failure. The new entity is left
        /// uncommitted in the connection's transaction unless StartNewConnection opened that
        /// connection.
        /// </summary>
        public ID InsertFace(Face f, IConnectionDal conn, bool convertToSurface)
        {
            bool isNewConnMade = false;
            ID id = null;
            try
            {
                using (acCurDoc.LockDocument())
                {
                    //************************************open the Block table for read
                    isNewConnMade = StartNewConnection(ref conn);
                    var trans = (Transaction)conn.CurrentTransaction;

                    var acBlkTbl = trans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                    var acBlkTblRec = trans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                    if (acBlkTblRec != null)
                    {
                        var pls = CreatePolyline(f) as Polyline;
                        if (pls != null && acBlkTblRec != null)
                        {
                            Autodesk.AutoCAD.DatabaseServices.Entity e = pls;
                            if (convertToSurface)
                            {
                                e = CreateRegion(pls);
                            }
                            id = Wrapper.WrapId(acBlkTblRec.AppendEntity(e));
                            trans.AddNewlyCreatedDBObject(e, true);
                            // In region mode the temporary polyline was only the source for
                            // CreateRegion, and it is disposed here. In polyline mode it is the
                            // appended entity itself.
                            pls.Dispose();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                OnErrorOccured(ex);
            }
            finally
            {
                if (isNewConnMade)
                    EndNewConnection(conn);
            }
            return id;
        }
    }
}

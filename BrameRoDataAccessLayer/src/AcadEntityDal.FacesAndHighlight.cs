/*
 * Writes and edits AutoCAD drawing entities and queries drawing state for the entity data-access
 * layer. It covers faces as polylines or regions (optionally grouped into a block), a lofted
 * solid, triangles as 3D faces, and voxel cells as cubes, plus entity layers and colours, raster
 * image definitions, a highlight overrule and layer lookups. Every method works inside a lock on
 * the current document. Most database methods either take a transaction from a connection, wrapped
 * in StartNewConnection/EndNewConnection, or start and commit their own. Errors are either passed
 * to OnErrorOccured or rethrown, depending on the method.
 */
namespace BrameRo.DataAccessLayer
{
    using BrameRo.DataAccessLayer.AcadOverruleDraw;
    using BridaNex;
    using DrasaVan.DataAccessLayer;
    using DrasaVan.DataAccessLayer.Framework;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using Autodesk.AutoCAD.Colors;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.Geometry;
    using Color = System.Drawing.Color;
    using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;
    using Face = DrasaVan.DataAccessLayer.Framework.Face;
    using Region = Autodesk.AutoCAD.DatabaseServices.Region;
    using Cell = DrasaVan.DataAccessLayer.Framework.Cell;

    internal partial class AcadEntityDal : AcadBaseDal, IEntityDal, IDALBase
    {
        /// <summary>
        /// Turns each face into a polyline via CreatePolyline and skips any result that is not a
        /// Polyline. When convertToSurface is set it tries a region instead, keeping the polyline
        /// if that fails. Entities go into model space, or into a block definition named after
        /// groupInBlock, which is then placed by a single reference. Each face gets its new id
        /// written back. Errors are reported through OnErrorOccured and never rethrown, so callers
        /// get no exception on failure.
        /// </summary>
        public void InsertFace(Face[] faces, IConnectionDal conn, bool convertToSurface, Block groupInBlock)
        {
            var mustCloseNewConnection = false;
            try
            {
                using (acCurDoc.LockDocument())
                {
                    // The returned flag decides whether the finally block calls EndNewConnection,
                    // so a connection passed in by the caller is left open for it to manage.
                    mustCloseNewConnection = StartNewConnection(ref conn);
                    var trans = (Transaction)conn.CurrentTransaction;
                    var bt = trans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                    var btr = trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                    BlockTableRecord blockTableRecord = null;
                    if (groupInBlock != null)
                    {
                        if (bt.Has(groupInBlock.Name))
                        {
                            // An existing definition with that name is reused, so the new entities
                            // are added alongside whatever it already holds.
                            blockTableRecord = bt[groupInBlock.Name].GetObject(OpenMode.ForWrite) as BlockTableRecord;
                        }
                        else
                        {
                            blockTableRecord = new BlockTableRecord {Name = groupInBlock.Name, Units = UnitsValue.Meters};
                            // The block table was opened for read above, and adding a record needs
                            // write access.
                            bt.UpgradeOpen();
                            bt.Add(blockTableRecord);
                            trans.AddNewlyCreatedDBObject(blockTableRecord, true);
                        }
                    }
                    else
                    {
                        blockTableRecord = btr;
                    }

                    foreach (var f in faces)
                    {
                        var poly = CreatePolyline(f) as Polyline;

                        if (poly == null)
                        {
                            continue;
                        }

                        Entity entity = poly;
                        if (convertToSurface)
                        {
                            try
                            {
                                // A region that cannot be built (for example from an outline
                                // CreateRegion rejects) throws, and the catch below quietly falls
                                // back to the plain polyline.
                                entity = CreateRegion(poly);
                            }
                            catch (Exception e)
                            {
                                entity = poly;
                            }
                        }

                        var oid = blockTableRecord.AppendEntity(entity);
                        trans.AddNewlyCreatedDBObject(entity, true);

                        poly.Dispose();
                        // The caller's face object is updated in place with the id of whatever
                        // entity was appended, polyline or region.
                        f.Id = Wrapper.WrapId(oid);
                    }

                    if (groupInBlock != null)
                    {
                        // Placing the reference at the origin with no transform shows the block
                        // contents at the coordinates they were drawn in.
                        var br = new BlockReference(Point3d.Origin, blockTableRecord.ObjectId) { Layer = groupInBlock.LayerName };
                        // Id holds the model-space reference while DefinitionId holds the block
                        // record, so both can be found later.
                        groupInBlock.Id = Wrapper.WrapId(btr.AppendEntity(br));
                        groupInBlock.DefinitionId = Wrapper.WrapId(blockTableRecord.ObjectId);
                        trans.AddNewlyCreatedDBObject(br, true);
                    }
                }
            }
            catch (Exception e)
            {
                OnErrorOccured(e);
            }
            finally
            {
                if (mustCloseNewConnection)
                {
                    EndNewConnection(conn);
                }
            }

        }

        /// <summary>
        /// Rewrites an existing polyline's vertices, normal, layer, closed flag and colour. Returns
        /// false when the id is not a polyline or when an error occurs; otherwise returns true. A
        /// null vertex list keeps the current shape and changes only the other properties.
        /// </summary>
        public bool UpdateFace(ID Id, List<Point3D> vertecies, Vector normal, double elevation, string layername, Color c, bool closed, IConnectionDal conn = null)
        {
            var mustCloseNewConnection = false;
            try
            {
                using (acCurDoc.LockDocument())
                {
                    mustCloseNewConnection = StartNewConnection(ref conn);
                    var trans = (Transaction)conn.CurrentTransaction;
                    // The two extra arguments let erased objects and objects on locked layers
                    // still be opened for writing.
                    var poly = trans.GetObject((ObjectId)Id.SessionId, OpenMode.ForWrite, true, true) as Polyline;
                    if (poly == null)
                    {
                        return false;
                    }

                    if (vertecies != null)
                    {
                        // Removing from the last index down avoids shifting the indices of
                        // vertices not yet removed.
                        for (int i = poly.NumberOfVertices - 1; i >= 0; i--)
                        {
                            poly.RemoveVertexAt(i);
                        }

                        for (var i = 0; i < vertecies.Count; i++)
                        {
                            var p = vertecies[i];
                            var point3d = new Point3d(p.X, p.Y, p.Z);
                            // Each world point is projected into the plane whose normal is given.
                            // The X and Y of the result become the 2D vertex and Z becomes the
                            // elevation, so every input point should lie in one plane or the shape
                            // is flattened. When no normal is given, the polyline's current normal
                            // is used.
                            var trans2 = Matrix3d.WorldToPlane(normal != null ? new Vector3d(normal.X, normal.Y, normal.Z) : poly.Normal);
                            var vertex = point3d.TransformBy(trans2);
                            poly.AddVertexAt(i, new Point2d(vertex.X, vertex.Y), 0, 0, 0);
                            // Elevation is reassigned on every vertex, so the last point's plane Z
                            // wins. With normal (0,0,1), the world point (1,2,5) becomes vertex
                            // (1,2) at elevation 5.
                            poly.Elevation = vertex.Z;
                        }
                    }

                    if (normal != null)
                    {
                        // Setting the normal after the vertices is consistent because the vertices
                        // were already projected with this same normal.
                        poly.Normal = new Vector3d(normal.X, normal.Y, normal.Z);
                    }

                    poly.Layer = layername;
                    poly.Closed = closed;
                    // Color.Empty selects ByLayer (index 256); any other colour is applied as RGB
                    // and its alpha is dropped.
                    poly.Color = c == Color.Empty
                        ? Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByLayer, 256)
                        : Autodesk.AutoCAD.Colors.Color.FromRgb(c.R, c.G, c.B);
                }
            }
            catch (Exception e)
            {
                OnErrorOccured(e);
                return false;
            }
            finally
            {
                if (mustCloseNewConnection)
                {
                    EndNewConnection(conn);
                }
            }
            return true;
        }

        /// <summary>
        /// Builds a ruled lofted solid from an apex point down to the face outline, a pyramid or
        /// cone shape. Returns the wrapped id of the solid, or null when the outline
        /// self-intersects. Exceptions are rethrown to the caller. The transaction is committed
        /// only on success; leaving the using block early aborts it.
        /// </summary>
        public ID InsertSolid(Point3D p, Face face)
        {
            ID id = null;
            Polyline poly = null;
            try
            {
                using (acCurDoc.LockDocument())
                {
                    using (var trans = acCurDb.TransactionManager.StartTransaction())
                    {
                        var bt = (BlockTable)trans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead);
                        var btr = (BlockTableRecord)trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

                        var ac3dpoint = new Point3d(p.X, p.Y, p.Z);
                        // A temporary point entity is added at the apex and erased once the solid
                        // exists, so only the solid remains in model space.
                        var point = new DBPoint(ac3dpoint);
                        btr.AppendEntity(point);
                        trans.AddNewlyCreatedDBObject(point, true);

                        var apexProfile = new LoftProfile(ac3dpoint);

                        poly = CreatePolyline(face) as Polyline;

                        if (IsSelfIntersect(poly, Point3D.Zero))
                        {
                            // Returning here skips Commit, so disposing the transaction discards
                            // the temporary point along with everything else.
                            return null;
                        }

                        var baseProfile = new LoftProfile(poly);
                        var crossSections = new[] {apexProfile, baseProfile};

                        var opts = new LoftOptionsBuilder();
                        // Ruled lofting joins the two sections with straight lines rather than a
                        // smooth surface.
                        opts.Ruled = true;
                        var s = new Solid3d();

                        // An empty path profile and no guide curves leave the loft defined by the
                        // two cross sections alone.
                        var pathProfile = new LoftProfile();
                        var guideCurves = new LoftProfile[0];
                        s.CreateLoftedSolid(crossSections, guideCurves, pathProfile, opts.ToLoftOptions());
                        id = Wrapper.WrapId(btr.AppendEntity(s));
                        trans.AddNewlyCreatedDBObject(s, true);
                        point.Erase();
                        point.Dispose();
                        trans.Commit();
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (poly != null)
                {
                    // The polyline is never added to the database, so it is disposed here whether
                    // the loft succeeded or not.
                    poly.Dispose();
                }
            }
            return id;
        }

        /// <summary>
        /// Adds each triangle to model space as a 3D face with all edges visible, offset by
        /// shiftCoord, on the given layer. The colour comes from the material's reflectivity. There
        /// is no catch, and the single commit comes after the loop. Any exception therefore leaves
        /// the transaction uncommitted, and none of the triangles are kept.
        /// </summary>
        public void InsertTriangles(LightTriangle[] tris, string layername, ID materialID, Point3D shiftCoord)
        {
            if (shiftCoord == null)
            {
                shiftCoord = Point3D.Zero;
            }

            using (acCurDoc.LockDocument())
            {
                using (var trans = acCurDb.TransactionManager.StartTransaction())
                {
                    for (int i = 0; i < tris.Length; i++)
                    {
                        var t = tris[i];
                        var bt = (BlockTable)trans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead, false);
                        var btr = (BlockTableRecord)trans.GetObject(
                            bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false);

                        var a = new Autodesk.AutoCAD.DatabaseServices.Face(
                            new Point3d(t.P0.X + shiftCoord.X, t.P0.Y + shiftCoord.Y, t.P0.Z + shiftCoord.Z),
                            new Point3d(t.P1.X + shiftCoord.X, t.P1.Y + shiftCoord.Y, t.P1.Z + shiftCoord.Z),
                            new Point3d(t.P2.X + shiftCoord.X, t.P2.Y + shiftCoord.Y, t.P2.Z + shiftCoord.Z),
                            true, true, true, true);

                        btr.AppendEntity(a);
                        trans.AddNewlyCreatedDBObject(a, true);

                        // Each reflectivity component is scaled from 0..1 to 0..255, truncated and
                        // clamped. For example (0.5, 1.2, -0.1) gives 127, 306 clamped to 255, and
                        // -25 clamped to 0, i.e. (127, 255, 0).
                        var color = System.Drawing.Color.FromArgb(
                            (int)Helper.Clamp((int)(t.Material.Reflectivity.X * 255), 0, 255),
                            (int)Helper.Clamp((int)(t.Material.Reflectivity.Y * 255), 0, 255),
                            (int)Helper.Clamp((int)(t.Material.Reflectivity.Z * 255), 0, 255));

                        a.Color = color == Color.Empty
                            ? Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByLayer, 256)
                            : Autodesk.AutoCAD.Colors.Color.FromRgb(color.R, color.G, color.B);
                        a.Layer = layername;
                    }

                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Inserts an axis aligned 3 dimensional cell grid into the model
        /// </summary>
        /// <param name="cellIds">Cell ids data</param>
        /// <param name="resX">Grid X resolution</param>
        /// <param name="resY">Grid Y resolution</param>
        /// <param name="stPoint">Grid start point</param>
        /// <param name="dim">cell dimentions</param>
        public void InsertCells(List<int> cellIds, int resX, int resY, Point3D stPoint, double dim, string layername, Point3D shiftCoord)
        {
            // A null shift is treated as no offset, so callers may omit it.
            if (shiftCoord == null)
            {
                shiftCoord = Point3D.Zero;
            }

            using (acCurDoc.LockDocument())
            {
                using (var trans = acCurDb.TransactionManager.StartTransaction())
                {
                    foreach (var cellId in cellIds)
                    {
                        // Cell.GetCellCoordinates turns the linear id into x, y, z grid indices
                        // using the X and Y resolutions. Each index is then scaled by dim and
                        // offset by the start point and shift.
                        var cell = Cell.GetCellCoordinates(cellId, resX, resY);
                        // With dim 0.5, cell (2,1,3), start at the origin and no shift, the corner
                        // is (1, 0.5, 1.5), and the cube spans to (1.5, 1, 2).
                        var ac3dpoint = new Point3d(
                            cell.x * dim + stPoint.X + shiftCoord.X,
                            cell.y * dim + stPoint.Y + shiftCoord.Y,
                            cell.z * dim + stPoint.Z + shiftCoord.Z);

                        var btr = (BlockTableRecord)trans.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(acCurDb), OpenMode.ForWrite);

                        // bottom face
                        using (var poly = new Polyline())
                        {
                            // The four vertices trace a dim by dim square from the cell's minimum
                            // corner, lifted to the cell's Z by the elevation.
                            poly.AddVertexAt(0, new Point2d(ac3dpoint.X, ac3dpoint.Y), 0, 0, 0);
                            poly.AddVertexAt(1, new Point2d(ac3dpoint.X, ac3dpoint.Y + dim), 0, 0, 0);
                            poly.AddVertexAt(2, new Point2d(ac3dpoint.X + dim, ac3dpoint.Y + dim), 0, 0, 0);
                            poly.AddVertexAt(3, new Point2d(ac3dpoint.X + dim, ac3dpoint.Y), 0, 0, 0);
                            poly.Elevation = ac3dpoint.Z;
                            poly.Closed = true;
                            poly.Layer = layername;


                            using (var coll = new DBObjectCollection())
                            {
                                coll.Add(poly);
                                // The closed square becomes a region because Extrude needs a
                                // region profile rather than a curve.
                                using (var regions = Region.CreateFromCurves(coll))
                                {
                                    using (var region0 = (Region)regions[0])
                                    {
                                        using (var sld = new Solid3d())
                                        {
                                            // Extruding by dim with zero taper gives straight
                                            // sides, turning the square into a cube of edge dim.
                                            sld.Extrude(region0, dim, 0);
                                            sld.Layer = layername;
                                            btr.AppendEntity(sld);
                                            trans.AddNewlyCreatedDBObject(sld, true);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // One commit after the loop means a failure on any cell leaves none of the
                    // cubes in the drawing.
                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Moves an entity to another layer. Ids that do not open as an Entity are ignored.
        /// Exceptions are rethrown after the finally block has ended any connection opened here.
        /// </summary>
        public void UpdateEntityLayer(ID id, string newLayerName, IConnectionDal conn)
        {
            var mustCloseNewConnection = false;
            try
            {
                using (acCurDoc.LockDocument())
                {
                    mustCloseNewConnection = StartNewConnection(ref conn);
                    var trans = (Transaction)conn.CurrentTransaction;
                    var x = trans.GetObject((ObjectId)id.SessionId, OpenMode.ForWrite) as Entity;

                    if (x != null)
                    {
                        x.Layer = newLayerName;
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (mustCloseNewConnection)
                {
                    EndNewConnection(conn);
                }
            }
        }

        /// <summary>
        /// Removes raster image definitions whose source file name, without folder or extension and
        /// ignoring case, matches an entry in the list. So "C:\img\Site.PNG" matches "site".
        /// Exceptions are rethrown.
        /// </summary>
        public void DeleteImagesReference(List<string> imagesfilename, IConnectionDal conn)
        {
            bool mustCloseNewConnection = false;
            try
            {
                using (acCurDoc.LockDocument())
                {
                    mustCloseNewConnection = StartNewConnection(ref conn);
                    var trans = (Transaction)conn.CurrentTransaction;

                    var images = new Dictionary<ObjectId, RasterImageDef>();

                    var imgDictId = RasterImageDef.GetImageDictionary(acCurDb);
                    // A drawing with no image dictionary has nothing to remove, so the method
                    // returns early.
                    if (imgDictId.IsNull)
                    {
                        return;
                    }

                    var imgDict = trans.GetObject(imgDictId, OpenMode.ForWrite) as DBDictionary;
                    if (imgDict == null)
                    {
                        return;
                    }

                    foreach (var item in imgDict)
                    {
                        var rasterImageDef = trans.GetObject(item.Value, OpenMode.ForWrite) as RasterImageDef;
                        var realPath = rasterImageDef.SourceFileName;

                        if (imagesfilename.Contains(Path.GetFileNameWithoutExtension(realPath), StringComparer.OrdinalIgnoreCase))
                        {
                            // Matches are gathered first and removed in a second loop because the
                            // dictionary cannot be changed while it is being enumerated.
                            images.Add(item.Value, rasterImageDef);
                        }
                    }

                    // Detach the images in the list and then cleanup the image def

                    foreach (var item in images)
                    {
                        // Each definition is removed from the dictionary and then erased.
                        imgDict.Remove(item.Key);
                        item.Value.Erase();
                    }

                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (mustCloseNewConnection)
                {
                    EndNewConnection(conn);
                }
            }
        }

        #region Colour
        /// <summary>
        /// Opens a transaction through the connection and hands the work to the transaction-based
        /// SetColor overload. Errors are only reported, not thrown.
        /// </summary>
        public void SetColor(ID id, Color color, IConnectionDal conn)
        {
            var mustCloseNewConnection = false;
            try
            {
                using (acCurDoc.LockDocument())
                {
                    mustCloseNewConnection = StartNewConnection(ref conn);
                    var trans = (Transaction)conn.CurrentTransaction;
                    SetColor(id, color, trans);
                }
            }
            catch (Exception e)
            {
                OnErrorOccured(e);
            }
            finally
            {
                if (mustCloseNewConnection)
                {
                    EndNewConnection(conn);
                }
            }
        }

        /// <summary>
        /// Applies one colour to every id inside a single transaction. After reporting an error it
        /// throws a new generic exception, so callers see that exception rather than the original.
        /// </summary>
        public void SetColor(ID[] ids, Color color, IConnectionDal conn)
        {
            var mustCloseNewConnection = false;
            try
            {
                using (acCurDoc.LockDocument())
                {
                    mustCloseNewConnection = StartNewConnection(ref conn);
                    var trans = (Transaction)conn.CurrentTransaction;
                    foreach (var id in ids)
                    {
                        SetColor(id, color, trans);
                    }
                }
            }
            catch (Exception e)
            {
                OnErrorOccured(e);
                throw new Exception("Not from this document");
            }
            finally
            {
                if (mustCloseNewConnection)
                {
                    EndNewConnection(conn);
                }
            }
        }
        #endregion


        #region Highlight
        /// <summary>
        /// Replaces the current highlight set with this single entity: existing highlights are
        /// cleared and the overrule is stopped, then restarted with the new id.
        /// </summary>
        public void Highlight(ID id)
        {
            try
            {
                using (acCurDoc.LockDocument())
                {
                    highlightOverrule.RemoveHighlightEntities();
                    highlightOverrule.Stop(false);
                    highlightOverrule.AddHightlightEntities(new[] { (ObjectId)id.SessionId });
                    highlightOverrule.Start(true);
                }
            }
            catch (Exception e)
            {
                OnErrorOccured(e);
            }
        }

        /// <summary>
        /// Like the single-id version but for many ids. An empty array leaves the current highlight
        /// untouched, and an id whose SessionId is not an ObjectId fails the cast and is only
        /// reported.
        /// </summary>
        public void Highlight(ID[] ids)
        {
            try
            {
                using (acCurDoc.LockDocument())
                {
                    var objIds = new ObjectId[ids.Length];
                    for (int i = 0; i < ids.Length; i++)
                    {
                        objIds[i] = (ObjectId)ids[i].SessionId;
                    }

                    if (objIds.Length != 0)
                    {
                        highlightOverrule.RemoveHighlightEntities();
                        highlightOverrule.Stop(false);
                        highlightOverrule.AddHightlightEntities(objIds);
                        highlightOverrule.Start(true);
                    }
                }
            }
            catch (Exception e)
            {
                OnErrorOccured(e);
            }
        }

        /// <summary>
        /// The id is not used. Every highlighted entity is cleared and the overrule is stopped.
        /// </summary>
        public void UnHighlight(ID id)
        {
            try
            {
                using (acCurDoc.LockDocument())
                {
                    highlightOverrule.RemoveHighlightEntities();
                    highlightOverrule.Stop(true);
                }
            }
            catch (Exception e)
            {
                OnErrorOccured(e);
            }
        }

        /// <summary>
        /// The ids are converted but serve only as an emptiness check. Any non-empty array clears
        /// all highlights, not just those listed.
        /// </summary>
        public void UnHighlight(ID[] ids)
        {
            try
            {
                using (acCurDoc.LockDocument())
                {
                    var objIds = new ObjectId[ids.Length];
                    for (int i = 0; i < ids.Length; i++)
                    {
                        objIds[i] = (ObjectId)ids[i].SessionId;
                    }

                    if (objIds.Length != 0)
                    {
                        highlightOverrule.RemoveHighlightEntities();
                        highlightOverrule.Stop(true);
                    }
                }
            }
            catch (Exception e)
            {
                OnErrorOccured(e);
            }
        }

        /// <summary>
        /// Clears every highlight and stops the overrule, the same as the single-id overload.
        /// </summary>
        public void UnHighlight()
        {
            try
            {
                using (acCurDoc.LockDocument())
                {
                    highlightOverrule.RemoveHighlightEntities();
                    highlightOverrule.Stop(true);
                }
            }
            catch (Exception e)
            {
                OnErrorOccured(e);
            }
        }
        #endregion

        #region Layer
        /// <summary>
        /// Returns whether the layer table holds the name. On an error it reports it and returns
        /// false, so a failure looks the same as a missing layer. The finally block still runs
        /// after the early return inside the lock.
        /// </summary>
        public bool LayerExist(string name, IConnectionDal conn)
        {
            var mustCloseNewConnection = false;
            try
            {
                using (acCurDoc.LockDocument())
                {
                    mustCloseNewConnection = StartNewConnection(ref conn);
                    var trans = (Transaction)conn.CurrentTransaction;
                    var layerTable = trans.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;
                    return layerTable.Has(name);
                }
            }
            catch (Exception e)
            {
                OnErrorOccured(e);
            }
            finally
            {
                if (mustCloseNewConnection)
                {
                    EndNewConnection(conn);
                }
            }

            return false;
        }

        /// <summary>
        /// Collects every layer record name from the layer table. On an error the names gathered so
        /// far are returned, so the list may be partial rather than empty.
        /// </summary>
        public List<string> SelectAllLayerNames(IConnectionDal conn)
        {
            bool mustCloseNewConnection = false;
            List<string> layerNameList = new List<string>();
            try
            {
                using (acCurDoc.LockDocument())
                {
                    mustCloseNewConnection = StartNewConnection(ref conn);
                    var trans = (Transaction)conn.CurrentTransaction;
                    foreach (var layerId in (LayerTable)trans.GetObject(acCurDb.LayerTableId, OpenMode.ForRead))
                    {
                        LayerTableRecord layer = (LayerTableRecord)trans.GetObject(layerId, OpenMode.ForRead);
                        layerNameList.Add(layer.Name);
                    }
                }
            }
            catch (Exception e)
            {
                OnErrorOccured(e);
            }
            finally
            {
                if (mustCloseNewConnection)
                {
                    EndNewConnection(conn);
                }
            }

            return layerNameList;
        }


        /// <summary>
        /// Reads the frozen, hidden, locked and off flags of a named layer, all defaulting to
        /// false. A blank name is reported through ErrorArgs and returns false. A name that is
        /// absent from the layer table still returns true with every flag false, so the return
        /// value alone does not show that the layer exists.
        /// </summary>
        public bool GetLayerInfo(string layerName, out bool frozen, out bool hidden, out bool locked, out bool off)
        {
            frozen = hidden = locked = off = false;

            if (String.IsNullOrWhiteSpace(layerName))
            {
                ErrorArgs.ErrorMessage = "Layer name is blank.";
                OnErrorOccured(this, ErrorArgs);
                return false;
            }

            try
            {
                using (acCurDoc.LockDocument())
                {
                    // The transaction only reads, so it is never committed; disposing it simply
                    // ends it.
                    using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                    {
                        LayerTable lt = (LayerTable)trans.GetObject(acCurDb.LayerTableId, OpenMode.ForRead);

                        if (lt.Has(layerName))
                        {
                            var ltr = trans.GetObject(lt[layerName], OpenMode.ForRead) as LayerTableRecord;
                            if (ltr == null)
                            {
                                return false;
                            }
                            frozen = ltr.IsFrozen;
                            hidden = ltr.IsHidden;
                            locked = ltr.IsLocked;
                            off = ltr.IsOff;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                OnErrorOccured(e);
                return false;
            }


            return true;
        }
        #endregion
    }
}

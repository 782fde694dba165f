/*
 * Turns AutoCAD entities into surfaces, reads and writes xrecords in entity extension
 * dictionaries, and answers selection and lookup queries by wrapping AutoCAD ids and geometry into
 * Framework types. ConvertToSurface extrudes entities that have thickness, converts faces
 * directly, and explodes meshes and awkward polylines, recursing on each piece and collecting
 * results in the caller's list. The extension-dictionary helpers work inside a transaction the
 * caller supplies, while SetXrecord and GetXrecord open and close their own. The public query
 * methods lock the document and either start their own transaction or borrow one from a
 * connection. When a query fails, it reports the error through OnErrorOccured, logs it, or returns
 * null or an empty string.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using BridaNex;
using DrasaVan.DataAccessLayer;
using System;
using System.Collections.Generic;
using Block = DrasaVan.DataAccessLayer.Framework.Block;
using Framework = DrasaVan.DataAccessLayer.Framework;
using ID = DrasaVan.DataAccessLayer.Framework.ID;
using Point3D = DrasaVan.DataAccessLayer.Framework.Point3D;
using Surface = Autodesk.AutoCAD.DatabaseServices.Surface;

namespace BrameRo.DataAccessLayer
{
    internal partial class AcadEntityDal : AcadBaseDal, IEntityDal
    {
        /// <summary>
        /// Appends zero or more surfaces to surfs, and the caller then owns them. A Line, Polyline,
        /// Circle or Arc with Thickness &gt; 0 is extruded by a vector along the Z axis of its ECS,
        /// scaled by Thickness. A Face is converted directly. A SubDMesh or PolygonMesh is exploded
        /// and each piece goes through this method again. Any other type, or zero thickness, adds
        /// nothing.
        /// </summary>
        protected void ConvertToSurface(Entity ent, List<Surface> surfs)
        {

            Surface surf = null;
            // The Z axis of the entity's coordinate system gives the extrusion direction. For
            // example, a thickness of 5 becomes a vector five times that axis.
            Matrix3d ent_matrix = ent.Ecs;
            try
            {
                if (ent is Line)
                {
                    Line realline = ent as Line;
                    // Requiring distinct endpoints and a non-zero length means a degenerate
                    // profile is never handed to the extrusion.
                    if (realline.Thickness > 0 && realline.StartPoint != realline.EndPoint && realline.Length != 0)
                    {
                        //extruded surface

                        Line newLine = new Line(realline.StartPoint, realline.EndPoint);
                        // If this extrusion throws, the exception is swallowed and the empty
                        // ExtrudedSurface is disposed, so nothing is added to the list below.
                        surf = new ExtrudedSurface();
                        try
                        {
                            ((ExtrudedSurface)surf).CreateExtrudedSurface(newLine, ent_matrix.CoordinateSystem3d.Zaxis * realline.Thickness, swOp);
                        }
                        catch (Exception)
                        {
                            surf.Dispose();
                            surf = null;
                        }

                        // The temporary line is only the profile for the extrusion and is disposed
                        // once the surface exists.
                        newLine.Dispose();
                    }
                }
                else if (ent is Polyline)
                {
                    Polyline realpolyline = ent as Polyline;
                    if (realpolyline.Thickness > 0)
                    {
                        //extruded surface
                        Polyline closedpolyline =
                            (Polyline)realpolyline.Clone();

                        // A self-intersecting or zero-area polyline is not extruded as one
                        // profile. Instead it is exploded into its segments, and each piece is
                        // converted on its own through the Line or Arc branches.
                        if (IsSelfIntersect(closedpolyline, Point3D.Zero) || closedpolyline.Area == 0)
                        {
                            DBObjectCollection db = new DBObjectCollection();
                            closedpolyline.Explode(db);
                            foreach (Entity item in db)
                            {
                                ConvertToSurface(item, surfs);
                                // The exploded pieces are not added to the database, so each one
                                // is disposed right after it has been converted.
                                item.Dispose();
                            }

                        }
                        else
                        {
                            surf = new ExtrudedSurface();
                            try
                            {
                                ((ExtrudedSurface)surf).CreateExtrudedSurface(closedpolyline, ent_matrix.CoordinateSystem3d.Zaxis * realpolyline.Thickness, swOp);
                            }
                            catch (Exception)
                            {
                                // Unlike the Line branch, a failed polyline extrusion is rethrown
                                // after the surface and the clone are disposed, so the caller sees
                                // the exception.
                                surf.Dispose();
                                closedpolyline.Dispose();
                                throw;
                            }

                        }

                        // The clone is disposed on both paths, whether it was exploded or
                        // extruded.
                        closedpolyline.Dispose();
                    }
                }
                else if (ent is Circle)
                {
                    Circle realcircle = (Circle)ent;
                    if (realcircle.Thickness > 0)
                    {
                        // The circle is rebuilt from its center, normal and radius. No inner catch
                        // wraps this extrusion, so a failure propagates to the caller.
                        Circle newCircle = new Circle(realcircle.Center, realcircle.Normal, realcircle.Radius);

                        surf = new ExtrudedSurface();
                        ((ExtrudedSurface)surf).CreateExtrudedSurface(newCircle, ent_matrix.CoordinateSystem3d.Zaxis * realcircle.Thickness, swOp);

                        newCircle.Dispose();
                    }
                }
                else if (ent is Arc)
                {
                    Arc realarc = (Arc)ent;
                    if (realarc.Thickness > 0)
                    {
                        // A clone of the arc serves as the profile, so the extrusion never works
                        // on the arc that belongs to the database.
                        Arc clonedarc = (Arc)realarc.Clone();

                        surf = new ExtrudedSurface();
                        ((ExtrudedSurface)surf).CreateExtrudedSurface(clonedarc, ent_matrix.CoordinateSystem3d.Zaxis * realarc.Thickness, swOp);

                        clonedarc.Dispose();
                    }
                }
                else if (ent is Face)
                {
                    try
                    {
                        // If direct conversion throws, the retry moves a clone so the center of
                        // its extents sits at the origin, converts it, and then moves the surface
                        // back. For example, extents (10,0,0)-(20,4,2) give a midpoint of
                        // (15,2,1). The clone is shifted by (-15,-2,-1) and the surface by
                        // (15,2,1). If the retry also throws, surf stays null and nothing is
                        // added.
                        surf = Surface.CreateFrom(ent);

                    }
                    catch (Exception)//retry with the face moved to the origin and move the surface back afterwards
                    {
                        Face tempFace = null;
                        try
                        {
                            Extents3d ext = ent.GeometricExtents;
                            Point3d midPnt = new Point3d(((ext.MinPoint.X + ext.MaxPoint.X) / 2), ((ext.MinPoint.Y + ext.MaxPoint.Y) / 2), ((ext.MinPoint.Z + ext.MaxPoint.Z) / 2));

                            tempFace = (Face)ent.Clone();
                            tempFace.TransformBy(Matrix3d.Displacement(Point3d.Origin - midPnt));

                            surf = Surface.CreateFrom(tempFace);
                            surf.TransformBy(Matrix3d.Displacement(midPnt - Point3d.Origin));
                        }
                        catch (Exception)
                        { }
                        finally
                        {
                            if (tempFace != null)
                            {
                                tempFace.Dispose();
                            }
                        }
                    }
                }
                else if (ent is SubDMesh || ent is PolygonMesh)
                {
                    // Each piece of the exploded mesh is converted again through this method and
                    // then disposed.
                    DBObjectCollection db = new DBObjectCollection();
                    ent.Explode(db);
                    foreach (Entity item in db)
                    {
                        ConvertToSurface(item, surfs);
                        item.Dispose();
                    }

                }
                // Only a surface built in this call is added here. The exploded branches leave
                // surf null because their pieces were already added during recursion.
                if (surf != null)
                {
                    surfs.Add(surf);
                }
            }

            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Writes each non-null value of extDict as an xrecord, and every value must be a
        /// TypedValue[] or the cast throws. An entry whose key already exists is overwritten
        /// whether or not the key is in ackeys. A new xrecord is created only for keys listed in
        /// ackeys. Creating the dictionary needs dbObject open for write.
        /// </summary>
        protected void SetExtensionDictionary(DBObject dbObject, Transaction acTrans, List<string> ackeys, Dictionary<string, object> extDict)
        {
            // The extension dictionary is recreated when its id is null, invalid or points to an
            // erased dictionary, so later writes never target a dead object.
            if (dbObject.ExtensionDictionary.IsNull || !dbObject.ExtensionDictionary.IsValid || dbObject.ExtensionDictionary.IsErased)
            {
                dbObject.CreateExtensionDictionary();
            }

            // Now get the ObjectId of this extension dictionary
            ObjectId extDictId = dbObject.ExtensionDictionary;

            //make sure this extension dictionary is not null
            if (extDictId.IsNull)
            {
                return;
            }

            //open the extension dictionary with a DBDictionary.

            using (DBDictionary extensionDict = acTrans.GetObject(extDictId, OpenMode.ForWrite) as DBDictionary)
            {

                if (extensionDict == null)
                {
                    return;
                }

                //loop thru each key-value pair in the dictionary
                foreach (KeyValuePair<string, object> pair in extDict)
                {
                    string key = pair.Key;
                    if (pair.Value != null)
                    {
                        //this is the case when a particular property of a custom object is changed, in which case
                        //only the xrecord corresponding to the key will be updated(with the value)
                        if (extensionDict.Contains(key.ToString()))
                        {
                            // An existing entry is updated in place. The continue that follows
                            // skips the creation branch, even when the entry is not an Xrecord and
                            // nothing was written.
                            using (Xrecord xrecord = acTrans.GetObject(extensionDict.GetAt(key.ToString()), OpenMode.ForWrite) as Xrecord)
                            {
                                if (xrecord != null)
                                {                                    
                                    using (ResultBuffer rb = new ResultBuffer((TypedValue[])pair.Value))
                                    {
                                        xrecord.Data = rb;
                                    }
                                }
                                continue;
                            }

                        }

                        //this is the case when a xrecord is to be created from the info. in a custom object
                        if (ackeys.Contains(key))
                        {
                            // The new xrecord is stored under the key and registered with the
                            // caller's transaction, so it is committed or aborted together with
                            // the rest of that transaction's work.
                            using (Xrecord xrecord = new Xrecord())
                            {
                                using (ResultBuffer rb = new ResultBuffer((TypedValue[])pair.Value))
                                {
                                    xrecord.Data = rb;
                                }
                                extensionDict.SetAt(key.ToString(), xrecord);
                                acTrans.AddNewlyCreatedDBObject(xrecord, true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each key found in the object's extension dictionary, adds key → TypedValue[] to
        /// extDict. Keys that are missing, that point to a non-Xrecord entry, or whose xrecord has
        /// no data are skipped. A null keys list or an absent dictionary leaves extDict unchanged.
        /// A key already in extDict, or repeated in keys, makes Add throw.
        /// </summary>
        protected void GetExtensionDictionary(DBObject dbObject, List<string> keys, Transaction acTrans, Dictionary<string, object> extDict)
        {
            ObjectId extDictId = dbObject.ExtensionDictionary;
            if (keys == null || extDictId.IsNull)
            {
                return;
            }

            using (DBDictionary extensionDict = acTrans.GetObject(extDictId, OpenMode.ForRead) as DBDictionary)
            {

                if (extensionDict == null)
                {
                    return;
                }

                //get the values of the different keys from their xrecords
                foreach (string key in keys)
                {
                    if (extensionDict.Contains(key.ToString()))
                    {
                        using (Xrecord xrecord = acTrans.GetObject(extensionDict.GetAt(key.ToString()), OpenMode.ForRead) as Xrecord)
                        {
                            if (xrecord == null)
                            {
                                continue;
                            }
                            using (ResultBuffer rb = xrecord.Data)
                            {
                                if (rb == null)
                                {
                                    continue;
                                }
                                TypedValue[] tvCustomObjectData = rb.AsArray();
                                extDict.Add(key as string, tvCustomObjectData);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same lookup as the overload above, but the dictionary and xrecords are opened in the
        /// given openMode. This overload does not check keys for null, so a null list throws when
        /// the loop starts.
        /// </summary>
        protected void GetExtensionDictionary(DBObject dbObject, List<string> keys, Transaction acTrans, Dictionary<string, object> extDict, OpenMode openMode)
        {
            ObjectId extDictId = dbObject.ExtensionDictionary;
            if (extDictId.IsNull)
            {
                return;
            }

            using (DBDictionary extensionDict = acTrans.GetObject(extDictId, openMode) as DBDictionary)
            {

                if (extensionDict == null)
                {
                    return;
                }

                //get the values of the different keys from their xrecords
                foreach (string key in keys)
                {
                    if (extensionDict.Contains(key.ToString()))
                    {
                        using (Xrecord xrecord = acTrans.GetObject(extensionDict.GetAt(key.ToString()), openMode) as Xrecord)
                        {
                            if (xrecord == null)
                            {
                                continue;
                            }
                            using (ResultBuffer rb = xrecord.Data)
                            {
                                if (rb == null)
                                {
                                    continue;
                                }
                                TypedValue[] tvCustomObjectData = rb.AsArray();
                                extDict.Add(key as string, tvCustomObjectData);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stores resbuf under key in the entity's extension dictionary, using its own document
        /// lock and transaction, which it commits. SetAt replaces any entry already under that key.
        /// If id is not an Entity, the transaction commits with no change.
        /// </summary>
        protected void SetXrecord(ObjectId id, string key, ResultBuffer resbuf)
        {
            using (acCurDoc.LockDocument())
            {
                using (var trans = acCurDb.TransactionManager.StartTransaction())
                {
                    Entity sourceObj = trans.GetObject(id, OpenMode.ForRead) as Entity;
                    if (sourceObj != null)
                    {
                        // The entity was opened for read, so it must be upgraded to write before
                        // an extension dictionary can be created on it.
                        sourceObj.UpgradeOpen();
                        sourceObj.CreateExtensionDictionary();
                        var exDict = (DBDictionary)trans.GetObject(sourceObj.ExtensionDictionary, OpenMode.ForWrite);
                        var xRec = new Xrecord();
                        xRec.Data = resbuf;
                        exDict.SetAt(key, xRec);
                        trans.AddNewlyCreatedDBObject(xRec, true);
                        xRec.Dispose();
                    }
                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Returns the xrecord's data, or null when id is not an entity, it has no extension
        /// dictionary, the key is missing, or any lookup throws, since the catch swallows
        /// everything. It takes no document lock. The transaction is disposed without a commit, and
        /// because it only reads, that loses nothing.
        /// </summary>
        protected ResultBuffer GetXrecord(ObjectId id, string key)
        {
            using (var trans = acCurDb.TransactionManager.StartTransaction())
            {
                Entity sourceObj = trans.GetObject(id, OpenMode.ForRead, false) as Entity;
                if (sourceObj != null)
                {
                    try
                    {
                        DBDictionary exDict = (DBDictionary)trans.GetObject(sourceObj.ExtensionDictionary, OpenMode.ForRead, false);
                        var xrecord = trans.GetObject(exDict.GetAt(key), OpenMode.ForRead, false) as Xrecord;
                        return xrecord.Data;
                    }
                    catch
                    { }
                }
                return null;
            }
        }

        /// <summary>
        /// True only when a document exists, the editor is quiescent, the document is not locked,
        /// no command is active and no input is pending. The acCurDoc null check comes first, so
        /// the checks after it never run on a missing document.
        /// </summary>
        protected bool isQuiescent()
        {
            if (acCurDoc != null
                && acCurEd.IsQuiescent
                && (acCurDoc.LockMode() == DocumentLockMode.NotLocked
                    || acCurDoc.LockMode() == DocumentLockMode.None)
                && ActiveCommand().Length == 0
                && Application.DocumentManager != null
                && !InputPending())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns null rather than an empty array when the selection fails, is cancelled or finds
        /// nothing. Exceptions are reported through OnErrorOccured and also give null.
        /// </summary>
        public ID[] SelectAllEntities()
        {
            try
            {
                PromptSelectionResult ssPrompt = acCurDoc.Editor.SelectAll();
                if (ssPrompt.Status != PromptStatus.OK || ssPrompt.Value == null || ssPrompt.Value.Count == 0)
                {
                    return null;
                }

                return Wrapper.WrapId(ssPrompt.Value.GetObjectIds());
            }
            catch (Exception ex)
            {
                OnErrorOccured(ex);
                return null;
            }

        }

        public ID[] SelectEntitiesByLayer(string layerName)
        {
            try
            {
                using (acCurDoc.LockDocument())
                {
                    // The filter matches on the layer name (DXF group 8), so SelectAll returns
                    // only entities on layerName.
                    SelectionFilter filter = new SelectionFilter(new TypedValue[] { new TypedValue((int)DxfCode.LayerName, layerName) });
                    PromptSelectionResult ssPrompt = acCurDoc.Editor.SelectAll(filter);
                    if (ssPrompt.Status != PromptStatus.OK || ssPrompt.Value == null || ssPrompt.Value.Count == 0)
                    {
                        return null;
                    }
                    return Wrapper.WrapId(ssPrompt.Value.GetObjectIds());
                }
            }
            catch (Exception ex)
            {
                OnErrorOccured(ex);
                return null;
            }
        }

        /// <summary>
        /// StartNewConnection may replace conn with a new connection, and newConn records whether
        /// it did. The finally block ends only a connection this method started. Returns an empty
        /// string when the id is not an entity or an error occurs.
        /// </summary>
        public string SelectEntityLayername(ID entid, IConnectionDal conn)
        {
            bool newConn = false;
            try
            {
                using (acCurDoc.LockDocument())
                {
                    newConn = base.StartNewConnection(ref conn);
                    var trans = conn.CurrentTransaction as Transaction;
                    Entity ent = (trans.GetObject((ObjectId)entid.SessionId, OpenMode.ForRead)) as Entity;
                    if (ent != null)
                    {
                        return ent.Layer;
                    }
                    return String.Empty;
                }
            }
            catch (Exception ex)
            {
                OnErrorOccured(ex);
            }
            finally
            {
                if (newConn)
                    base.EndNewConnection(conn);
            }

            return String.Empty;
        }

        /// <summary>
        /// Only polylines are wrapped as faces. Any other entity type, or an error, gives null.
        /// </summary>
        public Framework.Face SelectFaceBy(ID id, IConnectionDal conn)
        {
            bool newConn = false;
            try
            {
                using (acCurDoc.LockDocument())
                {
                    newConn = base.StartNewConnection(ref conn);
                    var trans = conn.CurrentTransaction as Transaction;
                    Polyline poly = (trans.GetObject((ObjectId)id.SessionId, OpenMode.ForRead)) as Polyline;
                    if (poly != null)
                    {
                        return Wrapper.WrapFace(poly);
                    }
                }
            }
            catch (Exception ex)
            {
                OnErrorOccured(ex);
            }
            finally
            {
                if (newConn)
                    base.EndNewConnection(conn);
            }
            return null;
        }

        /// <summary>
        /// Each id is read in its own try, so one bad id is skipped instead of aborting the batch.
        /// Non-polylines are skipped too, so the result can be shorter than ids. Null is returned
        /// only when the outer step fails, for example when ids is null.
        /// </summary>
        public List<Framework.Face> SelectFacesBy(List<ID> ids, IConnectionDal conn)
        {
            bool newConn = false;
            try
            {
                using (acCurDoc.LockDocument())
                {
                    newConn = base.StartNewConnection(ref conn);
                    var trans = conn.CurrentTransaction as Transaction;
                    List<Framework.Face> faces = new List<Framework.Face>();
                    foreach (var id in ids)
                    {
                        try
                        {
                            Polyline poly = (trans.GetObject((ObjectId)id.SessionId, OpenMode.ForRead)) as Polyline;
                            if (poly != null)
                            {
                                faces.Add(Wrapper.WrapFace(poly));
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }
                    return faces;
                }
            }
            catch (Exception ex)
            {
                OnErrorOccured(ex);
            }
            finally
            {
                if (newConn)
                    base.EndNewConnection(conn);
            }
            return null;
        }

        /// <summary>
        /// A cast failure for an id that is not a block reference is logged and gives null.
        /// Attribute tags are lowercased, so 'NAME' and 'name' clash. The Add then throws, the
        /// exception is logged, and the block is returned with the attributes read up to that
        /// point.
        /// </summary>
        public Block GetBlockById(ID blockID)
        {
            Block block = null;
            try
            {
                using (acCurDoc.LockDocument())
                {
                    using (var trans = acCurDb.TransactionManager.StartTransaction())
                    {
                        var blockRef = (BlockReference)trans.GetObject((ObjectId)blockID.SessionId, OpenMode.ForRead);
                        block = new Block(blockRef.Name, new Point3D(blockRef.Position.X, blockRef.Position.Y, blockRef.Position.Z));
                        block.AttributeCollection = new Dictionary<string, string>();
                        foreach (ObjectId attID in blockRef.AttributeCollection)
                        {
                            var attRef = (AttributeReference)trans.GetObject(attID, OpenMode.ForRead);
                            block.AttributeCollection.Add(attRef.Tag.ToLower(), attRef.TextString);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex.Message);
            }
            return block;
        }

        /// <summary>
        /// Returns the minimum corner of the entity's bounds, so bounds (1,2,0)-(5,6,3) give
        /// (1,2,0). Returns null when the entity has no bounds or its owning block name contains
        /// "paper" in any case. Exceptions are not caught here and reach the caller.
        /// </summary>
        public Point3D GetEntitySampleCoordinate(ID id)
        {
            Point3D point = null;
            using (acCurDoc.LockDocument())
            {
                using (var trans = acCurDb.TransactionManager.StartTransaction())
                {
                    Entity ent = trans.GetObject((ObjectId)id.SessionId, OpenMode.ForRead) as Entity;
                    if (ent != null)
                    {
                        string blockname = ent.BlockName.ToLower();
                        if (ent.Bounds.HasValue && !blockname.Contains("paper"))
                        {
                            var bound = ent.Bounds.Value;
                            point = new Point3D(bound.MinPoint.X, bound.MinPoint.Y, bound.MinPoint.Z);
                        }
                    }
                }
            }
            return point;
        }

        /// <summary>
        /// Selects every entity and scans for a Solid3d whose handle string equals id.HandleId. It
        /// returns a Face with no points, carrying only that solid's color and id. Returns null
        /// when the selection fails or no solid matches.
        /// </summary>
        public Framework.Face SelectSolidBy(ID id)
        {
            Solid3d origsolid = null;
            Framework.Face retFace = null;
            ObjectId[] objIds = null;
            PromptSelectionResult PromptRes = acCurDoc.Editor.SelectAll();
            if (PromptRes.Status != PromptStatus.OK || PromptRes.Value == null || PromptRes.Value.Count == 0)
            {
                return null;
            }
            objIds = PromptRes.Value.GetObjectIds();
            try
            {
                using (acCurDoc.LockDocument())
                {
                    using (var trans = acCurDoc.Database.TransactionManager.StartTransaction())
                    {
                        foreach (ObjectId poly in objIds)
                        {
                            try
                            {
                                origsolid = trans.GetObject(poly, OpenMode.ForRead) as Solid3d;

                                // The match compares strings, so id.HandleId must use the same
                                // form that Handle.ToString produces.
                                if (origsolid == null || id.HandleId != origsolid.Handle.ToString())
                                    continue;

                                retFace = new Framework.Face((List<Point3D>)null);

                                // A ByLayer color is resolved from the layer record. Every other
                                // color method uses the solid's own color value.
                                if (origsolid.Color.ColorMethod == Autodesk.AutoCAD.Colors.ColorMethod.ByLayer)
                                {
                                    var layer = trans.GetObject(origsolid.LayerId, OpenMode.ForRead) as LayerTableRecord;
                                    if (layer != null)
                                    {
                                        retFace.Color = layer.Color.ColorValue;
                                    }
                                }
                                else
                                {
                                    retFace.Color = origsolid.Color.ColorValue;
                                }
                                retFace.Id = Wrapper.WrapId(poly);
                                // The scan stops at the first matching solid.
                                break;
                            }
                            catch (Exception) { }
                        }
                    }
                }
                // retFace is still null here when no solid matched.
                return retFace;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}

/*
 * Stores amenity data on AutoCAD polylines and reads it back: each amenity is a polyline that
 * carries XData under the "BRIROLIA" application name plus value records in its extension
 * dictionary. Insert writes the XData layout (application name, type tag, building, floor, amenity
 * name, grid spacing, file version) and four records (area results, perimeter points, area grid
 * points, triangles), and Delete strips them again. The select methods take amenity polylines from
 * GetPolylinesExtDictionary, filter on XData entries [2] to [4], and turn the gathered key/value
 * dictionary into an Amenity through the shared Wrapper, raising an entity-added event for each
 * result. Update and the result writers go the other way: Wrapper fills the dictionary, and then
 * XData and extension records are written back. Methods that take an IConnectionDal use the
 * caller's transaction or open their own, and changes to the document are made under a document
 * lock.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using BrameRo.DataAccessLayer.AcadWrapper;
using BridaNex;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using System;
using System.Collections.Generic;
using System.Linq;
using static BridaNex.Helper;

namespace BrameRo.DataAccessLayer
{
    /// <summary>
    /// A class that interop with the database for Amenity.
    /// </summary>
    /// <seealso cref="BrameRo.DataAccessLayer.AcadEntityDal" />
    /// <seealso cref="DrasaVan.DataAccessLayer.IAmenityDal" />
    internal class AcadAmenityDal : AcadEntityDal, IAmenityDal
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AcadAmenityDal"/> class.
        /// </summary>
        public AcadAmenityDal()
        {
            // The wrapper is built once on the database held when this object is created, and
            // every wrap and write in this class goes through it, so a DAL created for one drawing
            // keeps working against that drawing.
            Wrapper = new WrapAmenity(acCurDb);
        }

        /// <summary>
        /// Inserts data into the database.
        /// </summary>
        /// <param name="amnt">The <see cref="Amenity"/>.</param>
        /// <param name="conn">The database connection.</param>
        /// <returns>
        /// true if the insert was successful, otherwise false.
        /// </returns>
        public bool Insert(Amenity amnt, IConnectionDal conn)
        {
            // Stays false unless StartNewConnection reports that it opened the connection itself,
            // so the finally block ends only a connection this call created and leaves a
            // caller-supplied one open.
            bool internalConnection = false;

            // The application name is added before the lock and before any XData is written,
            // because AutoCAD rejects XData whose application name is not registered in the
            // drawing.
            AddRegAppId("BRIROLIA");
            try
            {
                using (acCurDoc.LockDocument())
                {
                    // From here on the work runs in the connection's current transaction, which is
                    // cast to an AutoCAD Transaction; with a caller-supplied connection,
                    // committing is left to the caller.
                    internalConnection = StartNewConnection(ref conn);
                    Transaction acTrans = conn.CurrentTransaction as Transaction;
                    // The polyline is reached by casting the face's session id straight to an
                    // ObjectId, not through AcadHelper.LoadId as the other methods do, so the face
                    // must carry a live session id from the current drawing.
                    Polyline poly = acTrans.GetObject((ObjectId)amnt.Face.Id.SessionId, OpenMode.ForWrite) as Polyline;

                    // If the id points to something other than a Polyline, the cast yields null
                    // and nothing is written.
                    if (poly == null)
                    {
                        return false;
                    }

                    // XData goes on first, then the four extension-dictionary records. Each Insert
                    // helper creates the extension dictionary when it is missing, so the first
                    // helper to run builds it and the rest reuse it.
                    CreateXData(amnt, poly);
                    InsertAreaValues(amnt, poly, acTrans);
                    InsertPolyValues(amnt, poly, acTrans);
                    InsertPolyGridValues(amnt, poly, acTrans);
                    InsertTriangleValues(amnt, poly, acTrans);

                    // The polyline is moved onto the face's layer, and colour index 256 is
                    // AutoCAD's ByLayer, so it takes that layer's colour.
                    poly.Layer = amnt.Face.LayerName;
                    poly.ColorIndex = 256;

                    return true;
                }
            }
            catch (Exception ex)
            {
                // Failures are reported through the error event and turned into a false result
                // rather than thrown, unlike Update, which rethrows.
                OnErrorOccured(ex);
                return false;
            }
            finally
            {
                if (internalConnection)
                {
                    EndNewConnection(conn);
                }
            }
        }

        /// <summary>
        /// Deletes data from the database.
        /// </summary>
        /// <param name="amnt">The <see cref="Amenity"/>.</param>
        /// <param name="conn">The database connection.</param>
        /// <returns>
        /// true if the delete was successful, otherwise false.
        /// </returns>
        public bool Delete(Amenity amnt, IConnectionDal conn)
        {
            bool internalConnection = false;
            // The id is resolved before the document is locked, so an amenity whose face no longer
            // resolves returns false without touching the drawing.
            ObjectId id = AcadHelper.LoadId(acCurDb, amnt.Face.Id);

            if (id.IsNull)
            {
                return false;
            }

            try
            {
                using (acCurDoc.LockDocument())
                {
                    internalConnection = StartNewConnection(ref conn);
                    Transaction acTrans = conn.CurrentTransaction as Transaction;
                    Autodesk.AutoCAD.DatabaseServices.Entity ent = acTrans.GetObject(id, OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.Entity;

                    if (ent.XData != null)
                    {
                        // Every group-code 1001 entry in the entity's XData is an application
                        // name, so this collects each application that has data on the entity, not
                        // only "BRIROLIA".
                        var regAppNames = ent.XData.AsArray().AsEnumerable().Where(tv => tv.TypeCode == 1001).Select(tv => tv.Value.ToString());

                        ent.UpgradeOpen();
                        foreach (var regAppName in regAppNames)
                        {
                            // Assigning a buffer that holds only an application name clears that
                            // application's XData in AutoCAD, so the loop wipes the data for each
                            // name collected above.
                            ent.XData = new ResultBuffer(new TypedValue(1001, regAppName));
                        }
                    }

                    // After the XData is gone, the four stored value records and the calculation
                    // info are removed from the extension dictionary, leaving the dictionary itself
                    // in place.
                    var dicId = ent.ExtensionDictionary;
                    // An entity that never had an extension dictionary skips record removal and
                    // still gets its layer and colour reset below.
                    if (!dicId.IsNull)
                    {
                        var extDic = acTrans.GetObject(dicId, OpenMode.ForWrite) as DBDictionary;

                        if (extDic != null)
                        {
                            // Each record is removed only if present, so Delete also works on a
                            // polyline where Insert stopped partway or where some records were
                            // never written.
                            if (extDic.Contains(RoomDictionaryKeys.AreaValues))
                            {
                                extDic.UpgradeOpen();
                                extDic.Remove(RoomDictionaryKeys.AreaValues);
                            }

                            if (extDic.Contains(RoomDictionaryKeys.TrigValues))
                            {
                                extDic.UpgradeOpen();
                                extDic.Remove(RoomDictionaryKeys.TrigValues);
                            }

                            if (extDic.Contains(RoomDictionaryKeys.PolyGridValues))
                            {
                                extDic.UpgradeOpen();
                                extDic.Remove(RoomDictionaryKeys.PolyGridValues);
                            }

                            if (extDic.Contains(RoomDictionaryKeys.PolyValues))
                            {
                                extDic.UpgradeOpen();
                                extDic.Remove(RoomDictionaryKeys.PolyValues);
                            }

                            if (extDic.Contains(RoomDictionaryKeys.CalcValues))
                            {
                                extDic.UpgradeOpen();
                                extDic.Remove(RoomDictionaryKeys.CalcValues);
                            }

                            extDic.Dispose();
                        }
                    }

                    // Like Insert, the entity is put back on the face's layer with ByLayer colour
                    // (index 256).
                    ent.Layer = amnt.Face.LayerName;
                    ent.ColorIndex = 256;

                    return true;
                }
            }
            catch (Exception ex)
            {
                OnErrorOccured(ex);
                return false;
            }
            finally
            {
                if (internalConnection)
                {
                    EndNewConnection(conn);
                }
            }
        }

        /// <summary>
        /// Selects all entities from the database.
        /// </summary>
        /// <returns>
        /// A list of <see cref="Amenity"/> with the entities.
        /// </returns>
        public List<Amenity> SelectAll()
        {
            // Starts empty and gains one Amenity per polyline that wraps without throwing; a
            // polyline whose wrap fails is reported and left out, so the list can be shorter than
            // the number of amenity polylines found.
            var allaAmnts = new List<Amenity>();

            // Each pair holds a polyline and a dictionary of its stored values, read with every
            // amenity key.
            foreach (var kvp in GetPolylinesExtDictionary(EntityType.Amenity, AmenityDictionaryKeys.AllAmenityKeys))
            {
                try
                {
                    var poly = kvp.Key;
                    var extDictVal = kvp.Value;
                    var amnt = Wrapper.Wrap(extDictVal, poly) as Amenity;
                    allaAmnts.Add(amnt);

                    // EntityArgs is one shared object reused for each event, so handlers see its
                    // values only during the OnEntityAdded call and must copy anything they keep.
                    EntityArgs.Id = amnt.Name;
                    EntityArgs.Type = EntityType.Amenity.ToString();

                    OnEntityAdded(this, EntityArgs);
                    // The value dictionary is cleared after wrapping so its contents are not kept
                    // after the Amenity has been built.
                    extDictVal.Clear();
                }
                catch (Exception ex)
                {
                    OnErrorOccured(ex);
                }
            }

            return allaAmnts;
        }

        /// <summary>
        /// Selects a lucky entity from the database.
        /// </summary>
        /// <returns>
        /// A <see cref="Amenity"/> with the entity.
        /// </returns>
        public Amenity SelectLucky()
        {
            Amenity amnt = null;

            // The third argument false is passed here, unlike SelectAll. The first polyline that
            // wraps without an exception is returned, and one that throws is reported while the
            // loop moves on to the next.
            foreach (var kvp in GetPolylinesExtDictionary(EntityType.Amenity, AmenityDictionaryKeys.AllAmenityKeys, false))
            {
                try
                {
                    var poly = kvp.Key;
                    var extDictVal = kvp.Value;
                    amnt = Wrapper.Wrap(extDictVal, poly) as Amenity;

                    extDictVal.Clear();
                    break;
                }
                catch (Exception ex)
                {
                    OnErrorOccured(ex);
                }
            }

            // Null when no amenity polyline exists or every wrap failed.
            return amnt;
        }

        /// <summary>
        /// Selects a collection of entities from the database by building/floor/amenity id.
        /// </summary>
        /// <param name="buildingId">The building id.</param>
        /// <param name="floorId">The floor id.</param>
        /// <param name="amenityId">The amenity id.</param>
        /// <returns>
        /// A list of <see cref="Amenity"/> with the entities.
        /// </returns>
        /// <remarks>
        /// For building id pass -1 to select all amenities. Also for floor id and amenity id.
        /// </remarks>
        public List<Amenity> SelectBy(string buildingId, string floorId, string amenityId)
        {
            var allaAmnts = new List<Amenity>();
            var txtDal = new AcadTextDal();
            bool add;

            // Each id is lower-cased and compared with the lower-cased XData entry, so matching
            // ignores case; passing null for any id throws here, before the loop.
            buildingId = buildingId.ToLower();
            floorId = floorId.ToLower();
            amenityId = amenityId.ToLower();

            // No key list is passed on this first pass; the value dictionary is only used for its
            // XData, and full values are read later for matches alone.
            foreach (var kvp in GetPolylinesExtDictionary(EntityType.Amenity))
            {
                try
                {
                    var poly = kvp.Key;
                    var extDictVal = kvp.Value;

                    add = false;
                    // XData entries follow the layout CreateXData writes: [2] building name, [3]
                    // floor name, [4] amenity name.
                    var xData = extDictVal[AcadEntityDataKeys.XData] as TypedValue[];

                    // "-1" is a wildcard for each level on its own. For example, SelectBy("-1",
                    // "F1", "-1") matches every amenity on a floor named "f1" in any building.
                    if (buildingId == "-1" || buildingId == xData[2].Value.ToString().ToLower())
                    {
                        if (floorId == "-1" || floorId == xData[3].Value.ToString().ToLower())
                        {
                            if (amenityId == "-1" || amenityId == xData[4].Value.ToString().ToLower())
                            {
                                add = true;
                            }
                        }
                    }

                    // Cleared before the match test so the first-pass values are dropped for
                    // matches and non-matches alike.
                    extDictVal.Clear();

                    if (!add)
                    {
                        continue;
                    }

                    // A fresh dictionary is seeded with the polyline's area and the XData already
                    // read, then filled with all amenity keys inside a transaction of its own.
                    var extDict = new Dictionary<string, object> { { "Area", poly.Area }, { AcadEntityDataKeys.XData, xData } };

                    using (var acTrans = acCurDb.TransactionManager.StartTransaction())
                    {
                        GetExtensionDictionary(poly, AmenityDictionaryKeys.AllAmenityKeys, acTrans, extDict);
                        var amnt = Wrapper.Wrap(extDict, poly) as Amenity;

                        // Attached texts are loaded only when the amenity lists text ids; this
                        // method always loads them, while the command-driven selects make it
                        // optional.
                        if (amnt.TextsId.HasElement())
                        {
                            txtDal.SelectEntityTexts(amnt);
                        }

                        allaAmnts.Add(amnt);
                        // The values dictionary is cleared once the Amenity has been built, as in
                        // the other select methods.
                        extDict.Clear();
                        EntityArgs.Id = amnt.Name;

                        OnEntityAdded(this, EntityArgs);
                    }
                }
                catch (Exception ex)
                {
                    OnErrorOccured(ex);
                }
            }

            return allaAmnts;
        }

        /// <summary>
        /// Selects an entity by building/floor/amenity id.
        /// </summary>
        /// <param name="buildingId">The building id.</param>
        /// <param name="floorId">The floor id.</param>
        /// <param name="amenityId">The amenity id.</param>
        /// <returns>
        /// A <see cref="Amenity"/> with the entity.
        /// </returns>
        public Amenity SelectById(string buildingId, string floorId, string amenityId)
        {
            buildingId = buildingId.ToLower();
            floorId = floorId.ToLower();
            amenityId = amenityId.ToLower();

            foreach (var kvp in GetPolylinesExtDictionary(EntityType.Amenity))
            {
                try
                {
                    var poly = kvp.Key;
                    var extDictVal = kvp.Value;
                    var xData = extDictVal[AcadEntityDataKeys.XData] as TypedValue[];

                    // Unlike SelectBy, "-1" is not a wildcard here: all three ids must equal the
                    // XData entries, ignoring case, and the first match is returned.
                    if (buildingId == xData[2].Value.ToString().ToLower() && floorId == xData[3].Value.ToString().ToLower() && amenityId == xData[4].Value.ToString().ToLower())
                    {
                        var extDict = new Dictionary<string, object> { { "Area", poly.Area }, { AcadEntityDataKeys.XData, xData } };

                        using (var acTrans = acCurDb.TransactionManager.StartTransaction())
                        {
                            GetExtensionDictionary(poly, AmenityDictionaryKeys.AllAmenityKeys, acTrans, extDict);
                            // The return inside the using block ends the scan at the first match;
                            // the transaction is disposed as control leaves.
                            return Wrapper.Wrap(extDict, poly) as Amenity;
                        }
                    }

                    extDictVal.Clear();
                }
                catch (Exception ex)
                {
                    OnErrorOccured(ex);
                }
            }

            // Null when no polyline matches or every candidate threw while being read.
            return null;
        }

        /// <summary>
        /// Selects entities from active AutoCAD session by command.
        /// </summary>
        /// <param name="msg">The command string.</param>
        /// <param name="loadTexts">if set to <c>true</c> [load texts].</param>
        /// <returns>
        /// A list of <see cref="Amenity"/> with the entities.
        /// </returns>
        public List<Amenity> SelectAmenitiesFromCommand(string msg, bool loadTexts)
        {
            var pso = new PromptSelectionOptions
            {
                MessageForAdding = msg
            };

            var acSelectionResult = acCurEd.GetSelection(pso);

            // A cancelled prompt and an empty selection both give null, not an empty list, so
            // callers must check for null.
            if (acSelectionResult.Status != PromptStatus.OK || acSelectionResult.Value.Count == 0)
            {
                return null;
            }

            // The picked ids are passed on as a filter, so any picked object that is not an
            // amenity polyline is left out of the result.
            return SelectAmenityFromSelectionIDs(acSelectionResult.Value.GetObjectIds(), loadTexts);
        }

        /// <summary>
        /// Selects an entity from active AutoCAD session by command.
        /// </summary>
        /// <param name="msg">The command string.</param>
        /// <param name="loadTexts">if set to <c>true</c> [load texts].</param>
        /// <returns>
        /// A <see cref="Amenity"/> with the entity.
        /// </returns>
        public Amenity SelectAmenityFromCommand(string msg, bool loadTexts)
        {
            // Only Polyline objects (and, with exactMatch false, classes derived from it) can be
            // picked; anything else shows the reject message and re-prompts.
            var peo = new PromptEntityOptions(msg);
            peo.SetRejectMessage("\nSelection must be a 2D Polyline.");
            peo.AddAllowedClass(typeof(Polyline), false);

            var ent = acCurEd.GetEntity(peo);

            if (ent.Status == PromptStatus.OK)
            {
                using (acCurDoc.LockDocument())
                {
                    using (var tr = acCurDoc.Database.TransactionManager.StartTransaction())
                    {
                        var obj = tr.GetObject(ent.ObjectId, OpenMode.ForRead);
                        if (obj != null)
                        {
                            var poly = obj as Polyline;
                            if (poly != null)
                            {
                                // The read-only transaction is used only to confirm the pick is a
                                // Polyline; the amenity itself is read by
                                // SelectAmenityFromSelectionID through its own lookup.
                                return SelectAmenityFromSelectionID(poly.ObjectId, loadTexts);
                            }
                        }
                    }
                }
            }

            // Null when the prompt did not end with OK or the object is not a Polyline.
            return null;
        }

        /// <summary>
        /// Reload one or more entities from the database.
        /// </summary>
        /// <param name="amnts">A list of <see cref="Amenity"/> with the entities.</param>
        /// <param name="loadAttachedData">Should load attached data such as texts and areagrid.</param>
        /// <returns>
        /// A list of <see cref="Amenity"/> with the reloaded entities.
        /// </returns>
        public List<Amenity> Reload(List<Amenity> amnts, bool loadAttachedData)
        {
            var reloadedAmnts = new List<Amenity>();
            var exdictVal = new Dictionary<string, object>();
            // With loadAttachedData false only the light-weight keys are read from the extension
            // dictionary, which gives a cheaper but partly filled Amenity.
            var selectedKeys = loadAttachedData ? AmenityDictionaryKeys.AllAmenityKeys : AmenityDictionaryKeys.LightWeightKeys;

            using (acCurDoc.LockDocument())
            {
                // One transaction covers every amenity in the list, so all reads see the same
                // database state.
                using (var acTrans = acCurDb.TransactionManager.StartTransaction())
                {
                    foreach (var amnt in amnts)
                    {
                        try
                        {
                            // Each amenity starts from an empty dictionary, as each room and window reload does.
                            exdictVal.Clear();
                            // Amenities whose face id no longer resolves, that are not polylines,
                            // or that have no "BRIROLIA" XData are skipped without an error, so
                            // the returned list can be shorter than the input; those that remain
                            // keep their input order.
                            ObjectId id = AcadHelper.LoadId(acCurDb, amnt.Face.Id);

                            if (id.IsNull)
                            {
                                continue;
                            }

                            Polyline poly = acTrans.GetObject(id, OpenMode.ForRead) as Polyline;

                            if (poly == null)
                            {
                                continue;
                            }

                            // The XData buffer is disposed after its entries are copied out with
                            // AsArray, so the array stays usable once the using block ends.
                            using (var xdataBuffer = poly.GetXDataForApplication("BRIROLIA"))
                            {
                                if (xdataBuffer == null)
                                {
                                    continue;
                                }

                                var xData = xdataBuffer.AsArray();
                                exdictVal.Add("Area", poly.Area);
                                exdictVal.Add(AcadEntityDataKeys.XData, xData);
                                xData = null;
                            }

                            // The extension-dictionary values for the chosen keys are added to the
                            // same dictionary that already holds the area and the XData.
                            GetExtensionDictionary(poly, selectedKeys, acTrans, exdictVal);

                            if (exdictVal.Count > 0)
                            {
                                var amnt2 = (Amenity)Wrapper.Wrap(exdictVal, poly);
                                reloadedAmnts.Add(amnt2);
                            }
                        }
                        catch (Exception ex)
                        {
                            OnErrorOccured(ex);
                        }
                    }
                }
            }

            return reloadedAmnts;
        }

        /// <summary>
        /// Updates entity database.
        /// </summary>
        /// <param name="amnt">The <see cref="Amenity" />.</param>
        /// <param name="conn">The database connection.</param>
        public void Update(Amenity amnt, IConnectionDal conn)
        {
            bool internalConnection = false;
            // Collects the area, the XData and every amenity extension value, which Wrapper.Write
            // then overwrites with the amenity's current data before it is written back.
            var exdictVal = new Dictionary<string, object>();

            try
            {
                using (acCurDoc.LockDocument())
                {
                    internalConnection = StartNewConnection(ref conn);
                    Transaction acTrans = conn.CurrentTransaction as Transaction;
                    ObjectId id = AcadHelper.LoadId(acCurDb, amnt.Face.Id);

                    if (id.IsNull)
                    {
                        return;
                    }

                    // The two extra arguments ask AutoCAD not to open an erased object and to open
                    // the object even when its layer is locked, so a locked layer does not block
                    // the update.
                    Polyline poly = acTrans.GetObject(id, OpenMode.ForWrite, false, true) as Polyline;

                    if (poly == null)
                    {
                        return;
                    }

                    using (var xdataBuffer = poly.GetXDataForApplication("BRIROLIA"))
                    {
                        if (xdataBuffer == null)
                        {
                            return;
                        }

                        var xData = xdataBuffer.AsArray();
                        // Entry [1] holds the type tag CreateXData writes; a polyline tagged as
                        // any other kind of entity is left untouched.
                        var entType = xData[1].Value.ToString();

                        if (!string.Equals(entType, EntityType.Amenity.ToString(), StringComparison.OrdinalIgnoreCase))
                        {
                            xData = null;
                            return;
                        }

                        exdictVal.Add("Area", poly.Area);
                        exdictVal.Add(AcadEntityDataKeys.XData, xData);

                        // The extension dictionary is opened for write because the same records
                        // are replaced by SetExtensionDictionary below.
                        GetExtensionDictionary(poly, AmenityDictionaryKeys.AllAmenityKeys, acTrans, exdictVal, OpenMode.ForWrite);

                        if (!exdictVal.ContainsKey(AcadEntityDataKeys.SolidHandle))
                        {
                            // A SolidHandle entry is added with a null value when the polyline has
                            // none, so the key is present when Wrapper.Write reads the dictionary.
                            exdictVal.Add(AcadEntityDataKeys.SolidHandle, null);
                        }

                        Wrapper.Write(amnt, null, ref exdictVal);
                        // The XData array that Wrapper.Write returns in the dictionary replaces
                        // the polyline's XData as a whole.
                        poly.XData = new ResultBuffer((TypedValue[])exdictVal[AcadEntityDataKeys.XData]);
                        SetExtensionDictionary(poly, acTrans, AmenityDictionaryKeys.AllAmenityKeys, exdictVal);

                        xData = null;
                        exdictVal.Clear();
                    }
                }
            }
            catch (Exception ex)
            {
                OnErrorOccured(ex);
                // After reporting, the exception is rethrown, so callers of Update must handle
                // failures, unlike Insert and Delete, which return false.
                throw ex;
            }
            finally
            {
                if (internalConnection)
                {
                    EndNewConnection(conn);
                }
            }
        }

        /// <summary>
        /// Writes the result data into the database.
        /// </summary>
        /// <param name="amenities">The <see cref="Amenity"/>s.</param>
        /// <param name="regulation">The regulation in use.</param>
        public void WriteResult(List<Amenity> amenities, Regulations regulation)
        {
            // One dictionary is shared by every amenity in the loop; each writer clears it before
            // use.
            var exdictVal = new Dictionary<string, object>();

            try
            {
                using (acCurDoc.LockDocument())
                {
                    using (var acTrans = acCurDb.TransactionManager.StartTransaction())
                    {
                        foreach (var amnt in amenities)
                        {
                            try
                            {
                                // An amenity whose face id does not resolve is found by searching
                                // for its building, floor and name; otherwise its polyline is
                                // opened by id.
                                if (AcadHelper.LoadId(acCurDb, amnt.Face.Id).IsNull)
                                {
                                    WriteResyltByRef(amnt, exdictVal, acTrans);
                                }
                                else
                                {
                                    WriteResultByObjectId(amnt, exdictVal, acTrans);
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure for one amenity fills the shared ErrorArgs, is
                                // reported as asynchronous, and does not stop the others.
                                ErrorArgs.Details = ex.StackTrace;
                                ErrorArgs.ErrorMessage = ex.Message;
                                ErrorArgs.Source = ex.Source;
                                ErrorArgs.OperationMode = OperationMode.Asynchronous;
                                OnErrorOccured(this, ErrorArgs);
                            }
                        }

                        // A single commit after the loop saves the results of every amenity
                        // written without error.
                        acTrans.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Writes the result data into the database using the <see cref="Amenity"/> reference object.
        /// </summary>
        /// <param name="amnt">The <see cref="Amenity"/>.</param>
        /// <param name="extDict">The extension dictionary.</param>
        /// <param name="acTrans">The database transaction.</param>
        private void WriteResyltByRef(Amenity amnt, Dictionary<string, object> extDict, Transaction acTrans)
        {
            extDict.Clear();

            // Scans every LWPOLYLINE in the drawing, so its cost grows with the size of the
            // drawing, not with the number of amenities.
            foreach (var id in SelectEntitiesBy(ACADENTITY.LWPOLYLINE, acTrans))
            {
                if (id.IsNull || id.IsErased || !id.IsValid)
                {
                    continue;
                }

                var poly = acTrans.GetObject(id, OpenMode.ForWrite, false, true) as Polyline;

                if (poly == null)
                {
                    continue;
                }

                using (var xdataBuffer = poly.GetXDataForApplication("BRIROLIA"))
                {
                    if (xdataBuffer == null)
                    {
                        continue;
                    }

                    var xData = xdataBuffer.AsArray();
                    var entType = xData[1].Value.ToString();

                    if (!string.Equals(entType, EntityType.Amenity.ToString(), StringComparison.OrdinalIgnoreCase))
                    {
                        xData = null;
                        continue;
                    }

                    // This match compares the exact strings, unlike SelectBy, so a name that
                    // differs only in letter case is not found and nothing is written for that
                    // amenity.
                    var exist = xData[2].Value.ToString() == amnt.BuildingName && xData[3].Value.ToString() == amnt.FloorName && xData[4].Value.ToString() == amnt.Name;

                    if (exist)
                    {
                        extDict.Add("Area", poly.Area);
                        extDict.Add(AcadEntityDataKeys.XData, xData);

                        // Only the result keys are read into the dictionary before
                        // Wrapper.WriteResults adds the amenity's results to it.
                        GetExtensionDictionary(poly, AmenityDictionaryKeys.ResultKeys, acTrans, extDict, OpenMode.ForWrite);
                        Wrapper.WriteResults(amnt, poly, ref extDict, CalculationType.AMENITY, Regulations.NKB2012);

                        poly.XData = new ResultBuffer((TypedValue[])extDict[AcadEntityDataKeys.XData]);
                        SetExtensionDictionary(poly, acTrans, AmenityDictionaryKeys.AllAmenityKeys, extDict);

                        xData = null;
                        // Stops at the first polyline that matches, so if two polylines carry the
                        // same building, floor and name, only the first one found gets the
                        // results.
                        break;
                    }

                    xData = null;
                }
            }
        }

        /// <summary>
        /// Writes the result data into the database using ObjectId from the <see cref="Amenity"/> object to extract the entity from the database.
        /// </summary>
        /// <param name="amnt">The <see cref="Amenity"/>.</param>
        /// <param name="extDict">The extension dictionary.</param>
        /// <param name="acTrans">The database transaction.</param>
        private void WriteResultByObjectId(Amenity amnt, Dictionary<string, object> extDict, Transaction acTrans)
        {
            // An id that does not resolve is reported with the amenity's UniqueId in the message,
            // marked asynchronous, and skipped.
            ObjectId id = AcadHelper.LoadId(acCurDb, amnt.Face.Id);
            if (id.IsNull)
            {
                ErrorArgs.ErrorMessage = string.Format("WriteResultByObjectId - amenity {0} polyline is not valid", amnt.UniqueId);
                ErrorArgs.Entity = amnt;
                ErrorArgs.OperationMode = OperationMode.Asynchronous;
                OnErrorOccured(this, ErrorArgs);
                return;
            }

            // Cleared only after the id check, so an early return for an unresolved id leaves the
            // shared dictionary as it was.
            extDict.Clear();

            Polyline poly = acTrans.GetObject(id, OpenMode.ForWrite, false, true) as Polyline;

            if (poly == null)
            {
                return;
            }

            using (var xdataBuffer = poly.GetXDataForApplication("BRIROLIA"))
            {
                if (xdataBuffer == null)
                {
                    return;
                }

                var xData = xdataBuffer.AsArray();
                // As in Update, a polyline whose type tag in entry [1] is not the amenity tag is
                // left unchanged.
                var entType = xData[1].Value.ToString();

                if (!string.Equals(entType, EntityType.Amenity.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    xData = null;
                    return;
                }

                extDict.Add("Area", poly.Area);
                extDict.Add(AcadEntityDataKeys.XData, xData);

                // The same sequence as WriteResyltByRef, but on a polyline already known by id:
                // read the result keys, let the wrapper add results, then write XData and
                // extension records back.
                GetExtensionDictionary(poly, AmenityDictionaryKeys.ResultKeys, acTrans, extDict, OpenMode.ForWrite);
                Wrapper.WriteResults(amnt, poly, ref extDict, CalculationType.AMENITY, Regulations.NKB2012);

                poly.XData = new ResultBuffer((TypedValue[])extDict[AcadEntityDataKeys.XData]);
                SetExtensionDictionary(poly, acTrans, AmenityDictionaryKeys.AllAmenityKeys, extDict);

                xData = null;
            }
        }

        /// <summary>
        /// Selects a collection of entities from the database by group id.
        /// </summary>
        /// <param name="groupId">The group id.</param>
        /// <returns>
        /// A list of <see cref="Amenity" /> with the entities.
        /// </returns>
        public List<Amenity> SelectByGroup(string groupId)
        {
            var allaAmnts = new List<Amenity>();

            // The group id is passed with the third argument true, which appears to narrow the
            // polylines to that group; each one found is wrapped and raises an entity-added event
            // as in SelectAll.
            foreach (var kvp in GetPolylinesExtDictionary(EntityType.Amenity, AmenityDictionaryKeys.AllAmenityKeys, true, groupId))
            {
                try
                {
                    var poly = kvp.Key;
                    var extDictVal = kvp.Value;

                    var amnt = Wrapper.Wrap(extDictVal, poly) as Amenity;
                    allaAmnts.Add(amnt);

                    EntityArgs.Id = amnt.Name;
                    EntityArgs.Type = EntityType.Amenity.ToString();

                    OnEntityAdded(this, EntityArgs);
                    extDictVal.Clear();
                }
                catch (Exception ex)
                {
                    OnErrorOccured(ex);
                }
            }

            return allaAmnts;
        }

        /// <summary>
        /// Selects all entity names from the database by building/floor/amenity id.
        /// </summary>
        /// <param name="buildingId">The building id.</param>
        /// <param name="floorId">The floor id.</param>
        /// <param name="amenityId">The amenity id.</param>
        /// <returns>
        /// A <see cref="HashSet{String}" /> with the entity names/guids.
        /// </returns>
        /// <remarks>
        /// For building id pass -1 to select all amenities. Also for floor id and amenity id. Format of the return values "{building name}_{floor name}_{Amenity name}".
        /// </remarks>
        public HashSet<string> SelectNamesBy(string buildingId, string floorId, string amenityId)
        {
            // The set ignores case, so names that differ only in letter case, such as
            // "B1_F2_Kitchen" and "b1_f2_kitchen", end up as one entry.
            var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            buildingId = buildingId.ToLower();
            floorId = floorId.ToLower();
            amenityId = amenityId.ToLower();

            foreach (var kvp in GetPolylinesExtDictionary(EntityType.Amenity))
            {
                try
                {
                    var poly = kvp.Key;
                    var extDictVal = kvp.Value;
                    var xData = extDictVal[AcadEntityDataKeys.XData] as TypedValue[];

                    // Filters like SelectBy, with "-1" as a wildcard for each level, but only the
                    // names are collected and no Amenity is built.
                    if (buildingId == "-1" || buildingId == xData[2].Value.ToString().ToLower())
                    {
                        if (floorId == "-1" || floorId == xData[3].Value.ToString().ToLower())
                        {
                            if (amenityId == "-1" || amenityId == xData[4].Value.ToString().ToLower())
                            {
                                // The name keeps the case stored in the XData. For example,
                                // building "B1", floor "F2" and amenity "Kitchen" give
                                // "B1_F2_Kitchen".
                                names.Add($"{xData[2].Value.ToString()}_{xData[3].Value.ToString()}_{xData[4].Value.ToString()}");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    OnErrorOccured(ex);
                }
            }

            return names;
        }

        /// <summary>
        /// Selects entities from active AutoCAD session given collection of ID's from a previus selection session.
        /// </summary>
        /// <param name="ids">The ID's.</param>
        /// <param name="loadTexts">if set to <c>true</c> [load texts].</param>
        /// <returns>
        /// A list of <see cref="Amenity"/> with the entities.
        /// </returns>
        private List<Amenity> SelectAmenityFromSelectionIDs(ObjectId[] ids, bool loadTexts)
        {
            var amnts = new List<Amenity>();
            var txtDal = new AcadTextDal();

            // The empty group string and the picked ids restrict the search to the given objects;
            // picked objects that are not amenity polylines give no pair.
            foreach (var kvp in GetPolylinesExtDictionary(EntityType.Amenity, AmenityDictionaryKeys.AllAmenityKeys, true, "", ids))
            {
                try
                {
                    var poly = kvp.Key;
                    var extDictVal = kvp.Value;

                    var amnt = Wrapper.Wrap(extDictVal, poly) as Amenity;

                    // Texts are loaded only when the caller asked for them and the amenity lists
                    // text ids.
                    if (loadTexts && amnt.TextsId.HasElement())
                    {
                        txtDal.SelectEntityTexts(amnt);
                    }

                    amnts.Add(amnt);

                    EntityArgs.Id = amnt.Name;
                    EntityArgs.Type = EntityType.Amenity.ToString();

                    OnEntityAdded(this, EntityArgs);
                    extDictVal.Clear();
                }
                catch (Exception ex)
                {
                    OnErrorOccured(ex);
                }
            }

            return amnts;
        }

        /// <summary>
        /// Selects entities from active AutoCAD session given an ID from a previus selection session.
        /// </summary>
        /// <param name="id">The single ID.</param>
        /// <param name="loadTexts">if set to <c>true</c> [load texts].</param>
        /// <returns>
        /// A <see cref="Amenity" /> with the entities.
        /// </returns>
        private Amenity SelectAmenityFromSelectionID(ObjectId id, bool loadTexts)
        {
            var txtDal = new AcadTextDal();
            // The single id is wrapped in a one-item array so the same lookup as for
            // multi-selection can be used.
            var polysWithExDict = GetPolylinesExtDictionary(EntityType.Amenity, AmenityDictionaryKeys.AllAmenityKeys, false, "", new[] { id });
            // Null when the picked polyline is not an amenity polyline.
            if (polysWithExDict.HasNoElement())
            {
                return null;
            }

            try
            {
                // Only the first pair is used, which for a one-id filter is the picked polyline.
                var kvp = polysWithExDict.First();
                var poly = kvp.Key;
                var extDictVal = kvp.Value;

                var amnt = Wrapper.Wrap(extDictVal, poly) as Amenity;

                if (loadTexts && amnt.TextsId.HasElement())
                {
                    txtDal.SelectEntityTexts(amnt);
                }

                EntityArgs.Id = amnt.Name;
                EntityArgs.Type = EntityType.Amenity.ToString();

                OnEntityAdded(this, EntityArgs);
                extDictVal.Clear();

                return amnt;
            }
            catch (Exception ex)
            {
                OnErrorOccured(ex);
            }

            // Reached only when wrapping or text loading threw; the error has already been
            // reported.
            return null;
        }

        /// <summary>
        /// Insert area values in database.
        /// </summary>
        /// <param name="amnt">The <see cref="Amenity"/>.</param>
        /// <param name="poly">The <see cref="Polyline"/>.</param>
        /// <param name="acTrans">The database transaction.</param>
        private void InsertAreaValues(Amenity amnt, Polyline poly, Transaction acTrans)
        {
            // Each Insert helper creates the extension dictionary if it is missing, so any of them
            // can run first.
            if (poly.ExtensionDictionary.IsNull)
            {
                poly.CreateExtensionDictionary();
            }

            var dicId = poly.ExtensionDictionary;
            var extDic = acTrans.GetObject(dicId, OpenMode.ForWrite) as DBDictionary;

            // The old record is removed before a new Xrecord is stored under the same key.
            if (extDic.Contains(RoomDictionaryKeys.AreaValues))
            {
                extDic.Remove(RoomDictionaryKeys.AreaValues);
            }

            using (var xRec = new Xrecord())
            {
                using (var values = new ResultBuffer())
                {
                    // This default is also written to the Amenity itself: a missing AMENITY entry
                    // becomes a pair of -1 values, so the record then holds -1, -1.
                    if (amnt.LitAreas == null)
                    {
                        amnt.LitAreas = new Dictionary<CalculationType, DoubleArrayWrapper>();
                    }

                    if (!amnt.LitAreas.ContainsKey(CalculationType.AMENITY))
                    {
                        amnt.LitAreas.Add(CalculationType.AMENITY, new DoubleArrayWrapper(new double[] { -1, -1 }));
                    }

                    // The record always holds exactly two reals, Result[0] and then Result[1] of
                    // the AMENITY entry.
                    values.Add(new TypedValue((int)DxfCode.ExtendedDataReal, amnt.LitAreas[CalculationType.AMENITY].Result[0]));
                    values.Add(new TypedValue((int)DxfCode.ExtendedDataReal, amnt.LitAreas[CalculationType.AMENITY].Result[1]));

                    xRec.Data = values;
                }

                extDic.UpgradeOpen();
                // The record is stored in the dictionary before it is added to the transaction;
                // AutoCAD needs both steps for a new object to become part of the drawing.
                extDic.SetAt(RoomDictionaryKeys.AreaValues, xRec);
                acTrans.AddNewlyCreatedDBObject(xRec, true);
            }
        }

        /// <summary>
        /// Insert triangle values in database.
        /// </summary>
        /// <param name="amnt">The <see cref="Amenity"/>.</param>
        /// <param name="poly">The <see cref="Polyline"/>.</param>
        /// <param name="acTrans">The database transaction.</param>
        private void InsertTriangleValues(Amenity amnt, Polyline poly, Transaction acTrans)
        {
            if (poly.ExtensionDictionary.IsNull)
            {
                poly.CreateExtensionDictionary();
            }

            var dicId = poly.ExtensionDictionary;
            var extDic = acTrans.GetObject(dicId, OpenMode.ForWrite) as DBDictionary;

            if (extDic.Contains(RoomDictionaryKeys.TrigValues))
            {
                extDic.Remove(RoomDictionaryKeys.TrigValues);
            }

            using (var xRec = new Xrecord())
            {
                using (var values = new ResultBuffer())
                {
                    // Three reals are written per triangle, in the order A, B, C, so n triangles
                    // give 3n values; readers must split them in groups of three.
                    foreach (var tri in amnt.TriangleValues)
                    {
                        values.Add(new TypedValue((int)DxfCode.ExtendedDataReal, tri.A));
                        values.Add(new TypedValue((int)DxfCode.ExtendedDataReal, tri.B));
                        values.Add(new TypedValue((int)DxfCode.ExtendedDataReal, tri.C));
                    }

                    xRec.Data = values;
                }

                extDic.UpgradeOpen();
                extDic.SetAt(RoomDictionaryKeys.TrigValues, xRec);
                acTrans.AddNewlyCreatedDBObject(xRec, true);
            }
        }

        /// <summary>
        /// Insert collection of amenity perimeter points in database.
        /// </summary>
        /// <param name="amnt">The <see cref="Amenity"/>.</param>
        /// <param name="poly">The <see cref="Polyline"/>.</param>
        /// <param name="acTrans">The database transaction.</param>
        private void InsertPolyValues(Amenity amnt, Polyline poly, Transaction acTrans)
        {
            if (poly.ExtensionDictionary.IsNull)
            {
                poly.CreateExtensionDictionary();
            }

            var dicId = poly.ExtensionDictionary;
            var extDic = acTrans.GetObject(dicId, OpenMode.ForWrite) as DBDictionary;

            if (extDic.Contains(RoomDictionaryKeys.PolyValues))
            {
                extDic.Remove(RoomDictionaryKeys.PolyValues);
            }

            using (var xRec = new Xrecord())
            {
                using (var values = new ResultBuffer())
                {
                    // Each perimeter grid point gives three reals X, Y, Z, so four points give
                    // twelve values in point order.
                    foreach (var gp in amnt.PerimeterGridPoints)
                    {
                        values.Add(new TypedValue((int)DxfCode.ExtendedDataReal, gp.Point.X));
                        values.Add(new TypedValue((int)DxfCode.ExtendedDataReal, gp.Point.Y));
                        values.Add(new TypedValue((int)DxfCode.ExtendedDataReal, gp.Point.Z));
                    }

                    xRec.Data = values;
                }

                extDic.UpgradeOpen();
                extDic.SetAt(RoomDictionaryKeys.PolyValues, xRec);
                acTrans.AddNewlyCreatedDBObject(xRec, true);
            }
        }

        /// <summary>
        /// Insert collection of area points in database.
        /// </summary>
        /// <param name="amnt">The <see cref="Amenity"/>.</param>
        /// <param name="poly">The <see cref="Polyline"/>.</param>
        /// <param name="acTrans">The database transaction.</param>
        private void InsertPolyGridValues(Amenity amnt, Polyline poly, Transaction acTrans)
        {
            if (poly.ExtensionDictionary.IsNull)
            {
                poly.CreateExtensionDictionary();
            }

            var dicId = poly.ExtensionDictionary;
            var extDic = acTrans.GetObject(dicId, OpenMode.ForWrite) as DBDictionary;

            if (extDic.Contains(RoomDictionaryKeys.PolyGridValues))
            {
                extDic.Remove(RoomDictionaryKeys.PolyGridValues);
            }

            using (var xRec = new Xrecord())
            {
                using (var values = new ResultBuffer())
                {
                    // Stores the area grid points in the same X, Y, Z triple layout as the
                    // perimeter record, under a different key.
                    foreach (var gp in amnt.AreaGridPoints)
                    {
                        values.Add(new TypedValue((int)DxfCode.ExtendedDataReal, gp.Point.X));
                        values.Add(new TypedValue((int)DxfCode.ExtendedDataReal, gp.Point.Y));
                        values.Add(new TypedValue((int)DxfCode.ExtendedDataReal, gp.Point.Z));
                    }

                    xRec.Data = values;
                }

                extDic.UpgradeOpen();
                extDic.SetAt(RoomDictionaryKeys.PolyGridValues, xRec);
                acTrans.AddNewlyCreatedDBObject(xRec, true);
            }
        }

        /// <summary>
        /// Create XData in the database.
        /// </summary>
        /// <param name="amnt">The <see cref="Amenity"/>.</param>
        /// <param name="poly">The <see cref="Polyline"/>.</param>
        private void CreateXData(Amenity amnt, Polyline poly)
        {
            // The buffer's order is the layout that every reader indexes by position: [0]
            // application name, [1] type tag, [2] building, [3] floor, [4] amenity name, [5] grid
            // spacing, [6] file version.
            using (var values = new ResultBuffer())
            {
                values.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, "BRIROLIA"));
                // Update and the result writers compare entry [1] with
                // EntityType.Amenity.ToString() ignoring case, so this literal must match that enum name as a
                // string; a mismatch makes those methods skip the polyline.
                values.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "AMENITY"));
                values.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, amnt.BuildingName));
                values.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, amnt.FloorName));
                values.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, amnt.Name));
                values.Add(new TypedValue((int)DxfCode.ExtendedDataReal, amnt.GridSpacing));
                values.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, Helper.GetFileVersion()));

                // Assigning XData replaces whatever this application had stored on the polyline
                // before.
                poly.XData = values;
            }
        }

        /// <summary>
        /// Wraps a single command in a one-item array and passes it to the array overload.
        /// </summary>
        public void SendCommand(string cmd)
        {
            SendCommand(new[] { cmd });
        }
    
        /// <summary>
        /// Returns the ids of entities already selected in the editor, using the amenity filter.
        /// </summary>
        public ID[] GetPreSelected()
        {
            return GetPreSelectedEntity(FilterType.Amenity);
        }

        /// <summary>
        /// Returns the face already held by the amenity; the drawing is not read.
        /// </summary>
        public DrasaVan.DataAccessLayer.Framework.Face GetAmenityFace(Amenity amenity)
        {
            return amenity.Face;
        }
    }
}

/*
 * Reads, writes and measures window outlines kept as lightweight polylines in the active AutoCAD
 * drawing. Each outline is tagged with XData under the application name BRIROLIA and has further
 * records in its extension dictionary. Selection methods collect polylines with their stored
 * values, several of them filter on the building, floor and window names at XData positions 2 to
 * 4, and each match becomes a Window through the Wrapper set in the constructor. Insert writes the
 * XData and schema records, while Update, WriteResult and WriteResults read those records into a
 * dictionary, let the wrapper change it and store it back. Geometry methods transform the outline
 * or a clone of it inside transactions to find the parts above and below a level and a minimal
 * bounding box. Methods that take a connection end it themselves only when StartNewConnection
 * reports that it created one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;
using Plane = Autodesk.AutoCAD.Geometry.Plane;
using Curve = Autodesk.AutoCAD.DatabaseServices.Curve;
using Line = Autodesk.AutoCAD.DatabaseServices.Line;
using Face = DrasaVan.DataAccessLayer.Framework.Face;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using BrameRo.DataAccessLayer.AcadWrapper;
using BridaNex;
using Autodesk.AutoCAD.EditorInput;
using DrasaVan.Notification;

namespace BrameRo.DataAccessLayer
{
    /// <summary>
    /// Builds on AcadEntityDal, whose members acCurDb, acCurDoc, acCurEd, EntityArgs, ErrorArgs and
    /// the extension dictionary helpers are shared by every method here. EntityArgs and ErrorArgs
    /// are reused instance objects, so a field set by one call stays for later events until another
    /// call overwrites it. For example, Update sets Type to "LABEL", and SelectWindowsBy, which
    /// sets only Id, then sends events that still carry that Type.
    /// </summary>
    class AcadWindowDal : AcadEntityDal, IWindowDal
    {
        public AcadWindowDal()
        {
            // The Wrap, Write and WriteResults calls below go through this wrapper, which is bound
            // to the database that is current when this object is built.
            this.Wrapper = new WrapWindow(acCurDb);
        }

        /// <summary>
        /// On .NET Framework this attribute lets the catch below receive an
        /// AccessViolationException, which would otherwise end the process without reaching managed
        /// handlers.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public List<Window> SelectWindowsFromCommand(string msg, bool loadTexts = false)
        {
            // A cancelled prompt or an empty selection returns null rather than an empty list, so
            // callers must check for null.
            PromptSelectionOptions pso = new PromptSelectionOptions();
            pso.MessageForAdding = msg;
            try
            {
                PromptSelectionResult psr = acCurEd.GetSelection(pso);

                if (psr.Status != PromptStatus.OK ||
                    psr.Value.Count == 0)
                    return null;
                else
                    return SelectWindowsFromSelectionIDs(psr.Value.GetObjectIds(), loadTexts);
            }
            catch (AccessViolationException ex)
            {
                // Both catch blocks log the exception and return null, the same result the caller
                // gets for a cancelled prompt.
                Helper.Logger.Log(ex);
                return null;
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
                return null;
            }
        }

        /// <summary>
        /// Returns null when the pick is cancelled or when the picked polyline cannot be read as a
        /// window.
        /// </summary>
        public Window SelectWindowFromCommand(string msg, bool loadTexts = false)
        {
            PromptEntityOptions peo = new PromptEntityOptions(msg);
            peo.SetRejectMessage("\nSelection must be a 2D Polyline.");
            // With exactMatch false, classes derived from Polyline would also pass the filter.
            peo.AddAllowedClass(typeof(Polyline), false);
            PromptEntityResult res = acCurEd.GetEntity(peo);

            if (res.Status == PromptStatus.OK)
            {
                // The lock and the transaction only confirm that the picked object opens as a
                // Polyline. The transaction is never committed, and the window itself is built by
                // SelectWindowFromSelectionID from the object id.
                using (acCurDoc.LockDocument())
                {
                    using (Transaction transaction = acCurDoc.Database.TransactionManager.StartTransaction())
                    {
                        DBObject dbObj = transaction.GetObject(res.ObjectId, OpenMode.ForRead);
                        if (dbObj != null)
                        {
                            Polyline polyline = dbObj as Polyline;
                            if (polyline != null)
                            {
                                return SelectWindowFromSelectionID(polyline.ObjectId, loadTexts);
                            }
                        }
                    }
                }
            }

            return null;
        }

        public List<Window> SelectAll()
        {
            // The transaction only serves to collect LWPOLYLINE ids and is disposed without a
            // commit. When no ids come back, null is passed on. Texts are never loaded on this
            // path.
            using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
            {
                var ids = SelectEntitiesBy(Helper.ACADENTITY.LWPOLYLINE, acTrans);
                return SelectWindowsFromSelectionIDs(ids?.ToArray(), false);
            }
        }


        /// <summary>
        /// Shared by the command and id-based selectors. GetPolylinesExtDictionary pairs each
        /// polyline among ids with a dictionary of values read for all window keys. Each pair is
        /// wrapped into a Window, gets its texts loaded if asked, and is announced through
        /// OnEntityAdded with the window's name and the window type.
        /// </summary>
        private List<Window> SelectWindowsFromSelectionIDs(ObjectId[] ids, bool loadTexts = false)
        {
            List<Window> windows = new List<Window>();

            // One text accessor serves every window in the loop.
            AcadTextDal textDal = new AcadTextDal();

            Dictionary<Polyline, Dictionary<string, object>> ss = GetPolylinesExtDictionary(Helper.EntityType.Window, WindowDictionaryKeys.AllWindowKeys, true, "", ids);
            foreach (KeyValuePair<Polyline, Dictionary<string, object>> kvp in ss)
            {
                try
                {
                    Polyline pol = kvp.Key;
                    Dictionary<string, object> extDict = kvp.Value;

                    // If wrapping or announcing one polyline throws, the error goes to
                    // OnErrorOccured and the polyline is skipped, so the list can hold fewer
                    // windows than there were ids.
                    Window window = Wrapper.Wrap(extDict, pol) as Window;

                    // Texts are fetched only when the caller asked for them and the wrapped window
                    // carries text ids.
                    if (loadTexts && window.TextsId.HasElement())
                    {
                        textDal.SelectEntityTexts(window);
                    }

                    windows.Add(window);

                    this.EntityArgs.Id = window.Name;
                    this.EntityArgs.Type = Helper.EntityType.Window.ToString();
                    this.OnEntityAdded(this, this.EntityArgs);

                    // The value dictionary is emptied only after the window has been built and
                    // announced.
                    extDict.Clear();
                }
                catch (Exception ex)
                {
                    OnErrorOccured(ex);
                    continue;
                }
            }

            return windows;
        }

        /// <summary>
        /// Single-id form of SelectWindowsFromSelectionIDs; it passes false where the list form
        /// passes true. Returns null when nothing was read for the id, or when wrapping throws, in
        /// which case the error is also reported.
        /// </summary>
        private Window SelectWindowFromSelectionID(ObjectId id, bool loadTexts = false)
        {
            AcadTextDal textDal = new AcadTextDal();

            var ss = GetPolylinesExtDictionary(Helper.EntityType.Window, WindowDictionaryKeys.AllWindowKeys, false, "", new[] { id });
            // An empty result gives null without raising any event.
            if (ss.HasNoElement())
                return null;

            try
            {
                // Only the first pair is used.
                KeyValuePair<Polyline, Dictionary<string, object>> kvp = ss.First();
                Polyline pol = kvp.Key;
                Dictionary<string, object> extDict = kvp.Value;
                Window window = Wrapper.Wrap(extDict, pol) as Window;

                if (loadTexts && window.TextsId.HasElement())
                {
                    textDal.SelectEntityTexts(window);
                }

                this.EntityArgs.Id = window.Name;
                this.EntityArgs.Type = Helper.EntityType.Window.ToString();
                this.OnEntityAdded(this, this.EntityArgs);

                extDict.Clear();
                return window;
            }
            catch (Exception ex)
            {
                OnErrorOccured(ex);
                return null;
            }
        }

        /// <summary>
        /// Passes groupId where the other selectors pass an empty string, and never loads texts.
        /// Each polyline that fails to wrap is reported and skipped.
        /// </summary>
        public List<Window> SelectBy(string groupId)
        {
            List<Window> windows = new List<Window>();
            foreach (KeyValuePair<Polyline, Dictionary<string, object>> kvp in GetPolylinesExtDictionary(Helper.EntityType.Window, WindowDictionaryKeys.AllWindowKeys, true, groupId))
            {
                try
                {
                    Polyline pol = kvp.Key;
                    Dictionary<string, object> extDict = kvp.Value;
                    Window window = Wrapper.Wrap(extDict, pol) as Window;

                    windows.Add(window);

                    this.EntityArgs.Id = window.Name;
                    this.EntityArgs.Type = Helper.EntityType.Window.ToString();
                    this.OnEntityAdded(this, this.EntityArgs);

                    extDict.Clear();
                }
                catch (Exception ex)
                {
                    OnErrorOccured(ex);
                    continue;
                }
            }

            return windows;
        }

        /// <summary>
        /// Each ID's SessionId is cast directly to an ObjectId, so every SessionId must hold one or
        /// the cast throws before any selection starts. The object ids keep the order of ids.
        /// </summary>
        public List<Window> SelectBy(ID[] ids, bool loadTexts)
        {
            int idsCount = ids.Count();

            ObjectId[] objIds = new ObjectId[idsCount];
            for (int i = 0; i < idsCount; i++)
            {
                objIds[i] = (ObjectId)ids[i].SessionId;
            }

            return SelectWindowsFromSelectionIDs(objIds, loadTexts);
        }

        /// <summary>
        /// Get windows from building id, floor id and window id. It also loads eternal dictionnary data.
        /// </summary>
        /// <param name="buildingId">The building id.</param>
        /// <param name="floorId">The floor id.</param>
        /// <param name="winId">The win id.</param>
        /// <returns>The matching windows.</returns>
        public List<Window> SelectWindowsBy(string buildingId, string floorId, string winId, IConnectionDal conn)
        {
            bool connCreated = false;
            List<Window> windows = new List<Window>();

            // The filters are lower-cased here and compared with lower-cased XData values, so
            // matching ignores case, and "-1" in any filter matches every value at that position.
            // Example: ("B1", "-1", "-1") keeps every window of building b1 on all floors, while
            // ("B1", "F2", "W3") keeps only that window.
            buildingId = buildingId.ToLower();
            floorId = floorId.ToLower();
            winId = winId.ToLower();

            // Keys are passed as null for the scan, and the full window keys are read afterwards
            // with GetExtensionDictionary for matching polylines only.
            Dictionary<Polyline, Dictionary<string, object>> wins = GetPolylinesExtDictionary(Helper.EntityType.Window, null, true);

            // The connection is opened after the scan because its transaction is needed by
            // GetExtensionDictionary below. It is ended at the end only when this call created it.
            connCreated = StartNewConnection(ref conn);
            Transaction acTrans = (Transaction)conn.CurrentTransaction;

            foreach (KeyValuePair<Polyline, Dictionary<string, object>> kvp in wins)
            {
                try
                {
                    Polyline pol = kvp.Key;
                    Dictionary<string, object> extDict = kvp.Value;

                    bool valid = false;

                    // CreateXData puts the building name at position 2, the floor name at 3 and
                    // the window name at 4. An entry without XData, or with a shorter array,
                    // throws here and is reported and skipped by the catch.
                    TypedValue[] tvArray = extDict[AcadEntityDataKeys.XData] as TypedValue[];

                    if (buildingId == "-1" || buildingId == tvArray[2].Value.ToString().ToLower())
                    {
                        if (floorId == "-1" || floorId == tvArray[3].Value.ToString().ToLower())
                        {
                            if (winId == "-1" || winId == tvArray[4].Value.ToString().ToLower())
                            {
                                valid = true;
                            }
                        }
                    }

                    // The scanned dictionary is emptied before the filter result is acted on, so
                    // non-matching entries are cleared as well.
                    extDict.Clear();
                    if (!valid)
                        continue;

                    // A fresh dictionary starts with the area and the same XData array, so the
                    // wrapper sees the full value set once GetExtensionDictionary adds the stored
                    // window keys.
                    Dictionary<string, object> extDict2 = new Dictionary<string, object>()
                    {
                        { "Area" , pol.Area },
                        { AcadEntityDataKeys.XData , tvArray }
                    };

                    GetExtensionDictionary(pol, WindowDictionaryKeys.AllWindowKeys, acTrans, extDict2);
                    Window window = Wrapper.Wrap(extDict2, pol) as Window;
                    windows.Add(window);

                    extDict2.Clear();

                    this.EntityArgs.Id = window.Name;
                    // Only Id is set on the shared EntityArgs, so the event carries whatever Type
                    // an earlier call left there.
                    this.OnEntityAdded(this, this.EntityArgs);
                }
                catch (Exception ex)
                {
                    OnErrorOccured(ex);
                    continue;
                }
            }

            if (connCreated)
                EndNewConnection(conn);

            return windows;
        }

        /// <summary>
        /// Uses the same filter as SelectWindowsBy, but collects names of the form
        /// building_floor_window taken from the XData in its stored case, for example "B1_F2_W3".
        /// The set ignores case, so "B1_F2_W3" and "b1_f2_w3" are kept only once. No Window objects
        /// are built and no events are raised.
        /// </summary>
        public HashSet<string> SelectNamesBy(string buildingId, string floorId, string winId)
        {
            HashSet<string> results = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            buildingId = buildingId.ToLower();
            floorId = floorId.ToLower();
            winId = winId.ToLower();

            Dictionary<Polyline, Dictionary<string, object>> wins = GetPolylinesExtDictionary(Helper.EntityType.Window, null, true);

            foreach (KeyValuePair<Polyline, Dictionary<string, object>> kvp in wins)
            {
                try
                {
                    Dictionary<string, object> extDict = kvp.Value;

                    TypedValue[] tvArray = extDict[AcadEntityDataKeys.XData] as TypedValue[];

                    if (buildingId == "-1" || buildingId == tvArray[2].Value.ToString().ToLower())
                    {
                        if (floorId == "-1" || floorId == tvArray[3].Value.ToString().ToLower())
                        {
                            if (winId == "-1" || winId == tvArray[4].Value.ToString().ToLower())
                            {
                                results.Add(String.Format("{0}_{1}_{2}", tvArray[2].Value.ToString(), tvArray[3].Value.ToString(), tvArray[4].Value.ToString()));
                            }
                        }
                    }

                    extDict.Clear();
                }
                catch (Exception ex)
                {
                    OnErrorOccured(ex);
                    continue;
                }

            }

            return results;
        }

        /// <summary>
        /// Loads one window straight from its object id without scanning the drawing. Returns null
        /// when the object is not a Polyline, carries no BRIROLIA XData, or its XData type entry is
        /// not the window type. Exceptions are rethrown, and the finally block still ends a
        /// connection that this call created.
        /// </summary>
        public Window SelectBy(ID id, IConnectionDal conn)
        {
            Dictionary<string, object> extDict = new Dictionary<string, object>();

            using (acCurDoc.LockDocument())
            {
                bool connCreated = false;
                try
                {
                    connCreated = StartNewConnection(ref conn);
                    Transaction acTrans = (Transaction)conn.CurrentTransaction;

                    Polyline pol = acTrans.GetObject((ObjectId)id.SessionId, OpenMode.ForRead) as Polyline;

                    if (pol == null)
                        return null;

                    // GetXDataForApplication returns only this application's XData, with the
                    // application name at position 0, or null when the polyline has none.
                    using (ResultBuffer rb = pol.GetXDataForApplication("BRIROLIA"))
                    {
                        if (rb != null)
                        {
                            TypedValue[] tvArray = rb.AsArray();

                            // Position 1 holds the type string that CreateXData writes as
                            // "WINDOW". The enum name "Window" is compared without regard to case,
                            // so the two match.
                            if (string.Equals(tvArray[1].Value.ToString(), Helper.EntityType.Window.ToString(), StringComparison.OrdinalIgnoreCase))
                            {
                                // The dictionary gets the area and the raw XData before the stored
                                // window keys are added, the same shape the scanning selectors
                                // hand to Wrap.
                                extDict.Add("Area", pol.Area);
                                extDict.Add(AcadEntityDataKeys.XData, tvArray);
                                GetExtensionDictionary(pol, WindowDictionaryKeys.AllWindowKeys, acTrans, extDict);
                                Window window = Wrapper.Wrap(extDict, pol) as Window;
                                tvArray = null;
                                return window;
                            }

                            tvArray = null;
                        }
                    }

                    return null;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    if (connCreated)
                        EndNewConnection(conn);

                }
            }
        }



        /// <summary>
        /// Exact lookup with no "-1" wildcard: all three values must match after lower-casing. The
        /// loop stops at the first match, so with duplicates the first polyline returned by
        /// GetPolylinesExtDictionary wins. Returns null when nothing matches, and raises no event.
        /// </summary>
        public Window SelectBy(string buildingId, string floorId, string winId, IConnectionDal conn)
        {
            bool connCreated = false;

            Window window = null;

            buildingId = buildingId.ToLower();
            floorId = floorId.ToLower();
            winId = winId.ToLower();

            Dictionary<Polyline, Dictionary<string, object>> wins = GetPolylinesExtDictionary(Helper.EntityType.Window, null, true);

            connCreated = StartNewConnection(ref conn);
            Transaction acTrans = (Transaction)conn.CurrentTransaction;

            foreach (KeyValuePair<Polyline, Dictionary<string, object>> kvp in wins)
            {
                try
                {
                    Polyline pol = kvp.Key;
                    Dictionary<string, object> extDict = kvp.Value;

                    TypedValue[] tvArray = extDict[AcadEntityDataKeys.XData] as TypedValue[];

                    if (buildingId == tvArray[2].Value.ToString().ToLower() && floorId == tvArray[3].Value.ToString().ToLower() && winId == tvArray[4].Value.ToString().ToLower())
                    {
                        Dictionary<string, object> extDict2 = new Dictionary<string, object>()
                        {
                            { "Area" , pol.Area },
                            { AcadEntityDataKeys.XData , tvArray }
                        };

                        GetExtensionDictionary(pol, WindowDictionaryKeys.AllWindowKeys, acTrans, extDict2);
                        window = Wrapper.Wrap(extDict2, pol) as Window;

                        break;
                    }

                    extDict.Clear();
                }
                catch (Exception ex)
                {
                    OnErrorOccured(ex);
                    continue;
                }
            }

            if (connCreated)
                EndNewConnection(conn);

            return window;
        }

        /// <summary>
        /// Returns the first window polyline that wraps without error, or null when none does.
        /// Failures before that one are reported and skipped.
        /// </summary>
        public Window SelectLucky()
        {
            Window window = null;

            var wins = GetPolylinesExtDictionary(Helper.EntityType.Window, WindowDictionaryKeys.AllWindowKeys, false);
            foreach (KeyValuePair<Polyline, Dictionary<string, object>> kvp in wins)
            {
                try
                {
                    Polyline pol = kvp.Key;
                    Dictionary<string, object> extDict = kvp.Value;

                    window = Wrapper.Wrap(extDict, pol) as Window;

                    extDict.Clear();
                    break;
                }
                catch (Exception ex)
                {
                    OnErrorOccured(ex);
                    continue;
                }
            }

            return window;
        }
        #region CRUD
        /// <summary>
        /// Turns an existing polyline, found through w.Face.Id, into a registered window. It writes
        /// the XData, then the rooms record, then the schema record, then sets the layer and
        /// colour. Returns false when the object is not a Polyline or any step throws.
        /// </summary>
        public bool Insert(Window w, IConnectionDal conn)
        {
            bool connCreated = false;

            // The application name must be in the registered application table before XData
            // carrying it can be attached to the polyline. It is added before the lock and the
            // connection are taken.
            AddRegAppId("BRIROLIA");
            try
            {
                using (acCurDoc.LockDocument())
                {
                    connCreated = StartNewConnection(ref conn);
                    Transaction acTrans = (Transaction)conn.CurrentTransaction;

                    Polyline pol = acTrans.GetObject((ObjectId)w.Face.Id.SessionId, OpenMode.ForWrite) as Polyline;

                    if (pol == null)
                        return false;

                    CreateXData(w, pol);

                    // Makes sure an extension dictionary exists and stores the rooms-handle record
                    // in it.
                    CreateRoomHandle(pol, acTrans);

                    // The four sunlight values are reset before InsertSchemaValues because that
                    // method writes them into the schema record. Setting them afterwards would
                    // leave the stored record with the old values.
                    w.SunlightSummerExisting = -1;
                    w.SunlightSummerProposed = -1;
                    w.SunlightWinterExisting = -1;
                    w.SunlightWinterProposed = -1;

                    InsertSchemaValues(w, pol, acTrans);

                    // Colour index 256 is ByLayer, so the polyline takes the colour of the layer
                    // it has just been moved to.
                    pol.Layer = "Registered_Windows";
                    pol.ColorIndex = 256;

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
                if (connCreated)
                    EndNewConnection(conn);
            }
        }

        /// <summary>
        /// Reverses Insert: it strips XData, removes the window keys from the extension dictionary,
        /// and puts the entity back on the face's layer with ByLayer colour. The entity is looked
        /// up through w.Id, while Insert and Update use w.Face.Id. Returns false when the id does
        /// not load or any step throws.
        /// </summary>
        public bool Delete(Window w, IConnectionDal conn)
        {
            ObjectId id = AcadHelper.LoadId(acCurDb, w.Id);
            if (id.IsNull)
                return false;

            bool connCreated = false;
            try
            {
                using (acCurDoc.LockDocument())
                {
                    connCreated = StartNewConnection(ref conn);
                    Transaction acTrans = (Transaction)conn.CurrentTransaction;

                    Entity ent = acTrans.GetObject(id, OpenMode.ForWrite) as Entity;

                    if (ent.XData != null)
                    {
                        // Collects the name of every application that has XData on the entity, not
                        // only BRIROLIA.
                        var customEntries = from TypedValue tv in ent.XData.AsArray()
                                            where tv.TypeCode == (int)DxfCode.ExtendedDataRegAppName
                                            select tv.Value.ToString();

                        ent.UpgradeOpen();
                        foreach (string customEntry in customEntries)
                        {
                            // Assigning a buffer that holds only an application name removes that
                            // application's XData from the entity. After the loop, none of the
                            // collected applications keeps data on it.
                            ent.XData = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, customEntry));
                        }
                    }

                    ObjectId extDictObjId = ent.ExtensionDictionary;
                    if (!extDictObjId.IsNull)
                    {
                        DBDictionary extDict = acTrans.GetObject(extDictObjId, OpenMode.ForWrite) as DBDictionary;
                        if (extDict != null)
                        {
                            // ToList takes a snapshot of the entries so keys can be removed while
                            // iterating. Only keys in AllWindowKeys are removed; other entries
                            // stay.
                            foreach (DBDictionaryEntry entry in extDict.Cast<DBDictionaryEntry>().ToList())
                            {
                                if (WindowDictionaryKeys.AllWindowKeys.Contains(entry.Key.ToString()))
                                {
                                    extDict.UpgradeOpen();
                                    extDict.Remove(entry.Key);
                                }
                            }

                            extDict.Dispose();
                        }
                    }

                    // Reassign layer and change color
                    ent.Layer = w.Face.LayerName;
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
                if (connCreated)
                    EndNewConnection(conn);

            }
        }

        /// <summary>
        /// Writes the window's current values back into its polyline. It returns without writing or
        /// raising events in four cases: the id cannot be loaded (logged), the object is not a
        /// Polyline (logged), it has no BRIROLIA XData, or its type entry is not the window type.
        /// The last two cases are not logged. Exceptions are rethrown after a connection created by
        /// this call is ended.
        /// </summary>
        public void Update(Window w, IConnectionDal conn)
        {
            bool connCreated = false;

            ObjectId id = AcadHelper.LoadId(acCurDb, w.Face.Id);
            if (id.IsNull)
            {
                Helper.Logger.Log(String.Format("WriteResultByObjectId - window {0} ObjectId is not valid", w.UniqueId));
                return;
            }

            Dictionary<string, object> extDict = new Dictionary<string, object>();
            try
            {
                using (acCurDoc.LockDocument())
                {
                    connCreated = StartNewConnection(ref conn);
                    Transaction acTrans = (Transaction)conn.CurrentTransaction;

                    // The arguments after the open mode are openErased false and
                    // forceOpenOnLockedLayer true, so the polyline can be written even when its
                    // layer is locked.
                    using (Polyline pol = acTrans.GetObject(id, OpenMode.ForWrite, false, true) as Polyline)
                    {
                        if (pol == null) // object can be erased
                        {
                            Helper.Logger.Log(String.Format("WriteResultByObjectId - window {0} polyline is not valid", w.UniqueId));
                            return;
                        }

                        using (ResultBuffer rb = pol.GetXDataForApplication("BRIROLIA"))
                        {
                            if (rb == null)
                                return;

                            TypedValue[] tvArray = rb.AsArray();

                            if (!string.Equals(tvArray[1].Value.ToString(), Helper.EntityType.Window.ToString(), StringComparison.OrdinalIgnoreCase))
                            {
                                tvArray = null;
                                return;
                            }

                            extDict.Add(AcadEntityDataKeys.XData, tvArray);
                            // The stored window keys are read with the dictionary opened for
                            // write, and SetExtensionDictionary stores the changed values back
                            // below.
                            GetExtensionDictionary(pol, WindowDictionaryKeys.AllWindowKeys, acTrans, extDict, OpenMode.ForWrite);

                            //avoid wrapping input texts
                            if (extDict.ContainsKey(AcadEntityDataKeys.TextsHandle))
                            {
                                extDict.Remove(AcadEntityDataKeys.TextsHandle);
                            }

                            // The XData entry is read back after Write, so whatever the wrapper
                            // leaves under that key becomes the polyline's XData. The extension
                            // dictionary is then stored from the same dictionary.
                            Wrapper.Write(w, pol, ref extDict);

                            pol.XData = new ResultBuffer((TypedValue[])extDict[AcadEntityDataKeys.XData]);

                            SetExtensionDictionary(pol, acTrans, WindowDictionaryKeys.AllWindowKeys, extDict);

                            tvArray = null;

                            // The update event carries the window itself as sender and the Type
                            // "LABEL".
                            EntityArgs.Type = "LABEL";
                            this.OnEntityUpdated(w, this.EntityArgs);
                        }
                    }

                    return;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (connCreated)
                    EndNewConnection(conn);
            }
        }

        /// <summary>
        /// Writes calculation results for many windows in one transaction, committed once at the
        /// end. A window whose face id no longer loads is found by its building, floor and name
        /// instead, through WriteResultByRef. An exception for one window is reported through
        /// ErrorArgs and the loop moves on, so the results of the other windows are still
        /// committed.
        /// </summary>
        public void WriteResults(List<Window> wins, Helper.CalculationType calcType, Helper.Regulations regulation, bool notifyEntityUpdated)
        {
            if (!isQuiescent())
            {
                // isQuiescent and ActiveCommand come from the base class. A running command is
                // logged here and then cancelled with three escape characters before the document
                // is locked.
                Helper.Logger.Log($"{ActiveCommand()} command is pending and will be cancelled to avoid conflict with write result");
                // If the quiescent state couldn't be achieved
                // within the timeout then cancel any active commands 
                SendCommand($"{(char)27}{(char)27}{(char)27}");
            }

            // One dictionary serves all windows, and both write helpers clear it before filling it
            // again.
            Dictionary<string, object> extDict = new Dictionary<string, object>();
            try
            {
                using (acCurDoc.LockDocument())
                {
                    using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                    {
                        foreach (Window w in wins)
                        {
                            try
                            {
                                ObjectId id = AcadHelper.LoadId(acCurDb, w.Face.Id);
                                if (id.IsNull)
                                {
                                    //Use case: calculation window which has it original entity erased
                                    WriteResultByRef(w, calcType, regulation, extDict, acTrans);
                                    continue;
                                }

                                WriteResultByObjectId(w, calcType, regulation, extDict, acTrans, id);

                            }
                            catch (Exception ex)
                            {
                                ErrorArgs.Details = ex.StackTrace;
                                ErrorArgs.ErrorMessage = ex.Message;
                                ErrorArgs.Source = ex.Source;
                                ErrorArgs.OperationMode = Helper.OperationMode.GUI;
                                OnErrorOccured(this, ErrorArgs);
                                continue;
                            }
                        }

                        // Committing after the loop saves the results of every window that did not
                        // throw, all together.
                        acTrans.Commit();

                        if (notifyEntityUpdated)
                        {
                            EntityArgs.Type = Helper.EntityType.Window.ToString();
                            // The Method field of the event comes from the first window's
                            // CalculationType, or is empty when that entry is null.
                            EntityArgs.Method = wins[0] != null ? wins[0].CalculationType.ToString() : "";
                            OnEntityUpdated(wins, EntityArgs);
                        }
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Single-window form of WriteResults, with the same choice between the two helpers. Here
        /// an exception is reported and then rethrown, and the transaction is disposed without a
        /// commit, so none of its changes are kept.
        /// </summary>
        public void WriteResult(Window win, Helper.CalculationType calcType, Helper.Regulations regulation)
        {
            Dictionary<string, object> extDict = new Dictionary<string, object>();

            using (acCurDoc.LockDocument())
            {
                using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                {
                    try
                    {
                        ObjectId id = AcadHelper.LoadId(acCurDb, win.Face.Id);
                        if (id.IsNull)
                        {
                            //Use case: calculation window which has no entity linked
                            WriteResultByRef(win, calcType, regulation, extDict, acTrans);
                        }
                        else
                        {
                            WriteResultByObjectId(win, calcType, regulation, extDict, acTrans, id);
                        }

                        acTrans.Commit();
                        return;
                    }
                    catch (Exception ex)
                    {
                        ErrorArgs.Details = ex.StackTrace;
                        ErrorArgs.ErrorMessage = ex.Message;
                        ErrorArgs.Source = ex.Source;
                        ErrorArgs.OperationMode = Helper.OperationMode.GUI;
                        OnErrorOccured(this, ErrorArgs);
                        throw ex;
                    }
                }
            }
        }

        /// <summary>
        /// Writes results into the polyline at acId only when its XData marks it as a window and
        /// positions 2 to 4 equal w.BuildingName, w.FloorName and w.Name exactly, with case
        /// counted; otherwise it returns silently. A null id, or an object that is not a Polyline,
        /// is reported through ErrorArgs. Missing BRIROLIA XData returns without a report.
        /// </summary>
        private void WriteResultByObjectId(Window w, Helper.CalculationType calcType, Helper.Regulations regulation, Dictionary<string, object> extDict
            , Transaction acTrans, ObjectId acId)
        {
            if (acId.IsNull)
            {
                ErrorArgs.ErrorMessage = String.Format("WriteResultByObjectId - window {0} ObjectId is not valid", w.UniqueId);
                ErrorArgs.Entity = w;
                ErrorArgs.OperationMode = Helper.OperationMode.GUI;
                OnErrorOccured(this, ErrorArgs);
                return;
            }

            // The shared dictionary may still hold the previous window's values, so it is emptied
            // first.
            extDict.Clear();
            using (Polyline pol = acTrans.GetObject(acId, OpenMode.ForWrite, false, true) as Polyline)
            {
                if (pol == null) // object can be erased
                {
                    ErrorArgs.ErrorMessage = String.Format("WriteResultByObjectId - window {0} polyline is not valid", w.UniqueId);
                    ErrorArgs.Entity = w;
                    ErrorArgs.OperationMode = Helper.OperationMode.GUI;
                    OnErrorOccured(this, ErrorArgs);
                    return;
                }

                using (ResultBuffer rb = pol.GetXDataForApplication("BRIROLIA"))
                {
                    if (rb == null)
                        return;

                    TypedValue[] tvArray = rb.AsArray();

                    if (string.Equals(tvArray[1].Value.ToString(), Helper.EntityType.Window.ToString(), StringComparison.OrdinalIgnoreCase)
                        && tvArray[2].Value.ToString() == w.BuildingName && tvArray[3].Value.ToString() == w.FloorName
                        && tvArray[4].Value.ToString() == w.Name)
                    {
                        GetExtensionDictionary(pol, WindowDictionaryKeys.AllWindowKeys, acTrans, extDict, OpenMode.ForWrite);

                        // The calcType argument goes to the wrapper here, whereas WriteResultByRef
                        // passes w.CalculationType.
                        Wrapper.WriteResults(w, pol, ref extDict, calcType, regulation);

                        SetExtensionDictionary(pol, acTrans, WindowDictionaryKeys.AllWindowKeys, extDict);

                        // Each result write is announced as an entity-added event carrying the
                        // window name.
                        this.EntityArgs.Id = w.Name;
                        this.OnEntityAdded(this, EntityArgs);
                    }

                    tvArray = null;
                }
            }
        }

        /// <summary>
        /// Runs when a window's face id no longer loads. It scans every LWPOLYLINE in the drawing
        /// and writes into the first one whose XData type, building, floor and name match w
        /// exactly. If that polyline has no SCHEME_1 entry yet, the schema record is first created
        /// from w. When nothing matches, the failure is reported through ErrorArgs and nothing is
        /// written.
        /// </summary>
        private void WriteResultByRef(Window w, Helper.CalculationType calcType, Helper.Regulations regulation, Dictionary<string, object> extDict
            , Transaction tr)
        {
            extDict.Clear();
            bool found = false;

            var ss = SelectEntitiesBy(Helper.ACADENTITY.LWPOLYLINE, tr);

            foreach (var id in ss)
            {
                // Null, erased and invalid ids are skipped before opening, because the open below
                // is asked not to open erased objects.
                if (id.IsNull || id.IsErased || !id.IsValid)
                    continue;

                using (Polyline pol = tr.GetObject(id, OpenMode.ForWrite, false, true) as Polyline)
                {
                    if (pol == null) // object can be erased
                    {
                        continue;
                    }

                    using (ResultBuffer rb = pol.GetXDataForApplication("BRIROLIA"))
                    {
                        if (rb == null)
                            continue;

                        TypedValue[] tvArray = rb.AsArray();

                        if (string.Equals(tvArray[1].Value.ToString(), Helper.EntityType.Window.ToString(), StringComparison.OrdinalIgnoreCase)
                            && tvArray[2].Value.ToString() == w.BuildingName && tvArray[3].Value.ToString() == w.FloorName
                            && tvArray[4].Value.ToString() == w.Name)
                        {
                            GetExtensionDictionary(pol, WindowDictionaryKeys.AllWindowKeys, tr, extDict, OpenMode.ForWrite);

                            // The check looks at the values that GetExtensionDictionary has just
                            // read into extDict.
                            if (!extDict.ContainsKey(WindowDictionaryKeys.SCHEME_1))
                            {
                                InsertSchemaValues(w, pol, tr);
                            }

                            Wrapper.WriteResults(w, pol, ref extDict, w.CalculationType, regulation);

                            SetExtensionDictionary(pol, tr, WindowDictionaryKeys.AllWindowKeys, extDict);

                            tvArray = null;
                            found = true;
                            break;
                        }

                        tvArray = null;
                    }
                }
            }

            if (!found)
            {
                ErrorArgs.ErrorMessage = String.Format("WriteResultByRef - cannot find window {0}", w.UniqueId);
                ErrorArgs.Entity = w;
                ErrorArgs.OperationMode = Helper.OperationMode.GUI;
                OnErrorOccured(this, ErrorArgs);
                return;
            }
        }

        #endregion

        /// <summary>
        /// Splits a window at the horizontal plane at height z and stores in w.BelowCenter and
        /// w.UpperCenter the world-coordinate centres of the parts below and above the cut. Returns
        /// false when w has no name, its id does not load, its plane is horizontal, the level does
        /// not cut it at two points, or any step throws; in those cases the centres keep their
        /// earlier values.
        /// </summary>
        public bool GetBelowUpperCenter(Window w, double z)
        {
            if (w.Name == null)
                return false;

            // The id comes from w.Id here, as in Delete, while GetBelowArea uses w.Face.Id.
            ObjectId id = AcadHelper.LoadId(acCurDb, w.Id);
            if (id.IsNull)
                return false;

            Plane projectedPlane = new Plane(new Point3d(0, 0, z), Vector3d.ZAxis);

            using (acCurDoc.LockDocument())
            {
                using (Transaction acTrans = acCurDoc.Database.TransactionManager.StartTransaction())
                {
                    try
                    {
                        Point3dCollection intersections = new Point3dCollection();
                        // The polyline is opened for write because it is moved into the local
                        // frame below. The transaction is never committed, so that move is dropped
                        // when the transaction is disposed.
                        Polyline pol = acTrans.GetObject(id, OpenMode.ForWrite) as Polyline;
                        Plane faceWinPlane = pol.GetPlane();

                        // A face lying in or parallel to the horizontal plane has no cut line, so
                        // such windows return false.
                        if (faceWinPlane.IsCoplanarTo(projectedPlane))
                            return false;

                        if (faceWinPlane.IsParallelTo(projectedPlane))
                            return false;

                        // we verify if the window is cut by the building projected level
                        Curve difCrv = pol.GetProjectedCurve(projectedPlane, projectedPlane.Normal);
                        // Projecting the outline along Z onto the plane flattens an upright window
                        // to a segment at height z. Its intersections with the outline, which is
                        // extended for the test, are where the level crosses the window's edges.
                        difCrv.IntersectWith(pol, Intersect.ExtendArgument, intersections, IntPtr.Zero, IntPtr.Zero);
                        difCrv.Dispose();
                        if (intersections.Count < 2) // if no intersection points we are done
                        {
                            return false;
                        }

                        // The local plane passes through the face centre with the face normal, so
                        // after WorldToPlane the outline and the intersections lie in its XY plane
                        // with Z near zero.
                        Plane localPlane = new Plane(new Point3d(w.Face.Centre.X, w.Face.Centre.Y, w.Face.Centre.Z),
                            new Vector3d(w.Face.Normal.X, w.Face.Normal.Y, w.Face.Normal.Z));

                        Matrix3d worldToLocal = Matrix3d.WorldToPlane(localPlane);

                        pol.TransformBy(worldToLocal);

                        // now that our intersections are on XY plane we can compare X and Y values
                        Point3dCollection transIntersections = new Point3dCollection();

                        foreach (Point3d pt in intersections)
                        {
                            transIntersections.Add(pt.TransformBy(worldToLocal));
                        }

                        // ensure that our points are ordered by from xMin to yMax
                        Point3d temp = Point3d.Origin;
                        // After the swap, point 0 has the smaller local X, so it pairs with
                        // minPoint.X and point 1 with maxPoint.X when the rectangles are built.
                        // Only the first two intersections are used.
                        if (transIntersections[0].X > transIntersections[1].X)
                        {
                            temp = transIntersections[0];
                            transIntersections[0] = transIntersections[1];
                            transIntersections[1] = temp;
                        }

                        // the polyline is now transform in local plane coordinate, we can extract min and max points
                        // of the transformed polyline, this point are in the local active plane (face of the window)
                        Extents3d polExtents = pol.GeometricExtents;
                        Point3d maxPoint = polExtents.MaxPoint;
                        Point3d minPoint = polExtents.MinPoint;

                        // we create a rectangle representing the below zone of the window
                        Point3D pt1 = new Point3D(minPoint.X, minPoint.Y, minPoint.Z);
                        // Example: with local extents from (-1, -1.5) to (1, 1.5) and both cut
                        // points at Y 0.5, the lower shape has corners (-1,-1.5), (-1,0.5),
                        // (1,0.5), (1,-1.5) and the upper one (-1,0.5), (-1,1.5), (1,1.5),
                        // (1,0.5). When the two cut points differ in Y, the shared edge slopes
                        // from one to the other.
                        Point3D pt2 = new Point3D(minPoint.X, transIntersections[0].Y, minPoint.Z);
                        Point3D pt3 = new Point3D(maxPoint.X, transIntersections[1].Y, minPoint.Z);
                        Point3D pt4 = new Point3D(maxPoint.X, minPoint.Y, minPoint.Z);
                        Face belowFace = new Face(new List<Point3D>() { new Point3D(pt1), new Point3D(pt2), new Point3D(pt3), new Point3D(pt4) });
                        belowFace.CalculateCenter();
                        Point3d belowFaceCentre = new Point3d(belowFace.Centre.X, belowFace.Centre.Y, belowFace.Centre.Z);
                        // Face.CalculateCenter gives the centre in local coordinates, and
                        // PlaneToWorld maps it back, so BelowCenter is stored in world
                        // coordinates.
                        belowFaceCentre = belowFaceCentre.TransformBy(Matrix3d.PlaneToWorld(localPlane));
                        w.BelowCenter = new Point3D(belowFaceCentre.X, belowFaceCentre.Y, belowFaceCentre.Z);

                        // we create a rectangle representing the upper zone of the  window
                        pt1 = new Point3D(minPoint.X, transIntersections[0].Y, minPoint.Z);
                        pt2 = new Point3D(minPoint.X, maxPoint.Y, minPoint.Z);
                        pt3 = new Point3D(maxPoint.X, maxPoint.Y, minPoint.Z);
                        pt4 = new Point3D(maxPoint.X, transIntersections[1].Y, minPoint.Z);
                        Face upperFace = new Face(new List<Point3D>() { new Point3D(pt1), new Point3D(pt2), new Point3D(pt3), new Point3D(pt4) });
                        upperFace.CalculateCenter();
                        Point3d upperFaceCentre = new Point3d(upperFace.Centre.X, upperFace.Centre.Y, upperFace.Centre.Z);
                        upperFaceCentre = upperFaceCentre.TransformBy(Matrix3d.PlaneToWorld(localPlane));
                        w.UpperCenter = new Point3D(upperFaceCentre.X, upperFaceCentre.Y, upperFaceCentre.Z);

                        localPlane.Dispose();
                        faceWinPlane.Dispose();
                        projectedPlane.Dispose();
                        return true;
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the area of the part of the window below height z, measured with the outline
        /// moved into a building frame by subtracting shift. A result of -1 means no name, no
        /// loadable face id, a horizontal face, or no cut. Unlike GetBelowUpperCenter, other
        /// exceptions are rethrown.
        /// </summary>
        public double GetBelowArea(Window w, double z, Point3D shift)
        {
            if (w.Name == null)
                return -1;

            ObjectId id = AcadHelper.LoadId(acCurDb, w.Face.Id);
            if (id.IsNull)
                return -1;

            if (shift == null)
                shift = Point3D.Zero;

            // Example: shift (100, 50, 10) and z 13 put the plane at 3, and the clone below is
            // lowered by 10. A window spanning world heights 12 to 15 then spans 2 to 5 and is cut
            // at 3, the same height relative to the window as in world coordinates.
            Plane projectedPlane = new Plane(new Point3d(0, 0, z - shift.Z), Vector3d.ZAxis);

            using (acCurDoc.LockDocument())
            {
                using (Transaction acTrans = acCurDoc.Database.TransactionManager.StartTransaction())
                {
                    Polyline pol = null;
                    Polyline polClone = null;

                    try
                    {
                        Point3dCollection intersections = new Point3dCollection();

                        pol = acTrans.GetObject(id, OpenMode.ForRead) as Polyline;
                        // All work is done on a clone that is never added to the database, so the
                        // drawing is left unchanged. Both the polyline and the clone are disposed
                        // in finally.
                        polClone = (Polyline)pol.Clone();

                        //transforming the polyline into building reference system
                        Matrix3d buildingCo = Matrix3d.Displacement(new Vector3d(-shift.X, -shift.Y, -shift.Z));
                        polClone.TransformBy(buildingCo);

                        Plane faceWinPlane = polClone.GetPlane();

                        if (faceWinPlane.IsCoplanarTo(projectedPlane))
                            return -1;

                        if (faceWinPlane.IsParallelTo(projectedPlane))
                            return -1;

                        // we verify if the window is cut by the building projected level
                        Curve difCrv = polClone.GetProjectedCurve(projectedPlane, projectedPlane.Normal);
                        difCrv.IntersectWith(polClone, Intersect.ExtendArgument, intersections, IntPtr.Zero, IntPtr.Zero);
                        difCrv.Dispose();
                        if (intersections.Count < 2) // if no intersection points we are done
                        {
                            return -1;
                        }

                        Point3D faceCenter = (Point3D)w.Face.Centre.Clone();
                        // The face centre must be moved into the building frame the same way as
                        // polClone, or the local plane would be offset from the shifted outline.
                        faceCenter.TransferFrom(shift);
                        // Unlike GetBelowUpperCenter, the plane normal comes from the shifted
                        // clone rather than from w.Face.
                        Plane localPlane = new Plane(new Point3d(faceCenter.X, faceCenter.Y, faceCenter.Z),
                                                    new Vector3d(polClone.Normal.X, polClone.Normal.Y, polClone.Normal.Z));

                        Matrix3d worldToLocal = Matrix3d.WorldToPlane(localPlane);
                        polClone.TransformBy(worldToLocal);

                        // now that our intersections are on XY plane we can compare X and Y values
                        Point3dCollection transIntersections = new Point3dCollection();

                        foreach (Point3d pt in intersections)
                        {
                            transIntersections.Add(pt.TransformBy(worldToLocal));
                        }

                        // ensure that our points are ordered by from xMin to yMax
                        Point3d temp = Point3d.Origin;
                        if (transIntersections[0].X > transIntersections[1].X)
                        {
                            temp = transIntersections[0];
                            transIntersections[0] = transIntersections[1];
                            transIntersections[1] = temp;
                        }

                        // the polyline is now transform in local plane coordinate, we can extract min and max points
                        // of the transformed polyline, this point are in the local active plane (face of the window)
                        Extents3d polExtents = polClone.GeometricExtents;
                        Point3d maxPoint = polExtents.MaxPoint;
                        Point3d minPoint = polExtents.MinPoint;

                        // we create a rectangle representing the below zone of the window
                        Point3d a = new Point3d(minPoint.X, minPoint.Y, minPoint.Z);
                        Point3d b = new Point3d(minPoint.X, transIntersections[0].Y, minPoint.Z);
                        Point3d c = new Point3d(maxPoint.X, transIntersections[1].Y, maxPoint.Z);
                        Point3d d = new Point3d(maxPoint.X, minPoint.Y, maxPoint.Z);

                        // The four lines form the closed loop a-b-c-d-a that
                        // Region.CreateFromCurves needs to build one region. Only the first region
                        // it returns is used.
                        Line la = new Line(a, b);
                        Line lb = new Line(b, c);
                        Line lc = new Line(c, d);
                        Line ld = new Line(d, a);

                        DBObjectCollection curves = new DBObjectCollection();
                        curves.Add(la);
                        curves.Add(lb);
                        curves.Add(lc);
                        curves.Add(ld);

                        Region zoneRegion = Region.CreateFromCurves(curves)[0] as Region;
                        // The outline is closed before CreateRegion turns it into a region.
                        if (!polClone.Closed)
                            polClone.Closed = true;

                        Region windowRegion = this.CreateRegion(polClone);
                        double polArea = polClone.Area;
                        double regArea = zoneRegion.Area;
                        double diff = 0;

                        // Either branch gives the area shared by the window and the zone, as the
                        // full area minus the part left after subtracting. Example: a 2 by 3
                        // window cut 1 above its base has window area 6 and zone area 2.
                        // Subtracting the zone leaves 4, so the result is 6 - 4 = 2.
                        if (windowRegion.Area > zoneRegion.Area)
                        {
                            windowRegion.BooleanOperation(BooleanOperationType.BoolSubtract, zoneRegion);
                            diff = polArea - windowRegion.Area;
                        }
                        else
                        {
                            zoneRegion.BooleanOperation(BooleanOperationType.BoolSubtract, windowRegion);
                            diff = regArea - zoneRegion.Area;
                        }

                        // The index stays at 0 because RemoveAt shifts the remaining lines down.
                        // Each line is disposed as it leaves the collection, and then the
                        // collection itself is disposed.
                        for (var i = 0; i < curves.Count;)
                        {
                            Line line = curves[i] as Line;
                            curves.RemoveAt(i);
                            line.Dispose();
                        }
                        curves.Dispose();
                        zoneRegion.Dispose();
                        windowRegion.Dispose();

                        localPlane.Dispose();
                        faceWinPlane.Dispose();
                        projectedPlane.Dispose();
                        return diff;
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        pol?.Dispose();
                        polClone?.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Makes sure the polyline has an extension dictionary, then stores under
        /// WindowDictionaryKeys.RoomsHandle an Xrecord holding one string: -2 in hexadecimal, which
        /// is FFFFFFFE for a 32-bit int. SetAt replaces any earlier record under that key.
        /// </summary>
        private void CreateRoomHandle(Polyline pol, Transaction acTrans)
        {
            if (pol.ExtensionDictionary.IsNull) { pol.CreateExtensionDictionary(); }
            ObjectId newObjId = pol.ExtensionDictionary;

            DBDictionary newDict = acTrans.GetObject(newObjId, OpenMode.ForWrite) as DBDictionary;

            using (Xrecord newXrec = new Xrecord())
            {
                using (ResultBuffer rb = new ResultBuffer())
                {
                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, (-2).ToString("X")));
                    newXrec.Data = rb;
                }
                newDict.UpgradeOpen();
                newDict.SetAt(WindowDictionaryKeys.RoomsHandle, newXrec);
                // The new Xrecord is added to the dictionary and then registered with the
                // transaction, so it is saved when that transaction commits.
                acTrans.AddNewlyCreatedDBObject(newXrec, true);
            }
        }

        /// <summary>
        /// Replaces the polyline's XData with 29 values under BRIROLIA. The order is the layout
        /// every reader here depends on: position 1 holds the type string, positions 2 to 4 the
        /// building, floor and window names, and the rest follow as listed. Changing the order
        /// breaks the filters, the type checks and Wrap.
        /// </summary>
        private void CreateXData(Window w, Polyline pol)
        {
            using (ResultBuffer rbw = new ResultBuffer())
            {
                // Position 0 is the application name itself, which is why the type and the names
                // start at position 1.
                rbw.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, "BRIROLIA"));
                rbw.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "WINDOW"));
                rbw.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, w.BuildingName));
                rbw.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, w.FloorName));
                rbw.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, w.Name));
                rbw.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Window"));
                rbw.Add(new TypedValue((int)DxfCode.ExtendedDataReal, -1));
                rbw.Add(new TypedValue((int)DxfCode.ExtendedDataReal, w.SunOffset));
                rbw.Add(new TypedValue((int)DxfCode.ExtendedDataReal, w.ROLWindowType));
                rbw.Add(new TypedValue((int)DxfCode.ExtendedDataReal, w.GlazingTransmitance));
                rbw.Add(new TypedValue((int)DxfCode.ExtendedDataReal, w.GlazeMulitplier));
                rbw.Add(new TypedValue((int)DxfCode.ExtendedDataReal, 0));
                rbw.Add(new TypedValue((int)DxfCode.ExtendedDataReal, w.SkirtCellTransmittance));
                rbw.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "RoomRef"));
                rbw.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "RoomType"));
                rbw.Add(new TypedValue((int)DxfCode.ExtendedDataReal, w.ADFOffset));
                rbw.Add(new TypedValue((int)DxfCode.ExtendedDataReal, w.VSCHeightAboveFL));
                rbw.Add(new TypedValue((int)DxfCode.ExtendedDataReal, w.VSCDaylightHeightCenterOption));
                rbw.Add(new TypedValue((int)DxfCode.ExtendedDataReal, w.VSCOffset));
                rbw.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, Helper.GetFileVersion()));
                rbw.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, w.Description));
                rbw.Add(new TypedValue((int)DxfCode.ExtendedDataReal, w.IsLight));
                rbw.Add(new TypedValue((int)DxfCode.ExtendedDataReal, w.DaylightLoss));
                rbw.Add(new TypedValue((int)DxfCode.ExtendedDataReal, w.ExposureMultiplierType));
                rbw.Add(new TypedValue((int)DxfCode.ExtendedDataReal, w.SpecialExposureMultiplier));
                rbw.Add(new TypedValue((int)DxfCode.ExtendedDataReal, w.IsSecondaryGlazing));
                rbw.Add(new TypedValue((int)DxfCode.ExtendedDataReal, w.SEOffset));
                rbw.Add(new TypedValue((int)DxfCode.ExtendedDataReal, w.IsSeWindowCentre));
                rbw.Add(new TypedValue((int)DxfCode.ExtendedDataReal, (int)w.PropertiesFromParam));

                pol.XData = rbw;
            }
        }

        /// <summary>
        /// Writes the results record under SCHEME_1 with 22 values, replacing any earlier record. A
        /// missing SkyComponents or SunlightExposure array is first set on w itself to -1 values
        /// (eight and two entries), so callers see those defaults afterwards. The sky values are
        /// written in the order 0, 1, then 2, 3 after the sunlight and file-name entries, then 6,
        /// 7, then 4, 5; an array shorter than eight throws.
        /// </summary>
        private void InsertSchemaValues(Window w, Polyline poly, Transaction acTrans)
        {
            if (poly.ExtensionDictionary.IsNull) { poly.CreateExtensionDictionary(); }
            ObjectId newObjId = poly.ExtensionDictionary;

            DBDictionary newDict = acTrans.GetObject(newObjId, OpenMode.ForWrite) as DBDictionary;

            if (newDict.Contains("SCHEME_1"))
            {
                newDict.Remove("SCHEME_1");
            }

            using (Xrecord newXrec = new Xrecord())
            {
                using (ResultBuffer rb = new ResultBuffer())
                {
                    if (w.SkyComponents == null)
                        w.SkyComponents = new double[] { -1, -1, -1, -1, -1, -1, -1, -1 };

                    if (w.SunlightExposure == null)
                        w.SunlightExposure = new double[] { -1, -1 };

                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, w.SkyComponents[0]));
                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, w.SkyComponents[1]));
                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, w.SunlightSummerExisting));
                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, w.SunlightWinterExisting));
                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, w.SunlightSummerProposed));
                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, w.SunlightWinterProposed));
                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "VSC_FILE_NAME"));
                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "VSC_FILE_NAME"));
                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, 0));
                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, 0));
                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, w.SkyComponents[2]));
                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, w.SkyComponents[3]));
                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "HSCFileName"));
                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "SunpathFileName"));
                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, w.SkyComponents[6]));
                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, w.SkyComponents[7]));
                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, w.SkyComponents[4]));
                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, w.SkyComponents[5]));
                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, -1));
                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, -1));
                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, w.SunlightExposure[0]));
                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, w.SunlightExposure[1]));

                    newXrec.Data = rb;
                }
                newDict.UpgradeOpen();
                newDict.SetAt("SCHEME_1", newXrec);
                acTrans.AddNewlyCreatedDBObject(newXrec, true);
            }
        }

        /// <summary>
        /// Wraps the single command in an array for the array overload.
        /// </summary>
        public void SendCommand(string cmd)
        {
            SendCommand(new string[] { cmd });
        }


        /// <summary>
        /// Computes a minimal bounding box of each window's outline and stores it in
        /// w.Face.BoundingBoxMin. A clone of the polyline is turned about a Z axis, then about an X
        /// axis until it lies flat. Its extents give four corners, which are turned back by the
        /// opposite rotations into world coordinates. Any exception stops the loop and is rethrown;
        /// windows already handled keep their new boxes.
        /// </summary>
        public void CalcMinBoundingBox(List<Window> wins)
        {

            using (acCurDoc.LockDocument())
            {
                using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                {
                    foreach (Window w in wins)
                    {
                        Polyline pol = null;
                        Polyline polClone = null;

                        try
                        {
                            double acuteAngle = 0;
                            bool found = false;

                            // The database polyline is only read; all rotations act on the clone,
                            // and both are disposed in finally.
                            pol = acTrans.GetObject(AcadHelper.LoadId(acCurDb, w.Face.Id), OpenMode.ForRead) as Polyline;
                            polClone = (Polyline)pol.Clone();

                            CoordinateSystem3d ucs = new CoordinateSystem3d(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis);


                            // A face whose normal points straight up has no direction in the XY
                            // plane. For such a face the turn about Z is taken from the direction
                            // of its longest straight segment, and arc segments are ignored.
                            if (w.Face.Normal.X == 0 && w.Face.Normal.Y == 0 && w.Face.Normal.Z > 0) //simulate glazingfacing normal (Vsc special case)
                            {
                                double pLength = 0;
                                LineSegment3d maxLine = null;

                                for (int i = 0; i < polClone.NumberOfVertices; i++)
                                {
                                    if (polClone.GetSegmentType(i) != SegmentType.Line)
                                        continue;

                                    var line = polClone.GetLineSegmentAt(i);
                                    if (line.Length > pLength)
                                    {
                                        pLength = line.Length;
                                        maxLine = line;
                                    }
                                }

                                if (maxLine != null)
                                {
                                    acuteAngle = new Vector(maxLine.Direction.X, maxLine.Direction.Y, maxLine.Direction.Z).GetXY90AngleFrom();
                                    found = true;
                                }
                            }

                            // For any other face, or when the outline has no straight segment, the
                            // turn angle comes from the face normal.
                            if (!found)
                            {
                                acuteAngle = w.Face.Normal.GetXY90AngleFrom();
                            }

                            //align the x axis along facing normal projected onto the XY plane.
                            Extents3d ext = polClone.GeometricExtents;
                            Point3d max = ext.MaxPoint;
                            Point3d min = ext.MinPoint;
                            Point3d center = new Point3d((min.X + max.X) / 2.0,
                                                (min.Y + max.Y) / 2.0,
                                                        (min.Z + max.Z) / 2.0);
                            // The first turn is about a Z axis through the centre of the clone's
                            // extents.
                            polClone.TransformBy(Matrix3d.Rotation(acuteAngle, ucs.Zaxis, center));

                            //align the normal with the x axis
                            double angle = 0;

                            // Example: if the normal after the first turn is (0, 1, 0), Atan2
                            // gives 0 and the angle is -π/2, and turning (0, 1, 0) about X by -π/2
                            // gives (0, 0, -1). A normal of (0, 0, 1) gives π/2 and an angle of
                            // -π, which also ends at (0, 0, -1). Either way the face ends up
                            // parallel to XY, provided the normal has no X part.
                            angle = Math.Atan2(polClone.Normal.Z, polClone.Normal.Y);
                            angle = -Math.PI / 2.0 - angle;

                            // The extents are taken again after each turn because the centre of
                            // the rotated clone moves.
                            Extents3d ext1 = polClone.GeometricExtents;
                            Point3d max1 = ext1.MaxPoint;
                            Point3d min1 = ext1.MinPoint;
                            Point3d center1 = new Point3d((min1.X + max1.X) / 2.0,
                                                    (min1.Y + max1.Y) / 2.0,
                                                           (min1.Z + max1.Z) / 2.0);
                            polClone.TransformBy(Matrix3d.Rotation(angle, ucs.Xaxis, center1));


                            //align the face along xy plane to get the xy min max
                            Extents3d ext2 = polClone.GeometricExtents;
                            Point3d max2 = ext2.MaxPoint;
                            Point3d min2 = ext2.MinPoint;
                            Point3d center2 = new Point3d((min2.X + max2.X) / 2.0,
                                                    (min2.Y + max2.Y) / 2.0,
                                                           (min2.Z + max2.Z) / 2.0);


                            // All four corners use the lowest Z of the flattened extents, so they
                            // lie in one plane parallel to XY.
                            DBPoint p0 = new DBPoint(new Point3d(min2.X, min2.Y, min2.Z));//min
                            DBPoint p1 = new DBPoint(new Point3d(min2.X, max2.Y, min2.Z));
                            DBPoint p2 = new DBPoint(new Point3d(max2.X, max2.Y, min2.Z));//max
                            DBPoint p3 = new DBPoint(new Point3d(max2.X, min2.Y, min2.Z));

                            //apply the same transformation as the original pol
                            p0.TransformBy(Matrix3d.Rotation(-angle, ucs.Xaxis, center2));
                            p1.TransformBy(Matrix3d.Rotation(-angle, ucs.Xaxis, center2));
                            p2.TransformBy(Matrix3d.Rotation(-angle, ucs.Xaxis, center2));
                            p3.TransformBy(Matrix3d.Rotation(-angle, ucs.Xaxis, center2));


                            polClone.TransformBy(Matrix3d.Rotation(-angle, ucs.Xaxis, center2));



                            Extents3d ext3 = polClone.GeometricExtents;
                            Point3d max3 = ext3.MaxPoint;
                            Point3d min3 = ext3.MinPoint;
                            Point3d center3 = new Point3d((min3.X + max3.X) / 2.0,
                                                (min3.Y + max3.Y) / 2.0,
                                                (min3.Z + max3.Z) / 2.0);

                            // The corners are turned back in reverse order: first about X around
                            // center2, then about Z around the first centre. This returns them to
                            // the orientation of the original outline.
                            p0.TransformBy(Matrix3d.Rotation(-acuteAngle, ucs.Zaxis, center));
                            p1.TransformBy(Matrix3d.Rotation(-acuteAngle, ucs.Zaxis, center));
                            p2.TransformBy(Matrix3d.Rotation(-acuteAngle, ucs.Zaxis, center));
                            p3.TransformBy(Matrix3d.Rotation(-acuteAngle, ucs.Zaxis, center));

                            polClone.TransformBy(Matrix3d.Rotation(-acuteAngle, ucs.Zaxis, center));

                            var planar_pt = new List<Point3D>();
                            var p0_coord = p0.Position;
                            planar_pt.Add(new Point3D(p0_coord.X, p0_coord.Y, p0_coord.Z));
                            var p1_coord = p1.Position;
                            planar_pt.Add(new Point3D(p1_coord.X, p1_coord.Y, p1_coord.Z));
                            var p2_coord = p2.Position;
                            planar_pt.Add(new Point3D(p2_coord.X, p2_coord.Y, p2_coord.Z));
                            var p3_coord = p3.Position;
                            planar_pt.Add(new Point3D(p3_coord.X, p3_coord.Y, p3_coord.Z));

                            // The box is built from the four turned-back corners, taken from the
                            // flat extents in the order min, (minX, maxY), max, (maxX, minY).
                            w.Face.BoundingBoxMin = new BoundingBox(planar_pt);

                            p0.Dispose();
                            p1.Dispose();
                            p2.Dispose();
                            p3.Dispose();
                            continue;
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                        finally
                        {
                            pol?.Dispose();
                            polClone?.Dispose();
                        }

                    }
                    return;
                }
            }

        }

        /// <summary>
        /// Rereads one window in its own committed transaction and returns null when it cannot be
        /// reread.
        /// </summary>
        public Window Reload(Window window)
        {
            using (acCurDoc.LockDocument())
            {
                using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                {
                    var win = ReloadWindow(window, acTrans);
                    acTrans.Commit();
                    return win;
                }
            }
        }

        /// <summary>
        /// Windows that cannot be reread are left out, so the result can be shorter than the input
        /// and its positions need not line up with it.
        /// </summary>
        public List<Window> Reload(List<Window> windows)
        {
            var ret = new List<Window>();

            using (acCurDoc.LockDocument())
            {
                using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                {
                    foreach (var w in windows)
                    {
                        var win = ReloadWindow(w, acTrans);
                        if (win != null)
                            ret.Add(win);
                    }
                    acTrans.Commit();
                    return ret;
                }
            }
        }

        /// <summary>
        /// Rebuilds a window from its polyline's BRIROLIA XData, its area and the stored window
        /// keys. Returns null when the face id does not load, the object is not a Polyline, or it
        /// has no BRIROLIA XData; unlike the selectors, the XData type entry is not checked.
        /// Exceptions are reported and also give null.
        /// </summary>
        private Window ReloadWindow(Window window, Transaction acTrans)
        {
            Window reloaded = null;
            try
            {
                ObjectId id = AcadHelper.LoadId(acCurDb, window.Face.Id);
                if (id.IsNull)
                    return null;

                Polyline poly = acTrans.GetObject(id, OpenMode.ForRead) as Polyline;
                if (poly == null)
                    return null;

                Dictionary<string, object> extDict = new Dictionary<string, object>();
                using (ResultBuffer rb = poly.GetXDataForApplication("BRIROLIA"))
                {
                    if (rb == null)
                        return null;

                    TypedValue[] tvArray = rb.AsArray();
                    extDict.Add("Area", poly.Area);
                    extDict.Add(AcadEntityDataKeys.XData, tvArray);
                    tvArray = null;
                }

                GetExtensionDictionary(poly, WindowDictionaryKeys.AllWindowKeys, acTrans, extDict);

                if (extDict.Count > 0)
                {
                    reloaded = Wrapper.Wrap(extDict, poly) as Window;

                    this.EntityArgs.Id = reloaded.Name;
                    this.OnEntityAdded(this, this.EntityArgs);

                    extDict.Clear();
                }
            }
            catch (Exception ex)
            {
                OnErrorOccured(ex);
            }

            return reloaded;
        }

        /// <summary>
        /// Turns each window half a turn about its centre. Horizontal faces turn about their first
        /// edge, others about their upward direction in their plane (world Z for a vertical face).
        /// Non-polylines are skipped.
        /// </summary>
        public bool SpinWindows(List<Window> wins)
        {
            // Any exception leaves the transaction uncommitted, so no window in the list is
            // changed and false is returned. This includes a face whose SessionId is not an
            // ObjectId.
            try
            {
                using (acCurDoc.LockDocument())
                {
                    using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                    {
                        foreach (var w in wins)
                        {
                            Face f = w.Face;
                            // The face id's SessionId is cast straight to an ObjectId and opened
                            // for write. Objects that are not polylines are skipped.
                            Polyline pol = acTrans.GetObject((ObjectId)f.Id.SessionId, OpenMode.ForWrite) as Polyline;

                            if (pol == null)
                                continue;


                            // The mirror plane passes through the stored face centre, not through
                            // a centre taken from the polyline.
                            Point3d center = new Point3d(f.Centre.X, f.Centre.Y, f.Centre.Z);

                            // Mirrored in its own plane: the normal is reversed and every corner
                            // stays where it is, whatever the outline (a half turn about an axis in
                            // its plane also mirrored an outline not symmetric about that axis).
                            pol.TransformBy(Matrix3d.Mirroring(new Plane(center, pol.Normal)));

                        }
                        acTrans.Commit();
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                OnErrorOccured(ex);

            }
            return false;
        }
    
        /// <summary>
        /// Returns the ids of preselected entities filtered with the window filter type.
        /// </summary>
        public ID[] GetPreSelected()
        {
            return GetPreSelectedEntity(FilterType.Window);
        }

        /// <summary>
        /// Always throws NotSupportedException.
        /// </summary>
        public List<ID> InsertWindowGlazingFaces(Window w, double wph) => throw new NotSupportedException();
    }

}

/*
 * Manages layers, layer filters and user prompts for the AutoCAD document held in acCurDoc and
 * acCurDb. It also saves, opens and measures drawings. The layer methods lock the document and get
 * a transaction from StartNewConnection(ref conn). They call EndNewConnection in finally only when
 * that call created the connection, so a connection passed in by the caller stays the caller's to
 * end. Selection helpers prompt through acCurEd and turn the picked ObjectIds into framework IDs,
 * Faces and Point3Ds through Wrapper. Failures are handled differently from method to method:
 * written to the command line, raised through OnErrorOccured, logged, rethrown or dropped.
 */
using System;
using System.Collections.Generic;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using System.Drawing;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.LayerManager;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Windows;
using System.Text;
using System.IO;
using BridaNex;
using Color = System.Drawing.Color;
using Exception = System.Exception;
using Face = DrasaVan.DataAccessLayer.Framework.Face;
using Curve = Autodesk.AutoCAD.DatabaseServices.Curve;

namespace BrameRo.DataAccessLayer
{
    partial class AcadEntityDal : AcadBaseDal, IEntityDal
    {

        #region IEntityDal members

        /// <summary>
        /// Removes matching top-level layer filters from the current drawing. A filter whose
        /// AllowDelete is false is kept and a message is written instead. Any exception is written
        /// to the command line rather than thrown.
        /// </summary>
        public void DeleteLayerFilter(string layerFilterName)
        {
            using (acCurDoc.LockDocument())
            {
                try
                {
                    LayerFilterTree lft = acCurDb.LayerFilters;
                    LayerFilterCollection lfs = lft.Root.NestedFilters;

                    // Every filter whose name matches, ignoring case, is handled. Filters nested
                    // below the root level are not searched. The loop runs over a copy, as the
                    // matching filter is removed from the collection inside it.
                    foreach (LayerFilter lf in new List<LayerFilter>(System.Linq.Enumerable.Cast<LayerFilter>(lfs)))
                    {
                        if (lf.Name.Equals(layerFilterName, StringComparison.OrdinalIgnoreCase))
                        {
                            if (!lf.AllowDelete)
                            {
                                acCurEd.WriteMessage("\nLayer filter cannot be deleted.");
                            }
                            else
                            {
                                lfs.Remove(lf);
                                // The filter tree is assigned back to the database after each
                                // removal. The change is stored by this write-back; editing the
                                // nested collection alone does not store it.
                                acCurDb.LayerFilters = lft;
                            }
                        }

                    }

                }
                catch (Exception en)
                {
                    acCurEd.WriteMessage("\nException: {0}", en.Message);
                }
            }
        }

        /// <summary>
        /// Adds one top-level layer filter with the given name and expression. Any exception from
        /// setting the expression or adding the filter is written to the command line and not
        /// thrown.
        /// </summary>
        public void CreateLayerFilter(string layerFilterName, string filterExpression)
        {
            try
            {
                using (acCurDoc.LockDocument())
                {
                    LayerFilterTree lft = acCurDb.LayerFilters;
                    LayerFilterCollection lfs = lft.Root.NestedFilters;
                    LayerFilter lf = new LayerFilter();
                    lf.Name = layerFilterName;
                    // Expression example: ((compareOp(property,value[,options])) and|or (compareOp(property,value [,options])) ...)
                    lf.FilterExpression = filterExpression;
                    lfs.Add(lf);
                    // As in DeleteLayerFilter, assigning the tree back is what stores the new
                    // filter in the database.
                    acCurDb.LayerFilters = lft;
                }
            }
            catch (Exception en)
            {
                acCurEd.WriteMessage("\nException: {0}", en.Message);
            }
        }

        /// <summary>
        /// Makes a named layer current. A missing name does nothing, and any exception is dropped
        /// silently.
        /// </summary>
        public void SetLayerCurrent(string layerName, DrasaVan.DataAccessLayer.IConnectionDal conn)
        {
            bool createdConnection = false;
            try
            {
                using (acCurDoc.LockDocument())
                {
                    createdConnection = StartNewConnection(ref conn);

                    Transaction tr = (Transaction)conn.CurrentTransaction;

                    LayerTable lt = tr.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;


                    if (lt.Has(layerName))
                    {
                        LayerTableRecord ltr = tr.GetObject(lt[layerName], OpenMode.ForWrite) as LayerTableRecord;
                        // A frozen layer has to be thawed before it can become current. Only the
                        // frozen flag changes: hidden, locked and off are passed back unchanged,
                        // and Color.Empty leaves the color as it is.
                        if (ltr.IsFrozen)
                        {
                            this.UpdateLayerTableRecord(ltr, Color.Empty, false, ltr.IsHidden, ltr.IsLocked, ltr.IsOff);
                        }
                        acCurDb.Clayer = lt[layerName];
                    }
                }
            }
            catch (Exception ignEx)
            {
                return;
            }
            finally
            {
                // The connection is ended only when StartNewConnection created it here, so a
                // caller's open transaction is not closed under it.
                if (createdConnection)
                {
                    EndNewConnection(conn);
                }
            }
        }

        /// <summary>
        /// Writes the visibility flags and, optionally, the color onto a layer record that is
        /// already open for write. A null record is ignored. Frozen is skipped for the database's
        /// current layer. An RGB color is stored as a true color, and its alpha channel is not
        /// used.
        /// </summary>
        private void UpdateLayerTableRecord(LayerTableRecord acLyrTblRec, Color color, bool frozen, bool hidden, bool locked, bool off)
        {
            if (acLyrTblRec == null)
            {
                return;
            }

            acLyrTblRec.IsHidden = hidden;
            acLyrTblRec.IsLocked = locked;
            acLyrTblRec.IsOff = off;
            if (acLyrTblRec.Id != acCurDb.Clayer) // current layer cannot be frozen
                acLyrTblRec.IsFrozen = frozen;
            // Color.Empty means the color is left unchanged. Callers use it when they touch only
            // the flags.
            if (color != Color.Empty)
                acLyrTblRec.Color = Autodesk.AutoCAD.Colors.Color.FromRgb(color.R, color.G, color.B);
        }

        /// <summary>
        /// Adds a layer, or updates an existing one when updateIfExists is set. It returns true
        /// whether the layer was made, already existed or was updated. It returns false only if the
        /// layer table can't be read. Exceptions are rethrown after the finally block has ended any
        /// connection created here.
        /// </summary>
        public bool CreateLayer(string layerName, System.Drawing.Color color, bool frozen, bool hidden, bool locked, bool updateIfExists, DrasaVan.DataAccessLayer.IConnectionDal conn, int transparency = 0)
        {
            bool createdConnection = false;
            try
            {

                using (acCurDoc.LockDocument())
                {
                    createdConnection = StartNewConnection(ref conn);

                    Transaction tr = (Transaction)conn.CurrentTransaction;

                    LayerTable lt = tr.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;

                    if (lt == null)
                    {
                        return false;
                    }

                    LayerTableRecord ltr;

                    if (lt.Has(layerName)) // does it already exist?
                    {
                        // On update, the off flag is forced to false and the color argument is
                        // ignored, because Color.Empty is passed instead of color.
                        if (updateIfExists)
                        {
                            ltr = tr.GetObject(lt[layerName], OpenMode.ForWrite) as LayerTableRecord;
                            this.UpdateLayerTableRecord(ltr, Color.Empty, frozen, hidden, locked, false);
                        }
                        return true;
                    }

                    ltr = new LayerTableRecord();

                    ltr.Name = layerName;
                    // The record is not yet in the database here, so its Id can't equal Clayer and
                    // the frozen flag is always applied.
                    this.UpdateLayerTableRecord(ltr, color, frozen, hidden, locked, false);
                    // Replaces the color just set with an index-based color built from its
                    // ColorIndex. The new layer therefore stores an index color, not the RGB value
                    // from UpdateLayerTableRecord.
                    ltr.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByColor, ltr.Color.ColorIndex);
                    // The table was opened for read and must be upgraded to write before a record
                    // can be added.
                    lt.UpgradeOpen();
                    lt.Add(ltr);
                    // Registers the new record with the transaction, so it is kept on commit and
                    // disposed with the transaction.
                    tr.AddNewlyCreatedDBObject(ltr, true);
                    if (transparency != 0)
                    {
                        // The argument is read as a percentage of transparency, and AutoCAD's
                        // value is the opposite opacity on a 0 to 255 scale. For example, 50 gives
                        // 255 * 50 / 100 = 127 with integer division, and 100 gives 0. Zero skips
                        // this step and leaves the default.
                        byte autoCadTransparency = (byte)(255 * (100 - transparency) / 100);
                        ltr.Transparency = new Transparency(autoCadTransparency);
                    }

                    return true;
                }
            }
            catch (Exception ignEx)
            {
                throw ignEx;
            }
            finally
            {
                if (createdConnection)
                {
                    EndNewConnection(conn);
                }
            }

        }

        /// <summary>
        /// Sets the color and flags of a named layer, and the off flag is applied here too. A
        /// missing layer is a silent no-op. Errors fill the shared ErrorArgs object and are raised
        /// through OnErrorOccured rather than thrown.
        /// </summary>
        public void UpdateLayer(string layerName, Color color, bool frozen, bool hidden, bool locked, bool off, IConnectionDal conn)
        {
            bool createdConnection = false;

            try
            {
                using (acCurDoc.LockDocument())
                {
                    createdConnection = StartNewConnection(ref conn);

                    Transaction tr = (Transaction)conn.CurrentTransaction;

                    LayerTable lt = tr.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;
                    if (lt.Has(layerName))
                    {
                        LayerTableRecord ltr = tr.GetObject(lt[layerName], OpenMode.ForWrite) as LayerTableRecord;
                        UpdateLayerTableRecord(ltr, color, frozen, hidden, locked, off);
                    }
                }
            }
            catch (System.Exception ignEx)
            {
                // ErrorArgs is a member shared across calls, so each error overwrites the details
                // of the one before.
                ErrorArgs.Details = ignEx.StackTrace;
                ErrorArgs.ErrorMessage = "Update Layer by Id: " + ignEx.Message;
                ErrorArgs.Source = ignEx.Source;
                OnErrorOccured(this, ErrorArgs);
            }
            finally
            {
                if (createdConnection)
                {
                    EndNewConnection(conn);
                }
            }
        }

        /// <summary>
        /// Deletes one layer only if the database allows it to be purged.
        /// </summary>
        public void DeleteLayer(string name, IConnectionDal conn)
        {
            bool createdConnection = false;
            try
            {
                using (acCurDoc.LockDocument())
                {
                    createdConnection = StartNewConnection(ref conn);

                    Transaction tr = (Transaction)conn.CurrentTransaction;

                    LayerTable lt = tr.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;

                    if (lt.Has(name))
                    {
                        ObjectIdCollection ids = new ObjectIdCollection();
                        ids.Add(lt[name]);
                        // Purge removes from the collection every id that is still referenced, for
                        // example by entities on the layer. Afterwards the collection holds only
                        // layers that can safely be erased.
                        acCurDb.Purge(ids);
                        if (ids.Count > 0)
                        {
                            LayerTableRecord ltr = tr.GetObject(ids[0], OpenMode.ForWrite) as LayerTableRecord;
                            // Reached only when the layer was still in the collection after Purge.
                            // A layer in use is left in place with no error.
                            ltr.Erase(true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.OnErrorOccured(ex);
            }
            finally
            {
                if (createdConnection)
                {
                    EndNewConnection(conn);
                }
            }
        }

        /// <summary>
        /// Deletes several layers by name in one pass. Names not in the table are skipped, and
        /// layers still referenced are dropped by Purge and kept.
        /// </summary>
        public void DeleteLayer(List<string> names, IConnectionDal conn)
        {
            bool createdConnection = false;
            try
            {
                using (acCurDoc.LockDocument())
                {
                    createdConnection = StartNewConnection(ref conn);

                    Transaction tr = (Transaction)conn.CurrentTransaction;

                    LayerTable lt = tr.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;
                    ObjectIdCollection ids = new ObjectIdCollection();
                    foreach (string ln in names)
                    {
                        if (lt.Has(ln))
                        {
                            ids.Add(lt[ln]);
                        }
                    }
                    if (ids.Count > 0)
                    {
                        // After this call, ids holds only the purgeable layers, which is why the
                        // count is tested again below.
                        acCurDb.Purge(ids);
                    }
                    if (ids.Count > 0)
                    {
                        foreach (ObjectId id in ids)
                        {
                            // Each erase has its own try, so one failing layer is logged and the
                            // rest are still erased.
                            try
                            {
                                LayerTableRecord ltr = tr.GetObject(id, OpenMode.ForWrite) as LayerTableRecord;

                                if (ltr != null)
                                {
                                    ltr.Erase(true);
                                }
                            }
                            catch (System.Exception ex)
                            {
                                Helper.Logger.Log(ex, "Error occurred when trying to delete a layer");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex, "Error occurred when trying to delete layers");
            }
            finally
            {
                if (createdConnection)
                {
                    EndNewConnection(conn);
                }
            }
        }

        /// <summary>
        /// Prompts for a single object and returns its ObjectId, or ObjectId.Null on cancel or an
        /// empty selection. The prompt status is returned as text in every case. SingleOnly ends
        /// the prompt after one selection, and only the first id is used.
        /// </summary>
        protected ObjectId PickObjectFromSelection(string msg, out string status)
        {
            PromptSelectionOptions pso = new PromptSelectionOptions();
            pso.MessageForAdding = msg;
            pso.SingleOnly = true;
            PromptSelectionResult psr = acCurEd.GetSelection(pso);
            status = psr.Status.ToString();
            if (psr.Status != PromptStatus.OK || psr.Value == null || psr.Value.Count == 0)
            {
                return ObjectId.Null;
            }
            return psr.Value.GetObjectIds()[0];
        }

        /// <summary>
        /// Like PickObjectFromSelection but allows many objects. It returns null, not an empty
        /// array, when nothing is selected or the prompt fails.
        /// </summary>
        protected ObjectId[] PickObjectsFromSelection(string msg)
        {
            PromptSelectionOptions pso = new PromptSelectionOptions();
            pso.MessageForAdding = msg;
            PromptSelectionResult psr = acCurEd.GetSelection(pso);
            if (psr.Status != PromptStatus.OK || psr.Value == null || psr.Value.Count == 0)
            {
                return null;
            }
            return psr.Value.GetObjectIds();
        }

        /// <summary>
        /// Lets the user pick a face of a 3D solid. The returned ID wraps the solid's ObjectId and
        /// carries the face's subentity index in NativeObject. The first face found among the
        /// selected solids wins. It returns null on a failed prompt or when no solid face was
        /// picked.
        /// </summary>
        public DrasaVan.DataAccessLayer.Framework.ID SelectSolidFaceFromCommand(string msg, out string status)
        {
            PromptSelectionOptions pso = new PromptSelectionOptions();
            pso.MessageForAdding = msg;
            pso.SinglePickInSpace = true;
            // ForceSubSelections makes picks yield subentities such as faces instead of the whole
            // solid, which GetSubentities below relies on.
            pso.ForceSubSelections = true;
            pso.SingleOnly = true;
            PromptSelectionResult psr = acCurEd.GetSelection(pso);
            status = psr.Status.ToString();
            if (psr.Status != PromptStatus.OK || psr.Value == null || psr.Value.Count == 0)
            {
                return null;
            }
            using (acCurDoc.LockDocument())
            {
                // Nothing is changed in this transaction, so disposing it without Commit leaves
                // the drawing as it was.
                using (Transaction tr = acCurDoc.Database.TransactionManager.StartTransaction())
                {
                    foreach (SelectedObject objSelection in psr.Value)
                    {
                        if (objSelection.ObjectId.ObjectClass.IsDerivedFrom(
                            RXObject.GetClass(typeof(Autodesk.AutoCAD.DatabaseServices.Solid3d))))
                        {
                            Solid3d solid = tr.GetObject(objSelection.ObjectId, OpenMode.ForWrite) as Solid3d;
                            SelectedSubObject[] subObjecs = objSelection.GetSubentities();
                            for (int i = 0; i < subObjecs.Length; i++)
                            {
                                if (subObjecs[i].FullSubentityPath.SubentId.Type == SubentityType.Face)
                                {
                                    SubentityId id = subObjecs[i].FullSubentityPath.SubentId;
                                    ID oid = Wrapper.WrapId(solid.ObjectId);
                                    // The subentity index pointer is stored as a plain Int32, so
                                    // the face is identified by the solid's id together with this
                                    // number.
                                    var nativeObj = ((IntPtr)id.IndexPtr).ToInt32();  // convert pointer to number
                                    oid.NativeObject = nativeObj;
                                    return oid;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Multi-face form of SelectSolidFaceFromCommand: every face subentity of every selected
        /// solid is collected, each wrapped with its solid's id.
        /// </summary>
        public DrasaVan.DataAccessLayer.Framework.ID[] SelectSolidFacesFromCommand(string msg)
        {
            PromptSelectionOptions pso = new PromptSelectionOptions();
            pso.MessageForAdding = msg;
            pso.SinglePickInSpace = true;
            pso.ForceSubSelections = true;
            PromptSelectionResult psr = acCurEd.GetSelection(pso);
            if (psr.Status != PromptStatus.OK || psr.Value == null || psr.Value.Count == 0)
            {
                return null;
            }
            List<DrasaVan.DataAccessLayer.Framework.ID> ids = new List<DrasaVan.DataAccessLayer.Framework.ID>();
            using (acCurDoc.LockDocument())
            {
                using (Transaction tr = acCurDoc.Database.TransactionManager.StartTransaction())
                {
                    foreach (SelectedObject objSelection in psr.Value)
                    {
                        if (objSelection.ObjectId.ObjectClass.IsDerivedFrom(
                            RXObject.GetClass(typeof(Autodesk.AutoCAD.DatabaseServices.Solid3d))))
                        {
                            Solid3d solid = tr.GetObject(objSelection.ObjectId, OpenMode.ForWrite) as Solid3d;
                            SelectedSubObject[] o = objSelection.GetSubentities();
                            for (int i = 0; i < o.Length; i++)
                            {
                                if (o[i].FullSubentityPath.SubentId.Type == SubentityType.Face)
                                {
                                    SubentityId id = o[i].FullSubentityPath.SubentId;
                                    ID oid = Wrapper.WrapId(solid.ObjectId);
                                    var nativeObj = ((IntPtr)id.IndexPtr).ToInt32();
                                    oid.NativeObject = nativeObj;
                                    ids.Add(oid);
                                }
                            }
                        }
                    }
                }
            }
            // An empty array means the prompt succeeded but no solid faces were picked. Null means
            // the prompt itself failed.
            return ids.ToArray();
        }

        /// <summary>
        /// Wraps the single picked object as a framework ID, or returns null when nothing was
        /// picked.
        /// </summary>
        public ID SelectEntityFromCommand(string msg, FilterType filterType, out string status, HashSet<string> exclusionTypes)
        {
            ObjectId id = this.PickObjectFromSelection(msg, out status);
            if (id.IsNull)
            {
                return null;
            }
            return Wrapper.WrapId(id);
        }

        /// <summary>
        /// Wraps all picked objects as IDs and passes on the null from PickObjectsFromSelection
        /// when nothing was selected.
        /// </summary>
        public ID[] SelectEntitiesFromCommand(string msg, FilterType filterType, HashSet<string> exclusionTypes)
        {
            ObjectId[] ids = this.PickObjectsFromSelection(msg);
            if (ids == null)
            {
                return null;
            }
            return Wrapper.WrapId(ids);
        }

        /// <summary>
        /// Builds a Face from a picked polyline: a 3D polyline goes through WrapFace3D with the
        /// open transaction, and a 2D polyline goes through WrapFace. Any other entity, including a
        /// non-curve, gives null even though the status reads OK.
        /// </summary>
        public Face SelectFaceFromCommand(string msg, out string status)
        {
            status = "";
            Face face = null;
            var res = acCurEd.GetEntity(msg);
            status = res.Status.ToString();
            if (res.Status != PromptStatus.OK)
            {
                return null;
            }
            using (acCurDoc.LockDocument())
            {
                using (Transaction tr = acCurDoc.Database.TransactionManager.StartTransaction())
                {
                    var curve = tr.GetObject(res.ObjectId, OpenMode.ForRead) as Curve;
                    // The as Curve cast yields null for non-curves, and null fails both type
                    // tests, so no exception is raised.
                    if (curve is Polyline3d)
                    {
                        face = Wrapper.WrapFace3D((Polyline3d)curve, tr);
                    }
                    else if (curve is Polyline)
                    {
                        face = Wrapper.WrapFace((Polyline)curve);
                    }
                }
            }
            return face;
        }

        /// <summary>
        /// Like SelectFaceFromCommand, but only 2D polylines are accepted. Other entities are
        /// rejected at the prompt with the reject message, and the prompt repeats.
        /// </summary>
        public Face SelectFace2DFromCommand(string msg, out string status)
        {
            status = "";
            Face face = null;
            var peo = new PromptEntityOptions(msg);
            peo.SetRejectMessage("\nMust be a 2D Polyline.");
            // The false argument allows classes derived from Polyline as well as Polyline itself.
            peo.AddAllowedClass(typeof(Polyline), false);
            PromptEntityResult res = acCurEd.GetEntity(peo);
            status = res.Status.ToString();
            if (res.Status == PromptStatus.OK)
            {
                using (acCurDoc.LockDocument())
                {
                    using (Transaction tr = acCurDoc.Database.TransactionManager.StartTransaction())
                    {
                        DBObject obj = tr.GetObject(res.ObjectId, OpenMode.ForRead);
                        if (obj != null)
                        {
                            Polyline pl = obj as Polyline;
                            if (pl != null)
                            {
                                face = Wrapper.WrapFace(pl);
                            }
                        }
                    }
                }
            }
            return face;
        }

        /// <summary>
        /// Returns the picked point in world coordinates, or null when the prompt is cancelled.
        /// </summary>
        public Point3D SelectPoint(string msg)
        {
            Point3D result = null;

            PromptPointResult ppr = acCurEd.GetPoint(msg);

            if (ppr.Status == PromptStatus.OK)
            {
                Point3d pt = ppr.Value;
                Matrix3d ecs = acCurDoc.Editor.CurrentUserCoordinateSystem;

                // GetPoint returns coordinates in the current UCS, and the UCS matrix maps them to
                // world coordinates. For example, with the UCS origin moved to (10,0,0), a pick at
                // UCS (0,0,0) is returned as (10,0,0).
                if (ecs != Matrix3d.Identity)
                    pt = ppr.Value.TransformBy(ecs);

                result = new Point3D(pt.X, pt.Y, pt.Z);
            }
            return result;
        }

        /// <summary>
        /// Collects the positions of the selected point entities. It returns null when the
        /// selection fails, and the list is in selection order. The prompt text is fixed here
        /// rather than taken from msg.
        /// </summary>
        public List<Point3D> SelectPoints(string msg, int numberOfPoints)
        {
            List<Point3D> vals = null;
            // DXF group code 0 is the entity type, so the selection is limited to POINT entities
            // and every id below is a DBPoint.
            TypedValue[] tvs = new TypedValue[1] { new TypedValue(0, "POINT") };

            SelectionFilter filter = new SelectionFilter(tvs);
            PromptSelectionResult res;
            PromptSelectionOptions pso = new PromptSelectionOptions();
            pso.MessageForAdding = "select points";
            res = acCurEd.GetSelection(pso, filter);

            if (res.Status == PromptStatus.OK)
            {
                ObjectId[] ids = res.Value.GetObjectIds();
                vals = new List<Point3D>();
                using (var tr = acCurDb.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId id in ids)
                    {
                        DBPoint p = tr.GetObject(id, OpenMode.ForRead) as DBPoint;
                        vals.Add(new Point3D(p.Position.X, p.Position.Y, p.Position.Z));
                    }
                }
            }
            return vals;
        }

        /// <summary>
        /// Asks for text, lowercased, or an empty string on cancel. With no options it reads free
        /// text. Otherwise it offers the options as keywords.
        /// </summary>
        public string GetUserOptions(string message, string[] options)
        {
            if (options.HasNoElement())
            {
                PromptStringOptions pso = new PromptStringOptions(message);
                PromptResult res = acCurEd.GetString(pso);
                if (res.Status != PromptStatus.OK)
                {
                    return string.Empty;
                }
                return res.StringResult.ToLower();
            }
            PromptKeywordOptions pko = new PromptKeywordOptions(message);
            // Arbitrary input lets the user type text that is not one of the keywords, and that
            // text is returned too.
            pko.AllowArbitraryInput = true;
            foreach (string option in options)
            {
                pko.Keywords.Add(option);
            }
            // The first option is the default, so pressing Enter returns it.
            pko.Keywords.Default = options[0];
            PromptResult r = acCurEd.GetKeywords(pko);
            if (r.Status != PromptStatus.OK)
            {
                return string.Empty;
            }
            return r.StringResult.ToLower();
        }

        /// <summary>
        /// CMDNAMES holds the names of the active commands, with nested or transparent commands
        /// joined by apostrophes. It is empty when no command is running.
        /// </summary>
        public string ActiveCommand()
        {
            return Application.GetSystemVariable("CMDNAMES") as string;
        }

        /// <summary>
        /// Queues each string to run in the current document as if typed. The strings run after the
        /// calling code returns, not during this call. Each string must carry its own terminating
        /// space or newline to execute.
        /// </summary>
        public void SendCommand(params string[] commands)
        {
            foreach (string command in commands)
            {
                acCurDoc.SendStringToExecute(command, true, false, true);
            }
        }

        /// <summary>
        /// Saves the current drawing under a new path in the AC1027 DWG format. Errors are raised
        /// through OnErrorOccured rather than thrown.
        /// </summary>
        public void SaveAs(string fullpath)
        {
            using (acCurDoc.LockDocument())
            {
                try
                {
                    acCurDb.SaveAs(fullpath, DwgVersion.AC1027);
                }
                catch (Exception ex)
                {
                    this.OnErrorOccured(ex);
                }
            }
        }

        /// <summary>
        /// Opens a drawing and returns its Document as an object, or null on failure.
        /// </summary>
        public object Open(string fullpath)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = null;
            try
            {
                // Every open document is closed first, so they are closed even when the following
                // Open fails.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.CloseAll();
                doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Open(fullpath);
            }
            catch (Exception ex)
            {
                this.OnErrorOccured(ex);
                return null;
            }
            return doc;
        }

        /// <summary>
        /// Writes the current drawing's extents into the caller's two Point3D objects, which must
        /// not be null.
        /// </summary>
        public void GetModelExtent(Point3D min, Point3D max)
        {
            using (acCurDoc.LockDocument())
            {
                // UpdateExt recalculates the stored extents first, so the values reflect the
                // drawing's current contents.
                acCurDb.UpdateExt(true);
                min.X = acCurDb.Extmin.X;
                min.Y = acCurDb.Extmin.Y;
                min.Z = acCurDb.Extmin.Z;
                max.X = acCurDb.Extmax.X;
                max.Y = acCurDb.Extmax.Y;
                max.Z = acCurDb.Extmax.Z;
            }
        }

        /// <summary>
        /// Same as GetModelExtent above, but for a drawing file that need not be open. Any failure
        /// of ReadDwgFile reaches the caller, as nothing here catches it.
        /// </summary>
        public void GetModelExtent(string filename, Point3D min, Point3D max)
        {
            // A side database with no document. The file is read shared so it can also be open
            // elsewhere, and no password is given. The database is disposed on leaving, read or not.
            using (Database db = new Database(false, true))
            {
                db.ReadDwgFile(filename, FileShare.ReadWrite, true, String.Empty);
                db.UpdateExt(true);
                min.X = db.Extmin.X;
                min.Y = db.Extmin.Y;
                min.Z = db.Extmin.Z;
                max.X = db.Extmax.X;
                max.Y = db.Extmax.Y;
                max.Z = db.Extmax.Z;
            }
        }

        /// <summary>
        /// Shows AutoCAD's color dialog. On OK it returns a System.Drawing color got from the
        /// chosen color index through AcadHelper.GetColor, with the method and index passed out. On
        /// cancel it returns Color.Empty, index -1 and an empty method.
        /// </summary>
        public Color GetColorByDialogue(out string colorMethod, out int colorIndex)
        {
            colorIndex = -1;
            colorMethod = string.Empty;
            ColorDialog cd = new ColorDialog();
            if (cd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                colorMethod = cd.Color.ColorMethod.ToString();
                colorIndex = cd.Color.ColorIndex;
                // Only the ColorIndex is converted, so a true-color choice is returned by its
                // index value while colorMethod reports how it was chosen.
                return AcadHelper.GetColor(cd.Color.ColorIndex);
            }
            return Color.Empty;
        }
        #endregion

    }
}

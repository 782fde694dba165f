/*
 * Supplies AutoCAD entity operations for the data access layer: turning regions into polylines,
 * finding polyline centroids, colouring entities or single solid faces, testing polylines for
 * self-intersection, finding model-space entities by DXF name, building 3D polylines and regions,
 * collecting tagged polylines with their data, and dragging selections to new positions. Most
 * methods work inside an AutoCAD transaction, either one the caller passes in or one they open
 * under a document lock and commit themselves. Failures are mostly reported through OnErrorOccured
 * rather than thrown, so callers get null, empty or sentinel results. The constructor subscribes
 * to the editor's selection-prompt events, which drive IsPromptedForSelection, and the finalizer
 * detaches them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ACE = Autodesk.AutoCAD.DatabaseServices;
using ACG = Autodesk.AutoCAD.Geometry;
using ACRX = Autodesk.AutoCAD.Runtime;
using ACD = Autodesk.AutoCAD.DatabaseServices;
using ACCOL = Autodesk.AutoCAD.Colors;
using ACW = Autodesk.AutoCAD.Windows;

using DrasaVan.DataAccessLayer;
using static BridaNex.Helper;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.BusinessLayer;
using BrameRo.DataAccessLayer.AcadOverruleDraw;
using System.Runtime.InteropServices;

namespace BrameRo.DataAccessLayer
{
    [Serializable()]
    partial class AcadEntityDal : AcadBaseDal, IEntityDal
    {
        /// <summary>
        /// Sweep options created once per instance in the constructor.
        /// </summary>
        protected ACE.SweepOptions swOp;
        HighlightDrawableOverrule highlightOverrule;
        /// <summary>
        /// Starts true, is set to false when the editor begins a selection prompt and back to true
        /// when that prompt returns, so it is false only while a selection prompt is in progress.
        /// </summary>
        public bool IsPromptedForSelection { get; private set; } = true;
        /// <summary>
        /// Win32 GetInputState reports whether mouse or keyboard messages are waiting in the
        /// calling thread's queue; InputPending wraps it so a missing entry point yields false
        /// instead of an exception.
        /// </summary>
        [DllImport("user32.dll")] private static extern bool GetInputState();
        // Where user32 has no GetInputState (Mono), no pending input is reported.
        private static bool InputPending() { try { return GetInputState(); } catch (EntryPointNotFoundException) { return false; } catch (DllNotFoundException) { return false; } }

        #region Constructor/Distructor

        public AcadEntityDal()
        {
            swOp = new ACD.SweepOptions();

            // One overrule per instance, disposed in the finalizer only if it has not already been
            // disposed.
            highlightOverrule = new HighlightDrawableOverrule(1, 7);

            // Register for the events
            acCurEd.PromptingForSelection += acEditor_PromptingForSelection;
            acCurEd.PromptedForSelection += acEditor_PromptedForSelection;
        }

        /// <summary>
        /// Runs at garbage collection; it disposes the overrule and removes both editor handlers so
        /// the editor no longer calls into this instance.
        /// </summary>
        ~AcadEntityDal()
        {
            // Dispose when we're done
            if (highlightOverrule != null && !highlightOverrule.IsDisposed)
                highlightOverrule.Dispose();

            // acCurEd can be null here, so the handlers are only removed when an editor is still
            // available.
            if (acCurEd != null)
            {
                acCurEd.PromptingForSelection -= acEditor_PromptingForSelection;
                acCurEd.PromptedForSelection -= acEditor_PromptedForSelection;
            }
        }

        /// <summary>
        /// Selection prompt has finished, whatever its status, so the flag returns to true.
        /// </summary>
        private void acEditor_PromptedForSelection(
                            object sender,
                            Autodesk.AutoCAD.EditorInput.PromptSelectionResultEventArgs e)
        {
            IsPromptedForSelection = true;
        }

        /// <summary>
        /// Selection prompt is starting; the flag stays false until the matching
        /// PromptedForSelection event.
        /// </summary>
        private void acEditor_PromptingForSelection(
                            object sender,
                            Autodesk.AutoCAD.EditorInput.PromptSelectionOptionsEventArgs e)
        {
            IsPromptedForSelection = false;
        }
        #endregion Constructor/Distructor

        /// <summary>
        /// Explodes a region and rebuilds its boundary: closed curves go straight into the result,
        /// open curves are chained end to end into lightweight polylines, and nested regions
        /// produced by the explode are converted recursively. The returned collection therefore
        /// mixes closed curves, new polylines and the output of recursive calls; none of them is
        /// added to a database.
        /// </summary>
        private ACE.DBObjectCollection CreatePolyline(ACE.Region reg)
        {
            ACE.DBObjectCollection dbObjectCol = new ACE.DBObjectCollection();
            ACE.DBObjectCollection dbObjectColExploded = new ACE.DBObjectCollection();
            
            reg.Explode(dbObjectColExploded);

            // Vertices are written as 2D coordinates in a plane through the origin with the
            // region's normal, and mapped back to world space once each polyline is complete.
            using (ACG.Plane plane = new ACG.Plane(new ACG.Point3d(0, 0, 0), reg.Normal))
            {
                bool done = false;
                // Each pass collects the remaining closed curves and builds one polyline from the
                // open curves; the loop repeats while open curves remain.
                while (!done && dbObjectColExploded.Count > 0)
                {
                    int countCurve = 0;
                    int countNull = 0;
                    int countClosed = 0;
                    int startIndex = -1;

                    // First scan: closed curves are moved to the result, open curves and non-curve
                    // items are counted, and the index of the first open curve is remembered as
                    // the chain start. The i-- keeps the index on the item that slid into the
                    // removed slot.
                    for (int i = 0; i < dbObjectColExploded.Count; i++)
                    {
                        if (dbObjectColExploded[i] is ACE.Curve curve)
                        {
                            if (curve.Closed)
                            {
                                dbObjectCol.Add(curve);
                                dbObjectColExploded.Remove(curve);
                                i--;
                            }
                            else
                            {
                                countCurve++;
                                if (startIndex == -1)
                                    startIndex = i;
                            }
                        }
                        else
                            countNull++;

                    }
                    if (startIndex >= 0)
                    {
                        ACE.Curve firstEntity = (ACE.Curve)dbObjectColExploded[startIndex];
                        ACE.Polyline polyline = new ACE.Polyline();
                        polyline.SetPropertiesFrom(reg);
                        // First segment is walked from start to end, so its bulge is taken
                        // unreversed and stored on the first vertex; the end vertex gets 0 until a
                        // following arc sets it.
                        polyline.AddVertexAt(polyline.NumberOfVertices, firstEntity.StartPoint.Convert2d(plane), BulgeFromCurve(firstEntity, false), 0, 0);
                        polyline.AddVertexAt(polyline.NumberOfVertices, firstEntity.EndPoint.Convert2d(plane), 0, 0, 0);

                        dbObjectColExploded.Remove(firstEntity);
                        ACG.Point3d nextPt = firstEntity.EndPoint;
                        firstEntity.Dispose();
                        // Starting one above Count lets the loop run once; it stops when a whole
                        // pass removes nothing (no curve touches nextPt) or when only non-curve
                        // items are left.
                        int count = dbObjectColExploded.Count + 1;
                        while (dbObjectColExploded.Count > countNull && dbObjectColExploded.Count < count)
                        {
                            count = dbObjectColExploded.Count;
                            // Only one curve is taken per pass and the loop breaks at once,
                            // because removing from the collection ends this enumeration; the
                            // while loop then scans again from the new end point.
                            foreach (var item in dbObjectColExploded)
                            {
                                if (item is ACE.Curve curve1)
                                {
                                    // A curve continues the chain if either end touches the
                                    // current end; if its end point touches, the curve is walked
                                    // backwards, so its bulge is negated and its start point
                                    // becomes the next vertex.
                                    if (curve1.StartPoint == nextPt
                                        || curve1.EndPoint == nextPt)
                                    {
                                        double bulge = BulgeFromCurve(curve1, curve1.EndPoint == nextPt);

                                        if (bulge != 0)
                                            polyline.SetBulgeAt(polyline.NumberOfVertices - 1, bulge);
                                        if (curve1.StartPoint == nextPt)
                                            nextPt = curve1.EndPoint;
                                        else
                                            nextPt = curve1.StartPoint;

                                        polyline.AddVertexAt(polyline.NumberOfVertices, nextPt.Convert2d(plane), 0, 0, 0);
                                        dbObjectColExploded.Remove(curve1);
                                        curve1.Dispose();
                                        break;
                                    }
                                }
                            }
                        }
                        // Maps the plane coordinates back to world coordinates before the polyline
                        // is added to the result.
                        polyline.TransformBy(ACG.Matrix3d.PlaneToWorld(plane));
                        dbObjectCol.Add(polyline);
                        // Once only non-curve items remain there is nothing left to chain, so the
                        // outer loop ends after the region step below.
                        if (dbObjectColExploded.Count == countNull)
                        {
                            done = true;
                        }
                    }

                    // Non-curve items from the explode that are regions are converted by a
                    // recursive call, and their polylines are added to this result.
                    if (countNull > 0 && dbObjectColExploded.Count > 0)
                    {
                        foreach (var item in dbObjectColExploded)
                        {
                            if (item is ACE.Region reg1)
                            {
                                foreach (var polyline in CreatePolyline(reg1))
                                {
                                    dbObjectCol.Add(polyline);
                                }
                                dbObjectColExploded.Remove(reg1);
                                reg1.Dispose();
                            }
                        }
                    }
                    if (dbObjectColExploded.Count == 0)
                    {
                        done = true;
                    }
                }
            }

            return dbObjectCol;
        }

        /// <summary>
        /// Returns the polyline bulge for an arc, tan(sweep / 4), with a negative sign when the arc
        /// is walked from its end to its start; every other curve type gives 0, a straight segment.
        /// </summary>
        private double BulgeFromCurve(ACE.Curve cv, bool clockwise)
        {
            double bulge = 0;
            if (cv is ACE.Arc arc)
            {
                double startAngle;
                // An arc whose start angle exceeds its end angle crosses angle zero, so a full
                // turn (8·atan(1) = 2π) is taken off the start. Example: start 3π/2, end π/2 gives
                // start −π/2, sweep π, bulge tan(π/4) = 1, a semicircle.
                if (arc.StartAngle > arc.EndAngle)
                    startAngle = arc.StartAngle - (8 * Math.Atan(1));
                else
                    startAngle = arc.StartAngle;
                bulge = Math.Tan((arc.EndAngle - startAngle) / 4);
                if (clockwise)
                    bulge = -bulge;
            }

            return bulge;
        }

        /// <summary>
        /// Centroid comes from a region built on the polyline, extruded by 1 with no taper into a
        /// temporary solid; the solid's mass-property centroid supplies X and Y, and Z comes from
        /// the polyline's first vertex. Returns null when the first created object is not a region.
        /// </summary>
        private Point3D GetPolyLineCentroid(ACE.Polyline poly)
        {
            ACE.DBObjectCollection dbObjColl = new ACE.DBObjectCollection();
            dbObjColl.Add(poly);

            ACE.DBObjectCollection regionsC = new ACE.DBObjectCollection();
            using (ACE.Region reg = ACE.Region.CreateFromCurves(dbObjColl)[0] as ACE.Region)
            {
                if (reg == null)
                    return null;

                ACE.Solid3d s3d = new ACE.Solid3d();
                s3d.Extrude(reg, 1, 0);

                ACG.Point2d pt = new ACG.Point2d((double)s3d.MassProperties.Centroid.X, (double)s3d.MassProperties.Centroid.Y);
                s3d.Dispose();

                return new Point3D(pt.X, pt.Y, poly.GetPoint3dAt(0).Z);
            }
        }

        /// <summary>
        /// Colours an entity through the caller's transaction. For a Solid3d whose ID carries an
        /// int in NativeObject, that int is taken as a face index and only that face is coloured;
        /// otherwise the whole entity is. Any exception is reported and not rethrown.
        /// </summary>
        protected void SetColor(ID id, Color color, ACE.Transaction acTrans)
        {
            try
            {
                // A null ID or one without a session id leaves the drawing unchanged.
                if (ID.IsNull(id)
                    || id.SessionId == null)
                    return;
                if (acTrans.GetObject((ACE.ObjectId)id.SessionId, ACE.OpenMode.ForWrite) is ACE.Entity entity)
                {
                    if (entity is ACE.Solid3d && id.NativeObject is int)
                    {
                        int faceNumber = (int)id.NativeObject;
                        ACE.Solid3d s3d = entity as ACE.Solid3d;

                        ACE.SubentityId seId = new ACE.SubentityId(ACE.SubentityType.Face, new IntPtr(faceNumber));

                        // With Color.Empty the face gets the entity's current colour; otherwise
                        // the System.Drawing colour is converted.
                        ACCOL.Color col = entity.Color;
                        if(color != Color.Empty)
                            col = ACCOL.Color.FromColor(color);
                        s3d.SetSubentityColor(seId, col);
                    }
                    else
                    {
                        // Whole entity: an explicit colour is set from its RGB parts, and
                        // Color.Empty sets colour index 256, AutoCAD's ByLayer.
                        if (color != Color.Empty)
                            entity.Color = ACCOL.Color.FromRgb(color.R, color.G, color.B);
                        else
                            entity.ColorIndex = 256;
                    }
                }
            }
            catch (Exception e)
            {
                OnErrorOccured(e);
            }
        }

        /// <summary>
        /// Works on a clone moved by the negated shift and exploded into segments. Zero-length
        /// segments are dropped, then every pair is intersected; any intersection point other than
        /// a shared end point of neighbouring segments means the polyline crosses itself.
        /// Exceptions are swallowed and give false.
        /// </summary>
        protected bool IsSelfIntersect(ACE.Curve poly, Point3D shift)
        {
            ACE.DBObjectCollection succ = new ACE.DBObjectCollection();
            ACE.Polyline polyline = (ACE.Polyline)poly.Clone();
            ACG.Matrix3d displacement = ACG.Matrix3d.Displacement(new ACG.Vector3d(-shift.X, -shift.Y, -shift.Z));
            polyline.TransformBy(displacement);

            polyline.Explode(succ);
            try
            {
                // Tight tolerances, so only points that practically coincide count as the same end
                // point.
                ACG.Tolerance tol = new ACG.Tolerance(0.0000000000001000, 0.0000000001000);
                for (int i = 0; i < succ.Count; i++)
                {
                    // Degenerate segments are removed first because they would intersect their
                    // neighbours at points that are not true crossings.
                    if (succ[i] is ACE.Curve cv)
                        if (cv.StartPoint.IsEqualTo(cv.EndPoint, tol))
                        {
                            succ[i].Dispose();
                            succ.RemoveAt(i);
                            i--;
                        }
                }

                for (int i = 0; i < succ.Count; i++)
                {
                    for (int j = i + 1; j < succ.Count; j++)
                    {
                        ACE.Curve curve1 = succ[i] as ACE.Curve;
                        ACE.Curve curve2 = succ[j] as ACE.Curve;
                        ACG.Point3dCollection points = new ACG.Point3dCollection();
                        curve1.IntersectWith(curve2, ACE.Intersect.OnBothOperands, points, IntPtr.Zero, IntPtr.Zero);
                        foreach (ACG.Point3d item in points)
                        {
                            // Intersection is allowed only when it lies at an end point of both
                            // curves and the curves are neighbours: j = i + 1, or the wrap-around
                            // pair where (j + 1) % Count == i, i.e. the last and first segment.
                            // Example with 4 segments: pair (0,3) is a neighbour pair, pair (0,2)
                            // is not.
                            if (!((item.IsEqualTo(curve1.StartPoint, tol) || item.IsEqualTo(curve1.EndPoint, tol))
                                && (item.IsEqualTo(curve2.StartPoint, tol) || item.IsEqualTo(curve2.EndPoint, tol)) && ((j == i + 1) || (j + 1) % succ.Count == i)))
                            {
                                // On an early true the segments not yet disposed, from i onward,
                                // are disposed before returning.
                                for (int k = i; k < succ.Count; k++)
                                {
                                    succ[k].Dispose();
                                }
                                return true;
                            }
                        }
                    }
                    // Segment i has been tested against every later segment, so it can be disposed
                    // now.
                    succ[i].Dispose();
                }
            }
            catch (Exception)
            {   }
            finally
            {    
                polyline.Dispose();
            }
            return false;
        }
        
        /// <summary>
        /// Lists model-space object ids whose DXF class name matches the enum name, ignoring case
        /// (LWPOLYLINE matches lightweight polylines). Names are read from ObjectId.ObjectClass, so
        /// entities are not opened. Returns null on error and also when nothing matches, never an
        /// empty list.
        /// </summary>
        protected List<ACE.ObjectId> SelectEntitiesBy(ACADENTITY typeName, ACE.Transaction acTrans)
        {
            List<ACE.ObjectId> results = new List<ACE.ObjectId>();
            try
            {
                using (acCurDoc.LockDocument())
                {
                    if (acTrans.GetObject(
                            acCurDb.BlockTableId, ACE.OpenMode.ForRead) 
                                is ACE.BlockTable acBlkTbl)
                    {
                        ACE.BlockTableRecord btr = (acTrans.GetObject(
                                    acBlkTbl[ACE.BlockTableRecord.ModelSpace],
                                    ACE.OpenMode.ForRead) as ACE.BlockTableRecord);
                        results = btr
                                    .Cast<ACE.ObjectId>()
                                    .Where(id => id.ObjectClass.DxfName.ToUpper()
                                        == typeName.ToString().ToUpper()).ToList().ToList();
                    }
                }
            }
            catch (Exception ex)
            {
                OnErrorOccured(ex);
                results = null;
            }
            if (results == null || results.Count == 0)
                return null;
            return results;
        }

        /// <summary>
        /// Adds a 3D polyline through the given points to model space in its own locked
        /// transaction; null or empty input returns without touching the drawing. Errors are
        /// reported and nothing is committed.
        /// </summary>
        protected void Create3dPolyline(ACG.Point3dCollection vertecies, bool close)
        {
            if (vertecies == null || vertecies.Count == 0)
                return;

            ACE.Polyline3d poly3d = null;
            try
            {
                using (acCurDoc.LockDocument())
                {
                    using (ACE.Transaction tr = acCurDb.TransactionManager.StartTransaction())
                    {
                        ACE.BlockTable acBlkTbl;
                        acBlkTbl = tr.GetObject(acCurDb.BlockTableId, ACE.OpenMode.ForRead, false) as ACE.BlockTable;

                        ACE.BlockTableRecord acBlkTblRec;
                        acBlkTblRec = tr.GetObject(acBlkTbl[ACE.BlockTableRecord.ModelSpace],
                                                        ACE.OpenMode.ForWrite, false) as ACE.BlockTableRecord;
                        // Polyline is appended to model space and registered with the transaction
                        // before its vertices, so each new vertex can then be registered with the
                        // same transaction.
                        poly3d = new ACE.Polyline3d();
                        acBlkTblRec.AppendEntity(poly3d);
                        tr.AddNewlyCreatedDBObject(poly3d, true);

                        for (int i = 0; i < vertecies.Count; i++)
                        {
                            ACE.PolylineVertex3d pt = new ACE.PolylineVertex3d(vertecies[i]);
                            poly3d.AppendVertex(pt);
                            tr.AddNewlyCreatedDBObject(pt, true);
                        }
                        // Closed is set after all vertices exist; passing true joins the last
                        // point back to the first.
                        poly3d.Closed = close;

                        tr.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                OnErrorOccured(ex);
            }
        }

        /// <summary>
        /// Builds a region from a single curve, not added to any database, carrying the curve's
        /// colour and layer. Exceptions go back to the caller.
        /// </summary>
        protected ACE.Region CreateRegion(ACE.Curve poly)
        {
            ACE.Region region = null;
            try
            {
                ACE.DBObjectCollection objectCol = new ACE.DBObjectCollection();
                objectCol.Add(poly);

                ACE.DBObjectCollection regionsC = new ACE.DBObjectCollection();
                region = ACE.Region.CreateFromCurves(objectCol)[0] as ACE.Region;
                region.Color = poly.Color;
                region.Layer = poly.Layer;
            }
            catch (Exception e)
            {
                throw e;
            }
            return region;
        }

        /// <summary>
        /// The source is chosen in this order: a named group, then the given ids, then every
        /// model-space polyline. A missing group is reported and yields an empty result. Only
        /// polylines carrying BRIROLIA xdata whose second value equals the entity type name are
        /// returned.
        /// </summary>
        protected Dictionary<ACE.Polyline, Dictionary<string, object>> GetPolylinesExtDictionary(
            EntityType entityType, List<string> extDictKeys = null, bool selectAll = true, 
            string groupName = "", ACE.ObjectId[] objIds = null)
        {
            Dictionary<ACE.Polyline, Dictionary<string, object>> result = new Dictionary<ACE.Polyline, Dictionary<string, object>>();
            using (acCurDoc.LockDocument())
            {
                using (ACE.Transaction tr = acCurDb.TransactionManager.StartTransaction())
                {
                    List<ACE.ObjectId> objIdCollection = null;
                    // Empty group name means the ids come from objIds, or from a model-space
                    // search for lightweight polylines when no ids are given.
                    if (groupName == string.Empty)
                    {
                        if (objIds == null)
                        {
                            objIdCollection = SelectEntitiesBy(ACADENTITY.LWPOLYLINE, tr);
                        }
                        else
                        {
                            objIdCollection = objIds.ToList();
                        }
                    }
                    else
                    {
                        ACE.Group group = SelectGroupByName(groupName);
                        if (group == null)
                        {
                            // Missing group is reported through the error event; objIdCollection
                            // stays null, so the empty result is returned.
                            ErrorArgs.ErrorMessage = string.Format("{0} group does not exist.", groupName);
                            OnErrorOccured(this, ErrorArgs);
                        }
                        else
                        {
                            objIdCollection = group.GetAllEntityIds().ToList();
                        }
                    }
                    // Also covers SelectEntitiesBy returning null when model space has no
                    // lightweight polylines.
                    if (objIdCollection == null)
                        return result;
                    foreach (ACE.ObjectId objId in objIdCollection)
                    {
                        try
                        {
                            // Null, erased or invalid ids are skipped instead of failing
                            // GetObject.
                            if (objId.IsNull || objId.IsErased || !objId.IsValid)
                                continue;
                            if (tr.GetObject(objId, ACE.OpenMode.ForRead) is ACE.Polyline poly)
                            {
                                using (ACE.ResultBuffer rb = poly.GetXDataForApplication("BRIROLIA"))
                                {
                                    if (rb == null)
                                        continue;
                                    ACE.TypedValue[] tVal = rb.AsArray();
                                    // Index 0 of an xdata buffer holds the registered application
                                    // name, so the type tag is read from index 1 and compared to
                                    // the enum name ignoring case.
                                    if (!string.Equals(tVal[1].Value.ToString(), entityType.ToString(), StringComparison.OrdinalIgnoreCase))
                                    {
                                        tVal = null;
                                        continue;
                                    }
                                    Dictionary<string, object> extendedProperties = new Dictionary<string, object>();
                                    // Each kept polyline maps to its area, its raw xdata array,
                                    // and whatever GetExtensionDictionary adds to the same map for
                                    // the requested keys.
                                    extendedProperties.Add("Area", poly.Area);
                                    extendedProperties.Add(AcadEntityDataKeys.XData, tVal);

                                    GetExtensionDictionary(poly, extDictKeys, tr, extendedProperties);

                                    result.Add(poly, extendedProperties);
                                    tVal = null;
                                    // When selectAll is false only the first matching polyline is
                                    // returned.
                                    if (!selectAll)
                                        return result;
                                }
                            }
                        }
                        catch (Exception )
                        {
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Opens the named layer record for read in the caller's transaction; null when the layer
        /// table cannot be opened or has no such layer.
        /// </summary>
        protected ACE.LayerTableRecord SelectLayer(string layerName, ACE.Transaction acTrans)
        {
            using (acCurDoc.LockDocument())
            {
                if (acTrans.GetObject(acCurDb.LayerTableId, ACE.OpenMode.ForRead, false) is ACE.LayerTable acLyrTbl)
                {
                    if (acLyrTbl.Has(layerName))
                    {
                        return acTrans.GetObject(acLyrTbl[layerName], ACE.OpenMode.ForRead) as ACE.LayerTableRecord;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Interactive move: the user picks a base point, selects objects and drags them, and on
        /// acceptance every selected entity is moved by the vector from the base point to the
        /// picked point. Outputs stay at the double.MinValue sentinel points and null ids whenever
        /// a prompt is cancelled or an error occurs.
        /// </summary>
        protected void DrageEntity(out ACE.ObjectId[] entityIds, out ACG.Point3d fromLocation, out ACG.Point3d toLocation)
        {
            entityIds = null;
            toLocation = new ACG.Point3d(double.MinValue, double.MinValue, double.MinValue);
            fromLocation = new ACG.Point3d(double.MinValue, double.MinValue, double.MinValue);

            ACE.Entity ent = null;

            var ptOptions = new Autodesk.AutoCAD.EditorInput.PromptPointOptions("\nPick the base point");
            Autodesk.AutoCAD.EditorInput.PromptPointResult ptResult = acCurEd.GetPoint(ptOptions);
            if (ptResult.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                return;
            }

            // GetPoint returns user-coordinate values; transforming by the current UCS matrix
            // gives the world point that all displacements are measured from.
            ACG.Point3d fromPointInWCS = ptResult.Value.TransformBy(acCurEd.CurrentUserCoordinateSystem);
            
            try
            {

                using (acCurDoc.LockDocument())
                {
                    using (ACE.Transaction Tx = acCurDb.TransactionManager.StartTransaction())
                    {
                        Autodesk.AutoCAD.EditorInput.PromptSelectionResult pr = acCurEd.GetSelection();

                        if (pr.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                        {
                            ACG.Point3d loc = new ACG.Point3d(double.MinValue, double.MinValue, double.MinValue);
                            
                            // Sampler records each sampled point in loc and returns the
                            // displacement used to preview the selection while dragging.
                            Autodesk.AutoCAD.EditorInput.PromptPointResult ppr = acCurEd.Drag(pr.Value, "\nSelect location: ",
                                (ACG.Point3d pt, ref ACG.Matrix3d dragMat) =>
                                {
                                    loc = pt;
                                    dragMat = ACG.Matrix3d.Displacement(fromPointInWCS.GetVectorTo(pt));
                                    return Autodesk.AutoCAD.EditorInput.SamplerStatus.OK;
                                });

                            if (ppr.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                            {
                                ACG.Matrix3d mat = ACG.Matrix3d.Displacement(fromPointInWCS.GetVectorTo(ppr.Value));
                                toLocation = loc;
                                fromLocation = fromPointInWCS;

                                // Ids are returned in selection order, the same order the entities
                                // are moved in.
                                entityIds = new ACE.ObjectId[pr.Value.Count];
                                for (int f = 0; f < pr.Value.Count; ++f)
                                {
                                    ACE.ObjectId objId = pr.Value[f].ObjectId;
                                    entityIds[f] = objId;
                                    ent = Tx.GetObject(objId, ACE.OpenMode.ForWrite) as ACE.Entity;
                                    ent.TransformBy(mat);
                                }
                            
                                // Commit the changes and dispose of the transaction
                                Tx.Commit();
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Failure resets all outputs to their sentinel values, so a partial result is
                // never returned.
                toLocation = new ACG.Point3d(double.MinValue, double.MinValue, double.MinValue);
                fromLocation = new ACG.Point3d(double.MinValue, double.MinValue, double.MinValue);
                entityIds = null;
                OnErrorOccured(ex);
            }
        }
        
        /// <summary>
        /// Moves one entity, given by its session id, by the vector from objectLocation to a point
        /// the user picks. The drag preview uses the editor's last-created selection (SelectLast),
        /// not the passed entity. Cancelling leaves the entity unchanged because nothing is
        /// committed; errors are reported.
        /// </summary>
        protected void DrageEntity(ID entityId, ACG.Point3d objectLocation)
        {
            try
            {
                using (ACE.Transaction Tx = acCurDb.TransactionManager.StartTransaction())
                {
                    // Entity is opened for write before the drag, so it is held open while the
                    // user picks the location.
                    ACE.Entity ent = Tx.GetObject((ACE.ObjectId)entityId.SessionId, ACE.OpenMode.ForWrite) as ACE.Entity;
                    
                    Autodesk.AutoCAD.EditorInput.PromptSelectionResult pr = acCurEd.SelectLast();
                    
                    if (pr.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                    {
                        Autodesk.AutoCAD.EditorInput.PromptPointResult ppr = acCurEd.Drag(pr.Value, "\nSelect location: ",
                            (ACG.Point3d pt, ref ACG.Matrix3d dragMat) =>
                            {
                                dragMat = ACG.Matrix3d.Displacement(objectLocation.GetVectorTo(pt));
                                return Autodesk.AutoCAD.EditorInput.SamplerStatus.OK;
                            });

                        if (ppr.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                        {
                            ACG.Matrix3d mat = ACG.Matrix3d.Displacement(objectLocation.GetVectorTo(ppr.Value));
                            ent.TransformBy(mat);

                            // Commit the changes and dispose of the transaction
                            Tx.Commit();
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                OnErrorOccured(ex);
            }
        }
    }
}

/*
 * Wraps an open AutoCAD document with helpers for a converter: coordinate shifting for
 * far-from-origin models, a log file beside the drawing, name cleanup, polyline checks, and layer
 * and xdata housekeeping. The constructor captures the document's editor and database, which the
 * instance methods use for prompts, file lookup and registered-app edits. CheckModelLargeCoord
 * reads a sample coordinate from the business layer and, when it counts as large, fills an offset
 * from a ShiftCoord.txt file in the job's Assets folder, creating that file on first use. The Keep
 * methods copy an entity onto a dedicated frozen layer inside a caller's transaction, creating the
 * layer through AddLayer when it is missing. Failures are mostly caught and either logged to
 * solLog.txt or ignored.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using DrasaVan.BusinessLayer;
using DrasaVan.DataAccessLayer.Framework;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Curve = Autodesk.AutoCAD.DatabaseServices.Curve;

namespace Converter
{
    public class AutocadHelper
    {
        public static readonly double AcTolerance = 0.00001;
        /// <summary>
        /// Set the first time GetValidObject cannot read a layer prefix, so its message is written
        /// once per helper instance rather than once per polyline.
        /// </summary>
        public bool err101 = false;

        private readonly Document doc;
        private readonly Editor ed;
        private readonly Database db;
        /// <summary>
        /// Used only to resolve the drawing's full path, which gives the folder for solLog.txt.
        /// </summary>
        private readonly HostApplicationServices hs = HostApplicationServices.Current;

        public AutocadHelper(Document doc)
        {
            this.doc = doc;
            ed = doc.Editor;
            db = doc.Database;
        }

        /// <summary>
        /// Returns a zero offset when the sample coordinate is not large, the shift values when it
        /// is, and null if anything throws; the error goes to solLog.txt.
        /// </summary>
        public Point3D CheckModelLargeCoord()
        {
            Point3D max = null;
            var offset = Point3D.Zero;
            try
            {
                max = new GroupBll().GetModelSampleCoordinate();
                var entityBll = new EntityBll(true);
                if (entityBll.IsPointInLargeCoordinate(max))
                {
                    // CreateShiftCoord writes X, Y and Z into the offset object passed here, and
                    // that same object is returned below.
                    CreateShiftCoord(max, offset, entityBll.DocumentJobFolder);
                }

                return offset;
            }
            catch (System.Exception ex)
            {
                createLogFile(string.Format("CreateShifCoordinate: {0}, {1}, {2}", ex.Message, ex.StackTrace, ex.Source));

                return null;
            }
        }

        /// <summary>
        /// A saved file wins over the current model: once ShiftCoord.txt exists, its first line is
        /// used and max is ignored, so every run for the same job folder shifts by the same amount.
        /// </summary>
        void CreateShiftCoord(Point3D max, Point3D offset, string briroliafolder)
        {
            var assetfolder = briroliafolder + "\\Assets";
            var coordfile = assetfolder + "\\ShiftCoord.txt";

            if (File.Exists(coordfile))
            {
                var coordstring = File.ReadAllLines(coordfile);
                // With an empty file the offset is left as the caller passed it and only a log
                // line is written.
                if (coordstring.Length == 0)
                {
                    createLogFile("No shift coordinate is available. Please recreate the FBX files");
                    return;
                }

                // The line is expected as "x,y,z" with invariant-culture decimals, the same format
                // written below, for example "1250300.5,480200.25,0".
                var txt = coordstring[0].Split(',');
                offset.X = Convert.ToDouble(txt[0], CultureInfo.InvariantCulture);
                offset.Y = Convert.ToDouble(txt[1], CultureInfo.InvariantCulture);
                offset.Z = Convert.ToDouble(txt[2], CultureInfo.InvariantCulture);
            }
            else
            {
                // Makes sure the Assets folder exists before the file is created in it.
                Directory.CreateDirectory(assetfolder);

                offset.X = max.X;
                offset.Y = max.Y;
                offset.Z = max.Z;

                var correctedOffSetFile = File.CreateText(coordfile);
                correctedOffSetFile.Write(string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", offset.X, offset.Y, offset.Z));
                correctedOffSetFile.Close();

            }
        }

        /// <summary>
        /// Appends to solLog.txt in the drawing's folder: the text up to and including the last
        /// backslash of the resolved path is the folder, so C:\jobs\a.dwg logs to
        /// C:\jobs\solLog.txt.
        /// </summary>
        public void createLogFile(string log)
        {
            var dwgfullpath = hs.FindFile(doc.Name, db, FindFileHint.Default);
            var lastindx = dwgfullpath.LastIndexOf('\\');
            var logstreamwrite = new StreamWriter(dwgfullpath.Substring(0, lastindx + 1) + "solLog.txt", true);
            logstreamwrite.WriteLine(log);
            logstreamwrite.Close();
        }

        /// <summary>
        /// Opens the same file without append, so the earlier contents are replaced by a single LOG
        /// header.
        /// </summary>
        public void clearLogFile()
        {
            var dwgfullpath = hs.FindFile(doc.Name, db, FindFileHint.Default);
            var lastindx = dwgfullpath.LastIndexOf('\\');
            var logstreamwrite = new StreamWriter(dwgfullpath.Substring(0, lastindx + 1) + "solLog.txt");
            logstreamwrite.WriteLine("\nLOG\n");
            logstreamwrite.Close();
        }

        /// <summary>
        /// Every occurrence of any of the 13 listed characters becomes a hyphen; for example, the
        /// apostrophe in room's gives room-s. The string is rebuilt by Replace on each match, while
        /// the loop keeps walking the updated text.
        /// </summary>
        public string ReplaceInvChars(string myText)
        {
            char[] blackchar = { (char)60, (char)62, (char)94, (char)34, (char)58, (char)63, (char)42, (char)124, (char)59, (char)61, (char)44, (char)47, Convert.ToChar("'") };
            for (var k = 0; k < myText.Length; k++)
            {
                var charchecker = myText[k];
                for (var h = 0; h < 13; h++)
                {
                    if (charchecker == blackchar[h])
                    {
                        myText = myText.Replace(charchecker, '-');
                    }
                }
            }
            return myText;
        }

        /// <summary>
        /// Explodes the polyline into its segments and tests each pair for intersections without
        /// extending them.
        /// </summary>
        public bool IsSelfInteresct(Polyline poly)
        {
            var segments = new DBObjectCollection();
            poly.Explode(segments);
            var insersected = false;

            for (var i = 0; i < segments.Count; i++)
            {
                for (var j = i + 1; j < segments.Count; j++)
                {
                    var firstcurve = segments[i] as Curve;
                    var secondcurve = segments[j] as Curve;
                    var point3Ds = new Point3dCollection();
                    firstcurve.IntersectWith(secondcurve, Intersect.ExtendNone, point3Ds, IntPtr.Zero, IntPtr.Zero);

                    foreach (Point3d pt in point3Ds)
                    {
                        // A point that is an endpoint of both segments is where they are joined,
                        // so it is skipped; this also covers the first and last segment of a
                        // closed outline.
                        if ((pt == firstcurve.StartPoint || pt == firstcurve.EndPoint) &&
                            (pt == secondcurve.StartPoint || pt == secondcurve.EndPoint))
                            continue;

                        // Only pairs that are not consecutive in the exploded order count. In a
                        // bowtie, segments 0 and 2 cross mid-span and give true, while neighbours
                        // 0 and 1 are never counted even when they overlap.
                        if (j != (i + 1))
                        {
                            insersected = true;
                        }
                    }
                    point3Ds.Dispose();
                }
                segments[i].Dispose();
            }
            return insersected;
        }

        /// <summary>
        /// Creates the layer with the given ACI colour only when the name is not already in the
        /// table; existing layers keep their colour. The caller's transaction owns the new record
        /// and must be committed for it to persist.
        /// </summary>
        public void AddLayer(Database db, Transaction tr, string sLayerName, short color)
        {
            var lt = tr.GetObject(db.LayerTableId, OpenMode.ForWrite, true, true) as LayerTable;
            if (!lt.Has(sLayerName))
            {
                using (var ltr = new LayerTableRecord())
                {
                    ltr.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByAci, color);
                    ltr.Name = sLayerName;
                    lt.UpgradeOpen();
                    lt.Add(ltr);
                    tr.AddNewlyCreatedDBObject(ltr, true);
                }
            }
            lt.Dispose();
        }

        /// <summary>
        /// ObjType filters by DXF code 0, the entity type name. The result is null when the user
        /// cancels, the prompt fails, or it throws.
        /// </summary>
        public ObjectId[] ObjectsSelection(string prompt, string ObjType)
        {
            PromptSelectionResult result;
            try
            {
                var tvs = new[] { new TypedValue(0, ObjType) };
                var selectionFilter = new SelectionFilter(tvs);
                var acSsPrompt = new PromptSelectionOptions { MessageForAdding = prompt };
                result = ed.GetSelection(acSsPrompt, selectionFilter);
                if (result.Status != PromptStatus.OK)
                    return null;
            }
            catch (System.Exception)
            {
                return null;
            }
            return result.Value.GetObjectIds();

        }

        /// <summary>
        /// Reads the current xdata for the application into rbf. It then clears that xdata by
        /// assigning a buffer holding only the 1001 application name. Nothing is changed when the
        /// polyline has none.
        /// </summary>
        public void RemoveXdata(ResultBuffer rbf, Polyline poly, string objData)
        {
            rbf = poly.GetXDataForApplication(objData);
            if (rbf != null)
            {
                try
                {
                    poly.XData = new ResultBuffer(new TypedValue(1001, objData));
                    rbf.Dispose();
                }
                catch (System.Exception)
                {
                }
            }
        }

        /// <summary>
        /// Adds a clone of the polyline to btr on the frozen solRooms layer, leaving the original
        /// where it is. The layer is created with the given colour only if missing and is frozen on
        /// every call.
        /// </summary>
        public void KeepSolRoom(Polyline poly, Database db, Transaction tr, BlockTableRecord btr, string prefix, short color)
        {
            string layername;
            var newPoly = poly.Clone() as Polyline;
            layername = "solRooms";

            var lt = tr.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
            LayerTableRecord LayerRecord = null;
            if (lt.Has(layername))
            {
                newPoly.Layer = layername;
                LayerRecord = tr.GetObject(lt[layername], OpenMode.ForWrite) as LayerTableRecord;
                LayerRecord.IsFrozen = true;
            }
            // The first branch does not create the layer, so this test is still true only when the
            // layer was missing. After AddLayer, the same table resolves the new name.
            if (!lt.Has(layername))
            {
                AddLayer(db, tr, layername, color);
                newPoly.Layer = layername;
                LayerRecord = tr.GetObject(lt[layername], OpenMode.ForWrite) as LayerTableRecord;
                LayerRecord.IsFrozen = true;
            }
            btr.AppendEntity(newPoly);
            tr.AddNewlyCreatedDBObject(newPoly, true);
            newPoly.Dispose();
            LayerRecord.Dispose();
            lt.Dispose();
        }

        /// <summary>
        /// Same steps as KeepSolRoom, but the copy goes to the frozen solWindows layer.
        /// </summary>
        public void KeepSolWindow(Polyline poly, Database db, Transaction tr, BlockTableRecord btr, string prefix, short color)
        {
            string layername;
            var newPoly = poly.Clone() as Polyline;
            layername = "solWindows";

            var lt = tr.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
            LayerTableRecord LayerRecord = null;
            if (lt.Has(layername))
            {
                newPoly.Layer = layername;
                LayerRecord = tr.GetObject(lt[layername], OpenMode.ForWrite) as LayerTableRecord;
                LayerRecord.IsFrozen = true;
            }
            if (!lt.Has(layername))
            {
                AddLayer(db, tr, layername, color);
                newPoly.Layer = layername;
                LayerRecord = tr.GetObject(lt[layername], OpenMode.ForWrite) as LayerTableRecord;
                LayerRecord.IsFrozen = true;
            }
            btr.AppendEntity(newPoly);
            tr.AddNewlyCreatedDBObject(newPoly, true);
            newPoly.Dispose();
            LayerRecord.Dispose();
            lt.Dispose();
        }

        /// <summary>
        /// Copies the text onto the frozen solLabels layer; a missing layer is created with colour
        /// index 7.
        /// </summary>
        public void KeepSolLabel(DBText label, Database db, Transaction tr, BlockTableRecord btr, string prefix)
        {
            string layername;
            var newLabel = label.Clone() as DBText;
            layername = "solLabels";

            var lt = tr.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
            LayerTableRecord LayerRecord = null;
            if (lt.Has(layername))
            {
                newLabel.Layer = layername;
                LayerRecord = tr.GetObject(lt[layername], OpenMode.ForWrite) as LayerTableRecord;
                LayerRecord.IsFrozen = true;
            }
            if (!lt.Has(layername))
            {
                AddLayer(db, tr, layername, 7);
                newLabel.Layer = layername;
                LayerRecord = tr.GetObject(lt[layername], OpenMode.ForWrite) as LayerTableRecord;
                LayerRecord.IsFrozen = true;
            }
            btr.AppendEntity(newLabel);
            tr.AddNewlyCreatedDBObject(newLabel, true);
            newLabel.Dispose();
            LayerRecord.Dispose();
            lt.Dispose();
        }

        /// <summary>
        /// Copies the point onto the frozen solCalcPoint layer; a missing layer is created with
        /// colour index 7.
        /// </summary>
        public void KeepSolCalcPoint(DBPoint point, Database db, Transaction tr, BlockTableRecord btr, string prefix)
        {
            string layername;
            var newPoint = point.Clone() as DBPoint;
            layername = "solCalcPoint";

            var lt = tr.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
            LayerTableRecord LayerRecord = null;
            if (lt.Has(layername))
            {
                newPoint.Layer = layername;
                LayerRecord = tr.GetObject(lt[layername], OpenMode.ForWrite) as LayerTableRecord;
                LayerRecord.IsFrozen = true;
            }
            if (!lt.Has(layername))
            {
                AddLayer(db, tr, layername, 7);
                newPoint.Layer = layername;
                LayerRecord = tr.GetObject(lt[layername], OpenMode.ForWrite) as LayerTableRecord;
                LayerRecord.IsFrozen = true;
            }
            btr.AppendEntity(newPoint);
            tr.AddNewlyCreatedDBObject(newPoint, true);
            newPoint.Dispose();
            LayerRecord.Dispose();
            lt.Dispose();
        }

        /// <summary>
        /// Returns the middle of the bounding box, not an area centroid: extents from (0,0,0) to
        /// (10,4,0) give (5,2,0), even for an L-shaped outline.
        /// </summary>
        public Point3d GetCentreOfPolyline(Polyline poly)
        {
            var extents = poly.GeometricExtents;
            var maxpoint = extents.MaxPoint;
            var minpoint = extents.MinPoint;
            var x = (maxpoint.X + minpoint.X) / 2.0;
            var y = (maxpoint.Y + minpoint.Y) / 2.0;
            var z = (maxpoint.Z + minpoint.Z) / 2.0;
            return new Point3d(x, y, z);
        }

        /// <summary>
        /// Registers the name in its own transaction so xdata can be attached under it. The commit
        /// only happens when a record is added; errors are swallowed, so a failure leaves the name
        /// unregistered without notice.
        /// </summary>
        public void AddRegAppTableRecord(string regAppName)
        {
            try
            {
                using (var trans = db.TransactionManager.StartTransaction())
                {
                    var rat = (RegAppTable)trans.GetObject(db.RegAppTableId, OpenMode.ForRead, false);
                    if (!rat.Has(regAppName))
                    {
                        rat.UpgradeOpen();
                        var ratr = new RegAppTableRecord();
                        ratr.Name = regAppName;
                        rat.Add(ratr);
                        trans.AddNewlyCreatedDBObject(ratr, true);
                        trans.Commit();
                        ratr.Dispose();
                    }
                    rat.Dispose();
                }
            }
            catch (System.AccessViolationException)
            {
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Valid only when the first indx characters of the layer name, in upper case, equal
        /// isObject, the area is non-zero, and the first xdata value is not "BRIROLIA". The incoming
        /// polyObject value is overwritten.
        /// </summary>
        public bool GetValidObject(Polyline poly, Transaction tr, string polyObject, string isObject, int indx)
        {
            var xdataId = "";
            var strErr = "";
            var isValid = false;

            try
            {
                // When the polyline has no xdata this throws, and xdataId stays empty, which still
                // passes the check below.
                xdataId = (string)poly.XData.AsArray()[0].Value;
            }
            catch (System.Exception) { } //too much messages

            try
            {
                // For layer ROOM-01 and indx 4 this gives ROOM. A layer name shorter than indx
                // throws.
                polyObject = poly.Layer.Substring(0, indx).ToUpper();
            }
            catch (System.Exception)
            {
                // Only the first failure sets polyObject to empty; on later failures it keeps the
                // value the caller passed in.
                if (err101 == false)
                {
                    strErr = "\nResolved error with identifiying objects. No need to worry" + "\n";
                    ed.WriteMessage(strErr);
                    createLogFile(strErr);
                    polyObject = "";
                    err101 = true;
                }
            }

            if (polyObject == isObject && poly.Area != 0 && xdataId.ToUpper().Trim() != "BRIROLIA")
            {
                isValid = true;
            }
            return isValid;
        }

        public static string GetSolWindowFolder()
        {
            // The folder is the config folder with Model Lists appended.
            return Path.Combine(BridaNex.Helper.GetConfigFolder(), "Model Lists");
        }

        /// <summary>
        /// Works on the active document, not on this helper's document. Purge narrows the list to
        /// layers nothing references, and only those are erased.
        /// </summary>
        public static void PurgeLayers()
        {
            var db = Application.DocumentManager.MdiActiveDocument.Database;

            using (var trans = db.TransactionManager.StartTransaction())
            {
                var lt = trans.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
                var ids = new ObjectIdCollection();

                foreach (ObjectId id in lt)
                {
                    ids.Add(id);
                }

                db.Purge(ids);

                foreach (ObjectId id in ids)
                {
                    var idToDelete = trans.GetObject(id, OpenMode.ForWrite);
                    idToDelete.Erase();
                }

                trans.Commit();
            }
        }

        /// <summary>
        /// Any failure is ignored, including a layer name not found in the table. Opening the
        /// record for write needs an active transaction from the caller.
        /// </summary>
        public void FreezeLayer(string layerName, Database acCurDb, Transaction acTrans)
        {
            try
            {
                var acLyrTbl = acTrans.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;
                var acLyrTblRec = acTrans.GetObject(acLyrTbl[layerName], OpenMode.ForWrite) as LayerTableRecord;

                if (acLyrTblRec.IsFrozen == false)
                {
                    acLyrTblRec.IsFrozen = true;
                }
                acLyrTblRec.Dispose();
                acLyrTbl.Dispose();
            }
            catch (System.Exception) { }
        }

        /// <summary>
        /// Mirror of FreezeLayer, with the same silent handling of missing layers and other errors.
        /// </summary>
        public void ThawLayer(string layerName, Database acCurDb, Transaction acTrans)
        {
            try
            {
                var acLyrTbl = acTrans.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;
                var acLyrTblRec = acTrans.GetObject(acLyrTbl[layerName], OpenMode.ForWrite) as LayerTableRecord;

                if (acLyrTblRec.IsFrozen == true)
                {
                    acLyrTblRec.IsFrozen = false;
                }
                acLyrTblRec.Dispose();
                acLyrTbl.Dispose();
            }
            catch (System.Exception) { }
        }
    }
}

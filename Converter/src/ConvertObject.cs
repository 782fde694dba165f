using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using BrameRo.DataAccessLayer.AcadWrapper;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.BusinessLayer;
using Autodesk.AutoCAD.ApplicationServices;
using ProgressMeter = Autodesk.AutoCAD.Runtime.ProgressMeter;
using Face = DrasaVan.DataAccessLayer.Framework.Face;

namespace Converter
{
    /// <summary>
    /// This class handles the copying of each object
    /// </summary>
    public class ConvertObject 
    {
        #region Declarations
        // AutoCAD objects declaration
        protected Autodesk.AutoCAD.ApplicationServices.Document doc;
        protected Editor ed;
        protected Database db;
        protected HostApplicationServices hs = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.Current;

        protected AutocadHelper helper;    // helper class

        // Lists containing object ids
        protected static List<ObjectId> labelIds = new List<ObjectId>();
        protected static List<ObjectId> roomUseIds = new List<ObjectId>();      // for roomtype label
        protected static List<ObjectId> propertTypeeIds = new List<ObjectId>(); // for property type label
        protected static List<ObjectId> blkIds = new List<ObjectId>();
        private static List<ObjectId> addressIds = new List<ObjectId>();
        private static List<ObjectId> possibleBpoly = new List<ObjectId>();     // list of matching building polyline during above ground attribute search
        private static List<string> possibleBid = new List<string>();           // list of matching building polyline for above ground attribute search
        private static List<ObjectId> buildPline = new List<ObjectId>();
        private static List<string> buildIds = new List<string>();          // storing building ids
        private List<string> sortedAddress = new List<string>();      //  storing building ids after sorting
        private static List<ObjectId> pointIds = new List<ObjectId>();      // store calculation position or it could be any point
        
        // flag to check object is copied
        protected bool err101;
        protected bool err102;
        protected bool err103;
        protected bool err105;
        protected bool err106;
        protected string filePath;

        // Wrap
        protected BrameRo.DataAccessLayer.AcadWrapper.WrapEntity wrapper;
        protected Autodesk.AutoCAD.DatabaseServices.DBText label;
        protected Autodesk.AutoCAD.Geometry.Point3d labPoint;
        protected bool copyL = false;      // label available or not
        protected string buildId;
        protected string bldAddress;
        
        // layer colour
        protected short color = 0;

        // BuildId and address
        private string[] bList;
        private ObjectId[] objIds;
        private string[] addresses;

        // flag for copy point and 3d polyline
        protected bool copyPt = false;
        protected bool copyPLW = false;
        protected bool copyBLK = false;
        public bool foundAddress = false;
        bool isManualSelection = false;
        public Point3D shiftcoord;
        protected DrasaVan.BusinessLayer.EntityBll entBll = new DrasaVan.BusinessLayer.EntityBll(true);
        #endregion

        #region Constructor, Finaliser and Initialiser
        /// <summary>
        /// Constructor, initialise AutoCAD objects 
        /// </summary>
        public ConvertObject()
        {
            color = 0;
            isManualSelection = false;
            doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            ed = doc.Editor;
            db = doc.Database;
            wrapper = new WrapEntity(db);
            helper = new AutocadHelper(doc);
            wrapper = new WrapEntity(db);        
        }       

        /// <summary>
        /// Finaliser
        /// </summary>
        ~ConvertObject()
        {
            //Memory leak otherwise
            if (db != null)
                db.Dispose();
        }

        /// <summary>
        /// Initialse the Converter in every run
        /// </summary>
        public void InitialiseConverter()
        {
            helper.clearLogFile();
            copyBLK = false;
            copyL = false;
            copyPt = false;
            copyPLW = false;
            isManualSelection = false;
        }

        #region Selection

        /// <summary>
        /// Open a selection dialog box for selecting objects
        /// </summary>
        /// <returns></returns>
        public string ManualSelection()
        {
            string result = "ok";

            isManualSelection = true;
            ThawLayer();
            helper.clearLogFile();
            PromptSelectionResult per = null;
            try
            {
                PromptSelectionOptions pso = new PromptSelectionOptions();
                //Prompt message
                pso.MessageForAdding = "\nPlease select section to convert:\n";
                per = ed.GetSelection(pso);
                if (per.Status != PromptStatus.OK)
                {
                    result = "not ok";
                }
            }
            catch (Exception)
            {
                result = "not ok";
            }

            //if you selection button is not cancel, the Autocad will invoke to get the ids
            //This section is getting Ids of all selections done by user
            if (result == "ok")
            {
                SelectionSet set = per.Value;
                objIds = new ObjectId[set.Count];
                objIds = set.GetObjectIds();
            }
            return result;
        }

        /// <summary>
        /// for selecting address polyline object ids and creating a list
        /// </summary>
        public void SelectAddresses()
        {
            //This section is for Track
            string printActivity = "";
            string objName = "LWPOLYLINE";

            addressIds.Clear();
            GetObjects(objName);
            if (objIds != null)
            {
                ProgressMeter pm = new ProgressMeter();
                pm.Start("copying address");
                pm.SetLimit(objIds.Length);

                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    for (int count = 0; count < objIds.Length; count++)
                    {
                        pm.MeterProgress();
                        Polyline poly;

                        try
                        {
                            poly = tr.GetObject(objIds[count], OpenMode.ForRead) as Polyline;
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                        //then check to see if it is Polyline
                        if (poly != null)
                        {
                            //before reading the layer name(as below), we need to check layer is 7 char as 'address' 
                            try
                            {
                                // Substring(0, 7) throws on a layer name shorter than seven
                                // characters, and the empty catch treats that layer as a
                                // non-address polyline instead of stopping the loop.
                                if ((poly.Layer.Substring(0, 7).ToUpper() == "ADDRESS"))
                                {
                                    addressIds.Add(poly.ObjectId);
                                }
                                // copyPLW is set for every polyline whose layer name is at least
                                // seven characters long, whether or not it matched "ADDRESS".
                                copyPLW = true;
                            }
                            catch (Exception)
                            {

                            }
                            poly.Dispose();
                        }
                    }
                }

                //This section is for Track
                ed.WriteMessage("\nCopied {0} Addresses\n", addressIds.Count);
                printActivity = "\nCopied addresses\n";
                helper.createLogFile(printActivity);
                pm.Stop();
            }
        }

        /// <summary>
        /// for selecting layer that contains address or room label and creating a list
        /// </summary>
        public void SelectLabels()
        {
            string objName = "TEXT";
            string printActivity = "";
            labelIds.Clear();
            roomUseIds.Clear();
            propertTypeeIds.Clear();
            GetObjects(objName);
            if (objIds != null)
            {
                ProgressMeter pm = new ProgressMeter();
                pm.Start("copying labels");
                pm.SetLimit(objIds.Length);

                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    for (int count = 0; count < objIds.Length; count++)
                    {
                        pm.MeterProgress();

                        try
                        {
                            DBText txt = (DBText)tr.GetObject(objIds[count], OpenMode.ForRead);
                            if (txt == null)
                            {
                                continue;
                            }
                            else
                            {
                                //if label layer starts with these preword then will be added as address label
                                if (txt.Layer.Substring(0, 6).ToUpper() == "LABEL$" || txt.Layer.Substring(0, 7).ToUpper() == "ADDRESS")
                                {
                                    labelIds.Add(txt.ObjectId);
                                    copyL = true;
                                }
                                //if label layer starts with these preword then will be added as roomuse label
                                if (txt.Layer.Substring(0, 8).ToUpper() == "ROOMUSE$") 
                                {
                                    roomUseIds.Add(txt.ObjectId);
                                }
                                //if label layer starts with these preword then will be added as propert type label
                                if (txt.Layer.Substring(0, 13).ToUpper() == "PROPERTYTYPE$") 
                                {
                                    propertTypeeIds.Add(txt.ObjectId);
                                }
                                // Dispose is reached only when all four prefix tests complete
                                // without throwing. That needs a layer name of at least thirteen
                                // characters.
                                txt.Dispose();
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                //This section is for Track
                ed.WriteMessage("\nCopied {0} labels\n", labelIds.Count);
                printActivity = "\nCopied labels\n";
                helper.createLogFile(printActivity);
                pm.Stop();
            }
        }

        /// <summary>
        /// for selecting layer that contains point and creating a list
        /// </summary>
        public void SelectPoints()
        {
            string objName = "POINT";
            string printActivity = "";
            pointIds.Clear();

            try
            {
                if (objIds != null)
                {
                    // In manual selection mode objIds still holds the user's selection, so points
                    // are taken from that set and are not picked up from the whole drawing.
                    if (!isManualSelection)
                    {
                        GetObjects(objName);
                    }
                    ProgressMeter pm = new ProgressMeter();
                    pm.Start("copying points");
                    pm.SetLimit(objIds.Length);

                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        for (int count = 0; count < objIds.Length; count++)
                        {
                            pm.MeterProgress();
                            DBPoint point;
                            try
                            {
                                // The hard cast throws for any selected object that is not a
                                // DBPoint, and the object is skipped. In manual mode this filters
                                // the mixed selection down to points only.
                                point = (DBPoint)tr.GetObject(objIds[count], OpenMode.ForRead);
                            }
                            catch (Exception)
                            {
                                continue;
                            }
                            if (point != null)
                            {
                                pointIds.Add(point.ObjectId);
                                copyPt = true;
                                point.Dispose();
                            }
                        }
                    }

                    //This section is for Track
                    ed.WriteMessage("\nCopied {0} points\n", pointIds.Count);
                    printActivity = "\nCopied points\n";
                    helper.createLogFile(printActivity);      
                    pm.Stop();
                }
            }
            catch (Exception)
            {
                printActivity = "\nModel has no calculation points\n";
                helper.createLogFile(printActivity);
                ed.WriteMessage(printActivity);
            }
            
        }

        /// <summary>
        /// for selecting layer that contains window information and creating a list
        /// </summary>
        public void SelectBlocks()
        {
            string objName = "INSERT";
            string printActivity = "";
            blkIds.Clear();

            try
            {
                // In manual mode the user's mixed selection is scanned, so the "as BlockReference"
                // cast below filters out objects that are not blocks.
                if (!isManualSelection)
                {
                    GetObjects(objName);
                }
                if (objIds != null)
                {
                    ProgressMeter pm = new ProgressMeter();
                    pm.Start("copying blocks");
                    pm.SetLimit(objIds.Length);

                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        BlockTable bt = tr.GetObject(doc.Database.BlockTableId, OpenMode.ForRead) as BlockTable;

                        BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace],
                                                              OpenMode.ForWrite) as BlockTableRecord;
                        BlockReference br = null;
                        for (int count = 0; count < objIds.Length; count++)
                        {
                            pm.MeterProgress();

                            if (!objIds[count].IsNull && !objIds[count].IsErased && objIds[count].IsValid)
                            {
                                // The reference is opened for write because it is erased below
                                // once its 3D polylines have been copied into model space; the fourth
                                // argument opens it even on a locked layer (as xrefs often are), which
                                // would otherwise throw and drop every block of the run.
                                br = tr.GetObject(objIds[count], OpenMode.ForWrite, false, true) as BlockReference;
                                try
                                {
                                    //checking validation of block reference and starting text of its layer is window
                                    if (br == null || br.Layer.ToLower().Trim().Substring(0, 7) != "window$")
                                        continue;
                                }
                                catch (Exception)
                                {
                                    continue;
                                }

                                // The fourth argument opens the block definition even if its layer
                                // is locked. The third argument includes erased entries in that
                                // open.
                                foreach (ObjectId id in (BlockTableRecord)tr.GetObject(br.BlockTableRecord,
                                    OpenMode.ForWrite, true, true))
                                {
                                    Polyline3d poly = tr.GetObject(id, OpenMode.ForRead) as Polyline3d;
                                    if (poly != null)
                                    {
                                        Polyline3d polyClone = poly.Clone() as Polyline3d;
                                        // Applying BlockTransform moves the copy from
                                        // block-definition coordinates to the insertion's world
                                        // position, scale and rotation.
                                        polyClone.TransformBy(br.BlockTransform);
                                        // A mirrored insert (a negative scale) runs the outline the other way round,
                                        // which would turn the window to face the other side: it is run back.
                                        if (br.ScaleFactors.X * br.ScaleFactors.Y * br.ScaleFactors.Z < 0)
                                            polyClone.ReverseCurve();
                                        // The reference's XData and layer carry over to each copy.
                                        // Later lookups read the window attributes from the 3D
                                        // polyline and no longer from the erased block.
                                        polyClone.XData = br.XData;
                                        //Assigning block layer to new 3d polyline, for lookup values and positioning
                                        polyClone.Layer = br.Layer;
                                        btr.AppendEntity(polyClone);
                                        tr.AddNewlyCreatedDBObject(polyClone, true);
                                        blkIds.Add(polyClone.ObjectId);
                                        // The reference is erased once, on the first 3D polyline
                                        // found, but the loop continues, so every Polyline3d in the
                                        // definition is still cloned.
                                        if (!br.IsErased)
                                        {
                                            br.Erase();
                                            br.Dispose();
                                        }
                                        copyBLK = true;

                                        polyClone.Dispose();
                                    }
                                }

                                br.Dispose();
                            }
                        }

                        //This section is for Track
                        ed.WriteMessage("\nCopied {0} 3D polylines", blkIds.Count);
                        printActivity = "\nCopied 3D polylines\n";
                        helper.createLogFile(printActivity);

                        // Commit is the only point where the clones and the erasures are saved.
                        // Any exception before it discards all the block conversions for this run.
                        tr.Commit();
                        pm.Stop();
                    }
                }
            }
            catch (Exception)
            {
                printActivity = "\nModel has no block reference\n";
                helper.createLogFile(printActivity);
                ed.WriteMessage(printActivity);
            }

            
            
        }

        /// <summary>
        /// for selecting above ground attributes stored in polyline
        /// </summary>
        /// <param name="filter">for selecting layer </param>
        /// <param name="indx"> number of character in the layer name</param>
        /// <param name="specificObjectid"> an empty list </param>
        protected void SelectSpecificObject(string filter, int indx, List<ObjectId> specificObjectid)
        {
            string objName = "LWPOLYLINE";
            string printActivity = "";
            // The caller's list is emptied first, so it holds only this run's matches.
            specificObjectid.Clear();

            if (!isManualSelection)
            {
                GetObjects(objName);
            }
            if (objIds != null)
            {
                ProgressMeter pm = new ProgressMeter();
                pm.Start("copying " + filter);
                pm.SetLimit(objIds.Length);

                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    for (int count = 0; count < objIds.Length; count++)
                    {
                        pm.MeterProgress();
                        Polyline poly;
                        try
                        {
                            poly = tr.GetObject(objIds[count], OpenMode.ForRead) as Polyline;
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                        if (poly != null)
                        {
                            //before reading the layer name(as below), we need to check layer character is equal to filter 
                            try
                            {
                                // Here indx must equal filter.Length, and filter must be given in
                                // upper case, for any layer to match. Layers shorter than indx
                                // throw and are skipped.
                                if (poly.Layer.Substring(0, indx).ToUpper() == filter)
                                {
                                    specificObjectid.Add(poly.ObjectId);
                                }
                                copyPLW = true;
                            }
                            catch (Exception)
                            {

                            }
                            poly.Dispose();
                        }
                    }
                }

                //This section is for Track
                ed.WriteMessage("\nCopied {0}  {1}\n", specificObjectid.Count, filter);
                printActivity = "\nCopied " + filter;
                helper.createLogFile(printActivity);
                pm.Stop();
            }
        }

        /// <summary>
        /// Selecting all objects based on the objName
        /// </summary>
        /// <param name="objName"> should be label, point, lwpolyline </param>
        private void GetObjects(string objName)
        {
            string printActivity = "";
            // DxfCode.Start filters on the DXF entity name, for example "LWPOLYLINE", "TEXT",
            // "POINT" or "INSERT".
            SelectionFilter filter = new SelectionFilter(new TypedValue[] { new TypedValue((int)DxfCode.Start, objName) });
            PromptSelectionResult per = ed.SelectAll(filter);

            // When the selection fails or finds nothing, objIds keeps whatever it held from the
            // previous call. The callers then process those stale ids.
            if (per.Status != PromptStatus.OK)
            {
                printActivity = "\nerror in getting objects\n";
                ed.WriteMessage(printActivity);
                helper.createLogFile(printActivity);
                return;
            }
            SelectionSet set = per.Value;
            objIds = set.GetObjectIds();

            ed.WriteMessage("\nCopying..... " + objIds.Length.ToString() + ", " + objName + "\n");
        }

        #endregion

        #region building and address

        /// <summary>
        /// separating address and building
        /// </summary>
        public void Address()
        {
            // This local db hides the field. It uses the working database, which may differ from
            // the active document's database held in the field.
            Database db = HostApplicationServices.WorkingDatabase;

            buildIds.Clear();
            buildPline.Clear();
            sortedAddress.Clear();

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                for (int ai = 0; ai < addressIds.Count; ai++)
                {
                    Polyline addressPoly = tr.GetObject(addressIds[ai], OpenMode.ForWrite, true, true) as Polyline;

                    string chk = "address";

                    //read layer name of polyline
                    if (addressPoly.Layer.ToLower() == chk)
                    {
                        // The flag is reset for each outline, so a match found for an earlier
                        // outline does not carry over to this one.
                        foundAddress = false;
                        buildPline.Add(addressPoly.ObjectId);

                        if (copyL)
                        {
                            //label may not be in sequence, if there are ten layers, number of polyline for selected layer, may be the first perfect polyline
                            //hence some label wont be read hence result would be having parent/parent changes..
                            // we need to read all the label layers for allignment check
                            DBText label1 = tr.GetObject(labelIds[0], OpenMode.ForWrite, true, true) as DBText;
                            Point3d labPoint1 = new Point3d(label1.AlignmentPoint.X, label1.AlignmentPoint.Y, label1.AlignmentPoint.Z);
                            for (int x = 0; x < labelIds.Count; x++)
                            {
                                label1 = tr.GetObject(labelIds[x], OpenMode.ForWrite, true, true) as DBText;
                                double xpoint = label1.AlignmentPoint.X;
                                double ypoint = label1.AlignmentPoint.Y;
                                double zpoint = label1.AlignmentPoint.Z;

                                //if wrong label is returned, position is at 0.0 hence we check for 0.0 allignment point and its position rather
                                if (label1.AlignmentPoint.X < 0.0001 && label1.AlignmentPoint.X > -0.0001)
                                {
                                    if (label1.Position.X != 0)
                                    {
                                        xpoint = label1.Position.X;
                                        ypoint = label1.Position.Y;
                                        zpoint = label1.Position.Z;   // label in Autocad is a text, the position is the top left point. 
                                    }
                                }
                                labPoint1 = new Point3d(xpoint, ypoint, zpoint);

                                // Only labels on a layer named exactly "address" can match. Labels
                                // on "LABEL$" layers are collected but never paired with an
                                // outline.
                                if (label1.Layer.ToLower() == chk)
                                {
                                    Face addrFace = wrapper.WrapFace(addressPoly);
                                    // The face is closed and set clockwise before IsWithin is
                                    // called, so that the point-in-polygon test does not depend on
                                    // how the outline was drawn.
                                    addrFace.JoinEnds();
                                    addrFace.MakeClockWise();
                                    Point3D testPoint = new Point3D(labPoint1.X, labPoint1.Y, labPoint1.Z);
                                    if (addrFace.IsWithin(testPoint))
                                    {

                                        // A label matches only if both it and the outline are
                                        // ByLayer (index 256), or both have the same explicit
                                        // colour. A mixed pair does not match, even inside the
                                        // outline.
                                        if (addressPoly.ColorIndex == 256 && label1.ColorIndex == 256)
                                        {
                                            //poly and label color index 256 means its bylayer
                                            sortedAddress.Add(label1.TextString.Trim());
                                            foundAddress = true;
                                            // buildIds and buildPline grow together for matched
                                            // outlines only, so index i in GetBuilding pairs an
                                            // outline with its label text.
                                            buildIds.Add(label1.TextString.Trim());
                                            break;
                                        }
                                        else if (addressPoly.ColorIndex != 256 && label1.ColorIndex != 256 && addressPoly.Color == label1.Color)
                                        {
                                            //poly and label color index 256 means its layer colour is not bylayer, and same colour
                                            sortedAddress.Add(label1.TextString.Trim());
                                            foundAddress = true;
                                            buildIds.Add(label1.TextString.Trim());
                                            break;
                                        }
                                    }
                                }
                            }
                            label1.Dispose();
                        }

                        //coming out of the label list loop, if found address is true, no point running the next line code, hence if false
                        if (!foundAddress)
                        {
                            // AddressError commits and disposes the transaction's work, and this
                            // return stops checking the remaining outlines. Only the first outline
                            // with no address is flagged on each run.
                            AddressError(tr, db, addressPoly);
                            return;
                        }
                    }
                    addressPoly.Dispose();
                }
            }
        }

        /// <summary>
        /// Whenever building has no address, we replace with a backup building polyline
        /// </summary>
        /// <param name="trs">Transaction</param>
        /// <param name="db">Database</param>
        /// <param name="buildpoly">building polyline</param>
        private void AddressError(Transaction trs, Database db, Polyline buildpoly)
        {
            BlockTable bt = (BlockTable)trs.GetObject(db.BlockTableId, OpenMode.ForRead);
            BlockTableRecord btr = (BlockTableRecord)trs.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

            Polyline dupPoly = buildpoly.Clone() as Polyline;
            string printActivity = "";
            printActivity = "\nFound building with no address, please fix the higlighted address\n";
            ed.WriteMessage(printActivity);
            helper.createLogFile(printActivity);

            string orgLayer = buildpoly.Layer;

            string buildErrorLayer = "BuildingErrors";
            short buildErrorColor = 1;
            // The error copy goes on the red layer "BuildingErrors" (colour index 1). The original
            // outline stays on its own layer.
            helper.AddLayer(db, trs, buildErrorLayer, buildErrorColor);
            dupPoly.Layer = buildErrorLayer;

            //This is to freeze active layer as building likely will sorted in a old format if this is left unfreezed
            //because of some settings in new layer
            LayerTable lt = trs.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
            LayerTableRecord ltr = trs.GetObject(lt[orgLayer], OpenMode.ForWrite) as LayerTableRecord;
            try
            {
                // The original layer is frozen so that only the highlighted error copy stays
                // visible. Freezing the current layer throws, and that failure is only logged.
                ltr.IsFrozen = true;
            }
            catch (Exception)
            {
                printActivity = "\nTried freezing a default layer... Unable, because layer is current layer\n";
                ed.WriteMessage(printActivity);
                helper.createLogFile(printActivity);
            }

            btr.AppendEntity(dupPoly);
            trs.AddNewlyCreatedDBObject(dupPoly, true);
            // This commits the caller's transaction. The caller returns right after, without
            // touching the transaction again.
            trs.Commit();

            dupPoly.Dispose();
            ltr.Dispose();
            lt.Dispose();
        }

        /// <summary>
        /// Building assignment based on higher elevation first, if the same level order
        /// It may assigned into a different order, hence all the building list should be
        /// sorted by the building polyline central latlong.
        /// </summary>
        /// <param name="tr"></param>
        /// <param name="pt"></param>
        private void GetBuilding(Transaction tr, Point3d pt)
        {
            possibleBpoly.Clear();
            possibleBid.Clear();
            string printActivity;

            for (int i = 0; i < buildPline.Count; i++)
            {
                try
                {
                    // The fourth argument opens an outline even if its layer is locked or frozen,
                    // which AddressError may do to it.
                    Polyline buildingPoly = tr.GetObject(buildPline[i], OpenMode.ForRead, true, true) as Polyline;
                    Face bFace = wrapper.WrapFace(buildingPoly);
                    bFace.JoinEnds();
                    bFace.MakeClockWise();
                    Point3D testPoint = new Point3D(pt.X, pt.Y, pt.Z);

                    //Cover cases of Parent and child building with different level
                    if (bFace.IsWithin(testPoint))
                    {
                        possibleBpoly.Add(buildingPoly.ObjectId);
                        // buildIds[i] assumes every entry in buildPline has a matching id. If an
                        // outline was added without a label, the index is out of range, and the
                        // catch records the "no address" placeholder instead.
                        possibleBid.Add(buildIds[i].Trim());
                    }
                    buildingPoly.Dispose();
                }
                catch (Exception)
                {
                    ed.WriteMessage("\nPlease ensure all address labels is same color\nas the address polyline, are right within their polyline");
                    possibleBid.Add("0.1:" + "Building has no address");
                    printActivity = "\nPlease ensure all address labels is same color as the address polyline, and right within their polyline";
                    helper.createLogFile(printActivity);
                }
            }
        }

        /// <summary>
        /// Allocate lowest elevation building within elevation of attribute path
        /// </summary>
        /// <param name="tr">Transaction</param>
        /// <param name="poly">Attribute Polyline</param>
        /// <param name="pt">Position</param>
        /// <returns></returns>
        protected string GetBuildId(Transaction tr, Polyline poly, Point3d pt, double valWithin)
        {
            // The default follows the "number:text" form, so the split below still yields a number
            // part of "0.1" and a text part.
            string tempBid = "0.1:" + "Building has no address";

            //This return list of building polyline that has this square or room covered within latlong
            GetBuilding(tr, pt);

            //If this polyline passes a building polyline, then check elevation
            if (possibleBpoly.Count > 0)
            {
                for (int b = 0; b < possibleBpoly.Count; b++)
                {
                    Polyline buildingPoly = tr.GetObject(possibleBpoly[b], OpenMode.ForRead, true, true) as Polyline;
                    // The outline's Elevation and Thickness run along its normal, which may point down (e.g. after a
                    // MIRROR3D); the room or window Z is a world Z, so the building's span is taken in world Z too.
                    double bEnd = buildingPoly.StartPoint.Z + buildingPoly.Thickness * buildingPoly.Normal.Z;
                    double bElev = Math.Min(buildingPoly.StartPoint.Z, bEnd);
                    double bThick = Math.Max(buildingPoly.StartPoint.Z, bEnd);

                    //if true, we are assigning based on from floor elevation to ceiling elevation
                    if (valWithin >= bElev && valWithin < bThick)
                    {
                        tempBid = possibleBid[b].Trim();
                        break;
                    }
                    else if (buildingPoly.Thickness < 1)
                    {
                        //This is for cases where attribute is below 0 or negative ceiling elevation 
                        tempBid = possibleBid[b].Trim();
                    }
                    buildingPoly.Dispose(); // Even if not within, no need to disturb
                }
            }

            for (int j = 0; j < tempBid.Length; j++)
            {
                // addresses is split from the full id again on each pass, so it holds every
                // colon-separated part. GetBuildAddress reads addresses[1] from it.
                addresses = tempBid.Split(':');
                if (tempBid[j] == ':')
                {
                    // Only the text before the first colon is returned. For example, "12.3:Main St
                    // 4" returns "12.3".
                    tempBid = tempBid.Substring(0, j);
                    break;
                }
            }
            return tempBid.Trim();
        }

        /// <summary>
        /// Get building list from BuildId obtained from GetBuildId() function
        /// </summary>
        /// <returns></returns>
        protected string GetBuildAddress()
        {
            // This depends on GetBuildId having run first (addresses is null before). A label without
            // the "number:" prefix is the address itself, as the building list takes it.
            return (addresses.Length > 1 ? addresses[1] : addresses[0]).Trim();
        }

        /// <summary>
        /// Writing out sorted building list based on its lat and long, converting building id from string to double 
        /// if it is suppose to be in double, else we will insert 1.1 into each of the Id 
        /// as assignment return double value as if all integer. 
        /// </summary>
        public void SortedBuildingListFile()
        {
            ProgressMeter pm = new ProgressMeter();
            pm.Start("Generating Building List");
            pm.SetLimit(sortedAddress.Count);
            int count = 0;

            // The list file is written into the drawing's own folder. indx + 1 keeps the trailing
            // backslash.
            filePath = hs.FindFile(doc.Name, db, FindFileHint.Default);
            int indx = filePath.LastIndexOf('\\');

            StreamWriter sw = new StreamWriter(filePath.Substring(0, indx + 1) + "BuildingList.txt", false);
            string[] BList = new string[2];

            string[] TempBList = sortedAddress.ToArray();
            double[] Number = new double[sortedAddress.Count];
            for (int i = 0; i < sortedAddress.Count; i++)
            {
                try
                {
                    BList = sortedAddress[i].Split(':');
                    // The part before the first colon is the sort key. Any label that has no
                    // numeric prefix is given the key 1.1.
                    Number[i] = Convert.ToDouble(BList[0].Trim());
                }
                catch (Exception)
                {
                    // The prefix is added to sortedAddress only. TempBList was copied before this
                    // loop, so the sorted entries keep their original text, and the second loop
                    // adds its own prefix.
                    sortedAddress[i] = "1.1" + ":" + sortedAddress[i];
                    BList = sortedAddress[i].Split(':');
                    Number[i] = Convert.ToDouble(BList[0].Trim());
                }
            }

            // The numeric keys and the label texts are sorted as a pair, so the list is written in
            // id order. Array.Sort is not stable, so entries with the same key may come out in any
            // order.
            Array.Sort(Number, TempBList);

            for (; count < sortedAddress.Count; count++)
            {
                pm.MeterProgress();
                try
                {
                    bList = TempBList[count].Split(':');
                    // A label with no colon gives a one-element array, so bList[1] throws. The
                    // catch then adds "1.1: " so the whole label becomes the second part.
                    bList[1] = helper.ReplaceInvChars(bList[1]);
                }
                catch (Exception)
                {
                    TempBList[count] = "1.1: " + TempBList[count];
                    bList = TempBList[count].Split(':');
                    bList[1] = helper.ReplaceInvChars(bList[1]);
                }

                // Only the address text is written. The numeric key is used for ordering only.
                sw.WriteLine(bList[1].Trim());
            }

            pm.Stop();
            // The writer is closed only on this path. An exception above leaves the file open
            // until the writer is finalised.
            sw.Close();
        }
        #endregion

        #region Other functions
        /// <summary>
        /// Thaw all layers of address, window and room. calc and text label layers
        /// </summary>
        private void ThawLayer()
        {
            //Calc
            PromptSelectionResult per = ed.SelectAll();

            if (per.Status != PromptStatus.OK)
            {
                return;
            }
            SelectionSet set = per.Value;
            // objIds is filled for the thaw helpers and set back to null at the end. Until
            // ManualSelection assigns the user's selection, nothing is left in it.
            objIds = set.GetObjectIds();
            ThawPoly();
            ThawBlock();
            ThawPoint();
            // Regen redraws the drawing so the thawed layers show before the user is asked to
            // select.
            ed.Regen();
            objIds = null;            
        }
        /// <summary>
        /// thaw lwpolyline
        /// </summary>
        private void ThawPoly()
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in objIds)
                {
                    // Read only: the entity's layer is thawed, not the entity, and an entity on a
                    // locked layer does not open for write.
                    Polyline poly = tr.GetObject(id, OpenMode.ForRead) as Polyline;
                    if (poly == null)
                        continue;
                    string layer = poly.Layer;
                    LayerTable lt = tr.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
                    LayerTableRecord ltr = tr.GetObject(lt[layer], OpenMode.ForWrite) as LayerTableRecord;

                    // Only these prefixes are thawed. Layers that are frozen but have other names
                    // stay hidden from the selection.
                    if (layer.ToUpper().StartsWith("ADDRESS") || layer.ToUpper().StartsWith("ROOM$") || layer.ToUpper().StartsWith("WINDOW$"))
                    {
                        if (ltr.IsFrozen)
                        {
                            ltr.IsFrozen = false;
                        }
                    }
                    poly.Dispose();
                    ltr.Dispose();
                    lt.Dispose();
                }
                tr.Commit();
            }
        }
        /// <summary>
        /// thaw block
        /// </summary>
        private void ThawBlock()
        {
           
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in objIds)
                {
                    BlockReference blo = tr.GetObject(id, OpenMode.ForRead) as BlockReference;
                    if (blo == null)
                        continue;
                    string layer = blo.Layer;
                    LayerTable lt = tr.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
                    LayerTableRecord ltr = tr.GetObject(lt[layer], OpenMode.ForWrite) as LayerTableRecord;
                    // Block layers are thawed only for the "WINDOW$" prefix, which ignores case
                    // through ToUpper.
                    if (layer.ToUpper().StartsWith("WINDOW$") && ltr.IsFrozen)
                    {
                        ltr.IsFrozen = false;
                    }
                    blo.Dispose();
                    ltr.Dispose();
                    lt.Dispose();
                }
                tr.Commit();
            }
        }

        /// <summary>
        /// thaw calc position
        /// </summary>
        private void ThawPoint()
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in objIds)
                {
                    DBPoint point = tr.GetObject(id, OpenMode.ForRead) as DBPoint;
                    if (point == null)
                        continue;
                    string layer = point.Layer;
                    LayerTable lt = tr.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
                    LayerTableRecord ltr = tr.GetObject(lt[layer], OpenMode.ForWrite) as LayerTableRecord;
                    // Point layers starting with "CALC" are thawed so the calculation points can
                    // be selected.
                    if (layer.ToUpper().StartsWith("CALC") && ltr.IsFrozen)
                    {
                        ltr.IsFrozen = false;
                    }
                    point.Dispose();
                    ltr.Dispose();
                    lt.Dispose();
                }
                tr.Commit();
            }
        }

        /// <summary>
        /// thaw label
        /// </summary>
        private void ThawText()
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in objIds)
                {
                    DBText point = tr.GetObject(id, OpenMode.ForWrite) as DBText;
                    if (point == null)
                        continue;
                    string layer = point.Layer;
                    LayerTable lt = tr.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
                    LayerTableRecord ltr = tr.GetObject(lt[layer], OpenMode.ForWrite) as LayerTableRecord;
                    // Text layers starting with "LABEL" are thawed.
                    if (layer.ToUpper().StartsWith("LABEL") && ltr.IsFrozen)
                    {
                        ltr.IsFrozen = false;
                    }
                    point.Dispose();
                    ltr.Dispose();
                    lt.Dispose();
                }
                tr.Commit();
            }
        }
        #endregion

        #endregion
    }
}

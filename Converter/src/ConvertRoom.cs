/*
 * Registers user-selected lightweight polylines as rooms with the room register business layer,
 * using nearby text labels and the polyline's extended data to fill in the room's names, types and
 * ceiling height. Register opens one transaction, loads defaults from solRoom.txt, then for each
 * valid polyline reads its xdata, finds the room label, building address, property type and room
 * use inside it, and rejects polylines with arc segments. Rooms with a floor or room ID go to
 * RegisterRoom. On success their original layer is frozen; if registration fails or no label is
 * found, the room moves to the RoomErrors layer. The helper methods pass results back through
 * shared fields such as ceilingHeight, roomID and propertType rather than return values, so
 * Register must call them in its fixed order and reset those fields for each room.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using BridaNex;
using DrasaVan.BusinessLayer.RegisterBlls;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Exception = System.Exception;
using Face = DrasaVan.DataAccessLayer.Framework.Face;

namespace Converter
{
    /// <summary>
    /// Per-room results live in fields that the Get/Attach methods write and Register reads. One
    /// instance therefore handles one room at a time within a Register call.
    /// </summary>
    public class ConvertRoom : ConvertObject
    {

        /// <summary>
        /// Register sets this true before loading defaults, and setRoomXDataDefaults clears it
        /// after writing the load-failure message, so that message appears once per run.
        /// </summary>
        private bool defaultValues;

        /// <summary>
        /// The selected polyline ids; AttachRoomText also reads their count to allow a label
        /// fallback when only one room is selected.
        /// </summary>
        private ObjectId[] objIds;
        private ObjectId[] roomIds;
        /// <summary>
        /// The floor part of the polyline's layer, after its last '$': layer "ROOM$GF" gives "GF",
        /// and a layer with no '$' gives the whole name. Label floors and the PROPERTYTYPE/ROOMUSE
        /// layer suffixes are compared against it.
        /// </summary>
        private string polyRoomFloor;

        private DBPoint CPoint;
        /// <summary>
        /// The centre from helper.GetCentreOfPolyline, used as the building lookup point when no
        /// label point is matched.
        /// </summary>
        private Point3d centrePoint;
        /// <summary>
        /// Starts as 0.85 and is replaced by the first value in solRoom.txt; RegisterRoom stores it
        /// as the DD working-plane height.
        /// </summary>
        private double defaultDD;
        /// <summary>
        /// Millimetres as text: "2500" becomes a 2.5 m ceiling height in Register.
        /// </summary>
        private string defaultCeilingH;
        /// <summary>
        /// Written by GetSolRoomXdata, read in Register, and set back to null after use so the next
        /// room's null check can apply the default.
        /// </summary>
        private string ceilingHeight;

        private string propertType;
        private string roomType;

        private string roomID;
        private string roomFloorID;
        private string roomBuildingID;
        
        private double workingPlaneHeight;
        private double gridstep;
        private double reqADF;
        private double averageSurfReflec;
        private double belowWPFactor;
        private double winSearchTolerance;
        private bool autoWinSearch;
        private bool solCeilingHExist; //If no ceiling height exists, the default room height is used.

        private int regRooms;       //Total rooms registered//
        /// <summary>
        /// Passed to KeepSolRoom and KeepSolLabel for every kept room and label.
        /// </summary>
        private string prefix;
        private string eLayerName;  //Layer name for attaching rooms which could not convert

        /// <summary>
        /// Obtained once through RoomRegisterBll.GetInstance and used for every Add.
        /// </summary>
        RoomRegisterBll roomRgstBll;
        /// <summary>
        /// Register resets the per-room values again for each room, and writes propertType and
        /// roomType as upper-case "UNKNOWN".
        /// </summary>
        public ConvertRoom()
        {
            defaultDD = 0.85;
            defaultCeilingH = "2500";
            solCeilingHExist = true;
            propertType = "Unknown";
            roomType = "Unknown";
            workingPlaneHeight = 0.8382;
            gridstep = 0.3;
            reqADF = 1.00;
            averageSurfReflec = 0.50;
            belowWPFactor = 0.15;
            autoWinSearch = true;
            winSearchTolerance = 1.00;
            prefix = "sol";
            regRooms = 0;
            roomRgstBll = RoomRegisterBll.GetInstance();
        }

        /// <summary>
        /// Returns true when helper.CheckModelLargeCoord gives a non-null shift; RegisterRoom
        /// passes that shift to roomRgstBll.Add.
        /// </summary>
        public bool SetShiftCoord()
        {
            shiftcoord = helper.CheckModelLargeCoord();
            if (shiftcoord != null) return true;
            else return false;
        }

        /// <summary>
        /// Reads solRoom.txt from the sol window folder. Each line must look like "key:value", and
        /// only the text between the first and second colon is kept, so "DD:0.9" gives 0.9. Line
        /// one sets defaultDD and line two sets defaultCeilingH. A missing file, a line with no
        /// colon, fewer than two lines or a non-numeric first value all end in the catch. If only
        /// line two fails, defaultDD has already changed.
        /// </summary>
        void setRoomXDataDefaults()
        {
            List<string> values = new List<string>();
            filePath = AutocadHelper.GetSolWindowFolder();

            try
            {
                StreamReader sr = new StreamReader(filePath + "\\solRoom.txt");
                int itr = 0;
                string line = null;
                while ((line = sr.ReadLine()) != null)
                {
                    string[] result = line.Split(':');
                    values.Add(result[1]);
                    itr++;
                }
                defaultDD = Convert.ToDouble(values[0]);
                defaultCeilingH = values[1];
                sr.Close();
            }
            catch (Exception)
            {
                if (defaultValues)
                {
                    string msg = "\nCould not load default values: ensure solRoom.txt file is in model list\n";
                    ed.WriteMessage(msg); helper.createLogFile(msg);
                    defaultValues = false;
                }
            }
        }

        /// <summary>
        /// Scans the polyline's xdata values, keeps recognised "sol" keys and passes every other
        /// string to helper.RemoveXdata. A "solH" key takes the value right after it as the ceiling
        /// height. With no xdata, rb is null, rb.AsArray throws, and the catch reports it once
        /// through err106.
        /// </summary>
        void GetSolRoomXdata(Polyline poly)
        {
            ResultBuffer rb = poly.XData;

            try
            {
                string n = ""; //Use to ensure value of existing key is not taken//

                TypedValue[] tvs = rb.AsArray();
                for (int i = 0; i < tvs.Length; i++)
                {
                    // A non-string value, such as a number, makes the cast throw. n then keeps the
                    // previous string, and err105 limits the message to once.
                    try { n = (string)tvs[i].Value; }
                    catch (Exception) { if (!err105) { err105 = true; string msg = "\nYou have undone a previous conversion...\ntry reloading the model to avoid possible\ncompatibility issues with Brirolia tool\n"; ed.WriteMessage(msg); helper.createLogFile(msg); } }   //At this point xdata not found as string

                    bool keyFound = false;
                    // The key is picked by its length and then by its fifth character. For
                    // example, "solRW" has length 5 and n[4] is 'W', so it is compared only with
                    // "solRW".
                    if (n != null) { switch (n.Length)
                        {
                            case 5://Starting with length 5 helps the case statement to exit quickly for keys of smaller and bigger length//
                                switch (n[4])
                                {
                                    case 'F': keyFound = n == "solRF"; break;   //Room floor
                                    case 'W': keyFound = n == "solRW"; break;   //Room building
                                    case 'C': keyFound = n == "solRC"; break;   //Room name
                                }
                                break;


                            case 12:

                                switch (n[4])
                                {
                                    case 'F': keyFound = n == "solRFComment"; break;   //Room floor comment
                                    case 'W': keyFound = n == "solRWComment"; break;   //Room building comment
                                    case 'C': keyFound = n == "solRCComment"; break;   //Room name comment
                                }
                                break;

                            case 4:
                                // If "solH" is the last value, i + 1 is out of range and the outer
                                // catch ends the scan, so the default height is used.
                                if (n == "solH") { ceilingHeight = (string)tvs[i + 1].Value; keyFound = true; }   //if found get xdata val
                                break;
                        }
                    }
                    if (!keyFound) { helper.RemoveXdata(rb, poly, n); }   //else keep Xdata obtained//
                    // A recognised key keeps its xdata. This removal too only runs for a key that is
                    // not recognised, whose xdata the line above has already removed.
                    if (!keyFound) { helper.RemoveXdata(rb, poly, n); }
                }

                // Disposes the buffer taken from poly.XData once the scan completes.
                rb.Dispose();
            }
            catch (Exception)   //No Brirolia Room Xdata was found
            {
                if (!err106) { err106 = true; string msg = "\nResolved error due to one or more rooms having no Xdata\n"; ed.WriteMessage(msg); helper.createLogFile(msg); };
            }
            // The default applies whenever no "solH" was found, with or without other xdata.
            if (ceilingHeight == null) { ceilingHeight = defaultCeilingH; solCeilingHExist = false; }
        }

        //**This method attaches text extracts from attached text to a sol room.//
        void AttachRoomText(Polyline poly, Transaction tr, Database db, BlockTableRecord btr)
        {
            // Both IDs are cleared so that a room with no matched label leaves them empty, which
            // Register treats as an unlabelled room.
            roomID = ""; roomFloorID = ""; 
            polyRoomFloor = poly.Layer.Split('$').Last();
            // -1 means no label has been chosen.
            int objTextPosition = -1;
            // The building is found from a point within the room: the matched label's point, as
            // the centre of the room's bounding box may lie outside an L-shaped room and its
            // building's address outline.
            Point3d roomPoint = centrePoint;
            if (labelIds.Count > 0)
            {
                // The face is wrapped from the polyline, its ends joined and made clockwise before
                // the IsWithin tests below.
                Face polyFace = wrapper.WrapFace(poly);
                polyFace.JoinEnds();
                polyFace.MakeClockWise();
                for (int i = 0; i < labelIds.Count; i++)
                {
                    // The four-argument GetObject opens erased objects and labels on locked
                    // layers. The shared label field keeps the last label opened.
                    label = (DBText)tr.GetObject(labelIds[i], OpenMode.ForWrite, true, true);
                    // A left-justified text has no alignment point (AutoCAD gives 0,0,0): its position places it.
                    labPoint = label.IsDefaultAlignment ? label.Position : label.AlignmentPoint;
                    char annotType = Convert.ToChar(label.TextString.Substring(0, 1).ToUpper());
                    // For text "R12/GF", annotType is 'R' and rmFl is "GF", the part after the
                    // last '/'.
                    string rmFl = (label.TextString.Split('/')).Last();
                    if (annotType == 'R')
                    {
                        if (polyRoomFloor == rmFl)
                        {
                            DrasaVan.DataAccessLayer.Framework.Point3D labelPoint = new DrasaVan.DataAccessLayer.Framework.Point3D(labPoint.X, labPoint.Y, labPoint.Z);
                            if (polyFace.IsWithin(labelPoint))
                            {
                                // The label only counts if its Z is within 0.5 of the polyline's
                                // world Z (its Elevation runs along its normal, which may point
                                // down), with both bounds strict. This stops a label on a floor
                                // above or below being picked up.
                                if (poly.StartPoint.Z - labPoint.Z < 0.5) if (poly.StartPoint.Z - labPoint.Z > -0.5)
                                    {
                                        objTextPosition = i;
                                        roomPoint = labPoint;
                                        break;
                                    }
                            }
                        }
                    }
                }

            }
            // With exactly one room selected and no label matched, the first label in labelIds is
            // used whatever its position, floor or type.
            if (objTextPosition == -1 && objIds.Length == 1 && labelIds.Count > 0)
            {
                objTextPosition = 0;
            }
            if (objTextPosition > -1)
            {
                // The label is reopened by index. roomPoint, not labPoint, is what GetBuildId
                // receives.
                label = (DBText)tr.GetObject(labelIds[objTextPosition], OpenMode.ForWrite, true, true);
                labPoint = new Point3d(label.AlignmentPoint.X, label.AlignmentPoint.Y, label.AlignmentPoint.Z);

                double rmElev = poly.StartPoint.Z;
                buildId = GetBuildId(tr, poly, roomPoint, rmElev);
                // At the first '/', roomID takes the text before it and roomFloorID the second
                // '/'-separated part. "R12/GF/X" gives "R12" and "GF". Text with no '/' leaves
                // both empty.
                for (int i = 0; i < label.TextString.Length; i++)
                {
                    string[] s = label.TextString.Split('/');
                    if (label.TextString[i] == '/')
                    {
                        roomID = label.TextString.Substring(0, i);
                        roomFloorID = s[1];
                        {
                            color = 121;
                            if (buildId == "0.1") { color = 201; break; }
                        }
                        break;
                    }
                }
                // The polyline is made closed before its label is kept.
                poly.Closed = true;
                helper.KeepSolLabel(label, db, tr, btr, prefix);
            }
        }

        /// <summary>
        /// Takes the first text in propertTypeeIds whose layer floor matches the room's and whose
        /// point lies inside the room. Its text becomes propertType. With no match, propertType
        /// keeps the value Register set.
        /// </summary>
        private void AttachPropType(Polyline poly, Transaction tr, Database db, BlockTableRecord btr)
        {
            int rmTextPosition = -1;
            DBText tempPropType = new DBText();
            Face polyFace = wrapper.WrapFace(poly);
            polyFace.JoinEnds();
            polyFace.MakeClockWise();
            for (int i = 0; i < propertTypeeIds.Count; i++)
            {
                tempPropType = (DBText)tr.GetObject(propertTypeeIds[i], OpenMode.ForRead, true, true);
                // Same point rule as for room labels: the position for left-justified text,
                // otherwise the alignment point.
                Point3d pTerm = tempPropType.IsDefaultAlignment ? tempPropType.Position : tempPropType.AlignmentPoint;
                string[] s = tempPropType.Layer.Split('$');
                try
                {
                    // The layer must look like "PROPERTYTYPE$<floor>" in any case, as SelectLabels
                    // takes it. Layers with no '$' throw IndexOutOfRange, the catch swallows it,
                    // and that text is skipped.
                    if (polyRoomFloor == s[1] && s[0].ToUpper() == "PROPERTYTYPE")
                    {
                        DrasaVan.DataAccessLayer.Framework.Point3D p = new DrasaVan.DataAccessLayer.Framework.Point3D(pTerm.X, pTerm.Y, pTerm.Z);
                        if (polyFace.IsWithin(p))
                        {
                            rmTextPosition = i;
                            break;
                        }
                    }
                }
                catch (Exception)
                {
                    
                }
            }
            // The chosen text is reopened and kept with helper.KeepSolLabel.
            if (rmTextPosition > -1)
            {
                tempPropType = (DBText)tr.GetObject(propertTypeeIds[rmTextPosition], OpenMode.ForRead, true, true);
                propertType = tempPropType.TextString;
                helper.KeepSolLabel(tempPropType, db, tr, btr, prefix);
            }
            tempPropType.Dispose();   
        }

        /// <summary>
        /// Works the same way as AttachPropType over roomUseIds, with a ROOMUSE layer, and sets
        /// roomType.
        /// </summary>
        private void AttachRoomType(Polyline poly, Transaction tr, Database db, BlockTableRecord btr)
        {
            int rmTextPosition = -1;
            DBText tempRoomType = new DBText();
            Face polyFace = wrapper.WrapFace(poly);
            polyFace.JoinEnds();
            polyFace.MakeClockWise();
            for (int i = 0; i < roomUseIds.Count; i++)
            {
                tempRoomType = (DBText)tr.GetObject(roomUseIds[i], OpenMode.ForRead, true, true);
                Point3d pTerm = tempRoomType.IsDefaultAlignment ? tempRoomType.Position : tempRoomType.AlignmentPoint;
                string[] s = tempRoomType.Layer.Split('$');
                try
                {
                    // The layer must look like "ROOMUSE$<floor>" in any case. Layers with no '$'
                    // are skipped the same way through the catch.
                    if (polyRoomFloor == s[1] && s[0].ToUpper() == "ROOMUSE")
                    {
                        DrasaVan.DataAccessLayer.Framework.Point3D p = new DrasaVan.DataAccessLayer.Framework.Point3D(pTerm.X, pTerm.Y, pTerm.Z);
                        if (polyFace.IsWithin(p))
                        {
                            rmTextPosition = i;
                            break;
                        }
                    }
                }
                catch (Exception)
                {
                    
                }
            }
            if (rmTextPosition > -1)
            {
                tempRoomType = (DBText)tr.GetObject(roomUseIds[rmTextPosition], OpenMode.ForRead, true, true);
                roomType = tempRoomType.TextString;
                helper.KeepSolLabel(tempRoomType, db, tr, btr,prefix);
            }
            tempRoomType.Dispose();     
        }

        /// <summary>
        /// This returns true when any segment is an arc. The caller treats true as a room that
        /// cannot convert.
        /// </summary>
        private bool hasArcSegment(Polyline poly)
        {
            bool hasArc = false;
            // For a closed polyline the last index is the closing segment, so that segment is
            // tested too.
            for (int j = 0; j < poly.NumberOfVertices; ++j)
            {
                if (poly.GetSegmentType(j) == SegmentType.Arc)
                {
                    hasArc = true;
                    break;
                }
            }
            return hasArc;
        }

        /// <summary>
        /// Builds a Room whose face is looked up by the polyline's ObjectId through entBll.
        /// Building, floor and room names are trimmed, and the surface and contour flags are fixed.
        /// </summary>
        void RegisterRoom(string bID, string rmFlIdLb, string rmIdLb, string propertType, string roomType, double solH, double fSolH, double workingPlaneHeight,
                              double gridstep, double reqADF, double averageSurfReflec, double belowWPFactor, bool autoWinSearch, double winSearchTolerance,
                              Polyline poly, Point3D shiftcoord, Transaction tr)
        {
            try 
            {
                ID polyId = new ID(poly.ObjectId);
                Face polyFace = entBll.GetFaceBy(polyId);

                Room smallRoom = new Room()
                {
                    Face = polyFace,
                    BuildingName = bID.Trim(),
                    FloorName = rmFlIdLb.Trim(),
                    Name = rmIdLb.Trim(),
                    Description = "",
                    PropertyType =propertType,
                    RoomType =roomType,
                    CeilingHeight = solH,
                    GridSpacing = gridstep,
                    RequiredADF =reqADF,
                    AvgSurfaceReflectance = averageSurfReflec,
                    BelowWPFactor = belowWPFactor,
                    OverideSurfArea=false,
                    RetainContours=true,
                    SplitWindowCalc=true
                };
                // The ROL working-plane height takes the workingPlaneHeight argument, and the View
                // height is fixed at 1.2.
                smallRoom.WorkingPlaneHeights[Helper.CalculationType.ROL] = workingPlaneHeight;
                // The DD working-plane entry takes defaultDD, which is 0.85 or the value
                // from solRoom.txt.
                smallRoom.WorkingPlaneHeights[Helper.CalculationType.DD] = defaultDD;
                smallRoom.WorkingPlaneHeights[Helper.CalculationType.View] = 1.2;

                // Registration is tried first with argument 1 and then with 3. regRooms goes up by
                // one only if either call succeeds; when both fail it throws, so the caller reports the room.
                if (roomRgstBll.Add(smallRoom, shiftcoord, 1,false))
                {
                    regRooms++;
                }
                else if (roomRgstBll.Add(smallRoom, shiftcoord, 3,false))
                {
                    regRooms++;
                }
                else
                {
                    throw new Exception("Room not registered: " + rmIdLb);
                }
            }
            catch (Exception e)
            {
                // Every failure, including a failed face lookup or both Add calls returning false,
                // is rethrown to Register's catch, which moves the room to RoomErrors.
                throw e;
            }
        }
        /// <summary>
        /// The whole run is one transaction, committed only at the end. Layer changes, xdata
        /// removal and kept labels stay only if the loop finishes and Commit runs.
        /// </summary>
        public void Register()
        {
            string msg = "";
            // Set before setRoomXDataDefaults so a failed load is reported in this run.
            defaultValues = true;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                #region Selection stage
                // Open the Block table for read
                BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId,
                                                OpenMode.ForRead);
                // Model space is opened for write because KeepSolRoom and KeepSolLabel receive it.
                BlockTableRecord btr = (BlockTableRecord)tr.GetObject(bt[BlockTableRecord.ModelSpace],
                                                OpenMode.ForWrite);
                string entity = "LWPOLYLINE";
                string str = "Select sol room(s): ";
                // Only entities of type LWPOLYLINE can be picked.
                objIds = helper.ObjectsSelection(str, entity);
                roomIds = objIds;
                // A cancelled selection returns and the using disposes the transaction without
                // committing it.
                if (objIds == null) return;
                #endregion
                ProgressMeter pm = new ProgressMeter();
                pm.Start("Registering room(s) to sellario");
                pm.SetLimit(objIds.Length);
                // Defaults are loaded once per run, before any room reads defaultDD or
                // defaultCeilingH.
                setRoomXDataDefaults();
                // Counts each valid room that has no arc segment, whether or not it is later
                // registered. It is the total in the final "out of" message.
                int foundCeilingHCount = 0;
                for (int i = 0; i < objIds.Length; i++)
                {
                    pm.MeterProgress();

                    #region Get Room Properties
                    // These are reset for each room because the Attach methods only write them
                    // when they find a match; otherwise the previous room's values would carry
                    // over.
                    propertType = "UNKNOWN";
                    roomType = "UNKNOWN";
                    
                    workingPlaneHeight = 0.8382;
                    gridstep = 0.3;
                    reqADF = 1.00;
                    averageSurfReflec = 0.50;
                    belowWPFactor = 0.15;
                    autoWinSearch = true;
                    winSearchTolerance = 1.00;
                    #endregion

                    // Opened even on a locked layer: a picked polyline there (a site plan's, an xref's layer) would
                    // otherwise throw out of the command and drop every room of the run.
                    Polyline poly = (Polyline)tr.GetObject(objIds[i], OpenMode.ForWrite, false, true);
                    if (poly != null)
                    {
                        // The layer name "ROOM$", colour 5 and the empty string are the arguments
                        // helper.GetValidObject uses to judge the polyline.
                        string sll = ""; string Layer = "ROOM$"; short colorCode = 5;
                        #region Polyface ready for Conversion//
                        if (helper.GetValidObject(poly, tr, sll, Layer, colorCode))
                        {
                            #region Room found valid//
                            // Only polylines with a non-zero constant width go on. The others are
                            // skipped without a message and are not counted.
                            if (poly.ConstantWidth!=0)
                            {
                                // Reset to true for each room; GetSolRoomXdata sets it false when
                                // the default height is used.
                                solCeilingHExist = true;
                                color = 6;//set room to orange to tell its been selected//
                                helper.KeepSolRoom(poly, db, tr, btr, prefix,color);
                                GetSolRoomXdata(poly);
                                centrePoint = helper.GetCentreOfPolyline(poly);
                                CPoint = new DBPoint(centrePoint);

                                 //Room name/Building name/.
                                AttachRoomText(poly, tr, db, btr);
                                // The building id from AttachRoomText is replaced by the building
                                // address after helper.ReplaceInvChars. Any exception sets the
                                // text "No Address found".
                                try { bldAddress = GetBuildAddress(); bldAddress = helper.ReplaceInvChars(bldAddress); buildId = bldAddress; }
                                catch (Exception ex) { buildId = "No Address found"; }
                                roomBuildingID = buildId;
                                // Property-type and room-use lookups run only when such texts
                                // exist, and their exceptions are ignored, leaving "UNKNOWN".
                                if (propertTypeeIds.Count > 0)
                                 { try { AttachPropType(poly, tr, db, btr); }
                                 catch (Exception ex) 
                                 {
                                 } }
                                if (roomUseIds.Count > 0)
                                {
                                    try { AttachRoomType(poly, tr, db, btr); }
                                    catch (Exception ex) 
                                    { 
                                    }
                                }
                                // The xdata height is in millimetres: "2500" gives solH 2.5 and
                                // fSolH 25.
                                double solH = Convert.ToDouble(ceilingHeight)/1000;
                                double fSolH = Convert.ToDouble(ceilingHeight)/100;
                                // Cleared so the next room's GetSolRoomXdata sees null and applies
                                // the default when it finds no "solH".
                                ceilingHeight = null;

                                eLayerName = "RoomErrors";
                                color = 1;
                                // The error layer is created with colour 1 before any room is
                                // moved to it.
                                helper.AddLayer(db, tr, eLayerName, color);
                                // An arc room is moved to the thawed error layer, reported and
                                // skipped. It is disposed here because continue skips the
                                // disposals below.
                                if (hasArcSegment(poly))
                                {
                                    poly.Layer = eLayerName;
                                    helper.ThawLayer(poly.Layer, db, tr);
                                    msg="\nPlease redraw Room with reference: " + roomID + " . " + roomFloorID + " . " + roomBuildingID +" won't convert because of it's curves";
                                    ed.WriteMessage(msg); helper.createLogFile(msg);
                                    poly.Dispose();
                                    continue;
                                }
                                foundCeilingHCount++;
                                // A room is registered when either its floor ID or its room ID is
                                // non-empty.
                                if (roomFloorID != "" || roomID != "")
                                {
                                    string solLayer = poly.Layer;
                                    try { RegisterRoom(roomBuildingID, roomFloorID, roomID, propertType, roomType, solH, fSolH, workingPlaneHeight,
                                                       gridstep, reqADF, averageSurfReflec, belowWPFactor, autoWinSearch, winSearchTolerance, poly, shiftcoord, tr);
                                    // The sol layer the room was drawn on is frozen only after a successful RegisterRoom
                                    // (the registration has moved the room to its registered layer, which stays thawed). On
                                    // failure the room is moved to the thawed error layer instead.
                                    helper.FreezeLayer(solLayer, db, tr); }
                                    catch (Exception ex) 
                                    { 
                                        poly.Layer = eLayerName;
                                        helper.ThawLayer(poly.Layer, db, tr);
                                        msg = "\nUnable to convert room with reference: " + roomID + " . " + roomFloorID + " . " + roomBuildingID;
                                        ed.WriteMessage(msg); helper.createLogFile(msg);
                                    }
                                    // The default-height notice is written after the attempt,
                                    // whether registration succeeded or failed.
                                    if (!solCeilingHExist) { msg="\nNo ceiling height found for room: "+roomID+" . "+roomFloorID+" . "+roomBuildingID+" default "+solH.ToString()+" metres used"; ed.WriteMessage(msg); helper.createLogFile(msg); }
                                }
                                else
                                {
                                    // A room with neither ID goes to the thawed error layer and is
                                    // not registered.
                                    poly.Layer = eLayerName;
                                    helper.ThawLayer(poly.Layer, db, tr);
                                    msg = "\nOne or more rooms has no label attached. Please check RoomErrors layer\n";
                                    ed.WriteMessage(msg); helper.createLogFile(msg); 
                                }
                                // Disposes the room's centre point and the label field last
                                // opened.
                                CPoint.Dispose();
                                label.Dispose();
                            }
                            #endregion
                        }
                        #endregion
                        poly.Dispose();
                    }
                   
                }
                btr.Dispose();
                bt.Dispose();
                // Reports registered rooms against the count of rooms that passed the arc check.
                // Commit follows, so the message is written before the changes are saved.
                msg = String.Format("\n {0} out of {1} Room(s) registered", regRooms, foundCeilingHCount); ed.WriteMessage(msg); helper.createLogFile(msg);
                pm.Stop();
                tr.Commit();
            }
        }
    }
}

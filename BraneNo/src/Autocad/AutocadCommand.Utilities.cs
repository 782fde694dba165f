/*
 * Registers AutoCAD commands on the partial AutocadCommand class, sharing the class's editor
 * (acCurEd), database (acCurDb), connection (conn) and InitializeUIBase helper. One command plots
 * cosine-weighted hemisphere samples above a picked face as points. Another clones a floor's
 * registered windows and rooms onto later floors with height offsets inside one connection
 * transaction, then re-registers the copies. Others open an export form, list amenity heatmap
 * result files newest first in a dialog, select an object by hex handle, and triangulate. The rest
 * draw the non-empty cells of a loaded acceleration grid recursively, and import faces from a
 * radiance file onto layers created for them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using BridaNex;
using static BridaNex.Helper;
using DravoVan.BusinessLayer.Calculation;
using ZENVELOR;
using ZENVELOR.UIBase;
using ZENVELORHelper;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.BusinessLayer.RegisterBlls;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.AccelerateDataStructure;
using DrasaVan.DataAccessLayer.Framework.Materials;
using SerializationHelper;
using Vector3d = Autodesk.AutoCAD.Geometry.Vector3d;
using Face = Autodesk.AutoCAD.DatabaseServices.Face;
using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;
using Material = DrasaVan.DataAccessLayer.Framework.Materials.Material;
using Exception = System.Exception;

namespace BraneNo.Autocad
{
    public partial class AutocadCommand
    {
        [CommandMethod("SampleHemi")]
        public void SampleHemisphere()
        {
            // Random() is seeded from the clock, so each run of the command plots a different
            // sample set.
            Random rand = new Random();
            RayBriroliaRender rayIntegrator = new RayBriroliaRender(null, 800, 640, true);
            PromptPointOptions ppo = new PromptPointOptions("pick point");
            PromptPointResult rpr = this.acCurEd.GetPoint(ppo);

            if (rpr.Status != PromptStatus.OK)
            {
                return;
            }

            PromptEntityOptions peo = new PromptEntityOptions("pick surface");
            PromptEntityResult per = this.acCurEd.GetEntity(peo);

            if (per.Status != PromptStatus.OK)
            {
                return;
            }

            Vector3d normal = new Vector3d();
            Vector3d normalprime = new Vector3d();
            LightVector normalprimevect = new LightVector();

            var pt = rpr.Value;
            // GetPoint returns the point in the current UCS; transforming by
            // CurrentUserCoordinateSystem gives world coordinates, so the samples appear where the
            // user clicked even under a rotated UCS.
            Point3d transform_pt = pt.TransformBy(acCurEd.CurrentUserCoordinateSystem);
            // Kept as a vector so it can be added to each sample point with Point3d.Add below.
            Vector3d origin = new Vector3d(transform_pt.X, transform_pt.Y, transform_pt.Z);


            using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
            {
                // Any picked entity that is not a Face casts to null and the command ends without
                // drawing anything.
                var selface = tr.GetObject(per.ObjectId, OpenMode.ForRead) as Face;
                if (selface == null)
                    return;

                // The face's plane normal orients the hemisphere; the edge from vertex 0 to vertex
                // 1 is passed to the sampler as the second reference direction.
                normal = selface.GetPlane().Normal;
                normalprime = selface.GetVertexAt(1) - selface.GetVertexAt(0);
            }


            LightVector surfacenormal = new LightVector(normal.X, normal.Y, normal.Z);
            normalprimevect = new LightVector(normalprime.X, normalprime.Y, normalprime.Z);

            //ask how many samples
            PromptStringOptions pso = new PromptStringOptions("Number of samples: ");
            PromptResult pr = this.acCurEd.GetString(pso);
            if (pr.Status != PromptStatus.OK)
            {
                return;
            }

            // The count is a double, so the loop below, which runs while i <= nSamples, turns 3.5
            // into three points (i = 1, 2, 3), and zero or a negative value into none.
            double nSamples = UIHelper.Parse<double>(pr.StringResult, 10);

            Diffuse diff = new Diffuse(LightVector.One);

            //add points on surfaces
            using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
            {
                BlockTable bt = tr.GetObject(acCurDb.BlockTableId, OpenMode.ForWrite, true, true) as BlockTable;
                BlockTableRecord sp = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite, true, true) as BlockTableRecord;

                Point3dCollection points3d = new Point3dCollection();

                for (int i = 1; i <= nSamples; i++)
                {
                    // Each sample draws two fresh uniform numbers in [0, 1) from the same Random
                    // instance.
                    LightVector test248 = Material.CosWeightedHemisphereSampling(surfacenormal, normalprimevect, rand.NextDouble(), 
                        rand.NextDouble());
                    // The sample is relative to the picked point; for example a sample (0, 0, 1)
                    // with origin (10, 5, 0) becomes a point at (10, 5, 1).
                    DBPoint dbpoint = new DBPoint(new Point3d(test248.X, test248.Y, test248.Z).Add(origin));
                    sp.AppendEntity(dbpoint);
                    tr.AddNewlyCreatedDBObject(dbpoint, true);
                }

                // Without the commit the appended DBPoints are discarded when the transaction is
                // disposed.
                tr.Commit();

            }
        }

        [CommandMethod("SELLARIOFloorCopy")]
        public void SELLARIOFloorCopy()
        {
            try
            {
                // Parameter lists are loaded before any room lookup or floor-name list below is
                // read.
                ZENVELORBase uiBase = InitializeUIBase();
                uiBase.LoadParametersList(true);

                // Returns null when the selection is not a registered room, which ends the command
                // with a message.
                Room room = uiBase.RoomBll.GetSingleFromCommand("\nSelect Any Registered Room in the Building & Floor you wish to Copy From");
                if (room == null)
                {
                    uiBase.EntityBll.DisplayMessage("\nPlease select one registered Room polyline and Try again.");
                    return;
                }

                //get offset
                PromptResult pr = acCurEd.GetString("\nEnter Offset (Floor Height): ");
                // A cancelled prompt leaves the offset at 0, which the next check rejects;
                // negative values pass, so copies can be stacked downward.
                double offset = 0;
                if (pr.Status == PromptStatus.OK)
                    offset = UIHelper.Parse(pr.StringResult, offset);

                if (offset == 0)
                {
                    uiBase.EntityBll.DisplayMessage("\nPlease enter a non zero value for Offset and Try again.");
                    return;
                }

                //get no of floors
                var response = uiBase.EntityBll.GetUserOptions("\nSelect or Enter the number of floors to copy to:", new[] { "1" });
                var nFloors = 1;
                if (!string.IsNullOrWhiteSpace(response))
                {
                    nFloors = UIHelper.Parse(response, nFloors);
                }

                // Zero or negative floor counts are clamped to one copy.
                nFloors = Math.Max(nFloors, 1);

                // The floor order comes from the floor name parameter list when no order is loaded yet.
                // Every index below assumes this list is in stacking order.
                if (uiBase.RoomBll.FloorIdsSortRef.HasNoElement())
                    uiBase.RoomBll.FloorIdsSortRef = uiBase.EntityBll.GetParameterList(ParameterMapName.FloorName);

                // The source floor is matched case-insensitively against the room's FloorName.
                var srcIndex = uiBase.RoomBll.FloorIdsSortRef.FindIndex(id =>
                    id.Equals(room.FloorName, StringComparison.OrdinalIgnoreCase));
                // The nFloors floors after the source must be listed, which also guarantees srcIndex + 1
                // exists for the default name below. For example, source at index 2 with 3 floors
                // needs at least 6 entries.
                if (srcIndex < 0 || srcIndex + nFloors >= uiBase.RoomBll.FloorIdsSortRef.Count)
                {
                    uiBase.EntityBll.DisplayMessage(string.Format(
                        "\nPlease add enough entries for {0} Floor Names and Try again.", nFloors));
                    return;
                }

                // The floor listed right after the source is only offered as the default; the user
                // may type or pick any other name.
                var firstFloorNameToCopy = uiBase.RoomBll.FloorIdsSortRef[srcIndex + 1];
                firstFloorNameToCopy = uiBase.EntityBll.GetUserOptions("Select or Type the name of the new Floor.", new[] { firstFloorNameToCopy });

                // Blank names and names containing characters that are invalid for layer names are
                // rejected before anything is drawn.
                if (string.IsNullOrWhiteSpace(firstFloorNameToCopy) || uiBase.EntityBll.HasInvalidLayerChars(firstFloorNameToCopy, out _))
                {
                    uiBase.EntityBll.DisplayMessage("\nPlease enter a valid name for the new Floor.");
                    return;
                }

                // The destination need not follow the source in the list; the heights still come
                // from the source floor's geometry.
                var dstIndex = uiBase.RoomBll.FloorIdsSortRef.FindIndex(id =>
                    id.Equals(firstFloorNameToCopy, StringComparison.OrdinalIgnoreCase));
                // Floors dstIndex through dstIndex + nFloors - 1 must all be listed; for example
                // destination index 4 with 3 floors needs at least 7 entries.
                if (dstIndex < 0 || dstIndex + nFloors - 1 >= uiBase.RoomBll.FloorIdsSortRef.Count)
                {
                    uiBase.EntityBll.DisplayMessage(string.Format(
                        "\nPlease add enough entries for {0} Floor Names and Try again.", nFloors));
                    return;
                }

                var textBll = new TextBll();
                var roomRegisterBll = RoomRegisterBll.GetInstance();
                var windowRegisterBll = WindowRegisterBll.GetInstance();

                // All clones and register updates below share this transaction, which is committed
                // only after both the window and room passes finish; an exception reports its
                // message in the catch and skips the commit.
                conn.StartTransaction();
                var tr = conn.CurrentTransaction as Transaction;

                // Get current rooms and windows to be copied
                var rooms = uiBase.RoomBll.GetBy(room.BuildingName, room.FloorName, "-1", false, conn);
                var currentWindows = uiBase.WindowBll.GetBy(room.BuildingName, room.FloorName, "-1", conn);

                // Create multiple copies of the selected windows
                var newWindowsDic = new Dictionary<string, Window>(StringComparer.OrdinalIgnoreCase);
                if (currentWindows.HasElement())
                {
                    for (var offsetMagnitude = 0; offsetMagnitude < nFloors; ++offsetMagnitude)
                    {
                        // Copy k (counting from 0) is raised by (k + 1) times the offset; with
                        // offset 3 and two floors, copies sit 3 and 6 units above the source on
                        // FloorIdsSortRef[dstIndex] and FloorIdsSortRef[dstIndex + 1].
                        var heightOffset = (offsetMagnitude + 1) * offset;
                        var floorName = uiBase.RoomBll.FloorIdsSortRef[dstIndex + offsetMagnitude];
                        uiBase.EntityBll.DisplayMessage("\nCopying Windows to " + floorName);
                        foreach (var window in currentWindows)
                        {
                            // Windows whose object is not a Polyline are skipped silently, so the
                            // count in the final message can exceed what was drawn.
                            var pline = tr.GetObject((ObjectId)window.Id.SessionId, OpenMode.ForRead) as Polyline;
                            if (pline != null)
                            {
                                // The clone moves only along Z; X and Y stay the same as the
                                // source outline.
                                var newpline = pline.Clone() as Polyline;
                                // Move the polyline the offset height
                                var displacement = Matrix3d.Displacement(new Vector3d(0, 0, heightOffset));
                                newpline.TransformBy(displacement);
                                // Start: Insert to drawing and update the transaction
                                var acBlkTbl = tr.GetObject(acCurDb.BlockTableId, OpenMode.ForRead, false) as BlockTable;
                                var mSpace = tr.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false) as BlockTableRecord;
                                mSpace.AppendEntity(newpline);
                                tr.AddNewlyCreatedDBObject(newpline, true);
                                // End: Insert to drawing and update the transaction
                                // Update New Window
                                var newWindowId = new ID(newpline.ObjectId);
                                var newWindow = uiBase.WindowBll.GetBy(newWindowId, conn);
                                newWindow.FloorName = floorName;
                                newWindow.Id = newWindowId;

                                // Tag carries the source window's UniqueId to the register pass
                                // below, which needs it for Update.
                                newWindow.Tag = window.UniqueId; //old unique id

                                newWindowsDic[newWindow.UniqueId] = newWindow;
                            }
                        }
                    }

                    // Register updates run after every clone has been appended, so all new windows
                    // already exist in the drawing.
                    foreach (var keyValuePair in newWindowsDic)
                    {
                        var window = keyValuePair.Value;
                        var prevUniqueId = window.Tag as string; //previous window unique id
                        // Texts and results copied from the source are cleared so the new window
                        // starts without them.
                        textBll.ClearEntityTexts(window); //resets texts

                        uiBase.WindowBll.ClearResult(window);
                        windowRegisterBll.Update(window, prevUniqueId, true, conn);
                    }

                    // The count reported is the number of source windows, not the number of copies
                    // made.
                    uiBase.EntityBll.DisplayMessage(string.Format("\n{0} Windows copied to {1} floors", currentWindows.Count, nFloors));

                }

                //insert rooms
                if (rooms.HasElement())
                {
                    //load room windows for copying 
                    uiBase.RoomBll.GetWindows(rooms, conn);

                    for (var offsetMagnitude = 0; offsetMagnitude < nFloors; ++offsetMagnitude)
                    {
                        var heightOffset = (offsetMagnitude + 1) * offset;

                        var floorName = uiBase.RoomBll.FloorIdsSortRef[dstIndex + offsetMagnitude];
                        uiBase.EntityBll.DisplayMessage("\nCopying Rooms to " + floorName);

                        foreach (var sourceRoom in rooms)
                        {
                            var pline = tr.GetObject((ObjectId)sourceRoom.Id.SessionId, OpenMode.ForRead) as Polyline;
                            if (pline != null)
                            {
                                var newpline = pline.Clone() as Polyline;

                                //move the polyline to displaced floor
                                var displacement = Matrix3d.Displacement(new Vector3d(0, 0, heightOffset));
                                newpline.TransformBy(displacement);
                                // Start: Insert to drawing and update the transaction
                                var acBlkTbl = tr.GetObject(acCurDb.BlockTableId, OpenMode.ForRead, false) as BlockTable;
                                var mSpace = tr.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false) as BlockTableRecord;
                                mSpace.AppendEntity(newpline);
                                tr.AddNewlyCreatedDBObject(newpline, true);
                                // End: Insert to drawing and update the transaction

                                // Update New Room
                                var newRoomId = new ID(newpline.ObjectId);
                                var newRoom = uiBase.RoomBll.GetBy(newRoomId, false);
                                newRoom.FloorName = floorName;
                                newRoom.Id = newRoomId;

                                // Update Windows of new room
                                var roomWindowsDic = new List<Window>();
                                // The lookup key joins the window's building name, the destination
                                // floor name and the window name with underscores; only windows
                                // found under that key in newWindowsDic are attached to the new
                                // room.
                                foreach (var window in sourceRoom.Windows)
                                {
                                    var oldKey = window.BuildingName + "_" + floorName + "_" + window.Name;
                                    if (newWindowsDic.ContainsKey(oldKey))
                                    {
                                        roomWindowsDic.Add(newWindowsDic[oldKey]);
                                    }
                                }
                                // The relinked windows are sorted before being assigned to the new
                                // room.
                                uiBase.WindowBll.Sort(roomWindowsDic);
                                newRoom.Windows = roomWindowsDic;

                                textBll.ClearEntityTexts(newRoom);
                                uiBase.RoomBll.ClearResult(newRoom);

                                //add to register
                                roomRegisterBll.Update(newRoom, sourceRoom.UniqueId, uiBase.GetTranslationPoint(sourceRoom.Face.Vertecies[0]), true, true, conn);
                                ((RoomBll)roomRegisterBll).Insert(newRoom, conn);
                            }
                        }
                    }

                    // Only the first destination floor name appears in the message, even when
                    // several floors were filled.
                    uiBase.EntityBll.DisplayMessage(string.Format("\n{0} copied from {1} {2} to {3} {4}", rooms.Count, room.BuildingName, room.FloorName, room.BuildingName, firstFloorNameToCopy));

                }

                conn.CommitTransaction();

            }
            catch (Exception exc)
            {
                // An exception stops the remaining copies; only its message is written to the
                // command line.
                acCurEd.WriteMessage("Error Occurred when copying rooms and windows to another floor.\n" + exc.Message);
            }
            finally
            {
                // The early returns inside the try also pass through here, so conn is disposed
                // even when no transaction was started.
                conn?.Dispose(false);
            }
        }

        [CommandMethod("AlroNexExport")]
        public void AlroNexExport()
        {
            const string frmName = "AlroNexExportFrm";
            const string msgBoxTitle = "AlroNexExport";

            ZENVELORBase uiBase = this.InitializeUIBase();

            // Stops when the helper reports that initialization failed.
            if (FormHelper.HasInitializeError(uiBase, msgBoxTitle))
                return;

            // Returns when a form with this name is already open, so a second instance is not
            // created.
            if (UIHelper.IsFormOpen(frmName, true))
                return;

            var frm = new AlroNexExportFrm(uiBase);

            this.ShowForm(frm, true);
        }

        [CommandMethod("LoadAmenityResultsWithDate")]
        public void LoadAmenityResultsWithDate()
        {
            try {
                var uiBase = InitializeUIBase();

                // Only .out files directly in the document tasks folder are read; subfolders are
                // not searched.
                var files = Directory.GetFiles(uiBase.EntityBll.DocumentTasksFolder, "*.out");
                var bindingSource = new BindingSource();
                var taskDetailsList = new List<TaskDetails>();
                var taskDetails = new TaskDetails();
                // A single 1×1 white image is shared by every row as its status image.
                var statusImage = DrasaVan.BusinessLayer.ImageHelper.CreateImage(System.Drawing.Color.White, 1, 1);
                foreach (var file in files) {
                    // Each file has its own try, so an unreadable file shows a message box and the
                    // loop moves on to the next file.
                    try {
                        var sdetails = ProtoBufHelper.DeSerialize<ServiceDetails>(file);
                        if (sdetails is null || sdetails.Calc_Type != CalculationType.AmenityHeatmap)
                            continue;

                        GROUPS type;
                        // Both TEST and REFERENCE groups make a COMPARE row, either one alone
                        // keeps its own group, and a file with neither is skipped.
                        if (sdetails.RenderingGroups.Contains(GROUPS.TEST) && sdetails.RenderingGroups.Contains(GROUPS.REFERENCE)) {
                            type = GROUPS.COMPARE;
                        }
                        else if (sdetails.RenderingGroups.Contains(GROUPS.REFERENCE)) 
                        {
                            type = GROUPS.REFERENCE;
                        }
                        else if (sdetails.RenderingGroups.Contains(GROUPS.TEST))
                        {
                            type = GROUPS.TEST;
                        }
                        else {
                            continue;
                        }

                        taskDetails = new TaskDetails {
                            Id = sdetails.Id,
                            AddedDate = sdetails.AddedDate,
                            CalculationType = sdetails.Calc_Type,
                            RenderingMethod = sdetails.RenderingMethod,
                            StartDate = sdetails.CriteriaStartDate,
                            EndDate = sdetails.CriteriaEndDate,
                            Height = sdetails.Height,
                            Width = sdetails.Width,
                            IsComplete = sdetails.IsComplete,
                            IsStarted = sdetails.IsStarted,
                            ModelGroup = sdetails.ModelGroup,
                            ModelName = sdetails.AcadModelName,
                            ServiceDetails = sdetails,
                            StatusImage = statusImage,
                            RenderingGroup = type,
                            Regulation = sdetails.Regulation
                        };

                        // Only the first diagram type is shown in the row.
                        if (sdetails.DiagramTypes != null) {
                            taskDetails.Diagram_Type = sdetails.DiagramTypes[0];
                        }
                        

                        // Count holds the number of amenities, or 0 when the list is null.
                        taskDetails.Count = sdetails.Amenities != null
                            ? sdetails.Amenities.Count
                            : 0;
                        taskDetails.Progress = 0;
                        taskDetails.CalcElapsedtime = 0;

                        taskDetailsList.Add(taskDetails);
                    }
                    catch (Exception ex) {
                        MessageBox.Show(ex.Message, "Load Results", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }

                // Rows are ordered newest first by the service details' AddedDate before they are
                // bound to the dialog.
                taskDetailsList = taskDetailsList.OrderByDescending(t => t.ServiceDetails.AddedDate).ToList();
                taskDetailsList.ForEach(t =>
                    {
                        bindingSource.Add(t);
                    });

                var dialog = new ZENVELOR.CommonForms.LoadResultFrm(uiBase, Settings.Instance.ConfigSection.Calculation.DisplayRoomResultTexts);
                dialog.LoadAmenityResultsForDifferentDates = true;
                dialog.ResultDataSource = bindingSource;
                // The dialog is modal, so the command returns only after it closes.
                dialog.ShowDialog();
            }
            catch (Exception ex) {
                acCurEd.WriteMessage(ex.Message);
            }
                
        }

        //Selects an object by handle id
        [CommandMethod("SelectByHandleId")]
        public void SelectByHandleId()
        {
            try
            {
                ZENVELORBase UIBase = InitializeUIBase();

                var response = UIBase.EntityBll.GetUserOptions("\nEnter Handle Id of the object to Select: ", null);

                if (!string.IsNullOrWhiteSpace(response))
                {
                    var hexStr = response;

                    // convert the hex string into a 64 bit integer value
                    long intValue = Convert.ToInt64(hexStr, 16);
                    // Zero, and 16-digit values with the top bit set such as "FFFFFFFFFFFFFFFF"
                    // (which parse as negative), fall through to the invalid-handle message.
                    if (intValue > 0)
                    {
                        ObjectId objId = this.acCurDb.GetObjectId(false, new Handle(intValue), 0);

                        SelectionSet selSet = SelectionSet.FromObjectIds(new ObjectId[] { objId });

                        // The object becomes the implied (pickfirst) selection, ready for the next
                        // command.
                        this.acCurEd.SetImpliedSelection(selSet);
                        return;
                    }
                }

                // Also reached for a blank response, in which case the message begins with the
                // empty text.
                UIBase.EntityBll.DisplayMessage(response + " is not a valid handle id");

            }
            catch (Exception exc)
            {
                acCurEd.WriteMessage(exc.Message);
            }

        }

        #region   Experimental Stuff

        [CommandMethod("Triangulate")]
        public void Triangulate()
        {
            var blls = new TriangulateBll();
            blls.TriangulateFromCommand(true);
        }

        [CommandMethod("DrawModelGrid")]
        public void DrawModelGrid()
        {
            try
            {
                var uiBase = this.InitializeUIBase();
                
                var docAssetFolder = uiBase.EntityBll.DocumentAssetsFolder;
                var resp = uiBase.EntityBll.GetUserOptions("", new[] { "Proposed", "Existing" });
                // Any response starting with "e" in any case chooses EXISTING.MDS; anything else
                // chooses PROPOSED.MDS.
                var asset = resp.StartsWith("e", StringComparison.OrdinalIgnoreCase) ? "EXISTING.MDS" : "PROPOSED.MDS";
                var modelFilePath = Path.Combine(docAssetFolder, asset);

                // A null result ends the command quietly, without a message.
                var modelDetails = ProtoBufHelper.DeSerializeX<ModelDetails>(modelFilePath);
                if(modelDetails == null)
                    return;
                // AssetDir is set to the assets folder before the scene is loaded from it.
                modelDetails.AssetDir = docAssetFolder;

                var grid = new AccelerateBll().LoadScene(modelDetails, false) as Grid;
                // The grid is initialized before its cells are read for drawing.
                grid.Initialize();

                DrawModelGrid(grid, uiBase);

            }
            catch (Exception exc)
            {
                acCurEd.WriteMessage(exc.Message);
            }
        }

        /// <summary>
        /// Draws child grids first, depth first, then this grid's non-empty cells, so the nested
        /// levels and the parent level all appear.
        /// </summary>
        private void DrawModelGrid(Grid grid, ZENVELORBase uiBase)
        {
            // A grid with no non-empty cells draws nothing, and none of its child grids are
            // visited.
            if (grid.NonEmptyCells.Count > 0)
            {
                var translationPoint = uiBase.GetTranslationPoint();
                foreach (var item in grid.NonEmptyCells)
                {
                    // Only cells holding exactly one shape are checked for a nested grid; cells
                    // with several shapes are not descended into.
                    if (item.Value.Count != 1)
                        continue;

                    var childGridPos = item.Value[0];
                    var childGrid = grid.Shapes[childGridPos] as Grid;

                    if (childGrid != null)
                    {
                        DrawModelGrid(childGrid, uiBase);
                    }
                }

                //draw the cells
                var startPoint = new Point3D(grid.StartPoint.X, grid.StartPoint.Y, grid.StartPoint.Z);
                // Every non-empty cell key is drawn at this level, including cells whose content
                // was also drawn as a child grid above.
                uiBase.EntityBll.InsertCells(grid.NonEmptyCells.Keys.ToList(), grid.ResolutionX, grid.ResolutionY, startPoint, grid.CellSize, "Grid", translationPoint);
            }
        }

        #endregion


        [CommandMethod("ImportRadFile")]
        public void ImportRadFile()
        {
            try
            {
                var uiBase = this.InitializeUIBase();

                var filePath =
                    uiBase.EntityBll.GetUserOptions("radiance file path:", null);
                // A blank path or a path to a missing file ends the command with a message.
                if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath))
                {
                    uiBase.EntityBll.DisplayMessage("File does not exist: " + filePath);
                    return;
                }

                var faces = DravoVan.Integrator.RadianceInterface.RadianceRadGeometeryParser.ParseFile(filePath);

                foreach (var face in faces)
                {
                    // A layer is created for each face's LayerName before insertion, so faces
                    // sharing a layer name pass it to CreateLayer more than once.
                    uiBase.EntityBll.CreateLayer(face.LayerName, System.Drawing.Color.White, false, false);
                }

                // All parsed faces are inserted in a single call.
                uiBase.EntityBll.InsertFace(faces.ToArray());

            }
            catch (Exception exc)
            {
                acCurEd.WriteMessage(exc.Message);
            }
        }
    }
}

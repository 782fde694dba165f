/*
 * Provides AutoCAD commands that draw analysis geometry: triangles from a saved model scene, grid
 * points and triangles for picked rooms and amenities, per-room daylight factor legend images from
 * a saved calculation output file, and a bounding rectangle for each picked window. Each command
 * starts from InitializeUIBase or a new AmenityBll, asks the user for input, then works on the
 * picked or loaded entities. Every command body sits in a try block whose catch reports the
 * exception's message instead of letting it escape. The legend command rebuilds its calculation
 * and sky state from the deserialised ServiceDetails before processing any room. The window
 * command uses one transaction per window: it turns the polyline flat, reads its extents and turns
 * the corners and polyline back.
 */
using BridaNex;
using ZENVELOR;
using ZENVELOR.GetEntity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using acGeo = Autodesk.AutoCAD.Geometry;
using acApp=Autodesk.AutoCAD.ApplicationServices;
using ACDDL = Autodesk.AutoCAD.DatabaseServices;
using acEditInp = Autodesk.AutoCAD.EditorInput;
using DrasaVan.DataAccessLayer.Framework.AccelerateDataStructure;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.DiagramType;

namespace BraneNo.Autocad
{
	public partial class AutocadCommand
	{
        [Autodesk.AutoCAD.Runtime.CommandMethod("DrawModelTri")]
        public void DrawModelTriangle()
        {
            try
            {
                var braneNo = InitializeUIBase();
                // The prompt offers Proposed and Existing. Any answer starting with e or E loads
                // EXISTING.MDS, and every other answer, an empty one included, loads PROPOSED.MDS.
                var fileName = braneNo.EntityBll.GetUserOptions("", "Proposed", "Existing").StartsWith("e", StringComparison.OrdinalIgnoreCase) ? "EXISTING.MDS" : "PROPOSED.MDS";
                string savePath = Path.Combine(braneNo.EntityBll.DocumentAssetsFolder, fileName);


                // A null scene stops the command with a message naming the path that was read.
                var scene = SerializationHelper.ProtoBufHelper.DeSerializeX<ModelDetails>(savePath);
                if (scene == null)
                {
                    braneNo.EntityBll.DisplayMessage($"Failed to deserialise {savePath}");
                    return;
                }

                // AssetDir is set from the current document before the scene is loaded into the
                // accelerator.
                scene.AssetDir = braneNo.EntityBll.DocumentAssetsFolder;
                var acc = new AccelerateBll();
                // The result is used only when it is a Grid. Any other type becomes null through
                // the as cast and goes to the else branch, as does a Grid with no non-empty cells.
                AccelarateIntersect val = acc.LoadScene(scene, false) as Grid;
                if (val != null && ((Grid)val).NonEmptyCells.Count > 0)
                {
                    var mapTo = braneNo.GetTranslationPoint();
                    var lTriList = new List<LightTriangle>();
                    // Only LightTriangle shapes are kept, and other shape kinds in the grid are
                    // skipped.
                    foreach (var shape in val.Shapes)
                    {
                        if (shape is LightTriangle lTri)
                        {
                            lTriList.Add(lTri);
                        }
                    }

                    // All kept triangles are inserted in one call with the string Triangle,
                    // shifted by the point from GetTranslationPoint.
                    braneNo.EntityBll.InsertTriangles(lTriList.ToArray(), "Triangle", null, mapTo);
                }
                else
                {
                    // This message names the scene's AssetFilePath rather than savePath.
                    braneNo.EntityBll.DisplayMessage($"Failed to deserialise {scene.AssetFilePath}");
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the command, and only its message reaches the editor.
                acCurEd.WriteMessage(ex.Message);
            }
        }


        [Autodesk.AutoCAD.Runtime.CommandMethod("DrawRoomGridPoints")]
		public void DrawRoomGridPoints()
		{
			try
			{
				var braneNo = InitializeUIBase();
				// These four types are the only ones this command draws grid points for, and the
				// same list drives both the prompt and the Delete branch.
				var gridpointCalcType = new List<Helper.CalculationType>{ Helper.CalculationType.EC,
					Helper.CalculationType.DF,
					Helper.CalculationType.ROOM_DF,
					Helper.CalculationType.GLARE_TIME};
				var options = gridpointCalcType.Select(c => c.ToString()).ToList();

				// Delete is appended last, so the prompt shows the four type names followed by
				// Delete.
				options.Add("Delete");
				var userInput = braneNo.EntityBll.GetUserOptions("Calculation type. (Select Delete to remove old gridpoints)", options.ToArray());
				
				// Delete clears the grid point layer of each of the four types and ends the
				// command without asking for rooms.
				if ("Delete".Equals(userInput, StringComparison.OrdinalIgnoreCase))
				{
					foreach (var calcType in gridpointCalcType)
					{
						var layer = RoomBll.GridPointLayer(calcType);
						braneNo.EntityBll.DisplayMessage($"Clearing old Room Grid Points for {calcType}\n");
						braneNo.EntityBll.DeleteEntity(braneNo.EntityBll.GetEntitiesByLayer(layer));
					}
					return;
				}
				
				// A parsed type outside the four is rejected by the next check, whose message
				// lists every option, Delete included.
				var calculationType = Helper.ParseEnum<Helper.CalculationType>(userInput, true);				
				
				if (!gridpointCalcType.Contains(calculationType))
				{
					throw new Exception("Please select a valid Calculation type.\nIt must be one of the "+string.Join(", ", options));
				}

				// Old points for the chosen type are deleted before any room is picked, so an
				// empty pick still leaves that layer cleared.
				var roomLayer = RoomBll.GridPointLayer(calculationType);
				braneNo.EntityBll.DisplayMessage($"Clearing Previous Room Grid Points for {calculationType}\n");
				braneNo.EntityBll.DeleteEntity(braneNo.EntityBll.GetEntitiesByLayer(roomLayer));
				
				var rooms = braneNo.RoomBll.GetFromCommand("Pick Room polyline(s)", true);
				if (rooms.HasNoElement())
				{
					throw new Exception("Please select registered room polyline(s)\n");
				}
				braneNo.EntityBll.DisplayMessage($"Drawing Room Grid Points for {calculationType}\n");
				// Only ROOM_DF and GLARE_TIME ask for a regulation and a prepared room set. EC and
				// DF draw on the picked rooms as they are.
				if (calculationType == Helper.CalculationType.ROOM_DF || calculationType == Helper.CalculationType.GLARE_TIME)
				{
					// The BREEAM2014 name is shown with a hyphen instead of its underscore. The
					// answer's hyphens are turned back into underscores before parsing, so the
					// shown name maps back to the enum value.
					var regOptions = new[]{ Helper.Regulations.BREEAM2014.ToString().Replace("_","-"), Helper.Regulations.BREEAM.ToString(), Helper.Regulations.MGROSS.ToString() };
					var choice = Helper.ParseEnum<Helper.Regulations>(braneNo.EntityBll.GetUserOptions("Select Regulation. Used For offset from wall.", regOptions).Replace("-","_"), true);
					var getRoom = GetEntityBase.GetInstance(calculationType);
					// MovingOffset is taken from the first vertex of the first picked room's face,
					// which relies on the empty-selection check above.
					var serviceDetails = new ServiceDetails { Rooms = rooms, Calc_Type = calculationType, MovingOffset = braneNo.GetTranslationPoint(rooms[0].Face.Vertecies[0]), Regulation = choice };
					getRoom.PrepareEntity("select", serviceDetails);
					// rooms is reread from serviceDetails after PrepareEntity, so the loop below
					// draws whatever room list that call left there.
					rooms = serviceDetails.Rooms;
				}
                
				foreach (var room in rooms)
				{
					// Each room stores the calculation type before it is drawn for the TOTAL
					// group.
					room.CalculationType = calculationType;
					braneNo.RoomBll.DrawGridPoints(room, calculationType, Helper.GROUPS.TOTAL, true,false);
				}
			}
			catch (Exception ex)
			{
				acCurEd.WriteMessage(ex.Message);
			}
		}

		[Autodesk.AutoCAD.Runtime.CommandMethod("DrawRoomTri")]
		public void DrawRoomTriangles()
		{
			try
			{
				var braneNo = InitializeUIBase();
				// An empty pick ends this command silently, whereas the grid point command throws.
				var rooms = braneNo.RoomBll.GetFromCommand("Pick room polyline(s)", true);
				if (rooms.HasNoElement())
				{
					return ;
				}
				foreach (var room in rooms)
				{
					braneNo.RoomBll.DrawTriangles(room);
				}
			}
			catch (Exception ex)
			{
				acCurEd.WriteMessage(ex.Message);
			}
		}

		[Autodesk.AutoCAD.Runtime.CommandMethod("DrawAmenityGridPoints")]
		public void DrawAmenityGridPoints()
		{
			try
			{
				// The amenity commands build an AmenityBll directly instead of calling
				// InitializeUIBase.
				var braneNo = new DrasaVan.BusinessLayer.AmenityBll(true);
				var amenities = braneNo.GetFromCommand("Select amenity polyline(s)...", true);
				if (amenities.HasNoElement())
				{
					return ;
				}
				foreach (var amenity in amenities)
				{
					// Amenity grid points are drawn for ROOM_SC and the TOTAL group, and the user
					// picks no calculation type.
					braneNo.DrawGridPoints(amenity, Helper.CalculationType.ROOM_SC, Helper.GROUPS.TOTAL, true,false);
				}
			}
			catch (Exception ex)
			{
				acCurEd.WriteMessage(ex.Message);
			}
		}

		[Autodesk.AutoCAD.Runtime.CommandMethod("DrawAmenityTri")]
		public void DrawAmenityTriangles()
		{
			try
			{
				var braneNo = new DrasaVan.BusinessLayer.AmenityBll(true);
				var amenites = braneNo.GetFromCommand("Select amenity polyline(s)...", true);
				
				foreach (var amenity in amenites)
				{
					braneNo.DrawTriangles(amenity);
				}
			}
			catch (Exception ex)
			{
				acCurEd.WriteMessage(ex.Message);
			}
		}
        
        
        [Autodesk.AutoCAD.Runtime.CommandMethod("DFLegend")]
        public void DFLegendBreakdown()
        {
            try
            {
                var braneNo = InitializeUIBase();

                // The dialog opens in the document's tasks folder with the name pattern DF* and
                // lists only .OUT files. Cancelling ends the command before any room is picked.
                OpenFileDialog openFileDialog = new OpenFileDialog
                {
                    CheckFileExists = true,
                    CheckPathExists = true,
                    FileName = "DF*",
                    DefaultExt = "SELLARIO Daylight Calculation Output File|*.OUT",
                    Filter = "SELLARIO Daylight Calculation Output File|*.OUT",
                    InitialDirectory = braneNo.EntityBll.DocumentTasksFolder,
                    Title = "Open calculation output files",
                };
                if (openFileDialog.ShowDialog() == DialogResult.Cancel) { return; }

                var rooms = braneNo.RoomBll.GetFromCommand("Pick room(s) polyline.", true);

                if (rooms.HasNoElement())
                {
                    throw new Exception("Please select registered room polyline(s)\n");
                }

                List<Room> selectedRooms = new List<Room>();
                // Room data come from the deserialised file, not from the drawing. Only file rooms
                // whose UniqueId matches a picked room are kept, so a picked room absent from the
                // file gets no image.
                var service = SerializationHelper.ProtoBufHelper.DeSerialize<ServiceDetails>(openFileDialog.FileName);
                foreach (var room in service.Rooms)
                {
                    if (rooms.Any(r => r.UniqueId == room.UniqueId))
                    {
                        selectedRooms.Add(room);
                    }
                }
				// The calculation is rebuilt from the rendering method, type, regulation, size,
				// raytracing method, location, local time and glare divisions stored in the file.
				var calcbll = CalculationFactory.CreateCalculation(service.RenderingMethod, service.Calc_Type, service.Regulation, width:service.Width, height:service.Height, service.RaytracingMethod, false, false, service.LocationInfo, service.LocalTime, service.GlareViewDivs);

				// SkyDistribution is set from the file's sky type, longitude, latitude, timezone
				// and local time, and MakeMax100 is applied before any room result is processed.
				SkyIlluminance.SkyDistribution = SkyIlluminanceFactory.CreateBySkyType(service.SkyDistrib, service.LocationInfo.Longitude, service.LocationInfo.Latitude, service.LocationInfo.Timezone, service.LocalTime, skymapFilepath: "", zenithRad: -1);
				SkyIlluminance.SkyDistribution.MakeMax100();				
				var roomBll = GetEntityBase.GetInstance(Helper.CalculationType.DF);
				var roomReg = DrasaVan.BusinessLayer.RegisterBlls.RoomRegisterBll.GetInstance();
				
				var facadeBll = new DrasaVan.BusinessLayer.FacadeBll();
				// The writer is given the file's calculation type and regulation, and is set to
				// show ratios with steps, before the legend info is attached.
				var writeResults = ZENVELOR.WriteResults.WriteResultsFacadeBase.GetInstance(braneNo.EntityBll, facadeBll, conn, new DrasaVan.Notification.Events());
				writeResults.ShowRatioWithSteps = true;
				writeResults.calculationType = service.Calc_Type;
				writeResults.regulation = service.Regulation;
				string imgDir = Path.Combine(braneNo.EntityBll.DocumentJobFolder, "Images", "DFResultLegend");
				// Images go to Images/DFResultLegend under the job folder. CreateDirectory does
				// nothing if the folder already exists.
				Directory.CreateDirectory(imgDir);
                // Settings are loaded before Instance is read. legendMode is passed by ref, and
                // the value that GetCalcTypeActiveLegendInfo leaves in it is the one used for each
                // group below.
                DrasaVan.BusinessLayer.Settings.LegendSettings.Load();
                var legendMode = DrasaVan.BusinessLayer.Settings.LegendSettings.Instance.LegendMode;
                writeResults.calcTypeLegendInfo = DrasaVan.BusinessLayer.Settings.LegendSettings.Instance.GetCalcTypeActiveLegendInfo(Helper.CalculationType.DF, ref legendMode);
                
                // Each group the file holds maps to the result slot it fills (EXISTING 0, PROPOSED 1).
                // If the file holds neither group, no images are written.
                var groupDict = new Dictionary<Helper.GROUPS, int>();
                if (service.RenderingGroups.Contains(Helper.GROUPS.EXISTING))
                {
                    groupDict[Helper.GROUPS.EXISTING] = 0;
                }

                if (service.RenderingGroups.Contains(Helper.GROUPS.PROPOSED))
                {
                    groupDict[Helper.GROUPS.PROPOSED] = 1;
                }
                foreach (var room in selectedRooms)
                {
                    // Rooms without area grid points are skipped and get no image.
                    if (!room.AreaGridPoints.HasNoElement())
                    {
						room.CalculationType = Helper.CalculationType.DF;

						var meshes = new List<Mesh>();
						// All grid points of a room go into this one mesh, and meshes holds only
						// it.
						var mesh = new Mesh { SurfaceArea = 0 };
						for (var i = 0; i < room.AreaGridPoints.Count; i++)
                        {
                            var grid = new Quad();
                            // Each result is multiplied by 100 before it is written out, so 0.02
                            // becomes 2.
                            grid.Results = room.AreaGridPoints[i].Results;
                            for (var r =0; r < grid.Results.Length; r++)
                            {
                                grid.Results[r] *= 100;
                            }
                            grid.Face.Area = room.AreaGridPoints[i].Area;
                            // SurfaceArea is the sum of the grid point areas, so four points of
                            // 0.25 give 1.0.
                            mesh.SurfaceArea += grid.Face.Area;

                            mesh.Quads.Add(grid);
                        }
						meshes.Add(mesh);

                        foreach (var group in groupDict)
                        {
							// For each group, the room is first processed with the file's minimum
							// grid point distance from the perimeter. The group's legend results
							// are then initialised, and the same meshes are gathered into slot
							// First or Second.
							calcbll.ProcessResult(room, group.Key, new Tuple<double>(service.GridpointMinDistFromRoomPerimeter));
                            writeResults.calcTypeLegendInfo.InitializeLegendResults(legendMode, group.Key);
                            // The facade writer names result slots 0 and 1 First and Second.
                            writeResults.GetFacadeMeshResults(meshes, group.Value == 0 ? Helper.GROUPS.First : Helper.GROUPS.Second);

                            // A name looks like "DF_BREEAM_PROPOSED_Legend_" followed by the room id.
                            // An existing image with the same name is overwritten.
                            var title = $"DF_{service.Regulation}_{group.Key}_Legend_{room.UniqueId}";
                            var imgPath = Path.Combine(imgDir, title + ".png");
                            // The image uses the key text colour from the legend settings.
                            writeResults.calcTypeLegendInfo.CreateLegendResultImage(imgPath, title, DrasaVan.BusinessLayer.Settings.LegendSettings.Instance.LegendKeyTextColor, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors in this command go to a message box titled DF Legend rather than to the
                // editor.
                MessageBox.Show(ex.Message, "DF Legend", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("MinBB")]
        public void CalcMinBB()
        {
            try
            {
                var braneNo = InitializeUIBase();
                var windows = braneNo.WindowBll.GetFromCommand("\nSelect window(s)...", false);
                if (windows.HasNoElement())
                {
                    return;
                }

                // cs3d is the world frame, so the rotations below turn about the world Z and X
                // axes through the chosen centres.
                var cs3d = new acGeo.CoordinateSystem3d(acGeo.Point3d.Origin
                                                                    , acGeo.Vector3d.XAxis
                                                                    , acGeo.Vector3d.YAxis);

                foreach (var aWindow in windows)
                {
                    // Each window runs in its own transaction. Only Commit keeps the moved
                    // polyline and the four new points.
                    double rad = 0;
                    using (var acTrans = acCurDb.TransactionManager.StartTransaction())
                    {
                        ACDDL.Polyline polyline = acTrans.GetObject((ACDDL.ObjectId)aWindow.Face.Id.SessionId, ACDDL.OpenMode.ForRead) as ACDDL.Polyline;
                        // A face whose normal points straight up gives no horizontal direction
                        // from its normal, so the angle is taken from its longest straight
                        // segment. Every other face uses its normal.
                        if (aWindow.Face.Normal.X == 0 && aWindow.Face.Normal.Y == 0 && aWindow.Face.Normal.Z > 0)
                        {
                            int index = 0;
                            double length = 0;

                            // Arc segments are skipped. The strict comparison keeps the first of
                            // equally long segments, and index stays 0 when no segment is a line.
                            for (int i = 0; i < polyline.NumberOfVertices; i++)
                            {
                                if (polyline.GetSegmentType(i) == ACDDL.SegmentType.Line)
                                {
                                    var line = polyline.GetLineSegmentAt(i);

                                    if (line.Length > length)
                                    {
                                        length = line.Length;
                                        index = i;
                                    }
                                }
                            }
                            var aLine = polyline.GetLineSegmentAt(index);
                            rad = new Vector(aLine.Direction.X, aLine.Direction.Y,aLine.Direction.Z).GetXY90AngleFrom();

                        }
                        else
                        {
                            rad = aWindow.Face.Normal.GetXY90AngleFrom();
                        }
                        // The centre of the world extents is the pivot for the turn about Z.
                        acGeo.Extents3d E = polyline.GeometricExtents;
                        acGeo.Point3d a3DMaxPoint = E.MaxPoint;
                        acGeo.Point3d a3DMinPoint = E.MinPoint;
                        acGeo.Point3d a3DCenterPoint = new acGeo.Point3d((a3DMinPoint.X + a3DMaxPoint.X) / 2, (a3DMinPoint.Y + a3DMaxPoint.Y) / 2, (a3DMinPoint.Z + a3DMaxPoint.Z) / 2);

                        polyline.UpgradeOpen();

                        // After the turn about Z, the normal's X must be zero for the later turn
                        // about X to lay the polyline flat.
                        polyline.TransformBy(acGeo.Matrix3d.Rotation(rad, cs3d.Zaxis, a3DCenterPoint));

                        // If X is not zero, the message is written and break leaves the window
                        // loop. The transaction is disposed without Commit, so this window's turn
                        // is dropped and the remaining windows are not handled.
                        if (!DrasaVan.DataAccessLayer.Framework.Entity.isZero(polyline.Normal.X))
                        {
                            acCurEd.WriteMessage($"{aWindow.UniqueId} Z rotation failed.");
                            break;
                        }
                        double zrad = 0;
                        // atan2 of Z and Y gives the normal's angle in the YZ plane, and adding
                        // π/2 puts zrad in (−π/2, 3π/2]. Turning by −zrad about X sets that angle
                        // to −π/2, so the normal ends along −Z. For a normal (0, 1, 0), atan2 is
                        // 0, zrad is π/2, and the turn maps the normal to (0, 0, −1).
                        zrad = Math.Atan2(polyline.Normal.Z, polyline.Normal.Y);
                        zrad = (((Math.PI / 2) + zrad));
                        var E2 = polyline.GeometricExtents;
                        acGeo.Point3d a3DMaxPoint2 = E2.MaxPoint;
                        acGeo.Point3d a3DMinPoint2 = E2.MinPoint;
                        // The centre of these extents is the pivot for the turn that lays the
                        // polyline flat.
                        acGeo.Point3d a3DCenterPoint2 = new acGeo.Point3d((a3DMinPoint2.X + a3DMaxPoint2.X) / 2, (a3DMinPoint2.Y + a3DMaxPoint2.Y) / 2, (a3DMinPoint2.Z + a3DMaxPoint2.Z) / 2);
                        polyline.UpgradeOpen();
                        polyline.TransformBy(acGeo.Matrix3d.Rotation(-zrad, cs3d.Xaxis, a3DCenterPoint2));

                        polyline.UpgradeOpen();
                        // Once the polyline is flat, its X and Y extents bound it in its own
                        // plane, and the corners are placed at the minimum Z.
                        var E3 = polyline.GeometricExtents;
                        acGeo.Point3d a3DMaxPoint3 = E3.MaxPoint;
                        acGeo.Point3d a3DMinPoint3 = E3.MinPoint;
                        acGeo.Point3d a3DCenterPoint3 = new acGeo.Point3d((a3DMinPoint3.X + a3DMaxPoint3.X) / 2, (a3DMinPoint3.Y + a3DMaxPoint3.Y) / 2, (a3DMinPoint3.Z + a3DMaxPoint3.Z) / 2);

                        // bottomLeft is (minX, minY), bottomRight is (minX, maxY), topRight is
                        // (maxX, maxY) and topLeft is (maxX, minY).
                        ACDDL.DBPoint bottomLeft = new ACDDL.DBPoint(new acGeo.Point3d(a3DMinPoint3.X, a3DMinPoint3.Y, a3DMinPoint3.Z));
                        ACDDL.DBPoint bottomRight = new ACDDL.DBPoint(new acGeo.Point3d(a3DMinPoint3.X, a3DMaxPoint3.Y, a3DMinPoint3.Z));
                        ACDDL.DBPoint topRight = new ACDDL.DBPoint(new acGeo.Point3d(a3DMaxPoint3.X, a3DMaxPoint3.Y, a3DMinPoint3.Z));
                        ACDDL.DBPoint topLeft = new ACDDL.DBPoint(new acGeo.Point3d(a3DMaxPoint3.X, a3DMinPoint3.Y, a3DMinPoint3.Z));

                        ACDDL.BlockTable acBlkTbl;
                        acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId, ACDDL.OpenMode.ForRead) as ACDDL.BlockTable;

                        ACDDL.BlockTableRecord acBlkTblRec;
                        // Model space is opened for write so the points can be appended. Each
                        // point is then added to the transaction after AppendEntity.
                        acBlkTblRec = acTrans.GetObject(acBlkTbl[ACDDL.BlockTableRecord.ModelSpace], ACDDL.OpenMode.ForWrite) as ACDDL.BlockTableRecord;

                        acBlkTblRec.AppendEntity(bottomLeft);
                        acTrans.AddNewlyCreatedDBObject(bottomLeft, true);

                        acBlkTblRec.AppendEntity(topLeft);
                        acTrans.AddNewlyCreatedDBObject(topLeft, true);

                        acBlkTblRec.AppendEntity(bottomRight);
                        acTrans.AddNewlyCreatedDBObject(bottomRight, true);

                        acBlkTblRec.AppendEntity(topRight);
                        acTrans.AddNewlyCreatedDBObject(topRight, true);

                        // The corners and the polyline are turned back by zrad about X around the
                        // centre of the flat extents, not around the centre used for the
                        // flattening turn.
                        bottomLeft.TransformBy(acGeo.Matrix3d.Rotation(zrad, cs3d.Xaxis, a3DCenterPoint3));
                        bottomRight.TransformBy(acGeo.Matrix3d.Rotation(zrad, cs3d.Xaxis, a3DCenterPoint3));
                        topRight.TransformBy(acGeo.Matrix3d.Rotation(zrad, cs3d.Xaxis, a3DCenterPoint3));
                        topLeft.TransformBy(acGeo.Matrix3d.Rotation(zrad, cs3d.Xaxis, a3DCenterPoint3));

                        polyline.TransformBy(acGeo.Matrix3d.Rotation(zrad, cs3d.Xaxis, a3DCenterPoint3));

                        acGeo.Extents3d E4 = polyline.GeometricExtents;
                        acGeo.Point3d a3DMaxPoint4 = E4.MaxPoint;
                        acGeo.Point3d a3DMinPoint4 = E4.MinPoint;

                        acGeo.Point3d a3DCenterPoint4 = new acGeo.Point3d((a3DMinPoint4.X + a3DMaxPoint4.X) / 2, (a3DMinPoint4.Y + a3DMaxPoint4.Y) / 2, (a3DMinPoint4.Z + a3DMaxPoint4.Z) / 2);

                        // The turn about Z is undone about the first centre, the one it was made
                        // about, so the corners and the polyline land where the window was.
                        bottomLeft.TransformBy(acGeo.Matrix3d.Rotation(-rad, cs3d.Zaxis, a3DCenterPoint));
                        bottomRight.TransformBy(acGeo.Matrix3d.Rotation(-rad, cs3d.Zaxis, a3DCenterPoint));
                        topRight.TransformBy(acGeo.Matrix3d.Rotation(-rad, cs3d.Zaxis, a3DCenterPoint));
                        topLeft.TransformBy(acGeo.Matrix3d.Rotation(-rad, cs3d.Zaxis, a3DCenterPoint));

                        polyline.TransformBy(acGeo.Matrix3d.Rotation(-rad, cs3d.Zaxis, a3DCenterPoint));
                        // Commit keeps this window's moved polyline and its four corner points.
                        acTrans.Commit();
                    }
                }

            }
            catch (Exception ex)
            {
                acCurEd.WriteMessage(ex.Message);
            }

        }
    }
}

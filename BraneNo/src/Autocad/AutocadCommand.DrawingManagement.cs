/*
 * Runs AutoCAD commands that flip or level window polylines, subtract cutback solids, build
 * building, section and internal layers, and compute a sky component at picked points. Each
 * command gets a UI base from InitializeUIBase, asks the user through its EntityBll, and writes
 * any exception to the editor instead of rethrowing it. SpinWindows and SlopeWindows first turn
 * the selected polylines into Face objects, then open each underlying Polyline by its session id
 * inside a transaction to transform it. The layer commands build names from window building and
 * floor names or from a user suffix, then delete and recreate a named layer filter. CalcHrSC moves
 * picked points and the room into the frame returned by LoadModel, calculates each point, and
 * moves each point back before printing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;

using BridaNex;

using ZENVELOR.UIBase;

using ZENVELORHelper;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

using Face = DrasaVan.DataAccessLayer.Framework.Face;
using Line = Autodesk.AutoCAD.DatabaseServices.Line;
using DrasaVan.BusinessLayer.DiagramType;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.BusinessLayer.Calculation;
using ZENVELOR.WPFControls.View;
using DrasaVan.BusinessLayer;

namespace BraneNo.Autocad
{
	public partial class AutocadCommand
	{
		#region Drawing Management

		/// <summary>
		/// Shows, flips or removes the normal lines of selected faces, drawing each normal as a
		/// line on its own layer.
		/// </summary>
		[CommandMethod("SpinWindows")]
		public void SpinWindows()
		{
			try
			{
				// Length of each normal line drawn from the face centre, in drawing units.
				double rotationLength = 0.5;
				string layerName = "WindowNormals";

				var uiBase = this.InitializeUIBase();

				// The answer is tested only by lowercase prefixes: "r" removes the normals, "sp"
				// spins and "d" displays.
				string option = uiBase.EntityBll.GetUserOptions("\nChoose Option", new[] { "Display Normal", "Spin", "Remove Normal" });
				if (option.StartsWith("r"))
				{
					// Removing normals needs no selection: every entity on the normals layer is
					// deleted, and the command ends here.
					ID[] normalIds = uiBase.EntityBll.GetEntitiesByLayer(layerName);
					uiBase.EntityBll.DeleteEntity(normalIds);
					return;
				}

				ID[] ids = uiBase.EntityBll.GetEntitiesFromCommand("\npick polylines(s):", FilterType.Polyline, null);
				if (ids.HasNoElement())
				{
					uiBase.EntityBll.DisplayMessage("No polylines selected");
					return;
				}

				List<Face> faces = new List<Face>();
				// Counts kept faces whose layer name does not contain "window", ignoring case;
				// they stay in the list and are spun only if the user confirms below.
				int notWindows = 0;
				foreach (ID id in ids)
				{
					if (id == null)
						continue;

					Face f = uiBase.EntityBll.GetFaceBy(id);
					if (f == null)
						continue;

					faces.Add(f);
					if (!f.LayerName.ToLower().Contains("window"))
						notWindows++;
				}

				if (faces.Count == 0)
				{
					uiBase.EntityBll.DisplayMessage("Please select a valid polyline to Spin");
					return;
				}

				this.conn.StartTransaction();
				bool doSpin = option.StartsWith("sp");
				bool display = option.StartsWith("d");
				if (!doSpin && !display)
					return;
				// Normals from an earlier run are deleted first, so each face shows at most one
				// line, drawn in this run.
				if (uiBase.EntityBll.LayerExist(layerName, this.conn))
				{
					ID[] normalIds = uiBase.EntityBll.GetEntitiesByLayer(layerName, this.conn);
					uiBase.EntityBll.DeleteEntity(normalIds, this.conn);
				}
				uiBase.EntityBll.CreateLayer(layerName, Color.Cyan, false, false, false, this.conn, false, 0);

				// The confirmation comes after the transaction has started and the old normals are
				// deleted. Answering "No", or cancelling, returns without committing.
				if (doSpin && notWindows > 0)
				{
					string message = $"\n{notWindows} faces are not window layers. Do you still want to Spin them?";
					if (!uiBase.EntityBll.GetUserOptions(message, new[] { "Yes", "No" }).ToLower().StartsWith("y"))
						return;
				}

				var trans = this.conn.CurrentTransaction as Transaction;
				foreach (Face face in faces)
				{
					// The session id is cast to an ObjectId; a face whose entity is not a Polyline
					// is skipped.
					Polyline pL = trans.GetObject((ObjectId)face.Id.SessionId, OpenMode.ForWrite) as Polyline;
					if (pL == null)
						continue;

					if (doSpin)
					{
						Point3d ptCenterOfFace = new Point3d(face.Centre.X, face.Centre.Y, face.Centre.Z);
						// The face is mirrored in its own plane, which reverses its normal and keeps
						// every corner where it is, so it points the other way in its own place
						// whatever its outline (a half turn about an axis in its plane also mirrored
						// an outline that is not symmetric about that axis, such as a stair window).
						pL.TransformBy(Matrix3d.Mirroring(new Autodesk.AutoCAD.Geometry.Plane(ptCenterOfFace, pL.Normal)));
					}

					if (display || doSpin)
					{
						// The normal is read from the polyline after any spin, so the line shows
						// the new direction; a normal (0,1,0) at centre (2,0,1) ends at (2,0.5,1)
						// before a spin and at (2,-0.5,1) after it.
						Point3d ptCenterOfFace = new Point3d(face.Centre.X, face.Centre.Y, face.Centre.Z);
						Line line1 = new Line(ptCenterOfFace, ptCenterOfFace.Add(pL.Normal.MultiplyBy(rotationLength)))
						{
							Layer = layerName
						};

						// The block table and model space are opened again for each face inside
						// the same transaction.
						BlockTable bt = trans.GetObject(this.acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
						BlockTableRecord btr =
							trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
						if (btr == null) continue;
						// The using disposes the line wrapper once it has been appended and handed
						// to the transaction.
						using (line1)
						{
							btr.AppendEntity(line1);
							trans.AddNewlyCreatedDBObject(line1, true);
						}
					}
				}

				// Every spin and every new line is committed together here, so an early return
				// leaves none of them.
				this.conn.CommitTransaction();
			}
			catch (System.Exception ex)
			{
				acCurEd.WriteMessage(ex.Message);
			}
			finally
			{
				// Runs on every path, whether the transaction was committed, left uncommitted by a
				// return, or ended by an exception.
				this.conn?.Dispose(false);
			}
		}

		/// <summary>
		/// Finds window polylines that lean slightly from vertical and either highlights them or
		/// rotates them upright, repeating while the user picks Display.
		/// </summary>
		[CommandMethod("SlopeWindows")]
		public void SlopeWindows()
		{
			double tol = 1.5; //degree
			try
			{
				var uiBase = this.InitializeUIBase();
				PromptResult strRes = this.acCurEd.GetString("\nTolerance:(ESC to default 1.5 Degrees)");
				if (strRes.Status == PromptStatus.OK)
				{
					// tolerance status to detect window inclinations
					tol = UIHelper.Parse(strRes.StringResult, tol);
				}

				// A zero or negative tolerance falls back to the 1.5 degree default.
				if (tol < double.Epsilon)
					tol = 1.5;
				double radTol = tol.ToRadian();

				ID[] ids;
				string option = string.Empty;
				List<Face> faces = new List<Face>();
				// Faces survive between passes, so a Fix chosen after a Display can reuse the
				// faces already selected.
				do
				{
					option = uiBase.EntityBll.GetUserOptions("\nChoose Option", new[] { "Display", "Fix", "Quit" });
					if (option.StartsWith("q"))
						break;

					// A new selection is made unless faces exist, Fix was chosen and the user
					// answers yes.
					string yesOrNo = "no";
					if (faces.HasElement() && option.StartsWith("f"))
						yesOrNo = uiBase.EntityBll.GetUserOptions("\nFix already selected polylines", new[] { "Yes", "No" });

					if (!yesOrNo.StartsWith("y"))
					{
						/* Note Because 'SessionID' is in-memeory,  the window ref must be fetch from the dwg session variable.
						 * Database objects read up from external reference drawing under external transaction cannot be commited into an internal transaction
						 * Internal Transaction only commit Database objects created from an internal transaction. */
						ids = uiBase.EntityBll.GetEntitiesFromCommand("\npick polylines(s):", FilterType.Polyline, null);
						if (ids.HasNoElement())
						{
							uiBase.EntityBll.DisplayMessage("No polylines selected");
							return;
						}

						faces = new List<Face>();
						foreach (ID id in ids)
						{
							if (id == null)
								continue;

							Face f = uiBase.EntityBll.GetFaceBy(id);
							// Only faces on layers containing "window" are kept; others are
							// dropped silently, unlike SpinWindows, which asks about them.
							if (f != null && f.LayerName.ToLower().Contains("window"))
								faces.Add(f);
						}

						if (faces.Count == 0)
						{
							uiBase.EntityBll.DisplayMessage(
								"Only the polylines in Window_Polylines or Registered_Windows can be fixed");
							return;
						}
					}

					int count = 0;
					int inclined = 0;
					// Clears the highlight left by an earlier Display pass.
					uiBase.EntityBll.UnHighLight();

					// This command opens its own transaction on the current database, not the
					// connection used by SpinWindows.
					using (var tx = acCurDb.TransactionManager.StartTransaction())
					{
						List<ID> inclines = new List<ID>();
						foreach (Face fc in faces)
						{
							Polyline pL = tx.GetObject((ObjectId)fc.Id.SessionId, OpenMode.ForWrite) as Polyline;
							if (pL == null)
								continue;

							// Faces for which IsSlope returns false are left alone in both modes.
							if (!fc.IsSlope())
								continue;

							if (option.StartsWith("f"))
							{
								// Horizontal point at the center of the plane
								Point3d ptCenterOfFace = new Point3d(fc.Centre.X, fc.Centre.Y, fc.Centre.Z);
								var nVector = new Autodesk.AutoCAD.Geometry.Vector3d(fc.Normal.X, fc.Normal.Y, fc.Normal.Z);
								double angle = nVector.GetAngleTo(Autodesk.AutoCAD.Geometry.Vector3d.ZAxis);
								// delta is the normal's tilt from horizontal: a normal at 88.8
								// degrees to Z gives delta 1.2 degrees, within the 1.5 default,
								// while one at exactly 90 degrees gives 0.
								double delta = Math.PI / 2 - angle;
								// rotate window to make window Vertical
								if (delta < radTol && delta > -radTol)
								{
									Helper.Logger.Log(
										$"The window polyline is inclined by {delta.ToDegree()} degrees!\n");
									// This vector is horizontal
									Vector horizontal = new Vector(fc.Normal.X, fc.Normal.Y, 0d);
									horizontal.Normalize();

									// The axis is horizontal and at right angles to the normal's
									// horizontal part, through the face centre; rotating by delta
									// about it brings the normal to 90 degrees from Z, so the
									// window stands vertical.
									var v = new Autodesk.AutoCAD.Geometry.Vector3d(horizontal.X, horizontal.Y, horizontal.Z);
									Autodesk.AutoCAD.Geometry.Vector3d rotatedVector = v.RotateBy(Math.PI / 2, Autodesk.AutoCAD.Geometry.Vector3d.ZAxis);
									pL.TransformBy(Matrix3d.Rotation(delta, rotatedVector, ptCenterOfFace));
									count++;
								}
							}
							else if (option.StartsWith("d"))
							{
								var nVector = new Autodesk.AutoCAD.Geometry.Vector3d(fc.Normal.X, fc.Normal.Y, fc.Normal.Z);
								double angle = nVector.GetAngleTo(Autodesk.AutoCAD.Geometry.Vector3d.ZAxis);
								double delta = Math.PI / 2 - angle;
								// Display keeps the same band as Fix: tilts of tol or more either
								// way are not reported.
								if (delta >= radTol || delta <= -radTol)
									continue;

								inclines.Add(fc.Id);
								inclined += 1;
							}
						}

						// Committed in both modes; in Display mode no polyline was changed.
						tx.Commit();

						if (option.StartsWith("f") && count > 0)
							uiBase.EntityBll.DisplayMessage($"{count} window(s) are set to Zero inclination\n");

						if (option.StartsWith("d"))
						{
							// Zero inclined windows are reported as "None of the" instead of 0.
							string inclinedCount = inclined == 0 ? "None of the" : inclined.ToString();
							uiBase.EntityBll.DisplayMessage($"{inclinedCount} window(s) are inclined below {tol} Degrees\n");
							uiBase.EntityBll.HighLight(inclines.ToArray());
						}
					}
				} while (option.StartsWith("d"));

				// Reached only by leaving the loop; the returns on an empty or non-window
				// selection skip this unhighlight.
				uiBase.EntityBll.UnHighLight();
			}
			catch (System.Exception ex)
			{
				acCurEd.WriteMessage(ex.Message);
			}
		}

		/// <summary>
		/// Passes a TDR delay in seconds to the helper executable and runs it as administrator.
		/// </summary>
		[CommandMethod("SetTdrDelay")]
		public void SetTdrDelay()
		{
			PromptResult strRes = this.acCurEd.GetString("Enter number of delays in seconds:");

			if (strRes.Status != PromptStatus.OK)
			{
				return;
			}

			// A failed parse leaves delay at 0, so text such as "abc" becomes 20 and the argument
			// "-tdr 20".
			_ = int.TryParse(strRes.StringResult, out int delay);
			if (delay <= 0)
			{
				delay = 20;
			}

			// The executable is looked for in the folder of the running assembly.
			string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			var exeDirectory = Path.Combine(path, "ElteDor.exe");
			string exeCommand = "-tdr " + delay.ToString();

			Helper.RunCommandAsAdmin(path, exeDirectory, exeCommand);
		}

		#endregion Drawing Management

		#region Import Rooms from Revit

		/// <summary>
		/// Shows the import form unless the UI base reports an initialize error or a form of that
		/// name is already open.
		/// </summary>
		public void ImportRevitRooms()
		{
			const string frmName = "ImportEntityFrm";
			const string mName = "ImportEntity";
			ZENVELOR.UIBase.ZENVELORBase uiBase = this.InitializeUIBase();
			if (ZENVELOR.FormHelper.HasInitializeError(uiBase, mName))
				return;

			if (UIHelper.IsFormOpen(frmName, true))
				return;

			var frm = new ImportEntityFrm();
			this.ShowForm(frm, true);
		}

		#endregion Import Rooms from Revit

		#region Subtract Cutback From Rooms

		/// <summary>
		/// Subtracts every selected cutback solid from every selected proposed solid, with both
		/// selections limited to 3DSOLID entities.
		/// </summary>
		[CommandMethod("SubtractCutback")]
		public void SubtractCutback()
		{
			try
			{
				var options = new PromptSelectionOptions
				{
					MessageForAdding = "Select Proposed solids to subtract...",
				};

				ZENVELOR.UIBase.ZENVELORBase uiBase = this.InitializeUIBase();

				var filter = new SelectionFilter(new[]
				{
					new TypedValue((int) DxfCode.Start, "3DSOLID"),
				});

				PromptSelectionResult selRes = this.acCurEd.GetSelection(options, filter);
				if (selRes.Status != PromptStatus.OK)
					return;

				ObjectId[] proposedIds = selRes.Value.GetObjectIds();
				// The same options object is reused, with only the prompt text changed for the
				// second selection.
				options.MessageForAdding = "Select Cutback solids...";
				selRes = this.acCurEd.GetSelection(options, filter);
				if (selRes.Status != PromptStatus.OK)
					return;

				ObjectId[] cutBackIds = selRes.Value.GetObjectIds();
				string layerName = "CutbackInterference";
				uiBase.EntityBll.CreateLayer(layerName, Color.FromArgb(255, 191, 0), false, false, false, null, false, 50);

				// Each pair is tried once, so 3 proposed solids and 2 cutbacks make 6 subtraction
				// attempts, in proposed-solid order.
				foreach (ObjectId propId in proposedIds)
				{
					foreach (ObjectId cutBackId in cutBackIds)
					{
						ID id1 = new ID(propId);
						ID id2 = new ID(cutBackId);

						try
						{
							uiBase.EntityBll.BooleanOperation(id1, id2, Helper.BooleanOperation.Subtract, true,
								layerName);
						}
						catch (ArithmeticException)
						{
							// An ArithmeticException is handled by deleting the proposed solid.
							// The remaining cutbacks are then skipped for this solid.
							uiBase.EntityBll.DisplayMessage("Failed to deleted subtracted proposed solid with id " +
															propId + "So manually deleted the solid");
							uiBase.EntityBll.DeleteEntity(id1);
							break;
						}
						catch (System.Exception)
						{
							uiBase.EntityBll.DisplayMessage("Failed to subtract proposed solid with id " + propId);
							continue;
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				this.acCurEd.WriteMessage("Error Occurred during SubtractCutback\n" + ex.Message);
			}
		}
		#endregion Subtract Cutback From Rooms

		#region Create Building List From Xref

		/// <summary>
		/// Collects building names from xref-dependent layer names and merges them into the
		/// building list parameter.
		/// </summary>
		[CommandMethod("CreateBuildingListFromXref")]
		public void CreateBuildingListFromXref()
		{
			try
			{
				var uiBase = this.InitializeUIBase();
				var layerNames = uiBase.EntityBll.GetAllLayerNames();
				var roomReferences = new HashSet<string>();
				foreach (var layerName in layerNames)
				{
					try
					{
						// Xref-dependent layers are named "xref|layer"; for "Site|B12_RoomArea"
						// the second part ends with "_RoomArea", giving building "B12".
						var layerInfoArray = layerName.Split('|');
						if (layerInfoArray.Length < 2 || string.IsNullOrWhiteSpace(layerInfoArray[1]))
							continue;

						if (!layerInfoArray[1].EndsWith("_RoomArea", StringComparison.OrdinalIgnoreCase))
							continue;

						// Only the text before the first underscore is kept, so
						// "B12_East_RoomArea" also gives "B12".
						var buildingName = layerInfoArray[1].Split('_')[0];
						roomReferences.Add(buildingName);
					}
					catch
					{ }
				}

				if (roomReferences.HasElement())
				{
					roomReferences = Helper.SortByAlphaNumericRule(roomReferences).ToHashSet();
					foreach (var roomReference in roomReferences)
					{
						// A name already in the list in any letter case is not added again.
						if (!uiBase.EntityBll.BuildingIdsSortRef.Contains(roomReference, StringComparer.OrdinalIgnoreCase))
							uiBase.EntityBll.BuildingIdsSortRef.Add(roomReference);
					}
					uiBase.EntityBll.UpdateParameterList(Helper.ParameterMapName.BuildingName, uiBase.EntityBll.BuildingIdsSortRef);
					// The count covers every name found, including names that were already in the
					// list.
					uiBase.EntityBll.DisplayMessage($"Imported {roomReferences.Count} building names");
					// Listeners are told that the room building name list changed so they can
					// refresh.
					SelectEntitiesControl.ParameterListChangedEvent?.Invoke(Helper.EntityType.Room, Helper.ParameterMapName.BuildingName);
				}
				else
				{
					uiBase.EntityBll.DisplayMessage("No building names found");
				}
			}
			catch (System.Exception ex)
			{
				this.acCurEd.WriteMessage("Error occurred when creating building names from xref." + ex.Message);
			}
		}
		#endregion Create Building List From Xref

		#region Create Section Layers

		/// <summary>
		/// Creates one layer for each distinct building and floor pair among all windows, named
		/// building_floor_suffix.
		/// </summary>
		[CommandMethod("CreateSectionLayers")]
		public void CreateSectionLayers()
		{
			try
			{
				var uiBase = this.InitializeUIBase();
				string suffix = uiBase.EntityBll.GetUserOptions($"\nInput suffix for section layers: Press Esc or Enter to use default (Plans)");
				if (string.IsNullOrWhiteSpace(suffix))
					suffix = "Plans";
				
				// Building names come first, then for each building the distinct floors of its
				// windows, so building "A" with floors "G" and "1" and suffix "Plans" yields
				// "A_G_Plans" and "A_1_Plans".
				var windows = uiBase.WindowBll.GetAll();
				var buildingNames = new HashSet<string>();
				windows.ForEach(ent => buildingNames.Add(ent.BuildingName));
				foreach (var buildingName in buildingNames)
				{
					var floorNamesInThisBuilding = new HashSet<string>();
					windows.ForEach(w =>
					{
						if (w.BuildingName == buildingName)
							floorNamesInThisBuilding.Add(w.FloorName);
					});

					foreach (var floorName in floorNamesInThisBuilding)
					{
						var layerColor = Color.FromArgb(255, 255, 255, 255);
						string layerName = $"{buildingName}_{floorName}_{suffix}";
						uiBase.EntityBll.CreateLayer(layerName, layerColor, false, false, false);
					}
				}

				// The filter is always named "Plans", whatever the suffix; it is deleted and
				// recreated to match names containing "_" plus the suffix.
				uiBase.EntityBll.DeleteLayerFilter("Plans");
				uiBase.EntityBll.CreateLayerFilter("Plans", $"NAME==\"*_{suffix}*\"");
				// The count reported is of buildings, not of layers created.
				uiBase.EntityBll.DisplayMessage($"Section layers created for {buildingNames.Count} building names.\n 'Plans' Layer Property Filter created for _{suffix} layers");
			}
			catch (System.Exception ex)
			{
				this.acCurEd.WriteMessage("Error occurred when creating section layers " + ex.Message);
			}
		}
		#endregion Create Section Layers

		#region Create Internal Layers

		/// <summary>
		/// Creates ceiling, wall and floor layers under a user suffix, in yellow, magenta and
		/// green, and a filter that matches them.
		/// </summary>
		[CommandMethod("CreateInternalLayers")]
		public void CreateInternalLayers()
		{
			try
			{
				var uiBase = InitializeUIBase();
				string suffix = uiBase.EntityBll.GetUserOptions($"\nInput suffix for internal layers: Press Esc or Enter to use default (3d_Internal)");
				if (string.IsNullOrWhiteSpace(suffix))
					suffix = "3d_Internal";

				Color CeilingColor = Color.FromArgb(255, 255, 255, 0);
				Color WallsColor = Color.FromArgb(255, 255, 0, 255);
				Color FloorsColor = Color.FromArgb(255, 0, 255, 0);

				uiBase.EntityBll.CreateLayer(suffix + "_Ceilings", CeilingColor, false, false, false);
				uiBase.EntityBll.CreateLayer(suffix + "_Walls", WallsColor, false, false, false);
				uiBase.EntityBll.CreateLayer(suffix + "_Floors", FloorsColor, false, false, false);

				// The filter is always named "3d_Internal", and its pattern matches any layer
				// containing the suffix followed by an underscore.
				uiBase.EntityBll.DeleteLayerFilter("3d_Internal");
				uiBase.EntityBll.CreateLayerFilter("3d_Internal", "NAME==\"*" + suffix + "_*\"");
				uiBase.EntityBll.DisplayMessage("Internal layers created.\n '3d_Internal' Layer Property Filter created for " + suffix + " layers");
			}
			catch (System.Exception ex)
			{
				this.acCurEd.WriteMessage("Error occurred when creating 3d_Internal layers " + ex.Message);
			}
		}
		#endregion Create Internal Layers

		#region Sky Component
		/// <summary>
		/// Prints a sky component for each picked point in one selected room, using the windows the
		/// user selects.
		/// </summary>
		[CommandMethod("HrSC")]
		public void CalcHrSC()
		{
			try
			{
				var uiBase = this.InitializeUIBase();

				var calc = CalculationFactory.CreateCalculation(Helper.RenderingMethod.OpenCL, Helper.CalculationType.CostFunction, Helper.Regulations.CostFunction, 180, 640, Helper.RaytracingMethod.Monte, false, false, default, default, 6);
				calc.JobFolder = uiBase.EntityBll.DocumentJobFolder;

				LoadModel(calc, uiBase.EntityBll.DocumentJobFolder, out LightVector shiftcoord, out ModelDetails detail, uiBase, false, Helper.GROUPS.NOMASK);

				// The overcast sky is the default; an empty answer keeps it.
				SkyIlluminance sky = SkyIlluminanceFactory.CreateByDiagramType(Helper.Diagram_Type.HORIZONTAL_OVERCAST, 180, 640);
				var input = uiBase.EntityBll.GetUserOptions("Sky?", new[] {"Uniform", "Overcast"});
				if (input != string.Empty)
				{
					if (input.StartsWith("u"))
						sky = SkyIlluminanceFactory.CreateByDiagramType(Helper.Diagram_Type.HORIZONTAL_UNIFORM, 180, 640);
					if (input.StartsWith("o"))
						sky = SkyIlluminanceFactory.CreateByDiagramType(Helper.Diagram_Type.HORIZONTAL_OVERCAST, 180, 640);
				}

				calc.Raytracer.SkyIllum = sky;
				var points = uiBase.EntityBll.GetPointsFromCommand("select calc points", -1);
				if (points.HasNoElement())
					return;

				// Points move by minus the model shift into the calculation frame, so with a shift
				// of (100,200,0) a pick at (105,210,3) becomes (5,10,3).
				points.ForEach(p => p.Transfer(-shiftcoord.X, -shiftcoord.Y, -shiftcoord.Z));
				var room = uiBase.RoomBll.GetSingleFromCommand("Select a room", true, false);
				if (room == null)
					return;

				var windows = uiBase.WindowBll.GetFromCommand("Select room window(s)", false);
				if (windows.HasNoElement())
					return;

				// The room's windows are replaced by the selection, and WinRefs is rebuilt from
				// their unique ids to match.
				room.Windows = windows;
				room.WinRefs.Clear();
				room.Windows.ForEach(w => room.WinRefs.Add(w.UniqueId));

				uiBase.WindowBll.GetMinBoundingBox(room.Windows);
				// The room is shifted into the same frame as the points, after the window bounding
				// box has been computed.
				room.Transfer(-shiftcoord.X, -shiftcoord.Y, -shiftcoord.Z);
				// Results hold two slots. With the EXISTING group the value is read from index 0,
				// otherwise from index 1. A slot that was not computed keeps its -1 default.
				int solarIndex = detail.GroupName == Helper.GROUPS.EXISTING ? 0 : 1;
				foreach (var p in points)
				{
					// The height used is the room's calculation height; the picked Z only appears
					// in the printed output.
					var diag = new GridPoint { Point = new LightVector(p.X, p.Y, room.CalculationHeight), Results = new[] { -1d, -1d } };
					calc.CalcRoomPoint(room, diag, detail.GroupName);
					// Shifting back makes the printed coordinates the drawing coordinates that
					// were picked.
					p.Transfer(shiftcoord.X, shiftcoord.Y, shiftcoord.Z);
					acCurEd.WriteMessage($"\n{p.X:F2} {p.Y:F2} {p.Z:F2} sc:{diag.Results[solarIndex]}");
				}
			}
			catch (System.Exception ex)
			{
				acCurEd.WriteMessage(ex.Message);
			}
		}
		#endregion Sky Component
	}
}

/*
 * Builds one worksheet section of the Eb7 report from a list of rooms. Each room with windows
 * becomes one row per window, or two for a window split into lower and upper parts under ADF. A
 * building header and a blank row come first when the building changes, and a blank separator
 * follows each room. Per-window values fill the VSC, ADF and window sunlight column groups, while
 * room-level summaries (weighted ADF, DD and room sunlight) are written into the room's last
 * window row. Many cells are Excel formulas that reference other columns of their own row, so
 * currentRow must track the exact worksheet row of every row added. The finished rows are written
 * from column A at the starting row, and then Yes/No conditional formatting, project tags and the
 * print area are applied.
 */
using System;
using System.Collections.Generic;
using BridaNex;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using static BridaNex.Helper;

namespace SelteVel.Reports
{
	/// <summary>
	/// Generate Report for Eb7 2013
	/// </summary>
	internal partial class Eb7Report : ExcelBase
	{
		#region Creation

		/// <summary>
		/// dsStartRow returns the sheet row where writing begins, as read from column A. rooms must
		/// hold at least one element because rooms[0] seeds the building name before the loop.
		/// </summary>
		private void CreateDSPR(List<Room> rooms, out int dsStartRow)
		{
			var currentCol = 0;
			var startRow = excelGenerator.GetStartingRowNumber("A");
			dsStartRow = startRow;
			var currentRow = startRow;
			// Every RowM gets 47 cells, indexes 0 (A) to 46 (AU); AU holds the required ADF that
			// the ADF verdict formulas compare against.
			var columnCount = 47;

			// Rows are collected in worksheet order and written in one call at the end, so
			// startRow plus a row's position in this list must equal the currentRow its formulas
			// were built with.
			var energyRows = new List<RowM>();

			var currentBuildingName = rooms[0].BuildingName;
			int count = 0;
			// RGB fill colours: the green and blue ones are applied by createCellStyle, and
			// styleFormat becomes the highlight for Yes verdicts.
			var oliveGreen80Percent = Helper.GetHexColor(234, 241, 221);
			var lightBlue80Percent = Helper.GetHexColor(219, 229, 241);
			var styleFormat = Helper.GetHexColor(252, 213, 180);
			excelGenerator.InsertFont("Calibri", 11, true, false, "FF000000");

			#region not all will be design on this phase

			var ignoreNorthFace = ProjectDetails.Instance.IgnoreNorthFace;
			var calcSunlight = ReportSettings.Instance.CalcRoomSunlights;
			var fileFormat = Settings.Instance.ConfigSection.Calculation.ImageFormat;
			var adfMethod = Settings.Instance.ConfigSection.Calculation.ADFCalcMethod;

			// Each result set is fetched once for Building_Regulation in meters, and its Criterion
			// targets are embedded as literal numbers into the verdict formulas below.
			var ddResult = CalculationResults.GetInstance(CalculationType.VSC, Regulations.Building_Regulation, "meter");
			var ssResult = CalculationResults.GetInstance(CalculationType.APSH, Regulations.Building_Regulation, "meter");
			var cbResult = CalculationResults.GetInstance(CalculationType.WPSH, Regulations.Building_Regulation, "meter");
			var vtResult = CalculationResults.GetInstance(CalculationType.DD, Regulations.Building_Regulation, "meter");
			var adfResult = CalculationResults.GetInstance(CalculationType.ADF, Regulations.Building_Regulation, "meter");

			#region columns related to cell format
			var cellsWithLeftAlign = new List<int>() { 0, 1, 2, 3 };
			// Left borders mark the first column of each section: E (VSC), L (DD), U (ADF), AD
			// (window sunlight) and AK (room sunlight).
			var cellsWithLeftBorder = new List<int>() { 4, 11, 20, 29, 36 };
			var cellsWithGreenColor = new List<int>() { 4, 12, 13, 20, 21, 29, 30, 36, 37 };
			var cellsWithBlueColor = new List<int>() { 5, 14, 15, 22, 23, 31, 32, 38, 39 };
			#endregion

			// Applied to every row added, including headers and blank spacers, so colour bands and
			// borders run unbroken down the sheet.
			Action<RowM> createCellStyle = (row => {
				foreach(int i in cellsWithGreenColor) {
					row.Cells[i].Format.ForeColor = oliveGreen80Percent;
				}

				foreach(int i in cellsWithBlueColor) {
					row.Cells[i].Format.ForeColor = lightBlue80Percent;
				}

				foreach(int i in cellsWithLeftAlign) {
					row.Cells[i].Format.HorizontalAlign = HorizontalStyles.Left;
				}

				foreach (int i in cellsWithLeftBorder) {
					row.Cells[i].Format.Borders = new bool[] { true, false, false, false };
				}
			});
			#endregion 

			for (int i = 0; i < rooms.Count; i++)
			{
				var currentRoom = rooms[i];
				// A room without windows emits nothing, not even a building header, so that header
				// appears with the next room that has windows.
				if (currentRoom.Windows.HasNoElement()) continue;

				// The currentRow == startRow test forces a header for the first emitted room,
				// because currentBuildingName already equals that room's building. The header and
				// the blank row advance currentRow by two.
				if (currentBuildingName != currentRoom.BuildingName || currentRow == startRow) {
					var building = new RowM(columnCount);
					building.Cells[0].Content = currentRoom.BuildingName;
					building.Cells[0].Format.SetFonts("Calibri", 11, true, false, "FF000000");
					createCellStyle(building);
					energyRows.Add(building);
					var spacing = new RowM(columnCount);
					createCellStyle(spacing);
					energyRows.Add(spacing);
					currentRow += 2;
					currentBuildingName = currentRoom.BuildingName;
				}

				for (int j = 0; j < currentRoom.Windows.Count; j++)
				{
					var currentWindow = currentRoom.Windows[j];
					var windowIndex = -1;
					var energyRow = new RowM(columnCount);
					var cell = energyRow.Cells;
					createCellStyle(energyRow);

					// Floor, room name and room type appear only on the room's first window row.
					if (j == 0) {
						cell[0].Content = currentRoom.FloorName;
						cell[1].Content = currentRoom.Name;
						cell[3].Content = currentRoom.RoomType;
					}

					// Summer solar gain
					windowIndex = 3;
					// windowIndex starts at 3, so each pre-incremented assignment writes columns 4
					// to 10 (E to K): existing, proposed, difference, loss ratio,
					// proposed/existing ratio and two Yes/No verdicts.
					if (calcTypes[(int)CalculationType.VSC]) {
						var windowResult =
							ddResult.GetResults(currentWindow);
						// Negative results are shown as N/R. The cast to object lets the string
						// and the number share one conditional expression.
						cell[windowIndex = windowIndex + 1].Content = windowResult.Existing < 0 ? "N/R" : (object)windowResult.Existing;
						cell[windowIndex].Format.NumberFormatId = 164;

						cell[windowIndex = windowIndex + 1].Content = windowResult.Proposed < 0 ? "N/R" : (object)windowResult.Proposed;
						cell[windowIndex].Format.NumberFormatId = 164;
						// Formulas point at their own row through currentRow. For example, on row
						// 12 this becomes E12-F12, and it shows N/A when F12 holds N/R.
						cell[windowIndex = windowIndex + 1].Content =
							$@"=IF(F{currentRow}="""","""", IF(F{currentRow} = ""N/R"", ""N/A"",E{currentRow}-F{currentRow}))";
						cell[windowIndex].Format.NumberFormatId = 164;
						cell[windowIndex = windowIndex + 1].Content =
							$@"=IF(E{currentRow}=0,0,IF(G{currentRow} = ""N/A"", ""N/A"",ROUND(G{currentRow}/E{currentRow},{ThreeRoundingPrecision})))";
						cell[windowIndex].Format.NumberFormatId = 165;
						cell[windowIndex = windowIndex + 1].Content =
							$@"=IF(E{currentRow}=0,0, IF(J{currentRow} = ""N/A"", ""N/A"",ROUND(F{currentRow}/E{currentRow}, {ThreeRoundingPrecision})))";
						cell[windowIndex].Format.NumberFormatId = 2;
						// The result is No only when the proposed value is below both PassTarget
						// and RatioTarget times the existing value. For example, with existing 30
						// and a ratio target of 0.8 the threshold is 24, so a proposed 20 fails if
						// it is also under the pass target.
						cell[windowIndex = windowIndex + 1].Content =
							$@"=IF(H{currentRow}="""","""",IF(H{currentRow} = ""N/A"", ""N/A"",IF(AND(F{currentRow}<{ddResult.Criterion.PassTarget},F{currentRow}<ROUND({ddResult.Criterion.RatioTarget}*E{currentRow}, {ThreeRoundingPrecision})),""No"",""Yes"")))";
						// This second verdict repeats the same test with the fixed number 13 in
						// place of PassTarget.
						cell[windowIndex = windowIndex + 1].Content =
							$@"=IF(H{currentRow}="""","""",IF(H{currentRow} = ""N/A"", ""N/A"",IF(AND(F{currentRow}<{13},F{currentRow}<ROUND({ddResult.Criterion.RatioTarget}*E{currentRow}, {ThreeRoundingPrecision})),""No"",""Yes"")))";
					}

					// Winter solar gain
					windowIndex = 28;
					// Window sunlight fills columns 29 to 35 (AD to AJ). For a north-facing window
					// while IgnoreNorthFace is set, the loop writes N/F into all seven cells and
					// stops with windowIndex at 35.
					if (calcTypes[(int)CalculationType.APSH]) {
						if (ignoreNorthFace && currentWindow.IsNorthFacing) {
							while (windowIndex < 35) {
								cell[windowIndex = windowIndex + 1].Content = "N/F";
							}
						}
						else {
							cell[windowIndex = windowIndex + 1].Content =
								currentWindow.SunlightSummerExisting < 0 ? "N/R" : (object)(int)currentWindow.SunlightAnnualExisting;
							// Hours are truncated to int and shown with built-in number format 1,
							// a whole number.
							cell[windowIndex].Format.NumberFormatId = 1;

							cell[windowIndex = windowIndex + 1].Content =
								currentWindow.SunlightWinterExisting < 0 ? "N/R" : (object)(int)currentWindow.SunlightWinterExisting;
							cell[windowIndex].Format.NumberFormatId = 1;

							cell[windowIndex = windowIndex + 1].Content =
								currentWindow.SunlightSummerProposed < 0 ? "N/R" : (object)(int)currentWindow.SunlightAnnualProposed;
							cell[windowIndex].Format.NumberFormatId = 1;

							cell[windowIndex = windowIndex + 1].Content =
								currentWindow.SunlightWinterProposed < 0 ? "N/R" : (object)(int)currentWindow.SunlightWinterProposed;
							cell[windowIndex].Format.NumberFormatId = 1;

							// AH and AI hold the proposed/existing ratios for annual (AF/AD) and
							// winter (AG/AE) hours, and are 0 when the existing value is 0.
							cell[windowIndex = windowIndex + 1].Content =
								$@"=IF(AF{currentRow}="""","""",IF(AF{currentRow}=""N/R"",""N/A"",IF(AD{currentRow}=0,0,ROUND(AF{currentRow}/AD{currentRow}, {RoundingPrecision}))))";
							cell[windowIndex].Format.NumberFormatId = 2;

							cell[windowIndex = windowIndex + 1].Content =
								$@"=IF(AG{currentRow}="""","""",IF(AG{currentRow}=""N/R"",""N/A"",IF(AE{currentRow}=0,0,ROUND(AG{currentRow}/AE{currentRow}, {RoundingPrecision}))))";
							cell[windowIndex].Format.NumberFormatId = 2;

							// The window passes if proposed annual and winter hours meet their
							// pass targets, or if both ratios reach the ratio target, or if the
							// annual loss AD-AF is within DifferenceTarget. ssResult.Criterion
							// must be an APSHBRECriterion or the cast throws.
							cell[windowIndex = windowIndex + 1].Content =
								$@"=IF(AF{currentRow}="""","""",IF(AF{currentRow}=""N/R"",""N/A"",IF(AND(AF{currentRow}>={ssResult.Criterion.PassTarget},AG{currentRow}>={cbResult.Criterion.PassTarget}),""Yes"",IF(AND(AH{currentRow}>={ssResult.Criterion.RatioTarget},AI{currentRow}>={ssResult.Criterion.RatioTarget}),""Yes"",IF(SUM(AD{currentRow}-AF{currentRow})<={((APSHBRECriterion)ssResult.Criterion).DifferenceTarget},""Yes"",""No"")))))";
						}
					}

					// Average daylight factor
					windowIndex = 19;
					// With ADF on, column C gets an image hyperlink and U and W get the existing
					// and proposed values. With ADF off, C gets the plain window name.
					if (calcTypes[(int)CalculationType.ADF]) {
						var windowResultADF =
							adfResult.GetResults(currentWindow) as ADFResultDetails;
						// A window with BelowArea above zero takes two rows. The first carries the
						// -L link from the first image path and the below values, and it is added
						// and counted in currentRow here. A new row then takes the -U link from
						// the second path and the Existing and Proposed values.
						if(currentWindow.BelowArea > 0) {
							string[] fileNames = winBll.GetImageFilePath(
								currentWindow, CalculationType.ADF,
								BriroliaImageFolder, fileFormat);

							cell[2].Content = string.Format("=HYPERLINK(\"{0}\", \"{1}-L\")", fileNames[0], currentWindow.Name);

							cell[20].Content = windowResultADF.ADFExistingBelow < 0 ? "N/R" : (object)windowResultADF.ADFExistingBelow;
							cell[20].Format.NumberFormatId = 2;

							cell[22].Content = windowResultADF.ADFProposedBelow < 0 ? "N/R" : (object)windowResultADF.ADFProposedBelow;
							cell[22].Format.NumberFormatId = 2;

							energyRows.Add(energyRow);
							currentRow += 1;

							// The replacement row is styled the same way. All later writes for
							// this window, including any room summary, go to this second row.
							energyRow = new RowM(columnCount);
							cell = energyRow.Cells;
							createCellStyle(energyRow);

							string[] finalPath = winBll.GetImageFilePath(currentWindow, CalculationType.ADF, BriroliaImageFolder, fileFormat);
							cell[2].Content = currentWindow.BelowArea > 0 ? String.Format("=HYPERLINK(\"{0}\", \"{1}-U\")", finalPath[1], currentWindow.Name) : String.Format("=HYPERLINK(\"{0}\", \"{1}\")", finalPath[0], currentWindow.Name);

							cell[20].Content = windowResultADF.Existing < 0 ? "N/R" : (object)windowResultADF.Existing;
							cell[20].Format.NumberFormatId = 2;

							cell[22].Content = windowResultADF.Proposed < 0 ? "N/R" : (object)windowResultADF.Proposed;
							cell[22].Format.NumberFormatId = 2;

						} else {

							string[] finalPath = winBll.GetImageFilePath(currentWindow, CalculationType.ADF, BriroliaImageFolder, fileFormat);
							cell[2].Content = currentWindow.BelowArea > 0 ? String.Format("=HYPERLINK(\"{0}\", \"{1}-U\")", finalPath[1], currentWindow.Name) : String.Format("=HYPERLINK(\"{0}\", \"{1}\")", finalPath[0], currentWindow.Name);

							cell[20].Content = windowResultADF.Existing < 0 ? "N/R" : (object)windowResultADF.Existing;
							cell[20].Format.NumberFormatId = 2;

							cell[22].Content = windowResultADF.Proposed < 0 ? "N/R" : (object)windowResultADF.Proposed;
							cell[22].Format.NumberFormatId = 2;
						}
					}
					else {
						cell[2].Content = string.Format("{0}", currentWindow.Name);
					}
					// count tracks how many rows the current room's windows occupy, and it bounds
					// the SUM ranges of the room summary.
					energyRows.Add(energyRow);
					currentRow++;
					if (calcTypes[(int)CalculationType.ADF] && currentWindow.BelowArea > 0)
						count += 2;
					else count++;

					// Room summaries go into the last window row. Its worksheet row is now
					// currentRow - 1 because currentRow has already moved past it.
					if (j == currentRoom.Windows.Count - 1) {
						if (calcTypes[(int)CalculationType.ADF]) {
							windowIndex = 19;
							// Weighted average DF
							windowIndex++;
							// The interpolated verbatim string doubles its braces so string.Format
							// still sees {0}, {1} and {2}, while RoundingPrecision is inlined. For
							// example, a room on rows 20 to 22 gives count 3 and currentRow 23, so
							// V sums U20:U22 and stays blank when all three cells are N/R.
							cell[windowIndex = windowIndex + 1].Content = string.Format($@"=IF(COUNTIF(U{{0}}:U{{1}},""N/R"")={{2}}, """", ROUND(SUM(U{{0}}:U{{1}}), {RoundingPrecision}))", currentRow - count, currentRow - 1, count);
							cell[windowIndex].Format.NumberFormatId = 2;

							windowIndex++;
							cell[windowIndex = windowIndex + 1].Content = string.Format($@"=IF(COUNTIF(W{{0}}:W{{1}},""N/R"")={{2}}, """", ROUND(SUM(W{{0}}:W{{1}}), {RoundingPrecision}))", currentRow - count, currentRow - 1, count);
							cell[windowIndex].Format.NumberFormatId = 2;

							// Y is the drop V-X and Z expresses it as a percentage of V. AA and AB
							// compare V and X against the required ADF in AU of the same row.
							cell[windowIndex = windowIndex + 1].Content = string.Format(@"=IF(X{0}="""","""",V{0}-X{0})", currentRow - 1);
							cell[windowIndex].Format.NumberFormatId = 164;

							cell[windowIndex = windowIndex + 1].Content = string.Format(@"=IF(X{0}="""","""", IF(V{0}=0,0,Y{0}/V{0}*100))", currentRow - 1);
							cell[windowIndex].Format.NumberFormatId = 164;

							cell[windowIndex = windowIndex + 1].Content = string.Format(@"=IF(V{0}="""",""N/A"", IF(V{0}>=AU{0},""Yes"",""No""))", currentRow - 1);
							cell[windowIndex = windowIndex + 1].Content = string.Format(@"=IF(X{0}="""",""N/A"", IF(X{0}>=AU{0},""Yes"",""No""))", currentRow - 1);
							// Column AC repeats the room type beside the ADF verdicts.
							cell[windowIndex = windowIndex + 1].Content = currentRoom.RoomType;
							cell[46].Content = currentRoom.RequiredADF;
						}

						windowIndex = 10;
						// DD results are read per room, not per window, and fill columns 11 to 19
						// (L to T).
						if (calcTypes[(int)CalculationType.DD]) {
							var windowResultVT =
								vtResult.GetResults(currentRoom) as DDResultDetails;
							cell[windowIndex = windowIndex + 1].Content = windowResultVT.RoomArea;
							cell[windowIndex].Format.NumberFormatId = 164;

							cell[windowIndex = windowIndex + 1].Content = windowResultVT.Existing < 0 ? "N/R" : (object)windowResultVT.Existing;
							cell[windowIndex].Format.NumberFormatId = 164;

							cell[windowIndex = windowIndex + 1].Content =
							   $"=IF(OR(L{currentRow - 1}=\"\",M{currentRow - 1}=\"N/R\"),\"N/A\",M{currentRow - 1}/L{currentRow - 1})";
							cell[windowIndex].Format.NumberFormatId = 9;

							cell[windowIndex = windowIndex + 1].Content = windowResultVT.Proposed < 0 ? "N/R" : (object)windowResultVT.Proposed;
							cell[windowIndex].Format.NumberFormatId = 164;

							cell[windowIndex = windowIndex + 1].Content = $"=IF(OR(L{currentRow - 1}=\"\",O{currentRow - 1}=\"N/R\"),\"N/A\",O{currentRow - 1}/L{currentRow - 1})";
							cell[windowIndex].Format.NumberFormatId = 9;

							// If either result is N/R, the loop fills columns Q to T with N/A
							// until windowIndex reaches 19 instead of writing comparisons.
							if (windowResultVT.Existing < 0 || windowResultVT.Proposed < 0) {
								while (windowIndex < 19) {
									cell[windowIndex = windowIndex + 1].Content = "N/A";
								}
							}
							else {
								cell[windowIndex = windowIndex + 1].Content = $@"=IF(O{currentRow - 1}="""","""",M{currentRow - 1}-O{currentRow - 1})";
								cell[windowIndex].Format.NumberFormatId = 164;

								cell[windowIndex = windowIndex + 1].Content =
								   $@"=IF(M{currentRow - 1}="""","""",IF(M{currentRow - 1}=0,0,ROUND(Q{currentRow - 1}/M{currentRow - 1},{ThreeRoundingPrecision})))";
								cell[windowIndex].Format.NumberFormatId = 165;

								cell[windowIndex = windowIndex + 1].Content =
									$@"=IF(R{currentRow - 1}="""","""", IF(M{currentRow - 1} = 0, 0, ROUND(O{currentRow - 1}/M{currentRow - 1}, {ThreeRoundingPrecision})))";
								cell[windowIndex].Format.NumberFormatId = 2;

								// The room passes when existing is 0; otherwise it passes when the
								// rounded proposed/existing ratio reaches RatioTarget. For
								// example, existing 10 and proposed 8 give 0.8.
								cell[windowIndex = windowIndex + 1].Content =
									$@"=IF(S{currentRow - 1}="""","""",IF(M{currentRow - 1} = 0, ""Yes"", IF(ROUND(O{currentRow - 1}/M{currentRow - 1}, {ThreeRoundingPrecision}) >={vtResult.Criterion.RatioTarget},""Yes"",""No"")))";
							}
						}

						// Internal & External Solar gain
						windowIndex = 35;
						// Room sunlight needs both the CalcRoomSunlights setting and APSH, and it
						// fills columns 36 to 44 (AK to AS). When north faces are ignored and
						// every window faces north, all nine cells show N/F.
						if (calcSunlight && calcTypes[(int)CalculationType.APSH]) {
							if (ignoreNorthFace && AreAllWindowsInRoomNorthFacing(currentRoom)) {
								while (windowIndex < 44) {
									cell[windowIndex = windowIndex + 1].Content = "N/F";
								}
							}
							else {
								cell[windowIndex = windowIndex + 1].Content = currentRoom.SunlightSummerEx < 0 ? "N/R" : (object)(int)currentRoom.SunlightAnnualEx;
								cell[windowIndex].Format.NumberFormatId = 1;

								cell[windowIndex = windowIndex + 1].Content = currentRoom.SunlightWinterEx < 0 ? "N/R" : (object)(int)currentRoom.SunlightWinterEx;
								cell[windowIndex].Format.NumberFormatId = 1;

								cell[windowIndex = windowIndex + 1].Content = currentRoom.SunlightSummerPr < 0 ? "N/R" : (object)(int)currentRoom.SunlightAnnualPr;
								cell[windowIndex].Format.NumberFormatId = 1;

								cell[windowIndex = windowIndex + 1].Content = currentRoom.SunlightWinterPr < 0 ? "N/R" : (object)(int)currentRoom.SunlightWinterPr;
								cell[windowIndex].Format.NumberFormatId = 1;

								cell[windowIndex = windowIndex + 1].Content =
								   $@"=IF(AM{currentRow - 1}="""","""",IF(AM{currentRow - 1}=""N/R"",""N/A"",IF(AK{currentRow - 1}=0,0,ROUND(AM{currentRow - 1}/AK{currentRow - 1}, {ThreeRoundingPrecision}))))";
								cell[windowIndex].Format.NumberFormatId = 2;

								cell[windowIndex = windowIndex + 1].Content =
								   $@"=IF(AN{currentRow - 1}="""","""",IF(AN{currentRow - 1}=""N/R"",""N/A"",IF(AL{currentRow - 1}=0,0,ROUND(AN{currentRow - 1}/AL{currentRow - 1}, {ThreeRoundingPrecision}))))";
								cell[windowIndex].Format.NumberFormatId = 2;

								// AQ and AR give the fractional loss (existing - proposed) /
								// existing. For example, 40 existing and 30 proposed hours give
								// 0.25.
								cell[windowIndex = windowIndex + 1].Content =
								   $@"=IF(AM{currentRow - 1}="""","""",IF(AM{currentRow - 1}=""N/R"",""N/A"",IF(AK{currentRow - 1}=0,0,ROUND((AK{currentRow - 1}-AM{currentRow - 1})/AK{currentRow - 1}, {ThreeRoundingPrecision}))))";
								cell[windowIndex].Format.NumberFormatId = 165;

								cell[windowIndex = windowIndex + 1].Content =
								   $@"=IF(AN{currentRow - 1}="""","""",IF(AN{currentRow - 1}=""N/R"",""N/A"",IF(AL{currentRow - 1}=0,0,ROUND((AL{currentRow - 1}-AN{currentRow - 1})/AL{currentRow - 1}, {ThreeRoundingPrecision}))))";
								cell[windowIndex].Format.NumberFormatId = 165;

								// The room passes outright if the annual loss is within
								// DifferenceTarget. Otherwise it fails when the annual or winter
								// proposed hours are under their pass target while the matching
								// ratio is under the ratio target.
								cell[windowIndex = windowIndex + 1].Content =
								   $@"=IF(AM{currentRow - 1}="""","""",IF(AM{currentRow - 1}=""N/R"",""N/A"",IF(SUM(AK{currentRow - 1}-AM{currentRow - 1})<={((APSHBRECriterion)ssResult.Criterion).DifferenceTarget},""Yes"",IF(AND(AM{currentRow - 1}<{ssResult.Criterion.PassTarget},AO{currentRow - 1}<{ssResult.Criterion.RatioTarget}),""No"",IF(AND(AN{currentRow - 1}<{cbResult.Criterion.PassTarget},AP{currentRow - 1}<{ssResult.Criterion.RatioTarget}),""No"",""Yes"")))))";
							}
						}

						//Create 'spacing' row between different floor
						if (i < rooms.Count - 1) {
							// A blank separator follows every room except the list's final entry,
							// yet currentRow advances after each room either way.
							var spacing = new RowM(columnCount);
							createCellStyle(spacing);
							energyRows.Add(spacing);
						}

						currentRow++;
						// Resetting count makes the next room's SUM ranges start at its own first
						// row.
						count = 0;
					}
				}
			}

			// Nothing is written when no room had windows.
			if (energyRows.Count > 0) {
				excelGenerator.CreateRows(energyRows, $"{GetLetterFor(currentCol)}{startRow}");

				// Two differential formats are created: one for No verdicts and one for Yes
				// verdicts that uses styleFormat.
				var whiteColorF = excelGenerator.CreateDifferentialFormats("FFFFFFFF", "FFA6A6A6");
				var hilightC = excelGenerator.CreateDifferentialFormats("FF000000",
					styleFormat);
				var overId = DocumentFormat.OpenXml.Spreadsheet.ConditionalFormatValues.Expression;
				var verdictColumns = new List<string>();
				verdictColumns.Add("J");
				verdictColumns.Add("K");
				verdictColumns.Add("T");
				verdictColumns.Add("AA");
				verdictColumns.Add("AB");
				verdictColumns.Add("AJ");
				verdictColumns.Add("AS");
				foreach (var c in verdictColumns) {
					// Each verdict column is covered from the row after startRow down to
					// MaxRowsCount. The formula anchors the column with $ but leaves the row
					// relative, so Excel applies it to each cell's own row.
					var refString = $"{c}{startRow + 1}:{c}{MaxRowsCount}";
					var noFormula = $"${c}{startRow + 1}=\"No\"";
					var yesFormula = $"${c}{startRow + 1}=\"Yes\"";
					excelGenerator.SetConditionalFormatting(refString, overId, whiteColorF, noFormula);
					excelGenerator.SetConditionalFormatting(refString, overId, hilightC, yesFormula);
				}

				excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);
				// When the final room in the list has windows, currentRow - 2 undoes the
				// end-of-room increment and the step past the last window row. The print area then
				// ends at that room's last row in column AS.
				excelGenerator.SetPagePrintArea("$A$1", string.Format("$AS${0}",
					currentRow - 2));
			}
		}
		#endregion
	}
}

/*
 * Fills the DD sheet of this report with one row per window, writing rows through the shared
 * excelGenerator in blocks of 52. Blocks alternate between a left area (columns A–I) and a right
 * area (columns K–S). Each printed page therefore holds two blocks side by side, and every third
 * block starts a new page 53 rows lower. Each block is gathered in an object array, written with
 * CreateRows, then merged, grouped and framed, and the header in A1:I1 is copied above each new
 * block. Project detail tags go to the generator last.
 */
using static BridaNex.Helper;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelteVel.Reports
{
	internal partial class BelrilinReport : ExcelBase
	{
		/// <summary>
		/// Walks wins in order and flushes the held block at the top of the loop once 52 rows are
		/// stored. A block is therefore written inside the loop only when another window follows,
		/// and the last, possibly partial block is written after the loop. Columns 5 and 6 hold the
		/// two DD results divided by the room face area, column 7 a sheet formula for their
		/// relative change, and column 8 a Pass or Fail verdict.
		/// </summary>
		private void CreateDD(List<Window> wins)
		{
			// One list is reused for every merge call and is cleared before each new set of column
			// letters is added.
			var subset = new List<string>();
			// Reset pages
			int currentPage = 0;

			// Rows to add
			int rowsToAdd = 52;

			// Belrilin header
			int rowsForBelrilinHeader = 1;

			// Columns to add
			int currentCol = 0, colsAdded = 0;

			// Calculate where to start
			int startOfGoogleData = 2;
			// This is the sheet row just past the block: block rows run from startOfGoogleData to
			// endOfGoogleData - 1, which is rows 2 to 53 on the first page.
			int endOfGoogleData = rowsToAdd + startOfGoogleData;

			// Number of columns for the data from program
			int colsForBelrilinHeader = 9;

			// Start storing
			object[,] valuesToAdd = new object[rowsToAdd + 1, colsForBelrilinHeader];

			// Get our calculation type
			var calculationResults = CalculationResults.GetInstance(CalculationType.DD, Regulations.TM52_3, "meter");
			calculationResults.RoundingPrecision = -1;

			int runningRows = 0; // This is used to denote from index 0 for every rowsToAdd

			for (int i = 0; i < wins.Count; i++)
			{
				// This runs when 52 rows are already held, before the next window is stored, so
				// the startOfGoogleData and colsAdded that the formulas below read already belong
				// to the new block. The runningRows != 0 test keeps the first window from flushing
				// an empty block.
				if (runningRows % rowsToAdd == 0 && runningRows != 0)
				{
					// Create google sheet
					runningRows = 0;
					// The array has 53 rows, but a full block fills only indices 0 to 51, so row
					// 52 stays null.
					this.excelGenerator.CreateRows(valuesToAdd, $"{GetLetterFor(currentCol)}{startOfGoogleData}");

					// This is for formatting, once we add the information we need to find out the index of the last row (where there is no window information anymore)
					// When this is found, we want to merge all the cells that are empty, because this corrupts google sheets when it tries to open it on google
					int lastRowWithValue = 0;
					bool exitFor = false;
					// Finds the first row holding two neighbouring null cells, or a null in its
					// last cell on the last row; for fully filled rows this equals the number of
					// filled rows. For a full block the scan stops at row 52, so lastRowWithValue
					// is 52, rowsToAdd - lastRowWithValue is 0, and no blank area is merged below.
					for (; lastRowWithValue < valuesToAdd.GetLength(0); lastRowWithValue++)
					{
						for (int column = 0; column < valuesToAdd.GetLength(1); column++)
						{
							// A null cell followed by a non-null one does not end the scan; only
							// two nulls side by side do.
							if (valuesToAdd[lastRowWithValue, column] == null)
							{
								// Sanity checks
								if (lastRowWithValue == valuesToAdd.GetLength(0) - 1 && column == valuesToAdd.GetLength(1) - 1)
								{
									if (valuesToAdd[lastRowWithValue, column] == null)
									{
										exitFor = true;
										break;
									}
									continue;
								}
								else if (valuesToAdd[lastRowWithValue, column + 1] == null)
								{
									exitFor = true;
									break;
								}
								else
								{
									continue;
								}
							}
						}
						// Leaving here keeps lastRowWithValue at the row where the inner loop
						// broke.
						if (exitFor) break;
					}
					// Reset subsset
					subset.Clear();
					// Even colsAdded means the block just written sits in the left area, odd means
					// the right area.
					if (colsAdded % 2 == 0)
					{
						subset.Clear();
						subset.Add("B");
						subset.Add("C");
						subset.Add("D");
						this.excelGenerator.MergeAndGroupCellsBasedOn(subset, $"I{startOfGoogleData}", $"I{endOfGoogleData - (rowsToAdd - lastRowWithValue) - 1}", "I", false);

						subset.Clear();
						subset.Add("B");
						subset.Add("C");
						subset.Add("D");
						this.excelGenerator.MergeAndGroupCellsBasedOn(subset, $"H{startOfGoogleData}", $"H{endOfGoogleData - (rowsToAdd - lastRowWithValue) - 1}", "H", false);

						subset.Clear();
						subset.Add("B");
						subset.Add("C");
						subset.Add("D");
						this.excelGenerator.MergeAndGroupCellsBasedOn(subset, $"G{startOfGoogleData}", $"G{endOfGoogleData - (rowsToAdd - lastRowWithValue) - 1}", "G", false);

						subset.Clear();
						subset.Add("B");
						subset.Add("C");
						subset.Add("D");
						this.excelGenerator.MergeAndGroupCellsBasedOn(subset, $"F{startOfGoogleData}", $"F{endOfGoogleData - (rowsToAdd - lastRowWithValue) - 1}", "F", false);

						subset.Clear();
						subset.Clear();
						subset.Add("B");
						subset.Add("C");
						this.excelGenerator.MergeAndGroupCellsBasedOn(subset, $"D{startOfGoogleData}", $"D{endOfGoogleData - (rowsToAdd - lastRowWithValue) - 1}", "I");

						subset.Clear();
						subset.Add("B");
						this.excelGenerator.MergeAndGroupCellsBasedOn(subset, $"C{startOfGoogleData}", $"C{endOfGoogleData - (rowsToAdd - lastRowWithValue) - 1}", "I");

						this.excelGenerator.MergeAndGroupCells($"B{startOfGoogleData}", $"B{endOfGoogleData - (rowsToAdd - lastRowWithValue) - 1}", "I");

						if (rowsToAdd - lastRowWithValue > 0)
						{
							this.excelGenerator.Merge($"A{endOfGoogleData - (rowsToAdd - lastRowWithValue)}", $"I{endOfGoogleData - 1}");
						}

						// Draws a medium rule along the block's first data row, then hairlines
						// down E to H between the data columns.
						this.excelGenerator.DrawBorderLine($"A{startOfGoogleData}", $"I{startOfGoogleData}", ReportGenerator.BorderStyles.Medium, false, false, false, true);
						this.excelGenerator.DrawBorderLine($"E{startOfGoogleData}", $"E{endOfGoogleData - (rowsToAdd - lastRowWithValue) - 1}", ReportGenerator.BorderStyles.Hairline, false, false, true);
						this.excelGenerator.DrawBorderLine($"F{startOfGoogleData}", $"F{endOfGoogleData - (rowsToAdd - lastRowWithValue) - 1}", ReportGenerator.BorderStyles.Hairline, false, false, true);
						this.excelGenerator.DrawBorderLine($"G{startOfGoogleData}", $"G{endOfGoogleData - (rowsToAdd - lastRowWithValue) - 1}", ReportGenerator.BorderStyles.Hairline, false, false, true);
						this.excelGenerator.DrawBorderLine($"H{startOfGoogleData}", $"H{endOfGoogleData - (rowsToAdd - lastRowWithValue) - 1}", ReportGenerator.BorderStyles.Hairline, false, false, true);
						// The thick frame spans from the header row startOfGoogleData - 1 down to
						// the block's 52nd row, however many rows are filled.
						this.excelGenerator.DrawBorderLine($"A{startOfGoogleData - 1}", $"I{(rowsToAdd + startOfGoogleData - 1)}", ReportGenerator.BorderStyles.Thick, "FF000000");
					}
					else
					{
						// Same layout as the left branch shifted ten columns: L–N take the role of
						// B–D and K–S that of A–I.
						subset.Clear();
						subset.Add("L");
						subset.Add("M");
						subset.Add("N");
						this.excelGenerator.MergeAndGroupCellsBasedOn(subset, $"S{startOfGoogleData}", $"S{endOfGoogleData - (rowsToAdd - lastRowWithValue) - 1}", "S", false);

						subset.Clear();
						subset.Add("L");
						subset.Add("M");
						subset.Add("N");
						this.excelGenerator.MergeAndGroupCellsBasedOn(subset, $"R{startOfGoogleData}", $"R{endOfGoogleData - (rowsToAdd - lastRowWithValue) - 1}", "R", false);

						subset.Clear();
						subset.Add("L");
						subset.Add("M");
						subset.Add("N");
						this.excelGenerator.MergeAndGroupCellsBasedOn(subset, $"Q{startOfGoogleData}", $"Q{endOfGoogleData - (rowsToAdd - lastRowWithValue) - 1}", "Q", false);

						subset.Clear();
						subset.Add("L");
						subset.Add("M");
						subset.Add("N");
						this.excelGenerator.MergeAndGroupCellsBasedOn(subset, $"P{startOfGoogleData}", $"P{endOfGoogleData - (rowsToAdd - lastRowWithValue) - 1}", "P", false);

						subset.Clear();
						subset.Add("L");
						subset.Add("M");
						this.excelGenerator.MergeAndGroupCellsBasedOn(subset, $"N{startOfGoogleData}", $"N{endOfGoogleData - (rowsToAdd - lastRowWithValue) - 1}", "S");

						subset.Clear();
						subset.Add("L");
						this.excelGenerator.MergeAndGroupCellsBasedOn(subset, $"M{startOfGoogleData}", $"M{endOfGoogleData - (rowsToAdd - lastRowWithValue) - 1}", "S");

						this.excelGenerator.MergeAndGroupCells($"L{startOfGoogleData}", $"L{endOfGoogleData - (rowsToAdd - lastRowWithValue) - 1}", "S");
						if (rowsToAdd - lastRowWithValue > 0)
						{
							this.excelGenerator.Merge($"K{endOfGoogleData - (rowsToAdd - lastRowWithValue)}", $"S{endOfGoogleData - 1}");
						}

						this.excelGenerator.DrawBorderLine($"O{startOfGoogleData}", $"O{endOfGoogleData - (rowsToAdd - lastRowWithValue) - 1}", ReportGenerator.BorderStyles.Hairline, false, false, true);
						this.excelGenerator.DrawBorderLine($"P{startOfGoogleData}", $"P{endOfGoogleData - (rowsToAdd - lastRowWithValue) - 1}", ReportGenerator.BorderStyles.Hairline, false, false, true);
						this.excelGenerator.DrawBorderLine($"Q{startOfGoogleData}", $"Q{endOfGoogleData - (rowsToAdd - lastRowWithValue) - 1}", ReportGenerator.BorderStyles.Hairline, false, false, true);
						this.excelGenerator.DrawBorderLine($"R{startOfGoogleData}", $"R{endOfGoogleData - (rowsToAdd - lastRowWithValue) - 1}", ReportGenerator.BorderStyles.Hairline, false, false, true);
						this.excelGenerator.DrawBorderLine($"K{startOfGoogleData}", $"S{startOfGoogleData}", ReportGenerator.BorderStyles.Medium, false, false, false, true);
						this.excelGenerator.DrawBorderLine($"K{startOfGoogleData - 1}", $"S{(rowsToAdd + startOfGoogleData - 1)}", ReportGenerator.BorderStyles.Thick, "FF000000");
					}
					// Every second block moves to a new page.
					colsAdded++;

					// Trace: after the first flush colsAdded is 1, the page stays 0,
					// startOfGoogleData stays 2 and currentCol becomes 10. After the second flush
					// colsAdded is 2, the page becomes 1, startOfGoogleData becomes 53 * 1 + 2 =
					// 55 and currentCol becomes 0. The new header then sits on row 54, and
					// endOfGoogleData is 107.
					currentPage = colsAdded % 2 == 0 && colsAdded != 0 ? currentPage + 1 : currentPage;
					startOfGoogleData = colsAdded % 2 == 0 ? (rowsToAdd + rowsForBelrilinHeader) * currentPage + 2 : startOfGoogleData;
					currentCol = colsAdded % 2 == 0 ? 0 : colsForBelrilinHeader + 1;
					endOfGoogleData = (startOfGoogleData) + rowsToAdd;

					// Copy header to next column
					this.excelGenerator.CopyRangeFromTo("A1", "I1", $"{GetLetterFor(currentCol)}{startOfGoogleData - 1}");
					// A page break goes above the new header row only when the block opens a new
					// page, not when it moves to the right area.
					if (colsAdded % 2 == 0 && colsAdded != 0)
					{
						this.excelGenerator.SetPageBreak(startOfGoogleData - 1);
					}
					this.excelGenerator.SetRowHeight($"{GetLetterFor(currentCol)}{startOfGoogleData - 1}", 31);
					// Reset values
					valuesToAdd = new object[rowsToAdd + 1, colsForBelrilinHeader];
				}

				// Column A holds only a dash; column 3 joins the room type and name, or notes that
				// no room is attached.
				valuesToAdd[runningRows, 0] = "-";

				valuesToAdd[runningRows, 1] = wins[i].BuildingName;
				valuesToAdd[runningRows, 2] = wins[i].FloorName;
				valuesToAdd[runningRows, 3] = wins[i].Room == null ? "NoRoomAttached" : $"{wins[i].Room.RoomType}/{wins[i].Room.Name}";
				valuesToAdd[runningRows, 4] = wins[i].Name;
				// Without a room, both ratios are written as zero.
				if (wins[i].Room == null)
				{
					valuesToAdd[runningRows, 5] = 0.0000;
					valuesToAdd[runningRows, 6] = 0.0000;
				}
				else
				{
					// Each result from the DD entry of the room's LitAreas is divided by the room
					// face area. Index 0 fills sheet column F (or P) and index 1 fills G (or Q).
					valuesToAdd[runningRows, 5] = wins[i].Room.LitAreas[CalculationType.DD].Result[0] / wins[i].Room.Face.Area;
					valuesToAdd[runningRows, 6] = wins[i].Room.LitAreas[CalculationType.DD].Result[1] / wins[i].Room.Face.Area;
				}
				// The formula addresses the sheet row this value lands on, startOfGoogleData +
				// runningRows; for the third window of the first block that is =-(1-(G4/F4)). With
				// F 0.4 and G 0.3 it yields -0.25.
				valuesToAdd[runningRows, 7] = colsAdded % 2 == 0 ? $"=-(1-(G{startOfGoogleData + runningRows}/F{startOfGoogleData + runningRows}))" : $"=-(1-(Q{startOfGoogleData + runningRows}/P{startOfGoogleData + runningRows}))";

				// Only evaluate when we have windows
				if (wins[i].Room == null ||
					(wins[i].Room.LitAreas[CalculationType.DD].Result[0] == 0 &&
					wins[i].Room.LitAreas[CalculationType.DD].Result[1] == 0))
				{
					valuesToAdd[runningRows, 8] = "Pass";
				}
				else
				{
					// The threshold is -(1 - RatioTarget), printed with invariant culture so the
					// formula's decimal point stays a dot. With RatioTarget 0.5 the cell reads
					// =IF(H4>=-0.5,"Pass","Fail"), and the -0.25 above passes. A window with no
					// room, or with both results zero, is marked Pass outright without a formula.
					valuesToAdd[runningRows, 8] = colsAdded % 2 == 0 ? FormattableString.Invariant($"=IF(H{startOfGoogleData + runningRows}>=-{(1.0 - calculationResults.Criterion.RatioTarget)},\"Pass\",\"Fail\")") : FormattableString.Invariant($"=IF(R{startOfGoogleData + runningRows}>=-{(1.0 - calculationResults.Criterion.RatioTarget)},\"Pass\",\"Fail\")");
				}

				// Add border lines
				if (colsAdded % 2 == 0)
				{
					// Draws a hairline under each stored row, in whichever area the current block
					// occupies.
					this.excelGenerator.DrawBorderLine($"A{startOfGoogleData + runningRows}", $"I{startOfGoogleData + runningRows}", ReportGenerator.BorderStyles.Hairline, false, true);
				}
				else
				{
					this.excelGenerator.DrawBorderLine($"k{startOfGoogleData + runningRows}", $"S{startOfGoogleData + runningRows}", ReportGenerator.BorderStyles.Hairline, false, true);
				}
				runningRows++;
			}

			// Writes the last block, which may be partial; this also runs when wins is empty.
			this.excelGenerator.CreateRows(valuesToAdd, $"{GetLetterFor(currentCol)}{startOfGoogleData}");

			int extraRowIndex = 0;
			bool exitLoop2 = false;
			// Same scan as in the loop. With 10 windows in the block extraRowIndex is 10. With no
			// windows at all it is 0, so the data ranges end at startOfGoogleData - 1 and the
			// whole block becomes the blank merge.
			for (; extraRowIndex < valuesToAdd.GetLength(0); extraRowIndex++)
			{
				for (int column = 0; column < valuesToAdd.GetLength(1); column++)
				{
					if (valuesToAdd[extraRowIndex, column] == null)
					{
						// Sanity checks
						if (extraRowIndex == valuesToAdd.GetLength(0) - 1 && column == valuesToAdd.GetLength(1) - 1)
						{
							if (valuesToAdd[extraRowIndex, column] == null)
							{
								exitLoop2 = true;
								break;
							}
							continue;
						}
						else if (valuesToAdd[extraRowIndex, column + 1] == null)
						{
							exitLoop2 = true;
							break;
						}
						else
						{
							continue;
						}
					}
				}
				if (exitLoop2) break;
			}

			subset.Clear();
			if (colsAdded % 2 == 0)
			{
				subset.Clear();
				subset.Add("B");
				subset.Add("C");
				subset.Add("D");
				this.excelGenerator.MergeAndGroupCellsBasedOn(subset, $"I{startOfGoogleData}", $"I{endOfGoogleData - (rowsToAdd - extraRowIndex) - 1}", "I", false);

				subset.Clear();
				subset.Add("B");
				subset.Add("C");
				subset.Add("D");
				this.excelGenerator.MergeAndGroupCellsBasedOn(subset, $"H{startOfGoogleData}", $"H{endOfGoogleData - (rowsToAdd - extraRowIndex) - 1}", "H", false);

				subset.Clear();
				subset.Add("B");
				subset.Add("C");
				subset.Add("D");
				this.excelGenerator.MergeAndGroupCellsBasedOn(subset, $"G{startOfGoogleData}", $"G{endOfGoogleData - (rowsToAdd - extraRowIndex) - 1}", "G", false);

				subset.Clear();
				subset.Add("B");
				subset.Add("C");
				subset.Add("D");
				this.excelGenerator.MergeAndGroupCellsBasedOn(subset, $"F{startOfGoogleData}", $"F{endOfGoogleData - (rowsToAdd - extraRowIndex) - 1}", "F", false);

				subset.Clear();
				subset.Add("B");
				subset.Add("C");
				this.excelGenerator.MergeAndGroupCellsBasedOn(subset, $"D{startOfGoogleData}", $"D{endOfGoogleData - (rowsToAdd - extraRowIndex) - 1}", "I");

				subset.Clear();
				subset.Add("B");
				this.excelGenerator.MergeAndGroupCellsBasedOn(subset, $"C{startOfGoogleData}", $"C{endOfGoogleData - (rowsToAdd - extraRowIndex) - 1}", "I");

				this.excelGenerator.MergeAndGroupCells($"B{startOfGoogleData}", $"B{endOfGoogleData - (rowsToAdd - extraRowIndex) - 1}", "I");

				// The unused rows of the last block are merged into one cell, as in the loop.
				if (rowsToAdd - extraRowIndex > 0)
				{
					this.excelGenerator.Merge($"A{endOfGoogleData - (rowsToAdd - extraRowIndex)}", $"I{endOfGoogleData - 1}");
				}

				this.excelGenerator.DrawBorderLine($"A{startOfGoogleData}", $"I{startOfGoogleData}", ReportGenerator.BorderStyles.Medium, false, false, false, true);
				this.excelGenerator.DrawBorderLine($"E{startOfGoogleData}", $"E{endOfGoogleData - (rowsToAdd - extraRowIndex) - 1}", ReportGenerator.BorderStyles.Hairline, false, false, true);
				this.excelGenerator.DrawBorderLine($"F{startOfGoogleData}", $"F{endOfGoogleData - (rowsToAdd - extraRowIndex) - 1}", ReportGenerator.BorderStyles.Hairline, false, false, true);
				this.excelGenerator.DrawBorderLine($"G{startOfGoogleData}", $"G{endOfGoogleData - (rowsToAdd - extraRowIndex) - 1}", ReportGenerator.BorderStyles.Hairline, false, false, true);
				this.excelGenerator.DrawBorderLine($"H{startOfGoogleData}", $"H{endOfGoogleData - (rowsToAdd - extraRowIndex) - 1}", ReportGenerator.BorderStyles.Hairline, false, false, true);
				// Unlike the flushes in the loop, the final block also gets a hairline under its
				// last filled row, from B to I (or L to S).
				this.excelGenerator.DrawBorderLine($"B{endOfGoogleData - (rowsToAdd - extraRowIndex) - 1}", $"I{endOfGoogleData - (rowsToAdd - extraRowIndex) - 1}", ReportGenerator.BorderStyles.Hairline, false, true);
				this.excelGenerator.DrawBorderLine($"A{startOfGoogleData - 1}", $"I{(rowsToAdd + startOfGoogleData - 1)}", ReportGenerator.BorderStyles.Thick, "FF000000");
			}
			else
			{
				subset.Clear();
				subset.Add("L");
				subset.Add("M");
				subset.Add("N");
				this.excelGenerator.MergeAndGroupCellsBasedOn(subset, $"S{startOfGoogleData}", $"S{endOfGoogleData - (rowsToAdd - extraRowIndex) - 1}", "S", false);

				subset.Clear();
				subset.Add("L");
				subset.Add("M");
				subset.Add("N");
				this.excelGenerator.MergeAndGroupCellsBasedOn(subset, $"R{startOfGoogleData}", $"R{endOfGoogleData - (rowsToAdd - extraRowIndex) - 1}", "R", false);

				subset.Clear();
				subset.Add("L");
				subset.Add("M");
				subset.Add("N");
				this.excelGenerator.MergeAndGroupCellsBasedOn(subset, $"Q{startOfGoogleData}", $"Q{endOfGoogleData - (rowsToAdd - extraRowIndex) - 1}", "Q", false);

				subset.Clear();
				subset.Add("L");
				subset.Add("M");
				subset.Add("N");
				this.excelGenerator.MergeAndGroupCellsBasedOn(subset, $"P{startOfGoogleData}", $"P{endOfGoogleData - (rowsToAdd - extraRowIndex) - 1}", "P", false);

				subset.Clear();
				subset.Add("L");
				subset.Add("M");
				this.excelGenerator.MergeAndGroupCellsBasedOn(subset, $"N{startOfGoogleData}", $"N{endOfGoogleData - (rowsToAdd - extraRowIndex) - 1}", "S");

				subset.Clear();
				subset.Add("L");
				this.excelGenerator.MergeAndGroupCellsBasedOn(subset, $"M{startOfGoogleData}", $"M{endOfGoogleData - (rowsToAdd - extraRowIndex) - 1}", "S");

				this.excelGenerator.MergeAndGroupCells($"L{startOfGoogleData}", $"L{endOfGoogleData - (rowsToAdd - extraRowIndex) - 1}", "S");
				if (rowsToAdd - extraRowIndex > 0)
				{
					this.excelGenerator.Merge($"K{endOfGoogleData - (rowsToAdd - extraRowIndex)}", $"S{endOfGoogleData - 1}");
				}

				this.excelGenerator.DrawBorderLine($"K{startOfGoogleData}", $"S{startOfGoogleData}", ReportGenerator.BorderStyles.Medium, false, false, false, true);
				this.excelGenerator.DrawBorderLine($"O{startOfGoogleData}", $"O{endOfGoogleData - (rowsToAdd - extraRowIndex) - 1}", ReportGenerator.BorderStyles.Hairline, false, false, true);
				this.excelGenerator.DrawBorderLine($"P{startOfGoogleData}", $"P{endOfGoogleData - (rowsToAdd - extraRowIndex) - 1}", ReportGenerator.BorderStyles.Hairline, false, false, true);
				this.excelGenerator.DrawBorderLine($"Q{startOfGoogleData}", $"Q{endOfGoogleData - (rowsToAdd - extraRowIndex) - 1}", ReportGenerator.BorderStyles.Hairline, false, false, true);
				this.excelGenerator.DrawBorderLine($"R{startOfGoogleData}", $"R{endOfGoogleData - (rowsToAdd - extraRowIndex) - 1}", ReportGenerator.BorderStyles.Hairline, false, false, true);
				this.excelGenerator.DrawBorderLine($"L{endOfGoogleData - (rowsToAdd - extraRowIndex) - 1}", $"S{endOfGoogleData - (rowsToAdd - extraRowIndex) - 1}", ReportGenerator.BorderStyles.Hairline, false, true);
				this.excelGenerator.DrawBorderLine($"K{startOfGoogleData - 1}", $"S{(rowsToAdd + startOfGoogleData - 1)}", ReportGenerator.BorderStyles.Thick, "FF000000");
			}

			// This runs whichever area the last block used. The right area of the current page
			// always gets the header copy, the medium rule and the thick frame, even when no block
			// was written there.
			this.excelGenerator.CopyRangeFromTo("A1", "I1", $"{GetLetterFor(colsForBelrilinHeader + 1)}{startOfGoogleData - 1}");
			this.excelGenerator.DrawBorderLine($"K{startOfGoogleData}", $"S{startOfGoogleData}", ReportGenerator.BorderStyles.Medium, false, false, false, true);
			this.excelGenerator.DrawBorderLine($"K{startOfGoogleData - 1}", $"S{(rowsToAdd + startOfGoogleData - 1)}", ReportGenerator.BorderStyles.Thick, "FF000000");
			this.excelGenerator.SetRowHeight($"{GetLetterFor(currentCol)}{startOfGoogleData - 1}", 31);

			// The break falls below the current page's frame, and the print area runs from A1 to
			// that frame's last row, $S$53 on a one-page sheet.
			this.excelGenerator.SetPageBreak(endOfGoogleData);
			this.excelGenerator.SetPagePrintArea("$A$1", $"$S${endOfGoogleData - 1}");

			// Each tag key is wrapped in angle brackets, so a key X is stored as <X>;
			// Dictionary.Add throws if the same wrapped key occurs twice.
			var tags = new Dictionary<string, string>();
			if (ProjectDetails.Instance.ProjectDetailTags != null)
			{
				foreach (var item in ProjectDetails.Instance.ProjectDetailTags)
				{
					var key = item.Key;
					var value = item.Value;
					tags.Add($"<{key}>", value);
				}
				// The generator is called only when at least one tag exists.
				if (tags.Count > 0)
				{
					this.excelGenerator.SetProjectInformationTags(tags);
				}
			}
		}
	}
}

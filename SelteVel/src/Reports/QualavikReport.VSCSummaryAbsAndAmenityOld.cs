/*
 * Builds worksheet tables for the report: a VSC summary table that counts windows per building
 * into target bands, and an amenity table with two rows per amenity plus building headers. A
 * floor-name helper turns floor codes into readable labels. Each table method collects RowM
 * objects in a list, writes them in one CreateRows call from a start cell, and then applies
 * merges, borders, conditional formatting, tags and print settings to the rows it just wrote. Row
 * numbers in the cell formulas and merges are computed while the rows are collected, so they
 * depend on the order and count of appended rows.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Globalization;
using BridaNex;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.DataAccessLayer.Framework;
using DocumentFormat.OpenXml.Spreadsheet;

#endregion

namespace SelteVel.Reports
{
	/// <summary>
	/// This is the Ansty report exporter.
	/// </summary>
	internal partial class QualavikReport : ExcelBase
	{
		/// <summary>
		/// This method is used to generate the absolute VSC summary table.
		/// </summary>
		private void CreateVSCSummaryAbs(List<DrasaVan.DataAccessLayer.Framework.Window> wins, bool existing, int startRow, out int endRow)
		{
			// The caller uses endRow to place the next table; it starts at startRow so it is
			// defined even if no rows are built.
			endRow = startRow;
			int rowNumber = startRow;
			// firstCalRw and lastCalRw are row numbers on the 'Table P1 (VSC)' sheet, not on this
			// sheet; the first building's block is taken to start at row 11.
			int firstCalRw = 11;
			int lastCalRw = 0;
			int colSpan = 7;
			List<RowM> rows = new List<RowM>();
			string lastFloor = string.Empty;
			int propertiesAmount = 0;
			int zones = 0;
			// The existing table counts values in column F of the source sheet and the proposed
			// table counts column G.
			string caption_col = existing ? "F" : "G";
			// Registers the bold black, plain black, bold green and bold red Arial fonts used by
			// the cell formats below.
			excelGenerator.InsertFont("Arial", 10, true, false, "FF000000");
			excelGenerator.InsertFont("Arial", 10, false, false, "FF000000");
			excelGenerator.InsertFont("Arial", 10, true, false, "FF00FF00");
			excelGenerator.InsertFont("Arial", 10, true, false, "FFFF0000");

			CellFormatM borders = new CellFormatM(new bool[] { true, false, true, false }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000",
																		 "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
			borders.NumberFormatId = 0;
			// Only the proposed table gets the two header rows; the existing table is written
			// without them.
			if (!existing)
			{
				CellFormatM HeaderBorders = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "Arial", 10, true, false, "FF000000",
					 "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
				HeaderBorders.WrapText = true;
				RowM r = new RowM(colSpan);
				List<CellM> cells = r.Cells;
				for (int i = 0; i < colSpan; i++)
				{
					cells[i].Format = new CellFormatM(HeaderBorders);
				}
				cells[1].Content = "Property";
				cells[1].Format.HorizontalAlign = HorizontalStyles.Left;
				cells[2].Content = "Standard VSC target (absolute) %";
				cells[3].Content = "Number of Windows";
				rows.Add(r);
				// rowNumber is the sheet row of the next appended row, so each header moves it on;
				// startRow is also moved so that it points at the first data row for the total
				// row's SUM ranges.
				rowNumber++;
				startRow++;

				RowM bandRow = new RowM(colSpan);
				List<CellM> bandCells = bandRow.Cells;
				for (int i = 0; i < colSpan; i++)
				{
					bandCells[i].Format = new CellFormatM(HeaderBorders);
					bandCells[i].Format.WrapText = true;
				}
				// The four band columns D to G hold the window counts for each band, shown with
				// the colour of that band.
				bandCells[3].Content = ">= VSC target %";
				bandCells[3].Format.NumberFormatId = 1;
				bandCells[3].Format.ForeColor = "9BBB59";
				bandCells[4].Content = "0.99 - 0.8 x VSC target %";
				bandCells[4].Format.Borders = new bool[] { false, false, false, false };
				bandCells[4].Format.ForeColor = "FFFFFF00";
				bandCells[5].Content = "0.79 - 0.6 x VSC target %";
				bandCells[5].Format.Borders = new bool[] { false, false, false, false };
				bandCells[5].Format.ForeColor = "F79646";
				bandCells[6].Content = "<0.6 x VSC target %";
				bandCells[6].Format.ForeColor = "FFFF0000";
				rows.Add(bandRow);
				rowNumber++;
				startRow++;
			}
			// Windows must arrive grouped by building and, within a building, by floor, because
			// groups and floors are found only by comparing each window with its neighbour.
			for (int i = 0; i < wins.Count; i++)
			{
				DrasaVan.DataAccessLayer.Framework.Window win = wins[i];
				propertiesAmount++;
				// A change of floor name adds one zone; lastFloor is reset for each building, so
				// its first window always starts a new zone unless its floor name is empty.
				if (!lastFloor.Equals(win.FloorName))
				{
					lastFloor = win.FloorName;
					zones++;
				}

				if (propertiesAmount > 0)
				{
					// A summary row is emitted on the last window of each building, that is when
					// the next window has another building name or there is no next window.
					if ((i == wins.Count - 1) || !win.BuildingName.Equals(wins[i + 1].BuildingName))
					{
						// The source block spans two rows per zone plus one per window after its
						// first row. Example: firstCalRw 11, 2 floors and 5 windows gives
						// lastCalRw 11 + 4 + 5 = 20, so counts read rows 12 to 20.
						lastCalRw = firstCalRw + (2 * zones) + propertiesAmount;
						RowM r = new RowM(colSpan);
						List<CellM> cells = r.Cells;
						for (int c = 0; c < colSpan; c++)
						{
							cells[c].Format = new CellFormatM(borders);
						}
						// Column A carries a rotated Existing or Proposed label, green or red;
						// later it is merged down all data rows.
						cells[0].Format.TextColor = existing ? "FF00FF00" : "FFFF0000";
						cells[0].Format.RotationAngle = 90;
						cells[0].Format.Bold = true;
						cells[0].Content = existing ? "Existing" : "Proposed";
						// Shows the building name from the first row of its block on the source
						// sheet, or blank when that cell is empty.
						cells[1].Content = string.Format("=IF('Table P1 (VSC)'!A{0}=\"\", \"\",'Table P1 (VSC)'!A{0})", firstCalRw);
						cells[1].Format.HorizontalAlign = HorizontalStyles.Left;
						// The target is fixed at 27; column D compares against the literal 27.0,
						// while the band formulas read it back from column C of this same row via
						// rowNumber.
						cells[2].Content = 27;
						cells[3].Content = string.Format("=COUNTIF('Table P1 (VSC)'!{2}{0}:'Table P1 (VSC)'!{2}{1},\">=27.0\")", firstCalRw + 1, lastCalRw, caption_col);
						cells[4].Format.Borders = new bool[] { false, false, false, false };
						// Band between 0.8 and 1 times the target: with 27 this counts values from
						// 21.6 up to but not including 27.
						cells[4].Content = string.Format("=COUNTIFS('Table P1 (VSC)'!{3}{0}:'Table P1 (VSC)'!{3}{1},\">=\" &C{2}*0.8, 'Table P1 (VSC)'!{3}{0}:'Table P1 (VSC)'!{3}{1},\"<\"&C{2})", firstCalRw + 1, lastCalRw, rowNumber, caption_col);
						cells[5].Format.Borders = new bool[] { false, false, false, false };
						// Band between 0.6 and 0.8 times the target: with 27 this counts values
						// from 16.2 up to but not including 21.6.
						cells[5].Content = string.Format("=COUNTIFS('Table P1 (VSC)'!{3}{0}:'Table P1 (VSC)'!{3}{1},\">=\" &C{2}*0.6, 'Table P1 (VSC)'!{3}{0}:'Table P1 (VSC)'!{3}{1},\"<\"&C{2}*0.8)", firstCalRw + 1, lastCalRw, rowNumber, caption_col);
						cells[6].Format.Borders = new bool[] { false, false, true, false };
						// Below 0.6 times the target: with 27 this counts values under 16.2.
						cells[6].Content = string.Format("=COUNTIFS('Table P1 (VSC)'!{3}{0}:'Table P1 (VSC)'!{3}{1},\"<\" &C{2}*0.6)", firstCalRw + 1, lastCalRw, rowNumber, caption_col);

						rows.Add(r);
						rowNumber++;
						// Resets the per-building counters; the next block on the source sheet
						// starts two rows after this one ends. Example: lastCalRw 20 gives
						// firstCalRw 22.
						propertiesAmount = zones = 0;
						firstCalRw = lastCalRw + 2;
						lastFloor = string.Empty;
					}
				}
			}
			CellFormatM sumBorders = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "Arial", 10, true, false, "FF000000",
				 "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
			sumBorders.NumberFormatId = 0;
			RowM totalRow = new RowM(colSpan);
			for (int c = 0; c < colSpan; c++)
			{
				totalRow.Cells[c].Format = new CellFormatM(sumBorders);
			}
			totalRow.Cells[1].Content = string.Format("TOTAL", rowNumber);
			totalRow.Cells[1].Format.HorizontalAlign = HorizontalStyles.Left;
			// Each band column is summed from the first data row, startRow, to the last summary
			// row, rowNumber - 1.
			totalRow.Cells[3].Content = string.Format("=SUM(D{0}:D{1})", startRow, rowNumber - 1);
			totalRow.Cells[4].Format.Borders = new bool[] { false, true, false, true };
			totalRow.Cells[4].Content = string.Format("=SUM(E{0}:E{1})", startRow, rowNumber - 1);
			totalRow.Cells[5].Format.Borders = new bool[] { false, true, false, true };
			totalRow.Cells[5].Content = string.Format("=SUM(F{0}:F{1})", startRow, rowNumber - 1);
			totalRow.Cells[6].Format.Borders = new bool[] { false, true, true, true };
			totalRow.Cells[6].Content = string.Format("=SUM(G{0}:G{1})", startRow, rowNumber - 1);
			rows.Add(totalRow);
			rowNumber++;
			excelGenerator.VerticalAlign = VerticalStyles.Center;
			excelGenerator.HorizontalAlign = HorizontalStyles.Center;
			// The rows list starts with the two header rows for the proposed table, so the write
			// begins two rows above the first data row; the value is restored right after for the
			// merges.
			startRow = existing ? startRow : startRow - 2;
			excelGenerator.CreateRows(rows, string.Format("{0}{1}", GetLetterFor(0), startRow));
			startRow = existing ? startRow : startRow + 2;
			// rowNumber is now one past the total row, so rowNumber - 2 is the last summary row
			// and the A label spans only the data rows.
			excelGenerator.Merge(("A" + startRow), ("A" + (rowNumber - 2)));
			if (!existing)
			{
				// Back to the first header row: D to G are joined into one caption cell, and A, B
				// and C are each merged across both header rows.
				startRow -= 2;
				excelGenerator.Merge(("D" + startRow), ("G" + startRow));
				excelGenerator.Merge(("A" + startRow), ("A" + (startRow + 1)));
				excelGenerator.Merge(("B" + startRow), ("B" + (startRow + 1)));
				excelGenerator.Merge(("C" + startRow), ("C" + (startRow + 1)));
				excelGenerator.DrawBorderLine(("A" + startRow), ("G" + (startRow + 1)), BorderStyles.Medium, "FF000000");
				excelGenerator.DrawBorderLine(("D" + (startRow + 1)), ("G" + (startRow + 1)), BorderStyles.Medium, "FF000000");
				excelGenerator.SetProjectInformationTags(this.TagsToReplaceByValue);
				// The print area runs from A1 to column G of rowNumber, one row below the total.
				excelGenerator.SetPagePrintArea("$A$1", string.Format("$G${0}", rowNumber));
			}
			// endRow receives the row just below the total row; the post-increment does not change
			// it.
			endRow = rowNumber++;
		}

		/// <summary>
		/// This method replaces all the floor names with more understandable ones.
		/// </summary>
		/// <param name="floorName"> floor name</param>
		/// <returns> new name</returns>
		private string ReplaceFloorName(string floorName)
		{
			// When the floor ID list contains neither F00 nor F01, names are returned as they are.
			if (!roomBll.FloorIdsSortRef.Contains("F00") &&
				!roomBll.FloorIdsSortRef.Contains("F01"))
			{
				return floorName;
			}
			string newOne;
			// Checks are case-insensitive and in order: a B0 prefix gives Basement, an F00 prefix
			// gives Ground, anything else gives a numbered floor.
			if (floorName.StartsWith("B0", StringComparison.OrdinalIgnoreCase))
			{
				newOne = "Basement";
			}
			else if (floorName.StartsWith("F00", StringComparison.OrdinalIgnoreCase))
			{
				newOne = "Ground";
				// Ground is prefixed with Lower for names ending L or LG and with Upper for names
				// ending U or UG.
				if (floorName.EndsWith("L", StringComparison.OrdinalIgnoreCase) ||
					floorName.EndsWith("LG", StringComparison.OrdinalIgnoreCase))
				{
					newOne = "Lower " + newOne;
				}
				else if (floorName.EndsWith("U", StringComparison.OrdinalIgnoreCase) ||
					floorName.EndsWith("UG", StringComparison.OrdinalIgnoreCase))
				{
					newOne = "Upper " + newOne;
				}
			}
			else
			{
				newOne = "Floor";
				// When the extracted number is zero or less, the label stays plain "Floor" with no
				// number.
				int floorNo = Helper.ExtractNumber(floorName);
				if (floorNo > 0)
				{
					var suffix = "th";
					// The 10 to 19 check runs before the last-digit checks so that 11, 12 and 13
					// get "th". Example: 12 gives "12th Floor", 21 gives "21st Floor", 3 gives
					// "3rd Floor".
					if (floorNo >= 10 && floorNo < 20)
					{
						suffix = "th";
					}
					else if (floorNo == 1 || floorNo % 10 == 1)
					{
						suffix = "st";
					}
					else if (floorNo == 2 || floorNo % 10 == 2)
					{
						suffix = "nd";
					}
					else if (floorNo == 3 || floorNo % 10 == 3)
					{
						suffix = "rd";
					}
					newOne = String.Format("{0}{1} {2}", floorNo, suffix, newOne);
				}
			}
			//Check if a Mezzanine floor
			if (floorName.EndsWith("M", StringComparison.OrdinalIgnoreCase))
			{
				newOne += " Mezzanine";
			}
			return newOne;
		}

		/// <summary>
		/// This method is used to generate Excel report for Amenity Daylight.
		/// </summary>
		/// <param name="amnts">List of amenities.</param>
		private void CreateAmenityOld(List<Amenity> amnts)
		{
			int repeats = 0;
			// firstCalRw follows the sheet row of the amenity being built, so its own formulas can
			// refer to it.
			int startRow = excelGenerator.GetStartingRowNumber("A");
			int firstCalRw = startRow;
			int colSpan = 8;
			List<RowM> rows = new List<RowM>();
			string lastBuilding = string.Empty;
			string lastZone = string.Empty;
			excelGenerator.InsertFont("Calibri", 12, true, false, "FF000000");
			excelGenerator.InsertFont("Calibri", 10, false, false, "FF000000");
			excelGenerator.InsertFont("Calibri", 11, false, false, "FFFF0000");
			excelGenerator.InsertFont("Calibri", 11, false, false, "FF00B050");
			// The handler supplies both each amenity's result details and the PassTarget and
			// RatioTarget used in the pass test.
			CalculationResults resultsHandler = CalculationResults.GetInstance(Helper.CalculationType.OCCUPANCY_BASED, Helper.Regulations.QSE, "meter");

			//All Amenities
			for (int i = 0; i < amnts.Count; i++)
			{
				Amenity amn = amnts[i];

				//Show the Building header
				if (!lastBuilding.Equals(amn.BuildingName))
				{
					RowM rowBuilding = new RowM(colSpan);
					rowBuilding.Cells[0].Content = amn.BuildingName;
					rowBuilding.Cells[0].Format = new CellFormatM(new bool[] { true, true, false, false }, BorderStyles.Thin, "Calibri", 12, true, false, "FF000000",
																			 "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
					rowBuilding.Cells[0].Merged = true;
					for (int k = 1; k < colSpan - 1; k++)
					{
						rowBuilding.Cells[k].Format = new CellFormatM(new bool[] { false, true, false, false }, BorderStyles.Thin, "", 11, false, false, "FF000000",
																			 "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
					}
					rowBuilding.Cells[colSpan - 1].Format = new CellFormatM(new bool[] { false, true, true, false }, BorderStyles.Thin, "", 11, false, false, "FF000000",
																			 "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
					rows.Add(rowBuilding);
					RowM row = new RowM(colSpan);
					row.Cells[0] = new CellM(amn.BuildingName, new CellFormatM(new bool[] { true, false, false, false }, BorderStyles.Thin, "", 11, false, false, "FF000000",
																			 "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2));
					row.Cells[colSpan - 1] = new CellM(amn.BuildingName, new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false, "FF000000",
																			 "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2));
					rows.Add(row);
					rows.Add(row);
					firstCalRw += 3;
					lastBuilding = amn.BuildingName;
				}

				//Calculate the Amenity data
				AMENITYResultDetails details = resultsHandler.GetResults(amn) as AMENITYResultDetails;

				//Tables themselves
				RowM info = new RowM(colSpan);
				List<CellM> cells = info.Cells;
				cells[0].Format = new CellFormatM(new bool[] { true, false, true, false }, BorderStyles.Thin, "", 11, false, false, "FF000000",
																			 "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
				cells[1].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false, "FF000000",
																			 "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
				cells[3].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false, "FF000000",
																			 "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
				cells[5].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false, "FF000000",
																			 "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
				cells[6].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false, "FF000000",
																			 "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
				cells[7].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false, "FF000000",
																			 "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);

				// When UniqueId changes, the value row's formats are replaced on every cell,
				// including C and E, with a second border flag set, so a new amenity is marked
				// apart from the one before.
				if (!lastZone.Equals(amn.UniqueId))
				{
					for (int k = 0; k <= colSpan - 1; k++)
					{
						cells[k].Format = new CellFormatM(new bool[] { false, true, false, false }, BorderStyles.Thin, "", 11, false, false, "FF000000",
																			 "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
					}
					cells[0].Format = new CellFormatM(new bool[] { true, true, true, false }, BorderStyles.Thin, "", 11, false, false, "FF000000",
																			 "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
					cells[1].Format = new CellFormatM(new bool[] { false, true, true, false }, BorderStyles.Thin, "", 11, false, false, "FF000000",
																			 "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
					cells[3].Format = new CellFormatM(new bool[] { false, true, true, false }, BorderStyles.Thin, "", 11, false, false, "FF000000",
																			 "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
					cells[5].Format = new CellFormatM(new bool[] { false, true, true, false }, BorderStyles.Thin, "", 11, false, false, "FF000000",
																			 "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
					cells[6].Format = new CellFormatM(new bool[] { false, true, true, false }, BorderStyles.Thin, "", 11, false, false, "FF000000",
																			 "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
					cells[7].Format = new CellFormatM(new bool[] { false, true, true, false }, BorderStyles.Thin, "", 11, false, false, "FF000000",
																			 "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
					lastZone = amn.UniqueId;
				}
				cells[0].Content = amn.FloorName;
				cells[1].Content = amn.Name;
				cells[2].Content = "Area m2";
				// Area, existing and proposed values are rounded to two decimals by formatting and
				// parsing back; NumberFormatId 2 shows them with two decimals.
				cells[3].Content = Convert.ToDouble(string.Format("{0:F2}", details.amenityArea));
				cells[3].Format.NumberFormatId = 2;
				cells[4].Content = Convert.ToDouble(string.Format("{0:F2}", details.Existing));
				cells[4].Format.NumberFormatId = 2;
				cells[5].Content = Convert.ToDouble(string.Format("{0:F2}", details.Proposed));
				cells[5].Format.NumberFormatId = 2;
				// Column G is proposed divided by existing, with 0 when existing is 0 so the cell
				// shows no division error.
				cells[6].Content = string.Format("=IF((E{0}=0), 0, F{0}/E{0})", firstCalRw);
				cells[6].Format.NumberFormatId = 2;
				// YES when proposed reaches PassTarget times the area or RatioTarget times the
				// existing value. Invariant culture keeps the decimal point in the targets so the
				// formula text stays valid.
				cells[7].Content = string.Format(CultureInfo.InvariantCulture, "=IF(OR(F{0}>=D{0}*{1},F{0}>={2}*E{0}),\"YES\",\"NO\")",
											firstCalRw, resultsHandler.Criterion.PassTarget, resultsHandler.Criterion.RatioTarget);
				rows.Add(info);
				info = new RowM(colSpan);
				cells = info.Cells;
				cells[0].Format = new CellFormatM(new bool[] { true, false, true, false }, BorderStyles.Thin, "", 11, false, false, "FF000000",
																			 "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
				cells[1].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false, "FF000000",
																			 "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
				cells[3].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false, "FF000000",
																			 "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
				cells[5].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false, "FF000000",
																			 "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
				cells[6].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false, "FF000000",
																			 "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
				cells[7].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false, "FF000000",
																			 "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
				cells[2].Content = "Percentage";
				cells[0].Content = "";
				// Percentage row: existing and proposed as a share of the area in D of the value
				// row, shown with NumberFormatId 9, a whole-number percent, in green and red.
				cells[4].Content = string.Format("=SUM(E{0}/D{0})", firstCalRw);
				cells[4].Format.SetFonts("Calibri", 11, false, false, "FF00B050");
				cells[4].Format.NumberFormatId = 9;
				cells[5].Content = string.Format("=SUM(F{0}/D{0})", firstCalRw);
				cells[5].Format.SetFonts("Calibri", 11, false, false, "FFFF0000");
				cells[5].Format.NumberFormatId = 9;
				rows.Add(info);

				firstCalRw += 2;
			}
			// With no amenities nothing is written or formatted.
			if (rows.Count > 0)
			{
				// The last row closes the table: every cell gets new border flags, and C to F are
				// then given their own formats again, keeping the percent format and colours of E
				// and F.
				for (int k = 0; k <= colSpan - 1; k++)
				{
					rows[rows.Count - 1].Cells[k].Format.Borders = new bool[] { true, false, true, true };
				}
				rows[rows.Count - 1].Cells[2].Format = new CellFormatM(new bool[] { true, false, false, true }, BorderStyles.Thin, "", 11, false, false, "FF000000",
																			 "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
				rows[rows.Count - 1].Cells[3].Format = new CellFormatM(new bool[] { false, false, false, true }, BorderStyles.Thin, "", 11, false, false, "FF000000",
																			 "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
				rows[rows.Count - 1].Cells[4].Format = new CellFormatM(new bool[] { true, false, false, true }, BorderStyles.Thin, "Calibri", 11, false, false, "FF00B050",
																			 "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
				rows[rows.Count - 1].Cells[4].Format.NumberFormatId = 9;
				rows[rows.Count - 1].Cells[5].Format = new CellFormatM(new bool[] { false, false, true, true }, BorderStyles.Thin, "Calibri", 11, false, false, "FFFF0000",
																			 "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
				rows[rows.Count - 1].Cells[5].Format.NumberFormatId = 9;
				excelGenerator.CreateRows(rows, string.Format("{0}{1}", GetLetterFor(repeats), startRow));
				string upText = "";
				string downText = "";
				int fr = startRow;
				int i = 0;
				// fr follows the sheet row of rows[i]. A building title row merges A to H over
				// itself and its two filler rows and skips 3 rows. An amenity pair merges A, B, G
				// and H down its two rows and skips 2.
				while (i < rows.Count)
				{
					if (rows[i].Cells[0].Merged)
					{
						excelGenerator.Merge(string.Format("A{0}", fr), string.Format("H{0}", fr + 2));
						i += 2;
						fr += 2;
					}
					else
					{
						upText = string.Format("H{0}", fr);
						downText = string.Format("H{0}", fr + 1);
						excelGenerator.Merge(upText, downText);

						upText = string.Format("G{0}", fr);
						downText = string.Format("G{0}", fr + 1);
						excelGenerator.Merge(upText, downText);

						upText = string.Format("B{0}", fr);
						downText = string.Format("B{0}", fr + 1);
						excelGenerator.Merge(upText, downText);

						upText = string.Format("A{0}", fr);
						downText = string.Format("A{0}", fr + 1);
						excelGenerator.Merge(upText, downText);

						i++;
						fr++;
					}
					i++;
					fr++;
				}
				// The rule is written for the first row after startRow with a relative row in $H,
				// so every H cell down to MaxRowsCount that holds NO gets the grey differential
				// format.
				string range = string.Format("H{0}:H{1}", startRow + 1, MaxRowsCount);
				uint dxf = excelGenerator.CreateDifferentialFormats("FFA6A6A6", "", true, false, 0, "General");
				string formula = string.Format("$H{0}=\"NO\"", startRow + 1);
				excelGenerator.SetConditionalFormatting(range, ConditionalFormatValues.Expression, dxf, formula);
				excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);
				// After the loop firstCalRw is one past the last written row, so the print area
				// ends on the last amenity row; rows above startRow repeat as print titles.
				excelGenerator.SetPagePrintArea("$A$1", string.Format("$H${0}", firstCalRw - 1));
				excelGenerator.SetPagePrintTitles(1, startRow - 1);
			}
		}
	}
}

/*
 * Writes the BREEAM view results to the workbook. CreateView_BREEAM walks the rooms by building,
 * then by floor or by room attribute. It writes one bordered detail row for each room that has a
 * view result, and collects those results into one BuildingResult per building.
 * CreateView_BREEAMSummary takes that returned list and writes one count row per building plus a
 * totals row, using Excel formulas. Both methods write through the shared excelGenerator, whose
 * current row index moves as rows are appended, so the detail view must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BridaNex;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.DataAccessLayer.Framework;
using static BridaNex.Helper;
using SelteVel.ReportGenerator;   
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using DrasaVan.BusinessLayer.Settings;

namespace SelteVel.Reports
{
	partial class DefaultReport : ExcelBase
	{
		#region create1stView_BREEAM

		private List<BuildingResult> CreateView_BREEAM(List<Room> rooms)
		{
			ViewResultDetails rd = null;
			// The criterion supplies HzAngMid and PassTarget, which are written unchanged on every
			// room row.
			CalculationResults calculationResults = CalculationResults.GetInstance(CalculationType.View, Regulation, "meter");
			ViewEN17037Criterion criterion = calculationResults.Criterion as ViewEN17037Criterion;

			//  bit of housekeeping pre loop
			Dictionary<int, ColumnInfo> col_dict = excelGenerator.HeaderRow;
			List<BuildingResult> buildingResults = new List<BuildingResult>();

			int sortByAttrOrderIndex = ReportSettings.Instance.SortByAttributeOrderIndex;
			// Attributes are fetched only for a positive index; at 0 or below,
			// roomBll.RoomAttributes is left as it is.
			if (sortByAttrOrderIndex > 0)
				roomBll.RoomAttributes = roomBll.GetParameterList(ParameterMapName.ROOM_ATTRIBUTES);
			var buildingGrpByand = rooms.GroupBy(groupRoomsByBuildingName);
			foreach (IGrouping<string, Room> buildingGrp in buildingGrpByand)
			{
				// GroupBy never yields an empty group, so indexing [0] for the building name is
				// always valid.
				List<Room> buildingRooms = buildingGrp.ToList();
				// building name
				AddBuildingNameRows(buildingRooms[0].BuildingName);

				BuildingResult bResults = new BuildingResult(buildingRooms[0].BuildingName, new List<CalculationType>() { CalculationType.BREEAM });
				buildingResults.Add(bResults);

				// Indexes 0 and 1 group by floor; 2 and above group by room attribute.
				IEnumerable<IGrouping<string, Room>> groupByAttribute =
					buildingRooms.GroupBy(sortByAttrOrderIndex < 2 ? groupRoomsByFloorName : groupRoomsByRoomAttribute);     // 01-Description is sorted by room name
				foreach (IGrouping<string, Room> roomTypeGroup in groupByAttribute)
				{
					List<Room> roomTypeGroupRooms = roomTypeGroup.ToList();

					// This records where the group starts. Rooms without a result write no row, so
					// the group label lands on the first row actually written.
					int startDataRowIndex = excelGenerator.CurrentRowIndex;
					foreach (Room room in roomTypeGroupRooms)
					{
						// A room is skipped when its result is null or is not a ViewResultDetails.
						// It then gets no row and is not counted in the summary.
						rd = calculationResults.GetSelftestResults(room) as ViewResultDetails;
						if (rd != null)
						{

							bResults.EntitiesResults[CalculationType.BREEAM].Add(rd);

							int rowStartIndex = excelGenerator.CurrentRowIndex;
							excelGenerator.StartCurrentDataRow(dataRowFormat);

							// Only the first row of a group shows the grouping value; the other
							// value is written on every row. Example: three rooms on one floor
							// under floor grouping show the floor once and a description on all
							// three rows.
							if (startDataRowIndex == excelGenerator.CurrentRowIndex)  // 1st row
							{
								if (sortByAttrOrderIndex<2)          // 01-Description sorted by room name
								  excelGenerator.AddDataToColumn(2, room.FloorName);  // 02-Floor
								else
								  excelGenerator.AddDataToColumn(4, room.Description);  // 04-Description
							}

							if (sortByAttrOrderIndex<2)            // 01-Description sorted by room name
							  excelGenerator.AddDataToColumn(4, room.Description);  // 04-Description
							else
							  excelGenerator.AddDataToColumn(2, room.FloorName);     // 02-Floor

							excelGenerator.AddDataToColumn(3, room.Name);   // 03-Name
							excelGenerator.AddDataToColumn(5, room.PropertyType);  // 05-Type
							excelGenerator.AddDataToColumn(6, room.RoomType);   // 06-Occupancy
							excelGenerator.AddDataToColumn(10, rd.RoomArea);     // 10-RoomArea
							excelGenerator.AddDataToColumn(1501, CreateCellValue(rd.EffectiveArea, 0));      // 1501-EffectiveArea
							excelGenerator.AddDataToColumn(1516, rd.CalcDateTime);       // 1516 
							excelGenerator.AddDataToColumn(1517, rd.Version);            // 1517 
							excelGenerator.AddDataToColumn(1518, rd.CalcMethod);         // 1518
							excelGenerator.AddDataToColumn(1509, criterion.HzAngMid, greyBackGroundCF1);   // 1509
							excelGenerator.AddDataToColumn(1505, CreateCellValue(rd.HzAnglePercentMid, 0), null, CellBorder.None, 9);   // 1505
							excelGenerator.AddDataToColumn(1512, "Landscape + Sky/Ground", greyBackGroundCF0);    // 1512
							excelGenerator.AddDataToColumn(1508, CreateCellValue(rd.PercentOfLayersSeenMid, 0), null, CellBorder.None, 9);  // 1508
							excelGenerator.AddDataToColumn(1514, CreateCellValue(criterion.PassTarget, 0), greyBackGroundCF1, CellBorder.None, 9); // 1514
							excelGenerator.AddDataToColumn(1515, rd.MeetsCriteria);         // 1515

							excelGenerator.AppendCurrentDataRow();
							// Borders are drawn after AppendCurrentDataRow, so PreviousRowIndex is
							// the row just written. col_dict must hold keys 1505, 1508, 1509,
							// 1512, 1514 and 1515, or the dictionary indexer throws.
							excelGenerator.AddOutlineBorder(excelGenerator.StartColumnIndex, rowStartIndex, col_dict[1515].Index,
								excelGenerator.PreviousRowIndex, BorderStyles.Thin);

							excelGenerator.AddOutlineBorder(col_dict[1509].Index, rowStartIndex, col_dict[1505].Index,
								excelGenerator.PreviousRowIndex, BorderStyles.Thin);

							excelGenerator.AddOutlineBorder(col_dict[1512].Index, rowStartIndex, col_dict[1508].Index,
								excelGenerator.PreviousRowIndex, BorderStyles.Thin);

							excelGenerator.AddOutlineBorder(col_dict[1514].Index, rowStartIndex, col_dict[1514].Index,
								excelGenerator.PreviousRowIndex, BorderStyles.Thin);

							excelGenerator.AddOutlineBorder(excelGenerator.EndColumnIndex, rowStartIndex, excelGenerator.EndColumnIndex,
								excelGenerator.PreviousRowIndex, BorderStyles.Thin);
						}
					}  // end foreach room
				}  // end foreach room group
			}
			
			// This is called once, after every building's rows are written.
			CreateSheet(excelGenerator.StartRowIndex - 1, 1);
			return buildingResults;
		}

		#endregion
		

		private void CreateView_BREEAMSummary(List<BuildingResult> buildingResults)
		{
			#region usefule info from meeting
			// The summary sheet lists the total number of spaces, number of pass and number of fail.
			// this needs to be by Model/Building - the test by the time we do a BREEAM output is done.
			// no other considerations are planned at the moment.
			#endregion

			int startColIndex = 0;
			// The row variable tracks the Excel row each building lands on, so each row's formulas
			// point at its own cells. Example: with C2 = 3 and two buildings, the buildings sit on
			// rows 3 and 4, and the totals go on row 5.
			int C2 = excelGenerator.GetStartingRowNumber("A");
			int row = C2;
			int noOfColumn = 10;

			RowM rmw;
			List<CellM> cellList;

			// add a row for each building we processed
			// we start on row C3
			var rows = new List<RowM>();
			foreach (BuildingResult buildingResult in buildingResults)
			{
				rmw = new RowM(noOfColumn);
				cellList = rmw.Cells;
				// Columns B to J share one format; column A gets its own format below.
				for (int colIdx = 1; colIdx < noOfColumn; ++colIdx)
				{
					cellList[colIdx].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0d, 1);
				}
				cellList[0].Content = buildingResult.Name;          //  column A
				cellList[0].Format = new CellFormatM(new bool[] { true, false, true, false }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0d, 2);
				var res = buildingResult.EntitiesResults[CalculationType.BREEAM];
				cellList[1].Content = res.Count; // Total      // column B
				// Only PassOrFail values of 1 and 0 are counted, so Pass plus Fail can be less
				// than Total if any other value occurs.
				cellList[2].Content = res.Count(rd => rd.PassOrFail == 1);   // Pass  // column C
				cellList[4].Content = res.Count(rd => rd.PassOrFail == 0);    // Fail           // column E
				// For the building on row 3 this gives =C3/B3, its pass count over its total.
				cellList[9].Content = $"=C{row}/B{row}";                      // Pass % column J
				// Built-in number format 10 is a two-decimal percentage; the totals row uses 9, a
				// whole-number percentage.
				cellList[9].Format.NumberFormatId = 10;

				rows.Add(rmw);
				++row;
			}

			// With no buildings, nothing is written: no totals row, header styling, print area or
			// hidden columns.
			if (rows.Count > 0)
			{
				rmw = new RowM(noOfColumn);
				for (int c = 0; c < noOfColumn; c++)
				{
					rmw.Cells[c].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "", 11, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0d, 1);
				}
				//  add column sum totals to the botom of the sheet
				rmw[0].Content = "Total";   // column A
				// The sums run from the first building row to row - 1, the last building row; row
				// now points at the totals row itself.
				rmw[1].Content = $"=SUM(B{C2}:B{row - 1})";   // column B
				rmw[2].Content = $"=SUM(C{C2}:C{row - 1})";   // column C
				// The zero guard keeps the total pass percentage at 0 instead of a division error
				// when the summed total is 0.
				rmw[9].Content = $"=IF(B{row}=0,0,C{row}/B{row})";
				rmw.Cells[9].Format.NumberFormatId = 9;                      // column J
				rmw[4].Content = $"=SUM(E{C2}:E{row - 1})";     // column E
				rows.Add(rmw);

				if (IsHeaderFontChanged)
				{
					// The header range covers the noOfColumn columns from startColIndex, from row
					// 2 down to the row above the first building.
					string rangeFrom = ReportHelper.GetLetterFor(startColIndex) + 2;
					string rangeTo = ReportHelper.GetLetterFor(startColIndex + noOfColumn - 1) + (C2-1);

					excelGenerator.ChangeHeaderFontStyles(rangeFrom, rangeTo, HeaderFontName, HeaderFontColor, HeaderFillColor);
				}
				excelGenerator.CreateRows(rows, $"{GetLetterFor(startColIndex)}{C2}");
				// The print area ends at column J on the totals row.
				excelGenerator.SetPagePrintArea("$A$1", $"${"J"}${row}");

				// This hides the 1-based column indexes 4 to 9 (D to I); the Pass % in J stays shown.
				excelGenerator.HideColumnsByIndex(new HashSet<int>() { 4, 5, 6, 7, 8,9 });
			}

		}

	}
}

/*
 * Writes an amenity table and an SE table of rooms and windows into the spreadsheet through the
 * shared excelGenerator. Both methods group their input by building and then by floor, write
 * building-name rows, look up each item's results in a CalculationResults instance, and write one
 * row at a time with StartCurrentDataRow, AddDataToColumn and AppendCurrentDataRow. Formulas find
 * earlier cells through CurrentRowIndex and PreviousRowIndex, so the order of these calls decides
 * which cells they point at. CreateAmenity sets the class-level ge format, and CreateSE reuses
 * whatever ge holds. CreateSE also gathers results per building and per room description and
 * returns them.
 */
#region

using DocumentFormat.OpenXml.Spreadsheet;
using static BridaNex.Helper;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

#endregion

namespace SelteVel.Reports
{
    internal partial class QualavikReport : ExcelBase
    {



        /// <summary>
        /// Writes a two-row block for each amenity that has results: a value row and a percentage
        /// row. Shared columns are merged across the pair. Spacer rows are recorded in
        /// emptyRowsToHide and shrunk once the sheet is saved.
        /// </summary>
        protected void CreateAmenity(List<Amenity> amnts)
        {
            // Collects the indexes of spacer rows so that ChangeRowsHeight can set them all to
            // height 6 at the end.
            var emptyRowsToHide = new List<int>();

            // Replaces the shared row format. NumberFormatId 0 is the built-in General format.
            // CreateSE also starts its rows with this format.
            ge = new CellFormatM
            {
                NumberFormatId = 0,
                Font = FontName,
                FontSize = 10,
                ForeColor = GetHexColor(242, 242, 242),
            };

            // Resets the borders on the shared column formats to a default CellBorderM before they
            // are used below.
            emptyColCF.CellBorder = new CellBorderM();
            yesCF.CellBorder = new CellBorderM();
            noCF.CellBorder = new CellBorderM();
            floorRefCF.CellBorder = new CellBorderM();
            summaryBuildingNameCF.CellBorder = new CellBorderM();


            // Each format wraps a freshly built CellFormatM in the copy constructor. The EER
            // variant has a thin light-grey border and the NoEER variant has a default border.
            var amenityRestEER = new CellFormatM(new CellFormatM()
            {
                Font = FontName,
                FontSize = 10,
                ForeColor = GetHexColor(242, 242, 242),
                CellBorder = new CellBorderM(true, BorderStyles.Thin, GetHexColor(217, 217, 217))
            });

            var amenityRestNoEER = new CellFormatM(new CellFormatM()
            {
                Font = FontName,
                FontSize = 10,
                ForeColor = GetHexColor(242, 242, 242),
                CellBorder = new CellBorderM()
            });

            // NumberFormatId 9 is the built-in "0%" format, so a ratio of 0.75 is shown as 75%.
            // This format uses green text and amenityPercNoEER uses red text. The border flag
            // follows NeighbourTest.
            var amenityPercEER = new CellFormatM(new CellFormatM()
            {
                NumberFormatId = 9,
                TextColor = "FF00B050",
                Font = FontName,
                FontSize = 10,
                ForeColor = GetHexColor(242, 242, 242),
                CellBorder = new CellBorderM(NeighbourTest, BorderStyles.Thin, GetHexColor(217, 217, 217))
            });

            var amenityPercNoEER = new CellFormatM(new CellFormatM()
            {
                NumberFormatId = 9,
                TextColor = "FFFF0000",
                Font = FontName,
                FontSize = 10,
                ForeColor = GetHexColor(242, 242, 242),
                CellBorder = new CellBorderM(NeighbourTest, BorderStyles.Thin, GetHexColor(217, 217, 217))
            });

            var count = 0;

            // Amenity results always use the BTR regulation. CreateSE uses the class's Regulation
            // instead.
            var amntGroups = amnts.GroupBy(groupAmenityByBuildingName);
            // The returned instance supplies GetResultDetails for each amenity and the Criterion
            // targets used in the YES/NO formulas.
            var results = CalculationResults.GetInstance(CalculationType.AMENITY, Regulations.BTR, "meter");
            // repete gardens groups
            var amenityAreaCount = 0;
            foreach (var amntVal in amntGroups)
            {
                // order of group rooms, by floorname
                var workAmnts = amntVal.Cast<Amenity>().ToList();

                // Writes the building name rows for the group, using column ids 2 to 304.
                AddBuildingNameRows(workAmnts[0].BuildingName, 2, 304, HorizontalStyles.Center, 10);

                // Adds a spacer after each building header and records it for shrinking.
                emptyRowsToHide.Add(InsertEmptyRow());
                var amntSummaryFloorgroups = workAmnts.GroupBy(groupAmenityByFloorName);
                foreach (var thirdLevelVal in amntSummaryFloorgroups)
                {
                    var fLevelWorkAmenities = thirdLevelVal.Cast<Amenity>().ToList();

                    var iRowEnd = excelGenerator.CurrentRowIndex;

                    // Loop Amenities
                    for (var i = 0; i < fLevelWorkAmenities.Count; i++)
                    {
                        var workAmnt = fLevelWorkAmenities[i];

                        // Counts every amenity visited, including those without results. The
                        // spacer test near the end of the loop compares against this count.
                        amenityAreaCount++;

                        // Amenities whose details are missing or are not AMENITYResultDetails are
                        // skipped. They get no rows, merges or spacer.
                        var res =
                            results.GetResultDetails(workAmnt, SelfTest) as AMENITYResultDetails;
                        if (res != null)
                        {
                            // save start row to start merging

                            var startMergeRowIndex = excelGenerator.CurrentRowIndex;
                            // Opens the value row. startMergeRowIndex holds this row's index for
                            // the merges and for the conditional formatting range.
                            excelGenerator.StartCurrentDataRow(ge);

                            //Floor References
                            summaryBuildingNameCF.FontSize = 10;
                            // The font size of this shared format is set to 10 on every pass
                            // before the floor name is written.
                            excelGenerator.AddDataToColumn(2, ReplaceFloorName(workAmnt.FloorName), summaryBuildingNameCF);

                            //Amenity Names
                            excelGenerator.AddDataToColumn(3, workAmnt.Name, floorRefCF);

                            //Amenity Area Labels

                            excelGenerator.AddDataToColumn(51, @"Area m2", amenityRestEER);

                            //Amenity Area value

                            excelGenerator.AddDataToColumn(10, res.amenityArea, amenityRestEER);

                            var yesOrNoValueFormula = "";
                            string fillColorsTestConditionExpr;
                            string fillColorsRange;

                            // With NeighbourTest on, the existing value and an
                            // existing-to-proposed ratio column are written too, and the YES/NO
                            // result goes in column H. Otherwise it goes in column F.
                            if (NeighbourTest)
                            {
                                // Amenity Existing total val
                                excelGenerator.AddDataToColumn(300,
                                    CreateCellValue(res.Existing, 0, "N/R"), amenityRestEER);

                                //Proposed Amenity total perc val
                                excelGenerator.AddDataToColumn(302, res.PassOrFail < 0 ? "N/A" :
                                    $"=IF(E{excelGenerator.CurrentRowIndex} = 0, 0, (F{excelGenerator.CurrentRowIndex}/E{excelGenerator.CurrentRowIndex}))",
                                    null, CellBorder.None, 2);


                                // Invariant formatting keeps the targets' decimal point a "."
                                // whatever the culture. Example: with PassTarget 0.5, D=100, F=60,
                                // E=200 and RatioTarget 0.8, F>=50 holds, so the cell shows YES
                                // even though F is below 160.
                                yesOrNoValueFormula =
                                    FormattableString.Invariant($"=IF(OR(F{excelGenerator.CurrentRowIndex}>=D{excelGenerator.CurrentRowIndex}*{results.Criterion.PassTarget},F{excelGenerator.CurrentRowIndex}>={results.Criterion.RatioTarget}*E{excelGenerator.CurrentRowIndex}),\"YES\",\"NO\")");
                                // The $ fixes the column, so both cells of the two-row range test
                                // the value-row cell.
                                fillColorsTestConditionExpr = $"$H{startMergeRowIndex}=\"NO\"";
                                fillColorsRange = $"H{startMergeRowIndex}:H{startMergeRowIndex + 1}";
                            }
                            else
                            {
                                // Without NeighbourTest only one test applies. Example: with E=40,
                                // D=100 and PassTarget 0.5, 40 is less than 50, so the result is
                                // NO.
                                yesOrNoValueFormula =
                                    FormattableString.Invariant($"=IF(E{excelGenerator.CurrentRowIndex}>=D{excelGenerator.CurrentRowIndex}*{results.Criterion.PassTarget},\"YES\",\"NO\")");
                                fillColorsTestConditionExpr = $"$F{startMergeRowIndex}=\"NO\"";
                                fillColorsRange = $"F{startMergeRowIndex}:F{startMergeRowIndex + 1}";
                            }

                            // Creates a differential format with white text and an orange fill. It
                            // is applied when the YES/NO cell reads "NO".
                            var dfValueNo =
                                excelGenerator.CreateDifferentialFormats("FFFFFFFF", GetHexColor(226, 107, 10), true);

                            excelGenerator.SetConditionalFormatting(fillColorsRange,
                                ConditionalFormatValues.Expression, dfValueNo, fillColorsTestConditionExpr);

                            // EER Proposed Amenity Total val
                            excelGenerator.AddDataToColumn(301,
                                CreateCellValue(res.Proposed, 0, "N/R"), NeighbourTest ? amenityRestEER : amenityRestNoEER);

                            //Percentage Yes or No column
                            excelGenerator.AddDataToColumn(304, res.PassOrFail < 0 ? "N/A" : yesOrNoValueFormula, yesCF);

                            // After this append, PreviousRowIndex refers to the value row. The
                            // percentage formulas below rely on that.
                            excelGenerator.AppendCurrentDataRow();

                            // Percentage calculations
                            excelGenerator.StartCurrentDataRow(ge);

                            // Opens the percentage row under the value row, with an empty area
                            // cell.
                            excelGenerator.AddDataToColumn(51, "Percentage", amenityRestEER);

                            //Amenity Area empty value
                            excelGenerator.AddDataToColumn(10, "", amenityRestEER);

                            // Existing share of the area, taken from the value row. It is N/A when
                            // Existing is negative.
                            if (NeighbourTest)
                            {
                                // Amenity Existing total val
                                excelGenerator.AddDataToColumn(300, res.Existing < 0 ? "N/A" :
                                    $"=(E{excelGenerator.PreviousRowIndex}/D{excelGenerator.PreviousRowIndex})", amenityPercEER,
                                    CellBorder.None, 10);
                            }

                            // Amenity Proposed Total val
                            var headerColProposedValLetter =
                                excelGenerator.HeaderRow[301].Letter;

                            // The letter comes from the header for column id 301, so the formula
                            // follows wherever that column sits. Example: 30 / 120 is shown as 25%
                            // in red.
                            excelGenerator.AddDataToColumn(301, res.Proposed < 0 ? "N/A" :
                                $"=({headerColProposedValLetter}{excelGenerator.PreviousRowIndex}/D{excelGenerator.PreviousRowIndex})",
                                amenityPercNoEER, CellBorder.None, 10);

                            // After the second append, PreviousRowIndex is the percentage row, so
                            // each merge below spans exactly the two rows of this amenity.
                            excelGenerator.AppendCurrentDataRow();

                            // merge cells vertically
                            excelGenerator.MergeCells(2, startMergeRowIndex, 2, excelGenerator.PreviousRowIndex);
                            excelGenerator.MergeCells(3, startMergeRowIndex, 3, excelGenerator.PreviousRowIndex);
                            if (NeighbourTest)
                            {
                                excelGenerator.MergeCells(302, startMergeRowIndex, 302, excelGenerator.PreviousRowIndex);
                            }

                            excelGenerator.MergeCells(304, startMergeRowIndex, 304, excelGenerator.PreviousRowIndex);

                            

                            // amenityAreaCount counts over all of amnts, so no spacer is added
                            // after the last amenity of the whole list. If that last amenity had
                            // no results, the one before it still gets a spacer.
                            if (amenityAreaCount <= amnts.Count - 1)
                            {
                                //Adding an empty Row
                                emptyRowsToHide.Add(InsertEmptyRow());

                            }
                        }
                    }
                }

                count++;
            }

            // Save Summary Sheet Excel
            excelGenerator.CreateSheet(excelGenerator.StartColumnLetter, excelGenerator.EndColumnLetter, TagsToReplaceByValue);

            // Shrinks every recorded spacer row to height 6 after the sheet is created.
            excelGenerator.ChangeRowsHeight(emptyRowsToHide, 6);
        }

        /// <summary>
        /// Writes one row per window of each room that has SE results and returns two lists. The
        /// first holds one BuildingResult per building, in grouping order. The second holds one
        /// BuildingResult per building-and-description key, sorted by key.
        /// </summary>
        protected Tuple<List<BuildingResult>, List<BuildingResult>> CreateSE(List<Room> rooms)
        {
            SEResultDetails res = null;
            var generalBuildingResults = new List<BuildingResult>();
            // Keyed by building name and description, so rooms sharing a description within one
            // building are combined.
            var multiRoomResults = new Dictionary<string, BuildingResult>();
            var results = CalculationResults.GetInstance(CalculationType.SE, Regulation, "meter");

            var headerRow = excelGenerator.HeaderRow;

            // The sheet is created once per building, inside this loop.
            var fData = rooms.GroupBy(groupRoomsByBuildingName);

            foreach (var bldngVal in fData)
            {
                var bdData = bldngVal.ToList();

                // Building rows span column ids 2 to 1601 and are left aligned at size 12.
                AddBuildingNameRows(bdData[0].BuildingName, 2, 1601, HorizontalStyles.Left, 12);

                var generalBuildingResult =
                    new BuildingResult(bdData[0].BuildingName, new List<CalculationType> {CalculationType.SE});

                // Floor Column
                var sFranges = bdData.GroupBy(groupRoomsByFloorName);
                // Rooms for floor
                foreach (var fdData in sFranges)
                {
                    var roomsOfFloor = fdData.ToList();

                    var iRowEnd = excelGenerator.CurrentRowIndex;

                    // Loop Rooms
                    for (var iroom = 0; iroom < roomsOfFloor.Count; iroom++)
                    {
                        var room = roomsOfFloor[iroom];

                        // The north-facing flag is worked out before the results lookup and stored
                        // on the results only when they exist.
                        var isNorthFacing = AreAllWindowsInRoomNorthFacing(room);
                        res = results.GetResults(room) as SEResultDetails;

                        if (res != null)
                        {
                            // Each room's results go both into the entity list and through
                            // AddResults, grouped with the room type.
                            res.NorthFacing = isNorthFacing;

                            //Add Value
                            generalBuildingResult.EntitiesResults[CalculationType.SE].Add(res);

                            generalBuildingResult.AddResults(CalculationType.SE, res, "", room.RoomType);

                            // Multi rooms processing
                            BuildingResult multiRoomResult = null;
                            // Example key: building "A" with description "Flat 1" gives "A###Flat
                            // 1". Blank descriptions join no group, so multiRoomResult stays null.
                            var keyname = $"{room.BuildingName}###{room.Description}";
                            if (!string.IsNullOrWhiteSpace(room.Description))
                            {
                                // Create OR get current multi room
                                if (multiRoomResults.ContainsKey(keyname))
                                {
                                    multiRoomResult = multiRoomResults[keyname];
                                }
                                else
                                {
                                    multiRoomResult = new BuildingResult(keyname,
                                        new List<CalculationType> { CalculationType.SE });

                                    multiRoomResults[keyname] = multiRoomResult;
                                }
                            }

                            if (multiRoomResult != null)
                            {
                                multiRoomResult.EntitiesResults[CalculationType.SE].Add(res);

                                multiRoomResult.AddResults(CalculationType.SE, res, "", room.RoomType);
                            }
                            // GVA Mesh windows processing
                            var startRowmeshWindowData = excelGenerator.CurrentRowIndex;
                            // Each window gets its own row. Rooms with no windows write nothing,
                            // but they still get the spacer row below.
                            for (var j = 0; j < room.Windows.Count; j++)
                            {
                                excelGenerator.StartCurrentDataRow(ge);

                                // Only the first window row carries the room details. The floor
                                // name is written only for the first room of each floor, so it
                                // appears once per floor.
                                if (j == 0)
                                {
                                    if (iroom == 0)
                                    {
                                        //Floor Name cell 

                                        excelGenerator.AddDataToColumn(2,
                                            ReplaceFloorName(room.FloorName),
                                            floorRefCF);
                                    }

                                    // GVA Title
                                    excelGenerator.AddDataToColumn(3, room.Name);

                                    //Room Description
                                    excelGenerator.AddDataToColumn(4, room.Description);

                                    //Property Type

                                    excelGenerator.AddDataToColumn(5, room.PropertyType);
                                    // Room type
                                    excelGenerator.AddDataToColumn(6, room.RoomType);
                                }


                                var window = room.Windows[j];

                                //GVA Title
                                excelGenerator.AddDataToColumn(7, window.Name);

                                //  Orientation

                                excelGenerator.AddDataToColumn(9, window.GetOrientationInfo(true, true, true, ""));


                                // Window hours are written only when window results exist. The row
                                // is appended only in that case.
                                var resw =
                                    results.GetResults(window) as SEResultDetails;

                                if (resw != null)
                                {
                                    // Total Existing hours
                                    excelGenerator.AddDataToColumn(1600,
                                        CreateCellValue(resw.ExistingHours, 0, "N/R"), null, CellBorder.None, 165);

                                    // Total Proposed Hours
                                    excelGenerator.AddDataToColumn(1601,
                                        CreateCellValue(resw.ProposedHours, 0, "N/R"), null, CellBorder.None, 165);

                                    excelGenerator.AppendCurrentDataRow();
                                }
                            }

                            //Adding an empty Row
                            InsertEmptyRow();

                            
                        }
                    }
                }

                // Save Sheet Excel
                excelGenerator.CreateSheet(excelGenerator.StartColumnLetter, excelGenerator.EndColumnLetter, TagsToReplaceByValue);


                // Each building's result is added after its sheet is created.
                generalBuildingResults.Add(generalBuildingResult);
            }

            // Sorting by key orders the groups by building name and then by description.
            return System.Tuple.Create(generalBuildingResults,multiRoomResults.OrderBy(kvp=>kvp.Key).Select(kvp=>kvp.Value).ToList());
        }

    }
}

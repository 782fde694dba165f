/*
 * Builds a per-building summary sheet of the ADF, DD, APSH-room and WPSH-room results, with one
 * row per building followed by a bold total row. The living-space and bedroom room-type lists come
 * from two text files in the config folder, which are seeded with built-in defaults when they are
 * missing. For each building, results are counted by pass flag, room type, ADF band and north
 * facing, and the counts and percentages are written into columns keyed by numeric IDs from the
 * generator's header row. The total row sums each count column with formulas and recomputes its
 * percentages from those sums; only then is the sheet created and its row heights set.
 */
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Results;
using BridaNex;
using SelteVel.ReportGenerator;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SelteVel.Reports
{
    internal partial class FenralixReport : ExcelBase
    {
        /// <summary>
        /// adfMeetsCriteriaColLetter is a column letter on the '5. Internal ADF DD APSH' sheet.
        /// Each building's FirstRowIndex and LastRowIndex must already point at that building's
        /// rows on that sheet, because the COUNTIF formula below is built from them.
        /// </summary>
        private void Create_Internal_ADF_DD_APSH_Summary(List<BuildingResult> buildingResults, string adfMeetsCriteriaColLetter)
        {
            // Maps each numeric column ID to its header entry, whose Letter turns an ID into a
            // spreadsheet column. Any ID passed to getBuildingColSum or indexed in the total row
            // must be a key here, or the dictionary indexer throws KeyNotFoundException.
            Dictionary<int, ColumnInfo> headerRow = excelGenerator.HeaderRow;
            // Taken before any row is appended, so it marks the first building row. The SUM ranges
            // in the total row start here.
            int startRow = excelGenerator.StartRowIndex;

            // These are the built-in living-space types. They are compared case-insensitively, so
            // "living room" matches "Living Room", but the rest of the string must match exactly,
            // so "Living Room " with a trailing space does not.
            HashSet<string> LKDs = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "Living Room","Dining Room","Kitchen","LKD","KD","LK","LD","Studio","Studios","Lounge","Reception","Reception Room",
                "Living / Kitchen / Dining","Living / Kitchen / Dining room",
                "Living / Dining Room",
                "Living/Kitchen/Dining","Living/Kitchen/Dining room",
                "Living/Dining Room",
                "Live / Work","Live/Work",
                "Live / Work space","Live/Work space",
                "Live / Workspace", "Live/Workspace"
            };
            // These are the built-in bedroom types, matched the same way. A room type can sit in
            // both sets, or in neither; a type in neither counts only toward the all-room totals.
            HashSet<string> Bedrooms = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "Bedroom",
                "Bed",
                "Bedsit",
                "Student Bed"
            };
            string lKDsFilePath = Path.Combine(Helper.GetConfigFolder(), "FenralixLKDs.txt");
            string bedRoomsFilePath = Path.Combine(Helper.GetConfigFolder(), "FenralixBedRooms.txt");
            // On the first run the defaults are written out so users can edit them. On later runs
            // the file's lines replace the defaults entirely rather than adding to them.
            if (!File.Exists(lKDsFilePath))
            {
                File.WriteAllLines(lKDsFilePath, LKDs.ToArray());
            }
            else
            {
                // Each line is taken verbatim as one room type, so stray spaces become part of the
                // name. An empty file gives an empty set, which makes every living-room count
                // zero.
                string[] fileLKDsFromFile = File.ReadAllLines(lKDsFilePath);
                LKDs = new HashSet<string>(fileLKDsFromFile, StringComparer.OrdinalIgnoreCase);
            }
            if (!File.Exists(bedRoomsFilePath))
            {
                File.WriteAllLines(bedRoomsFilePath, Bedrooms.ToArray());
            }
            else
            {
                string[] fileBedroomsFromFile = File.ReadAllLines(bedRoomsFilePath);
                Bedrooms = new HashSet<string>(fileBedroomsFromFile, StringComparer.OrdinalIgnoreCase);
            }

            // totalBuildings numbers the rows. totalSampleDwellingResults collects the APSH-room
            // result count that the total row uses as a fixed denominator.
            int totalBuildings = 0;
            int totalNortFacingHabitableRooms = 0;
            int totalSampleDwellingResults = 0;
            foreach (var building in buildingResults)
            {
                var dataKitchenResults = building.GetAllResultDetails(Helper.CalculationType.DD);
                // Cast throws InvalidCastException if any ADF detail is not an ADFResultDetails.
                // ToList materialises the sequence once because it is counted many times below.
                var adfResults = building.GetAllResultDetails(Helper.CalculationType.ADF).Cast<ADFResultDetails>().ToList();
                var jusiSampleDwellingResults = building.GetAllResultDetails(Helper.CalculationType.APSH_ROOM);
                var sapResults = building.GetAllResultDetails(Helper.CalculationType.WPSH_Room);

                // Opens a row with the normal format. Every AddDataToColumn call until
                // AppendCurrentDataRow fills this row, so the two calls must stay paired per
                // building.
                excelGenerator.StartCurrentDataRow(normalRowCF);
                // The pre-increment makes numbering start at 1: the first building gets 1, the
                // second 2.
                excelGenerator.AddDataToColumn(51, ++totalBuildings); // Building No, afterall this sheet contains only buildings!
                excelGenerator.AddDataToColumn(1, building.Name, null, CellBorder.None, -1); // Building name
                // The dwelling count is the number of DD results for the building.
                excelGenerator.AddDataToColumn(7001, dataKitchenResults.Count); // No of dwellings
                
                //No. of dwellings meeting the 0.5% APSH / D+N criteria
                string cellFormula = $"=COUNTIF('5. Internal ADF DD APSH'!{adfMeetsCriteriaColLetter}{building.FirstRowIndex}:{adfMeetsCriteriaColLetter}{building.LastRowIndex},\"Yes\")";
                excelGenerator.AddDataToColumn(7002, cellFormula);
                // The percentage is a formula over cells D and C of the current row rather than a
                // value computed here.
                excelGenerator.AddDataToColumn(7004, GetReductionFormula100(string.Format("D{0}", excelGenerator.CurrentRowIndex), string.Format("C{0}", excelGenerator.CurrentRowIndex)));

                // No of potentially overheated living rooms
                int MetricuCount = adfResults.Count(rd => LKDs.Contains(rd.RoomType));
                excelGenerator.AddDataToColumn(7051, MetricuCount);

                // NoLRMeetingADF2%Criteria
                int NoLRMeetingADF2Percent = adfResults.Count(rd => LKDs.Contains(rd.RoomType) && rd.RoomADFProposed >= 2);
                excelGenerator.AddDataToColumn(7052, NoLRMeetingADF2Percent);

                // ADF2%CriteriaMeetingPercent
                excelGenerator.AddDataToColumn(7054, Helper.GetExcelSafeRatio100(NoLRMeetingADF2Percent, MetricuCount));

                // Living rooms meeting <2% but >=1.5%
                int NoLR_Between2Percent1Half = adfResults.Count(rd => LKDs.Contains(rd.RoomType) && rd.RoomADFProposed < 2 && rd.RoomADFProposed >= 1.5);
                excelGenerator.AddDataToColumn(7102, NoLR_Between2Percent1Half);

                // Living Rooms Meeting < 2% but >= 1.5% percent
                excelGenerator.AddDataToColumn(7104, Helper.GetExcelSafeRatio100(NoLR_Between2Percent1Half, MetricuCount));

                // Living rooms meeting <1.5% but >=1%
                int NoLR_Between1Half1 = adfResults.Count(rd => LKDs.Contains(rd.RoomType) && rd.RoomADFProposed < 1.5 && rd.RoomADFProposed >= 1);
                excelGenerator.AddDataToColumn(7152, NoLR_Between1Half1);

                // NoLR_Between1Half1_Percent
                excelGenerator.AddDataToColumn(7154, Helper.GetExcelSafeRatio100(NoLR_Between1Half1, MetricuCount));

                // Living rooms meeting <1% but >=0.5%
                int NoLR_Between1_Half = adfResults.Count(rd => LKDs.Contains(rd.RoomType) && rd.RoomADFProposed < 1 && rd.RoomADFProposed >= 0.5);
                excelGenerator.AddDataToColumn(7202, NoLR_Between1_Half);

                // NoLR_Between1_Half_Percent
                excelGenerator.AddDataToColumn(7204, Helper.GetExcelSafeRatio100(NoLR_Between1_Half, MetricuCount));

                // Living rooms meeting < 0.5% only
                int NoLR_Below_HalfPercent = adfResults.Count(rd => LKDs.Contains(rd.RoomType) && rd.RoomADFProposed < 0.5);
                excelGenerator.AddDataToColumn(7252, NoLR_Below_HalfPercent);

                // NoLR_Below_HalfPercent_Percent
                excelGenerator.AddDataToColumn(7254, Helper.GetExcelSafeRatio100(NoLR_Below_HalfPercent, MetricuCount));

                // No of potentially overheated Bedrooms
                int MetricvCount = adfResults.Count(rd => Bedrooms.Contains(rd.RoomType));
                excelGenerator.AddDataToColumn(7101, MetricvCount);

                // Bedrooms meeting >= 1%
                int NoBedrooms_Below_HalfPercent = adfResults.Count(rd => rd.RoomADFProposed >= 1 && Bedrooms.Contains(rd.RoomType));
                excelGenerator.AddDataToColumn(7302, NoBedrooms_Below_HalfPercent);

                // Bedrooms_Below_HalfPercent_Percent
                excelGenerator.AddDataToColumn(7304, Helper.GetExcelSafeRatio100(NoBedrooms_Below_HalfPercent, MetricvCount));

                // No of rooms passing
                int NoPassing = dataKitchenResults.Count(rd => rd.PassOrFail == 1);
                excelGenerator.AddDataToColumn(7352, NoPassing);
                // This is the only DD ratio whose denominator comes from the DD results
                // themselves.
                excelGenerator.AddDataToColumn(7354, Helper.GetExcelSafeRatio100(NoPassing, dataKitchenResults.Count));

                // Total LKDs Passing
                var TotLKDsPassing = dataKitchenResults.Count(rd => rd.PassOrFail == 1 && LKDs.Contains(rd.RoomType));
                excelGenerator.AddDataToColumn(7402, TotLKDsPassing);
                excelGenerator.AddDataToColumn(7404, Helper.GetExcelSafeRatio100(TotLKDsPassing, MetricuCount));

                // Total Bedrooms Passing
                var TotBedroomsPassing = dataKitchenResults.Count(rd => rd.PassOrFail == 1 && Bedrooms.Contains(rd.RoomType));
                excelGenerator.AddDataToColumn(7452, TotBedroomsPassing);
                excelGenerator.AddDataToColumn(7454, Helper.GetExcelSafeRatio100(TotBedroomsPassing, MetricvCount));

                // No of rooms meeting 0.5% criteria
                int NoLKDs_05_Passing = jusiSampleDwellingResults.Count(rd => rd.PassOrFail == 1);
                // The APSH-room count is accumulated across buildings. It becomes the literal
                // denominator for the 7504 and 7654 totals.
                totalSampleDwellingResults += jusiSampleDwellingResults.Count;
                excelGenerator.AddDataToColumn(7502, NoLKDs_05_Passing);
                excelGenerator.AddDataToColumn(7504, Helper.GetExcelSafeRatio100(NoLKDs_05_Passing, jusiSampleDwellingResults.Count));

                // Total Number LKDs Passing
                var TotLKDs05Passing = jusiSampleDwellingResults.Count(rd => rd.PassOrFail == 1 && LKDs.Contains(rd.RoomType));
                excelGenerator.AddDataToColumn(7552, TotLKDs05Passing);
                excelGenerator.AddDataToColumn(7554, Helper.GetExcelSafeRatio100(TotLKDs05Passing, MetricuCount));

                // Total Bedrooms Passing
                var TotBeds05Passing = jusiSampleDwellingResults.Count(rd => rd.PassOrFail == 1 && Bedrooms.Contains(rd.RoomType));
                excelGenerator.AddDataToColumn(7602, TotBeds05Passing);
                excelGenerator.AddDataToColumn(7604, Helper.GetExcelSafeRatio100(TotBeds05Passing, MetricvCount));

                // No of rooms passing (SAP)
                var TotLKDsReviewed = sapResults.Count(rd => rd.PassOrFail == 1);
                excelGenerator.AddDataToColumn(7652, TotLKDsReviewed);
                excelGenerator.AddDataToColumn(7654, Helper.GetExcelSafeRatio100(TotLKDsReviewed, sapResults.Count));

                // Total number of LKDs passing
                var TotBedroomssReviewed = sapResults.Count(rd => rd.PassOrFail == 1 && LKDs.Contains(rd.RoomType));
                excelGenerator.AddDataToColumn(7702, TotBedroomssReviewed);
                excelGenerator.AddDataToColumn(7704, Helper.GetExcelSafeRatio100(TotBedroomssReviewed, MetricuCount));

                // Total Bedrooms passing
                var TotBedR_Reveiwed = sapResults.Count(rd => rd.PassOrFail == 1 && Bedrooms.Contains(rd.RoomType));
                excelGenerator.AddDataToColumn(7752, TotBedR_Reveiwed);
                excelGenerator.AddDataToColumn(7754, Helper.GetExcelSafeRatio100(TotBedR_Reveiwed, MetricvCount));

                // Non North facing things
                int nonNorthFacingHabitableRoomCount = jusiSampleDwellingResults.Count(rd => rd.NorthFacing == false);
                totalNortFacingHabitableRooms += nonNorthFacingHabitableRoomCount;
                int numberOfNonNorthFacingRoomType = jusiSampleDwellingResults.Count(rd => rd.NorthFacing == false && LKDs.Contains(rd.RoomType));
                int numberOfNonNorthFacingBedRoomType = jusiSampleDwellingResults.Count(rd => rd.NorthFacing == false && Bedrooms.Contains(rd.RoomType));

                // These three counts are summed in the total row and used there as the
                // denominators for 6004 to 6254.
                excelGenerator.AddDataToColumn(7151, nonNorthFacingHabitableRoomCount);
                excelGenerator.AddDataToColumn(7201, numberOfNonNorthFacingRoomType);
                excelGenerator.AddDataToColumn(7251, numberOfNonNorthFacingBedRoomType); 

                // No of Rooms Passing with no windows in North
                int noPassingWhereNoWindowWithin45NorthCount = jusiSampleDwellingResults.Count(rd => rd.PassOrFail == 1 && rd.NorthFacing == false);
                excelGenerator.AddDataToColumn(6002, noPassingWhereNoWindowWithin45NorthCount);
                excelGenerator.AddDataToColumn(6004, Helper.GetExcelSafeRatio100(noPassingWhereNoWindowWithin45NorthCount, nonNorthFacingHabitableRoomCount));

                // No of LKDs passing with no windows in North
                int numberOfLKDsPassingWhereNoWindowWithin45North = jusiSampleDwellingResults.Count(rd => rd.PassOrFail == 1 && rd.NorthFacing == false && LKDs.Contains(rd.RoomType));
                excelGenerator.AddDataToColumn(6052, numberOfLKDsPassingWhereNoWindowWithin45North);
                excelGenerator.AddDataToColumn(6054, Helper.GetExcelSafeRatio100(numberOfLKDsPassingWhereNoWindowWithin45North, numberOfNonNorthFacingRoomType));

                // No of bedroom Passing with no windows in North
                int numberOfBedroomPassingWhereNoWindowWithin45North = jusiSampleDwellingResults.Count(rd => rd.PassOrFail == 1 && rd.NorthFacing == false && Bedrooms.Contains(rd.RoomType));
                excelGenerator.AddDataToColumn(6102, numberOfBedroomPassingWhereNoWindowWithin45North);
                excelGenerator.AddDataToColumn(6104, Helper.GetExcelSafeRatio100(numberOfBedroomPassingWhereNoWindowWithin45North, numberOfNonNorthFacingBedRoomType));

                // No of rooms passing (SAP) with no windows in North
                int numberOfBedroomMetricRPassingWhereNoWindowWithin45North = sapResults.Count(rd => rd.PassOrFail == 1 && rd.NorthFacing == false);
                excelGenerator.AddDataToColumn(6152, numberOfBedroomMetricRPassingWhereNoWindowWithin45North);
                excelGenerator.AddDataToColumn(6154, Helper.GetExcelSafeRatio100(numberOfBedroomMetricRPassingWhereNoWindowWithin45North, nonNorthFacingHabitableRoomCount));

                // No of LKDs passing with no windows in North
                int numberOfMetricUPassingWhereNoWindowWithin45North = sapResults.Count(rd => rd.PassOrFail == 1 && rd.NorthFacing == false && LKDs.Contains(rd.RoomType));
                excelGenerator.AddDataToColumn(6202, numberOfMetricUPassingWhereNoWindowWithin45North);
                excelGenerator.AddDataToColumn(6204, Helper.GetExcelSafeRatio100(numberOfMetricUPassingWhereNoWindowWithin45North, numberOfNonNorthFacingRoomType));

                // No of bedrooms passing with no windows in North
                int numberOfMetricVPassingWhereNoWindowWithin45North = sapResults.Count(rd => rd.PassOrFail == 1 && rd.NorthFacing == false && Bedrooms.Contains(rd.RoomType));
                excelGenerator.AddDataToColumn(6252, numberOfMetricVPassingWhereNoWindowWithin45North);
                excelGenerator.AddDataToColumn(6254, Helper.GetExcelSafeRatio100(numberOfMetricVPassingWhereNoWindowWithin45North, numberOfNonNorthFacingBedRoomType));

                // Commits the building's row, so the next iteration's StartCurrentDataRow begins a
                // fresh row.
                excelGenerator.AppendCurrentDataRow();
            }

            // Builds a SUM over one column from the first building row to the row before the total
            // row. For example, with startRow 5 and 13 buildings in rows 5 to 17, column E gives
            // =SUM(E5:E17). It must be called while the total row is current so that
            // PreviousRowIndex is the last building row.
            Func<int, string> getBuildingColSum = (int columnName) =>
            {
                //Sum each column like E5:E17
                return string.Format("=SUM({0}{1}:{2}{3})", headerRow[columnName].Letter, startRow, headerRow[columnName].Letter, excelGenerator.PreviousRowIndex);
            };

            // The total row uses the bold format and is filled in the same column IDs as the
            // building rows.
            excelGenerator.StartCurrentDataRow(boldRowCF);
            // The building-number column is left blank so the total row carries no number.
            excelGenerator.AddDataToColumn(51, "", null, CellBorder.None, -1); // No building Sum
            excelGenerator.AddDataToColumn(1, "Total", null, CellBorder.None, -1);
            excelGenerator.AddDataToColumn(7001, getBuildingColSum(7001)); 
            excelGenerator.AddDataToColumn(7002, getBuildingColSum(7002));
            // The total percentages are formulas over the total row's own sum cells, so they
            // follow any edits to the building rows. For example, 7054 divides the 7052 sum by the
            // 7051 sum.
            excelGenerator.AddDataToColumn(7004, GetReductionFormula100(string.Format("{0}{1}", headerRow[7002].Letter, excelGenerator.CurrentRowIndex), string.Format("{0}{1}", headerRow[7001].Letter, excelGenerator.CurrentRowIndex)));
            excelGenerator.AddDataToColumn(7051, getBuildingColSum(7051));
            excelGenerator.AddDataToColumn(7052, getBuildingColSum(7052));
            excelGenerator.AddDataToColumn(7054, GetReductionFormula100(string.Format("{0}{1}", headerRow[7052].Letter, excelGenerator.CurrentRowIndex), string.Format("{0}{1}", headerRow[7051].Letter, excelGenerator.CurrentRowIndex)));
            excelGenerator.AddDataToColumn(7102, getBuildingColSum(7102));
            // All four lower living-room bands divide by the summed living-room count in 7051,
            // matching the per-building denominator.
            excelGenerator.AddDataToColumn(7104, GetReductionFormula100(string.Format("{0}{1}", headerRow[7102].Letter, excelGenerator.CurrentRowIndex), string.Format("{0}{1}", headerRow[7051].Letter, excelGenerator.CurrentRowIndex)));
            excelGenerator.AddDataToColumn(7152, getBuildingColSum(7152));
            excelGenerator.AddDataToColumn(7154, GetReductionFormula100(string.Format("{0}{1}", headerRow[7152].Letter, excelGenerator.CurrentRowIndex), string.Format("{0}{1}", headerRow[7051].Letter, excelGenerator.CurrentRowIndex)));
            excelGenerator.AddDataToColumn(7202, getBuildingColSum(7202));
            excelGenerator.AddDataToColumn(7204, GetReductionFormula100(string.Format("{0}{1}", headerRow[7202].Letter, excelGenerator.CurrentRowIndex), string.Format("{0}{1}", headerRow[7051].Letter, excelGenerator.CurrentRowIndex)));
            excelGenerator.AddDataToColumn(7252, getBuildingColSum(7252));
            excelGenerator.AddDataToColumn(7254, GetReductionFormula100(string.Format("{0}{1}", headerRow[7252].Letter, excelGenerator.CurrentRowIndex), string.Format("{0}{1}", headerRow[7051].Letter, excelGenerator.CurrentRowIndex)));
            excelGenerator.AddDataToColumn(7101, getBuildingColSum(7101));
            excelGenerator.AddDataToColumn(7302, getBuildingColSum(7302));
            // The bedroom percentage totals divide by the summed bedroom count in 7101.
            excelGenerator.AddDataToColumn(7304, GetReductionFormula100(string.Format("{0}{1}", headerRow[7302].Letter, excelGenerator.CurrentRowIndex), string.Format("{0}{1}", headerRow[7101].Letter, excelGenerator.CurrentRowIndex)));
            excelGenerator.AddDataToColumn(7352, getBuildingColSum(7352));
            // Percentages for all rooms in the total row divide by the counts the building rows
            // divide by: summed dwellings (7001) here, the sample dwellings' results for 7504 and
            // 7654 (the APSH and WPSH room results are kept for the same rooms).
            excelGenerator.AddDataToColumn(7354, GetReductionFormula100(string.Format("{0}{1}", headerRow[7352].Letter, excelGenerator.CurrentRowIndex), string.Format("{0}{1}", headerRow[7001].Letter, excelGenerator.CurrentRowIndex)));
            excelGenerator.AddDataToColumn(7402, getBuildingColSum(7402)); 
            excelGenerator.AddDataToColumn(7404, GetReductionFormula100(string.Format("{0}{1}", headerRow[7402].Letter, excelGenerator.CurrentRowIndex), string.Format("{0}{1}", headerRow[7051].Letter, excelGenerator.CurrentRowIndex)));
            excelGenerator.AddDataToColumn(7452, getBuildingColSum(7452));
            excelGenerator.AddDataToColumn(7454, GetReductionFormula100(string.Format("{0}{1}", headerRow[7452].Letter, excelGenerator.CurrentRowIndex), string.Format("{0}{1}", headerRow[7101].Letter, excelGenerator.CurrentRowIndex)));
            excelGenerator.AddDataToColumn(7502, getBuildingColSum(7502));
            // The denominator is written into the formula as a literal number, so unlike the other
            // totals it does not change if the sheet's cells are edited.
            excelGenerator.AddDataToColumn(7504, GetReductionFormula100(string.Format("{0}{1}", headerRow[7502].Letter, excelGenerator.CurrentRowIndex), totalSampleDwellingResults.ToString()));
            excelGenerator.AddDataToColumn(7552, getBuildingColSum(7552));
            excelGenerator.AddDataToColumn(7554, GetReductionFormula100(string.Format("{0}{1}", headerRow[7552].Letter, excelGenerator.CurrentRowIndex), string.Format("{0}{1}", headerRow[7051].Letter, excelGenerator.CurrentRowIndex)));
            excelGenerator.AddDataToColumn(7602, getBuildingColSum(7602));
            excelGenerator.AddDataToColumn(7604, GetReductionFormula100(string.Format("{0}{1}", headerRow[7602].Letter, excelGenerator.CurrentRowIndex), string.Format("{0}{1}", headerRow[7101].Letter, excelGenerator.CurrentRowIndex)));
            excelGenerator.AddDataToColumn(7652, getBuildingColSum(7652)); 
            excelGenerator.AddDataToColumn(7654, GetReductionFormula100(string.Format("{0}{1}", headerRow[7652].Letter, excelGenerator.CurrentRowIndex), totalSampleDwellingResults.ToString()));
            excelGenerator.AddDataToColumn(7702, getBuildingColSum(7702));
            excelGenerator.AddDataToColumn(7704, GetReductionFormula100(string.Format("{0}{1}", headerRow[7702].Letter, excelGenerator.CurrentRowIndex), string.Format("{0}{1}", headerRow[7051].Letter, excelGenerator.CurrentRowIndex)));
            excelGenerator.AddDataToColumn(7752, getBuildingColSum(7752));
            excelGenerator.AddDataToColumn(7754, GetReductionFormula100(string.Format("{0}{1}", headerRow[7752].Letter, excelGenerator.CurrentRowIndex), string.Format("{0}{1}", headerRow[7101].Letter, excelGenerator.CurrentRowIndex)));
            // These three north-facing sums must be in the row before 6004 to 6254 reference them.
            // Their letters come from the header row, not from the order in which they are
            // written.
            excelGenerator.AddDataToColumn(7151, getBuildingColSum(7151));
            excelGenerator.AddDataToColumn(7201, getBuildingColSum(7201));
            excelGenerator.AddDataToColumn(7251, getBuildingColSum(7251)); 
            excelGenerator.AddDataToColumn(6002, getBuildingColSum(6002));
            // 6004 and 6154 divide by the summed 7151, 6054 and 6204 divide by 7201, and 6104 and
            // 6254 divide by 7251, mirroring the per-building denominators.
            excelGenerator.AddDataToColumn(6004, GetReductionFormula100(string.Format("{0}{1}", headerRow[6002].Letter, excelGenerator.CurrentRowIndex), string.Format("{0}{1}", headerRow[7151].Letter, excelGenerator.CurrentRowIndex)));
            excelGenerator.AddDataToColumn(6052, getBuildingColSum(6052));
            excelGenerator.AddDataToColumn(6054, GetReductionFormula100(string.Format("{0}{1}", headerRow[6052].Letter, excelGenerator.CurrentRowIndex), string.Format("{0}{1}", headerRow[7201].Letter, excelGenerator.CurrentRowIndex)));
            excelGenerator.AddDataToColumn(6102, getBuildingColSum(6102));
            excelGenerator.AddDataToColumn(6104, GetReductionFormula100(string.Format("{0}{1}", headerRow[6102].Letter, excelGenerator.CurrentRowIndex), string.Format("{0}{1}", headerRow[7251].Letter, excelGenerator.CurrentRowIndex)));
            excelGenerator.AddDataToColumn(6152, getBuildingColSum(6152));
            excelGenerator.AddDataToColumn(6154, GetReductionFormula100(string.Format("{0}{1}", headerRow[6152].Letter, excelGenerator.CurrentRowIndex), string.Format("{0}{1}", headerRow[7151].Letter, excelGenerator.CurrentRowIndex)));
            excelGenerator.AddDataToColumn(6202, getBuildingColSum(6202));
            excelGenerator.AddDataToColumn(6204, GetReductionFormula100(string.Format("{0}{1}", headerRow[6202].Letter, excelGenerator.CurrentRowIndex), string.Format("{0}{1}", headerRow[7201].Letter, excelGenerator.CurrentRowIndex)));
            excelGenerator.AddDataToColumn(6252, getBuildingColSum(6252));
            excelGenerator.AddDataToColumn(6254, GetReductionFormula100(string.Format("{0}{1}", headerRow[6252].Letter, excelGenerator.CurrentRowIndex), string.Format("{0}{1}", headerRow[7251].Letter, excelGenerator.CurrentRowIndex)));

            // Commits the total row. It must come before CreateSheet so the sheet includes it.
            excelGenerator.AppendCurrentDataRow();

            // The sheet is built only after all rows are appended, spanning the generator's start
            // to end columns and applying TagsToReplaceByValue.
            excelGenerator.CreateSheet(excelGenerator.StartColumnLetter, excelGenerator.EndColumnLetter, TagsToReplaceByValue);
            // Enumerable.Range takes a start and a count, so the row indexes cover StartRowIndex
            // up to but not including CurrentRowIndex. For example, start 5 and current 19 gives
            // rows 5 to 18, each set to height 18.
            excelGenerator.ChangeRowsHeight(new List<int>(Enumerable.Range(excelGenerator.StartRowIndex, excelGenerator.CurrentRowIndex - excelGenerator.StartRowIndex)), 18);
        }
    }
}

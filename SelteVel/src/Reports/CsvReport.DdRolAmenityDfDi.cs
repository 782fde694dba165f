/*
 * Writes one CSV data row per room or amenity for several daylight calculation types. Each method
 * gets a CalculationResults instance for its type and regulation and asks it for each entity's
 * result details. The room-based methods group rooms by building, then by floor. They keep two
 * counters, reset per building and per floor, and pass them with the names to GetName. Every row
 * follows the same sequence: StartCurrentDataRow, the entity id in column 13, data columns
 * addressed by number, AddCalculationInfo with three column numbers, then AppendCurrentDataRow. In
 * preview, the ROL method also collects the faces of failing rooms and rebuilds a named group from
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.BusinessLayer.Results;
using BridaNex;
using static BridaNex.Helper;

namespace SelteVel.Reports
{
    public partial class CsvReport : CsvBase
    {
        /// <summary>
        /// Writes one row per room for the DD calculation under the fixed SELLARIO regulation,
        /// using the 200-range columns. Each room must yield a DDResultDetails, because the cast
        /// result is read without a null check.
        /// </summary>
        private void CreateDD(List<Room> rooms)
        {
            DDResultDetails resultDetails;
            CalculationResults chk = CalculationResults.GetInstance(CalculationType.DD, Regulations.SELLARIO, "meter");

            // GroupBy keeps groups in the order in which each key first appears, and keeps rooms
            // within a group in input order, so rows follow the input list within each building
            // and floor.
            var roomsByBuilding = rooms.GroupBy(groupRoomsByBuildingName);

            // With SelfTest set, the two lit-area percentage columns use P0, so 0.456 shows as
            // about 46 percent; otherwise they use pFormat.
            String d_format = SelfTest ? "P0" : pFormat;

            foreach (var building in roomsByBuilding)
            {
                // k counts the rows written in the current building across all its floors, so it
                // is 0 only for the building's first row; it goes to GetName with the building
                // name.
                int k = 0;
                var roomsByFloor = building.ToList().GroupBy(groupRoomsByFloorName);

                foreach (var floor in roomsByFloor)
                {
                    // i restarts at 0 on each floor, so it is 0 only for the floor's first row,
                    // and goes to GetName with the floor name.
                    int i = 0;

                    List<Room> f_rooms = floor.ToList();

                    for (int j = 0; j < f_rooms.Count; j++)
                    {
                        Room room = f_rooms[j];
                        // SelfTest is passed to the result lookup as well as choosing the
                        // percentage format above.
                        resultDetails = chk.GetResultDetails(room, SelfTest) as DDResultDetails;
                        

                        // Columns can be filled only between StartCurrentDataRow and
                        // AppendCurrentDataRow. Each AddDataToColumn call names its column number,
                        // and the calls are not in column order: 209 and 210 come before 202.
                        StartCurrentDataRow();
                        AddEntityID(13, room.Id);
                        AddDataToColumn(1, GetName(k, room.BuildingName));
                        AddDataToColumn(2, GetName(i, room.FloorName));
                        AddDataToColumn(3, room.Name);
                        AddDataToColumn(4, room.Description);
                        AddDataToColumn(5, room.PropertyType);
                        AddDataToColumn(6, room.RoomType);
                        AddDataToColumn(10, resultDetails.RoomArea.ToString(format));
                        AddDataToColumn(200, CreateString(resultDetails.Existing, 0, "N/R", format));
                        AddDataToColumn(201, CreateString(resultDetails.Proposed, 0, "N/R", format));
                        AddDataToColumn(209, CreateString(resultDetails.litAreaExPercent, 0, "N/A", d_format));
                        AddDataToColumn(210, CreateString(resultDetails.litAreaPrPercent, 0, "N/A", d_format));
                        AddDataToColumn(202, CreateString(resultDetails.Ratio, 0, "N/A", format));
                        AddDataToColumn(204, resultDetails.YesOrNoText);
                        AddCalculationInfo(resultDetails, 206, 207, 208);
                        AppendCurrentDataRow();
                        // Both counters advance once per written row.
                        k++;
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Writes ROL rows for whichever calculation type the caller passes, under SELLARIO, using
        /// the 100-range columns. Results come from GetResults, which takes no SelfTest flag. In
        /// preview it also records the face ids of failing rooms for CreateROLInjunctableGroup.
        /// </summary>
        private void CreateROL(List<Room> rooms, CalculationType calcType)
        {
            ROLResultDetails resultDetails;
            ID faceId;
            double passValue;
            // Face ids of rooms that fail in preview; the list stays empty outside preview.
            List<ID> injunctableRooms = new List<ID>();
            CalculationResults chk = CalculationResults.GetInstance(calcType, Regulations.SELLARIO, "meter");

            var roomsByBuilding = rooms.GroupBy(groupRoomsByBuildingName);

            foreach (var building in roomsByBuilding)
            {
                int k = 0;
                var roomsByFloor = building.ToList().GroupBy(groupRoomsByFloorName);

                foreach (var floor in roomsByFloor)
                {
                    int i = 0;

                    List<Room> f_rooms = floor.ToList();

                    for (int j = 0; j < f_rooms.Count; j++)
                    {
                        Room room = f_rooms[j];
                        resultDetails = chk.GetResults(room) as ROLResultDetails;

                        // The pass threshold comes from the project's per-property-type table. A
                        // null PropertyType is caught before the lookup, and both that case and a
                        // missing key fall back to 0.5.
                        if ( room.PropertyType == null || !ProjectDetails.Instance.ROLPassValues.TryGetValue(room.PropertyType, out passValue) )
                        {
                            passValue = 0.5; 
                        }

                        // Weighted loss: front loss counts 1.5 times, first 1.0, second 0.5 and
                        // make-weight 0.25. For losses of 1, 2, 2 and 4 the sum is 1.5 + 2 + 1 + 1
                        // = 5.5.
                        double b_fLoss = resultDetails.frontLoss * 1.5;
                        double b_f1Loss = resultDetails.firstLoss * 1.0;
                        double b_f2Loss = resultDetails.secondLoss * 0.5;
                        double b_fMLoss = resultDetails.makeWeightLoss * 0.25;

                        double areaLost = b_fLoss + b_f1Loss + b_f2Loss + b_fMLoss;

                        // A negative weighted sum is reported as 0, so columns 123 and 124 never
                        // show a negative value.
                        if ( areaLost < 0 )
                        {
                            areaLost = 0;
                        }

                        StartCurrentDataRow();
                        AddEntityID(13, room.Id);
                        AddDataToColumn(1, GetName(k, room.BuildingName));
                        AddDataToColumn(2, GetName(i, room.FloorName));
                        AddDataToColumn(3, room.Name);
                        AddDataToColumn(4, room.Description);
                        AddDataToColumn(5, room.PropertyType);
                        AddDataToColumn(6, room.RoomType);
                        AddDataToColumn(10, resultDetails.roomArea.ToString(format));
                        AddDataToColumn(100, CreateString(resultDetails.Existing, 0, "N/R", format));
                        AddDataToColumn(101, CreateString(resultDetails.Proposed, 0, "N/R", format));
                        // Unlike the DD report, these percentages always use P0, whatever SelfTest
                        // or pFormat hold.
                        AddDataToColumn(121, CreateString(resultDetails.litAreaExPercent, 0, "N/A", "P0"));
                        AddDataToColumn(122, CreateString(resultDetails.litAreaPrPercent, 0, "N/A", "P0"));
                        // Column 105 shows the calculation's own totalAreaLost, while column 123
                        // shows the weighted and clamped areaLost computed above; both appear in
                        // every row.
                        AddDataToColumn(105, resultDetails.totalAreaLost.ToString(format));
                        AddDataToColumn(117, resultDetails.frontLoss.ToString(format));
                        AddDataToColumn(118, resultDetails.firstLoss.ToString(format));
                        AddDataToColumn(119, resultDetails.secondLoss.ToString(format));
                        AddDataToColumn(120, resultDetails.makeWeightLoss.ToString(format));
                        AddDataToColumn(123, areaLost.ToString(format));

                        // Column 124 is the weighted loss multiplied by 10.76391, so a weighted
                        // loss of 2.0 gives 21.52782.
                        double aLost = areaLost * 10.76391;
                        AddDataToColumn(124, aLost.ToString(format));

                        if ( IsPreview )
                        {                            
                            double tol = chk.Criterion.PassTolerance;
                            // This is the same test that writes "NO" in column 104, so the preview
                            // group holds the faces of exactly the rooms reported as failing.
                            if ( resultDetails.Existing >= 0 && resultDetails.Proposed >= 0 && resultDetails.litAreaPrPercent < passValue && resultDetails.lossPercent > tol )
                            {
                                faceId = room.Face.Id;
                                injunctableRooms.Add(faceId);
                            }
                        }

                        // A negative existing or proposed value gives N/A. Otherwise the room
                        // fails (NO) when its proposed lit-area share is below passValue and its
                        // lossPercent exceeds the criterion's PassTolerance. With passValue 0.5,
                        // litAreaPrPercent 0.4, lossPercent 0.3 and tolerance 0.2 the row shows
                        // NO; a litAreaPrPercent of 0.5 gives YES.
                        if ( resultDetails.Existing < 0 || resultDetails.Proposed < 0 )
                        {
                            AddDataToColumn(104, "N/A");
                        }
                        else
                        {
                            AddDataToColumn(104, resultDetails.litAreaPrPercent < passValue && resultDetails.lossPercent > chk.Criterion.PassTolerance ? "NO" : "YES");
                        }
                        
		                // Calculation info fills columns 106 to 108 only after the pass result is
		                // written.
		                AddCalculationInfo(resultDetails, 106, 107, 108);
                        AppendCurrentDataRow();
                        k++;
                        i++;
                    }
                }
            }

            // The group is rebuilt only in preview. When no room fails, the group left by an
            // earlier run is deleted.
            if (IsPreview)
            {
                CreateROLInjunctableGroup(injunctableRooms);
            }
        }

        /// <summary>
        /// Called only from CreateROL when IsPreview is set. It deletes before it adds, so the
        /// group's members come from this call's list alone.
        /// </summary>
        private void CreateROLInjunctableGroup(List<ID> injunctableRooms)
        {
            // The name is fixed, so each preview run replaces the same group.
            string gName = "RG_INJUNCTABLE";
            DrasaVan.BusinessLayer.GroupBll b_gBLL = new DrasaVan.BusinessLayer.GroupBll();
            b_gBLL.Delete("RG_INJUCTABLE");
            b_gBLL.Delete(gName);


            // An empty list leaves the group deleted rather than creating it empty.
            if ( injunctableRooms.HasElement() )
            {
                b_gBLL.Add(gName, injunctableRooms, false);
            }
        }

        /// <summary>
        /// Writes one row per amenity in list order, with no building or floor grouping, so the
        /// names go straight into columns 1 and 2 without GetName. Uses SELLARIO and the 300-range
        /// columns. Each amenity must yield AMENITYResultDetails, because the cast result is read
        /// without a null check. Columns 4 to 6 are not written for amenities.
        /// </summary>
        private void CreateAmenity(List<Amenity> amenities)
        {
            AMENITYResultDetails resultDetails;
            CalculationResults chk = CalculationResults.GetInstance(CalculationType.AMENITY, Regulations.SELLARIO, "meter");

            for (int j = 0; j < amenities.Count; j++)
            {
                Amenity amenity = amenities[j];
                resultDetails = chk.GetResultDetails(amenity, SelfTest) as AMENITYResultDetails;
                
                StartCurrentDataRow();
                AddEntityID(13, amenity.Id);
                AddDataToColumn(1, amenity.BuildingName);
                AddDataToColumn(2, amenity.FloorName);
                AddDataToColumn(3, amenity.Name);
                AddDataToColumn(10, resultDetails.amenityArea.ToString(format));
                AddDataToColumn(300, CreateString(resultDetails.Existing, 0, "N/R", format));
                AddDataToColumn(301, CreateString(resultDetails.Proposed, 0, "N/R", format));
                // Lit-area percentages are fixed to P0 here, as in the ROL report.
                AddDataToColumn(309, CreateString(resultDetails.litAreaExPercent, 0, "N/A", "P0"));
                AddDataToColumn(310, CreateString(resultDetails.litAreaPrPercent, 0, "N/A", "P0"));
                // The ratio is passed an empty format string, whereas the DD report passes format.
                AddDataToColumn(302, CreateString(resultDetails.Ratio, 0, "N/A", ""));
                AddDataToColumn(304, resultDetails.YesOrNoText);
                AddCalculationInfo(resultDetails, 306, 307, 308);
                AppendCurrentDataRow();
            }
        }

        /// <summary>
        /// Writes BREEAM DF rows with existing and proposed values side by side, under the
        /// Regulation property rather than a fixed regulation. A room whose details are not
        /// DFResultDetails writes no row and does not advance k or i, so GetName still sees 0 for
        /// the first row actually written in a building or floor.
        /// </summary>
        private void CreateDF_BREEAM(List<Room> rooms)
        {
             DFResultDetails resultDetails = null;
            CalculationResults chk = CalculationResults.GetInstance(CalculationType.DF, Regulation, "meter");

            var roomsByBuilding = rooms.GroupBy(groupRoomsByBuildingName);

            foreach (var building in roomsByBuilding)
            {
                int k = 0;
                var roomsByFloor = building.ToList().GroupBy(groupRoomsByFloorName);

                foreach (var floor in roomsByFloor)
                {
                    int i = 0;

                    List<Room> f_rooms = floor.ToList();
                    
                    for (int j = 0; j < f_rooms.Count; j++)
                    {
                        Room room = f_rooms[j];
                        resultDetails = chk.GetResultDetails(room, SelfTest) as DFResultDetails;
                        
                        if (resultDetails != null)
                        {
                            StartCurrentDataRow();
                            AddEntityID(13, room.Id);
                            AddDataToColumn(1, GetName(k, room.BuildingName));
                            AddDataToColumn(2, GetName(i, room.FloorName));
                            AddDataToColumn(3, room.Name);
                            AddDataToColumn(4, room.Description);
                            AddDataToColumn(5, room.PropertyType);
                            AddDataToColumn(6, room.RoomType);
                            AddDataToColumn(10, resultDetails.RoomArea.ToString(format));
                            AddDataToColumn(1123, CreateString(resultDetails.CalculationArea, 0, "N/R", format));

                            // Existing-scenario block: minimum, maximum and average DF, lit area
                            // and share of area. The proposed block below mirrors it in other
                            // column numbers.
                            AddDataToColumn(1110, CreateString(resultDetails.MinDFEx, 0, "N/R", pFormat));
                            AddDataToColumn(1142, CreateString(resultDetails.MaxDFEx, 0, "N/R", pFormat));
                            AddDataToColumn(1109, CreateString(resultDetails.ADFEx, 0, "N/R", pFormat));
                            AddDataToColumn(1100, CreateString(resultDetails.LitAreaEx, 0, "N/R", format));
                            AddDataToColumn(1133, CreateString(resultDetails.PercentOfAreaEx, 0, "N/R", pFormat));

                            // Uniformity is shown only when the existing minimum DF is
                            // non-negative; a negative MinDFEx turns both uniformity columns into
                            // N/R.
                            AddDataToColumn(1111, resultDetails.MinDFEx < 0 ? "N/R" : resultDetails.UniEx.ToString(format));
                            AddDataToColumn(1112, resultDetails.MinDFEx < 0 ? "N/R" : resultDetails.Uni1Ex.ToString(format));

                            AddDataToColumn(1114, CreateString(resultDetails.MinDFPr, 0, "N/R", pFormat));
                            AddDataToColumn(1143, CreateString(resultDetails.MaxDFPr, 0, "N/R", pFormat));
                            AddDataToColumn(1113, CreateString(resultDetails.ADFPr, 0, "N/R", pFormat));
                            AddDataToColumn(1101, CreateString(resultDetails.LitAreaPr, 0, "N/R", format));
                            AddDataToColumn(1134, CreateString(resultDetails.PercentOfAreaPr, 0, "N/R", pFormat));
                            // Same rule for the proposed uniformity columns, keyed on MinDFPr.
                            AddDataToColumn(1115, resultDetails.MinDFPr < 0 ? "N/R" : resultDetails.UniPr.ToString(format));
                            AddDataToColumn(1116, resultDetails.MinDFPr < 0 ? "N/R" : resultDetails.Uni1Pr.ToString(format));

                            AddDataToColumn(1118, resultDetails.MeetsViewOfSkyText);
                            // The room depth test is written as Yes or No, while the view-of-sky
                            // column uses the result's own text.
                            AddDataToColumn(1117, resultDetails.MeetsRoomDepth ? "Yes" : "No");
                            AddDataToColumn(1103, resultDetails.ReqADF.ToString(pFormat));

                            AddDataToColumn(1104, resultDetails.YesOrNoText);
                            // When room depth is unavailable, both depth columns are left empty.
                            // Otherwise depth uses two decimals (3.456 gives 3.46) and the maximum
                            // uses the default ToString.
                            AddDataToColumn(1124, resultDetails.RoomDepthIsNotAvailable ? "" : resultDetails.RoomDepth.ToString("F2"));

                            AddDataToColumn(1119, resultDetails.RoomDepthIsNotAvailable ? "" : resultDetails.MaxRoomDepth.ToString());
                            AddDataToColumn(1141, resultDetails.MaxRoomDepthComment);
                            AddCalculationInfo(resultDetails, 1106, 1107, 1108);
                            AppendCurrentDataRow();
                            k++;
                            i++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes EN 17037 DF rows with proposed values only. Each row holds the median DF and two
        /// lit-area targets: the main one (ReqADF, AreaToComply) and a minimum one (ReqMinADF,
        /// AreaToComplyMin). Rooms without DFResultDetails are skipped exactly as in
        /// CreateDF_BREEAM.
        /// </summary>
        private void CreateDF_EN17037(List<Room> rooms)
        {
             DFResultDetails resultDetails = null;
            CalculationResults chk = CalculationResults.GetInstance(CalculationType.DF, Regulation, "meter");
           
            var roomsByBuilding = rooms.GroupBy(groupRoomsByBuildingName);

            foreach (var building in roomsByBuilding)
            {
                int k = 0;
                var roomsByFloor = building.ToList().GroupBy(groupRoomsByFloorName);

                foreach (var floor in roomsByFloor)
                {
                    int i = 0;

                    List<Room> f_rooms = floor.ToList();

                    for (int j = 0; j < f_rooms.Count; j++)
                    {
                        Room room = f_rooms[j];

                        resultDetails = chk.GetResultDetails(room, SelfTest) as DFResultDetails;
                        if (resultDetails != null)
                        {
                            StartCurrentDataRow();
                            AddEntityID(13, room.Id);
                            AddDataToColumn(1, GetName(k, room.BuildingName));
                            AddDataToColumn(2, GetName(i, room.FloorName));
                            AddDataToColumn(3, room.Name);
                            AddDataToColumn(4, room.Description);
                            AddDataToColumn(5, room.PropertyType);
                            AddDataToColumn(6, room.RoomType);
                            AddDataToColumn(10, resultDetails.RoomArea.ToString(format));
                            AddDataToColumn(1123, CreateString(resultDetails.CalculationArea, 0, "N/R", format));
                            // Median DF uses P1, so 0.0234 shows as about 2.3 percent, one decimal
                            // more than the P0 area shares.
                            AddDataToColumn(1140, CreateString(resultDetails.MedianDf, 0, "N/R", "P1"));
                            AddDataToColumn(1101, CreateString(resultDetails.LitAreaPr, 0, "N/R", format));
                            AddDataToColumn(1134, CreateString(resultDetails.PercentOfAreaPr, 0, "N/R", "P0"));
                            // Lit area and share of area for the minimum target. These two
                            // columns, along with 1121 and 1139, are absent from
                            // CreateDF_BS_EN17037.
                            AddDataToColumn(1138, CreateString(resultDetails.MinLitAreaPr, 0, "N/R", format));
                            AddDataToColumn(1136, CreateString(resultDetails.PercentOfMinAreaPr, 0, "N/R", "P0"));
                            AddDataToColumn(1120, resultDetails.ReqADF.ToString(pFormat));
                            AddDataToColumn(1132, resultDetails.AreaToComply.ToString("P0"));
                            AddDataToColumn(1121, resultDetails.ReqMinADF.ToString(pFormat));
                            AddDataToColumn(1139, resultDetails.AreaToComplyMin.ToString("P0"));
                            // Median diffuse hours with lux are written with no decimals (F0).
                            AddDataToColumn(1122, CreateString(resultDetails.Median_Diffuse_Hr_Lux, 0, "N/R", "F0"));
                            AddDataToColumn(1104, resultDetails.YesOrNoText);
                            AddCalculationInfo(resultDetails, 1106, 1107, 1108);
                            AppendCurrentDataRow();
                            k++;
                            i++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the same rows as CreateDF_EN17037 minus the minimum-target columns 1138, 1136,
        /// 1121 and 1139. The remaining columns keep the same numbers, so both variants fill
        /// matching columns.
        /// </summary>
        private void CreateDF_BS_EN17037(List<Room> rooms)
        {
            DFResultDetails resultDetails = null;
            CalculationResults chk = CalculationResults.GetInstance(CalculationType.DF, Regulation, "meter");

            var roomsByBuilding = rooms.GroupBy(groupRoomsByBuildingName);

            foreach (var building in roomsByBuilding)
            {
                int k = 0;
                var roomsByFloor = building.ToList().GroupBy(groupRoomsByFloorName);

                foreach (var floor in roomsByFloor)
                {
                    int i = 0;

                    List<Room> f_rooms = floor.ToList();

                    for (int j = 0; j < f_rooms.Count; j++)
                    {
                        Room room = f_rooms[j];
                        resultDetails = chk.GetResultDetails(room, SelfTest) as DFResultDetails;
                        if (resultDetails != null)
                        {
                            StartCurrentDataRow();
                            AddEntityID(13, room.Id);
                            AddDataToColumn(1, GetName(k, room.BuildingName));
                            AddDataToColumn(2, GetName(i, room.FloorName));
                            AddDataToColumn(3, room.Name);
                            AddDataToColumn(4, room.Description);
                            AddDataToColumn(5, room.PropertyType);
                            AddDataToColumn(6, room.RoomType);
                            AddDataToColumn(10, resultDetails.RoomArea.ToString(format));
                            AddDataToColumn(1123, CreateString(resultDetails.CalculationArea, 0, "N/R", format));
                            AddDataToColumn(1140, CreateString(resultDetails.MedianDf, 0, "N/R", "P1"));
                            AddDataToColumn(1101, CreateString(resultDetails.LitAreaPr, 0, "N/R", format));
                            AddDataToColumn(1134, CreateString(resultDetails.PercentOfAreaPr, 0, "N/R", "P0"));
                            AddDataToColumn(1120, resultDetails.ReqADF.ToString(pFormat));
                            AddDataToColumn(1132, resultDetails.AreaToComply.ToString("P0"));
                            AddDataToColumn(1122, CreateString(resultDetails.Median_Diffuse_Hr_Lux, 0, "N/R", "F0"));
                            AddDataToColumn(1104, resultDetails.YesOrNoText);
                            AddCalculationInfo(resultDetails, 1106, 1107, 1108);
                            AppendCurrentDataRow();
                            k++;
                            i++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes DI rows under the Regulation property, fetching results through GetResults, so
        /// SelfTest plays no part. Rooms without DIBREEAMResultDetails are skipped and leave the
        /// counters unchanged.
        /// </summary>
        private void CreateDI_BREEAM(List<Room> rooms)
        {
            DIBREEAMResultDetails resultDetails = null;
            CalculationResults chk = CalculationResults.GetInstance(CalculationType.DI, Regulation, "meter");

            var roomsByBuilding = rooms.GroupBy(groupRoomsByBuildingName);

            foreach (var building in roomsByBuilding)
            {
                int k = 0;
                var roomsByFloor = building.ToList().GroupBy(groupRoomsByFloorName);

                foreach (var floor in roomsByFloor)
                {
                    int i = 0;

                    List<Room> f_rooms = floor.ToList();

                    for (int j = 0; j < f_rooms.Count; j++)
                    {
                        Room room = f_rooms[j];
                        resultDetails = chk.GetResults(room) as DIBREEAMResultDetails;
                        
                        if (resultDetails != null)
                        {
                            StartCurrentDataRow();
                            AddEntityID(13, room.Id);
                            AddDataToColumn(1, GetName(k, room.BuildingName));
                            AddDataToColumn(2, GetName(i, room.FloorName));
                            AddDataToColumn(3, room.Name);
                            AddDataToColumn(4, room.Description);
                            AddDataToColumn(5, room.PropertyType);
                            AddDataToColumn(6, room.RoomType);
                            // Unlike the other room reports, room area goes through CreateString
                            // here.
                            AddDataToColumn(10, CreateString(resultDetails.RoomArea, 0, "N/R", format));
                            AddDataToColumn(1902, CreateString(resultDetails.CalculationArea, 0, "N/R", format));

                            // Averages with no decimals paired with P0 area shares, for required
                            // lux, achieved hours and WLP achieved hours.
                            AddDataToColumn(1915, CreateString(resultDetails.AvgAnnualLux, 0, "N/A", "F0"));
                            AddDataToColumn(1916, CreateString(resultDetails.PercentOfAreaMeetingReqLux, 0, "N/A", "P0"));
                            AddDataToColumn(1917, CreateString(resultDetails.AvgAchievedHours, 0, "N/A", "F0"));
                            AddDataToColumn(1918, CreateString(resultDetails.PercentOfAreaMeetingAchievedHours, 0, "N/A", "P0"));
                            AddDataToColumn(1919, CreateString(resultDetails.AvgWLPAchievedHours, 0, "N/A", "F0"));
                            AddDataToColumn(1920, CreateString(resultDetails.PercentOfAreaMeetingWLPAchievedHours, 0, "N/A", "P0"));

                            
                            AddDataToColumn(1904, CreateString(resultDetails.ReqLuxAchievedHours, 0, "N/R", "F0"));
                            AddDataToColumn(1905, CreateString(resultDetails.WLPAchievedHours, 0, "N/R", "F0"));
                            // ReqLuxBREEAM passes N/A as its text, while the columns around it
                            // pass N/R.
                            AddDataToColumn(1906, CreateString(resultDetails.ReqLuxBREEAM, 0, "N/A", "F0"));
                            AddDataToColumn(1907, CreateString(resultDetails.WLPReqLuxBREEAM, 0, "N/R", "F0"));
                            AddDataToColumn(1908, CreateString(resultDetails.HrPerYr, 0, "N/R", "F0"));
                            AddDataToColumn(1909, CreateString(resultDetails.OccupiedHours, 0, "N/R", "F0"));
                            AddDataToColumn(1910, resultDetails.AchievedCreditText);
                            AddCalculationInfo(resultDetails, 1911, 1912, 1913);

                            // Column 1914 is still written after AddCalculationInfo, because the
                            // row stays open until AppendCurrentDataRow.
                            AddDataToColumn(1914, resultDetails.OffsetFromPerimeter.ToString());
                            AppendCurrentDataRow();
                            k++;
                            i++;
                        }
                    }
                }
            }
        }
    }
}

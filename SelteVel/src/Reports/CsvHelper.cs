/*
 * Writes CSV reports from calculation inputs and results: a settings table for each calculation
 * type, an hourly glare summary, a room depth criteria table and an amenity area table by
 * threshold. Most methods add one header row and then body rows through the inherited
 * csvGenerator, and finish with SaveReport(ReportPath). The glare report instead writes ReportPath
 * directly with File.CreateText. Each method sets ReportName before it writes anything. Errors in
 * the settings and amenity banding reports are caught and passed to OnReportError, while errors in
 * the glare and room depth reports reach the caller.
 */
#region

using BridaNex;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

#endregion

namespace SelteVel.Reports
{
    /// <summary>
    /// Builds each row as a string array joined with commas. Values are not quoted, so a comma
    /// inside a name or id shifts the later columns of that row.
    /// </summary>
    internal class CsvHelper : CsvBase
    {
        public override void CreateAllSettings(ServiceDetails srvcDtls)
        {
            try
            {
                // The date part of the report name is year, then day, then month without a leading
                // zero, then a double dash before hours, minutes and seconds.
                var dt2 = srvcDtls.EndDate.ToString("yyyy-dd-M--HH-mm-ss");
                var def =
                    $"Date & Time Added :{srvcDtls.AddedDate}, Selection: {srvcDtls.ModelGroup}, Rendering method: {srvcDtls.RenderingMethod}";
                ModelName = winBll.ModelName;
                // Exactly one branch runs for a known calculation type. It returns without writing
                // a file when HasNoElement reports its list as empty. Any other calculation type
                // falls through and writes nothing.
                if (srvcDtls.Calc_Type == Helper.CalculationType.VSC)
                {
                    if (srvcDtls.Windows.HasNoElement())
                    {
                        return;
                    }

                    ReportName = $"VSC-Settings-{ModelName}-{dt2}";
                    VscSettings(srvcDtls.Windows, def);
                }
                else if (srvcDtls.Calc_Type == Helper.CalculationType.APSH)
                {
                    if (srvcDtls.Windows.HasNoElement())
                    {
                        return;
                    }

                    ReportName = $"APSH-Settings-{ModelName}-{dt2}";
                    // APSH and AMENITY add the sun location to the header text, with commas on
                    // both sides so it sits in its own cell.
                    ApshSettings(srvcDtls.Windows, def + $",Location : {srvcDtls.SunLocation},");
                }
                else if (srvcDtls.Calc_Type == Helper.CalculationType.ADF)
                {
                    if (srvcDtls.Rooms.HasNoElement())
                    {
                        return;
                    }

                    ReportName = $"ADF-Settings-{ModelName}-{dt2}";
                    AdfSettings(srvcDtls.Rooms, def);
                }
                else if (srvcDtls.Calc_Type == Helper.CalculationType.DD)
                {
                    if (srvcDtls.Rooms.HasNoElement())
                    {
                        return;
                    }

                    ReportName = $"DD-Settings-{ModelName}-{dt2}";
                    DdSettings(srvcDtls.Rooms, def);
                }
                else if (srvcDtls.Calc_Type == Helper.CalculationType.ROL)
                {
                    if (srvcDtls.Rooms.HasNoElement())
                    {
                        return;
                    }

                    ReportName = $"ROL-Settings-{ModelName}-{dt2}";
                    RolSettings(srvcDtls.Rooms, def);
                }
                else if (srvcDtls.Calc_Type == Helper.CalculationType.AMENITY)
                {
                    if (srvcDtls.Amenities.HasNoElement())
                    {
                        return;
                    }

                    ReportName = $"AMENITY-Settings-{ModelName}-{dt2}";
                    AmenitySettings(srvcDtls.Amenities, def + $",Location : {srvcDtls.SunLocation},");
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is passed on. The exception is not rethrown, so the
                // caller carries on as normal.
                OnReportError(new ReportArgs(ex.Message));
            }
        }

        /// <summary>
        /// Writes one row per window with five columns. The array w is reused for every row, which
        /// works because string.Join builds the row text before the next window overwrites the
        /// array. The double comma in the header leaves an empty cell between the column titles and
        /// the description text.
        /// </summary>
        private void VscSettings(List<Window> wins, string header)
        {
            var w = new string[5];
            csvGenerator.AppendRowToHeader("Unique Id,Room Ref,Calculation Height,Offset,Centre Option,," + header);
            for (var i = 0; i < wins.Count; i++)
            {
                var win = wins[i];
                w[0] = win.UniqueId;
                w[1] = win.RoomName;
                w[2] = $"{win.VSCHeightAboveFL}";
                w[3] = $"{win.VSCOffset}";
                w[4] = $"{win.VSCDaylightHeightCenterOption}";
                csvGenerator.AppendRowToBody(string.Join(",", w));
            }

            csvGenerator.SaveReport(ReportPath);
        }

        /// <summary>
        /// Same layout as the VSC table. The only difference is that the Offset column takes
        /// SunOffset instead of VSCOffset.
        /// </summary>
        private void ApshSettings(List<Window> wins, string header)
        {
            var w = new string[5];
            csvGenerator.AppendRowToHeader("Unique Id,Room Ref,Calculation Height,Offset,Centre Option,," + header);
            for (var i = 0; i < wins.Count; i++)
            {
                var win = wins[i];
                w[0] = win.UniqueId;
                w[1] = win.RoomName;
                w[2] = $"{win.VSCHeightAboveFL}";
                w[3] = $"{win.SunOffset}";
                w[4] = $"{win.VSCDaylightHeightCenterOption}";
                csvGenerator.AppendRowToBody(string.Join(",", w));
            }

            csvGenerator.SaveReport(ReportPath);
        }

        /// <summary>
        /// Writes one row per window of each room, and repeats that room's three reflectances on
        /// every one of its window rows. A room with no windows adds no row.
        /// </summary>
        private void AdfSettings(List<Room> rooms, string header)
        {
            var w = new string[6];
            csvGenerator.AppendRowToHeader(
                "Unique Id,Room Ref,Offset,Floor Reflectance,Wall Reflectance,Ceiling Reflectance,," + header);
            for (var k = 0; k < rooms.Count; k++)
            {
                foreach (var win in rooms[k].Windows)
                {
                    w[0] = win.UniqueId;
                    w[1] = win.RoomName;
                    w[2] = $"{win.ADFOffset}";
                    w[3] = $"{rooms[k].FloorReflectance}";
                    w[4] = $"{rooms[k].WallReflectance}";
                    w[5] = $"{rooms[k].CeilingReflectance}";
                    csvGenerator.AppendRowToBody(string.Join(",", w));
                }
            }

            csvGenerator.SaveReport(ReportPath);
        }

        /// <summary>
        /// Writes one row per room, using the working plane height stored under the DD key.
        /// </summary>
        private void DdSettings(List<Room> rooms, string header)
        {
            var w = new string[5];
            var windows = string.Empty;

            csvGenerator.AppendRowToHeader("Unique Id,Working Plane Ht,Calculation Ht,Grid Spacing,Windows,," + header);
            for (var i = 0; i < rooms.Count; i++)
            {
                var r = rooms[i];
                w[0] = r.UniqueId;
                w[1] = $"{r.WorkingPlaneHeights[Helper.CalculationType.DD]}";
                // Calculation height is the working plane height plus the Z of the face's first
                // vertex. For example, 0.85 above a floor at Z 12.0 gives 12.85.
                w[2] = $"{r.WorkingPlaneHeights[Helper.CalculationType.DD] + r.Face.Vertecies[0].Z}";
                w[3] = $"{r.GridSpacing}";
                if (rooms[i].Windows.HasElement())
                {
                    // Window names are joined with a trailing slash after each one, and Remove
                    // then drops the last character. So windows W1 and W2 become "W1/W2".
                    r.Windows.ForEach(w1 => windows += $"{w1.Name}/");
                    w[4] = windows.Remove(windows.Length - 1);
                }
                else
                {
                    w[4] = string.Empty;
                }

                csvGenerator.AppendRowToBody(string.Join(",", w));
                // Clears the accumulated names so the next room does not inherit this room's
                // window list.
                windows = string.Empty;
            }

            csvGenerator.SaveReport(ReportPath);
        }

        /// <summary>
        /// Same as the DD table but uses the ROL working plane height. Its header puts a space
        /// after each comma, so those column titles begin with a space.
        /// </summary>
        private void RolSettings(List<Room> rooms, string header)
        {
            var w = new string[5];
            var windows = string.Empty;

            csvGenerator.AppendRowToHeader("Unique Id, Working Plane Ht, Calculation Ht, Grid Spacing, Windows,," +
                                           header);
            for (var i = 0; i < rooms.Count; i++)
            {
                var r = rooms[i];
                w[0] = r.UniqueId;
                w[1] = $"{r.WorkingPlaneHeights[Helper.CalculationType.ROL]}";
                w[2] = $"{r.WorkingPlaneHeights[Helper.CalculationType.ROL] + r.Face.Vertecies[0].Z}";
                w[3] = $"{r.GridSpacing}";
                if (r.Windows.HasElement())
                {
                    rooms[i].Windows.ForEach(w1 => windows += $"{w1.Name}/");
                    w[4] = windows.Remove(windows.Length - 1);
                }
                else
                {
                    w[4] = string.Empty;
                }

                csvGenerator.AppendRowToBody(string.Join(",", w));
                windows = string.Empty;
            }

            csvGenerator.SaveReport(ReportPath);
        }

        /// <summary>
        /// Writes two columns per amenity: its id and its grid spacing.
        /// </summary>
        private void AmenitySettings(List<Amenity> amns, string header)
        {
            var w = new string[2];
            csvGenerator.AppendRowToHeader("Unique Id,Grid Spacing,," + header);
            for (var i = 0; i < amns.Count; i++)
            {
                var amn = amns[i];
                w[0] = amn.UniqueId;
                w[1] = $"{amn.GridSpacing}";
                csvGenerator.AppendRowToBody(string.Join(",", w));
            }

            csvGenerator.SaveReport(ReportPath);
        }

        public override void CreateGlareReport(Room dummyRoom)
        {
            var move = false;
            // If an existing report cannot be deleted because of an IOException, a current time
            // stamp is appended to ReportName instead.
            try
            {
                if (File.Exists(ReportPath))
                {
                    File.Delete(ReportPath);
                }
            }
            catch (IOException)
            {
                move = true;
            }

            if (move)
            {
                ReportName += DateTime.Now.ToString("-yyyy-MM-dd-HH-mm-ss");
            }

            // Overwrites ReportPath with a single line. It is used only for the case where there
            // is no glare.
            void WriteToFile(string msg)
            {
                using (var sw = File.CreateText(ReportPath))
                {
                    sw.WriteLine(msg);
                }
            }

            (List<GlareDetail> glareList, var illMap, var imageDetails) =
                dummyRoom.Tag as Tuple<List<GlareDetail>, double[,], ImageDetails>;

            // The room's Tag must hold a tuple of glare samples, a weight map indexed by month
            // minus one and hour, and image details. A Tag of any other type makes the cast null,
            // and the deconstruction then fails. An empty sample list produces a one-line file.
            if (glareList.Count == 0)
            {
                WriteToFile("No potential glare for " + ReportName);
                return;
            }

            // Becomes true once, at the first hour group whose first sample has AltDate equal to
            // DateTime.MinValue. A single blank line then separates the rows before and after that
            // point.
            var yearSecondHalf = false;

            // Groups by month, day and hour only, so samples from different years that share those
            // values fall into the same group. GroupBy keeps groups in the order their first
            // sample appears.
            var groupList = from g in glareList
                            group g by new
                            {
                                Month = g.Date.Month,
                                Day = g.Date.Day,
                                Hour = g.Date.Hour
                            }
                into g
                            select g;

            using (var sw = File.CreateText(ReportPath))
            {
                var daysCount = 0;
                var minutes = 0;
                var probableHours = 0.0;
                var probableDuration = 0.0;
                sw.WriteLine(
                    "Date, Hour, Glare duration(minutes),  Probable Glare duration(minutes), Weight Month,  Average veiling luminance(cd/m2), Min veiling luminance(cd/m2), Max veiling luminance(cd/m2), Average glare angle, Min glare angle, Max glare angle, Min reflection angle, Max reflection angle, Average Sun altitude, All minutes, Pixels");
                foreach (var hourGroup in groupList)
                {
                    var samples = hourGroup.ToList();
                    var firstSample = samples.First();
                    if (yearSecondHalf == false && firstSample.AltDate == DateTime.MinValue)
                    {
                        yearSecondHalf = true;
                        sw.WriteLine();
                    }

                    var glDt = firstSample.Date;
                    // Reads the climate weight for this hour. For example, a group for March at 14
                    // o'clock reads illMap[2, 14].
                    var weight = illMap[glDt.Month - 1, glDt.Hour];
                    // A positive threshold drops samples below it, and a group left empty writes
                    // no row. This check runs after the AltDate test, so that test still sees the
                    // unfiltered first sample.
                    if (imageDetails.GlareVeilingThreshold > 0)
                    {
                        samples = samples.Where(g => g.L_veil >= imageDetails.GlareVeilingThreshold).ToList();
                        if (samples.Count == 0)
                        {
                            continue;
                        }
                    }

                    var avgVeil = samples.Average(g => g.L_veil);
                    var minVeil = samples.Min(g => g.L_veil);
                    var maxVeil = samples.Max(g => g.L_veil);
                    var avgTheta = samples.Average(g => g.Theta);
                    var minTheta = samples.Min(g => g.Theta);
                    var maxTheta = samples.Max(g => g.Theta);
                    var minReflection = samples.Min(g => g.ReflectionAngle);
                    var maxReflection = samples.Max(g => g.ReflectionAngle);
                    // NaN results from the reflection angle Min and Max are written as 0.
                    if (double.IsNaN(minReflection))
                    {
                        minReflection = 0;
                    }

                    if (double.IsNaN(maxReflection))
                    {
                        maxReflection = 0;
                    }

                    var avgSunAltitude = samples.Average(g => g.SunAltitude);
                    // Duration counts distinct minutes, while the Pixels column counts samples.
                    // Samples at minutes 5, 5 and 6 give a duration of 2, a minute list of "5; 6"
                    // and 3 pixels. The list uses semicolons so it stays within one CSV cell.
                    IEnumerable<int> glareMinutes = samples.Select(g => g.Date.Minute).Distinct();
                    var glareDuration = glareMinutes.Count();
                    var minuteList = string.Join("; ", glareMinutes.ToArray());
                    if (glareDuration > 0)
                    {
                        minutes += glareDuration;
                        daysCount++;
                        // The probable minutes are the duration scaled by the hour's weight, for
                        // example 2 minutes × 0.4 = 0.8. The probable hours add up the weight of
                        // each written hour group.
                        var probableMinutes = glareDuration * weight;
                        probableDuration += probableMinutes;
                        probableHours += weight;
                        // The date is written as day and short month name, and the hour as a
                        // 12-hour value with AM or PM. The veiling luminances use no decimals, the
                        // angles use three, the reflection angles one and the sun altitude two.
                        var line = string.Join(",", glDt.ToString("dd-MMM"), glDt.ToString("h tt"), glareDuration, probableMinutes,
                            weight, avgVeil.ToString("F0"), minVeil.ToString("F0"), maxVeil.ToString("F0"), avgTheta.ToString("F3"),
                            minTheta.ToString("F3"),
                            maxTheta.ToString("F3"), minReflection.ToString("F1"), maxReflection.ToString("F1"), avgSunAltitude.ToString("F2"), minuteList,
                            samples.Count);
                        sw.WriteLine(line);
                    }
                }

                // The clear sky totals are unweighted: daysCount counts written hour groups, which
                // is why the line labels it Hours. The climate-based totals are the weighted sums.
                sw.WriteLine();
                sw.WriteLine("Clear Sky");
                sw.WriteLine($@"Total glare duration, {minutes}, Minutes");
                sw.WriteLine($@"Total no of different hours glare occurs, {daysCount}, Hours");
                sw.WriteLine();
                sw.WriteLine("Climate Based Sky");
                sw.WriteLine($@"Total probable glare duration, {probableDuration:F1}, Minutes");
                sw.WriteLine($@"Total probable no of different hours glare occurs, {probableHours:F2}, Hours");
            }
        }

        /// <summary>
        /// Takes each room's result from the Combined calculation results. A room whose result is
        /// missing or is not a DFResultDetails writes no row. Each row has twelve fields.
        /// </summary>
        public override void CreateRoomDepthReport(List<Room> rooms)
        {
            DFResultDetails details = null;
            var combinedResults = CalculationResults.GetInstance(Helper.CalculationType.Combined);
            ReportName = "Room-Depth-Criteria-" + ModelName;
            csvGenerator.AppendRowToHeader(
                "Building Name, Floor Name, Room Id, Room Depth(d), Room Width(w), Window Sill Height (hw), " +
                "Average Surface Reflection(rb), Left Side Equation (d/w +d/hw), Right Side Equation(2/(1-rb)), " +
                "Meets Room Depth((d/w +d/HW) < 2/(1-RB)) is, Max Room Depth, Max Room Depth Comment");
            const int count = 12;
            for (var i = 0; i < rooms.Count; i++)
            {
                var rm = rooms[i];
                details = combinedResults.GetResultDetails(rm, SelfTest) as DFResultDetails;
                if (details != null)
                {
                    var fields = new string[count];
                    var column = 0;
                    fields[column++] = rm.BuildingName;
                    fields[column++] = rm.FloorName;
                    fields[column++] = rm.Name;
                    // When room depth is not available, the six measurement and equation columns
                    // stay empty, which keeps the later columns aligned.
                    if (details.RoomDepthIsNotAvailable)
                    {
                        for (var j = 0; j < 6; j++)
                        {
                            fields[column++] = "";
                        }
                    }
                    else
                    {
                        fields[column++] = details.RoomDepth.ToString("F2");
                        fields[column++] = details.RoomWidth.ToString("F2");
                        fields[column++] = details.WindowHeadHeight.ToString("F2");
                        fields[column++] = details.avgSurfaceReflection.ToString("F2");

                        // Uses WindowHeadHeight as hw. For example, d = 6, w = 4 and hw = 2 give
                        // 1.5 + 3 = 4.5, and rb = 0.5 gives 2 / 0.5 = 4. These are doubles, so a
                        // zero divisor or a reflectance of 1 yields Infinity or NaN rather than an
                        // exception.
                        var leftSide = details.RoomDepth / details.RoomWidth + details.RoomDepth / details.WindowHeadHeight;
                        var rightSide = 2.0 / (1.0 - details.avgSurfaceReflection);
                        fields[column++] = leftSide.ToString("F2");
                        fields[column++] = rightSide.ToString("F2");
                    }

                    // The Yes/No comes from the stored result, not from comparing leftSide and rightSide here.
                    fields[column++] = details.MeetsRoomDepth ? "Yes" : "No";
                    // MaxRoomDepth is written with default formatting, unlike the F2 columns.
                    fields[column++] = details.RoomDepthIsNotAvailable ? "" : details.MaxRoomDepth.ToString();
                    fields[column] = details.MaxRoomDepthComment;

                    csvGenerator.AppendRowToBody(string.Join(",", fields));
                }
            }

            csvGenerator.SaveReport(ReportPath);
        }

        /// <summary>
        /// Builds the header from the first amenity's result list, giving one pair of columns (area
        /// and percentage) per threshold. Existing pairs come first when hasBoth is set or the run
        /// has only the existing group. Proposed pairs follow unless the run is existing only.
        /// First() fails when there are no amenities, and that error is caught below.
        /// </summary>
        public override void CreateAmenityColourBandingReport(ServiceDetails serviceDetails, bool hasBoth)
        {
            try
            {
                var headerFrmt = "Amenity Id, Total Area";
                var amenityList = serviceDetails.Amenities.First().Tag as List<ResultDetails>;
                // A run of the existing group alone has its areas in the existing columns.
                var existingOnly = !hasBoth && serviceDetails.RenderingGroups.Contains(Helper.GROUPS.EXISTING);
                if (hasBoth || existingOnly)
                {
                    foreach (var r in amenityList)
                    {
                        headerFrmt += $",Existing Area Meeting {r.TALDETECProposedOrRatio} Minutes";
                        headerFrmt += $",% of Existing Area Meeting {r.TALDETECProposedOrRatio} Minutes";
                    }
                }

                // The filter does not depend on r, so it keeps either every item or none: none
                // when existingOnly is true.
                foreach (var r in amenityList.Where(r => !existingOnly))
                {
                    headerFrmt += $",Proposed Area Meeting {r.TALDETECProposedOrRatio} Minutes";
                    headerFrmt += $",% of Proposed Area Meeting {r.TALDETECProposedOrRatio} Minutes";
                }

                csvGenerator.AppendRowToHeader(headerFrmt);
                foreach (var amn in serviceDetails.Amenities)
                {
                    var resultDetailsList = amn.Tag as List<ResultDetails>;
                    // Amenities whose Tag is not a list of ResultDetails are skipped without a
                    // row.
                    if (resultDetailsList != null)
                    {
                        // Holds the id and area plus two cells per threshold. hasBoth adds two
                        // more cells per threshold. With 3 thresholds, that gives 8 cells, or 14
                        // with hasBoth. When existingOnly, the 8 cells are filled by the existing
                        // pairs.
                        var j = resultDetailsList.Count * 2 + 2;
                        if (hasBoth)
                        {
                            j += resultDetailsList.Count * 2;
                        }

                        var rslt = new string[j];
                        var k = -1;
                        rslt[++k] = amn.UniqueId;
                        rslt[++k] = amn.Face.Area.ToString("F2");
                        if (hasBoth || existingOnly)
                        {
                            foreach (var r in resultDetailsList)
                            {
                                rslt[++k] = r.Existing.ToString("F2");
                                // The percentage is Helper.Ratio of the area against the amenity's
                                // face area, times 100, formatted to two decimals.
                                rslt[++k] = (Helper.Ratio(r.Existing, amn.Face.Area) * 100.0).ToString("F2");
                            }
                        }

                        foreach (var r in resultDetailsList.Where(r => !existingOnly))
                        {
                            rslt[++k] = r.Proposed.ToString("F2");
                            rslt[++k] = (Helper.Ratio(r.Proposed, amn.Face.Area) * 100.0).ToString("F2");
                        }

                        csvGenerator.AppendRowToBody(string.Join(",", rslt));
                    }
                }

                // Saving is inside the try, so a failure to write the file is also reported
                // through OnReportError.
                csvGenerator.SaveReport(ReportPath);
            }
            catch (Exception ex)
            {
                OnReportError(new ReportArgs(ex.Message));
            }
        }
    }
}

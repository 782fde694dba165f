/*
 * Produces and filters Radiance WEA climate files, which have six header lines and then rows of
 * month, day, decimal hour, direct normal and diffuse horizontal values. ConvertEpwToWea runs the
 * external epw2wea tool once per target file. The path helpers place results in a RadianceFormat
 * folder, with a suffix naming the hour filter. Parse reads a WEA file into WeatherData, takes
 * location from the header and keeps rows by sunrise-to-sunset, weekday, time-of-day and
 * date-range rules. It can write the kept rows to a filtered file, or hand off to a path that
 * keeps only the brightest half.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BridaNex;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.BusinessLayer.DiagramType;

using MathNet.Numerics.Statistics;



namespace DrasaVan.BusinessLayer
{
    public class WEAImporter
    {
        /// <summary>
        /// An existing WEA file is reused as is until DeleteRadianceFiles removes it. On macOS the
        /// tool is called by full path from the Radiance bin folder with shell-quoted arguments;
        /// elsewhere the bare epw2wea command goes to RunCommands with the global settings folder
        /// and waits for exit. A missing output afterwards raises FileNotFoundException.
        /// </summary>
        public static void ConvertEpwToWea(string epwfilepath, string weafilepath)
        {
            if (!File.Exists(weafilepath))
            {
                if (Helper.PlatFormID == PlatformID.MacOSX)
                {
                    //https://www.shadebot.com/radiance-commands/
                    string command = Helper.RadianceBinFolder + "/epw2wea";
                    var commands = new List<string>();
                    commands.Add(command + " " + QuoteForShell(epwfilepath) + " " + QuoteForShell(weafilepath));
                    Helper.RunScriptsAsCommandMac(Path.GetDirectoryName(weafilepath), "radianceEpw2Wea", commands);
                }
                else
                {
                    Helper.RunCommands(String.Format("epw2wea \"{0}\" \"{1}\"", epwfilepath, weafilepath), Helper.GetConfigGlobalSettingsFolder(), waitForExit: true);
                }
            }

            if (!File.Exists(weafilepath))
            {
                throw new FileNotFoundException(weafilepath + " is not created by the epw2wea program.");
            }
        }

        /// <summary>
        /// Wraps a value in single quotes for a POSIX shell; each embedded quote becomes '\''
        /// (close, escaped quote, reopen), so it's becomes 'it'\''s', and null becomes ''.
        /// </summary>
        private static string QuoteForShell(string value)
        {
            return "'" + (value ?? string.Empty).Replace("'", "'\\''") + "'";
        }

        public static string GetRadianceFolder()
        {
            return Path.Combine(Helper.GetConfigFolder(), "Climate Files", "RadianceFormat");
        }

        /// <summary>
        /// Creates the RadianceFormat folder when absent, so callers can write to the returned path
        /// directly.
        /// </summary>
        public static string GetWeaFilepath(string weaFileName)
        {
            string radianceFolder = GetRadianceFolder();
            Directory.CreateDirectory(radianceFolder);

            return Path.Combine(radianceFolder, weaFileName + ".wea");
        }

        /// <summary>
        /// Inserts the filter suffix before the extension: name "site" with no hour filter ends in
        /// "site-0.wea".
        /// </summary>
        public static string GetFilteredFilepath(string weafilename, ClimateHour filterHours)
        {
            var weafilepath = GetWeaFilepath(weafilename);
            string suffix = GetFilenameSuffix(filterHours);
            return Path.ChangeExtension(weafilepath, null) + suffix + ".wea";
        }

        /// <summary>
        /// Builds a name suffix that differs for each filter setting, so filtered files for
        /// different settings do not overwrite each other. For example, 8:0 to 17:30 with a
        /// 15-minute step gives "--800to1730step15".
        /// </summary>
        public static string GetFilenameSuffix(ClimateHour filterHours)
        {
            int customhours = 4380;
            // Without FilterHours the base is "-0", so ExcludeWeekends alone gives "-0-noweekend";
            // minutes are zero-padded but hours are not (9:05 gives "905"), and the step appears
            // only when it is not 60.
            var suffix = filterHours.FilterHours ? $"--{filterHours.HrMin}{filterHours.MinuteMin:00}to{filterHours.HrMax}{filterHours.MinuteMax:00}" + (filterHours.MinutesStep == 60 ? string.Empty : "step" + filterHours.MinutesStep) : "-0";
            if (filterHours.ExcludeWeekends)
            {
                suffix = $"{suffix}-noweekend";
            }
            if (filterHours.SunriseToSunset)
            {
                suffix = $"{suffix}-s2s";
            }
            if (filterHours.PickHighestHours)
            {
                // This replaces rather than extends the suffix, so with PickHighestHours every
                // other setting leaves the name at "-4380".
                suffix = $"-{customhours}";
            }
            return suffix;
        }

        /// <summary>
        /// Removes each file directly inside the Radiance folder, so ConvertEpwToWea regenerates
        /// them; subfolders stay, and DirectoryInfo.GetFiles throws if the folder is absent.
        /// </summary>
        public static void DeleteRadianceFiles()
        {
            var folder = GetRadianceFolder();
            //Delete all epw2wea generated files.
            DirectoryInfo directoryInfo = new DirectoryInfo(folder);
            foreach (FileInfo file in directoryInfo.GetFiles())
            {
                file.Delete();
            }
        }

        /// <summary>
        /// Reads every data row into records, keeps the fractionOfTotalHrs share with the highest
        /// diffuse horizontal illuminance in calendar order, and sets median_diff_Hr_illum from
        /// that share. The date filter applies only when writing filteredweafilepath, so records
        /// and the median still cover all dates.
        /// </summary>
        private static void ParseHighestFractionOfHoursOnly(double fractionOfTotalHrs, string weafilepath, string filteredweafilepath, Helper.ClimateFileDateFilter dateFilter,
            ref double median_diff_Hr_illum, ref WeatherData records)
        {
            //For backward compatibility - speed up simulation.
            //Works well for buildings for daylighting purposes.
            // The last leap year, so the 29 February of a leap year's weather file has a date.
            int nowYear = DateTime.Now.Year / 4 * 4;
            var lines = new List<string>();
            var lux = new List<double>();
            using (StreamReader streamReader = new StreamReader(weafilepath))
            {
                string line;
                int lineCount = 0;
                while ((line = streamReader.ReadLine()) != null)
                {
                    var tokens = line.Trim().Split(' ');
                    if (lineCount++ < 6 || tokens.Length < 5) //Comment lines: Skip the first 6 lines.
                    {
                        if (line.StartsWith("lat"))
                        {
                            records.LocationInfo.Latitude = double.Parse(line.Split(' ')[1]);
                        }
                        if (line.StartsWith("long"))
                        {
                            // WEA longitude is positive west, so it is negated to match the sign
                            // of the EPW longitudes that Import stores.
                            records.LocationInfo.Longitude = -double.Parse(line.Split(' ')[1]);
                        }
                        if (line.StartsWith("time"))
                        {
                            // The WEA time_zone is a meridian in degrees, also positive west;
                            // negating and dividing by 15 gives hours, so 75 becomes -5.
                            records.LocationInfo.Timezone = -double.Parse(line.Split(' ')[1]) / 15;
                        }
                        lines.Add(line);
                        continue;
                    }
                    if (tokens.Length == 5) //0 2 6.5 1181 413: Month Day Hour DirNormalIlluminance DiffHorIlluminance
                    {
                        // Column 2 is a decimal hour such as 6.5; the cast truncates it to hour 6.
                        // Rows with more than five fields are dropped.
                        string[] details = line.Split(' ');
                        var lux4 = double.Parse(details[4]);
                        // Minute is fixed at 30, so each record sits mid-hour; the year is the
                        // last leap year, which only sets day numbering and weekdays.
                        DateTime recordTime = new DateTime(nowYear, int.Parse(details[0]), int.Parse(details[1]), (int)double.Parse(details[2]), 30, 0);
                        records.Records.Add(new WeatherDataRecord()
                        {
                            Time = recordTime,
                            DirectNormalIlluminance = double.Parse(details[3]),
                            DiffuseHorizontalIlluminance = lux4
                        });
                        lux.Add(lux4);

                    }
                }
            }

            // An empty or header-only file has nothing to rank, so it is an error here.
            if (records.Records.Count == 0)
            {
                throw new Exception("No weather data record exists.");
            }

            // The share is truncated: 8760 rows at 0.5 keep 4380, and 3 rows keep 1.
            int filteredCount = (int)(fractionOfTotalHrs * records.Records.Count);
            records.Records = records.Records.OrderByDescending(r => r.DiffuseHorizontalIlluminance).Take(filteredCount).ToList();
            // lux holds the same values as the records, so its top part matches the kept records;
            // the median passes through Helper.ToLuminance before being returned by reference.
            var filteredLux = lux.OrderByDescending(d => d).Take(filteredCount).ToList();
            median_diff_Hr_illum = Helper.ToLuminance(Statistics.Median(filteredLux));
            // Ranking scrambled the order; sorting by month, day, hour and minute restores
            // calendar order for the output file.
            records.Records = records.Records.OrderBy(r => r.Time.Month).ThenBy(r => r.Time.Day).ThenBy(r => r.Time.Hour).ThenBy(r => r.Time.Minute).ToList();

            if (!string.IsNullOrWhiteSpace(filteredweafilepath))
            {
                //Using DateFilter:
                int ignoredWinterHours = 0;
                int ignoredSummerHours = 0;
                int ignoredCustomDateHours = 0;
                using (StreamWriter sw = new StreamWriter(filteredweafilepath))
                {
                    lines.ForEach(h => sw.WriteLine(h));
                    foreach (var record in records.Records)
                    {
                        // Custom dates are compared by day of year. When start is before end, days
                        // outside start to end, both inclusive, are skipped. Otherwise the range
                        // wraps the year end and only days strictly between end and start are
                        // skipped, so equal start and end days skip nothing.
                        if (dateFilter == Helper.ClimateFileDateFilter.Custom)
                        {
                            // Taken into the records' year, so day numbers match on and after 1 March when only one of
                            // the two years is a leap year.
                            var CustomStart = ProjectDetails.Instance.ClimateDaylighting.ClimateFileCustomStartDate;
                            CustomStart = CustomStart.AddYears(nowYear - CustomStart.Year);
                            var CustomEnd = ProjectDetails.Instance.ClimateDaylighting.ClimateFileCustomEndDate;
                            CustomEnd = CustomEnd.AddYears(nowYear - CustomEnd.Year);
                            //CustomStartDate to CustomEndDate
                            if (CustomStart.DayOfYear < CustomEnd.DayOfYear)
                            {
                                if (record.Time.DayOfYear < CustomStart.DayOfYear || record.Time.DayOfYear > CustomEnd.DayOfYear)
                                {
                                    ignoredCustomDateHours++;
                                    continue;
                                }
                            }
                            else if (record.Time.DayOfYear < CustomStart.DayOfYear && record.Time.DayOfYear > CustomEnd.DayOfYear) //CustomEndDate to CustomStartDate
                            {
                                ignoredCustomDateHours++;
                                continue;
                            }

                        }
                        else if (dateFilter == Helper.ClimateFileDateFilter.Summer)
                        {
                            // Summer keeps days from the summer start up to, but not including,
                            // the winter start; skipped days are counted as winter hours.
                            if (record.Time.DayOfYear < ProjectDetails.Instance.ClimateDaylighting.SDATreeSummerStartDate.DayOfYear
                                || record.Time.DayOfYear >= ProjectDetails.Instance.ClimateDaylighting.SDATreeWinterStartDate.DayOfYear)
                            {
                                ignoredWinterHours++;
                                continue;
                            }

                        }
                        else if (dateFilter == Helper.ClimateFileDateFilter.AnnualExclSummer)
                        {
                            // The reverse of Summer: days from the summer start up to, but not
                            // including, the winter start are skipped.
                            if (record.Time.DayOfYear >= ProjectDetails.Instance.ClimateDaylighting.SDATreeSummerStartDate.DayOfYear
                                && record.Time.DayOfYear < ProjectDetails.Instance.ClimateDaylighting.SDATreeWinterStartDate.DayOfYear)
                            {
                                ignoredSummerHours++;
                                continue;
                            }
                        }

                        // The hour is written back with .5, matching the mid-hour time these
                        // records were given when read.
                        sw.WriteLine(string.Format("{0} {1} {2}.5 {3} {4}", record.Time.Month, record.Time.Day, record.Time.Hour,
                            record.DirectNormalIlluminance, record.DiffuseHorizontalIlluminance));
                    }
                }

                if (ignoredWinterHours > 0)
                {
                    Console.WriteLine($"Ignored {ignoredWinterHours} Winter Hours");
                }

                if (ignoredSummerHours > 0)
                {
                    Console.WriteLine($"Ignored {ignoredSummerHours} Summer Hours.");
                }

                if (ignoredCustomDateHours > 0)
                {
                    Console.WriteLine($"Ignored {ignoredCustomDateHours} Custom Date Hours.");
                }
            }

        }
        /// <summary>
        /// Appends to records.Records, which must already exist, and writes header plus kept rows
        /// when filteredweafilepath is set. Rows are first picked by the hour rules into a
        /// dictionary holding each row's weight in hours and its output line. The Custom date range
        /// is then applied while copying them out. median_diff_hr is set only on the highest-hours
        /// path.
        /// </summary>
        public static void Parse(string weafilepath, string filteredweafilepath, ClimateHour filterHours, Helper.ClimateFileDateFilter dateFilter,
            ref double median_diff_hr, ref WeatherData records)
        {
            // Builds a record from a raw row's columns 3 and 4 with the given time.
            WeatherDataRecord createRecord(DateTime recordTime, string line)
            {
                string[] values = line.Split(' ');
                return new WeatherDataRecord()
                {
                    Time = recordTime,
                    DirectNormalIlluminance = double.Parse(values[3]),
                    DiffuseHorizontalIlluminance = double.Parse(values[4])
                };
            }

            // Highest-hours takes precedence: the other filterHours settings are ignored and half
            // the rows are kept.
            if (filterHours.PickHighestHours)
            {
                double fractionOfHrs = 0.5; //using highest X% of hours.
                Console.WriteLine($"Extracting the highest {fractionOfHrs * 100}% of hours between Sunrise to Sunset.");
                ParseHighestFractionOfHoursOnly(fractionOfHrs, weafilepath, filteredweafilepath, dateFilter,
                    ref median_diff_hr, ref records);
                return;
            }

            // Step in hours, e.g. 15 minutes gives 0.25; a zero step would never advance the
            // sampling loop below, so it falls back to 1 hour.
            double minuteStep = filterHours.MinutesStep / 60.0;
            if (Entity.isZero(minuteStep))
            {
                minuteStep = 1;
            }

            // The last leap year, so the 29 February of a leap year's weather file has a date.
            int nowYear = DateTime.Now.Year / 4 * 4;
            if (filterHours.SunriseToSunset)
            {
                Console.Write(" Sunrise to Sunset.");
            }
            else
            {
                if (filterHours.ExcludeWeekends)
                {
                    Console.Write(" Excluding Weekends.");
                }
                if (filterHours.FilterHours)
                {
                    Console.Write($" Filtering hours {filterHours.HrMin}:{filterHours.MinuteMin} until {filterHours.HrMax}:{filterHours.MinuteMax}");
                }
                else
                {
                    Console.Write(" All available hours.");
                }
            }

            Console.WriteLine("");

            double totFilteredHrs = 0;
            double startHr = filterHours.HrMin + (filterHours.MinuteMin / 60.0);
            double endHr = filterHours.HrMax + (filterHours.MinuteMax / 60.0);

            //Sunrise to Sunset works for buildings.
            SunLocation sunLocation = SunLocation.Create(ProjectDetails.Instance.WeatherInfo.LocationInfo);

            bool writeToFile = !string.IsNullOrWhiteSpace(filteredweafilepath);
            // sw stays null without an output path, so every write first checks for it.
            var sw = writeToFile ? new StreamWriter(filteredweafilepath) : null;
            try
            {
            // Starts true and is set again at each day's hour 0, so only one after-sunset
            // afternoon row per day is kept.
            bool firstTimeMidnight = true;
            int lineCount = 0;
            string[] lines = File.ReadAllLines(weafilepath);
            double totIgnoredHrs = 0;
            //Do not try to do it in parallel. Line order is not preserved.
            var weatherData = new Dictionary<WeatherDataRecord, Tuple<double, string>>();
            // An index loop is used because interpolation reads the neighbouring lines i-1 and
            // i+1.
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                var tokens = line.Trim().Split(' ');
                // Same header rule as in ParseHighestFractionOfHoursOnly; header lines go straight
                // to the output, ahead of every data row.
                if (lineCount++ < 6 || tokens.Length < 5) //Comment lines: Skip the first 6 lines.
                {
                    if (line.StartsWith("lat"))
                    {
                        records.LocationInfo.Latitude = double.Parse(line.Split(' ')[1]);
                    }
                    if (line.StartsWith("long"))
                    {
                        records.LocationInfo.Longitude = -double.Parse(line.Split(' ')[1]);
                    }
                    if (line.StartsWith("time"))
                    {
                        records.LocationInfo.Timezone = -double.Parse(line.Split(' ')[1]) / 15;
                    }

                    if (sw != null)
                    {
                        sw.WriteLine(line);
                    }
                    continue;
                }
                if (tokens.Length == 5)//0 2 6.5 1181 413: Month Day Hour DirNormalIlluminance DiffHorIlluminance
                {
                    var hours = double.Parse(tokens[2]);
                    int hrs = Convert.ToInt32(Math.Floor(hours));
                    // In sunrise-to-sunset mode the time moves to hh:59:59, the end of the row's
                    // hour, so 6.5 becomes 06:59:59 and the sun is judged at the hour's end;
                    // otherwise the fraction becomes minutes, 6.5 giving 06:30.
                    int mins = filterHours.SunriseToSunset ? 59 : (int)((hours - hrs) * 60);
                    int sec = filterHours.SunriseToSunset ? 59 : 0;
                    DateTime recordTime = new DateTime(nowYear, int.Parse(tokens[0]), int.Parse(tokens[1]), hrs, mins, sec);
                    if (filterHours.SunriseToSunset)
                    {
                        sunLocation.CalcSolarPositionAndIrradiance(sunLocation.Longitude, sunLocation.Latitude, sunLocation.Timezone, recordTime, Helper.SkyType.ClearSky);
                        if (hrs == 0)
                        {
                            firstTimeMidnight = true;
                        }

                        // After noon, the first row whose hour ends with SolarPosition.Z below
                        // zero is kept too, so the hour containing sunset is not lost; the flag
                        // blocks the night rows after it that day.
                        if (hrs > 12 && sunLocation.SolarPosition.Z < 0 && firstTimeMidnight)
                        {
                            firstTimeMidnight = false;
                            weatherData[createRecord(recordTime, line)] = Tuple.Create(1.0, line);
                        }
                        // Every row with SolarPosition.Z at or above zero is kept with weight 1;
                        // weekend and hour filters do not apply in this mode.
                        if (sunLocation.SolarPosition.Z >= 0)
                        {
                            weatherData[createRecord(recordTime, line)] = Tuple.Create(1.0, line);
                        }
                    }
                    else
                    {
                        if (filterHours.ExcludeWeekends)
                        {
                            // Weekdays come from the last leap year, so which dates count as
                            // weekends depends on the run year.
                            DateTime dt = new DateTime(nowYear, int.Parse(tokens[0]), int.Parse(tokens[1])); //0=month, 1=day
                            if (dt.DayOfWeek == DayOfWeek.Saturday || dt.DayOfWeek == DayOfWeek.Sunday)
                            {
                                continue;
                            }
                        }

                        if (!filterHours.FilterHours)
                        {
                            weatherData[createRecord(recordTime, line)] = Tuple.Create(1.0, line);

                        }
                        else
                        {
                            // The row's integer hour must lie from HrMin up to endHr, so the hour
                            // containing a start like 8:30 passes here and the exact start is
                            // checked per sample below.
                            if (filterHours.HrMin <= hrs && hrs < endHr)
                            {
                                // At a 60-minute step the row is kept whole, so start and end
                                // minutes do not trim within the hour.
                                if (filterHours.MinutesStep == 60)
                                {
                                    weatherData[createRecord(recordTime, line)] = Tuple.Create(1.0, line);
                                }
                                else
                                {
                                    string[] split_arr = line.Split(' ');
                                    double lux3 = double.Parse(split_arr[3]);
                                    double lux4 = double.Parse(split_arr[4]);
                                    // The samples run to the next whole hour; the line's values stand at its own
                                    // time (hours, the middle of its hour), the next line's an hour later.
                                    int prevHr = hrs + 1;
                                    //Linear Interpolation of Illuminance: 
                                    //https://math.stackexchange.com/questions/306368/linear-interpolation-between-multiple-points
                                    double nextLux3 = lux3, nextLux4 = lux4;
                                    // Slopes per hour: Dec is the change from the previous row and
                                    // Inc the change to the next, since rows are an hour apart;
                                    // each stays 0 without a neighbour, which holds the value
                                    // flat.
                                    double lux3Inc = 0, lux4Inc = 0, lux3Dec = 0, lux4Dec = 0;
                                    // Samples before the line's own time lean on the line before (none before the first).
                                    if (i > 6)
                                    {
                                        var split_arr0 = lines[i - 1].Split(' ');
                                        lux3Dec = lux3 - double.Parse(split_arr0[3]);
                                        lux4Dec = lux4 - double.Parse(split_arr0[4]);
                                    }
                                    // The last line has no next row, so samples after its own time
                                    // keep its value.
                                    if (i < lines.Length - 1) //(0 to n - 1)
                                    {
                                        var split_arr1 = lines[i + 1].Split(' ');
                                        nextLux3 = double.Parse(split_arr1[3]);
                                        nextLux4 = double.Parse(split_arr1[4]);
                                        lux3Inc = nextLux3 - lux3;
                                        lux4Inc = nextLux4 - lux4;
                                    }

                                    // Steps through the hour from hrs by minuteStep, with a small
                                    // tolerance so rounding in steps like 1/6 hour neither adds
                                    // nor drops the last sample. For row "1 2 8.5 100 40" between
                                    // rows 60/20 and 140/80 at 15 minutes, direct at 8.0 is 100 +
                                    // 40 × (−0.5) = 80, and at 8.75 it is 100 + 40 × 0.25 = 110.
                                    for (double hr = hrs; hr + 0.00001 < prevHr; hr += minuteStep)
                                    {
                                        // Samples keep the half-open range startHr to endHr, so an
                                        // 8:30 to 17:00 filter keeps 8:30 but not 17:00.
                                        if (startHr - 0.00001 <= hr && hr < endHr - 0.00001)
                                        {
                                            var rec = new WeatherDataRecord()
                                            {
                                                Time = new DateTime(recordTime.Year, recordTime.Month, recordTime.Day,
                                                hrs, (int)((hr - hrs) * 60), recordTime.Second),
                                                DirectNormalIlluminance = lux3 + ((hr < hours ? lux3Dec : lux3Inc) * (hr - hours)),
                                                DiffuseHorizontalIlluminance = lux4 + ((hr < hours ? lux4Dec : lux4Inc) * (hr - hours))
                                            };
                                            // The output row carries the sample's decimal hour to
                                            // two places, e.g. 8.25, and the values to four.
                                            string line1 = string.Format("{0} {1} {2:F2} {3:F4} {4:F4}", split_arr[0], split_arr[1], hr,
                                                rec.DirectNormalIlluminance, rec.DiffuseHorizontalIlluminance);
                                            // The weight is the step in hours, 0.25 per 15-minute
                                            // sample, so the logged totals stay in hours.
                                            weatherData[rec] = Tuple.Create(minuteStep, line1);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Applies the Custom date range with the same inclusive and wrap-around rules as
            // above, adds up kept and ignored weights, and appends kept records and output lines.
            foreach (var data in weatherData)
            {
                var recordTime = data.Key.Time;
                //Using DateFilter:
                if (dateFilter == Helper.ClimateFileDateFilter.Custom)
                {
                    // Taken into the records' year, so day numbers match on and after 1 March when only one of
                    // the two years is a leap year.
                    var CustomStart = ProjectDetails.Instance.ClimateDaylighting.ClimateFileCustomStartDate;
                    CustomStart = CustomStart.AddYears(nowYear - CustomStart.Year);
                    var CustomEnd = ProjectDetails.Instance.ClimateDaylighting.ClimateFileCustomEndDate;
                    CustomEnd = CustomEnd.AddYears(nowYear - CustomEnd.Year);
                    if (CustomStart.DayOfYear < CustomEnd.DayOfYear) //CustomStartDate to CustomEndDate
                    {
                        if (recordTime.DayOfYear < CustomStart.DayOfYear || recordTime.DayOfYear > CustomEnd.DayOfYear)
                        {
                            //Ignore Date range.
                            totIgnoredHrs += data.Value.Item1;
                            continue;
                        }
                    }
                    else //CustomEndDate to CustomStartDate
                    {
                        if (recordTime.DayOfYear < CustomStart.DayOfYear && recordTime.DayOfYear > CustomEnd.DayOfYear)
                        {
                            //Ignore Date range.
                            totIgnoredHrs += data.Value.Item1;
                            continue;
                        }
                    }

                }
                totFilteredHrs += data.Value.Item1;

                records.Records.Add(data.Key);

                if (writeToFile)
                {
                    sw.WriteLine(data.Value.Item2);
                }
            }

            if (totIgnoredHrs > 0)
            {
                Console.Write("Using Custom Date Range "+ ProjectDetails.Instance.ClimateDaylighting.ClimateFileCustomStartDate.ToString("dd-MM"));
                Console.WriteLine(" To " + ProjectDetails.Instance.ClimateDaylighting.ClimateFileCustomEndDate.ToString("dd-MM") + ".");
                Console.WriteLine($"Ignored {totIgnoredHrs} Hours out of possible {totIgnoredHrs + totFilteredHrs} Hours.");
            }

            }
            finally
            {
                // The writer is closed at the end, also when parsing throws.
                if (sw != null)
                {
                    sw.Flush();
                    sw.Close();
                }
            }
        }
    }

}

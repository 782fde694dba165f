/*
 * Estimates glare at rendered pixels from a per-pixel ray direction, and turns the results into
 * coloured sun-path images and annual charts. The constructor fills a per-minute table of sun
 * vectors for the chosen year. InitializeGlareResults must run next: it loads legend colours, sets
 * the image width and creates the result stores that GetGlareDetail uses for each pixel.
 * GetGlareDetail maps a direction to a local time, measures how much of the sun disc the hit
 * surface covers and stores one GlareDetail per pixel. ProcessGlareResults then divides, filters
 * and optionally averages those records per minute, picks time labels and paints three bitmaps,
 * which SaveGlareImages writes out.
 */
using BridaNex;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.AccelerateDataStructure;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace DrasaVan.BusinessLayer.Calculation
{
    public class GlareCalculation
    {
        private readonly double Timezone;
        private readonly double Longitude;
        private readonly double Latitude;
        /// <summary>
        /// Latitude in radians, computed once because GetSunVector uses it for every minute the
        /// constructor fills in.
        /// </summary>
        private readonly double LatitudeRadian;

        private Helper.LegendMode legendMode;
        private DrasaVan.BusinessLayer.DiagramType.SunLocation sunLocation;
        /// <summary>
        /// Cache from a minute index (day of year × 1440 + hour × 60 + minute) to the chosen time
        /// on the mirrored date. The key carries no year, so the same calendar minute of different
        /// years shares one entry.
        /// </summary>
        private ConcurrentDictionary<int, DateTime> alternateDateTimesByMinuteIndex;
        /// <summary>
        /// Sun positions for every minute of Year, keyed first by 1-based day of year and then by
        /// the global minute index. A day's inner dictionary therefore only holds keys from that
        /// day.
        /// </summary>
        private ConcurrentDictionary<int, Dictionary<int, SolarPosition>> SunPositionsByDayOfYear;

        public int Year;
        public int DriverAge;
        public double AgeFactorK;
        public int DisplayTimeInterval;
        public bool RenderGlareFromDirectSun;

        public int ImageWidth;
        public ImageFilm SunpathMonthImage;
        public ImageFilm SunpathHourImage;
        public ImageFilm SunpathVeilingImage;

        public Bitmap SunpathMonthBitmap;
        public Bitmap SunpathHourBitmap;
        public Bitmap SunpathVeilingBitmap;
        /// <summary>
        /// Per-pixel results keyed by pixelY × ImageWidth + pixelX. A later hit on the same pixel
        /// is merged into the stored record through AddIterationResult rather than replacing it.
        /// </summary>
        public ConcurrentDictionary<int, GlareDetail> GlareDetailsByPixels;
        /// <summary>
        /// Records chosen for time labels on the month image, keyed by their full DateTime. It is
        /// filled only in ProcessGlareResults when DisplayTimeText is set.
        /// </summary>
        public Dictionary<DateTime, GlareDetail> GlareDetailsByDate;

        public LegendInfo GlareCieLegendInfo;
        public List<Color> SunpathHourColors;
        public Color[] SunpathMonthColors;
        public List<string> SunpathMonths;
        /// <summary>
        /// Colour band boundaries set by InitSunpathMonths: seven dates for the half-year layout or
        /// thirteen for the full year, with December 21 of Year always first.
        /// </summary>
        public DateTime[] SunpathPeaks;
        public bool DisplayTimeText = true;
        /// <summary>
        /// DateTime.MinValue turns the filter off. Any other value restricts GetGlareDetail to
        /// directions whose time matches on month, day, hour and minute; year and seconds are
        /// ignored.
        /// </summary>
        private DateTime singleDateTimeForFilter = DateTime.MinValue;

        public GlareCalculation(DrasaVan.BusinessLayer.DiagramType.SunLocation sunLocation, int year, int driverAge, int displayTimeInterval, bool displayTimeText, bool renderGlareFromDirectSun)
        {
            this.sunLocation = sunLocation;

            Timezone = sunLocation.Timezone;
            Longitude = sunLocation.Longitude;
            Latitude = sunLocation.Latitude;
            LatitudeRadian = Helper.ToRadian(Latitude);

            DriverAge = driverAge;
            DisplayTimeText = displayTimeText;
            DisplayTimeInterval = displayTimeInterval;
            // Writes the year into the shared sun location object as well as into this one.
            Year = this.sunLocation.year = year;
            RenderGlareFromDirectSun = renderGlareFromDirectSun;
            // Derived once from the age, so changing DriverAge afterwards does not update it.
            AgeFactorK = GetAgeFactorK(DriverAge);

            // Runs last because the table depends on Year, Longitude, Timezone and LatitudeRadian
            // set above.
            CreateDateTimeAltitudeMapping();
        }

        /// <summary>
        /// Fills SunPositionsByDayOfYear with one SolarPosition per minute of each day of Year. It
        /// also resets the alternate-time cache, so any mapping built earlier is dropped. A
        /// non-leap year yields 365 × 1440 = 525,600 entries.
        /// </summary>
        private void CreateDateTimeAltitudeMapping()
        {
            SunPositionsByDayOfYear = new ConcurrentDictionary<int, Dictionary<int, SolarPosition>>();
            alternateDateTimesByMinuteIndex = new ConcurrentDictionary<int, DateTime>();

            // The loop steps whole days from 01:00 on January 1. The last step lands on 01:00 on
            // December 31, still before the 11:00 end, so December 31 is included. The hour part
            // of dt is otherwise unused, because the inner loops rebuild each minute from
            // midnight.
            var startDt = new DateTime(Year, 1, 1, 1, 0, 0);
            var endDt = new DateTime(Year, 12, 31, 11, 0, 0);

            for (var dt = startDt; dt <= endDt; dt = dt.AddDays(1))
            {
                // Example: February 1 is day 32, so its minutes start at 32 × 1440 = 46,080, and
                // 10:30 that day is 46,080 + 600 + 30 = 46,710. Days count from 1, so indexes 0 to
                // 1439 never occur.
                var minuteCounter = dt.DayOfYear * 24 * 60;

                var solarPositionDict = new Dictionary<int, SolarPosition>();
                for (var h = 0; h < 24; h++)
                {
                    var hourOffset = h * 60;
                    for (var m = 0; m < 60; m++)
                    {
                        var minuteIndex = minuteCounter + hourOffset + m;
                        var calcDt = new DateTime(dt.Year, dt.Month, dt.Day, h, m, 0);
                        var sunVector = GetSunVector(calcDt);
                        var solarPosition = new SolarPosition(minuteIndex, calcDt, sunVector);
                        solarPositionDict[minuteIndex] = solarPosition;
                    }
                }

                // Each day's dictionary is complete before it is stored, so readers never see a
                // partly built day.
                SunPositionsByDayOfYear[dt.DayOfYear] = solarPositionDict;
            }
        }
        /// <summary>
        /// Applies only to GetGlareDetail calls made afterwards; records already stored are kept.
        /// </summary>
        public void SetSingleDateTimeFilter(DateTime dateTime)
        {
            singleDateTimeForFilter = dateTime;
        }

        /// <summary>
        /// Precomputes the alternate-time cache for a batch of times, with one parallel task per
        /// day of year. Times are grouped by DayOfYear alone, so the same day number from two years
        /// lands in one group.
        /// </summary>
        public void CreateAlternativeDateTimeMapping(List<DateTime> dateTimes)
        {
            var dtGroups = dateTimes.GroupBy(d => d.DayOfYear);
            var batchesByDay = new List<List<DateTime>>();
            foreach (var dtGroup in dtGroups)
            {
                batchesByDay.Add(dtGroup.ToList());
            }

            // Blocks until every day's batch has finished. Batches write distinct minute indexes,
            // because each index encodes its day of year.
            Parallel.ForEach(batchesByDay, dayDateTimes =>
            {
                CreateAlternativeDateTimeMappingByDay(dayDateTimes);
            });
        }

        /// <summary>
        /// Works out the mirrored date once from the first time in the list. For each time, it
        /// scans all minutes of that mirrored day and keeps the one whose sun vector lies closest.
        /// Times already cached are skipped. If either day is missing from the sun table, the whole
        /// batch is dropped. An exception on one time only leaves that time out of the cache.
        /// </summary>
        private void CreateAlternativeDateTimeMappingByDay(List<DateTime> dateTimes)
        {
            try
            {
                var primarydt = dateTimes.First();
                var alternateDt = GetAlternativeDateTime(primarydt);

                // Every time in the batch shares the first one's day of year, so one day offset
                // serves the whole list.
                var minuteCounter = primarydt.DayOfYear * 24 * 60;

                if (!SunPositionsByDayOfYear.TryGetValue(primarydt.DayOfYear, out var primarydtSolarPositionDict))
                {
                    return;
                }
                if (!SunPositionsByDayOfYear.TryGetValue(alternateDt.DayOfYear, out var alternateSolarPositionDict))
                {
                    return;
                }

                foreach (var otherDt in dateTimes)
                {
                    try
                    {
                        DateTime altDt;
                        var hourOffset = otherDt.Hour * 60;
                        var minuteIndex = minuteCounter + hourOffset + otherDt.Minute;
                        if (alternateDateTimesByMinuteIndex.TryGetValue(minuteIndex, out altDt))
                        {
                            continue;
                        }
                        // Throws when the minute is absent from the day's table, and the inner
                        // catch then skips that time.
                        var primarySolarPosition = primarydtSolarPositionDict[minuteIndex];
                        var euclideanDistance = new Dictionary<int, double>();
                        foreach (var sunvecItem in alternateSolarPositionDict)
                        {
                            var altMiniteIndex = sunvecItem.Key;
                            var alternativeSunVector = sunvecItem.Value.SunVector;
                            var dist = primarySolarPosition.SunVector.DistanceTo(alternativeSunVector);

                            euclideanDistance[altMiniteIndex] = dist;
                        }

                        // Picks the minute with the smallest distance. Example: if the mirrored
                        // day's 14:12 vector is 0.001 away and every other minute is farther,
                        // 14:12 on the mirrored date is cached.
                        var distKey = euclideanDistance.OrderBy(x => x.Value).ElementAt(0).Key;

                        altDt = alternateSolarPositionDict[distKey].DateTime;

                        // TryAdd keeps whichever entry reached the index first, and a later
                        // duplicate is discarded without error.
                        alternateDateTimesByMinuteIndex.TryAdd(minuteIndex, altDt);
                    }
                    catch (Exception) { continue; }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Single-time form of the batch mapping. It returns a cached time when present; otherwise
        /// it finds the nearest-sun-vector minute on the mirrored date and caches it. Any
        /// exception, such as a day or minute absent from the sun table, falls through to the plain
        /// mirrored date at the same clock time, and that fallback is not cached.
        /// </summary>
        public DateTime GetAlternativeDateTimeEuclideanDistance(DateTime dateTime)
        {
            try
            {
                var minuteCounter = dateTime.DayOfYear * 24 * 60;

                DateTime altDt;
                var hourOffset = dateTime.Hour * 60;
                var minuteIndex = minuteCounter + hourOffset + dateTime.Minute;
                if (alternateDateTimesByMinuteIndex.TryGetValue(minuteIndex, out altDt))
                {
                    return altDt;
                }

                // Only the mirrored day is used from this value; its clock time is replaced below
                // by the best-matching minute.
                altDt = GetAlternativeDateTime(dateTime);

                // Throws when the day or minute is missing from the table, which sends control to
                // the fallback at the end.
                var primarySolarPosition = SunPositionsByDayOfYear[dateTime.DayOfYear][minuteIndex];

                var euclideanDistance = new Dictionary<int, double>();
                var alternateSolarPositionDict = SunPositionsByDayOfYear[altDt.DayOfYear];
                foreach (var sunvecItem in alternateSolarPositionDict)
                {
                    var altMiniteIndex = sunvecItem.Key;
                    var alternativeSunVector = sunvecItem.Value.SunVector;
                    var dist = primarySolarPosition.SunVector.DistanceTo(alternativeSunVector);

                    euclideanDistance[altMiniteIndex] = dist;
                }

                var distKey = euclideanDistance.OrderBy(x => x.Value).ElementAt(0).Key;

                altDt = alternateSolarPositionDict[distKey].DateTime;

                alternateDateTimesByMinuteIndex.TryAdd(minuteIndex, altDt);

                return altDt;
            }
            catch (Exception) { }
            // Reached only after an exception; it keeps the original clock time on the mirrored
            // date.
            return GetAlternativeDateTime(dateTime);
        }

        /// <summary>
        /// Approximates the sun direction for a local clock time at this site. It works through a
        /// day angle, the equation of time plus a longitude correction to get solar time, then the
        /// hour angle and declination, elevation and azimuth. The azimuth is rotated into the
        /// convention passed to LightRay.CreateRay before the ray's direction is returned.
        /// </summary>
        public LightVector GetSunVector(DateTime localDateTime)
        {
            var dayNumberOfTheYear = localDateTime.DayOfYear;
            // Day angle in degrees, zero at day 81. It drives both the equation of time and the
            // declination below.
            var innerFactor = 0.9863013698630136 * (dayNumberOfTheYear - 81);
            var b = Helper.ToRadian(innerFactor);

            // Four minutes of clock time per degree between the site longitude and its time zone
            // meridian (Timezone × 15 degrees). Example: longitude 10 in zone +1 gives 4 × (10 −
            // 15) = −20 minutes.
            var longitudeCorrection = 4 * (Longitude - Timezone * 15); // * minute
            // Equation of time in minutes from a three-term approximation, plus the longitude
            // correction. Adding it to the clock time gives solar time.
            var equationOfTime = 9.87 * Math.Sin(2 * b) - 7.53 * Math.Cos(b) - 1.5 * Math.Sin(b) + longitudeCorrection;

            var solarTime = localDateTime.AddMinutes(equationOfTime);

            var solarNoon = new DateTime(solarTime.Year, solarTime.Month, solarTime.Day, 12, 0, 0);
            // Positive before solar noon and negative after, measured against noon on the
            // solar-time day.
            var minutesSinceNoon = (solarNoon - solarTime).TotalMinutes;

            // Fifteen degrees per hour. Example: solar time 09:00 gives 180 minutes and a 45
            // degree hour angle, while 15:00 gives −45.
            var hourAngle = Helper.ToRadian(minutesSinceNoon * 15 / 60);

            // Declination swings between ±23.45 degrees and is zero when the day angle is zero.
            var declinationSun = Helper.ToRadian(23.45 * Math.Sin(b));

            var sinElevationSun = Math.Cos(LatitudeRadian) * Math.Cos(declinationSun) * Math.Cos(hourAngle) + Math.Sin(LatitudeRadian) * Math.Sin(declinationSun);
            var elevationSun = Math.Asin(sinElevationSun);

            var zenith = (Math.PI / 2) - elevationSun;

            // Cosine of the sun azimuth, from the spherical relation between latitude, declination
            // and zenith angle.
            var cosAzimuthSun = -(Math.Sin(LatitudeRadian) * Math.Cos(zenith) - Math.Sin(declinationSun)) / (Math.Cos(LatitudeRadian) * Math.Sin(zenith));

            // Acos alone cannot separate morning from afternoon, so the sign of the hour angle
            // picks the sign of the result. At exactly solar noon (hour angle 0) the second branch
            // is taken.
            var azimuthSun = hourAngle < 0 ? Math.PI - Math.Acos(cosAzimuthSun) : -(Math.PI - Math.Acos(cosAzimuthSun));

            var theta = 3 * Math.PI / 2;

            // GetGlareDetail subtracts the atan2 angle of a direction from the same 3π/2 before
            // asking the sun location for a time.
            var azimuth = theta - azimuthSun;

            var aziRads = azimuth;
            var altRads = elevationSun;

            return LightRay.CreateRay(LightVector.Zero, aziRads, altRads).Dir;
        }

        /// <summary>
        /// Must run before GetGlareDetail and ProcessGlareResults. It sets the legend mode and the
        /// veiling legend, and takes hour colours (band entries with mode 2) and month colours
        /// (mode 1) from the glare legend. It also sets the month bands, records the width used for
        /// pixel ids, and replaces both result stores, discarding earlier results.
        /// </summary>
        public void InitializeGlareResults(int width, int height)
        {
            legendMode = LegendSettings.Instance.LegendMode;
            LegendSettings.Instance.GetCalcTypeLegend(Helper.CalculationType.COMPONENT_GLARE).LegendValues.SetMode(legendMode, -1);
            // legendMode is passed by ref, so the active-legend lookup may change it; the veiling
            // colours later use that value.
            GlareCieLegendInfo = LegendSettings.Instance.GetCalcTypeActiveLegendInfo(Helper.CalculationType.COMPONENT_GLARE, ref legendMode);

            GlareCieLegendInfo.InitializeLegendResults(legendMode, Helper.GROUPS.NORESULTS);

            var glareCieLegend = LegendSettings.Instance.GetCalcTypeLegend(Helper.CalculationType.COMPONENT_GLARE).BandLegendColors;
            SunpathHourColors = glareCieLegend.Values.Where(x => x.Mode == 2).Select(x => Color.FromArgb(x.ExPrColor)).ToList();
            SunpathMonthColors = glareCieLegend.Values.Where(x => x.Mode == 1).Select(x => Color.FromArgb(x.ExPrColor)).ToArray();
            // The half-year layout gives seven boundaries and six bands, matching the six month
            // labels.
            InitSunpathMonths(true);

            ImageWidth = width;
            SunpathMonthImage = new ImageFilm(width, height);
            SunpathHourImage = new ImageFilm(width, height);
            SunpathVeilingImage = new ImageFilm(width, height);

            GlareDetailsByDate = new Dictionary<DateTime, GlareDetail>();
            GlareDetailsByPixels = new ConcurrentDictionary<int, GlareDetail>();
        }

        /// <summary>
        /// Builds 24 colours indexed by hour: black for hours 0–2 and 22–23, and nineteen colours
        /// for hours 3–21, the same range SaveGlareImages puts in its hour legend.
        /// </summary>
        private void InitializeSunpathHourColors()
        {
            SunpathHourColors = new List<Color>()
            {
                Color.Black, Color.Black, Color.Black,
            };
            SunpathHourColors.AddRange(new List<Color>()
            {
                Color.FromArgb(0, 0, 255), Color.FromArgb(0, 41, 165), Color.FromArgb(0, 127, 255),
                Color.FromArgb(0, 165, 165), Color.FromArgb(255, 0, 127), Color.FromArgb(165, 0, 82),
                Color.FromArgb(255, 0, 0), Color.FromArgb(255, 127, 0), Color.FromArgb(255, 191, 0),
                Color.FromArgb(255, 255, 0), Color.FromArgb(59, 82, 164), Color.FromArgb(0, 165, 82),
                Color.FromArgb(49, 106, 178), Color.FromArgb(169, 207, 56), Color.FromArgb(191, 0, 255),
                Color.FromArgb(0, 255, 127), Color.FromArgb(47, 76, 38), Color.FromArgb(255, 0, 255), Color.FromArgb(0, 255, 0)
            });
            SunpathHourColors.AddRange(new List<Color>()
            {
                Color.Black,
                Color.Black,
            });
        }
        /// <summary>
        /// All boundaries fall in Year, so December 21 is the end of this year, not the previous
        /// December. Both layouts start from it, and the half-year layout stops at June 22.
        /// </summary>
        private void InitSunpathMonths(bool halfYear)
        {
            if (halfYear)
            {
                SunpathPeaks = new DateTime[] {
                    new DateTime(Year, 12,21),
                    new DateTime(Year, 1,21),
                    new DateTime(Year, 2,21),
                    new DateTime(Year, 3,21),
                    new DateTime(Year, 4,21),
                    new DateTime(Year, 5,21),
                    new DateTime(Year, 6,22),
                };
            }
            else
            {
                SunpathPeaks = new DateTime[] {
                    new DateTime(Year, 12,21),
                    new DateTime(Year, 1,21),
                    new DateTime(Year, 2,21),
                    new DateTime(Year, 3,21),
                    new DateTime(Year, 4,21),
                    new DateTime(Year, 5,21),
                    new DateTime(Year, 6,22),
                    new DateTime(Year, 7,21),
                    new DateTime(Year, 8,21),
                    new DateTime(Year, 9,21),
                    new DateTime(Year, 10,21),
                    new DateTime(Year, 11,21),
                    new DateTime(Year, 12,21),
                };
            }

            // Six labels, one per month colour band, each pairing a first-half range with its
            // mirror range later in the year. SaveGlareImages indexes SunpathMonthColors by label
            // position, so at least six colours are needed.
            SunpathMonths = new List<string>() { "Dec21-Jan20\nNov20-Dec21", "Jan21-Feb20\nOct20-Nov21", "Feb21-Mar20\nSep20-Oct21",
                "Mar21-Apr20\nAug20-Sep21", "Apr21-May20\nJuly20-Aug21", "May21-Jun21\nJun21-July21"};
        }

        /// <summary>
        /// Records glare for one pixel. It turns raydir into azimuth and altitude and finds the
        /// matching local time, skipping the pixel if there is none or if the time filter rejects
        /// it. It estimates what share of the sun's solid angle the hit surface shows using 100
        /// cone samples, converts this to luminance weighted by the BRDF to get Egl, and derives
        /// veiling luminance from the angle to the camera's forward direction.
        /// </summary>
        public void GetGlareDetail(AccelarateIntersect scene, LightVector raydir, ISect firstIntersect, LightVector cameraForward, int pxlX, int pxlY, LightVector brdf)
        {
            // Solar Altitude and Azimuth
            var azimuth = Math.Atan2(raydir.Y, raydir.X);
            // Elevation of the direction above the XY plane, with Z as the vertical axis.
            var altitude = Math.Atan2(raydir.Z, Math.Sqrt(raydir.X * raydir.X + raydir.Y * raydir.Y));

            // Maps the atan2 angle into the azimuth convention of GetSunVector. Example: a
            // direction along +Y has atan2 π/2 and becomes π; one along +X has atan2 0 and becomes
            // 3π/2 − 2π = −π/2.
            azimuth = azimuth >= (Math.PI / 2) && azimuth <= Math.PI ? (3 * Math.PI / 2) - azimuth : (3 * Math.PI / 2) - azimuth - (2 * Math.PI);

            var localDateTime = sunLocation.GetLocalDatetime(azimuth, altitude);
            // DateTime.MinValue from the sun location means no time matches this direction, so
            // nothing is recorded for the pixel.
            if (localDateTime == DateTime.MinValue)
            {
                return;
            }

            if (singleDateTimeForFilter != DateTime.MinValue
                && (localDateTime.Month != singleDateTimeForFilter.Month || localDateTime.Day != singleDateTimeForFilter.Day ||
                localDateTime.Hour != singleDateTimeForFilter.Hour || localDateTime.Minute != singleDateTimeForFilter.Minute))
            {
                return;
            }

            // Glare Source area projected normal to the ray
            var solarSize = Helper.ToRadian(0.5) / 2;
            // Half of a 0.5 degree disc, so the cone half-angle is 0.25 degrees.
            var cosCutoff = Math.Cos(solarSize);

            // Solid angle of a cone, 2π(1 − cos half-angle); for 0.25 degrees this is about
            // 5.98e-5 sr.
            var a_source = 2 * Math.PI * (1 - cosCutoff);

            var subSampleCount = 10;
            var inGenericCount = 0;
            var totalSubSamples = subSampleCount * subSampleCount;
            // rays is fixed at 1, so only the distance test decides whether sampling runs.
            var rays = 1;

            // Despite its name, this holds the visible solid angle. It stays at the full a_source
            // when the first hit distance is infinite, and is reduced by the counted sample
            // fraction otherwise.
            var sunAltitude = a_source;
            if (rays != 0 && !double.IsInfinity(firstIntersect.Dist))
            {
                LightVector u, v;
                LightVector w = firstIntersect.Ray.Dir;
                // u and v are built perpendicular to w so cone samples can be placed around the
                // first hit ray's direction.
                LightVector.CreateAxis(w, out u, out v);

                for (var i = 0; i < subSampleCount; i++)
                {
                    for (var j = 0; j < subSampleCount; j++)
                    {
                        // Compute cone sample.
                        var randomI = (i + 0.5) / subSampleCount;
                        // A stratified 10 × 10 grid with each sample at its cell centre, so the
                        // result repeats exactly between runs. Example: i = 0 and j = 9 give 0.05
                        // and 0.95.
                        var randomJ = (j + 0.5) / subSampleCount;

                        // Linear in cos theta between 1 and cosCutoff, which spreads samples
                        // evenly over the cone's solid angle; randomJ near 1 places a sample near
                        // the rim.
                        var cosTheta = 1.0 - randomJ + randomJ * cosCutoff;
                        var sinTheta = Math.Sqrt(1.0 - cosTheta * cosTheta);
                        var phi = randomI * 2 * Math.PI;

                        var xs = Math.Cos(phi) * sinTheta;
                        var ys = Math.Sin(phi) * sinTheta;
                        var zs = cosTheta;

                        // Compute cone direction.
                        var sampleDir = u * xs + v * ys + w * zs;

                        // Samples start at the camera position, not at the first hit point.
                        var generalRay = new LightRay(scene.Camera.Position, sampleDir, 0);

                        var sampleIntersect = scene.Trace(generalRay, false, true, true, true, "-1");
                        if (!ISect.IsNull(sampleIntersect))
                        {
                            if (sampleIntersect.Material.CanCauseGlare())
                            {
                                // A sample counts only when it hits a glare-capable material whose
                                // normal compares equal to the first hit's normal.
                                if (sampleIntersect.Normal == firstIntersect.Normal)
                                {
                                    inGenericCount++;
                                }
                            }
                        }
                    }
                }
                // Example: 40 of 100 counted samples give 0.4 × a_source.
                sunAltitude = a_source * inGenericCount / totalSubSamples;
            }

            // Emission Source Surface
            var dotParam = Math.Abs(firstIntersect.Ray.Dir.Dot(cameraForward));

            // Glare angle in degrees from the line of sight: a dotParam of 1 gives 0, and 0.5
            // gives 60.
            var theta = Helper.ToDegree(Math.Acos(dotParam));

            // Solar radiance along raydir times the visible solid angle, converted to luminance
            // and then weighted by the view cosine.
            var L_source = Helper.ToLuminance(DrasaVan.BusinessLayer.DiagramType.SunLocation.GetSolarRadiance(raydir) * sunAltitude) * dotParam;

            var brdf_result = brdf * L_source;

            var Egl = Helper.ToScalarRadiation(brdf_result.X, brdf_result.Y, brdf_result.Z, false);

            // Grows with the age factor and falls with the square of the glare angle; the 1e-7
            // keeps θ = 0 from dividing by zero. Example: k = 10.625, Egl = 2 and θ = 5 give 21.25
            // / 25 = 0.85.
            var L_veil = (AgeFactorK * Egl) / (theta * theta + 0.0000001);

            var solardir = Helper.ToDegree(altitude);

            // Angle between the ray and the hit surface normal. When Thing is null, raydir is used
            // in place of a normal.
            var surfAngle = Helper.ToDegree(Math.Acos(Math.Abs(firstIntersect.Ray.Dir.Dot(firstIntersect.Thing == null ? raydir : firstIntersect.Normal))));

            // Example: with ImageWidth 800, pixel (10, 2) gets id 2 × 800 + 10 = 1610. This needs
            // ImageWidth from InitializeGlareResults.
            var pixId = (pxlY * ImageWidth) + pxlX;
            // Allocate result pixel flare Power(W/m2 / sr) and Flux (w/m2).
            var glReltPt1 = new GlareDetail(pxlX, pxlY, pixId, localDateTime, theta, Egl, L_veil, firstIntersect.Dist, surfAngle, solardir);
            GlareDetail item;
            // For an existing record this pass is merged in, and ProcessGlareResults later divides
            // the merged fields by the record's divisor.
            if (GlareDetailsByPixels.TryGetValue(pixId, out item))
            {
                item.AddIterationResult(glReltPt1);
            }
            else
            {
                GlareDetailsByPixels.TryAdd(pixId, glReltPt1);
            }
        }


        /// <summary>
        /// Turns the per-pixel store into the report list. It divides the fields, drops weak and
        /// optionally wide-angle glare, and can average per minute. It then picks time labels and
        /// paints three bitmaps cloned from finalImage. Direct-sun records (infinite distance) are
        /// returned only when both RenderGlareFromDirectSun and includeDirectGlareFromSunInReport
        /// are set.
        /// </summary>
        public List<GlareDetail> ProcessGlareResults(Bitmap finalImage, bool averageVeilingWithinMinute, bool includeDirectGlareFromSunInReport, bool ignoreGlareOutSide30Degrees)
        {
            var mergedGlareDetails = new List<GlareDetail>();
            var finalGlareDetails = new List<GlareDetail>();

            // The clones are made before the empty check, so SaveGlareImages still has base images
            // when no glare was found.
            SunpathVeilingBitmap = finalImage.Clone() as Bitmap;
            SunpathHourBitmap = finalImage.Clone() as Bitmap;
            SunpathMonthBitmap = finalImage.Clone() as Bitmap;

            if (GlareDetailsByPixels.HasNoElement())
            {
                return finalGlareDetails;
            }

            foreach (var item in GlareDetailsByPixels)
            {
                var glareResult = item.Value;

                // Division happens before any test, so the 0.1 cut-off and the 30 degree limit see
                // divided values.
                glareResult.Egl /= glareResult.divisor;
                glareResult.L_veil /= glareResult.divisor;
                glareResult.Theta /= glareResult.divisor;
                glareResult.ReflectionAngle /= glareResult.divisor;
                glareResult.SunAltitude /= glareResult.divisor;

                // Records below 0.1 veiling luminance are dropped in every mode.
                if (glareResult.L_veil < 0.1)
                {
                    continue;
                }

                // Without minute averaging, the 30 degree limit is applied per pixel here. With
                // averaging it is applied to each group's mean angle in AddToFinalGlareDetails
                // instead, so a wide pixel can survive inside a narrow group.
                if (!averageVeilingWithinMinute && ignoreGlareOutSide30Degrees && glareResult.Theta > 30)
                {
                    continue;
                }

                mergedGlareDetails.Add(glareResult);
            }

            var NoNeedToProcessSunGlare = !(RenderGlareFromDirectSun && includeDirectGlareFromSunInReport);

            if (averageVeilingWithinMinute)
            {
                mergedGlareDetails = mergedGlareDetails.OrderBy(g => g.Date.Month).ThenBy(g => g.Date.Day)
                                                        .ThenBy(g => g.Date.Hour).ThenBy(g => g.Date.Minute).ToList();

                // Groups by month, day, hour and minute, ignoring year and seconds; the sort above
                // sets the order in which groups are appended.
                foreach (var minuteGlaresGrp in mergedGlareDetails.GroupBy(g => new
                {
                    g.Date.Month,
                    g.Date.Day,
                    g.Date.Hour,
                    g.Date.Minute
                }).Select(g => g))
                {
                    var minuteGlares = minuteGlaresGrp.ToList();
                    if (!RenderGlareFromDirectSun)
                    {
                        AddToFinalGlareDetails(finalGlareDetails, minuteGlares, ignoreGlareOutSide30Degrees);
                    }
                    else
                    {
                        // Records for rays that hit nothing (infinite distance) are averaged apart
                        // from reflected ones, so the sun's own values do not blend into
                        // reflection values.
                        var sunGlares = minuteGlares.Where(gd => double.IsInfinity(gd.Distance)).ToList();
                        var otherGlares = minuteGlares.Where(gd => !double.IsInfinity(gd.Distance)).ToList();

                        AddToFinalGlareDetails(finalGlareDetails, sunGlares, ignoreGlareOutSide30Degrees);
                        AddToFinalGlareDetails(finalGlareDetails, otherGlares, ignoreGlareOutSide30Degrees);
                    }
                }
            }
            else
            {
                for (var i = 0; i < mergedGlareDetails.Count; i++)
                {
                    var gd = mergedGlareDetails[i];

                    finalGlareDetails.Add(gd);
                }
            }

            if (DisplayTimeText)
            {
                foreach (var minuteGlares in finalGlareDetails)
                {
                    // Keeps minutes 0 and 1, plus multiples of DisplayTimeInterval when it is
                    // positive; the && keeps a zero interval away from the modulo.
                    if (minuteGlares.Date.Minute <= 1 || (DisplayTimeInterval > 0 && minuteGlares.Date.Minute % DisplayTimeInterval == 0))
                    {
                        // Dates from June 22 up to December 21 get no label; this relies on
                        // SunpathPeaks from InitSunpathMonths.
                        if (minuteGlares.Date >= SunpathPeaks[6] && minuteGlares.Date < SunpathPeaks[0])
                        {
                            continue;
                        }
                        else if (minuteGlares.Date.Minute == 1)
                        {
                            // Minute 1 passes the test above but is dropped here, so it is never
                            // labelled.
                            continue;
                        }

                        // A later record with the same DateTime overwrites an earlier one, giving
                        // one label per time.
                        GlareDetailsByDate[minuteGlares.Date] = minuteGlares;
                    }
                }
            }

            // Images are painted from the full list, direct-sun records included, even when the
            // returned list leaves them out.
            ProcessGlareImages(finalGlareDetails);

            return NoNeedToProcessSunGlare ? finalGlareDetails.Where(gd => !double.IsInfinity(gd.Distance)).ToList() : finalGlareDetails;
        }

        /// <summary>
        /// Averages Theta and Egl across one minute's group and writes them into every record, with
        /// L_veil recomputed from those means. Example: angles 4 and 6 with Egl 1 and 3 at k = 10
        /// give θ 5, Egl 2 and L_veil 20 / 25 = 0.8, whereas the mean of the per-pixel values 0.625
        /// and 0.833 would be 0.729. Only the first record gets pixels set to the group size.
        /// </summary>
        private void AddToFinalGlareDetails(List<GlareDetail> finalGlareDetails, List<GlareDetail> minuteGlares, bool ignoreGlareOutSide30Degrees)
        {
            if (minuteGlares.HasNoElement())
            {
                return;
            }

            var minuteTheta = minuteGlares.Average(gd => gd.Theta);
            // The whole group is dropped when its mean angle exceeds 30 degrees and the flag is
            // set.
            if (ignoreGlareOutSide30Degrees && minuteTheta > 30)
            {
                return;
            }

            var minuteEgl = minuteGlares.Average(gd => gd.Egl);
            var minuteLveil = (AgeFactorK * minuteEgl) / (minuteTheta * minuteTheta + 0.0000001);

            for (var i = 0; i < minuteGlares.Count; i++)
            {
                var glareDetail = minuteGlares[i];
                glareDetail.Egl = minuteEgl;
                glareDetail.Theta = minuteTheta;
                glareDetail.L_veil = minuteLveil;

                if (i == 0)
                {
                    glareDetail.pixels = minuteGlares.Count;
                }

                finalGlareDetails.Add(glareDetail);
            }
        }

        /// <summary>
        /// Paints each record's pixel in three bitmaps: the month band colour, the hour colour, and
        /// the veiling colour interpolated from the legend. The bitmaps must already exist, and PX
        /// and PY must lie inside them, since SetPixel throws otherwise. A later record at the same
        /// pixel overwrites an earlier one.
        /// </summary>
        public void ProcessGlareImages(List<GlareDetail> glareDetails)
        {
            if (glareDetails.HasNoElement())
            {
                return;
            }

            foreach (var glareDetail in glareDetails)
            {
                var PX = glareDetail.PX;
                var PY = glareDetail.PY;

                var monthColor = GetSunpathMonthColor(glareDetail.Date);
                SunpathMonthBitmap.SetPixel(PX, PY, monthColor);

                var hourColor = GetSunpathHourColor(glareDetail.Date);
                SunpathHourBitmap.SetPixel(PX, PY, hourColor);

                var lveilColor = LegendSettings.InterpolateColor(GlareCieLegendInfo.LegendResults, legendMode, glareDetail.L_veil);
                SunpathVeilingBitmap.SetPixel(PX, PY, lveilColor);
            }
        }

        /// <summary>
        /// Writes the hour, veiling and month images as PNG into Folder with the suffixes -Hour,
        /// -Lveil and -Month. Each image gets a legend strip when AddHeader is set and then has the
        /// axis bitmap merged over it. The month image has its time labels drawn first, and each
        /// bitmap field is replaced by its composed version.
        /// </summary>
        public void SaveGlareImages(Dictionary<int, GlareDetail> glareDetailsByPixels, Bitmap axis, ImageDetails imageDetails, ImageHelper imageHelper)
        {
            if (SunpathHourBitmap != null)
            {
                var colorKeyHour = new LegendColor(LegendSettings.Instance.LegendKeyTextColor, VerticalAlignStyle.Center);
                var hourColors = SunpathHourColors;
                // The hour legend covers hours 3 to 21, so SunpathHourColors needs at least 22
                // entries.
                for (int i = 3; i <= 21; i++)
                {
                    colorKeyHour.AddEntry(i.ToString(), hourColors[i].ToArgb());
                }

                // The file name keeps imageDetails.Extension while the data is always encoded as
                // PNG.
                var hourPath = Path.Combine(imageDetails.Folder, $"{imageDetails.Name}-Hour{imageDetails.Extension}") ?? "";

                if (imageDetails.AddHeader)
                {
                    var legendHour = imageHelper.DrawHorizontalLegend(colorKeyHour, "", "", imageHelper.Width, imageHelper.HeaderSize.Height, 10, 10);
                    SunpathHourBitmap = ImageHelper.Combine(new List<Bitmap> { SunpathHourBitmap, legendHour });
                }

                if (axis != null)
                {
                    // Each merge receives its own fresh clone of axis rather than axis itself.
                    SunpathHourBitmap = imageHelper.Merge(new List<Bitmap>() { SunpathHourBitmap, (axis.Clone() as Bitmap) });
                }

                SunpathHourBitmap.Save(hourPath, ImageFormat.Png);
            }

            if (SunpathVeilingBitmap != null)
            {
                var lveilpath = Path.Combine(imageDetails.Folder, $"{imageDetails.Name}-Lveil{imageDetails.Extension}") ?? "";
                if (imageDetails.AddHeader && GlareCieLegendInfo != null)
                {
                    LegendColor colorKeyVeiling;
                    // The check reads the global legend mode, not the legendMode field. Gradient
                    // mode builds the key from the source colours of the current colour mode;
                    // other modes use the legend's colours for legendMode.
                    if (LegendSettings.Instance.LegendMode == Helper.LegendMode.Gradient)
                    {
                        var gradientColorSource = LegendSettings.Instance.GradientSourceColorsByColorMode[LegendSettings.Instance.GradientColorMode];

                        colorKeyVeiling = GlareCieLegendInfo.GetGradientSourceLegendColor("", "", LegendSettings.Instance.LegendKeyTextColor, gradientColorSource);
                    }
                    else
                    {
                        colorKeyVeiling = GlareCieLegendInfo.GetLegendColor("", "", LegendSettings.Instance.LegendKeyTextColor, legendMode);
                    }


                    var legendVeiling = imageHelper.DrawHorizontalLegend(colorKeyVeiling, "", "Veiling Luminance (cd/m2)", imageHelper.Width, imageHelper.HeaderSize.Height, 10, 10);
                    SunpathVeilingBitmap = ImageHelper.Combine(new List<Bitmap> { SunpathVeilingBitmap, legendVeiling });
                }

                if (axis != null)
                {
                    SunpathVeilingBitmap = imageHelper.Merge(new List<Bitmap>() { SunpathVeilingBitmap, (axis.Clone() as Bitmap) });
                }

                SunpathVeilingBitmap.Save(lveilpath, ImageFormat.Png);
            }

            // Labels are drawn before the header strip and axis are attached, so their positions
            // still match the glare pixels.
            SunpathMonthBitmap = DrawSunpathHoursTextOnMonthImage(SunpathMonthBitmap, glareDetailsByPixels, imageDetails.TextFormat);
            if (SunpathMonthBitmap != null)
            {
                var monthpath = Path.Combine(imageDetails.Folder, $"{imageDetails.Name}-Month{imageDetails.Extension}") ?? "";
                if (imageDetails.AddHeader)
                {
                    var colorKeyMonth = new LegendColor(LegendSettings.Instance.LegendKeyTextColor, VerticalAlignStyle.Center);
                    var monthText = SunpathMonths;
                    var monthColors = SunpathMonthColors;
                    // One colour per label, so SunpathMonthColors must hold as many entries as
                    // SunpathMonths.
                    for (int i = 0; i < monthText.Count; i++)
                    {
                        colorKeyMonth.AddEntry(monthText[i], monthColors[i].ToArgb());
                    }
                    var legendMonth = imageHelper.DrawHorizontalLegend(colorKeyMonth, "", "", imageHelper.Width, imageHelper.HeaderSize.Height, 10, 10);
                    SunpathMonthBitmap = ImageHelper.Combine(new List<Bitmap> { SunpathMonthBitmap, legendMonth });
                }

                if (axis != null)
                {
                    SunpathMonthBitmap = imageHelper.Merge(new List<Bitmap>() { SunpathMonthBitmap, (axis.Clone() as Bitmap) });
                }

                SunpathMonthBitmap.Save(monthpath, ImageFormat.Png);
            }
        }

        /// <summary>
        /// Finds the band holding a time by comparing full DateTime values with SunpathPeaks, so
        /// the year matters. Example: March 5 10:00 in Year lies between February 21 and March 21,
        /// giving colour 2.
        /// </summary>
        public Color GetSunpathMonthColor(DateTime time)
        {
            var monthColors = SunpathMonthColors;
            var monthPeaks = SunpathPeaks;

            if (monthPeaks.Length == 7)
            {
                // The first band wraps the year end: from December 21 onward, or before January
                // 21.
                if (time >= monthPeaks[0] || time < monthPeaks[1])
                {
                    return monthColors[0];
                }
                if (time >= monthPeaks[1] && time < monthPeaks[2])
                {
                    return monthColors[1];
                }
                if (time >= monthPeaks[2] && time < monthPeaks[3])
                {
                    return monthColors[2];
                }
                if (time >= monthPeaks[3] && time < monthPeaks[4])
                {
                    return monthColors[3];
                }
                if (time >= monthPeaks[4] && time < monthPeaks[5])
                {
                    return monthColors[4];
                }
                if (time >= monthPeaks[5] && time < monthPeaks[6])
                {
                    return monthColors[5];
                }
            }
            else
            {
                // The full-year layout pairs each first-half band with its mirror in the second
                // half; for example, January 21–February 21 and October 21–November 21 share
                // colour 1.
                if ((time >= monthPeaks[0] && time < monthPeaks[1]) || (time >= monthPeaks[11] && time < monthPeaks[12]))
                {
                    return monthColors[0];
                }
                if ((time >= monthPeaks[1] && time < monthPeaks[2]) || (time >= monthPeaks[10] && time < monthPeaks[11]))
                {
                    return monthColors[1];
                }
                if ((time >= monthPeaks[2] && time < monthPeaks[3]) || (time >= monthPeaks[9] && time < monthPeaks[10]))
                {
                    return monthColors[2];
                }
                if ((time >= monthPeaks[3] && time < monthPeaks[4]) || (time >= monthPeaks[8] && time < monthPeaks[9]))
                {
                    return monthColors[3];
                }
                if ((time >= monthPeaks[4] && time < monthPeaks[5]) || (time >= monthPeaks[7] && time < monthPeaks[8]))
                {
                    return monthColors[4];
                }
                // Band 5 joins May 21–June 22 and June 22–July 21 into one colour.
                if ((time >= monthPeaks[5] && time < monthPeaks[6]) || (time >= monthPeaks[6] && time < monthPeaks[7]))
                {
                    return monthColors[5];
                }
            }

            // Reached for times no band covers, such as June 22 to December 21 in the half-year
            // layout.
            return Color.Black;
        }

        /// <summary>
        /// The hour of day indexes the colour list directly. Hour is never negative, so only the
        /// list length can push a time to black.
        /// </summary>
        public Color GetSunpathHourColor(DateTime time)
        {
            var hourColors = SunpathHourColors;
            var hourMonth = time.Hour;

            if (hourMonth < 0 || hourMonth > hourColors.Count - 1)
            {
                return Color.Black;
            }

            return hourColors[hourMonth];
        }

        /// <summary>
        /// Draws time labels for GlareDetailsByDate at each record's pixel, outlined in white and
        /// filled black. For images at least 1000 or 1500 px wide, frmt's font size is set to 16 or
        /// 24, and that change stays on the caller's object. Returns the same bitmap drawn on, or
        /// null for a null input.
        /// </summary>
        public Bitmap DrawSunpathHoursTextOnMonthImage(Bitmap monthImage, Dictionary<int, GlareDetail> glareDetailsByPixels, TextFormats frmt)
        {
            if (monthImage == null)
            {
                return null;
            }

            if (monthImage.Width >= 1500)
            {
                frmt.FontSize = 24;
            }
            else if (monthImage.Width >= 1000)
            {
                frmt.FontSize = 16;
            }
            using (Graphics gh = Graphics.FromImage(monthImage))
            {
                if (!DisplayTimeText || GlareDetailsByDate.HasNoElement())
                {
                    return monthImage;
                }

                // Sorted by hour (then minute when an interval is set), then month and day, so
                // entries for the same clock time sit together and each run yields one label.
                var datetimeGlareArr = DisplayTimeInterval == 0 ? GlareDetailsByDate.OrderBy(dt => dt.Key.Hour).ThenBy(d2 => d2.Key.Month).ThenBy(d3 => d3.Key.Day).
                                                                    ToDictionary(pair => pair.Key, pair => pair.Value) :
                                                                    GlareDetailsByDate.OrderBy(dt => dt.Key.Hour).ThenBy(d2 => d2.Key.Minute).ThenBy(d2 => d2.Key.Month).
                                                                    ThenBy(d3 => d3.Key.Day).
                                                                    ToDictionary(pair => pair.Key, pair => pair.Value);


                var fontStyle = frmt.Bold ? FontStyle.Bold : FontStyle.Regular;

                SolidBrush solidBrush = new SolidBrush(Color.FromArgb(frmt.ColorCode));
                GraphicsPath gp = new GraphicsPath();
                // A white pen half the font size wide draws the outline halo behind the black
                // fill.
                Pen p = new Pen(Color.White, frmt.FontSize / 2);
                p.LineJoin = LineJoin.Round;
                StringFormat af = new StringFormat();
                SolidBrush br = new SolidBrush(Color.Black);


                var lastHour = -1;
                var lastMin = -1;
                var ct = datetimeGlareArr.Count();
                var vprev = new LightVector(double.MinValue, double.MinValue, 0);
                LightVector v1, v2;
                Font font = new Font(frmt.FontName, frmt.FontSize, FontStyle.Regular);
                // Measured from the TimeFormat pattern text itself rather than a formatted time,
                // and truncated to whole pixels.
                float textHeight = (int)gh.MeasureString(frmt.TimeFormat, font).Height;
                float textWidth = (int)gh.MeasureString(frmt.TimeFormat, font).Width;

                var imageWidth = monthImage.Width - 1;
                var imageHeight = monthImage.Height - 1;
                for (var g = 0; g < ct; g++)
                {
                    var dtPair = datetimeGlareArr.ElementAt(g);

                    var hour = dtPair.Key.Hour;
                    var minute = dtPair.Key.Minute;
                    // Further entries with the same hour and minute are skipped, except the final
                    // entry in the list, which still goes through the checks below.
                    if (hour == lastHour && minute == lastMin && g != ct - 1)
                    {
                        continue;
                    }
                    if (g != 0)
                    {
                        var prevPair = datetimeGlareArr.ElementAt(g - 1);
                        // The final entry is skipped entirely when it shares hour and minute with
                        // its predecessor.
                        if (g == ct - 1)
                        {
                            if (prevPair.Key.Hour == hour)
                            {
                                if (prevPair.Key.Minute == minute)
                                {
                                    continue;
                                }
                            }
                        }

                        // A box one text width and height around the last drawn label, clamped to
                        // the image. The previous record's label is added only when its pixel is
                        // not strictly inside the box, so a run ending far from where it started
                        // gets a second label.
                        v1 = new LightVector(vprev.X + textWidth, vprev.Y - textHeight, 0);
                        v1.X = Helper.Clamp<double>(v1.X, 0, imageWidth);
                        v1.Y = Helper.Clamp<double>(v1.Y, 0, imageHeight);
                        v2 = new LightVector(vprev.X - textWidth, vprev.Y + textHeight, 0);
                        v2.X = Helper.Clamp<double>(v2.X, 0, imageWidth);
                        v2.Y = Helper.Clamp<double>(v2.Y, 0, imageHeight);

                        var glareForTextVeiling = prevPair.Value;
                        if (!(v2.X < glareForTextVeiling.PX && glareForTextVeiling.PX < v1.X && v1.Y < glareForTextVeiling.PY && glareForTextVeiling.PY < v2.Y))
                        {
                            using (var prevFontFamily = new FontFamily(frmt.FontName))
                            {
                                // Points are converted to pixels with DpiY / 72; at 96 dpi a 16 pt
                                // label is about 21.3 px.
                                gp.AddString(prevPair.Key.ToString(frmt.TimeFormat), prevFontFamily, (int)fontStyle,
                                    gh.DpiY * frmt.FontSize / 72, new Point(glareForTextVeiling.PX, glareForTextVeiling.PY), af);
                            }
                            gh.SmoothingMode = SmoothingMode.HighQuality;
                            // gp is never reset, so each DrawPath and FillPath pass redraws every
                            // label added so far.
                            gh.DrawPath(p, gp);
                            gh.FillPath(br, gp);
                        }
                    }

                    using (var fontFamily = new FontFamily(frmt.FontName))
                    {
                        gp.AddString(dtPair.Key.ToString(frmt.TimeFormat), fontFamily, (int)fontStyle,
                            gh.DpiY * frmt.FontSize / 72, new Point(dtPair.Value.PX, dtPair.Value.PY), af);
                    }
                    gh.SmoothingMode = SmoothingMode.HighQuality;
                    gh.DrawPath(p, gp);
                    gh.FillPath(br, gp);

                    // Remembers the position and time of the label just drawn for the run and
                    // overlap tests.
                    vprev = new LightVector(dtPair.Value.PX, dtPair.Value.PY, 0);
                    lastHour = hour;
                    lastMin = minute;
                }
                gp.Dispose();
                solidBrush.Dispose();
                p.Dispose();
                br.Dispose();
                font.Dispose();
            }

            return monthImage;
        }

        /// <summary>
        /// Renders an annual chart with one 4 px column per day and one row per minute (60 px per
        /// hour), hour 0 at the bottom. A cell with a record gets the veiling colour (isLVeil) or
        /// its month band colour. Without a record it turns gray when the sun is below the horizon
        /// and otherwise stays white. Keys are "month-day-hour-minute" without zero padding. The
        /// year comes from the first record, while the sun table is for Year.
        /// </summary>
        public void CreateGlareLegend(Dictionary<string, GlareDetail> glareDetailByDate, string filepath, bool isLVeil)
        {
            if (glareDetailByDate.HasNoElement())
            {
                return;
            }

            var year = glareDetailByDate.FirstOrDefault().Value.Date.Year;

            var padding = 2;
            int tw = 20;

            int dw = padding * 2;
            var th = tw * 3;
            var hmax = 20;
            int s = 1;

            var maxDays = 365;
            var maxHours = 24;

            var fromAxis = 40;
            var toAxis = 5;
            var topPadding = 3 * tw;
            var bottomPadding = 3 * tw;
            // Example: width is 90 + 365 × 4 = 1550, and height is 60 + 1440 + 60 = 1560, or 1600
            // with the veiling legend.
            int width = ((fromAxis + toAxis) * padding) + (maxDays * dw);
            var axis = fromAxis * 2;
            var axisTo = width - toAxis * padding;

            if (isLVeil)
            {
                bottomPadding += 2 * tw;
            }

            int height = bottomPadding + (maxHours * th) + topPadding;
            Color bgColor = Color.White;
            ImageHelper imgHelper = new ImageHelper(width, height);
            var imageData = new int[width * height];
            imgHelper.ClearData(imageData, bgColor);

            var yearStart = new DateTime(year, 1, 1);

            for (var d = 0; d < maxDays; d++)
            {
                var idx = fromAxis * padding + d * dw;
                var dateTime = yearStart.AddDays(d);
                for (var h = 0; h < maxHours; h++)
                {
                    var hour = h;
                    // Example: hour 0 gives sty 1500, so minute 30 lands at y 1470; hour 23 minute
                    // 59 lands at y 61.
                    var sty = topPadding + (24 - h) * th;
                    for (var m = 0; m < 60; m++)
                    {
                        GlareDetail minuteGlares;
                        if (glareDetailByDate.TryGetValue($"{dateTime.Month}-{dateTime.Day}-{hour}-{m}", out minuteGlares))
                        {
                            var y = sty - (m / s);
                            for (var n = idx; n < idx + dw; n++)
                            {
                                if (isLVeil)
                                {
                                    imageData[y * width + n] = LegendSettings.InterpolateColor(GlareCieLegendInfo.LegendResults, legendMode, minuteGlares.L_veil).ToArgb();
                                }
                                else
                                {
                                    imageData[y * width + n] = GetSunpathMonthColor(minuteGlares.Date).ToArgb();
                                }
                            }
                        }
                        else
                        {
                            var dayMinutes = (d + 1) * 24 * 60;
                            var hourMinutes = hour * 60;
                            // Same minute index scheme as the sun table, using d + 1 because d
                            // counts from 0; only the first 365 days are drawn.
                            var minuteIndex = dayMinutes + hourMinutes + m;
                            var sunVector = SunPositionsByDayOfYear[d + 1][minuteIndex].SunVector;
                            // Z is the vertical component, as in GetGlareDetail's altitude, so
                            // negative Z means the sun is below the horizon.
                            if (sunVector.Z < 0)
                            {
                                var y = sty - (m / s);
                                for (var n = idx; n < idx + dw; n++)
                                {
                                    imageData[y * width + n] = Color.Gray.ToArgb();
                                }
                            }
                        }
                    }
                }
            }

            // Vertical axis: three black columns just left of x = 80.
            for (var h = topPadding; h < height - bottomPadding; h++)
            {
                for (var d = axis - 3; d < axis; d++)
                {
                    imageData[h * width + d] = Color.Black.ToArgb();
                }
            }

            // A light gray line at the first day of each month.
            for (var mnth = 0; mnth < 12; mnth++)
            {
                var monthDt = new DateTime(year, mnth + 1, 1);
                var idx = fromAxis * padding + (monthDt.DayOfYear - 1) * dw;
                for (var h = topPadding; h < height - bottomPadding; h++)
                {
                    imageData[h * width + idx] = Color.LightGray.ToArgb();
                }
            }

            // Light gray lines at each hour boundary, from hour 0 (y = 1500) up to hour 24 (y =
            // 60). Hour 0 is then overdrawn with a 3 px black band as the horizontal axis.
            for (var hr = 0; hr <= maxHours; hr++)
            {
                var hr_ = topPadding + (24 - hr) * th;
                for (var d = axis; d < axisTo; d++)
                {
                    imageData[hr_ * width + d] = Color.LightGray.ToArgb();
                }

                if (hr == 0)
                {
                    for (var h = hr_; h < hr_ + 3; h++)
                    {
                        for (var d = axis - 3; d < axisTo; d++)
                        {
                            imageData[h * width + d] = Color.Black.ToArgb();
                        }
                    }
                }
            }

            Bitmap imageBitmap = imgHelper.CreateImage(imageData);

            int hoursTextPadding = padding / 2;

            Graphics g = Graphics.FromImage(imageBitmap);
            g.TextRenderingHint = TextRenderingHint.AntiAlias;
            Font font = new Font("Arial", 15, FontStyle.Bold);
            var yearText = isLVeil ? "Annual Veiling Luminance" : "Annual Potential Glare Occurrence";

            g.DrawString(yearText, font, Brushes.Black, new PointF(640, 20));


            // Font sizes are scaled by 96 / DpiX so labels keep the same pixel size on higher-DPI
            // graphics.
            float dpi = 96f / g.DpiX;
            float monthFontSize = 14f * dpi;
            float hourFontSize = 12f * dpi;
            var topMonthText = 15;

            var monthTextsy = topPadding + maxHours * th + topMonthText;
            Font monthFont = new Font("Arial", monthFontSize, FontStyle.Bold);


            for (var mnth = 0; mnth < 12; mnth++)
            {

                var monthDt = new DateTime(year, mnth + 1, 1);
                var idx = fromAxis * padding + (monthDt.DayOfYear - 1) * dw + hoursTextPadding + 10;

                g.DrawString(monthDt.ToString("MMM"), monthFont, Brushes.Black, new PointF(idx, monthTextsy));
            }

            Font hourFont = new Font("Arial", hourFontSize, FontStyle.Regular);

            for (var hr = 0; hr <= maxHours; hr++)
            {
                var hr_ = topPadding + (24 - hr) * th - 5;
                // Twelve-hour labels: hours above 12 lose 12, giving 0–12 then 1–12, with AM
                // beside hour 1 and PM beside hour 13.
                var timeText = hr > 12 ? $"{hr - 12}" : $"{hr}";

                g.DrawString(timeText, hourFont, Brushes.Black, new PointF(padding * 15, hr_));
                if (hr == 13)
                {
                    g.DrawString("PM", hourFont, Brushes.Black, new PointF(padding * 2, hr_ - tw));
                }
                if (hr == 1)
                {
                    g.DrawString("AM", hourFont, Brushes.Black, new PointF(padding * 2, hr_ - tw));
                }
            }

            if (isLVeil)
            {
                var valueFont = new Font("Arial", 12, FontStyle.Regular);
                // Legend boxes are 80 × 40 px and placed every 100 px from x = 120, in a row 55 px
                // above the bottom edge; the caption follows the last box.
                var rectWidth = 20 * dw;
                var lbWidth = 2 * tw;
                var gradientY = height - (3 * tw) + 5;
                var gradientX = hmax;
                var hl = 5;
                LegendColor colorKeyVeiling;
                if (LegendSettings.Instance.LegendMode == Helper.LegendMode.Gradient)
                {
                    var gradientColorSource = LegendSettings.Instance.GradientSourceColorsByColorMode[LegendSettings.Instance.GradientColorMode];

                    colorKeyVeiling = GlareCieLegendInfo.GetGradientSourceLegendColor("", "", LegendSettings.Instance.LegendKeyTextColor, gradientColorSource);
                }
                else
                {
                    colorKeyVeiling = GlareCieLegendInfo.GetLegendColor("", "", LegendSettings.Instance.LegendKeyTextColor, legendMode);
                }


                for (var i = 0; i < colorKeyVeiling.Entries.Count; i++)
                {
                    var sc = new SolidBrush(colorKeyVeiling.Entries[i].Color);
                    gradientX += rectWidth + 20;
                    var radius = hl;
                    var rect = new Rectangle(gradientX, gradientY, rectWidth, lbWidth);
                    g.FillRoundedRectangle(sc, rect, radius);
                    sc.Dispose();

                    var text = colorKeyVeiling.Entries[i].Key;
                    g.DrawString(text, valueFont, Brushes.Black, new PointF(gradientX + hl, gradientY + lbWidth / 2 - hl));
                }
                g.DrawString($"Veiling Luminance(cd/m2)", valueFont, Brushes.Black, new PointF(gradientX + hl + rectWidth + 25, gradientY + lbWidth / 2 - hl));
                valueFont.Dispose();
            }

            imageBitmap.Save(filepath);
            imageBitmap.Dispose();

            font.Dispose();
            monthFont.Dispose();
            hourFont.Dispose();
            g.Dispose();
        }

        /// <summary>
        /// Chooses between two hourly sunlight probability tables held by the sun location.
        /// </summary>
        public double[,] GetHourlySunlightWeights(bool useTALDETECGlareWeights)
        {
            return useTALDETECGlareWeights ? sunLocation.SunlightAvgHourlyProbability_TALDETEC_London : sunLocation.SunlightAvgHourlyProbability;
        }

        /// <summary>
        /// Mirrors a date around June 21 while keeping the clock time: the result day is June 21's
        /// day × 2 − d + 1, which is 345 − d in a non-leap year. Examples: January 1 becomes
        /// December 10, and October 27 (day 300) becomes February 14.
        /// </summary>
        public static DateTime GetAlternativeDateTime(DateTime dateTime)
        {
            var summerDt = new DateTime(dateTime.Year, 6, 21, dateTime.Hour, dateTime.Minute, 0);
            var workDt = summerDt.AddDays(summerDt.DayOfYear - dateTime.DayOfYear + 1);

            // Days 345 and later map into the previous December and are moved into the same year:
            // December 11 becomes December 31, and December 31 becomes December 11.
            if (workDt.Year != dateTime.Year)
            {
                workDt = new DateTime(dateTime.Year, workDt.Month, workDt.Day, workDt.Hour, workDt.Minute, 0);
            }

            return workDt;
        }

        /// <summary>
        /// Grows with the fourth power of age over 70: age 0 gives 10, age 35 gives 10 × (1 +
        /// 0.0625) = 10.625, and age 70 gives 20.
        /// </summary>
        public static double GetAgeFactorK(int driverAge)
        {
            return 10 * (1 + Math.Pow((double)driverAge / 70, 4));
        }
    }
}

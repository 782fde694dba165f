/*
 * Holds radiance values for the 145 Tregenza sky patches: bands of 30, 30, 24, 24, 18, 12 and 6
 * patches, plus one zenith patch. It answers luminance queries by mapping a direction to its
 * patch. GenerateCumulativeSky runs the GenCumulativeSky program on an EPW weather file and parses
 * the .cal file it writes. That fills the patch array both CalcLuminance overloads read, so it
 * must run before any lookup. WriteSkypatches goes the other way, writing one hour of a patch
 * matrix as a .cal expression with the same band layout.
 */
using BridaNex;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace DrasaVan.BusinessLayer.DiagramType
{
    /// <summary>
    /// A sky distribution backed by a patch table rather than a formula; the contour-based sky
    /// component and illuminance methods throw NotSupportedException.
    /// </summary>
    internal class TregenzaSky : SkyIlluminance
    {
        #region Fields

        /// <summary>
        /// Sky patches Radiance for a specific hour of the year
        /// </summary>
        LightVector[] TregSkyPatchesRadiance;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Starts as a zero-sized diagram; the patch table stays null until GenerateCumulativeSky
        /// fills it.
        /// </summary>
        public TregenzaSky()
            : base(0, 0)
        { }

        #endregion Constructors

        #region Methods

        public override double CalcSkyComponent(double planAngLeft, double planAngRight, double elevAngHigh, double elevAngLow)
        {
            throw new NotSupportedException();
        }

        public override double CalcIlluminance(double elevLow, double elevHight, double planLeft, double planRight)
        {
            throw new NotSupportedException();
        }

        public override double CalcLuminance(double ha, double va)
        {
            // A ray from the origin turns the two angles into the direction GetPatchNo needs; only
            // the Y component of the patch radiance is returned.
            LightRay ray = LightRay.CreateRay(LightVector.Zero, ha, va);
            int patchNo = GetPatchNo(ray.Dir);
            return TregSkyPatchesRadiance[patchNo].Y;
        }

        /// <summary>
        /// Get Sky Element's light
        /// </summary>
        /// <param name="skyelement"></param>
        /// <returns></returns>
        public override LightVector CalcLuminance(LightVector skyelement)
        {
            // GetPatchNo never returns less than 1, so slot 0, which GenerateCumulativeSky leaves
            // empty, is never read.
            int patchNo = GetPatchNo(skyelement);
            return TregSkyPatchesRadiance[patchNo];
        }

        /// <summary>
        /// CIE Backer et al variant
        /// Source: Tregenza, P. R.LInght: Design & Application, November 1987
        /// </summary>
        /// <param name="dir"></param>
        /// <returns>Patches Index from 0 to 143</returns>
        public int GetPatchNo(LightVector dir)
        {
            // Clamping at 1 keeps Asin from returning NaN when a straight-up vector is slightly
            // longer than unit length.
            double ele = dir.Z >= 1.0 ? 90.0 : (Math.Asin(dir.Z) * 180 / Math.PI);
            // Atan2(X, Y) measures azimuth from +Y toward +X; negative results are shifted by 2π,
            // so azi ends in [0, 360) degrees.
            double azi = Math.Atan2(dir.X, dir.Y);
            if (azi < 0)
                azi = azi + 2 * Math.PI;
            azi = azi * 180 / Math.PI;
            // Each entry is the 1-based index of a band's first patch plus the azimuth offset
            // within the band; consecutive starts differ by the band sizes, and 145 is the zenith
            // patch.
            int[] tindex =
            {
                1 + tazi(12.0,azi),
                31 + tazi(12.0,azi),
                61 + tazi(15.0,azi),
                85 + tazi(15.0,azi),
                109 + tazi(20.0,azi),
                127 + tazi(30.0,azi),
                139 + tazi(60.0,azi),
                145,
            };

            // Bands are 12 degrees high. An elevation of 35 gives itot 2, so the patch is 61 +
            // tazi(15, azi); 90 gives itot 7, patch 145. A direction below the horizon gives a
            // negative itot and an IndexOutOfRangeException.
            int itot = (int)Math.Floor(ele / 12.0);
            return tindex[itot];
        }

        private int tazi(double inc, double azi)
        {
            // Patches are centred on multiples of inc, so the last half-width before 360 belongs
            // to patch 0 again. With inc 12, azi 355 is past 353.9999 and returns 0, where the
            // formula below would give 30, one past the band.
            double minTazi = 359.9999 - 0.5 * inc;
            if ((minTazi - azi) <= 0)
                return 0;
            // With inc 12, azi 5 gives floor(11/12) = 0 and azi 7 gives floor(13/12) = 1.
            return (int)Math.Floor((azi + 0.5 * inc) / inc);
        }

        /// <summary>
        /// Generates the Tregenza cumulative sky patches radiance from the given epw weather file
        /// </summary>
        /// <param name="assetsDir"></param>
        /// <param name="epwfilepath"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public override LightVector[] GenerateCumulativeSky(string assetsDir, string epwfilepath, DateTime startDate, DateTime endDate)
        {
            if (string.IsNullOrWhiteSpace(epwfilepath))
                throw new FileNotFoundException("epw file does not exist.");

            if (!File.Exists(epwfilepath))
                throw new FileNotFoundException("epw file does not exist.");

            EpwImporter epwImporter = new EpwImporter();
            WeatherData weatherData = epwImporter.GetSiteInfo(epwfilepath);

            int skysubdiv = 1;

            Console.WriteLine("Generating Tregenza cumulative sky using GenCumulativeSky program..");
            // This is the program path, inserted as {11} at the start of the command; the
            // program's output is redirected into calFilePath.
            string output = Path.Combine(Helper.GetTempFolder(), "GenCumulativeSky");

            string calFilePath = Path.Combine(assetsDir, "Skys", "solarCumulativeSky.cal");
            // -m receives Timezone * 15, the zone's standard meridian in degrees. The time window
            // uses only the hours of startDate and endDate, and the date window only their month
            // and day.
            Helper.RunCommands(string.Format(CultureInfo.InvariantCulture, "\"{11}\" +s1 -a {0} -o {1} -m {2} -p -E -time {3} {4} -date {5} {6} {7} {8} \"{9}\" > \"{10}\""
                , weatherData.LocationInfo.Latitude, weatherData.LocationInfo.Longitude, weatherData.LocationInfo.Timezone * 15,
                startDate.Hour, endDate.Hour, startDate.Month, startDate.Day, endDate.Month, endDate.Day, epwfilepath, calFilePath, output
                )
                , Helper.GetConfigGlobalSettingsFolder(), true, true, null, false);

            //check cal is created.
            if (!File.Exists(calFilePath))
                throw new FileNotFoundException(calFilePath + "is not created by the GenCumulativeSky program.");

            string line;    //line read

            int index = 1;
            // With skysubdiv 1 this is 146. Slot 0 stays unused and patches 1 to 145 are stored,
            // so a complete file leaves index at 146, as the check after the loop expects.
            int expectednumRays = 146 * skysubdiv * skysubdiv;

            TregSkyPatchesRadiance = null;

            using (StreamReader calReader = new StreamReader(calFilePath))
            {
                try
                {
                    TregSkyPatchesRadiance = new LightVector[expectednumRays];
                    int[] tkmax = { 30, 30, 24, 24, 18, 12, 6, 1 };

                    while ((line = calReader.ReadLine()) != null)
                    {
                        if (string.IsNullOrWhiteSpace(line))
                            continue;

                        if (!line.StartsWith("row"))
                            continue;

                        // The digit after "row" is the band number, 0 to 7, and tkmax gives how
                        // many value lines follow it.
                        int k = int.Parse(line.Substring(3, 1));
                        int kmax = tkmax[k];

                        if (k == 7)         //last row with single entry
                        {
                            // The zenith row holds its value inline, as in
                            // row7=if(alt-84,value,0);, so the second comma field is taken.
                            string[] expr = line.Split(',');
                            TregSkyPatchesRadiance[index++] = new LightVector(double.Parse(expr[1]));
                        }
                        else
                        {
                            //Below code is to take A1 to G30, ignoring the first gen line "row0 = if(and(alt-0,12-alt),seslect(floor(0.5+az/12.0+1,"
                            for (int i = 1; i <= kmax; i++)
                            {
                                line = calReader.ReadLine();
                                line = line.Trim().Replace("\t", "");
                                string[] expr = line.Split(',');
                                // Each following line holds one patch value as its first
                                // comma-separated field.
                                TregSkyPatchesRadiance[index++] = new LightVector(double.Parse(expr[0]));
                            }
                        }

                        // Consumes the line that closes a band before the search for the next row
                        // header.
                        line = calReader.ReadLine(); //read } line
                    }
                }
                catch (Exception ex)
                {
                    // Any parse failure, or more values than the 146 slots hold, is logged and
                    // rethrown with the index reached.
                    Helper.Logger.Log(ex, "Wrong index: " + index.ToString());
                    throw new Exception("GenerateCumulativeSky: Wrong index: " + index.ToString());
                }
            } //end using

            // A file with fewer values leaves index short of 146 and fails here.
            if (index != expectednumRays)
                throw new Exception(string.Format("\n\n{0} Patch(es) has been read. Expecting number: {1}\n\n", index, expectednumRays));

            return TregSkyPatchesRadiance;
        }

        /// <summary>
        /// Writes column hourindex of skyvectors, using each patch's X component. Rows are 0-based
        /// here, so row ri is patch ri + 1 in GetPatchNo's numbering, and skybright sums the eight
        /// band expressions.
        /// </summary>
        public void WriteSkypatches(LightVector[,] skyvectors, int hourindex,string outputfilepath)
        {
            using (StreamWriter writer = new StreamWriter(outputfilepath))
            {
                writer.WriteLine("# .cal file generated for 144 Tregenza sky patches vectors");
                writer.WriteLine("skybright=row0+row1+row2+row3+row4+row5+row6+row7;");

                // GetLength(0) is the patch dimension and bounds the patch loop. Rows after 144
                // are never written, because the method returns at 144.
                int nr = skyvectors.GetLength(0);
                int rowStart = 0;
                for (int ri = 0; ri < nr; ri++)
                {
                    LightVector rad = skyvectors[ri, hourindex];
                    // Each band header comes just before its first patch; 30, 60, 84, 108, 126,
                    // 138 and 144 are the running totals of the band sizes.
                    if (ri == 0)
                        writer.WriteLine("row0=if(and(alt-0, 12-alt),select(floor(0.5+az/12.00)+1,");
                    else if (ri == 30)
                        writer.WriteLine("row1=if(and(alt-12, 24-alt),select(floor(0.5+az/12.00)+1,");
                    else if (ri == 60)
                        writer.WriteLine("row2=if(and(alt-24, 36-alt),select(floor(0.5+az/15.00)+1,");
                    else if (ri == 84)
                        writer.WriteLine("row3=if(and(alt-36, 48-alt),select(floor(0.5+az/15.00)+1,");
                    else if (ri == 108)
                        writer.WriteLine("row4=if(and(alt-48, 60-alt),select(floor(0.5+az/20.00)+1,");
                    else if (ri == 126)
                        writer.WriteLine("row5=if(and(alt-60, 72-alt),select(floor(0.5+az/30.00)+1,");
                    else if (ri == 138)
                        writer.WriteLine("row6=if(and(alt-72, 84-alt),select(floor(0.5+az/60.00)+1,");
                    else if (ri == 144)
                    {
                        // The zenith band gets a single inline value, followed by the alt and az
                        // definitions every band uses. If skyvectors has fewer than 145 rows, the
                        // loop ends without writing them.
                        writer.WriteLine(string.Format("row7=if(alt-84,{0},0);", rad.X));
                        writer.WriteLine("alt=asin(Dz)*180/PI");
                        // if() returns its second argument when the first is positive, so negative
                        // azimuths get 360 added, matching the wrap in GetPatchNo.
                        writer.WriteLine("az=if(azi,azi,azi+360)");
                        writer.WriteLine("azi=atan2(Dx,Dy)*180/PI");

                        writer.Close();
                        return;
                    }

                    writer.WriteLine(rad.X.ToString() + ",");
                    // select picks its argument by 1-based index, which passes the band size near
                    // 360. With 12-degree patches, az 355 gives floor(0.5 + 29.58) + 1 = 31,
                    // landing on the repeated first value, as tazi does.
                    if (ri == 29 || ri == 59 || ri == 83 || ri == 107 || ri == 125 || ri == 137 || ri == 143)
                    {
                        // The first patch of a row is written again as the closing value of select.
                        // With ri 29, for example, row0 ends with two lines.
                        writer.WriteLine(skyvectors[rowStart, hourindex].X.ToString() + "),0);");
                        rowStart = ri + 1;
                        writer.WriteLine();
                    }
                }
            }//end using
        }

        #endregion Methods
    }
}

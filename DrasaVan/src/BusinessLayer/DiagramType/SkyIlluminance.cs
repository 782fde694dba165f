using BridaNex;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;

namespace DrasaVan.BusinessLayer.DiagramType
{
    /// <summary>
    /// Base class for sky distributions that map between sky angles and pixels of the Brirolia
    /// diagram and cache the lookup tables. Only the size and pixel tables are serialized.
    /// </summary>
    [Serializable]
    public abstract class SkyIlluminance : ISerializable
    {
        #region Fields

        /// <summary>
        /// Sky vector indexes for pixels, used to improve speed of lighting diagram drawing
        /// </summary>
        protected int[,] briroliaProjectionPixels;

        /// <summary>
        /// Sky vector indexes for pixels, used to improve speed of lighting diagram drawing
        /// </summary>
        protected int[,,] projectionBriroliaPixels;

        /// <summary>
        /// Brirolia Blank pixels list and which pixels are used to copy between them
        /// </summary>
        protected List<int[]> blankReplacePixels;

        /// <summary>Width of the diagram</summary>
        protected int width;

        /// <summary>Height of the diagram</summary>
        protected int height;

        /// <summary>
        /// This is a single static instance shared across the process.
        /// </summary>
        public static SkyIlluminance SkyDistribution;

        #endregion Fields

        #region Properties

        public double S
        {
            get;
            set;
        }

        public virtual double MaxFactor
        {
            get { return 0; }
        }

        public virtual double Max
        {
            get { return 0; }
        }

        #region Obstruction Angle Sky Component (SC) Luminance Based Arrays

        /// <summary>
        /// Pixel y to Va array
        /// </summary>
        public double[] PixelYtoVa { get; set; }

        /// <summary>
        /// Pixel x to Ha array
        /// </summary>
        public double[] PixelXtoHa { get; set; }

        /// <summary>
        /// Pixel x to Ha array
        /// </summary>
        public int[,] BriroliaToScreenPixels
        {
            // Stored as [briroliaX, briroliaY].
            get { return briroliaProjectionPixels; }
            set { briroliaProjectionPixels = value; }
        }

        /// <summary>
        /// Pixel x to Ha array
        /// </summary>
        public int[,,] ScreenToBriroliaPixels
        {
            get { return projectionBriroliaPixels; }
            set { projectionBriroliaPixels = value; }
        }

        /// <summary>
        /// Blank Replace Pixels list
        /// </summary>
        public List<int[]> BlankReplacePixels
        {
            get { return blankReplacePixels; }
            set { blankReplacePixels = value; }
        }

        #endregion Obstruction Angle Sky Component (SC) Luminance Based Arrays

        /// <summary>Gets or sets the width of the diagram</summary>
        public int Width
        {
            get { return width; }
            set { width = value; }
        }

        /// <summary>Gets or sets the height of the diagram</summary>
        public int Height
        {
            get { return height; }
            set { height = value; }
        }

        /// <summary>Gets or sets the diagram type</summary>
        public Helper.Diagram_Type DiagramType { get; set; }

        public Helper.SkyType SkyDistributionType { get; set; }

        /// <summary>
        /// Solar Details
        /// </summary>
        public SunLocation SolarDetails { get; set; }

        /// <summary>
        /// Radiance of Zenith
        /// </summary>
        public double ZenithRadiance = 1f;

        #endregion Properties

        #region Constructors

        public SkyIlluminance(int width, int height)
        {
            this.width = width;
            this.height = height;

            // S defaults to 0.
            S = 0;
        }

        #endregion Constructors

        #region Methods

        public abstract double CalcSkyComponent(double planAngLeft, double planAngRight, double elevAngHigh, double elevAngLow);

        public abstract double CalcIlluminance(double elevLow, double elevHight, double planLeft, double planRight);

        public abstract double CalcLuminance(double ha, double va);

        public abstract LightVector CalcLuminance(LightVector skyelement);

        public void MakeMax100()
        {
            // Reset to 1 first, since Max scales with ZenithRadiance; otherwise a second call
            // would divide by an already scaled value. When Max is 0 this gives infinity.
            ZenithRadiance = 1f; // Set lum so MaxNum returns 1
            ZenithRadiance = 100f / Max; // Set lum so MaxNum returns 100
        }

        public virtual double CalcMax(double S)
        {
            return -1;
        }

        /// <summary>
        /// Compute the x coordinate in Brirolia diagram function of azimuth, horizontal angle
        /// </summary>
        /// <returns>x value in Brirolia diagram</returns>
        public virtual double CalcBriroliaX(double ha)
        {
            return -1;
        }

        /// <summary>
        /// Compute the y coordinate in Brirolia diagram function of altitude, vertical angle
        /// </summary>
        /// <returns>y value in Brirolia diagram</returns>
        public virtual double CalcBriroliaY(double va)
        {
            return -1;
        }

        /// <summary>
        /// Compute the y coordinate in Brirolia diagram function of altitude, vertical angle
        /// using ha to adjust non linear y
        /// </summary>
        /// <returns>y value in Brirolia diagram</returns>
        public virtual double CalcBriroliaY(double va, double ha)
        {
            return CalcBriroliaY(va);
        }

        public virtual double CalcHa(int briroliapixelX)
        {
            return -1;
        }

        public virtual double CalcVa(int briroliapixelY)
        {
            return -1;
        }

        /// <summary>
        /// Using ha - horizontal angle to the north, and
        /// va - veritical angle to the horizontal plan
        /// calc the brirolia px,py
        /// </summary>
        /// <param name="ha">horizontal angle</param>
        /// <param name="va">vertical angle</param>
        /// <param name="px">x diag</param>
        /// <param name="py">y diag</param>
        public virtual void CalcBriroliaXY(double ha, double va, out int px, out int py)
        {
            // Casting truncates toward zero rather than rounding.
            px = py = 0;
            // the azimuth should always be 0-south, 90-west, -180-north, -90-east
            px = (int)CalcBriroliaX(ha);
            py = (int)CalcBriroliaY(va);
        }

        /// <summary>
        /// Compute ha and va from the brirolia px,py
        /// </summary>
        public virtual void CalcHaVa(int px, int py, out double ha, out double va)
        {
            ha = va = 0;
            ha = CalcHa(px);
            va = CalcVa(py);
        }

        public static double CalcIlluminance(double luminance, LightVector raydir, LightVector surfacenormal, double va, double dha, double dva)
        {
            // Approximates the patch as a trapezoid. The widths at its two edges are dha scaled by
            // cos of each edge altitude, and the slant height is dva.
            double maxY = dha * Math.Cos(va - dva);
            double minY = dha * Math.Cos(va);
            double y = Math.Sqrt(dva * dva - Math.Pow(((maxY - minY) / 2), 2));
            double dA = (.5f * (maxY + minY)) * y;
            // Normalize is called on raydir; whether this changes the caller's vector depends on
            // whether LightVector is a class or a struct.
            raydir.Normalize();
            double c = raydir.Dot(surfacenormal);
            // Patches facing away from the surface contribute nothing.
            if (c <= 0)
                return 0;

            return luminance * c * dA;
        }

        /// <summary>
        /// Function used exclusively by MobileObstruction to load Obstruction Angle
        /// Pre Computed Arrays
        /// </summary>
        public virtual void LoadObstructionAngleToSkyComponentArray() { }

        /// <summary>
        /// Load Brirolia Diagram Y to Altitude (va) and X to Azimuth (ha) arrays
        /// </summary>
        public virtual void LoadBriroliaPixelToHaVaArray()
        {
            //handle null values in array due to non-linear behaviours.
            PixelYtoVa = new double[height];
            PixelXtoHa = new double[width];

            for (int y = 0; y < height; y++)
            {
                // -1 marks rows not yet assigned; the loop below fills every index.
                PixelYtoVa[y] = -1;
            }

            for (int x = 0; x < width; x++)
            {
                PixelXtoHa[x] = -1;
            }

            int[] map = new int[height];  //height is number of rows in brirolia diagram image
            // Samples vertical angles 0 to 90 degrees in height equal steps, forward-mapping each
            // one to a pixel row.
            double myincrements = (90.0 / height);
            for (int i = 0; i < height; i++)
            {
                double myangle = Helper.ToRadian(i * myincrements); //// Va for the particular point
                // Several angles can land on the same row, and some rows may get none.
                map[i] = (int)this.CalcBriroliaY(myangle); //the CalcBriroliaY comes from derived classes, and calculates the pixel position on the diagrams from vertical angle
            }
            for (int i = 0; i < height; i++)
            {
                int l = -1;
                int m = -1;

                // When the row is hit, l and m are the first and last sample indices that land on
                // it, and their midpoint gives the row's angle.
                l = Array.IndexOf(map, i);
                m = Array.LastIndexOf(map, i);

                if (l == -1)
                {
                    // For a row with no hit, search down for the last sample below it. Reaching
                    // row 0 instead uses the first sample index.
                    for (int j = i; l == -1; )
                    {
                        if (j == 0)
                        {
                            l = 0;
                            break;
                        }
                        j--;
                        l = Array.LastIndexOf(map, j);
                    }

                    for (int j = i; m == -1; )
                    {
                        // The search stops one row past the last mapped row, using the last sample
                        // index.
                        if (j == (map[map.Length - 1] + 1))
                        {
                            m = map.Length - 1;
                            break;
                        }
                        j++;
                        m = Array.IndexOf(map, j);
                    }
                }

                // For example, with height 90, samples 10 and 12 on one row give 11 degrees.
                PixelYtoVa[i] = Helper.ToRadian(((l + m) / 2.0) * myincrements);
            }

            int[] mapX = new int[width];      //width is number of columns in the brirolia diagram
            // Columns sample 180 degrees, and each angle is passed as pi/2 - angle, so sample 0 is
            // ha +90 degrees.
            myincrements = 180.0 / width;
            //** for vertical sky this [w-x] replaces [x] because lighting is from behind
            for (int i = 0; i < width; i++)
            {
                double myangle = Helper.ToRadian(i * myincrements); //from 0 to 180
                mapX[i] = (int)this.CalcBriroliaX(Math.PI / 2 - myangle);
            }

            for (int i = 0; i < width; i++)
            {
                int l = -1;
                int m = -1;
                l = Array.IndexOf(mapX, i);
                m = Array.LastIndexOf(mapX, i);

                if (l == -1)
                {
                    for (int j = i; l == -1; )
                    {
                        if (j == 0)
                        {
                            m = mapX[0];
                            break;
                        }
                        j--;
                        l = Array.IndexOf(mapX, j);
                    }

                    for (int j = i; m == -1; )
                    {
                        if (j == (mapX[mapX.Length - 1] + 1))
                        {
                            m = mapX.Length - 1;
                            break;
                        }
                        j++;
                        m = Array.LastIndexOf(mapX, j);
                    }
                }
                // Column 0 is forced to pi.
                if (i == 0)
                    PixelXtoHa[i] = Math.PI; // Since the beginning from left-bottom, need ha to be pi.
                else
                    PixelXtoHa[i] = Helper.ToRadian(((l + m) / 2.0) * myincrements);
            }
        }

        public virtual void DrawDroopLines(int[] imgData)
        {
            double va = 0;
            double ha = 0;
            double tanva = 0;
            double tanha = 1;
            double cosha = 0;
            int x = 0;
            int y = 0;

            // The variable is named black, but the colour is navy.
            int black = Color.Navy.ToArgb();

            try
            {
                // Draws droop curves for obstruction angles of 10 to 80 degrees, plotting altitude
                // tan(va) = tan(elev) cos(ha) across ha from -90 to 90.
                for (int tanvaIterator = 10; tanvaIterator <= 80; tanvaIterator += 10)
                {
                    tanva = Math.Tan(Helper.ToRadian(tanvaIterator));

                    for (double haIterator = -90; haIterator <= 90; haIterator += 0.5)
                    {
                        ha = Helper.ToRadian(haIterator);
                        x = (int)CalcBriroliaX(ha);
                        tanha = Math.Tan(ha);
                        va = Math.Atan(tanva / Math.Sqrt(1 + (tanha * tanha)));
                        // Passes the angle measured from 90 degrees, for subclasses that adjust y
                        // by azimuth.
                        y = (int)CalcBriroliaY(va, 1.57079632679489661923 - ha);

                        // x of width-1 and y of height-1 stay in bounds, provided the mappings
                        // never reach width or height.
                        imgData[x + y * width] = black;

                    }
                }

                va = 0;
                ha = 0;
                tanva = 0;
                tanha = 0;
                cosha = 1;
                x = 0;
                y = 0;

                // This second set uses cot(ha), which gives the perpendicular family of droop
                // lines.
                for (int tanvaIterator = 10; tanvaIterator <= 80; tanvaIterator += 10)
                {
                    tanva = Math.Tan(Helper.ToRadian(tanvaIterator));

                    for (double haIterator = -90; haIterator <= 90; haIterator += 0.5)
                    {
                        ha = Helper.ToRadian(haIterator);
                        x = (int)CalcBriroliaX(ha);
                        // At ha 0, Tan is 0, so this becomes infinity and va becomes 0.
                        cosha = 1 / Math.Tan(ha);
                        va = Math.Atan(tanva / Math.Sqrt(1 + (cosha * cosha)));
                        y = (int)CalcBriroliaY(va, 1.57079632679489661923 - ha);

                        imgData[x + y * width] = black;

                    }
                }
                // Dashed centre line, drawing every fourth row.
                var middle = width / 2;
                for (y = 0; y < height; y += 4)
                {
                    imgData[middle + y * width] = black;
                }

            }
            catch (Exception ex)
            {
                // Rethrowing this way resets the stack trace.
                throw ex;
            }
        }

        public virtual LightVector[] GenerateCumulativeSky(string assetsDir, string epwfilepath, DateTime startDate, DateTime endDate)
        {
            return null;
        }

        public static WeatherData CreateSkyDistributionsFromWeatherFile(ref double[,] SkyVectors, string epwfilepath, int skySubDiv, bool directOnly, ClimateHour filterHours
            , Helper.ClimateFileDateFilter dateFilter, double solarDiscSize = -1, bool reload = false)
        {
            //check epw file
            if (!File.Exists(epwfilepath))
                throw new FileNotFoundException("epw file does not exist.");

            // For example, 30 minutes gives 0.5 and 15 minutes gives 0.25. Zero is treated as
            // hourly.
            var hourlyDataDivision = filterHours.MinutesStep / 60.0;  //converting mins to x hours division (as epw has 60 mins by default) e.g., 30 mins is 0.5
            if (Entity.isZero(hourlyDataDivision))
                hourlyDataDivision = 1;

            string epwfilename = Path.GetFileNameWithoutExtension(epwfilepath);
            string weafilepath = WEAImporter.GetWeaFilepath(epwfilename);
            string filesuffix = WEAImporter.GetFilenameSuffix(filterHours);

            string SMXroot = Path.Combine(Path.GetDirectoryName(weafilepath), epwfilename);

            // The cache file name encodes the design-day dates so that different seasons do not
            // share an .smx file.
            if (filterHours.PickHighestHours && (dateFilter == Helper.ClimateFileDateFilter.ShowSummerDesignDay || dateFilter == Helper.ClimateFileDateFilter.ShowWinterDesignDay))
            {
                string Summer = ProjectDetails.Instance.ClimateDaylighting.SDATreeSummerStartDate.ToString("dd-MM");
                string Winter = ProjectDetails.Instance.ClimateDaylighting.SDATreeWinterStartDate.ToString("dd-MM");

                if (dateFilter == Helper.ClimateFileDateFilter.ShowSummerDesignDay)
                    filesuffix += "-" + Summer + "-" + Winter;
                else if (dateFilter == Helper.ClimateFileDateFilter.ShowWinterDesignDay)
                    filesuffix += "-" + Winter + "-" + Summer;
            }
            else if (dateFilter == Helper.ClimateFileDateFilter.Custom)
            {
                string Start = ProjectDetails.Instance.ClimateDaylighting.ClimateFileCustomStartDate.ToString("dd-MM");
                string End = ProjectDetails.Instance.ClimateDaylighting.ClimateFileCustomEndDate.ToString("dd-MM");

                filesuffix += "-Custom-" + Start + "-" + End;
            }

            string directOnlyStr = directOnly ? "-d" : "-";
            string directOnlyStrName = directOnly ? "Yes" : "No";

            Console.WriteLine(string.Format("Creating Sky Vector: Sky Sub Div: {0}, Direct Only: {1}", skySubDiv, directOnlyStrName));

            // The name encodes the filters, the direct-only flag and skySubDiv, and an existing
            // file is reused unless reload is set.
            string smxfilepath = SMXroot + filesuffix + directOnlyStr + skySubDiv.ToString() + ".smx";

            WeatherData weatherData = new WeatherData() { RadianceSMXfilepath = smxfilepath, Records = new List<WeatherDataRecord>() };

            if (reload || !File.Exists(smxfilepath))
            {
                Console.WriteLine("Converting {0}.epw to .wea format using epw2wea", epwfilename);

                //epw needs to be converted as .wea as gendaymat only calc sky vectors for a single day since 00:00 and for 24 hours, gendaylit uses month 0 to 12, day 0 to 31, and weahsr 0 to 23
                WEAImporter.ConvertEpwToWea(epwfilepath, weafilepath);

                string weatherfilepath = SMXroot + filesuffix + ".wea";
                weatherData.WeaFilepath = weatherfilepath;

                if (reload || !File.Exists(weatherfilepath))
                {
                    Console.Write("Occupied Hours...");

                    double dayMinutesStep = 0;  //this is used to calc daylight hours only
                    WEAImporter.Parse(weafilepath, weatherfilepath, filterHours, dateFilter, ref dayMinutesStep, ref weatherData);
                }

                Console.WriteLine("Generating sky distributions using gendaymtx program..\n");

                //create SMX & Wea combined using gendaymtx program
                string searchSolarDiscSize = "-c 1 1 1";   //used for epw weather files by default
                // A solarDiscSize of -1 means use the program's default sun.
                if (directOnly)
                    searchSolarDiscSize = (solarDiscSize == -1) ? "-d" : string.Format(CultureInfo.InvariantCulture, "-5 {0} -d", solarDiscSize);

                //MERGE SKY DISTRIBUTIONS
                var argument = string.Format("gendaymtx {0} -m {1} \"{2}\" > \"{3}\"", searchSolarDiscSize, skySubDiv, weatherfilepath, smxfilepath);

                // On macOS the program is called through a script with an absolute path. Elsewhere
                // it must be on the command path.
                if (Helper.PlatFormID == PlatformID.MacOSX)
                {
                    argument = string.Format(Helper.RadianceBinFolder + "/gendaymtx {0} -m {1} \"{2}\" > \"{3}\"", searchSolarDiscSize, skySubDiv, weatherfilepath, smxfilepath);

                    List<string> scripts = new List<string> { argument };

                    var gendaymtxPath = Path.GetDirectoryName(weafilepath);
                    Helper.RunScriptsAsCommandMac(gendaymtxPath, "radianceGendaymtx", scripts);
                }
                else
                {
                    Helper.RunCommands(argument, Helper.GetConfigGlobalSettingsFolder(), false, true, null, true);
                }

                //check if smx file exists
                if (!File.Exists(smxfilepath))
                    throw new FileNotFoundException(smxfilepath + "is not created by the gendaymtx program.");
            }
            else
            {
                Console.WriteLine("Loading sky distributions for {0}", epwfilename);
            }

            // The result is [patch, hour].
            LoadSMXFile(smxfilepath, ref SkyVectors);

            Console.WriteLine(string.Format("Total hours: {0:F2}, step:{1} minutes\n", (SkyVectors.GetLength(1) * hourlyDataDivision), filterHours.MinutesStep));

            return weatherData;
        }

        private static void LoadSMXFile(string smxfilepath, ref double[,] SkyVectors)
        {
            using (StreamReader smxreader = new StreamReader(smxfilepath))
            {
                int rows = -1, columns = -1;
                while (columns == -1 || rows == -1)
                {
                    string line = smxreader.ReadLine();

                    // Stops once the reader is at end of stream just after this read, so a header
                    // on the very last line is lost.
                    if (smxreader.EndOfStream)
                        break;

                    if (line.ToLower().StartsWith("ncols"))
                    {
                        columns = int.Parse(line.Split('=')[1]);
                    }
                    else if (line.ToLower().StartsWith("nrows"))
                    {
                        rows = int.Parse(line.Split('=')[1]);
                    }
                }

                if (rows < 1 || columns < 1)
                    throw new Exception("columns or rows number are wrong in smx file.");

                SkyVectors = new double[rows, columns];

                bool moreLines = false; //eof
                int i = 0, j = 0, totalcount = 0;
                try
                {
                    // Skips two lines after the header. These are assumed to be the format line
                    // and the blank line.
                    string line = smxreader.ReadLine();
                    line = smxreader.ReadLine();

                    for (i = 0; i < rows; i++)
                    {
                        for (j = 0; j < columns; j++)
                        {

                            line = smxreader.ReadLine();
                            // Stops when the stream has no more lines.
                            if (line == null)
                            {
                                moreLines = true;
                                break;
                            }

                            // Blank lines do not use up a column slot.
                            if (string.IsNullOrWhiteSpace(line))
                            {
                                j--;
                                continue;
                            }

                            string[] tv = line.Trim().Split(' ');

                            // Lines without exactly three values are skipped and not counted, so
                            // totalcount catches them.
                            if (tv.Length == 3)
                            {
                                LightVector skypatch = new LightVector(double.Parse(tv[0], CultureInfo.InvariantCulture), double.Parse(tv[1], CultureInfo.InvariantCulture), double.Parse(tv[2], CultureInfo.InvariantCulture));
                                SkyVectors[i, j] = Helper.ToScalarRadiation(skypatch.X, skypatch.Y, skypatch.Z, false);
                                totalcount++;
                            }
                        }

                        if (moreLines)
                            break;
                    }

                    if (totalcount != (rows * columns))
                        throw new Exception(".smx has been created with wrong data");

                }
                catch (Exception ex)
                {
                    throw ex;
                }
            } //end using
        }

        public static int GetTregenzaSkyPatchesCount(int skysubdiv)
        {
            // Adds one ground patch and one zenith patch. For example, subdivision 1 gives 146.
            return (144 * skysubdiv * skysubdiv + 2);
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Written for reference only; the constructor does not read it back.
            info.AddValue("FileVer", Helper.GetFileVersion());

            info.AddValue("height", height, typeof(int));

            info.AddValue("width", width, typeof(int));

            info.AddValue("blankReplacePixels", blankReplacePixels, typeof(List<int[]>));

            info.AddValue("projectionBriroliaPixels", projectionBriroliaPixels, typeof(int[,,]));

            info.AddValue("briroliaProjectionPixels", briroliaProjectionPixels, typeof(int[,]));
        }

        /// <summary>
        /// Only the sizes and pixel tables are restored. The lookup arrays and ZenithRadiance go
        /// back to their defaults.
        /// </summary>
        public SkyIlluminance(SerializationInfo info, StreamingContext context)
        {
            height = (int)info.GetValue("height", typeof(int));
            width = (int)info.GetValue("width", typeof(int));

            blankReplacePixels = (List<int[]>)info.GetValue("blankReplacePixels", typeof(List<int[]>));

            projectionBriroliaPixels = (int[,,])info.GetValue("projectionBriroliaPixels", typeof(int[,,]));

            briroliaProjectionPixels = (int[,])info.GetValue("briroliaProjectionPixels", typeof(int[,]));
        }

        #endregion Methods
    }
}

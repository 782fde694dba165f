/*
 * Computes a glare result for each grid point of each room with Radiance command-line tools.
 * CalcRooms sets up state shared by every room: the Integrator cast to Radiance, the weather sky
 * data and a ring of horizontal view directions. It then calls CalcRoom for the existing and/or
 * proposed group. CalcRoom writes one input line per point and direction through WritePoint,
 * builds two daylight coefficient matrices with rfluxmtx, runs DCGlareCommand on them, and stores
 * 1 minus each parsed value on the point. CalcRoom and WritePoint read the fields CalcRooms sets,
 * so CalcRooms must run first.
 */
using BridaNex;
using DravoVan.Integrator.RadianceInterface;
using DrasaVan.BusinessLayer.CBDM;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace DravoVan.BusinessLayer.Calculation
{
    internal class RaySGACalc : ClimateDaylightCalc
    {
        #region Fields

        /// <summary>
        /// Passed to every Run call in CalcRoom and never changed in this class.
        /// </summary>
        private bool logScript = false;
        private int views_perPoint;
        /// <summary>
        /// Set in CalcRooms by casting Integrator. CalcRoom and WritePoint dereference it without
        /// checking.
        /// </summary>
        private DravoVan.Integrator.Radiance radiance;
        private WeatherData weatherData;
        /// <summary>
        /// Filled by GetDirections. WritePoint pairs every direction with each point, and CalcRoom
        /// reads back exactly this many values per point.
        /// </summary>
        private LightVector[] directions;

        #endregion Fields

        #region Constructors

        public RaySGACalc(Helper.RaytracingMethod method, Helper.Regulations regulation, int viewsPerPoint) : base(method, Helper.CalculationType.SGA, regulation)
        {
            views_perPoint = viewsPerPoint;
        }

        /// <summary>
        /// Unlike the other constructor, this one takes the calculation type from the caller
        /// instead of fixing it to SGA.
        /// </summary>
        public RaySGACalc(int width, int height, Helper.Regulations regulation, Helper.CalculationType calcType, int viewsPerPoint)
            : base(width, height, regulation, calcType)
        {
            views_perPoint = viewsPerPoint;
        }

        #endregion Constructors

        /// <summary>
        /// Spaces divs unit vectors evenly in the XY plane, starting half a step from the X axis.
        /// For example, divs = 4 gives steps of 90° and headings of 45°, 135°, 225° and 315°.
        /// </summary>
        private void GetDirections(int divs)
        {
            directions = new LightVector[divs];
            var angle = Helper.ToRadian(360.0 / divs);
            var angle2 = angle / 2;
            for (int i = 0; i < divs; i++)
            {
                var theta = (i * angle) + angle2;
                directions[i] = new LightVector(Math.Cos(theta), Math.Sin(theta), 0);
            }
        }

        /// <summary>
        /// Returns -1 for an empty room list and also after a full run, and returns 0 when Abort
        /// stops it. A failure inside one room is logged and that room is added to EntityErrorList
        /// while the loop carries on. Failures during setup are thrown.
        /// </summary>
        public override int CalcRooms(List<Room> rooms, List<Helper.GROUPS> renderGroups)
        {
            if (rooms.HasNoElement())
            {
                return -1;
            }
            // This check throws before the drive is mapped, so there is nothing to unmap yet.
            var climateHour = ProjectDetails.Instance.ClimateDaylighting.GetClimateHour(CalcRegulation.Regulation);
            if (climateHour == null)
            {
                throw new Exception("No climate filter hour information for " + CalcRegulation.Regulation.ToString());
            }
            // Each exit path unmaps the drive only when wasMapped is false.
            var proposedsceneroot = Helper.MapDrive(JobFolder, out var wasMapped);
            Integrator.ModelInfo = new ModelDetails(proposedsceneroot, Helper.GROUPS.PROPOSED, Helper.AggregateMethod.Multiple);

            radiance = Integrator as DravoVan.Integrator.Radiance;
            if (radiance == null)
            {
                if (!wasMapped)
                {
                    Helper.UnMapDrive(proposedsceneroot);

                }
                throw new Exception("Please switch to Radiance.");
            }
            // Taken from the first room only and used just for the log line. CalcRoom reads each
            // room's own threshold.
            var criteria = rooms[0].ClimateCalcFactors[CalcRegulation.Regulation][Helper.CalculationType.SGA].Result[0];
            Helper.Logger.Log("Regulation: " + CalcRegulation.Regulation.ToString());
            Helper.Logger.Log("Location: " + Path.GetFileNameWithoutExtension(ProjectDetails.Instance.WeatherFilePath));
            Helper.Logger.Log($"DGP Target: {criteria}");

            var useRad = false;
            weatherData = CalcRegulation.CreateSkyDistributions(climateHour, ProjectDetails.Instance.WeatherFilePath, ProjectDetails.Instance.ClimateDaylighting.TregenzaSkySubDivision, Helper.ClimateFileDateFilter.None, useRad, false);

            // The second dimension of SkyVectors, which SetTragetsBy receives for each room.
            int skyPatchCount = CalcRegulation.SkyVectors.GetLength(1);


            GetDirections(views_perPoint);

            var renderExisting = renderGroups.Contains(Helper.GROUPS.EXISTING);
            var renderProposed = renderGroups.Contains(Helper.GROUPS.PROPOSED);

            Console.WriteLine("\nRay Tracer: {0}, Iterations: {1}, Bounces: {2}\n", Integrator.Type.ToString(),
                     Integrator.PixelSamples, Integrator.PathLength);
            Console.WriteLine($"{rooms.Count} Rooms...");
            for (int rCnt = 0; rCnt < rooms.Count; rCnt++)
            {
                var r = rooms[rCnt];
                CalcRegulation.SetTragetsBy(r, skyPatchCount);
                Console.WriteLine($"{rCnt + 1}.{r.UniqueId}");
                try
                {
                    if (renderExisting)
                    {
                        // Checked before each group's render, so an abort can stop after the
                        // existing pass of a room and leave the rest uncalculated.
                        if (Abort)
                        {
                            if (!wasMapped)
                                Helper.UnMapDrive(proposedsceneroot);
                            return 0;
                        }
                        CalcRoom(r, Helper.GROUPS.EXISTING);
                    }
                    if (renderProposed)
                    {
                        if (Abort)
                        {
                            if (!wasMapped)
                                Helper.UnMapDrive(proposedsceneroot);
                            return 0;
                        }
                        CalcRoom(r, Helper.GROUPS.PROPOSED);
                    }

                }
                catch (Exception ex)
                {
                    var s = $"{r.UniqueId}: {ex.Message}\n";
                    Console.WriteLine(s);
                    Helper.Logger.Log(s + ex.StackTrace);
                    if (ex.InnerException != null)
                        Helper.Logger.Log(ex.InnerException);
                    EntityErrorList.Add(r);
                }
            }
            if (!wasMapped)
            {
                Helper.UnMapDrive(proposedsceneroot);

            }
            return -1;
        }

        /// <summary>
        /// The three Parallel.ForEach loops run one after another, and each finishes before the
        /// next starts. Both matrix files therefore exist before DCGlareCommand reads them.
        /// </summary>
        protected override void CalcRoom(Room r, Helper.GROUPS gr)
        {
            InitializeIntegrator(gr);

            var threshold = r.ClimateCalcFactors[CalcRegulation.Regulation][Helper.CalculationType.SGA].Result[0];
            var skyFileName = Path.Combine(radiance.ModelInfo.SkyFolderRelative, "SkyDC.rad");
            // WritePoint is passed in as the callback that writes the Start..End slice of the
            // point list into each chunk's input file.
            var infops = radiance.GetIterationInfos(r.AreaGridPoints, r.AreaGridPoints.Count, WritePoint);
            // With the default setting and 1000 pixel samples, lw is 0.001.
            var lw = radiance.UseDefaultLW ? 1.0 / radiance.PixelSamples : radiance.CustomLW;
            Parallel.ForEach(infops, info =>
            {
                // The full pass passes -PathLength and PathLength into the matrix written to
                // RfluxOutputPathDc.
                new RfluxmtxCommand(info.InputPath, info.RfluxOutputPathDc, radiance.PixelSamples, -radiance.PathLength, radiance.PathLength, lw,
                                                                           skyFileName, 
                                                                           radiance.ModelInfo.AggregateFilePathRelative, "", true, true, false, -1)
                                                                                                                                               .Run(radiance.ModelInfo.BriroliaDir, logScript);
            });
            Parallel.ForEach(infops, info =>
            {
                // The second pass passes 1 and 1 in those positions and writes to
                // RfluxOutputPathDcd.
                new RfluxmtxCommand(info.InputPath, info.RfluxOutputPathDcd, radiance.PixelSamples, 1, 1, lw,
                                                                           skyFileName,
                                                                           radiance.ModelInfo.AggregateFilePathRelative, "", true, true, false, -1)
                                                                                                                                               .Run(radiance.ModelInfo.BriroliaDir, logScript);
            });

            Parallel.ForEach(infops, info =>
            {
                new DCGlareCommand(info.InputPath, info.DCGlareOutputPath, threshold, info.RfluxOutputPathDc, info.RfluxOutputPathDcd, weatherData.RadianceSMXfilepath).Run(radiance.ModelInfo.BriroliaDir, logScript);
            });
            var numDirs = directions.Length;
            
            foreach (var info in infops)
            {
                using (var rdr = new StreamReader(Path.Combine(JobFolder, info.DCGlareOutputPath)))
                {
                    // Skips blank lines and lines starting with '#' or a letter, and stops at the
                    // first data line. IsNullOrWhiteSpace is tested first, so l[0] is never read
                    // on an empty line.
                    var l = rdr.ReadLine();
                    while (l != null)
                    {
                        if (!string.IsNullOrWhiteSpace(l) && (!l.StartsWith("#") && !Char.IsLetter(l[0])))
                            break;
                        l = rdr.ReadLine();
                    }

                    var end = info.End;
                    var start = info.Start;
                    // The values arrive in the order WritePoint wrote them: point by point, then
                    // direction by direction within each point. Each point therefore takes the
                    // next numDirs lines.
                    for (var row = start; row < end; row++)
                    {

                        r.AreaGridPoints[row].Results = new double[numDirs];
                        for (var i = 0; i < numDirs; i++)
                        {
                            // A line that fails to parse leaves that slot at 0 but still advances
                            // the reader, which keeps later points aligned. A parsed value of 0.35
                            // is stored as 0.65.
                            if (double.TryParse(l, out var dgp))
                            {
                                r.AreaGridPoints[row].Results[i] = 1 - dgp;
                            }



                            l = rdr.ReadLine();
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Writes one "point direction" line per direction for each point in the chunk. For
        /// example, 3 points with 8 directions give 24 lines.
        /// </summary>
        private void WritePoint(IterationInfo info, object input)
        {
            var list = (List<GridPoint>)input;
            using (var sw = File.CreateText(Path.Combine(radiance.ModelInfo.BriroliaDir, info.InputPath)))
            {
                for (var i = info.Start; i < info.End; i++)
                {
                    var pt = list[i];
                    var point = pt.Point;
                    foreach (var dir in directions)
                    {
                        sw.WriteLine($"{point} {dir}");
                    }
                }
            }
        }
    }
}

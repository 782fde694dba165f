/*
 * Runs climate-based daylight calculations: it ray-traces annual illuminance at each room's grid
 * points and hands the hourly results to a regulation post processor obtained from
 * CBDMPostProcess. CalcRooms maps the job drive, builds sky distributions for a date filter, then
 * runs CalcRoomsSingleIteration. That method calls CalcRoom for the existing and proposed groups
 * of each room. For sDA runs with seasonal tree materials the work is split: a summer pass caches
 * each room's results per group, and a winter pass under winter materials appends its hourly
 * arrays to the cached ones before post-processing. The two cache dictionaries and the
 * runningWithSDATrees flag carry state between those passes.
 */
namespace DravoVan.BusinessLayer.Calculation
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using BridaNex;
    using DrasaVan.BusinessLayer.Calculation;
    using DrasaVan.BusinessLayer.CBDM;
    using DrasaVan.BusinessLayer.DiagramType;
    using DrasaVan.BusinessLayer.Settings;
    using DrasaVan.DataAccessLayer.Framework;
    using DrasaVan.DataAccessLayer.Framework.Materials;
    using DravoVan.Integrator.RadianceInterface;
    using DrasaVan.Converter;
    using static BridaNex.Helper;

    /// <summary>
    /// Climate based daylight calculation class
    /// </summary>
    internal class ClimateDaylightCalc : DaylightFactorCalc
    {
        /// <summary>
        /// Gets the regulation post processor
        /// </summary>
        public CBDMPostProcess CalcRegulation = null;
        /// <summary>
        /// Sda tree consumes lots of memory.  We make the calculation iteration thru material season seperate namely winter and summer.<para/>
        /// Trees of each reference point is saved in a list, than once saved from winter iteration, the list is merged with the summer iteration.
        /// </summary>
        private Dictionary<Room, List<IterationInfo>> iterationResultsByRooms;

        /// <summary>
        /// Holds the cached summer results of the proposed group, kept apart from the existing group.
        /// </summary>
        private Dictionary<Room, List<IterationInfo>> proposedIterationResultsByRooms;

        /// <summary>
        /// Set to true if sda region is defined and special treatment for material map is required.
        /// </summary>
        private bool runningWithSDATrees;

        /// <summary>
        /// Passes the method and regulation to the base, which builds the integrator, then picks
        /// the post processor for the calculation type. CalcRooms and CalcRoom read its Regulation,
        /// SkyVectors and targets.
        /// </summary>
        public ClimateDaylightCalc(RaytracingMethod method, CalculationType calctype, Regulations regulation) :
            base(method, regulation)
        {
            this.CalcRegulation = CBDMPostProcess.GetInstance(calctype, regulation);
        }

        /// <summary>
        /// For calculations that post-process no regulation (solar radiation).
        /// </summary>
        public ClimateDaylightCalc(RaytracingMethod method, CalculationType calctype) : base(method, Regulations.NONE) { }

        /// <summary>
        /// The width, height and regulation go to the base, which builds a Brirolia integrator; the
        /// post processor is chosen as in the method-based constructor.
        /// </summary>
        public ClimateDaylightCalc(int width, int height, Regulations regulation, CalculationType calcType) :
            base(width, height, regulation)
        {
            this.CalcRegulation = CBDMPostProcess.GetInstance(calcType, regulation);
        }

        /// <summary>
        /// Returns -1 when there are no rooms or the last pass finished, and 0 when a pass was
        /// aborted. It throws when the project holds no climate filter hour for the regulation,
        /// before any drive is mapped.
        /// </summary>
        public override int CalcRooms(List<Room> rooms, List<GROUPS> renderGroups)
        {
            if (rooms.HasNoElement())
            {
                return -1;
            }

            var climateHour = ProjectDetails.Instance.ClimateDaylighting.GetClimateHour(this.CalcRegulation.Regulation);
            if (climateHour == null)
            {
                throw new Exception("No climate filter hour information for " + this.CalcRegulation.Regulation.ToString());
            }

            // The drive is unmapped at the end only when this call made the mapping. A mapping
            // that existed before is left in place. An early return or an exception still
            // unmaps it.
            string unmappedModelFolder = Helper.MapDrive(this.JobFolder, out var alreadyMapped);
            try
            {
            // The integrator reads the model through the folder MapDrive returns;
            // InitializeIntegrator later switches its group for each call.
            this.Integrator.ModelInfo = new ModelDetails(unmappedModelFolder, GROUPS.PROPOSED);

            Logger.Log("Regulation: " + this.CalcRegulation.Regulation.ToString());
            Logger.Log("Location: " + Path.GetFileNameWithoutExtension(ProjectDetails.Instance.WeatherFilePath));

            // A room is traced only for the groups listed; with neither group, every room is
            // skipped and -1 is still returned.
            bool hasEx = renderGroups.Contains(GROUPS.EXISTING);
            bool hasPr = renderGroups.Contains(GROUPS.PROPOSED);

            Console.WriteLine("\nRay Tracer: {0}, Iterations: {1}, Bounces: {2}\n", this.Integrator.Type.ToString(), this.Integrator.PixelSamples, this.Integrator.PathLength);
            Console.WriteLine("{0} Rooms...", rooms.Count);

            int result;
            // Whole year is the default; the seasonal branch changes it to summer and then winter,
            // and otherwise a project custom date range may replace it.
            ClimateFileDateFilter dataFilter = ClimateFileDateFilter.Whole_Year;
            // The seasonal split applies only when a user material map is in use, the calculation
            // is sDA, the regulation is BCA or SA, and the material section holds an annual tree
            // material; any other case runs one pass.
            if (MaterialLibrary.Instance.UseUserMaterialsMap && CalcType == CalculationType.SDA && (this.CalcRegulation.Regulation == Regulations.BCA || this.CalcRegulation.Regulation == Regulations.SA) && MaterialLibrary.Instance.MaterialSection.HasAnnualTreeMaterial())
            {
                this.runningWithSDATrees = true;
                // The caches are new for each call, so the summer pass always finds them empty and
                // stores each room result rather than processing it.
                this.iterationResultsByRooms = new Dictionary<Room, List<IterationInfo>>();
                this.proposedIterationResultsByRooms = new Dictionary<Room, List<IterationInfo>>();

                // Season materials are written to the model under the job folder itself, not under
                // the folder MapDrive returned.
                var modelInfo = new ModelDetails(this.JobFolder, GROUPS.PROPOSED);
                IAcceleraterCreater acceleraterCreater = new RadOctreeAcceleraterCreater();

                // mixFuncPairs.txt sits beside the material rad file. When it exists, its lines
                // are joined with commas to form the arguments of a mixture material named
                // TriangleForBackFaceMaterial, which is added to both season material sets.
                string mixMaterialFile = Path.Combine(Directory.GetParent(modelInfo.MaterialRadFilepath).ToString(), "mixFuncPairs.txt");
                Dictionary<string, Tuple<LayerMaterial, MaterialDetails>> radMatList = null;
                if (File.Exists(mixMaterialFile))
                {
                    var materialMap = File.ReadAllLines(mixMaterialFile);
                    var args = string.Join(",", materialMap);
                    radMatList = new Dictionary<string, Tuple<LayerMaterial, MaterialDetails>>
                    {
                        { "TriangleForBackFaceMaterial", new Tuple<LayerMaterial, MaterialDetails>(new LayerMaterial("TriangleForBackFaceMaterial", -1), new MaterialDetails("TriangleForBackFaceMaterial", Material_Types.MIXTURE, args, "TriangleForBackFaceMaterial")) },
                    };
                }

                Console.WriteLine("Summer... ");
                var summerMatSet = MaterialLibrary.Instance.MaterialSection.GetSeasonMaterialSection("Summer");
                if (radMatList.HasElement())
                {
                    summerMatSet.AddNewMaterialsToMap(radMatList);
                }

                // Writing the summer materials into the model before the sky and trace step makes
                // this pass trace with summer materials; the winter set later overwrites them the
                // same way.
                acceleraterCreater.SaveModelMaterials(modelInfo, summerMatSet, true);

                dataFilter = ClimateFileDateFilter.Summer;
                // The summer filter limits the sky distributions to summer hours of the weather
                // file, and with them the sky vector columns that CalcRoom counts.
                this.CalcRegulation.CreateSkyDistributions(climateHour, ProjectDetails.Instance.WeatherFilePath, ProjectDetails.Instance.ClimateDaylighting.TregenzaSkySubDivision, dataFilter, false, true, false);
                result = this.CalcRoomsSingleIteration(rooms, hasEx, hasPr);
                // A result of 0 means the run was aborted. Returning here skips the winter pass.
                if (result == 0)
                {
                    return result;
                }

                Console.WriteLine("Winter... ");
                var winterMatSet = MaterialLibrary.Instance.MaterialSection.GetSeasonMaterialSection("Winter");
                if (radMatList.HasElement())
                {
                    winterMatSet.AddNewMaterialsToMap(radMatList);
                }

                acceleraterCreater.SaveModelMaterials(modelInfo, winterMatSet, true);

                // The shared sky and trace step below uses the winter filter, and that second pass
                // is where CalcRoom merges with the cached summer results.
                dataFilter = ClimateFileDateFilter.Winter;
            }
            else
            {
                if (ProjectDetails.Instance.ClimateDaylighting.UseClimateFileCustomDate)
                {
                    dataFilter = ClimateFileDateFilter.Custom;
                }
            }

            // In the seasonal case, rebuilding the sky distributions here replaces the summer ones
            // so that the sky vectors match this pass; in the other case this is the only build.
            this.CalcRegulation.CreateSkyDistributions(climateHour, ProjectDetails.Instance.WeatherFilePath, ProjectDetails.Instance.ClimateDaylighting.TregenzaSkySubDivision, dataFilter, false, true, false);
            result = this.CalcRoomsSingleIteration(rooms, hasEx, hasPr);
            return result;
            }
            finally
            {
                if (!alreadyMapped)
                {
                    Helper.UnMapDrive(unmappedModelFolder);
                }
            }
        }

        /// <summary>
        /// Calculates the rooms.
        /// </summary>
        /// <param name="rooms">The room.</param>
        /// <param name="hasEx">if set to <c>true</c> [calculate existing].</param>
        /// <param name="hasPr">if set to <c>true</c> [calcualte proposed].</param>
        /// <returns>-1 for success</returns>
        private int CalcRoomsSingleIteration(List<Room> rooms, bool hasEx, bool hasPr)
        {
            // Rooms are traced in list order. Abort is checked before each group, so a stop
            // request takes effect between groups and returns 0 with later rooms untouched.
            for (int r = 0; r < rooms.Count; r++)
            {
                var room = rooms[r];
                Console.WriteLine("{0}.{1}", r + 1, room.UniqueId);

                // Both groups share this try block, so an exception in the existing group also
                // skips the proposed group of that room.
                try
                {
                    if (hasEx)
                    {
                        if (this.Abort)
                        {
                            return 0;
                        }

                        this.CalcRoom(room, GROUPS.EXISTING);
                    }

                    if (hasPr)
                    {
                        if (this.Abort)
                        {
                            return 0;
                        }

                        this.CalcRoom(room, GROUPS.PROPOSED);
                    }
                }
                catch (Exception ex)
                {
                    var str = string.Format("{0}: {1}\n", room.UniqueId, ex.Message);
                    Console.WriteLine(str);
                    Logger.Log(str + ex.StackTrace);
                    if (ex.InnerException != null)
                    {
                        Logger.Log(ex.InnerException);
                    }

                    // The failed room is recorded and the loop goes on, so one bad room does not
                    // stop the others, and the method still returns -1.
                    this.EntityErrorList.Add(room);
                }
            }

            return -1;
        }

        protected override void CalcRoom(Room room, GROUPS gr)
        {
            this.InitializeIntegrator(gr);

            Random random = new Random();
            // There is one iteration per sky vector column: an array with dimensions [n, 2190]
            // gives 2190, and the post processor's targets for the room are sized to match.
            int iterations = this.CalcRegulation.SkyVectors.GetLength(1);
            this.CalcRegulation.SetTragetsBy(room, iterations);

            this.Integrator.Tag = room.UniqueId;

            // A new unseeded Random is made for each room and group, so repeated runs can differ
            // in their samples.
            var computeAnnualIlluminance = this.Integrator.ComputeAnnualIlluminance(
                room.AreaGridPoints,
                random,
                gr,
                ProjectDetails.Instance.ClimateDaylighting.TregenzaSkySubDivision,
                this.CalcRegulation);

            bool completelyOverwrite = true;

            if (this.runningWithSDATrees)
            {
                // Existing and proposed results are cached apart, so the winter pass of one group
                // never merges with the summer pass of the other.
                var resultsByRooms = gr == GROUPS.PROPOSED ? this.proposedIterationResultsByRooms : this.iterationResultsByRooms;
                if (resultsByRooms.ContainsKey(room))
                {
                    var existingResults = resultsByRooms[room];
                    // Entries are paired by index, so both passes must return the same number of
                    // results in the same order. Cached summer arrays come first and winter arrays
                    // are appended, so 2000 summer values plus 2380 winter values give 4380 for
                    // that entry.
                    for (int index = 0; index < existingResults.Count; index++)
                    {
                        var cResult = computeAnnualIlluminance[index];
                        var existingResult = existingResults[index];

                        for (int ir = 0; ir < cResult.HourlyLuxValuesDc.Length; ir++)
                        {
                            var existingDcResult = existingResult.HourlyLuxValuesDc[ir];
                            var dcResult = cResult.HourlyLuxValuesDc[ir];
                            var mergedDcResult = existingDcResult.Concat(dcResult).ToArray();

                            cResult.HourlyLuxValuesDc[ir] = mergedDcResult;

                            if (completelyOverwrite)
                            {
                                var mergedDcdResult = existingResult.HourlyLuxValuesDcd[ir].Concat(cResult.HourlyLuxValuesDcd[ir]).ToArray();
                                var mergedCdsResult = existingResult.HourlyLuxValuesCds[ir].Concat(cResult.HourlyLuxValuesCds[ir]).ToArray();

                                cResult.HourlyLuxValuesDcd[ir] = mergedDcdResult;
                                cResult.HourlyLuxValuesCds[ir] = mergedCdsResult;
                            }
                        }
                    }

                    // The target count is reset from the merged length, so the 4380 from the
                    // example replaces the winter-only count set before tracing.
                    iterations = computeAnnualIlluminance[0].HourlyLuxValuesDc[0].Length;
                    this.CalcRegulation.SetTragetsBy(room, iterations);
                    this.CalcRegulation.ProcessGridPointResults(room.AreaGridPoints, computeAnnualIlluminance, completelyOverwrite);
                }
                else
                {
                    // This is the first time the room is seen in this group, during the summer
                    // pass: results are stored, not processed, so no regulation output exists for
                    // the room until the winter pass.
                    resultsByRooms[room] = computeAnnualIlluminance;
                    return;
                }
            }

            // Outside the seasonal case, each room's results are processed straight after tracing
            // with the overwrite flag true.
            this.CalcRegulation.ProcessGridPointResults(room.AreaGridPoints, computeAnnualIlluminance, completelyOverwrite);
        }

        /// <summary>
        /// Calculates the illuminance of a single direction.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <param name="direction">The direction.</param>
        /// <param name="gr">Existing or proposed group.</param>
        /// <returns>
        /// Ray traced result.
        /// </returns>
        public override double CalcPoint(Point3D position, LightVector direction, GROUPS gr, Random rand = null, BriroliaRender raycaster = null)
        {
            // Maps the job drive and sets the model info for the requested group; the drive is
            // unmapped again only if this call made the mapping.
            string unmappedModelFolder = Helper.MapDrive(this.JobFolder, out var alreadyMapped);
            this.Integrator.ModelInfo = new ModelDetails(unmappedModelFolder, gr);

            this.InitializeIntegrator(gr);

            // A single grid point with a four-slot result array is traced, and the first slot is
            // what this method returns.
            GridPoint p = new GridPoint(position.ToLightVector(), direction, new double[4]);

            this.Integrator.ComputeAnnualIlluminance(new List<GridPoint>() { p }, rand, gr, ProjectDetails.Instance.ClimateDaylighting.TregenzaSkySubDivision, this.CalcRegulation);

            if (!alreadyMapped)
            {
                Helper.UnMapDrive(unmappedModelFolder);
            }

            // -1 signals that the point ended with no result array.
            if (p.Results != null)
            {
                return p.Results[0];
            }

            return -1;
        }

        /// <summary>
        /// Regulation output comes from the post processor chosen in the constructor.
        /// </summary>
        public override void ProcessResult(Room room, GROUPS group, object option)
        {
            this.CalcRegulation.ProcessResults(room, group, option);
        }
    }
}

/*
 * Computes radiance at a point, illuminance at sensor grids and annual hourly illuminance by
 * running Radiance command objects (oconv, rtrace, rfluxmtx, rcontrib and rpict commands) from
 * BriroliaDir. Each point, grid and annual calculation first clears old .rin/.rou/.dmx files from
 * the task's Radiance folder. It then writes one input file of positions and normals per chunk of
 * sensors, runs one command per chunk, and reads the tab-separated output back in the same chunk
 * order. On macOS the commands are collected as text into scripts on a mapped drive, run together,
 * and read back from the local task folder. Annual runs combine each output row with sky vectors
 * into hourly values held in IterationInfo objects, and image rendering runs the rpict options
 * stored in CommandsOptions.
 */
using BridaNex;
using DravoVan.Integrator.RadianceInterface;
using DrasaVan.BusinessLayer.CBDM;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using static BridaNex.Helper;

namespace DravoVan.Integrator
{
    /// <summary>
    /// ModelInfo, inherited from the base class, supplies every folder and file path used here, and
    /// those paths are relative to BriroliaDir unless their name says otherwise.
    /// </summary>
    public class Radiance : SurfaceIntegrator
    {
        /// <summary>
        /// Render options keyed by command name; RenderSequential needs an RpictCommand stored
        /// under RpictCommand.Name.
        /// </summary>
        public Dictionary<string, RadianceCommand> CommandsOptions = new Dictionary<string, RadianceCommand>();
        /// <summary>
        /// When true, RenderSequential calls DeleteFiles(options) after PostRender; CreateOctree
        /// sets it back to true.
        /// </summary>
        public bool DeleteResources = true;

        /// <summary>
        /// Forwarded to each command's Run call.
        /// </summary>
        protected bool logCommandTexts = false;
        /// <summary>
        /// Guards commandsForMac in the macOS rtrace path, where parallel iterations append to one
        /// List&lt;T&gt;, and List&lt;T&gt; does not support concurrent Add.
        /// </summary>
        private object _lock = new object();

        /// <summary>
        /// Null until RenderSequential runs; Run appends to it, so calling Run before a render
        /// throws.
        /// </summary>
        public List<RadianceCommand> CommandsToRun;

        /// <summary>
        /// Cancel all works
        /// </summary>
        public static CancellationToken CancellationToken;

        /// <summary>
        /// Only ComputeRadiance reads MaxPathLength (negated); the grid and annual runs use
        /// PathLength instead.
        /// </summary>
        public override void SetMaxPathLength(int maxBounces)
        {
            this.MaxPathLength = maxBounces;
        }

        /// <summary>
        /// Always 1: ComputeRadiance produces its whole result from one external run.
        /// </summary>
        public override int GetIterationsForPoint()
        {
            return 1;
        }

        /// <summary>
        /// Writes a sky description for the given local time, place and weather file, then builds
        /// the octree at AggregateFilePathRelative from the model assets, that sky and the material
        /// files.
        /// </summary>
        public override void CreateOctree(DateTime localTime, DrasaVan.DataAccessLayer.Framework.LocationDetails locationInfo, string weatherFilePath)
        {
            string aggregateRelativePath = this.ModelInfo.AggregateFilePathRelative;
            // Appends "Time" on every call, so a second call gives a name ending in "TimeTime".
            this.ModelInfo.AggregateName = this.ModelInfo.AggregateName + "Time";

            this.DeleteResources = true;

            // The sky is written with the name SkyTime; the octree command below expects it at
            // SkyFolderRelative/SkyTime.rad.
            var acceleraterCreater = new RadOctreeAcceleraterCreater();
            acceleraterCreater.WriteSkyRad(ModelInfo.SkyFolder, ModelInfo.Skytype, false,
                localTime,
                locationInfo.Latitude, locationInfo.Longitude, locationInfo.Timezone,
                weatherFilePath, "SkyTime");

            // The window material is passed only if its absolute file exists; otherwise that entry
            // is an empty string.
            OconvCommand octreeCommand = new OconvCommand(this.ModelInfo.AssetFilePathRelative,
                Path.Combine(ModelInfo.SkyFolderRelative, "SkyTime.rad"),
                new string[] { this.ModelInfo.MaterialRadFilepathRelative, File.Exists(ModelInfo.MaterialWindowRadFilepath) ? this.ModelInfo.MaterialWindowRadFilepathRelative : string.Empty },
                this.ModelInfo.AggregateFilePathRelative);

            // The relative paths above resolve against BriroliaDir, the folder the command runs
            // in.
            octreeCommand.Run(this.ModelInfo.BriroliaDir);

        }

        /// <summary>
        /// Traces a single surface point: writes its position and normal to RadSpot.rin and runs
        /// rtrace against the current octree. It reads the first output line and scales the surface
        /// BRDF by the weighted channel sum; any failure is logged and rethrown.
        /// </summary>
        public override LightVector ComputeRadiance(ISect sect, Random randu, int depth, int PxlX = 0, int pxlY = 0)
        {
            try
            {
                // Clears the Radiance folder first, so a RadSpot.rou left from an earlier call
                // cannot be read as this call's result.
                InitializeFolder();
                string rinPath = Path.Combine(ModelInfo.TaskFolderRelative, "Radiance", "RadSpot.rin");
                string rouPath = Path.Combine(ModelInfo.TaskFolderRelative, "Radiance", "RadSpot.rou");

                // Input and output paths are relative to BriroliaDir; lw is 1/PixelSamples, e.g.
                // 0.25 for 4 samples.
                RtraceCommand rtraceCommand = new RtraceCommand(rinPath, rouPath, this.ModelInfo.AggregateFilePathRelative, "", this.PixelSamples, -this.MaxPathLength, this.PathLength, 1 / (double)this.PixelSamples,
                    "", "", 60, 0, 0, -1, -1, -1, -1, -1, -1, -1, -1, -1, true, true, true, false, -1);

                LightVector normal = sect.Normal;
                // The input is one line "x y z nx ny nz", written under BriroliaDir, where rtrace
                // resolves the relative .rin path.
                using (StreamWriter rteStream = File.CreateText(Path.Combine(ModelInfo.BriroliaDir, rtraceCommand.Input)))
                {
                    rteStream.WriteLine($"{sect.Position.X} {sect.Position.Y} {sect.Position.Z} {normal.X} {normal.Y} {normal.Z}");
                }
                rtraceCommand.Run(ModelInfo.BriroliaDir, this.logCommandTexts);

                var rouTracePath = Path.Combine(ModelInfo.BriroliaDir, rtraceCommand.Output);
                // A missing output file is reported with its path instead of failing later on the
                // read.
                if (!File.Exists(rouTracePath))
                {
                    throw new Exception("No result file is created: " + rouTracePath);
                }
                using (StreamReader reader = new StreamReader(rouTracePath))
                {
                    // Only the first line is used; an empty file makes ReadLine return null and
                    // Split throw.
                    var results = reader.ReadLine().Split(new char[] { '\t' });
                    LightVector lightVector = new LightVector(double.Parse(results[0]), double.Parse(results[1]), double.Parse(results[2]));
                    // Folds the three channel values into one with weights 0.265, 0.67 and 0.065,
                    // which sum to 1; e.g. (1, 2, 3) gives 0.265 + 1.34 + 0.195 = 1.8.
                    double radiance = 0.265 * lightVector.X + 0.67 * lightVector.Y + 0.065 * lightVector.Z;
                    // The BRDF gets the incoming ray direction and the normal for both remaining
                    // arguments, and the result is multiplied by the scalar value.
                    return sect.Material.Brdf(sect.Ray.Dir, normal, normal) * radiance;
                }
            }
            catch (Exception ex)
            {
                // Logged here and rethrown, so callers still see the failure.
                Logger.Log(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Computes one value per sensor for a single time. Sensors are cut into contiguous chunks,
        /// and each chunk is written and traced, in parallel or as one macOS script. Each chunk's
        /// output file is then read line by line into that chunk's sensors.
        /// </summary>
        public override void ComputeIlluminance(List<GridPoint> sensors, Random randu, Helper.GROUPS gr)
        {
            try
            {

                InitializeFolder();
                // Names the run after the group only when no name is set; an existing name is
                // kept.
                if (string.IsNullOrWhiteSpace(this.ModelInfo.AggregateName))
                {
                    this.ModelInfo.AggregateName = gr.ToString();
                }

                // Both stay -1 unless the sky is a file or overcast sky, in which case both are 0.
                double directJittering = -1, directSampling = -1;
                bool isMac = PlatFormID == PlatformID.MacOSX;
                if (ModelInfo.Skytype == SkyType.File || ModelInfo.Skytype == SkyType.Overcast)
                {
                    directJittering = directSampling = 0;
                }

                // One chunk per processor less one, at least 1; if that reaches the sensor count,
                // everything goes into one chunk, e.g. 4 sensors on 8 processors: 7 >= 4, so 1
                // chunk.
                int numProcs = Math.Max(1, Environment.ProcessorCount - 1);
                int size = sensors.Count;
                if (numProcs >= size)
                {
                    numProcs = 1;
                }
                // Integer division with the remainder going to the last chunk: 10 sensors in 3
                // chunks gives range 3 and chunks [0,3), [3,6), [6,10). The command builders use
                // the same split, which is what maps output lines back to the right sensors.
                int range = size / numProcs;

                // Default lw is 1/PixelSamples in floating point, so PixelSamples 0 gives
                // infinity; otherwise CustomLW is used.
                double lw = this.UseDefaultLW ? 1 / (double)this.PixelSamples : CustomLW;
                string[] outputpaths = isMac ? CreateAndRunRTraceCommandsMacOS(sensors, directJittering, directSampling, lw, numProcs) :
                    CreateAndRunRTraceCommands(sensors, directJittering, directSampling, lw, numProcs);

                // outputpaths has numProcs entries, one per chunk, so start and end here repeat
                // the split used when the inputs were written.
                for (int g = 0; g < outputpaths.Length; g++)
                {
                    double start = g * range;
                    double end = g == numProcs - 1 ? size : start + range;

                    string rouTracePath = Path.Combine(this.ModelInfo.BriroliaDir, outputpaths[g]);
                    if (!File.Exists(rouTracePath))
                    {
                        throw new Exception("No result is created for: " + rouTracePath);
                    }
                    using (StreamReader sr = new StreamReader(rouTracePath))
                    {
                        string line = string.Empty;
                        // Proposed runs store into slot 1 of each sensor's Results, and every other
                        // group stores into slot 0.
                        int resultIndex = GROUPS.PROPOSED == gr ? 1 : 0;
                        int i = (int)start;
                        for (; i < end; i++)
                        {
                            line = sr.ReadLine();
                            if (line == null)
                            {
                                break;
                            }
                            // A blank line still uses up sensor index i, and start is raised with
                            // it, so i - start counts only the values actually stored.
                            if (string.IsNullOrWhiteSpace(line))
                            {
                                start++;
                                continue;
                            }
                            // Only the first three tab-separated fields of a line are read.
                            var results = line.Split(new char[] { '\t' });
                            LightVector lightVector = new LightVector(double.Parse(results[0]), double.Parse(results[1]), double.Parse(results[2]));
                            double output = 0.265 * lightVector.X + 0.67 * lightVector.Y + 0.065 * lightVector.Z;
                            sensors[i].Results[resultIndex] = output;
                        }
                        // True when this chunk stored no value at all: an empty file, only blank
                        // lines, or end of file before the first result.
                        if (i == (int)start)
                        {
                            throw new Exception("No result is created for: " + rouTracePath);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Writes one Roompoints_{c}.rin per chunk and runs rtrace on it, each chunk in its own
        /// parallel iteration. Returns the .rou paths relative to BriroliaDir, indexed by chunk;
        /// Parallel.For returns only when every chunk's command has returned.
        /// </summary>
        private string[] CreateAndRunRTraceCommands(List<GridPoint> sensors, double directJittering, double directSampling, double lw, int numProcs)
        {
            int size = sensors.Count;
            int range = size / numProcs;

            string[] outputpaths = new string[numProcs];

            Parallel.For(0, numProcs, p =>
            {
                int c = p;
                double start = c * range;
                double end = c == numProcs - 1 ? size : start + range;

                string rinfileRelPath = Path.Combine(ModelInfo.TaskFolderRelative, "Radiance", string.Format("Roompoints_{0}.rin", c));
                string roufileRelPath = Path.Combine(ModelInfo.TaskFolderRelative, "Radiance", string.Format("Roompoints_{0}.rou", c));
                string octPathRel = this.ModelInfo.AggregateFilePathRelative;

                var rinfile = Path.Combine(ModelInfo.BriroliaDir, rinfileRelPath);
                // Same settings as ComputeRadiance except PathLength instead of MaxPathLength, the
                // caller's lw, jittering and sampling values, and 0 as the last argument.
                RtraceCommand rtraceCommand = new RtraceCommand(rinfileRelPath, roufileRelPath, octPathRel, "",
                    this.PixelSamples, -this.PathLength, this.PathLength, lw, "", "", 60, 0, 0,
                    directJittering, directSampling, -1, -1, -1, -1, -1, -1, -1, true, true, true, false, 0);

                // Stored by chunk index, so the caller reads results in chunk order whatever order
                // the threads finish in.
                outputpaths[c] = rtraceCommand.Output;


                // The file name carries the chunk number, so parallel iterations never write the
                // same file.
                using (StreamWriter rteStream = File.CreateText(rinfile))
                {
                    for (int i = (int)start; i < end; i++)
                    {
                        GridPoint point = sensors[i];
                        rteStream.WriteLine($"{point.Point.X} {point.Point.Y} {point.Point.Z} {point.Normal.X} {point.Normal.Y} {point.Normal.Z}");
                    }
                }
                rtraceCommand.Run(ModelInfo.BriroliaDir, this.logCommandTexts);

            });
            return outputpaths;

        }

        /// <summary>
        /// macOS variant: chunk inputs are written locally, but the rtrace commands are only
        /// collected as text, with quoted paths on the drive returned by MapDrive, and run together
        /// as one script. The returned paths are relative to BriroliaDir, like those of the other
        /// builder.
        /// </summary>
        private string[] CreateAndRunRTraceCommandsMacOS(List<GridPoint> sensors, double directJittering, double directSampling, double lw, int numProcs)
        {
            int size = sensors.Count;
            // The integer division happens before the conversion to double, so range equals the
            // int value used in ComputeIlluminance.
            double range = size / numProcs;

            string[] outputpaths = new string[numProcs];

            List<string> commandsForMac = new List<string>();
            string tagText = Tag as string ?? string.Empty;
            // Script header lines come before any rtrace line; the first sets the Radiance library
            // search path.
            commandsForMac.Add("export RAYPATH=.:/usr/local/radiance/lib");
            commandsForMac.Add("echo \"Calculating DF for " + tagText + ". Please wait... This window will close automatically.\"");
            bool isMapped;
            // isMapped decides, after the script has run, whether UnMapDrive is called.
            string mapPathAbs = Helper.MapDrive(ModelInfo.BriroliaDir, out isMapped);

            Parallel.For(0, numProcs, new Action<int>((p) =>
            {
                int i = p;
                double start = i * range;
                double end = i == numProcs - 1 ? size : start + range;

                // Command paths point into the mapped location, while rinfile below reaches the
                // same file through BriroliaDir for writing.
                var rinPathRel = Path.Combine(mapPathAbs, ModelInfo.TaskFolderRelative, "Radiance", string.Format("Roompoints_{0}.rin", i));
                var rouPathRel = Path.Combine(mapPathAbs, ModelInfo.TaskFolderRelative, "Radiance", string.Format("Roompoints_{0}.rou", i));
                var octPathRel = Path.Combine(mapPathAbs, this.ModelInfo.AggregateFilePathRelative);

                var rinfile = Path.Combine(ModelInfo.BriroliaDir, ModelInfo.TaskFolderRelative, "Radiance", string.Format("Roompoints_{0}.rin", i));
                // The paths are wrapped in double quotes, so spaces in them stay as they are (a
                // backslash inside double quotes would stay in the path).
                rinPathRel = "\"" + rinPathRel + "\"";
                rouPathRel = "\"" + rouPathRel + "\"";
                octPathRel = "\"" + octPathRel + "\"";

                RtraceCommand rtraceCommand = new RtraceCommand(rinPathRel, rouPathRel, octPathRel, "",
                    this.PixelSamples, -this.PathLength, this.PathLength, lw, "", "", 60, 0, 0,
                    directJittering, directSampling, -1, -1, -1, -1, -1, -1, -1, true, true, true, false, 0);

                // Recorded as a path relative to BriroliaDir, not the quoted mapped path, because
                // the results are read back through BriroliaDir in ComputeIlluminance.
                outputpaths[i] = Path.Combine(ModelInfo.TaskFolderRelative, "Radiance", string.Format("Roompoints_{0}.rou", i));

                using (StreamWriter rteStream = File.CreateText(rinfile))
                {
                    for (int j = (int)start; j < end; j++)
                    {
                        GridPoint point = sensors[j];
                        rteStream.WriteLine($"{point.Point.X} {point.Point.Y} {point.Point.Z} {point.Normal.X} {point.Normal.Y} {point.Normal.Z}");
                    }
                }
                // Commands are appended in completion order, not chunk order; each one writes only
                // its own chunk's .rou, so the order does not change the results.
                lock (_lock)
                { commandsForMac.Add(rtraceCommand.ToString()); }

            }));

            // Runs only after Parallel.For has finished, so every input file is written and every
            // command is in the list.
            Helper.RunScriptsAsCommandMac(this.ModelInfo.BriroliaDir, "radianceRTrace", commandsForMac);
            // UnMapDrive is called only when MapDrive reported isMapped as false.
            if (!isMapped) Helper.UnMapDrive(mapPathAbs);
            return outputpaths;
        }

        /// <summary>
        /// Matrix Based Annual Lux calculation
        /// </summary>
        /// <param name="sensors"></param>
        /// <param name="rand"></param>
        /// <param name="gr"></param>
        /// <param name="tregenzaSkySubDiv"></param>
        /// <param name="calcRegulation"></param>
        public override List<IterationInfo> ComputeAnnualIlluminance(List<GridPoint> sensors, Random rand, Helper.GROUPS gr, int tregenzaSkySubDiv, CBDMPostProcess calcRegulation)
        {
            // The folder is cleared before GetIterationInfos writes the sensors_{n}.rin inputs; in
            // the other order the fresh inputs would be deleted.
            this.InitializeFolder();
            // Splits the sensors into chunks and writes each chunk's input file through
            // WritePoint.
            var iterationsInfo = GetIterationInfos(sensors, sensors.Count, WritePoint);
            foreach (var info in iterationsInfo)
            {
                // One row per sensor in the chunk; CombineSkyAndRayMatrices later fills each row
                // with that sensor's hourly values.
                var size = info.End - info.Start;
                info.HourlyLuxValuesDc = new double[size][];
                info.HourlyLuxValuesDcd = new double[size][];
                info.HourlyLuxValuesCds = new double[size][];
            }

            // Always true here, so the Dcd and Cds stages run after the Dc stage.
            bool ddsVersion = true;
            double lw = this.UseDefaultLW ? 1 / (double)this.PixelSamples : CustomLW;
            if (PlatFormID == PlatformID.MacOSX)
            {
                CreateAndRunRFluxCommandsMacOS(sensors, iterationsInfo, calcRegulation, tregenzaSkySubDiv, lw, ddsVersion);

            }
            else
            {
                CreateAndRunRFluxCommands(sensors, iterationsInfo, calcRegulation, tregenzaSkySubDiv, lw, ddsVersion);
            }
            // Each returned info carries its Start and End and the three filled hourly arrays.
            return iterationsInfo;
        }

        /// <summary>
        /// Runs three stages per chunk, each a parallel batch of commands followed by a parallel
        /// read. Dc uses rfluxmtx on the main octree with SkyVectors, Dcd uses rfluxmtx on the Dcd
        /// octree with skyVectorsDirect, and Cds uses rcontrib on the Cds octree with
        /// skyVectorsDirect6. Each Parallel.ForEach returns only after all its iterations end, so
        /// no read starts before its chunk's command has returned.
        /// </summary>
        private void CreateAndRunRFluxCommands(List<GridPoint> sensors, List<IterationInfo> iterationsInfo,
           CBDMPostProcess calcRegulation, int tregenzaSkySubDiv, double lw, bool ddsVersion)
        {
            var skyVectorLength = calcRegulation.SkyVectors.GetLength(1);
            string skyFileName = Path.Combine(ModelInfo.SkyFolderRelative, "SkyDC.rad");

            Parallel.ForEach(iterationsInfo, info =>
            {
                // Uses the chunk's input file and the SkyDC.rad sky, and writes to the chunk's
                // .dmx path under BriroliaDir.
                var rfluxMtxCommand = new RfluxmtxCommand(info.InputPath, info.RfluxOutputPathDc,
                this.PixelSamples, -this.PathLength, this.PathLength, lw,
                skyFileName, this.ModelInfo.AggregateFilePathRelative);
                rfluxMtxCommand.Run(this.ModelInfo.BriroliaDir, this.logCommandTexts);
            });

            // Column count each output line must hold, checked in GetDaylightCoeff.
            var tregenzaSkyCols = GetTregenzaSkyPatchesCount(tregenzaSkySubDiv);
            Parallel.ForEach(iterationsInfo, info =>
            {
                var rouTracePath = Path.Combine(ModelInfo.BriroliaDir, info.RfluxOutputPathDc);
                // Each iteration writes only its own info's array.
                CombineSkyAndRayMatrices(rouTracePath, info.HourlyLuxValuesDc, tregenzaSkyCols
                    , calcRegulation, sensors, calcRegulation.SkyVectors);
            });

            if (ddsVersion)
            {
                // The Dcd and Cds octrees sit beside the main aggregate, named AggregateName plus
                // "Dcd" or "Cds" and the aggregate extension.
                string DcdOctPathRelative = Path.Combine(ModelInfo.AggregateFolderRelPath,
                    ModelInfo.AggregateName + "Dcd." + ModelInfo.AggregateExtension.ToString());
                Parallel.ForEach(iterationsInfo, info =>
                {
                    // Passes 1 and 1 where the Dc stage passes -PathLength and PathLength.
                    var rfluxMtxCommand = new RfluxmtxCommand(info.InputPath, info.RfluxOutputPathDcd,
                    this.PixelSamples, 1, 1, lw,
                    skyFileName, DcdOctPathRelative);
                    rfluxMtxCommand.Run(this.ModelInfo.BriroliaDir, this.logCommandTexts);
                });
                Parallel.ForEach(iterationsInfo, info =>
                {
                    var rouTracePath = Path.Combine(ModelInfo.BriroliaDir, info.RfluxOutputPathDcd);
                    CombineSkyAndRayMatrices(rouTracePath, info.HourlyLuxValuesDcd, tregenzaSkyCols
                        , calcRegulation, sensors, calcRegulation.skyVectorsDirect);
                });


                string CdsOctPathRelative = Path.Combine(ModelInfo.AggregateFolderRelPath,
                    ModelInfo.AggregateName + "Cds." + ModelInfo.AggregateExtension.ToString());
                Parallel.ForEach(iterationsInfo, info =>
                {
                    // The chunk's sensor count is passed in through HourlyLuxValuesCds.Length.
                    var sky6command = new RcontribCommand(info.InputPath, info.RcontribOutputPathCds,
                    256, 1, 6,
                    0.001, info.HourlyLuxValuesCds.Length, 1,
                    0, 0, true, true,
                    CdsOctPathRelative,
                    true, true, true);
                    sky6command.Run(this.ModelInfo.BriroliaDir, this.logCommandTexts);
                });

                // Cds rows are checked against the column count for subdivision 6, not the
                // caller's tregenzaSkySubDiv.
                int Sky6Cols = GetTregenzaSkyPatchesCount(6);
                Parallel.ForEach(iterationsInfo, info =>
                {
                    var rouTracePath = Path.Combine(ModelInfo.BriroliaDir, info.RcontribOutputPathCds);
                    CombineSkyAndRayMatrices(rouTracePath, info.HourlyLuxValuesCds, Sky6Cols
                        , calcRegulation, sensors, calcRegulation.skyVectorsDirect6);
                });
            }
        }

        /// <summary>
        /// macOS variant with the same three stages. Each stage's commands are written as one
        /// script after a shared header (library path, cd into the mapped folder, progress message)
        /// and run with RunScriptsAsCommandMac; the reads run in parallel after each script
        /// returns.
        /// </summary>
        private void CreateAndRunRFluxCommandsMacOS(List<GridPoint> sensors, List<IterationInfo> iterationsInfo,
           CBDMPostProcess calcRegulation, int tregenzaSkySubDiv, double lw, bool ddsVersion)
        {
            var skyVectorLength = calcRegulation.SkyVectors.GetLength(1);
            bool isMapped;
            string mapPathAbs = Helper.MapDrive(ModelInfo.BriroliaDir, out isMapped);
            // Quoted so a mapped path with spaces survives the cd in the script.
            string mapPathMac = "\"" + mapPathAbs + "\"";
            string skyFileName = Path.Combine(ModelInfo.SkyFolderRelative, "SkyDC.rad");
            string aggregateFilePath = Path.Combine(this.ModelInfo.AggregateFilePathRelative);
            string taskRadFolderAbs = Path.Combine(this.ModelInfo.TaskFolder, "Radiance");
            string tagText = Tag as string ?? string.Empty;
            var commandsForMac = new List<string>()
            { "export RAYPATH=.:/usr/local/radiance/lib",
                "cd " + mapPathMac,
                "echo \"Calculating SDA for " + tagText + ". Please wait... This window will close automatically.\""};

            Parallel.ForEach(iterationsInfo, info =>
            {
                // The IterationInfo objects are rewritten in place to quoted, mapped absolute
                // paths for the script. From here on they no longer hold BriroliaDir-relative
                // paths, so results are read back by file name under taskRadFolderAbs.
                info.InputPath = "\"" + Path.Combine(mapPathAbs, info.InputPath) + "\"";
                info.RfluxOutputPathDc = "\"" + Path.Combine(mapPathAbs, info.RfluxOutputPathDc) + "\"";
                info.RfluxOutputPathDcd = "\"" + Path.Combine(mapPathAbs, info.RfluxOutputPathDcd) + "\"";
                info.RcontribOutputPathCds = "\"" + Path.Combine(mapPathAbs, info.RcontribOutputPathCds) + "\"";
            });
            // Indexed by info.Index, which runs 0..Count-1 over the kept chunks, so the script
            // lists the commands in chunk order with no gaps.
            var rfluxDC_Commands = new string[iterationsInfo.Count];
            Parallel.ForEach(iterationsInfo, info =>
            {
                // Sky and octree paths stay relative; they resolve because the script first
                // changes into the mapped folder.
                var rfluxMtxCommand = new RfluxmtxCommand(info.InputPath, info.RfluxOutputPathDc,
                this.PixelSamples, -this.PathLength, this.PathLength, lw,
                skyFileName, aggregateFilePath);
                rfluxDC_Commands[info.Index] = rfluxMtxCommand.ToString();
            });
            // Each stage starts from a fresh copy of the header, so commands from earlier stages
            // are not repeated.
            List<string> commandsForRfluxMtxCommand = new List<string>(commandsForMac);
            commandsForRfluxMtxCommand.AddRange(rfluxDC_Commands);
            Helper.RunScriptsAsCommandMac(this.ModelInfo.BriroliaDir, "radianceRFlux_DC", commandsForRfluxMtxCommand);

            var tregenzaSkyCols = GetTregenzaSkyPatchesCount(tregenzaSkySubDiv);
            Parallel.ForEach(iterationsInfo, info =>
            {
                // GetFileName on a quoted path keeps the closing quote, e.g. sensors_0.dmx", and
                // Replace strips it before the name is joined with taskRadFolderAbs.
                var rouTracePath = Path.Combine(taskRadFolderAbs, Path.GetFileName(info.RfluxOutputPathDc).Replace("\"", ""));
                CombineSkyAndRayMatrices(rouTracePath, info.HourlyLuxValuesDc, tregenzaSkyCols
                    , calcRegulation, sensors, calcRegulation.SkyVectors);
            });

            if (ddsVersion)
            {
                string DcdOctPathRelative = Path.Combine(ModelInfo.AggregateFolderRelPath,
                    ModelInfo.AggregateName + "Dcd." + ModelInfo.AggregateExtension.ToString());

                var rfluxDCD_Commands = new string[iterationsInfo.Count];
                Parallel.ForEach(iterationsInfo, info =>
                {
                    var rfluxMtxCommand = new RfluxmtxCommand(info.InputPath, info.RfluxOutputPathDcd,
                    this.PixelSamples, 1, 1, lw,
                    skyFileName, DcdOctPathRelative);
                    rfluxDCD_Commands[info.Index] = rfluxMtxCommand.ToString();
                });
                List<string> commandsForRfluxMtxCommanDCD = new List<string>(commandsForMac);
                commandsForRfluxMtxCommanDCD.AddRange(rfluxDCD_Commands);
                Helper.RunScriptsAsCommandMac(this.ModelInfo.BriroliaDir, "radianceRFlux_DCD", commandsForRfluxMtxCommanDCD);

                Parallel.ForEach(iterationsInfo, info =>
                {
                    var rouTracePath = Path.Combine(taskRadFolderAbs, Path.GetFileName(info.RfluxOutputPathDcd).Replace("\"", ""));
                    this.CombineSkyAndRayMatrices(rouTracePath, info.HourlyLuxValuesDcd, tregenzaSkyCols
                        , calcRegulation, sensors, calcRegulation.skyVectorsDirect);
                });

                string CdsOctPathRelative = Path.Combine(ModelInfo.AggregateFolderRelPath,
                    ModelInfo.AggregateName + "Cds." + ModelInfo.AggregateExtension.ToString());

                var rfluxCDS_Commands = new string[iterationsInfo.Count];
                Parallel.ForEach(iterationsInfo, info =>
                {
                    var sky6command = new RcontribCommand(info.InputPath, info.RcontribOutputPathCds,
                    256, 1, 6,
                    0.001, info.HourlyLuxValuesCds.Length, 1,
                    0, 0, true, true,
                    CdsOctPathRelative,
                    true, true, true, 0, true);
                    rfluxCDS_Commands[info.Index] = sky6command.ToString();
                });
                List<string> commandsForRfluxMtxCommanCDS = new List<string>(commandsForMac);
                commandsForRfluxMtxCommanCDS.AddRange(rfluxCDS_Commands);

                Helper.RunScriptsAsCommandMac(this.ModelInfo.BriroliaDir, "radianceRFlux_CDS", commandsForRfluxMtxCommanCDS);

                int Sky6Cols = GetTregenzaSkyPatchesCount(6);
                Parallel.ForEach(iterationsInfo, info =>
                {
                    var rouTracePath = Path.Combine(taskRadFolderAbs, Path.GetFileName(info.RcontribOutputPathCds).Replace("\"", ""));
                    this.CombineSkyAndRayMatrices(rouTracePath, info.HourlyLuxValuesCds, Sky6Cols
                        , calcRegulation, sensors, calcRegulation.skyVectorsDirect6);
                });
            }
        }

        /// <summary>
        /// Matrix Based Annual Lux calculation
        /// </summary>
        /// <param name="sensors"></param>
        /// <param name="rand"></param>
        /// <param name="gr"></param>
        /// <param name="tregenzaSkySubDiv"></param>
        /// <param name="calcRegulation"></param>
        public override void ComputeAnnualDirectIlluminance(List<GridPoint> sensors, Random rand, Helper.GROUPS gr, int tregenzaSkySubDiv, CBDMPostProcess calcRegulation)
        {
            // Direct-only annual run: only the Cds stage is computed, and then each sensor's
            // hourly values are folded into its Results.
            this.InitializeFolder();
            var iterationsInfo = GetIterationInfos(sensors, sensors.Count, WritePoint);
            foreach (var info in iterationsInfo)
            {
                int size = info.End - info.Start;
                // Only the Cds array is allocated; the Dc and Dcd arrays are left unset on these
                // infos.
                info.HourlyLuxValuesCds = new double[size][];
            }

            if (PlatFormID == PlatformID.MacOSX)
            {
                CreateAndRunRFluxDirectOnlyCommandsMacOS(sensors, iterationsInfo, calcRegulation);
            }
            else
            {
                CreateAndRunRFluxDirectOnlyCommands(sensors, iterationsInfo, calcRegulation);
            }

            // Each chunk writes only its own sensors' Results, and chunks do not overlap.
            Parallel.ForEach(iterationsInfo, info =>
            {
                for (int i = 0; i < info.HourlyLuxValuesCds.Length; i++)
                {
                    // res starts null and is passed by ref for every hourly value in turn, so
                    // UpdateAchievedTargets builds one result array across the whole row.
                    double[] res = null;
                    foreach (double lux in info.HourlyLuxValuesCds[i])
                    {
                        calcRegulation.UpdateAchievedTargets(lux, ref res);
                    }
                    // Row i of the chunk is sensor Start + i, e.g. row 2 of chunk [6,10) is sensor
                    // 8; a row left null by a short output file makes the foreach above throw.
                    sensors[i + info.Start].Results = res;
                }
            });
        }

        /// <summary>
        /// Runs rcontrib for every chunk against the Cds octree, then reads each chunk's output
        /// with skyVectorsDirect6.
        /// </summary>
        private void CreateAndRunRFluxDirectOnlyCommands(List<GridPoint> sensors, List<IterationInfo> iterationsInfo,
           CBDMPostProcess calcRegulation)
        {
            string CdsOctPathRelative = Path.Combine(ModelInfo.AggregateFolderRelPath,
                ModelInfo.AggregateName + "Cds." + ModelInfo.AggregateExtension.ToString());
            Parallel.ForEach(iterationsInfo, info =>
            {
                var sky6command = new RcontribCommand(info.InputPath, info.RcontribOutputPathCds,
                256, 1, 6,
                0.001, info.HourlyLuxValuesCds.Length, 1,
                0, 0, true, true,
                CdsOctPathRelative,
                true, true, true, -1);
                sky6command.Run(this.ModelInfo.BriroliaDir, this.logCommandTexts);
            });

            int Sky6Cols = GetTregenzaSkyPatchesCount(6);
            Parallel.ForEach(iterationsInfo, info =>
            {
                var rouTracePath = Path.Combine(ModelInfo.BriroliaDir, info.RcontribOutputPathCds);
                CombineSkyAndRayMatrices(rouTracePath, info.HourlyLuxValuesCds, Sky6Cols
                    , calcRegulation, sensors, calcRegulation.skyVectorsDirect6);
            });
        }

        /// <summary>
        /// macOS variant: rewrites the chunk paths to quoted mapped paths and builds one script of
        /// rcontrib commands. It runs the script, then reads each result one after another from
        /// taskRadFolderAbs, logging progress steps.
        /// </summary>
        private void CreateAndRunRFluxDirectOnlyCommandsMacOS(List<GridPoint> sensors, List<IterationInfo> iterationsInfo,
           CBDMPostProcess calcRegulation)
        {

            bool isMapped;
            string mapPathAbs = Helper.MapDrive(ModelInfo.BriroliaDir, out isMapped);
            string mapPathMac = "\"" + mapPathAbs + "\"";
            string tagText = Tag as string ?? string.Empty;
            string taskRadFolderAbs = Path.Combine(this.ModelInfo.TaskFolder, "Radiance");
            var commandsForMac = new List<string>()
            { "export RAYPATH=.:/usr/local/radiance/lib",
                "cd " + mapPathMac,
                "echo \"Calculating ASE for " + tagText + ". Please wait... This window will close automatically.\""};

            // Paths are rewritten in place, so these infos keep the quoted mapped paths after the
            // call.
            foreach (var info in iterationsInfo)
            {
                info.InputPath = "\"" + Path.Combine(mapPathAbs, info.InputPath) + "\"";
                info.RcontribOutputPathCds = "\"" + Path.Combine(mapPathAbs, info.RcontribOutputPathCds) + "\"";
            }
            Helper.Logger.Log("Step 3 A");

            string CdsOctPathRelative = Path.Combine(ModelInfo.AggregateFolderRelPath,
               ModelInfo.AggregateName + "Cds." + ModelInfo.AggregateExtension.ToString());
            var rfluxCDS_Commands = new string[iterationsInfo.Count];
            Helper.Logger.Log("Step 3 B");
            Parallel.ForEach(iterationsInfo, info =>
            {
                var sky6command = new RcontribCommand(info.InputPath, info.RcontribOutputPathCds,
                256, 1, 6,
                0.001, info.HourlyLuxValuesCds.Length, 1,
                0, 0, true, true,
                CdsOctPathRelative,
                true, true, true, -1, true);
                rfluxCDS_Commands[info.Index] = sky6command.ToString();
            });
            Helper.Logger.Log("Step 3 C");
            List<string> commandsForRfluxMtxCommanCDS = new List<string>(commandsForMac);
            commandsForRfluxMtxCommanCDS.AddRange(rfluxCDS_Commands);

            Helper.Logger.Log("Step 3 D");

            Helper.RunScriptsAsCommandMac(this.ModelInfo.BriroliaDir, "radianceRFluxDirect_CDS", commandsForRfluxMtxCommanCDS);
            int Sky6Cols = GetTregenzaSkyPatchesCount(6);
            // Reads run one after another here; each call still writes only its own info's array.
            foreach (var info in iterationsInfo)
            {
                var rouTracePath = Path.Combine(taskRadFolderAbs, Path.GetFileName(info.RcontribOutputPathCds).Replace("\"", ""));
                Helper.Logger.Log("Step 4 " + rouTracePath);
                CombineSkyAndRayMatrices(rouTracePath, info.HourlyLuxValuesCds, Sky6Cols
                    , calcRegulation, sensors, calcRegulation.skyVectorsDirect6);
                Helper.Logger.Log("Step 5");
            }
        }

        /// <summary>
        /// Writes the chunk's sensors, one per line, as the string forms of Point and Normal, to
        /// InputPath under BriroliaDir; it serves as the writeData callback of GetIterationInfos.
        /// </summary>
        private void WritePoint(IterationInfo info, object input)
        {
            var sensors = (List<GridPoint>)input;
            using (StreamWriter writer = File.CreateText(Path.Combine(this.ModelInfo.BriroliaDir, info.InputPath)))
            {
                for (int i = info.Start; i < info.End; i++)
                {
                    writer.WriteLine(string.Format("{0} {1}", sensors[i].Point, sensors[i].Normal));
                }
            }
        }

        /// <summary>
        /// Splits totalSize items into up to ProcessorCount - 1 contiguous chunks (at least 1),
        /// names each chunk's files after its chunk number, and lets writeData write the input. It
        /// returns only the non-empty chunks. Unlike ComputeIlluminance, numProcs is forced to 1
        /// only for a single item, so small inputs produce empty chunks that are dropped.
        /// </summary>
        public List<IterationInfo> GetIterationInfos(object input, int totalSize, Action<IterationInfo, object> writeData)
        {

            var taskRadFolder = Path.Combine(ModelInfo.TaskFolder, "Radiance");
            // Creates the folder the input files go into; an existing folder is left as it is.
            Directory.CreateDirectory(taskRadFolder);
            string taskRadFolderRelative = Path.Combine(ModelInfo.TaskFolderRelative, "Radiance");

            int numProcs = Math.Max(1, Environment.ProcessorCount - 1);
            int size = totalSize;
            if (size == 1)
            {
                numProcs = 1;
            }

            // With 10 items and 3 chunks, range is 3, giving [0,3), [3,6), [6,10); with 0 items
            // every chunk is empty and the list comes back empty.
            int range = size / numProcs;
            List<IterationInfo> iterationsInfo = new List<IterationInfo>();
            for (int c = 0; c < numProcs; c++)
            {
                var i = c;
                var info = new IterationInfo();
                // Set before the emptiness check, but only kept chunks are added, so the kept
                // Index values run 0, 1, 2... with no gaps.
                info.Index = iterationsInfo.Count;
                info.Start = i * range;
                info.End = i == numProcs - 1 ? size : info.Start + range;
                // Empty chunks are dropped. With 3 sensors and 7 chunks the range is 0, so only
                // the last chunk [0,3) is kept, with Index 0 (its files keep the number 6).
                if (info.End > info.Start)
                {
                    // File names use the chunk number c, not Index.
                    info.InputPath = Path.Combine(taskRadFolderRelative, string.Format("sensors_{0}.rin", i));
                    info.RtraceOutputPath = Path.Combine(taskRadFolderRelative, string.Format("sensors_{0}.dat", i));

                    info.RfluxOutputPathDc = Path.Combine(taskRadFolderRelative, string.Format("sensors_{0}.dmx", i));
                    info.RfluxOutputPathDcd = Path.Combine(taskRadFolderRelative, string.Format("sensors_{0}_Dcd.dmx", i));
                    info.RcontribOutputPathCds = Path.Combine(taskRadFolderRelative, string.Format("sensors_{0}_Cds.dmx", i));

                    info.DCGlareOutputPath = Path.Combine(taskRadFolderRelative, string.Format("sensors_{0}.ga", i));

                    // With a null writeData, no input file is written.
                    if (writeData != null)
                    {
                        writeData.Invoke(info, input);
                    }
                    iterationsInfo.Add(info);
                }
            }

            return iterationsInfo;
        }

        /// <summary>
        /// Reads up to hourlyLuxValues.Length data rows from an output matrix file and turns each
        /// row into daylight coefficients. These are multiplied by skyVectors, storing one hourly
        /// array per sensor row. Throws if the file is missing or holds no data row; with fewer
        /// data rows than expected, the remaining rows stay null.
        /// </summary>
        private void CombineSkyAndRayMatrices(string outputPath, double[][] hourlyLuxValues, int cols,
           CBDMPostProcess calcRegulation, List<GridPoint> sensors, double[,] skyVectors)
        {

            if (!File.Exists(outputPath))
            {
                throw new Exception("No result is created for: " + outputPath);
            }
            using (StreamReader sr = new StreamReader(outputPath))
            {
                string line = string.Empty;
                int i = 0;
                for (int length = hourlyLuxValues.Length; i < length; i++)
                {
                    line = sr.ReadLine();
                    if (line == null)
                    {
                        break;
                    }
                    // Blank lines, lines starting with '#' and lines starting with a letter are
                    // skipped; i-- cancels the loop's i++, so the next data line fills the same
                    // row.
                    if (string.IsNullOrWhiteSpace(line) || line.StartsWith("#") || char.IsLetter(line[0]))
                    {
                        i--;
                        continue;
                    }
                    // Fields are tab-separated; GetDaylightCoeff checks their count against cols.
                    var results = line.Split(new char[] { '\t' });
                    var dayLightCoeffs = GetDaylightCoeff(results, cols);
                    hourlyLuxValues[i] = MultiplyDaylightCoeffsBySkyVectors(calcRegulation, dayLightCoeffs, skyVectors);
                }
                // i counts stored rows, so 0 means no data row was found.
                if (i == 0)
                {
                    throw new Exception("No result is created for: " + outputPath);
                }
            }
        }

        /// <summary>
        /// Parses a split row into numcols triples; the row must have exactly 3 * numcols + 1
        /// fields. For example, numcols 2 needs 7 fields: triples come from fields 0-2 and 3-5, and
        /// field 6 is not read.
        /// </summary>
        private LightVector[] GetDaylightCoeff(string[] ar, int numcols)
        {
            // Used only in the error message.
            int totalcols = ar.Length / 3;
            if (ar.Length % 3 != 1 || ar.Length / 3 != numcols)
            {
                throw new Exception(string.Format("dc columns count {0} does not match that of sky vector {1}", totalcols, numcols));
            }
            LightVector[] daylightCoeffs = new LightVector[numcols];
            // Holds the last field index read; on a parse failure it is written to the console
            // before the exception is rethrown.
            int index = -1;
            int i = 0;
            try
            {
                for (; i < numcols; i++)
                {
                    // C# evaluates arguments left to right, so the three increments read three
                    // consecutive fields in order.
                    daylightCoeffs[i] = new LightVector(double.Parse(ar[index = index + 1]), double.Parse(ar[index = index + 1]), double.Parse(ar[index = index + 1]));
                }
            }
            catch (Exception ex)
            {
                Console.Write(index);
                throw ex;
            }
            return daylightCoeffs;
        }

        /// <summary>
        /// Makes sure TaskFolder/Radiance exists and, by default, deletes the .rou, .rin and .dmx
        /// files in it, so results from earlier runs cannot be read back as new ones.
        /// </summary>
        protected virtual void InitializeFolder(bool deleteOldfiles = true)
        {
            string taskRadFolder = Path.Combine(this.ModelInfo.TaskFolder, "Radiance");
            Directory.CreateDirectory(taskRadFolder);
            if (deleteOldfiles)
            {
                DeleteFiles(new string[] { taskRadFolder }, new string[] { "*.rou", "*.rin", "*.dmx" });
            }
        }

        /// <summary>
        /// Empty hook that RenderSequential calls when DeleteResources is true; overrides can
        /// remove their own intermediate files.
        /// </summary>
        protected virtual void DeleteFiles(RadianceCommand options)
        {
        }

        /// <summary>
        /// Deletes the files matching each pattern in each folder; missing folders are skipped, and
        /// a file that fails to delete is logged while the rest are still tried.
        /// </summary>
        protected void DeleteFiles(string[] folders, string[] formats)
        {
            for (int i = 0; i < folders.Length; i++)
            {
                DirectoryInfo directory = new DirectoryInfo(folders[i]);
                if (directory.Exists)
                {
                    for (int j = 0; j < formats.Length; j++)
                    {
                        FileInfo[] files = directory.GetFiles(formats[j]);
                        if (files != null)
                        {
                            for (int k = 0; k < files.Length; k++)
                            {
                                try
                                {
                                    files[k].Delete();
                                }
                                catch (Exception ex)
                                {
                                    Helper.Logger.Log(ex);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs rcontrib -version into a temp file and throws if the reported major.minor is below
        /// 5.2; e.g. a second word 5.1.3 gives Version(5,1) &lt; 5.2 and throws. No file, empty
        /// text or fewer than two words pass without error.
        /// </summary>
        public void CheckRadianceVersion()
        {
            try
            {
                System.Version minversion = new System.Version(5, 2);
                var tempFile = string.Format("{0}\\rad-version.txt", Helper.GetTempFolder());
                // Clears output from an earlier check so it cannot be read as this one's;
                // File.Delete does not throw when the file is absent.
                File.Delete(tempFile);
                RunCommands(string.Format("rcontrib -version > \"{0}\"", tempFile), "", true);
                if (File.Exists(tempFile))
                {
                    var text = File.ReadAllText(tempFile);
                    if (!string.IsNullOrWhiteSpace(text))
                    {
                        // The version is taken as the second space-separated word; only its first
                        // two dot-separated parts are parsed, and a part that is not a number
                        // makes int.Parse throw.
                        var verstr = text.Split(' ');
                        if (verstr != null && verstr.Length > 1)
                        {
                            var versionParts = verstr[1].Split('.');
                            if (new System.Version(int.Parse(versionParts[0]), int.Parse(versionParts[1])) < minversion)
                            {
                                throw new Exception($"Current installed version of Radiance:{verstr[1]}{Environment.NewLine}Radiance version 5.2.0 is needed for annual images.");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The base returns null; overrides supply defaults for a given quality value.
        /// </summary>
        public virtual RadianceCommand GetDefaultParameters(int quality)
        {
            return null;
        }

        /// <summary>
        /// The programs render the whole image in one run, so nothing is done per pixel.
        /// </summary>
        public override void Render(int pxlX, int pxlY, Random rand) { }

        /// <summary>
        /// Both entry points do the same work, since the image is rendered in one run.
        /// </summary>
        public override void RenderParallel(Random rand) { RenderSequential(rand); }

        /// <summary>
        /// Runs the rpict options set in CommandsOptions once for the whole image, then the
        /// post-render step, then deletes the intermediate files when DeleteResources is set.
        /// </summary>
        public override void RenderSequential(Random randu)
        {
            // The lookup throws KeyNotFoundException if no command is stored under this name, and
            // the cast throws InvalidCastException if the stored command is not an RpictCommand.
            var options = (RpictCommand)CommandsOptions[RpictCommand.Name];
            // A new list per render, so CommandsToRun holds only this render's commands.
            CommandsToRun = new List<RadianceCommand>();
            Render(options);
            PostRender(options);
            // Deletion comes last, after PostRender, so a post step in an override still finds the
            // files.
            if (DeleteResources) DeleteFiles(options);
            // Counted once per whole image, since the image is produced in one run.
            IterationCounter++;
        }

        /// <summary>
        /// The default runs rpict once; overrides can run more commands, and Run records each one.
        /// </summary>
        protected virtual void Render(RpictCommand options) { Run(options); }

        protected virtual void PostRender(RadianceCommand options) { }

        /// <summary>Runs the command in BriroliaDir and records it in CommandsToRun.</summary>
        protected void Run(RadianceCommand command)
        {
            // Recorded before running, so a command that throws is still in the list.
            CommandsToRun.Add(command);
            command.Run(ModelInfo.BriroliaDir, logCommandTexts);
        }
    }
}

/*
 * Ray-traces illuminance under a single sky distribution for room grid points, facade sensors and
 * single points, and passes room results to a daylight factor post processor chosen by regulation.
 * Each entry point maps the job drive, sets the integrator's model info, then calls
 * InitializeIntegrator to select the existing or proposed scene before tracing. It unmaps the
 * drive only if it made the mapping. CalcRooms and CalcFacade set the static
 * SkyIlluminance.SkyDistribution from the SkyDistribution setting before tracing.
 * ClimateDaylightCalc overrides CalcRooms, CalcRoom and CalcPoint but reuses InitializeIntegrator
 * and the integrator built here.
 */
namespace DravoVan.BusinessLayer.Calculation
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using BridaNex;
    using DrasaVan.BusinessLayer.Calculation;
    using DrasaVan.BusinessLayer.CBDM;
    using DrasaVan.BusinessLayer.DiagramType;
    using DrasaVan.BusinessLayer.Settings;
    using DrasaVan.DataAccessLayer.Framework;
    using DravoVan.Integrator;
    using static BridaNex.Helper;

    /// <summary>
    /// Raytracing calcuation declarations
    /// </summary>
    internal class DaylightFactorCalc : CalculationBll
    {
        /// <summary>
        /// Daylight factor regulation results processor
        /// </summary>
        DFPostProcess dfPostProcess = null;

        /// <summary>
        /// Gets or sets the integrator.
        /// </summary>
        /// <value>The integrator.</value>
        public SurfaceIntegrator Integrator { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DaylightFactorCalc"/> class.
        /// </summary>
        /// <param name="raytracingMethod">The calculation.</param>
        /// <param name="regulation">The program.</param>
        public DaylightFactorCalc(RaytracingMethod raytracingMethod, Regulations regulation) : base(0, 0)
        {
            // The integrator uses the given ray tracing method and the project's Tregenza sky
            // subdivision; the remaining factory arguments are the same for every instance.
            this.Integrator = IntegratorFactory.Create(raytracingMethod,
                                                        ProjectDetails.Instance.ClimateDaylighting.TregenzaSkySubDivision,
                                                        ImageMode.UseExisting,
                                                        ShadingMode.PATH,
                                                        1.0,
                                                        default(DateTime),
                                                        default(DateTime),
                                                        60, null);
            // The post processor depends only on the regulation; ProcessResult forwards room
            // results to it.
            this.dfPostProcess = DFPostProcess.GetInstance(regulation);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DaylightFactorCalc"/> class.
        /// </summary>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="regulation">The program.</param>
        public DaylightFactorCalc(int width, int height, Regulations regulation) : base(0, 0)
        {
            // Same integrator settings as the other constructor, except that the method is always
            // Brirolia.
            this.Integrator = IntegratorFactory.Create(RaytracingMethod.Brirolia, ProjectDetails.Instance.ClimateDaylighting.TregenzaSkySubDivision, ImageMode.UseExisting, ShadingMode.PATH, 1.0, default(DateTime), default(DateTime), 60, null);
            this.dfPostProcess = DFPostProcess.GetInstance(regulation);
        }

        /// <summary>
        /// Calculates the rooms, used by DC, DF and EDS
        /// </summary>
        /// <param name="rooms">The = rooms list</param>
        /// <param name="renderGroups">renderEX = checking</param>
        /// <returns>
        /// Regular return is -1 for success and 0 for abort
        /// </returns>
        public override int CalcRooms(List<Room> rooms, List<GROUPS> renderGroups)
        {
            // An empty list returns -1, the success code, without mapping the drive.
            if (rooms.HasNoElement())
            {
                return -1;
            }

            // Only ROLDF runs take the bounce count from the project; other types keep the
            // integrator's current path length.
            if (this.CalcType == CalculationType.ROLDF)
            {
                this.Integrator.PathLength = ProjectDetails.Instance.ROLDFBounces;
            }

            bool renderEx = renderGroups.Contains(GROUPS.EXISTING);
            bool renderPr = renderGroups.Contains(GROUPS.PROPOSED);

            Console.WriteLine("Regulation: " + this.dfPostProcess.Regulation.ToString());
            Console.WriteLine("\nRay tracer: {0}, Iterations: {1} Bounces: {2} Sky: {3}\n", this.Integrator.Type.ToString(), this.Integrator.PixelSamples, this.Integrator.PathLength, this.SkyDistribution);
            Console.WriteLine("{0} Rooms...", rooms.Count);
            // alreadyMapped records whether the drive was mapped before this call; each exit below
            // unmaps only when it was not.
            var unmappedModelFolder = Helper.MapDrive(this.JobFolder, out bool alreadyMapped);
            this.Integrator.ModelInfo = new ModelDetails(unmappedModelFolder, GROUPS.PROPOSED);
            this.Integrator.ModelInfo.Skytype = this.SkyDistribution;
            // The sky is built once per call from the SkyDistribution setting, with zero numeric
            // arguments, DateTime.Now and an empty string, and stored in the static field, so it
            // replaces any sky set by an earlier call; MakeMax100 is then applied to it.
            SkyIlluminance.SkyDistribution = SkyIlluminanceFactory.CreateBySkyType(this.SkyDistribution, 0, 0, 0, DateTime.Now, string.Empty, 1);
            SkyIlluminance.SkyDistribution.MakeMax100();
            for (int r = 0; r < rooms.Count; r++)
            {
                var room = rooms[r];
                Console.WriteLine("{0}.{1}", r + 1, room.UniqueId);

                // An exception in either group is logged with the room id and stack trace, the
                // room goes into EntityErrorList, and the loop continues. If the existing group
                // throws, the proposed group of that room is skipped.
                try
                {
                    if (renderEx)
                    {
                        if (this.Abort)
                        {
                            if (!alreadyMapped)
                            {
                                Helper.UnMapDrive(unmappedModelFolder);
                            }

                            return 0;
                        }

                        this.CalcRoom(room, GROUPS.EXISTING);
                    }

                    if (renderPr)
                    {
                        if (this.Abort)
                        {
                            if (!alreadyMapped)
                            {
                                Helper.UnMapDrive(unmappedModelFolder);
                            }

                            return 0;
                        }

                        this.CalcRoom(room, GROUPS.PROPOSED);
                    }
                }
                catch (Exception ex)
                {
                    string str = string.Format("{0}: {1}\n", room.UniqueId, ex.Message);
                    Logger.Log(str + ex.StackTrace);
                    this.EntityErrorList.Add(room);
                }
            }

            // The drive is unmapped only when this method mapped it. An abort return also
            // unmaps it.
            if (!alreadyMapped)
            {
                Helper.UnMapDrive(unmappedModelFolder);
            }

            return -1;
        }

        /// <summary>
        /// Calculates the facade sensors.
        /// </summary>
        /// <param name="meshes">The meshes.</param>
        /// <param name="gr">The gr.</param>
        /// <param name="vertexCalculation">if set to <c>true</c> [vertex calculation].</param>
        /// <param name="skySubdivAng">The sky subdiv ang.</param>
        public override void CalcFacade(List<Mesh> meshes, List<GROUPS> gr, bool vertexCalculation, double skySubdivAng = 5)
        {
            // Facade sensors need no room list; the model info starts at the proposed group, and
            // InitializeIntegrator switches the group before each pass.
            var unmappedModelFolder = Helper.MapDrive(this.JobFolder, out bool alreadyMapped);
            this.Integrator.ModelInfo = new ModelDetails(unmappedModelFolder, GROUPS.PROPOSED);

            bool calcEx = gr.Contains(GROUPS.EXISTING);
            bool calcPr = gr.Contains(GROUPS.PROPOSED);

            SkyIlluminance.SkyDistribution = SkyIlluminanceFactory.CreateBySkyType(this.SkyDistribution, 0, 0, 0, DateTime.Now, string.Empty, 1);
            SkyIlluminance.SkyDistribution.MakeMax100();
            List<GridPoint> points = new List<GridPoint>();

            // Vertex mode places one sensor per mesh vertex, facing along its normal; otherwise
            // there is one sensor per quad at its face centre, facing along the face normal.
            if (vertexCalculation)
            {
                foreach (Mesh mesh in meshes)
                {
                    foreach (Vertex v in mesh.Vertices)
                    {
                        // Both slots start at -1; slot 0 is scaled after the existing pass and
                        // slot 1 after the proposed pass.
                        v.Results = new double[] { -1, -1 };

                        // Offsetting 0.005 along the normal lifts the sensor just off the surface
                        // it belongs to.
                        points.Add(new GridPoint(
                            v.Point.ToLightVector().Extent(v.Normal, 0.005),
                            v.Normal,
                            v.Results));
                    }
                }
            }
            else
            {
                foreach (Mesh mesh in meshes)
                {
                    foreach (Quad q in mesh.Quads)
                    {
                        q.Results = new double[] { -1, -1 };
                        LightVector n = q.Face.Normal.ToLightVector();

                        points.Add(new GridPoint(
                            q.Face.Centre.ToLightVector().Extent(n, 0.005),
                            n,
                            q.Results));
                    }
                }
            }

            Console.WriteLine("Ray tracer: {0}\n", this.Integrator.Type.ToString());
            Console.WriteLine("calculating {0} sensors\n", points.Count);
            // One Random is shared by both group passes.
            var rand = new Random();
            if (calcEx)
            {
                this.InitializeIntegrator(GROUPS.EXISTING);
                this.Integrator.ComputeIlluminance(points, rand, GROUPS.EXISTING);
                for (int j = 0; j < points.Count; j++)
                {
                    // Scales by 0.01, so a raw 250 becomes 2.5; only slot 0 changes here, and slot
                    // 1 is left for the proposed pass.
                    points[j].Results[0] = points[j].Results[0] * 0.01;
                }
            }

            if (calcPr)
            {
                this.InitializeIntegrator(GROUPS.PROPOSED);
                this.Integrator.ComputeIlluminance(points, rand, GROUPS.PROPOSED);
                for (int j = 0; j < points.Count; j++)
                {
                    // The same 0.01 scaling applies to the proposed slot, for example 180 becomes
                    // 1.8.
                    points[j].Results[1] = points[j].Results[1] * 0.01;
                }
            }

            if (!alreadyMapped)
            {
                Helper.UnMapDrive(unmappedModelFolder);
            }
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
            var unmappedModelFolder = Helper.MapDrive(this.JobFolder, out bool alreadyMapped);
            this.Integrator.ModelInfo = new ModelDetails(unmappedModelFolder, gr);

            this.InitializeIntegrator(gr);
            // The sample count comes from the integrator; each loop step below is one radiance
            // evaluation, and the mean of all of them is taken.
            double numsensors = this.Integrator.GetIterationsForPoint();

            LightVector result = new LightVector();

            LightVector origin = position.ToLightVector();
            // The tangent frame around the direction orients the triangle. It carries a white
            // diffuse material at index 0, and each sample starts from a hit on it at the given
            // point.
            LightVector.CreateAxis(direction, out LightVector tangent, out LightVector bitangent);
            LightTriangle areaShape = new LightTriangle();
            areaShape.Tangent = tangent;
            areaShape.Normal = direction;
            areaShape.Mesh = new LightMesh();
            areaShape.Mesh.Materials.Add(0, new DrasaVan.DataAccessLayer.Framework.Materials.Diffuse(LightVector.One));

            for (int i = 0; i < numsensors; i++)
            {
                // Each sample builds a hit at the origin, with the incoming ray along the negative
                // direction, and its radiance is multiplied by π before summing.
                ISect isect = new ISect(areaShape, new LightRay(origin, -areaShape.Normal, 0), 0);
                result += this.Integrator.ComputeRadiance(isect, rand, 0, 0, 0) * Math.PI;
            }

            result /= numsensors;

            if (!alreadyMapped)
            {
                Helper.UnMapDrive(unmappedModelFolder);
            }

            // The averaged RGB is reduced to one value with weights 0.265, 0.670 and 0.065, which
            // sum to 1, so equal channels of 2 give 2.
            return 0.265 * result.X + 0.670 * result.Y + 0.065 * result.Z;
        }

        /// <summary>
        /// Calculates room.
        /// </summary>
        /// <param name="room">The room.</param>
        /// <param name="gr">Existing or proposed group.</param>
        protected virtual void CalcRoom(Room room, GROUPS gr)
        {
            // The group's scene must be selected before tracing; CalcRooms sets the model info
            // before this is called.
            this.InitializeIntegrator(gr);
            const int seed = -1;
            // seed is -1, so this always builds an unseeded Random; a seed of 0 or more would give
            // repeatable samples.
            Random rand = seed > -1 ? new Random(seed) : new Random();

            this.Integrator.Tag = room.UniqueId;

            // Results are written onto the room's grid points; ProcessResult later forwards them
            // to the post processor.
            this.Integrator.ComputeIlluminance(room.AreaGridPoints, rand, gr);
        }

        public override void ProcessResult(Room room, GROUPS gr, object options)
        {
            this.dfPostProcess.ProcessResult(room, gr, options);
        }

        /// <summary>
        /// ModelInfo must already be set, because its group and aggregate name are written here;
        /// each caller assigns it first.
        /// </summary>
        protected virtual void InitializeIntegrator(GROUPS gr)
        {
            // Scene is null when the group has no scene, and in that case the sky colour step is
            // skipped.
            this.Integrator.Scene = gr == GROUPS.EXISTING ? ExistingScene : ProposedScene;
            if (this.Integrator.Scene != null)
            {
                this.Integrator.Scene.SkyColor = LightVector.One; // radiance.hdr has been customized by sky illuminance
            }

            this.Integrator.ModelInfo.GroupName = gr;
            this.Integrator.ModelInfo.AggregateName = gr.ToString();
            // The bounce limit is reset from settings on every call, for either group.
            this.Integrator.SetMaxPathLength(Settings.Instance.ConfigSection.Raytracing.MaxBounces);
            this.Integrator.ShadowRays = 0;
        }

        /// <summary>
        /// Keeps lights that are not delta lights and whose shape tag is in lightTags, in array
        /// order; with no match it returns an empty array.
        /// </summary>
        private DrasaVan.DataAccessLayer.Framework.Light[] GetAreaLights(DrasaVan.DataAccessLayer.Framework.Light[] allLights, HashSet<string> lightTags)
        {
            List<DrasaVan.DataAccessLayer.Framework.Light> areaLightsList = new List<DrasaVan.DataAccessLayer.Framework.Light>();
            for (int i = 0; i < allLights.Length; i++)
            {
                var light = allLights[i];
                if (!light.IsDelta && lightTags.Contains(light.Shape.Tag))
                {
                    areaLightsList.Add(light);
                }
            }

            return areaLightsList.ToArray();
        }
    }
}

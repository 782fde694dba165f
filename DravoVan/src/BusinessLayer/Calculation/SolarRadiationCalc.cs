/*
 * Computes cumulative solar radiation on facade meshes. Sensors are built from either mesh
 * vertices or quad face centres, each starting with a two-slot result array of -1. A Tregenza
 * cumulative sky is generated once from the weather file over the configured solar test start and
 * end times. Then, for each requested group, CalcSensors sets the model info, nudges the sensor
 * points, compiles the scene with OconvCommand and calls ComputeIlluminance. Any exception is
 * logged and recorded as a placeholder Quad in EntityErrorList. The drive is unmapped only when
 * this method mapped it.
 */
using BridaNex;
using DravoVan.BusinessLayer.Calculation;
using DravoVan.Integrator;
using DravoVan.Integrator.RadianceInterface;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.BusinessLayer.DiagramType;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.IO;

namespace DravoVan.BusinessLayer.Calculation
{
    internal class SolarRadiationCalc : ClimateDaylightCalc
    {
        #region Constructors

        public SolarRadiationCalc(Helper.RaytracingMethod method) : base(method, Helper.CalculationType.SolarRadiation)
        {
            // Solar radiation doesn't satisfy russian roullette
            Integrator.PathLength = 1;
        }

        #endregion Constructors

        public override void CalcFacade(List<Mesh> meshes, List<Helper.GROUPS> grps, bool vertexCalculation, double div)
        {
            var proposedsceneroot = Helper.MapDrive(JobFolder, out var wasMapped);

            try
            {

                var sensors = new List<GridPoint>();
                // Vertex mode uses each vertex's own normal, while quad mode uses the face centre
                // and face normal.
                if (vertexCalculation)
                {
                    foreach (var m in meshes)
                    {
                        foreach (var v in m.Vertices)
                        {
                            v.Results = new[] { -1.0, -1.0 };
                            sensors.Add(new GridPoint(v.Point.ToLightVector(), v.Normal, v.Results));
                        }
                    }
                }
                else
                {
                    foreach (var m in meshes)
                    {
                        foreach (var q in m.Quads)
                        {
                            q.Results = new[] { -1.0, -1.0 };
                            sensors.Add(new GridPoint(q.Face.Centre.ToLightVector(), q.Face.Normal.ToLightVector(), q.Results));
                        }
                    }
                }

                // Built before either group pass, so the existing and proposed runs share the same
                // cumulative sky.
                SkyIlluminance.SkyDistribution = SkyIlluminanceFactory.CreateBySkyType(Helper.SkyType.TREGENZA, 0, 0, 0, DateTime.Now, "", -1);
                SkyIlluminance.SkyDistribution.GenerateCumulativeSky(Path.Combine(proposedsceneroot, "Assets"), ProjectDetails.Instance.WeatherFilePath, ProjectDetails.Instance.ClimateDaylighting.SolarTestStartTime, ProjectDetails.Instance.ClimateDaylighting.SolarTestEndTime);

                Console.WriteLine($"\nCalculating {sensors.Count} sensors..");

                Console.WriteLine("\nRay tracer: {0}\n", Integrator.Type.ToString());
                var rand = new Random();

                // The existing group runs before the proposed one. Both use the same sensor list
                // and the same Random instance.
                if (grps.Contains(Helper.GROUPS.EXISTING))
                {
                    Integrator.Scene = CalculationBll.ExistingScene;
                    CalcSensors(sensors, Helper.GROUPS.EXISTING, rand);
                }
                if (grps.Contains(Helper.GROUPS.PROPOSED))
                {
                    Integrator.Scene = CalculationBll.ProposedScene;
                    CalcSensors(sensors, Helper.GROUPS.PROPOSED, rand);
                }
            }
            catch (Exception ex)
            {
                var s = $"CalcFacade: {ex.Message}\n";
                Helper.Logger.Log(s + ex.StackTrace);
                var fake = new Quad() { Name = "Solar Radiation Quad" };
                EntityErrorList.Add(fake);
            }
            if (!wasMapped)
            {
                Helper.UnMapDrive(proposedsceneroot);

            }

        }

        /// <summary>
        /// Offsets each sensor point in place by 0.1 along its normal, always checking against
        /// ProposedScene whatever the group. It then compiles the octree and computes illuminance
        /// for the group.
        /// </summary>
        private void CalcSensors(List<GridPoint> sensors, Helper.GROUPS gr, Random rand)
        {
            Integrator.ModelInfo = new ModelDetails(JobFolder, gr, Helper.AggregateMethod.Multiple);
            // Appending the calculation type gives this calculation its own aggregate file name.
            Integrator.ModelInfo.AggregateName += CalcType.ToString();
            foreach (var s in sensors)
            {
                s.Point = AdjustViewPointForBackFaces(s.Point, s.Normal, 0.1, CalculationBll.ProposedScene);
            }

            // The window material file is passed only if it exists on disk; otherwise an empty
            // string takes its place.
            new OconvCommand(Integrator.ModelInfo.AssetFilePathRelative,
                             Path.Combine(Integrator.ModelInfo.SkyFolderRelative, "SkyCumulative.rad"),
                             new[]
                            {
                                                     File.Exists(Integrator.ModelInfo.MaterialWindowRadFilepath) ? Integrator.ModelInfo.MaterialWindowRadFilepathRelative : string.Empty,
                                                     Integrator.ModelInfo.MaterialRadFilepathRelative
                            },
                             Integrator.ModelInfo.AggregateFilePathRelative,
                             false,
                             "").Run(Integrator.ModelInfo.BriroliaDir, false);
            Integrator.ComputeIlluminance(sensors, rand, gr);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DrasaVan.BusinessLayer.CBDM;
using BridaNex;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.Materials;
using BSDFTypes = BridaNex.Helper.BSDFTypes;

namespace DravoVan.Integrator
{
    /// <summary>
    /// Radiance based on the integration of the coefficients with the scaled Tregenza Sky
    /// </summary>
    internal class CoefficientIntegrator : PathIntegrator
    {
        /// <summary>
        /// The coefficients for each reinhartSky patch.
        /// </summary>
        public LightVector[] Coefficients { get; set; }

        /// <summary>
        /// Populated by the light dome for faster illuminance calculation at each sensor nodes
        /// </summary>
        public LightVector[] CumulativeSkyVectors;

        /// <summary>
        /// The subdivided sky dome used to find the patch of a direction.
        /// </summary>
        public ReinhartSky reinhartSky;

        /// <summary>
        /// Initializes a new instance of the <see cref="CoefficientIntegrator"/> class.
        /// </summary>
        public CoefficientIntegrator(int subdiv)
        {
            // With a subdivision of zero or less, no sky is created, and GetPatchNo calls would
            // then fail on a null sky.
            if (subdiv > 0)

            {
                reinhartSky = new ReinhartSky(subdiv);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CoefficientIntegrator"/> class.
        /// The settings are copied from another integrator.
        /// </summary>
        public CoefficientIntegrator(SurfaceIntegrator integratorCopy)
        {
            this.AreaLights = integratorCopy.AreaLights;
            this.ImageMode = integratorCopy.ImageMode;
            this.ImageFilm = integratorCopy.ImageFilm;
            this.PathLength = integratorCopy.PathLength;
            this.ModelInfo = integratorCopy.ModelInfo;
            this.Scene = integratorCopy.Scene;
            this.ShadowRays = integratorCopy.ShadowRays;
            this.PixelSamples = integratorCopy.PixelSamples;
            this.Type = Helper.RaytracingMethod.PATHTRACE;
            // The cast throws unless the source integrator is a CoefficientIntegrator, so the
            // settings can only be copied from another instance of this class.
            reinhartSky = ((CoefficientIntegrator)integratorCopy).reinhartSky;
        }

        /// <summary>
        /// Evaluate a path from the illuminance node to the reinhartSky dome.
        /// </summary>
        /// <param name="sect">Intersection point in 3D space</param>
        /// <param name="randu">Density randomizer</param>
        /// <param name="bounces">The amount of path bounces already taken</param>
        /// <returns></returns>
        public override LightVector ComputeRadiance(ISect sect, Random randu, int bounces, int PxlX = 0, int pxlY = 0)
        {
            LightVector result = LightVector.Zero;
            LightVector throughput = LightVector.One;
            double etaScale = 1.0;
            BSDFTypes sampledType = BSDFTypes.BSDF_ALL;
            do
            {
                double pdf;
                double reflectance;
                LightVector wi;
                LightVector f = sect.Material.SampleBrdf(sect, randu, out wi, out pdf, out reflectance, out sampledType);
                // A zero pdf or zero BRDF ends the walk, because dividing by it would produce NaN.
                if (pdf == 0.0 || f == LightVector.Zero)
                    break;
                throughput *= f * (reflectance / pdf);

                // Possibly terminate the path with Russian roulette.
                if (!sampledType.HasFlag(BSDFTypes.BSDF_SPECULAR))
                {
                    bounces += 1; // pbrt currently ignores specular light bounces and it does not count them.
                }
                // Russian roulette begins only after PathLength non-specular bounces;
                // MaxPathLength is a hard limit.
                if (bounces > PathLength)
                {
                    // Survive the roulette.
                    double q = sect.Material.Reflectivity.Dot(LightVector.One) / 3.0;
                    if (bounces > MaxPathLength || randu.NextDouble() > q)
                    {
                        break;
                    }
                    throughput /= q;
                }
                LightRay newRay = new LightRay(sect.Position, wi, LightRay.Epsilon);
                // A null result means the ray left the scene without hitting anything.
                sect = Scene.Trace(newRay, false, true, true, true, "-1");

                if (ISect.IsNull(sect))
                {
                    //intersection not found; reinhartSky light dome or the wall behind the case light
                    if (wi.Z > 0.0)
                    {
                        //the light dome
                        int patch = reinhartSky.GetPatchNo(wi);
                        // Coefficients must be allocated before the walk, or this line throws.
                        Coefficients[patch] += throughput;
                        break; //path ended                       
                    }
                    else
                    {
                        break;
                    }
                }
            } while (PathLength > 0);

            return result;
        }

        /// <summary>
        /// http://www.luxrender.net/wiki/SampleIntegratorExample
        /// Evaluate direct irradiance from first bounce of the intersection point
        /// </summary>
        /// <param name="sect"></param>
        /// <param name="randu"></param>
        /// <param name="throughput"></param>
        /// <param name="outdoorHit"></param>
        private void DirectRadiance(ISect sect, Random randu, LightVector throughput, bool outdoorHit)
        {
            // Direct light is sampled only on entities with a negative type code and on materials
            // that are not delta.
            if (sect.Thing.EntityType < 0 && sect.Material.IsDelta() == false)
            {
                // from PBRT            
                if (outdoorHit == false && Scene.Lights.Length > 0)
                {
                    DirectRadianceOneLight(sect, randu, throughput);
                }
            }
        }

        /// <summary>
        /// Computes the radiation from one light only. Up to two sampling methods are taken
        /// into account (sample_one_light())
        /// </summary>
        private void DirectRadianceOneLight(ISect sect, Random randu, LightVector throughput)
        {
            double pdfLightpick = 0.0;
            // A light is chosen according to its power; its pick probability divides the
            // contribution below.
            Light currentLight = LightSampler.GetPowerDistribution(Scene.Lights, sect.Position, randu.NextDouble(), out pdfLightpick);
            if (currentLight != null)
            {
                DirectRadiance(currentLight, sect, randu, ShadowRays, throughput, pdfLightpick);
            }
        }

        /// <summary>
        /// Compute liminance contribution of one area light.
        /// </summary>
        /// <param name="light"></param>
        /// <param name="sect"></param>
        /// <param name="randu"></param>
        private void DirectRadiance(Light light, ISect sect, Random randu, int nSamples, LightVector throughput, double pdfLightpick)
        {
            Sample[] lightSamples;
            lightSamples = nSamples == 1 ? sampler.Random(randu, nSamples) : sampler.Stratify(randu, nSamples);
            LEntity hitSomething = null;
            for (int i = 0; i < nSamples; ++i)
            {
                double lightPdf;
                LightVector lightPos = light.Sample(sect.Position, lightSamples[i].X, lightSamples[i].Y, out lightPdf);
                // A sample with zero density ends every remaining sample for this light.
                if (lightPdf <= 0.0)
                    break;
                LightVector lightDir = lightPos - sect.Position;
                lightDir.Normalize();
                // A window light contributes only from directions that point upward.
                if (light.IsWindow && lightDir.Z < 0.0)
                    continue;
                LightRay shadowRay = new LightRay(sect.Position, lightDir, LightRay.Epsilon);
                double cosAtLight = sect.Normal.Dot(shadowRay.Dir);
                if (cosAtLight <= 0.0)
                    continue;
                ISect lightIsect = ISect.Null;
                if (Scene.IsVisibile(shadowRay, light.Shape, hitSomething, RenderBackface, out lightIsect))
                {
                    //Compute patch
                    int patch = reinhartSky.GetPatchNo(lightDir);
                    LightVector localBrdf = sect.Material.Brdf(sect, lightDir);
                    // Each visible sample is weighted by the cosine divided by its light pdf, pick
                    // pdf and sample count, which makes the sum over nSamples an estimate.
                    Coefficients[patch] += throughput * localBrdf * (cosAtLight / (lightPdf * pdfLightpick * nSamples));
                }
                else
                {
                    // The blocking object is passed to the next visibility test for this light.
                    hitSomething = lightIsect.Thing; //is true when a shadow from a inner object appears. for next light sample.
                }
            }
        }
        /// <summary>
        /// Set all sky coefficients to 0.0 after evaluation of a sensor node.
        /// </summary>
        public void ResetCoefficient(double val)
        {
            // Resetting works on each component in place, so the array itself is kept.
            int n = Coefficients.Length;
            for (int i = 0; i < n; i++)
            {
                Coefficients[i].X = val;
                Coefficients[i].Y = val;
                Coefficients[i].Z = val;
            }
        }

        
        /// <summary>
        /// Adds the coefficient-weighted cumulative sky values per channel, then scales by pi over
        /// the sample count; for example, 100 samples give a factor of about 0.0314.
        /// </summary>
        private double ComputeCumulativeIrradiance(int subPixelSamples)
        {
            int patchMax = Coefficients.Length;
            LightVector finallit = LightVector.Zero;
            for (int i = 0; i < patchMax; i++)
            {
                LightVector cumulativeSkyVector = CumulativeSkyVectors[i];
                finallit.X += Coefficients[i].X * cumulativeSkyVector.X;
                finallit.Y += Coefficients[i].Y * cumulativeSkyVector.Y;
                finallit.Z += Coefficients[i].Z * cumulativeSkyVector.Z;
            }
            LightVector irradiance = finallit * (Math.PI / subPixelSamples);
            return Helper.ToScalarRadiation(irradiance.X, irradiance.Y, irradiance.Z, false);
        }

        /// <summary>
        /// Compute true global irradiance by sampling the sky coefficients of the sensor and adding all illuminance contributions.
        /// </summary>
        /// <returns></returns>
        private double ComputeCumulativeIrradiance(LightTriangle surface, LightVector sensorPos, LightVector sensorNormal, int seed)
        {
            // Coefficients are reset before every sensor so no earlier sensor's contribution
            // remains.
            ResetCoefficient(0.0);
            Random rand = new Random(seed);
            int subPixelSamples = PixelSamples;
            for (int i = 0; i < subPixelSamples; i++)
            {
                ISect isectTest = new ISect(surface, new LightRay(sensorPos, -sensorNormal, 0), 0);
                ComputeRadiance(isectTest, rand, 0);
            }            
            return ComputeCumulativeIrradiance(subPixelSamples);
        }

        private void ComputeSolarRadiation(List<GridPoint> sensors, Random randu, Helper.GROUPS gr)
        {
            foreach (GridPoint gp in sensors)
            {
                LightVector.CreateAxis(gp.Normal, out LightVector tangent, out LightVector binormal);
                LightTriangle tri = new LightTriangle()
                {
                    Tangent = tangent,
                    Normal = gp.Normal,
                    Mesh = new LightMesh()
                };
                tri.Mesh.Materials.Add(0, new DrasaVan.DataAccessLayer.Framework.Materials.Diffuse(LightVector.One));
                // The point is moved 0.001 along the normal, which changes the stored sensor
                // position for good.
                gp.Point = gp.Point.Extent(gp.Normal, 0.001);
                // A fixed seed makes each sensor's result repeatable from run to run.
                double locGp_Irradiance = ComputeCumulativeIrradiance(tri, gp.Point, gp.Normal, 123);
                gp.Results[0] = locGp_Irradiance;
            }
        }

        public override List<IterationInfo> ComputeAnnualIlluminance(List<GridPoint> sensors, Random rand, Helper.GROUPS gr, int tregenzaSkySubDiv, CBDMPostProcess calcRegulation)
        {
            ComputeAnnualIlluminanceParallel(sensors, rand, gr, tregenzaSkySubDiv, calcRegulation);
            // Results are written into each sensor's Results, so no iteration info is returned.
            return null;
        }

        public void ComputeAnnualIlluminanceParallel(List<GridPoint> sensors, Random rand, Helper.GROUPS gr, int tregenzaSkySubDiv, CBDMPostProcess calcRegulation)
        {
            int subPixelSamples = PixelSamples;
            int nSensors = sensors.Count;
            int skypatchesCount = GetTregenzaSkyPatchesCount(tregenzaSkySubDiv);
            // Seeds are drawn in order before the parallel loop so each sensor gets the same seed
            // on every run.
            int[] seeds = new int[nSensors];
            for (int i = 0; i < nSensors; i++)
            {
                seeds[i] = rand.Next();
            }

            Parallel.For<CoefficientIntegrator>(0, sensors.Count,
                () => {
                    // Each worker thread gets its own integrator with a fresh coefficient array.
                    return new CoefficientIntegrator(this) { Coefficients = new LightVector[skypatchesCount] };
                },
                (int i, ParallelLoopState loopState, CoefficientIntegrator coeffIntegrator) =>
            {
                GridPoint gp = sensors[i];
                // This calls ComputeDaylightCoeffMatrix on coeffIntegrator, so each thread uses
                // its own coefficient array.
                gp.Results = coeffIntegrator.ComputeDaylightCoeffMatrix(gp, subPixelSamples, null, seeds[i], calcRegulation);

                return coeffIntegrator;
            }, (CoefficientIntegrator coeff) => { return; });
        }

        public void ComputeAnnualIlluminanceSequencial(List<GridPoint> sensors, Random rand, Helper.GROUPS gr, int tregenzaSkySubDiv, CBDMPostProcess calcRegulation)
        {
            Coefficients = new LightVector[GetTregenzaSkyPatchesCount(tregenzaSkySubDiv)];
            int subPixelSamples = PixelSamples;
            for (int i = 0; i < sensors.Count; i++)
            {
                GridPoint gp = sensors[i];
                // A seed of -1 tells ComputeDaylightCoeffMatrix to use the shared generator
                // instead of a seeded one.
                gp.Results = ComputeDaylightCoeffMatrix(gp, subPixelSamples, rand, -1, calcRegulation);
            }
        }        

        private double[] ComputeDaylightCoeffMatrix(GridPoint gp, int subPixelSamples, Random rand, int seed, CBDMPostProcess calcRegulation)
        {
            LightVector.CreateAxis(gp.Normal, out LightVector tang, out LightVector bitang);
            LightTriangle tri = new LightTriangle()
            {
                Tangent = tang,
                Normal = gp.Normal,
                Mesh = new LightMesh()
            };
            tri.Mesh.Materials.Add(0, new DrasaVan.DataAccessLayer.Framework.Materials.Diffuse(LightVector.One));
            // The reset must come after Coefficients is allocated and before sampling begins.
            ResetCoefficient(0.0);

            Random numberGenerator = seed == -1 ? rand : new Random(seed);
            for (int j = 0; j < subPixelSamples; j++)
            {
                ISect isectTest = new ISect(tri, new LightRay(gp.Point, -tri.Normal, 0), 0);
                ComputeRadiance(isectTest, numberGenerator, 0);
            }

            for (int i = 0; i < Coefficients.Length; i++)
            {
                // Scales the patch sums by pi over the sample count to turn them into daylight
                // coefficients.
                Coefficients[i] *= Math.PI / subPixelSamples;
            }

            double[] Lk = null;

            //multiply dcm coefficient with sky definition standardized by PVALregulation (CIE, Perez, F)
            double[] calculatedMFR = MultiplyDaylightCoeffsBySkyVectors(calcRegulation, Coefficients, calcRegulation.SkyVectors);

            // Each sky-vector result is passed in turn, and Lk is built up by reference across the
            // calls.
            for (int i = 0; i < calculatedMFR.Length; i++) calcRegulation.UpdateAchievedTargets(calculatedMFR[i], ref Lk);
            return Lk;
        }
    }
}

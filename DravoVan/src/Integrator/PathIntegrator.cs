/*
 * Computes radiance for image pixels and illuminance for sensor points by Monte Carlo path
 * tracing. Render picks a jittered point in the pixel and traces a camera ray. A miss is shaded as
 * sky. A hit is either shaded with a white diffuse surface for illuminance images or resolved to
 * emission plus ComputeRadiance, and the result is added to ImageFilm. ComputeRadiance extends the
 * path hit by hit: it adds direct light from DirectRadiance, scales throughput by sampled BRDF
 * weights, and stops on a sky miss, a zero sample or Russian roulette. ComputeIlluminance runs the
 * same loop in parallel from each sensor, using per-sensor seeds.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BridaNex;
using DrasaVan.BusinessLayer.DiagramType;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.Materials;
using BSDFTypes = BridaNex.Helper.BSDFTypes;

namespace DravoVan.Integrator
{
    internal class PathIntegrator : SurfaceIntegrator
    {
        public override void Render(int pxlX, int pxlY, Random rand)
        {
            LightVector L = new LightVector();
            // Each coordinate gets a uniform offset in [0,1), so pixel (10,4) is sampled somewhere
            // in [10,11) by [4,5).
            var pixel = new LightVector(pxlX + rand.NextDouble(), pxlY + rand.NextDouble(), 0); // Jittered for anti-aliasing
            LightRay ray = Scene.Camera.GenerateRay(pixel.X, pixel.Y, rand.NextDouble(), rand.NextDouble());
            ISect sect = Scene.Trace(ray, true, true, true, RenderBackface, "-1");
            if (ISect.IsNull(sect))
            {
                // With no ground, a downward miss gets one constant radiance: 0.2 of the sky
                // distribution's maximum, divided by π.
                if (Scene.Ground == null && ray.Dir.Z < 0)
                {
                    //Construct the standard sky brightness distribution for conventional skies
                    L = new LightVector(SkyIlluminance.SkyDistribution.Max * 0.2 / Math.PI);
                }
                else
                {
                    var skyLum = SkyTexture == null ? Scene.SkyColor : SkyTexture.CalcLuminance(ray.Dir);
                    // The atmosphere model is used only while IterationCounter is zero, and its
                    // result is multiplied by PixelSamples; otherwise the sky luminance is
                    // weighted by the sky distribution in the ray direction.
                    L = MultipleScatteringSky && IterationCounter == 0 ? Atmosph.ComputeIncidentLight(ray, rand, 8, 4) * PixelSamples : skyLum * SkyIlluminance.SkyDistribution.CalcLuminance(ray.Dir);
                }
            }
            else if (ImageMode == Helper.ImageMode.Illuminance || ImageMode == Helper.ImageMode.IlluminanceHdr)
            {
                // The hit keeps its normal, tangent and tag but gets a unit-albedo diffuse
                // material, so that π times its outgoing radiance reads as incident illuminance
                // whatever the real surface is.
                LightTriangle planarSurfce = new LightTriangle { Normal = sect.Normal, Tangent = sect.Thing.TangentAt(sect.Position) };
                planarSurfce.Tag = sect.Thing.Tag;
                planarSurfce.Mesh = new LightMesh();
                planarSurfce.Mesh.Materials.Add(0, new Diffuse(LightVector.One));
                ISect sect2 = new ISect(planarSurfce, sect.Ray, sect.Dist);
                L = ComputeRadiance(sect2, rand, 0) * Math.PI;
            }
            else
            {
                // The camera hit's emission is added here because ComputeRadiance starts with
                // lastSpecular false and skips emission at the first hit.
                L = sect.Material.Emission + ComputeRadiance(sect, rand, 0, pxlX, pxlY);
            }
            ImageFilm.AddToPixel(pxlX, pxlY, pixel, L);
        }

        public override LightVector ComputeRadiance(ISect sect, Random randu, int bounces, int PxlX = 0, int pxlY = 0)
        {
            // After a diffuse bounce, emission is left out because DirectRadiance already counted
            // those lights; adding it too would count them twice.
            bool lastSpecular = false;
            LightVector L = LightVector.Zero;
            LightVector pathThroughput = LightVector.One;

            var flags = BSDFTypes.BSDF_NONE;
            do
            {
                if (lastSpecular)
                {
                    L += sect.Material.Emission * pathThroughput;
                }


                // Direct light is gathered only for negative EntityType values and non-delta
                // materials, since a delta BSDF cannot be evaluated toward a sampled light
                // direction.
                if (sect.Thing.EntityType < 0 && !sect.Material.IsDelta())
                {
                    L += DirectRadiance(sect, randu) * pathThroughput;
                }


                // In SolarOnly mode a sun-type material ends the path with simple shading instead
                // of sampling further.
                if (ShadingMode == Helper.ShadingMode.SolarOnly && sect.Material.BSDFType == BSDFTypes.BSDF_Sun)
                {
                    L += pathThroughput * GetSimpleShading(sect);
                    return L;
                }


                double pdf, cos;
                var f = sect.Material.SampleBrdf(sect, randu, out LightVector nextDir, out pdf, out cos, out flags);    // f = f(wo, wi)/pdf(x)
                // A zero pdf or zero BRDF means no further direction can carry energy, so the path
                // ends.
                if (pdf == 0d || f == LightVector.Zero) { break; }
                // In Combined mode, sun-type materials on entities with EntityType above -3 pass
                // throughput unchanged.
                if (ShadingMode == Helper.ShadingMode.Combined && sect.Material.BSDFType == BSDFTypes.BSDF_Sun && sect.Thing.EntityType > -3)
                { f = LightVector.One; }

                pathThroughput *= f * (cos / pdf);

                // This decides whether emission at the next hit is counted on the next pass of the
                // loop.
                lastSpecular = flags.HasFlag(BSDFTypes.BSDF_SPECULAR) || flags.HasFlag(BSDFTypes.BSDF_GLOSSY);

                // Transmissive events do not consume the bounce budget, so paths through several
                // panes are not cut short.
                if (!flags.HasFlag(BSDFTypes.BSDF_TRANSMISSIVE))
                {
                    bounces++;
                }

                // Russian roulette: past PathLength the path survives with the mean reflectivity;
                // for reflectivity (0.6,0.3,0.3) that is 0.4, and survivors divide throughput by
                // 0.4 to keep the estimate unbiased. Past MaxPathLength the path always stops.
                if (bounces > PathLength)
                {
                    var continueProb = sect.Material.Reflectivity.Dot(LightVector.One) / 3.0;
                    if (bounces > MaxPathLength || randu.NextDouble() > continueProb)
                    {
                        break;
                    }

                    pathThroughput /= continueProb;
                }


                // The ray object of the current hit is reused, moved to the hit point along the
                // sampled direction.
                sect.Ray.SetRay(sect.Position, nextDir, LightRay.Epsilon);
                sect = Scene.Trace(sect.Ray, lastSpecular, true, true, true, "-1");
                if (ISect.IsNull(sect))
                {
                    // An escaping path collects sky luminance in its last sampled direction,
                    // weighted by the accumulated throughput.
                    L += pathThroughput * SkyIlluminance.SkyDistribution.CalcLuminance(nextDir);
                    break;
                }
            } while (PathLength > 0);

            return L;
        }

        /// <summary>
        /// Adds one power-sampled scene light, when shadow rays are enabled, lights exist and the
        /// mode is not SolarOnly, plus the sun with a single sample whenever a sun is present.
        /// </summary>
        protected LightVector DirectRadiance(ISect sect, Random randu)
        {
            LightVector L = LightVector.Zero;

            if (ShadowRays > 0 && Scene.Lights.Length > 0 && ShadingMode != Helper.ShadingMode.SolarOnly)
            {
                L = DirectRadianceOneLight(sect, randu);
            }


            if (Scene.Sun != null)
            {
                L += DirectRadianceShperical(Scene.Sun, sect, randu, 1);
            }


            return L;
        }

        private LightVector DirectRadianceOneLight(ISect sect, Random randu)
        {
            double pdf = 0;
            // The light is picked with probability pdf based on its power at this position;
            // dividing by pdf makes one light stand for all of them.
            Light light = LightSampler.GetPowerDistribution(Scene.Lights, sect.Position, randu.NextDouble(), out pdf);
            if (light != null)
            {
                return DirectRadianceShperical(light, sect, randu, ShadowRays) / pdf;
            }

            return LightVector.Zero;
        }

        protected virtual LightVector DirectRadianceShperical(Light light, ISect sect, Random randu, int nSamples)
        {
            // A single sample is drawn purely at random; more samples are stratified over the unit
            // square.
            var initStratifiedSample = nSamples == 1 ? sampler.Random(randu, nSamples) : sampler.Stratify(randu, nSamples);
            LightVector L = LightVector.Zero;
            LEntity visibilityMask = null;
            LightVector normal = sect.Normal;
            // The normal is turned to face the side the ray came from, so cosine tests work for
            // back-side hits.
            if (sect.Ray.Dir.Dot(normal) > 0) { normal *= -1; }
            for (var i = 0; i < nSamples; ++i)
            {
                var lightSample = light.SampleSphericalAngle(sect.Position, initStratifiedSample[i].X, initStratifiedSample[i].Y, out double angularProb);
                // A non-positive angular pdf ends all remaining samples, but the sum is still
                // divided by the full nSamples.
                if (angularProb <= 0) { break; }

                var direction = lightSample - sect.Position;
                direction.Normalize();
                // Window lights contribute only from directions pointing upward.
                if (light.IsWindow && direction.Z < 0) { continue; }
                LightRay ray = new LightRay(sect.Position, direction, LightRay.Epsilon);
                double cosine = normal.Dot(ray.Dir);
                if (cosine <= 0) { continue; }
                ISect sect1 = ISect.Null;
                // After an occluded sample, the blocking entity is passed as the mask to later
                // visibility tests.
                var visible = Scene.IsVisibile(ray, light.Shape, visibilityMask, RenderBackface, out sect1);
                LightVector bounceThroughput = LightVector.One;
                LightVector brdf = sect.Material.Brdf(sect, direction);
                // A zero BRDF toward one sample skips that sample only.
                if (brdf.IsZero()) { continue; }
                // Transmissive occluders are followed by sampling their BSDF and retracing from
                // the occluder; throughput accumulates until a sample is not transmissive, the pdf
                // is zero, or the light becomes visible.
                while (!visible && sect1.Material.BSDFType.HasFlag(BSDFTypes.BSDF_TRANSMISSIVE))
                {
                    var f = sect1.Material.SampleBrdf(sect1, randu, out LightVector newDir, out double pdb, out double cos, out var flags);
                    if (pdb == 0 || !flags.HasFlag(BSDFTypes.BSDF_TRANSMISSIVE))
                    { break; }
                    bounceThroughput *= f * (cos / pdb);
                    ray = new LightRay(sect1.Position, newDir, LightRay.Epsilon);
                    visible = Scene.IsVisibile(ray, light.Shape, visibilityMask, RenderBackface, out sect1);
                }
                if (visible)
                {
                    L += light.Le(lightSample, direction) * bounceThroughput * brdf * (cosine / angularProb);
                }
                else { visibilityMask = sect1.Thing; }
            }

            // Skipped and occluded samples add nothing but still count, so the result is the mean
            // over all nSamples.
            return L / nSamples;
        }

        /// <summary>
        /// Unlike the angular variant, this version samples a point on the light's area and weights
        /// it with GeometryKernel.
        /// </summary>
        private LightVector DirectRadianceArea(Light light, ISect sect, Random randu, int nSamples)
        {
            LightVector L = LightVector.Zero;
            var initStratifiedSample = nSamples == 1 ? sampler.Random(randu, nSamples) : sampler.Stratify(randu, nSamples);
            var normal = sect.Normal;
            if (sect.Ray.Dir.Dot(normal) > 0) { normal *= -1; }
            for (int i = 0; i < nSamples; i++)
            {
                var lightSample = light.Sample(sect.Position, initStratifiedSample[i].X, initStratifiedSample[i].Y, out double pdf);
                if (pdf <= 0) { return L; }

                LightVector direction = lightSample - sect.Position;
                // The squared distance must be taken before Normalize, which sets the length to
                // one.
                double sqrDist = direction.Dot(direction);
                direction.Normalize();

                var ray = new LightRay(sect.Position, direction, LightRay.Epsilon);
                var sect1 = ISect.Null;
                if (Scene.IsVisibile(ray, light.Shape, null, RenderBackface, out sect1))
                    {
                    var scatteringPdf = 1.0; // PDF of radiance leaving ray towards camera
                    var brdf = sect.Material.Brdf(sect, direction);
                    L += light.Le(lightSample, direction) * brdf * (scatteringPdf * GeometryKernel(ray.Dir, normal, light.NormalAt(lightSample), sqrDist, light.IsWindow) / pdf);
                }
            }
            return L / nSamples;
        }

        public override void ComputeIlluminance(List<GridPoint> sensors, Random randu, Helper.GROUPS gr)
        {
            // The EXISTING group writes to slot 0 of Results; every other group writes to slot 1.
            int resIndx = gr != Helper.GROUPS.EXISTING ? 1 : 0;
            // All sensors share one mesh whose only material is unit-albedo diffuse.
            LightMesh wmesh = new LightMesh();
            wmesh.Materials.Add(0, new Diffuse(LightVector.One));
            int ucount = sensors.Count;
            // Seeds are drawn in order before the parallel loop, so each sensor gets its own
            // Random instance. Results then depend only on randu's state.
            int[] seeds = new int[ucount];
            for (int i = 0; i < ucount; i++)
            {
                seeds[i] = randu.Next();
            }

            Parallel.For(0,
            ucount,
            i =>
            {
                LightVector L = new LightVector();
                var sensorPoint = sensors[i];
                LightVector.CreateAxis(sensorPoint.Normal, out var tangent, out LightVector _);
                var planarSurfce = new LightTriangle
                {
                    Tangent = tangent,
                    Normal = sensorPoint.Normal,
                    Mesh = wmesh
                };
                Random detRnd = new Random(seeds[i]);
                for (int s = 0; s < PixelSamples; s++)
                {
                    // The ray points into the surface along the negative normal, so
                    // DirectRadianceShperical keeps the normal as it is.
                    var sect = new ISect(planarSurfce, new LightRay(sensorPoint.Point, -sensorPoint.Normal, 0), 0);
                    L += ComputeRadiance(sect, detRnd, 0, 0, 0);
                }

                // Radiance is averaged over samples and multiplied by π, as for the white diffuse
                // surface in Render.
                L *= Math.PI / PixelSamples;
                // The channel weights sum to 1, so a grey L of (1,1,1) stores exactly 1.
                sensorPoint.Results[resIndx] = 0.265 * L.X + 0.67 * L.Y + 0.065 * L.Z;
            });
        }
    }
}

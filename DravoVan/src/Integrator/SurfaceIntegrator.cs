using BridaNex;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.CBDM;
using DrasaVan.BusinessLayer.DiagramType;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.AccelerateDataStructure;
using DrasaVan.Notification;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DravoVan.Integrator
{
    /// <summary>
    /// Main base class for rendering integrator concrete types (PathTracing).
    /// </summary>
    public abstract class SurfaceIntegrator
    {
        /// <summary>
        /// Gets or sets the rendering method
        /// </summary>
        public Helper.RaytracingMethod Type;
        public int MaxPathLength = 10;
        public bool UseDefaultLW = true;
        protected LightSampler LightSampler;
        public Light[] AreaLights;
        public int LightParticles;
        public int ShadowRays;
        public int PixelSamples;
        public int PathLength;
        protected Sampler sampler;

        /// <summary>
        /// Gets or sets the Path Tracing iteration counter
        /// </summary>
        public int IterationCounter;

        /// <summary>
        /// Gets or sets the luminance of artificial lighting
        /// </summary>
        public double CustomLW;

        /// <summary>
        /// Gets or sets the shading mode for rendering e.g. direct light, lighting
        /// </summary>
        public Helper.ShadingMode ShadingMode;
        public Helper.ImageMode ImageMode = Helper.ImageMode.HDR;

        /// <summary>
        /// Render Back Face (default: yes/true).
        /// </summary>
        public bool RenderBackface = true;

        /// <summary>
        /// Geometry term between a point and a light sample: cos at the point times cos at the
        /// light over squared distance. Returns 0 when either cosine is negative, i.e. the two
        /// faces do not see each other.
        /// </summary>
        protected double GeometryKernel(LightVector dirXtoLight, LightVector nX, LightVector nLight, double dist2, bool isWindow)
        {
            double cosine_x = dirXtoLight.Dot(nX);
            // For a window the light normal is taken to face along the direction from the point,
            // so the sign flip used for other emitters is skipped.
            var cosine_light = isWindow ? dirXtoLight.Dot(nLight) : (-dirXtoLight).Dot(nLight);

            if (cosine_x < 0 || cosine_light < 0)
                return 0;

            // Stabilze for near zero distance value
            const double Tolerance = 1e-8;
            // Clamping the squared distance keeps the result finite when the sample lies almost on
            // the point; e.g. dist2 = 0 gives cosines / 1e-8 rather than infinity.
            if (dist2 < Tolerance)
                dist2 = Tolerance;

            return cosine_x * cosine_light / dist2;
        }

        /// <summary>
        /// Gets or sets the internal notification system to monitor progress information and errors
        /// </summary>
        public Events Events;

        public ModelDetails ModelInfo;
        public AccelarateIntersect Scene;

        /// <summary>
        /// Get or set the image object to store rendered pixel result.
        /// </summary>
        public ImageFilm ImageFilm;

        public object Tag = String.Empty;
        public SurfaceIntegrator SecondaryIntegrator;
        public Atmosphere Atmosph;
        public SkyIlluminance SkyTexture;
        public bool MultipleScatteringSky;

        public SurfaceIntegrator()
        {
            sampler = new Sampler();
            LightSampler = new LightSampler();
            Events = new Events();
        }

        /// <summary>
        /// Copies only shadow rays, path length, image mode and scene; other settings keep the
        /// PathIntegrator defaults.
        /// </summary>
        public void InitializeSecondaryIntegrator()
        {
            SecondaryIntegrator = new PathIntegrator();
            SecondaryIntegrator.ShadowRays = this.ShadowRays;
            SecondaryIntegrator.PathLength = this.PathLength;
            SecondaryIntegrator.ImageMode = this.ImageMode;
            SecondaryIntegrator.Scene = this.Scene;
        }

        /// <summary>
        /// A PathLength of 1 or less forces a single bounce whatever maxBounces is.
        /// </summary>
        public virtual void SetMaxPathLength(int maxBounces)
        {
            if (PathLength <= 1)
            {
                this.MaxPathLength = 1;
                return;
            }
            this.MaxPathLength = maxBounces;
        }

        /// <summary>
        /// Calculates the number of sky patches according to Tregenza sky less ground sky.
        /// </summary>
        /// <param name="tregenzaSkySubDiv">The sub div.</param>
        /// <returns></returns>
        public int GetTregenzaSkyPatchesCount(int tregenzaSkySubDiv)
        {
            // 144 patches per subdivision squared plus 2; e.g. subdivision 1 gives 146 and
            // subdivision 2 gives 578.
            return (144 * tregenzaSkySubDiv * tregenzaSkySubDiv) + 2;
        }

        /// <summary>
        /// Create an accelerated structure for the specified time.
        /// <para>This is mainly used for dynamic environment shading which require sun and sky.</para>
        /// </summary>
        /// <param name="localTime">The local time.</param>
        /// <param name="locationInfo">The location information includes latitude, longitude and timezone.</param>
        /// <param name="weatherFilePath">Name of the weather file.</param>
        public virtual void CreateOctree(DateTime localTime, LocationDetails locationInfo, string weatherFilePath)
        {
            // nothing to do here as sub sequent class can override this.
        }

        public virtual int GetIterationsForPoint()
        {
            return PixelSamples;
        }

        public virtual void RenderSequential(Random randu)
        {
            for (int y = 0; y < ImageFilm.Height; y++)
            {
                for (int x = 0; x < ImageFilm.Width; x++)
                {
                    Render(x, y, randu);
                }
            }
            // IterationCounter counts full image passes, not pixels.
            this.IterationCounter++;
        }

        /// <summary>
        /// Each row gets its own Random seeded from the shared one, because System.Random is not
        /// thread-safe. The seeds are drawn inside the parallel body, so the image is not
        /// reproducible from one seed.
        /// </summary>
        public virtual void RenderParallel(Random rand)
        {
            Parallel.For(0, ImageFilm.Height, y =>
            {
                Random r;
                lock (rand) r = new Random(rand.Next());
                for (int x = 0; x < ImageFilm.Width; x++)
                {
                    Render(x, y, r);
                }
            });

            IterationCounter++;
        }

        public abstract LightVector ComputeRadiance(ISect sect, Random randu, int depth, int PxlX = 0, int pxlY = 0);
        public abstract void Render(int pxlX, int pxlY, Random rand);
        public abstract void ComputeIlluminance(List<GridPoint> sensors, Random randu, Helper.GROUPS gr);

        /// <summary>
        /// The base class returns null; only subclasses that support annual results override this.
        /// </summary>
        public virtual List<IterationInfo> ComputeAnnualIlluminance(List<GridPoint> sensors, Random rand, Helper.GROUPS gr, int tregenzaSkySubDiv, CBDMPostProcess calcRegulation)
        {
            return null;
        }

        public virtual void ComputeAnnualDirectIlluminance(List<GridPoint> sensors, Random rand, Helper.GROUPS gr, int tregenzaSkySubDiv, CBDMPostProcess calcRegulation)
        {

        }

        /// <summary>
        /// Quick preview shading that uses directional lights only: a diffuse term weighted by sky
        /// luminance in the light's direction, plus a normalised Blinn-Phong highlight.
        /// </summary>
        protected LightVector GetSimpleShading(ISect isect)
        {
            var color = isect.Material.Brdf(isect, isect.Ray.Dir);
            LightVector shading = LightVector.Zero;
            LightVector wo = isect.Ray.Dir;
            LightVector wi = -wo;
            LightVector N = isect.Normal;

            // Flips the normal to face the viewer so that back faces shade as well.
            if (wo.Dot(N) > 0.0)
                N = -N;

            double gloss = 8;
            // Specular normalisation (gloss + 8) / (8π); with gloss 8 this is 16 / (8π) ≈ 0.637.
            double nrm = (gloss + 8) / (2 * Math.PI * 4);
            for (int j = 0; j < Scene.Lights.Length; j++)
            {
                DirectionalLight light = Scene.Lights[j] as DirectionalLight;
                if (light != null)
                {
                    LightVector Li = SkyIlluminance.SkyDistribution.CalcLuminance(light.Direction);
                    double dot = light.Direction.Dot(N);

                    shading += color * light.DiffuseColor * Math.Max(0, dot) * Li;

                    LightVector h = -wo + light.Direction;
                    h.Normalize();

                    shading += light.SpecularColor * nrm * Math.Pow(Math.Max(1e-6, h.Dot(N)), gloss);
                }
            }
            return shading;
        }

        /// <summary>
        /// Returns one luminance per hour column. coeff must hold at least as many entries as
        /// skyVectors has rows. A null sky matrix gives null.
        /// </summary>
        protected double[] MultiplyDaylightCoeffsBySkyVectors(CBDMPostProcess calcRegulation, LightVector[] coeff, double[,] skyVectors)
        {
            if (skyVectors == null)
                return null;

            // matrix contains rows = sky patch and columns = hours
            int cols = skyVectors.GetLength(1);
            int rows = skyVectors.GetLength(0);

            var rgb = new LightVector(0d, 0d, 0d);
            double[] luminance = new double[cols];

            for (int j = 0; j < cols; ++j)
            {
                // The accumulator is reset for each hour column because rgb is reused across
                // columns.
                rgb.X = rgb.Y = rgb.Z = 0.0;
                for (int i = 0; i < rows; ++i)
                {
                    var v = skyVectors[i, j];

                    // Zero entries are skipped, since night hours and dark patches add nothing.
                    if (v != 0)
                    {
                        rgb += coeff[i] * v;
                    }
                }
                // Convert the ray rgb to pure luminance informatin
                luminance[j] = 179.0 * ((0.265 * rgb.X) + (0.670 * rgb.Y) + (0.065 * rgb.Z));
            }
            return luminance;
        }
    }
}

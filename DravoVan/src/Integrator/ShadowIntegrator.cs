namespace DravoVan.Integrator
{
    /// <summary>
    /// Direct sun shadows of multiple importance sampling Monte-Carlo technique.
    /// </summary>
    internal class ShadowIntegrator : PathIntegrator
    {
        /// <summary>
        /// Shadow coefficient of one ray. Default is 1.0
        /// </summary>
        protected double shadowCoeff;

        /// <summary>
        /// A time chosen to start a solar day
        /// </summary>
        protected System.DateTime startTime;

        /// <summary>
        /// A time chosen to finish a solar day
        /// </summary>
        protected System.DateTime endTime;

        /// <summary>
        /// A glare calculator/retriever.
        /// </summary>
        protected DrasaVan.BusinessLayer.Calculation.GlareCalculation glareCalculation;

        /// <summary>
        /// Time in minutes of between a start and finish time of a solar day.
        /// </summary>
        protected int minutesStep = 60;

        /// <summary>
        /// integerTwo for complying the Radiance's EvalGlare, which takes reflection into account
        /// </summary>
        private double count = 2f;

        /// <summary>
        /// Initializes a new instance of the ShadowIntegrator class.
        /// </summary>
        /// <param name="shadow_Coeff">A backward ray traced pixel's shadow coefficient</param>
        /// <param name="shadowSt">The start time of the solar definition</param>
        /// <param name="shadowEnd">The finish time of the solar definition</param>
        /// <param name="shadowStep">A step size between the start and finish time</param>
        public ShadowIntegrator(double shadow_Coeff, System.DateTime shadowSt, System.DateTime shadowEnd, int shadowStep, DrasaVan.BusinessLayer.Calculation.GlareCalculation glareCalculation)
        {
            // Render uses IterationCounter == 0 to decide when to add the multiple-scattering sky.
            this.IterationCounter = 0;
            this.glareCalculation = glareCalculation;
            this.shadowCoeff = shadow_Coeff;
            this.startTime = shadowSt;
            this.endTime = shadowEnd;
            this.minutesStep = shadowStep;
        }

        #region Backward Ray Tracing

        /// <summary>
        /// Render to a specific pixel
        /// </summary>
        /// <param name="pxlX">The pixel's x coordinate of an illuminance</param>
        /// <param name="pxlY">The pixel's y coordinate of an illuminance</param>
        /// <param name="rand">A random number genrator</param>
        public override void Render(int pxlX, int pxlY, System.Random rand)
        {
            // Initialize a radiance
            DrasaVan.DataAccessLayer.Framework.LightVector currentRadianceUI;
            // Gets overwritten on every branch below. The default value is used only if no branch
            // assigns it.
            currentRadianceUI = new DrasaVan.DataAccessLayer.Framework.LightVector();

            // Trace the camera ray
            DrasaVan.DataAccessLayer.Framework.LightVector pixel = new DrasaVan.DataAccessLayer.Framework.LightVector(pxlX + rand.NextDouble(), pxlY + rand.NextDouble(), 0);
            // The pixel position and lens offsets are jittered so that repeated passes over one
            // pixel average into anti-aliasing.
            DrasaVan.DataAccessLayer.Framework.LightRay ray = this.Scene.Camera.GenerateRay(pixel.X, pixel.Y, rand.NextDouble(), rand.NextDouble());
            // The "-1" argument and the three true flags are passed to Trace as they are.
            DrasaVan.DataAccessLayer.Framework.ISect sect = this.Scene.Trace(ray, true, true, true, this.RenderBackface, "-1");

            /// if a ray does not ray trace an object
            /// closest intersection point found along ray
            /// ray.Dir shows a direction of a ray [ray.Dir.X, ray.Dir.Y, ray.Dir.Z]
            if (DrasaVan.DataAccessLayer.Framework.ISect.IsNull(sect))
            {
                // Glare from the direct sun is recorded only for camera rays that miss all
                // geometry. This needs exact Glare mode, not just a flag, and a glareCalculation
                // that is not null.
                if (this.ImageMode == BridaNex.Helper.ImageMode.Glare && this.glareCalculation.RenderGlareFromDirectSun && !ray.Dir.IsZero())
                    this.glareCalculation.GetGlareDetail(this.Scene, ray.Dir, new DrasaVan.DataAccessLayer.Framework.ISect(null, ray, double.PositiveInfinity), this.Scene.Camera.Forward, pxlX, pxlY, DrasaVan.DataAccessLayer.Framework.LightVector.One);

                // Sky Luminance
                if (this.Scene.Ground == null && ray.Dir.Z < 0)  // For z axis up [z - x - y]
                    currentRadianceUI = new DrasaVan.DataAccessLayer.Framework.LightVector(DrasaVan.BusinessLayer.DiagramType.SkyIlluminance.SkyDistribution.Max * 0.2 / System.Math.PI);
                else
                {
                    // A sky texture, when set, takes the place of the flat scene sky colour for
                    // this ray's direction.
                    DrasaVan.DataAccessLayer.Framework.LightVector skyColor = (this.SkyTexture == null) ? this.Scene.SkyColor : this.SkyTexture.CalcLuminance(ray.Dir);
                    // The atmosphere is sampled only on the first pass and then scaled by
                    // PixelSamples. Later passes add nothing from it, so the pixel average still
                    // comes out to one atmosphere sample.
                    currentRadianceUI = (this.MultipleScatteringSky && this.IterationCounter == 0) ? this.Atmosph.ComputeIncidentLight(ray, rand, 8, 4) * this.PixelSamples : skyColor * DrasaVan.BusinessLayer.DiagramType.SkyIlluminance.SkyDistribution.CalcLuminance(ray.Dir);
                }
            }
            else  // Determine pixel's luminance
            {
                // A hit pixel gets its own emission plus what ComputeRadiance gathers. For
                // CombinedShadows that second part is a count of minutes.
                currentRadianceUI = sect.Material.Emission + this.ComputeRadiance(sect, rand, 0, pxlX, pxlY);
            }

            // AddToPixel gets the jittered sub-pixel position as well as the pixel index.
            this.ImageFilm.AddToPixel(pxlX, pxlY, pixel, currentRadianceUI);
        }

        /// <summary>
        /// A ray is traced from a pixel to the first intersection point between the ray and object [(i.e, finding the point on the object that the ray hits)]. A compute radiance function is called to determine the apparent brightness/shade of a color by counting shadowed points.
        /// </summary>
        /// <param name="sect">An intersection between light ray and an object (i.e, a finding the point on the object that the ray hits)</param>
        /// <param name="randu">A random number generator</param>
        /// <param name="bounces">How many times does the ray bounced off from the object</param>
        /// <param name="pxlX">A current pixel of x</param>
        /// <param name="pxlY">A current pixel of y</param>
        /// <returns>RGB vector</returns>
        public override DrasaVan.DataAccessLayer.Framework.LightVector ComputeRadiance(DrasaVan.DataAccessLayer.Framework.ISect sect, System.Random randu, int bounces, int pxlX, int pxlY)
        {
            // Each importance-sampled direction
            DrasaVan.DataAccessLayer.Framework.LightVector currentLuminance = DrasaVan.DataAccessLayer.Framework.LightVector.Zero;
            // The throughput of the path. It is multiplied by each bounce's BRDF·cos/pdf and
            // divided by the roulette survival chance.
            DrasaVan.DataAccessLayer.Framework.LightVector currentFactor = DrasaVan.DataAccessLayer.Framework.LightVector.One;

            // Starts false, so a hit seen directly from the camera does not add its emission
            // twice; Render already adds it.
            bool lastSpecular = false;
            BridaNex.Helper.BSDFTypes flags = BridaNex.Helper.BSDFTypes.Diffuse;

            /// sect == intersection
            /// Making a copy of an intersection
            DrasaVan.DataAccessLayer.Framework.ISect intersect = new DrasaVan.DataAccessLayer.Framework.ISect(sect.Thing, sect.Ray, sect.Dist);

            // Keep looping until a full bounced radiance has been calculated.
            do
            {
                ///If a ray hits any surfaces but not a window/ tranparent material 
                if (lastSpecular && sect.Thing.EntityType > -3)
                    currentLuminance += sect.Material.Emission * currentFactor;

                /// If a ray hits atmosphere 
                /// Gets Sun contribution
                /// Used for atmosphere and windows
                if (sect.Thing.EntityType < 0 && !sect.Material.IsDelta())
                {
                    // CombineShadow sums every sun in the time range. Otherwise a sun is used only
                    // when the scene has one.
                    if (this.ImageMode.HasFlag(BridaNex.Helper.ImageMode.CombineShadow))
                        // Set of serial solar cycle
                        currentLuminance += this.DirectRadianceAllSuns(sect, randu, 1) * currentFactor;
                    else if (this.Scene.Sun != null)
                        // From an actual sun position data.
                        currentLuminance += this.DirectRadiance(sect, randu) * currentFactor;
                }

                // Simple shading on a diffuse reflector ends the path at once, with no sampled
                // bounces.
                if (this.ShadingMode == BridaNex.Helper.ShadingMode.Simple && sect.Material.BSDFType == (BridaNex.Helper.BSDFTypes.Reflection | BridaNex.Helper.BSDFTypes.Diffuse))
                {
                    currentLuminance += GetSimpleShading(sect) * currentFactor;
                    return currentLuminance;
                }

                // Sample the ray which is incoming from the object's to. [BxDF function]
                double pdf, cosine;
                DrasaVan.DataAccessLayer.Framework.LightVector direction, radiance;

                // Glare mode follows the mirror direction on specular glazing, so the reflected
                // sky or sun lands on the camera pixel.
                if (this.ImageMode == BridaNex.Helper.ImageMode.Glare && sect.Material.CanCauseGlare())
                {
                    // For making sure to have a light color of glazing as reflected color.
                    if ((sect.Material.BSDFType & BridaNex.Helper.BSDFTypes.Specular) != 0)
                    {
                        // Limiting flags to specular reflection also sets lastSpecular to true
                        // further down.
                        flags = BridaNex.Helper.BSDFTypes.Reflection | BridaNex.Helper.BSDFTypes.Specular;

                        radiance = sect.Material.SampleDeltaBrdf(sect, flags, out direction, out pdf, out cosine);
                    }
                    else
                    {
                        radiance = sect.Material.SampleBrdf(sect, randu, out direction, out pdf, out cosine, out flags);
                    }
                }
                else
                {
                    // flags comes back from SampleBrdf and decides below whether this bounce
                    // counts toward the path length.
                    radiance = sect.Material.SampleBrdf(sect, randu, out direction, out pdf, out cosine, out flags);
                }

                // A ray has no further lights
                if (pdf == 0 || radiance == DrasaVan.DataAccessLayer.Framework.LightVector.Zero)
                    break;

                // Illumination simulation: diffuse surfaces keep the full factor
                if (this.ShadingMode == BridaNex.Helper.ShadingMode.IllumSim && sect.Material.BSDFType == (BridaNex.Helper.BSDFTypes.Reflection | BridaNex.Helper.BSDFTypes.Diffuse))
                    radiance = DrasaVan.DataAccessLayer.Framework.LightVector.One;

                /// New Rho equation part of an incoming ray
                currentFactor *= radiance * (cosine / pdf);

                // Glossy bounces are treated like specular ones in that they let emission be
                // added on the next hit, but they still add to bounces.
                lastSpecular = ((int)flags & (int)BridaNex.Helper.BSDFTypes.Specular) != 0 || ((int)flags & (int)BridaNex.Helper.BSDFTypes.Glossy) != 0;

                // Only non-specular bounces count towards the path length
                if (((int)flags & (int)BridaNex.Helper.BSDFTypes.Specular) == 0)
                    bounces++;

                // The ray only goes past the path length on specular surfaces.
                if (bounces > this.PathLength)
                {
                    // The mean of the three reflectivity channels is the survival chance. For
                    // reflectivity (0.6, 0.6, 0.3) it is 0.5, so a surviving path is doubled. A
                    // reflectivity of zero always ends the path.
                    double reflect = sect.Material.Reflectivity.Dot(DrasaVan.DataAccessLayer.Framework.LightVector.One) / 3f;
                    // Russian roulette termination

                    if (bounces > this.MaxPathLength || randu.NextDouble() > reflect)
                        break;

                    // Boost the reflect of the ray that made it past the roulette.
                    currentFactor /= reflect;
                }

                // New ray trace
                DrasaVan.DataAccessLayer.Framework.LightRay newRay = new DrasaVan.DataAccessLayer.Framework.LightRay(sect.Position, direction, DrasaVan.DataAccessLayer.Framework.LightRay.Epsilon);
                // The second Trace argument is true only after a specular bounce outside Glare
                // mode, so Glare mode keeps that option off on every bounce.
                sect = this.Scene.Trace(newRay, lastSpecular && !(this.ImageMode == BridaNex.Helper.ImageMode.Glare), true, true, this.RenderBackface, "-1");

                /// An empty bounded background ray
                if (DrasaVan.DataAccessLayer.Framework.ISect.IsNull(sect))
                {
                    // Glare is recorded only for an upward mirror reflection off the first
                    // surface, and only when no diffuse bounce has happened yet.
                    if (this.ImageMode == BridaNex.Helper.ImageMode.Glare && bounces == 0 && lastSpecular && newRay.Dir.Z > 0)
                        this.glareCalculation.GetGlareDetail(this.Scene, newRay.Dir, intersect, this.Scene.Camera.Forward, pxlX, pxlY, currentFactor);

                    // The sky is looked up along the sampled direction, which is the direction of
                    // newRay.
                    currentLuminance += currentFactor * DrasaVan.BusinessLayer.DiagramType.SkyIlluminance.SkyDistribution.CalcLuminance(direction);

                    // Luminance color from a sky texture if any given
                    if (lastSpecular && bounces == 0)
                        currentLuminance *= this.Scene.SkyColor;

                    // A ray that misses everything ends the path. There is nothing further to
                    // bounce off.
                    break;
                }

            } while (this.PathLength > 0);

            // If PathLength is 0, the loop runs only once, so only direct light is collected.
            return currentLuminance;
        }

#endregion

        #region Single direct sampling with projected solid and direct sun

        /// <summary>
        /// A direct sampling with projected solid angle for soft shadow, depending on the size of the illuminance.
        /// </summary>
        /// <param name="light">A light source</param>
        /// <param name="sect">An intersection between light ray and an object (i.e, a finding the point on the object that the ray hits)</param>
        /// <param name="randu">A random number generator</param>
        /// <param name="nSamples">Number of sampling greater than one gives soft shadows</param>
        /// <returns>Shadow or not. Actually it depends on the size of the light source, which makes soft shadow</returns>
        protected override DrasaVan.DataAccessLayer.Framework.LightVector DirectRadianceShperical(DrasaVan.DataAccessLayer.Framework.Light light, DrasaVan.DataAccessLayer.Framework.ISect sect, System.Random randu, int nSamples)
        {
            // Multi-Importance Sampling. From "Anti-Aliasing through Stratification".
            Sample[] samples = (nSamples == 1) ? this.sampler.Random(randu, nSamples) : this.sampler.Stratify(randu, nSamples);

            // The sum of the weighted sun contributions from all samples. It is divided by
            // nSamples at the end.
            DrasaVan.DataAccessLayer.Framework.LightVector currentLuminance = DrasaVan.DataAccessLayer.Framework.LightVector.Zero;
            DrasaVan.DataAccessLayer.Framework.LEntity transparent = null;              // For transparent shading

            DrasaVan.DataAccessLayer.Framework.LightVector normalFacingRay = sect.Normal;         // Making surface normal always point into the incoming ray.
            if (sect.Ray.Dir.Dot(normalFacingRay) > 0)
                normalFacingRay *= -1;

            // The direction from the point toward this sample on the light. It is set again for
            // each sample.
            DrasaVan.DataAccessLayer.Framework.LightVector lightDir;
            // Right-to-light lets shadow rays pass through entity types -3 and -8 whatever their
            // material is.
            bool HasRight = this.ImageMode.HasFlag(BridaNex.Helper.ImageMode.RightToLight);
            bool hasHeat = this.ImageMode.HasFlag(BridaNex.Helper.ImageMode.Heatmap);

            // Radiance Interface
            for (int i = 0; i < nSamples; i++)
            {
                // Random Theta and Phi angles - pick a direction on the light with
                double lightPdf;
                // One sample per loop pass; samples must hold at least nSamples entries.
                DrasaVan.DataAccessLayer.Framework.LightVector point = light.Sample(sect.Position, samples[i].X, samples[i].Y, out lightPdf);
                // A pdf of zero or less stops all later samples too, but the result is still
                // divided by the full nSamples.
                if (lightPdf <= 0)
                    break;

                // Direction on the light from sampled location
                lightDir = point - sect.Position;
                lightDir.Normalize();

                // Direct sun ray hits the pixel through the window, illuminate the light from the sun
                if (light.IsWindow && lightDir.Z < 0)
                    continue;

                // Get an intersection point between sun ray and object
                DrasaVan.DataAccessLayer.Framework.LightRay shadowRay = new DrasaVan.DataAccessLayer.Framework.LightRay(sect.Position, lightDir, DrasaVan.DataAccessLayer.Framework.LightRay.Epsilon);

                double lightCos = normalFacingRay.Dot(shadowRay.Dir);
                if (lightCos <= 0)
                    continue;

                // Check to see whether light ray hit the object
                DrasaVan.DataAccessLayer.Framework.ISect sectAttenu = DrasaVan.DataAccessLayer.Framework.ISect.Null;
                // transparent can be set by an earlier sample below, so later samples leave out
                // that entity.
                bool visible = this.Scene.IsVisibile(shadowRay, light.Shape, transparent, this.RenderBackface, out sectAttenu);

                /// For attenuating shadow ray
                DrasaVan.DataAccessLayer.Framework.ISect tempsect = sectAttenu;

                // accumulation of luminance through transparent objects
                DrasaVan.DataAccessLayer.Framework.LightVector lightAccum = sect.Material.Brdf(sect, lightDir);
                // A zero surface BRDF toward the light skips that sample only.
                if (lightAccum.IsZero())
                    continue;

                // Whether the light passes through windows or transparent object, shadow darkness, criteria
                while (!visible && (tempsect.Material.BSDFType.HasFlag(BridaNex.Helper.BSDFTypes.Transparent) ||
                       (HasRight && (tempsect.Thing.EntityType == -3 || tempsect.Thing.EntityType == -8))))
                {
                    // Only the sampled direction and flags are used. The returned BRDF value is
                    // dropped, so passing through causes no loss here.
                    double transPdf, transCos;
                    DrasaVan.DataAccessLayer.Framework.LightVector incomingRay;
                    BridaNex.Helper.BSDFTypes flags;

                    tempsect.Material.SampleBrdf(tempsect, randu, out incomingRay, out transPdf, out transCos, out flags);

                    // Vertical glazing: Empty background ray
                    if (HasRight && (tempsect.Thing.EntityType == -3 || tempsect.Thing.EntityType == -8))
                    {
                        // Glazing in right-to-light mode is passed straight through along the sun
                        // direction, not bent by the sampled one.
                        incomingRay = shadowRay.Dir;
                    }
                    else if ((transPdf == 0) || (!flags.HasFlag(BridaNex.Helper.BSDFTypes.Transparent)))
                        break;

                    // The ray restarts from the surface just hit, so tempsect always holds the
                    // last blocker or is null.
                    shadowRay = new DrasaVan.DataAccessLayer.Framework.LightRay(tempsect.Position, incomingRay, DrasaVan.DataAccessLayer.Framework.LightRay.Epsilon);
                    visible = this.Scene.IsVisibile(shadowRay, light.Shape, transparent, this.RenderBackface, out tempsect);
                }

                // Full sun reaches the point only if the first shadow ray hit nothing. Sun that
                // arrives after passing a blocker goes to the branch below.
                if (visible && DrasaVan.DataAccessLayer.Framework.ISect.IsNull(sectAttenu))
                {
                    currentLuminance += light.Le(point, lightDir) * lightAccum * (lightCos / lightPdf);
                }
                else
                {
                    if (sectAttenu.Thing.EntityType == -3 || sectAttenu.Thing.EntityType == -8)
                    {
                        // Solar radiance (direct)
                        if (hasHeat || (HasRight && DrasaVan.DataAccessLayer.Framework.ISect.IsNull(tempsect)))
                        {
                            // Hits that have no UV data use a zero UV when the reflectivity is
                            // looked up.
                            var uv = sectAttenu is DrasaVan.DataAccessLayer.Framework.ISectUV ? ((DrasaVan.DataAccessLayer.Framework.ISectUV)sectAttenu).UVHit : DrasaVan.DataAccessLayer.Framework.LightVector.Zero;
                            var attenuation = sectAttenu.Material.GetReflectivity(uv);

                            // The sun is weakened by the glazing's reflectivity and scaled by
                            // shadowCoeff.
                            currentLuminance += light.Le(point, lightDir) * attenuation * lightAccum * (lightCos / lightPdf * this.shadowCoeff);

                            // Later samples skip this glazing when testing visibility.
                            transparent = sectAttenu.Thing;
                        }
                    }
                }
            }

            // Dividing by nSamples gives the average over samples, counting the ones that were
            // skipped.
            return currentLuminance / nSamples;
        }

        #endregion
        #region Overlapping sampling with direct sun position subject to timeframe

        /// <summary>
        /// A direct sampling with projected solid angle for soft shadow, depending on the size of the illuminance.
        /// </summary>
        /// <param name="sect">An intersection between light ray and an object (i.e, a finding the point on the object that the ray hits)</param>
        /// <param name="randu">A random number generator</param>
        /// <param name="nSamples">Number of sampling greater than one gives soft shadows</param>
        /// <returns>Shadow or not. Actually it depends on the size of the light source, which makes soft shadow</returns>
        protected DrasaVan.DataAccessLayer.Framework.LightVector DirectRadianceAllSuns(DrasaVan.DataAccessLayer.Framework.ISect sect, System.Random randu, int nSamples)
        {
            // Multi-Importance Sampling. From "Anti-Aliasing through Stratification".
            Sample[] samples = (nSamples == 1) ? this.sampler.Random(randu, nSamples) : this.sampler.Stratify(randu, nSamples);

            // The normal faces the viewer, so surfaces with either winding behave the same.
            DrasaVan.DataAccessLayer.Framework.LightVector normalFacingRay = sect.Normal;         // Making surface normal always point into the incoming ray.
            if (sect.Ray.Dir.Dot(normalFacingRay) > 0)
                normalFacingRay *= -1;

            DrasaVan.DataAccessLayer.Framework.LightVector lightDir;
            bool HasRight = this.ImageMode.HasFlag(BridaNex.Helper.ImageMode.RightToLight);
            bool hasHeat = this.ImageMode.HasFlag(BridaNex.Helper.ImageMode.Heatmap);

            // W counts the samples that reached the point with no blocker in the way. X/Y/Z add up
            // the running luminance.
            DrasaVan.DataAccessLayer.Framework.LightVector4 currentLuminanceO = new DrasaVan.DataAccessLayer.Framework.LightVector4(0);
            // The same totals, but for sun that passed through glazing.
            DrasaVan.DataAccessLayer.Framework.LightVector4 currentLuminanceX = new DrasaVan.DataAccessLayer.Framework.LightVector4(0);

            // Multiple Sun locations
            System.Collections.Generic.List<DrasaVan.DataAccessLayer.Framework.Light> suns = new System.Collections.Generic.List<DrasaVan.DataAccessLayer.Framework.Light>();
            // Every sun position in the range is built again for each shaded point. The start and
            // end times are both included.
            for (System.DateTime sdate = this.startTime; sdate <= this.endTime; sdate = sdate.AddMinutes(this.minutesStep))
            {
                // Solar rays: Solar directional rays considered to respective sun location
                DrasaVan.DataAccessLayer.Framework.Light currentLight = this.CreateSun(sdate);

                // if there is no direct sun
                if (currentLight != null)
                    suns.Add(currentLight);
            }

            // Radiance Interface
            for (int sunIndex = 0; sunIndex < suns.Count; sunIndex++)
            {
                // Each sun starts with its own luminance and excluded-glazing state.
                DrasaVan.DataAccessLayer.Framework.Light ilight = suns[sunIndex];

                DrasaVan.DataAccessLayer.Framework.LightVector currentLuminance = DrasaVan.DataAccessLayer.Framework.LightVector.Zero;
                DrasaVan.DataAccessLayer.Framework.LEntity transparent = null;

                for (int i = 0; i < nSamples; i++)
                {
                    // Random Theta and Phi angles - pick a direction on the light with
                    double lightPdf;
                    // The same samples are used for every sun.
                    DrasaVan.DataAccessLayer.Framework.LightVector point = ilight.Sample(sect.Position, samples[i].X, samples[i].Y, out lightPdf);
                    if (lightPdf <= 0)
                        break;

                    // Direction on the light from sampled location
                    lightDir = point - sect.Position;
                    lightDir.Normalize();

                    // Direct sun ray hits the pixel through the window, illuminate the light from the sun
                    if (ilight.IsWindow && lightDir.Z < 0)
                        continue;

                    // Get an intersection point between sun ray and object
                    DrasaVan.DataAccessLayer.Framework.LightRay shadowRay = new DrasaVan.DataAccessLayer.Framework.LightRay(sect.Position, lightDir, DrasaVan.DataAccessLayer.Framework.LightRay.Epsilon);

                    double lightCos = normalFacingRay.Dot(shadowRay.Dir);
                    if (lightCos <= 0)
                        continue;

                    // Check to see whether light ray hit the object
                    DrasaVan.DataAccessLayer.Framework.ISect sectAttenu = DrasaVan.DataAccessLayer.Framework.ISect.Null;
                    bool visible = this.Scene.IsVisibile(shadowRay, ilight.Shape, transparent, this.RenderBackface, out sectAttenu);

                    /// For attenuating shadow ray
                    DrasaVan.DataAccessLayer.Framework.ISect tempsect = sectAttenu;

                    // accumulation of luminance through transparent objects
                    DrasaVan.DataAccessLayer.Framework.LightVector lightAccum = sect.Material.Brdf(sect, lightDir);
                    // A zero BRDF toward one sun skips that sample only.
                    if (lightAccum.IsZero())
                        continue;

                    // Whether the light passes through windows or transparent object, shadow darkness, criteria
                    while (!visible && (tempsect.Material.BSDFType.HasFlag(BridaNex.Helper.BSDFTypes.Transparent) ||
                           (HasRight && (tempsect.Thing.EntityType == -3 || tempsect.Thing.EntityType == -8))))
                    {
                        double transPdf, transCos;
                        DrasaVan.DataAccessLayer.Framework.LightVector incomingRay;
                        BridaNex.Helper.BSDFTypes flags;

                        tempsect.Material.SampleBrdf(tempsect, randu, out incomingRay, out transPdf, out transCos, out flags);

                        // Vertical glazing: Empty background ray
                        if (HasRight && (tempsect.Thing.EntityType == -3 || tempsect.Thing.EntityType == -8))
                        {
                            incomingRay = shadowRay.Dir;
                        }
                        else if ((transPdf == 0) || (!flags.HasFlag(BridaNex.Helper.BSDFTypes.Transparent)))
                            break;

                        shadowRay = new DrasaVan.DataAccessLayer.Framework.LightRay(tempsect.Position, incomingRay, DrasaVan.DataAccessLayer.Framework.LightRay.Epsilon);
                        visible = this.Scene.IsVisibile(shadowRay, ilight.Shape, transparent, this.RenderBackface, out tempsect);
                    }

                    if (visible && DrasaVan.DataAccessLayer.Framework.ISect.IsNull(sectAttenu))
                    {
                        // Unlike DirectRadianceShperical, this direct term is not divided by
                        // lightPdf.
                        currentLuminance += ilight.Le(point, lightDir) * lightAccum * lightCos;
                        // The running per-sun total is added, not just this sample. With more than
                        // one sample, earlier samples are counted again.
                        currentLuminanceO += new DrasaVan.DataAccessLayer.Framework.LightVector4(1, currentLuminance);
                    }
                    else
                    {
                        if (sectAttenu.Thing.EntityType == -3 || sectAttenu.Thing.EntityType == -8)
                        {
                            // Solar radiance (direct)
                            if (hasHeat || (HasRight && DrasaVan.DataAccessLayer.Framework.ISect.IsNull(tempsect)))
                            {
                                var uv = sectAttenu is DrasaVan.DataAccessLayer.Framework.ISectUV ? ((DrasaVan.DataAccessLayer.Framework.ISectUV)sectAttenu).UVHit : DrasaVan.DataAccessLayer.Framework.LightVector.Zero;
                                var attenuation = sectAttenu.Material.GetReflectivity(uv);

                                // The pdf and shadowCoeff are applied here, unlike in the
                                // unblocked branch.
                                currentLuminance += ilight.Le(point, lightDir) * attenuation * lightAccum * (lightCos / lightPdf) * this.shadowCoeff;
                                // Any sun through glazing makes currentLuminanceX.W positive,
                                // which halves the unblocked part below.
                                currentLuminanceX += new DrasaVan.DataAccessLayer.Framework.LightVector4(1, currentLuminance);

                                transparent = sectAttenu.Thing;
                            }
                        }
                    }
                }
            }

            // count is 2, so the unblocked total is halved whenever any sun came through glazing.
            if (currentLuminanceX.W > 0)
                currentLuminanceO *= 1 / this.count;

            // Avoid Comparison problem that a system only can compare a 3 Vector. Since a final 4 vector deals with a w coordinate, this needs to be edit.
            return new DrasaVan.DataAccessLayer.Framework.LightVector(currentLuminanceO.X + currentLuminanceX.X, currentLuminanceO.Y + currentLuminanceX.Y, currentLuminanceO.Z + currentLuminanceX.Z);
        }

        /// <summary>
        /// Create an array of suns defined by a timeframe.
        /// </summary>
        /// <param name="date">A date and time</param>
        /// <returns>Directional rays created by SELLARIODaylight</returns>
        protected DrasaVan.DataAccessLayer.Framework.DirectionalLight CreateSun(System.DateTime date)
        {
            // Only the site data is copied, so this call does not write to the shared
            // SolarDetails.
            DrasaVan.BusinessLayer.DiagramType.SunLocation parameter = DrasaVan.BusinessLayer.DiagramType.SkyIlluminance.SkyDistribution.SolarDetails;
            DrasaVan.BusinessLayer.DiagramType.SunLocation solarDetail = new DrasaVan.BusinessLayer.DiagramType.SunLocation(
                parameter.Location,
                parameter.Longitude,
                parameter.Latitude,
                parameter.Timezone
                );

            solarDetail.CalcSolarPositionAndIrradiance(solarDetail.Longitude, solarDetail.Latitude, solarDetail.Timezone, date, (BridaNex.Helper.SkyType)BridaNex.Helper.LightSourceType.Sol);

            // A sun below the horizon returns null. Callers that collect suns skip it.
            if (solarDetail.SolarPosition.Z < 0)
            {
                return null;
            }

            // The direction is scaled by 1.496e11, about one astronomical unit in metres, with
            // radius 6.957e8, about one solar radius in metres. Both assume SolarPosition is a
            // unit vector.
            DrasaVan.DataAccessLayer.Framework.LEntity sphere = new DrasaVan.DataAccessLayer.Framework.GeometryShapes.Sphere(solarDetail.SolarPosition * 1.496e11, 6.957e8);
            sphere.Mesh = new DrasaVan.DataAccessLayer.Framework.LightMesh();
            sphere.Mesh.Materials.Add(0, new DrasaVan.DataAccessLayer.Framework.Materials.Diffuse(DrasaVan.DataAccessLayer.Framework.LightVector.Zero));
            // Material is expected to resolve to the diffuse material just added under index 0.
            sphere.Material.Emission = new DrasaVan.DataAccessLayer.Framework.LightVector(solarDetail.SunRadiance);

            return new DrasaVan.DataAccessLayer.Framework.DirectionalLight(sphere, solarDetail.SolarPosition, solarDetail.SunRadiance);
        }

#endregion
    }
}

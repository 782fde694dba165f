namespace DravoVan.Integrator
{
    /// <summary>
    /// Combine direct sun shadows of several changing suns.
    /// </summary>
    internal class CombinedShadows : ShadowIntegrator
    {
        /// <summary>
        /// Initializes a new instance of the CombinedShadows class.
        /// </summary>
        /// <param name="shadow_Coeff">A backward ray traced pixel's shadow coefficient</param>
        /// <param name="shadowSt">A start time of the solar calculation</param>
        /// <param name="shadowEnd">A finish time of the solar calculation</param>
        /// <param name="shadowStep">A step size between start and end time</param>
        public CombinedShadows(double shadow_Coeff, System.DateTime shadowSt, System.DateTime shadowEnd, int shadowStep, DrasaVan.BusinessLayer.Calculation.GlareCalculation glareCalculation)
            : base(shadow_Coeff, shadowSt, shadowEnd, shadowStep, glareCalculation)
        {
            // These three fields are already set by the base constructor; setting them again here
            // has no further effect.
            this.startTime = shadowSt;
            this.endTime = shadowEnd;
            this.minutesStep = shadowStep;
        }

        /// <summary>
        /// A ray is traced from a pixel to the first intersection point between the ray and object [(i.e, finding the point on the object that the ray hits)]. A compute radiance function is called to determine the apparent brightness/shade of a color by counting shadowed points.
        /// </summary>
        /// <param name="sect">An intersection between light ray and an object (i.e, a finding the point on the object that the ray hits)</param>
        /// <param name="randu">A random number generator</param>
        /// <param name="bounces">How many times does the ray bounced off from the object</param>
        /// <param name="pxlX">A current pixel of x</param>
        /// <param name="pxlY">A current pixel of y</param>
        /// <returns>The shadowed time in minutes</returns>
        public override DrasaVan.DataAccessLayer.Framework.LightVector ComputeRadiance(DrasaVan.DataAccessLayer.Framework.ISect sect, System.Random randu, int bounces, int pxlX, int pxlY)
        {
            // Counts shadowed minutes, not samples. A sun above the horizon that is blocked adds
            // minutesStep to the count.
            int shadowCount = 0;
            // Both ends are included. With 09:00 to 10:00 at a 30 minute step, three suns are
            // tested and at most 90 minutes are counted. A step of zero or less never reaches the
            // end time.
            for (System.DateTime date = this.startTime; date <= this.endTime; date = date.AddMinutes(this.minutesStep))
            {
                // Solar rays: Solar directional rays considered to respective sun location
                DrasaVan.DataAccessLayer.Framework.Light currentLight = this.CreateSun(date);
                if (currentLight == null)
                    continue;

                // In right-to-light mode a pixel on entity type -3 or -8 is never counted as
                // shadowed, so its result stays zero for every time.
                if (this.ImageMode.HasFlag(BridaNex.Helper.ImageMode.RightToLight) && (sect.Thing.EntityType == -3 || sect.Thing.EntityType == -8))
                    continue;

                // CreateSun returns null below the horizon. Such times are skipped above and add
                // no minutes.
                if (this.DirectRadianceShperical(currentLight, sect, randu, 1).IsZero()) shadowCount += this.minutesStep;
            }

            // The shadowed minutes go into every channel of the returned vector, so the caller
            // gets a minute count rather than a luminance.
            DrasaVan.DataAccessLayer.Framework.LightVector returnvalue = new DrasaVan.DataAccessLayer.Framework.LightVector(shadowCount);

            return returnvalue;
        }

        /// <summary>
        /// A direct sampling of the sun which tells whether a point is lit or shadowed.
        /// </summary>
        /// <param name="light">A light source</param>
        /// <param name="sect">An intersection between light ray and an object (i.e, a finding the point on the object that the ray hits)</param>
        /// <param name="randu">A random number generator</param>
        /// <param name="nSamples">Number of sampling</param>
        /// <returns>Zero when shadowed, otherwise one</returns>
        protected override DrasaVan.DataAccessLayer.Framework.LightVector DirectRadianceShperical(DrasaVan.DataAccessLayer.Framework.Light light, DrasaVan.DataAccessLayer.Framework.ISect sect, System.Random randu, int nSamples)
        {
            // Multi-Importance Sampling. From "Anti-Aliasing through Stratification".
            Sample[] samples = (nSamples == 1) ? this.sampler.Random(randu, nSamples) : this.sampler.Stratify(randu, nSamples);

            // Stays zero, which means shadowed, unless one of the branches below finds a path to
            // the sun.
            DrasaVan.DataAccessLayer.Framework.LightVector currentLuminance = DrasaVan.DataAccessLayer.Framework.LightVector.Zero;
            DrasaVan.DataAccessLayer.Framework.LEntity transparent = null;              // For transparent shading
            // The normal is flipped to face the viewer, so the cosine test below does not depend
            // on which way the mesh is wound.
            DrasaVan.DataAccessLayer.Framework.LightVector normalFacingRay = sect.Normal;         // Making surface normal always point into the incoming ray.
            if (sect.Ray.Dir.Dot(normalFacingRay) > 0)
                normalFacingRay *= -1;

            bool HasRight = this.ImageMode.HasFlag(BridaNex.Helper.ImageMode.RightToLight);

            double lightPdf;
            // Only the first sample is used here, so nSamples affects only the final division.
            DrasaVan.DataAccessLayer.Framework.LightVector point = light.Sample(sect.Position, samples[0].X, samples[0].Y, out lightPdf);
            if (lightPdf <= 0)
                return DrasaVan.DataAccessLayer.Framework.LightVector.Zero;

            // The sun is a sphere far away, so this direction is almost the same from every point
            // in the scene.
            DrasaVan.DataAccessLayer.Framework.LightVector lightDir = point - sect.Position;
            lightDir.Normalize();

            // Direct sun ray hits the pixel through the window, illuminate the light from the sun
            if (light.IsWindow && lightDir.Z < 0)
                return DrasaVan.DataAccessLayer.Framework.LightVector.One;

            // Get an intersection point between sun ray and object
            DrasaVan.DataAccessLayer.Framework.LightRay shadowRay = new DrasaVan.DataAccessLayer.Framework.LightRay(sect.Position, lightDir, DrasaVan.DataAccessLayer.Framework.LightRay.Epsilon);

            // A surface that faces away from the sun counts as shadowed. It adds minutesStep
            // in ComputeRadiance.
            double lightCos = normalFacingRay.Dot(shadowRay.Dir);
            if (lightCos <= 0)
                return DrasaVan.DataAccessLayer.Framework.LightVector.Zero;

            // Check to see whether light ray hit the object
            DrasaVan.DataAccessLayer.Framework.ISect sectAttenu = DrasaVan.DataAccessLayer.Framework.ISect.Null;
            // transparent is always null here, so no entity is excluded from the visibility test.
            bool visible = this.Scene.IsVisibile(shadowRay, light.Shape, transparent, this.RenderBackface, out sectAttenu);

            if (visible)
            {
                currentLuminance = DrasaVan.DataAccessLayer.Framework.LightVector.One;
            }
            else if (HasRight)
            {
                // With right-to-light on, a blocker of entity type -3 or -8 does not shadow by
                // itself. The ray is followed through it.
                if (sectAttenu.Thing.EntityType == -3 || sectAttenu.Thing.EntityType == -8)
                {
                    // Follow the sun ray through the glazing
                    DrasaVan.DataAccessLayer.Framework.ISect tempsect = sectAttenu;
                    // Every pane of type -3 or -8 in a row is stepped through. Each new ray starts
                    // at the hit point, offset by Epsilon, and keeps the same direction.
                    while (!DrasaVan.DataAccessLayer.Framework.ISect.IsNull(tempsect) && (tempsect.Thing.EntityType == -3 || tempsect.Thing.EntityType == -8))
                    {
                        shadowRay = new DrasaVan.DataAccessLayer.Framework.LightRay(tempsect.Position, shadowRay.Dir, DrasaVan.DataAccessLayer.Framework.LightRay.Epsilon);
                        tempsect = this.Scene.TraceFirst(shadowRay);
                    }

                    // If anything other than such a pane is hit beyond the glazing, the result
                    // stays zero. If the ray escapes with no hit, the point counts as lit.
                    if (DrasaVan.DataAccessLayer.Framework.ISect.IsNull(tempsect))
                        currentLuminance = DrasaVan.DataAccessLayer.Framework.LightVector.One;
                }
                else
                {
                    currentLuminance = DrasaVan.DataAccessLayer.Framework.LightVector.Zero;
                }
            }

            // With one sample this returns exactly Zero or One, which is what the IsZero check in
            // ComputeRadiance relies on.
            return currentLuminance / nSamples;
        }
    }
}

/*
 * Builds a SurfaceIntegrator from a RaytracingMethod. A switch picks the concrete class,
 * Radiance-style methods are narrowed by the exact ImageMode, and the two shadow methods receive
 * the solar time window. Every integrator built then gets the same ray-tracing settings from the
 * Settings singleton, plus the caller's image mode, shading mode and method type. Later
 * assignments win, so the default-values switch and then the IllumSim rule can each replace
 * PathLength.
 */
namespace DravoVan.Integrator
{
    /// <summary>
    /// Factory which creates integrators for Radiance.Scene
    /// </summary>
    public class IntegratorFactory
    {
        /// <summary>
        /// Creates a new instance of the IntegratorFactory class
        /// </summary>
        /// <param name="method">defines Raytracing method type</param>
        /// <param name="skysubdiv">the sky subdivision for coefficient method</param>
        /// <returns>new instance of a SurfaceIntegrator</returns>
        public static SurfaceIntegrator Create(BridaNex.Helper.RaytracingMethod method, int skysubdiv = 1, BridaNex.Helper.ImageMode imagemode = BridaNex.Helper.ImageMode.Normal, BridaNex.Helper.ShadingMode shadingMode = BridaNex.Helper.ShadingMode.Normal, double shadowCoeff = 1, System.DateTime shadowSt = default(System.DateTime), System.DateTime shadowEnd = default(System.DateTime), int shadowStep = 60, DrasaVan.BusinessLayer.Calculation.GlareCalculation glareCalculation = null)
        {
            SurfaceIntegrator integrator = null;
            switch (method)
            {
                case BridaNex.Helper.RaytracingMethod.Coefficients:
                    integrator = new CoefficientIntegrator(skysubdiv);
                    break;
                case BridaNex.Helper.RaytracingMethod.Path:
                case BridaNex.Helper.RaytracingMethod.PathTracing:
                    integrator = new PathIntegrator();
                    break;
                case BridaNex.Helper.RaytracingMethod.Light:
                    integrator = new LightIntegrator();
                    break;
                case BridaNex.Helper.RaytracingMethod.Bidirectional:
                    integrator = new BidirectionalIntegrator();
                    break;
                case BridaNex.Helper.RaytracingMethod.Radiance:
                case BridaNex.Helper.RaytracingMethod.Brirolia:
                    // ImageMode is compared for exact equality. Any value not equal to one of the
                    // four listed modes, including a combination of flags, gets the plain Radiance
                    // integrator.
                    if (imagemode == BridaNex.Helper.ImageMode.RADIANCE)
                    {
                        integrator = new RadianceInterface.RadianceImage();
                    }
                    else if (imagemode == BridaNex.Helper.ImageMode.Cropped)
                    {
                        integrator = new RadianceInterface.IrradianceImage();
                    }
                    else if (imagemode == BridaNex.Helper.ImageMode.EvalGlare)
                    {
                        integrator = new RadianceInterface.EvalglareRender();
                    }
                    else if (imagemode == BridaNex.Helper.ImageMode.CalSol)
                    {
                        integrator = new RadianceInterface.StencilImage();
                    }
                    else
                    {
                        integrator = new Radiance();
                    }
                    break;
                case BridaNex.Helper.RaytracingMethod.IDS_Backward:
                    integrator = new ShadowIntegrator(shadowCoeff, shadowSt, shadowEnd, shadowStep, glareCalculation);
                    break;
                case BridaNex.Helper.RaytracingMethod.IDS_Backward_Combined:
                    // Unlike the case above, no glare calculator is passed. With default times
                    // both ends are default(DateTime), so its time loop visits a single instant.
                    // For 08:00 to 10:00 with step 60 it tests 08:00, 09:00 and 10:00, and can
                    // count up to 180 shadowed minutes.
                    integrator = new CombinedShadows(shadowCoeff, shadowSt, shadowEnd, shadowStep, null);
                    break;
                default:
                    // An unknown method throws before any settings are applied.
                    throw new System.Exception("CreateIntegrator- No such a type exists");
            }

            integrator.ImageMode = imagemode;
            integrator.ShadowRays = DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Raytracing.ShadowRays;
            integrator.PixelSamples = DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Raytracing.Iterations;
            integrator.PathLength = DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Raytracing.IndirectBounces;
            // Runs after IndirectBounces is copied, so UseDefaultValues replaces the configured
            // length with 10.
            if (DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Raytracing.UseDefaultValues)
                integrator.PathLength = 10;
            integrator.UseDefaultLW = DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Raytracing.UseDefaultLW;
            integrator.CustomLW = DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Raytracing.CustomLW;
            integrator.ShadingMode = shadingMode;

            // Placed after both path-length assignments so it overrides them. For example,
            // IllumSim with Path gives PathLength 1 and MaxPathLength 1, while the Radiance method
            // keeps its lengths; Brirolia is not excluded.
            if (shadingMode == BridaNex.Helper.ShadingMode.IllumSim && method != BridaNex.Helper.RaytracingMethod.Radiance)
                integrator.PathLength = integrator.MaxPathLength = 1;

            // Called only once every setting above has been assigned.
            integrator.InitializeSecondaryIntegrator();

            // Records the requested method, so Path and PathTracing stay distinguishable even
            // though both build a PathIntegrator.
            integrator.Type = method;

            return integrator;
        }
    }
}

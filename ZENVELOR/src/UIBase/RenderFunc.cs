/*
 * Lists the kinds of render or analysis job, from image and shadow passes through glare,
 * irradiance, luminance and material jobs.
 */
namespace ZENVELOR.UIBase
{
    public enum RenderFunc
    {
        Image,
        FullShadow,
        NewShadowOnly,
        PotenialGlare,
        GlareDGP,
        Irradiance,
        SC,
        AnnualGlare,
        PointinTimeGlare,
        HDR_Loader,
        WalkThrough,
        SkyModel,
        AmbientOcclusion,
        LocalShading,
        BidirectionalTracing,
        Stencil,
        Luminance_fisheye,
        Luminance_line,
        Render,
        FacadeVertex,
        MaterialJob
    }
}

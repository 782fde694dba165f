/*
 * Declares the abstract contract for tone-mapping operators. Each has a type tag, a stored
 * whitepoint, and global, whitepoint and local mapping over raw float3 pixel buffers.
 */
using DrasaVan.DataAccessLayer.Framework;

using BridaNex;

using System.Runtime;

using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.BusinessLayer.DiagramType;

namespace CLI
{
    public abstract class TonemapOperators
    {
        /// <summary>
        /// Static and writable, so a change applies to every operator.
        /// </summary>
        public static float DISPLAY_LUMINANCE_MAX = 200.0f;

        public BridaNex.Helper.TonemapperOperator type;
        public float Whitepoint;

        public abstract unsafe float GlobalToneMapping(float3* pixels, int imgSize, float divider);
        public abstract unsafe float CalcWhitePoint(float3* pixels, int imgSize, float divider);
        public abstract unsafe float3* LocalToneMapping(float3* p0, float3 pxl);
    }
}

/*
 * Carries one room's daylight factor results as public fields. The regulation result classes fill
 * them in and then read them back to build labels and colours. In those classes, GroupA reads the
 * fields ending Ex and GroupB the fields ending Pr. A value of -1 marks an unavailable share, and
 * -0.01 an unavailable requirement.
 */
using BridaNex;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;

namespace DrasaVan.BusinessLayer.Results
{
    public class DFResultDetails : ResultDetails
    {
        /// <summary>
        /// MeetsViewOfSky takes priority: true gives "Yes" even when ViewOfSkyLitArea is negative.
        /// Otherwise a negative area gives "N/R".
        /// </summary>
        public string MeetsViewOfSkyText
        {
            get
            {
                if (MeetsViewOfSky) return "Yes";
                if (ViewOfSkyLitArea < 0) return "N/R";
                return "No";
            }
        }

        /// <summary>
        /// These targets are kept only when GetResults stops before it overwrites them from the
        /// criterion.
        /// </summary>
        public double AreaToComply = 0.50;
        public double AreaToComplyMin = 0.95;
        public double RoomArea;
        public double CalculationArea;
        public double LitAreaEx, LitAreaPr;
        public double ADFEx, ADFPr;
        public double MinDFEx, MinDFPr;
        public double UniEx, UniPr;
        public double Uni1Ex, Uni1Pr;
        public bool MeetsRoomDepth;
        public double MaxRoomDepth;
        public string MaxRoomDepthComment;
        public bool RoomDepthIsNotAvailable;
        public bool RoomDepthLitFromOppositeSides;
        public bool MeetsViewOfSky;
        public double ViewOfSkyLitArea;
        public bool HasRoofLight;
        public double UniformityFactor;
        public double ReqADF;
        public double ReqMinADF;
        public double Median_Diffuse_Hr_Lux;
        public double PercentOfAreaEx, PercentOfAreaPr;
        public double MinLitAreaEx, MinLitAreaPr;
        public double PercentOfMinAreaEx, PercentOfMinAreaPr;
        public double MedianDf;
        public double MaxDFEx, MaxDFPr;
        public double RoomDepth;

        public double RoomWidth;
        public double WindowHeadHeight;
        public double avgSurfaceReflection;
    }
}

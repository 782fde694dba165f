using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using BridaNex;
using static BridaNex.Helper;
using DrasaVan.BusinessLayer.AssessmentsCriterion;

namespace DrasaVan.BusinessLayer.Results
{
    /// <summary>
    /// Represents a SDA_LEED specific result details class.
    /// </summary>
    public class SDALEEDResultDetails : SDAResultDetails
    {
        public double AreaToComply2;

        public override string AchievedCreditText
        {
            get
            {
                // A room not run (negative area percent) shows "N/R" as the base and EFA texts do;
                // a negative credit value means no credit, and it is shown as N/A.
                if (PercentOfAreaPr < 0) return "N/R";
                if (AchievedCredit >= 0)
                {
                    return AchievedCredit.ToString("F0");
                }
                return "N/A";
            }
        }
    }
}

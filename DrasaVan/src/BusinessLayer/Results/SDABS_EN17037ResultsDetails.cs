using BridaNex;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.BusinessLayer.Results;

namespace DrasaVan.BusinessLayer.Results
{
    /// <summary>
    /// Credit text for BS EN 17037; a not-run room shows "N/R", any other value than 0 or 1 "N/A".
    /// </summary>
    public class SDABS_EN17037ResultsDetails : SDAResultDetails
    {
        public override string AchievedCreditText
        {
            get
            {
                if (PercentOfAreaPr < 0)
                    return "N/R";
                if (AchievedCredit == 1)
                    return "YES";
                else if (AchievedCredit == 0)
                    return "NO";
                else
                    return "N/A";
            }
        }
    }
}

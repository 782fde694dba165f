/*
 * Credit text for EFA rooms: "N/R" when the room was not run, otherwise "No" or "Yes" taken from
 * PassOrFail rather than AchievedCredit.
 */
namespace DrasaVan.BusinessLayer.Results
{
    public class SDAEFAResultDetails : SDAResultDetails
    {
        public override string AchievedCreditText
        {
            get
            {
                if (PercentOfAreaPr < 0) return "N/R";
                else return PassOrFail == 0 ? "No" : "Yes";
            }
        }
    }
}

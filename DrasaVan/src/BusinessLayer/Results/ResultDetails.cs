using BridaNex;
using static BridaNex.Helper;
using DrasaVan.DataAccessLayer.Framework;

namespace DrasaVan.BusinessLayer.Results
{
    /// <summary>
    /// stores a full set of detailed results 
    /// for 1 room and 1 calculation
    /// </summary>
    public class ResultDetails
    {
        // 1st result
        public double Existing { get; set; }
        // 2nd result
        public double Proposed { get; set; }
        // Ratio result (P/E, A/E)
        public double Ratio { get; set; }
        // is Pass or Fail (i.e. 0 or 1)
        public int PassOrFail { get; set; }
        // TALDETEC Daylight Factor or Ratio
        public double TALDETECProposedOrRatio { get; set; }

        public string YesOrNoText
        {
            get
            {
                // Any value other than 1 or 0, such as -1 for not run or error, shows as "N/A".
                switch (PassOrFail)
                {
                    case 1: return "YES";
                    case 0: return "NO";
                    default: return "N/A";
                }
            }
        }

        // Calculation's last calc date (dd/mm/yyyy hh:mm)
        public string CalcDateTime { get; set; }

        // Calculation's last calc version
        public string Version { get; set; }

        // Calculation's calc method (points or grid)
        public string CalcMethod { get; set; }

        public string RoomType { get; set; }

        public bool NorthFacing { get; set; } // for AD

        public bool HasBeenRun { get; set; } // not been run will be added as N/R to excel


        public ResultDetails(){ }

        public void WrapCalcInfo(ComputableEntity ent, CalculationType calc)
        {
            // Expects each info entry to hold the date, version and method at indices 0 to 2. When
            // the key is absent, the three fields stay null.
            if (ent.CalculationsInfo.ContainsKey(calc))
            {
                CalcDateTime = ent.CalculationsInfo[calc][0];
                Version = ent.CalculationsInfo[calc][1];
                CalcMethod = ent.CalculationsInfo[calc][2];
            }
        }
    }
}

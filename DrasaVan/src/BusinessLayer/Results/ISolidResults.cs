/*
 * Contract for result sets that colour solids: a pass target per group, a legend mode resolved
 * from a requested one, and a colour per entity.
 */
using BridaNex;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using static BridaNex.Helper;

namespace DrasaVan.BusinessLayer.Results
{
    public interface ISolidResults
    {
        double GetPassTarget(GROUPS group); //Get the pass/fail target for this set of groups

        LegendMode GetLegendMode(LegendMode legendMode);

        SolidColour GetSolidColor(GROUPS group, ComputableEntity entity, LegendInfo calcTypeLegendInfo, LegendMode legendMode);
    }
}

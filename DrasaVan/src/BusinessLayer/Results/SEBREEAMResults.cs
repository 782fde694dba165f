/*
 * Gives BREEAM sunlight exposure results their label, a two-colour legend, a rating and a room
 * colour. The label and colour delegate to SEResults overloads with fixed numbers, while the
 * legend and rating are defined here.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;
using DrasaVan.DataAccessLayer.Framework;
using BridaNex;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using DrasaVan.BusinessLayer.Settings;

namespace DrasaVan.BusinessLayer.Results
{
    class SEBREEAMResults : SEResults
    {
        
        public override string GetResultLabel(ComputableEntity ent, LabelDetails ld)
        {
            return GetResultLabel(ent, ld, 3);
        }

        public override CalculationTypeLegend GetDefaultLegend()
        {
            List<string> units = new List<string> { "Hour" };
            // A single 0 to 3 range, red at its minimum and green at its maximum.
            LegendRange r = new LegendRange(0, 3);
            List<LegendColors> legendh = new List<LegendColors>
                {
                    new LegendColors(System.Drawing.Color.Red.ToArgb(), r.Min),
                    new LegendColors(System.Drawing.Color.Green.ToArgb(), r.Max)
                   
                };
            List<LegendRange> legendrange = new List<LegendRange> { r};
            LegendMinMaxValues legendVal = new LegendMinMaxValues
            {
                Units = units,
                MinMaxRanges = legendrange
            };

            return new CalculationTypeLegend
            {
                CalculationType = calcType,
                LegendValues = legendVal,
                BandLegendColors = new LegendInfo(calcType, legendh)
            };
        }

        public override string GetRating(double v)
        {
            // A negative value marks a room not run; 2.5 gives "No" and 3 gives "Yes".
            if (v < 0) return "N/R";
            else if (v < 3) return "No";
            else return "Yes";
        }


        public override SolidColour GetSolidColor(Helper.GROUPS group, ComputableEntity entity, LegendInfo calcTypeLegendInfo, Helper.LegendMode legendMode)
        {
            // The legend info and mode are ignored, and the colour depends only on the fixed
            // values passed.
            return GetSolidColor(group, entity, 3, 2.9);
        }
    }
}

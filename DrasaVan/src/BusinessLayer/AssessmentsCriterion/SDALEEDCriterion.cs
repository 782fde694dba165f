/*
 * Provides LEED sDA targets with two area thresholds, each with its own credit count, and writes
 * lux, hours and face area into a room's LEED SDA factors. Only Healthcare has its own entry;
 * every other property type uses the default one.
 */
using BridaNex;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using DrasaVan.DataAccessLayer.Framework;
using ProtoBuf;
using System.Collections.Generic;
using System.Linq;
using static BridaNex.Helper;

namespace DrasaVan.BusinessLayer.AssessmentsCriterion
{
    [ProtoContract(AsReferenceDefault = true)]
    [System.Serializable]
    public class SDALEEDCriterion : ClimateCriterion
    {
        /// <summary>
        /// A second, higher area threshold paired with CreditForAreaToComply2; in the default
        /// entries it is 0.9 over 0.75 for Healthcare and 0.75 over 0.55 otherwise.
        /// </summary>
        [ProtoMember(1)]
        public double AreaToComply2 { get; set; }
        [ProtoMember(2)]
        public double CreditForAreaToComply2 { get; set; }
        /// <summary>
        /// Builds the table only when none exists, keeping a loaded one.
        /// </summary>
        public override void LoadDefaults()
        {
            TargetLux = 300;
            TargetHours = 0.5;
            IsSelected = false;
            AreaToComply = 0.55;
            AreaToComply2 = .75;
            CreditForAreaToComply = 2;
            CreditForAreaToComply2 = 3;
            if (Criteria == null)
                LoadListDefaults();
        }
        protected override void LoadListDefaults()
        {
            Criteria = new List<ClimateCriterion>()
                {
                    new SDALEEDCriterion() { PropertyType = "Healthcare", AreaToComply = 0.75, AreaToComply2 = 0.9, CreditForAreaToComply = 1, CreditForAreaToComply2 = 2,TargetLux = 300, TargetHours = 0.5, IsSelected = false},
                   new SDALEEDCriterion() { PropertyType = ClimateCriterion.DefaultPropertyType, AreaToComply = 0.55, AreaToComply2 = 0.75, CreditForAreaToComply = 2, CreditForAreaToComply2 = 3, TargetLux = 300, TargetHours = 0.5, IsSelected = false }
                };
        }
        public override ClimateCriterion GetCriterion(ClimateCriterion conditions)
        {
            ClimateCriterion retCriterion = null;
            // A null, blank or non-Healthcare property type goes straight to the default entry.
            // There is no fallback between the two: if the Healthcare entry is gone, a Healthcare
            // room throws even when the default entry exists.
            if (!string.IsNullOrWhiteSpace(conditions.PropertyType) && conditions.PropertyType.Equals("Healthcare", System.StringComparison.OrdinalIgnoreCase))
                retCriterion = Criteria.Where(c => c.PropertyType.Equals("Healthcare", System.StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
            else
                retCriterion = Criteria.Where(c => c.PropertyType.Equals(ClimateCriterion.DefaultPropertyType, System.StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
            if (retCriterion == null)
                throw new System.Exception("Could not find SDA LEED criterion for " + conditions.PropertyType + " Set the values on Project Settings and Try again");
            return retCriterion;
        }
        public override void SetRoomCriterion(Room room)
        {
            // Only lux and hours reach the room; the area thresholds and credits stay on the
            // criterion.
            var criterion = GetCriterion(new ClimateCriterion() { PropertyType = room.PropertyType });
            room.ClimateCalcFactors[Regulations.LEED][CalculationType.SDA] =
                new DoubleArrayWrapper(new double[] { criterion.TargetLux, criterion.TargetHours, room.Face.Area });
        }
    }
}

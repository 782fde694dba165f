/*
 * Provides the EFA sDA target, chosen by property type, and writes it into a room's EFA SDA
 * factors. The default table holds one entry, for the default property type, so every room
 * resolves to 300 lux and hours 0.5 unless more entries are added.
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
    public class SDAEFACriterion : ClimateCriterion
    {
        /// <summary>
        /// Builds the table only when none exists, so a table loaded with the project is kept.
        /// </summary>
        public override void LoadDefaults()
        {
            TargetLux = 300;
            TargetHours = 0.5;
            AreaToComply = 0.5;
            IsSelected = false;

            if (Criteria == null)
                LoadListDefaults();
        }

        protected override void LoadListDefaults()
        {
            Criteria = new List<ClimateCriterion>()
            {
                  new SDAEFACriterion() { PropertyType = ClimateCriterion.DefaultPropertyType, SpaceType = ClimateCriterion.DefaultSpaceType, TargetHours = .5, AreaToComply = .5, CreditForAreaToComply = 1, TargetLux = 300, IsSelected = false }
            };
        }
        public override ClimateCriterion GetCriterion(ClimateCriterion conditions)
        {
            ClimateCriterion retCriterion = null;
            // Tries the room's property type case-insensitively, then the default property type;
            // if neither exists the lookup throws.
            retCriterion = Criteria.Where(c => c.PropertyType.Equals(conditions.PropertyType, System.StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
            if (retCriterion == null)
                retCriterion = Criteria.Where(c => c.PropertyType.Equals(ClimateCriterion.DefaultPropertyType, System.StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
            if (retCriterion == null)
                throw new System.Exception("Could not find SDA EFA criterion for " + conditions.PropertyType + " Set the values on Project Settings and Try again");
            return retCriterion;
        }

        public override void SetRoomCriterion(Room room)
        {
            // Stores lux, hours and face area, in that order; AreaToComply is not passed on.
            var criterion = GetCriterion(new ClimateCriterion() { PropertyType = room.PropertyType });
            room.ClimateCalcFactors[Regulations.EFA][CalculationType.SDA] =
                new DoubleArrayWrapper(new double[] { criterion.TargetLux, criterion.TargetHours, room.Face.Area });
        }
    }
}

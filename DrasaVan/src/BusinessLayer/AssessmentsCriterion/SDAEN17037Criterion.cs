/*
 * Holds EN 17037 sDA targets by level and lighting type, and writes the selected windows target
 * into both the BREEAM and EN17037 SDA slots of a room. GetCriterion has two modes: by selection,
 * or by exact level when the probe is unselected. GetCriteria lists every entry for one level. The
 * DF subtype reuses this table and lookup.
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
    [ProtoInclude(10, typeof(DFEN17037Criterion))]
    public class SDAEN17037Criterion : ClimateCriterion
    {
        [ProtoMember(1)]
        public double TargetLuxMin { get; set; }
        [ProtoMember(2)]
        public double AreaToComply2 { get; set; }
        [ProtoMember(3)]
        public int Level { get; set; }

        public override void LoadDefaults()
        {
            TargetLux = 300;
            TargetLuxMin = 100;
            TargetHours = 0.5;
            AreaToComply = 0.5;
            AreaToComply2 = 0.95; IsSelected = false;
            if (Criteria == null)
                LoadListDefaults();
        }
        protected override void LoadListDefaults()
        {
            // Three levels for each lighting type, with lux rising 300, 500, 750; only the level 0
            // pair is selected.
            Criteria = new List<ClimateCriterion>()
            {
                new SDAEN17037Criterion() { Level = 0, SpaceType = "Lit With Windows", TargetLux = 300, TargetLuxMin = 100, TargetHours= 0.5, AreaToComply = 0.5,AreaToComply2 = 0.95, IsSelected = true},
                new SDAEN17037Criterion() { Level = 0, SpaceType = "Lit With Rooflights", TargetLux = 300, TargetLuxMin = -1, TargetHours= 0.5, AreaToComply = 0.95, AreaToComply2 = -1, IsSelected = true},
                new SDAEN17037Criterion() { Level = 1, SpaceType = "Lit With Windows", TargetLux = 500, TargetLuxMin = 300, TargetHours= 0.5, AreaToComply = 0.5, AreaToComply2 = 0.95, IsSelected = false},
                new SDAEN17037Criterion() { Level = 1, SpaceType = "Lit With Rooflights", TargetLux = 500, TargetLuxMin = -1, TargetHours= 0.5,  AreaToComply = 0.95, AreaToComply2 = -1, IsSelected = false},
                new SDAEN17037Criterion() { Level = 2, SpaceType = "Lit With Windows", TargetLux = 750, TargetLuxMin = 500, TargetHours= 0.5, AreaToComply = 0.5,AreaToComply2 = 0.95, IsSelected = false},
                new SDAEN17037Criterion() { Level = 2, SpaceType = "Lit With Rooflights", TargetLux = 750, TargetLuxMin = -1, TargetHours= 0.5, AreaToComply = 0.95,AreaToComply2 = -1, IsSelected = false}
             };
        }

        public override ClimateCriterion GetCriterion(ClimateCriterion conditions)
        {
            ClimateCriterion retCriterion = null;

            // An unselected probe must be an SDAEN17037Criterion, and so must every entry, since
            // both are cast to read Level; otherwise the cast throws. A selected probe skips
            // Level, so with the defaults Lit With Windows returns the level 0 entry.
            if (conditions.IsSelected)
            {
                retCriterion = Criteria.Where(c => c.SpaceType.Equals(conditions.SpaceType, System.StringComparison.OrdinalIgnoreCase)
                                                        && c.IsSelected).FirstOrDefault();
            }
            else
            {
                retCriterion = Criteria.Where(c => c.SpaceType.Equals(conditions.SpaceType, System.StringComparison.OrdinalIgnoreCase)
                                                        && ((SDAEN17037Criterion)c).Level == ((SDAEN17037Criterion)conditions).Level).FirstOrDefault();
            }
            if (retCriterion == null)
            {
                // The subtype check only chooses the label in the logged and thrown message.
                string criterionType = (this is DFEN17037Criterion) ? "DF" : "SDA";
                string LogMessage = ("\nCould not find EN17037 " + criterionType + " criterion for space type " + conditions.SpaceType + ".\nSet the values on Project Settings Climate Daylighting and Try again");
                Helper.Logger.Log(LogMessage);
                throw new System.Exception(LogMessage);
            }
            return retCriterion;
        }
        public override List<ClimateCriterion> GetCriteria(ClimateCriterion conditions)
        {
            try
            {
                // Filters by level alone, so Level 1 yields two entries, windows and rooflights,
                // both at 500 lux. An empty result or any exception, such as a failed cast, gives
                // null.
                var criteria = Criteria.Where(c => ((SDAEN17037Criterion)c).Level == ((SDAEN17037Criterion)conditions).Level);
                if (criteria != null && criteria.Count() > 0)
                    return criteria.ToList();
            }
            catch { return null; }
            return null;
        }
        public override void SetRoomCriterion(Room room)
        {
            // The room's type is not consulted. With the defaults the array is 300, 100, 0.5, 0
            // and the face area.
            var target = (SDAEN17037Criterion)GetCriterion(new SDAEN17037Criterion() { SpaceType = "Lit With Windows", IsSelected = true });
            room.ClimateCalcFactors[Regulations.BREEAM][CalculationType.SDA] = new DoubleArrayWrapper(new double[] { target.TargetLux, target.TargetLuxMin, target.TargetHours, target.Level, room.Face.Area });
            // The same values are written for EN 17037 so both regulations share one target.
            room.ClimateCalcFactors[Regulations.EN17037][CalculationType.SDA] = new DoubleArrayWrapper(new double[] { target.TargetLux, target.TargetLuxMin, target.TargetHours, target.Level, room.Face.Area });
        }
    }
}

/*
 * Provides SGA targets for EN 17037 by level, and writes the selected one, as pass target, hours
 * and face area, into both the BREEAM and EN17037 SGA slots of a room. The table holds one entry
 * per level, with level 0 selected by default.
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
    public class SGAEN17037Criterion : ClimateCriterion
    {
        [ProtoMember(1)]
        public int Level { get; set; }


        public override void LoadDefaults()
        {
            Level = 0;
            // These single-instance defaults use PassTarget 0.4, while the level 0 table entry
            // uses 0.45.
            PassTarget = .4;
            TargetHours = .05;
            AreaToComply = 1;
            if (Criteria == null)
                LoadListDefaults();
        }

        protected override void LoadListDefaults()
        {
            // PassTarget drops by 0.05 per level, 0.45, 0.40, 0.35, while hours and area stay the
            // same.
            Criteria = new List<ClimateCriterion>()
            {
                new SGAEN17037Criterion() {Level = 0, PassTarget = .45, TargetHours = .05, AreaToComply = 1, IsSelected = true },
                new SGAEN17037Criterion() {Level = 1, PassTarget = .40, TargetHours = .05, AreaToComply = 1, IsSelected = false },
                new SGAEN17037Criterion() {Level = 2, PassTarget = .35, TargetHours = .05, AreaToComply = 1, IsSelected = false }
            };
        }
        public override List<ClimateCriterion> GetCriteria(ClimateCriterion conditions)
        {
            try
            {
                // Both the probe and every entry must be SGAEN17037Criterion for the Level cast;
                // an empty result or an exception gives null.
                var criteria = Criteria.Where(c => ((SGAEN17037Criterion)c).Level == ((SGAEN17037Criterion)conditions).Level);
                if (criteria != null && criteria.Count() > 0)
                    return criteria.ToList();
            }
            catch { return null; }
            return null;
        }
        public override ClimateCriterion GetCriterion(ClimateCriterion conditions)
        {
            ClimateCriterion retCriterion = null;

            // A selected probe returns the first selected entry at any level, so with several
            // selected the earliest wins; otherwise the exact level is required.
            if (conditions.IsSelected)
            {
                retCriterion = Criteria.Where(c => c.IsSelected).FirstOrDefault();
            }
            else retCriterion = Criteria.Where(c => ((SGAEN17037Criterion)c).Level == ((SGAEN17037Criterion)conditions).Level).FirstOrDefault();

            if (retCriterion == null)
                throw new System.Exception("Could not find SGA EN17037 criterion. Set the values on Project Settings and Try again");
            return retCriterion;
        }

        public override void SetRoomCriterion(Room room)
        {
            // The probe is a plain ClimateCriterion with IsSelected set, so the Level cast branch
            // is not taken. With the defaults both slots receive 0.45, 0.05 and the face area.
            var target = GetCriterion(new ClimateCriterion() { IsSelected = true });
            room.ClimateCalcFactors[Regulations.BREEAM][CalculationType.SGA] =
                new DoubleArrayWrapper(new double[] { target.PassTarget, target.TargetHours, room.Face.Area });
            room.ClimateCalcFactors[Regulations.EN17037][CalculationType.SGA] =
                 new DoubleArrayWrapper(new double[] { target.PassTarget, target.TargetHours, room.Face.Area });
        }
    }
}

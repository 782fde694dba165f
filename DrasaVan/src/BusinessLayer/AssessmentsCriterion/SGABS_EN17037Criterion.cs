/*
 * Climate criterion holding a table of three levels, one row marked selected. GetCriteria filters
 * the table by level, GetCriterion returns the selected row or the row for a level, and
 * SetRoomCriterion copies the selected row into the room's BS_EN17037 SGA factors.
 */
using BridaNex;
using DrasaVan.DataAccessLayer.Framework;
using System.Collections.Generic;
using System.Linq;
using static BridaNex.Helper;

namespace DrasaVan.BusinessLayer.AssessmentsCriterion
{

    [System.Serializable]
    [ProtoBuf.ProtoContract(AsReferenceDefault = true)]
    public class SGABS_EN17037Criterion : ClimateCriterion
    {
        [ProtoBuf.ProtoMember(1)]
        public int Level { get; set; }

        public override void LoadDefaults()
        {
            Level = 0;
            PassTarget = 0.45;
            TargetHours = 0.05;
            AreaToComply = 1.0;
            // The table is only built when absent, so rows loaded from saved data survive
            // LoadDefaults.
            if (Criteria == null)
                LoadListDefaults();
        }

        protected override void LoadListDefaults()
        {
            // Levels 0, 1 and 2 have pass targets 0.45, 0.40 and 0.35; only level 0 starts
            // selected.
            Criteria = new List<ClimateCriterion>() {
                new SGABS_EN17037Criterion{Level=0, PassTarget=0.45, TargetHours=0.05, AreaToComply=1.0, IsSelected=true },
                new SGABS_EN17037Criterion{Level=1, PassTarget=0.40, TargetHours=0.05, AreaToComply=1.0, IsSelected=false },
                new SGABS_EN17037Criterion{Level=2, PassTarget=0.35, TargetHours=0.05, AreaToComply=1.0 , IsSelected=false},
            };
        }

        public override List<ClimateCriterion> GetCriteria(ClimateCriterion conditions)
        {
            try
            {
                // Every row and the conditions are cast to SGABS_EN17037Criterion; any exception
                // in the lookup returns null, as does a level with no rows.
                var ievel = Criteria.Where(c => ((SGABS_EN17037Criterion)c).Level == ((SGABS_EN17037Criterion)conditions).Level);
                if (ievel != null && ievel.Count() > 0)
                    return ievel.ToList();
            }
            catch
            {
                return null;
            }
            return null;
        }

        public override ClimateCriterion GetCriterion(ClimateCriterion conditions)
        {
            ClimateCriterion criterion = null;
            // With IsSelected set, the level is ignored and the first selected row wins.
            if (conditions.IsSelected)
                criterion =Criteria.Where(c => c.IsSelected == true).FirstOrDefault();
            else
                criterion = Criteria.Where(c => ((SGABS_EN17037Criterion)c).Level == ((SGABS_EN17037Criterion)conditions).Level).FirstOrDefault();
            if (criterion == null)
                throw new System.Exception("Could not find SGA BS_EN17037 criterion. Set the values on Project Settings and Try again");
            return criterion;
        }

        public override void SetRoomCriterion(DrasaVan.DataAccessLayer.Framework.Room room)
        {
            // A plain ClimateCriterion with IsSelected true takes the selected-row branch, which
            // never casts the conditions; the array holds pass target, target hours and the room's
            // face area, not AreaToComply.
            var crit = GetCriterion(new ClimateCriterion { IsSelected = true }) as SGABS_EN17037Criterion;
            //Set SGA calculation on the room
            room.ClimateCalcFactors[Regulations.BS_EN17037][CalculationType.SGA] = new DoubleArrayWrapper(new double[] { crit.PassTarget, crit.TargetHours, room.Face.Area });
        }
    }
}

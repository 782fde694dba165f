/*
 * Supplies the EN 17037 daylight-factor target, ignoring the room's own type: it takes the
 * selected Lit With Windows entry, where Level 0 in the probe has no effect, and stores target
 * lux, minimum lux, level, face area and -1.
 */
using BridaNex;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using DrasaVan.DataAccessLayer.Framework;
using ProtoBuf;
using static BridaNex.Helper;


namespace DrasaVan.BusinessLayer.AssessmentsCriterion
{
    [ProtoContract(AsReferenceDefault = true)]
    [System.Serializable]
    public class DFEN17037Criterion : SDAEN17037Criterion

    {
        [ProtoMember(1)]
        public int Median_DiffHr_Illuminance { get; set; }
        public override void SetRoomCriterion(Room room)
        {
            var target = (SDAEN17037Criterion)GetCriterion(new SDAEN17037Criterion() { SpaceType = "Lit With Windows", IsSelected = true, Level = 0 });
            room.ClimateCalcFactors[Regulations.EN17037][CalculationType.DF] = new DoubleArrayWrapper(new double[] { target.TargetLux, target.TargetLuxMin, target.Level, room.Face.Area, -1 });
        }
    }
}

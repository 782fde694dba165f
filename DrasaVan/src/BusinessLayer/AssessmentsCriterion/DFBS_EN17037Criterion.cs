/*
 * Supplies the BS EN 17037 daylight-factor target for a room by reusing the inherited space-type
 * lookup, which falls back to the default space type and throws when neither matches, then storing
 * target lux, face area and -1.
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
    public class DFBS_EN17037Criterion : SDABS_EN17037Criterion
    {
        [ProtoMember(1)]
        public int Median_DiffHr_Illuminance { get; set; }
        public override void SetRoomCriterion(Room room)
        {
            var target = GetCriterion(new ClimateCriterion() { SpaceType = room.RoomType });
            room.ClimateCalcFactors[Regulations.BS_EN17037][CalculationType.DF] =
                new DoubleArrayWrapper(new double[] { target.TargetLux, room.Face.Area, -1 });
        }
    }
}

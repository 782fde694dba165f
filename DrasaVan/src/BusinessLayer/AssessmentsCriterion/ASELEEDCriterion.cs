/*
 * Climate criterion whose defaults are 1000 lux, 250 hours and a 0.1 area share, and which writes
 * the lux and hour targets into a room's ASE factors.
 */
using BridaNex;
using DrasaVan.DataAccessLayer.Framework;
using static BridaNex.Helper;

namespace DrasaVan.BusinessLayer.AssessmentsCriterion
{
    [System.Serializable]
    [ProtoBuf.ProtoContract(AsReferenceDefault = true)]
    public class ASELEEDCriterion : ClimateCriterion
    {
        public override void LoadDefaults()
        {
            TargetLux = 1000;
            TargetHours = 250;
            AreaToComply = 0.1;
        }

        /// <summary>
        /// AreaToComply is not passed on; the third array value is the room's own face area, and
        /// LEED and BREEAM each get their own wrapper with the same values.
        /// </summary>
        public override void SetRoomCriterion(DrasaVan.DataAccessLayer.Framework.Room room)
        {
            //Set ASE calculation on the room
            room.ClimateCalcFactors[Regulations.LEED][CalculationType.ASE] = new DoubleArrayWrapper(new double[] { TargetLux, TargetHours, room.Face.Area });
            room.ClimateCalcFactors[Regulations.BREEAM][CalculationType.ASE] = new DoubleArrayWrapper(new double[] { TargetLux, TargetHours, room.Face.Area });
        }

    }
}

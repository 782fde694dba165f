/*
 * Runs the shared EN 17037 SGA calculations for the BS_EN17037 regulation but places the outputs
 * in other slots of the room's SGA lit-area result: 4, 5 and 7 for fraction over target, mean
 * value and sample count, and 6 for the total occupied time.
 */
using static BridaNex.Helper;
using DrasaVan.BusinessLayer.CBDM;
using DrasaVan.DataAccessLayer.Framework;

namespace DrasaVan.BusinessLayer.CBDM
{
    class SGABS_EN17037PostProcess : SGAEN17037PostProcess
    {
        public override Regulations Regulation
        {
            get
            {
                return Regulations.BS_EN17037;
            }
        }

        protected override CalculationType CalcType
        {
            get
            {
                return CalculationType.SGA;
            }
        }

        public override void ProcessResults(Room room, GROUPS group, object options)
        {
            var results = ProcessResults1(room, group, options);

            room.LitAreas[CalcType].Result[4] = results[0];
            room.LitAreas[CalcType].Result[5] = results[1];
            room.LitAreas[CalcType].Result[7] = results[2];
        }

        public override void SetTragetsBy(Room room, int totalOccupiedTime)
        {
            room.LitAreas[CalcType].Result[6] = SetTragetsBy1(room, totalOccupiedTime);
        }
    }
}
